/*
 * Drives the battle HUD sight, which is a sight panel, a spinning target icon, an info label, and
 * ammo and lock widgets. Start caches child transforms by path and starts looping tweens, one of
 * which feeds m_diffuseSize through GetDiffuseSize/SetDiffuseSize. It also subscribes
 * UpdateSkillReady to skill changes, which turns widgets on and off from the two skill slots'
 * configured sight state. Each LateUpdate places, rolls and scales the panel from the camera
 * controller and aim range, tracks the current target and, in strafe mode, marks or lock-icons
 * each enabled multi-target. m_diffuseSize is read by UpdateTargetIcon to make icons pulse.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class CrosshairControl : MonoBehaviour {
    /// <summary>
    /// Values are cast from SkillConfig.SightBead, so config value 0 means None, 1 Aim, 2 Lock and
    /// 3 Bead, in declaration order.
    /// </summary>
    enum State {
        None,
        Aim,
        Lock,
        Bead
    };

    State m_leftState;
    State m_rightState;
    Transform m_panel;
    Vector2 m_panelSize;
    Transform m_aim;
    Transform m_bead;
    Transform m_burnedText;
    Text m_ammoText;
    Transform m_lock;
    Transform m_target;
    Transform m_mark;
    Transform m_diffuse;
    /// <summary>
    /// Animated between 0 and 1 by the yoyo tween in Start and used by UpdateTargetIcon to add up
    /// to 10 pixels to icon size.
    /// </summary>
    float m_diffuseSize;
    Text m_info;
    CanvasScaler m_c;
    CameraControl m_cc;
    Canvas m_canvas;

    Camera m_camera;

    void Start()
    {
        m_target = transform.Find("Target");
        m_mark = transform.Find("Mark");
        m_diffuse = transform.Find("Diffuse");

        m_panel = transform.Find("Panel");
        m_panelSize = m_panel.GetComponent<RectTransform>().sizeDelta;
        m_aim = m_panel.Find("Aim/Aim");

        m_info = m_panel.Find("Info").GetComponent<Text>();
        // Moves the label out of the panel, which UpdateSight rotates and resizes each frame, so
        // the label keeps its own orientation and size.
        m_info.transform.parent = m_panel.parent;

        m_bead = m_panel.Find("Bead");
        m_burnedText = m_panel.Find("Aim/AmmoText/Burned");
        m_ammoText = m_bead.Find("Aim/AmmoText/Text").GetComponent<Text>();
        m_lock = m_panel.Find("Lock");

        m_c = GetComponentInParent<CanvasScaler>();
        m_canvas = Utility.FindInParents<Canvas>(gameObject);
        m_camera = GameObject.Find("UICamera").transform.GetComponent<Camera>();
        m_cc = Camera.main.GetComponent<CameraControl>();

        string mapId = SingletonTemplate<MySceneManager>.Instance.currentMapConfig.ID;
        // Maps whose ID ends in "_4_3" or "_5_4" get a yellow target icon, and all others get a
        // light red one.
        if (mapId.EndsWith("_4_3") || mapId.EndsWith("_5_4"))
        {
            m_target.GetComponent<Image>().color = new Color(1, 1, 0);
        }
        else
        {
            m_target.GetComponent<Image>().color = new Color(1, 128f / 255, 128f / 255);
        }

        // m_diffuseSize starts at 0 and swings to 1 and back every half second, forever.
        DOTween.To(GetDiffuseSize, SetDiffuseSize, 1.0f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        // Incremental loops keep adding another -45 degrees each half second, giving a continuous
        // spin. SetUpdate(true) lets it run independently of Time.timeScale.
        m_target.DORotate(new Vector3(0, 0, -45), 0.5f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).SetUpdate(true);

        Aircraft.Self.onSkillChanged.AddListener(UpdateSkillReady);
        PlayerPrefData.onChanged.AddListener(OnPlayerPrefChanged);

        UpdateTargets();

        // In strafe mode the layout set here stays fixed, because UpdateSkillReady returns early
        // in that mode. A fill of 0.15 is the full gauge by the formula in UpdateSkillReady.
        if (GameInfo.StrafeMode)
        {
            m_aim.gameObject.SetActive(true);
            m_burnedText.gameObject.SetActive(true);
            m_bead.gameObject.SetActive(false);
            m_ammoText.gameObject.SetActive(false);
            m_bead.Find("AmmoCount").GetComponent<Image>().fillAmount = 0.15f;
        }
        else
        {
            m_aim.gameObject.SetActive(false);
            m_burnedText.gameObject.SetActive(false);
            m_bead.gameObject.SetActive(false);
        }
    }

    void OnPlayerPrefChanged(PlayerPrefKey key)
    {
    }

    void UpdateTargets()
    {
        for (int i = 0; i < Singleton<BattleRoom>.Instance.m_aircrafts.Count; i++)
        {
        }
    }

    /// <summary>
    /// Recomputes both slot states from scratch on every skill change. The ammo gauge is refreshed
    /// only when the changed slot holds "M_RIDICULE", and count sums that skill's charges across
    /// both slots.
    /// </summary>
    void UpdateSkillReady(string id, SkillSlot slot, SkillAction action)
    {
        if (GameInfo.StrafeMode)
        {
            return;
        }

        m_leftState = State.None;
        m_rightState = State.None;
        int count = 0;

        SkillSlot left = Aircraft.Self.LeftSkillSlot;
        if (left.Count > 0)
        {
            SkillConfig leftConfig = ConfigManager.GetSkillConfig(left.Id);
            m_leftState = (State)leftConfig.SightBead;
            if (left.Id == "M_RIDICULE")
            {
                count += left.Count;
            }
        }

        SkillSlot right = Aircraft.Self.RightSkillSlot;
        if (right.Count > 0)
        {
            SkillConfig rightConfig = ConfigManager.GetSkillConfig(right.Id);
            m_rightState = (State)rightConfig.SightBead;
            if (right.Id == "M_RIDICULE")
            {
                count += right.Count;
            }
        }

        // Hiding comes first so that the Aim and Bead checks below can re-enable widgets when the
        // other slot still needs them. Lock has its own else branch instead.
        if (m_leftState == State.None || m_rightState == State.None)
        {
            m_aim.gameObject.SetActive(false);
            m_bead.gameObject.SetActive(false);
            m_burnedText.gameObject.SetActive(false);
        }

        if (m_leftState == State.Aim || m_rightState == State.Aim)
        {
            m_aim.gameObject.SetActive(true);
        }

        if (m_leftState == State.Lock || m_rightState == State.Lock)
        {
            m_lock.gameObject.SetActive(true);
        }
        else
        {
            m_lock.gameObject.SetActive(false);
        }

        if (m_leftState == State.Bead || m_rightState == State.Bead)
        {
            m_bead.gameObject.SetActive(true);
            m_burnedText.gameObject.SetActive(true);
        }

        // The slot that changed decides whether the ammo gauge is touched. A change to any other
        // skill leaves the gauge as it was.
        if (slot.Id != "M_RIDICULE")
        {
            return;
        }

        Image ammoCount = m_bead.Find("AmmoCount").GetComponent<Image>();
        // In this sub-mode the gauge is shown full with a fixed "0" label regardless of count.
        if (GameInfo.subMode == Protocols.GameSubMode.Pve_Gem_YanMoTeLianDe)
        {
            ammoCount.fillAmount = 0.15f;
            ammoCount.color = new Color(1, 1, 1, 0.8f);
            m_ammoText.text = Utility.ColorText(Palette.White, "0");
            return;
        }

        // An empty count shows no number rather than "0".
        string text = count != 0 ? count.ToString() : string.Empty;
        // The gauge reaches 0.15 (full) at one and a half clips. For example, with 20 bullets per
        // clip, a count of 15 gives 0.15 * 15/30 = 0.075.
        ammoCount.fillAmount = 0.15f * (count / (GlobalVar.Const.GunBulletsPerClip * 1.5f));

        // Five or fewer rounds turn both the gauge and the text red as a low-ammo warning.
        if (count > 5)
        {
            ammoCount.color = new Color(1, 1, 1, 0.8f);
            m_ammoText.text = Utility.ColorText(Palette.White, text);
        }
        else
        {
            ammoCount.color = Utility.UIColor(Palette.lightRad_Battle);
            m_ammoText.text = Utility.ColorText(Palette.lightRad_Battle, text);
        }
    }

    /// <summary>
    /// Runs after every Update this frame, so it reads the camera controller's values for this
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        UpdateSight();
        UpdateMultiTargets();
    }

    void UpdateSight()
    {
        // The panel rolls with the camera's front-sight roll angle except while the camera looks
        // backward, when it stays level.
        m_panel.localPosition = m_cc.FrontSightBias;
        m_panel.rotation = Quaternion.Euler(CameraControl.Instance.Backward ? Vector3.zero : new Vector3(0, 0, m_cc.FrontSightRollingAngle));

        float rangePerFov = Aircraft.Self.AimRange / Camera.main.fieldOfView;
        // This makes the panel height equal rangePerFov times the reference height while keeping
        // its aspect ratio. For example, an aim range of 30 with a 60-degree FOV and 1080
        // reference height gives a height of 540.
        Vector2 sightSize = m_panelSize * (rangePerFov / (m_panelSize.y / m_c.referenceResolution.y));
        m_panel.GetComponent<RectTransform>().sizeDelta = sightSize;

        if (Aircraft.Self.Target)
        {
            UpdateTargetIcon(Aircraft.Self.Target, m_target);

            // Aircraft targets get no label. Other targets show their name above the icon, purple
            // for a Keeper and light red otherwise.
            if (Aircraft.Self.Target is Aircraft)
            {
                m_info.text = string.Empty;
            }
            else
            {
                m_info.text = Aircraft.Self.Target.Name;
                Bounds g = Aircraft.Self.Target.Bounds;
                m_info.transform.position = Utility.WordToUIWordPoint(g.center);

                Transform t = m_info.transform;
                // Lifts the label by half the target icon's height so it sits just above the icon.
                t.localPosition = t.localPosition + new Vector3(0, m_target.GetComponent<RectTransform>().sizeDelta.y / 2f);

                if (Aircraft.Self.Target is Keeper)
                {
                    m_info.color = new Color(235f / 255, 135f / 255, 1, 1);
                }
                else
                {
                    m_info.color = new Color(255f / 255, 129f / 255, 129f / 255, 1);
                }
            }

            if (GameInfo.subMode == Protocols.GameSubMode.Pve_Gem_YanMoTeLianDe)
            {
                m_info.text = string.Empty;
            }
        }
        else if (m_target.gameObject.activeSelf)
        {
            m_info.text = string.Empty;
            m_target.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Icons are created lazily and stored on each TargetData, so each target gets at most one mark
    /// and one lock icon. Null or disabled keys are skipped.
    /// </summary>
    void UpdateMultiTargets()
    {
        if (!GameInfo.StrafeMode)
        {
            return;
        }

        foreach (var kv in Aircraft.Self.MultiTargets)
        {
            TargetData td = kv.Value;

            if (kv.Key == null || !kv.Key.enabled)
            {
                continue;
            }

            // Unlocked targets get a clone of the mark that flashes between yellow and dark red
            // and follows the target's bounds centre.
            if (td.state == NPCTargetState.None)
            {
                if (td.markIcon == null)
                {
                    td.markIcon = Instantiate(m_mark.gameObject);
                    td.markIcon.SetActive(true);
                    // Passing false keeps the clone's local layout relative to the mark's parent
                    // rather than its world pose.
                    td.markIcon.transform.SetParent(m_mark.parent, false);
                    td.markIcon.GetComponent<Image>().color = Color.yellow;
                    td.markIcon.GetComponent<Image>().DOColor(Utility.UIColor(Palette.DarkRad_Battle), 0.25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                }

                Bounds eb = kv.Key.Bounds;
                Vector2 pos = Utility.WordToUIWordPoint(eb.center);
                td.markIcon.transform.position = pos;
            }
            else if (td.state == NPCTargetState.Locked || td.state == NPCTargetState.Fired)
            {
                if (td.lockIcon == null)
                {
                    td.lockIcon = Instantiate(m_target.gameObject);
                    td.lockIcon.transform.SetParent(m_target.parent, false);
                    // The source icon is mid-spin, so the clone's rotation is reset before it
                    // starts its own endless spin.
                    td.lockIcon.transform.rotation = Quaternion.identity;
                    td.lockIcon.transform.DOLocalRotate(new Vector3(0, 0, -45), 0.5f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);

                    // The yellow burst plays only once, when the lock icon is first created. It
                    // grows to 1.3 times its size, fades out over 0.2 seconds, and then destroys
                    // itself.
                    if (td.AimDiffuseIcon == null)
                    {
                        td.AimDiffuseIcon = Instantiate(m_diffuse.gameObject);
                        td.AimDiffuseIcon.transform.SetParent(m_diffuse.parent, false);
                        td.AimDiffuseIcon.GetComponent<Image>().color = Color.yellow;
                        td.AimDiffuseIcon.SetActive(true);
                        td.AimDiffuseIcon.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.2f);
                        td.AimDiffuseIcon.GetComponent<CanvasGroup>().DOFade(0, 0.2f).OnComplete(() => { Destroy(td.AimDiffuseIcon); });
                    }
                }

                // After the burst is destroyed, Unity's null comparison is true, so the burst
                // stops being repositioned.
                if (td.AimDiffuseIcon != null)
                {
                    Bounds bs = kv.Key.Bounds;
                    td.AimDiffuseIcon.transform.position = Utility.WordToUIWordPoint(bs.center);
                }

                if (td.lockIcon != null)
                {
                    td.lockIcon.SetActive(true);
                    UpdateTargetIcon(td.target, td.lockIcon.transform);
                }
            }
        }
    }

    /// <summary>
    /// Places icon over entity target and sizes it to target's on-screen width. Does nothing when target is
    /// null.
    /// </summary>
    void UpdateTargetIcon(Entity target, Transform icon)
    {
        if (target == null)
        {
            return;
        }

        icon.gameObject.SetActive(true);
        icon.transform.position = Utility.WordToUIWordPoint(target.Bounds.center);

        // Projects the target centre and a point half the bounds width to the camera's right into
        // screen space. Twice their x difference is the target's on-screen width.
        Vector3 off = Camera.main.WorldToScreenPoint(target.Bounds.center + Camera.main.transform.right * target.Bounds.size.x / 2f);
        Vector3 pos = Camera.main.WorldToScreenPoint(target.Bounds.center);
        float r = (off.x - pos.x) * 2;
        // The width is limited to 40 to 150 pixels, then the pulse adds up to 10. For example, a
        // width of 200 clamps to 150 and becomes 155 when m_diffuseSize is 0.5.
        r = Mathf.Clamp(r, 40, 150);
        r = Mathf.Lerp(r, r + 10, m_diffuseSize);
        icon.GetComponent<RectTransform>().sizeDelta = new Vector2(r, r);
    }

    /// <summary>
    /// The aim is hidden when neither slot is on. Otherwise it is shown only if at least one slot
    /// has a positive attack range.
    /// </summary>
    void UpdateAimActive()
    {
        if (!Aircraft.Self.LeftSkillSlot.On && !Aircraft.Self.RightSkillSlot.On)
        {
            m_aim.gameObject.SetActive(false);
            return;
        }

        if (Aircraft.Self.LeftSkillSlot.AttackRange > 0 || Aircraft.Self.RightSkillSlot.AttackRange > 0)
        {
            m_aim.gameObject.SetActive(true);
        }
        else
        {
            m_aim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Getter and setter used by the DOTween.To call in Start to drive m_diffuseSize.
    /// </summary>
    float GetDiffuseSize()
    {
        return m_diffuseSize;
    }

    void SetDiffuseSize(float size)
    {
        m_diffuseSize = size;
    }
}

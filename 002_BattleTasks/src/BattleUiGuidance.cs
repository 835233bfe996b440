/*
 * Drives on-screen tutorial hints for the battle guide: a pulsing hand prefab, a mirrored copy of
 * it and a rotating tip object, all placed under the Canvas child. Start looks up the
 * control-layout children and computes anchor positions, then SetTask reacts to each task start
 * from BattleGuidance by setting the tip text and starting the hint animation for that task, and
 * SetTaskOver hides the hints when the task finishes. While the elude task runs, Update repeats
 * hand pulses or tilt hints on timers, and the mode depends on PlayerPrefData.AvoidMode and the
 * layout that InitDodge detected. A ControlMode preference change reruns InitDodge and reapplies
 * the current task so positions follow the new layout.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using DG.Tweening;

public class BattleUiGuidance : MonoBehaviour
{
    private Transform FireButton;
    private Transform AvoidButton;
    private Transform MoveDiagram;
    private Transform DodgeBar;
    /// <summary>
    /// Local position of the target child of the fire bar, shifted 200 units right for the
    /// MoveDiagram and DodgeBar layouts.
    /// </summary>
    private Vector3 hitTargetPos;
    private float radius;
    /// <summary>
    /// Positions of the layout's joystick-related children, used as start points for the press,
    /// pulse and slide hints.
    /// </summary>
    private Vector3 joystickNormalPos;
    private Vector3 joystickFingerPos;
    private Coroutine coroutine = null;
    private Text TipText;

    private GameObject HandObj;
    private GameObject handinst;
    private GameObject rotTips;
    /// <summary>
    /// Resting hand position, the left edge of the target circle: hitTargetPos.x minus radius.
    /// </summary>
    private Vector3 joystickPos;
    /// <summary>
    /// Seconds of unscaled time since the last elude hint cycle, reset by Update when a cycle
    /// repeats.
    /// </summary>
    private float slidetime;
    private CanvasGroup progressCanvasGroup;
    /// <summary>
    /// True only for the MoveDiagram and DodgeBar layouts, where the elude hint points at the
    /// missile position or uses the tilt tip.
    /// </summary>
    private bool showTips = false;
    private bool showSpecialTips = false;
    /// <summary>
    /// Last angle applied to rotTips, so each tween update rotates only by the change since the
    /// previous frame.
    /// </summary>
    private float rotAngle;
    private Vector3 missilePos;
    /// <summary>
    /// Realtime deadline for the next hand pulse in AvoidMode 0; SetTask sets it to float.MaxValue
    /// outside the elude task so the pulse never fires.
    /// </summary>
    private float JoystickShowTime;

    private BattleGuidance battleGuidance;
    
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance","CA1822")]
    private void Awake()
    {
        // battleGuidance is only assigned when the component exists, and OnEnable, OnDisable,
        // Update and SetTask all dereference it.
        if (Aircraft.Self.GetComponent<BattleGuidance>())
        {
            battleGuidance = Aircraft.Self.GetComponent<BattleGuidance>();
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance","CA1822")]
    private void Start()
    {
        Init();
        PlayerPrefData.onChanged.AddListener(PlayerPrefChanged);
    }

    private void OnDestroy()
    {
        PlayerPrefData.onChanged.RemoveListener(PlayerPrefChanged);
    }

    private void OnEnable()
    {
        battleGuidance.doTwistAnim.AddListener(PlayDodgeTween);
        battleGuidance.onTaskStart.AddListener(SetTask);
        battleGuidance.onTaskDone.AddListener(SetTaskOver);
    }

    private void OnDisable()
    {
        battleGuidance.onTaskStart.RemoveListener(SetTask);
        battleGuidance.onTaskDone.RemoveListener(SetTaskOver);
        battleGuidance.doTwistAnim.RemoveListener(PlayDodgeTween);
    }

    private void Update()
    {
        // During the missile attack task the hand is shown only while the aircraft has the skill
        // looked up by that numeric key, and this is checked every frame.
        if (battleGuidance.currentTaskIdIndex == TaskID.GuideMissileAtk)
        {
            if (Aircraft.Self.HaveSkill(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(44554)))
            {
                HandObj.SetActive(true);
            }
            else
            {
                HandObj.SetActive(false);
            }
        }

        if (battleGuidance.currentTaskIdIndex != TaskID.GuideElude)
        {
            return;
        }
        // A paused game freezes the elude hint timers, but the tweens already started keep running
        // because they use unscaled time.
        if (Time.timeScale == 0)
        {
            return;
        }

        slidetime += Time.unscaledDeltaTime;
        if (showTips)
        {
            // Tilt mode: every 3 seconds rotTips is reset and showSpecialTips is cleared, which
            // lets RotateGuideEffect start a fresh swing.
            if (PlayerPrefData.AvoidMode == 1)
            {
                HandObj.SetActive(false);
                if (slidetime >= 3f)
                {
                    showSpecialTips = false;
                    rotTips.SetActive(true);
                    rotTips.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    slidetime = 0f;
                }
                RotateGuideEffect();
            }
            else if (PlayerPrefData.AvoidMode == 0 && JoystickShowTime < Time.realtimeSinceStartup)
            {
                SpawnHand(missilePos);
                JoystickShowTime = Time.realtimeSinceStartup + 1.5f;
            }
        }
        else if (PlayerPrefData.AvoidMode == 1)
        {
            rotTips.SetActive(false);
            if (slidetime >= 1.5f)
            {
                PlayDodgeTween();
                slidetime = 0f;
            }
            UpdateAppearEffect();
        }
        else if (PlayerPrefData.AvoidMode == 0 && JoystickShowTime < Time.realtimeSinceStartup)
        {
            SpawnHand(hitTargetPos);
            JoystickShowTime = Time.realtimeSinceStartup + 1.5f;
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance","CA1822")]
    private void PlayerPrefChanged(PlayerPrefKey key)
    {
        // Only ControlMode matters here; any other key is ignored.
        switch (key)
        {
            case PlayerPrefKey.ControlMode:
                InitDodge();
                // Replays the current task so its hint uses the positions InitDodge has just
                // recomputed.
                SetTask(battleGuidance.currentTaskIdIndex);
                break;
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance","CA1822")]
    private void SetTask(TaskID taskIndex)
    {
        string cache;
        // HandObj is destroyed and nulled when the Done task runs, so later task events do
        // nothing.
        if (HandObj == null)
        {
            return;
        }
        // Stops any earlier DelayDisAnim before a new task can start another one.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        HandObj.SetActive(true);
        // The default tip comes from the task config for the current task index, not from the
        // taskIndex argument.
        cache = ConfigManager.GetGuideTaskConfig(battleGuidance.currentTaskIdIndex.ToString()).Desc;
        TipText.text = cache;
        TipText.color = new Color(1f, 0.84313726f, 0.20784314f, 1f);

        // In the elude task the tip depends on the layout and avoid mode, and the first joystick
        // pulse is due on the next Update.
        if (taskIndex == TaskID.GuideElude)
        {
            JoystickShowTime = Time.realtimeSinceStartup;
            if (showTips)
            {
                if (PlayerPrefData.AvoidMode == 1)
                {
                    TipText.text = StringManager.GetString(56938);
                }
                else
                {
                    TipText.text = StringManager.GetString(56974);
                }
            }
            else if (PlayerPrefData.AvoidMode == 0)
            {
                TipText.text = StringManager.GetString(57010);
            }
            else
            {
                TipText.text = cache;
            }
        }
        else
        {
            // Cancels a fade still running from SetTaskOver and shows the progress bar fully
            // again.
            progressCanvasGroup.DOKill();
            progressCanvasGroup.alpha = 1f;
            JoystickShowTime = float.MaxValue;
        }

        // With progress already made, the tip shows the attempts left and a count such as "1/3";
        // with MissleAttackTime 3 and a count of 1, it gets 2 and "1/3". The elude branch also
        // uses MissleAttackTime as the total.
        if (taskIndex == TaskID.GuideGetMissileSkill && battleGuidance.MissleAttackCount != 0)
        {
            TipText.text = string.Format(StringManager.GetString(57046), battleGuidance.MissleAttackTime - battleGuidance.MissleAttackCount, battleGuidance.MissleAttackCount + "/" + battleGuidance.MissleAttackTime);
        }
        else if (taskIndex == TaskID.GuideElude && battleGuidance.EludeCount != 0)
        {
            TipText.text = string.Format(StringManager.GetString(57100), battleGuidance.MissleAttackTime - battleGuidance.EludeCount, battleGuidance.EludeCount + "/" + battleGuidance.MissleAttackTime);
        }

        // Kills the tweens on the hand, its children and the annulus image, so the infinite loops
        // of the previous task don't stack with the new ones.
        HandObj.transform.Find("57146").DOKill();
        HandObj.transform.Find("57146").GetComponent<Image>().DOKill();
        HandObj.transform.Find("57164").DOKill();
        HandObj.transform.DOKill();

        switch (battleGuidance.currentTaskIdIndex)
        {
            case TaskID.GuideStart:
                break;
            case TaskID.GuideControl:
                base.transform.Find("BtnSkip").gameObject.SetActive(true);
                HandObj.SetActive(true);
                // StartCoroutine runs DelayDisAnim up to its first yield at once, so the hand is
                // hidden during this call.
                coroutine = StartCoroutine(DelayDisAnim());
                break;
            case TaskID.GuideSpeedUP:
                SpawnHandEffect(joystickFingerPos);
                break;
            case TaskID.GuideGetSkill:
                HandObj.SetActive(true);
                handinst.SetActive(false);
                coroutine = StartCoroutine(DelayDisAnim());
                break;
            case TaskID.GuideGetMissileSkill:
                coroutine = StartCoroutine(DelayDisAnim());
                break;
            case TaskID.GuideBurnSkill:
                // The hand slides from the joystick position to a point 200 units above it.
                SlideUpEffect(new Vector3(joystickNormalPos.x, joystickNormalPos.y + 200f));
                break;
            case TaskID.GuideElude:
                HandObj.SetActive(false);
                // The button that Init disabled becomes usable only once the elude task starts.
                base.transform.Find("57224").GetComponent<Button>().interactable = true;
                break;
            case TaskID.GuideMissileAtk:
                SpawnHandEffect(joystickNormalPos);
                break;
            case TaskID.GuideMissileAimAt:
                coroutine = StartCoroutine(DelayDisAnim());
                break;
            case TaskID.GuideEnd:
                HandObj.SetActive(false);
                break;
            case TaskID.Done:
                // Destroys the hand for good; the HandObj null check at the top of SetTask depends
                // on this assignment.
                Destroy(HandObj);
                HandObj = null;
                UIManager.ShowUI(UIInfo.GuidanceOverPanel, false);
                base.transform.Find("BtnSkip").gameObject.SetActive(false);
                break;
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance","CA1822")]
    private void SetTaskOver(TaskID taskIndex)
    {
        if (HandObj != null)
        {
            HandObj.SetActive(false);
        }
        if (handinst != null)
        {
            handinst.SetActive(false);
        }
        if (rotTips != null)
        {
            rotTips.SetActive(false);
        }
        // Fades the progress bar out over 0.5 seconds; SetTask or PlayDodgeTween sets alpha back
        // to 1.
        progressCanvasGroup.DOFade(0f, 0.5f);
    }       

    private IEnumerator DelayDisAnim()
    {
        HandObj.SetActive(false);
        yield break;
    }

    private void InitDodge()
    {
        Transform target;

        // Checks run in a fixed order, and the first active layout decides the positions. If none
        // is active, the fields keep their old values and only joystickPos is recomputed.
        if (FireButton.gameObject.activeSelf)
        {
            target = FireButton.Find("57462");
            hitTargetPos = target.localPosition;
            // Radius is half the target's rect height; a height of 120 gives 60.
            radius = target.GetComponent<RectTransform>().rect.height / 2f;
            joystickNormalPos = FireButton.Find("56188").localPosition;
            joystickFingerPos = FireButton.Find("48176").localPosition;
            showTips = false;
        }
        else if (AvoidButton.gameObject.activeSelf)
        {
            target = AvoidButton.Find("57462");
            hitTargetPos = target.localPosition;
            radius = target.GetComponent<RectTransform>().rect.height / 2f;
            joystickNormalPos = AvoidButton.Find("56188").localPosition;
            joystickFingerPos = AvoidButton.Find("48176").localPosition;
            showTips = false;
        }
        else if (MoveDiagram.gameObject.activeSelf)
        {
            // These layouts have no target of their own, so the fire bar's target is used, shifted
            // 200 units right.
            target = FireButton.Find("57462");
            hitTargetPos = new Vector3(target.localPosition.x + 200f, target.localPosition.y, target.localPosition.z);
            radius = target.GetComponent<RectTransform>().rect.height / 2f;
            joystickNormalPos = MoveDiagram.Find("56458").localPosition;
            joystickFingerPos = MoveDiagram.Find("56560").localPosition;
            showTips = true;
            missilePos = MoveDiagram.Find("56508").localPosition;
        }
        else if (DodgeBar.gameObject.activeSelf)
        {
            target = FireButton.Find("57462");
            hitTargetPos = new Vector3(target.localPosition.x + 200f, target.localPosition.y, target.localPosition.z);
            radius = target.GetComponent<RectTransform>().rect.height / 2f;
            joystickNormalPos = DodgeBar.Find("56188").localPosition;
            joystickFingerPos = DodgeBar.Find("56560").localPosition;
            showTips = true;
            missilePos = DodgeBar.Find("56508").localPosition;
        }

        // With hitTargetPos (300, -100) and radius 60, joystickPos becomes (240, -100, 0).
        joystickPos = new Vector3(hitTargetPos.x - radius, hitTargetPos.y, 0f);
    }

    private void Init()
    {
        FireButton = base.transform.Find("FireBar");
        AvoidButton = base.transform.Find("56310");
        MoveDiagram = base.transform.Find("56358");
        DodgeBar = base.transform.Find("56654");
        // InitDodge must run before the hand is created, because the hand starts at joystickPos.
        InitDodge();
        progressCanvasGroup = base.transform.Find("ProgressBar").GetComponent<CanvasGroup>();
        TipText = base.transform.Find("Progress/TipText").GetComponent<Text>();

        HandObj = Instantiate(AssetManager.Load(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(57336))) as GameObject;
        // handinst is a clone of the hand, mirrored on x, tilted -20 degrees and parked at (-200,
        // -200); only the GuideGetSkill case touches it afterwards.
        handinst = Instantiate(HandObj);
        HandObj.transform.SetParent(base.transform.Find("Canvas"), false);
        handinst.transform.SetParent(base.transform.Find("Canvas"), false);
        HandObj.transform.localPosition = joystickPos;
        handinst.transform.localScale = new Vector3(-1, 1, 1);
        handinst.transform.rotation = Quaternion.Euler(0, 0, -20);
        handinst.transform.localPosition = new Vector2(-200, -200);
        HandObj.SetActive(false);
        handinst.SetActive(false);

        rotTips = Instantiate(AssetManager.Load(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(57396))) as GameObject;
        rotTips.transform.SetParent(base.transform.Find("Canvas"), false);
        rotTips.SetActive(false);
        rotTips.transform.localPosition = new Vector3(0, 0, 200);

        // This button stays non-interactable until SetTask enters the elude task.
        base.transform.Find("57224").GetComponent<Button>().interactable = false;
    }

    private void SpawnHandEffect(Vector3 pos)
    {
        bool showAnnulus = false;
        float animTime = 0.5f;
        Transform annulus;
        Transform hand;

        HandObj.SetActive(true);
        annulus = HandObj.transform.Find("57146");
        hand = HandObj.transform.Find("57164");
        HandObj.transform.localPosition = pos;
        hand.localScale = Vector3.one;

        // The hand shrinks to 0.8 and back forever, each way taking 0.5 seconds. The flag flips on
        // each step, so the annulus bursts only on every other step: at 0.5 s, 1.5 s and so on,
        // each time the hand has finished shrinking.
        hand.DOScale(0.8f, animTime).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).SetEase(Ease.InBack).OnStepComplete(delegate
        {
            showAnnulus = !showAnnulus;
            if (showAnnulus)
            {
                annulus.localScale = Vector3.zero;
                annulus.GetComponent<Image>().color = Color.white;
                annulus.DOScale(1f, animTime).SetUpdate(true);
                annulus.GetComponent<Image>().DOFade(0f, animTime).SetEase(Ease.InQuart).SetUpdate(true);
            }
        });
    }

    /// <summary>
    /// A short version of SpawnHandEffect that plays two quick taps and then stops, so Update calls
    /// it again on its 1.5-second timer.
    /// </summary>
    private void SpawnHand(Vector3 pos)
    {
        bool showAnnulus = false;
        float animTime = 0.25f;
        Transform annulus;
        Transform hand;

        HandObj.SetActive(true);
        annulus = HandObj.transform.Find("57146");
        hand = HandObj.transform.Find("57164");
        HandObj.transform.localPosition = pos;
        hand.localScale = Vector3.one;

        // Both tweens share this callback and its flag. Steps end at 0.25, 0.5, 0.65 and 0.9
        // seconds, so the annulus bursts at 0.25 and 0.65, once per tap.
        TweenCallback onStep = delegate
        {
            showAnnulus = !showAnnulus;
            if (showAnnulus)
            {
                annulus.localScale = Vector3.zero;
                annulus.GetComponent<Image>().color = Color.white;
                annulus.DOScale(1f, animTime).SetUpdate(true);
                annulus.GetComponent<Image>().DOFade(0f, animTime).SetEase(Ease.InQuart).SetUpdate(true);
            }
        };

        hand.DOScale(0.8f, animTime).SetLoops(2, LoopType.Yoyo).SetUpdate(true).SetEase(Ease.InBack).OnStepComplete(onStep);
        hand.DOScale(0.8f, animTime).SetLoops(2, LoopType.Yoyo).SetUpdate(true).SetEase(Ease.InBack).SetDelay(0.4f).OnStepComplete(onStep);
    }

    private void RotateGuideEffect()
    {
        float duration = 1f;
        float angle = 20f;

        // After two swing durations, 2 seconds of slidetime, the tip is hidden even if the swing
        // has not finished.
        if (slidetime >= duration * 2f)
        {
            this.DOKill();
            rotTips.gameObject.SetActive(false);
        }

        if (!showSpecialTips)
        {
            showSpecialTips = true;
            rotAngle = angle;
            // The axis is the up vector tilted about x by the device pitch read from gyro gravity.
            // The first rotation applies +20 degrees, and the tween then moves angle to -20 and
            // back.
            rotTips.transform.RotateAround(rotTips.transform.position, Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Acos(Input.gyro.gravity.y) - 90f, Vector3.right) * Vector3.up, angle);
            DOTween.To(() => angle, v => angle = v, -angle, duration).SetUpdate(true).SetEase(Ease.InOutQuad).SetLoops(2, LoopType.Yoyo).OnUpdate(delegate
            {
                // Only the change since the last frame is applied, so the total rotation always
                // equals the current angle. At the end of the first loop it is -20 degrees.
                rotTips.transform.RotateAround(rotTips.transform.position, Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Acos(Input.gyro.gravity.y) - 90f, Vector3.right) * Vector3.up, angle - rotAngle);
                rotAngle = angle;
            }).OnComplete(delegate
            {
                rotTips.gameObject.SetActive(false);
            });
        }
    }

    private void UpdateAppearEffect()
    {
        Vector3 position1;
        Vector3 position2;
        float interval;

        // With joystickPos.x 240 and radius 60, the hand moves from x 300, the target centre, to
        // 360 and back.
        position1 = joystickPos + new Vector3(radius, 0, 0);
        position2 = joystickPos + new Vector3(2f * radius, 0, 0);
        interval = 0.5f;

        // Slides out over 0.5 seconds and back over 0.5 seconds, then the hand hides until Update
        // resets slidetime at 1.5 seconds. At slidetime 0.25 the hand is halfway, at x 330.
        if (slidetime <= interval)
        {
            HandObj.transform.localPosition = Vector3.Lerp(position1, position2, slidetime / interval);
        }
        else if (slidetime < interval * 2)
        {
            HandObj.transform.localPosition = Vector3.Lerp(position2, position1, (slidetime - interval) / interval);
        }
        else
        {
            HandObj.SetActive(false);
        }
    }

    private void SlideUpEffect(Vector3 vec)
    {
        HandObj.transform.localPosition = joystickNormalPos;
        // Loops forever with the default restart, jumping back to the start point every second.
        // SetTask kills it through HandObj.transform.DOKill.
        HandObj.transform.DOLocalMove(vec, 1, false).SetLoops(-1);
    }

    /// <summary>
    /// Called by BattleGuidance's doTwistAnim event and by Update's tilt-mode timer. It restores
    /// the progress bar and shows the annulus at 0.8 scale with full opacity, without animating it.
    /// </summary>
    private void PlayDodgeTween()
    {
        Transform annulus;

        progressCanvasGroup.alpha = 1f;
        HandObj.SetActive(true);
        annulus = HandObj.transform.Find("57146");
        annulus.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        annulus.GetComponent<Image>().color = Color.white;
        annulus.gameObject.SetActive(true);
    }
}

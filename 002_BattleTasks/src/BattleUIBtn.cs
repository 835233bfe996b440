/*
 * Drives the battle HUD's on-screen controls: four alternative button layouts, of which one is
 * shown at a time, plus keyboard shortcuts. Awake looks up every layout's widgets, and Start wires
 * their input handlers, picks the layout from player preferences and records its default
 * positions. ApplyControlLayout fills the shared Cache with the shown layout's widgets, and Update
 * redraws cooldown and energy shadows, button enablement and the rocker knob from it each frame.
 * Skill-slot changes from the aircraft and preference changes re-run the layout and rebind the
 * shoot buttons, so Cache and the current left and right slots must always match the visible
 * layout.
 */
using Configs;
using DG.Tweening;
using Protocols;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngineExt;

public partial class BattleUIBtn : MonoBehaviour
{
    /// <summary>
    /// Child names under each shoot button: the skill icon image and the text that shows the
    /// remaining count.
    /// </summary>
    private const string IconPath = "Icon";
    private const string CountPath = "Count";
    /// <summary>
    /// Inclusive bounds on the integer value of a PlayerPrefKey; any key from 23 through 40 (both
    /// ends included) rebuilds the whole layout in OnPrefsValueChanged.
    /// </summary>
    private const int FirstPositionKey = 23;
    private const int LastPositionKey = 40;

    /// <summary>
    /// Largest distance the rocker knob may move from its origin, in the knob's local units; set
    /// once in Awake from the left layout's rocker and used by UpdateRocker for every layout.
    /// </summary>
    private float rockerRange;

    private Transform leftControl;
    private Transform leftControlLeft;
    private Transform leftControlRight;
    private Transform leftControlAvoid;
    private Transform leftControlSpeedUp;
    private Transform leftControlEnergy;
    private Transform leftControlRocker;
    /// <summary>
    /// Knob local position captured in Awake before any layout code runs. Saved layouts move the
    /// rocker's parent, not the knob, so this origin stays valid after repositioning.
    /// </summary>
    private Vector2 leftControlRockerOrigin;
    private Transform leftControlBackward;
    private Transform rightControl;
    private Transform rightControlLeft;
    private Transform rightControlRight;
    private Transform rightControlAvoid;
    private Transform rightControlSpeedUp;
    private Transform rightControlEnergy;
    private Transform rightControlRocker;
    private Vector2 rightControlRockerOrigin;
    private Transform rightControlBackward;
    private Transform speedUp2Control;
    private Transform speedUp2Left0;
    private Transform speedUp2Right0;
    private Transform speedUp2Left1;
    private Transform speedUp2Right1;
    private Transform speedUp2AvoidLeft;
    private Transform speedUp2AvoidRight;
    private Transform speedUp2SpeedUpLeft;
    private Transform speedUp2SpeedUpRight;
    private Transform speedUp2EnergyLeft;
    private Transform speedUp2EnergyRight;
    private Transform speedUp2BackwardLeft;
    private Transform speedUp2BackwardRight;
    private Transform speedUp1Control;
    private Transform speedUp1Left;
    private Transform speedUp1Right;
    private Transform speedUp1EnergyLeft;
    private Transform speedUp1EnergyRight;
    private Transform speedUp1SpeedUpLeft;
    private Transform speedUp1SpeedUpRight;
    private Transform speedUp1BackwardLeft;
    private Transform speedUp1BackwardRight;
    private Transform speedUp1AvoidLeft;
    private Transform speedUp1AvoidRight;
    /// <summary>
    /// Skill slots currently bound to the left and right shoot buttons; OnSkillChanged replaces
    /// them, and the cooldown and enablement refreshes read them every frame.
    /// </summary>
    private SkillSlot CurrentSkillSlotL;
    private SkillSlot CurrentSkillSlotR;

    /// <summary>
    /// Widgets of the layout that is shown now. A null field means that layout has no such widget,
    /// and Update skips it.
    /// </summary>
    private CurrentInfoStruct Cache;
    /// <summary>
    /// Energy needed by the spare speed-up skill, read from config in Start; RefreshEnergyFill
    /// divides by it to size the energy shadow.
    /// </summary>
    private float speedAndHPgap;
    /// <summary>
    /// Looping brightness tweens, one per shoot button, created paused by CreateFlashTweens and
    /// restarted by PlayLeftFlash or PlayRightFlash when a skill becomes aim-locked.
    /// </summary>
    private Tween leftFlashTween;
    private Tween rightFlashTween;
    private Tween leftFlashTween1;
    private Tween rightFlashTween1;
    private float flashBrightness;
    /// <summary>
    /// Handle of the coroutine started by the Space key, kept so that releasing the key can stop
    /// it.
    /// </summary>
    private Coroutine shootNpcCtor;

    /// <summary>
    /// Screen-space center and radius of the active rocker background, recomputed by
    /// ApplyControlLayout whenever the rocker layout or position changes.
    /// </summary>
    public Vector2 RockPostion;
    public float RockRad;

    public SkillSlot SkillSlotL { get{return CurrentSkillSlotL;}}
    public SkillSlot SkillSlotR { get{return CurrentSkillSlotR;}}

    /// <summary>
    /// Transform.Find returns null for a missing path, so renaming any child in the prefab makes a
    /// later Find or the Start wiring throw a NullReferenceException.
    /// </summary>
    void Awake()
    {
        leftControl = transform.Find("Control");
        leftControlLeft = leftControl.Find("A_Left");
        leftControlRight = leftControl.Find("B_Right");
        leftControlAvoid = leftControl.Find("Avoid");
        leftControlSpeedUp = leftControl.Find("SpeedUp");
        leftControlEnergy = leftControl.Find("Energy");
        leftControlRocker = leftControl.Find("Rocker/Rocker");
        leftControlRockerOrigin = leftControlRocker.localPosition;
        // Example: a rocker background 200 wide with an 80-wide knob gives 0.5 * (200 - 80) = 60,
        // so the knob's edge stops at the background's edge.
        rockerRange = 0.5f * (leftControlRocker.parent.GetComponent<RectTransform>().sizeDelta.x - leftControlRocker.GetComponent<RectTransform>().sizeDelta.x);//摇杆最大位移
        leftControlBackward = leftControl.Find("Backward");

        rightControl = transform.Find("Control_Recommend");
        rightControlLeft = rightControl.Find("A_Left");
        rightControlRight = rightControl.Find("B_Right");
        rightControlAvoid = rightControl.Find("Avoid");
        rightControlSpeedUp = rightControl.Find("SpeedUp");
        rightControlEnergy = rightControl.Find("Energy");
        rightControlRocker = rightControl.Find("Rocker/Rocker");
        rightControlRockerOrigin = rightControlRocker.localPosition;
        rightControlBackward = rightControl.Find("Backward");

        speedUp2Control = transform.Find("Standard_SpeedUp2_Control");
        speedUp2Left0 = speedUp2Control.Find("A_Left0");
        speedUp2Right0 = speedUp2Control.Find("B_Right0");
        speedUp2Left1 = speedUp2Control.Find("A_Left1");
        speedUp2Right1 = speedUp2Control.Find("B_Right1");
        speedUp2AvoidLeft = speedUp2Control.Find("Avoid/Mian");
        speedUp2AvoidRight = speedUp2Control.Find("Avoid/Super");
        speedUp2SpeedUpLeft = speedUp2Control.Find("C_SpeedUp/SpeedUpLeft");
        speedUp2SpeedUpRight = speedUp2Control.Find("D_SpeedUp/SpeedUpRight");
        speedUp2EnergyLeft = speedUp2Control.Find("EnergyLeft");
        speedUp2EnergyRight = speedUp2Control.Find("EnergyRight");
        speedUp2BackwardLeft = speedUp2Control.Find("BackwardLeft");
        speedUp2BackwardRight = speedUp2Control.Find("BackwardRight");

        speedUp1Control = transform.Find("Standard_SpeedUp1_Control");
        speedUp1Left = speedUp1Control.Find("A_Left");
        speedUp1Right = speedUp1Control.Find("B_Right");
        speedUp1EnergyLeft = speedUp1Control.Find("EnergyLeft");
        speedUp1EnergyRight = speedUp1Control.Find("EnergyRight");
        speedUp1SpeedUpLeft = speedUp1Control.Find("C_SpeedUp/SpeedUpLeft");
        speedUp1SpeedUpRight = speedUp1Control.Find("D_SpeedUp/SpeedUpRight");
        speedUp1BackwardLeft = speedUp1Control.Find("BackwardLeft");
        speedUp1BackwardRight = speedUp1Control.Find("BackwardRight");
        speedUp1AvoidLeft = speedUp1Control.Find("Avoid/Mian");
        speedUp1AvoidRight = speedUp1Control.Find("Avoid/Super");
    }

    /// <summary>
    /// The Avoid, Backward and SpeedUp handlers are attached to all four layouts, so switching
    /// layouts later needs no rewiring.
    /// </summary>
    void Start()
    {
        leftControlAvoid.GetComponent<Button>().onClick.AddListener(OnAvoidClick);
        rightControlAvoid.GetComponent<Button>().onClick.AddListener(OnAvoidClick);
        speedUp2AvoidLeft.GetComponent<Button>().onClick.AddListener(OnAvoidClick);
        speedUp2AvoidRight.GetComponent<Button>().onClick.AddListener(OnAvoidClick);
        speedUp1AvoidLeft.GetComponent<Button>().onClick.AddListener(OnAvoidClick);
        speedUp1AvoidRight.GetComponent<Button>().onClick.AddListener(OnAvoidClick);

        // Backward only needs the press, so it uses the plain onDown callback. SpeedUp uses
        // onDownEventData because OnSpeedUpDown needs the pointer data to place its animation.
        EventTriggerListener.GetObjectComponent(leftControlBackward.gameObject).onDown = OnBackwardDown;
        EventTriggerListener.GetObjectComponent(rightControlBackward.gameObject).onDown = OnBackwardDown;
        EventTriggerListener.GetObjectComponent(speedUp2BackwardLeft.gameObject).onDown = OnBackwardDown;
        EventTriggerListener.GetObjectComponent(speedUp2BackwardRight.gameObject).onDown = OnBackwardDown;
        EventTriggerListener.GetObjectComponent(speedUp1BackwardLeft.gameObject).onDown = OnBackwardDown;
        EventTriggerListener.GetObjectComponent(speedUp1BackwardRight.gameObject).onDown = OnBackwardDown;

        EventTriggerListener.GetObjectComponent(leftControlSpeedUp.gameObject).onDownEventData = OnSpeedUpDown;
        EventTriggerListener.GetObjectComponent(rightControlSpeedUp.gameObject).onDownEventData = OnSpeedUpDown;
        EventTriggerListener.GetObjectComponent(speedUp2SpeedUpLeft.gameObject).onDownEventData = OnSpeedUpDown;
        EventTriggerListener.GetObjectComponent(speedUp2SpeedUpRight.gameObject).onDownEventData = OnSpeedUpDown;
        EventTriggerListener.GetObjectComponent(speedUp1SpeedUpLeft.gameObject).onDownEventData = OnSpeedUpDown;
        EventTriggerListener.GetObjectComponent(speedUp1SpeedUpRight.gameObject).onDownEventData = OnSpeedUpDown;

        // Order matters here. RefreshControlMode activates one layout and fills Cache, and
        // SaveStandardPositions then reads whichever layout is active. On a first run the saved
        // positions are empty, so ApplyControlLayout keeps the prefab (or large-screen) placement,
        // and that placement is what gets recorded as the standard one.
        RefreshControlMode();
        RefreshSpeedUpMode();
        RefreshAvoidMode();
        SaveStandardPositions();
        // Subscribed in Start and removed in OnDestroy, so the listener lives as long as the
        // component does rather than following enable and disable.
        PlayerPrefData.onChanged.AddListener(OnPrefsValueChanged);
        speedAndHPgap = ConfigManager.GetSkillConfig(SpecialSkillID.SPARE_SPEED_UP).Consume;
    }

    void OnDestroy()
    {
        PlayerPrefData.onChanged.RemoveListener(OnPrefsValueChanged);
    }

    /// <summary>
    /// Paired with OnDisable so that disabling and re-enabling does not stack duplicate skill
    /// listeners; Aircraft.Self must already exist when the HUD is enabled.
    /// </summary>
    void OnEnable()
    {
        Aircraft.Self.onSkillChanged.AddListener(OnSkillChanged);
    }

    void OnDisable()
    {
        Aircraft.Self.onSkillChanged.RemoveListener(OnSkillChanged);
    }

    void Update()
    {
        // Keyboard shortcuts: Z strafes once. Holding Space runs the gun strafe coroutine, and
        // releasing Space stops the handle stored last.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            Aircraft.Self.StrafeNpc();
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            StartStrafeOfGun();
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            StopStrafeOfGun();
        }

        // Each Cache field is non-null only if the active layout has that widget, so these checks
        // limit the per-frame work to what is on screen.
        if (Cache.avoidLeft != null)
        {
            RefreshAvoidFill(Cache.avoidLeft);
        }
        if (Cache.avoidRight != null)
        {
            RefreshAvoidFill(Cache.avoidRight);
        }
        if (Cache.energyLeft != null)
        {
            RefreshEnergyFill(Cache.energyLeft);
        }
        if (Cache.energyRight != null)
        {
            RefreshEnergyFill(Cache.energyRight);
        }
        if (Cache.leftShoot != null)
        {
            // The cooldown shadow is drawn first and the enablement check second, so a
            // backward-camera lock in RefreshShootButton overrides the cooldown fill in the same
            // frame.
            RefreshLeftCd(Cache.leftShoot);
            RefreshShootButton(Cache.leftShoot, true);
        }
        if (Cache.rightShoot != null)
        {
            RefreshRightCd(Cache.rightShoot);
            RefreshShootButton(Cache.rightShoot, false);
        }
        if (Cache.leftShoot1 != null)
        {
            RefreshLeftCd(Cache.leftShoot1);
            RefreshShootButton(Cache.leftShoot1, true);
        }
        if (Cache.rightShoot1 != null)
        {
            RefreshRightCd(Cache.rightShoot1);
            RefreshShootButton(Cache.rightShoot1, false);
        }
        if (Cache.speedUpLeft != null)
        {
            RefreshSpeedUp(Cache.speedUpLeft);
        }
        if (Cache.speedUpRight != null)
        {
            RefreshSpeedUp(Cache.speedUpRight);
        }
        if (Cache.rocker != null)
        {
            UpdateRocker();
        }
    }

    /// <summary>
    /// Shows a full shadow and disables both click paths while the camera faces backward, otherwise
    /// re-enables the button. b selects the left slot when true and the right slot when false.
    /// </summary>
    private void RefreshShootButton(Transform tfrm, bool b)
    {
        GameObject energy = tfrm.Find(PathDefine.ACTIVESKILL_SHADOW).gameObject;
        SkillSlot temp = b ? CurrentSkillSlotL : CurrentSkillSlotR;
        // With the camera backward, every slot is blocked unless the aircraft's own skill is
        // BLINK_STRAFE; in that case only the spare bow, spare gun and escape slots are blocked
        // and the others stay usable.
        if (CameraControl.Instance.Backward
            && (Aircraft.Self.SelfSkillID != SpecialSkillID.BLINK_STRAFE
                || temp.Id == SpecialSkillID.SPARE_BOW_ID
                || temp.Id == SpecialSkillID.SPARE_GUN
                || temp.Id == SpecialSkillID.ESCAPE))
        {
            energy.gameObject.SetActive(true);
            energy.GetComponent<Image>().fillAmount = 1f;
            // Both the Button and any EventTriggerListener are disabled, because hold-to-fire
            // slots fire through the listener rather than through onClick.
            tfrm.GetComponent<Button>().enabled = false;
            EventTriggerListener disabledListener = tfrm.GetComponent<EventTriggerListener>();
            if (disabledListener)
            {
                disabledListener.enabled = false;
            }
            return;
        }
        // In SpeedPoint, a slot still cooling down (CDrate below 1) keeps its current enablement,
        // and RefreshLeftCd or RefreshRightCd owns its shadow until the cooldown finishes.
        if (GameInfo.subMode == GameSubMode.SpeedPoint && temp.CDrate() != 1f)
        {
            return;
        }
        energy.gameObject.SetActive(false);
        tfrm.GetComponent<Button>().enabled = true;
        EventTriggerListener hotL = tfrm.GetComponent<EventTriggerListener>();
        if (hotL)
        {
            hotL.enabled = true;
        }
    }

    /// <summary>
    /// Moves the knob to show the current steering input, from the camera's backward bias when it
    /// faces backward or from AircraftControl otherwise.
    /// </summary>
    private void UpdateRocker()
    {
        if (Aircraft.Self == null)
        {
            return;
        }
        Vector2 bias;
        if (CameraControl.Instance.Backward)
        {
            bias = CameraControl.Instance.BackwardBias;
        }
        else
        {
            bias = Aircraft.Self.GetComponent<AircraftControl>().InputBias;
        }
        // Clamps the input to unit length, so the knob never leaves its background. Example with
        // rockerRange 60: bias (2, 0) normalizes to (1, 0), which puts the knob at origin + (60,
        // 0). Bias (0.3, 0.4) has squared length 0.25 and is used as is, which gives an offset of
        // (18, 24).
        if (bias.sqrMagnitude > 1f)
        {
            bias.Normalize();
        }
        Cache.rocker.localPosition = Cache.rockerOrigin + bias * rockerRange;
    }

    private void StartStrafeOfGun()
    {
        shootNpcCtor = StartCoroutine(Aircraft.Self.StrafeNpcOfGun(null));
    }

    private void StopStrafeOfGun()
    {
        if (shootNpcCtor != null)
        {
            StopCoroutine(shootNpcCtor);
        }
    }

    /// <summary>
    /// Avoid buttons act only when AvoidMode is 0, the same condition RefreshAvoidMode uses to show
    /// them.
    /// </summary>
    private void OnAvoidClick()
    {
        if (PlayerPrefData.AvoidMode != 0)
        {
            return;
        }
        // The integer overload of Random.Range excludes its upper bound, so this yields 0 or 1 and
        // rolls in either direction with even odds.
        Aircraft.Self.RollTouch(Random.Range(0, 2) == 1);
    }

    /// <summary>
    /// Triggers the overload and plays the speed-up animation at the pressed control.
    /// GetEventHandler walks up from the object under the pointer to the one that handles
    /// pointer-down, which gives the button's own position even when a child image was hit.
    /// </summary>
    private void OnSpeedUpDown(PointerEventData eventData)
    {
        Aircraft.Self.SelfOverLoad();
        GetComponent<PlanControlByUI>().SetSpeedUpAnim(ExecuteEvents.GetEventHandler<IPointerDownHandler>(eventData.pointerEnter).transform.position);
    }

    private void SpeedUp()
    {
        Aircraft.Self.SelfOverLoad();
    }

    /// <summary>
    /// Keeps the left and right slot bindings in step with the aircraft's skills. It also picks the
    /// feedback for the change: Pop when the count rose, Flash when the skill is aim-locked, and
    /// Normal otherwise or when the slot is empty.
    /// </summary>
    private void OnSkillChanged(string id, SkillSlot skill, SkillAction action)
    {
        // In SpeedPoint a Use only updates the stored slot, matched to left or right by comparing
        // ids with the aircraft's left slot. Buttons are not rebound and no flash plays, and a Use
        // that leaves the count at 0 or below is ignored.
        if (GameInfo.subMode == GameSubMode.SpeedPoint && action == SkillAction.Use)
        {
            if (skill.Count <= 0)
            {
                return;
            }
            SkillSlot leftSlot = Aircraft.Self.LeftSkillSlot;
            if (leftSlot.Id == skill.Id)
            {
                CurrentSkillSlotL = skill;
            }
            else
            {
                CurrentSkillSlotR = skill;
            }
            return;
        }

        FlashType flashType = FlashType.Normal;
        if (skill.shootType == ShootType.Left)
        {
            if (skill.Count > 0)
            {
                // Example: a slot going from 2 to 3 charges pops the icon and leaves the flash
                // paused. Going from 3 to 2 while aim-locked flashes instead.
                if (CurrentSkillSlotL.Count < skill.Count)
                {
                    flashType = FlashType.Pop;
                    if (Cache.leftShoot != null && CurrentSkillSlotL.Count <= skill.Count)
                    {
                        PopIcon(Cache.leftShoot);
                    }
                    if (Cache.leftShoot1 != null && CurrentSkillSlotL.Count <= skill.Count)
                    {
                        PopIcon(Cache.leftShoot1);
                    }
                }
                else if (skill.AimLocked)
                {
                    flashType = FlashType.Flash;
                }
                else
                {
                    flashType = FlashType.Normal;
                }
            }
            // The slot is stored before the buttons are rebound, because SetupShootButton's
            // handlers capture the slot they are given.
            CurrentSkillSlotL = skill;
            if (Cache.leftShoot != null)
            {
                // SetupShootButton clears the button's previous bindings before binding the
                // current slot.
                SetupShootButton(Cache.leftShoot, CurrentSkillSlotL);
                PlayLeftFlash(leftFlashTween, Cache.leftShoot, flashType);
            }
            if (Cache.leftShoot1 != null)
            {
                SetupShootButton(Cache.leftShoot1, CurrentSkillSlotL);
                PlayLeftFlash(leftFlashTween1, Cache.leftShoot1, flashType);
            }
        }
        // A separate if rather than an else, so a skill whose shootType is neither Left nor Right
        // changes no binding.
        if (skill.shootType == ShootType.Right)
        {
            if (skill.Count > 0)
            {
                if (CurrentSkillSlotR.Count < skill.Count)
                {
                    flashType = FlashType.Pop;
                    if (Cache.rightShoot != null && CurrentSkillSlotR.Count <= skill.Count)
                    {
                        PopIcon(Cache.rightShoot);
                    }
                    if (Cache.rightShoot1 != null && CurrentSkillSlotR.Count <= skill.Count)
                    {
                        PopIcon(Cache.rightShoot1);
                    }
                }
                else if (skill.AimLocked)
                {
                    flashType = FlashType.Flash;
                }
                else
                {
                    flashType = FlashType.Normal;
                }
            }
            CurrentSkillSlotR = skill;
            if (Cache.rightShoot != null)
            {
                SetupShootButton(Cache.rightShoot, CurrentSkillSlotR);
                PlayRightFlash(rightFlashTween, Cache.rightShoot, flashType);
            }
            if (Cache.rightShoot1 != null)
            {
                SetupShootButton(Cache.rightShoot1, CurrentSkillSlotR);
                PlayRightFlash(rightFlashTween1, Cache.rightShoot1, flashType);
            }
        }
    }

    /// <summary>
    /// Binds one shoot button to a slot. An empty slot clears the icon, the count and every
    /// handler. Other slots fire on tap, except the spare speed-up, which fires while held.
    /// </summary>
    private void SetupShootButton(Transform tfrm, SkillSlot skill)
    {
        if (skill.Count <= 0)
        {
            // Removing the listener component and the onClick listeners together means an emptied
            // button cannot fire through either path.
            EventTriggerListener.RemoveComponent(tfrm.gameObject);
            tfrm.GetComponent<Button>().onClick.RemoveAllListeners();
            tfrm.Find(IconPath).gameObject.SetActive(false);
            tfrm.Find(CountPath).GetComponent<Text>().text = string.Empty;
            return;
        }
        tfrm.Find(IconPath).gameObject.SetActive(true);
        tfrm.Find(IconPath).GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(skill.Icon);
        tfrm.Find(CountPath).GetComponent<Text>().text = skill.Count.ToString();
        // Tap-fire: any hold listener left from an earlier spare speed-up binding is removed
        // first, and then one onClick listener fires a single shot.
        if (skill.Id != SpecialSkillID.SPARE_SPEED_UP)
        {
            EventTriggerListener.RemoveComponent(tfrm.gameObject);
            tfrm.GetComponent<Button>().onClick.RemoveAllListeners();
            tfrm.GetComponent<Button>().onClick.AddListener(() => Aircraft.Self.Shoot(skill.shootType, null, true, 1));
        }
        else
        {
            // Hold-fire: isGun is set before the press shot and cleared only after the release
            // shot, so both Shoot calls see it as true.
            GlobalData.shootType = skill.shootType;
            tfrm.GetComponent<Button>().onClick.RemoveAllListeners();
            EventTriggerListener.GetObjectComponent(tfrm.gameObject).onDown = () =>
            {
                GlobalData.isGun = true;
                Aircraft.Self.Shoot(skill.shootType, null, true, 1);
            };
            EventTriggerListener.GetObjectComponent(tfrm.gameObject).onUp = () =>
            {
                Aircraft.Self.Shoot(skill.shootType, null, false, 1);
                GlobalData.isGun = false;
            };
        }
    }

    /// <summary>
    /// Points the left shoot buttons at the escape skill's icon and makes a press strafe; assigning
    /// onDown replaces any earlier press handler on them.
    /// </summary>
    private void SetupStrafeButtons()
    {
        SkillConfig config = ConfigManager.GetSkillConfig(SpecialSkillID.ESCAPE);
        if (Cache.leftShoot != null)
        {
            Cache.leftShoot.Find(IconPath).gameObject.SetActive(true);
            Cache.leftShoot.Find(IconPath).GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(config.Icon);
            EventTriggerListener.GetObjectComponent(Cache.leftShoot.gameObject).onDown = () => Aircraft.Self.StrafeNpc();
        }
        if (Cache.leftShoot1 != null)
        {
            Cache.leftShoot1.Find(IconPath).gameObject.SetActive(true);
            Cache.leftShoot1.Find(IconPath).GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(config.Icon);
            EventTriggerListener.GetObjectComponent(Cache.leftShoot1.gameObject).onDown = () => Aircraft.Self.StrafeNpc();
        }
    }

    /// <summary>
    /// Snaps the icon to half size, then grows it to 1.5 over 0.2 s and settles it back to 1 over
    /// another 0.2 s, about 0.4 s in total. DOTween plays new sequences without an explicit Play
    /// call.
    /// </summary>
    private void PopIcon(Transform tfrm)
    {
        Sequence sequence = DOTween.Sequence();
        Transform icon = tfrm.Find(IconPath);
        icon.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        sequence.Append(icon.DOScale(1.5f, 0.2f)).Append(icon.DOScale(1f, 0.2f));
    }

    /// <summary>
    /// Both left flash tweens are paused first, so at most the requested one runs afterwards, and
    /// brightness is reset to 1 so a paused flash does not leave the icon dimmed.
    /// </summary>
    private void PlayLeftFlash(Tween tween, Transform tfrm, FlashType flashType)
    {
        ColorTune colorTune = tfrm.Find(IconPath).GetComponent<ColorTune>();
        if (leftFlashTween != null)
        {
            leftFlashTween.Pause();
        }
        if (leftFlashTween1 != null)
        {
            leftFlashTween1.Pause();
        }
        colorTune.Brightness = 1f;
        switch (flashType)
        {
            case FlashType.Flash:
                // Restart(true) rewinds to the start, including any delay, so repeated aim-locks
                // always begin a fresh flash cycle.
                tween.Restart(true);
                break;
            case FlashType.Pop:
                break;
            case FlashType.Normal:
                colorTune.Brightness = 1f;
                break;
        }
    }

    private void PlayRightFlash(Tween tween, Transform tfrm, FlashType flashType)
    {
        ColorTune colorTune = tfrm.Find(IconPath).GetComponent<ColorTune>();
        if (rightFlashTween != null)
        {
            rightFlashTween.Pause();
        }
        if (rightFlashTween1 != null)
        {
            rightFlashTween1.Pause();
        }
        colorTune.Brightness = 1f;
        switch (flashType)
        {
            case FlashType.Flash:
                tween.Restart(true);
                break;
            case FlashType.Pop:
                break;
            case FlashType.Normal:
                colorTune.Brightness = 1f;
                break;
        }
    }

    /// <summary>
    /// Shadow fill is the fraction of the escape cost still missing. Example: cost 50 and energy 20
    /// give 1 - 20/50 = 0.6. When energy reaches the cost, the shadow is hidden.
    /// </summary>
    private void RefreshAvoidFill(Transform tfrm)
    {
        GameObject energy = tfrm.Find(PathDefine.ACTIVESKILL_SHADOW).gameObject;
        // Division happens only when the cost exceeds energy, so a cost of 0 with non-negative
        // energy simply hides the shadow.
        if (GlobalVar.Const.EscapeEnergyConsum > Aircraft.Self.Energy)
        {
            float fill = 1f - Aircraft.Self.Energy / GlobalVar.Const.EscapeEnergyConsum;
            energy.gameObject.SetActive(true);
            energy.GetComponent<Image>().fillAmount = fill;
        }
        else
        {
            energy.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Cooldown shadows show only in strafe mode or SpeedPoint; in any other mode the shadow is
    /// hidden every frame.
    /// </summary>
    private void RefreshLeftCd(Transform tfrm)
    {
        GameObject energy = tfrm.Find(PathDefine.ACTIVESKILL_SHADOW).gameObject;
        if (!GameInfo.StrafeMode && GameInfo.subMode != GameSubMode.SpeedPoint)
        {
            energy.SetActive(false);
            return;
        }
        if (CurrentSkillSlotL.Count <= 0)
        {
            energy.gameObject.SetActive(false);
            return;
        }
        // CDrate runs from 0 to 1 as the cooldown finishes. Example: a rate of 0.25 gives a 0.75
        // shadow, and a rate of 1 hides it. Brightness is forced back to 1 on every cooling frame.
        if (CurrentSkillSlotL.CDrate() < 1f)
        {
            energy.SetActive(true);
            energy.GetComponent<Image>().fillAmount = 1f - CurrentSkillSlotL.CDrate();
            tfrm.Find(IconPath).GetComponent<ColorTune>().Brightness = 1f;
        }
        else
        {
            energy.SetActive(false);
        }
    }

    /// <summary>
    /// Right-slot counterpart of RefreshLeftCd, with the same mode checks and fill arithmetic.
    /// </summary>
    private void RefreshRightCd(Transform tfrm)
    {
        GameObject energy = tfrm.Find(PathDefine.ACTIVESKILL_SHADOW).gameObject;
        if (!GameInfo.StrafeMode && GameInfo.subMode != GameSubMode.SpeedPoint)
        {
            energy.SetActive(false);
            return;
        }
        if (CurrentSkillSlotR.Count <= 0)
        {
            energy.gameObject.SetActive(false);
            return;
        }
        if (CurrentSkillSlotR.CDrate() < 1f)
        {
            energy.SetActive(true);
            energy.GetComponent<Image>().fillAmount = 1f - CurrentSkillSlotR.CDrate();
            tfrm.Find(IconPath).GetComponent<ColorTune>().Brightness = 1f;
        }
        else
        {
            energy.SetActive(false);
        }
    }

    private void RefreshSpeedUp(Transform tfrm)
    {
    }

    /// <summary>
    /// Example: a spare speed-up cost of 40 and energy 10 give a fill of 0.75. Once energy reaches
    /// 40 the fill drops to 0 or below and the shadow is hidden. Start sets speedAndHPgap before
    /// the first Update.
    /// </summary>
    private void RefreshEnergyFill(Transform tfrm)
    {
        GameObject energy = tfrm.Find(PathDefine.ACTIVESKILL_SHADOW).gameObject;
        float fill = 1f - Aircraft.Self.Energy / speedAndHPgap;
        if (fill > 0f)
        {
            energy.gameObject.SetActive(true);
            energy.GetComponent<Image>().fillAmount = fill;
        }
        else
        {
            energy.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A layout or position key rebuilds the whole layout. The speed-up and avoid keys only toggle
    /// visibility on the widgets already held in Cache.
    /// </summary>
    private void OnPrefsValueChanged(PlayerPrefKey key)
    {
        if (key == PlayerPrefKey.ControlMode || ((int)key >= FirstPositionKey && (int)key <= LastPositionKey))
        {
            RefreshControlMode();
        }
        if (key == PlayerPrefKey.SpeedUpMode)
        {
            RefreshSpeedUpMode();
        }
        if (key == PlayerPrefKey.AvoidMode)
        {
            RefreshAvoidMode();
        }
    }

    private void RefreshSpeedUpMode()
    {
        if (Cache.speedUpLeft != null)
        {
            // Speed-up buttons show only when SpeedUpMode is 0 and strafe mode is off.
            Cache.speedUpLeft.gameObject.SetActive(PlayerPrefData.SpeedUpMode == 0 && !GameInfo.StrafeMode);
        }
        if (Cache.speedUpRight != null)
        {
            Cache.speedUpRight.gameObject.SetActive(PlayerPrefData.SpeedUpMode == 0 && !GameInfo.StrafeMode);
        }
    }

    private void RefreshAvoidMode()
    {
        if (Cache.avoidLeft != null)
        {
            Cache.avoidLeft.gameObject.SetActive(PlayerPrefData.AvoidMode == 0);
        }
        if (Cache.avoidRight != null)
        {
            Cache.avoidRight.gameObject.SetActive(PlayerPrefData.AvoidMode == 0);
        }
    }

    /// <summary>
    /// Hides all four layouts and shows the one ControlMode selects. A value outside 0 to 3 leaves
    /// none visible, so ApplyControlLayout finds no active layout, every Cache field stays null and
    /// Update refreshes nothing.
    /// </summary>
    private void RefreshControlMode()
    {
        leftControl.gameObject.SetActive(false);
        rightControl.gameObject.SetActive(false);
        speedUp2Control.gameObject.SetActive(false);
        speedUp1Control.gameObject.SetActive(false);
        switch (PlayerPrefData.ControlMode)
        {
            case 0:
                speedUp1Control.gameObject.SetActive(true);
                break;
            case 1:
                speedUp2Control.gameObject.SetActive(true);
                break;
            case 2:
                leftControl.gameObject.SetActive(true);
                break;
            case 3:
                rightControl.gameObject.SetActive(true);
                break;
        }
        ApplyControlLayout();
        // Re-sending the current slots with SkillAction.Lose skips the SpeedPoint Use shortcut in
        // OnSkillChanged, which forces the newly shown buttons to be bound to the current slots.
        OnSkillChanged(CurrentSkillSlotL.Id, CurrentSkillSlotL, SkillAction.Lose);
        OnSkillChanged(CurrentSkillSlotR.Id, CurrentSkillSlotR, SkillAction.Lose);
        // Flash tweens are rebuilt for the new Cache buttons, because the old ones animated the
        // previous layout's icons.
        CreateFlashTweens();
    }

    /// <summary>
    /// Only the layout active at the time is recorded. A position is stored only while its standard
    /// value is empty, and then both the standard value and the current value are set to it, so
    /// later runs keep the player's edits.
    /// </summary>
    private void SaveStandardPositions()
    {
        if (leftControl.gameObject.activeSelf)
        {
            if (string.IsNullOrEmpty(PlayerPrefData.StandardLeftControlLeftPos))
            {
                PlayerPrefData.StandardLeftControlLeftPos = Utility.Vector3ToString(leftControlLeft.position);
                PlayerPrefData.LeftControlLeftPos = PlayerPrefData.StandardLeftControlLeftPos;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardLeftControlRightPos))
            {
                PlayerPrefData.StandardLeftControlRightPos = Utility.Vector3ToString(leftControlRight.position);
                PlayerPrefData.LeftControlRightPos = PlayerPrefData.StandardLeftControlRightPos;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardLeftControlRockerPos))
            {
                PlayerPrefData.StandardLeftControlRockerPos = Utility.Vector3ToString(leftControlRocker.position);
                PlayerPrefData.LeftControlRockerPos = PlayerPrefData.StandardLeftControlRockerPos;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardLeftControlSpeedUpPos))
            {
                PlayerPrefData.StandardLeftControlSpeedUpPos = Utility.Vector3ToString(leftControlSpeedUp.position);
                PlayerPrefData.LeftControlSpeedUpPos = PlayerPrefData.StandardLeftControlSpeedUpPos;
            }
        }
        else if (rightControl.gameObject.activeSelf)
        {
            if (string.IsNullOrEmpty(PlayerPrefData.StandardRightControlLeftPos))
            {
                PlayerPrefData.StandardRightControlLeftPos = Utility.Vector3ToString(rightControlLeft.position);
                PlayerPrefData.RightControlLeftPos = PlayerPrefData.StandardRightControlLeftPos;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardRightControlRightPos))
            {
                PlayerPrefData.StandardRightControlRightPos = Utility.Vector3ToString(rightControlRight.position);
                PlayerPrefData.RightControlRightPos = PlayerPrefData.StandardRightControlRightPos;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardRightControlRockerPos))
            {
                PlayerPrefData.StandardRightControlRockerPos = Utility.Vector3ToString(rightControlRocker.position);
                PlayerPrefData.RightControlRockerPos = PlayerPrefData.StandardRightControlRockerPos;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardRightControlSpeedUpPos))
            {
                PlayerPrefData.StandardRightControlSpeedUpPos = Utility.Vector3ToString(rightControlSpeedUp.position);
                PlayerPrefData.RightControlSpeedUpPos = PlayerPrefData.StandardRightControlSpeedUpPos;
            }
        }
        else if (speedUp2Control.gameObject.activeSelf)
        {
            if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp2_ControlLeftPos0))
            {
                PlayerPrefData.StandardSpeedUp2_ControlLeftPos0 = Utility.Vector3ToString(speedUp2Left0.position);
                PlayerPrefData.SpeedUp2_ControlLeftPos0 = PlayerPrefData.StandardSpeedUp2_ControlLeftPos0;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp2_ControlRightPos0))
            {
                PlayerPrefData.StandardSpeedUp2_ControlRightPos0 = Utility.Vector3ToString(speedUp2Right0.position);
                PlayerPrefData.SpeedUp2_ControlRightPos0 = PlayerPrefData.StandardSpeedUp2_ControlRightPos0;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp2_ControlLeftPos1))
            {
                PlayerPrefData.StandardSpeedUp2_ControlLeftPos1 = Utility.Vector3ToString(speedUp2Left1.position);
                PlayerPrefData.SpeedUp2_ControlLeftPos1 = PlayerPrefData.StandardSpeedUp2_ControlLeftPos1;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp2_ControlRightPos1))
            {
                PlayerPrefData.StandardSpeedUp2_ControlRightPos1 = Utility.Vector3ToString(speedUp2Right1.position);
                PlayerPrefData.SpeedUp2_ControlRightPos1 = PlayerPrefData.StandardSpeedUp2_ControlRightPos1;
            }
            // The speed-up pair is written together but keyed only on the left standard value, so
            // the right one is recorded only when the left one is missing.
            if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp2_ControlSpeedUpLeftPos))
            {
                PlayerPrefData.StandardSpeedUp2_ControlSpeedUpLeftPos = Utility.Vector3ToString(speedUp2SpeedUpLeft.position);
                PlayerPrefData.StandardSpeedUp2_ControlSpeedUpRightPos = Utility.Vector3ToString(speedUp2SpeedUpRight.position);
                PlayerPrefData.SpeedUp2_ControlSpeedUpLeftPos = PlayerPrefData.StandardSpeedUp2_ControlSpeedUpLeftPos;
                PlayerPrefData.SpeedUp2_ControlSpeedUpRightPos = PlayerPrefData.StandardSpeedUp2_ControlSpeedUpRightPos;
            }
        }
        else if (speedUp1Control.gameObject.activeSelf)
        {
            if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp1_ControlLeftPos))
            {
                PlayerPrefData.StandardSpeedUp1_ControlLeftPos = Utility.Vector3ToString(speedUp1Left.position);
                PlayerPrefData.SpeedUp1_ControlLeftPos = PlayerPrefData.StandardSpeedUp1_ControlLeftPos;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp1_ControlRightPos))
            {
                PlayerPrefData.StandardSpeedUp1_ControlRightPos = Utility.Vector3ToString(speedUp1Right.position);
                PlayerPrefData.SpeedUp1_ControlRightPos = PlayerPrefData.StandardSpeedUp1_ControlRightPos;
            }
            if (string.IsNullOrEmpty(PlayerPrefData.StandardSpeedUp1_ControlSpeedUpLeftPos))
            {
                PlayerPrefData.StandardSpeedUp1_ControlSpeedUpLeftPos = Utility.Vector3ToString(speedUp1SpeedUpLeft.position);
                PlayerPrefData.StandardSpeedUp1_ControlSpeedUpRightPos = Utility.Vector3ToString(speedUp1SpeedUpRight.position);
                PlayerPrefData.SpeedUp1_ControlSpeedUpLeftPos = PlayerPrefData.StandardSpeedUp1_ControlSpeedUpLeftPos;
                PlayerPrefData.SpeedUp1_ControlSpeedUpRightPos = PlayerPrefData.StandardSpeedUp1_ControlSpeedUpRightPos;
            }
        }
    }

    /// <summary>
    /// Changes only the local x coordinate and keeps y and z.
    /// </summary>
    private static void SetLocalX(Transform tfrm, float x)
    {
        tfrm.localPosition = new Vector3(x, tfrm.localPosition.y, tfrm.localPosition.z);
    }

    /// <summary>
    /// Rebuilds Cache for the active layout. Every field is cleared first so nothing from the
    /// previous layout survives, and then the shown layout's widgets and rocker data are filled in
    /// before any saved positions are applied.
    /// </summary>
    private void ApplyControlLayout()
    {
        Cache.avoidLeft = null;
        Cache.avoidRight = null;
        Cache.energyLeft = null;
        Cache.energyRight = null;
        Cache.leftShoot = null;
        Cache.rightShoot = null;
        Cache.leftShoot1 = null;
        Cache.rightShoot1 = null;
        Cache.speedUpLeft = null;
        Cache.speedUpRight = null;
        Cache.rocker = null;
        Cache.rockerOrigin = Vector2.zero;

        float xDpi = Screen.dpi;
        float yDpi = Screen.dpi;
        // On Android, the physical x and y densities are read through JNI from DisplayMetrics. On
        // other platforms the single Screen.dpi value serves for both axes.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
            activity.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", metrics);
            xDpi = metrics.Get<float>("xdpi");
            yDpi = metrics.Get<float>("ydpi");
        }
        float widthInches = Screen.width / xDpi;
        float heightInches = Screen.height / yDpi;
        // Example: 2560 by 1600 pixels at 320 dpi is 8 by 5 inches, and sqrt(64 + 25) is about
        // 9.43, which is over 7 and takes the large-screen branch.
        float diagonalInches = Mathf.Sqrt(widthInches * widthInches + heightInches * heightInches);
        if (diagonalInches > 7f)
        {
            Debug.Log("Large screen layout");
            // Both offsets are half an inch in pixels, using Screen.dpi. Screen.width / 2 is
            // integer division. Example: width 2560 at 320 dpi puts right-side buttons at x = 1280
            // - 160 = 1120 and left-side ones at -1120.
            float edgeOffset = 0.5f * Screen.dpi;
            float rockerOffset = 0.5f * Screen.dpi;
            SetLocalX(leftControlLeft, Screen.width / 2 - edgeOffset);
            SetLocalX(leftControlRight, Screen.width / 2 - edgeOffset);
            // This reads the x just written for the right button, so the speed-up sits 220 units
            // inward of it; the lines below follow the same pattern.
            SetLocalX(leftControlSpeedUp, leftControlRight.localPosition.x - 220f);
            SetLocalX(leftControlRocker.parent, rockerOffset - Screen.width / 2);
            SetLocalX(rightControlLeft, edgeOffset - Screen.width / 2);
            SetLocalX(rightControlRight, edgeOffset - Screen.width / 2);
            SetLocalX(rightControlSpeedUp, rightControlRight.localPosition.x + 220f);
            SetLocalX(rightControlRocker.parent, Screen.width / 2 - rockerOffset);
            SetLocalX(speedUp2Left0, edgeOffset - Screen.width / 2);
            SetLocalX(speedUp2Right0, edgeOffset - Screen.width / 2);
            SetLocalX(speedUp2Left1, Screen.width / 2 - edgeOffset);
            SetLocalX(speedUp2Right1, Screen.width / 2 - edgeOffset);
            SetLocalX(speedUp2SpeedUpLeft, speedUp2Left0.localPosition.x + 220f);
            SetLocalX(speedUp2SpeedUpRight, speedUp2Right1.localPosition.x - 220f);
            SetLocalX(speedUp1Left, edgeOffset - Screen.width / 2);
            SetLocalX(speedUp1Right, Screen.width / 2 - edgeOffset);
            SetLocalX(speedUp1SpeedUpLeft, speedUp1Left.localPosition.x);
            SetLocalX(speedUp1SpeedUpRight, speedUp1Right.localPosition.x);
        }

        if (leftControl.gameObject.activeSelf)
        {
            Cache.energyLeft = leftControlEnergy;
            Cache.leftShoot = leftControlLeft;
            Cache.rightShoot = leftControlRight;
            Cache.speedUpLeft = leftControlSpeedUp;
            Cache.rocker = leftControlRocker;
            Cache.rockerOrigin = leftControlRockerOrigin;
            // Rocker center and radius are taken from the default placement first, so they are
            // valid even when the early return below skips the saved positions.
            RockPostion = UIManager.Instance.UICamera.WorldToScreenPoint(leftControlRocker.parent.position);
            RockRad = leftControlRocker.parent.GetComponent<RectTransform>().rect.width / 2f;
            // Saved positions are applied only when all four are present; one missing value keeps
            // the whole layout at its default placement. When present, they override the
            // large-screen placement above.
            if (string.IsNullOrEmpty(PlayerPrefData.LeftControlLeftPos)
                || string.IsNullOrEmpty(PlayerPrefData.LeftControlRightPos)
                || string.IsNullOrEmpty(PlayerPrefData.LeftControlRockerPos)
                || string.IsNullOrEmpty(PlayerPrefData.LeftControlSpeedUpPos))
            {
                return;
            }
            leftControlLeft.position = Utility.StringToVector3(PlayerPrefData.LeftControlLeftPos);
            leftControlRight.position = Utility.StringToVector3(PlayerPrefData.LeftControlRightPos);
            leftControlRocker.parent.position = Utility.StringToVector3(PlayerPrefData.LeftControlRockerPos);
            leftControlSpeedUp.position = Utility.StringToVector3(PlayerPrefData.LeftControlSpeedUpPos);
            // Recomputed because the rocker background may have just moved to its saved position.
            RockPostion = UIManager.Instance.UICamera.WorldToScreenPoint(leftControlRocker.parent.position);
            RockRad = leftControlRocker.parent.GetComponent<RectTransform>().rect.width / 2f;
        }
        else if (rightControl.gameObject.activeSelf)
        {
            Cache.energyRight = rightControlEnergy;
            Cache.leftShoot = rightControlLeft;
            Cache.rightShoot = rightControlRight;
            Cache.speedUpRight = rightControlSpeedUp;
            Cache.rocker = rightControlRocker;
            Cache.rockerOrigin = rightControlRockerOrigin;
            RockPostion = UIManager.Instance.UICamera.WorldToScreenPoint(rightControlRocker.parent.position);
            RockRad = rightControlRocker.parent.GetComponent<RectTransform>().rect.width / 2f;
            if (string.IsNullOrEmpty(PlayerPrefData.RightControlLeftPos)
                || string.IsNullOrEmpty(PlayerPrefData.RightControlRightPos)
                || string.IsNullOrEmpty(PlayerPrefData.RightControlRockerPos)
                || string.IsNullOrEmpty(PlayerPrefData.RightControlSpeedUpPos))
            {
                return;
            }
            rightControlLeft.position = Utility.StringToVector3(PlayerPrefData.RightControlLeftPos);
            rightControlRight.position = Utility.StringToVector3(PlayerPrefData.RightControlRightPos);
            rightControlRocker.parent.position = Utility.StringToVector3(PlayerPrefData.RightControlRockerPos);
            rightControlSpeedUp.position = Utility.StringToVector3(PlayerPrefData.RightControlSpeedUpPos);
            RockPostion = UIManager.Instance.UICamera.WorldToScreenPoint(rightControlRocker.parent.position);
            RockRad = rightControlRocker.parent.GetComponent<RectTransform>().rect.width / 2f;
        }
        else if (speedUp2Control.gameObject.activeSelf)
        {
            Cache.avoidLeft = speedUp2AvoidLeft;
            Cache.avoidRight = speedUp2AvoidRight;
            Cache.energyLeft = speedUp2EnergyLeft;
            Cache.energyRight = speedUp2EnergyRight;
            Cache.leftShoot = speedUp2Left0;
            Cache.rightShoot = speedUp2Right0;
            Cache.leftShoot1 = speedUp2Left1;
            Cache.rightShoot1 = speedUp2Right1;
            Cache.speedUpLeft = speedUp2SpeedUpLeft;
            Cache.speedUpRight = speedUp2SpeedUpRight;
            // This layout has no rocker, so RockPostion and RockRad keep the values of whichever
            // rocker layout last set them.
            if (string.IsNullOrEmpty(PlayerPrefData.SpeedUp2_ControlLeftPos0)
                || string.IsNullOrEmpty(PlayerPrefData.SpeedUp2_ControlRightPos0)
                || string.IsNullOrEmpty(PlayerPrefData.SpeedUp2_ControlLeftPos1)
                || string.IsNullOrEmpty(PlayerPrefData.SpeedUp2_ControlRightPos1)
                || string.IsNullOrEmpty(PlayerPrefData.SpeedUp2_ControlSpeedUpLeftPos)
                || string.IsNullOrEmpty(PlayerPrefData.SpeedUp2_ControlSpeedUpRightPos))
            {
                return;
            }
            speedUp2Left0.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlLeftPos0);
            speedUp2Right0.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlRightPos0);
            speedUp2Left1.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlLeftPos1);
            speedUp2Right1.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlRightPos1);
            speedUp2SpeedUpLeft.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlSpeedUpLeftPos);
            speedUp2SpeedUpRight.position = Utility.StringToVector3(PlayerPrefData.SpeedUp2_ControlSpeedUpRightPos);
        }
        else if (speedUp1Control.gameObject.activeSelf)
        {
            Cache.avoidLeft = speedUp1AvoidLeft;
            Cache.avoidRight = speedUp1AvoidRight;
            Cache.energyLeft = speedUp1EnergyLeft;
            Cache.energyRight = speedUp1EnergyRight;
            Cache.leftShoot = speedUp1Left;
            Cache.rightShoot = speedUp1Right;
            Cache.speedUpLeft = speedUp1SpeedUpLeft;
            Cache.speedUpRight = speedUp1SpeedUpRight;
            if (string.IsNullOrEmpty(PlayerPrefData.SpeedUp1_ControlLeftPos)
                || string.IsNullOrEmpty(PlayerPrefData.SpeedUp1_ControlRightPos)
                || string.IsNullOrEmpty(PlayerPrefData.SpeedUp1_ControlSpeedUpLeftPos)
                || string.IsNullOrEmpty(PlayerPrefData.SpeedUp1_ControlSpeedUpRightPos))
            {
                return;
            }
            speedUp1Left.position = Utility.StringToVector3(PlayerPrefData.SpeedUp1_ControlLeftPos);
            speedUp1Right.position = Utility.StringToVector3(PlayerPrefData.SpeedUp1_ControlRightPos);
            speedUp1SpeedUpLeft.position = Utility.StringToVector3(PlayerPrefData.SpeedUp1_ControlSpeedUpLeftPos);
            speedUp1SpeedUpRight.position = Utility.StringToVector3(PlayerPrefData.SpeedUp1_ControlSpeedUpRightPos);
        }
    }

    /// <summary>
    /// Each tween is built paused, so it animates only when PlayLeftFlash or PlayRightFlash
    /// restarts it.
    /// </summary>
    private void CreateFlashTweens()
    {
        if (Cache.leftShoot != null)
        {
            leftFlashTween = CreateFlashTween(Cache.leftShoot, flashBrightness, 0.3f);
            leftFlashTween.Pause();
        }
        if (Cache.rightShoot != null)
        {
            rightFlashTween = CreateFlashTween(Cache.rightShoot, flashBrightness, 0.3f);
            rightFlashTween.Pause();
        }
        if (Cache.leftShoot1 != null)
        {
            leftFlashTween1 = CreateFlashTween(Cache.leftShoot1, flashBrightness, 0.3f);
            leftFlashTween1.Pause();
        }
        if (Cache.rightShoot1 != null)
        {
            rightFlashTween1 = CreateFlashTween(Cache.rightShoot1, flashBrightness, 0.3f);
            rightFlashTween1.Pause();
        }
    }

    /// <summary>
    /// Prefers a ColorTune on the button itself and falls back to the icon child. SetLoops(-1,
    /// Yoyo) swings brightness toward endValue and back forever, one leg per duration.
    /// </summary>
    private Tween CreateFlashTween(Transform tfrm, float endValue, float duration = 0.3f)
    {
        ColorTune colorTune = tfrm.GetComponent<ColorTune>() ? tfrm.GetComponent<ColorTune>() : tfrm.Find(IconPath).GetComponent<ColorTune>();
        return DOTween.To(() => colorTune.Brightness, value => colorTune.Brightness = value, endValue, duration).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Toggles the backward camera and the look of all six backward buttons, in every layout, so
    /// the indicator stays correct after a layout switch.
    /// </summary>
    private void OnBackwardDown()
    {
        CameraControl.Instance.Backward = !CameraControl.Instance.Backward;
        if (CameraControl.Instance.Backward)
        {
            Color flashColor = new Color(1f, 0.84313726f, 0.20392157f, 1f);
            // Each color tween gets its button's transform as its id, which lets DOKill on that
            // transform find and stop it in the else branch.
            leftControlBackward.GetComponent<Image>().DOColor(flashColor, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId(leftControlBackward);
            rightControlBackward.GetComponent<Image>().DOColor(flashColor, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId(rightControlBackward);
            speedUp2BackwardLeft.GetComponent<Image>().DOColor(flashColor, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId(speedUp2BackwardLeft);
            speedUp2BackwardRight.GetComponent<Image>().DOColor(flashColor, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId(speedUp2BackwardRight);
            speedUp1BackwardLeft.GetComponent<Image>().DOColor(flashColor, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId(speedUp1BackwardLeft);
            speedUp1BackwardRight.GetComponent<Image>().DOColor(flashColor, 0.5f).SetLoops(-1, LoopType.Yoyo).SetId(speedUp1BackwardRight);
        }
        else
        {
            // The color is reset before the tween is killed. Killing does not complete the tween,
            // so the reset color is what stays on screen.
            Color normalColor = new Color(1f, 1f, 1f, 0.5f);
            leftControlBackward.GetComponent<Image>().color = normalColor;
            leftControlBackward.DOKill();
            rightControlBackward.GetComponent<Image>().color = normalColor;
            rightControlBackward.DOKill();
            speedUp2BackwardLeft.GetComponent<Image>().color = normalColor;
            speedUp2BackwardLeft.DOKill();
            speedUp2BackwardRight.GetComponent<Image>().color = normalColor;
            speedUp2BackwardRight.DOKill();
            speedUp1BackwardLeft.GetComponent<Image>().color = normalColor;
            speedUp1BackwardLeft.DOKill();
            speedUp1BackwardRight.GetComponent<Image>().color = normalColor;
            speedUp1BackwardRight.DOKill();
        }
    }

    /// <summary>
    /// Feedback picked by OnSkillChanged for a shoot button after a slot change.
    /// </summary>
    private enum FlashType
    {
        Flash,
        Pop,
        Normal
    }

    /// <summary>
    /// Widgets of the layout shown now, written by ApplyControlLayout and read every frame by
    /// Update. Being a struct field, Cache is updated in place through its member assignments.
    /// </summary>
    private struct CurrentInfoStruct
    {
        public Transform leftShoot;
        public Transform leftShoot1;
        public Transform rightShoot;
        public Transform rightShoot1;
        public Transform avoidLeft;
        public Transform avoidRight;
        public Transform speedUpLeft;
        public Transform speedUpRight;
        public Transform energyLeft;
        public Transform energyRight;
        public Transform rocker;
        public Vector2 rockerOrigin;
        public Transform spare;
    }
}

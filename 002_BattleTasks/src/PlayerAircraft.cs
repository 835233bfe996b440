/*
 * Flies the locally controlled aircraft. Each frame it merges keyboard, mouse, touch-joystick and
 * gyroscope input into one movement vector with per-axis "active" flags and passes it to Apply,
 * unless a FollowPath component is steering. After input, Update handles targeting: strafe mode
 * keeps a table of targets that move from Found to Locked to Fired and fires at locked ones, while
 * other modes let AutoAim pick one Target for the skill slots. An idle countdown links input to
 * auto-drive, and gyro pitch is measured against a baseline (xaxis, zaxis) that SetOffset captures
 * again at the countdown, on death and on Reset. A boundary pointer fades in while the aircraft
 * flies toward the edge of the map.
 */
using Protocols;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngineExt;

/// <summary>
/// Player-only layer over AircraftControl: input parsing, gyro baseline handling, auto-drive
/// switching, lock-on and debug keys.
/// </summary>
public class PlayerAircraft : AircraftControl
{
    private bool testOtherAircraft = false;   //测试其他飞机技能
    private bool pauseGame = false;           //暂停游戏
    /// <summary>
    /// Set when N goes down; releasing N within 0.3 s of this counts as a tap and triggers a roll
    /// instead of only ending the hold.
    /// </summary>
    private float prekey = 0f;         //上次按键时间
    private float pretap = 0f;         //上次点击时间
    private AudioSource audiosource = null;     //音频源组件

    /// <summary>
    /// Configured with a per-axis pixel travel in PlayerPrefDataOnChanged and asked each input
    /// frame to turn the live touches into a gesture.
    /// </summary>
    private DualTouch joystick1;
    /// <summary>
    /// Fixed capacity of four pointers; only the first touchCount entries are live.
    /// InputFromEventSystem fills it, and RemoveEndedTouches compacts it after each input frame.
    /// </summary>
    private DualTouchInput[] touchs = new DualTouchInput[4];
    private int touchCount = 0;
    /// <summary>
    /// Time the current Target was last confirmed inside the front sight; AutoAim keeps the target
    /// only while this is within AimLockTime.
    /// </summary>
    private float focusTargetTime = 0f;     //锁定目标时间

    /// <summary>
    /// Updated only outside strafe and boss modes, and null whenever the default gun skill is
    /// missing.
    /// </summary>
    public Entity GunTarget;
    public Dictionary<Entity, TargetData> MultiTargets
    {
        get { return multiTargets; }
    }
    /// <summary>
    /// Strafe-mode targets keyed by entity. AimAt adds them as Found and locks those in sight,
    /// StrafeNpc marks them Fired, and ResetFiredTargets returns them to Found. Removal always goes
    /// through code that destroys their icons first.
    /// </summary>
    private Dictionary<Entity, TargetData> multiTargets = new Dictionary<Entity, TargetData>();

    /// <summary>
    /// Pointer object created in Start and placed on the boundary surface by AutoRockInBound.
    /// </summary>
    private Transform boundEdge;    //边界的指针
    private Material boundSign;    //指针的材质
    /// <summary>
    /// boundDir is the normal of the boundary surface currently tracked, zero when none. boundUP is
    /// a smoothed copy of it that orients the pointer.
    /// </summary>
    private Vector3 boundUP, boundDir;  //边界方向
    /// <summary>
    /// Fades between 0 and 1 and is written as the pointer's shader alpha; the pointer object is
    /// active only while this is non-zero.
    /// </summary>
    private float showBoundTime = 0;    //指针透明度
    private bool startFollowNode = false;  //自动寻路
    /// <summary>
    /// xaxis and zaxis are the baseline gravity y/z pair; CaculateCircularDegree2 turns them into
    /// the angle that counts as zero pitch.
    /// </summary>
    private float xaxis;    //陀螺仪基准y分量
    private float zaxis;    //陀螺仪基准z分量
    /// <summary>
    /// Degrees of tilt for full deflection, from 10 at top touch sensitivity to 40 at zero.
    /// </summary>
    private float maxTiltAngle;     //最大倾斜角度
    private bool moveShow = false;
    private float lastSyncTime;
    private float preEnergy;
    private bool canOverLoad = true;
    /// <summary>
    /// Sliding window of (tilt, baseline x, baseline z) samples that CheckGyroRoll scans for a fast
    /// swing.
    /// </summary>
    private Queue<Vector3> forwards = new Queue<Vector3>();
    private float preRollTime = 0f;
    /// <summary>
    /// Baseline saved just before a detected gyro roll. SetOffset restores it and then sets both to
    /// float.MaxValue once the roll is over.
    /// </summary>
    private float preXaxis;
    private float preZaxis;
    private Coroutine necessaryWatcher = null;
    /// <summary>
    /// Positive while the player is steering by hand. Each input resets it, and float.MaxValue
    /// keeps it from running out while path following or looking backward.
    /// </summary>
    private float idleTimer;    //无输入计时
    // Seconds without input before the auto-drive takes over again; at 0 a stick could never take over from it.
    private float idleDelay = 3f;
    /// <summary>
    /// Auto-drive component made by InputProc or SetBackwardAim; while it exists, InputProc does
    /// not call Apply.
    /// </summary>
    private FollowPath followPath;
    private bool isBackward;
    private bool canAimBackward;
    /// <summary>
    /// Holds PlayerManager ServerTime values, so the double-tap window in RollTouch is in those
    /// units.
    /// </summary>
    private long lastTapRollTime; //上次点击翻滚时间
    /// <summary>
    /// Handle of the running StrafeNpcOfGun coroutine, so at most one gun loop is started by
    /// AutoFireGun.
    /// </summary>
    private Coroutine autoHitNpcRt = null;

    public bool CanOverLoad
    {
        get { return canOverLoad; }
        // Writes are accepted only in teaching mode; elsewhere the value stays true and
        // SelfOverLoad is never blocked by it.
        set
        {
            if (GameInfo.subMode != GameSubMode.TeachingModel)
                return;
            canOverLoad = value;
        }
    }

    public override void Init(Player_InitData data)
    {
        // In strafe mode the aircraft gets doubled health (MaxHP 500 becomes 1000), a full HP bar
        // and unlimited left-slot missiles on a fixed cooldown. The gyroscope is switched on so
        // gravity readings exist for tilt control and the pitch baseline.
        base.Init(data);
        if (GameInfo.StrafeMode)
        {
            MaxHP += MaxHP;
            HP = MaxHP;
            m_leftSkillSlot.Count = int.MaxValue;
            m_leftSkillSlot.CD = GlobalVar.AssaultModeMissleCD;
        }
        Input.gyro.enabled = true;
    }

    public override void Start()
    {
        // Applies the touch-sensitivity setting once so the joystick is set up before the first
        // input frame. It also builds the boundary pointer hidden, which AutoRockInBound needs
        // before Update first runs.
        base.Start();
        PlayerPrefData.onChanged.AddListener(PlayerPrefDataOnChanged);
        Singleton<BattleRoom>.Instance.onCountDown.AddListener(OnBattleCountDown);
        Aircraft.Self.onStateChanged.AddListener(OnSelfStateChaned);
        PlayerPrefDataOnChanged(PlayerPrefKey.TouchSensitive);
        audiosource = gameObject.AddComponent<AudioSource>();
        audiosource.loop = true;
        GameObject gb = AssetManager.Load("Entity/MovePointer") as GameObject;
        GameObject pointer = UnityEngine.Object.Instantiate(gb);
        pointer.SetActive(false);
        boundEdge = pointer.transform;
        boundSign = pointer.GetComponent<MeshRenderer>().material;
    }

    //己方飞机状态改变
    private void OnSelfStateChaned(Aircraft self, BattleState state, BattleState preState)
    {
        // Dying from flight captures the current device pose as the new level baseline for the
        // next life.
        if (state == BattleState.Die && preState == BattleState.Fly)
        {
            SetOffset(true);
            moveShow = false;
        }
    }

    private void OnBattleCountDown(BattleState state, int count)
    {
        // At the end of the pre-start countdown, the pose the player is holding becomes level
        // pitch.
        if (state == BattleState.PreStart && count == 0)
        {
            SetOffset(true);
        }
    }

    private void PlayerPrefDataOnChanged(PlayerPrefKey arg0)
    {
        // Only these two settings affect the joystick scale and tilt range.
        if (arg0 != PlayerPrefKey.TouchSensitive && arg0 != PlayerPrefKey.Resolution)
            return;
        float scale = 1f;
        if (PlayerPrefData.Resolution == ResolutionLevel.Div1_25)
        {
            scale = 0.8f;
        }
        else if (PlayerPrefData.Resolution == ResolutionLevel.Div1_5)
        {
            scale = 0.6666667f;
        }
        // Example at sensitivity 50: maxTiltAngle is 10 + 30 × 0.5 = 25° and sensitive is 1.0. At
        // resolution Div1_5, move.x is then 1.0 × 0.4 × DPI.x × 0.667 pixels. Higher sensitivity
        // means a smaller tilt and shorter finger travel for full deflection.
        maxTiltAngle = 10f + 30f * (1f - PlayerPrefData.TouchSensitive / 100f);
        float sensitive = Mathf.Lerp(1.3f, 0.7f, PlayerPrefData.TouchSensitive / 100f);
        Vector2 move = Vector2.zero;
        move.x = sensitive * 0.4f * GlobalVar.ScreenDPI.x * scale;
        move.y = sensitive * 0.4f * GlobalVar.ScreenDPI.y * scale / RotateAspect;
        Debug.Log("屏幕dpi调之后：" + move.ToString());
        joystick1.SetUp(move);
    }

    private void AutoRockInBound()
    {
        //前方碰到边界时，记录边界法线
        if (State == BattleState.Fly && m_forwardHitInfo.distance != float.PositiveInfinity
            && m_forwardHitInfo.collider.gameObject.layer == GameLayers.BoundLayer && boundDir == Vector3.zero)
        {
            // A normal is taken from the forward hit only when no boundary is being tracked yet,
            // so an existing track is not reset each frame.
            boundDir = m_forwardHitInfo.normal;
            boundUP = boundDir;
        }

        // Probes halfway between the nose and the boundary; with no boundary tracked, boundDir is
        // zero and this is half the forward vector, so the probe looks straight ahead.
        Vector3 dir = Vector3.Lerp(transform.forward, -boundDir, 0.5f);
        RaycastHit hit;
        if (Physics.Raycast(transform.position, dir, out hit, BasicMaxSpeed, GameLayers.BoundMask))
        {
            boundDir = hit.normal;
            // Normals within about 60° of the pointer's up are slerped for a smooth turn; a
            // sharper change snaps, so a corner does not sweep through the wall.
            if (Vector3.Dot(boundUP, boundDir) > 0.5f)
                boundUP = Vector3.Slerp(boundUP, boundDir, Time.smoothDeltaTime * 3f);
            else
                boundUP = boundDir;
            showBoundTime = Mathf.Lerp(showBoundTime, 1f, Time.smoothDeltaTime * 3f);
            boundEdge.position = hit.point;
            boundEdge.LookAt(boundEdge.position + boundUP * 1f);
            // Scrolls the pointer texture with its world position so it appears to slide along the
            // boundary.
            boundSign.mainTextureOffset = -new Vector3(boundEdge.position.x + boundEdge.position.y, boundEdge.position.z) / 100f;
        }
        else
        {
            boundDir = Vector3.zero;
            showBoundTime = Mathf.Lerp(showBoundTime, 0f, Time.smoothDeltaTime * 5f);
            // Lerp toward zero never reaches zero, so small values are snapped to exactly 0, which
            // lets the pointer be deactivated.
            if (showBoundTime < 0.01f)
                showBoundTime = 0f;
        }
        boundEdge.gameObject.SetActive(showBoundTime != 0f);
        boundSign.SetFloat("_Alpha", showBoundTime);
    }

    protected override void Update ()
    {
        // Returns before base.Update, so an aircraft with no battle state does nothing at all.
        if (State == BattleState.None)
            return;
        base.Update();
        if (State == BattleState.Fly)
        {
            // Debug toggle for path following, ignored while auto-drive is already active;
            // idleTimer is set so manual-input handling cannot end it.
            if (Input.GetKeyDown(KeyCode.F9) && !followPath)
            {
                startFollowNode = !startFollowNode;
                Debug.Log("开始寻路" + (startFollowNode?" 开":" 停止"));
                if (startFollowNode)
                {
                    FollowPath path = gameObject.AddComponent<FollowPath>();
                    path.Init(m_racePath.PathNodes, m_racePath.NextNode, m_racePath.ItemsOfPathNodes, false);
                }
                else
                {
                    FollowPath path = gameObject.GetComponent<FollowPath>();
                    Destroy(path);
                }
                idleTimer = float.MaxValue;
            }
            InputProc();
            if (GameInfo.StrafeMode)
            {
                ClearInvalidTargets();
                ResetFiredTargets();
                float targetDistance;
                AimAt(GlobalVar.FarVisibleDistance, out targetDistance);
                // 靶机锁定检查
                List<Entity> entities = new List<Entity>();
                foreach (var kv in multiTargets)
                {
                    entities.Add(kv.Key);
                }
                for (int i = 0; i < entities.Count; i++)
                {
                    RefreshTargetLock(entities[i]);
                }
                StrafeLockedTargets();
            }
            else
            {
                AutoAim();
                if (GameInfo.subMode != GameSubMode.BossModel)
                {
                    UpdateGunTarget();
                }
            }
            SyncPositon();
            TestSetup();
            SkillTest();
        }
        else
        {
            // Outside flight, touch state is discarded and skill-slot locks are released so no
            // stale lock survives into the next flight.
            joystick1.CleanUp();
            if (m_leftSkillSlot.On)
                m_leftSkillSlot.SetAimLocked(false);
            if (m_rightSkillSlot.On)
                m_rightSkillSlot.SetAimLocked(false);
        }
        AutoRockInBound();
        if (preEnergy != Energy)
        {
            // The charge sound plays only when energy rises, not when it is spent, and never while
            // recording.
            if (Energy > preEnergy && !GameInfo.Recoding)
            {
                GameMain.PlaySound(GlobalVar.AudioId.EnergyCharge, false);
            }
            preEnergy = Energy;
        }
    }

    public void StoporApply(bool followPath)
    {
        startFollowNode = followPath;
    }

    public void InputProc() //处理玩家输入
    {
        // Debug shortcut: casts two skills on itself, fills energy and sets speed-up level 2.
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            OnSkill("SkillID_A", Aircraft.Self, null);
            OnSkill("SkillID_B", Aircraft.Self, null);
            Energy = MaxEnergy;
            SetSpeedUpLevel(2);
        }

        // Sources overwrite each other in order: keyboard, then mouse, then touch (which replaces
        // the whole vector when supported), then gyro, which in control modes 0–1 replaces x and y
        // and clears z.
        Vector3 moving_value = Vector3.zero;    //移动分量
        Bool3 moving_sign = Bool3.False;    //是否正在移动信号标志

        // Keyboard
        moving_value.x = Input.GetAxis("wricgvrt");
        moving_value.y = Input.GetAxis("AxisY");
        moving_sign.x = moving_value.x != 0f;
        moving_sign.y = moving_value.y != 0f;
        if (moving_value.x != 0f || moving_value.y != 0f)
        {
            // Manual input restarts the idle countdown; during debug path following the countdown
            // is pinned at float.MaxValue instead.
            idleTimer = startFollowNode == false ? idleDelay : float.MaxValue;
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            prekey = Time.time;
        }
        if (Input.GetKey(KeyCode.N))
        {
            moving_sign.z = true;
            moving_value.z = -1f;
        }
        else if (Input.GetKeyUp(KeyCode.N))
        {
            moving_value.z = 0f;
            if (Time.time - prekey < 0.3f)
                Roll(true, 1f);
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            pretap = Time.time;
        }
        if (Input.GetKey(KeyCode.M))
        {
            moving_sign.z = true;
            moving_value.z = 1f;
        }
        else if (Input.GetKeyUp(KeyCode.M))
        {
            moving_value.z = 0f;
            if (Time.time - pretap < 0.3f)
                Roll(false, 1f);
        }

        if (Input.GetKeyDown(KeyCode.Space))
            Shoot(ShootType.Normal, null, true, 1);
        if (Input.GetKeyUp(KeyCode.Space))
            Shoot(ShootType.Normal, null, false, 1);
        if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.W))
            SelfOverLoad();
        if (Input.GetKeyDown(KeyCode.R))
            Roll(UnityEngine.Random.Range(0, 2) == 0, 1f);
        if (Input.GetKeyDown(KeyCode.Q))
            Shoot(ShootType.Left, null, true, 1);
        if (Input.GetKeyUp(KeyCode.Q))
            Shoot(ShootType.Left, null, false, 1);
        if (Input.GetKeyDown(KeyCode.E))
            Shoot(ShootType.Right, null, true, 1);
        if (Input.GetKeyUp(KeyCode.E))
            Shoot(ShootType.Right, null, false, 1);
        if (Input.GetKeyDown(KeyCode.A))
            Burn(ShootType.Left);
        if (Input.GetKeyDown(KeyCode.D))
            Burn(ShootType.Right);
        if (Input.GetKeyDown(KeyCode.T))
            PlayFireworks("Fireworks");

        // 鼠标
        if (Input.GetMouseButton(1) && touchCount > 0)
        {
            moving_sign.x = true;
            moving_sign.y = true;
            // Cursor position maps to ±2.5 around the screen centre and is clamped to ±1. For
            // example, 80% across the width gives (0.8 − 0.5) × 5 = 1.5, which is clamped to 1.
            moving_value.x = (Input.mousePosition.x / Screen.width - 0.5f) * 5f;
            moving_value.y = (Input.mousePosition.y / Screen.height - 0.5f) * 5f;
            if (Mathf.Abs(moving_value.x) > 1)
            {
                moving_value.x = Mathf.Sign(moving_value.x);
            }
            if (Mathf.Abs(moving_value.y) > 1)
            {
                moving_value.y = Mathf.Sign(moving_value.y);
            }
        }

        // 摇杆
        if (Input.touchSupported)
        {
            DualTouchGesture gesture = joystick1.Parse(touchs, touchCount);
            moving_value = gesture.bias;
            moving_sign = gesture.valid;
            if (gesture.slideOut)
            {
                SelfOverLoad();
            }
            if (gesture.rockCW && PlayerPrefData.AvoidMode == 1)
            {
                Roll(true, 1f);
            }
            if (gesture.rockCCW && PlayerPrefData.AvoidMode == 1)
            {
                Roll(false, 1f);
            }
        }

        if (PlayerPrefData.Invert == 1)
        {
            moving_value = new Vector3(moving_value.x, -moving_value.y, moving_value.z);
        }

        if (PlayerPrefData.ControlMode <= 1)
        {
            // 体感
            float range = maxTiltAngle / 90f;
            Vector3 gravity = Input.gyro.gravity;
            float tilt = Mathf.Abs(gravity.x);
            // Tilt is cut to two decimals to damp sensor jitter. With maxTiltAngle 25, range is
            // 0.278, so gravity.x 0.14 gives 0.14 / 0.278 ≈ 0.50, and −0.5 saturates to −1.
            int tiltValue = (int)(tilt * 100f);
            tilt = tiltValue / 100f;
            moving_value.x = (tilt > range ? 1f : tilt / range) * Mathf.Sign(Input.gyro.gravity.x);
            // Roll detection sees the tilt before pitch is worked out, together with the baseline
            // in force at that moment.
            CheckGyroRoll(moving_value.x, xaxis, zaxis);
            range /= RotateAspect;
            float pitch = 0f;
            float baseDegree = CaculateCircularDegree2(xaxis, zaxis);
            float curDegree = CaculateCircularDegree2(Input.gyro.gravity.y, Input.gyro.gravity.z);
            // Pitch is the signed angular difference on a 0–360 circle. The 270/90 branches handle
            // crossing 0°. For example, base 10 and current 350 gives -20 here, and base 350 and
            // current 10 gives +20.
            if (curDegree > baseDegree)
            {
                if (curDegree > 270f && baseDegree < 90f)
                    pitch = curDegree - baseDegree - 360f;
                else
                    pitch = curDegree - baseDegree;
            }
            else
            {
                if (curDegree < 90f && baseDegree > 270f)
                    pitch = curDegree + (360f - baseDegree);
                else
                    pitch = -Mathf.Abs(curDegree - baseDegree);
            }
            float pitchRatio = pitch / 90f;
            int pitchValue = (int)(pitchRatio * 100f);
            // Like tilt, the pitch ratio is cut to two decimals before it is scaled to ±1 by the
            // aspect-adjusted range.
            pitchRatio = pitchValue / 100f;
            moving_value.y = (Mathf.Abs(pitchRatio) > range ? 1f : Mathf.Abs(pitchRatio) / range) * Mathf.Sign(pitchRatio);
            moving_value.z = 0f;
            moving_sign.x = true;
            moving_sign.y = true;
            moving_sign.z = false;
            // Past the limit the baseline is dragged along with the device, so pitch stays at the
            // limit. For example, with limit 25, current 100° and pitch +30, the baseline becomes
            // 75°.
            if (Mathf.Abs(pitch) > maxTiltAngle / RotateAspect)
            {
                SetOffset(false, pitch);
            }
        }

        if (!startFollowNode && !followPath)
        {
            Apply(-1f, moving_value, moving_sign);
        }
        // Ended touches are removed only after the joystick has parsed them, so it sees each
        // release for one frame.
        RemoveEndedTouches();

        if (idleTimer > 0f)
        {
            idleTimer -= Time.deltaTime;
            // While the countdown runs, manual input ends auto-drive unless backward aiming is on;
            // in that case the input steers the backward camera instead.
            if (followPath && !isBackward)
            {
                Destroy(followPath);
            }
            else if (isBackward)
            {
                CameraControl.Instance.SetBackwardBias((Vector2)moving_value, moving_sign);
            }
        }
        else if (!moving_sign.x && !moving_sign.y && !moving_sign.z)
        {
            // 无输入时自动驾驶
            if (PlayerPrefData.AutoDrive == 0)
            {
                // With auto-drive switched off in settings, the countdown is rearmed so this
                // branch keeps removing any follower.
                idleTimer = idleDelay;
                if (followPath)
                    Destroy(followPath);
            }
            else if (!followPath && PlayerPrefData.ControlMode > 1 && !GameInfo.Recoding && GameInfo.subMode != GameSubMode.TeachingModel)
            {
                followPath = gameObject.AddComponent<FollowPath>();
                followPath.Init(m_racePath.PathNodes, m_racePath.NextNode, m_racePath.ItemsOfPathNodes, false);
            }
        }
    }

    //检测陀螺仪快速甩动，触发翻滚
    private void CheckGyroRoll(float tilt, float baseX, float baseZ)
    {
        // Fast gyro swings roll the aircraft only when AvoidMode is 1.
        if (PlayerPrefData.AvoidMode != 1)
            return;
        // The swing needed grows with maxTiltAngle: 0.6 at 10° and 0.9 at 40°, so 25° needs 0.75.
        float threshold = Mathf.Lerp(0.6f, 0.9f, (maxTiltAngle - 10f) / 30f);
        int frames;
        if (Time.timeScale == 1f)
        {
            // The window covers about half a second of frames, for example 30 at 60 fps. Slowed
            // time is used only by the teaching task for dodging, with a fixed 30 frames.
            frames = (int)(0.5f / Time.smoothDeltaTime);
        }
        else
        {
            if (GameInfo.subMode != GameSubMode.TeachingModel)
                return;
            if (GetComponent<BattleGuidance>().currentTaskIdIndex != TaskID.GuideElude)
                return;
            frames = 30;
        }
        while (forwards.Count > frames && forwards.Count > 0)
        {
            forwards.Dequeue();
        }
        forwards.Enqueue(new Vector3(tilt, baseX, baseZ));
        if (forwards.Count < frames)
            return;
        // The first full window after more than a second without checks is thrown away and
        // refilled, so an old swing cannot fire a roll.
        if (Time.time - preRollTime > 1f)
        {
            preRollTime = Time.time;
            forwards.Clear();
            forwards.Enqueue(new Vector3(tilt, baseX, baseZ));
            return;
        }
        preRollTime = Time.time;

        // Finds the sample with the largest absolute tilt, then the samples before and after it
        // that differ most from it.
        Vector3 peak = Vector3.zero;
        foreach (Vector3 sample in forwards)
        {
            if (Mathf.Abs(sample.x) > Mathf.Abs(peak.x))
                peak = sample;
        }
        Vector3 before = peak;
        Vector3 after = peak;
        int peakIndex = new List<Vector3>(forwards).IndexOf(peak);
        Vector3[] samples = forwards.ToArray();
        for (int i = 0; i < samples.Length; i++)
        {
            if (i < peakIndex && Mathf.Abs(samples[i].x - peak.x) > Mathf.Abs(before.x - peak.x))
                before = samples[i];
            if (i > peakIndex && Mathf.Abs(samples[i].x - peak.x) > Mathf.Abs(after.x - peak.x))
                after = samples[i];
        }
        // A roll needs an out-and-back swing. With threshold 0.75, tilts 0.0 → 0.9 → 0.1 differ by
        // 0.9 and 0.8, so the aircraft rolls toward the positive side.
        if (Mathf.Abs(before.x - peak.x) > threshold && Mathf.Abs(after.x - peak.x) > threshold)
        {
            // The baseline from before the swing is saved so the pitch reference is not disturbed
            // by the swing itself.
            preXaxis = before.y;
            preZaxis = before.z;
            Roll(peak.x > 0f, 1f);
            forwards.Clear();
        }
    }

    public override void Reset()
    {
        base.Reset();
        SetOffset(true);
    }

    public void SetOffset(bool set, float offsetAngleY = 0f)
    {
        // Captures the current gravity y/z as the level pose.
        if (set)
        {
            xaxis = Input.gyro.gravity.y;
            zaxis = Input.gyro.gravity.z;
            return;
        }
        if (preXaxis != float.MaxValue && preZaxis != float.MaxValue)
        {
            xaxis = preXaxis;
            zaxis = preZaxis;
            // During a roll the saved baseline stays pending and is applied again on every call;
            // it is consumed on the first call after the roll.
            if (Rolling)
                return;
            preXaxis = float.MaxValue;
            preZaxis = float.MaxValue;
            return;
        }
        float angle;
        float current = CaculateCircularDegree2(Input.gyro.gravity.y, Input.gyro.gravity.z);
        if (offsetAngleY > 0)
        {
            // Moves the baseline so the current pose sits exactly at the pitch limit on the side
            // being exceeded.
            angle = current - maxTiltAngle / RotateAspect;
        }
        else
        {
            angle = current + maxTiltAngle / RotateAspect;
        }
        RotOffet(angle);
    }

    /// <summary>
    /// Turns a gravity y/z pair into 0–360 degrees, linear in |a| within each quadrant of signs.
    /// Examples: (−0.5, −0.8) gives 45, (−0.5, 0.8) gives 135, (0.5, 0.8) gives 225 and (0.5, −0.8)
    /// gives 315.
    /// </summary>
    private float CaculateCircularDegree2(float a, float b)
    {
        float f = 0;
        if (b < 0 && a <= 0)
        {
            f = 90 * Mathf.Abs(a);
        }
        if (b >= 0 && a < 0)
        {
            f = 180 - 90 * Mathf.Abs(a);
        }
        if (b > 0 && a >= 0)
        {
            f = 180 + 90 * a;
        }
        if (b <= 0 && a > 0)
        {
            f = 360 - 90 * a;
        }
        return f;
    }

    /// <summary>
    /// Inverse of CaculateCircularDegree2 for a given angle. It writes xaxis and a unit-sign zaxis
    /// so that angle 45 gives (−0.5, −1), which maps back to 45, and 315 gives (0.5, −1), which
    /// maps back to 315.
    /// </summary>
    private void RotOffet(float angle)
    {
        float yaw = 0f;
        while (angle < 0)
        {
            angle += 360;
        }
        while (angle > 360)
        {
            angle -= 360;
        }
        if (angle >= 0 && angle < 90)
        {
            yaw = -(angle / 90);
            zaxis = -1;
        }
        else if (angle >= 90 && angle < 180)
        {
            yaw = angle / 90 - 2;
            zaxis = 1;
        }
        else if (angle >= 180 && angle < 270)
        {
            yaw = (angle - 180) / 90;
            zaxis = 1;
        }
        else if (angle >= 270 && angle < 360)
        {
            yaw = 1 - (angle - 270) / 90;
            zaxis = -1;
        }
        xaxis = yaw;
    }

    //移除已结束的触摸
    private void RemoveEndedTouches()
    {
        // Compacts in place and keeps the order: [A, B(ended), C] becomes [A, C] with touchCount
        // 2.
        int count = 0;
        for (int i = 0; i < touchCount; i++)
        {
            if (touchs[i].phase == TouchPhase.Ended)
                continue;
            if (i != count)
                touchs[count] = touchs[i];
            count++;
        }
        touchCount = count;
    }

    public void InputFromEventSystem(PointerEventData eventData, TouchPhase phase)
    {
        // Any pointer event counts as manual input, unless path following or backward aiming pins
        // the countdown.
        idleTimer = (startFollowNode == false && isBackward == false) ? idleDelay : float.MaxValue;

        for (int i = 0; i < touchCount; i++)
        {
            // Pointers are matched by id, so one finger keeps one slot across its move events.
            if (touchs[i].fingerId == eventData.pointerId)
            {
                // Refresh
                touchs[i].phase = phase;
                touchs[i].position = eventData.position;
                return;
            }
        }
        if (touchCount < touchs.Length)
        {
            // Add
            touchs[touchCount].phase = phase;
            touchs[touchCount].position = eventData.position;
            touchs[touchCount].fingerId = eventData.pointerId;
            touchCount++;
        }
        else
        {
            Debug.LogError("touchs overflow");
        }
    }

    private void UpdateGunTarget()
    {
        // The gun target is tracked only if the aircraft has the default gun skill.
        if (HaveSkill("SkillID_Default") == true)
        {
            float targetDistance;
            GunTarget = AimAt(GlobalVar.FarVisibleDistance, out targetDistance);
        }
        else
        {
            GunTarget = null;
        }
    }

    public void AutoAim()
    {
        // The current target is kept while its lock time is fresh and it is attackable and
        // visible. Being in the sight refreshes the lock; a valid target out of the sight falls
        // through to a new search without being cleared.
        if (Target && Time.time - focusTargetTime < AimLockTime && Target.IsAttackableBy(this, false, false) && Target.IsVisibleToCamera())
        {
            if (InFrontSight(Target, 1f))
            {
                focusTargetTime = Time.time;
                return;
            }
        }
        else if (Target)
        {
            Target = null;
            focusTargetTime = 0f;
            m_leftSkillSlot.SetAimLocked(false);
            m_rightSkillSlot.SetAimLocked(false);
        }

        // The search range is the longest attack range among active slots with a tracking sight
        // bead; with none, no new target is searched.
        float aimRange = 0f;
        if (m_leftSkillSlot.On && m_leftSkillSlot.sightBead == SightBead.Track && m_leftSkillSlot.AttackRange > aimRange)
        {
            aimRange = m_leftSkillSlot.AttackRange;
        }
        if (m_rightSkillSlot.On && m_rightSkillSlot.sightBead == SightBead.Track && m_rightSkillSlot.AttackRange > aimRange)
        {
            aimRange = m_rightSkillSlot.AttackRange;
        }
        if (aimRange == 0f)
            return;

        float targetDistance;
        Entity aimedEntity = AimAt(aimRange, out targetDistance);
        // Wing planes are never taken as the auto-aim target.
        if (!aimedEntity || aimedEntity is WingPlane)
            return;

        focusTargetTime = Time.time;
        if (m_leftSkillSlot.On)
        {
            bool locked = false;
            // The default gun slot never shows a lock, and other slots lock only when the target
            // is within their own range.
            if (m_leftSkillSlot.Id != "SkillID_Default" && m_leftSkillSlot.AttackRange >= targetDistance)
            {
                locked = true;
            }
            m_leftSkillSlot.SetAimLocked(locked);
        }
        if (m_rightSkillSlot.On)
        {
            bool locked = false;
            if (m_rightSkillSlot.Id != "SkillID_Default" && m_rightSkillSlot.AttackRange >= targetDistance)
            {
                locked = true;
            }
            m_rightSkillSlot.SetAimLocked(locked);
        }
        Target = aimedEntity;
        if (IsSelfPlayer())
        {
            PlaySound(GlobalVar.AudioId.AimLocked, false);
        }
    }
    
    public bool InFrontSight(Entity entity, float aimRadiusScale)
    {
        // Tests the target's screen position against a circle around the screen centre shifted by
        // FrontSightBias.
        Vector2 targetPos = Camera.main.WorldToScreenPoint(entity.transform.position);
        Vector2 screenCenter = new Vector2(Screen.width / 2, Screen.height / 2);
        Vector2 offset = CameraControl.Instance.FrontSightBias;
        Vector2 offsetFromCenter = targetPos - screenCenter - offset;
        //  准心半径，单位是像素
        float radius = Screen.height * AimRange / 2 / Camera.main.fieldOfView * aimRadiusScale;
        if (offsetFromCenter.sqrMagnitude > radius * radius)
        {
            return false;
        }
        return true;
    }

    public Entity AimAt(float attackDistance, out float targetDistance, bool containsWing = false, float aimRadiusScale = 1f)  //  锁定目标
    {
        // Callers get 0 when nothing is aimed or in strafe mode, where no distance is measured.
        targetDistance = 0;
        float aimRange = attackDistance;
        if (CameraControl.Instance.Backward && !canAimBackward)
        {
            return null;
        }
        Transform cameraTransform = null;
        float flyingPathShift;
        if (GetPlayerType() == PlaneType.self)
        {
            cameraTransform = Camera.main.transform;
            // Distance is measured from a point ahead of the camera: 15 plus the
            // camera-to-aircraft gap, so a camera 10 behind measures from 25 ahead of itself.
            // Other aircraft measure from 15 ahead of themselves.
            flyingPathShift = 15f + (cameraTransform.position - transform.position).magnitude;
        }
        else
        {
            cameraTransform = transform;
            flyingPathShift = 15f;
        }
        Entity aimedEntity = null;

        foreach (Entity entity in Entity.AllEntities)
        {
            if (!entity.enabled || !entity.IsAttackableBy(this, false, false) || !entity.IsVisibleToCamera())
            {
                // Entities that can no longer be attacked or seen are dropped from the strafe
                // table during the same pass.
                RemoveTarget(entity);
                continue;
            }
            if (!GameInfo.StrafeMode && entity is FXBase && !(entity is FXTrap))
            {
                RemoveTarget(entity);
                continue;
            }
            float distance = (entity.transform.position - (cameraTransform.position + cameraTransform.forward * flyingPathShift)).magnitude;
            // In PVE strafe mode every valid entity is registered as Found, even when it is
            // outside the sight.
            if (GameInfo.StrafeMode && GameInfo.gameType == GameType.PVE && !multiTargets.ContainsKey(entity))
            {
                TargetData target = new TargetData();
                target.target = entity;
                target.state = NPCTargetState.Found;
                multiTargets.Add(entity, target);
            }
            if (!InFrontSight(entity, aimRadiusScale))
            {
                continue;
            }
            if (!containsWing && entity is WingPlane)
            {
                continue;
            }
            if (!GameInfo.StrafeMode)
            {
                // Outside strafe mode the range shrinks to each accepted distance, so the nearest
                // entity in the sight wins.
                if (distance > aimRange)
                    continue;
                aimRange = distance;
                targetDistance = aimRange;
            }
            // In strafe mode there is no distance check, and the last entity in the sight is
            // returned.
            aimedEntity = entity;
            if (GameInfo.gameType != GameType.PVE || !GameInfo.StrafeMode)
            {
                continue;
            }
            // TargetData is a reference type, as the indexer assignments in this class show, so
            // changes made through this variable update the stored entry.
            TargetData targetData = multiTargets[aimedEntity];
            if (targetData.state != NPCTargetState.Found)
            {
                continue;
            }
            targetData.state = NPCTargetState.Locked;
            targetData.lockTime = Time.time;
            targetData.DestroyMarkIcon();
            PlaySound(GlobalVar.AudioId.AimLocked, false);
        }
        return aimedEntity;
    }

    public void SkillTest()
    {
        if (Input.GetKeyDown(KeyCode.X))
        {
            testOtherAircraft = !testOtherAircraft;
            Debug.Log(testOtherAircraft ? "测试其他飞机 开启" : "测试其他飞机 关闭");
        }

        if (testOtherAircraft)
        {
            // Debug mode that makes other aircraft cast skills. Among living others it picks the
            // one whose track Distance is closest to 150 ahead, 150 behind and 30 behind this
            // aircraft.
            List<Aircraft> list = Singleton<BattleRoom>.Instance.m_aircrafts;
            Aircraft front = null;  //前方150米的飞机
            Aircraft back = null;   //后方150米的飞机
            Aircraft near = null;   //后方30米的飞机
            float frontOffset = float.PositiveInfinity;
            float backOffset = float.PositiveInfinity;
            float nearOffset = float.PositiveInfinity;

            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].IsDead() || list[i] == this) continue;
                float offset = Mathf.Abs(list[i].Distance - 150f - Distance);
                if (offset < frontOffset)
                {
                    frontOffset = offset;
                    front = list[i];
                }
                offset = Mathf.Abs(list[i].Distance + 150f - Distance);
                if (offset < backOffset)
                {
                    backOffset = offset;
                    back = list[i];
                }
                offset = Mathf.Abs(list[i].Distance + 30f - Distance);
                if (offset < nearOffset)
                {
                    nearOffset = offset;
                    near = list[i];
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha1))
                back.OnSkill("SkillID_D", this, null);
            if (Input.GetKeyDown(KeyCode.Alpha2))
                near.OnSkill("SkillID_H", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha3))
                back.OnSkill("SkillID_I", this, null);
            if (Input.GetKeyDown(KeyCode.Alpha4))
                front.OnSkill("SkillID_C", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha5))
                front.OnSkill("SkillID_E", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha6))
                back.OnSkill("SkillID_K", this, null);
            if (Input.GetKeyDown(KeyCode.Alpha7))
                back.OnSkill("SkillID_J", this, null);
            if (Input.GetKeyDown(KeyCode.Alpha8))
                front.OnSkill("SkillID_A", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha9))
                front.OnSkill("SkillID_F", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha0))
                near.OnSkill("SkillID_G", null, null);
            if (Input.GetKeyDown(KeyCode.Minus))
                back.OnSkill("SkillID_Default", this, null);
            if (Input.GetKeyDown(KeyCode.Equals))
                near.OnSkill("SkillID_B", null, null);
        }
        else
        {
            float targetDistance;
            // Outside that mode, debug skills are cast by this aircraft, some of them at whatever
            // AimAt finds within 500.
            Entity target = AimAt(500f, out targetDistance);
            if (Input.GetKeyDown(KeyCode.Alpha1))
                OnSkill("SkillID_D", target, null);
            if (Input.GetKeyDown(KeyCode.Alpha2))
                OnSkill("SkillID_H", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha3))
                OnSkill("SkillID_I", target, null);
            if (Input.GetKeyDown(KeyCode.Alpha4))
                OnSkill("SkillID_C", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha5))
                OnSkill("SkillID_E", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha6))
                OnSkill("SkillID_K", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha7))
                OnSkill("SkillID_J", target, null);
            if (Input.GetKeyDown(KeyCode.Alpha8))
                OnSkill("SkillID_A", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha9))
                OnSkill("SkillID_F", null, null);
            if (Input.GetKeyDown(KeyCode.Alpha0))
                OnSkill("SkillID_G", null, null);
            if (Input.GetKeyDown(KeyCode.Minus))
                OnSkill("SkillID_Default", null, null);
            if (Input.GetKeyDown(KeyCode.Equals))
                OnSkill("SkillID_B", null, null);
            if (Input.GetKeyDown(KeyCode.Backspace))
                OnSkill("SkillID_L", null, null);
        }

        if (Input.GetKeyDown(KeyCode.F5)) //我方死亡
        {
            KillBy(null, null, DeathType.KillBy);
        }
        if (Input.GetKeyDown(KeyCode.F4)) //暂停
        {
            // Pausing sets the time scale to 0, which also sends CheckGyroRoll to its slowed-time
            // path.
            pauseGame = !pauseGame;
            if (pauseGame)
                Time.timeScale = 0f;
            else
                Time.timeScale = 1f;
        }
        if (Input.GetKeyDown(KeyCode.F2)) //镜头震动
        {
            CameraControl.Instance.Shake(0.02f);
        }
        if (Input.GetKeyDown(KeyCode.F3)) //获得技能并充满能量
        {
            PowerUp("SkillID_Default");
            PowerUp("SkillID_D");
            Energy = MaxEnergy;
        }
    }

    public void SelfOverLoad()
    {
        // Overload is unavailable in strafe mode, and also blocked while a teaching step has
        // cleared CanOverLoad.
        if (canOverLoad && !GameInfo.StrafeMode)
        {
            OverLoad();
        }
    }

    /// <summary>
    /// set aircraft position backward
    /// </summary>
    /// <param name="isbackward">Is backward.</param>
    public bool SetBackwardAim(bool isbackward)
    {
        // 后方移动
        if (isbackward)
        {
            // Path following keeps the aircraft flying while the player looks back. Pinning the
            // countdown makes manual input steer the camera instead of removing the follower.
            if (!followPath)
            {
                followPath = gameObject.AddComponent<FollowPath>();
                followPath.Init(m_racePath.PathNodes, m_racePath.NextNode, m_racePath.ItemsOfPathNodes, false);
            }
            idleTimer = float.MaxValue;
            if (m_selfSkill != null && m_selfSkill.ID == "SkillID_MaxSpeedLv2")
            {
                // Targeting with the camera turned backward is allowed only while the self skill
                // is the second-level max-speed skill.
                canAimBackward = true;
            }
            isBackward = true;
        }
        else
        {
            canAimBackward = false;
            isBackward = false;
            // Restarting the countdown lets the next input frames remove the follower, because
            // isBackward is now false.
            idleTimer = idleDelay;
        }
        return true;
    }

    /// <summary>
    /// trigger by roll button, rolls on a double tap
    /// </summary>
    /// <param name="isright">Is right.</param>
    public void RollTouch(bool isright)
    {
        // The first tap only stores its time; a second tap within 300 ServerTime units rolls. For
        // example, taps at 1000 and 1250 roll.
        if (Singleton<PlayerManager>.Instance.ServerTime - lastTapRollTime <= 300L)
        {
            Roll(isright, 1f);
        }
        lastTapRollTime = Singleton<PlayerManager>.Instance.ServerTime;
    }

    #region net

    public void SyncPositon()
    {
        // Position is sent only in PVP while flying, at most once per MoveSyncInterval.
        if (GameInfo.gameType != GameType.PVP)
            return;
        if (State != BattleState.Fly)
            return;
        if (Time.time - lastSyncTime > GlobalVar.MoveSyncInterval)
        {
            lastSyncTime = Time.time;
            RequireMove(transform.position, transform.rotation, Velocity, Distance);
        }
    }
    #endregion

    #region watcher

    //刷新锁定时间，失效时移除目标
    private void RefreshTargetLock(Entity focusedEntity)
    {
        // The entity must be a key of multiTargets. Being in the sight refreshes its lock time; an
        // entry that is out of the sight but still within AimLockTime is kept untouched.
        if (focusedEntity && Time.time - multiTargets[focusedEntity].lockTime < AimLockTime
            && focusedEntity.IsAttackableBy(this, false, false) && focusedEntity.IsVisibleToCamera())
        {
            if (InFrontSight(focusedEntity, 1f))
            {
                multiTargets[focusedEntity].lockTime = Time.time;
            }
            return;
        }
        if (focusedEntity)
        {
            RemoveTarget(focusedEntity);
        }
    }
    #endregion

    #region npc

    public void StrafeNpc()
    {
        // Locked entries are gathered first and then fired at; each becomes Fired so it is not
        // fired at again until ResetFiredTargets returns it to Found.
        List<KeyValuePair<Entity, TargetData>> lockedTargets = new List<KeyValuePair<Entity, TargetData>>();

        foreach (var target in multiTargets)
        {
            if (target.Value.state != NPCTargetState.Locked)
            {
                continue;
            }
            lockedTargets.Add(target);
        }
        
        foreach (var npc in lockedTargets)
        {
            OnSkill("SkillID_D", npc.Key, null);
            npc.Value.state = NPCTargetState.Fired;
        }
    }

    //已开火但特效失效的目标，恢复为发现状态
    private void ResetFiredTargets()
    {
        foreach (KeyValuePair<Entity, TargetData> kv in multiTargets)
        {
            TargetData targetData = kv.Value;
            // A fired target whose effect is gone or no longer valid becomes Found again, so AimAt
            // can lock it and it can be fired at once more.
            if (kv.Key != null && kv.Key.enabled && targetData.state == NPCTargetState.Fired
                && (targetData.fxBase == null || !targetData.fxBase.IsValid()))
            {
                targetData.state = NPCTargetState.Found;
            }
        }
    }

    public IEnumerator StrafeNpcOfGun(Entity target = null)
    {
        SkillConfig skill = ConfigManager.GetSkillConfig("SkillID_Default");
        // The do-while fires at least once. It then waits the skill cooldown converted from
        // milliseconds, for example 200 becomes 0.2 s.
        do
        {
            OnSkill("SkillID_Default", target, null);
            yield return new WaitForSeconds(skill.CD / 1000f);
        }
        while (State == BattleState.Fly);
    }

    //目标在正前方时自动开枪
    private void AutoFireGun()
    {
        if (State != BattleState.Fly)
            return;
        bool aiming = false;
        if (Target != null)
        {
            Vector3 dir = Target.transform.position - transform.position;
            float angle = Vector3.Angle(dir, transform.forward);
            aiming = true;
            // The gun loop starts when the target is within 2.5° of the nose and stops as soon as
            // there is no target or it leaves that cone.
            if (angle < 2.5f)
            {
                if (autoHitNpcRt == null)
                {
                    autoHitNpcRt = StartCoroutine(StrafeNpcOfGun(Target));
                }
            }
            else
            {
                aiming = false;
            }
        }
        if (!aiming && autoHitNpcRt != null)
        {
            StopCoroutine(autoHitNpcRt);
            autoHitNpcRt = null;
        }
    }

    //有锁定的目标时发射
    private void StrafeLockedTargets()
    {
        if (State != BattleState.Fly)
            return;
        foreach (KeyValuePair<Entity, TargetData> kv in multiTargets)
        {
            if (kv.Key == null)
                continue;
            // One locked entry is enough to call StrafeNpc, which handles all locked entries, so
            // the loop stops after the first.
            if (kv.Value.state != NPCTargetState.Locked)
                continue;
            StrafeNpc();
            break;
        }
    }

    public void AddBossModeSkill()
    {
        // Grants two skills with unlimited uses on both slots and fixed cooldowns of 3 and 5.
        PowerUp("SkillID_E");
        PowerUp("SkillID_D");
        m_leftSkillSlot.Count = int.MaxValue;
        m_rightSkillSlot.Count = int.MaxValue;
        m_leftSkillSlot.CD = 3f;
        m_rightSkillSlot.CD = 5f;
    }

    private void RemoveTarget(Entity entity)
    {
        TargetData targetData;
        // Does nothing for entities that are not in the table; icons are destroyed before the
        // entry goes.
        if (multiTargets.TryGetValue(entity, out targetData))
        {
            targetData.DestroyMarkIcon();
            targetData.DestroyLockIcon();
            multiTargets.Remove(entity);
        }
    }

    //清除已销毁或禁用的目标
    private void ClearInvalidTargets()
    {
        // Removals are collected and applied after the loop because the dictionary cannot change
        // while being enumerated; the list is created only when something is invalid.
        List<Entity> removes = null;
        foreach (KeyValuePair<Entity, TargetData> kv in multiTargets)
        {
            if (kv.Key == null || kv.Key.enabled == false)
            {
                if (removes == null)
                {
                    removes = new List<Entity>();
                }
                kv.Value.DestroyMarkIcon();
                kv.Value.DestroyLockIcon();
                removes.Add(kv.Key);
            }
        }

        if (removes != null)
        {
            foreach (var en in removes)
            {
                multiTargets.Remove(en);
            }
        }
    }

    #endregion


    #region scaffolding
    private void TestSetup()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the preference and countdown listeners added in Start.
        PlayerPrefData.onChanged.RemoveListener(PlayerPrefDataOnChanged);
        Singleton<BattleRoom>.Instance.onCountDown.RemoveListener(OnBattleCountDown);
        boundSign = null;
    }
    #endregion
}

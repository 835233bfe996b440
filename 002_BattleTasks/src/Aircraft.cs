using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngineExt;
using System.Runtime.CompilerServices;

public partial class Aircraft : Unit
{
    // Events
    public KilledEvent onKilled = new KilledEvent();
    public StateChangedEvent onStateChanged = new StateChangedEvent();
    public TrackedEvent onTracked = new TrackedEvent();
    public RankChangedEvent onRankChanged = new RankChangedEvent();
    public GeneralEvent onGeneralEvent = new GeneralEvent();
    public SkillChangedEvent onSkillChanged = new SkillChangedEvent();
    public AttackedEvent onAttackedEvent = new AttackedEvent();
    public ActionEvent onActionEvent = new ActionEvent();
    public TrackAlarmEvent onTrackAlarm = new TrackAlarmEvent();
    /// <summary>
    /// The plane starts as Idle without raising onStateChanged, because this field is set
    /// directly rather than through State; its first reset (InitProperty) fills its HP.
    /// </summary>
    BattleState m_state = BattleState.Idle;
    public BattleState State
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return m_state;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // Listeners run before m_state changes, so State still returns the old value inside
            // the callback, and both old and new states are passed in. There is no equality check,
            // so assigning the current state again still fires the event and retunes the audio.
            onStateChanged.Invoke(this, m_state, value);
            // Engine audio is tuned from the incoming value, because m_state still holds the
            // previous state at this point.
            TuneEngineAudio(value);
            m_state = value;
        }
    }

    private Aircraft m_leader;

    //玩家飞机
    private static PlayerAircraft s_playerAircraft;
    //副机
    private List<WingPlane> m_wingPlanes = new List<WingPlane>();
    //当前使用的技能
    protected SkillConfig m_selfSkill;
    private string m_selfSkillName;
    protected float m_throttle;

    protected Transform m_sparkPoints;
    float m_sparkTimer = 0f;
    float m_sparkInterval = 1f;
    //发光电弧
    LiveLightning m_lightning;
    Transform m_lightningTarget;
    private MeshRenderer m_meshRenderer;
    private List<MeshRenderer> m_meshRenderers = new List<MeshRenderer>();
    private Material[] m_materials;
    private Color m_flashColor = Color.clear;
    Vector3 m_tempVector0, m_tempVector1, m_tempVector2, m_tempVector3;
    float m_moveTimer = 0f;
    float m_turnTimer;
    /// <summary>
    /// 巡航路径
    /// </summary>
    public RacePathNew m_racePath;
    //硝子拖尾点
    Transform[] m_trailPoints;
    int m_trailIndex = 0;
    int m_trailCount = 0;
    float m_trailLength = 50f;
    private GameObject m_shadow;
    private Material m_shadowMaterial;

    float m_shadowScale = 0f;
    //velocity
    Vector3 m_velocity;
    //alwaysFacingDir
    Vector3 m_alwaysFacingDir;
    //Mesh
    Mesh m_mesh;

    private InstancePool m_instancePool;

    protected Bounds m_bounds;
    //本体音源
    AudioSource m_audio;
    //技能槽
    protected SkillSlot m_leftSkillSlot;
    protected SkillSlot m_rightSkillSlot;
    protected SkillSlot m_normalSkillSlot;
    string m_lastAcquireSkill;

    protected Transform[] m_rubPoints;
    int m_rubIndex = 0;

    //击坠数
    static int s_killCount = 0;
    /// <summary>
    /// This is static, so one reference is shared across every aircraft instead of being kept per
    /// plane.
    /// </summary>
    private static Aircraft bestMaker;
    private Vector3 velocity_dir;
    private float heat;
    private bool isStunned;
    private CharacterShaderFeature shaderFeature;
    private Material characterMat;
    private Texture2D cartoonTextureBackup;
    private float transform_timer;
    private GameObject prop;
    private AircraftTitle m_title;
    private ParticleSystem rainParticle;
    private float baseRainEmissionRate;
    private float baseTrackAudioVolume;
    private GameObject head;
    private Vector3 prop_rot;
    private Vector3 prop_offset;
    private float prop_scale;
    private int m_partIndex0;
    private int m_partIndex1;
    private int m_partIndex2;
    private int m_partIndex3;
    private string[] m_partNames;
    private Coroutine warmup_coroutine;
    private Coroutine cooldown_coroutine;
    private Coroutine cycling_coroutine;
    private Tween tween;
    private float base_cooldown_interval;
    private List<HighLightData> outlines = new List<HighLightData>();
    private bool revenge_candidate;
    public bool IsBackWard;
    private ParticleSystem burnParticle;
    private float burnTimer;
    private int testBG;
    private Entity enMind;

    private Transform topWingPlaneInsPos;
    private Transform bottomWingPlaneInsPos;
    private Transform leftWingPlaneInsPos;
    private Transform rightWingPlaneInsPos;
    private Transform leftEngine;
    private Transform rightEngine;
    private Transform centerEngine;

    private bool m_onTheWayRevenge;

    private int posIndex;
    private int action_index;
    private float last_action_time_buffer;
    private List<AttackRecord> m_attackRecords;
    private bool m_hasEffect;
    private FXBase m_effect;
    private float m_effectTimer;
    private Transform m_effectRoot;
    private Transform m_effectTarget;
    // Control
    Vector3 m_controlTarget;
    Vector3 m_controlDirection;
    public Vector3 RevengePoint;

    private bool m_aiActive;
    private int m_aiTargetId;
    string m_aiTargetName;
    private int m_aiMode;
    private int m_exp;
    float m_aiThinkInterval;
    float m_aiThinkTimer = 0f;
    private Vector3 patrolDir;
    float m_patrolTimer = 0;
    float m_patrolDuration = 0f;
    float m_dropItemTime;
    int m_shootCount; float m_shootInterval; float m_shootTimer; int m_shootIndex = 0; int m_skillUseCount;
    float m_skillTimer; float m_skillInterval;
    float m_dodgeTimer;
    float m_dodgeInterval;
    float m_boostTimer;
    float m_boostInterval;
    float m_steerTimer;
    UnityEngine.Vector2 m_steerInput;
    float m_steerDuration;
    SkillData m_skillData;
    float m_skillCooldown;
    float m_skillCharge;
    /// <summary>
    /// Each plane keeps its own health table, with three parts at 100 each. It is separate from
    /// s_defaultPartHealth, so damage to one plane never changes the defaults or any other plane.
    /// </summary>
    Dictionary<string, int> m_partHealth = new Dictionary<string, int>()
    {
        {"center", 100},
        {"wingL", 100},
        {"wingR", 100 },
    };
    public float Distance;
    /// <summary>
    /// This table is shared by all aircraft. It holds the same keys and starting values as
    /// m_partHealth.
    /// </summary>
    static Dictionary<string, int> s_defaultPartHealth = new Dictionary<string, int>()
    {
        { "center", 100},
        {"wingL",100 },
        {"wingR",100 }
    };

    // State the other parts keep, typed as they use it.
    List<AlternateShot> m_alternateShots = new List<AlternateShot>();
    // The normal, left and right fire routines, and the glow tween.
    Coroutine m_normalWeaponRoutine, m_leftWeaponRoutine, m_rightWeaponRoutine;
    Tween m_glowTween;
    // Spawn pose and distance (Player_InitData), aircraft id, index in the room.
    Vector3 m_spawnPosition, m_spawnDirection;
    float m_spawnDistance;
    string m_aircraftId;
    int m_index;
    // Flight values from the aircraft's parameters: max HP, boost power, aim range, stability,
    // attack, max speed, speed, acceleration, lead point, roll angle, turn rates, boost charge, aim
    // lock time, relive time, base and speed-up factors, avatar and talents.
    int m_maxHP, m_maxEnergy, m_aimRange, m_stability, m_bulletDamage;
    float m_basicMaxSpeed, m_speed, m_acceleration, m_leadPoint, m_maxRollAngleOnTurn, m_rotateAspect, m_energyChargingSpeed;
    float m_aimLockTime, m_reliveTime, m_baseMaxAcceleration, m_maxAcceleration, m_overloadFactor, m_aiAutoSpeedFactor;
    Vector3 m_maxRotateAngularVelocity;
    Vector2 m_angularVelocityTrend;
    string m_avatar;
    Dictionary<string, int> m_talentLevels = new Dictionary<string, int>();
    // HP, shield, energy and the energy last shown.
    float m_hp, m_shield, m_energy, m_lastGlowEnergy;
    SpeedUpType m_speedUpLevel;
    int m_boostSoundId;
    // Last hit time, total time (ms), rank, kills, deaths, impacts, escapes, finishes, laps, killer.
    float m_beHitTime, m_totalTimeMs;
    int m_rank, m_kills, m_deaths, m_impacts, m_escapes, m_finishCount, m_pathCounter, m_lapCount;
    Aircraft m_killer;
    // Timers: self-skill cooldown, last correct direction, last pick-up, safe-position sample,
    // wave, spark end and next spark.
    float m_selfSkillReadyTime, m_lastRightWayTime, m_lastPickupTime, m_lastSafeSampleTime, m_lastWaveTime, m_sparkEndTime, m_nextSparkTime;
    bool m_wrongWayWarned, m_playUfoShieldSound, m_pickFirstWingman, m_useLeftWingPoint, m_wingmenTracking;
    FXBase m_wingmanTrackedFx;
    // Respawn point and heading, and the pending sample.
    Vector3 m_respawnPosition, m_respawnDirection, m_pendingSafePosition, m_pendingSafeDirection;
    // Model parts: custom model, weapon points, doors, peak points and their rest positions.
    Transform m_customModel, m_leftWeaponPoint, m_rightWeaponPoint, m_leftTailPoint, m_rightTailPoint, m_gunPoint1, m_gunPoint2;
    Transform m_rightDoor, m_leftDoor, m_peakPoints;
    Vector3 m_leftDoorRestPos, m_rightDoorRestPos;
    int m_gunPointCount, m_gunShotCount;
    float m_laserAimRange;
    // Shadow hit point and normal, flame colour, fractured model, title, wave and smoke particles.
    Vector3 m_shadowHitPoint, m_shadowHitNormal;
    Color m_flameBaseColor;
    GameObject m_fracturedModel, m_titleObject;
    ParticleSystem m_waveParticle, m_smokeParticle;
    float m_smokeEmissionRate, m_smokeLifetime;
    string[] m_shuffledNames;

    // Arena standing: whether an interception put the aircraft back, and its achievement score.
    public bool HasBeenIntercepted;
    public float Achievement;

    public GameObject Shadow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return m_shadow;
        }
    }

    public Bounds bounds
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return m_bounds;
        }
    }

    public string LastAcquireSkill
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return m_lastAcquireSkill;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            m_lastAcquireSkill = value;
        }
    }

    public AircraftTitle AirplaneTitle
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return m_title;
        }
    }
}

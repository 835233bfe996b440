using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngineExt;
using System.Runtime.CompilerServices;

public partial class Aircraft : Unit
{
    // Events
    public KilledEvent onKilled;
    public StateChangedEvent onStateChanged;
    public TrackedEvent onTracked;
    public RankChangedEvent onRankChanged;
    public GeneralEvent onGeneralEvent;
    public SkillChangedEvent onSkillChanged;
    public AttackedEvent onAttackedEvent;
    public ActionEvent onActionEvent;
    public TrackAlarmEvent onTrackAlarm;
    /// <summary>
    /// The plane starts as Waiting without raising onStateChanged, because this field is set
    /// directly rather than through State.
    /// </summary>
    BattleState m_state = BattleState.Waiting;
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
    private List<WingPlane> m_wingPlanes;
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
    private List<MeshRenderer> m_meshRenderers;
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
    private List<HighLightData> outlines;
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

using UnityEngine;

// The states an aircraft has on the track, from the load to the flight, are 1 to 4
// (AircraftTitle places its title only then); NotStart and PreStart stay below Fly (the survival
// step is State < Fly, the invite pause >= Fly && < Die). The states that put an aircraft out of
// the race come last: State >= Finish, IsFinished is State >= NotFinish, >= Die counts as out.
public enum BattleState
{
    None,
    NotStart,
    PreStart,
    Confrontation,
    Fly,
    Idle,
    Waiting,
    WaitConnect,
    Ready,
    Planed,
    Die,
    Knockout,
    Disconnected,
    NotFinish,
    Finish,
    EndFormation,
}

// Bit flags: Unit keeps the set states in one int.
public enum BufferState
{
    Invincible = 1,
    Stealth = 2,
    Imprisoned = 4,
    SuperArmor = 8,
    UnControllable = 16,
    AntiMagic = 32,
}

// The tutorial runs in this order: BattleGuidance moves to taskID + 1.
public enum TaskID
{
    GuideStart,
    GuideControl,
    GuideSpeedUP,
    GuideGetSkill,
    GuideBurnSkill,
    GuideGetMissileSkill,
    GuideMissileAimAt,
    GuideMissileAtk,
    GuideElude,
    GuideEnd,
    Done,
}

public enum TrackState
{
    Track,
    CouldBeEluded,
    Blanking,
    Hit,
    Miss,
    Elude,
    Intercepted,
}

public enum SkillAction
{
    Eat,
    Use,
    Lock,
    Excute,
    Burn,
    Lose,
}

public enum ShootType
{
    None,
    Normal,
    Left,
    Right,
}

public enum SceneType
{
    None,
    Login,
    Main,
    Battle,
}

public enum CharacterShaderFeature
{
    Normal,
    Stealth,
    CrossTravel,
}

public enum ScreenEffectType
{
    Brightness,
    Saturation,
    Enhance,
}

public enum PlaneType
{
    self,
    net,
    aiPlayer,
    npc,
    wingPlane,
}

public enum GeneralEventType
{
    Parry,
    NotEnoughEnergy,
    WrongDirection,
    OutOfBound,
    EnterGridTile,
}

// SystemSettingPrefab casts the toggle index to this: full resolution first.
public enum ResolutionLevel
{
    Full,
    Div1_25,
    Div1_5,
}

public enum MoneyType
{
    Gold,
    Diamond,
}

public enum MapEventType
{
    Hit,
}

public enum LuminousAnimationType
{
    Stop,
    Ones,
    HightLight,
    Always,
}

public enum TeamType
{
    One,
    Single,
    Solo,
    Team,
}

// SkillSlot casts SkillConfig.SightBead to this.
public enum SightBead
{
    None,
    Track,
}

public enum NPCTargetState
{
    None,
    Found,
    Locked,
    Fired,
}

// The local game is 0: Aircraft, Keeper and the finish rules test gameType == 0 for it.
public enum GameType
{
    Single,
    Normal,
    // The files name the local game four ways (Single, SinglePVE, PVE, CAMPAIGN); they are the one local game 0.
    SinglePVE = Single,
    PVE = Single,
    PVP = 4,
    CAMPAIGN = Single,
    MAX2MIN = 6,
    Arena,
    Battle,
    BONUS,
    LocalPlay,
    Offline,
    CTF,
}

public enum FragmentSize
{
    Mini,
    Little,
    Big,
}

// EffectManager casts MapMaterialConfig.Fragment to this.
public enum FragmentType
{
    None,
    Block,
    Piece,
}

// AircraftTitle indexes the six emoji slots of a player's firework string by this.
public enum EmojiType
{
    Kill,
    Killed,
    FirstBlood,
    QuadraKill,
    Revenge,
    Win,
}

// PaintConfig.ColorTarget holds one of these.
public enum ColorTarget
{
    All,
    Diffuse,
    Emissive,
}

public enum CollisionDamageType
{
    collision,
    rub,
    vehicle,
}

// ShopConfig.Type holds one of these: an aircraft is the protocol's ItemType.Vehicle (2), as PlanePaintPanel reads it.
public enum ShopItemType
{
    AIRCRAFT = 2,
}

public enum WeaponPoint
{
    Center,
    Front,
    Left,
    Right,
    Wings,
    Tail,
    Gun,
    Gun1,
    Gun2,
}

public enum StrTokenType
{
    STR_SLASH,
}

public enum CommonIcoID
{
    Gold,
    Diamond,
    NoSignal,
}

// Aircraft.Properties casts the speed-up level (0-2) to this.
public enum SpeedUpType
{
    None,
    FirstGear,
    SecondGear,
}

// PlayerPrefData.Quality is Unity's QualityLevel; the lowest level is the low quality.
public static class Quality
{
    public const QualityLevel Low = QualityLevel.Fastest;
}

// Skill ids with rules of their own in BattleUIBtn (rows of SkillConfig).
public static class SpecialSkillID
{
    public const string ESCAPE = "Escape";
    public const string SPARE_SPEED_UP = "SpareSpeedUp";
    public const string BLINK_STRAFE = "BlinkStrafe";
    public const string SPARE_BOW_ID = "SpareBow";
    public const string SPARE_GUN = "SpareGun";
}

// The nitro power-up (PowerUpManager counts it as ACT_NITRO).
public static class Global
{
    public const string NitroID = "ACT_NITRO";
}

namespace __NonObf
{
    // SkillConfig.SpawnPoint: skills whose model hangs on the weapon point.
    public enum SkillSpawnPoint
    {
        Body,
        Weapon,
    }

    // Aircraft.PowerUps switches on the speed-up gear under this name.
    public static class Boost
    {
        public const SpeedUpType None = SpeedUpType.None;
        public const SpeedUpType FirstGear = SpeedUpType.FirstGear;
        public const SpeedUpType SecondGear = SpeedUpType.SecondGear;
    }
}

/*
 * Keeps the game's player settings, account fields, on-screen control layouts and assorted flags
 * in static fields, and persists them through Unity PlayerPrefs. Init must run first: it loads
 * every value from storage, working out device-based defaults for quality, resolution, field of
 * view and language when nothing is stored. Reads return the cached field. Each setter updates its
 * field, then calls SetValue, which raises onChanged with the matching PlayerPrefKey and then
 * rewrites and flushes every stored key, not only the one that changed. Adding a setting means
 * touching four places that must agree: the field, the property, the PlayerPrefKey member and the
 * key string used in both Init and Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// All state is static, so one copy is shared across the whole process. Until Init runs, int and
/// enum fields are 0. Calling any setter before Init therefore writes those zeros over whatever
/// PlayerPrefs already held, because Save writes every key.
/// </summary>
public class PlayerPrefData
{
    /// <summary>
    /// Raised by SetValue after a field has been assigned and before the values are written to
    /// storage. A listener can therefore read the new value through the property. The static
    /// constructor creates it, but the field is public and writable, and SetValue calls Invoke on
    /// it without a null check.
    /// </summary>
    public static PlayerPrefData.ChangedEvent onChanged;

    /// <summary>
    /// Takes the stored "Ip" value, or the channel's configured Domain when the stored value is
    /// absent or empty (see Init).
    /// </summary>
    private static string _Ip;

    private static string _GuestAccount;

    private static string _GuestPlayerID;

    private static string _SelreZoAccount;

    private static string _SelreZoPassword;

    /// <summary>
    /// Init reads -1 for this when no "AccountType" key has been stored, rather than the 0 used by
    /// most other int settings.
    /// </summary>
    private static int _AccountType;

    private static string _AccountUserName;

    private static int _ServerIndex;

    /// <summary>
    /// Enum values are kept in storage as plain ints under "ResolutionLevel" and "QualityLevel".
    /// Init casts them back without checking the range, so a stored int outside the enum comes back
    /// as an unnamed enum value.
    /// </summary>
    private static ResolutionLevel _ResolutionLevel;

    private static QualityLevel _QualityLevel;

    private static int _InvertPitch;

    private static int _TouchSensitive;

    private static int _DynamicLens;

    private static int _BackgroundMusicVolume;

    private static int _SoundEffectVolume;

    private static int _FOV;

    private static int _ControlMode;

    private static int _Gravity;

    private static int _ShowGuidance;

    private static int _SpeedUpMode;

    private static int _AvoidMode;

    private static int _AutoDrive;

    /// <summary>
    /// The control position fields are opaque strings to this class. They are stored and returned
    /// exactly as given, and nothing here parses or checks their format.
    /// </summary>
    private static string _LeftControlLeftPos;

    private static string _LeftControlRightPos;

    private static string _LeftControlRockerPos;

    private static string _LeftControlSpeedUpPos;

    private static string _RightControlLeftPos;

    private static string _RightControlRightPos;

    private static string _RightControlRockerPos;

    private static string _RightControlSpeedUpPos;

    private static string _SpeedUp2_ControlLeftPos0;

    private static string _SpeedUp2_ControlLeftPos1;

    private static string _SpeedUp2_ControlRightPos0;

    private static string _SpeedUp2_ControlRightPos1;

    private static string _SpeedUp2_ControlSpeedUpLeftPos;

    private static string _SpeedUp2_ControlSpeedUpRightPos;

    private static string _SpeedUp1_ControlLeftPos;

    private static string _SpeedUp1_ControlRightPos;

    private static string _SpeedUp1_ControlSpeedUpLeftPos;

    private static string _SpeedUp1_ControlSpeedUpRightPos;

    private static string _StandardSpeedUp1_ControlLeftPos;

    private static string _StandardSpeedUp1_ControlRightPos;

    private static string _StandardSpeedUp1_ControlSpeedUpLeftPos;

    private static string _StandardSpeedUp1_ControlSpeedUpRightPos;

    /// <summary>
    /// The Standard* layout fields are a separate set of keys from the unprefixed layout fields, so
    /// changing one set never changes the other.
    /// </summary>
    private static string _StandardSpeedUp2_ControlLeftPos0;

    private static string _StandardSpeedUp2_ControlRightPos0;

    private static string _StandardSpeedUp2_ControlLeftPos1;

    private static string _StandardSpeedUp2_ControlRightPos1;

    private static string _StandardSpeedUp2_ControlSpeedUpLeftPos;

    private static string _StandardSpeedUp2_ControlSpeedUpRightPos;

    private static string _StandardLeftControlLeftPos;

    private static string _StandardLeftControlRightPos;

    private static string _StandardLeftControlRockerPos;

    private static string _StandardLeftControlSpeedUpPos;

    private static string _StandardRightControlLeftPos;

    private static string _StandardRightControlRightPos;

    private static string _StandardRightControlRockerPos;

    private static string _StandardRightControlSpeedUpPos;

    private static string _NewPaintOrAircraft1;

    private static string _NewPaintOrAircraft2;

    private static string _NewBox;

    private static string _FriendChatSign;

    private static string _FriendSign;

    private static string _FriendApplySign;

    /// <summary>
    /// Read with GetInt and no explicit default, so a missing key gives Unity's int default of 0.
    /// </summary>
    private static int _FriendApplyCount;

    private static string _NewMedal;

    private static string _ServiceHint;

    private static string _NewPost;

    private static int _PVPCountToday;

    /// <summary>
    /// Holds a date as text. On first load it defaults to DateTime.Today.ToString(), so its format
    /// follows the current culture at that moment.
    /// </summary>
    private static string _PVPCountDay;

    private static string _LastReceipt;

    private static string _ReceiptOrderId;

    private static string _Language;

    private static string _ServiceVersion;

    private static string _DebugMgr;

    private static int _MapIndex;

    private static string _MapID;

    private static string _ConsentAgreement;

    private static string _ReqSingleGameEnd;

    private static int _Invert;

    private static string _WeaponIntroduce;

    /// <summary>
    /// Every property follows this pattern. The getter returns the cached field without touching
    /// PlayerPrefs. The setter assigns the field, then SetValue notifies listeners and saves
    /// everything. The setter runs even when the new value equals the old one, so a repeated
    /// assignment still triggers an event and a disk write.
    /// </summary>
    public static string GuestAccount
    {
        get
        {
            return _GuestAccount;
        }
        set
        {
            _GuestAccount = value;
            SetValue(PlayerPrefKey.GuestAccount);
        }
    }

    public static string GuestPlayerID
    {
        get
        {
            return _GuestPlayerID;
        }
        set
        {
            _GuestPlayerID = value;
            SetValue(PlayerPrefKey.GuestPlayerID);
        }
    }

    /// <summary>
    /// After a restart the value set here replaces the channel default, unless it is empty. In that
    /// case Init falls back to the channel Domain again.
    /// </summary>
    public static string Ip
    {
        get
        {
            return _Ip;
        }
        set
        {
            _Ip = value;
            SetValue(PlayerPrefKey.Ip);
        }
    }

    public static string SelreZoAccount
    {
        get
        {
            return _SelreZoAccount;
        }
        set
        {
            _SelreZoAccount = value;
            SetValue(PlayerPrefKey.SelreZoAccount);
        }
    }

    public static string SelreZoPassword
    {
        get
        {
            return _SelreZoPassword;
        }
        set
        {
            _SelreZoPassword = value;
            SetValue(PlayerPrefKey.SelreZoPassword);
        }
    }

    /// <summary>
    /// Setting this to -1 stores -1 explicitly. Init then reads it back the same way it reads a
    /// missing key.
    /// </summary>
    public static int AccountType
    {
        get
        {
            return _AccountType;
        }
        set
        {
            _AccountType = value;
            SetValue(PlayerPrefKey.AccountType);
        }
    }

    public static string AccountUserName
    {
        get
        {
            return _AccountUserName;
        }
        set
        {
            _AccountUserName = value;
            SetValue(PlayerPrefKey.AccountUserName);
        }
    }

    public static int ServerIndex
    {
        get
        {
            return _ServerIndex;
        }
        set
        {
            _ServerIndex = value;
            SetValue(PlayerPrefKey.ServerIndex);
        }
    }

    /// <summary>
    /// The property is named Resolution and the enum key is PlayerPrefKey.Resolution, but the
    /// stored string key is "ResolutionLevel". Listeners and storage use different names for this
    /// value.
    /// </summary>
    public static ResolutionLevel Resolution
    {
        get
        {
            return _ResolutionLevel;
        }
        set
        {
            _ResolutionLevel = value;
            SetValue(PlayerPrefKey.Resolution);
        }
    }

    /// <summary>
    /// Same split as Resolution: listeners receive PlayerPrefKey.Quality, while Init and Save use
    /// the string key "QualityLevel".
    /// </summary>
    public static QualityLevel Quality
    {
        get
        {
            return _QualityLevel;
        }
        set
        {
            _QualityLevel = value;
            SetValue(PlayerPrefKey.Quality);
        }
    }

    public static int InvertPitch
    {
        get
        {
            return _InvertPitch;
        }
        set
        {
            _InvertPitch = value;
            SetValue(PlayerPrefKey.InvertPitch);
        }
    }

    public static int TouchSensitive
    {
        get
        {
            return _TouchSensitive;
        }
        set
        {
            _TouchSensitive = value;
            SetValue(PlayerPrefKey.TouchSensitive);
        }
    }

    public static int DynamicLens
    {
        get
        {
            return _DynamicLens;
        }
        set
        {
            _DynamicLens = value;
            SetValue(PlayerPrefKey.DynamicLens);
        }
    }

    public static int BackgroundMusicVolume
    {
        get
        {
            return _BackgroundMusicVolume;
        }
        set
        {
            _BackgroundMusicVolume = value;
            SetValue(PlayerPrefKey.BackgroundMusicVolume);
        }
    }

    /// <summary>
    /// The property name and the stored key are both spelled "SoundEffet", but the field and the
    /// PlayerPrefKey member use "SoundEffect". Renaming the stored string would make existing
    /// installs lose this value.
    /// </summary>
    public static int SoundEffetVolume
    {
        get
        {
            return _SoundEffectVolume;
        }
        set
        {
            _SoundEffectVolume = value;
            SetValue(PlayerPrefKey.SoundEffectVolume);
        }
    }

    /// <summary>
    /// The stored value is a whole number. GetDefaultFov rounds its result, so the first-run
    /// default always lies between 50 and 90 inclusive, but this setter accepts any int.
    /// </summary>
    public static int FOV
    {
        get
        {
            return _FOV;
        }
        set
        {
            _FOV = value;
            SetValue(PlayerPrefKey.FOV);
        }
    }

    public static int ControlMode
    {
        get
        {
            return _ControlMode;
        }
        set
        {
            _ControlMode = value;
            SetValue(PlayerPrefKey.ControlMode);
        }
    }

    public static int Gravity
    {
        get
        {
            return _Gravity;
        }
        set
        {
            _Gravity = value;
            SetValue(PlayerPrefKey.Gravity);
        }
    }

    public static int ShowGuidance
    {
        get
        {
            return _ShowGuidance;
        }
        set
        {
            _ShowGuidance = value;
            SetValue(PlayerPrefKey.ShowGuidance);
        }
    }

    public static int SpeedUpMode
    {
        get
        {
            return _SpeedUpMode;
        }
        set
        {
            _SpeedUpMode = value;
            SetValue(PlayerPrefKey.SpeedUpMode);
        }
    }

    public static int AvoidMode
    {
        get
        {
            return _AvoidMode;
        }
        set
        {
            _AvoidMode = value;
            SetValue(PlayerPrefKey.AvoidMode);
        }
    }

    public static int AutoDrive
    {
        get
        {
            return _AutoDrive;
        }
        set
        {
            _AutoDrive = value;
            SetValue(PlayerPrefKey.AutoDrive);
        }
    }
    /// <summary>
    /// Layout setters each persist one string. A caller that moves several controls at once causes
    /// one full Save for every assignment.
    /// </summary>
    public static string LeftControlLeftPos
    {
        get
        {
            return _LeftControlLeftPos;
        }
        set
        {
            _LeftControlLeftPos = value;
            SetValue(PlayerPrefKey.LeftControlLeftPos);
        }
    }

    public static string LeftControlRightPos
    {
        get
        {
            return _LeftControlRightPos;
        }
        set
        {
            _LeftControlRightPos = value;
            SetValue(PlayerPrefKey.LeftControlRightPos);
        }
    }

    public static string LeftControlRockerPos
    {
        get
        {
            return _LeftControlRockerPos;
        }
        set
        {
            _LeftControlRockerPos = value;
            SetValue(PlayerPrefKey.LeftControlRockerPos);
        }
    }

    public static string LeftControlSpeedUpPos
    {
        get
        {
            return _LeftControlSpeedUpPos;
        }
        set
        {
            _LeftControlSpeedUpPos = value;
            SetValue(PlayerPrefKey.LeftControlSpeedUpPos);
        }
    }

    public static string RightControlLeftPos
    {
        get
        {
            return _RightControlLeftPos;
        }
        set
        {
            _RightControlLeftPos = value;
            SetValue(PlayerPrefKey.RightControlLeftPos);
        }
    }

    public static string RightControlRightPos
    {
        get
        {
            return _RightControlRightPos;
        }
        set
        {
            _RightControlRightPos = value;
            SetValue(PlayerPrefKey.RightControlRightPos);
        }
    }

    public static string RightControlRockerPos
    {
        get
        {
            return _RightControlRockerPos;
        }
        set
        {
            _RightControlRockerPos = value;
            SetValue(PlayerPrefKey.RightControlRockerPos);
        }
    }

    public static string RightControlSpeedUpPos
    {
        get
        {
            return _RightControlSpeedUpPos;
        }
        set
        {
            _RightControlSpeedUpPos = value;
            SetValue(PlayerPrefKey.RightControlSpeedUpPos);
        }
    }

    public static string SpeedUp2_ControlLeftPos0
    {
        get
        {
            return _SpeedUp2_ControlLeftPos0;
        }
        set
        {
            _SpeedUp2_ControlLeftPos0 = value;
            SetValue(PlayerPrefKey.SpeedUp2_ControlLeftPos0);
        }
    }

    public static string SpeedUp2_ControlLeftPos1
    {
        get
        {
            return _SpeedUp2_ControlLeftPos1;
        }
        set
        {
            _SpeedUp2_ControlLeftPos1 = value;
            SetValue(PlayerPrefKey.SpeedUp2_ControlLeftPos1);
        }
    }

    public static string SpeedUp2_ControlRightPos0
    {
        get
        {
            return _SpeedUp2_ControlRightPos0;
        }
        set
        {
            _SpeedUp2_ControlRightPos0 = value;
            SetValue(PlayerPrefKey.SpeedUp2_ControlRightPos0);
        }
    }

    public static string SpeedUp2_ControlRightPos1
    {
        get
        {
            return _SpeedUp2_ControlRightPos1;
        }
        set
        {
            _SpeedUp2_ControlRightPos1 = value;
            SetValue(PlayerPrefKey.SpeedUp2_ControlRightPos1);
        }
    }

    public static string SpeedUp2_ControlSpeedUpLeftPos
    {
        get
        {
            return _SpeedUp2_ControlSpeedUpLeftPos;
        }
        set
        {
            _SpeedUp2_ControlSpeedUpLeftPos = value;
            SetValue(PlayerPrefKey.SpeedUp2_ControlSpeedUpLeftPos);
        }
    }

    /// <summary>
    /// The PlayerPrefKey member and the stored key string are both spelled "SPeedUp2_..." with a
    /// capital P. Init and Save use that same spelling, so it must stay unchanged for saved layouts
    /// to load.
    /// </summary>
    public static string SpeedUp2_ControlSpeedUpRightPos
    {
        get
        {
            return _SpeedUp2_ControlSpeedUpRightPos;
        }
        set
        {
            _SpeedUp2_ControlSpeedUpRightPos = value;
            SetValue(PlayerPrefKey.SPeedUp2_ControlSpeedUpRightPos);
        }
    }

    public static string SpeedUp1_ControlLeftPos
    {
        get
        {
            return _SpeedUp1_ControlLeftPos;
        }
        set
        {
            _SpeedUp1_ControlLeftPos = value;
            SetValue(PlayerPrefKey.SpeedUp1_ControlLeftPos);
        }
    }

    public static string SpeedUp1_ControlRightPos
    {
        get
        {
            return _SpeedUp1_ControlRightPos;
        }
        set
        {
            _SpeedUp1_ControlRightPos = value;
            SetValue(PlayerPrefKey.SpeedUp1_ControlRightPos);
        }
    }

    public static string SpeedUp1_ControlSpeedUpLeftPos
    {
        get
        {
            return _SpeedUp1_ControlSpeedUpLeftPos;
        }
        set
        {
            _SpeedUp1_ControlSpeedUpLeftPos = value;
            SetValue(PlayerPrefKey.SpeedUp1_ControlSpeedUpLeftPos);
        }
    }

    /// <summary>
    /// Like its SpeedUp2 counterpart, this uses the "SPeedUp1_..." spelling for both the enum
    /// member and the stored key, and Init and Save agree on it.
    /// </summary>
    public static string SpeedUp1_ControlSpeedUpRightPos
    {
        get
        {
            return _SpeedUp1_ControlSpeedUpRightPos;
        }
        set
        {
            _SpeedUp1_ControlSpeedUpRightPos = value;
            SetValue(PlayerPrefKey.SPeedUp1_ControlSpeedUpRightPos);
        }
    }

    public static string StandardSpeedUp1_ControlLeftPos
    {
        get
        {
            return _StandardSpeedUp1_ControlLeftPos;
        }
        set
        {
            _StandardSpeedUp1_ControlLeftPos = value;
            SetValue(PlayerPrefKey.StandardSpeedUp1_ControlLeftPos);
        }
    }

    public static string StandardSpeedUp1_ControlRightPos
    {
        get
        {
            return _StandardSpeedUp1_ControlRightPos;
        }
        set
        {
            _StandardSpeedUp1_ControlRightPos = value;
            SetValue(PlayerPrefKey.StandardSpeedUp1_ControlRightPos);
        }
    }

    public static string StandardSpeedUp1_ControlSpeedUpLeftPos
    {
        get
        {
            return _StandardSpeedUp1_ControlSpeedUpLeftPos;
        }
        set
        {
            _StandardSpeedUp1_ControlSpeedUpLeftPos = value;
            SetValue(PlayerPrefKey.StandardSpeedUp1_ControlSpeedUpLeftPos);
        }
    }

    public static string StandardSpeedUp1_ControlSpeedUpRightPos
    {
        get
        {
            return _StandardSpeedUp1_ControlSpeedUpRightPos;
        }
        set
        {
            _StandardSpeedUp1_ControlSpeedUpRightPos = value;
            SetValue(PlayerPrefKey.StandardSpeedUp1_ControlSpeedUpRightPos);
        }
    }

    public static string StandardSpeedUp2_ControlLeftPos0
    {
        get
        {
            return _StandardSpeedUp2_ControlLeftPos0;
        }
        set
        {
            _StandardSpeedUp2_ControlLeftPos0 = value;
            SetValue(PlayerPrefKey.StandardSpeedUp2_ControlLeftPos0);
        }
    }

    public static string StandardSpeedUp2_ControlRightPos0
    {
        get
        {
            return _StandardSpeedUp2_ControlRightPos0;
        }
        set
        {
            _StandardSpeedUp2_ControlRightPos0 = value;
            SetValue(PlayerPrefKey.StandardSpeedUp2_ControlRightPos0);
        }
    }

    public static string StandardSpeedUp2_ControlLeftPos1
    {
        get
        {
            return _StandardSpeedUp2_ControlLeftPos1;
        }
        set
        {
            _StandardSpeedUp2_ControlLeftPos1 = value;
            SetValue(PlayerPrefKey.StandardSpeedUp2_ControlLeftPos1);
        }
    }

    public static string StandardSpeedUp2_ControlRightPos1
    {
        get
        {
            return _StandardSpeedUp2_ControlRightPos1;
        }
        set
        {
            _StandardSpeedUp2_ControlRightPos1 = value;
            SetValue(PlayerPrefKey.StandardSpeedUp2_ControlRightPos1);
        }
    }

    public static string StandardSpeedUp2_ControlSpeedUpLeftPos
    {
        get
        {
            return _StandardSpeedUp2_ControlSpeedUpLeftPos;
        }
        set
        {
            _StandardSpeedUp2_ControlSpeedUpLeftPos = value;
            SetValue(PlayerPrefKey.StandardSpeedUp2_ControlSpeedUpLeftPos);
        }
    }

    public static string StandardSpeedUp2_ControlSpeedUpRightPos
    {
        get
        {
            return _StandardSpeedUp2_ControlSpeedUpRightPos;
        }
        set
        {
            _StandardSpeedUp2_ControlSpeedUpRightPos = value;
            SetValue(PlayerPrefKey.StandardSpeedUp2_ControlSpeedUpRightPos);
        }
    }

    /// <summary>
    /// Standard* setters write their own keys. Init reads them with an explicit string.Empty
    /// default, which behaves the same as the plain GetString calls used for the other layout keys.
    /// </summary>
    public static string StandardLeftControlLeftPos
    {
        get
        {
            return _StandardLeftControlLeftPos;
        }
        set
        {
            _StandardLeftControlLeftPos = value;
            SetValue(PlayerPrefKey.StandardLeftControlLeftPos);
        }
    }

    public static string StandardLeftControlRightPos
    {
        get
        {
            return _StandardLeftControlRightPos;
        }
        set
        {
            _StandardLeftControlRightPos = value;
            SetValue(PlayerPrefKey.StandardLeftControlRightPos);
        }
    }

    public static string StandardLeftControlRockerPos
    {
        get
        {
            return _StandardLeftControlRockerPos;
        }
        set
        {
            _StandardLeftControlRockerPos = value;
            SetValue(PlayerPrefKey.StandardLeftControlRockerPos);
        }
    }

    public static string StandardLeftControlSpeedUpPos
    {
        get
        {
            return _StandardLeftControlSpeedUpPos;
        }
        set
        {
            _StandardLeftControlSpeedUpPos = value;
            SetValue(PlayerPrefKey.StandardLeftControlSpeedUpPos);
        }
    }

    public static string StandardRightControlLeftPos
    {
        get
        {
            return _StandardRightControlLeftPos;
        }
        set
        {
            _StandardRightControlLeftPos = value;
            SetValue(PlayerPrefKey.StandardRightControlLeftPos);
        }
    }

    public static string StandardRightControlRightPos
    {
        get
        {
            return _StandardRightControlRightPos;
        }
        set
        {
            _StandardRightControlRightPos = value;
            SetValue(PlayerPrefKey.StandardRightControlRightPos);
        }
    }

    public static string StandardRightControlRockerPos
    {
        get
        {
            return _StandardRightControlRockerPos;
        }
        set
        {
            _StandardRightControlRockerPos = value;
            SetValue(PlayerPrefKey.StandardRightControlRockerPos);
        }
    }

    public static string StandardRightControlSpeedUpPos
    {
        get
        {
            return _StandardRightControlSpeedUpPos;
        }
        set
        {
            _StandardRightControlSpeedUpPos = value;
            SetValue(PlayerPrefKey.StandardRightControlSpeedUpPos);
        }
    }

    public static string NewPaintOrAircraft1
    {
        get
        {
            return _NewPaintOrAircraft1;
        }
        set
        {
            _NewPaintOrAircraft1 = value;
            SetValue(PlayerPrefKey.NewPaintOrAircraft1);
        }
    }

    public static string NewPaintOrAircraft2
    {
        get
        {
            return _NewPaintOrAircraft2;
        }
        set
        {
            _NewPaintOrAircraft2 = value;
            SetValue(PlayerPrefKey.NewPaintOrAircraft2);
        }
    }

    public static string NewBox
    {
        get
        {
            return _NewBox;
        }
        set
        {
            _NewBox = value;
            SetValue(PlayerPrefKey.NewBox);
        }
    }

    public static string FriendChatSign
    {
        get
        {
            return _FriendChatSign;
        }
        set
        {
            _FriendChatSign = value;
            SetValue(PlayerPrefKey.FriendChatSign);
        }
    }

    public static string FriendSign
    {
        get
        {
            return _FriendSign;
        }
        set
        {
            _FriendSign = value;
            SetValue(PlayerPrefKey.FriendSign);
        }
    }

    public static string FriendApplySign
    {
        get
        {
            return _FriendApplySign;
        }
        set
        {
            _FriendApplySign = value;
            SetValue(PlayerPrefKey.FriendApplySign);
        }
    }

    /// <summary>
    /// Stored as an int. Nothing in this class limits or decrements it; the value only changes when
    /// a caller sets it.
    /// </summary>
    public static int FriendApplyCount
    {
        get
        {
            return _FriendApplyCount;
        }
        set
        {
            _FriendApplyCount = value;
            SetValue(PlayerPrefKey.FriendApplyCount);
        }
    }

    public static string NewMedal
    {
        get
        {
            return _NewMedal;
        }
        set
        {
            _NewMedal = value;
            SetValue(PlayerPrefKey.NewMedal);
        }
    }

    public static string ServiceHint
    {
        get
        {
            return _ServiceHint;
        }
        set
        {
            _ServiceHint = value;
            SetValue(PlayerPrefKey.ServiceHint);
        }
    }

    public static string NewPost
    {
        get
        {
            return _NewPost;
        }
        set
        {
            _NewPost = value;
            SetValue(PlayerPrefKey.NewPost);
        }
    }

    /// <summary>
    /// Nothing here compares this count with PVPCountDay or resets it when the day changes. Any
    /// daily reset has to be done by the caller, through both setters.
    /// </summary>
    public static int PVPCountToday
    {
        get
        {
            return _PVPCountToday;
        }
        set
        {
            _PVPCountToday = value;
            SetValue(PlayerPrefKey.PVPCountToday);
        }
    }

    /// <summary>
    /// A string, not a DateTime. Callers comparing it with today must produce the text in the same
    /// culture-dependent format that Init's default uses.
    /// </summary>
    public static string PVPCountDay
    {
        get
        {
            return _PVPCountDay;
        }
        set
        {
            _PVPCountDay = value;
            SetValue(PlayerPrefKey.PVPCountDay);
        }
    }

    public static string LastReceipt
    {
        get
        {
            return _LastReceipt;
        }
        set
        {
            _LastReceipt = value;
            SetValue(PlayerPrefKey.LastReceipt);
        }
    }

    public static string ReceiptOrderId
    {
        get
        {
            return _ReceiptOrderId;
        }
        set
        {
            _ReceiptOrderId = value;
            SetValue(PlayerPrefKey.ReceiptOrderId);
        }
    }

    public static string Language
    {
        get
        {
            return _Language;
        }
        set
        {
            _Language = value;
            SetValue(PlayerPrefKey.Language);
        }
    }

    public static string ServiceVersion
    {
        get
        {
            return _ServiceVersion;
        }
        set
        {
            _ServiceVersion = value;
            SetValue(PlayerPrefKey.ServiceVersion);
        }
    }

    /// <summary>
    /// The property is DebugMgr, the enum member passed to listeners is PlayerPrefKey.Debug, and
    /// the stored key is "Debug".
    /// </summary>
    public static string DebugMgr
    {
        get
        {
            return _DebugMgr;
        }
        set
        {
            _DebugMgr = value;
            SetValue(PlayerPrefKey.Debug);
        }
    }

    public static int MapIndex
    {
        get
        {
            return _MapIndex;
        }
        set
        {
            _MapIndex = value;
            SetValue(PlayerPrefKey.MapIndex);
        }
    }

    public static string MapID
    {
        get
        {
            return _MapID;
        }
        set
        {
            _MapID = value;
            SetValue(PlayerPrefKey.MapID);
        }
    }

    public static string ConsentAgreement
    {
        get
        {
            return _ConsentAgreement;
        }
        set
        {
            _ConsentAgreement = value;
            SetValue(PlayerPrefKey.ConsentAgreement);
        }
    }

    public static string ReqSingleGameEnd
    {
        get
        {
            return _ReqSingleGameEnd;
        }
        set
        {
            _ReqSingleGameEnd = value;
            SetValue(PlayerPrefKey.ReqSingleGameEnd);
        }
    }

    /// <summary>
    /// Separate from InvertPitch: it has its own field, key and enum member, and Init reads it with
    /// no explicit default, so it starts at 0.
    /// </summary>
    public static int Invert
    {
        get
        {
            return _Invert;
        }
        set
        {
            _Invert = value;
            SetValue(PlayerPrefKey.Invert);
        }
    }

    public static string WeaponIntroduce
    {
        get
        {
            return _WeaponIntroduce;
        }
        set
        {
            _WeaponIntroduce = value;
            SetValue(PlayerPrefKey.WeaponIntroduce);
        }
    }

    /// <summary>
    /// Creates the event before any static member is first used. A setter that runs before Init
    /// still has a listener list to invoke.
    /// </summary>
    static PlayerPrefData()
    {
        PlayerPrefData.onChanged = new PlayerPrefData.ChangedEvent();
    }

    /// <summary>
    /// Has no body. Every member of the class is static, so an instance carries no data of its own.
    /// </summary>
    public PlayerPrefData()
    {
    }

    /// <summary>
    /// Loads every setting from PlayerPrefs into the static fields and must run before any getter
    /// is trusted or any setter is used. All default arguments are evaluated before each call
    /// whether or not the key exists. So the device probes, GetChannelConfig, the language lookup
    /// and DateTime.Today run on every Init, even when stored values make them unnecessary.
    /// </summary>
    public static void Init()
    {
        PlayerPrefData._GuestAccount = PlayerPrefs.GetString("GuestAccount");
        PlayerPrefData._GuestPlayerID = PlayerPrefs.GetString("GuestPlayerID");
        // The channel Domain is used as the default for a missing key. GetChannelConfig is called
        // here and may be called again just below.
        PlayerPrefData._Ip = PlayerPrefs.GetString("Ip", ConfigManager.GetChannelConfig(GameMain.Channel).Domain);
        // A key that exists but holds an empty string would bypass the GetString default. This
        // check replaces that case with the channel Domain as well.
        if (PlayerPrefData._Ip == string.Empty)
        {
            PlayerPrefData._Ip = ConfigManager.GetChannelConfig(GameMain.Channel).Domain;
        }
        PlayerPrefData._SelreZoAccount = PlayerPrefs.GetString("SelreZoAccount");
        PlayerPrefData._SelreZoPassword = PlayerPrefs.GetString("SelreZoPassword");
        // A missing key gives -1 here. Most other ints default to 0 or to an explicit value.
        PlayerPrefData._AccountType = PlayerPrefs.GetInt("AccountType", -1);
        PlayerPrefData._AccountUserName = PlayerPrefs.GetString("AccountUserName");
        PlayerPrefData._ServerIndex = PlayerPrefs.GetInt("ServerIndex", 0);
        // GetDefaultQuality is used only when "QualityLevel" is absent. It returns 0, 1 or 2 from
        // the device score, which is then cast to QualityLevel.
        PlayerPrefData._QualityLevel = (QualityLevel)PlayerPrefs.GetInt("QualityLevel", PlayerPrefData.GetDefaultQuality());
        // Uses the same device score as quality, with the same cut points of 10 and 15. A fresh
        // install therefore starts with matching quality and resolution tiers.
        PlayerPrefData._ResolutionLevel = (ResolutionLevel)PlayerPrefs.GetInt("ResolutionLevel", PlayerPrefData.GetDefaultScreenResolution());
        PlayerPrefData._InvertPitch = PlayerPrefs.GetInt("InvertPitch", 0);
        // First-run defaults: touch sensitivity, dynamic lens and music volume start at 50, and
        // sound effects at 80. Nothing here checks the range of these or later values.
        PlayerPrefData._TouchSensitive = PlayerPrefs.GetInt("TouchSensitive", 50);
        PlayerPrefData._DynamicLens = PlayerPrefs.GetInt("DynamicLens", 50);
        PlayerPrefData._BackgroundMusicVolume = PlayerPrefs.GetInt("BackgroundMusicVolume", 50);
        // The stored key uses the "SoundEffet" spelling. Save writes the same spelling, so the two
        // stay in step.
        PlayerPrefData._SoundEffectVolume = PlayerPrefs.GetInt("SoundEffetVolume", 80);
        // Runs GetDefaultFov, which reads the screen size from GlobalVar. GlobalVar.ScreenSize
        // must therefore already hold a value by the time Init runs.
        PlayerPrefData._FOV = PlayerPrefs.GetInt("FOV", PlayerPrefData.GetDefaultFov());
        PlayerPrefData._ControlMode = PlayerPrefs.GetInt("ControlMode", 3);
        PlayerPrefData._Gravity = PlayerPrefs.GetInt("Gravity", 0);
        PlayerPrefData._ShowGuidance = PlayerPrefs.GetInt("ShowGuidance", 1);
        PlayerPrefData._SpeedUpMode = PlayerPrefs.GetInt("SpeedUpMode", 0);
        PlayerPrefData._AvoidMode = PlayerPrefs.GetInt("AvoidMode", 0);
        PlayerPrefData._AutoDrive = PlayerPrefs.GetInt("AutoDrive", 1);
        PlayerPrefData._LeftControlLeftPos = PlayerPrefs.GetString("LeftControlLeftPos");
        PlayerPrefData._LeftControlRightPos = PlayerPrefs.GetString("LeftControlRightPos");
        PlayerPrefData._LeftControlRockerPos = PlayerPrefs.GetString("LeftControlRockerPos");
        PlayerPrefData._LeftControlSpeedUpPos = PlayerPrefs.GetString("LeftControlSpeedUpPos");
        PlayerPrefData._RightControlLeftPos = PlayerPrefs.GetString("RightControlLeftPos");
        PlayerPrefData._RightControlRightPos = PlayerPrefs.GetString("RightControlRightPos");
        PlayerPrefData._RightControlRockerPos = PlayerPrefs.GetString("RightControlRockerPos");
        PlayerPrefData._RightControlSpeedUpPos = PlayerPrefs.GetString("RightControlSpeedUpPos");
        PlayerPrefData._SpeedUp2_ControlLeftPos0 = PlayerPrefs.GetString("SpeedUp2_ControlLeftPos0");
        PlayerPrefData._SpeedUp2_ControlLeftPos1 = PlayerPrefs.GetString("SpeedUp2_ControlLeftPos1");
        PlayerPrefData._SpeedUp2_ControlRightPos0 = PlayerPrefs.GetString("SpeedUp2_ControlRightPos0");
        PlayerPrefData._SpeedUp2_ControlRightPos1 = PlayerPrefs.GetString("SpeedUp2_ControlRightPos1");
        PlayerPrefData._SpeedUp2_ControlSpeedUpLeftPos = PlayerPrefs.GetString("SpeedUp2_ControlSpeedUpLeftPos");
        // Reads the "SPeedUp2_" spelling of the key, which matches the key that Save writes.
        PlayerPrefData._SpeedUp2_ControlSpeedUpRightPos = PlayerPrefs.GetString("SPeedUp2_ControlSpeedUpRightPos");
        PlayerPrefData._SpeedUp1_ControlLeftPos = PlayerPrefs.GetString("SpeedUp1_ControlLeftPos");
        PlayerPrefData._SpeedUp1_ControlRightPos = PlayerPrefs.GetString("SpeedUp1_ControlRightPos");
        PlayerPrefData._SpeedUp1_ControlSpeedUpLeftPos = PlayerPrefs.GetString("SpeedUp1_ControlSpeedUpLeftPos");
        PlayerPrefData._SpeedUp1_ControlSpeedUpRightPos = PlayerPrefs.GetString("SPeedUp1_ControlSpeedUpRightPos");
        // The explicit string.Empty default gives the same result as the single-argument GetString
        // calls above.
        PlayerPrefData._StandardSpeedUp1_ControlLeftPos = PlayerPrefs.GetString("StandardSpeedUp1_ControlLeftPos", string.Empty);
        PlayerPrefData._StandardSpeedUp1_ControlRightPos = PlayerPrefs.GetString("StandardSpeedUp1_ControlRightPos", string.Empty);
        PlayerPrefData._StandardSpeedUp1_ControlSpeedUpLeftPos = PlayerPrefs.GetString("StandardSpeedUp1_ControlSpeedUpLeftPos", string.Empty);
        PlayerPrefData._StandardSpeedUp1_ControlSpeedUpRightPos = PlayerPrefs.GetString("StandardSpeedUp1_ControlSpeedUpRightPos", string.Empty);
        PlayerPrefData._StandardSpeedUp2_ControlLeftPos0 = PlayerPrefs.GetString("StandardSpeedUp2_ControlLeftPos0", string.Empty);
        PlayerPrefData._StandardSpeedUp2_ControlRightPos0 = PlayerPrefs.GetString("StandardSpeedUp2_ControlRightPos0", string.Empty);
        PlayerPrefData._StandardSpeedUp2_ControlLeftPos1 = PlayerPrefs.GetString("StandardSpeedUp2_ControlLeftPos1", string.Empty);
        PlayerPrefData._StandardSpeedUp2_ControlRightPos1 = PlayerPrefs.GetString("StandardSpeedUp2_ControlRightPos1", string.Empty);
        PlayerPrefData._StandardSpeedUp2_ControlSpeedUpLeftPos = PlayerPrefs.GetString("StandardSpeedUp2_ControlSpeedUpLeftPos", string.Empty);
        PlayerPrefData._StandardSpeedUp2_ControlSpeedUpRightPos = PlayerPrefs.GetString("StandardSpeedUp2_ControlSpeedUpRightPos", string.Empty);
        PlayerPrefData._StandardLeftControlLeftPos = PlayerPrefs.GetString("StandardLeftControlLeftPos", string.Empty);
        PlayerPrefData._StandardLeftControlRightPos = PlayerPrefs.GetString("StandardLeftControlRightPos", string.Empty);
        PlayerPrefData._StandardLeftControlRockerPos = PlayerPrefs.GetString("StandardLeftControlRockerPos", string.Empty);
        PlayerPrefData._StandardLeftControlSpeedUpPos = PlayerPrefs.GetString("StandardLeftControlSpeedUpPos", string.Empty);
        PlayerPrefData._StandardRightControlLeftPos = PlayerPrefs.GetString("StandardRightControlLeftPos", string.Empty);
        PlayerPrefData._StandardRightControlRightPos = PlayerPrefs.GetString("StandardRightControlRightPos", string.Empty);
        PlayerPrefData._StandardRightControlRockerPos = PlayerPrefs.GetString("StandardRightControlRockerPos", string.Empty);
        PlayerPrefData._StandardRightControlSpeedUpPos = PlayerPrefs.GetString("StandardRightControlSpeedUpPos", string.Empty);
        PlayerPrefData._NewPaintOrAircraft1 = PlayerPrefs.GetString("NewPaintOrAircraft1");
        PlayerPrefData._NewPaintOrAircraft2 = PlayerPrefs.GetString("NewPaintOrAircraft2");
        PlayerPrefData._NewBox = PlayerPrefs.GetString("NewBox");
        PlayerPrefData._FriendChatSign = PlayerPrefs.GetString("FriendChatSign");
        PlayerPrefData._FriendSign = PlayerPrefs.GetString("FriendSign");
        PlayerPrefData._FriendApplySign = PlayerPrefs.GetString("FriendApplySign");
        // No default is given, so a missing key reads as 0. MapIndex and Invert below behave the
        // same way.
        PlayerPrefData._FriendApplyCount = PlayerPrefs.GetInt("FriendApplyCount");
        PlayerPrefData._NewMedal = PlayerPrefs.GetString("NewMedal");
        PlayerPrefData._ServiceHint = PlayerPrefs.GetString("ServiceHint");
        PlayerPrefData._NewPost = PlayerPrefs.GetString("NewPost");
        PlayerPrefData._PVPCountToday = PlayerPrefs.GetInt("PVPCountToday", 0);
        // On first run this stores no date until some setter triggers Save. Until then each Init
        // recomputes today's date.
        PlayerPrefData._PVPCountDay = PlayerPrefs.GetString("PVPCountDay", DateTime.Today.ToString());
        PlayerPrefData._LastReceipt = PlayerPrefs.GetString("LastReceipt", string.Empty);
        PlayerPrefData._ReceiptOrderId = PlayerPrefs.GetString("ReceiptOrderId", string.Empty);
        // GetLanguageBySystemLanguage runs on every Init, even when "Language" is stored, because
        // the default argument is always evaluated.
        PlayerPrefData._Language = PlayerPrefs.GetString("Language", PlayerPrefData.GetLanguageBySystemLanguage());
        PlayerPrefData._ServiceVersion = PlayerPrefs.GetString("ServiceVersion");
        // The field named _DebugMgr is loaded from the key "Debug".
        PlayerPrefData._DebugMgr = PlayerPrefs.GetString("Debug");
        PlayerPrefData._MapIndex = PlayerPrefs.GetInt("MapIndex");
        PlayerPrefData._MapID = PlayerPrefs.GetString("MapID");
        PlayerPrefData._ConsentAgreement = PlayerPrefs.GetString("ConsentAgreement");
        PlayerPrefData._ReqSingleGameEnd = PlayerPrefs.GetString("ReqSingleGameEnd");
        PlayerPrefData._Invert = PlayerPrefs.GetInt("Invert");
        PlayerPrefData._WeaponIntroduce = PlayerPrefs.GetString("WeaponIntroduce");
        // Calls GetDefaultQuality again just for this log line. It logs the device-derived
        // default, not the loaded _QualityLevel, and it repeats the hardware probe.
        Debug.Log(string.Concat("defaultQuality:", PlayerPrefData.GetDefaultQuality()));
    }

    /// <summary>
    /// Picks a language id in three steps. First, a non-empty DefaultLanguage in the channel config
    /// wins outright. Otherwise, the first configured language whose SystemLanguage list contains
    /// the device's language name is used. If neither applies, the result is "cn".
    /// </summary>
    private static string GetLanguageBySystemLanguage()
    {
        string channelConfig;
        string languageBySystemLanguage;
        string language;
        string[] languageIds;
        int num;
        SystemLanguage systemLanguage;
        string str;
        List<string> strs;
        // The local named channelConfig first holds the channel default. The loop below reuses it
        // as the matched language id.
        channelConfig = ConfigManager.GetChannelConfig(GameMain.Channel).DefaultLanguage;
        if (channelConfig != string.Empty)
        {
            return channelConfig;
        }
        systemLanguage = Application.systemLanguage;
        // Uses the SystemLanguage enum name, such as "English", so config lists must spell
        // languages exactly as Unity's enum names do.
        str = systemLanguage.ToString();
        languageIds = ConfigManager.GetLanguageIds();
        num = 0;
        while (num < languageIds.Length)
        {
            language = languageIds[num];
            // The config value is split on commas only, with no trimming. An entry written as "A,
            // B" yields " B", which never equals an enum name.
            strs = new List<string>(ConfigManager.GetLanguageConfig(language).SystemLanguage.Split(new char[] { ',' }));
            if (strs.Contains(str))
            {
                // The first id in GetLanguageIds order that lists the system language wins. If two
                // languages list the same name, their order decides the result.
                channelConfig = language;
                break;
            }
            else
            {
                num++;
            }
        }
        // Reached when no configured language lists the device language. The result then falls
        // back to "cn".
        if (channelConfig == string.Empty)
        {
            languageBySystemLanguage = "cn";
        }
        else
        {
            languageBySystemLanguage = channelConfig;
        }
        return languageBySystemLanguage;
    }

    /// <summary>
    /// Maps the device score to a quality tier: below 10 gives 0, above 15 gives 2, and anything
    /// from 10 to 15 inclusive gives 1. For example, a score of 13.5 gives 1, and a score of
    /// exactly 15 still gives 1.
    /// </summary>
    private static int GetDefaultQuality()
    {
        int num;
        float memoryAverage;
        memoryAverage = 0f;
        memoryAverage = GetMemoryAverage();
        num = 1;
        Debug.Log(string.Concat("memoryAverage1:", memoryAverage));
        // The start value of 1 is kept whenever neither branch applies.
        if (memoryAverage < 10f)
        {
            num = 0;
        }
        else if (memoryAverage > 15f)
        {
            num = 2;
        }
        return num;
    }

    /// <summary>
    /// Maps the same score to a resolution tier: below 10 gives 0, from 10 to 15 inclusive gives 1,
    /// and above 15 gives 2. These cut points match GetDefaultQuality.
    /// </summary>
    private static int GetDefaultScreenResolution()
    {
        int num;
        float memoryAverage;
        memoryAverage = 0f;
        memoryAverage = GetMemoryAverage();
        num = 2;
        if (memoryAverage < 10f)
        {
            num = 0;
        }
        else 
		{
			// The inclusive test means a score of exactly 15 gives 1 here, matching the strict
			// greater-than test in GetDefaultQuality.
			if (memoryAverage <= 15f)
	        {
	            num = 1;
	        }
		}

        return num;
    }

    /// <summary>
    /// Builds a rough device score by adding four hardware figures, each divided by a fixed scale:
    /// shader level over 30, Utility.GetprocessorFrequency over 256, graphics memory over 512 and
    /// system memory over 2048. Unity reports both memory sizes in megabytes. Higher totals pick
    /// higher default tiers.
    /// </summary>
    private static float GetMemoryAverage()
    {
        float num;
        float num1;
        float num2;
        float num3;
        float num4;
        num1 = (float)SystemInfo.graphicsShaderLevel / 30f;
        num2 = Utility.GetprocessorFrequency() / 256f;
        num3 = (float)SystemInfo.graphicsMemorySize / 512f;
        num4 = (float)SystemInfo.systemMemorySize / 2048f;
        // Worked example: shader level 45 gives 1.5, a frequency value of 2048 gives 8, 1024 MB of
        // graphics memory gives 2 and 4096 MB of system memory gives 2. The total is 13.5, which
        // gives quality 1 and resolution 1.
        num = num1 + num2 + num3 + num4;
        return num;
    }

    /// <summary>
    /// Scales the default field of view with GlobalVar.ScreenSize's magnitude. It adds 6 per unit
    /// above 5, starting from 50, then clamps the result to 50..90 and rounds to an int.
    /// </summary>
    private static int GetDefaultFov()
    {
        int num;
        // Examples: magnitude 6.2 gives 50 + 1.2 × 6 = 57.2, which rounds to 57. Magnitude 4 gives
        // 44, which is clamped up to 50. Magnitude 12 gives 92, which is clamped down to 90.
        num = Mathf.RoundToInt(Mathf.Clamp(50f + (GlobalVar.ScreenSize.magnitude - 5f) * 6f, 50f, 90f));
        return num;
    }

    /// <summary>
    /// Shared tail of every setter. The key argument goes only to listeners; storage ignores it and
    /// rewrites every setting.
    /// </summary>
    private static void SetValue(PlayerPrefKey key)
    {
        // Listeners run before the write. If a listener assigns another property, that nested
        // setter saves first, and this call then saves again with the same final values.
        PlayerPrefData.onChanged.Invoke(key);
        // Runs after the listeners. If a listener throws, this line is not reached, and the new
        // value stays in memory without being saved.
        PlayerPrefData.Save();
    }

    /// <summary>
    /// Writes every cached field back under its key and then flushes. Every key string here must
    /// match the one Init reads; otherwise a value saves under one name and loads from another.
    /// </summary>
    private static void Save()
    {
        // Order inside Save does not matter for correctness, since each key is independent. The
        // order here differs from the order in Init.
        PlayerPrefs.SetString("SelreZoAccount", PlayerPrefData._SelreZoAccount);
        PlayerPrefs.SetString("SelreZoPassword", PlayerPrefData._SelreZoPassword);
        PlayerPrefs.SetString("GuestAccount", PlayerPrefData._GuestAccount);
        PlayerPrefs.SetString("GuestPlayerID", PlayerPrefData._GuestPlayerID);
        PlayerPrefs.SetString("Ip", PlayerPrefData._Ip);
        PlayerPrefs.SetInt("AccountType", PlayerPrefData._AccountType);
        PlayerPrefs.SetString("AccountUserName", PlayerPrefData._AccountUserName);
        PlayerPrefs.SetInt("ServerIndex", PlayerPrefData._ServerIndex);
        // Enums are stored as their underlying int so that Init's GetInt and cast can read them
        // back.
        PlayerPrefs.SetInt("ResolutionLevel", (int)PlayerPrefData._ResolutionLevel);
        PlayerPrefs.SetInt("QualityLevel", (int)PlayerPrefData._QualityLevel);
        PlayerPrefs.SetInt("InvertPitch", PlayerPrefData._InvertPitch);
        PlayerPrefs.SetInt("TouchSensitive", PlayerPrefData._TouchSensitive);
        PlayerPrefs.SetInt("DynamicLens", PlayerPrefData._DynamicLens);
        PlayerPrefs.SetInt("BackgroundMusicVolume", PlayerPrefData._BackgroundMusicVolume);
        PlayerPrefs.SetInt("SoundEffetVolume", PlayerPrefData._SoundEffectVolume);
        PlayerPrefs.SetInt("FOV", PlayerPrefData._FOV);
        PlayerPrefs.SetInt("ControlMode", PlayerPrefData._ControlMode);
        PlayerPrefs.SetInt("Gravity", PlayerPrefData._Gravity);
        PlayerPrefs.SetInt("ShowGuidance", PlayerPrefData._ShowGuidance);
        PlayerPrefs.SetInt("SpeedUpMode", PlayerPrefData._SpeedUpMode);
        PlayerPrefs.SetInt("AvoidMode", PlayerPrefData._AvoidMode);
        PlayerPrefs.SetInt("AutoDrive", PlayerPrefData._AutoDrive);
        PlayerPrefs.SetString("LeftControlLeftPos", PlayerPrefData._LeftControlLeftPos);
        PlayerPrefs.SetString("LeftControlRightPos", PlayerPrefData._LeftControlRightPos);
        PlayerPrefs.SetString("LeftControlRockerPos", PlayerPrefData._LeftControlRockerPos);
        PlayerPrefs.SetString("LeftControlSpeedUpPos", PlayerPrefData._LeftControlSpeedUpPos);
        PlayerPrefs.SetString("RightControlLeftPos", PlayerPrefData._RightControlLeftPos);
        PlayerPrefs.SetString("RightControlRightPos", PlayerPrefData._RightControlRightPos);
        PlayerPrefs.SetString("RightControlRockerPos", PlayerPrefData._RightControlRockerPos);
        PlayerPrefs.SetString("RightControlSpeedUpPos", PlayerPrefData._RightControlSpeedUpPos);
        PlayerPrefs.SetString("SpeedUp2_ControlLeftPos0", PlayerPrefData._SpeedUp2_ControlLeftPos0);
        PlayerPrefs.SetString("SpeedUp2_ControlLeftPos1", PlayerPrefData._SpeedUp2_ControlLeftPos1);
        PlayerPrefs.SetString("SpeedUp2_ControlRightPos0", PlayerPrefData._SpeedUp2_ControlRightPos0);
        PlayerPrefs.SetString("SpeedUp2_ControlRightPos1", PlayerPrefData._SpeedUp2_ControlRightPos1);
        PlayerPrefs.SetString("SpeedUp2_ControlSpeedUpLeftPos", PlayerPrefData._SpeedUp2_ControlSpeedUpLeftPos);
        PlayerPrefs.SetString("SPeedUp2_ControlSpeedUpRightPos", PlayerPrefData._SpeedUp2_ControlSpeedUpRightPos);
        PlayerPrefs.SetString("SpeedUp1_ControlLeftPos", PlayerPrefData._SpeedUp1_ControlLeftPos);
        PlayerPrefs.SetString("SpeedUp1_ControlRightPos", PlayerPrefData._SpeedUp1_ControlRightPos);
        PlayerPrefs.SetString("SpeedUp1_ControlSpeedUpLeftPos", PlayerPrefData._SpeedUp1_ControlSpeedUpLeftPos);
        PlayerPrefs.SetString("SPeedUp1_ControlSpeedUpRightPos", PlayerPrefData._SpeedUp1_ControlSpeedUpRightPos);
        PlayerPrefs.SetString("StandardSpeedUp1_ControlLeftPos", PlayerPrefData._StandardSpeedUp1_ControlLeftPos);
        PlayerPrefs.SetString("StandardSpeedUp1_ControlRightPos", PlayerPrefData._StandardSpeedUp1_ControlRightPos);
        PlayerPrefs.SetString("StandardSpeedUp1_ControlSpeedUpLeftPos", PlayerPrefData._StandardSpeedUp1_ControlSpeedUpLeftPos);
        PlayerPrefs.SetString("StandardSpeedUp1_ControlSpeedUpRightPos", PlayerPrefData._StandardSpeedUp1_ControlSpeedUpRightPos);
        PlayerPrefs.SetString("StandardSpeedUp2_ControlLeftPos0", PlayerPrefData._StandardSpeedUp2_ControlLeftPos0);
        PlayerPrefs.SetString("StandardSpeedUp2_ControlRightPos0", PlayerPrefData._StandardSpeedUp2_ControlRightPos0);
        PlayerPrefs.SetString("StandardSpeedUp2_ControlLeftPos1", PlayerPrefData._StandardSpeedUp2_ControlLeftPos1);
        PlayerPrefs.SetString("StandardSpeedUp2_ControlRightPos1", PlayerPrefData._StandardSpeedUp2_ControlRightPos1);
        PlayerPrefs.SetString("StandardSpeedUp2_ControlSpeedUpLeftPos", PlayerPrefData._StandardSpeedUp2_ControlSpeedUpLeftPos);
        PlayerPrefs.SetString("StandardSpeedUp2_ControlSpeedUpRightPos", PlayerPrefData._StandardSpeedUp2_ControlSpeedUpRightPos);
        PlayerPrefs.SetString("StandardLeftControlLeftPos", PlayerPrefData._StandardLeftControlLeftPos);
        PlayerPrefs.SetString("StandardLeftControlRightPos", PlayerPrefData._StandardLeftControlRightPos);
        PlayerPrefs.SetString("StandardLeftControlRockerPos", PlayerPrefData._StandardLeftControlRockerPos);
        PlayerPrefs.SetString("StandardLeftControlSpeedUpPos", PlayerPrefData._StandardLeftControlSpeedUpPos);
        PlayerPrefs.SetString("StandardRightControlLeftPos", PlayerPrefData._StandardRightControlLeftPos);
        PlayerPrefs.SetString("StandardRightControlRightPos", PlayerPrefData._StandardRightControlRightPos);
        PlayerPrefs.SetString("StandardRightControlRockerPos", PlayerPrefData._StandardRightControlRockerPos);
        PlayerPrefs.SetString("StandardRightControlSpeedUpPos", PlayerPrefData._StandardRightControlSpeedUpPos);
        PlayerPrefs.SetString("NewPaintOrAircraft1", PlayerPrefData._NewPaintOrAircraft1);
        PlayerPrefs.SetString("NewPaintOrAircraft2", PlayerPrefData._NewPaintOrAircraft2);
        PlayerPrefs.SetString("NewBox", PlayerPrefData._NewBox);
        PlayerPrefs.SetString("FriendChatSign", PlayerPrefData._FriendChatSign);
        PlayerPrefs.SetString("FriendSign", PlayerPrefData._FriendSign);
        PlayerPrefs.SetString("FriendApplySign", PlayerPrefData._FriendApplySign);
        PlayerPrefs.SetInt("FriendApplyCount", PlayerPrefData._FriendApplyCount);
        PlayerPrefs.SetString("NewMedal", PlayerPrefData._NewMedal);
        PlayerPrefs.SetString("ServiceHint", PlayerPrefData._ServiceHint);
        PlayerPrefs.SetString("NewPost", PlayerPrefData._NewPost);
        PlayerPrefs.SetInt("PVPCountToday", PlayerPrefData._PVPCountToday);
        PlayerPrefs.SetString("PVPCountDay", PlayerPrefData._PVPCountDay);
        PlayerPrefs.SetString("LastReceipt", PlayerPrefData._LastReceipt);
        PlayerPrefs.SetString("ReceiptOrderId", PlayerPrefData._ReceiptOrderId);
        PlayerPrefs.SetString("Language", PlayerPrefData._Language);
        PlayerPrefs.SetString("ServiceVersion", PlayerPrefData._ServiceVersion);
        PlayerPrefs.SetString("Debug", PlayerPrefData._DebugMgr);
        PlayerPrefs.SetInt("MapIndex", PlayerPrefData._MapIndex);
        PlayerPrefs.SetString("MapID", PlayerPrefData._MapID);
        PlayerPrefs.SetString("ConsentAgreement", PlayerPrefData._ConsentAgreement);
        PlayerPrefs.SetString("ReqSingleGameEnd", PlayerPrefData._ReqSingleGameEnd);
        PlayerPrefs.SetInt("Invert", PlayerPrefData._Invert);
        PlayerPrefs.SetString("WeaponIntroduce", PlayerPrefData._WeaponIntroduce);
        // Flushes all pending PlayerPrefs writes to storage. Because every setter reaches this
        // line, each property assignment costs a full write.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A concrete subclass of UnityEvent&lt;PlayerPrefKey&gt;, so the static constructor can create
    /// it with new. Listeners receive the PlayerPrefKey of the property that was set, never the new
    /// value itself.
    /// </summary>
    public class ChangedEvent : UnityEvent<PlayerPrefKey>
    {
        public ChangedEvent()
        {
        }
    }
}

/// <summary>
/// Names and texts of the battle panel (BattleUI): child paths under the panel, asset paths, language-table
/// keys (…KEY) and fixed labels.
/// </summary>
public static class ConstPathManager
{
    // Children of the battle panel.
    public const string BATTLEUI_SKILLTABBAR = "TopRight";
    public const string BATTLEUI_SKILLBTNGROUP = "SkillBtnGroup";
    public const string BATTLEUI_RADARBASE = "Radar";
    public const string BATTLEUI_RADARWARNING = "Warning";
    public const string BATTLEUI_DISTANCETEXT = "DistanceText";
    public const string BATTLEUI_MAXDISTANCETEXT = "MaxDistanceText";
    public const string BATTLEUI_KNOCKCOUNTTEXT = "KillText";
    public const string BATTLEUI_DEATHCOUNTTEXT = "DeathText";
    public const string BATTLEUI_RANKMARKS = "RankMarks";
    /// <summary>
    /// Four fixed slots, First to Fourth, all under the same RankNames child.
    /// </summary>
    public const string BATTLEUI_FIRSTRANKNAME = "RankNames/First";
    public const string BATTLEUI_SECONDRANKNAME = "RankNames/Second";
    public const string BATTLEUI_THIRDRANKNAME = "RankNames/Third";
    public const string BATTLEUI_FOURTHRANKNAME = "RankNames/Fourth";
    public const string BATTLEUI_SPEEDTEXT = "SpeedText";
    public const string BATTLEUI_RANKTEXT = "RankText";
    public const string BATTLEUI_BOTTOMTEXT = "BottomText";
    /// <summary>
    /// A name with a slash goes one level further down: HP/FG is the FG child of the HP child.
    /// </summary>
    public const string BATTLEUI_HPFG = "HP/FG";
    public const string BATTLEUI_MAXHPFG = "HP/MaxFG";
    public const string BATTLEUI_HPTEXT = "HP/Text";
    public const string BATTLEUI_BOOSTFG = "Boost/FG";
    public const string BATTLEUI_BOOSTLEVELUPFG = "Boost/LevelUpFG";
    public const string BATTLEUI_BOOSTTEXT = "Boost/Text";
    public const string BATTLEUI_PAUSEBTN = "PauseBtn";
    public const string BATTLEUI_BILLBOARDBTN = "BillboardBtn";
    public const string BATTLEUI_BILLBOARD = "Billboard";
    public const string BATTLEUI_DEBUGPANEL = "DebugPanel";
    /// <summary>
    /// Lies inside the DEBUGPANEL child above, so it is the same path with /Item added.
    /// </summary>
    public const string BATTLEUI_DEBUGITEM = "DebugPanel/Item";

    // Children of a rank mark, a rank name, a track tip and a debug item.
    public const string BATTLEUI_RANKBAR = "Bar";
    public const string BATTLEUI_RANKNAMEICON = "Icon";
    public const string BATTLEUI_RANKNUMTEXT = "Num";
    public const string BATTLEUI_TRACKCIRCLE = "Circle";
    public const string BATTLEUI_TRACKBASE = "Base";
    /// <summary>
    /// Same text as BATTLEUI_RANKBAR; the two differ only in their parent, a track tip rather than
    /// a rank mark.
    /// </summary>
    public const string BATTLEUI_TRACKBAR = "Bar";
    /// <summary>
    /// The six debug children pair with the …LABEL texts at the end of this class, for example
    /// DEBUGHP with DEBUGHPLABEL.
    /// </summary>
    public const string BATTLEUI_DEBUGRANK = "Rank";
    public const string BATTLEUI_DEBUGHP = "HP";
    public const string BATTLEUI_DEBUGENERGY = "Energy";
    public const string BATTLEUI_DEBUGSPEED = "Speed";
    public const string BATTLEUI_DEBUGLEFTSKILL = "LeftSkill";
    public const string BATTLEUI_DEBUGRIGHTSKILL = "RightSkill";

    // Object found by name in the scene, fonts, and rank sprites (ResourcePath.BattleCommon).
    public const string BATTLEUI_UICAMERA = "UICamera";
    /// <summary>
    /// The font paths keep their .ttf extension, unlike the rank sprite names below, which have
    /// none.
    /// </summary>
    public const string BATTLEUI_SELFFONT = "Fonts/SelfFont.ttf";
    public const string BATTLEUI_NORMALFONT = "Fonts/NormalFont.ttf";
    /// <summary>
    /// Three sprite sets, self, enemy and team, each with a bg, a bar and an icon name.
    /// </summary>
    public const string BATTLEUI_RANKSELFBG = "rank_self_bg";
    public const string BATTLEUI_RANKSELFBAR = "rank_self_bar";
    public const string BATTLEUI_RANKSELFICON = "rank_self_icon";
    public const string BATTLEUI_RANKENEMYBG = "rank_enemy_bg";
    public const string BATTLEUI_RANKENEMYBAR = "rank_enemy_bar";
    public const string BATTLEUI_RANKENEMYICON = "rank_enemy_icon";
    public const string BATTLEUI_RANKTEAMBG = "rank_team_bg";
    public const string BATTLEUI_RANKTEAMBAR = "rank_team_bar";
    public const string BATTLEUI_RANKTEAMICON = "rank_team_icon";

    // Language-table keys.
    public const string BATTLEUI_KILLTOTALKEY = "BattleKillTotal";
    public const string BATTLEUI_REMAINKEY = "BattleRemain";
    public const string BATTLEUI_MAXDISTANCEKEY = "BattleMaxDistance";

    // Fixed texts.
    public const string BATTLEUI_STRAFERANKTEXT = "-";
    public const string BATTLEUI_UNKNOWNDISTANCE = "?";
    /// <summary>
    /// A composite format string: string.Format with it and 12 gives "12km".
    /// </summary>
    public const string BATTLEUI_DISTANCEFORMAT = "{0}km";
    /// <summary>
    /// Each label ends in a space so a value can be appended directly, giving for example "Rank:
    /// 3".
    /// </summary>
    public const string BATTLEUI_DEBUGRANKLABEL = "Rank: ";
    public const string BATTLEUI_DEBUGHPLABEL = "HP: ";
    public const string BATTLEUI_DEBUGENERGYLABEL = "Energy: ";
    public const string BATTLEUI_DEBUGSPEEDLABEL = "Speed: ";
    public const string BATTLEUI_DEBUGLEFTSKILLLABEL = "Left: ";
    public const string BATTLEUI_DEBUGRIGHTSKILLLABEL = "Right: ";
}

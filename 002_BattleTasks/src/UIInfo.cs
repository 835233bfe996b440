/// <summary>
/// Where a panel goes when opened: Base panels under bottomUI, Pop panels under ScreenCenter, Top
/// panels under popUI.
/// </summary>
public enum UIType
{
    Base,
    Pop,
    /// <summary>
    /// No entry in UIInfo uses this value; Base and Pop are the only layers its panels take.
    /// </summary>
    Top
}

/// <summary>
/// A panel: its name, the path of its view, its layer, and whether opening it records the panel
/// it covers so that closing it returns there.
/// </summary>
public class UIPanelData
{
    /// <summary>
    /// Set only by the constructor, which also builds path from it, so a panel's name and path
    /// always agree.
    /// </summary>
    public readonly string name;
    /// <summary>
    /// Always "UI/Panels/" followed by the name: "ShopPanel" gives "UI/Panels/ShopPanel". A null
    /// name gives just "UI/Panels/", since concatenating null with a string adds nothing.
    /// </summary>
    public readonly string path;
    public readonly UIType uiType;
    /// <summary>
    /// Among UIInfo's entries this is true only for the Base panels from HangarPanel through
    /// MultiplayerReadyPanel, and no Pop entry sets it.
    /// </summary>
    public readonly bool bRecord;

    /// <summary>
    /// No argument is checked here. Every field is readonly, so an entry's data cannot change after
    /// construction and one instance can be handed to any caller.
    /// </summary>
    public UIPanelData(string name, UIType uiType, bool bRecord)
    {
        this.name = name;
        this.path = "UI/Panels/" + name;
        this.uiType = uiType;
        this.bRecord = bRecord;
    }
}

/// <summary>
/// Every panel the game opens. Screens reached from the main panel are recorded; pop-ups are not.
/// </summary>
public static class UIInfo
{
    /// <summary>
    /// Each entry is built once, when UIInfo is first used, and every read returns that same
    /// instance, so panels can be compared by reference. Each name equals its field name, so the
    /// path ends in that name too. This first group is Base but not recorded, so opening one keeps
    /// no way back to the panel it covers.
    /// </summary>
    public static readonly UIPanelData LoginPanel = new UIPanelData("LoginPanel", UIType.Base, false);
    public static readonly UIPanelData TitlePanel = new UIPanelData("TitlePanel", UIType.Base, false);
    public static readonly UIPanelData MainPanel = new UIPanelData("MainPanel", UIType.Base, false);
    public static readonly UIPanelData BattlePanel = new UIPanelData("BattlePanel", UIType.Base, false);
    public static readonly UIPanelData BattleOverPanel = new UIPanelData("BattleOverPanel", UIType.Base, false);
    public static readonly UIPanelData GuidanceOverPanel = new UIPanelData("GuidanceOverPanel", UIType.Base, false);

    /// <summary>
    /// These are the only entries with bRecord true, all on the Base layer. A new screen that
    /// should return to the panel it covers when it closes belongs in this group.
    /// </summary>
    public static readonly UIPanelData HangarPanel = new UIPanelData("HangarPanel", UIType.Base, true);
    public static readonly UIPanelData PlanePaintPanel = new UIPanelData("PlanePaintPanel", UIType.Base, true);
    public static readonly UIPanelData PlaneDetailPanel = new UIPanelData("PlaneDetailPanel", UIType.Base, true);
    public static readonly UIPanelData ShopPanel = new UIPanelData("ShopPanel", UIType.Base, true);
    public static readonly UIPanelData CoinPanel = new UIPanelData("CoinPanel", UIType.Base, true);
    public static readonly UIPanelData SkillPanel = new UIPanelData("SkillPanel", UIType.Base, true);
    public static readonly UIPanelData SocialPanel = new UIPanelData("SocialPanel", UIType.Base, true);
    public static readonly UIPanelData RankListPanel = new UIPanelData("RankListPanel", UIType.Base, true);
    public static readonly UIPanelData MedalPanel = new UIPanelData("MedalPanel", UIType.Base, true);
    public static readonly UIPanelData ServicePanel = new UIPanelData("ServicePanel", UIType.Base, true);
    public static readonly UIPanelData UserInfoPanel = new UIPanelData("UserInfoPanel", UIType.Base, true);
    public static readonly UIPanelData ExternalSettingPanel = new UIPanelData("ExternalSettingPanel", UIType.Base, true);
    public static readonly UIPanelData PersonalGamePanel = new UIPanelData("PersonalGamePanel", UIType.Base, true);
    public static readonly UIPanelData PersonalReadyPanel = new UIPanelData("PersonalReadyPanel", UIType.Base, true);
    public static readonly UIPanelData MultiplayerReadyPanel = new UIPanelData("MultiplayerReadyPanel", UIType.Base, true);

    /// <summary>
    /// All of these are Pop and unrecorded. The ones named ...Panel, such as UILockPanel,
    /// CreatRolePanel and SocialChatPanel, still open under ScreenCenter as pop-ups, because only
    /// uiType decides the layer.
    /// </summary>
    public static readonly UIPanelData HintPopup = new UIPanelData("HintPopup", UIType.Pop, false);
    public static readonly UIPanelData ChoosePopup = new UIPanelData("ChoosePopup", UIType.Pop, false);
    public static readonly UIPanelData ErrorPopup = new UIPanelData("ErrorPopup", UIType.Pop, false);
    /// <summary>
    /// UILockPanel and UILockPanelManual are separate entries, so each has its own name and its own
    /// view path.
    /// </summary>
    public static readonly UIPanelData UILockPanel = new UIPanelData("UILockPanel", UIType.Pop, false);
    public static readonly UIPanelData UILockPanelManual = new UIPanelData("UILockPanelManual", UIType.Pop, false);
    public static readonly UIPanelData UserEventPopup = new UIPanelData("UserEventPopup", UIType.Pop, false);
    public static readonly UIPanelData BrokenLinePopup = new UIPanelData("BrokenLinePopup", UIType.Pop, false);
    public static readonly UIPanelData RankAwardPopup = new UIPanelData("RankAwardPopup", UIType.Pop, false);
    public static readonly UIPanelData MedalTipPopup = new UIPanelData("MedalTipPopup", UIType.Pop, false);
    public static readonly UIPanelData RegisterPopup = new UIPanelData("RegisterPopup", UIType.Pop, false);
    public static readonly UIPanelData ChangePasswordPopup = new UIPanelData("ChangePasswordPopup", UIType.Pop, false);
    public static readonly UIPanelData FeedbackPopup = new UIPanelData("FeedbackPopup", UIType.Pop, false);
    public static readonly UIPanelData CreatRolePanel = new UIPanelData("CreatRolePanel", UIType.Pop, false);
    public static readonly UIPanelData InvitePanel = new UIPanelData("InvitePanel", UIType.Pop, false);
    public static readonly UIPanelData SocialChatPanel = new UIPanelData("SocialChatPanel", UIType.Pop, false);
    public static readonly UIPanelData GamePause = new UIPanelData("GamePause", UIType.Pop, false);
    public static readonly UIPanelData InsideSettingPanel = new UIPanelData("InsideSettingPanel", UIType.Pop, false);
    public static readonly UIPanelData SetControlBtnPanel = new UIPanelData("SetControlBtnPanel", UIType.Pop, false);
}

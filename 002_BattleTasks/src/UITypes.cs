/// <summary>
/// The pop-ups UIManager.ShowPopup shows. Callers also use other names for the choice pop-up
/// (two buttons; it closes itself on either), which are the same value.
/// </summary>
public enum PopupType
{
    HintPopup,
    ChoosePopup,
    ErrorPopup,
    ConfirmPopup = ChoosePopup,
    Dialog = ChoosePopup,
    OK = ChoosePopup,
    OneButton = ChoosePopup,
    Error = ChoosePopup
}

public enum LoadingType
{
    Loading,
    LoadingForPve,
    LoadingForPvp
}

/// <summary>
/// The panel the main scene opens on after a battle or a reload.
/// </summary>
public enum WindowType
{
    MainPanel,
    HangarPanel,
    PersonalGamePanel,
    MultiplayerReadyPanel
}

public enum PlanePanelIndex
{
    Hangar
}

public enum BottomBtnType
{
    Hangar,
    Skill,
    Achievement,
    RankList,
    Friend,
    Shop
}

/// <summary>
/// The buttons of the player pop-up, in the order of its button children (0 to 3).
/// </summary>
public enum UserEventPopupType
{
    AddFriend,
    Chat,
    DeleteFriend,
    ShowPlayerInfo
}

/// <summary>
/// The shop's sub-panels that RefreshAirCraftInfo jumps to.
/// </summary>
public enum PanelIndex
{
    None,
    Aircraft,
    Wingman,
    DIY
}

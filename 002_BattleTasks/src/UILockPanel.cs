/// <summary>
/// Covers the screen while the game waits for the server; opened and closed around connecting.
/// </summary>
public class UILockPanel : UIControllerBase
{
}

/// <summary>
/// Covers the screen while a panel waits for a reply; the panel opens and closes it itself.
/// </summary>
public class UILockPanelManual : UIControllerBase
{
}

/// <summary>
/// Names of item views under ResourcePath.UIItemPath.
/// </summary>
public static class UIItem
{
    public const string TrackEnemyTip = "TrackEnemyTip";
    public const string NearEnemyTip = "NearEnemyTip";
    public const string TrackMissileTip = "TrackMissileTip";
}

/// <summary>
/// One sub-mode row; its ids also serve as ConfigManager's game-mode list.
/// </summary>
public class GameSubModeConfig
{
    public string ID;
    public string ModeName;
    public string Icon;
    public string Tips;
    public long Enable;
}

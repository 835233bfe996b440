/// <summary>
/// One EmojiConfig row of three text columns, filled by ConfigManager.
/// </summary>
public class EmojiConfig
{
    public string ID;
    public string Name;
    public string Icon;
}

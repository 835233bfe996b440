/// <summary>
/// One EmojiPackConfig row; ConfigManager offers only lookup by id for it.
/// </summary>
public class EmojiPackConfig
{
    public string ID;
    public string Name;
    public string Desc;
}

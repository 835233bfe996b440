/// <summary>
/// One GuideConfig row of five text columns, filled by ConfigManager by name.
/// </summary>
public class GuideConfig
{
    public string ID;
    public string Title;
    public string Brief;
    public string Content;
    public string Icon;
}

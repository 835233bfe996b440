/// <summary>
/// One RandItemConfig row; ConfigManager lists no ids for it.
/// </summary>
public class RandItemConfig
{
    public string ID;
    public string Name;
}

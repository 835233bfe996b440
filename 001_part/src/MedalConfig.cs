/// <summary>
/// One MedalConfig row; Award is kept as raw text and is not parsed.
/// </summary>
public class MedalConfig
{
    public string ID;
    public string ShowName;
    public string MedalDesc;
    public string Icon;
    public string Award;
    public long Enable;
    public long Value;
}

/// <summary>
/// One wingman row; Enable and MaxHP are parsed as long, and all other columns stay text.
/// </summary>
public class WingmanConfig
{
    public string ID;
    public string ShowName;
    public string Desc;
    public string ModelPath;
    public string Script;
    public string Skill;
    public string Sign;
    public string DarkSign;
    public long Enable;
    public long MaxHP;
}

/// <summary>
/// One HomePageConfig row; Chinese is a numeric column parsed as a long.
/// </summary>
public class HomePageConfig
{
    public string ID;
    public string Icon;
    public string URL;
    public long Chinese;
}

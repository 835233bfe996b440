/// <summary>
/// One LevelConfig row; UpExp is parsed as a long, while Award stays raw text.
/// </summary>
public class LevelConfig
{
    public string ID;
    public long UpExp;
    public string Award;
}

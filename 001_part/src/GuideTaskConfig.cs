/// <summary>
/// One GuideTaskConfig row; a blank Delay cell leaves Delay at 0.
/// </summary>
public class GuideTaskConfig
{
    public string ID;
    public string Desc;
    public long Delay;
}

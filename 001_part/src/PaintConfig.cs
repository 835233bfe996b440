/// <summary>
/// One PaintConfig row; only ColorTarget is numeric, and the rest are text.
/// </summary>
public class PaintConfig
{
    public string ID;
    public string Name;
    public string Icon;
    public string Prefab;
    public string Afterburner;
    public long ColorTarget;
}

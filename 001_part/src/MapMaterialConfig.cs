/// <summary>
/// One map material row; the nine numeric columns are parsed as long through the invariant culture,
/// and blank cells leave 0.
/// </summary>
public class MapMaterialConfig
{
    public string ID;
    public string Name;
    public long Fragment;
    public string CollisionSound;
    public string RubbingSound;
    public long Hurt;
    public long Trigger;
    public long Bounciness;
    public long SinkAngle;
    public long FragmentBrightness;
    public long FragmentWhiteness;
}

/// <summary>
/// One map row; Enable and Gravity are whole numbers, so a cell such as "1.5" throws when the row
/// is read.
/// </summary>
public class MapConfig
{
    public string ID;
    public string ShowName;
    public string MapIcon;
    public string MapPath;
    public string PlanetPath;
    public string PlanetBackground;
    public string BGMid;
    public long Enable;
    public long Gravity;
}

/// <summary>
/// One aircraft row of the AircraftConfig table; when ConfigManager fills it, text fields are never
/// null, because an absent column gives an empty string.
/// </summary>
public class AircraftConfig
{
    public string ID;
    public string ShowName;
    public string Desc;
    public string Icon;
    public string ModelPath;
    public string EngineSound;
    public string SkillIDRef;
    public string WingmanID;
    public string Special;
    public string Version;
    public long Star;
    public long IsDefault;
    public long ColorTarget;
    public long MaxRollAngleOnTurn;
}

/// <summary>
/// Names inside the aircraft views and the assets an aircraft loads. The ModelPath suffixes are appended to
/// AircraftConfig.ModelPath / WingmanConfig.ModelPath (e.g. "Aircraft/TNT0003" + "_FracturePool.prefab").
/// </summary>
public static class Const
{
    // Skill ids.
    public const string s_trackSkillID = Consts.g_strWingPlane;
    // The self skill whose cooldown does not restart on respawn.
    public const string s_keepCooldownSkillID = "X9zaYeZvKE4";

    // Children of the aircraft view.
    public const string s_sparkPoints = "SparkPoints";
    public const string s_peakPoints = "PeakPoints";
    public const string s_rubPoints = "RubPoints";
    public const string s_fracturePrefix = "Fracture";
    public const string s_fractureRoot = "Fractures";

    // ModelPath suffixes; the wingman's own view is its ModelPath + ".prefab".
    public const string s_wingmanPrefix = ".prefab";
    public const string s_fracturePool = "_FracturePool.prefab";
    public const string s_fractureTexture = "_Fracture.png";
    public const string s_fractureMesh = "_Fracture.asset";

    // Shared assets.
    public const string s_breakableShader = "Custom/Breakable";
    public const string s_cubemapProperty = "_Cube";
    public const string s_colorProperty = "_Color";
    public const string s_breakableTexture = "Effects/Breakable.png";
    public const string s_sparkPointPrefab = "Effects/SparkPoint.prefab";
    public const string s_fractureObject = "Effects/FractureObject.prefab";
    public const string s_fracturedModel = "Effects/FracturedModel.prefab";
    public const string s_trailEffect = "Effects/Trail.prefab";
    public const string s_aircraftTitle = "UI/Item/AircraftTitle.prefab";
    public const string s_aircraftEffect = "Effects/AircraftEffect.prefab";
}

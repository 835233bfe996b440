// Self-skill ids with rules of their own in Aircraft (rows of SkillConfig).
public static class Consts
{
    public const string g_strKillProtect = "KillProtect";
    public const string g_strKillArmor = "KillArmor";
    public const string g_strScout = "Scout";
    public const string g_strHarvest = "Harvest";
    public const string g_strUFOShield = "UFOShield";
    public const string g_strWingPlane = "WingPlane";
}

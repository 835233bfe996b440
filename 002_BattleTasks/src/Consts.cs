// Self-skill ids with rules of their own in Aircraft (rows of SkillConfig).
public static class Consts
{
    public const string g_strKillProtect = "KillProtect";
    public const string g_strKillArmor = "KillArmor";
    public const string g_strScout = "Scout";
    public const string g_strHarvest = "Harvest";
    public const string g_strUFOShield = "UFOShield";
    // The decoys' skill (WingPlaneDecoy): an aircraft flying with them has it as its own and hands them the missiles
    // that track it (Aircraft.OnWingmanTracked, registered under Const.s_trackSkillID).
    public const string g_strWingPlane = "10000027";
}

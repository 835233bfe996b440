// Skill ids that SfxManager treats specially (rows of SkillConfig).
public static class GameCSVDataTables
{
    public const string SKILL_MORPHCANON = "MorphCanon";
    public const string SKILL_STRENGTHEN = "Strengthen";
    public const string SKILL_GUIDED_DOME = "GuidedDome";
    public const string SKILL_SELF_DESTRUCT = "SelfDestruct";
    public const string SKILL_BOMBIGNORE = "BombIgnore";
    public const string SKILL_KNIVES = "Knives";
    public const string SKILL_METEOR = "Meteor";
}

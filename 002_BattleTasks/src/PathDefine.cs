public static class PathDefine
{
    // Child of a battle skill button greyed over it while the skill cannot be used.
    public const string ACTIVESKILL_SHADOW = "Shadow";
}

public partial class BattleUIBtn
{
    // The quick-turn control, which PlanControlByUI finds by its object name.
    public static class QuickTurn
    {
        const string Name = "QuickTurn";

        public static string CachedName()
        {
            return Name;
        }
    }
}

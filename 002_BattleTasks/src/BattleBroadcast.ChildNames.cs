public partial class BattleBroadcast
{
    // Child names in the broadcast views (UI_Item_Broadcast, UI_Item_Broadcast_Exceller).
    const string DefaultName = "Name";
    /// <summary>
    /// Like DefaultName, these constants have no access modifier and so are private: only code in
    /// the parts of the partial BattleBroadcast class can read them.
    /// </summary>
    const string DefaultRank = "Rank";
    const string DefaultSelfMark = "SelfMark";
    const string DefaultFirework = "Firework";
    const string DefaultBuff = "Buff";
    const string DefaultBroadcast = "Broadcast";
    const string DefaultSkill = "Skill";
    const string DefaultReservoir = "Reservoir";
    const string DefaultKillStrike = "KillStrike";
    const string DefaultTip = "Tip";
}

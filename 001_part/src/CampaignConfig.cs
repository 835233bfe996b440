public class CampaignConfig
{
    public string ID;
    public string Stage;
    public string Map;
    public string SubMode;
    public long Difficulty;
    public long EnemyTeam;
    public long Reverse;
    public long RoundTime;
    public string SelfSkills;
    public string EnemySkills;
    public string Star1;
    public string Star4;
    public string Star5;
    public long Value1;
    public long Value2;
    public long Value3;
    public long Value4;
    public long Value5;
    // Not a table column: BattleRoom.StartCampaign carries it over from the running campaign.
    public object propConfig;
}

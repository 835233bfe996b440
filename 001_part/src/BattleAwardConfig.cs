/// <summary>
/// One BattleAwardConfig row, with every numeric cell parsed as a long integer.
/// </summary>
public class BattleAwardConfig
{
    public string ID;
    public long Exp;
    public long Gold;
    public long Score;
    public long ScoreInMatch;
}

/// <summary>
/// One RankAwardConfig row; Gold and Percent are parsed as long integers.
/// </summary>
public class RankAwardConfig
{
    public string ID;
    public string Avatar;
    public long Gold;
    public long Percent;
}

/// <summary>
/// One campaign stage row; the seven aircraft slots are separate text columns, Aircraft1 to
/// Aircraft7, and each is empty when its column is absent.
/// </summary>
public class CampaignStageConfig
{
    public string ID;
    public string Title;
    public string Desc;
    public long Enable;
    public long StarNeeded;
    public string Aircraft1;
    public string Aircraft2;
    public string Aircraft3;
    public string Aircraft4;
    public string Aircraft5;
    public string Aircraft6;
    public string Aircraft7;
}

/// <summary>
/// One shop row; the prices and the trial time stay text, while the three type columns are parsed
/// as long.
/// </summary>
public class ShopConfig
{
    public string ID;
    public string Name;
    public string Icon;
    public string ItemID;
    public long Type;
    public long ItemType;
    public long ShopType;
    public string Price;
    public string SuitPrice;
    public string TrialPrice;
    public string TrialTime;
}

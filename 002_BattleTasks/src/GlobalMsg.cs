/// <summary>
/// Values shared across panels: the decree box (the box the shop marks apart) from the const table.
/// </summary>
public class GlobalMsg
{
    public static readonly GlobalMsg instance = new GlobalMsg();

    public string decreeBox
    {
        get { return ConfigManager.GetConstConfig().DecreeBox; }
    }
}

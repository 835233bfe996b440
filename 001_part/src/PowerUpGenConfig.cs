/// <summary>
/// One PowerUpGenConfig row that holds GenItem as unparsed text.
/// </summary>
public class PowerUpGenConfig
{
    public string ID;
    public string GenItem;
}

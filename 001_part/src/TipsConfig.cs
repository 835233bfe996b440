/// <summary>
/// One TipsConfig row: an id and a description text.
/// </summary>
public class TipsConfig
{
    public string ID;
    public string Desc;
}

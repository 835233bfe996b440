/// <summary>
/// One QuickChatConfig row: an id and a description text.
/// </summary>
public class QuickChatConfig
{
    public string ID;
    public string Desc;
}

/// <summary>
/// One FAQConfig row of text columns; absent columns read as empty strings.
/// </summary>
public class FAQConfig
{
    public string ID;
    public string Title;
    public string Content;
}

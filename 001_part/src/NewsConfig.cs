/// <summary>
/// One NewsConfig row; CreateTime stays text, so no date parsing happens.
/// </summary>
public class NewsConfig
{
    public string ID;
    public string Title;
    public string Brief;
    public string Content;
    public string Cover;
    public string CreateTime;
}

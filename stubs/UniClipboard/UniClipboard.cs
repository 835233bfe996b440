// Stand-in for UniClipboard (the system clipboard for Unity): a clipboard kept in memory.
public class UniClipboard
{
    private static string s_text = string.Empty;

    public static void SetText(string str)
    {
        s_text = str;
    }

    public static string GetText()
    {
        return s_text;
    }
}

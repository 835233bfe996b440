/// <summary>
/// One LanguageConfig row; every column is text and is empty when absent.
/// </summary>
public class LanguageConfig
{
    public string ID;
    public string Name;
    public string SystemLanguage;
    public string TermsOfService;
    public string PrivacyPolicy;
}

/// <summary>
/// One ChannelConfig row of text columns; ConfigManager offers no id list for it.
/// </summary>
public class ChannelConfig
{
    public string ID;
    public string Domain;
    public string UpdateDomain;
    public string DefaultLanguage;
}

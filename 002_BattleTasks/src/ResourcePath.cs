/// <summary>
/// Asset paths, sprite names and view child names shared by the panels and the battle UI.
/// </summary>
public static class ResourcePath
{
    // Item views instantiated by the panels: UIItemPath + item name.
    public const string UIItemPath = "UI/Item/";
    public const string BattleOverPath = "UI/BattleOver/";
    public const string screenEffect = "Effects/Screen/";

    // Sprites (AtlasManager.LoadSprite).
    public const string DefaultAvatar = "Common/DefaultAvatar";
    public const string playerStateIco = "Common/";
    public const string wifiIco = "Common/wifi_";
    public const string mobileIco = "Common/mobile_";
    public const string impactUIMini = "Battle/impact_mini";
    public const string suicide = "Battle/suicide";

    public static string CommonIco(System.Enum id) => "Common/" + id;
    public static string BattleIco(string name) => "Battle/" + name;
    public static string BattleCommon(string name) => "BattleCommon/" + name;

    // Objects found by name.
    public const string Main_camera = "Main Camera";
    public const string Screen_LightningEffect = "LightningEffect";
    public const string Screen_BloodScreenEffect = "BloodScreenEffect";
    public const string Screen_Paralysis_effect = "ParalysisEffect";
    public const string Screen_InterferenceEffect = "InterferenceEffect";
    public const string Screen_Romote_effect = "RemoteEffect";
    public const string Screen_HealingEffect = "HealingEffect";
    public const string RedEffectS = "RedEffect";
    public const string CanvasMapping = "CanvasMapping";
}

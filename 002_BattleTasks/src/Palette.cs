// The game's text colours as rich-text hex (Utility.ColorText, Utility.UIColor).
public static class Palette
{
    /// <summary>
    /// Each value is six hex digits, with red, green and blue in pairs and no leading # or alpha.
    /// For example, FFFFFF sets all three to 255.
    /// </summary>
    public const string White = "FFFFFF";
    public const string Purple = "C77DFF";
    public const string Yellow_Common = "FFD94A";
    public const string Yellow_Battle = "FFC21A";
    public const string Yellow_Progress = "FFE07A";
    public const string Lime_Common = "9CFF3C";
    public const string Lightblue_Battle = "5CC8FF";
    public const string lightRad_Battle = "FF6B6B";
    public const string DarkRad_Battle = "D62828";
    public const string Cyan_AircraftSpecial = "3CF2FF";
}

// Keys of the language table (StringManager.GetString).
public static class StringId
{
    /// <summary>
    /// Each key's value equals its constant name, so a key seen in the language table has the same
    /// identifier here.
    /// </summary>
    public const string COMMON_OWNED = "COMMON_OWNED";
    public const string COMMON_BUY_SUCCESS = "COMMON_BUY_SUCCESS";
    public const string COMMON_DIAMOND_NUMBER_INSUFFICIENT = "COMMON_DIAMOND_NUMBER_INSUFFICIENT";
    public const string COMMON_INSUFFICIENT_GOLD = "COMMON_INSUFFICIENT_GOLD";
    public const string COMMON_REST_TIMES = "COMMON_REST_TIMES";
    public const string PAINT_DEFAULT = "PAINT_DEFAULT";
    public const string SHOP_TRIAL = "SHOP_TRIAL";
}

/// <summary>
/// These keys follow the same rule: each value equals its name.
/// </summary>
public static class ConstText
{
    public const string MainText_CountDown = "MainText_CountDown";
    public const string STR_MAXIMUM = "STR_MAXIMUM";
}

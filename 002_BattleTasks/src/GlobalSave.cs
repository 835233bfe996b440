// Values of the PlayerPrefData badge flags ("1" shows the red dot).
public static class GlobalSave
{
    public const string TRUE = "1";
    public const string FALSE = "0";
}

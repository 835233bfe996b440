using System.Collections.Generic;
using NFCoreEx;

/// <summary>
/// Localised texts from the language table "Strings": one row a key, one column a language (LanguageConfig
/// id). A key the table lacks, or lacks in the current language, reads as the key itself.
/// </summary>
public static class StringManager
{
    public const string Empty = "";

    // Keys of the battle broadcast tips.
    public const string FirstBlood = "FirstBlood";
    public const string Revenge = "Revenge";
    public const string KillStreak = "KillStreak";

    public static string Language { get; set; } = string.Empty;

    public static string GetString(string key)
    {
        Dictionary<string, string> texts = NFCElementManager.Instance.GetElement("Strings", key);
        return texts != null && texts.TryGetValue(Language, out string text) && text.Length > 0 ? text : key;
    }

    public static string GetString(int id) => GetString(id.ToString());

    // Enum keys (StrTokenType) read by member name.
    public static string GetString(System.Enum key) => GetString(key.ToString());
}

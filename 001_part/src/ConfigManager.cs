/*
 * Turns the rows held by NFCElementManager into typed config objects and caches one object per
 * row. Get<T> picks the table by the class name of T and fetches that row's column-to-text
 * dictionary. A ConditionalWeakTable then calls Create<T> only the first time it sees that
 * dictionary. Create<T> uses reflection to fill each public field from the column of the same
 * name. The Get…Config and Get…Ids methods at the end are one-line wrappers over Get<T> and
 * GetIds<T>, so they all share this one cache.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using NFCoreEx;

/// <summary>
/// Typed configs over the tables NFCElementManager loaded: the table of XConfig is named "XConfig" and its
/// columns fill the public fields of the same name. An unknown id gives null; an element gives the same
/// object until the tables are loaded again.
/// </summary>
public static class ConfigManager
{
    /// <summary>
    /// Keys are compared by reference, not by contents, and are held only weakly. A cached config
    /// lives as long as the manager keeps that row dictionary, and new dictionaries get new
    /// configs.
    /// </summary>
    private static readonly ConditionalWeakTable<Dictionary<string, string>, object> s_configs = new ConditionalWeakTable<Dictionary<string, string>, object>();

    public static T Get<T>(string id) where T : class, new()
    {
        // The table name is the bare class name: Get<MapConfig>("3") asks the table "MapConfig"
        // for row "3".
        Dictionary<string, string> element = NFCElementManager.Instance.GetElement(typeof(T).Name, id);
        // Create<T> runs only when this dictionary has no entry yet, and later calls return the
        // stored object. All callers therefore share one instance, and a field written through one
        // of them is seen by every later Get for that row.
        return element == null ? null : (T)s_configs.GetValue(element, Create<T>);
    }

    public static string[] GetIds<T>()
    {
        // Returns the manager's array for the table as is, in its order; First<T> takes element 0
        // of it.
        return NFCElementManager.Instance.GetIds(typeof(T).Name);
    }

    private static object Create<T>(Dictionary<string, string> element) where T : new()
    {
        object config = new T();
        // GetFields() with no arguments returns every public field. A column that has no matching
        // field is ignored.
        foreach (FieldInfo field in typeof(T).GetFields())
        {
            // When the column is missing, TryGetValue leaves text null, and both branches below
            // treat that like an empty cell.
            element.TryGetValue(field.Name, out string text);
            if (field.FieldType == typeof(string))
            {
                // Text fields are never left null: a missing column becomes an empty string.
                field.SetValue(config, text ?? string.Empty);
            }
            else if (!string.IsNullOrEmpty(text))
            {
                // A non-text field with a blank or missing cell keeps its default, which is 0 for
                // long. Otherwise the text is parsed with the invariant culture, so "1500" gives
                // 1500L whatever the device locale. Text such as "1.5" for a long, or a number
                // beyond the long range, throws out of Get.
                field.SetValue(config, Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
            }
        }
        return config;
    }

    // Single-element tables.
    public static ConstConfig GetConstConfig()
    {
        // These tables have no fixed id, so the row used is the first id the table lists.
        return Get<ConstConfig>(First<ConstConfig>());
    }

    public static SoundConfig GetSoundConfig()
    {
        return Get<SoundConfig>(First<SoundConfig>());
    }

    private static string First<T>()
    {
        string[] ids = GetIds<T>();
        // Null when the table lists no ids.
        return ids.Length > 0 ? ids[0] : null;
    }

    // The game-mode lists (MultiplayerPanel, NewCustomGamePanel) are read as sub-mode configs.
    public static string[] GetGameModeIds() => GetIds<GameSubModeConfig>();

    /// <summary>
    /// Each accessor from here on spells out the type for Get&lt;T&gt; or GetIds&lt;T&gt;.
    /// AircraftAttr, BattleAward, Channel, EmojiPack, GuideTask and RandItem configs have no Ids
    /// method here.
    /// </summary>
    public static AircraftAttrConfig GetAircraftAttrConfig(string id) => Get<AircraftAttrConfig>(id);
    public static AircraftConfig GetAircraftConfig(string id) => Get<AircraftConfig>(id);
    public static string[] GetAircraftIds() => GetIds<AircraftConfig>();
    public static AvatarConfig GetAvatarConfig(string id) => Get<AvatarConfig>(id);
    public static string[] GetAvatarIds() => GetIds<AvatarConfig>();
    public static BattleAwardConfig GetBattleAwardConfig(string id) => Get<BattleAwardConfig>(id);
    public static BuffConfig GetBuffConfig(string id) => Get<BuffConfig>(id);
    public static string[] GetBuffIds() => GetIds<BuffConfig>();
    public static CampaignConfig GetCampaignConfig(string id) => Get<CampaignConfig>(id);
    public static string[] GetCampaignIds() => GetIds<CampaignConfig>();
    public static CampaignStageConfig GetCampaignStageConfig(string id) => Get<CampaignStageConfig>(id);
    public static string[] GetCampaignStageIds() => GetIds<CampaignStageConfig>();
    public static ChannelConfig GetChannelConfig(string id) => Get<ChannelConfig>(id);
    public static EmojiConfig GetEmojiConfig(string id) => Get<EmojiConfig>(id);
    public static string[] GetEmojiIds() => GetIds<EmojiConfig>();
    public static EmojiPackConfig GetEmojiPackConfig(string id) => Get<EmojiPackConfig>(id);
    public static FAQConfig GetFAQConfig(string id) => Get<FAQConfig>(id);
    public static string[] GetFAQIds() => GetIds<FAQConfig>();
    public static GameSubModeConfig GetGameSubModeConfig(string id) => Get<GameSubModeConfig>(id);
    /// <summary>
    /// Returns the same list as GetGameModeIds above.
    /// </summary>
    public static string[] GetGameSubModeIds() => GetIds<GameSubModeConfig>();
    public static GuideConfig GetGuideConfig(string id) => Get<GuideConfig>(id);
    public static string[] GetGuideIds() => GetIds<GuideConfig>();
    public static GuideTaskConfig GetGuideTaskConfig(string id) => Get<GuideTaskConfig>(id);
    public static HomePageConfig GetHomePageConfig(string id) => Get<HomePageConfig>(id);
    public static string[] GetHomePageIds() => GetIds<HomePageConfig>();
    public static LanguageConfig GetLanguageConfig(string id) => Get<LanguageConfig>(id);
    public static string[] GetLanguageIds() => GetIds<LanguageConfig>();
    public static LevelConfig GetLevelConfig(string id) => Get<LevelConfig>(id);
    public static string[] GetLevelIds() => GetIds<LevelConfig>();
    public static MapConfig GetMapConfig(string id) => Get<MapConfig>(id);
    public static string[] GetMapIds() => GetIds<MapConfig>();
    public static MapMaterialConfig GetMapMaterialConfig(string id) => Get<MapMaterialConfig>(id);
    public static string[] GetMapMaterialIds() => GetIds<MapMaterialConfig>();
    public static MedalConfig GetMedalConfig(string id) => Get<MedalConfig>(id);
    public static string[] GetMedalIds() => GetIds<MedalConfig>();
    public static NewsConfig GetNewsConfig(string id) => Get<NewsConfig>(id);
    public static string[] GetNewsIds() => GetIds<NewsConfig>();
    public static PaintConfig GetPaintConfig(string id) => Get<PaintConfig>(id);
    public static string[] GetPaintIds() => GetIds<PaintConfig>();
    public static PowerUpGenConfig GetPowerUpGenConfig(string id) => Get<PowerUpGenConfig>(id);
    public static string[] GetPowerUpGenIds() => GetIds<PowerUpGenConfig>();
    public static PowerUpRandConfig GetPowerUpRandConfig(string id) => Get<PowerUpRandConfig>(id);
    public static string[] GetPowerUpRandIds() => GetIds<PowerUpRandConfig>();
    public static QuickChatConfig GetQuickChatConfig(string id) => Get<QuickChatConfig>(id);
    public static string[] GetQuickChatIds() => GetIds<QuickChatConfig>();
    public static RandItemConfig GetRandItemConfig(string id) => Get<RandItemConfig>(id);
    public static RankAwardConfig GetRankAwardConfig(string id) => Get<RankAwardConfig>(id);
    public static string[] GetRankAwardIds() => GetIds<RankAwardConfig>();
    public static ShopConfig GetShopConfig(string id) => Get<ShopConfig>(id);
    public static string[] GetShopIds() => GetIds<ShopConfig>();
    public static SkillConfig GetSkillConfig(string id) => Get<SkillConfig>(id);
    public static string[] GetSkillIds() => GetIds<SkillConfig>();
    public static TipsConfig GetTipsConfig(string id) => Get<TipsConfig>(id);
    public static string[] GetTipsIds() => GetIds<TipsConfig>();
    public static WingmanConfig GetWingmanConfig(string id) => Get<WingmanConfig>(id);
    public static string[] GetWingmanIds() => GetIds<WingmanConfig>();
}

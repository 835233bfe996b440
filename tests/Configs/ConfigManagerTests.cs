/*
 * Loads the repository's config tables into NFCElementManager and checks ConfigManager and
 * StringManager against their real rows: known ids give filled configs cached per id, ids the
 * tables lack give null, references between tables resolve, and texts come from the language
 * table. Every test calls LoadShippedTables before any lookup, and the asserts depend on the
 * shipped row contents, so editing a table can fail them.
 */
using System;
using System.IO;
using NFCoreEx;
using Protocols;
using Xunit;

namespace Tests
{
    public class ConfigManagerTests
    {
        // The shipped tables, read by path under Assets/ as GameMain's loader does.
        private static void LoadShippedTables()
        {
            // Climbs from the test binary's folder through its parents until one holds
            // Assets/Config/Classes.txt, so the tables are found wherever the tests are built.
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Assets", "Config", "Classes.txt")))
            {
                // At the filesystem root GetDirectoryName returns null and Path.Combine then
                // throws, so a tree without the tables fails here rather than looping.
                dir = Path.GetDirectoryName(dir);
            }
            string assets = Path.Combine(dir, "Assets");
            // Load is handed a reader that turns each requested path, relative to Assets, into
            // that file's whole text; the path arrives typed as object, hence the cast.
            NFCElementManager.Instance.Load(string.Empty, path => File.ReadAllText(Path.Combine(assets, (string)path)));
        }

        [Fact]
        public void ConfigsComeFromTheShippedTablesAndAnIdTheTableLacksGivesNull()
        {
            LoadShippedTables();

            Assert.Contains("TNT0003", ConfigManager.GetAircraftIds());
            AircraftConfig falcon = ConfigManager.GetAircraftConfig("TNT0003");
            Assert.Equal("Falcon", falcon.ShowName);
            Assert.Equal(1L, falcon.IsDefault);
            Assert.Equal("Wing1", falcon.WingmanID);
            // A second lookup returns the very same instance, so a change made to a config object
            // is seen by every later caller.
            Assert.Same(falcon, ConfigManager.GetAircraftConfig("TNT0003"));
            Assert.Equal(5000L, ConfigManager.GetSkillConfig("skill3").CD);

            // PlayerManager.GetAircraftParam and the other callers test for null.
            Assert.Null(ConfigManager.GetAircraftConfig("TNT9999"));
            Assert.Null(ConfigManager.GetAircraftAttrConfig("TNT0003_99"));
            Assert.Null(ConfigManager.GetSkillConfig(null));

            // PlayerPrefData compares an unset DefaultLanguage with string.Empty.
            ChannelConfig channel = ConfigManager.GetChannelConfig("bm");
            Assert.Equal("127.0.0.1", channel.Domain);
            // This unset cell reads as string.Empty, not null.
            Assert.Equal(string.Empty, channel.DefaultLanguage);

            Assert.Equal(100L, ConfigManager.GetConstConfig().MoveSyncInterval);
            Assert.Equal("Audio/Inside", ConfigManager.GetSoundConfig().Inside);
        }

        [Fact]
        public void SubModesAreKeyedByTheNameTheEnumPrints()
        {
            LoadShippedTables();

            // MultiplayerReadyPanel looks the team's mode up by GameSubMode.ToString().
            Assert.NotNull(ConfigManager.GetGameSubModeConfig(GameSubMode.CompetitionSeasonOne.ToString()));
            foreach (string id in ConfigManager.GetGameSubModeIds())
            {
                // Parsing then printing must give the id back; Enum.Parse throws on an id that
                // names no member, and it is case-sensitive here, so a differently cased id fails
                // too.
                Assert.Equal(id, ((GameSubMode)Enum.Parse(typeof(GameSubMode), id)).ToString());
            }
            // PVEGameModeManager compares CampaignConfig.SubMode with GameInfo.subMode.ToString().
            foreach (string id in ConfigManager.GetCampaignIds())
            {
                CampaignConfig campaign = ConfigManager.GetCampaignConfig(id);
                Assert.Equal(campaign.SubMode, ((GameSubMode)Enum.Parse(typeof(GameSubMode), campaign.SubMode)).ToString());
                Assert.NotNull(ConfigManager.GetGameSubModeConfig(campaign.SubMode));
            }
        }

        [Fact]
        public void TablesReferToRowsThatExist()
        {
            LoadShippedTables();

            foreach (string id in ConfigManager.GetAircraftIds())
            {
                AircraftConfig aircraft = ConfigManager.GetAircraftConfig(id);
                Assert.NotNull(ConfigManager.GetSkillConfig(aircraft.SkillIDRef));
                // A wingman may be left empty, but a set one must exist; the aircraft id is the
                // failure message.
                Assert.True(aircraft.WingmanID == string.Empty || ConfigManager.GetWingmanConfig(aircraft.WingmanID) != null, id);
                // Only these five level suffixes must exist for each aircraft; other levels go
                // unchecked.
                foreach (string level in new[] { "_0", "_1", "_3", "_Default", "_Max" })
                {
                    Assert.NotNull(ConfigManager.GetAircraftAttrConfig(id + level));
                }
            }
            foreach (string id in ConfigManager.GetCampaignIds())
            {
                CampaignConfig campaign = ConfigManager.GetCampaignConfig(id);
                Assert.NotNull(ConfigManager.GetMapConfig(campaign.Map));
                CampaignStageConfig stage = ConfigManager.GetCampaignStageConfig(campaign.Stage);
                // All seven slots of the campaign's stage must resolve to aircraft rows.
                foreach (string aircraft in new[] { stage.Aircraft1, stage.Aircraft2, stage.Aircraft3, stage.Aircraft4, stage.Aircraft5, stage.Aircraft6, stage.Aircraft7 })
                {
                    Assert.NotNull(ConfigManager.GetAircraftConfig(aircraft));
                }
                // Both lists are comma-separated; joining them with a comma and dropping empty
                // entries lets either be empty, so "a,b" and "" give a and b.
                foreach (string skill in (campaign.SelfSkills + "," + campaign.EnemySkills).Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    Assert.NotNull(ConfigManager.GetPowerUpRandConfig(skill));
                }
            }
            foreach (string id in ConfigManager.GetPowerUpRandIds())
            {
                // Every power-up's skill, and below every wingman's skill, must exist.
                Assert.NotNull(ConfigManager.GetSkillConfig(ConfigManager.GetPowerUpRandConfig(id).SkillID));
            }
            foreach (string id in ConfigManager.GetWingmanIds())
            {
                Assert.NotNull(ConfigManager.GetSkillConfig(ConfigManager.GetWingmanConfig(id).Skill));
            }
            // MainPanel reads the level number back from the id.
            foreach (string id in ConfigManager.GetLevelIds())
            {
                // The id minus the level prefix must be an integer, as the prefix followed by 12
                // gives 12; otherwise int.Parse throws and the test fails.
                int.Parse(id.Replace(GlobalVar.ConfigPre_Level, string.Empty));
            }
            Assert.NotNull(ConfigManager.GetChannelConfig("bm")); // GameMain.Channel
        }

        [Fact]
        public void TextsComeFromTheLanguageTableAndAMissingKeyReadsAsItself()
        {
            LoadShippedTables();
            // The language the game picks here (English system, no channel default).
            StringManager.Language = "en";

            Assert.Equal("OK", StringManager.GetString("ok"));
            Assert.Equal("Owned", StringManager.GetString(StringId.COMMON_OWNED));
            Assert.Equal("Could not reconnect. Please try again.", StringManager.GetString(996));
            // A key with no row comes back as the key itself, so a missing text shows its key
            // rather than nothing.
            Assert.Equal("NoSuchKey", StringManager.GetString("NoSuchKey"));
        }
    }
}

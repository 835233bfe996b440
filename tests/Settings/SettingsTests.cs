/*
 * Drives the booted game through its settings screens: Game.Start boots it, Game.Click and UIInput
 * act on objects found by hierarchy path, and RunUntil, asserted true, waits for a condition
 * across frames. The tests change settings and check the live effect, such as screen width, audio
 * volume and PlayerPrefData, and, where Start is called a second time inside the same Game, that
 * the values come back. The path constants spell out the prefab hierarchy, so renaming a prefab or
 * child breaks these lookups.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The settings from the login screen (InsideSettingPanel over SystemSettingPrefab), applied at once by
    // GameMain.ApplyUserSetting and kept by PlayerPrefData across a restart.
    [Collection("Engine")]
    public class SettingsTests
    {
        /// <summary>
        /// Paths end with a slash so child names can be appended; (Clone) is the suffix Unity gives
        /// an instantiated prefab.
        /// </summary>
        private const string Panel = "GameMain/ScreenCenter/InsideSettingPanel(Clone)/";
        private const string Content = Panel + "AllContent/SystemSettingPrefab(Clone)/";
        private const string Layout = "GameMain/ScreenCenter/SetControlBtnPanel(Clone)/";

        private static void OpenSettings(Game game)
        {
            Assert.True(Game.Click("GameMain/bottomUI/LoginPanel(Clone)/#73926"));
            // The settings prefab can appear on a later frame, so the test waits for it before
            // touching anything inside.
            Assert.True(game.RunUntil(() => Game.Shown<SystemSettingPrefab>()));
            // The language list comes up with the panel; a touch on it closes it.
            Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/LanguagePanel") != null));
            Assert.True(Game.Click("GameMain/ScreenCenter/LanguagePanel"));
        }

        // GameMain's music source: the one that ignores the listener volume.
        private static AudioSource Music() => System.Array.Find(GameMain.Instance.GetComponents<AudioSource>(), a => a.ignoreListenerVolume);

        /// <summary>
        /// GameObject.Find returns null for a missing or inactive object, so this throws if the
        /// toggle is not on screen.
        /// </summary>
        private static bool On(string path) => GameObject.Find(path).GetComponent<Toggle>().isOn;

        [Fact]
        public void SettingsFromTheLoginScreenAreAppliedAndKeptAcrossARestart()
        {
            // Start can be called again inside one Game to restart it; what was saved before
            // survives into the next run.
            using (var game = new Game())
            {
                game.Start();
                OpenSettings(game);
                Assert.True(Game.Click(Content + "SystemObj/Toggle_resolution2"));
                Assert.True(Game.Click(Content + "SystemObj/Toggle_quality2"));
                // Sliders take 0 to 100: 30 gives a music volume of 0.3 and 20 a listener volume
                // of 0.2, shown as 20%.
                Assert.True(UIInput.SetValue(Content + "SystemObj/Slider_backgroundVolume", 30));
                Assert.True(UIInput.SetValue(Content + "SystemObj/Slider_sundryVolume", 20));
                Assert.Equal(853, Screen.width);
                Assert.Equal(0.3f, Music().volume, 3);
                Assert.Equal(0.2f, AudioListener.volume, 3);
                Assert.Equal("20%", GameObject.Find(Content + "SystemObj/Text_sundryVolumeTxt").GetComponent<Text>().text);
                // Control options sit on another tab, so ControlLabel must be clicked before any
                // ControlObj path can be found.
                Assert.True(Game.Click(Panel + "AllContent/ControlLabel"));
                Assert.True(Game.Click(Content + "ControlObj/Toggle_control1"));
                Assert.Equal(1, PlayerPrefData.ControlMode);
                Assert.True(Game.Click(Panel + "AllContent/CloseBtn"));
                Assert.False(Game.Shown<SystemSettingPrefab>());

                // The second Start re-applies width and music volume from saved settings before
                // the panel is opened again.
                game.Start();
                Assert.Equal(853, Screen.width);
                Assert.Equal(0.3f, Music().volume, 3);
                OpenSettings(game);
                // The toggles and slider come back in the state chosen before the restart;
                // quality2 is QualityLevel.Simple.
                Assert.True(On(Content + "SystemObj/Toggle_quality2") && On(Content + "SystemObj/Toggle_resolution2"));
                Assert.Equal(QualityLevel.Simple, PlayerPrefData.Quality);
                Assert.Equal(20f, GameObject.Find(Content + "SystemObj/Slider_sundryVolume").GetComponent<Slider>().value);
                Assert.True(Game.Click(Panel + "AllContent/ControlLabel"));
                // Only the chosen control toggle is on; control3 stays off.
                Assert.True(On(Content + "ControlObj/Toggle_control1") && !On(Content + "ControlObj/Toggle_control3"));
            }
        }

        // An on/off setting is a pair of buttons: the one shown flips the value and hands over to the other. The avoid
        // modes' labels follow the control mode (touch buttons 0-1, sticks 2-3).
        [Fact]
        public void OnOffPairsFlipAndTheAvoidLabelsFollowTheControlMode()
        {
            using (var game = new Game())
            {
                game.Start();
                OpenSettings(game);
                Assert.True(Game.Click(Panel + "AllContent/ControlLabel"));
                // Each button of the gravity pair writes one value and is no longer found after
                // its click: _0 sets 1, then _1 sets 0 back.
                Assert.True(Game.Click(Content + "ControlObj/Button_gravity_0"));
                Assert.Equal(1, PlayerPrefData.Gravity);
                Assert.Null(GameObject.Find(Content + "ControlObj/Button_gravity_0"));
                Assert.True(Game.Click(Content + "ControlObj/Button_gravity_1"));
                Assert.Equal(0, PlayerPrefData.Gravity);
                Assert.True(Game.Click(Content + "ControlObj/Toggle_control0"));
                Assert.True(Game.Click(Panel + "AllContent/SystemLabel"));
                Text avoid = GameObject.Find(Content + "SeniorObj/Toggle_avoid1/Text_name").GetComponent<Text>();
                Assert.Equal("Auto dodge", avoid.text);
                // The avoid label found on the system page is checked again after the tab switch,
                // so it is updated in place, not rebuilt.
                Assert.True(Game.Click(Panel + "AllContent/ControlLabel"));
                Assert.True(Game.Click(Content + "ControlObj/Toggle_control3"));
                Assert.Equal("Chase view", avoid.text);
            }
        }

        // The hub's settings (TitlePanel's button opens them as here, the hub not being reached yet): the system page
        // first, the tabs switch the pages.
        [Fact]
        public void TheHubSettingsOpenOnTheSystemPageAndTheTabsSwitchPages()
        {
            using (var game = new Game())
            {
                game.Start();
                // The hub panel is opened directly and sits under bottomUI rather than
                // ScreenCenter.
                UIManager.ShowUI(UIInfo.ExternalSettingPanel);
                string hub = "GameMain/bottomUI/ExternalSettingPanel(Clone)/";
                Assert.True(game.RunUntil(() => GameObject.Find(hub + "Panel/PanelContent/SystemSettingPrefab(Clone)/SystemObj") != null));
                Assert.True(Game.Click(hub + "TogGroup/Tog2"));
                Assert.NotNull(GameObject.Find(hub + "Panel/PanelContent/SystemSettingPrefab(Clone)/SeniorObj"));
                // Only one page is active at a time: SystemObj can no longer be found once
                // SeniorObj shows.
                Assert.Null(GameObject.Find(hub + "Panel/PanelContent/SystemSettingPrefab(Clone)/SystemObj"));
                // The chosen tab takes no more touches, so one tab stays chosen.
                Assert.False(GameObject.Find(hub + "TogGroup/Tog2").GetComponent<Toggle>().interactable);
            }
        }

        // The button layout editor of the chosen control mode: a moved button is kept by save, across a restart, and
        // reset puts the mode's standard layout back.
        [Fact]
        public void TheButtonLayoutIsMovedSavedAndReset()
        {
            using (var game = new Game())
            {
                game.Start();
                OpenSettings(game);
                Assert.True(Game.Click(Panel + "AllContent/ControlLabel"));
                Assert.True(Game.Click(Content + "ControlObj/Toggle_control2"));
                Assert.True(Game.Click(Content + "ControlObj/Button_controlClose"));
                Assert.True(game.RunUntil(() => GameObject.Find(Layout + "leftcontrol/CurCenter") != null));
                // The layout for control mode 2 has no SpeedUp1 button.
                Assert.Null(GameObject.Find(Layout + "SpeedUp1"));
                // The standard position is kept to compare with after reset.
                Vector3 standard = GameObject.Find(Layout + "leftcontrol/CurCenter").transform.position;
                // The rocker is dragged to screen point (400, 300); its z stays at the standard
                // value.
                Assert.True(UIInput.Drag(Layout + "leftcontrol/CurCenter", new Vector2(400, 300), () => { }));
                // enter1 saves the layout, storing the new position as Utility.Vector3ToString
                // text in LeftControlRockerPos.
                Assert.True(Game.Click(Layout + "panel/enter1"));
                Assert.Equal(Utility.Vector3ToString(new Vector3(400, 300, standard.z)), PlayerPrefData.LeftControlRockerPos);

                game.Start();
                OpenSettings(game);
                Assert.True(Game.Click(Panel + "AllContent/ControlLabel"));
                // No control toggle is clicked this time, so the editor opens for the mode saved
                // before the restart, with the rocker where it was saved.
                Assert.True(Game.Click(Content + "ControlObj/Button_controlClose"));
                Assert.True(game.RunUntil(() => GameObject.Find(Layout + "leftcontrol/CurCenter") != null));
                Transform rocker = GameObject.Find(Layout + "leftcontrol/CurCenter").transform;
                Assert.Equal(new Vector3(400, 300, standard.z), rocker.position);
                Assert.True(Game.Click(Layout + "panel/reset"));
                // Reset moves the rocker back to the position captured before the drag.
                Assert.Equal(standard, rocker.position);
                // Reset alone is not saved.
                Assert.Equal(Utility.Vector3ToString(new Vector3(400, 300, standard.z)), PlayerPrefData.LeftControlRockerPos);
            }
        }

        // A language picked on the login screen is saved and the login scene comes again in it: the texts change.
        [Fact]
        public void ALanguagePickedOnTheLoginScreenReloadsItInThatLanguage()
        {
            using (var game = new Game())
            {
                // The language is written to PlayerPrefs under Language before Start, so the game
                // starts in cn.
                PlayerPrefs.SetString("Language", "cn");
                PlayerPrefs.Save();
                game.Start();
                OpenSettings(game);
                // Button_start shows the current language's name, and the quality labels also come
                // from that language.
                Assert.Equal("简体中文", GameObject.Find(Content + "SystemObj/Button_start/Text").GetComponent<Text>().text);
                Assert.Equal("低", GameObject.Find(Content + "SystemObj/Toggle_quality0/Text_name").GetComponent<Text>().text);
                Assert.True(Game.Click(Content + "SystemObj/Button_start"));
                string list = "GameMain/ScreenCenter/LanguagePanel/Viewport/Content/";
                // The list's first item is English; the item addressed as [1] is the language
                // already chosen.
                Assert.Equal("English", GameObject.Find(list + "LanguageSelectedItem(Clone)/Text").GetComponent<Text>().text);
                // The language already chosen only closes the list.
                Assert.True(Game.Click(list + "LanguageSelectedItem(Clone)[1]/Text"));
                Assert.Null(GameObject.Find("GameMain/ScreenCenter/LanguagePanel"));
                Assert.Equal("cn", PlayerPrefData.Language);

                Assert.True(Game.Click(Content + "SystemObj/Button_start"));
                // Picking a different language saves it at once, then the settings close and the
                // login panel comes back, which the test waits for.
                Assert.True(Game.Click(list + "LanguageSelectedItem(Clone)/Text"));
                Assert.Equal("en", PlayerPrefData.Language);
                Assert.True(game.RunUntil(() => !Game.Shown<SystemSettingPrefab>() && Game.Shown<LoginPanel>()));
                OpenSettings(game);
                Assert.Equal("English", GameObject.Find(Content + "SystemObj/Button_start/Text").GetComponent<Text>().text);
                Assert.Equal("Low", GameObject.Find(Content + "SystemObj/Toggle_quality0/Text_name").GetComponent<Text>().text);
            }
        }
    }
}

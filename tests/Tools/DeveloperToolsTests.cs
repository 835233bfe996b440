/*
 * Checks the debug menu under GameMain/DebugMgr. The menu logs scene start-up, builds its
 * dropdowns only after ShowBtn opens it, and writes the chosen server and map into PlayerPrefData.
 * On the same running game, F1 forces touch input and F6 starts the test battle on the chosen map,
 * which ties the dropdown step to the hotkey step. A second test shows that a Debug pref of "off"
 * keeps the menu from being created at all.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The debug menu on GameMain (log console, server and map pickers) and the code's hotkeys.
    [Collection("Engine")]
    public class DeveloperToolsTests
    {
        private const string Debug = "GameMain/DebugMgr/";

        [Fact]
        public void TheDebugMenuPicksAServerAndAMapAndF6StartsThePveTestOnThatMap()
        {
            using (var game = new Game())
            {
                game.Start();
                Assert.Contains("InitScene Login finished", GameObject.Find(Debug + "ErrorPanel").GetComponent<Text>().text);
                // Before ShowBtn is clicked the map dropdown does not exist yet.
                Assert.Null(GameObject.Find(Debug + "mapDropdown"));
                Assert.True(Game.Click(Debug + "ShowBtn"));
                Dropdown maps = GameObject.Find(Debug + "mapDropdown").GetComponent<Dropdown>();
                // Only the first two options are compared, so more maps can follow without
                // breaking the test.
                Assert.Equal(new[] { "Map1001", "Map1002" }, maps.options.ConvertAll(o => o.text).GetRange(0, 2));
                // The address is only kept for the next login; nothing connects to it here.
                Assert.True(UIInput.SetValue(Debug + "serverIPDropdown", 1));
                Assert.Equal("http://203.0.113.20:8021", PlayerPrefData.Ip);
                // Choosing index 1 stores "Map1002", the map F6 uses further down.
                Assert.True(UIInput.SetValue(Debug + "mapDropdown", 1));
                Assert.Equal("Map1002", PlayerPrefData.MapID);

                global::Player.Press(KeyCode.F1, 0f);
                // F1 switches the event system's touch module to forced-active.
                Assert.True(GameObject.Find("EventSystem").GetComponent<TouchInputModule>().forceModuleActive);
                global::Player.Press(KeyCode.F6, 0f);
                MySceneManager scenes = SingletonTemplate<MySceneManager>.Instance;
                // F6 puts the scene manager into its test mode with a fixed campaign config and
                // the map picked above.
                Assert.True(scenes.Test);
                Assert.Equal("10011", scenes.m_campaignConfig.ID);
                Assert.Equal("Map1002", scenes.mapID);
                // The battle scene comes with its camera's frame statistics running (Debug is not "1").
                Assert.True(game.RunUntil(() => SceneManager.GetActiveScene().name == "Battle" && Camera.main != null));
                Assert.True(Camera.main.GetComponent<ShowFPS>().enabled);
            }
        }

        [Fact]
        public void TheDebugMenuIsHiddenWhenThePrefsSayOff()
        {
            using (var game = new Game())
            {
                // The pref is written and saved before Start, so it is already in place when the
                // game starts up.
                PlayerPrefs.SetString("Debug", "off");
                PlayerPrefs.Save();
                game.Start();
                Assert.Null(GameObject.Find("GameMain/DebugMgr"));
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Outside the login screen: the settings from a battle's pause menu and the language switch from the hub,
    // which asks first (ChoosePopup), then saves the language and goes back to the login screen in it.
    [Collection("Engine")]
    public class PauseSettingsTests
    {
        private const string Inside = "GameMain/ScreenCenter/InsideSettingPanel(Clone)/";
        private const string External = "GameMain/bottomUI/ExternalSettingPanel(Clone)/";
        private const string Sys = "SystemSettingPrefab(Clone)/SystemObj/";

        // The tutorial battle, paused, its settings opened from the pause menu: the battle stays paused under them,
        // the language is not picked in a battle, and closing them brings the pause menu back.
        [Fact]
        public void TheSettingsOpenFromThePauseMenuOverThePausedBattle()
        {
            using (var game = new Game())
            {
                game.Start();
                UIInput.SetToggle(Hub.Login + "#73378/#73416/#73454", true);
                Game.Click(Hub.Login + "#73354");
                Assert.True(global::Player.RunUntil(() => Singleton<PlayerManager>.Instance.IsConnected(), 20, true));
                SingletonTemplate<MySceneManager>.Instance.StartGuidance();
                Assert.True(game.RunUntil(() => Game.Shown<BattleUI>(), 60));
                Assert.True(Game.Click("GameMain/bottomUI/BattlePanel(Clone)/PauseBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<GamePause>()));
                Assert.True(Game.Click("GameMain/ScreenCenter/GamePause(Clone)/#59182/#59246"));
                Assert.True(game.RunUntil(() => Game.Shown<SystemSettingPrefab>()));
                Assert.False(Game.Shown<GamePause>());
                Assert.Equal(0f, Time.timeScale);
                Assert.True(game.RunUntil(() => !GameObject.Find(Inside + "AllContent/" + Sys + "Button_start").GetComponent<Button>().interactable));
                Assert.True(UIInput.SetValue(Inside + "AllContent/" + Sys + "Slider_sundryVolume", 40));
                Assert.Equal(0.4f, AudioListener.volume, 3);
                Assert.True(Game.Click(Inside + "AllContent/CloseBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<GamePause>()));
                Assert.Equal(0f, Time.timeScale);
            }
        }

        // From the hub: a new language asks first; no keeps it, yes reloads the login screen in the new one (the
        // popup's yes is the button named BtnCancel).
        [Fact]
        public void ALanguagePickedInTheHubAsksThenReturnsToTheLoginScreenInIt()
        {
            using (var game = new Game())
            {
                Hub.Enter(game);
                Assert.True(Game.Click(Hub.Title + "Edge/BtnGrid/SettingBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<SystemSettingPrefab>()));
                // The language list comes up with the panel (moved to the screen centre); a touch closes it.
                Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/LanguagePanel") != null));
                Assert.True(Game.Click("GameMain/ScreenCenter/LanguagePanel"));
                string list = "GameMain/ScreenCenter/LanguagePanel/Viewport/Content/";
                Assert.True(Game.Click(External + "Panel/PanelContent/" + Sys + "Button_start"));
                Assert.True(Game.Click(list + "LanguageSelectedItem(Clone)[1]/Text"));
                Assert.True(game.RunUntil(() => Game.Shown<ChoosePopup>()));
                Assert.True(Game.Click("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnConfirm"));
                Assert.Equal("en", PlayerPrefData.Language);
                Assert.Equal(SceneType.Main, SingletonTemplate<MySceneManager>.Instance.m_currentSceneType);

                Assert.True(Game.Click(list + "LanguageSelectedItem(Clone)[1]/Text"));
                Assert.True(game.RunUntil(() => Game.Shown<ChoosePopup>()));
                Assert.True(Game.Click("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnCancel"));
                Assert.Equal("cn", PlayerPrefData.Language);
                Assert.True(game.RunUntil(() => SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Login && Game.Shown<LoginPanel>(), 30));
                Assert.True(Game.Click("GameMain/bottomUI/LoginPanel(Clone)/#73926"));
                Assert.True(game.RunUntil(() => Game.Shown<SystemSettingPrefab>()));
                Assert.Equal("简体中文", GameObject.Find(Inside + "AllContent/" + Sys + "Button_start/Text").GetComponent<Text>().text);
            }
        }
    }
}

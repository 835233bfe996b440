using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class TutorialTests
    {
        private const string Agree = "GameMain/bottomUI/LoginPanel(Clone)/#73204/#73378/#73416/#73454";
        private const string Guest = "GameMain/bottomUI/LoginPanel(Clone)/#73204/#73354";
        private const string Role = "GameMain/ScreenCenter/CreatRolePanel(Clone)/";

        private static void GuestLogin()
        {
            UIInput.SetToggle(Agree, true);
            Game.Click(Guest);
            Assert.True(global::Player.RunUntil(() => Singleton<PlayerManager>.Instance.IsConnected(), 20, true));
        }

        // J39/J41: a new guest's pilot creation starts the tutorial; its first step ends as the aircraft takes off and
        // the steering step shows its hint (the rings it waits for are met by a collision: the stand-in engine has no
        // physics, so the tutorial stops there). The pause button pauses it; leaving it from the pause menu reports it
        // done (ReqAckGuidance) and loads the hub.
        [Fact]
        public void LeavingTheTutorialFromThePauseMenuMarksItDone()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestLogin();
                Assert.True(game.RunUntil(() => Game.Shown<CreatRolePanel>(), 300));
                Assert.True(Game.Click(Role + "NormalInfoTrans/StartGameBtn"));
                Assert.True(UIInput.Type(Role + "CreatRoleTrans/InputFieldBG/NameInputField", "Ace"));
                Assert.True(Game.Click(Role + "CreatRoleTrans/SubmitBtn"));
                Assert.True(Game.Click(Role + "NormalInfoTrans/RoleInfoBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<BattleUI>(), 300));
                BattleGuidance guidance = Aircraft.Self.GetComponent<BattleGuidance>();
                Assert.True(game.RunUntil(() => guidance.currentTaskIdIndex == TaskID.GuideControl, 30));
                Assert.True(GameObject.Find("GameMain/bottomUI/BattlePanel(Clone)/BtnSkip") != null);

                Assert.True(Game.Click("GameMain/bottomUI/BattlePanel(Clone)/PauseBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<GamePause>()));
                Assert.Equal(0f, Time.timeScale);
                Assert.True(Game.Click("GameMain/ScreenCenter/GamePause(Clone)/#59182/#59270"));
                Assert.True(game.RunUntil(() => SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Main));
                Assert.True(game.RunUntil(() => (Singleton<PlayerManager>.Instance.PlayerData.flags & (long)Protocols.PlayerState.Guided) != 0));
            }
        }
    }
}

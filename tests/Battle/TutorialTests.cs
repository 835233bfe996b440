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

        private const string Touch = "GameMain/bottomUI/BattlePanel(Clone)/TouchControl";

        // A new guest names its pilot, which starts the tutorial; its first step ends as the aircraft takes off.
        private static BattleGuidance ToTutorial(Game game)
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
            return guidance;
        }

        // A finger slid on the touch area, held still for the frames after the press and after the slide.
        private static void Slide(float x, int frames)
        {
            Assert.True(UIInput.Drag(Touch, new Vector2(x, 0f), () => EngineLoop.Run(frames * global::Player.Step, global::Player.Step)));
        }

        // The sight swept off the target and back locks it anew.
        private static void Sweep()
        {
            Slide(-300f, 15);
            Slide(300f, 15);
        }

        private static void Press(Game game, KeyCode key)
        {
            Input.SetKey(key, true);
            game.RunUntil(() => false, 0.1f);
            Input.SetKey(key, false);
        }

        // The tutorial flown through its steps as they ask: a slide straightens the aircraft off the take-off, so
        // it flies through the steering ring; a speed-up touch, the pick-up flown through, the burn key, the second
        // pick-up; a sweep of the sight locks a computer plane and the battle stops until the fire key, whose missile
        // kills it; the roll key dodges the computer plane's missile while the battle stops for it; then the finish. The
        // end panel's button (after its text shows) reports the tutorial done and opens the hub.
        [Fact]
        public void TheTutorialIsFlownThroughItsStepsToTheHub()
        {
            using (var game = new Game())
            {
                BattleGuidance guidance = ToTutorial(game);
                Slide(-25f, 1);
                var done = new System.Collections.Generic.List<TaskID>();
                guidance.onTaskDone.AddListener(done.Add);
                Assert.True(game.RunUntil(() =>
                {
                    bool stopped = Time.timeScale == 0f;
                    switch (guidance.currentTaskIdIndex)
                    {
                        case TaskID.GuideSpeedUP:
                            Game.Click(Touch + "/Control_Recommend/SpeedUp");
                            break;
                        case TaskID.GuideBurnSkill:
                            Press(game, KeyCode.A);
                            break;
                        case TaskID.GuideMissileAimAt:
                            if (stopped)
                                Press(game, KeyCode.Q);
                            else if (!guidance.suspend && Time.frameCount % 90 == 0)
                                Sweep();
                            break;
                        case TaskID.GuideMissileAtk:
                            // A missile that missed leaves the step until the next pick-up's missile, fired once the
                            // sight holds the target.
                            if (Aircraft.Self.LeftSkillSlot.AimLocked)
                                Press(game, KeyCode.Q);
                            else if (Aircraft.Self.HaveSkill("Cole_5") && Time.frameCount % 90 == 0)
                                Sweep();
                            break;
                        case TaskID.GuideElude:
                            if (stopped)
                                Press(game, KeyCode.R);
                            break;
                    }
                    return Game.Shown<GuidanceOverPanel>();
                }, 400), "stopped at " + guidance.currentTaskIdIndex);
                Assert.Equal(new[] { TaskID.GuideControl, TaskID.GuideSpeedUP, TaskID.GuideGetSkill, TaskID.GuideBurnSkill,
                    TaskID.GuideGetMissileSkill, TaskID.GuideMissileAimAt, TaskID.GuideMissileAtk, TaskID.GuideElude, TaskID.GuideEnd }, done);

                string over = "GameMain/bottomUI/GuidanceOverPanel(Clone)/";
                Assert.True(game.RunUntil(() => GameObject.Find(over + "Text") != null, 2));
                Assert.True(Game.Click(over + "GotoMain"));
                Assert.True(game.RunUntil(() => SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Main));
                Assert.True(game.RunUntil(() => (Singleton<PlayerManager>.Instance.PlayerData.flags & (long)Protocols.PlayerState.Guided) != 0));
            }
        }

        // The skip button of the steering step ends the tutorial on its end panel, which takes no touch until its
        // text shows a second later; a touch then reports the tutorial done and opens the hub.
        [Fact]
        public void TheSkipButtonEndsTheTutorialOnItsEndPanel()
        {
            using (var game = new Game())
            {
                ToTutorial(game);
                Assert.True(Game.Click("GameMain/bottomUI/BattlePanel(Clone)/BtnSkip"));
                string over = "GameMain/bottomUI/GuidanceOverPanel(Clone)";
                Assert.True(game.RunUntil(() => GameObject.Find(over) != null));
                Assert.True(Game.Click(over));
                game.RunUntil(() => false, 0.5f);
                Assert.Equal(SceneType.Battle, SingletonTemplate<MySceneManager>.Instance.m_currentSceneType);
                Assert.True(game.RunUntil(() => GameObject.Find(over + "/Text") != null, 2));
                Assert.True(Game.Click(over));
                Assert.True(game.RunUntil(() => SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Main));
                Assert.True(game.RunUntil(() => (Singleton<PlayerManager>.Instance.PlayerData.flags & (long)Protocols.PlayerState.Guided) != 0));
            }
        }

        // The steering step shows the skip button; the pause button pauses the tutorial; leaving it from the
        // pause menu reports it done (ReqAckGuidance) and loads the hub.
        [Fact]
        public void LeavingTheTutorialFromThePauseMenuMarksItDone()
        {
            using (var game = new Game())
            {
                ToTutorial(game);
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

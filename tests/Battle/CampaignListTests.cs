using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class CampaignListTests
    {
        private const string List = "GameMain/bottomUI/PersonalGamePanel(Clone)/";
        private const string Levels = List + "AllGameLevelPanel/Viewport/Content/LevelBgPrefab(Clone)";
        private const string Stages = List + "0/LittleTogPrefab(Clone)";
        private const string Pause = "GameMain/ScreenCenter/GamePause(Clone)/#59182/";

        // The battle's HUD up and its loading screen gone, as a player first reaches the pause button.
        private static bool Flying()
        {
            return Game.Shown<BattleUI>() && !Game.Shown<LoadingPanelForPve>();
        }

        private static bool Open(int level)
        {
            return GameObject.Find(List + "AllGameLevelPanel/Viewport/Content").transform.GetChild(level).GetComponent<Button>().interactable;
        }

        // The hub's campaign tile opens the stage list; a stage's first level is open, the next one locked until
        // the one before has a star, a stage locked until the stars reach its StarNeeded. A level opens the ready panel,
        // whose start sends ReqSingleGameStart and flies the stage; the pause menu pauses and continues it, restarts it
        // (ReqSingleGameStart again, the battle loaded anew) and leaves it (the quit sent; the hub opens on the stage's
        // ready panel, to fly it again).
        [Fact]
        public void AStageFromTheListIsFlownPausedRestartedAndLeft()
        {
            using (var game = new Game())
            {
                StandInServer.Player pilot = Hub.Enter(game);
                Assert.True(Game.Click(Hub.Main + "AircraftBg"));
                Assert.True(game.RunUntil(() => Game.Shown<PersonalGamePanel>()));
                Assert.True(Open(0));
                Assert.False(Open(1));
                Assert.True(UIInput.SetToggle(Stages + "[2]", true));
                Assert.False(Open(0));
                Assert.Equal("0/3", GameObject.Find(List + "AllGameLevelPanel/AimArea/AllStarText").GetComponent<Text>().text);

                Assert.True(UIInput.SetToggle(Stages + "[1]", true));
                Assert.True(Game.Click(Levels + "[0]"));
                Assert.True(game.RunUntil(() => Game.Shown<PersonalReadyPanel>()));
                Assert.True(Game.Click("GameMain/bottomUI/PersonalReadyPanel(Clone)/Red_Top/Button_Start"));
                Assert.True(game.RunUntil(Flying, 60));
                Assert.Equal("2001", pilot.Campaign);

                Assert.True(Game.Click("GameMain/bottomUI/BattlePanel(Clone)/PauseBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<GamePause>()));
                Assert.Equal(0f, Time.timeScale);
                Assert.True(Game.Click(Pause + "#59220"));
                Assert.True(game.RunUntil(() => !Game.Shown<GamePause>()));
                Assert.Equal(1f, Time.timeScale);

                BattleUI flown = Object.FindObjectOfType<BattleUI>();
                lock (game.Server.Lock)
                {
                    pilot.Campaign = null;
                }
                Assert.True(Game.Click("GameMain/bottomUI/BattlePanel(Clone)/PauseBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<GamePause>()));
                // The restart (the answer's scene load) runs the old battle's scripts no more once it has begun.
                var thrown = new System.Collections.Generic.List<string>();
                Application.LogCallback hear = (message, stack, type) => { if (type == LogType.Exception) thrown.Add(message); };
                Application.logMessageReceived += hear;
                Assert.True(Game.Click(Pause + "#59196"));
                Assert.True(game.RunUntil(() => pilot.Campaign == "2001" && !flown && Flying(), 60));
                Application.logMessageReceived -= hear;
                Assert.Empty(thrown);
                Assert.Equal(1f, Time.timeScale);

                Assert.True(Game.Click("GameMain/bottomUI/BattlePanel(Clone)/PauseBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<GamePause>()));
                Assert.True(Game.Click(Pause + "#59270"));
                Assert.True(game.RunUntil(() => Game.Shown<PersonalReadyPanel>() && pilot.Campaign == null, 60));
                Assert.Equal(Protocols.PlayerState.Online, pilot.Info.state);
            }
        }

        // Stars open the way: the list opens on the stage the stars have reached (all the stars at its StarNeeded),
        // its level open; a stage's next level opens once the one before has a star (the stage's stars shown against
        // five a level).
        [Fact]
        public void StarsOpenTheNextLevelAndTheNextStage()
        {
            using (var game = new Game())
            {
                Hub.SetUp = player => player.Items.campaign_list.Add(new Protocols.CampaignData { id = "2001", basic_stars = 3 });
                Hub.Enter(game);
                Assert.True(Game.Click(Hub.Main + "AircraftBg"));
                Assert.True(game.RunUntil(() => Game.Shown<PersonalGamePanel>()));
                Assert.Equal(1, GameObject.Find(List + "AllGameLevelPanel/Viewport/Content").transform.childCount);
                Assert.True(Open(0));
                Assert.True(UIInput.SetToggle(Stages + "[1]", true));
                Assert.True(Open(0));
                Assert.True(Open(1));
                Assert.Equal("3/10", GameObject.Find(List + "AllGameLevelPanel/AimArea/AllStarText").GetComponent<Text>().text);
            }
        }
    }
}

using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // J42: the team room (MultiplayerReadyPanel) and matching, from the hub of a returning guest.
    [Collection("Engine")]
    public class TeamRoomTests
    {
        private const string Login = "GameMain/bottomUI/LoginPanel(Clone)/#73204/";
        private const string Room = "GameMain/bottomUI/MultiplayerReadyPanel(Clone)/";
        private const string Start = Room + "ReadyPanel/QuitButton";
        private const string Cancel = "GameMain/ScreenCenter/BattlePanel/MatchButton";

        // A returning guest logs in (agreement ticked, guest button), reaches the hub and opens a team room.
        private static MultiplayerReadyPanel ToRoom(Game game, int scoredRoundsUsed = 0)
        {
            PlayerPrefs.SetString("GuestAccount", game.Server.AddGuest("Ace", scoredRoundsUsed));
            PlayerPrefs.Save();
            game.Start();
            UIInput.SetToggle(Login + "#73378/#73416/#73454", true);
            Assert.True(Game.Click(Login + "#73354"));
            Assert.True(game.RunUntil(() => Game.Shown<MainPanel>()), "the hub is not shown");
            Assert.True(Game.Click("GameMain/bottomUI/MainPanel(Clone)/AircraftBg/Bg2/Plane"));
            Assert.True(game.RunUntil(() => Game.Shown<MultiplayerReadyPanel>()), "the team room is not shown");
            return Object.FindObjectOfType<MultiplayerReadyPanel>();
        }

        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        [Fact]
        public void TheOwnerCreatesATeamStartsMatchingCancelsAndLeaves()
        {
            using (var game = new Game())
            {
                game.Server.MatchSeconds = 60;
                ToRoom(game);
                string slot = Room + "PlayerList/TeamList/Team_ItemBG_0/";
                Assert.Equal("Ace", Text(slot + "PlayerItem/Ship/Name"));
                Assert.NotNull(GameObject.Find(Room + "PlayerList/TeamList/Team_ItemBG_1/InviteButton"));
                Assert.Contains(">0/" + ConfigManager.GetConstConfig().FightsOfTodayAward + "<", Text(Start + "/ScoreRoundText"));

                // Start: the server answers the team; the matching panel counts the wait, cancel shows after 10 s.
                Assert.True(Game.Click(Start));
                Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/BattlePanel") != null));
                Assert.Null(GameObject.Find(Start));
                Assert.True(game.RunUntil(() => GameObject.Find(Cancel) != null, 15f));
                Assert.Equal("00:10", Text("GameMain/ScreenCenter/BattlePanel/TimeText").Substring(0, 5));
                Assert.True(Game.Click(Cancel));
                Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/BattlePanel") == null));
                Assert.NotNull(GameObject.Find(Start));

                // Leave through the title bar's back button: alone in the team, the room closes at once.
                Assert.True(Game.Click("GameMain/bottomUI/TitlePanel(Clone)/Image/BtnGroup/BacaBtn/MaskBtn"));
                Assert.True(game.RunUntil(() => !Game.Shown<MultiplayerReadyPanel>() && Game.Shown<MainPanel>()));
            }
        }

        // The day's scored rounds are all used (NtfScoreList, PVP total): the first start only shows the code's
        // popup and sends no match; the flag is then cleared, so the next start matches (unscored).
        [Fact]
        public void WithNoScoredRoundsLeftTheFirstStartOnlyWarns()
        {
            using (var game = new Game())
            {
                int limit = (int)ConfigManager.GetConstConfig().FightsOfTodayAward;
                game.Server.MatchSeconds = 60;
                ToRoom(game, limit);
                Assert.Equal(StringManager.GetString("score_round_full"), Text(Start + "/ScoreRoundText"));
                Assert.True(Game.Click(Start));
                Assert.True(game.RunUntil(() => Game.Shown<ErrorPopup>()));
                game.RunUntil(() => false, 1f);
                Assert.Null(GameObject.Find("GameMain/ScreenCenter/BattlePanel"));
                Assert.True(Game.Click(Start));
                Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/BattlePanel") != null));
            }
        }
    }
}

using System.Linq;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // From the hub: the profile's score trend (BrokenLinePopup) and another player's profile (ReqPlayerInfo).
    [Collection("Engine")]
    public class ProfileTests
    {
        private const string Profile = "GameMain/bottomUI/UserInfoPanel(Clone)/";

        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        // The survival record's season button charts the history and the current score against the rank tiers
        // (RankAwardConfig); a point pressed shows its own score and rank.
        [Fact]
        public void TheSurvivalSeasonTrendChartsTheHistoryAndAPointShowsItsScore()
        {
            using (var game = new Game())
            {
                Hub.SetUp = p =>
                {
                    ScoreData season = p.Items.score_list.First(s => s.sub_mode == GameSubMode.Survival && s.score_cycle == ScoreCycle.Season);
                    season.score = 1200;
                    season.rating = 500;
                    season.history.Add(new ScoreHistory { time = "40", score = 800, rating = 3000 });
                    season.history.Add(new ScoreHistory { time = "41", score = 1000, rating = 1500 });
                };
                Hub.Enter(game);
                Assert.True(Game.Click(Hub.Main + "Title/HeadIcon/Plane"));
                Assert.True(game.RunUntil(() => Game.Shown<UserInfoPanel>()));
                Assert.True(UIInput.SetToggle(Profile + "Summary/Toggle_GameRecord", true));
                Assert.True(UIInput.SetToggle(Profile + "Detail/Record/ToggleGroup/toggle_EndlessCampaign", true));
                Assert.True(Game.Click(Profile + "Detail/Record/TimesRank_Bg1/Upbutton"));
                Assert.True(game.RunUntil(() => Game.Shown<BrokenLinePopup>()));

                string chart = Hub.PathOf("BrokenLinePopup(Clone)") + "/";
                Assert.Equal("1200", Text(chart + "chart/title/LeftTitle/score/Image/Text"));
                Assert.Equal("TOP5%", Text(chart + "chart/title/LeftTitle/Text"));
                Assert.Equal("2000", Text(chart + "legend/line7/goldText"));
                // The weeks count on from the first entry's; the player's tier (5%) is the current one.
                Assert.Equal(new[] { "40", "41", "42" }, new[] { 0, 1, 2 }.Select(i => Text(chart + "tips/point" + i + "/Text")));
                Assert.True(GameObject.Find(chart + "legend/line6/current") != null);

                Assert.True(Game.Click(chart + "tips/point0"));
                Assert.Equal("800", Text(chart + "chart/title/LeftTitle/score/Image/Text"));
                Assert.Equal("TOP30%", Text(chart + "chart/title/LeftTitle/Text"));
                Assert.True(Game.Click(chart + "CloseBtn"));
                Assert.False(Game.Shown<BrokenLinePopup>());
            }
        }
    

        // The team room's week rank opens the same chart on the week: seven weekday points and the week tiers.
        [Fact]
        public void TheTeamRoomsWeekTrendChartsTheWeekdays()
        {
            using (var game = new Game())
            {
                TeamRoomTests.ToRoom(game);
                Assert.True(Game.Click("GameMain/bottomUI/MultiplayerReadyPanel(Clone)/WeekRankButton"));
                Assert.True(game.RunUntil(() => Game.Shown<BrokenLinePopup>()));
                string chart = Hub.PathOf("BrokenLinePopup(Clone)") + "/";
                Assert.Equal(Enumerable.Range(1, 7).Select(d => StringManager.GetString("Weekly" + d)), Enumerable.Range(0, 7).Select(i => Text(chart + "tips/point" + i + "/Text")));
                Assert.Null(GameObject.Find(chart + "tips/point7"));
                Assert.Equal("500", Text(chart + "legend/line7/goldText"));
                Assert.Equal("0", Text(chart + "chart/title/LeftTitle/score/Image/Text"));
            }
        }

        // A friend's row offers the player info: the server's answer (ReqPlayerInfo) opens the profile on that player,
        // with the other player's tabs and without the trend buttons; a player the server no longer knows is hinted.
        [Fact]
        public void AFriendsInfoOpensTheirProfileAndAnUnknownPlayerIsHinted()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), ace = Hub.Pilot(game, "Ace");
                ace.Friends[bee.Id] = bee.Friends[ace.Id] = 1;
                bee.Items.campaign_list.Add(new CampaignData { basic_stars = 3, extra_stars1 = 1, play_time = 600 });
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "FriendBtn"));
                Assert.True(game.RunUntil(() => GameObject.Find("SocialFriendItem(Clone)") != null));
                Assert.True(Game.Click(Hub.PathOf("SocialFriendItem(Clone)")));
                Assert.True(game.RunUntil(() => Game.Shown<UserEventPopup>()));
                Assert.True(Game.Click(Hub.PathOf("UserEventPopup(Clone)") + "/#85340/#612123"));
                Assert.True(game.RunUntil(() => Game.Shown<UserInfoPanel>()));
                Assert.Equal("Bee", Text(Profile + "UserDetailsProfile/UserName"));
                Assert.Null(GameObject.Find(Profile + "Summary"));
                Assert.True(UIInput.SetToggle(Profile + "OtherTabs/Toggle_Mainland", true));
                Assert.Equal("4", Text(Profile + "Detail/Record/ListBg/Stars/Text"));
                Assert.True(UIInput.SetToggle(Profile + "Detail/Record/ToggleGroup/toggle_EndlessCampaign", true));
                Assert.Null(GameObject.Find(Profile + "Detail/Record/TimesRank_Bg1/Upbutton"));

                Assert.True(Game.Click(Hub.Title + "Image/BtnGroup/BacaBtn/MaskBtn"));
                Assert.True(game.RunUntil(() => GameObject.Find("SocialFriendItem(Clone)") != null));
                // The row stays on screen; the server forgets the player (and the friendship with it).
                game.RunUntil(() => false, 1f);
                lock (game.Server.Lock)
                {
                    game.Server.State.Players.Remove(bee.Id);
                    ace.Friends.Remove(bee.Id);
                }
                Assert.True(Game.Click(Hub.PathOf("SocialFriendItem(Clone)")));
                Assert.True(game.RunUntil(() => Game.Shown<UserEventPopup>()));
                Assert.True(Game.Click(Hub.PathOf("UserEventPopup(Clone)") + "/#85340/#612123"));
                Assert.True(game.RunUntil(() => Hub.Hinted(StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(85396)))));
            }
        }
    }
}

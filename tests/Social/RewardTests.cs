/*
 * Checks hub rewards that the server either has waiting at login or sends while the hub is open:
 * the season rank reward popup, the medal panel's claim, and the new-medal banner. Server records
 * are prepared before Hub.Enter, except in the banner test, which sends NtfNewMedal after entering
 * so the client gets it as a live notice.
 */
using System.Linq;
using Protocols;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The hub's rank rewards and medals, from the start against the stand-in server.
    [Collection("Engine")]
    public class RewardTests
    {
        // A season closed in the top 3% leaves the 5% tier's reward waiting on the server; the hub shows its card and a
        // tap takes the gold.
        [Fact]
        public void AWaitingRankRewardIsShownAndTakenWithATap()
        {
            using (var game = new Game())
            {
                Hub.Pilot(game, "Ace");
                // Closes the pilot's season before login, so the reward is waiting when the hub
                // loads.
                game.Server.CloseCycle("Ace", ScoreCycle.Season, 300);
                Hub.Enter(game, "Ace");
                const string popup = "GameMain/ScreenCenter/RankAwardPopup(Clone)";
                Assert.True(game.RunUntil(() => Game.Shown<RankAwardPopup>()));
                // 1600 gold is the tier's reward shown on the card, and the same amount is checked
                // after the tap.
                Assert.Equal("1600", GameObject.Find(popup + "/Popup/Main/Get/Num").GetComponent<Text>().text);
                Assert.Equal(StringManager.GetString("140130"), GameObject.Find(popup + "/Popup/Main/Title").GetComponent<Text>().text);

                Assert.True(Game.Click(popup));
                Assert.True(game.RunUntil(() => PlayerManager.Instance.PlayerData.gold == 1600));
                // The taken reward leaves the list, so the popup is not offered again.
                Assert.Empty(PlayerManager.Instance.RankAwardList);
                Assert.False(Game.Shown<RankAwardPopup>());
            }
        }

        // The medal panel lists an earned medal first; its claim button takes the award once.
        [Fact]
        public void AnEarnedMedalIsListedAndItsAwardTaken()
        {
            using (var game = new Game())
            {
                StandInServer.Player p = Hub.Pilot(game, "Ace");
                // An earned medal record with an award time and no received flag, so its claim
                // button shows.
                p.Items.medal_list.Add(new MedalData { id = "medal_first_race", award_time = 1500000000000 });
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "AchievementBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<MedalPanel>()));
                Transform content = GameObject.Find("GameMain/bottomUI/MedalPanel(Clone)/Outer/Scroll View/Viewport/ContentView").transform;
                // One row for each medal config whose Enable is non-zero.
                Assert.Equal(ConfigManager.GetMedalIds().Count(id => ConfigManager.GetMedalConfig(id).Enable != 0), content.childCount);
                Transform first = content.GetChild(0);
                string claim = "GameMain/bottomUI/MedalPanel(Clone)/Outer/Scroll View/Viewport/ContentView/medalItem(Clone)/Panel/BtnOk";
                // The earned medal fills the first row.
                Assert.Equal(ConfigManager.GetMedalConfig("medal_first_race").ShowName, first.Find("BtnMedal/Name").GetComponent<Text>().text);

                Assert.True(Game.Click(claim));
                // Claiming swaps BtnOk for BtnCancel, so the same award cannot be claimed twice.
                Assert.True(game.RunUntil(() => first.Find("Panel/BtnCancel").gameObject.activeSelf));
                Assert.False(first.Find("Panel/BtnOk").gameObject.activeSelf);
                // The award is 100 gold.
                Assert.True(game.RunUntil(() => PlayerManager.Instance.PlayerData.gold == 100));
                Assert.True(PlayerManager.Instance.MedalDataList.Single().received);
            }
        }

        // A new medal of this pilot slides its banner in with the medal's name; another pilot's is ignored.
        [Fact]
        public void ANewMedalOfThisPilotShowsItsBanner()
        {
            using (var game = new Game())
            {
                StandInServer.Player p = Hub.Pilot(game, "Ace");
                Hub.Enter(game, "Ace");
                // Found through the parent transform because Transform.Find also reaches inactive
                // children; GameObject.Find would miss the hidden banner.
                Transform tip = GameObject.Find("GameMain/ScreenCenter").transform.Find("MedalTipPopup(Clone)");
                // An id one higher than the pilot's belongs to another player.
                p.World.Send(new NtfNewMedal { playerID = p.Id + 1, medal_id = "medal_ten_races" });
                // Runs for one second, so a banner shown by mistake would be active before the
                // check.
                game.RunUntil(() => false, 1f);
                Assert.False(tip.gameObject.activeSelf);

                p.World.Send(new NtfNewMedal { playerID = p.Id, medal_id = "medal_ten_races" });
                Text name = tip.Find("GetTaskTxt").GetComponent<Text>();
                Assert.True(game.RunUntil(() => name.text == ConfigManager.GetMedalConfig("medal_ten_races").ShowName));
            }
        }
    }
}

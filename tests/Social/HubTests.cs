using System.Linq;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The hub's rank rewards and medals, from the start against the stand-in server.
    [Collection("Engine")]
    public class HubTests
    {
        // J34: a weekly rank reward waiting on the server shows its card in the hub; a tap takes the gold.
        [Fact]
        public void AWaitingRankRewardIsShownAndTakenWithATap()
        {
            using (var game = new Game())
            {
                StandInServer.Player p = Hub.Pilot(game, "Ace");
                p.Items.rankAward_list.Add(new RankAwardData { id = "week_1", rating = 5 });
                Hub.Enter(game, "Ace");
                const string popup = "GameMain/ScreenCenter/RankAwardPopup(Clone)";
                Assert.True(game.RunUntil(() => Game.Shown<RankAwardPopup>()));
                Assert.Equal("500", GameObject.Find(popup + "/Popup/Main/Get/Num").GetComponent<Text>().text);

                Assert.True(Game.Click(popup));
                Assert.True(game.RunUntil(() => PlayerManager.Instance.PlayerData.gold == 500));
                Assert.Empty(PlayerManager.Instance.RankAwardList);
                Assert.False(Game.Shown<RankAwardPopup>());
            }
        }
    }
}

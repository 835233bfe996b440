/*
 * Checks the rank list panel against scores written straight into the server's player records
 * before entering the hub. Score sets one cycle's entry and Rows reads the visible row names in
 * order, so each check compares a whole ranking at once.
 */
using System.Linq;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class RankTests
    {
        private const string Panel = "GameMain/bottomUI/RankListPanel(Clone)/";

        private static void Score(StandInServer.Player p, ScoreCycle cycle, int score)
        {
            // First throws if the player has no entry for that cycle.
            p.Items.score_list.First(s => s.score_cycle == cycle).score = score;
        }

        private static string[] Rows()
        {
            Transform content = GameObject.Find(Panel + "RankList/Viewport/Content").transform;
            // Only active rows count, so hidden children never appear as ranks.
            return Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(t => t.gameObject.activeSelf)
                .Select(t => t.Find("NameCon/Name").GetComponent<Text>().text).ToArray();
        }

        // The world season board from the server's scores, then the friends' board by week.
        [Fact]
        public void TheBoardsRankTheWorldAndTheFriendsBySeasonAndWeek()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), ace = Hub.Pilot(game, "Ace"), cat = Hub.Pilot(game, "Cat");
                Score(bee, ScoreCycle.Season, 80);
                Score(ace, ScoreCycle.Season, 50);
                Score(cat, ScoreCycle.Season, 90);
                Score(ace, ScoreCycle.Weekly, 30);
                Score(bee, ScoreCycle.Weekly, 10);
                // The friendship is set on both players' records.
                ace.Friends[bee.Id] = bee.Friends[ace.Id] = 1;
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "RankListBtn"));
                // World season order by score: 90, 80, 50.
                Assert.True(game.RunUntil(() => Rows().SequenceEqual(new[] { "Cat", "Bee", "Ace" })));

                Assert.True(UIInput.SetToggle(Panel + "Rank/Personal", true));
                // The friends board holds only the two friends; the season scores 80 and 50 put
                // this order.
                Assert.Equal(new[] { "Bee", "Ace" }, Rows());
                Assert.True(UIInput.SetToggle(Panel + "Rank/Week", true));
                // The weekly scores, 30 and 10, reverse the order.
                Assert.Equal(new[] { "Ace", "Bee" }, Rows());
                // Season and week are one choice, and so are the world and the friends.
                Assert.False(GameObject.Find(Panel + "Rank/Season").GetComponent<Toggle>().isOn);
                Assert.False(GameObject.Find(Panel + "Rank/Rank").GetComponent<Toggle>().isOn);
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class CampaignTests
    {
        // J40/J45: a campaign stage started as the ready panel starts it (ReqSingleGameStart) is flown along the
        // race path to the finish line; the finish sends the result (ReqSingleGameEnd, kept in prefs until answered) and
        // the answer, with its stars and the medal earned, goes to the results.
        [Fact]
        public void ACampaignRaceIsFlownToTheFinishAndItsResultSent()
        {
            using (var game = new Game())
            {
                game.Start();
                UIInput.SetToggle("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73378/#73416/#73454", true);
                Game.Click("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73354");
                Assert.True(global::Player.RunUntil(() => Singleton<PlayerManager>.Instance.IsConnected(), 20, true));

                Protocols.AckSingleGameEnd result = null;
                Singleton<BattleRoom>.Instance.onSingleGameEnd.AddListener(ack => result = ack);
                Singleton<BattleRoom>.Instance.StartCampaign(ConfigManager.GetCampaignConfig("2001"));
                Assert.True(global::Player.RunUntil(() => Game.Shown<BattleUI>(), 20, true));
                Assert.True(game.RunUntil(() => Aircraft.Self.State == BattleState.EndFormation, 400));
                Assert.Equal(MySceneManager.RacePath.MaxDistance, Aircraft.Self.Distance);
                Assert.True(global::Player.RunUntil(() => result != null, 20, true));
                Assert.Equal(string.Empty, PlayerPrefData.ReqSingleGameEnd);
                // Stage 2001 won in the stand-in's open sky: all three basic stars, and both extra ones.
                Assert.Equal(3, result.award.basic_stars);
                Assert.Equal(2, result.award.extra_stars1 + result.award.extra_stars2);
                // The first race flown earns the medal for it (MedalConfig Value 1), named in the award and listed.
                Assert.Equal(new[] { "medal_first_race" }, result.award.medals);
                Assert.True(global::Player.RunUntil(() => Singleton<PlayerManager>.Instance.MedalDataList.Count == 1, 20, true));
            }
        }
    }
}

using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class CampaignTests
    {
        // A campaign stage started as the ready panel starts it (ReqSingleGameStart) is flown along the
        // race path to the finish line, ranked in flight; the finish sends the result (ReqSingleGameEnd, kept in prefs until answered).
        // The server answers the stars the run met and pays the award of the run's rank for new stars; the game keeps
        // what it sends: the stage's stars (NtfCampaignList), the gold and the experience (NtfPlayerInfo). (The results
        // panel itself stays closed: BattleOverPanel.Create, see the README.) The first race earns its medal.
        [Fact]
        public void ACampaignRaceIsFlownToTheFinishAndItsResultKept()
        {
            using (var game = new Game())
            {
                StandInServer.Player pilot = Hub.Enter(game, gold: 500);
                PlayerManager players = Singleton<PlayerManager>.Instance;
                string saved = null;
                PlayerPrefData.onChanged.AddListener(key =>
                {
                    if (key == PlayerPrefKey.ReqSingleGameEnd && PlayerPrefData.ReqSingleGameEnd != string.Empty)
                    {
                        saved = PlayerPrefData.ReqSingleGameEnd;
                    }
                });

                Protocols.AckSingleGameEnd result = null;
                Singleton<BattleRoom>.Instance.onSingleGameEnd.AddListener(ack => result = ack);
                Singleton<BattleRoom>.Instance.StartCampaign(ConfigManager.GetCampaignConfig("2001"));
                Assert.True(global::Player.RunUntil(() => Game.Shown<BattleUI>(), 20, true));
                // In flight the race is ranked: each pilot has a place of its own.
                var aircrafts = Singleton<BattleRoom>.Instance.m_aircrafts;
                Assert.True(game.RunUntil(() => aircrafts.Select(a => a.Rank).Distinct().Count() == aircrafts.Count, 60));
                Assert.True(game.RunUntil(() => Aircraft.Self.State == BattleState.EndFormation, 400));
                Assert.Equal(MySceneManager.RacePath.MaxDistance, Aircraft.Self.Distance);
                Assert.True(global::Player.RunUntil(() => result != null, 20, true));
                Assert.Equal(string.Empty, PlayerPrefData.ReqSingleGameEnd);
                // Stage 2001 won in the stand-in's open sky: all three basic stars, and both extra ones (in time, unhurt).
                Assert.Equal(3, result.award.basic_stars);
                Assert.Equal(2, result.award.extra_stars1 + result.award.extra_stars2);
                // The first race flown earns the medal for it (MedalConfig Value 1), named in the award and listed.
                Assert.Equal(new[] { "medal_first_race" }, result.award.medals);
                Assert.True(global::Player.RunUntil(() => players.MedalDataList.Count == 1, 20, true));

                Protocols.CampaignData stage = players.CampaignDataList.Single(d => d.id == "2001");
                Assert.Equal(5, stage.basic_stars + stage.extra_stars1 + stage.extra_stars2);
                Assert.Equal(500 + result.award.gold, players.PlayerData.gold);
                Assert.Equal(result.award.exp, players.PlayerInfo.experience);

                // An answer lost with the program (the result still kept at its next start) is sent again after the login.
                PlayerPrefData.ReqSingleGameEnd = saved;
                game.Start();
                Assert.True(game.RunUntil(() => Game.Shown<MainPanel>(), 60));
                Assert.True(game.RunUntil(() => { lock (game.Server.Lock) { return pilot.Items.campaign_list.Single(d => d.id == "2001").play_time == 2; } }, 60));
            }
        }
    }
}

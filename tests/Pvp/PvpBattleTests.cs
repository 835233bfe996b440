using System.Linq;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // J43 as far as it runs here: the match completes, the battle server verifies the player, the battle loads (load
    // progress to the server), NtfBattleStart starts the race, the finish line reached on the test map's track ends the
    // match (NtfBattleEnd with the results and awards, handed to the results panel's listeners).
    [Collection("Engine")]
    public class PvpBattleTests
    {
        [Fact]
        public void AFinishedMatchIsLoadedFlownToTheFinishAndEndedWithItsResults()
        {
            using (var game = new Game())
            {
                game.Server.MatchSeconds = 1;
                TeamRoomTests.ToRoom(game);
                NtfBattleEnd end = null;
                Singleton<BattleRoom>.Instance.onBattleEnd.AddListener(ntf => end = ntf);
                Assert.True(Game.Click(TeamRoomTests.Start));
                MySceneManager scenes = SingletonTemplate<MySceneManager>.Instance;
                Assert.True(TeamRoomTests.Wait(game, () => scenes.m_currentSceneType == SceneType.Battle));
                Assert.Equal(GameType.PVP, GameInfo.gameType);
                Assert.Equal(4, scenes.playerList.Count);
                Assert.Equal(3, scenes.playerList.Count(p => p.isAI));
                // An AI player goes by its aircraft's name; the owner's battle info names the AI it runs.
                PlayerBattleInfo ai = scenes.playerList.First(p => p.isAI);
                Assert.Equal(ConfigManager.GetAircraftConfig(ai.aircraft_info.aircraft_id).ShowName, ai.name);
                Assert.Equal(3, scenes.playerList.Single(p => p.id == Singleton<PlayerManager>.Instance.PlayerID).OwnerAIPlanes.Count);

                // Everyone loaded: the server starts the race; the player flies the track to its end, the server ends the match.
                Assert.True(TeamRoomTests.Wait(game, () => Aircraft.Self != null && Aircraft.Self.State == BattleState.Fly));
                Assert.True(TeamRoomTests.Wait(game, () => end != null));
                Assert.Equal(4, end.result.Count);
                BattleResult mine = end.result.Single(r => r.id == Singleton<PlayerManager>.Instance.PlayerID);
                Assert.True(mine.distance >= scenes.roundDistance);
                BattleAward award = Assert.Single(end.award);
                Assert.Equal((int)ConfigManager.GetBattleAwardConfig("rank_reward_" + mine.rank).Gold, award.gold);
                Assert.Equal(1, award.fightsOfTaday);
            }
        }
    }
}

using System.Linq;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // J43 as far as it runs here: the match completes, the battle server verifies the player, the battle load starts.
    // The battle scene itself (planet intro, map, arena) needs the battle views that the PVE jobs ship.
    [Collection("Engine")]
    public class PvpBattleTests
    {
        [Fact]
        public void AFinishedMatchFillsWithAIPlayersAndTheVerifiedPlayerLoadsTheBattle()
        {
            using (var game = new Game())
            {
                game.Server.MatchSeconds = 1;
                TeamRoomTests.ToRoom(game);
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
            }
        }
    }
}

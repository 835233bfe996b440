using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class ArenaTests
    {
        // A new guest's tutorial battle (what role creation starts) builds the arena from the test map: the race
        // path, the camera, the aircraft of every player (the player's own flown by PlayerAircraft), then the battle HUD.
        [Fact]
        public void TheTutorialBuildsTheArenaWithAnAircraftForEachPlayer()
        {
            using (var game = new Game())
            {
                game.Start();
                UIInput.SetToggle("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73378/#73416/#73454", true);
                Game.Click("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73354");
                Assert.True(global::Player.RunUntil(() => Singleton<PlayerManager>.Instance.IsConnected(), 20, true));

                SingletonTemplate<MySceneManager>.Instance.StartGuidance();
                Assert.True(game.RunUntil(() => Singleton<BattleRoom>.Instance.m_aircrafts.Count == 8, 60));
                Assert.Equal(Protocols.GameSubMode.SgGuidance, GameInfo.subMode);
                Assert.Equal(2200f, MySceneManager.RacePath.MaxDistance);
                Assert.IsType<PlayerAircraft>(Aircraft.Self);
                Assert.Equal(Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id, SingletonTemplate<MySceneManager>.Instance.playerList[0].aircraft_info.aircraft_id);
                Assert.NotNull(CameraControl.Instance);
                Assert.True(game.RunUntil(() => Game.Shown<BattleUI>(), 30));
                Assert.Equal("Remaining: 8", GameObject.Find("GameMain/bottomUI/BattlePanel(Clone)/BottomText").GetComponent<Text>().text);
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The login client's connection (ServerConnectManager) from the login panel, when the server does not answer.
    [Collection("Engine")]
    public class LoginTests
    {
        // A refused connection is tried again; only the last try reports: the lock comes down and the code's error is
        // hinted, and nothing is connected.
        [Fact]
        public void ARefusedConnectionEndsInTheConnectErrorAfterTheRetries()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Server.Stop();
                Assert.True(UIInput.SetToggle("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73378/#73416/#73454", true));
                Assert.True(Game.Click("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73354"));
                Assert.True(UIManager.GetController(UIInfo.UILockPanel).gameObject.activeSelf);
                Assert.True(game.RunUntil(() => Hub.Hinted(StringManager.GetString("ConnectError")), 60f), "no error");
                Assert.False(UIManager.GetController(UIInfo.UILockPanel).gameObject.activeSelf);
                Assert.False(Singleton<PlayerManager>.Instance.IsConnected());
            }
        }
    }
}

/*
 * Starts the game from nothing and checks that it lands in the Login scene, that the scene
 * manager's current type agrees, and that the login panel has been built under bottomUI.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class StartTests
    {
        [Fact]
        public void TheStartReachesTheLoginSceneWithTheLoginPanelShown()
        {
            using (var game = new Game())
            {
                game.Start();
                Assert.Equal("Login", SceneManager.GetActiveScene().name);
                Assert.Equal(SceneType.Login, SingletonTemplate<MySceneManager>.Instance.m_currentSceneType);
                Assert.NotNull(GameObject.Find("GameMain/bottomUI/LoginPanel(Clone)"));
                // The three loading screens wait under ScreenCenter, hidden.
                Assert.Equal(3, GameObject.Find("GameMain/ScreenCenter").transform.childCount);
            }
        }
    }
}

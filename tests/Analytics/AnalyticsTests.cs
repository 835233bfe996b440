using Protocols;
using Umeng;
using Xunit;

namespace Tests
{
    // GameAnalytics' calls reach the Umeng stand-in, which records them.
    [Collection("Engine")]
    public class AnalyticsTests
    {
        [Fact]
        public void TheStartAndAGuestsFirstLoginAreRecorded()
        {
            using (var game = new Game())
            {
                Analytics.Recorded.Clear();
                game.Start();
                Assert.Contains("StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY, bm)", Analytics.Recorded);
                Assert.True(UnityEngine.UI.UIInput.SetToggle("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73378/#73416/#73454", true));
                Assert.True(Game.Click("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73354"));
                PlayerManager players = Singleton<PlayerManager>.Instance;
                // The network answers on its own threads, in real time: frames run meanwhile.
                Assert.True(game.RunUntil(players.IsConnected, 120f));
                int signIn = Analytics.Recorded.IndexOf("ProfileSignIn(" + players.PlayerID + ")");
                Assert.True(signIn > 0);
                Assert.Equal("ProfileSignOff()", Analytics.Recorded[signIn + 1]);
                // A new player (no role yet) starts at level 1.
                Assert.True(game.RunUntil(() => Analytics.Recorded.Contains("SetUserLevel(1)")));
            }
        }

        // A purchase is named by the shop item and the currency paid; an item the shop does not sell is not sent. A
        // level ends as finished or failed.
        [Fact]
        public void PurchasesAndLevelEndsAreNamedAsTheCodeSetsOut()
        {
            using (var game = new Game())
            {
                game.Start();
                Analytics.Recorded.Clear();
                GameAnalytics.Buy("shop_TNT0002", 1, 5000, ItemPackage.Gold);
                GameAnalytics.Buy("shop_TNT0002", 1, 50, ItemPackage.Diamond);
                GameAnalytics.Buy("no_such_item", 1, 10);
                GameAnalytics.Buy("shop_Wing1", 2, 3000);
                GameAnalytics.FinishLevel("2001", true);
                GameAnalytics.FinishLevel("2002", false);
                GameAnalytics.PVPCount(false);
                Assert.Equal(new[] { "Buy(TNT0002金币, 1, 5000)", "Buy(TNT0002钻石, 1, 50)", "Buy(Wing1, 2, 3000)", "FinishLevel(2001)", "FailLevel(2002)", "Event(PVP对战场次)" }, Analytics.Recorded);
            }
        }
    }
}

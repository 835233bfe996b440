using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The shop and money jobs from the hub: the coin panel (gold for diamonds, diamonds by in-app purchase), the shop.
    [Collection("Engine")]
    public class ShopTests
    {
        private const string Title = "GameMain/bottomUI/TitlePanel(Clone)/TipGrid/CurrentInfo/";
        private const string Coin = "GameMain/bottomUI/CoinPanel(Clone)/";
        // ChoosePopup binds its yes action to BtnCancel.
        private const string Yes = "GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnCancel";

        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        [Fact]
        public void GoldBoughtWithDiamondsInTheCoinPanelUpdatesTheBalances()
        {
            using (var game = new Game())
            {
                StandInServer.Player player = Hub.Enter(game, 0, 100);
                Assert.True(Game.Click(Title + "DiamondGrid/AlreadyHave/AddDiamondBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<CoinPanel>()));
                Assert.Equal("1000", Text(Coin + "ViewPort/Content/BuyItem(Clone)/TextNum"));
                Assert.Equal("10", Text(Coin + "ViewPort/Content/BuyItem(Clone)/TextPrice"));

                Assert.True(Game.Click(Coin + "ViewPort/Content/BuyItem(Clone)"));
                Assert.True(Game.Click(Yes));
                Assert.True(game.RunUntil(() => Text(Coin + "TextGoldData") == "1,000"));
                Assert.Equal("90", Text(Coin + "TextDiamondData"));
                Assert.Equal(1000, player.Data.gold);
                Assert.Equal(90, player.Data.diamond);
            }
        }
    }
}

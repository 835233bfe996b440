using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // A wingman bought in the shop: its card on the second tab opens WingmanBuyPanel, whose button buys it
    // (ReqBuyItem) for the ShopConfig price.
    [Collection("Engine")]
    public class WingmanTests
    {
        private const string Shop = "GameMain/bottomUI/ShopPanel(Clone)/";
        private const string Card = Shop + "str_95662/ShopItem(Clone)[1]/";
        private const string Buy = "GameMain/ScreenCenter/WingmanBuyPanel/";

        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        // The hub's shop, its second tab: after the emoji pack, the Medic's card for 3000 gold opens its buy pop-up.
        private static StandInServer.Player OpenWingman(Game game, int gold)
        {
            StandInServer.Player pilot = Hub.Enter(game, gold);
            Assert.True(Game.Click(Hub.Bottom + "ShopBtn"));
            Assert.True(game.RunUntil(() => Game.Shown<ShopPanel>()));
            Assert.True(UIInput.SetToggle(Shop + "Tab_1", true));
            Transform card = GameObject.Find(Shop + "str_95662").transform.GetChild(1);
            Assert.Equal("Medic", card.Find("Describe/title/Text").GetComponent<Text>().text);
            Assert.Equal("3000", card.Find("Price/diamond/price").GetComponent<Text>().text);
            Assert.True(Game.Click(Card + "Button"));
            // The pop-up moves to the screen's centre a frame after the shop opens.
            Assert.True(game.RunUntil(() => GameObject.Find(Buy + "ItemName/Text") != null));
            Assert.Equal("Medic", Text(Buy + "ItemName/Text"));
            Assert.Equal("3000", Text(Buy + "GroupBuy/BtnBuy/NumText"));
            Assert.True(Game.Click(Buy + "GroupBuy/BtnBuy"));
            return pilot;
        }

        [Fact]
        public void AWingmanBoughtInTheShopIsOwned()
        {
            using (var game = new Game())
            {
                StandInServer.Player pilot = OpenWingman(game, 3000);
                PlayerManager players = Singleton<PlayerManager>.Instance;
                Assert.True(game.RunUntil(() => players.WingmanDataList.Count == 1 && players.WingmanDataList[0].id == "Wing1", 60));
                Assert.Equal(0, pilot.Data.gold);
                // An owned wingman's pop-up shows the owned mark instead of the buy button.
                Assert.True(Game.Click(Card + "Button"));
                Assert.NotNull(GameObject.Find(Buy + "GroupBuy/Num"));
                Assert.Null(GameObject.Find(Buy + "GroupBuy/BtnBuy"));
            }
        }

        // The hangar's wingman choice for the aircraft it shows: an owned wingman's toggle equips it (ReqSetWingman)
        // and the server keeps it for that aircraft; "no wingman" takes it off.
        [Fact]
        public void AWingmanIsEquippedOnTheAircraftTheHangarShows()
        {
            using (var game = new Game())
            {
                Hub.SetUp = p => p.Items.wingman_List.Add(new Protocols.WingmanData { id = "Wing1" });
                StandInServer.Player pilot = Hub.Enter(game);
                Assert.True(Game.Click(Hub.Main + "BottomBtns/HangarBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<HangarPanel>()));
                const string equip = "GameMain/bottomUI/HangarPanel(Clone)/WingmanEquipPanel/";
                Assert.True(UIInput.SetToggle(equip + "WingmanCategory0", true));
                Assert.True(game.RunUntil(() => pilot.Vehicle(pilot.Info.vehicle_id).wingmanID == "Wing1"));
                Assert.Equal("Medic", Text(equip + "WingmanCategory0/Name"));
                Assert.True(UIInput.SetToggle(equip + "NoWingman", true));
                Assert.True(game.RunUntil(() => pilot.Vehicle(pilot.Info.vehicle_id).wingmanID == string.Empty));
            }
        }

        // The server refuses a price the pilot cannot pay; the pop-up's answer hints so and nothing is owned.
        [Fact]
        public void AWingmanWithoutTheGoldIsRefused()
        {
            using (var game = new Game())
            {
                OpenWingman(game, 2999);
                Assert.True(game.RunUntil(() => Hub.Hinted("金币不足,购买失败"), 60));
                Assert.Empty(Singleton<PlayerManager>.Instance.WingmanDataList);
            }
        }
    }
}

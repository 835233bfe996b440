using Protocols;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The shop and money jobs from the hub: the coin panel (gold for diamonds, diamonds by in-app purchase), the shop.
    [Collection("Engine")]
    public class ShopTests
    {
        /// <summary>
        /// The title bar's gold and diamond grids hold the add buttons that open the coin panel or
        /// the bind prompt.
        /// </summary>
        private const string Title = "GameMain/bottomUI/TitlePanel(Clone)/TipGrid/CurrentInfo/";
        private const string Coin = "GameMain/bottomUI/CoinPanel(Clone)/";
        // ChoosePopup binds its yes action to BtnCancel.
        private const string No = "GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnConfirm";
        /// <summary>
        /// This is the error popup's message text, which the store-failure test reads.
        /// </summary>
        private const string Error = "GameMain/ScreenCenter/ErrorPopup(Clone)/Content/Text";
        /// <summary>
        /// The tests read this as the first gold or diamond pack in the coin panel's list: its
        /// amount is 1000 gold, or 60 diamonds in the diamond view.
        /// </summary>
        private const string Item = Coin + "ViewPort/Content/BuyItem(Clone)";
        private const string Choose = "GameMain/ScreenCenter/ChoosePopup(Clone)/Content/Text";
        private const string Yes = "GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnCancel";

        /// <summary>
        /// A path that finds no object throws a NullReferenceException here, which fails the test
        /// with an exception rather than a plain assertion.
        /// </summary>
        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        private const string Shop = "GameMain/bottomUI/ShopPanel(Clone)/";
        /// <summary>
        /// This is the first ShopItem of the emoji-pack list, which OpenPacks checks and selects.
        /// </summary>
        private const string Pack = Shop + "str_95662/ShopItem(Clone)/";

        // The hub's shop button opens the aircraft tab; the second tab lists the emoji packs; each with its
        // ShopConfig price.
        private static void OpenPacks(Game game)
        {
            Assert.True(Game.Click("GameMain/bottomUI/MainPanel(Clone)/BottomBtns/ShopBtn"));
            Assert.True(game.RunUntil(() => Game.Shown<ShopPanel>()));
            Assert.Equal("Bastion", Text(Shop + "str_95610/ShopCardItem(Clone)/Describe/title/Text"));
            Assert.Equal("5000", Text(Shop + "str_95610/ShopCardItem(Clone)/Price/diamond/price"));
            // Switching to the emoji tab has to turn the aircraft tab off, which the next line
            // checks.
            Assert.True(UIInput.SetToggle(Shop + "Tab_1", true));
            Assert.False(GameObject.Find(Shop + "Tab_0").GetComponent<Toggle>().isOn);
            Assert.Equal("Emoji pack", Text(Pack + "Describe/title/Text"));
            Assert.Equal("20", Text(Pack + "Price/diamond/price"));
            // Selecting the pack fills AircraftShopPanel with its description and buy button,
            // which callers use next.
            Assert.True(Game.Click(Pack + "Button"));
        }

        [Fact]
        public void AnEmojiPackBoughtInTheShopIsOwned()
        {
            using (var game = new Game())
            {
                // The pilot starts with 25 diamonds; the pack costs 20, so 5 remain, as checked
                // below.
                StandInServer.Player player = Hub.Enter(game, 0, 25);
                OpenPacks(game);
                Assert.Equal("Three emojis for the chat.", Text(Shop + "AircraftShopPanel/DesText"));
                // The buy button's price bears the listing's currency icon (diamonds).
                Assert.Same(GameObject.Find(Pack + "Price/diamond/icon").GetComponent<Image>().overrideSprite,
                    GameObject.Find(Shop + "AircraftShopPanel/BuyButton/str_95482").GetComponent<Image>().overrideSprite);
                Assert.True(Game.Click(Shop + "AircraftShopPanel/BuyButton"));
                Assert.True(Game.Click(Yes));
                // The wait is on the client's emoji list, so the server balance is read only after
                // the purchase has come back.
                Assert.True(game.RunUntil(() => Singleton<PlayerManager>.Instance.EmojiDataList.Count == 1));
                Assert.Equal(5, player.Data.diamond);
                // An owned pack has no buy button.
                Assert.True(Game.Click(Pack + "Button"));
                Assert.Null(GameObject.Find(Shop + "AircraftShopPanel/BuyButton"));
                // The recharge tab lists the packs paid with money.
                Assert.True(UIInput.SetToggle(Shop + "Tab_3", true));
                // shop_diamond_300 is one of the money-paid listings under PayItemListPanel.
                Assert.NotNull(GameObject.Find(Shop + "PayItemListPanel/shop_diamond_300"));
            }
        }

        // The shop opens with its pop-ups hidden; an aircraft's card opens its page (PlaneDetailPanel) with its
        // shop prices; the Heron, not owned, offers its trial.
        [Fact]
        public void AnAircraftCardOpensItsPageWithItsTrial()
        {
            using (var game = new Game())
            {
                Hub.Enter(game);
                Assert.True(Game.Click("GameMain/bottomUI/MainPanel(Clone)/BottomBtns/ShopBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<ShopPanel>()));
                // The shop's pop-ups wait hidden for their buttons.
                foreach (string popup in new[] { "ExclusiveReward", "PropDetailRect", "WingmanBuyPanel" })
                    Assert.Null(GameObject.Find(Shop + popup) ?? GameObject.Find("GameMain/ScreenCenter/" + popup));
                // The third card (index 2) of the aircraft list is the Heron, and the next click
                // targets that same card.
                Assert.Equal("Heron", GameObject.Find(Shop + "str_95610").transform.GetChild(2).Find("Describe/title/Text").GetComponent<Text>().text);
                Assert.True(Game.Click(Shop + "str_95610/ShopCardItem(Clone)[2]/Button"));
                Assert.True(game.RunUntil(() => Game.Shown<PlaneDetailPanel>()));
                const string Detail = "GameMain/bottomUI/PlaneDetailPanel(Clone)/BgContent/Bottom/";
                // The Heron's page shows 8000 for the gold purchase and 800 for the trial.
                Assert.Equal("8000", Text(Detail + "ButtonPayGold/money"));
                Assert.Equal("800", Text(Detail + "ButtonTrial/money"));
            }
        }

        [Fact]
        public void TooFewDiamondsForAPackOpenTheDiamondPacks()
        {
            using (var game = new Game())
            {
                // With 5 diamonds the 20-diamond pack can't be paid, so confirming opens the coin
                // panel in place of a purchase.
                Hub.Enter(game, 0, 5);
                OpenPacks(game);
                Assert.True(Game.Click(Shop + "AircraftShopPanel/BuyButton"));
                Assert.True(Game.Click(Yes));
                Assert.True(game.RunUntil(() => Game.Shown<CoinPanel>()));
                // The coin panel opens on the diamond view, chosen by UIManager's moneyType.
                Assert.Equal(MoneyType.Diamond, UIManager.Instance.moneyType);
            }
        }

        [Fact]
        public void AnEmojiDroppedOnASlotIsUsedThereAndItsButtonTakesItOff()
        {
            using (var game = new Game())
            {
                // The pilot owns "pack1", whose three emojis fill the list.
                StandInServer.Player player = Hub.Enter(game, 0, 0, "pack1");
                Assert.True(Game.Click("GameMain/bottomUI/MainPanel(Clone)/BottomBtns/ShopBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<EmojiPanel>()));
                const string Emojis = Shop + "EmojiPanel/";
                Assert.Equal(3, GameObject.Find(Emojis + "ScrollViewMask/EmojiPoints").transform.childCount);

                // Dropping an emoji on Emojitab2 sends the change to the server before the slot
                // shows it.
                Assert.True(UIInput.Drag(Emojis + "ScrollViewMask/EmojiPoints/EmojiItem(Clone)", Emojis + "Emojitab2"));
                // On the answer the panel shows the emoji in its slot.
                Assert.True(game.RunUntil(() => GameObject.Find(Emojis + "Emojitab2/Image") != null));
                // emojis_using holds six '|'-separated fields; splitting "||pack1_1|||" gives "",
                // "", "pack1_1", "", "", "", so Emojitab2 maps to field 2.
                Assert.Equal("||pack1_1|||", player.Data.emojis_using);
                // A placed emoji's list toggle turns non-interactable, so it can't be dragged into
                // a second slot.
                Assert.False(GameObject.Find(Emojis + "ScrollViewMask/EmojiPoints/EmojiItem(Clone)").GetComponent<Toggle>().interactable);

                Assert.True(UIInput.SetToggle(Emojis + "Emojitab2", true));
                Assert.Equal("Smile", Text(Emojis + "EmojiDesc"));
                Assert.True(Game.Click(Emojis + "Emojitab2/Emoji_used"));
                // Taking the emoji off clears its field, which leaves six empty fields.
                Assert.True(game.RunUntil(() => player.Data.emojis_using == "|||||"));
            }
        }

        [Fact]
        public void GoldBoughtWithDiamondsInTheCoinPanelUpdatesTheBalances()
        {
            using (var game = new Game())
            {
                // 100 diamonds cover the first pack: 1000 gold for 10 diamonds.
                StandInServer.Player player = Hub.Enter(game, 0, 100);
                Assert.True(Game.Click(Title + "DiamondGrid/AlreadyHave/AddDiamondBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<CoinPanel>()));
                Assert.Equal("1000", Text(Coin + "ViewPort/Content/BuyItem(Clone)/TextNum"));
                Assert.Equal("10", Text(Coin + "ViewPort/Content/BuyItem(Clone)/TextPrice"));
                Transform packs = GameObject.Find(Coin + "ViewPort/Content").transform;
                // The last child of the list is the largest gold pack, 5000.
                Assert.Equal("5000", packs.GetChild(packs.childCount - 1).Find("TextNum").GetComponent<Text>().text);

                Assert.True(Game.Click(Coin + "ViewPort/Content/BuyItem(Clone)"));
                Assert.True(Game.Click(Yes));
                // Gold is shown with a thousands separator ("1,000") and diamonds as plain digits
                // ("90").
                Assert.True(game.RunUntil(() => Text(Coin + "TextGoldData") == "1,000"));
                Assert.Equal("90", Text(Coin + "TextDiamondData"));
                Assert.Equal(1000, player.Data.gold);
                Assert.Equal(90, player.Data.diamond);
            }
        }
    
        [Fact]
        public void TooFewDiamondsForGoldSteerAGuestToBindingBeforeTheStore()
        {
            using (var game = new Game())
            {
                // 5 diamonds are fewer than the 10 the first gold pack costs.
                Hub.Enter(game, 0, 5);
                Assert.True(Game.Click(Title + "DiamondGrid/AlreadyHave/AddDiamondBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<CoinPanel>()));
                Assert.True(Game.Click(Item));
                Assert.Equal(StringManager.GetString("Popup_DiamondLack"), Text(Choose));
                // After the diamond-lack prompt, a guest is first asked to link the account rather
                // than being taken straight to the store.
                Assert.True(Game.Click(Yes));
                Assert.Equal(StringManager.GetString("Popup_OpenFB"), Text(Choose));
                // The panel has already switched to diamonds, so it shows the diamond view once
                // the prompt is left.
                Assert.Equal(MoneyType.Diamond, UIManager.Instance.moneyType);
            }
        }

        // A guest is asked to bind the account first; going on opens the diamond packs once the store answers.
        private static void OpenDiamondShop(Game game)
        {
            Assert.True(Game.Click(Title + "GoldGrid/AlreadyHave/AddGoldBtn"));
            Assert.Equal(StringManager.GetString("IdMsgExceptionHandling"), Text(Choose));
            // The popup's BtnConfirm, the No constant here, skips binding and goes on to the
            // diamond packs.
            Assert.True(Game.Click(No));
            // The store items appear only after the store answers, so the wait needs both the
            // panel and an item.
            Assert.True(game.RunUntil(() => Game.Shown<CoinPanel>() && GameObject.Find(Item) != null));
        }

        [Fact]
        public void DiamondsBoughtInTheStoreAreAddedOnceTheServerValidatesTheReceipt()
        {
            using (var game = new Game())
            {
                StandInServer.Player player = Hub.Enter(game, 0, 0);
                OpenDiamondShop(game);
                Assert.Equal("60", Text(Item + "/TextNum"));
                // This price text comes from the store product rather than from a diamond cost.
                Assert.Equal("$0.99", Text(Item + "/TextZombieDiamond"));

                IAPButton.IAPButtonStoreManager.PaidReceipt = "receipt-1";
                Assert.True(Game.Click(Item));
                // The receipt is kept until the server's answer, which comes after the new balance.
                Assert.True(game.RunUntil(() => Text(Coin + "TextDiamondData") == "60" && PlayerPrefData.LastReceipt == string.Empty));
                Assert.Equal(60, player.Data.diamond);
                // The server records the receipt it validated.
                Assert.Contains("receipt-1", game.Server.State.Receipts);
            }
        }

        [Fact]
        public void AnUnpaidStoreOrAnUnvalidatedReceiptBuysNoDiamonds()
        {
            using (var game = new Game())
            {
                StandInServer.Player player = Hub.Enter(game, 0, 0);
                // The store declines: the order stays open on the server, no diamonds.
                OpenDiamondShop(game);
                Assert.True(Game.Click(Item));
                Assert.True(game.RunUntil(() => Game.Shown<ErrorPopup>()));
                Assert.Equal(StringManager.GetString("Popup_Error_PaymentDeclined"), Text(Error));
                // The order opened before the store call stays open on the server after the
                // decline.
                Assert.Single(game.Server.State.Orders);
                Assert.Equal(0, player.Data.diamond);
                Assert.True(Game.Click("GameMain/ScreenCenter/ErrorPopup(Clone)/Content/BtnConfirm"));

                // A receipt saved but not yet validated blocks the next purchase before any order.
                PlayerPrefData.LastReceipt = "receipt-2";
                // Any saved receipt makes the click show the pending-receipt error at once.
                Assert.True(Game.Click(Item));
                Assert.Equal(StringManager.GetString("Popup_LastReceipt"), Text(Error));
                // The order count is unchanged, so the receipt check runs before any new order is
                // made.
                Assert.Single(game.Server.State.Orders);
            }
        }
    }
}

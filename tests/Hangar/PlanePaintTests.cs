using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The hangar's paint button opens the paints of the shown aircraft: a paint is bought (ReqBuyItem), equipped
    // and coloured (ReqSetVehiclePaint).
    [Collection("Engine")]
    public class PlanePaintTests
    {
        private const string Panel = "GameMain/bottomUI/PlanePaintPanel(Clone)/";
        private const string Paint = Panel + "ChangeColor/";
        private const string Presets = Paint + "ThemePaintsRegulator/Scroll_View/Viewport/Content/";

        // A pilot flying the aircraft opens its paints from the hangar.
        private static StandInServer.Player OpenPaintPanel(Game game, string aircraft, int gold)
        {
            Hub.SetUp = p => p.Info.vehicle_id = aircraft;
            StandInServer.Player pilot = Hub.Enter(game, gold);
            Assert.True(Game.Click(Hub.Main + "BottomBtns/HangarBtn"));
            Assert.True(game.RunUntil(() => Game.Shown<HangarPanel>()));
            Assert.True(Game.Click("GameMain/bottomUI/HangarPanel(Clone)/IndexWindow/BtnComplete"));
            Assert.True(game.RunUntil(() => Game.Shown<PlanePaintPanel>()));
            return pilot;
        }

        // A pilot flying TNT0003 opens its paints; the carousel's right arrow goes twice, past the aircraft's own
        // colours and the Classic paint, to the Crimson paint for sale.
        private static StandInServer.Player OpenPaints(Game game, int gold)
        {
            StandInServer.Player pilot = OpenPaintPanel(game, "TNT0003", gold);
            Assert.True(Game.Click(Paint + "R_Button"));
            Assert.True(Game.Click(Paint + "R_Button"));
            Assert.Equal("Crimson", GameObject.Find(Panel + "AircraftInformation/PaintName").GetComponent<Text>().text);
            Assert.Equal("1000", GameObject.Find(Paint + "Price/Text").GetComponent<Text>().text);
            Assert.True(Game.Click(Paint + "Make_Determine"));
            return pilot;
        }

        [Fact]
        public void APaintIsBoughtEquippedAndColoured()
        {
            using (var game = new Game())
            {
                StandInServer.Player pilot = OpenPaints(game, 1000);
                PlayerManager players = Singleton<PlayerManager>.Instance;
                Assert.True(game.RunUntil(() => GameObject.Find(Paint + "Determine_Button") != null && pilot.Data.gold == 0, 60));
                Assert.True(Game.Click(Paint + "Determine_Button"));
                Assert.True(game.RunUntil(() => players.PlayerInfo.paint_id == "TNT0003_P2", 60));
                Assert.True(UIInput.SetToggle(Presets + "Red", true));
                Assert.True(game.RunUntil(() => players.PlayerInfo.paint_color == "FF333E" && Hub.Hinted(StringManager.GetString("PaintSaved")), 60));

                // A custom colour (grey while unset, saved at once; the sliders then show it) is tuned on the sliders and
                // saved after the question; the reset brings the paint's own.
                Assert.True(UIInput.SetToggle(Presets + "Custom1", true));
                Slider green = GameObject.Find(Panel + "ColorTune/Green/Slider").GetComponent<Slider>();
                Assert.True(game.RunUntil(() => players.PlayerInfo.paint_color == "808080" && Mathf.RoundToInt(green.value) == 128, 60));
                Assert.True(UIInput.SetValue(Panel + "ColorTune/Red/Slider", 0f));
                Assert.True(UIInput.SetValue(Panel + "ColorTune/Blue/Slider", 255f));
                game.RunUntil(() => false, 0.5f);
                Assert.True(Game.Click(Panel + "ColorTune/Save_Button"));
                Assert.True(Game.Click("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnCancel"));
                Assert.True(game.RunUntil(() => players.PlayerInfo.paint_color == "0080FF", 60));
                Assert.True(Game.Click(Panel + "ColorTune/Reset_Button"));
                Assert.True(game.RunUntil(() => players.PlayerInfo.paint_color == string.Empty && Hub.Hinted(StringManager.GetString("PaintReset")), 60));
            }
        }

        // Showing a paint and going back to the aircraft's own colours shows its own texture again, unharmed.
        [Fact]
        public void TheOwnColoursComeBackAfterAPaintIsShown()
        {
            using (var game = new Game())
            {
                OpenPaintPanel(game, "TNT0001", 0);
                Material look = GameObject.Find(Panel + "AircraftPreview").GetComponent<AircraftPreview>().GetAircraftItems().GetComponent<MeshRenderer>().material;
                Texture own = look.mainTexture;
                Assert.True(Game.Click(Paint + "R_Button"));
                Assert.Equal("Classic", GameObject.Find(Panel + "AircraftInformation/PaintName").GetComponent<Text>().text);
                Assert.NotSame(own, look.mainTexture);
                Assert.True(Game.Click(Paint + "L_Button"));
                Assert.Same(own, look.mainTexture);
                Assert.False(own == null, "the own texture was destroyed");
            }
        }

        // The buy rests on the server's price check: without the gold the code asks to top up and its yes opens the coin
        // panel on gold; the paint stays locked.
        [Fact]
        public void APaintWithoutTheGoldOpensTheCoinPanel()
        {
            using (var game = new Game())
            {
                OpenPaints(game, 999);
                Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/ChoosePopup(Clone)") != null, 60));
                Assert.True(Game.Click("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnCancel"));
                Assert.True(game.RunUntil(() => Game.Shown<CoinPanel>()));
                Assert.Equal(MoneyType.Gold, UIManager.Instance.moneyType);
                Assert.False(Singleton<PlayerManager>.Instance.IsPaintExist("TNT0003_P2"));
            }
        }
    }
}

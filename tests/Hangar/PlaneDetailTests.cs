using System.Linq;
using Protocols;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // An aircraft bought from the hangar: the paint panel of a time-limited aircraft unlocks it in its shop page
    // (PlaneDetailPanel), whose buttons buy it (ReqBuyItem with the item package).
    [Collection("Engine")]
    public class PlaneDetailTests
    {
        private const string Paint = "GameMain/bottomUI/PlanePaintPanel(Clone)/ChangeColor/";
        private const string Detail = "GameMain/bottomUI/PlaneDetailPanel(Clone)/BgContent/Bottom/";

        // A pilot flying TNT0002 on a trial opens its paints from the hangar; a locked paint offers the unlock.
        private static StandInServer.Player OpenDetail(Game game, int gold, int diamond)
        {
            Hub.SetUp += p =>
            {
                p.Vehicle("TNT0002").expire_time = GameServer.Now() + 3600 * 1000;
                p.Info.vehicle_id = "TNT0002";
            };
            StandInServer.Player pilot = Hub.Enter(game, gold, diamond);
            Assert.True(Game.Click(Hub.Main + "BottomBtns/HangarBtn"));
            Assert.True(game.RunUntil(() => Game.Shown<HangarPanel>()));
            Assert.True(Game.Click("GameMain/bottomUI/HangarPanel(Clone)/IndexWindow/BtnComplete"));
            Assert.True(game.RunUntil(() => Game.Shown<PlanePaintPanel>()));
            Assert.True(UIInput.SetToggle(Paint + "PaintList/PaintItem(Clone)[1]", true));
            Assert.True(GameObject.Find(Paint + "Gain_Button").activeInHierarchy);
            Assert.True(Game.Click(Paint + "Gain_Button"));
            Assert.True(game.RunUntil(() => Game.Shown<PlaneDetailPanel>()));
            return pilot;
        }

        [Fact]
        public void ATrialAircraftIsBoughtForGoldAndStaysSelected()
        {
            using (var game = new Game())
            {
                StandInServer.Player pilot = OpenDetail(game, 5000, 0);
                PlayerManager players = Singleton<PlayerManager>.Instance;
                Assert.Equal("5000", GameObject.Find(Detail + "ButtonPayGold/money").GetComponent<Text>().text);
                Assert.True(GameObject.Find(Detail + "Information").activeSelf);
                Assert.True(Game.Click(Detail + "ButtonPayGold"));
                Assert.True(game.RunUntil(() => players.VehicleDataList.First(v => v.id == "TNT0002").expire_time == 0 && pilot.Data.gold == 0, 60));
                Assert.True(GameObject.Find(Detail + "OwnedText").activeSelf);
                Assert.Equal("TNT0002", players.PlayerInfo.vehicle_id);
            }
        }

        // The rule the buy rests on: the server refuses a price the pilot cannot pay; the code asks to top up and its yes
        // opens the coin panel on that money. The trial stays as it was.
        [Fact]
        public void ASuitWithoutTheDiamondsOpensTheCoinPanel()
        {
            using (var game = new Game())
            {
                StandInServer.Player pilot = OpenDetail(game, 0, 0);
                Assert.Equal("80", GameObject.Find(Detail + "ButtonBuyDiamond/money").GetComponent<Text>().text);
                Assert.True(Game.Click(Detail + "ButtonBuyDiamond"));
                Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/ChoosePopup(Clone)") != null, 60));
                Assert.Equal(StringManager.GetString(StringId.COMMON_DIAMOND_NUMBER_INSUFFICIENT), GameObject.Find("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/Text").GetComponent<Text>().text);
                Assert.True(Game.Click("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnCancel"));
                Assert.True(game.RunUntil(() => Game.Shown<CoinPanel>()));
                Assert.Equal(MoneyType.Diamond, UIManager.Instance.moneyType);
                Assert.NotEqual(0, pilot.Vehicle("TNT0002").expire_time);
            }
        }
    

        // A trial: the page's arrow steps to an aircraft the pilot has not got; its trial (ReqBuyItem, Trial package)
        // lends it for the shop's TrialTime, selects it and shows the time left.
        [Fact]
        public void AnAircraftTakenOnTrialIsLentSelectedAndCountsDown()
        {
            using (var game = new Game())
            {
                Hub.SetUp = p => p.Items.vehicle_list.Remove(p.Vehicle("TNT0003"));
                StandInServer.Player pilot = OpenDetail(game, 600, 0);
                Assert.True(Game.Click(Detail + "ButtonRight"));
                Assert.True(game.RunUntil(() => GameObject.Find(Detail + "ButtonTrial") != null));
                Assert.Equal("600", GameObject.Find(Detail + "ButtonTrial/money").GetComponent<Text>().text);
                Assert.True(Game.Click(Detail + "ButtonTrial"));
                Assert.True(game.RunUntil(() => Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id == "TNT0003", 60));
                Assert.Equal(0, pilot.Data.gold);
                Assert.InRange(pilot.Vehicle("TNT0003").expire_time - GameServer.Now(), 86000 * 1000L, 86400 * 1000L);
                Assert.True(game.RunUntil(() => GameObject.Find(Detail + "Information/Text1").GetComponent<Text>().text.Contains("23:59:")));
            }
        }

        // The hangar counts the flown aircraft's trial down; at its end the server ends it.
        [Fact]
        public void TheHangarCountsATrialDownToItsEnd()
        {
            using (var game = new Game())
            {
                Hub.SetUp = p =>
                {
                    p.Vehicle("TNT0002").expire_time = GameServer.Now() + 4000;
                    p.Info.vehicle_id = "TNT0002";
                };
                Hub.Enter(game);
                Assert.True(Game.Click(Hub.Main + "BottomBtns/HangarBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<HangarPanel>()));
                const string countDown = "GameMain/bottomUI/HangarPanel(Clone)/CountDownBg/CountDown";
                Assert.True(game.RunUntil(() => GameObject.Find(countDown)?.GetComponent<Text>().text.StartsWith("Trial: 00:0") == true));
                // The server ends the trial: the aircraft can no longer be flown, and the hangar shows the owned one the
                // pilot is back on, which has no countdown.
                PlayerManager players = Singleton<PlayerManager>.Instance;
                Assert.True(game.RunUntil(() => players.PlayerInfo.vehicle_id == "TNT0001" && GameObject.Find("GameMain/bottomUI/HangarPanel(Clone)/ShowName").GetComponent<Text>().text == "Swift"));
                Assert.False(players.VehicleDataList.First(v => v.id == "TNT0002").usable);
                Assert.True(game.RunUntil(() => GameObject.Find(countDown) == null, 1f));
            }
        }
    }
}

using System;
using System.Linq;
using Protocols;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The hub reached as a returning player: a first guest login makes the pilot (the role and the finished tutorial,
    // through the game's own requests to the stand-in server), then a new start logs in again and lands in Main.
    [Collection("Engine")]
    public class HubTests
    {
        private static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        // The hub shows the pilot from the server's state; an arrow selects the next aircraft there.
        [Fact]
        public void TheHubShowsThePilotAndTheArrowsSelectTheNextAircraft()
        {
            using (var game = new Game())
            {
                string refused = null;
                Application.LogCallback hear = (text, trace, type) => refused = text.Contains("is not valid") ? text : refused;
                Application.logMessageReceived += hear;
                StandInServer.Player pilot = Hub.Enter(game);
                game.RunUntil(() => false, 1f);
                Application.logMessageReceived -= hear;
                // The preview aircraft flies at its own speed and turn rates: no rotation the engine refuses.
                Assert.Null(refused);
                PlayerManager players = Singleton<PlayerManager>.Instance;
                Assert.Equal(pilot.Info.name, Text(Hub.Main + "Title/PlayerNameText"));
                Assert.Equal("1", Text(Hub.Main + "Title/Text1"));
                Assert.Equal("0", Text(Hub.Title + "TipGrid/CurrentInfo/GoldGrid/AlreadyHave/GoldText"));
                Assert.Equal(ConfigManager.GetAircraftConfig(players.PlayerInfo.vehicle_id).ShowName, Text(Hub.Main + "LevelText"));

                string before = players.PlayerInfo.vehicle_id;
                int index = players.VehicleDataList.IndexOf(players.VehicleDataList.First(v => v.id == before));
                string next = players.VehicleDataList[(index + 1) % players.VehicleDataList.Count].id;
                Assert.True(Game.Click(Hub.Main + "RightButton"));
                Assert.True(game.RunUntil(() => players.PlayerInfo.vehicle_id == next && Text(Hub.Main + "LevelText") == ConfigManager.GetAircraftConfig(next).ShowName, 60));
            }
        }

        // The skill button opens the overview of SkillConfig's upgradable skills, the first one chosen; with fewer
        // than 50 diamonds the upgrade button takes no click.
        [Fact]
        public void TheSkillButtonOpensTheSkillOverview()
        {
            using (var game = new Game())
            {
                Hub.Enter(game);
                Assert.True(Game.Click(Hub.Main + "BottomBtns/SkillBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<SkillPanelScript>()));
                const string panel = "GameMain/bottomUI/SkillPanel(Clone)/";
                string[] skills = ConfigManager.GetSkillIds().Where(id => ConfigManager.GetSkillConfig(id).Upgradable == 1).ToArray();
                Assert.Equal(skills.Length, GameObject.Find(panel + "RightPanel/Panel_Skill").transform.childCount);
                Assert.Equal(ConfigManager.GetSkillConfig(skills[0]).Name, Text(panel + "MiddlePanel/ItemBar/ContentGrid"));
                Assert.False(GameObject.Find(panel + "RightPanel/Button_Upgrade").GetComponent<Button>().interactable);
            }
        }

        // The hangar shows the selected aircraft; its arrow selects the next one (ReqSelectVehicle), the list
        // behind BtnSelect (hidden until then) holds every owned aircraft and a row selects its aircraft.
        [Fact]
        public void TheHangarSelectsAircraftByArrowAndFromTheList()
        {
            using (var game = new Game())
            {
                Hub.Enter(game);
                PlayerManager players = Singleton<PlayerManager>.Instance;
                Assert.True(Game.Click(Hub.Main + "BottomBtns/HangarBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<HangarPanel>()));
                const string panel = "GameMain/bottomUI/HangarPanel(Clone)/";
                string first = players.PlayerInfo.vehicle_id;
                Assert.Equal(ConfigManager.GetAircraftConfig(first).ShowName, Text(panel + "ShowName"));

                string next = players.VehicleDataList[(players.VehicleDataList.IndexOf(players.VehicleDataList.First(v => v.id == first)) + 1) % players.VehicleDataList.Count].id;
                Assert.True(Game.Click(panel + "RightBtton"));
                Assert.True(game.RunUntil(() => players.PlayerInfo.vehicle_id == next && Text(panel + "ShowName") == ConfigManager.GetAircraftConfig(next).ShowName, 60));

                Assert.Null(GameObject.Find("GameMain/ScreenCenter/LineList"));
                Assert.True(Game.Click(panel + "BtnSelect"));
                Transform list = GameObject.Find("GameMain/ScreenCenter/LineList/AircraftList/Viewport/Content").transform;
                Assert.Equal(players.VehicleDataList.Count, list.childCount);
                Assert.Equal(ConfigManager.GetAircraftConfig(first).ShowName, list.GetChild(0).Find("bg_content/Text").GetComponent<Text>().text);
                Assert.True(Game.Click("GameMain/ScreenCenter/LineList/AircraftList/Viewport/Content/HangarAircraftItem(Clone)"));
                Assert.True(game.RunUntil(() => players.PlayerInfo.vehicle_id == first && Text(panel + "ShowName") == ConfigManager.GetAircraftConfig(first).ShowName, 60));
            }
        }

        // The head opens the own profile with the id to copy; a new name goes to the server (ReqChangeNickAvatar).
        [Fact]
        public void TheProfileCopiesTheIdAndChangesTheName()
        {
            using (var game = new Game())
            {
                StandInServer.Player pilot = Hub.Enter(game);
                PlayerManager players = Singleton<PlayerManager>.Instance;
                Assert.True(Game.Click(Hub.Main + "Title/HeadIcon/Plane"));
                Assert.True(game.RunUntil(() => Game.Shown<UserInfoPanel>()));
                const string panel = "GameMain/bottomUI/UserInfoPanel(Clone)/";
                Assert.Equal(pilot.Info.name, Text(panel + "UserDetailsProfile/UserName"));
                Assert.True(Game.Click(panel + "UserDetailsProfile/CopyButton"));
                Assert.Equal(players.PlayerID.ToString(), UniClipboard.GetText());

                Assert.True(UIInput.SetToggle(panel + "Summary/Toggle_SelectAvatar", true));
                Assert.True(UIInput.Type(panel + "Detail/SelectAvatar/CurrentName/Value", "Ace"));
                Assert.True(Game.Click(panel + "Detail/SelectAvatar/RenameButton"));
                Assert.True(game.RunUntil(() => players.PlayerInfo.name == "Ace", 60));
            }
        }

        // The name's rule: the server refuses a name over its length (TooLong) and the code's hint says so; the name stays.
        [Fact]
        public void ANameTheServerRefusesGivesTheCodesHint()
        {
            using (var game = new Game())
            {
                StandInServer.Player pilot = Hub.Enter(game);
                Assert.True(Game.Click(Hub.Main + "Title/HeadIcon/Plane"));
                const string panel = "GameMain/bottomUI/UserInfoPanel(Clone)/";
                Assert.True(game.RunUntil(() => Game.Shown<UserInfoPanel>()));
                Assert.True(UIInput.SetToggle(panel + "Summary/Toggle_SelectAvatar", true));
                Assert.True(UIInput.Type(panel + "Detail/SelectAvatar/CurrentName/Value", "AceOfTheSkies1"));
                Assert.True(Game.Click(panel + "Detail/SelectAvatar/RenameButton"));
                Assert.True(game.RunUntil(() => UIInput.Describe().Contains(StringManager.GetString(540)), 60));
                Assert.Equal(pilot.Info.name, Singleton<PlayerManager>.Instance.PlayerInfo.name);
            }
        }
    }
}

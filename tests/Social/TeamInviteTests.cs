using Protocols;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class TeamInviteTests
    {
        // A friend's team invitation in the hub (the server's news of it) asks the pilot; the yes joins the team on the
        // server, and a yes to a team that broke up meanwhile is answered with the no-join hint.
        [Fact]
        public void AnInvitationIsAskedAndItsYesJoinsTheTeam()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), ace = Hub.Pilot(game, "Ace");
                var team = new StandInServer.Team { Id = 77, Owner = bee.Id };
                team.Members.Add(bee);
                game.Server.State.Teams.Add(team.Id, team);
                Hub.Enter(game, "Ace");

                Invite(game, ace, 78);
                Assert.True(game.RunUntil(() => Hub.Hinted(StringManager.GetString(20000075))));

                Invite(game, ace, team.Id);
                Assert.True(game.RunUntil(() => team.Members.Contains(ace) && Game.Shown<MultiplayerReadyPanel>()));
            }
        }

        private const string Room = "GameMain/bottomUI/MultiplayerReadyPanel(Clone)/";

        // The owner opens InvitePanel from an empty slot of the team room (a friend on its own connection).
        private static TeamRoomTests.Member ToInvitePanel(Game game)
        {
            TeamRoomTests.ToRoom(game);
            var bee = new TeamRoomTests.Member(game, "Bee");
            lock (game.Server.Lock)
            {
                StandInServer.Player ace = game.Server.State.FindPlayer(Singleton<PlayerManager>.Instance.PlayerInfo.id);
                ace.Friends[bee.Id] = game.Server.State.FindPlayer(bee.Id).Friends[ace.Id] = 1;
            }
            Assert.True(Game.Click(Room + "PlayerList/TeamList/Team_ItemBG_1/InviteButton"));
            Assert.True(TeamRoomTests.Wait(game, () => Game.Shown<InvitePanel>()));
            return bee;
        }

        private static string Row(string child)
        {
            return Hub.PathOf("InviteItem(Clone)") + "/" + child;
        }

        // The owner invites an online friend from the team room; the friend's no is told, then its yes fills the
        // room's slot.
        [Fact]
        public void TheOwnerInvitesAFriendWhoDeclinesThenJoins()
        {
            using (var game = new Game())
            {
                TeamRoomTests.Member bee = ToInvitePanel(game);
                Assert.True(TeamRoomTests.Wait(game, () => GameObject.Find("InviteItem(Clone)") != null));
                Assert.Equal("Bee", GameObject.Find(Row("Name")).GetComponent<UnityEngine.UI.Text>().text);
                Assert.True(Game.Click(Row("BackGround/BtnArea")));
                Assert.True(TeamRoomTests.Wait(game, () => bee.News != null));
                Assert.Equal(FriendNews.BattleWithFriends, bee.News.news);
                Assert.Equal(GlobalData.TeamID, bee.News.team_id);

                bee.Peer.Notify(new NtfRefuseTeam { teamID = bee.News.team_id, name = "Bee" });
                Assert.True(TeamRoomTests.Wait(game, () => Hub.Hinted("Bee" + StringManager.GetString("700154"))));
                bee.Peer.RequestAndReceive<ReqJoinTeam, AckJoinTeam>(new ReqJoinTeam { teamID = bee.News.team_id }, ack => { }, 5f);
                Assert.True(TeamRoomTests.Wait(game, () => GameObject.Find(Room + "PlayerList/TeamList/Team_ItemBG_1/PlayerItem/Ship/Name") != null));
                Assert.Equal("Bee", GameObject.Find(Room + "PlayerList/TeamList/Team_ItemBG_1/PlayerItem/Ship/Name").GetComponent<UnityEngine.UI.Text>().text);
                bee.Dispose();
            }
        }

        // Join by a typed team id: an empty or non-numeric id is hinted in the group; a team that exists takes the
        // pilot, and the room shows it.
        [Fact]
        public void AJoinByTeamIdChecksTheIdAndMovesThePilotIntoTheTeam()
        {
            using (var game = new Game())
            {
                TeamRoomTests.Member bee = ToInvitePanel(game);
                string group = Hub.PathOf("InvitePanel(Clone)") + "/JoinGame/";
                var hint = GameObject.Find(group + "AddFriendHint").GetComponent<UnityEngine.UI.Text>();
                Assert.True(Game.Click(group + "Group/OKBtn"));
                Assert.Equal(StringManager.GetString("700166"), hint.text);
                UnityEngine.UI.UIInput.Type(group + "Group/InputField", "12a");
                Assert.True(Game.Click(group + "Group/OKBtn"));
                Assert.Equal(StringManager.GetString("700204"), hint.text);

                long own = GlobalData.TeamID;
                long teamId = 0;
                bee.Peer.RequestAndReceive<ReqCreateTeam, AckCreateTeam>(new ReqCreateTeam { gameSubMode = GameSubMode.Pvp }, ack => teamId = ack.teamID, 5f);
                Assert.True(TeamRoomTests.Wait(game, () => teamId != 0));
                UnityEngine.UI.UIInput.Type(group + "Group/InputField", teamId.ToString());
                Assert.True(Game.Click(group + "Group/OKBtn"));
                Assert.True(TeamRoomTests.Wait(game, () => GlobalData.TeamID == teamId && bee.Team != null && bee.Team.battle_info.Count == 2));
                Assert.Equal("Bee", GameObject.Find(Room + "PlayerList/TeamList/Team_ItemBG_0/PlayerItem/Ship/Name").GetComponent<UnityEngine.UI.Text>().text);
                Assert.NotEqual(own, teamId);
                bee.Dispose();
            }
        }

        private static void Invite(Game game, StandInServer.Player to, long teamId)
        {
            lock (game.Server.Lock)
            {
                to.World.Send(new NtfFriendNews { player_id = 1, name = "Bee", news = FriendNews.BattleWithFriends, team_id = teamId });
            }
            Assert.True(game.RunUntil(() => Game.Shown<ChoosePopup>()));
            Assert.Equal(string.Format(StringManager.GetString(992), "Bee"), GameObject.Find(Hub.PathOf("ChoosePopup(Clone)") + "/Content/Text").GetComponent<UnityEngine.UI.Text>().text);
            // The yes of ChoosePopup is its BtnCancel (the popup's OnClickYes).
            Assert.True(Game.Click(Hub.PathOf("ChoosePopup(Clone)") + "/Content/BtnCancel"));
        }
    }
}

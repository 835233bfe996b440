using Protocols;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class TeamInviteTests
    {
        // J32: a friend's team invitation in the hub (the server's news of it) asks the pilot; the yes joins the team on the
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
                Assert.True(game.RunUntil(() => team.Members.Contains(ace)));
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

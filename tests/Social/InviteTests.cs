/*
 * Checks the invite-link flow. The add panel's invite button writes the share link to the Unity
 * log, and a link passed to FirebaseInvites.Receive makes the client send a friend request to the
 * pilot named in the link. Now and Link build links whose code is a Unix time in milliseconds,
 * which lets a test choose how old the link is.
 */
using System;
using Firebase.Invites;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class InviteTests
    {
        private static long Now(double minutesAgo = 0)
        {
            // Milliseconds since the Unix epoch, minutesAgo minutes back from now; Now(6) is six
            // minutes ago.
            return (long)(DateTime.UtcNow.AddMinutes(-minutesAgo) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        private static Uri Link(long friend, long code)
        {
            // friend is the id of the pilot to ask, and code is the time from Now that the age
            // check reads.
            return new Uri(string.Format("https://selrovia.page.link/gameteam?friend={0}&gameteam=0&type=5&code={1}", friend, code));
        }

        // The invite button of the add panel builds the pilot's share link; a link of a friend opened in the hub
        // sends that pilot a friend request.
        [Fact]
        public void AShareLinkIsBuiltAndAnOpenedLinkAsksItsPilotAsFriend()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), ace = Hub.Pilot(game, "Ace");
                Hub.Enter(game, "Ace");
                string shared = null;
                // The share link is only seen in the log. The handler keeps the last message
                // containing "?link=" and otherwise leaves the value it had.
                Application.LogCallback hear = (text, trace, type) => shared = text.Contains("?link=") ? text : shared;
                Application.logMessageReceived += hear;
                Assert.True(Game.Click(Hub.Bottom + "FriendBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<SocialPanel>()));
                Assert.True(Game.Click("GameMain/bottomUI/SocialPanel(Clone)/Group/FriendTitle/Button_Add"));
                Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/AddPanel") != null));
                Assert.True(Game.Click("GameMain/ScreenCenter/AddPanel/Button_Invite"));
                // Detached right after the click, so log messages from later steps cannot
                // overwrite shared.
                Application.logMessageReceived -= hear;
                // The query travels escaped inside the link's parameter, so the expected text is
                // escaped the same way.
                Assert.Contains(Uri.EscapeDataString("friend=" + ace.Id + "&gameteam=0"), shared);

                FirebaseInvites.Receive(Link(bee.Id, Now()));
                Assert.True(game.RunUntil(() => bee.FriendRequests.Contains(ace.Id)));
            }
        }

        // The link rule: a link older than five minutes is refused with a notice and asks nobody.
        [Fact]
        public void ALinkOlderThanFiveMinutesIsRefused()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), ace = Hub.Pilot(game, "Ace");
                Hub.Enter(game, "Ace");
                // Six minutes is past the five-minute limit.
                FirebaseInvites.Receive(Link(bee.Id, Now(6)));
                Assert.True(game.RunUntil(() => Game.Shown<ChoosePopup>()));
                Assert.Equal(StringManager.GetString("80834"), GameObject.Find(Hub.PathOf("ChoosePopup(Clone)") + "/Content/Text").GetComponent<UnityEngine.UI.Text>().text);
                // Runs for one second with no condition, giving a late request time to reach the
                // server before the empty check.
                game.RunUntil(() => false, 1f);
                Assert.Empty(bee.FriendRequests);
            }
        }
    }
}

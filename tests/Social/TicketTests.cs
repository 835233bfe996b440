/*
 * Drives the service panel's ticket tab through its UI and checks both the screen and the server's
 * stored posts. The tests open the panel from the hub and read the titles in the record list
 * through Topics. They fill in and send the ticket form through Write. Every check waits with
 * RunUntil, because the list and the hints change only once the server has answered.
 */
using System.Linq;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class TicketTests
    {
        private const string Panel = "GameMain/bottomUI/ServicePanel(Clone)/";
        /// <summary>
        /// Tickets and Submit are built on Panel, so a change to the panel's path moves every
        /// lookup in this class.
        /// </summary>
        private const string Tickets = Panel + "Content/CustomerServicePanel/CustomerServicePanelScrollView/";
        private const string Submit = Panel + "Bottom/SubmitBtn";

        private static string[] Topics()
        {
            GameObject list = GameObject.Find(Tickets + "RecordPanel/Content");
            // Before the list exists this returns an empty array instead of throwing, so a
            // RunUntil predicate can keep polling until it appears.
            if (list == null)
            {
                return new string[0];
            }
            Transform content = list.transform;
            // Children are read in order and inactive rows are skipped, so the result follows the
            // on-screen order; with one seeded ticket and one new one it is {"Old", "Crash"}.
            return Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(t => t.gameObject.activeSelf)
                .Select(t => t.Find("Title").GetComponent<Text>().text).ToArray();
        }

        private static void OpenTickets(Game game)
        {
            Assert.True(Game.Click(Hub.Bottom + "ServiceButton"));
            Assert.True(game.RunUntil(() => Game.Shown<ServicePanel>()));
            // The ticket tab's toggle is set only after the panel is shown, because its path does
            // not exist before then.
            Assert.True(UIInput.SetToggle(Panel + "BG/TopLeftPanel/ServiceTog", true));
        }

        private static void Write(string title, string message)
        {
            Assert.True(UIInput.Type(Tickets + "CustomerService/Title", title));
            Assert.True(UIInput.Type(Tickets + "CustomerService/Message", message));
            // The click's result is left unchecked, so Write also serves the cases where the
            // button is disabled.
            Game.Click(Submit);
        }

        // The service tab lists the pilot's tickets from the server; a new ticket is posted and listed.
        [Fact]
        public void TicketsAreListedAndANewOnePosted()
        {
            using (var game = new Game())
            {
                StandInServer.Player ace = Hub.Pilot(game, "Ace");
                // The ticket is seeded before the pilot enters, so it is in the list the tab
                // loads.
                game.Server.State.Posts.Add(new PostData { posterID = ace.Id, section = PostSection.PsProblemFeedback, title = "Old", topicID = 1 });
                Hub.Enter(game, "Ace");
                OpenTickets(game);
                Assert.True(game.RunUntil(() => Topics().SequenceEqual(new[] { "Old" })));

                // This first press of the bottom button opens the form, and Write's own press
                // sends it.
                Assert.True(Game.Click(Submit));
                Write("Crash", "On the second lap");
                Assert.True(game.RunUntil(() => Topics().SequenceEqual(new[] { "Old", "Crash" })));
                // The new ticket is the second child, after the seeded one.
                Transform crash = GameObject.Find(Tickets + "RecordPanel/Content").transform.GetChild(1);
                Assert.Equal(StringManager.GetString("alreadyask"), crash.Find("Label").GetComponent<Text>().text);
                Assert.True(Hub.Hinted(StringManager.GetString("PostSuccess_New")));
                // The ticket's message is stored as the post's brief.
                Assert.Equal("On the second lap", game.Server.State.Posts.Last().brief);
            }
        }

        // The ticket rules: an empty ticket cannot be sent, one of blanks is refused by the server, and a second ticket
        // right after one is refused as too soon.
        [Fact]
        public void EmptyBlankAndTooQuickTicketsAreRefused()
        {
            using (var game = new Game())
            {
                Hub.Pilot(game, "Ace");
                Hub.Enter(game, "Ace");
                OpenTickets(game);
                // NoRecord shows that the empty list has loaded before the form is used.
                Assert.True(game.RunUntil(() => GameObject.Find(Tickets + "RecordPanel/ViewParent/Viewport/TopicList/NoRecord") != null));
                Assert.True(Game.Click(Submit));

                Write("Crash", string.Empty);
                // With an empty message the button turns non-interactable, so nothing is sent.
                Assert.False(GameObject.Find(Submit).GetComponent<Button>().interactable);
                Write("  ", "  ");
                // A title and message of spaces get past the button but are refused, and the
                // refusal shows as a hint.
                Assert.True(game.RunUntil(() => Hub.Hinted(StringManager.GetString("context_1358"))));
                Write("Crash", "On the second lap");
                Assert.True(game.RunUntil(() => Topics().Length == 1));
                Assert.True(Game.Click(Submit));
                Write("Crash again", "And the third");
                // A ticket sent straight after an accepted one is refused with the cooldown hint,
                // so only one post is stored.
                Assert.True(game.RunUntil(() => Hub.Hinted(StringManager.GetString("PostError_Cooldown"))));
                Assert.Single(game.Server.State.Posts);
            }
        }
    }
}

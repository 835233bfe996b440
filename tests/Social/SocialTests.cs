/*
 * Checks the friend features against the server's player records: requests sent, answered and
 * removed, the request badge, the add-by-id checks, and chat. Rows reads the visible names in one
 * tab's list, Bubbles reads the visible chat lines of one bubble kind, and AddById opens the add
 * panel and submits an id. Together they let a test compare server sets such as FriendRequests and
 * Friends with what the panels show. Server records changed while the hub runs are changed under
 * game.Server.Lock.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class SocialTests
    {
        private const string Panel = "GameMain/bottomUI/SocialPanel(Clone)/";
        /// <summary>
        /// Path from a tab to its scroll view, shared by the request tab and the friend tab.
        /// </summary>
        private const string List = "/Toggle0/Text_g/Sprite_BaoCun0/Image_BaiSe/PlayerInformation/ScrollView";

        /// <summary>
        /// The name child differs per tab: Text_w on requests, Text_12 on friends.
        /// </summary>
        private static string[] Rows(string tab, string nameChild)
        {
            Transform content = GameObject.Find(Panel + tab + List).transform;
            return Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(t => t.gameObject.activeSelf)
                .Select(t => t.Find(nameChild).GetComponent<Text>().text).ToArray();
        }

        // A friend request sent by id; two requests answered, one accepted and one refused; the new friend removed.
        [Fact]
        public void FriendsAreAskedByIdAcceptedRefusedAndRemoved()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), cat = Hub.Pilot(game, "Cat"), dan = Hub.Pilot(game, "Dan"), ace = Hub.Pilot(game, "Ace");
                // Two requests are waiting before login.
                ace.FriendRequests.Add(cat.Id);
                ace.FriendRequests.Add(dan.Id);
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "FriendBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<SocialPanel>()));

                // The request lands in the other pilot's FriendRequests under the sender's id.
                AddById(game, bee.Id.ToString());
                Assert.True(game.RunUntil(() => bee.FriendRequests.Contains(ace.Id)));

                Assert.True(UIInput.SetToggle(Panel + "FriendApplyListToggle", true));
                // Requests are listed in the order they were added.
                Assert.True(game.RunUntil(() => Rows("FriendApplyPanel", "Text_w").SequenceEqual(new[] { "Cat", "Dan" })));
                // Button_Record accepts the first row, leaving only the second; Button_Edit then
                // refuses that one.
                Assert.True(Game.Click(Hub.PathOf("Button_Record")));
                Assert.True(game.RunUntil(() => Rows("FriendApplyPanel", "Text_w").SequenceEqual(new[] { "Dan" })));
                Assert.True(Game.Click(Hub.PathOf("Button_Edit")));
                Assert.True(game.RunUntil(() => Rows("FriendApplyPanel", "Text_w").Length == 0));
                // An acceptance makes the friendship on both records.
                Assert.True(ace.Friends.ContainsKey(cat.Id) && cat.Friends.ContainsKey(ace.Id));
                // A refusal makes no friendship and sends no request back.
                Assert.False(ace.Friends.ContainsKey(dan.Id) || dan.FriendRequests.Count > 0);

                Assert.True(UIInput.SetToggle(Panel + "FriendListToggle", true));
                Assert.True(game.RunUntil(() => Rows("FriendPanel", "Text_12").SequenceEqual(new[] { "Cat" })));
                Assert.True(Game.Click(Hub.PathOf("SocialFriendItem(Clone)")));
                Assert.True(game.RunUntil(() => Game.Shown<UserEventPopup>()));
                // The entry #612122 under #85340 leads to the delete question.
                Assert.True(Game.Click(Hub.PathOf("UserEventPopup(Clone)") + "/#85340/#612122"));
                Assert.True(game.RunUntil(() => Game.Shown<ChoosePopup>()));
                // The delete question shows its yes on BtnCancel (ChoosePopup swaps the two looks for it).
                Assert.True(Game.Click(Hub.PathOf("ChoosePopup(Clone)") + "/Content/BtnCancel"));
                Assert.True(game.RunUntil(() => Rows("FriendPanel", "Text_12").Length == 0));
                // A removal clears the friendship on both records.
                Assert.Empty(ace.Friends);
                Assert.Empty(cat.Friends);
            }
        }

        // A friend request arriving in the hub (the server's news of it) lights the friend button and the request tab.
        [Fact]
        public void ARequestArrivingInTheHubLightsTheFriendMarks()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), ace = Hub.Pilot(game, "Ace");
                Hub.Enter(game, "Ace");
                Assert.Null(GameObject.Find(Hub.Bottom + "FriendBtn/NewsPoint"));
                // The request is added and the notice sent under the server's lock, so the
                // server's thread sees both together.
                lock (game.Server.Lock)
                {
                    ace.FriendRequests.Add(bee.Id);
                    ace.World.Send(new Protocols.NtfFriendNews { player_id = bee.Id, name = "Bee", news = Protocols.FriendNews.FriendListChanged, friend_operation = Protocols.FriendOperation.Request });
                }
                Assert.True(game.RunUntil(() => GameObject.Find(Hub.Bottom + "FriendBtn/NewsPoint") != null));
                Assert.True(Game.Click(Hub.Bottom + "FriendBtn"));
                // The request tab shows its red dot once the panel opens.
                Assert.True(game.RunUntil(() => GameObject.Find(Panel + "FriendApplyListToggle/Toggle0/Text_g/Image_DianHong") != null));
            }
        }

        /// <summary>
        /// Opens the add panel fresh each time, types the id and submits it; panel-side errors show
        /// in AddPanel's Text_w.
        /// </summary>
        private static void AddById(Game game, string id)
        {
            Assert.True(Game.Click(Panel + "Group/FriendTitle/Button_Add"));
            Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/AddPanel") != null));
            Assert.True(UIInput.Type("GameMain/ScreenCenter/AddPanel/Toggle0/Toggle1/InputField0", id));
            Assert.True(Game.Click("GameMain/ScreenCenter/AddPanel/Toggle0/Toggle1/Button_0"));
        }

        // The friend rules: an id of other than digits is refused on the panel; a friend already made, or oneself, by the server.
        [Fact]
        public void AnAddByIdIsCheckedOnThePanelThenByTheServer()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), ace = Hub.Pilot(game, "Ace");
                ace.Friends[bee.Id] = bee.Friends[ace.Id] = 1;
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "FriendBtn"));
                Assert.True(game.RunUntil(() => Game.Shown<SocialPanel>()));

                AddById(game, "12a");
                // "12a" is refused on the panel before any request is sent.
                Assert.Equal(StringManager.GetString("400040"), GameObject.Find("GameMain/ScreenCenter/AddPanel/Text_w").GetComponent<Text>().text);
                AddById(game, bee.Id.ToString());
                // A pilot who is already a friend is refused by the server, which answers with a
                // hint.
                Assert.True(game.RunUntil(() => Hub.Hinted(StringManager.GetString("FriendAlreadyExist"))));
                AddById(game, ace.Id.ToString());
                // The player's own id is refused with FriendNotExist.
                Assert.True(game.RunUntil(() => Hub.Hinted(StringManager.GetString("FriendNotExist"))));
                // None of the three adds reached the other pilot.
                Assert.Empty(bee.FriendRequests);
            }
        }

        private static string[] Bubbles(string item, string text)
        {
            Transform content = GameObject.Find(Hub.PathOf("SocialChatPanel(Clone)") + "/ChatArea/List/Scroll View/Viewport/Content").transform;
            // Filters by clone name, so only bubbles of the given kind are read and other children
            // are skipped.
            return Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(t => t.gameObject.activeSelf && t.name == item + "(Clone)")
                .Select(t => t.Find(text).GetComponent<Text>().text).ToArray();
        }

        // A chat opened from an online friend's row: the line sent is taken by the server, the friend's answer shows;
        // a line to a player who is no longer a friend is refused.
        [Fact]
        public void AChatWithAnOnlineFriendSendsAndShowsTheLines()
        {
            using (var game = new Game())
            {
                StandInServer.Player bee = Hub.Pilot(game, "Bee"), ace = Hub.Pilot(game, "Ace");
                ace.Friends[bee.Id] = bee.Friends[ace.Id] = 1;
                // The friend must be online for the row to offer chat.
                bee.Info.state = Protocols.PlayerState.Online;
                Hub.Enter(game, "Ace");
                Assert.True(Game.Click(Hub.Bottom + "FriendBtn"));
                Assert.True(game.RunUntil(() => GameObject.Find("SocialFriendItem(Clone)") != null));
                Assert.True(Game.Click(Hub.PathOf("SocialFriendItem(Clone)")));
                Assert.True(game.RunUntil(() => Game.Shown<UserEventPopup>()));
                // The entry #612121 under #85340 opens the chat.
                Assert.True(Game.Click(Hub.PathOf("UserEventPopup(Clone)") + "/#85340/#612121"));
                Assert.True(game.RunUntil(() => Game.Shown<SocialChat>()));
                string chat = Hub.PathOf("SocialChatPanel(Clone)");
                Assert.Equal("Bee", GameObject.Find(chat + "/ChatArea/Title/Name_Text").GetComponent<Text>().text);

                Assert.True(UIInput.Type(chat + "/ChatArea/List/Scroll View/InputField", "hello"));
                Assert.True(Game.Click(chat + "/RightSide/DownSide/SendButton"));
                // The player's own line shows at once, before the server answers.
                Assert.Equal(new[] { "hello" }, Bubbles("ChatSelfItem", "RightSide/Content/HideArea/Output_Text"));
                game.RunUntil(() => false, 1f);
                // After a second with no Send Fail hint, the server is taken to have accepted the
                // line.
                Assert.False(Hub.Hinted(StringManager.GetString("Send Fail!!")));
                // The friend's answer, as the server passes a ReqChat of the friend on: under the sender's id.
                ace.World.Send(new Protocols.NtfFriendNews { player_id = bee.Id, name = "Bee", news = Protocols.FriendNews.Chat, message = "hi" });
                Assert.True(game.RunUntil(() => Bubbles("ChatOtherItem", "LeftSide/Content/HideArea/Output_Text").SequenceEqual(new[] { "hi" })));

                // A line to a player who is no longer a friend is refused by the server.
                lock (game.Server.Lock)
                {
                    // Both sides are cleared under the lock, so the server never sees a one-sided
                    // friendship.
                    ace.Friends.Clear();
                    bee.Friends.Clear();
                }
                Assert.True(UIInput.Type(chat + "/ChatArea/List/Scroll View/InputField", "still there?"));
                Assert.True(Game.Click(chat + "/RightSide/DownSide/SendButton"));
                // The server refuses the line and the client shows the Send Fail hint.
                Assert.True(game.RunUntil(() => Hub.Hinted(StringManager.GetString("Send Fail!!"))));
            }
        }
    }
}

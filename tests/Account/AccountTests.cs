/*
 * Drives the game's account flows end to end against a local server through the Game harness: each
 * test starts the game, clicks and types into UI paths built from the constants below, then lets
 * RunUntil run frames until a condition holds or its time budget runs out. State that outlives one
 * game (PlayerPrefData, Social.localUser, Facebook.Unity.FB, the CHANNEL meta-data) carries a flow
 * across a second game.Start, which plays the next launch on the same device; tests that change
 * sign-in state or the channel put it back in finally blocks. The server's State is read and
 * changed only under game.Server.Lock. The "Engine" collection keeps xUnit from running these
 * tests in parallel with others of that collection.
 */
using System.Collections.Generic;
using Protocols;
using SharpServer;
using StandInServer;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The account jobs from the start: consent, the logins, the pilot creation.
    [Collection("Engine")]
    public class AccountTests
    {
        /// <summary>
        /// Paths nest: Types lies under Login, and Agree and Guest lie under Types, so a change in
        /// the login panel's hierarchy needs only one edit here.
        /// </summary>
        private const string Login = "GameMain/bottomUI/LoginPanel(Clone)/";
        private const string Types = Login + "#73204/";
        /// <summary>
        /// Agree is a toggle nested below the node that the first test clicks to open a page, so
        /// the toggle and that link share a parent.
        /// </summary>
        private const string Agree = Types + "#73378/#73416/#73454";
        private const string Guest = Types + "#73354";
        /// <summary>
        /// Role roots every path into the pilot creation panel, and RoleName is its name input.
        /// </summary>
        private const string Role = "GameMain/ScreenCenter/CreatRolePanel(Clone)/";
        private const string RoleName = Role + "CreatRoleTrans/InputFieldBG/NameInputField";

        // Seconds of frames to wait for the network: frames run faster than the clock while BCrypt works.
        private const float Net = 300f;

        // The newest hint on screen.
        private static string Hint()
        {
            HintPopup hints = GameObject.Find("GameMain/popUI").GetComponentInChildren<HintPopup>();
            // The last child is taken as the newest hint; with no popup or no hint this yields
            // null, so a RunUntil comparing Hint() to a text keeps waiting instead of throwing.
            Transform last = hints == null || hints.transform.childCount == 0 ? null : hints.transform.GetChild(hints.transform.childCount - 1);
            return last == null ? null : last.Find("BG/Text").GetComponent<Text>().text;
        }

        /// <summary>
        /// Every Text under the hint popup in hierarchy order, or an empty list when there is no
        /// popup; used where the hint sought may not be the newest one.
        /// </summary>
        private static List<string> Hints()
        {
            HintPopup hints = GameObject.Find("GameMain/popUI").GetComponentInChildren<HintPopup>();
            var texts = new List<string>();
            foreach (Text text in hints == null ? new Text[0] : hints.GetComponentsInChildren<Text>())
            {
                texts.Add(text.text);
            }
            return texts;
        }

        /// <summary>
        /// Read on each access, so it follows the current game's PlayerManager.
        /// </summary>
        private static PlayerManager Players
        {
            get { return Singleton<PlayerManager>.Instance; }
        }

        // A guest's first login up to the pilot creation.
        private static void GuestToPilotCreation(Game game)
        {
            // Consent must be ticked first: the test with the unticked box shows each login button
            // then gives only a hint.
            Assert.True(UIInput.SetToggle(Agree, true));
            Assert.True(Game.Click(Guest));
            // RunUntil returns false once Net seconds of frames pass without the panel, and the
            // message names the step that stalled.
            Assert.True(game.RunUntil(() => Game.Shown<CreatRolePanel>(), Net), "no pilot creation");
        }

        // Names the pilot in the name form, then sends it.
        private static void CreatePilot(Game game, string name)
        {
            // StartGameBtn opens the name form; after submit, RoleInfoBtn sends the name, and
            // callers wait on PlayerInfo because the name only changes once the server answers.
            Assert.True(Game.Click(Role + "NormalInfoTrans/StartGameBtn"));
            Assert.True(UIInput.Type(RoleName, name));
            Assert.True(Game.Click(Role + "CreatRoleTrans/SubmitBtn"));
            Assert.True(Game.Click(Role + "NormalInfoTrans/RoleInfoBtn"));
        }

        [Fact]
        public void AGuestConsentsLogsInAndCreatesThePilot()
        {
            // Disposing the game at the end of the using block ends its server and engine state
            // before the next test.
            using (var game = new Game())
            {
                game.Start();
                Assert.True(Game.Click(Types + "#73378"));
                // Each link click is checked through Application.LastOpenedUrl, which records the
                // address the code asked to open.
                Assert.Equal("http://127.0.0.1/terms.html", Application.LastOpenedUrl);
                Assert.True(Game.Click(Types + "#73378/#73482/#73520"));
                Assert.Equal("http://127.0.0.1/privacy.html", Application.LastOpenedUrl);

                GuestToPilotCreation(game);
                // After the guest login the prefs keep the consent value, the Guest account type
                // and a generated guest name that starts with "guest".
                Assert.Equal("#67484", PlayerPrefData.ConsentAgreement);
                Assert.Equal((int)AccountType.Guest, PlayerPrefData.AccountType);
                Assert.StartsWith("guest", PlayerPrefData.GuestAccount);
                CreatePilot(game, "Ace");
                // The name arrives from the server, so the check polls instead of asserting right
                // after the clicks.
                Assert.True(game.RunUntil(() => Players.PlayerInfo.name == "Ace", Net), "the pilot is not created");
                Assert.Equal("avatar1", Players.PlayerInfo.avatar);
            }
        }

        [Fact]
        public void UntickedConsentRefusesEveryLoginButton()
        {
            using (var game = new Game())
            {
                game.Start();
                // The three buttons under Types are pressed in turn; Hint() reads the newest hint,
                // so each round checks the hint its own click raised.
                foreach (string button in new[] { "#73354", "#73328", "#73248" })
                {
                    Assert.True(Game.Click(Types + button));
                    Assert.Equal("#74674", Hint());
                }
                // No click opened a connection while consent was unticked.
                Assert.False(Players.IsConnected());
            }
        }

        [Fact]
        public void TheNextStartLogsTheKeptGuestInAndAFailedOneOffersTheCardAndTheSwitch()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                CreatePilot(game, "Ace");
                Assert.True(game.RunUntil(() => Players.PlayerInfo.name == "Ace", Net));
                // The player id is kept to prove that the later launches bring back the same
                // pilot.
                long id = Players.PlayerID;

                // Second launch: the guest kept in the prefs logs in by itself, so the guest
                // button is not found on the login panel.
                game.Start();
                Assert.Null(GameObject.Find(Types + "#73354"));
                Assert.True(game.RunUntil(() => Players.IsConnected() && Players.PlayerID == id, Net), "no auto-login");

                // Third launch with the server stopped: the login fails, and a card under Login
                // shows the kept player id.
                game.Server.Stop();
                game.Start();
                Assert.True(game.RunUntil(() => GameObject.Find(Login + "#73558") != null, Net), "no last-login card");
                Assert.Equal(id.ToString(), GameObject.Find(Login + "#73558/#73614").GetComponent<Text>().text);
                // A button on the card closes it and brings back the login buttons, the guest one
                // active again.
                Assert.True(Game.Click(Login + "#73558/#73590"));
                Assert.Null(GameObject.Find(Login + "#73558"));
                Assert.True(GameObject.Find(Types + "#73354").activeInHierarchy);
            }
        }

        [Fact]
        public void ABlankLongOrTakenNameIsRefused()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                CreatePilot(game, "Ace");
                // The first pilot stays on the server, which makes its name taken for the second
                // guest below.
                Assert.True(game.RunUntil(() => Players.PlayerInfo.name == "Ace", Net));

                // Another device: a new guest.
                PlayerPrefData.GuestAccount = PlayerPrefData.AccountUserName = string.Empty;
                // Clearing the guest account and the account user name makes this launch behave
                // like a new device, so a second guest is created.
                game.Start();
                GuestToPilotCreation(game);
                Assert.True(Game.Click(Role + "NormalInfoTrans/StartGameBtn"));
                // A name of spaces only keeps the submit button disabled.
                Assert.True(UIInput.Type(RoleName, "   "));
                Assert.False(GameObject.Find(Role + "CreatRoleTrans/SubmitBtn").GetComponent<Button>().interactable);
                // Seventeen characters are too long: the form shows the string table's entry 822
                // and keeps submit disabled.
                Assert.True(UIInput.Type(RoleName, "Abcdefghijklmnopq"));
                Assert.Equal(StringManager.GetString("822"), GameObject.Find(Role + "CreatRoleTrans/Error/ErrorMsg").GetComponent<Text>().text);
                Assert.False(GameObject.Find(Role + "CreatRoleTrans/SubmitBtn").GetComponent<Button>().interactable);

                // A taken name passes the form's checks, so only the server refuses it; the
                // refusal shows as the RoleExist name of RenameError and the panel stays open.
                Assert.True(UIInput.Type(RoleName, "Ace"));
                // StartGameBtn was already clicked above, so only submit and send are repeated
                // here.
                Assert.True(Game.Click(Role + "CreatRoleTrans/SubmitBtn"));
                Assert.True(Game.Click(Role + "NormalInfoTrans/RoleInfoBtn"));
                Assert.True(game.RunUntil(() => Hint() == RenameError.RoleExist.ToString(), Net), "no name error");
                Assert.True(Game.Shown<CreatRolePanel>());
            }
        }

        [Fact]
        public void NotSignedInGivesTheFailureHintAndAGooglePlayUserReachesTheServer()
        {
            // Social.localUser is shared between tests; the finally block turns the sign-in answer
            // off and clears the authenticated flag that a successful sign-in leaves set.
            var user = (LocalUser)Social.localUser;
            using (var game = new Game())
            {
                try
                {
                    game.Start();
                    Assert.True(UIInput.SetToggle(Agree, true));
                    Assert.True(Game.Click(Types + "#73328"));
                    // This button's failure hint comes after some frames, hence RunUntil, while
                    // the next button's hint is checked right after its click.
                    Assert.True(game.RunUntil(() => Hint() == "#74386 #74442"), "no Facebook failure");
                    Assert.True(Game.Click(Types + "#73248"));
                    Assert.Equal("#74386 #74636", Hint());

                    // With a positive answer and an id and name set, the same button now signs in,
                    // reaches pilot creation and keeps the sign-in name as the account user name.
                    user.AuthenticateAnswer = true;
                    user.SetUserID("g-4711");
                    user.SetUserName("Gina");
                    Assert.True(Game.Click(Types + "#73248"));
                    Assert.True(game.RunUntil(() => Game.Shown<CreatRolePanel>(), Net), "no pilot creation");
                    Assert.Equal((int)AccountType.GooglePlay, PlayerPrefData.AccountType);
                    Assert.Equal("Gina", PlayerPrefData.AccountUserName);
                }
                finally
                {
                    user.AuthenticateAnswer = false;
                    user.SetAuthenticated(false);
                }
            }
        }

        // A Facebook user signed in reaches the server; the login reads the account's picture and name from the
        // Graph addresses it builds (hidden strings).
        [Fact]
        public void AFacebookUserReachesTheServerWithItsGraphProfile()
        {
            using (var game = new Game())
            {
                try
                {
                    game.Start();
                    Assert.True(UIInput.SetToggle(Agree, true));
                    // The login reads the access token's user id and the user name set here; both
                    // are cleared in the finally block.
                    Facebook.Unity.FB.Profile = new Facebook.Unity.AccessToken("token-2", "fb-77");
                    Facebook.Unity.FB.UserName = "Fay";
                    Assert.True(Game.Click(Types + "#73328"));
                    Assert.True(game.RunUntil(() => Game.Shown<CreatRolePanel>(), Net), "no pilot creation");
                    Assert.Equal((int)AccountType.Facebook, PlayerPrefData.AccountType);
                    // The name reaches GlobalData only after the profile was read during the
                    // login.
                    Assert.Equal("Fay", GlobalData.FacebookUsername);
                }
                finally
                {
                    Facebook.Unity.FB.Profile = null;
                    Facebook.Unity.FB.LogOut();
                }
            }
        }

        [Fact]
        public void TheLobbyKeepsTheClockAndLogsInAgainAfterADrop()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                long id = Players.PlayerID;
                // A server time above zero shows the clock was synced with the server.
                Assert.True(game.RunUntil(() => Players.ServerTime > 0, Net), "no clock sync");

                game.Server.Stop();
                // The client first has to notice the stop, then shows the reconnect hint.
                Assert.True(game.RunUntil(() => !Players.IsConnected(), Net));
                Assert.Equal("Connection lost. Reconnecting…", Hint());
                // The server comes back on the same login port, and the reconnect must keep the
                // same player id.
                game.Server.Start(game.Server.LoginPort);
                Assert.True(game.RunUntil(() => Players.IsConnected(), Net), "no reconnect");
                Assert.Equal(id, Players.PlayerID);
            }
        }

        // Another device logs in as the same guest through the login and world servers; its two clients.
        private static Client[] LoginElsewhere(string guest)
        {
            // Index 0 is the login connection and index 1 the world connection; index 1 starts as
            // an idle client so a caller can dispose both even if the login never finishes.
            var clients = new Client[2];
            clients[1] = new Client("Elsewhere", 65536, 65536, 32000, (type, peer) => { });
            clients[0] = new Client("ElsewhereLogin", 65536, 65536, 32000, (type, peer) =>
            {
                if (type != PeerEventType.Connected)
                {
                    return;
                }
                // The pre-login answer gives the salt and timestamp the digest is built from.
                peer.RequestAndReceive<ReqPreLogin, AckPreLogin>(new ReqPreLogin { account = guest, accountType = AccountType.Guest }, pre =>
                {
                    // A guest has an empty password: it is hashed with the account's salt, the
                    // timestamp is appended, and that string is hashed again with a fresh salt.
                    string digest = BCrypt.Net.BCrypt.HashPassword(BCrypt.Net.BCrypt.HashPassword(string.Empty, pre.salt) + pre.timestamp);
                    peer.RequestAndReceive<ReqLogin, AckLogin>(new ReqLogin { account = guest, digest = digest, version = Utility.GetClientVersion() }, ack =>
                    {
                        // On a login answer the idle client is replaced by one that connects to
                        // the world server named in the answer and verifies with its id and token.
                        clients[1].Dispose();
                        clients[1] = new Client("Elsewhere", 65536, 65536, 32000, (t, world) =>
                        {
                            if (t == PeerEventType.Connected)
                            {
                                world.Request(new ReqVerifyWorld { id = ack.id, token = ack.token });
                            }
                        });
                        clients[1].Connect(ack.worldsvr_ip, ack.worldsvr_port, 0, 0f);
                    }, 30f);
                }, 30f);
            });
            // The port is the part of PlayerPrefData.Ip after the colon, e.g. "host:7000" gives
            // 7000.
            clients[0].Connect(GameServer.Host, int.Parse(PlayerPrefData.Ip.Split(':')[1]), 0, 0f);
            return clients;
        }

        [Fact]
        public void ALoginElsewhereKicksThisOne()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                Client[] elsewhere = LoginElsewhere(PlayerPrefData.GuestAccount);
                // Hints() is used because other hints may stand after the kick message; the
                // clients are disposed only after the wait.
                Assert.True(game.RunUntil(() => Hints().Contains("Your account logged in elsewhere."), Net), "not kicked");
                elsewhere[0].Dispose();
                elsewhere[1].Dispose();
            }
        }

        [Fact]
        public void TheBackKeyAsksAndQuits()
        {
            using (var game = new Game())
            {
                game.Start();
                // The key is held until the prompt shows, for at most one second, then released so
                // later frames do not read it as held.
                Input.SetKey(KeyCode.Escape, true);
                Assert.True(game.RunUntil(() => GameObject.Find("GameMain/ScreenCenter/ChoosePopup(Clone)") != null, 1f), "no quit prompt");
                Input.SetKey(KeyCode.Escape, false);
                Assert.Equal("Press back again to quit.", GameObject.Find("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/Text").GetComponent<Text>().text);
                // The code's yes is the left button (BtnCancel), drawn with the confirm sprite.
                Application.QuitRequested = false;
                Assert.True(Game.Click("GameMain/ScreenCenter/ChoosePopup(Clone)/Content/BtnCancel"));
                Assert.True(Application.QuitRequested);
                Application.QuitRequested = false;
            }
        }

        private const string Members = "GameMain/bottomUI/UserInfoPanel(Clone)/Detail/MembersCenter/";

        // The hub's head opens the profile; its account tab shows the account part for the kept account type.
        private static void OpenAccountTab(Game game)
        {
            // Hub.Main roots the hub's paths; the head icon opens the profile panel, and its
            // toggle switches to the account tab.
            Assert.True(Game.Click(Hub.Main + "Title/HeadIcon/Plane"));
            Assert.True(game.RunUntil(() => Game.Shown<UserInfoPanel>()));
            Assert.True(UIInput.SetToggle("GameMain/bottomUI/UserInfoPanel(Clone)/Summary/Toggle_Account", true));
        }

        [Fact]
        public void AGuestBindsGooglePlayInTheAccountTabAndLogsInWithItNextTime()
        {
            var user = (LocalUser)Social.localUser;
            using (var game = new Game())
            {
                try
                {
                    // Hub.Enter returns the server's player for the guest, whose id the relaunch
                    // below must bring back.
                    StandInServer.Player pilot = Hub.Enter(game);
                    OpenAccountTab(game);
                    user.AuthenticateAnswer = true;
                    user.SetUserID("g-0815");
                    user.SetUserName("Gina");
                    Assert.True(Game.Click(Members + "Middle/GoogleButton"));
                    // Binding changes the kept account type, clears the guest account, shows the
                    // sign-in name and removes the bind button.
                    Assert.True(game.RunUntil(() => PlayerPrefData.AccountType == (int)AccountType.GooglePlay, Net), "not bound");
                    Assert.Equal("Account linked.", Hint());
                    Assert.Equal(string.Empty, PlayerPrefData.GuestAccount);
                    Assert.Equal("Gina", GameObject.Find(Members + "UpgradeRoot/UserNameText").GetComponent<Text>().text);
                    Assert.Null(GameObject.Find(Members + "Middle/GoogleButton"));

                    // The relaunch logs in with the bound account to the same player.
                    game.Start();
                    Assert.True(game.RunUntil(() => Players.IsConnected() && Players.PlayerID == pilot.Id, Net), "no login with the bound account");
                }
                finally
                {
                    user.AuthenticateAnswer = false;
                    user.SetAuthenticated(false);
                }
            }
        }

        // Binding with Facebook: the signed-in account's picture and name come from the Graph API, then the guest is bound.
        [Fact]
        public void AGuestBindsFacebookWithItsGraphProfile()
        {
            using (var game = new Game())
            {
                try
                {
                    Hub.Enter(game);
                    OpenAccountTab(game);
                    Facebook.Unity.FB.Profile = new Facebook.Unity.AccessToken("token-1", "fb-42");
                    Facebook.Unity.FB.UserName = "Finn";
                    // In the account tab this frame starts the Facebook bind.
                    Assert.True(Game.Click(Members + "Middle/AvatarFrame"));
                    Assert.True(game.RunUntil(() => PlayerPrefData.AccountType == (int)AccountType.Facebook, Net), "not bound");
                    // With its picture, the name stands on the account button.
                    Assert.Equal(256, GlobalData.FacebookAvatar.width);
                    Assert.Equal("Finn", GameObject.Find(Members + "UpgradeRoot/UpgradeButton/Account").GetComponent<Text>().text);
                }
                finally
                {
                    Facebook.Unity.FB.Profile = null;
                    Facebook.Unity.FB.LogOut();
                }
            }
        }

        // Binding's rules: not signed in to Google Play or Facebook gives the code's failure hint; an id bound
        // before is refused by the server (the guest stays a guest).
        [Fact]
        public void BindingNeedsASignInAndAnIdNotTaken()
        {
            var user = (LocalUser)Social.localUser;
            // Each pre-upgrade answer's error code is collected through
            // ServerConnectManager.OnUpgradeEvent; the listener is removed in finally, null-safe
            // in case Hub.Enter failed before the manager was read.
            var answers = new List<AccountUpgradeError>();
            ServerConnectManager logins = null;
            UnityEngine.Events.UnityAction<AckPreAccountUpgrade> onPre = ack => answers.Add(ack.error_code);
            using (var game = new Game())
            {
                try
                {
                    Hub.Enter(game);
                    logins = SingletonTemplate<ServerConnectManager>.Instance;
                    logins.OnUpgradeEvent.AddListener(onPre);
                    OpenAccountTab(game);
                    // Unsigned, the bind button fails at once with a single hint; the other
                    // sign-in fails after frames, so the wait is for a second hint.
                    Assert.True(Game.Click(Members + "Middle/GoogleButton"));
                    Assert.Equal(new[] { "Google sign-in failed." }, Hints());
                    Assert.True(Game.Click(Members + "Middle/AvatarFrame"));
                    Assert.True(game.RunUntil(() => Hints().Count == 2), "no Facebook failure");
                    Assert.Equal("Facebook sign-in failed.", Hint());

                    lock (game.Server.Lock)
                    {
                        // The account uses the id localUser reports below and points at a new
                        // player, so the server sees the id as already bound.
                        game.Server.State.Accounts.Add("g-0815", new Account { Name = "g-0815", Type = AccountType.GooglePlay, PlayerId = game.Server.State.NewPlayer().Id });
                    }
                    user.AuthenticateAnswer = true;
                    user.SetUserID("g-0815");
                    Assert.True(Game.Click(Members + "Middle/GoogleButton"));
                    Assert.True(game.RunUntil(() => answers.Count == 1, Net));
                    // The server refuses with NicknameExist, and the device keeps the Guest
                    // account type.
                    Assert.Equal(AccountUpgradeError.NicknameExist, answers[0]);
                    Assert.Equal((int)AccountType.Guest, PlayerPrefData.AccountType);
                }
                finally
                {
                    logins?.OnUpgradeEvent.RemoveListener(onPre);
                    user.AuthenticateAnswer = false;
                    user.SetAuthenticated(false);
                }
            }
        }

        private const string Password = "GameMain/ScreenCenter/ChangePasswordPopup(Clone)/Frame/";

        // A returning pilot with an id and password account (e-mail "pilot@mail.com"), kept on this device: the start logs it in.
        private static void EnterWithAccount(Game game)
        {
            AddAccount(game, "pilot@mail.com");
            game.Start();
            // The account prefs are written between the two starts; the second start reads them
            // and logs straight into the hub.
            PlayerPrefData.AccountType = (int)AccountType.SelreZo;
            PlayerPrefData.SelreZoAccount = PlayerPrefData.AccountUserName = "pilot@mail.com";
            PlayerPrefData.SelreZoPassword = "aB1_flight";
            game.Start();
            Assert.True(game.RunUntil(() => Game.Shown<MainPanel>(), Net), "the hub is not shown");
            OpenAccountTab(game);
            // This longer id is expected with a trailing dot after the mask, unlike the short id
            // checked in the official channel test.
            Assert.Equal("pil****.", GameObject.Find(Members + "LoginRoot/UserNameText").GetComponent<Text>().text);
            // The change password button opens the popup that the Password constant roots.
            Assert.True(Game.Click(Members + "LoginRoot/ChangePasswordButton"));
            Assert.True(game.RunUntil(() => Game.Shown<ChangePasswordPopup>()));
        }

        // A returning pilot (tutorial done) with an id and password account on the server, password "aB1_flight".
        private static void AddAccount(Game game, string name)
        {
            lock (game.Server.Lock)
            {
                // Each account gets a new player named "Pilot" plus its id, the first avatar in
                // its list, and the guidance flag, so the login goes to the hub instead of pilot
                // creation.
                StandInServer.Player player = game.Server.State.NewPlayer();
                player.Info.name = "Pilot" + player.Id;
                player.Info.avatar = player.Items.avatar_list[0].id;
                player.Data.flags = (long)PlayerFlags.GuidanceFinshed;
                // The server keeps the salt and the BCrypt hash of the password, never the
                // password itself.
                string salt = BCrypt.Net.BCrypt.GenerateSalt();
                game.Server.State.Accounts.Add(name, new Account { Name = name, Type = AccountType.SelreZo, Salt = salt, Hash = BCrypt.Net.BCrypt.HashPassword("aB1_flight", salt), PlayerId = player.Id });
            }
        }

        // A build for the official channel (the channel the code names by a hidden string; its key in the manifest and
        // ChannelConfig) logs in by id and password: the form's checks, a wrong password, then the hub. Its other button
        // opens the register form.
        [Fact]
        public void TheOfficialChannelLogsInByIdAndPassword()
        {
            const string form = Login + "#73668/";
            // The CHANNEL meta-data is saved here and restored in finally, since it is shared by
            // every later game.
            string channel = AndroidJavaObject.MetaData["CHANNEL"];
            AndroidJavaObject.MetaData["CHANNEL"] = "#63190";
            using (var game = new Game())
            {
                try
                {
                    AddAccount(game, "pilot_1");
                    game.Start();
                    Assert.True(UIInput.SetToggle(Agree, true));
                    // On this channel the first button opens the register popup, which a child of
                    // it closes.
                    Assert.True(Game.Click(Types + "#73248"));
                    Assert.True(game.RunUntil(() => Game.Shown<RegisterPopup>()));
                    Assert.True(Game.Click("GameMain/ScreenCenter/RegisterPopup(Clone)/#84882"));

                    Assert.True(Game.Click(Types + "#73328"));
                    Text error = GameObject.Find(form + "#73898").GetComponent<Text>();
                    // A three-letter id shows its error on typing, a weak password only on the
                    // submit click, and a wrong password only after the server answers.
                    Assert.True(UIInput.Type(form + "#73804", "pil"));
                    Assert.Equal("#74734", error.text);
                    Assert.True(UIInput.Type(form + "#73804", "pilot_1"));
                    Assert.True(UIInput.Type(form + "#73850", "weak"));
                    Assert.True(Game.Click(form + "#73774"));
                    Assert.Equal("#74754", error.text);
                    Assert.True(UIInput.Type(form + "#73850", "aB1_other"));
                    Assert.True(Game.Click(form + "#73774"));
                    Assert.True(game.RunUntil(() => error.text == "#74018", Net), "no password error");

                    Assert.True(UIInput.Type(form + "#73850", "aB1_flight"));
                    Assert.True(Game.Click(form + "#73774"));
                    Assert.True(game.RunUntil(() => Game.Shown<MainPanel>(), Net), "the hub is not shown");
                    // The prefs keep the id and a BCrypt hash that verifies against the password,
                    // not the password itself.
                    Assert.Equal("pilot_1", PlayerPrefData.SelreZoAccount);
                    Assert.NotEqual("aB1_flight", PlayerPrefData.SelreZoPassword);
                    Assert.True(BCrypt.Net.BCrypt.Verify("aB1_flight", PlayerPrefData.SelreZoPassword));
                    // An id of ten characters or fewer shows its first three in the account tab.
                    OpenAccountTab(game);
                    Assert.Equal("pil****", GameObject.Find(Members + "LoginRoot/UserNameText").GetComponent<Text>().text);
                }
                finally
                {
                    AndroidJavaObject.MetaData["CHANNEL"] = channel;
                }
            }
        }

        // The code the stand-in server sent for the account (it has no mail).
        private static string SentCode(Game game)
        {
            string code = null;
            // The code is read from the server's State under its lock; TryGetValue fills the
            // captured variable when the wait ends.
            Assert.True(game.RunUntil(() => { lock (game.Server.Lock) { return game.Server.State.Codes.TryGetValue("pilot@mail.com", out code); } }, Net), "no code sent");
            return code;
        }

        /// <summary>
        /// The error text under the given field of the change password form.
        /// </summary>
        private static string Error(string field)
        {
            return GameObject.Find(Password + field + "/ErrorText").GetComponent<Text>().text;
        }

        [Fact]
        public void TheAccountTabChangesThePasswordWithTheMailedCode()
        {
            using (var game = new Game())
            {
                EnterWithAccount(game);
                // Order: the address, the code request, the sent code, the new password twice,
                // then the sure button.
                Assert.True(UIInput.Type(Password + "EmailInput/Input", "pilot@mail.com"));
                Assert.True(Game.Click(Password + "VerifyCodeInput/Button"));
                Assert.True(UIInput.Type(Password + "VerifyCodeInput/Input", SentCode(game)));
                Assert.True(UIInput.Type(Password + "PasswordInput/Input", "cD2.sky"));
                Assert.True(UIInput.Type(Password + "PasswordAgainInput/Input", "cD2.sky"));
                Assert.True(Game.Click(Password + "SureButton"));
                Assert.True(game.RunUntil(() => !Game.Shown<ChangePasswordPopup>(), Net), "the popup stays");
                // The device keeps the account's salted hash, not the password.
                Assert.NotEqual("cD2.sky", PlayerPrefData.SelreZoPassword);
                Assert.True(BCrypt.Net.BCrypt.Verify("cD2.sky", PlayerPrefData.SelreZoPassword));
                Assert.Equal("ChangePasswordSuccess", Hint());

                // The relaunch logs in with the hash kept for the new password.
                game.Start();
                Assert.True(game.RunUntil(() => Game.Shown<MainPanel>(), Net), "no login with the new password");
            }
        }

        // The form's checks on the sure button, then a wrong code that the server refuses.
        [Fact]
        public void TheFormChecksItsFieldsAndTheServerRefusesAWrongCode()
        {
            using (var game = new Game())
            {
                EnterWithAccount(game);
                Assert.True(UIInput.Type(Password + "EmailInput/Input", "pilot"));
                Assert.True(UIInput.Type(Password + "PasswordInput/Input", "weak"));
                Assert.True(UIInput.Type(Password + "PasswordAgainInput/Input", "other"));
                // Each bad field shows its string key as its error text.
                Assert.True(Game.Click(Password + "SureButton"));
                Assert.Equal("Login.StillError", Error("EmailInput"));
                Assert.Equal("ChangePasswordPopup.StillPasswordError", Error("PasswordInput"));
                Assert.Equal("ChangePasswordPopup.StillPasswordAgainError", Error("PasswordAgainInput"));

                Assert.True(UIInput.Type(Password + "EmailInput/Input", "pilot@mail.com"));
                Assert.True(Game.Click(Password + "VerifyCodeInput/Button"));
                string code = SentCode(game);
                // The typed code always differs from the sent one: a sent "123456" gets "654321",
                // any other code gets "123456".
                Assert.True(UIInput.Type(Password + "VerifyCodeInput/Input", code == "123456" ? "654321" : "123456"));
                Assert.True(UIInput.Type(Password + "PasswordInput/Input", "cD2.sky"));
                Assert.True(UIInput.Type(Password + "PasswordAgainInput/Input", "cD2.sky"));
                Assert.True(Game.Click(Password + "SureButton"));
                Assert.True(game.RunUntil(() => Error("VerifyCodeInput") == "ChangePasswordPopup.ReInput", Net), "no code error");
                // The refused change leaves the old password's hash in the prefs.
                Assert.True(BCrypt.Net.BCrypt.Verify("aB1_flight", PlayerPrefData.SelreZoPassword));
            }
        }

        private const string Register = "GameMain/ScreenCenter/RegisterPopup(Clone)/";

        /// <summary>
        /// The text of a label in the register popup.
        /// </summary>
        private static string Label(string name)
        {
            return GameObject.Find(Register + name).GetComponent<Text>().text;
        }

        // A build for the dev channel (its manifest's CHANNEL) registers from the account tab: the submit waits for
        // the agreement, the form's checks, an id the server holds, then a new id that logs in and names its pilot.
        [Fact]
        public void TheDevChannelRegistersAnAccountFromTheAccountTab()
        {
            string channel = AndroidJavaObject.MetaData["CHANNEL"];
            // On this channel the bind button in the account tab opens the register popup instead
            // of a sign-in.
            AndroidJavaObject.MetaData["CHANNEL"] = "DevChannel";
            using (var game = new Game())
            {
                try
                {
                    StandInServer.Player guest = Hub.Enter(game);
                    OpenAccountTab(game);
                    Assert.True(Game.Click(Members + "Middle/GoogleButton"));
                    Assert.True(game.RunUntil(() => Game.Shown<RegisterPopup>()));
                    Assert.True(UIInput.Type(Register + "#83394", "flyer"));
                    Assert.True(UIInput.Type(Register + "#83566", "aB1_flight"));
                    Assert.True(UIInput.Type(Register + "#83648", "aB1_other"));
                    // Submit stays disabled until the agreement toggle is ticked.
                    Assert.False(GameObject.Find(Register + "#85196").GetComponent<Button>().interactable);
                    Assert.True(UIInput.SetToggle(Register + "#85158", true));
                    Assert.True(Game.Click(Register + "#85196"));
                    // Passwords that differ give errors on two labels, so no request is sent.
                    Assert.Equal("#83878", Label("#83430"));
                    Assert.Equal("#83900", Label("#83704"));

                    Assert.True(UIInput.Type(Register + "#83394", "taken_1"));
                    // The id is made taken on the server only before this submit; the server
                    // checks it when the request arrives.
                    lock (game.Server.Lock)
                    {
                        game.Server.State.Accounts.Add("taken_1", new Account { Name = "taken_1" });
                    }
                    Assert.True(UIInput.Type(Register + "#83648", "aB1_flight"));
                    Assert.True(Game.Click(Register + "#85196"));
                    Assert.True(game.RunUntil(() => Label("#83430") == "#85228", Net), "no taken-id error");

                    Assert.True(UIInput.Type(Register + "#83394", "flyer_7"));
                    Assert.True(Game.Click(Register + "#85196"));
                    Assert.True(game.RunUntil(() => Game.Shown<CreatRolePanel>(), Net), "no pilot creation");
                    Assert.False(Game.Shown<RegisterPopup>());
                    // Registering makes a new player, not the guest, and the server keeps the
                    // account with the SelreZo type.
                    Assert.NotEqual(guest.Id, Players.PlayerID);
                    Assert.Equal(AccountType.SelreZo, game.Server.State.Accounts["flyer_7"].Type);
                }
                finally
                {
                    AndroidJavaObject.MetaData["CHANNEL"] = channel;
                }
            }
        }

        [Fact]
        public void TheAccountTabLogsOutBackToTheLoginSceneWithTheLoginTypes()
        {
            using (var game = new Game())
            {
                Hub.Enter(game);
                OpenAccountTab(game);
                // A guest's account tab has no id and password part.
                Assert.Null(GameObject.Find(Members + "LoginRoot"));
                Assert.True(Game.Click(Members + "Middle/LogoutButton"));
                // Logging out leads back to the login scene with the guest button, drops the
                // connection and clears the account user name.
                Assert.True(game.RunUntil(() => GameObject.Find(Guest) != null && !Game.Shown<MainPanel>(), Net), "not back at the login");
                Assert.False(Players.IsConnected());
                Assert.Equal(string.Empty, PlayerPrefData.AccountUserName);
                Assert.Equal(SceneType.Login, SingletonTemplate<MySceneManager>.Instance.m_currentSceneType);
            }
        }

        [Fact]
        public void TheStartKeepsTheMaintenancePlanTheServerHandsOut()
        {
            using (var game = new Game())
            {
                // The plan is given in Unix milliseconds, five minutes ahead (5 × 60000 = 300000
                // ms), and the start keeps it and the 60-minute duration unchanged.
                game.Server.MaintainingTime = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 5 * 60000;
                game.Server.MaintenanceMinutes = 60;
                game.Start();
                Assert.Equal(game.Server.MaintainingTime, GameMain.Instance.m_maintainingTime);
                Assert.Equal(60, GameMain.Instance.m_durationTime);
            }
        }
    }
}

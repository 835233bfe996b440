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
        private const string Login = "GameMain/bottomUI/LoginPanel(Clone)/";
        private const string Types = Login + "#73204/";
        private const string Agree = Types + "#73378/#73416/#73454";
        private const string Guest = Types + "#73354";
        private const string Role = "GameMain/ScreenCenter/CreatRolePanel(Clone)/";
        private const string RoleName = Role + "CreatRoleTrans/InputFieldBG/NameInputField";

        // Seconds of frames to wait for the network: frames run faster than the clock while BCrypt works.
        private const float Net = 300f;

        // The newest hint on screen.
        private static string Hint()
        {
            HintPopup hints = GameObject.Find("GameMain/popUI").GetComponentInChildren<HintPopup>();
            Transform last = hints == null || hints.transform.childCount == 0 ? null : hints.transform.GetChild(hints.transform.childCount - 1);
            return last == null ? null : last.Find("BG/Text").GetComponent<Text>().text;
        }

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

        private static PlayerManager Players
        {
            get { return Singleton<PlayerManager>.Instance; }
        }

        // A guest's first login up to the pilot creation.
        private static void GuestToPilotCreation(Game game)
        {
            Assert.True(UIInput.SetToggle(Agree, true));
            Assert.True(Game.Click(Guest));
            Assert.True(game.RunUntil(() => Game.Shown<CreatRolePanel>(), Net), "no pilot creation");
        }

        // Names the pilot in the name form, then sends it.
        private static void CreatePilot(Game game, string name)
        {
            Assert.True(Game.Click(Role + "NormalInfoTrans/StartGameBtn"));
            Assert.True(UIInput.Type(RoleName, name));
            Assert.True(Game.Click(Role + "CreatRoleTrans/SubmitBtn"));
            Assert.True(Game.Click(Role + "NormalInfoTrans/RoleInfoBtn"));
        }

        [Fact]
        public void J07J09J17_AGuestConsentsLogsInAndCreatesThePilot()
        {
            using (var game = new Game())
            {
                game.Start();
                Assert.True(Game.Click(Types + "#73378"));
                Assert.Equal("http://127.0.0.1/terms.html", Application.LastOpenedUrl);
                Assert.True(Game.Click(Types + "#73378/#73482/#73520"));
                Assert.Equal("http://127.0.0.1/privacy.html", Application.LastOpenedUrl);

                GuestToPilotCreation(game);
                Assert.Equal("#67484", PlayerPrefData.ConsentAgreement);
                Assert.Equal((int)AccountType.Guest, PlayerPrefData.AccountType);
                Assert.StartsWith("guest", PlayerPrefData.GuestAccount);
                CreatePilot(game, "Ace");
                Assert.True(game.RunUntil(() => Players.PlayerInfo.name == "Ace", Net), "the pilot is not created");
                Assert.Equal("avatar1", Players.PlayerInfo.avatar);
            }
        }

        [Fact]
        public void J07_UntickedConsentRefusesEveryLoginButton()
        {
            using (var game = new Game())
            {
                game.Start();
                foreach (string button in new[] { "#73354", "#73328", "#73248" })
                {
                    Assert.True(Game.Click(Types + button));
                    Assert.Equal("#74674", Hint());
                }
                Assert.False(Players.IsConnected());
            }
        }

        [Fact]
        public void J08_TheNextStartLogsTheKeptGuestInAndAFailedOneOffersTheCardAndTheSwitch()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                CreatePilot(game, "Ace");
                Assert.True(game.RunUntil(() => Players.PlayerInfo.name == "Ace", Net));
                long id = Players.PlayerID;

                game.Start();
                Assert.Null(GameObject.Find(Types + "#73354"));
                Assert.True(game.RunUntil(() => Players.IsConnected() && Players.PlayerID == id, Net), "no auto-login");

                game.Server.Stop();
                game.Start();
                Assert.True(game.RunUntil(() => GameObject.Find(Login + "#73558") != null, Net), "no last-login card");
                Assert.Equal(id.ToString(), GameObject.Find(Login + "#73558/#73614").GetComponent<Text>().text);
                Assert.True(Game.Click(Login + "#73558/#73590"));
                Assert.Null(GameObject.Find(Login + "#73558"));
                Assert.True(GameObject.Find(Types + "#73354").activeInHierarchy);
            }
        }

        [Fact]
        public void J17_ABlankLongOrTakenNameIsRefused()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                CreatePilot(game, "Ace");
                Assert.True(game.RunUntil(() => Players.PlayerInfo.name == "Ace", Net));

                // Another device: a new guest.
                PlayerPrefData.GuestAccount = PlayerPrefData.AccountUserName = string.Empty;
                game.Start();
                GuestToPilotCreation(game);
                Assert.True(Game.Click(Role + "NormalInfoTrans/StartGameBtn"));
                Assert.True(UIInput.Type(RoleName, "   "));
                Assert.False(GameObject.Find(Role + "CreatRoleTrans/SubmitBtn").GetComponent<Button>().interactable);
                Assert.True(UIInput.Type(RoleName, "Abcdefghijklmnopq"));
                Assert.Equal(StringManager.GetString("822"), GameObject.Find(Role + "CreatRoleTrans/Error/ErrorMsg").GetComponent<Text>().text);
                Assert.False(GameObject.Find(Role + "CreatRoleTrans/SubmitBtn").GetComponent<Button>().interactable);

                Assert.True(UIInput.Type(RoleName, "Ace"));
                Assert.True(Game.Click(Role + "CreatRoleTrans/SubmitBtn"));
                Assert.True(Game.Click(Role + "NormalInfoTrans/RoleInfoBtn"));
                Assert.True(game.RunUntil(() => Hint() == RenameError.RoleExist.ToString(), Net), "no name error");
                Assert.True(Game.Shown<CreatRolePanel>());
            }
        }

        [Fact]
        public void J11J12_NotSignedInGivesTheFailureHintAndAGooglePlayUserReachesTheServer()
        {
            var user = (LocalUser)Social.localUser;
            using (var game = new Game())
            {
                try
                {
                    game.Start();
                    Assert.True(UIInput.SetToggle(Agree, true));
                    Assert.True(Game.Click(Types + "#73328"));
                    Assert.True(game.RunUntil(() => Hint() == "#74386 #74442"), "no Facebook failure");
                    Assert.True(Game.Click(Types + "#73248"));
                    Assert.Equal("#74386 #74636", Hint());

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

        [Fact]
        public void J05_TheLobbyKeepsTheClockAndLogsInAgainAfterADrop()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                long id = Players.PlayerID;
                Assert.True(game.RunUntil(() => Players.ServerTime > 0, Net), "no clock sync");

                game.Server.Stop();
                Assert.True(game.RunUntil(() => !Players.IsConnected(), Net));
                Assert.Equal("Connection lost. Reconnecting…", Hint());
                game.Server.Start(game.Server.LoginPort);
                Assert.True(game.RunUntil(() => Players.IsConnected(), Net), "no reconnect");
                Assert.Equal(id, Players.PlayerID);
            }
        }

        // Another device logs in as the same guest through the login and world servers; its two clients.
        private static Client[] LoginElsewhere(string guest)
        {
            var clients = new Client[2];
            clients[1] = new Client("Elsewhere", 65536, 65536, 32000, (type, peer) => { });
            clients[0] = new Client("ElsewhereLogin", 65536, 65536, 32000, (type, peer) =>
            {
                if (type != PeerEventType.Connected)
                {
                    return;
                }
                peer.RequestAndReceive<ReqPreLogin, AckPreLogin>(new ReqPreLogin { account = guest, accountType = AccountType.Guest }, pre =>
                {
                    string digest = BCrypt.Net.BCrypt.HashPassword(BCrypt.Net.BCrypt.HashPassword(string.Empty, pre.salt) + pre.timestamp);
                    peer.RequestAndReceive<ReqLogin, AckLogin>(new ReqLogin { account = guest, digest = digest, version = Utility.GetClientVersion() }, ack =>
                    {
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
            clients[0].Connect(GameServer.Host, int.Parse(PlayerPrefData.Ip.Split(':')[1]), 0, 0f);
            return clients;
        }

        [Fact]
        public void J05_ALoginElsewhereKicksThisOne()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                Client[] elsewhere = LoginElsewhere(PlayerPrefData.GuestAccount);
                Assert.True(game.RunUntil(() => Hints().Contains("Your account logged in elsewhere."), Net), "not kicked");
                elsewhere[0].Dispose();
                elsewhere[1].Dispose();
            }
        }

        [Fact]
        public void J04_TheBackKeyAsksAndQuits()
        {
            using (var game = new Game())
            {
                game.Start();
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

        [Fact]
        public void J15_AGuestBoundToAnIdAndPasswordLogsInWithItNextTime()
        {
            using (var game = new Game())
            {
                var answers = new List<AccountUpgradeError>();
                ServerConnectManager logins = SingletonTemplate<ServerConnectManager>.Instance;
                UnityEngine.Events.UnityAction<AckPreAccountUpgrade> onPre = ack => answers.Add(ack.error_code);
                logins.OnUpgradeEvent.AddListener(onPre);
                try
                {
                    game.Start();
                    GuestToPilotCreation(game);
                    long id = Players.PlayerID;
                    string guest = PlayerPrefData.GuestAccount;
                    logins.GuestAccount("boundpilot01", "aB1_flight", AccountType.AccountNormal, guest, PlayerPrefData.Ip, ServerConnectManager.GameQuickLogin.TouristUpgrade);
                    Assert.True(game.RunUntil(() => PlayerPrefData.SelreZoAccount == "boundpilot01", Net), "not bound");
                    Assert.Equal(string.Empty, PlayerPrefData.GuestAccount);
                    Assert.Equal("UpgradeSuccess", Hint());

                    // The id is taken now.
                    logins.GuestAccount("boundpilot01", "aB1_flight", AccountType.AccountNormal, guest, PlayerPrefData.Ip, ServerConnectManager.GameQuickLogin.TouristUpgrade);
                    Assert.True(game.RunUntil(() => answers.Count == 2, Net));
                    Assert.Equal(new[] { AccountUpgradeError.UpGradeSuccess, AccountUpgradeError.NicknameExist }, answers);

                    game.Start();
                    Assert.True(game.RunUntil(() => Players.IsConnected() && Players.PlayerID == id, Net), "no login with the bound account");
                }
                finally
                {
                    logins.OnUpgradeEvent.RemoveListener(onPre);
                }
            }
        }

        // What the account tab's log-out button does (AccountPanel m_Logout): the kept name goes, then ExitLogin.
        [Fact]
        public void J16_LoggingOutReturnsToTheLoginSceneWithTheLoginTypes()
        {
            using (var game = new Game())
            {
                game.Start();
                GuestToPilotCreation(game);
                PlayerPrefData.AccountUserName = string.Empty;
                PlayerPrefData.SelreZoPassword = string.Empty;
                Players.ExitLogin();
                Assert.True(game.RunUntil(() => !Game.Shown<CreatRolePanel>() && GameObject.Find(Guest) != null, Net), "not back at the login");
                Assert.False(Players.IsConnected());
                Assert.Equal(SceneType.Login, SingletonTemplate<MySceneManager>.Instance.m_currentSceneType);
            }
        }

        [Fact]
        public void J06_TheStartKeepsTheMaintenancePlanTheServerHandsOut()
        {
            using (var game = new Game())
            {
                game.Server.MaintainingTime = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 5 * 60000;
                game.Server.MaintenanceMinutes = 60;
                game.Start();
                Assert.Equal(game.Server.MaintainingTime, GameMain.Instance.m_maintainingTime);
                Assert.Equal(60, GameMain.Instance.m_durationTime);
            }
        }
    }
}

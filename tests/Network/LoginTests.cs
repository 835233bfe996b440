using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NFCoreEx;
using Protocols;
using SharpServer;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Logging in through the game's login client (ServerConnectManager) and world connection (PlayerManager)
    // against the stand-in server on a free loopback port.
    [Collection("Engine")]
    public class LoginTests
    {
        private static string Assets()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Assets", "Config", "Classes.txt")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "Assets");
        }

        // Prefs of this test only, so no other run picks up its server address.
        private static void OwnPrefs()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "LoginTests", Guid.NewGuid().ToString("N"));
        }

        // What GameMain does before the login panel: tables, prefs, the message table, the UI layers, the clients.
        private static GameObject StartGame(string loginAddress)
        {
            EngineLoop.Reset();
            string assets = Assets();
            NFCElementManager.Instance.Load(string.Empty, path => File.ReadAllText(Path.Combine(assets, (string)path)));
            PlayerPrefData.Init();
            PlayerPrefData.Ip = loginAddress;
            SharpServerConfig.MessageTable = MessageTable.Get();
            var root = new GameObject("GameMain");
            UnityEngine.Object.DontDestroyOnLoad(root);
            new GameObject("Canvas", typeof(Canvas)).transform.SetParent(root.transform, false);
            new GameObject("Camera", typeof(Camera)).transform.SetParent(root.transform, false);
            foreach (string layer in new[] { "bottomUI", "ScreenCenter", "popUI", "StartUpPanel" })
            {
                new GameObject(layer).transform.SetParent(root.transform, false);
            }
            root.AddComponent<UIManager>();
            SingletonTemplate<uLinkEx>.Instance.Register();
            Singleton<PlayerManager>.Instance.Init();
            return root;
        }

        // Frames until the condition holds; the network answers on its own threads meanwhile.
        private static void RunUntil(Func<bool> condition, double seconds = 20)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                EngineLoop.RunFrame(0.02f);
                Thread.Sleep(2);
            }
        }

        private static void Login(string account, string password, AccountType type, ServerConnectManager.GameQuickLogin mode)
        {
            SingletonTemplate<ServerConnectManager>.Instance.Login(PlayerPrefData.Ip, account, password, type, mode, default(TemplateEnum), string.Empty, string.Empty, string.Empty);
        }

        [Fact]
        public void AGuestLoginReachesTheWorldWithThePlayerInfoFilled()
        {
            OwnPrefs();
            var server = new GameServer();
            server.Start(0);
            try
            {
                StartGame(GameServer.Host + ":" + server.LoginPort);
                PlayerManager players = Singleton<PlayerManager>.Instance;

                Login(string.Empty, string.Empty, AccountType.Guest, ServerConnectManager.GameQuickLogin.GameLogin);
                RunUntil(players.IsConnected);

                // The world peer is kept only on AckVerifyWorld's Success; NtfPlayerInfo came before it.
                Assert.True(players.IsConnected());
                Assert.NotEqual(0L, players.PlayerID);
                Assert.Equal(players.PlayerID, players.PlayerInfo.id);
                Assert.Equal(1, players.PlayerInfo.level);
                Assert.Equal(1L, ConfigManager.GetAircraftConfig(players.PlayerInfo.vehicle_id).IsDefault);
                Assert.Contains(players.VehicleDataList, v => v.id == players.PlayerInfo.vehicle_id);
                Assert.NotNull(players.PlayerData);
                // The guest account the server handed out is kept for the next login.
                Assert.Equal((int)AccountType.Guest, PlayerPrefData.AccountType);
                Assert.Equal(players.PlayerID.ToString(), PlayerPrefData.GuestPlayerID);
                string guest = PlayerPrefData.GuestAccount;
                Assert.False(string.IsNullOrEmpty(guest));

                // After a logout and a new start, logging in with it reaches the same player.
                long id = players.PlayerID;
                players.ExitLogin();
                StartGame(GameServer.Host + ":" + server.LoginPort);
                players = Singleton<PlayerManager>.Instance;
                Assert.Equal(guest, PlayerPrefData.GuestAccount);
                Login(PlayerPrefData.GuestAccount, string.Empty, AccountType.Guest, ServerConnectManager.GameQuickLogin.GameLogin);
                RunUntil(players.IsConnected);
                Assert.True(players.IsConnected());
                Assert.Equal(id, players.PlayerInfo.id);
                players.ExitLogin();
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ARegisteredAccountLogsInWithItsPasswordOnly()
        {
            OwnPrefs();
            var server = new GameServer();
            server.Start(0);
            var results = new List<LoginError>();
            ServerConnectManager logins = SingletonTemplate<ServerConnectManager>.Instance;
            UnityEngine.Events.UnityAction<LoginError> onLogin = results.Add;
            logins.OnLoginEvent.AddListener(onLogin);
            try
            {
                StartGame(GameServer.Host + ":" + server.LoginPort);
                PlayerManager players = Singleton<PlayerManager>.Instance;

                // Registering logs the new account in.
                Login("pilot01", "aB1_flight", AccountType.SelreZo, ServerConnectManager.GameQuickLogin.FillAccountRegister);
                RunUntil(players.IsConnected);
                Assert.True(players.IsConnected());
                Assert.Equal(new[] { LoginError.Correct }, results);
                long id = players.PlayerID;
                players.ExitLogin();
                StartGame(GameServer.Host + ":" + server.LoginPort);
                players = Singleton<PlayerManager>.Instance;

                Login("pilot01", "aB1_flown", AccountType.SelreZo, ServerConnectManager.GameQuickLogin.GameLogin);
                RunUntil(() => results.Count == 2);
                Assert.Equal(LoginError.PasswordError, results[1]);
                Assert.False(players.IsConnected());

                Login("pilot01", "aB1_flight", AccountType.SelreZo, ServerConnectManager.GameQuickLogin.GameLogin);
                RunUntil(players.IsConnected);
                Assert.Equal(LoginError.Correct, results[2]);
                Assert.Equal(id, players.PlayerID);
                players.ExitLogin();
            }
            finally
            {
                logins.OnLoginEvent.RemoveListener(onLogin);
                server.Stop();
            }
        }

        [Fact]
        public void ARefusedConnectionEndsInConnectFailedAfterTheRetries()
        {
            OwnPrefs();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var events = new List<PeerEventType>();
            ServerConnectManager logins = SingletonTemplate<ServerConnectManager>.Instance;
            UnityEngine.Events.UnityAction<PeerEventType> onSocket = events.Add;
            logins.OnSocketStateEvent.AddListener(onSocket);
            try
            {
                GameObject root = StartGame(GameServer.Host + ":" + closedPort);

                Login(string.Empty, string.Empty, AccountType.Guest, ServerConnectManager.GameQuickLogin.GameLogin);
                Assert.True(UIManager.GetController(UIInfo.UILockPanel).gameObject.activeSelf);
                RunUntil(() => events.Count > 0, 30);

                // Only the last of the four attempts reports: the lock is taken down and the error shown.
                Assert.Equal(new[] { PeerEventType.ConnectFailed }, events);
                Assert.False(UIManager.GetController(UIInfo.UILockPanel).gameObject.activeSelf);
                HintPopup hint = root.transform.Find("popUI").GetComponentInChildren<HintPopup>();
                Assert.Equal(StringManager.GetString("ConnectError"), hint.transform.GetChild(0).Find("BG/Text").GetComponent<Text>().text);
                Assert.False(Singleton<PlayerManager>.Instance.IsConnected());
            }
            finally
            {
                logins.OnSocketStateEvent.RemoveListener(onSocket);
            }
        }
    }
}

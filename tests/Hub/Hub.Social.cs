using System.Linq;
using Protocols;
using StandInServer;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A returning guest whose pilot is made and whose guidance is done, kept in the stand-in server's state.
    internal static partial class Hub
    {
        public static StandInServer.Player Pilot(Game game, string name)
        {
            lock (game.Server.Lock)
            {
                State state = game.Server.State;
                StandInServer.Player p = state.NewPlayer();
                p.Info.name = name;
                p.Info.avatar = p.Items.avatar_list[0].id;
                p.Data.flags |= (long)PlayerState.Guided;
                string salt = BCrypt.Net.BCrypt.GenerateSalt();
                state.Accounts.Add(name, new Account { Name = name, Type = AccountType.Guest, Salt = salt, Hash = BCrypt.Net.BCrypt.HashPassword(string.Empty, salt), PlayerId = p.Id });
                return p;
            }
        }

        // (After Pilot) the start, the agreement ticked and the guest login with the pilot's account, up to the hub.
        public static void Enter(Game game, string name)
        {
            LogIn(game, name);
            Assert.True(game.RunUntil(() => Game.Shown<MainPanel>()), "the hub is not shown");
        }

        // The start, the agreement ticked and the guest login with the account.
        private static void LogIn(Game game, string account)
        {
            game.Start();
            PlayerPrefData.GuestAccount = account;
            UnityEngine.UI.UIInput.SetToggle(Login + "#73378/#73416/#73454", true);
            Assert.True(Game.Click(Login + "#73354"));
        }

        // The full path of an active object found by its name, for a click.
        public static string PathOf(string name)
        {
            Transform t = GameObject.Find(name).transform;
            string path = t.name;
            for (t = t.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        // A hint of HintPopup showing the text.
        public static bool Hinted(string text)
        {
            GameObject popup = GameObject.Find("HintPopup(Clone)");
            return popup != null && Enumerable.Range(0, popup.transform.childCount)
                .Any(i => popup.transform.GetChild(i).Find("BG/Text")?.GetComponent<UnityEngine.UI.Text>().text == text);
        }

        public const string Bottom = "GameMain/bottomUI/MainPanel(Clone)/BottomBtns/";
    }
}

using Protocols;
using StandInServer;
using Xunit;

namespace Tests
{
    // A returning guest whose pilot is made and whose guidance is done, kept in the stand-in server's state.
    internal static class Hub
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
            game.Start();
            PlayerPrefData.GuestAccount = name;
            UnityEngine.UI.UIInput.SetToggle(Login + "#73378/#73416/#73454", true);
            Assert.True(Game.Click(Login + "#73354"));
            Assert.True(game.RunUntil(() => Game.Shown<MainPanel>()), "the hub is not shown");
        }

        private const string Login = "GameMain/bottomUI/LoginPanel(Clone)/#73204/";
        public const string Bottom = "GameMain/bottomUI/MainPanel(Clone)/BottomBtns/";
    }
}

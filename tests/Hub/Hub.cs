using Protocols;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    // A player who made a pilot and finished the tutorial, set up in the stand-in server's state, logged in as
    // a guest from the start: the game opens the hub.
    internal static partial class Hub
    {
        public const string Login = "GameMain/bottomUI/LoginPanel(Clone)/#73204/";
        public const string Main = "GameMain/bottomUI/MainPanel(Clone)/";
        public const string Title = "GameMain/bottomUI/TitlePanel(Clone)/";
        // More of the returning player's state, set once by the next Enter.
        public static System.Action<StandInServer.Player> SetUp;

        public static StandInServer.Player Enter(Game game, int gold = 0, int diamond = 0, params string[] emojiPacks)
        {
            StandInServer.Player player;
            lock (game.Server.Lock)
            {
                player = game.Server.State.NewPlayer();
                player.Info.name = "Pilot" + player.Id;
                player.Info.avatar = player.Items.avatar_list[0].id;
                player.Data.flags = (long)PlayerFlags.GuidanceFinshed;
                player.Data.gold = gold;
                player.Data.diamond = diamond;
                foreach (string pack in emojiPacks)
                {
                    player.Items.emoji_list.Add(new EmojiData { id = pack });
                }
                SetUp?.Invoke(player);
                SetUp = null;
                string salt = BCrypt.Net.BCrypt.GenerateSalt();
                game.Server.State.Accounts.Add("guest" + player.Id, new Account { Name = "guest" + player.Id, Type = AccountType.Guest, Salt = salt, Hash = BCrypt.Net.BCrypt.HashPassword(string.Empty, salt), PlayerId = player.Id });
            }
            game.Start();
            PlayerPrefData.GuestAccount = "guest" + player.Id;
            UIInput.SetToggle(Login + "#73378/#73416/#73454", true);
            Game.Click(Login + "#73354");
            Xunit.Assert.True(game.RunUntil(() => Game.Shown<MainPanel>() && Game.Shown<TitlePanel>(), 60), "the hub is not shown");
            return player;
        }
    }
}

using Protocols;

namespace Tests
{
    // A player who made a pilot and finished the tutorial (Pilot), with the money and emoji packs a test wants, logged
    // in as a guest from the start: the game opens the hub.
    internal static partial class Hub
    {
        public const string Login = "GameMain/bottomUI/LoginPanel(Clone)/#73204/";
        public const string Main = "GameMain/bottomUI/MainPanel(Clone)/";
        public const string Title = "GameMain/bottomUI/TitlePanel(Clone)/";
        // More of the returning player's state, set once by the next Enter.
        public static System.Action<StandInServer.Player> SetUp;

        public static StandInServer.Player Enter(Game game, int gold = 0, int diamond = 0, params string[] emojiPacks)
        {
            StandInServer.Player player = Pilot(game, "Pilot");
            lock (game.Server.Lock)
            {
                player.Data.gold = gold;
                player.Data.diamond = diamond;
                foreach (string pack in emojiPacks)
                {
                    player.Items.emoji_list.Add(new EmojiData { id = pack });
                }
                SetUp?.Invoke(player);
                SetUp = null;
            }
            LogIn(game, "Pilot");
            Xunit.Assert.True(game.RunUntil(() => Game.Shown<MainPanel>() && Game.Shown<TitlePanel>(), 60), "the hub is not shown");
            return player;
        }
    }
}

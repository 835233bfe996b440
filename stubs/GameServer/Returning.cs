// Stand-in for the game's servers: a returning guest, as a first session leaves one (pilot made, tutorial done).
using System.Linq;
using Protocols;

namespace StandInServer
{
    public static class Returning
    {
        // Its scores count scoredRoundsUsed rounds played today. The guest account's name, which the client keeps in PlayerPrefData.GuestAccount.
        public static string AddGuest(this GameServer server, string name, int scoredRoundsUsed = 0)
        {
            lock (server.Lock)
            {
                Player player = server.State.NewPlayer();
                player.Info.name = name;
                player.Info.avatar = player.Items.avatar_list.Count > 0 ? player.Items.avatar_list[0].id : string.Empty;
                player.Data.flags |= (long)PlayerState.Guided;
                foreach (ScoreData score in player.Items.score_list)
                {
                    score.scoreRoundPerDayUsed = scoredRoundsUsed;
                }
                string salt = BCrypt.Net.BCrypt.GenerateSalt();
                var account = new Account { Name = "guest" + player.Id, Type = AccountType.Guest, Salt = salt, Hash = BCrypt.Net.BCrypt.HashPassword(string.Empty, salt), PlayerId = player.Id };
                server.State.Accounts.Add(account.Name, account);
                return account.Name;
            }
        }

        // The account's pilot flies the aircraft on a trial of that many seconds, as a bought trial leaves it.
        public static void Lend(this GameServer server, string account, string aircraftId, long seconds)
        {
            lock (server.Lock)
            {
                Player player = server.State.FindPlayer(server.State.Accounts[account].PlayerId);
                VehicleData vehicle = player.Vehicle(aircraftId);
                if (vehicle == null)
                {
                    player.Items.vehicle_list.Add(vehicle = Tables.NewVehicle(aircraftId));
                }
                vehicle.expire_time = GameServer.Now() + seconds * 1000;
                player.Info.vehicle_id = aircraftId;
            }
        }

        // The account's pilot has that gold and those diamonds.
        public static void Fund(this GameServer server, string account, int gold, int diamonds)
        {
            lock (server.Lock)
            {
                Player player = server.State.FindPlayer(server.State.Accounts[account].PlayerId);
                player.Data.gold = gold;
                player.Data.diamond = diamonds;
            }
        }

        // The account's pilot closed a week or a season at that rating (hundredths of a percent from the top, as the client
        // reads it): the award of that cycle ("3-" a week's, "4-" a season's) with the smallest Percent the rating is within
        // waits in its list to be claimed.
        public static void CloseCycle(this GameServer server, string account, ScoreCycle cycle, int rating)
        {
            string prefix = cycle == ScoreCycle.Week ? "3-" : "4-";
            RankAwardConfig award = ConfigManager.GetRankAwardIds().Where(id => id.StartsWith(prefix)).Select(ConfigManager.GetRankAwardConfig)
                .Where(c => c.Percent * 100 >= rating).OrderBy(c => c.Percent).FirstOrDefault();
            lock (server.Lock)
            {
                if (award != null)
                {
                    server.State.FindPlayer(server.State.Accounts[account].PlayerId).Items.rankAward_list.Add(new RankAwardData { id = award.ID, rating = rating });
                }
            }
        }

        // Another returning player already past the login service: its id and the world token AckLogin hands out.
        public static long SignIn(this GameServer server, string name, out string token)
        {
            string account = server.AddGuest(name);
            lock (server.Lock)
            {
                Player player = server.State.FindPlayer(server.State.Accounts[account].PlayerId);
                token = player.Token = System.Guid.NewGuid().ToString("N");
                return player.Id;
            }
        }
    }
}

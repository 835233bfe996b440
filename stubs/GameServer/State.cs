// Stand-in for the game's servers: the in-memory state of accounts, players, teams, battles and posts.
using System;
using System.Collections.Generic;
using System.Linq;
using Protocols;

namespace StandInServer
{
    internal sealed class Account
    {
        public string Name;
        public AccountType Type;
        public string Salt;
        // BCrypt.HashPassword(password, Salt), as the client sends it when registering.
        public string Hash;
        public long PlayerId;
        // A guest account that was upgraded to another account is bound and no longer upgrades.
        public bool Bound;
    }

    internal sealed class Player
    {
        public long Id;
        public string Token;
        public PlayerInfo Info = new PlayerInfo();
        public PlayerData Data = new PlayerData();
        // The item lists, in the shapes the Ntf*List messages carry.
        public PlayerDetailData Items = new PlayerDetailData();
        public readonly Dictionary<long, long> Friends = new Dictionary<long, long>();
        public readonly List<long> FriendRequests = new List<long>();
        public readonly List<long> Recent = new List<long>();
        public Connection World;
        public Team Team;
        public string Campaign;
        public readonly List<PostData> Posts = new List<PostData>();
        public long LastPostTime;
        // Ends the next trial when its time is up.
        public System.Threading.Timer TrialTimer;

        public bool HasRole
        {
            get { return !string.IsNullOrEmpty(Info.name); }
        }

        public VehicleData Vehicle(string id)
        {
            return Items.vehicle_list.FirstOrDefault(v => v.id == id);
        }
    }

    internal sealed class Team
    {
        public long Id;
        public long Owner;
        public GameSubMode SubMode;
        public string MapId = string.Empty;
        public readonly List<Player> Members = new List<Player>();
        public readonly HashSet<long> Ready = new HashSet<long>();
        public bool Matching;
        public System.Threading.Timer MatchTimer;
    }

    internal sealed class Battle
    {
        public long Id;
        public NtfBattleLoad Load;
        public readonly Dictionary<long, string> Tokens = new Dictionary<long, string>();
        public readonly Dictionary<long, Connection> Clients = new Dictionary<long, Connection>();
        public readonly Dictionary<long, int> Progress = new Dictionary<long, int>();
        // The track length each client reported with its load.
        public readonly Dictionary<long, int> Distance = new Dictionary<long, int>();
        public readonly List<NtfFinishLine> Finished = new List<NtfFinishLine>();
        public readonly HashSet<long> Left = new HashSet<long>();
        public readonly Dictionary<long, BattleResult> Results = new Dictionary<long, BattleResult>();
        // Each aircraft's hp (from its max_hp, down by the hits, back to full when it lives again) and the items in
        // flight: (user, skill index) from their start until they disappear or are escaped.
        public readonly Dictionary<long, float> Hp = new Dictionary<long, float>();
        public readonly HashSet<(long, int)> Items = new HashSet<(long, int)>();
        // The track's pick-ups taken: index -> the server time it is back.
        public readonly Dictionary<int, long> ItemsBack = new Dictionary<int, long>();
        public long LaunchTime;
        public bool Ended;
        public System.Threading.Timer EndTimer;
    }

    internal sealed class State
    {
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly Dictionary<long, Player> Players = new Dictionary<long, Player>();
        public readonly Dictionary<long, Team> Teams = new Dictionary<long, Team>();
        public readonly Dictionary<long, Battle> Battles = new Dictionary<long, Battle>();
        // Verification codes handed out, by account.
        public readonly Dictionary<string, string> Codes = new Dictionary<string, string>();
        public readonly Dictionary<string, long> CodeTimes = new Dictionary<string, long>();
        public readonly List<PostData> Posts = new List<PostData>();
        // Orders of the in-app purchase: id -> (player, shop id); receipts already used.
        public readonly Dictionary<string, KeyValuePair<long, string>> Orders = new Dictionary<string, KeyValuePair<long, string>>();
        public readonly HashSet<string> Receipts = new HashSet<string>();
        private long m_nextId = 10000;

        public long NextId()
        {
            return ++m_nextId;
        }

        public Player FindPlayer(long id)
        {
            Player player;
            return Players.TryGetValue(id, out player) ? player : null;
        }

        // A new player owns the default aircraft and avatars of the config tables, as role creation offers them.
        public Player NewPlayer()
        {
            var player = new Player { Id = NextId() };
            player.Info.id = player.Id;
            player.Info.level = 1;
            player.Info.state = PlayerState.Offline;
            foreach (string id in ConfigManager.GetAircraftIds())
            {
                if (ConfigManager.GetAircraftConfig(id).IsDefault == 1)
                {
                    player.Items.vehicle_list.Add(Tables.NewVehicle(id));
                }
            }
            foreach (string id in ConfigManager.GetAvatarIds())
            {
                if (ConfigManager.GetAvatarConfig(id).Default == 1)
                {
                    player.Items.avatar_list.Add(new AvatarData { id = id });
                }
            }
            if (player.Items.vehicle_list.Count > 0)
            {
                player.Info.vehicle_id = player.Items.vehicle_list[0].id;
            }
            // The records of the matches (Pvp) and of survival, which the profile's records and score trends read.
            foreach (GameSubMode mode in new[] { GameSubMode.Pvp, GameSubMode.Survival })
            {
                foreach (ScoreCycle cycle in new[] { ScoreCycle.Total, ScoreCycle.Weekly })
                {
                    player.Items.score_list.Add(new ScoreData { score_cycle = cycle, sub_mode = mode, scoreRoundPerDay = (int)ConfigManager.GetConstConfig().FightsOfTodayAward });
                }
            }
            Players.Add(player.Id, player);
            return player;
        }
    }

    /// <summary>Rules read from the config tables the game ships.</summary>
    internal static class Tables
    {
        public static VehicleData NewVehicle(string aircraftId)
        {
            var vehicle = new VehicleData { id = aircraftId, usable = true };
            vehicle.paint_list.Add(new PaintData { id = string.Empty, current_color = string.Empty });
            return vehicle;
        }

        // An emoji belongs to the pack named before the last '_' of its id (as EmojiPanel reads it).
        public static string EmojiPack(string emojiId)
        {
            return emojiId.Substring(0, Math.Max(0, emojiId.LastIndexOf('_')));
        }

        // A paint belongs to the aircraft named before the last '_' of its id (as PlaneDetailPanel reads it).
        public static string PaintAircraft(string paintId)
        {
            int separator = paintId.LastIndexOf('_');
            return separator < 0 ? string.Empty : paintId.Substring(0, separator);
        }

        // Gold and diamonds of a shop price for the package bought; false when there is none, or it is
        // paid in real currency (that goes through the store: ReqOrderForm).
        public static bool Price(ShopConfig shop, ItemPackage package, out int gold, out int diamond)
        {
            string price = package == ItemPackage.Suit ? shop.SuitPrice : package == ItemPackage.Trial ? shop.TrialPrice : shop.Price;
            gold = diamond = 0;
            if (string.IsNullOrEmpty(price))
            {
                return false;
            }
            string[] money = Utility.GetMoney(price);
            int currency;
            return int.TryParse(money[0], out gold) && int.TryParse(money[1], out diamond) && (!int.TryParse(money[2], out currency) || currency == 0);
        }

        // Experience raises the level by the LevelConfig steps (UpExp of the current level).
        public static void AddExperience(PlayerInfo info, int exp)
        {
            info.experience += exp;
            while (true)
            {
                LevelConfig level = ConfigManager.GetLevelConfig(GlobalVar.ConfigPre_Level + info.level);
                if (level == null || level.UpExp <= 0 || info.experience < level.UpExp || ConfigManager.GetLevelConfig(GlobalVar.ConfigPre_Level + (info.level + 1)) == null)
                {
                    return;
                }
                info.experience -= (int)level.UpExp;
                info.level++;
            }
        }
    }
}

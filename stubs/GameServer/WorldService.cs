// Stand-in for the game's world server: the player, items, shop, medals, campaigns, friends, chat, ranks and posts.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Protocols;

namespace StandInServer
{
    internal sealed partial class WorldService : Service
    {
        private const int MaxFriends = 50;
        private const int MaxNameLength = 12;

        public WorldService(GameServer server) : base(server)
        {
            On<ReqVerifyWorld>(OnVerify);
            On<ReqAckHeartBeat>((c, req, serial) => c.Send(new ReqAckHeartBeat { ctime = req.ctime, stime = GameServer.Now() }, serial));
            On<ReqCreateRole>(OnCreateRole);
            On<ReqChangeNickAvatar>(OnChangeNickAvatar);
            On<ReqSelectVehicle>(OnSelectVehicle);
            On<ReqSetVehiclePaint>(OnSetVehiclePaint);
            On<ReqSetWingman>(OnSetWingman);
            On<ReqSetEmojis>(OnSetEmojis);
            On<ReqBuyItem>(OnBuyItem);
            On<ReqGetAward>(OnGetAward);
            On<ReqGetMedalAward>(OnGetMedalAward);
            On<NtfGetRankAward>(OnGetRankAward);
            On<ReqOrderForm>(OnOrderForm);
            On<ReqValidatingReceipt>(OnValidatingReceipt);
            On<ReqSingleGameStart>(OnSingleGameStart);
            On<ReqSingleGameEnd>(OnSingleGameEnd);
            On<ReqAckGuidance>(OnGuidance);
            On<ReqPlayerInfo>(OnPlayerInfo);
            On<ReqFriendList>(OnFriendList);
            On<ReqProcessFriend>(OnProcessFriend);
            On<ReqChat>(OnChat);
            On<ReqTopRank>(OnTopRank);
            On<ReqListPosts>(OnListPosts);
            On<ReqNewPost>(OnNewPost);
            RegisterTeams();
        }

        // The player and all lists come before AckVerifyWorld: the client reads them when the ack arrives.
        private void OnVerify(Connection c, ReqVerifyWorld req, uint serial)
        {
            Player player = State.FindPlayer(req.id);
            if (player == null || player.Token == null || player.Token != req.token)
            {
                c.Send(new AckVerifyWorld { error_code = ConnectError.Tokenfailure }, serial);
                return;
            }
            if (player.World != null && player.World != c)
            {
                player.World.Player = null;
                player.World.Send(new NtfRepeatLogin { error_code = ConnectError.TokenFaild });
                player.World.Close();
            }
            player.World = c;
            c.Player = player;
            player.Info.state = PlayerState.Online;
            EndTrials(player);
            SendAll(player);
            c.Send(new AckVerifyWorld { error_code = ConnectError.Success, roles = player.Info.name }, serial);
        }

        private static void SendAll(Player p)
        {
            Connection c = p.World;
            SendInfo(p);
            SendVehicles(p);
            c.Send(new NtfAvatarList { list = { p.Items.avatar_list } });
            SendEmojis(p);
            c.Send(new NtfScoreList { list = { p.Items.score_list } });
            c.Send(new NtfMedalList { list = { p.Items.medal_list } });
            c.Send(new NtfCampaignList { list = { p.Items.campaign_list } });
            c.Send(new NtfBoxList { list = { p.Items.boxID_List } });
            c.Send(new NtfWingmanList { list = { p.Items.wingman_List } });
            c.Send(new NtfRankAwardList { list = { p.Items.rankAward_list } });
        }

        // A trial ends when its time is up: the aircraft is no longer usable and a pilot on it goes back to an owned one;
        // the player's timer waits for the next trial to end.
        private void EndTrials(Player p)
        {
            long now = GameServer.Now();
            List<VehicleData> ended = p.Items.vehicle_list.Where(v => v.usable && v.expire_time != 0 && v.expire_time <= now).ToList();
            ended.ForEach(v => v.usable = false);
            if (ended.Any(v => v.id == p.Info.vehicle_id))
                SelectVehicle(p, p.Items.vehicle_list.First(v => v.usable));
            if (ended.Count > 0)
            {
                // The pilot's aircraft first, so the vehicle list's refresh shows the one now flown.
                SendInfo(p);
                SendVehicles(p);
            }
            long next = p.Items.vehicle_list.Where(v => v.usable && v.expire_time > now).Select(v => v.expire_time - now).DefaultIfEmpty(-1).Min();
            p.TrialTimer?.Dispose();
            p.TrialTimer = next < 0 ? null : new System.Threading.Timer(_ => { lock (Server.Lock) EndTrials(p); }, null, next, System.Threading.Timeout.Infinite);
        }

        private static void SendInfo(Player p)
        {
            p.World?.Send(new NtfPlayerInfo { info = p.Info, data = p.Data });
        }

        private static void SendVehicles(Player p)
        {
            p.World?.Send(new NtfVehicleList { list = { p.Items.vehicle_list } });
        }

        private static void SendEmojis(Player p)
        {
            p.World?.Send(new NtfEmojiList { list = { p.Items.emoji_list } });
            p.World?.Send(new NtfEmojiUsing { ids = p.Data.emojis_using });
        }

        private RenameError CheckName(Player p, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return RenameError.IllegalName;
            }
            if (name.Length > MaxNameLength)
            {
                return RenameError.TooLong;
            }
            if (name.Any(ch => char.IsControl(ch) || ch == '|'))
            {
                return RenameError.HaveSpecial;
            }
            return State.Players.Values.Any(o => o != p && o.Info.name == name) ? RenameError.RoleExist : RenameError.Succeed;
        }

        private void OnCreateRole(Connection c, ReqCreateRole req, uint serial)
        {
            Player p = c.Player;
            var ack = new AckCreateRole { error_code = p == null || p.HasRole ? RenameError.ErrorDefault : CheckName(p, req.name) };
            if (ack.error_code == RenameError.Succeed && !p.Items.avatar_list.Any(a => a.id == req.avatar))
            {
                ack.error_code = RenameError.NoneAvatar;
            }
            if (ack.error_code == RenameError.Succeed && p.Vehicle(req.vehicle_id) == null)
            {
                ack.error_code = RenameError.ErrorDefault;
            }
            if (ack.error_code != RenameError.Succeed)
            {
                ack.error_result = ack.error_code.ToString();
                c.Send(ack, serial);
                return;
            }
            p.Info.name = req.name;
            p.Info.sex = req.sex;
            p.Info.avatar = req.avatar;
            SelectVehicle(p, p.Vehicle(req.vehicle_id));
            p.Data.rename_time = GameServer.Now();
            SendInfo(p);
            c.Send(ack, serial);
        }

        private void OnChangeNickAvatar(Connection c, ReqChangeNickAvatar req, uint serial)
        {
            Player p = c.Player;
            var ack = new AckChangeNickAvatar();
            if (p == null)
            {
                ack.error_code = RenameError.ErrorDefault;
            }
            else if (req.name != p.Info.name && (ack.error_code = CheckName(p, req.name)) == RenameError.Succeed)
            {
                p.Info.name = req.name;
                p.Data.rename_time = GameServer.Now();
            }
            if (ack.error_code == RenameError.Succeed && !string.IsNullOrEmpty(req.avatar))
            {
                if (p.Items.avatar_list.Any(a => a.id == req.avatar))
                {
                    p.Info.avatar = req.avatar;
                }
                else
                {
                    ack.error_code = RenameError.NoneAvatar;
                }
            }
            ack.error_result = ack.error_code == RenameError.Succeed ? p.Info.name : ack.error_code.ToString();
            if (p != null)
            {
                SendInfo(p);
            }
            c.Send(ack, serial);
        }

        private static void SelectVehicle(Player p, VehicleData vehicle)
        {
            p.Info.vehicle_id = vehicle.id;
            p.Info.vehicle_index = p.Items.vehicle_list.IndexOf(vehicle);
            PaintData paint = vehicle.paint_index < vehicle.paint_list.Count ? vehicle.paint_list[vehicle.paint_index] : null;
            p.Info.paint_id = paint?.id ?? string.Empty;
            p.Info.paint_color = paint?.current_color ?? string.Empty;
        }

        private void OnSelectVehicle(Connection c, ReqSelectVehicle req, uint serial)
        {
            VehicleData vehicle = c.Player?.Vehicle(req.vehicle_id);
            if (vehicle == null || !vehicle.usable || (vehicle.expire_time != 0 && vehicle.expire_time < GameServer.Now()))
            {
                c.Send(new AckSelectVehicle { error_code = ItemError.NotOwn }, serial);
                return;
            }
            SelectVehicle(c.Player, vehicle);
            SendInfo(c.Player);
            c.Send(new AckSelectVehicle(), serial);
        }

        // The paint must be one the vehicle owns; index 0 is its own colours.
        private void OnSetVehiclePaint(Connection c, ReqSetVehiclePaint req, uint serial)
        {
            Player p = c.Player;
            VehicleData vehicle = p?.Vehicle(req.vehicle_id);
            if (vehicle == null || req.paintData == null || req.paint_index < 0 || req.paint_index >= vehicle.paint_list.Count
                || vehicle.paint_list[req.paint_index].id != req.paintData.id)
            {
                c.Send(new AckSetVehiclePaint { error_code = ItemError.Failed }, serial);
                return;
            }
            vehicle.paint_list[req.paint_index] = req.paintData;
            vehicle.paint_index = req.paint_index;
            if (p.Info.vehicle_id == vehicle.id)
            {
                SelectVehicle(p, vehicle);
                SendInfo(p);
            }
            SendVehicles(p);
            c.Send(new AckSetVehiclePaint(), serial);
        }

        private void OnSetWingman(Connection c, ReqSetWingman req, uint serial)
        {
            Player p = c.Player;
            VehicleData vehicle = p?.Vehicle(req.vehicle_id);
            if (vehicle == null || (!string.IsNullOrEmpty(req.wingman_id) && !p.Items.wingman_List.Any(w => w.id == req.wingman_id)))
            {
                c.Send(new AckSetWingman { error_code = ItemError.NotOwn }, serial);
                return;
            }
            vehicle.wingmanID = req.wingman_id;
            SendVehicles(p);
            c.Send(new AckSetWingman(), serial);
        }

        // emoji_ids: the slots joined by '|'; a slot may be empty. An emoji "<pack>_<n>" is the player's with its pack.
        private void OnSetEmojis(Connection c, ReqSetEmojis req, uint serial)
        {
            Player p = c.Player;
            string ids = req.emoji_ids ?? string.Empty;
            if (p == null || ids.Split('|').Any(id => id.Length > 0 && !p.Items.emoji_list.Any(e => e.id == Tables.EmojiPack(id))))
            {
                c.Send(new AckSetEmojis { error_code = ItemError.NotOwn }, serial);
                return;
            }
            p.Data.emojis_using = ids;
            SendEmojis(p);
            c.Send(new AckSetEmojis(), serial);
        }

        // The price is the shop table's for the package; the item goes into the player's lists before the ack.
        private void OnBuyItem(Connection c, ReqBuyItem req, uint serial)
        {
            Player p = c.Player;
            ShopConfig shop = ConfigManager.GetShopConfig(req.shop_id ?? string.Empty);
            var ack = new AckBuyItem { shop_id = req.shop_id, item_type = req.type };
            int gold, diamond, count = Math.Max(1, req.num);
            if (p == null || shop == null || (ItemType)shop.Type != req.type)
            {
                ack.error_code = ItemError.InvalidShopId;
            }
            else if (!Tables.Price(shop, req.item_package, out gold, out diamond) || gold != req.gold_price || diamond != req.diamond_price)
            {
                ack.error_code = ItemError.PriceNotMatch;
            }
            else if (p.Data.gold < gold * count)
            {
                ack.error_code = ItemError.GoldNotEnough;
            }
            else if (p.Data.diamond < diamond * count)
            {
                ack.error_code = ItemError.DiamondNotEnough;
            }
            else if ((ack.error_code = Grant(p, shop, req.item_package, count)) == ItemError.Success)
            {
                p.Data.gold -= gold * count;
                p.Data.diamond -= diamond * count;
                SendInfo(p);
            }
            if (p != null)
            {
                ack.gold = p.Data.gold;
                ack.diamond = p.Data.diamond;
            }
            c.Send(ack, serial);
        }

        private ItemError Grant(Player p, ShopConfig shop, ItemPackage package, int count)
        {
            string itemId = shop.ItemID;
            ItemType type = (ItemType)shop.Type;
            switch (type)
            {
                case ItemType.Gold:
                case ItemType.Diamond:
                    // "gold_1000", "diamond_60": the amount follows the last '_'.
                    int amount;
                    if (!int.TryParse(itemId.Substring(itemId.LastIndexOf('_') + 1), out amount))
                        return ItemError.InvalidID;
                    if (type == ItemType.Gold)
                        p.Data.gold += amount * count;
                    else
                        p.Data.diamond += amount * count;
                    return ItemError.Success;
                case ItemType.Vehicle:
                    // A trial lends the aircraft for TrialTime seconds; a suit comes with all its paints.
                    VehicleData owned = p.Vehicle(itemId);
                    if (ConfigManager.GetAircraftConfig(itemId) == null)
                        return ItemError.InvalidID;
                    if (owned != null && owned.expire_time == 0)
                        return ItemError.PackageIsFull;
                    if (owned == null)
                        p.Items.vehicle_list.Add(owned = Tables.NewVehicle(itemId));
                    long seconds;
                    owned.usable = true;
                    owned.expire_time = package == ItemPackage.Trial && long.TryParse(shop.TrialTime, out seconds) ? GameServer.Now() + seconds * 1000 : 0;
                    EndTrials(p);
                    if (package == ItemPackage.Suit)
                        owned.paint_list.Add(ConfigManager.GetPaintIds().Where(id => Tables.PaintAircraft(id) == itemId && !owned.paint_list.Any(o => o.id == id))
                            .Select(id => new PaintData { id = id, current_color = string.Empty }));
                    SendVehicles(p);
                    return ItemError.Success;
                case ItemType.Paint:
                    VehicleData vehicle = p.Vehicle(Tables.PaintAircraft(itemId));
                    if (ConfigManager.GetPaintConfig(itemId) == null || vehicle == null)
                        return ItemError.InvalidID;
                    if (vehicle.paint_list.Any(paint => paint.id == itemId))
                        return ItemError.PackageIsFull;
                    vehicle.paint_list.Add(new PaintData { id = itemId, current_color = string.Empty });
                    SendVehicles(p);
                    return ItemError.Success;
                case ItemType.Emoji:
                    // A pack, owned by its id (EmojiData.id), as the shop and the emoji panel read it.
                    if (ConfigManager.GetEmojiPackConfig(itemId) == null)
                        return ItemError.InvalidID;
                    if (p.Items.emoji_list.Any(e => e.id == itemId))
                        return ItemError.PackageIsFull;
                    p.Items.emoji_list.Add(new EmojiData { id = itemId });
                    SendEmojis(p);
                    return ItemError.Success;
                case ItemType.Wingman:
                    if (ConfigManager.GetWingmanConfig(itemId) == null)
                        return ItemError.InvalidID;
                    if (p.Items.wingman_List.Any(w => w.id == itemId))
                        return ItemError.PackageIsFull;
                    p.Items.wingman_List.Add(new WingmanData { id = itemId });
                    p.World?.Send(new NtfWingmanList { list = { p.Items.wingman_List } });
                    return ItemError.Success;
            }
            return ItemError.InvalidArgument;
        }

        // award_id: a box of the box list (a level's LevelConfig.Award); opening it takes it off the list.
        private void OnGetAward(Connection c, ReqGetAward req, uint serial)
        {
            Player p = c.Player;
            var ack = new AckGetAward();
            if (p == null || !p.Items.boxID_List.Remove(req.award_id))
            {
                ack.error_code = ItemError.NotOwn;
            }
            else
            {
                ack.award_list.Add(new AwardItem { item_id = req.award_id, item_num = 1 });
                c.Send(new NtfBoxList { list = { p.Items.boxID_List } });
            }
            if (p != null)
            {
                ack.gold = p.Data.gold;
                ack.diamond = p.Data.diamond;
            }
            c.Send(ack, serial);
        }

        // A medal the player earned pays its MedalConfig.Award in gold, once.
        private void OnGetMedalAward(Connection c, ReqGetMedalAward req, uint serial)
        {
            Player p = c.Player;
            MedalData medal = p?.Items.medal_list.FirstOrDefault(m => m.id == req.medal_id);
            MedalConfig config = ConfigManager.GetMedalConfig(req.medal_id ?? string.Empty);
            var ack = new AckGetMedalAward();
            int gold;
            if (medal == null || config == null)
            {
                ack.error_code = ItemError.NotOwn;
            }
            else if (medal.received)
            {
                ack.error_code = ItemError.MedalHaveReceive;
            }
            else
            {
                medal.received = true;
                p.Data.gold += int.TryParse(config.Award, out gold) ? gold : 0;
                c.Send(new NtfMedalList { list = { p.Items.medal_list } });
                SendInfo(p);
            }
            c.Send(ack, serial);
        }

        // A rank award of the player's list pays RankAwardConfig's gold and avatar.
        private void OnGetRankAward(Connection c, NtfGetRankAward ntf, uint serial)
        {
            Player p = c.Player;
            RankAwardData award = p?.Items.rankAward_list.FirstOrDefault(a => a.id == ntf.configID);
            RankAwardConfig config = ConfigManager.GetRankAwardConfig(ntf.configID ?? string.Empty);
            if (award == null || config == null)
            {
                return;
            }
            p.Items.rankAward_list.Remove(award);
            p.Data.gold += (int)config.Gold;
            if (!string.IsNullOrEmpty(config.Avatar) && !p.Items.avatar_list.Any(a => a.id == config.Avatar))
            {
                p.Items.avatar_list.Add(new AvatarData { id = config.Avatar });
                c.Send(new NtfAvatarList { list = { p.Items.avatar_list } });
            }
            c.Send(new NtfRankAwardList { list = { p.Items.rankAward_list } });
            SendInfo(p);
        }

        // In-app purchase: an order for a shop entry, paid by a store receipt the server has not seen before.
        private void OnOrderForm(Connection c, ReqOrderForm req, uint serial)
        {
            ShopConfig shop = ConfigManager.GetShopConfig(req.shopID ?? string.Empty);
            if (c.Player == null || shop == null)
            {
                c.Send(new AckOrderForm { transactionState = TransactionState.Parameter_transaction }, serial);
                return;
            }
            string order = "order" + State.NextId();
            State.Orders[order] = new KeyValuePair<long, string>(c.Player.Id, shop.ID);
            c.Send(new AckOrderForm { orderFormID_client = order, transactionState = TransactionState.New_transaction, safe = true }, serial);
        }

        private void OnValidatingReceipt(Connection c, ReqValidatingReceipt req, uint serial)
        {
            KeyValuePair<long, string> order;
            var ack = new AckValidatingReceipt();
            if (c.Player == null || !State.Orders.TryGetValue(req.orderFormID_client ?? string.Empty, out order) || order.Key != c.Player.Id)
            {
                ack.transactionState = TransactionState.Parameter_transaction;
            }
            else if (string.IsNullOrEmpty(req.receiptData) || !string.IsNullOrEmpty(req.error_code))
            {
                ack.transactionState = TransactionState.Fail_transaction;
            }
            else if (!State.Receipts.Add(req.receiptData))
            {
                ack.transactionState = TransactionState.Old_transaction;
            }
            else
            {
                ShopConfig shop = ConfigManager.GetShopConfig(order.Value);
                State.Orders.Remove(req.orderFormID_client);
                Grant(c.Player, shop, ItemPackage.Single, 1);
                SendInfo(c.Player);
            }
            c.Send(ack, serial);
        }

        private void OnSingleGameStart(Connection c, ReqSingleGameStart req, uint serial)
        {
            string id = string.IsNullOrEmpty(req.campaign_id) ? req.id : req.campaign_id;
            if (c.Player == null || ConfigManager.GetCampaignConfig(id ?? string.Empty) == null)
            {
                c.Send(new AckSingleGameStart { error_code = BattleError.RoomFull }, serial);
                return;
            }
            c.Player.Campaign = id;
            c.Player.Info.state = PlayerState.PveGaming;
            c.Send(new AckSingleGameStart(), serial);
        }

        // Stars: the basic ones count CampaignConfig.Value1..3 of the Star1 objective, the extra ones Star4/Value4
        // and Star5/Value5; the client reports total_time in whole seconds and its rank from 0. A run that wins new stars
        // pays the BattleAwardConfig of its place.
        private void OnSingleGameEnd(Connection c, ReqSingleGameEnd req, uint serial)
        {
            Player p = c.Player;
            CampaignConfig config = ConfigManager.GetCampaignConfig(req.singleID ?? string.Empty);
            if (p == null || config == null || req.result == null)
            {
                return;
            }
            p.Campaign = null;
            p.Info.state = PlayerState.Online;
            var award = new SingleGameAward();
            BattleResult r = req.result;
            if (r.total_time > 0)
            {
                award.basic_stars = new[] { config.Value1, config.Value2, config.Value3 }.Count(v => Met(config.Star1, v, r));
                award.extra_stars1 = Met(config.Star4, config.Value4, r) ? 1 : 0;
                award.extra_stars2 = Met(config.Star5, config.Value5, r) ? 1 : 0;
                CampaignData data = p.Items.campaign_list.FirstOrDefault(d => d.id == config.ID);
                if (data == null)
                {
                    p.Items.campaign_list.Add(data = new CampaignData { id = config.ID });
                }
                int before = data.basic_stars + data.extra_stars1 + data.extra_stars2;
                data.basic_stars = Math.Max(data.basic_stars, award.basic_stars);
                data.extra_stars1 = Math.Max(data.extra_stars1, award.extra_stars1);
                data.extra_stars2 = Math.Max(data.extra_stars2, award.extra_stars2);
                data.play_time++;
                BattleAwardConfig pay = ConfigManager.GetBattleAwardConfig("rank_reward_" + (r.rank + 1));
                if (pay != null && data.basic_stars + data.extra_stars1 + data.extra_stars2 > before)
                {
                    award.gold = (int)pay.Gold;
                    award.exp = (int)pay.Exp;
                }
                p.Info.campaignNr = p.Items.campaign_list.Count(d => d.basic_stars > 0);
                Pay(p, award.gold, award.exp);
                EarnMedals(p, award.medals);
                c.Send(new NtfCampaignList { list = { p.Items.campaign_list } });
            }
            if (r.total_time >= 0)
            {
                c.Send(new AckSingleGameEnd { award = award }, serial);
            }
        }

        private static bool Met(string objective, long value, BattleResult r)
        {
            switch (objective)
            {
                case "Time": return r.total_time <= value;
                case "Damage": return r.impact <= value;
                case "Fragile": return r.death <= value;
                case "Capture": return r.kill >= value;
                case "DestoryBase": return r.kill_rate >= value;
                default: return true;
            }
        }

        // Gold and experience; each level reached puts its LevelConfig.Award in the box list.
        internal static void Pay(Player p, int gold, int exp)
        {
            int level = p.Info.level;
            p.Data.gold += gold;
            Tables.AddExperience(p.Info, exp);
            for (int l = level + 1; l <= p.Info.level; l++)
            {
                string box = ConfigManager.GetLevelConfig(GlobalVar.ConfigPre_Level + l)?.Award;
                if (!string.IsNullOrEmpty(box))
                {
                    p.Items.boxID_List.Add(box);
                }
            }
            if (p.Info.level != level)
            {
                p.World?.Send(new NtfBoxList { list = { p.Items.boxID_List } });
            }
            SendInfo(p);
        }

        // Medals count the races a pilot flew (battles and campaign runs): one is earned when the count reaches its
        // MedalConfig.Value; it is announced and listed, and named in the race's award.
        internal static void EarnMedals(Player p, Google.Protobuf.Collections.RepeatedField<string> earned)
        {
            int races = p.Items.score_list.Where(s => s.score_cycle == ScoreCycle.Total).Sum(s => s.battle_nr) + p.Items.campaign_list.Sum(d => d.play_time);
            foreach (string id in ConfigManager.GetMedalIds())
            {
                MedalConfig config = ConfigManager.GetMedalConfig(id);
                if (config.Enable != 0 && races >= config.Value && p.Items.medal_list.All(m => m.id != id))
                {
                    p.Items.medal_list.Add(new MedalData { id = id, award_time = GameServer.Now() });
                    earned.Add(id);
                    p.World?.Send(new NtfNewMedal { playerID = p.Id, medal_id = id });
                }
            }
            if (earned.Count > 0)
            {
                p.World?.Send(new NtfMedalList { list = { p.Items.medal_list } });
            }
        }

        private void OnGuidance(Connection c, ReqAckGuidance req, uint serial)
        {
            if (c.Player == null)
            {
                return;
            }
            if (req.guidance_finshed)
            {
                c.Player.Data.flags |= (long)PlayerFlags.GuidanceFinshed;
                SendInfo(c.Player);
            }
            c.Send(new ReqAckGuidance { guidance_finshed = (c.Player.Data.flags & (long)PlayerFlags.GuidanceFinshed) != 0 }, serial);
        }

        private void OnPlayerInfo(Connection c, ReqPlayerInfo req, uint serial)
        {
            Player p = State.FindPlayer(req.id);
            var ack = new AckPlayerInfo();
            if (p != null)
            {
                ack.player_info = p.Info;
                ack.score_list.Add(p.Items.score_list);
                ack.CampaignTime = p.Items.campaign_list.Sum(d => d.play_time);
                ack.stars = p.Items.campaign_list.Sum(d => d.basic_stars + d.extra_stars1 + d.extra_stars2);
            }
            c.Send(ack, serial);
        }

        private FriendData Friend(Player other, long addTime)
        {
            return new FriendData
            {
                info = other.Info,
                addTime = addTime,
                scoreDataOfSeason = other.Items.score_list.FirstOrDefault(s => s.score_cycle == ScoreCycle.Season),
                scoreDataOfWeek = other.Items.score_list.FirstOrDefault(s => s.score_cycle == ScoreCycle.Week),
            };
        }

        private void OnFriendList(Connection c, ReqFriendList req, uint serial)
        {
            Player p = c.Player;
            var ack = new AckFriendList { list_type = req.list_type };
            if (p != null)
            {
                IEnumerable<FriendData> list =
                    req.list_type == FriendListType.Friend || req.list_type == FriendListType.Season ? p.Friends.Select(f => Friend(State.FindPlayer(f.Key), f.Value))
                    : req.list_type == FriendListType.Apply ? p.FriendRequests.Select(id => Friend(State.FindPlayer(id), 0))
                    : p.Recent.Select(id => Friend(State.FindPlayer(id), 0));
                ack.friend_list.Add(list);
            }
            c.Send(ack, serial);
        }

        private static void News(Player to, Player about, FriendNews news, FriendOperation operation = FriendOperation.Request, string message = "", long teamId = 0)
        {
            to.World?.Send(new NtfFriendNews { player_id = about.Id, name = about.Info.name, news = news, friend_operation = operation, message = message, team_id = teamId });
        }

        private void OnProcessFriend(Connection c, ReqProcessFriend req, uint serial)
        {
            Player p = c.Player;
            Player other = State.FindPlayer(req.id);
            var ack = new AckProcessFriend();
            if (p != null && req.operation == FriendOperation.FriendOperationJoin)
            {
                ack.error_code = JoinById(p, req.id);
            }
            else if (p == null || other == null || other == p)
            {
                ack.error_code = FriendError.NoSuchPlayer;
            }
            else if (req.operation == FriendOperation.Request)
            {
                if (p.Friends.ContainsKey(other.Id))
                    ack.error_code = FriendError.AlreadyFriend;
                else if (p.Friends.Count >= MaxFriends)
                    ack.error_code = FriendError.ExceedMaxCount;
                else if (other.Friends.Count >= MaxFriends)
                    ack.error_code = FriendError.TargetFriendList_Full;
                else if (other.FriendRequests.Contains(p.Id))
                    ack.error_code = FriendError.FriendErrorAlreadyProcess;
                else
                {
                    other.FriendRequests.Add(p.Id);
                    News(other, p, FriendNews.FriendListChanged, FriendOperation.Request);
                }
            }
            else if (req.operation == FriendOperation.Accept || req.operation == FriendOperation.Reject)
            {
                if (!p.FriendRequests.Remove(other.Id))
                    ack.error_code = FriendError.NotExist;
                else if (req.operation == FriendOperation.Accept && (p.Friends.Count >= MaxFriends || other.Friends.Count >= MaxFriends))
                    ack.error_code = FriendError.ExceedMaxCount;
                else
                {
                    if (req.operation == FriendOperation.Accept)
                    {
                        p.Friends[other.Id] = other.Friends[p.Id] = GameServer.Now();
                    }
                    News(other, p, FriendNews.FriendListChanged, req.operation);
                }
            }
            else if (req.operation == FriendOperation.Delete)
            {
                if (!p.Friends.Remove(other.Id))
                    ack.error_code = FriendError.NotExist;
                else
                {
                    other.Friends.Remove(p.Id);
                    News(other, p, FriendNews.FriendListChanged, FriendOperation.Delete);
                }
            }
            else
            {
                ack.error_code = FriendError.InvalidArgument_Friend;
            }
            c.Send(ack, serial);
        }

        // The friend gets the line under the sender's id; the sender keeps its own copy (SocialChat caches it before sending).
        private void OnChat(Connection c, ReqChat req, uint serial)
        {
            Player p = c.Player;
            Player other = State.FindPlayer(req.player_id);
            bool ok = p != null && other != null && p.Friends.ContainsKey(other.Id) && !string.IsNullOrEmpty(req.message);
            if (ok)
            {
                News(other, p, FriendNews.Chat, FriendOperation.Request, req.message);
            }
            c.Send(new AckChat { success = ok }, serial);
        }

        private void OnTopRank(Connection c, ReqTopRank req, uint serial)
        {
            var ack = new AckTopRank { rank_type = req.rank_type };
            ack.list.Add(State.Players.Values
                .Select(p => new { p, s = p.Items.score_list.FirstOrDefault(s => s.sub_mode == req.rank_type && s.score_cycle == req.scoreType) })
                .Where(x => x.s != null && x.p.HasRole)
                .OrderByDescending(x => x.s.score)
                .Take(100)
                .Select(x => new TopRankInfo { player_info = x.p.Info, score = x.s.score }));
            c.Send(ack, serial);
        }

        // Posts of the customer service section: the player's own topics, or the posts of one topic. The client names
        // no topic and no post replied to by -1.
        private void OnListPosts(Connection c, ReqListPosts req, uint serial)
        {
            var ack = new AckListPosts();
            if (c.Player == null || req.pageStart < 0 || req.pageCount < 0)
            {
                ack.errorCode = PostError.PeInvalidInput;
            }
            else
            {
                IEnumerable<PostData> posts = State.Posts.Where(post => post.section == req.section
                    && (req.topicID > 0 ? post.topicID == req.topicID : post.posterID == req.playerID && post.replyToID <= 0));
                ack.list.Add(posts.Skip(req.pageStart).Take(req.pageCount > 0 ? req.pageCount : int.MaxValue));
            }
            c.Send(ack, serial);
        }

        private void OnNewPost(Connection c, ReqNewPost req, uint serial)
        {
            Player p = c.Player;
            var ack = new AckNewPost();
            long now = GameServer.Now();
            if (p == null || req.post == null || string.IsNullOrWhiteSpace(req.post.title + req.post.brief))
            {
                ack.errorCode = PostError.PeInvalidInput;
            }
            else if (now - p.LastPostTime < 10000)
            {
                ack.errorCode = PostError.PeCooldown;
            }
            else
            {
                PostData post = req.post.Clone();
                long id = State.NextId();
                post.posterID = p.Id;
                post.posterName = p.Info.name;
                post.posterType = PosterType.PTypeUser;
                post.createTime = post.updateTime = now;
                post.postState = PostState.PsPending;
                post.topicID = post.replyToID > 0 ? post.replyToID : id;
                post.replayIndex = State.Posts.Count(o => o.topicID == post.topicID);
                State.Posts.Add(post);
                // A new ticket waits for an answer; a reply sets its ticket's state to the one it carries.
                foreach (PostData o in State.Posts.Where(o => o.topicID == post.topicID))
                {
                    o.topicState = post.replyToID > 0 ? req.post.postState : PostState.PsPending;
                }
                p.LastPostTime = now;
            }
            c.Send(ack, serial);
        }

        public override void OnClosed(Connection c)
        {
            Player p = c.Player;
            if (p == null || p.World != c)
            {
                return;
            }
            p.World = null;
            p.Info.state = PlayerState.Offline;
            p.Info.afk_time = GameServer.Now();
            LeaveTeam(p);
        }
    }
}

// Stand-in for the game's battle server: verifies the players of a battle, starts it, relays their notices, ends it with results and awards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Google.Protobuf;
using Protocols;

namespace StandInServer
{
    internal sealed class BattleService : Service
    {
        public BattleService(GameServer server) : base(server)
        {
            On<ReqVerifyBattle>(OnVerify);
            On<ReqAckHeartBeat>((c, req, serial) => c.Send(new ReqAckHeartBeat { ctime = req.ctime, stime = GameServer.Now() }, serial));
            On<NtfLoadReady>(OnLoadReady);
            On<NtfPlayerMove>(OnMove);
            On<NtfDeath>((c, ntf, s) => Kill(c.Battle, ntf.idfrom, 0, ntf.DeathType));
            On<NtfLeaveBattle>((c, ntf, s) => Leave(c));
            On<ReqAckBurnItem>((c, req, s) => Relay(c, req, true));
            On<NtfItemResult>(OnItemResult);
            On<NtfItemDisappear>((c, ntf, s) =>
            {
                c.Battle?.Items.Remove((ntf.target_ID, ntf.target_itemIndex));
                Relay(c, ntf);
            });
            On<NtfPickItem>(OnPickItem);
            On<NtfRelive>((c, ntf, s) =>
            {
                if (c.Battle != null && c.Battle.Hp.ContainsKey(ntf.idfrom))
                {
                    c.Battle.Hp[ntf.idfrom] = c.Battle.Load.player_list.First(p => p.id == ntf.idfrom).aircraft_param.max_hp;
                }
                Relay(c, ntf);
            });
            On<NtfEscape>(OnEscape);
            On<NtfCollision>((c, ntf, s) => Relay(c, ntf));
            On<NtfStartUseItem>((c, ntf, s) =>
            {
                c.Battle?.Items.Add((ntf.idfrom, ntf.skillIndex));
                Relay(c, ntf);
            });
            On<NtfDoAction>((c, ntf, s) => Relay(c, ntf));
        }

        public void StopTimers()
        {
            foreach (Battle battle in State.Battles.Values)
            {
                battle.EndTimer?.Dispose();
            }
        }

        private static void Relay(Connection c, IMessage message, bool toSender = false)
        {
            if (c.Battle == null)
            {
                return;
            }
            foreach (Connection other in c.Battle.Clients.Values)
            {
                if (toSender || other != c)
                {
                    other.Send(message);
                }
            }
        }

        private static BattleResult Result(Battle battle, long id)
        {
            BattleResult result = null;
            if (battle != null && !battle.Results.TryGetValue(id, out result) && battle.Load.player_list.Any(p => p.id == id))
            {
                battle.Results[id] = result = new BattleResult { id = id, camp = battle.Load.player_list.First(p => p.id == id).camp };
            }
            return result;
        }

        // A death counts once: the aircraft's hp is 0 until it lives again; the killer (0: none) gets the kill. Every
        // client hears it (NtfDeath) with the armour pack it leaves, numbered by the battle's deaths below 0, apart
        // from the track's pick-ups (1 up).
        private static void Kill(Battle battle, long victim, long killer, DeathType type = DeathType.Normal)
        {
            BattleResult dead = Result(battle, victim);
            if (dead == null || battle.Hp[victim] <= 0)
            {
                return;
            }
            battle.Hp[victim] = 0;
            dead.death++;
            BattleResult winner = Result(battle, killer);
            if (winner != null)
            {
                winner.kill++;
            }
            var death = new NtfDeath { idfrom = victim, DeathType = type, medKitID = -battle.Results.Values.Sum(r => r.death), time = GameServer.Now() };
            foreach (Connection c in battle.Clients.Values)
            {
                c.Send(death);
            }
        }

        // A hit as the victim's client reports it: the server takes the skill's damage (SkillConfig) off the victim's
        // hp when the hit flies (the FLY bit, as Aircraft.HitBy reads it; a repair's negative damage stops at max_hp),
        // and tells every client the hp left; a hit that empties it is a kill.
        private void OnItemResult(Connection c, NtfItemResult ntf, uint serial)
        {
            Battle battle = c.Battle;
            if (battle == null)
            {
                return;
            }
            SkillConfig skill = ConfigManager.GetSkillConfig(ntf.itemID);
            foreach (PlayerResult hit in ntf.idto)
            {
                float hp;
                if (!battle.Hp.TryGetValue(hit.object_guid, out hp))
                {
                    continue;
                }
                if (hp > 0 && skill != null && (ntf.result_mask & EResultMask.FLY) != 0)
                {
                    if (hp <= skill.Damage)
                    {
                        Kill(battle, hit.object_guid, ntf.idfrom);
                    }
                    else
                    {
                        battle.Hp[hit.object_guid] = Math.Min(hp - skill.Damage, battle.Load.player_list.First(p => p.id == hit.object_guid).aircraft_param.max_hp);
                    }
                }
                hit.hp = battle.Hp[hit.object_guid];
            }
            Relay(c, ntf, true);
        }

        // A pick-up on the track: the first to reach an item takes it until it is back (ItemRefreshGap later; a diamond
        // never); a random one (no item id) gets a skill of PowerUpRandConfig, weighted by the column of the picker's
        // place in the race. Every client is told, the picker too.
        private void OnPickItem(Connection c, NtfPickItem ntf, uint serial)
        {
            Battle battle = c.Battle;
            long now = GameServer.Now();
            if (battle == null || battle.ItemsBack.TryGetValue(ntf.index, out long back) && now < back)
            {
                return;
            }
            ConstConfig constants = ConfigManager.GetConstConfig();
            if (string.IsNullOrEmpty(ntf.item_id))
            {
                float distance = Result(battle, ntf.idfrom)?.distance ?? 0;
                int place = Math.Min(battle.Results.Values.Count(r => r.distance > distance), 7);
                var weights = ConfigManager.GetPowerUpRandIds().Select(ConfigManager.GetPowerUpRandConfig)
                    .Select(r => (r.SkillID, weight: new[] { r.R1, r.R2, r.R3, r.R4, r.R5, r.R6, r.R7, r.R8 }[place])).ToList();
                long roll = (long)(Server.Random.NextDouble() * weights.Sum(w => w.weight));
                ntf.item_id = weights.First(w => (roll -= w.weight) < 0).SkillID;
            }
            ntf.refreshtime = ntf.item_id == constants.DiamondIcon ? long.MaxValue : now + constants.ItemRefreshGap;
            battle.ItemsBack[ntf.index] = ntf.refreshtime;
            Relay(c, ntf, true);
        }

        // A roll escapes the items in flight it names; those already gone are left out. Energy is not kept here.
        private void OnEscape(Connection c, NtfEscape ntf, uint serial)
        {
            Battle battle = c.Battle;
            if (battle == null)
            {
                return;
            }
            var escape = new NtfEscape { playerID = ntf.playerID, result = true };
            for (int i = 0; i < ntf.idfrom_list.Count && i < ntf.index_list.Count; i++)
            {
                if (battle.Items.Remove((ntf.idfrom_list[i], ntf.index_list[i])))
                {
                    escape.idfrom_list.Add(ntf.idfrom_list[i]);
                    escape.index_list.Add(ntf.index_list[i]);
                }
            }
            Relay(c, escape, true);
        }

        // Answered by the AckVerifyBattle notice; a player coming back into a started battle also gets NtfReconnectBattle.
        private void OnVerify(Connection c, ReqVerifyBattle req, uint serial)
        {
            Battle battle;
            string token;
            if (!State.Battles.TryGetValue(req.battle_id, out battle) || battle.Ended || !battle.Tokens.TryGetValue(req.player_id, out token) || token != req.token)
            {
                c.Send(new AckVerifyBattle { error_code = BattleError.RoomFull }, serial);
                return;
            }
            Connection old;
            if (battle.Clients.TryGetValue(req.player_id, out old) && old != c)
            {
                old.Battle = null;
                old.Close();
            }
            battle.Clients[req.player_id] = c;
            battle.Left.Remove(req.player_id);
            c.Battle = battle;
            c.Player = State.FindPlayer(req.player_id);
            c.Send(new AckVerifyBattle(), serial);
            if (battle.LaunchTime != 0)
            {
                c.Send(new NtfReconnectBattle { player_id = req.player_id, battleBeginTime = battle.LaunchTime });
            }
        }

        // When every connected player has loaded, the race starts StartWaitTime later.
        private void OnLoadReady(Connection c, NtfLoadReady ntf, uint serial)
        {
            Battle battle = c.Battle;
            if (battle == null)
            {
                return;
            }
            battle.Progress[c.Player.Id] = ntf.progress;
            battle.Distance[c.Player.Id] = ntf.distance;
            Relay(c, ntf);
            if (battle.LaunchTime == 0 && battle.Clients.Keys.All(id => battle.Progress.TryGetValue(id, out int p) && p >= 100))
            {
                battle.LaunchTime = GameServer.Now() + ConfigManager.GetConstConfig().StartWaitTime;
                Relay(c, new NtfBattleStart { launch_time = battle.LaunchTime }, true);
            }
        }

        // The others get the move; a move past the race distance (the track length the mover's client reported with its
        // load, else the one handed out) finishes its aircraft (a player's or an AI's).
        private void OnMove(Connection c, NtfPlayerMove move, uint serial)
        {
            Battle battle = c.Battle;
            if (battle == null || battle.Ended)
            {
                return;
            }
            Relay(c, new NtfBattleData { moveList = { move } });
            BattleResult result = Result(battle, move.mover);
            if (result == null || battle.LaunchTime == 0 || GameServer.Now() < battle.LaunchTime || battle.Finished.Any(f => f.idfrom == move.mover))
            {
                return;
            }
            result.distance = move.distance;
            int line;
            if (move.distance < (battle.Distance.TryGetValue(c.Player.Id, out line) && line > 0 ? line : battle.Load.distance))
            {
                return;
            }
            var finish = new NtfFinishLine { idfrom = move.mover, rank = battle.Finished.Count + 1, total_time = (int)(GameServer.Now() - battle.LaunchTime) };
            battle.Finished.Add(finish);
            result.rank = finish.rank;
            result.total_time = finish.total_time;
            Relay(c, finish, true);
            if (battle.Finished.Count == 1)
            {
                battle.EndTimer = new Timer(_ =>
                {
                    lock (Server.Lock)
                    {
                        End(battle);
                    }
                }, null, ConfigManager.GetConstConfig().FinishWaitTime, Timeout.Infinite);
            }
            if (battle.Clients.Keys.All(id => battle.Finished.Any(f => f.idfrom == id)))
            {
                End(battle);
            }
        }

        private void Leave(Connection c)
        {
            Battle battle = c.Battle;
            if (battle == null)
            {
                return;
            }
            long id = c.Player.Id;
            c.Battle = null;
            battle.Clients.Remove(id);
            battle.Left.Add(id);
            foreach (Connection other in battle.Clients.Values)
            {
                other.Send(new NtfLeaveBattle { battle_id = battle.Id, player_id = id });
            }
            // The AI planes this player's client flew go over to another player's client.
            PlayerBattleInfo leaver = battle.Load.player_list.First(p => p.id == id);
            PlayerBattleInfo heir = battle.Load.player_list.FirstOrDefault(p => battle.Clients.ContainsKey(p.id));
            if (heir != null && leaver.OwnerAIPlanes.Count > 0)
            {
                heir.OwnerAIPlanes.Add(leaver.OwnerAIPlanes);
                leaver.OwnerAIPlanes.Clear();
                battle.Clients[heir.id].Send(new NtfChangeAIControl { AIAirplaneID = { heir.OwnerAIPlanes } });
            }
            if (battle.Clients.Count == 0)
            {
                End(battle);
            }
        }

        public override void OnClosed(Connection c)
        {
            Leave(c);
        }

        // Ranks: the finishers in order, then the rest by distance. Each player is paid from BattleAwardConfig "rank_reward_<rank>".
        private void End(Battle battle)
        {
            if (battle.Ended)
            {
                return;
            }
            battle.Ended = true;
            battle.EndTimer?.Dispose();
            State.Battles.Remove(battle.Id);
            var end = new NtfBattleEnd { launch_time = battle.LaunchTime };
            List<BattleResult> results = battle.Load.player_list.Select(p => Result(battle, p.id))
                .OrderBy(r => r.rank == 0 ? int.MaxValue : r.rank).ThenByDescending(r => r.distance).ToList();
            for (int i = 0; i < results.Count; i++)
            {
                results[i].rank = i + 1;
            }
            end.result.Add(results);
            end.win_team = results.Count > 0 ? results[0].camp : 0;
            foreach (BattleResult result in results)
            {
                Player player = State.FindPlayer(result.id);
                if (player != null && !battle.Left.Contains(player.Id))
                {
                    end.award.Add(Award(player, result));
                }
            }
            foreach (Connection c in battle.Clients.Values)
            {
                c.Send(end);
                c.Battle = null;
            }
            foreach (PlayerBattleInfo info in battle.Load.player_list)
            {
                Player player = State.FindPlayer(info.id);
                if (player != null && player.Info.state == PlayerState.PvpGaming)
                {
                    player.Info.state = player.Team != null ? PlayerState.InTeam : PlayerState.Online;
                }
            }
        }

        private static int Week
        {
            get { return new System.Globalization.GregorianCalendar().GetWeekOfYear(DateTime.UtcNow, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Monday); }
        }

        // Scores count FightsOfTodayAward battles a day; gold and experience are paid for every battle.
        private static BattleAward Award(Player player, BattleResult result)
        {
            var award = new BattleAward { id = player.Id };
            string id = "rank_reward_" + result.rank;
            BattleAwardConfig config = ConfigManager.GetBattleAwardConfig(id);
            if (config != null)
            {
                award.prizes.Add(id);
                award.gold = (int)config.Gold;
                award.exp = (int)config.Exp;
            }
            player.Data.fightsOfTaday++;
            award.fightsOfTaday = player.Data.fightsOfTaday;
            foreach (ScoreData score in player.Items.score_list.Where(s => s.sub_mode == GameSubMode.Pvp))
            {
                score.battle_nr++;
                if (score.scoreRoundPerDayUsed < score.scoreRoundPerDay && config != null)
                {
                    // The trend keeps the score before each paid battle, as many as its chart holds beside the
                    // current one (a week's 7 days, a season's 13 weeks); the time is the week of the year.
                    score.history.Add(new ScoreHistory { time = Week.ToString(), score = score.score, rating = score.rating });
                    while (score.history.Count >= (score.score_cycle == ScoreCycle.Weekly ? 7 : 13))
                        score.history.RemoveAt(0);
                    score.scoreRoundPerDayUsed++;
                    score.score += (int)config.Score;
                    award.score = (int)config.Score;
                }
            }
            if (result.rank == 1)
            {
                player.Info.firstNr++;
            }
            WorldService.Pay(player, award.gold, award.exp);
            WorldService.EarnMedals(player, award.medals);
            player.World?.Send(new NtfScoreList { list = { player.Items.score_list } });
            return award;
        }
    }
}

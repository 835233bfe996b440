// Stand-in for the game's world server: teams, invitations, team chat and matching into a battle.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Protocols;

namespace StandInServer
{
    internal sealed partial class WorldService
    {
        private const int MaxTeamMembers = 3;
        private const int BattlePlayers = 4;

        // The race length handed out with NtfBattleLoad; a move past it finishes the race.
        public int RaceDistance = 20000;

        private void RegisterTeams()
        {
            On<ReqCreateTeam>(OnCreateTeam);
            On<ReqJoinTeam>(OnJoinTeam);
            On<ReqAckExitTeam>(OnExitTeam);
            On<ReqInviteFriend>(OnInviteFriend);
            On<NtfRefuseTeam>((c, ntf, s) => ToTeam(State.Teams.TryGetValue(ntf.teamID, out Team team) ? team : null, ntf, c.Player));
            On<NtfTeamChat>((c, ntf, s) => ToTeam(TeamOf(c, ntf.team_id), new NtfTeamChat { team_id = ntf.team_id, player_id = c.Player.Id, msg = ntf.msg }, null));
            On<NtfTeamReady>(OnTeamReady);
            On<NtfChangeBattleInfo>((c, ntf, s) => TeamChanged(TeamOf(c, ntf.teamID)));
            On<ReqTeamMatch>(OnTeamMatch);
            On<ReqTeamQuitMatch>((c, req, s) => StopMatch(TeamOf(c, req.team_id), MatchError.StopMatch));
        }

        // The player's own team, if it has this id.
        private static Team TeamOf(Connection c, long teamId)
        {
            Team team = c.Player?.Team;
            return team != null && team.Id == teamId ? team : null;
        }

        private static void ToTeam(Team team, Google.Protobuf.IMessage message, Player except)
        {
            if (team == null)
            {
                return;
            }
            foreach (Player member in team.Members.Where(m => m != except))
            {
                member.World?.Send(message);
            }
        }

        private static PlayerBattleInfo BattleInfo(Player p, Team team)
        {
            VehicleData vehicle = p.Vehicle(p.Info.vehicle_id);
            ScoreData season = p.Items.score_list.FirstOrDefault(s => s.score_cycle == ScoreCycle.Season && s.sub_mode == GameSubMode.Pvp);
            return new PlayerBattleInfo
            {
                id = p.Id,
                name = p.Info.name,
                avatar = p.Info.avatar,
                level = p.Info.level,
                score = season?.score ?? 0,
                rating = season?.rating ?? 0,
                isReady = team != null && (team.Owner == p.Id || team.Ready.Contains(p.Id)),
                aircraft_info = new AircraftInfo { aircraft_id = p.Info.vehicle_id, paint = p.Info.paint_id, color = p.Info.paint_color, wingman = vehicle?.wingmanID ?? string.Empty, level = 1 },
            };
        }

        // The aircraft's figures at its level, from AircraftAttrConfig ("<id>_<level>").
        private static AircraftParam Param(AircraftInfo aircraft)
        {
            AircraftAttrConfig c = ConfigManager.GetAircraftAttrConfig(aircraft.aircraft_id + "_" + aircraft.level);
            return c == null ? null : new AircraftParam
            {
                attack = (int)c.Attack, max_hp = (int)c.MaxHP, attack_speed = (int)c.AttackSpeed, boost_use = (int)c.BoostUse, boost_power = (int)c.BoostPower, stability = (int)c.Stability,
                max_speed = (int)c.MaxSpeed, max_acceleration = (int)c.MaxAcceleration, maneuverability = (int)c.Maneuverability, aim_lockTime = (int)c.AimLockTime, aim_range = (int)c.AimRange,
            };
        }

        private static NtfTeamInfoChange TeamInfo(Team team)
        {
            var ntf = new NtfTeamInfoChange { teamID = team.Id, owner = team.Owner, gameSubMode = team.SubMode };
            ntf.battle_info.Add(team.Members.Select(m => BattleInfo(m, team)));
            return ntf;
        }

        private static void TeamChanged(Team team)
        {
            if (team != null)
            {
                ToTeam(team, TeamInfo(team), null);
            }
        }

        private void OnCreateTeam(Connection c, ReqCreateTeam req, uint serial)
        {
            Player p = c.Player;
            if (p == null)
            {
                return;
            }
            LeaveTeam(p);
            var team = new Team { Id = State.NextId(), Owner = p.Id, SubMode = req.gameSubMode };
            team.Members.Add(p);
            State.Teams.Add(team.Id, team);
            p.Team = team;
            p.Info.state = PlayerState.InTeam;
            var ack = new AckCreateTeam { teamID = team.Id, owner = p.Id };
            ack.battle_info.Add(BattleInfo(p, team));
            c.Send(ack, serial);
        }

        private void OnJoinTeam(Connection c, ReqJoinTeam req, uint serial)
        {
            Player p = c.Player;
            Team team;
            var ack = new AckJoinTeam { teamID = req.teamID };
            if (p == null || !State.Teams.TryGetValue(req.teamID, out team) || team.Matching || team.Members.Contains(p))
            {
                ack.msg = TeamError.NoJoin;
            }
            else if (team.Members.Count >= MaxTeamMembers)
            {
                ack.msg = TeamError.TeamErrorTeamMemberMax;
            }
            else if (p.Vehicle(p.Info.vehicle_id) == null)
            {
                ack.msg = TeamError.LowAircraft;
            }
            else
            {
                LeaveTeam(p);
                team.Members.Add(p);
                p.Team = team;
                p.Info.state = PlayerState.InTeam;
                ack.owner = team.Owner;
                ack.gameSubMode = team.SubMode;
                ack.battle_info.Add(team.Members.Select(m => BattleInfo(m, team)));
                ToTeam(team, TeamInfo(team), p);
            }
            c.Send(ack, serial);
        }

        // InvitePanel's join by a typed team id (ReqProcessFriend, Join): the team's news brings the room.
        private FriendError JoinById(Player p, long teamId)
        {
            Team team;
            if (!State.Teams.TryGetValue(teamId, out team) || team.Matching)
            {
                return FriendError.NotExist;
            }
            if (team.Members.Contains(p))
            {
                return FriendError.FriendErrorAlreadyProcess;
            }
            if (team.Members.Count >= MaxTeamMembers)
            {
                return FriendError.ExceedMaxCount;
            }
            LeaveTeam(p);
            team.Members.Add(p);
            p.Team = team;
            p.Info.state = PlayerState.InTeam;
            TeamChanged(team);
            return FriendError.Success;
        }

        private void OnExitTeam(Connection c, ReqAckExitTeam req, uint serial)
        {
            if (TeamOf(c, req.teamID) != null)
            {
                LeaveTeam(c.Player);
            }
            c.Send(new ReqAckExitTeam { teamID = req.teamID }, serial);
        }

        private void LeaveTeam(Player p)
        {
            Team team = p.Team;
            if (team == null)
            {
                return;
            }
            StopMatch(team, MatchError.StopMatch);
            team.Members.Remove(p);
            team.Ready.Remove(p.Id);
            p.Team = null;
            if (p.Info.state == PlayerState.InTeam)
            {
                p.Info.state = PlayerState.Online;
            }
            if (team.Members.Count == 0)
            {
                State.Teams.Remove(team.Id);
                return;
            }
            if (team.Owner == p.Id)
            {
                team.Owner = team.Members[0].Id;
                team.Ready.Remove(team.Owner);
            }
            TeamChanged(team);
        }

        private void OnInviteFriend(Connection c, ReqInviteFriend req, uint serial)
        {
            Team team = TeamOf(c, req.team_id);
            Player friend = State.FindPlayer(req.player_id);
            var ack = new AckInviteFriend();
            if (team == null || team.Matching || friend == null || friend.World == null || friend.Team == team)
            {
                ack.msg = TeamError.NoJoin;
            }
            else if (team.Members.Count >= MaxTeamMembers)
            {
                ack.msg = TeamError.TeamErrorTeamMemberMax;
            }
            else
            {
                News(friend, c.Player, FriendNews.BattleWithFriends, FriendOperation.Request, string.Empty, team.Id);
            }
            c.Send(ack, serial);
        }

        private void OnTeamReady(Connection c, NtfTeamReady ntf, uint serial)
        {
            Team team = TeamOf(c, ntf.team_id);
            if (team == null || team.Matching)
            {
                return;
            }
            if (ntf.confirmed)
            {
                team.Ready.Add(c.Player.Id);
            }
            else
            {
                team.Ready.Remove(c.Player.Id);
            }
            TeamChanged(team);
        }

        // The owner starts matching once every other member is ready; after the wait the team plays with the teams matching
        // meanwhile and AI players.
        private void OnTeamMatch(Connection c, ReqTeamMatch req, uint serial)
        {
            Team team = TeamOf(c, req.team_id);
            var ack = new AckTeamMatch();
            if (team == null || team.Owner != c.Player.Id)
            {
                ack.error_code = TeamError.NotLeader;
            }
            else if (team.Matching)
            {
                ack.error_code = TeamError.AlreadyMatch;
            }
            else if (!string.IsNullOrEmpty(req.map_id) && ConfigManager.GetMapConfig(req.map_id) == null)
            {
                ack.error_code = TeamError.MapNotFound;
            }
            else if (team.Members.Any(m => m.Id != team.Owner && !team.Ready.Contains(m.Id)))
            {
                c.Send(new NtfQuitMatch { failError = MatchError.PlayerStateError });
                return;
            }
            else
            {
                team.Matching = true;
                team.SubMode = req.gameSubMode;
                team.MapId = req.map_id ?? string.Empty;
                ack.wait_seconds = Server.MatchSeconds;
                foreach (Player member in team.Members)
                {
                    member.Info.state = PlayerState.Matching;
                }
                team.MatchTimer = new Timer(_ =>
                {
                    lock (Server.Lock)
                    {
                        if (team.Matching && State.Teams.ContainsKey(team.Id))
                        {
                            StartBattle(team);
                        }
                    }
                }, null, Server.MatchSeconds * 1000, Timeout.Infinite);
            }
            if (ack.error_code == TeamError.Success)
            {
                ToTeam(team, ack, null);
            }
            else
            {
                c.Send(ack);
            }
        }

        private void StopMatch(Team team, MatchError reason)
        {
            if (team == null || !team.Matching)
            {
                return;
            }
            team.Matching = false;
            team.MatchTimer?.Dispose();
            foreach (Player member in team.Members)
            {
                member.Info.state = PlayerState.InTeam;
            }
            ToTeam(team, new NtfQuitMatch { failError = reason }, null);
        }

        // The teams matching in the same mode meanwhile fly the battle too, each in a camp of its own.
        private void StartBattle(Team team)
        {
            List<Team> teams = State.Teams.Values.Where(t => t == team || t.Matching && t.SubMode == team.SubMode).ToList();
            foreach (Team t in teams)
            {
                t.Matching = false;
                t.MatchTimer?.Dispose();
            }
            var battle = new Battle { Id = State.NextId() };
            var load = new NtfBattleLoad
            {
                battlesvr_ip = GameServer.Host,
                battlesvr_port = Server.BattlePort,
                battle_id = battle.Id,
                gameSubMode = team.SubMode,
                map_id = team.MapId,
                mapReverse = Server.Random.Next(2) == 1,
                AILevel = 1,
                distance = RaceDistance,
                server_time = (int)(GameServer.Now() / 1000),
            };
            if (string.IsNullOrEmpty(load.map_id))
            {
                string[] maps = ConfigManager.GetMapIds().Where(id => ConfigManager.GetMapConfig(id).Enable == 1).ToArray();
                load.map_id = maps.Length > 0 ? maps[Server.Random.Next(maps.Length)] : string.Empty;
            }
            PlayerBattleInfo owner = null;
            foreach (Team t in teams)
            {
                foreach (Player member in t.Members)
                {
                    PlayerBattleInfo info = BattleInfo(member, t);
                    info.camp = teams.IndexOf(t) + 1;
                    owner = owner ?? info;
                    load.player_list.Add(info);
                    battle.Tokens[member.Id] = System.Guid.NewGuid().ToString("N");
                    member.Info.state = PlayerState.PvpGaming;
                    member.Recent.RemoveAll(id => t.Members.Any(m => m.Id == id));
                    member.Recent.InsertRange(0, t.Members.Where(m => m != member).Select(m => m.Id));
                }
            }
            string[] aircraft = ConfigManager.GetAircraftIds().Where(id => ConfigManager.GetAircraftConfig(id).IsDefault == 1).ToArray();
            string[] avatars = ConfigManager.GetAvatarIds().Where(id => ConfigManager.GetAvatarConfig(id).Default == 1).ToArray();
            for (int camp = teams.Count + 1; load.player_list.Count < BattlePlayers && aircraft.Length > 0; camp++)
            {
                long id = State.NextId();
                load.player_list.Add(new PlayerBattleInfo { id = id, isAI = true, isReady = true, camp = camp, level = 1, avatar = avatars[Server.Random.Next(avatars.Length)], aircraft_info = new AircraftInfo { aircraft_id = aircraft[Server.Random.Next(aircraft.Length)], level = 1 } });
                owner.OwnerAIPlanes.Add(id);
            }
            foreach (PlayerBattleInfo info in load.player_list)
            {
                info.aircraft_param = Param(info.aircraft_info);
                battle.Hp[info.id] = info.aircraft_param.max_hp;
            }
            battle.Load = load;
            State.Battles.Add(battle.Id, battle);
            foreach (Player member in teams.SelectMany(t => t.Members))
            {
                NtfBattleLoad mine = load.Clone();
                mine.token = battle.Tokens[member.Id];
                member.World?.Send(mine);
            }
        }
    }
}

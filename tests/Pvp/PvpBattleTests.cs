using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Protocols;
using SharpServer;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The PVP battle as far as it runs here: the match completes, the battle server verifies the player, the battle loads (load
    // progress to the server), NtfBattleStart starts the race, the finish line reached on the test map's track ends the
    // match (NtfBattleEnd with the results and awards, handed to the results panel's listeners).
    [Collection("Engine")]
    public class PvpBattleTests
    {
        [Fact]
        public void AFinishedMatchIsLoadedFlownToTheFinishAndEndedWithItsResults()
        {
            using (var game = new Game())
            {
                game.Server.MatchSeconds = 1;
                TeamRoomTests.ToRoom(game);
                NtfBattleEnd end = null;
                Singleton<BattleRoom>.Instance.onBattleEnd.AddListener(ntf => end = ntf);
                Assert.True(Game.Click(TeamRoomTests.Start));
                MySceneManager scenes = SingletonTemplate<MySceneManager>.Instance;
                Assert.True(TeamRoomTests.Wait(game, () => scenes.m_currentSceneType == SceneType.Battle));
                Assert.Equal(GameType.PVP, GameInfo.gameType);
                Assert.Equal(4, scenes.playerList.Count);
                Assert.Equal(3, scenes.playerList.Count(p => p.isAI));
                // An AI player goes by its aircraft's name; the owner's battle info names the AI it runs.
                PlayerBattleInfo ai = scenes.playerList.First(p => p.isAI);
                Assert.Equal(ConfigManager.GetAircraftConfig(ai.aircraft_info.aircraft_id).ShowName, ai.name);
                Assert.Equal(3, scenes.playerList.Single(p => p.id == Singleton<PlayerManager>.Instance.PlayerID).OwnerAIPlanes.Count);

                // Everyone loaded: the server starts the race; the player flies the track to its end, the server ends the match.
                Assert.True(TeamRoomTests.Wait(game, () => Aircraft.Self != null && Aircraft.Self.State == BattleState.Fly));
                Assert.True(TeamRoomTests.Wait(game, () => end != null));
                Assert.Equal(4, end.result.Count);
                BattleResult mine = end.result.Single(r => r.id == Singleton<PlayerManager>.Instance.PlayerID);
                Assert.True(mine.distance >= scenes.roundDistance);
                BattleAward award = Assert.Single(end.award);
                Assert.Equal((int)ConfigManager.GetBattleAwardConfig("rank_reward_" + mine.rank).Gold, award.gold);
                Assert.Equal(1, award.fightsOfTaday);
            }
        }

        // The member's battle connection, as its client opens it from its NtfBattleLoad: verified, then loaded at once.
        internal sealed class Flyer : System.IDisposable
        {
            public IPeer Peer;
            public readonly List<IMessage> Got = new List<IMessage>();
            private readonly Client m_client;

            public Flyer(Game game, TeamRoomTests.Member member)
            {
                NtfBattleLoad load = member.Load;
                m_client = new Client("Flyer", 65536, 65536, 32000, (type, peer) =>
                {
                    if (type == PeerEventType.Connected)
                    {
                        peer.RequestAndReceive<ReqVerifyBattle, AckVerifyBattle>(new ReqVerifyBattle { battle_id = load.battle_id, player_id = member.Id, token = load.token }, ack =>
                        {
                            Peer = peer;
                            peer.Notify(new NtfLoadReady { id = member.Id, progress = 100, distance = load.distance });
                        }, 5f);
                    }
                });
                m_client.AddHandler<NtfBattleData>(Got.Add);
                m_client.AddHandler<NtfItemResult>(Got.Add);
                m_client.AddHandler<NtfPickItem>(Got.Add);
                m_client.AddHandler<NtfEscape>(Got.Add);
                m_client.AddHandler<NtfLeaveBattle>(Got.Add);
                m_client.AddHandler<NtfChangeAIControl>(Got.Add);
                m_client.AddHandler<NtfBattleEnd>(Got.Add);
                m_client.Connect(GameServer.Host, game.Server.BattlePort, 0, 1f);
                Assert.True(TeamRoomTests.Wait(game, () => Peer != null));
            }

            public T Last<T>() where T : class, IMessage
            {
                return Got.OfType<T>().LastOrDefault();
            }

            public void Dispose()
            {
                m_client.Dispose();
            }
        }

        // The owner and a member who joined and readied match together; both fly once the member's client has loaded too.
        private static Flyer ToBattleWithMember(Game game, out TeamRoomTests.Member member)
        {
            game.Server.MatchSeconds = 1;
            TeamRoomTests.ToRoom(game);
            var joined = member = new TeamRoomTests.Member(game, "Wing");
            member.Peer.RequestAndReceive<ReqJoinTeam, AckJoinTeam>(new ReqJoinTeam { teamID = GlobalData.TeamID }, ack => { }, 5f);
            Assert.True(TeamRoomTests.Wait(game, () => GameObject.Find("GameMain/bottomUI/MultiplayerReadyPanel(Clone)/PlayerList/TeamList/Team_ItemBG_1/PlayerItem/Ship/Name") != null));
            member.Peer.Notify(new NtfTeamReady { team_id = GlobalData.TeamID, confirmed = true });
            Assert.True(TeamRoomTests.Wait(game, () => GameObject.Find(TeamRoomTests.Start).GetComponent<Button>().interactable));
            Assert.True(Game.Click(TeamRoomTests.Start));
            Assert.True(TeamRoomTests.Wait(game, () => joined.Load != null));
            var flyer = new Flyer(game, member);
            Assert.True(TeamRoomTests.Wait(game, () => Aircraft.Self != null && Aircraft.Self.State == BattleState.Fly));
            return flyer;
        }

        // Two players: the member's moves, item use and finish reach its aircraft here; this client's moves (its own and
        // those of the AI planes it flies) reach the member.
        [Fact]
        public void TwoPlayersSeeEachOthersMovesItemsAndFinish()
        {
            using (var game = new Game())
            {
                TeamRoomTests.Member member;
                using (Flyer wing = ToBattleWithMember(game, out member))
                {
                    var other = (Aircraft)Singleton<BattleRoom>.Instance.GetUnitByID(member.Id);
                    Assert.NotNull(other.GetComponent<DummyAircraft>());
                    wing.Peer.Notify(new NtfStartUseItem { idfrom = member.Id, skillID = "Scout", skillIndex = 1, skillType = SkillType.Skilltype, wingmanIndex = -1, playerIdTo = { Singleton<PlayerManager>.Instance.PlayerID }, position = new Position(), rotation = new Position() });
                    Assert.True(TeamRoomTests.Wait(game, () => other.sfxManager.GetSkill(1) != null));
                    // DummyAircraft's latency bounds (finishLatency, finishLatencyMax) are never set, so a move is applied only
                    // when it arrives within 16 ms of its stamp by this clock (here stamped ahead): it puts the aircraft there.
                    Vector3 to = other.transform.position + new Vector3(0f, 0f, 40f);
                    var move = new NtfPlayerMove { mover = member.Id, cstime = Singleton<PlayerManager>.Instance.ServerTime + 1000, x = to.x, y = to.y, z = to.z, qw = 100, distance = 40 };
                    Assert.True(TeamRoomTests.Wait(game, () => wing.Peer.Notify(move) && Vector3.Distance(other.transform.position, to) < 1f));

                    long[] mine = SingletonTemplate<MySceneManager>.Instance.playerList.Where(p => p.id != member.Id).Select(p => p.id).ToArray();
                    Assert.True(TeamRoomTests.Wait(game, () => mine.All(id => wing.Got.OfType<NtfBattleData>().Any(d => d.moveList.Any(m => m.mover == id)))));

                    // The member's moves past its finish line (as its client sends them, each frame): the server's finish
                    // reaches its aircraft here; once it leaves, the aircraft is hidden as disconnected.
                    var finish = new NtfPlayerMove { mover = member.Id, x = to.x, y = to.y, z = to.z, qw = 100, distance = member.Load.distance };
                    Assert.True(TeamRoomTests.Wait(game, () => wing.Peer.Notify(finish) && other.State == BattleState.Finish));
                    wing.Peer.Notify(new NtfLeaveBattle { battle_id = member.Load.battle_id, player_id = member.Id });
                    Assert.True(TeamRoomTests.Wait(game, () => other.State == BattleState.Disconnected && !other.gameObject.activeSelf));
                }
                member.Dispose();
            }
        }

        // The server gives the track's pick-ups: the first to reach one gets the skill it rolls from the pick-up
        // table, told to every client (the member's aircraft holds it here, the pick-up hidden); reached again before it
        // is back, it is refused; this client's own flights through the pick-ups are answered the same way.
        [Fact]
        public void APickUpIsTakenOnceAndItsSkillToldToEveryClient()
        {
            using (var game = new Game())
            {
                TeamRoomTests.Member member;
                using (Flyer wing = ToBattleWithMember(game, out member))
                {
                    var other = (Aircraft)Singleton<BattleRoom>.Instance.GetUnitByID(member.Id);
                    GameObject powerUp = GameObject.Find("PowerUp7");
                    int index = MySceneManager.PowerUpManager.m_powerUpInfos.Find(i => i.gameObject == powerUp).guid;
                    wing.Peer.Notify(new NtfPickItem { idfrom = member.Id, index = index, item_id = "" });
                    Assert.True(TeamRoomTests.Wait(game, () => other.LeftSkillSlot.On));
                    Assert.False(powerUp.activeSelf);
                    NtfPickItem told = wing.Got.OfType<NtfPickItem>().Single(p => p.idfrom == member.Id);
                    Assert.Equal(other.LeftSkillSlot.Id, told.item_id);
                    Assert.Contains(told.item_id, ConfigManager.GetPowerUpRandIds());

                    wing.Peer.Notify(new NtfPickItem { idfrom = member.Id, index = index, item_id = "" });
                    long[] mine = SingletonTemplate<MySceneManager>.Instance.playerList.Where(p => p.id != member.Id).Select(p => p.id).ToArray();
                    Assert.True(TeamRoomTests.Wait(game, () => wing.Got.OfType<NtfPickItem>().Any(p => mine.Contains(p.idfrom) && p.index != index)));
                    Assert.Single(wing.Got.OfType<NtfPickItem>(), p => p.index == index);
                }
                member.Dispose();
            }
        }

        // The server keeps each aircraft's hp: a hit its client reports costs the skill's damage when it flies (the FLY
        // bit, with the Parry bit as the gun sends it; none without), a repair mends up to max hp, every client hears the
        // hp left, and the hit that empties it is a kill, counted for both at the end. A roll escapes the items in
        // flight at the roller, each once.
        [Fact]
        public void HitsCostTheSkillsDamageUntilAKillAndARollEscapesAnItemOnce()
        {
            using (var game = new Game())
            {
                TeamRoomTests.Member member;
                using (Flyer wing = ToBattleWithMember(game, out member))
                {
                    long me = Singleton<PlayerManager>.Instance.PlayerID;
                    var other = (Aircraft)Singleton<BattleRoom>.Instance.GetUnitByID(member.Id);
                    wing.Peer.Notify(new NtfStartUseItem { idfrom = member.Id, skillID = "Scout", skillIndex = 2, skillType = SkillType.Skilltype, wingmanIndex = -1, playerIdTo = { me }, position = new Position(), rotation = new Position() });
                    Assert.True(TeamRoomTests.Wait(game, () => other.sfxManager.GetSkill(2) != null));
                    for (int roll = 1; roll <= 2; roll++)
                    {
                        Input.SetKey(KeyCode.R, true);
                        game.RunUntil(() => false, 0.05f);
                        Input.SetKey(KeyCode.R, false);
                        Assert.True(TeamRoomTests.Wait(game, () => wing.Got.OfType<NtfEscape>().Count() == roll));
                        game.RunUntil(() => false, 2f);
                    }
                    NtfEscape[] escapes = wing.Got.OfType<NtfEscape>().ToArray();
                    Assert.True(escapes.All(e => e.playerID == me && e.result));
                    Assert.Equal(new[] { member.Id }, escapes[0].idfrom_list);
                    Assert.Equal(new[] { 2 }, escapes[0].index_list);
                    Assert.Empty(escapes[1].idfrom_list);

                    int damage = (int)ConfigManager.GetSkillConfig("skill3").Damage;
                    var hit = new NtfItemResult { idfrom = me, itemID = "skill3", index = 1, result_mask = EResultMask.EAll, idto = { new PlayerResult { object_guid = member.Id, wingmanIndex = -1 } } };
                    wing.Peer.Notify(hit);
                    Assert.True(TeamRoomTests.Wait(game, () => other.HP == other.MaxHP - damage));
                    hit.result_mask = EResultMask.Parry;
                    wing.Peer.Notify(hit);
                    System.Func<NtfItemResult[]> hits = () => wing.Got.OfType<NtfItemResult>().Where(r => r.idto[0].object_guid == member.Id).ToArray();
                    Assert.True(TeamRoomTests.Wait(game, () => hits().Length == 2));
                    Assert.Equal(other.MaxHP - damage, hits()[1].idto[0].hp);
                    var repair = new NtfItemResult { idfrom = member.Id, itemID = "#44706", index = 1, result_mask = EResultMask.EAll, idto = { new PlayerResult { object_guid = member.Id, wingmanIndex = -1 } } };
                    for (int mended = 0; mended < damage; mended += 50)
                    {
                        wing.Peer.Notify(repair);
                    }
                    Assert.True(TeamRoomTests.Wait(game, () => hits().Length == 5));
                    Assert.Equal(other.MaxHP, hits()[4].idto[0].hp);
                    hit.result_mask = EResultMask.EAll;
                    for (int hp = other.MaxHP; hp > 0; hp -= damage)
                    {
                        wing.Peer.Notify(hit);
                    }
                    Assert.True(TeamRoomTests.Wait(game, () => other.State == BattleState.Die));
                    Assert.Equal(0, other.HP);
                    // A hit on the dead counts no second kill.
                    wing.Peer.Notify(hit);
                    Assert.True(TeamRoomTests.Wait(game, () => wing.Last<NtfBattleEnd>() != null));
                    NtfBattleEnd end = wing.Last<NtfBattleEnd>();
                    Assert.Equal(1, end.result.Single(r => r.id == member.Id).death);
                    Assert.Equal(1, end.result.Single(r => r.id == me).kill);
                }
                member.Dispose();
            }
        }

        // A death the server counts (here the member's, by this client's hits) is told to every client, with the
        // armour pack it leaves: a copy of the map's pack (a trigger on the PowerUp layer) at the dead aircraft, which
        // this client's aircraft flies through and takes, told to the others.
        [Fact]
        public void ADeathLeavesAnArmourPackThatIsFlownThroughAndTaken()
        {
            using (var game = new Game())
            {
                TeamRoomTests.Member member;
                using (Flyer wing = ToBattleWithMember(game, out member))
                {
                    var other = (Aircraft)Singleton<BattleRoom>.Instance.GetUnitByID(member.Id);
                    var hit = new NtfItemResult { idfrom = Singleton<PlayerManager>.Instance.PlayerID, itemID = "skill3", index = 1, result_mask = EResultMask.FLY, idto = { new PlayerResult { object_guid = member.Id, wingmanIndex = -1 } } };
                    Assert.True(TeamRoomTests.Wait(game, () => wing.Peer.Notify(hit) && other.State == BattleState.Die));
                    GameObject pack = GameObject.Find("PowerUp_Diamond(Clone)-1");
                    Assert.NotNull(pack);
                    Assert.Equal(GameLayers.PowerUpLayer, pack.layer);
                    Assert.True(Vector3.Distance(pack.transform.position, other.transform.position) < 10f);
                    Assert.True(TeamRoomTests.Wait(game, () =>
                    {
                        Aircraft.Self.transform.position = pack.transform.position;
                        return !pack.activeSelf;
                    }));
                    Assert.Contains(wing.Got.OfType<NtfPickItem>(), p => p.index == -1 && p.item_id == GlobalVar.Const.DiamondIcon);
                }
                member.Dispose();
            }
        }

        // Leaving a running battle from the pause menu: the others hear it and the AI planes this client flew go over
        // to the member's client; this player is back in the hub.
        [Fact]
        public void APlayerLeavingARunningBattleHandsItsAIPlanesOverAndIsBackInTheHub()
        {
            using (var game = new Game())
            {
                TeamRoomTests.Member member;
                using (Flyer wing = ToBattleWithMember(game, out member))
                {
                    long me = Singleton<PlayerManager>.Instance.PlayerID;
                    long[] ai = SingletonTemplate<MySceneManager>.Instance.playerList.Where(p => p.isAI).Select(p => p.id).ToArray();
                    Assert.True(Game.Click("GameMain/bottomUI/BattlePanel(Clone)/PauseBtn"));
                    Assert.True(TeamRoomTests.Wait(game, () => Game.Shown<GamePause>()));
                    Assert.True(Game.Click("GameMain/ScreenCenter/GamePause(Clone)/#59168/#59270"));
                    Assert.True(TeamRoomTests.Wait(game, () => wing.Last<NtfChangeAIControl>() != null && Game.Shown<MainPanel>()));
                    Assert.Equal(me, wing.Last<NtfLeaveBattle>().player_id);
                    Assert.Equal(ai, wing.Last<NtfChangeAIControl>().AIAirplaneID);
                    Assert.Equal(SceneType.Main, SingletonTemplate<MySceneManager>.Instance.m_currentSceneType);
                }
                member.Dispose();
            }
        }

        // In a team owned by another player that player's client flies the AI planes, mirrored here; when it leaves the
        // running battle, the server hands them to this client (NtfChangeAIControl), which flies them from then on.
        [Fact]
        public void TheAIPlanesOfALeavingOwnerAreFlownHereFromThen()
        {
            using (var game = new Game())
            {
                game.Server.MatchSeconds = 1;
                StandInServer.Player ace = Hub.Enter(game);
                var owner = new TeamRoomTests.Member(game, "Wing");
                owner.Peer.RequestAndReceive<ReqCreateTeam, AckCreateTeam>(new ReqCreateTeam(), ack => { }, 5f);
                Assert.True(TeamRoomTests.Wait(game, () => game.Server.State.FindPlayer(owner.Id).Team != null));
                lock (game.Server.Lock)
                {
                    StandInServer.Team team = game.Server.State.FindPlayer(owner.Id).Team;
                    team.Members.Add(ace);
                    team.Ready.Add(ace.Id);
                    ace.Team = team;
                    owner.Peer.Notify(new ReqTeamMatch { team_id = team.Id, player_id = owner.Id });
                }
                Assert.True(TeamRoomTests.Wait(game, () => owner.Load != null));
                using (var flyer = new Flyer(game, owner))
                {
                    Assert.True(TeamRoomTests.Wait(game, () => Aircraft.Self != null && Aircraft.Self.State == BattleState.Fly));
                    Aircraft[] ai = owner.Load.player_list.Where(p => p.isAI).Select(p => (Aircraft)Singleton<BattleRoom>.Instance.GetUnitByID(p.id)).ToArray();
                    Assert.All(ai, a => Assert.NotNull(a.GetComponent<DummyAircraft>()));
                    flyer.Peer.Notify(new NtfLeaveBattle { battle_id = owner.Load.battle_id, player_id = owner.Id });
                    Assert.True(TeamRoomTests.Wait(game, () => ai.All(a => a.GetComponent<DummyAircraft>() == null && a.GetComponent<AircraftAI>() != null)));
                }
                owner.Dispose();
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Skill effects against aircraft in a single-player battle, through the game's own FX, Aircraft and
    // BufferManager. Aircraft are set up as the preview scene does (AircraftPreview.Load), which needs no art.
    [Collection("Engine")]
    public class BattleRulesTests : IDisposable
    {
        public BattleRulesTests()
        {
            EngineLoop.Reset();
            // The main camera wakes first; it stays far from the fight, so no aircraft draws its shadow.
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 100000f, 0f);
            // GameMain wakes as in the first scene: it loads the tables and keeps the sound sources.
            // It is kept from starting, so no version check goes out.
            GameObject root = new GameObject("GameMain");
            new GameObject("Logo", typeof(RectTransform), typeof(Image)).transform.SetParent(new GameObject("StartUpPanel").transform, false);
            GameObject.Find("StartUpPanel").transform.SetParent(root.transform, false);
            root.AddComponent<GameMain>().enabled = false;
            GlobalVar.Init();
            GameInfo.gameType = GameType.Single;
            GameInfo.PreviewMode = true;
            SingletonTemplate<MySceneManager>.Instance.BaseSpeed = GlobalVar.Const.BaseSpeed;
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            GameInfo.PreviewMode = false;
            // GameMain's settings listener goes with it.
            PlayerPrefData.onChanged.RemoveAllListeners();
        }

        private static Aircraft Flying(string planeId, long id, int team, Vector3 position, bool ai = false)
        {
            GameObject go = new GameObject(planeId);
            go.transform.position = position;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            go.AddComponent<MeshRenderer>();
            new GameObject("aircraft01_custom").transform.SetParent(go.transform, false);
            Aircraft aircraft = go.AddComponent<Aircraft>();
            PlayerBattleInfo info = new PlayerBattleInfo { id = id, camp = team, name = planeId, isAI = ai };
            info.aircraft_info = new AircraftInfo { aircraft_id = planeId };
            info.aircraft_param = PlayerManager.Instance.GetAircraftParam(planeId, 0);
            aircraft.Init(new Player_InitData { config = ConfigManager.GetAircraftConfig(planeId), playerInfo = info, state = BattleState.NotStart });
            aircraft.State = BattleState.Fly;
            return aircraft;
        }

        // A missile as Skills/Missile.prefab holds it: trail, fire and hit nodes and a light.
        private static FXMissle Missile(Aircraft owner, Entity target)
        {
            GameObject go = new GameObject("Missile");
            go.transform.position = owner.transform.position;
            GameObject trail = new GameObject("trailPos", typeof(MeshRenderer), typeof(TrailRenderer));
            trail.transform.SetParent(go.transform, false);
            new GameObject("trails").transform.SetParent(go.transform, false);
            GameObject hit = new GameObject("Hitpos", typeof(AnimationParameter), typeof(Light));
            hit.transform.SetParent(go.transform, false);
            new GameObject("rainDust", typeof(ParticleSystem)).transform.SetParent(hit.transform, false);
            FXMissle missile = go.AddComponent<FXMissle>();
            missile.Init(owner, "skill3", ConfigManager.GetSkillConfig("skill3"), 0, 1, new List<Entity> { target });
            return missile;
        }

        [Fact]
        public void AMissileHomesOnItsTargetAndItsDamageTakesTheShieldFirstThenHp()
        {
            Aircraft attacker = Flying("TNT0001", 7, 0, Vector3.zero);
            Aircraft victim = Flying("TNT0002", 8, 1, new Vector3(0f, 0f, 200f));
            // Head-on, at full speed.
            victim.transform.rotation = Quaternion.LookRotation(Vector3.back);
            victim.Speed = victim.BasicMaxSpeed;
            Assert.Equal(1200, victim.MaxHP);
            Assert.Equal(1200f, victim.HP);
            victim.Shield = 50f;
            List<TrackState> heard = new List<TrackState>();
            victim.onTracked.AddListener((by, state, seconds, fx) => heard.Add(state));
            List<string> attackedBy = new List<string>();
            victim.onAttackedEvent.AddListener(attackedBy.Add);

            FXMissle missile = Missile(attacker, victim);
            // The victim flies straight on at its speed; the missile closes in and passes it.
            for (int frame = 0; frame < 300 && missile; frame++)
            {
                victim.transform.position += victim.transform.forward * victim.Speed * 0.02f;
                EngineLoop.RunFrame(0.02f);
            }

            // The 120 damage of skill3: 50 taken by the shield, the other 70 off the hull.
            Assert.Equal(0f, victim.Shield);
            Assert.Equal(1130f, victim.HP);
            Assert.Equal(BattleState.Fly, victim.State);
            Assert.Equal(new[] { "skill3" }, attackedBy);
            // The aircraft was warned each frame the missile flew at it, then heard it hit; the
            // missile was spent on the hit.
            Assert.True(heard.Count > 1);
            Assert.All(heard.GetRange(0, heard.Count - 1), state => Assert.Contains(state, new[] { TrackState.Track, TrackState.CouldBeEluded }));
            Assert.Equal(TrackState.Hit, heard[heard.Count - 1]);
            Assert.False(missile);
            Assert.Equal(800f, attacker.HP);
        }

        [Fact]
        public void InvincibilityTurnsHitsAwayUntilItRunsOut()
        {
            Aircraft attacker = Flying("TNT0001", 7, 0, Vector3.zero);
            Aircraft victim = Flying("TNT0002", 8, 1, new Vector3(0f, 0f, 300f));
            // As a respawn gives it.
            victim.bufferManager.CreateStateBuffer(BufferState.Invincible, GlobalVar.Const.RespawnInvincibleTime / 1000f);
            Assert.True(victim.HasState(BufferState.Invincible));

            // Fired with no target (the Space key's gun), the gun flies at the aircraft in its owner's sight.
            attacker.Target = victim;
            FXBase gun = new GameObject("Gun").AddComponent<FXBase>();
            gun.Init(attacker, "SkillID_Default", ConfigManager.GetSkillConfig("SkillID_Default"), 0, 1, new List<Entity>());
            Assert.Same(victim, gun.target);
            Assert.False(victim.HitBy(gun, EResultMask.All | EResultMask.FLY));
            Assert.Equal(1200f, victim.HP);

            EngineLoop.Run(GlobalVar.Const.RespawnInvincibleTime / 1000f + 0.1f, 0.05f);

            Assert.False(victim.HasState(BufferState.Invincible));
            gun.Apply(victim);
            Assert.Equal(1190f, victim.HP);
            // Applied once: the same effect does not strike the same aircraft twice.
            gun.Apply(victim);
            Assert.Equal(1190f, victim.HP);
        }

        // A missile tracking an AI's aircraft that flies with decoys (TNT0004) is handed to them: the decoy whose
        // window of the roll (30 points each) it falls in takes it, its Intercept turning the missile on itself, and the
        // aircraft hears it intercepted and is spared; past the windows the aircraft hears that none took it, and is hit.
        [Fact]
        public void ADecoyTakesTheMissileThatTracksItsLeaderOrTheLeaderHearsNoneDid()
        {
            Aircraft attacker = Flying("TNT0001", 7, 0, Vector3.zero);
            int taken = 0, missed = 0;
            for (int seed = 0; seed < 6; seed++)
            {
                UnityEngine.Random.InitState(seed);
                Aircraft leader = Flying("TNT0004", 8 + seed, 1, new Vector3(0f, 0f, 300f), true);
                leader.transform.rotation = Quaternion.LookRotation(Vector3.back);
                leader.Speed = leader.BasicMaxSpeed;
                List<float> heard = new List<float>();
                leader.onTracked.AddListener((by, state, seconds, fx) => heard.Add(seconds));
                FXMissle missile = Missile(attacker, leader);
                WingPlaneDecoy decoy = null;
                for (int frame = 0; frame < 300 && missile; frame++)
                {
                    leader.transform.position += leader.transform.forward * leader.Speed * 0.02f;
                    EngineLoop.RunFrame(0.02f);
                    decoy = decoy ?? (missile ? missile.target as WingPlaneDecoy : null);
                }
                Assert.False(missile);
                if (decoy)
                {
                    Assert.Same(leader, decoy.Owner);
                    Assert.Contains(-2f, heard);
                    Assert.Equal(leader.MaxHP, leader.HP);
                    taken++;
                }
                else
                {
                    Assert.Contains(-3f, heard);
                    Assert.Equal(leader.MaxHP - 120f, leader.HP);
                    missed++;
                }
            }
            Assert.True(taken > 0 && missed > 0);
        }
    }
}

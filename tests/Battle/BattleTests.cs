using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // A campaign stage as the ready panel starts it (CampaignTests), flown with the stand-in's keys and axes.
    [Collection("Engine")]
    public class BattleTests
    {
        private static Aircraft Enter(Game game)
        {
            game.Start();
            UIInput.SetToggle("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73378/#73416/#73454", true);
            Game.Click("GameMain/bottomUI/LoginPanel(Clone)/#73204/#73354");
            Assert.True(global::Player.RunUntil(() => Singleton<PlayerManager>.Instance.IsConnected(), 20, true));
            Singleton<BattleRoom>.Instance.StartCampaign(ConfigManager.GetCampaignConfig("2001"));
            Assert.True(game.RunUntil(() => Aircraft.Self != null && Aircraft.Self.State == BattleState.Fly, 60));
            return Aircraft.Self;
        }

        private static void Press(Game game, KeyCode key)
        {
            Input.SetKey(key, true);
            game.RunUntil(() => false, 0.1f);
            Input.SetKey(key, false);
            game.RunUntil(() => false, 0.1f);
        }

        // On a desktop (no touch screen) the right arrow held (the settings' axis) takes over from the auto-drive and steers the aircraft off the race path while the camera
        // stays behind it; let go, the auto-drive takes it back along the path.
        [Fact]
        public void TheStickSteersTheAircraftAndTheAutoDriveTakesItBack()
        {
            using (var game = new Game())
            {
                Aircraft self = Enter(game);
                Input.touchSupported = false;
                Assert.True(game.RunUntil(() => self.GetComponent<FollowPath>(), 5f));
                Input.SetKey(KeyCode.RightArrow, true);
                Assert.True(game.RunUntil(() => self.transform.position.x > 20f, 10f));
                Assert.False(self.GetComponent<FollowPath>());
                float steered = self.transform.position.x;
                Transform camera = Camera.main.transform;
                Assert.InRange(Vector3.Distance(camera.position, self.transform.position), 5f, 60f);
                Assert.True(Vector3.Dot(camera.forward, self.transform.forward) > 0.5f);

                Input.SetKey(KeyCode.RightArrow, false);
                Assert.True(game.RunUntil(() => Mathf.Abs(self.transform.position.x) < steered / 2f, 15f));
                Assert.True(self.GetComponent<FollowPath>());
                Assert.InRange(Vector3.Distance(camera.position, self.transform.position), 5f, 60f);
                Input.touchSupported = true;
            }
        }

        // In the rocker layout (the default control mode) a finger pressed on the battle screen's touch area and
        // slid right, held there, turns the aircraft to the right, off the race path.
        [Fact]
        public void AFingerSlidOnTheTouchAreaSteersTheAircraft()
        {
            using (var game = new Game())
            {
                Aircraft self = Enter(game);
                Assert.True(UIInput.Drag("GameMain/bottomUI/BattlePanel(Clone)/TouchControl", new Vector2(300f, 0f), () => game.RunUntil(() => self.transform.forward.x > 0.5f, 1f)));
                Assert.True(self.transform.forward.x > 0.5f);
                Assert.False(self.GetComponent<FollowPath>());
            }
        }

        // Outside the tutorial the speed-up touch boosts (its button is the pressed object the event carries).
        [Fact]
        public void TheSpeedUpTouchBoosts()
        {
            using (var game = new Game())
            {
                Aircraft self = Enter(game);
                Assert.True(game.RunUntil(() => self.Energy >= self.MaxEnergy / 2f, 30f));
                float cruising = self.OverloadFactor;
                Assert.True(Game.Click("GameMain/bottomUI/BattlePanel(Clone)/TouchControl/Control_Recommend/SpeedUp"));
                Assert.True(game.RunUntil(() => self.OverloadFactor > cruising + GlobalVar.Const.BoostOverloadPercent1 / 100f - 0.05f, 1f));
                Assert.True(game.RunUntil(() => self.Energy < self.MaxEnergy / 2f, 1f));
            }
        }

        // Flown through, the track's pick-ups act: the armour pack (the diamond power-up beside the start)
        // restores a damaged pilot's HP, a power-up gives a skill in the left slot, which its key fires and uses up,
        // and the speed ring speeds the aircraft up for a while.
        [Fact]
        public void ThePickUpsOnTheTrackActWhenFlownThrough()
        {
            using (var game = new Game())
            {
                Aircraft self = Enter(game);
                self.HP = 100f;
                GameObject pack = GameObject.Find("PowerUp_Diamond");
                Assert.True(game.RunUntil(() => !pack.activeSelf, 30f));
                Assert.Equal(100f + GlobalVar.Const.ArmorPackValue, self.HP);

                Assert.True(game.RunUntil(() => self.LeftSkillSlot.On, 60f));
                Assert.False(GameObject.Find("PowerUp3"));
                string skill = self.LeftSkillSlot.Id;
                Assert.Contains(skill, new[] { "skill1", "skill2", "skill3", "skill4", "skill6" });
                var used = new System.Collections.Generic.List<string>();
                self.onSkillChanged.AddListener((id, slot, action) => { if (action == SkillAction.Use) used.Add(id); });
                Press(game, KeyCode.Q);
                Assert.False(self.LeftSkillSlot.On);
                Assert.Contains(skill, used);

                Assert.True(game.RunUntil(() => self.transform.position.z > 980f, 40f));
                // The passive overload (its own speed-up buffer) grows with the energy, so the ring's part is read without it.
                System.Func<float> ring = () => self.GetEffectProPercent("moveSpeed") - self.OverloadFactor;
                float cruising = ring();
                Assert.True(game.RunUntil(() => ring() > cruising + GlobalVar.Const.BoostOverloadPercent1 / 200f, 2f));
                Assert.InRange(self.transform.position.z, 990f, 1010f);
            }
        }
    
        // Each AI pilot fires the missile its pick-up gave it on its own, and a missile hits; the Falcon
        // (TNT0003) flies with its two escorts of its wingman config, which repair it.
        [Fact]
        public void TheAIPilotsFireTheirMissilesAndTheFalconFliesWithItsEscorts()
        {
            using (var game = new Game())
            {
                Enter(game);
                var aircrafts = Singleton<BattleRoom>.Instance.m_aircrafts;
                var opponents = aircrafts.FindAll(a => a != Aircraft.Self);
                int hits = 0;
                foreach (Aircraft aircraft in aircrafts)
                {
                    aircraft.onAttackedEvent.AddListener(id => hits += id == "skill3" ? 1 : 0);
                }
                foreach (Aircraft ai in opponents)
                {
                    Assert.NotNull(ai.GetComponent<AircraftAI>());
                    ai.PowerUp("skill3");
                }
                Assert.True(game.RunUntil(() => opponents.TrueForAll(ai => !ai.LeftSkillSlot.On) && hits > 0, 15f));

                WingPlane escort = Object.FindObjectOfType<WingPlaneRepairer>();
                Assert.Equal("TNT0003", escort.Owner.AircraftId);
                Assert.InRange(escort.Owner.GetWingPlaneIndex(escort), 0, 1);
                Assert.InRange(Vector3.Distance(escort.transform.position, escort.Owner.transform.position), 1f, 150f);

                // Damaged, the Falcon is mended by its two Medics at the end of their repair (SkillConfig #44706,
                // Damage -50 each) within a cool-down; at full HP they stop.
                Aircraft falcon = escort.Owner;
                SkillConfig repair = ConfigManager.GetSkillConfig("#44706");
                float round = (repair.CD + repair.Duration) / 1000f + 1f;
                falcon.HP = falcon.MaxHP - 100f;
                Assert.True(game.RunUntil(() => falcon.HP > falcon.MaxHP - 100f, round));
                Assert.Equal(falcon.MaxHP, falcon.HP);
                // Unless its HP falls again meanwhile (by a hit or otherwise), its own Medics start no repair; the other
                // Falcon's may.
                bool full = true, started = false;
                falcon.onSkillChanged.AddListener((id, slot, action) => started |= id == repair.ID);
                Assert.False(game.RunUntil(() => (full &= falcon.HP == falcon.MaxHP) && started, round));
            }
        }
    
        // A missile's hit in flight shows the health bar over the AI it hit (its title placed while it flies);
        // the next missile is refused until the cool-down is over, and then one fired at the damaged AI kills it (a
        // kill for the pilot, a death for the AI, its wreck thrown from the fracture pool).
        [Fact]
        public void AMissileKillsAndTheNextWaitsOutTheCoolDown()
        {
            using (var game = new Game())
            {
                Aircraft self = Enter(game);
                Aircraft victim = Singleton<BattleRoom>.Instance.m_aircrafts.Find(a => a != self);
                GameObject healthBar = victim.AirplaneTitle.transform.Find("biaotililiang/wangguan").gameObject;
                Assert.False(healthBar.activeSelf);
                self.PowerUp("skill3");
                self.Shoot(ShootType.Left, victim, true, 1);
                Assert.True(game.RunUntil(() => victim.HP < victim.MaxHP, 5f));
                game.RunUntil(() => false, 0.1f);
                Assert.True(healthBar.activeSelf);

                self.PowerUp("skill3");
                self.Shoot(ShootType.Left, null, true, 1);
                game.RunUntil(() => false, 0.5f);
                Assert.True(self.LeftSkillSlot.On);
                game.RunUntil(() => false, ConfigManager.GetSkillConfig("skill3").CD / 1000f);
                victim.HP = 50f;
                self.Shoot(ShootType.Left, victim, true, 1);
                Assert.True(game.RunUntil(() => victim.State == BattleState.Die, 10f));
                Assert.Equal(1, self.Kills);
                Assert.Equal(1, victim.Deaths);
            }
        }
    
        // The skills F3 gives (the gun left, a missile right) show on the shown layout's buttons (their counts), and
        // a touch on a button fires its skill, its view running.
        [Fact]
        public void ASkillButtonsTouchFiresTheSkill()
        {
            using (var game = new Game())
            {
                Aircraft self = Enter(game);
                global::Player.Press(KeyCode.F3, 0f);
                string buttons = "GameMain/bottomUI/BattlePanel(Clone)/TouchControl/Control_Recommend/";
                Assert.Equal("1", GameObject.Find(buttons + "A_Left/Count").GetComponent<Text>().text);
                Assert.Equal("1", GameObject.Find(buttons + "B_Right/Count").GetComponent<Text>().text);
                var thrown = new System.Collections.Generic.List<string>();
                Application.LogCallback hear = (message, stack, type) => { if (type == LogType.Exception) thrown.Add(message); };
                Application.logMessageReceived += hear;
                Assert.True(Game.Click(buttons + "B_Right"));
                Assert.Equal("SkillID_D", self.sfxManager.GetLastSkill().skillId);
                Assert.True(Game.Click(buttons + "A_Left"));
                Assert.Equal("SkillID_Default", self.sfxManager.GetLastSkill().skillId);
                game.RunUntil(() => false, 1f);
                Application.logMessageReceived -= hear;
                Assert.False(self.LeftSkillSlot.On);
                Assert.Empty(thrown);
            }
        }

        // A pilot shot down by an AI's missile respawns after the relive time, invincible for a while, with
        // full HP and flying again; the death stays counted.
        [Fact]
        public void AKilledPilotRespawnsAfterTheReliveTime()
        {
            using (var game = new Game())
            {
                Aircraft self = Enter(game);
                Assert.Equal(self.MaxHP, self.HP);
                Aircraft ai = Singleton<BattleRoom>.Instance.m_aircrafts.Find(a => a != self);
                self.HP = 50f;
                ai.PowerUp("skill3");
                ai.Shoot(ShootType.Left, self, true, 1);
                Assert.True(game.RunUntil(() => self.State == BattleState.Die, 10f));
                float died = Time.time;
                Assert.False(self.GetComponent<BoxCollider>().enabled);
                // The skill buttons fade out while the pilot is down.
                CanvasGroup skills = GameObject.Find("GameMain/bottomUI/BattlePanel(Clone)/SkillBtnGroup").GetComponent<CanvasGroup>();
                Assert.True(game.RunUntil(() => skills.alpha == 0f, 1f), "the skill buttons stay shown");

                Assert.True(game.RunUntil(() => self.State == BattleState.Fly, self.ReliveTime + 1f));
                Assert.InRange(Time.time - died, self.ReliveTime, self.ReliveTime + 0.5f);
                Assert.True(self.GetComponent<BoxCollider>().enabled);
                Assert.Equal(self.MaxHP, self.HP);
                Assert.True(self.HasState(BufferState.Invincible));
                Assert.Equal(1, self.Deaths);
            }
        }

        // The pilot's Swift (TNT0001) scouts on its own each cool-down, the Scout effect lasting its duration; a
        // stealthed opponent within the scouting range is seen, one beyond it is not.
        [Fact]
        public void TheSwiftScoutsOnItsOwnAndSeesStealthedOpponentsInRange()
        {
            using (var game = new Game())
            {
                Aircraft self = Enter(game);
                SkillConfig scout = ConfigManager.GetSkillConfig("Scout");
                Assert.Equal("Scout", self.SelfSkillID);
                Assert.True(game.RunUntil(() => Object.FindObjectOfType<FXScout>() != null, scout.CD / 1000f));
                FXScout fx = Object.FindObjectOfType<FXScout>();
                Assert.Same(self, fx.owner);
                // Its start tinted it and its ring, and hid the ring.
                game.RunUntil(() => false, 0.1f);
                Assert.False(fx.transform.Find("ring").gameObject.activeSelf);
                Assert.True(game.RunUntil(() => !fx, scout.Duration / 1000f + 1f));

                Aircraft near = Singleton<BattleRoom>.Instance.m_aircrafts.Find(a => a != self);
                near.bufferManager.CreateStateBuffer(BufferState.Stealth, 10f);
                Assert.True(near.BeScouted(self));
                near.transform.position = self.transform.position + Vector3.right * scout.AttackRange;
                Assert.False(near.BeScouted(self));
            }
        }
    }
}

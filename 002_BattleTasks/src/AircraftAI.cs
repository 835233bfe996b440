/*
 * Drives a computer-controlled aircraft while it flies: it decides when to fire missiles, use its
 * two skill slots, burn a slot, overload or roll away from attacks. Update advances two timers.
 * Half the shot interval triggers a missile attempt. The full interval adds to an action charge,
 * and once that charge passes 1 it tries the left slot, the right slot, burning, then overload,
 * clearing the charge on the first success. CalcNearAndFarAircrafts fills shared lists of
 * opponents ahead and behind for the missile and skill checks to read. Dodge runs from tracking
 * and attack events hooked up in Start and spends the same charge.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AircraftAI : MonoBehaviour
{
    List<Aircraft> _rank;
    /// <summary>
    /// Opponents ahead on the race path, within 30 degrees of the nose and not blocked by solid
    /// geometry; rebuilt by CalcNearAndFarAircrafts before each use.
    /// </summary>
    List<Aircraft> _nearAircrafts = new List<Aircraft>();
    /// <summary>
    /// Opponents at or behind this aircraft's race distance, with no angle or sight check.
    /// </summary>
    List<Aircraft> _farAircrafts = new List<Aircraft>();

    int _ai;
    float _nextShotMaxTime, _nextShotTime, _nextInputTime;
    float _minDistance;
    /// <summary>
    /// Set after a missile is fired so that Update fires one more shot from _missileSlot after a
    /// random delay.
    /// </summary>
    bool _doShot;
    float _shotTime;
    SkillSlot _missileSlot;
    string[] _skills0;
    string[] _skills1;

    /// <summary>
    /// Plan for the next roll: 0 means none yet, -1 means undecided or declined, and a positive
    /// value is the remaining attack time at which to roll.
    /// </summary>
    float _touchTime;
    float _holdTime;
    bool _doKeyDown;
    float _dodgeTime;
    float _maxDistance;
    float _lastSyncTime;
    AircraftControl _aircraftControl;
    /// <summary>
    /// Builds up once per shot interval and must pass 1 before a slot, burn, overload or dodge is
    /// used; each of those sets it back to 0.
    /// </summary>
    float _actionCharge;

    // Use this for initialization
	void Start ()
    {
        _aircraftControl = GetComponent<AircraftControl>();
        SetNextShotMaxTime();
        // Missiles are only aimed at targets closer along the path than the missile skill's attack
        // range.
        _minDistance = ConfigManager.GetSkillConfig("skill3").AttackRange;
        _aircraftControl.onTracked.AddListener(OnTracked);
        _rank = Singleton<BattleRoom>.Instance.m_aircrafts;
        SetSkills();
        _maxDistance = _aircraftControl.RacePath.MaxDistance;
        _aircraftControl.onAttackedEvent.AddListener(HandleOnAttackedEvent);
        // Read last, so _ai is 0 until Start has run.
        _ai = SingletonTemplate<MySceneManager>.Inst().AI;
    }

    void SetNextShotMaxTime()
    {
        _nextShotMaxTime = Random.Range(1, 2);
    }

	// Update is called once per frame
	void Update ()
    {
        if (_aircraftControl.State == BattleState.Ready)
            return;

        // Ready leaves any dodge plan alone, but every other non-flying state clears it so a stale
        // plan can't fire later.
        if (_aircraftControl.State != BattleState.Fly)
        {
            _dodgeTime = 0;
            return;
        }

        _nextInputTime += Time.smoothDeltaTime;
        _nextShotTime += Time.smoothDeltaTime;

        if (_doShot)
        {
            _shotTime += Time.smoothDeltaTime;
            // The threshold is drawn again every frame, so the follow-up shot comes at an uneven
            // delay, somewhere from 0.5 to 2 seconds after the first.
            if (_shotTime > Random.Range(0.5f, 2f))
            {
                _shotTime = 0;
                _doShot = false;
                _aircraftControl.Shoot(_missileSlot.shootType, null, false, 1);
            }
        }

        // While recording, no new decisions are made, but a pending follow-up shot above still
        // fires.
        if (GameInfo.Recoding)
            return;

        if (_nextInputTime > _nextShotMaxTime * 0.5f)
        {
            _nextInputTime = 0;
            TryShootMissile();
        }

        if (_nextShotTime > _nextShotMaxTime)
        {
            _nextShotTime = 0;
            // The gain grows with _ai: at 0 it is 0.3 per interval, so the charge first passes 1
            // on the fourth interval (1.2); at 10 it is 1, so it passes on the second (2.0). The
            // charge keeps growing while nothing can be used.
            _actionCharge += Mathf.Lerp(0.3f, 1f, _ai / 10f);

            if (_actionCharge > 1f)
            {
                bool used = false;
                SkillSlot leftSlot = _aircraftControl.LeftSkillSlot;
                if (leftSlot.On)
                {
                    used = TryUseSkill(leftSlot);
                }

                if (!used)
                {
                    SkillSlot rightSlot = _aircraftControl.RightSkillSlot;
                    if (rightSlot.On)
                    {
                        used = TryUseSkill(rightSlot);
                    }
                }

                if (!used)
                    used = TryBurnSkill();

                if (!used)
                    used = TryOverLoad();

                if (used)
                    _actionCharge = 0;
            }

            SetNextShotMaxTime();
        }

        // Position sync is only sent in PVP games.
        if (GameInfo.gameType != GameType.PVP)
            return;

        SyncMove();
    }

    void SyncMove()
    {
        if (Time.time - _lastSyncTime > GlobalVar.MoveSyncInterval)
        {
            _lastSyncTime = Time.time;
            // Sent at most once per GlobalVar.MoveSyncInterval seconds of Time.time.
            _aircraftControl.RequireMove(transform.position, transform.rotation, _aircraftControl.Velocity, _aircraftControl.Distance);
        }
    }

    void TryShootMissile()
    {
        // skill3 is the missile; without it no missile is tried.
        if (!_aircraftControl.HaveSkill("skill3"))
            return;

        CalcNearAndFarAircrafts();

        if (_nearAircrafts.Count <= 0)
            return;

        Aircraft target = null;
        for (int i = 0; i < _nearAircrafts.Count; ++i)
        {
            Vector3 diff = _nearAircrafts[i].transform.position - transform.position;
            float angle = Vector3.Angle(diff, transform.forward);
            // Distance is compared along the race path, not in straight-line space, while the
            // angle uses world positions.
            float dist = _nearAircrafts[i].Distance - _aircraftControl.Distance;

            if (dist >= _minDistance) continue;
            if (angle >= 8f) continue;

            // Picks the target with the lowest HP among those in range and within 8 degrees. If
            // the current pick is the local player, a roll of 0 to 9 below _ai stops the search,
            // so at _ai 7 there is a 70% chance the player stays the target.
            if (target == null || target.HP > _nearAircrafts[i].HP)
            {
                target = _nearAircrafts[i];
            }

            if (target.IsSelfPlayer() && Random.Range(0, 10) < _ai)
                break;
        }

        if (target == null)
            return;

        // Uses the left slot if it is on and holds skill3, otherwise the right slot.
        _missileSlot = _aircraftControl.LeftSkillSlot;
        if (!(_missileSlot.On && _missileSlot.Id == "skill3"))
            _missileSlot = _aircraftControl.RightSkillSlot;
        _doShot = true;
        // The first shot passes _ai as its last argument, while the follow-up in Update passes 1.
        _aircraftControl.Shoot(_missileSlot.shootType, target, true, _ai);
    }

    bool TryUseSkill(SkillSlot slot)
    {
        SkillConfig sc = ConfigManager.GetSkillConfig(slot.Id);

        // For skill2: with MaxSpeed 100 and Duration 3000, forwardDistance is 300. It fires at
        // once if that reaches the finish; otherwise it checks that the path point 90 ahead lies
        // within 60 degrees of the nose.
        if (slot.Id == "skill2")
        {
            float remainDistance = _maxDistance - _aircraftControl.Distance;
            float forwardDistance = _aircraftControl.MaxSpeed * sc.Duration / 1000f;
            if (forwardDistance >= remainDistance)
            {
                _aircraftControl.Shoot(slot.shootType, null, true, 1);
                return true;
            }

            forwardDistance = _aircraftControl.MaxSpeed * sc.Duration / 1000f * 0.3f;
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            int curveIndex = 0;
            _aircraftControl.m_racePath.PositionFromDistance(_aircraftControl.Distance + forwardDistance, ref pos, ref rot, ref curveIndex);

            float angle = Vector3.Angle(pos - transform.position, transform.forward);
            if (angle < 60f)
            {
                _aircraftControl.Shoot(slot.shootType, null, true, 1);
                return true;
            }
        }

        CalcNearAndFarAircrafts();

        // Candidates lie within attack range along the path. The local player counts only when
        // more than 30% of the range ahead, then is favoured with probability _ai/10.
        if ((slot.Id == "skill7" || slot.Id == "skill0") && _nearAircrafts.Count > 0)
        {
            List<Aircraft> list = new List<Aircraft>();
            float range = sc.AttackRange;
            for (int i = 0; i < _nearAircrafts.Count; ++i)
            {
                float d = _nearAircrafts[i].Distance - _aircraftControl.Distance;
                if (d >= range) continue;

                if (!_nearAircrafts[i].IsSelfPlayer() || d > 0.3f * range)
                {
                    list.Add(_nearAircrafts[i]);
                }
            }

            if (list.Count > 0)
            {
                Aircraft target = list[Random.Range(0, list.Count)];
                if (list.Contains(Aircraft.Self) && Random.Range(0, 10) < _ai)
                {
                    target = Aircraft.Self;
                }

                _aircraftControl.Shoot(slot.shootType, target, true, 1);
                return true;
            }
        }

        if (slot.Id == "skill5" && _nearAircrafts.Count > 0)
        {
            Aircraft shootTarget = null;
            float range = sc.AttackRange;
            for (int i = 0; i < _nearAircrafts.Count; ++i)
            {
                float d = _nearAircrafts[i].Distance - _aircraftControl.Distance;
                if (d >= range) continue;
                // Targets in the nearest quarter of the range are skipped, and the farthest
                // remaining one is kept.
                if (d <= 0.25f * range) continue;

                if (shootTarget == null)
                {
                    shootTarget = _nearAircrafts[i];
                }
                else if (d > shootTarget.Distance - _aircraftControl.Distance)
                {
                    shootTarget = _nearAircrafts[i];
                }

                if (shootTarget.IsSelfPlayer() && Random.Range(0, 10) < _ai)
                    break;
            }

            if (shootTarget != null)
            {
                _aircraftControl.Shoot(slot.shootType, shootTarget, true, 1);
                return true;
            }
        }

        if (slot.Id == "skill6" && _nearAircrafts.Count > 0)
        {
            float radius = sc.DamageRadius + sc.DamageRadiusDelta;
            for (int i = 0; i < _nearAircrafts.Count; ++i)
            {
                float d = _nearAircrafts[i].Distance - _aircraftControl.Distance;
                Vector3 diff = _nearAircrafts[i].transform.position - transform.position;
                float angle = Vector3.Angle(diff, transform.forward);

                // tan(angle) times path distance estimates how far sideways the target sits; at 5
                // degrees and 100 ahead that is about 8.7, which must be below the damage radius.
                if (Mathf.Tan(angle * Mathf.Deg2Rad) * d < radius)
                {
                    _aircraftControl.Shoot(slot.shootType, null, true, 1);
                    return true;
                }
            }
        }

        // Used when more than two opponents are behind.
        if (slot.Id == "skill4" && _farAircrafts.Count > 2)
        {
            _aircraftControl.Shoot(slot.shootType, null, true, 1);
            return true;
        }

        // Needs Rank below the aircraft count minus 3 and a solid surface ahead within twice the
        // skill's move speed.
        if (slot.Id == "skill8" && _aircraftControl.Rank < _rank.Count - 3)
        {
            if (Physics.Raycast(transform.position, transform.forward, sc.MoveSpeed * 2, GameLayers.SolidMask))
            {
                _aircraftControl.Shoot(slot.shootType, null, true, 1);
                return true;
            }
        }

        // Checks straight-line distance to every other aircraft in _rank, including teammates and
        // dead or finished ones, because _rank is not filtered.
        if (slot.Id == "skill9")
        {
            float radius = sc.DamageRadius + sc.DamageRadiusDelta;
            for (int i = 0; i < _rank.Count; ++i)
            {
                if (_rank[i] == _aircraftControl) continue;

                Vector3 diff = _rank[i].transform.position - transform.position;
                if (diff.magnitude < radius)
                {
                    _aircraftControl.Shoot(slot.shootType, null, true, 1);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Skips this aircraft, dead or finished ones, teammates, and stealthed ones that have not been
    /// scouted. Opponents ahead but outside the view cone or line of sight go in neither list.
    /// </summary>
    void CalcNearAndFarAircrafts()
    {
        _nearAircrafts.Clear();
        _farAircrafts.Clear();

        for (int i = 0; i < _rank.Count; ++i)
        {
            Aircraft target = _rank[i];

            if (target == _aircraftControl) continue;
            if (target.IsDead()) continue;
            if (target.IsFinished()) continue;
            if (target.TeamID == _aircraftControl.TeamID) continue;
            if (target.HasState(BufferState.Stealth) && !target.BeScouted(_aircraftControl)) continue;

            float dist = target.Distance - _aircraftControl.Distance;
            Vector3 td = target.transform.position - transform.position;
            float angle = Vector3.Angle(td, transform.forward);

            if (dist > 0)
            {
                if (angle < 30f && !Physics.Linecast(transform.position, target.transform.position, GameLayers.SolidMask))
                {
                    _nearAircrafts.Add(target);
                }
                continue;
            }

            _farAircrafts.Add(target);
        }
    }

    /// <summary>
    /// Gives up a slot that has held its skill for more than 5 seconds. When both slots are on, the
    /// left one is only preferred for the listed ids; otherwise the right one is used if it is old
    /// enough, so a young right slot blocks both. skill10 is fired instead of burned.
    /// </summary>
    bool TryBurnSkill()
    {
        bool useLeft = false;
        bool useRight = false;

        SkillSlot right = _aircraftControl.RightSkillSlot;
        SkillSlot left = _aircraftControl.LeftSkillSlot;
        float time = Time.time;

        if (right.On && left.On)
        {
            if (time - left.SetTime > 5f &&
                (left.Id == "skill4" || left.Id == "skill1" || left.Id == "skill10" || left.Id == "skill9" || left.Id == "skill8"))
            {
                useLeft = true;
            }
            else if (time - right.SetTime > 5f)
            {
                useRight = true;
            }
        }
        else if (left.On && time - left.SetTime > 5f)
        {
            useLeft = true;
        }
        else if (right.On && time - right.SetTime > 5f)
        {
            useRight = true;
        }

        if (!useLeft && !useRight)
            return false;

        if (useLeft)
        {
            if (left.Id == "skill10")
                _aircraftControl.Shoot(left.shootType, null, true, 1);
            else
                _aircraftControl.Burn(left.shootType);
            return true;
        }

        if (right.Id == "skill10")
            _aircraftControl.Shoot(right.shootType, null, true, 1);
        else
            _aircraftControl.Burn(right.shootType);
        return true;
    }

    /// <summary>
    /// Needs more than 20% energy. The look-ahead is MaxSpeed times the seconds that 20% energy
    /// lasts: MaxEnergy 100 at 10 per second gives 2 seconds, and MaxSpeed 50 then checks the path
    /// point 100 ahead. That point must lie within 60 degrees of the nose.
    /// </summary>
    bool TryOverLoad()
    {
        if (_aircraftControl.Energy <= _aircraftControl.MaxEnergy * 0.2f)
            return false;

        float boostDistance = _aircraftControl.MaxSpeed * (_aircraftControl.MaxEnergy * 0.2f / GlobalVar.Const.BoostEnergyConsumPerSecond1);
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        int curveIndex = 0;
        _aircraftControl.m_racePath.PositionFromDistance(_aircraftControl.Distance + boostDistance, ref pos, ref rot, ref curveIndex);

        float angle = Vector3.Angle(pos - transform.position, transform.forward);
        if (angle >= 60f)
            return false;

        _aircraftControl.OverLoad();
        // One time in three, OverLoad is called a second time.
        if (Random.Range(0, 3) == 0)
        {
            _aircraftControl.OverLoad();
        }
        return true;
    }

    /// <summary>
    /// Overloads only if boosting on the current energy would cover the rest of the path.
    /// </summary>
    void OverLoadToFinish()
    {
        float remainDistance = _maxDistance - _aircraftControl.Distance;
        float boostDistance = _aircraftControl.MaxSpeed * (_aircraftControl.Energy / GlobalVar.Const.BoostEnergyConsumPerSecond2);
        if (boostDistance >= remainDistance)
        {
            _aircraftControl.OverLoad();
        }
    }

    void OnTracked(Aircraft aircraft, TrackState state, float distance, FXBase fx)
    {
        // Only attacks closer than twice GlobalVar.NearAttackTime cause a reaction, and the
        // distance is passed on as Dodge's remaining time.
        if (distance < GlobalVar.NearAttackTime * 2)
        {
            Dodge(true, distance);
        }
    }

    void HandleOnAttackedEvent(string skillId)
    {
        // Hits from skill8, skill3 or skill5 lead to an untracked dodge, which can only use a
        // skill1 or skill10 slot.
        if (skillId == "skill8" || skillId == "skill3" || skillId == "skill5")
        {
            Dodge(false, 0f);
        }
    }

    /// <summary>
    /// Nothing happens while shielded, invincible, in the tutorial or with the action charge below
    /// 1. A skill1 or skill10 slot is used first; the roll is only for tracked threats with enough
    /// escape energy.
    /// </summary>
    void Dodge(bool tracked, float time = 0)
    {
        if (_aircraftControl.Shield > 0f)
            return;

        if (_aircraftControl.HasState(BufferState.Invincible))
            return;

        if (GameInfo.subMode == Protocols.GameSubMode.Tutorial)
            return;

        if (_actionCharge < 1f)
            return;

        SkillSlot left = _aircraftControl.LeftSkillSlot;
        if (left.On && (left.Id == "skill1" || left.Id == "skill10"))
        {
            _aircraftControl.Shoot(left.shootType, null, true, 1);
            _actionCharge = 0;
            return;
        }

        SkillSlot right = _aircraftControl.RightSkillSlot;
        if (right.On && (right.Id == "skill1" || right.Id == "skill10"))
        {
            _aircraftControl.Shoot(right.shootType, null, true, 1);
            _actionCharge = 0;
            return;
        }

        if (!tracked)
            return;

        if (_aircraftControl.Energy < GlobalVar.Const.EscapeEnergyConsum)
            return;

        // The plan is made once per threat. A failed _ai roll leaves it at -1, so no roll can
        // match and no new plan is drawn until the coroutine clears it time + 1 seconds later.
        if (_dodgeTime == 0f)
        {
            _dodgeTime = -1f;
            if (Random.Range(0, 10) < _ai)
            {
                // Chance of an early roll grows with _ai: at 6 it is 0.6 / 2 + 0.05 = 0.35.
                float chance = _ai * 0.1f / 2f + 0.05f;
                bool early = Random.Range(0f, 1f) <= chance;
                _dodgeTime = 0;

                // An attack already inside a quarter of NearAttackTime makes the roll happen on
                // this call.
                if (time < GlobalVar.NearAttackTime / 4f)
                {
                    _dodgeTime = time;
                }
                else if (early)
                {
                    _dodgeTime = Random.Range(GlobalVar.NearAttackTime / 4f, GlobalVar.NearAttackTime);
                    _dodgeTime = Mathf.Clamp(_dodgeTime, GlobalVar.NearAttackTime / 4f, time);
                }
                else if (Time.frameCount % 2 == 0 && time >= GlobalVar.NearAttackTime)
                {
                    _dodgeTime = Random.Range(GlobalVar.NearAttackTime, time);
                }
                else
                {
                    _dodgeTime = Random.Range(0f, GlobalVar.NearAttackTime / 4f);
                }
            }
            else
            {
                StartCoroutine(ClearDodgeTimeLateCo(time + 1f));
            }
        }

        // Rolls once the remaining time has dropped to the planned value; the frame count's parity
        // picks the roll direction.
        if (time <= _dodgeTime)
        {
            _aircraftControl.Roll(Time.frameCount % 2 == 0, 1f);
            _dodgeTime = 0;
            _actionCharge = 0;
        }
    }

    IEnumerator ClearDodgeTimeLateCo(float delay)
    {
        yield return new WaitForSeconds(delay);
        _dodgeTime = 0;
    }

    /// <summary>
    /// Sorts the configured skills into two arrays: every upgradable one goes in _skills0, and
    /// those with an attack range above 0, plus skill11, also go in _skills1.
    /// </summary>
    void SetSkills()
    {
        List<string> skills0 = new List<string>();
        List<string> skills1 = new List<string>();

        string[] skillIds = ConfigManager.GetSkillIds();
        for (int i = 0; i < skillIds.Length; ++i)
        {
            string skillId = skillIds[i];
            SkillConfig sc = ConfigManager.GetSkillConfig(skillId);

            if (sc.Upgradable <= 0) continue;

            skills0.Add(skillId);

            if (sc.AttackRange > 0 || skillId == "skill11")
            {
                skills1.Add(skillId);
            }
        }

        _skills0 = skills0.ToArray();
        _skills1 = skills1.ToArray();
    }

    public int AI
    {
        get { return _ai; }
    }
}

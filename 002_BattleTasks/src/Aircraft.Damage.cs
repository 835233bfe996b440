/*
 * Resolves damage against an aircraft, either computed locally or taken as final values from the
 * network, and also runs several of its own self skills. OnDamage lets Shield absorb damage first.
 * Damage that gets past the shield adds Energy, raises parry or heavy-hit events for the self
 * player, and calls KillBy once HP reaches zero. OnDamageNet overwrites Shield, Energy and HP with
 * the given values and compares the old HP with the new one to decide which events and skills
 * fire. OnWingmanTracked picks at most one wingman to answer a tracking effect, UpdateSelfSkill
 * fires timed self skills gated by m_selfSkillReadyTime, and RequireResult sends a single
 * PlayerResult through RequireItemResult.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Protocols;
using UnityEngine;
using Configs;
using System;
using UnityEngineExt;

public partial class Aircraft : Unit
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void OnDamage(int damage, Unit attacker, string skillID)
    {
        if (damage > 0)
        {
            // In the newbee sub-mode, a hit that has an attacker but no skill ID is dropped before
            // Shield, Energy or HP change.
            if (GameInfo.subMode == GameSubMode.SubModeNewBee && attacker != null && string.IsNullOrEmpty(skillID))
            {
                return;
            }

            if (Shield > 0)
            {
                // The comparison is strict, so a shield equal to the damage is used up. With
                // Shield 50 and damage 30, Shield becomes 20 and HP is untouched. With damage 80,
                // 30 passes through and Shield becomes 0.
                if (Shield > damage)
                {
                    Shield -= damage;
                    return;
                }
                else
                {
                    damage -= (int)Shield;
                    Shield = 0;
                }
            }
            else if (m_selfSkill != null && m_selfSkill.ID == Consts.g_strKillArmor)
            {
                if (attacker is Aircraft)
                {
                    OnSkill(m_selfSkill.ID, null, null);
                    HitBy(sfxManager.GetLastSkill(), EResultMask.All);
                }
            }

            // Energy is gained only from non-lethal hits that have a known attacker. For example,
            // 20 damage against 100 HP adds 20 * Damage2Energy.
            if (damage > 0 && damage < HP && attacker != null)
            {
                Energy += damage * Damage2Energy;
            }

            var victim = this;
            if (string.IsNullOrEmpty(skillID) && victim.IsSelfPlayer())
            {
                if (Shield > 0)
                {
                    victim.onGeneralEvent.Invoke(GeneralEventType.Parry);
                }
                else if (damage >= victim.MaxHP / 2f)
                {
                    victim.onAttackedEvent.Invoke(null);
                }
            }

            Aircraft attackerAircraft = attacker as Aircraft;
            // Plain hits from another aircraft that has kill-protect trigger that skill, with this
            // aircraft as its target.
            if (string.IsNullOrEmpty(skillID) && attackerAircraft && attackerAircraft != this)
            {
                if (attackerAircraft.HaveSkill(Consts.g_strKillProtect))
                {
                    attackerAircraft.OnSkill(Consts.g_strKillProtect, this, null);
                }
            }
        }

        if (damage > 0 && attacker != null && attacker.IsSelfPlayer())
        {
            m_beHitTime = Time.time;
        }
        // This subtraction and the death check run whatever the sign of damage, even though the
        // block above only handles positive damage.
        HP -= damage;

        if (HP <= 0)
        {
            KillBy(attacker, skillID);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDamageNet(float newHP, float newShield, float newEnergy, Unit atker, string skillID)
    {
        var victim = this;

        // Logs the aircraft name with its HP, shield and energy values before and after applying
        // the network state.
        UnityEngine.Debug.LogFormat("战斗后{0}血值减多了：{1}->{2};护盾：{3}->{4};能量{5}->{6}", name,
        HP, newHP, Shield, newShield, Energy, newEnergy);

        // HP still holds its old value here, and it is only overwritten at the end. Every HP-drop
        // check below depends on that order.
        if (victim.HP - newHP > 0 && atker != null && atker.IsSelfPlayer())
        {
            m_beHitTime = Time.time;
        }
        victim.Shield = newShield;
        victim.Energy = newEnergy;

        if (string.IsNullOrEmpty(skillID) && victim.IsSelfPlayer())
        {
            if (Shield > 0)
            {
                victim.onGeneralEvent.Invoke(GeneralEventType.Parry);
            }
            else if (victim.HP - newHP >= MaxHP * 0.5f)
            {
                victim.onAttackedEvent.Invoke(null);
            }
        }

        // Kill-armor fires only when HP actually drops, and never for net players.
        if (m_selfSkill != null && m_selfSkill.ID == Consts.g_strKillArmor && atker is Aircraft)
        {
            if (HP > newHP && !IsNetPlayer())
            {
                OnSkill(m_selfSkill.ID, null, null);
            }
        }

        Aircraft attackerAircraft = atker as Aircraft;
        // Unlike OnDamage, the kill-protect reaction here keys on the incoming skill ID being
        // kill-protect itself.
        if (skillID == Consts.g_strKillProtect && attackerAircraft)
        {
            if (attackerAircraft.HaveSkill(Consts.g_strKillProtect))
            {
                attackerAircraft.OnSkill(Consts.g_strKillProtect, this, null);
            }
        }

        victim.HP = newHP;

        if (HP <= 0)
        {
            KillBy(atker, skillID);

            // A death with no attacker is recorded as hitting the block at the aircraft's current
            // distance.
            if (atker == null)
            {
                Singleton<Statistics>.Instance.HitBlock(RacePath.GetBlockFromDistance(Distance));
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnWingmanTracked(Aircraft target, TrackState state, float distance, FXBase fx)
    {
        if (target != this)
        {
            return;
        }

        if (m_selfSkill.ID != Consts.g_strWingPlane)
        {
            return;
        }

        // m_wingmenTracking stops a second roll for the same tracking until a Miss, Elude or Hit
        // state clears it.
        if (state == TrackState.Track && fx != null && !m_wingmenTracking)
        {
            int randomNumber = UnityEngine.Random.Range(0, 100);
            bool flag = false;
            for (int i = 0; i < m_wingPlanes.Count; ++i)
            {
                if (m_wingPlanes[i] != null && m_wingPlanes[i].SkillEnable)
                {
                    // Wingman index i owns the 30-wide slice starting at 30*i of a roll from 0 to
                    // 99. A roll of 45 selects index 1. Index 3 can only win with 90–99, and
                    // indices from 4 up never win. Slices follow list position, not which wingmen
                    // are enabled.
                    bool chance = randomNumber >= 30 * i && randomNumber < 30 * (i + 1);

                    // Once a wingman has been chosen, every later enabled wingman is sent
                    // UseSkill(null).
                    if (flag)
                    {
                        m_wingPlanes[i].UseSkill(null);
                    }
                    else if (chance)
                    {
                        flag = true;
                        m_wingPlanes[i].UseSkill(fx);
                    }
                    else
                    {
                        m_wingPlanes[i].UseSkill(null);
                    }
                }
            }

            m_wingmanTrackedFx = fx;
            m_wingmenTracking = true;

            if (!flag)
            {
                // If no wingman intercepted, the tracking is forwarded with -3 as the distance
                // value.
                onTracked.Invoke(this, TrackState.Track, -3, null);
            }
        }
        else if (state == TrackState.Miss || state == TrackState.Elude || state == TrackState.Hit)
        {
            if (m_wingmanTrackedFx != null)
            {
                sfxManager.RemoveWingPlaneSkill();
                m_wingmanTrackedFx = null;
            }
            m_wingmenTracking = false;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float ScoutDistance()
    {
        float distance = 0;
        if (m_selfSkill != null)
        {
            switch (m_selfSkill.ID)
            {
                case Consts.g_strScout:
                    distance = m_selfSkill.AttackRange;
                    break;
            }
        }
        return distance;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateSelfSkill()
    {
        if (m_selfSkill == null)
        {
            return;
        }

        if (IsNpc())
        {
            return;
        }

        // Harvest needs the cooldown to have passed and more than one second since the last
        // pickup.
        if (m_selfSkill.ID == Consts.g_strHarvest && UnityEngine.Time.time >= m_selfSkillReadyTime && UnityEngine.Time.time - m_lastPickupTime > 1f)
        {
            int count;
            bool harvested = MySceneManager.PowerUpManager.TryHarvest(this, m_selfSkill.AttackRange, out count);
            // The cooldown restarts only when TryHarvest reports a nonzero count. CD is in
            // milliseconds, so a CD of 5000 waits 5 seconds.
            if (count != 0)
            {
                List<long> values = new List<long>();
                values.Add(count);
                sfxManager.PlayLocalSkillForPowerUp(m_selfSkill.ID, values, harvested);

                if (harvested)
                {
                    FXHarvest harvestFx = sfxManager.GetLastSkill() as FXHarvest;
                    if (harvestFx == null)
                    {
                        // This return also skips the scout and UFO-shield checks for this call,
                        // and it leaves the cooldown unchanged.
                        return;
                    }
                    MySceneManager.PowerUpManager.Harvest(this, count, harvestFx);
                }
                else
                {
                    MySceneManager.PowerUpManager.Harvest(this, count, null);
                }

                m_selfSkillReadyTime = UnityEngine.Time.time + m_selfSkill.CD / 1000f;
            }
        }

        if (m_selfSkill.ID == Consts.g_strScout && UnityEngine.Time.time >= m_selfSkillReadyTime)
        {
            OnSkill(m_selfSkill.ID, null, null);
            m_selfSkillReadyTime = UnityEngine.Time.time + m_selfSkill.CD / 1000f;
        }

        // The UFO shield runs only for the self player or AI players.
        if (m_selfSkill.ID == Consts.g_strUFOShield && (IsSelfPlayer() || IsAIPlayer()))
        {
            if (UnityEngine.Time.time >= m_selfSkillReadyTime)
            {
                OnSkill(m_selfSkill.ID, null, null);
                m_selfSkillReadyTime = UnityEngine.Time.time + m_selfSkill.CD / 1000f;

                // The sound plays once and then stays off until m_playUfoShieldSound is set again.
                if (m_playUfoShieldSound)
                {
                    GameMain.PlaySound(ConfigManager.GetSoundConfig().UFOShield, false);
                    m_playUfoShieldSound = false;
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RequireResult(Unit target, string skillID, int value, EResultMask mask, int wingmanIndex = -1)
    {
        List<PlayerResult> results = new List<PlayerResult>();
        PlayerResult result = new PlayerResult();
        result.object_guid = IdentID;
        result.newbuff = string.Empty;
        result.wingmanIndex = wingmanIndex;
        results.Add(result);

        UnityEngine.Debug.Log("RequireItemResult from " + gameObject + " to " + target.name);

        RequireItemResult(target.IdentID, results, transform.position, skillID, value, (int)mask);
    }
}

/*
 * Handles an aircraft's combat: it picks the transform a skill fires from, launches local skills
 * against a chosen target list, and resolves incoming hits. GetWeaponPoint reads and consumes the
 * pending entries in m_alternateShots through RemoveReceiver, and it advances the wing and gun
 * counters, so repeated calls alternate between points. OnSkill builds a target list for each
 * skill id, hands it to sfxManager, then raises onSkillChanged. HitBy first screens out dead,
 * finished and invincible targets. Outside single-player it defers to RequireResult; in
 * single-player it raises events, moves energy, attaches buffers through
 * AttachBufferWithoutResult, applies damage and may fire a Skill_PointLight counter.
 */
using UnityEngine;
using System.Collections.Generic;
using Protocols;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngineExt;
using System.Runtime.CompilerServices;

public partial class Aircraft : Unit
{
    /// <summary>
    /// The skill's SpawnPoint is the default point unless a matching pending alternate shot
    /// overrides it. The unit's own transform is the fallback for any point type not handled below.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override Transform GetWeaponPoint(SkillConfig skillConfig, bool use = false)
    {
        WeaponPoint type = (WeaponPoint)(int)skillConfig.SpawnPoint;
        Transform find = null;
        if (use)
        {
            // With use set, the first alternate shot whose SkillId matches sets the side and is
            // removed. A later call for the same skill therefore finds the next matching entry, or
            // none.
            for (int i = 0; i < m_alternateShots.Count; i++)
            {
                AlternateShot weapon = m_alternateShots[i];
                if (weapon.SkillId == skillConfig.ID)
                {
                    if (weapon.IsLeft)
                    {
                        type = WeaponPoint.Left;
                    }
                    else
                    {
                        type = WeaponPoint.Right;
                    }
                    RemoveReceiver(m_alternateShots[i]);
                    break;
                }
            }
        }
        if (type == WeaponPoint.Wings)
        {
            // Strafe-mode wing shots alternate on each call: the current flag picks the side and
            // is then flipped, so true gives left, then right, then left.
            if (GameInfo.StrafeMode)
            {
                find = m_useLeftWingPoint ? m_leftWeaponPoint : m_rightWeaponPoint;
                m_useLeftWingPoint = !m_useLeftWingPoint;
                return find;
            }
            // Outside strafe mode the left wing is the default. The loop has no break, so any
            // remaining left-side alternate shot switches the choice to the right wing and clears
            // the flag.
            find = m_leftWeaponPoint;
            m_useLeftWingPoint = true;
            foreach (AlternateShot weapon in m_alternateShots)
            {
                if (weapon.IsLeft)
                {
                    find = m_rightWeaponPoint;
                    m_useLeftWingPoint = false;
                }
            }
            return find;
        }
        if (type == WeaponPoint.Right)
        {
            find = m_rightWeaponPoint;
            return find;
        }
        if (type == WeaponPoint.Left)
        {
            find = m_leftWeaponPoint;
            return find;
        }
        if (type == WeaponPoint.Tail)
        {
            // Tail maps to m_rightTailPoint, while Front further down maps to m_leftTailPoint.
            find = m_rightTailPoint;
            return find;
        }
        if (type == WeaponPoint.Gun1)
        {
            find = m_gunPoint1;
            return find;
        }
        if (type == WeaponPoint.Gun2)
        {
            find = m_gunPoint2;
            return find;
        }
        if (type == WeaponPoint.Gun)
        {
            // The counter is incremented before the modulo. With m_gunPointCount at 2, the first
            // call gives count 1 and gunPoint2; the second gives count 2 and gunPoint1.
            m_gunShotCount++;
            if (m_gunShotCount % m_gunPointCount == 0)
            {
                find = m_gunPoint1;
            }
            else
            {
                find = m_gunPoint2;
            }
            return find;
        }
        if (type == WeaponPoint.Front)
        {
            find = m_leftTailPoint;
            return find;
        }
        if (type == WeaponPoint.Center)
        {
            find = transform;
            return find;
        }
        // Every matched type has already returned, so reaching here means the type was unhandled.
        // It is logged and the aircraft's own transform is used.
        if (find == null)
        {
            Debug.LogErrorFormat("Do not have {0}", type);
        }
        find = transform;
        return find;
    }

    /// <summary>
    /// The shot leaves the list even when it has no effect. An existing effect is destroyed and
    /// also unregistered from the shadow and indirect-light managers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RemoveReceiver(AlternateShot a)
    {
        m_alternateShots.Remove(a);
        if (!a.Effect)
        {
            return;
        }
        UnityEngine.Object.Destroy(a.Effect);
        ShadowManager.RemoveReceiver(a.Effect);
        IndirectLightManager.RemoveReceiver(a.Effect);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool OnSkill(string skillId, Entity customTarget = null, WingPlane wingplane = null)
    {
        // Tutorial mode resumes the game before any other check, even for planes that are then
        // rejected.
        if (GameInfo.subMode == GameSubMode.Tutorial)
        {
            GameMain.OnResumeGame();
        }
        // Net-type planes play nothing locally and report false.
        if (GetPlayerType() == PlaneType.net)
        {
            return false;
        }
        List<Entity> list = new List<Entity>();
        // An explicit target is used only if valid. Otherwise the list stays empty and the skill
        // plays with no target, because the skill-id branches below are skipped.
        if (customTarget)
        {
            if (customTarget.IsValid())
            {
                list.Add(customTarget);
            }
        }
        else if (skillId == "Skill_Long_Range_Missile")
        {
            // Outside that sub mode, the first living enemy in list order is taken rather than the
            // nearest one.
            for (int i = 0; i < BattleRoom.Instance.m_aircrafts.Count; i++)
            {
                // In this sub mode the nearest living enemy is chosen by squared distance. The
                // search runs once and the outer loop ends after it.
                if (GameInfo.subMode == GameSubMode.HeiKe)
                {
                    float num = float.PositiveInfinity;
                    Aircraft nearest = null;
                    foreach (var item in BattleRoom.Instance.m_aircrafts)
                    {
                        if (item.IsDead() || item.IsFinished() || item.TeamID == TeamID)
                        {
                            continue;
                        }
                        Vector3 a = item.transform.position - transform.position;
                        float sqrMagnitude = a.sqrMagnitude;
                        if (sqrMagnitude < num)
                        {
                            nearest = item;
                            num = sqrMagnitude;
                        }
                    }
                    if (nearest)
                    {
                        list.Add(nearest);
                    }
                    break;
                }
                Aircraft aircraft = BattleRoom.Instance.m_aircrafts[i];
                if (aircraft.IsDead() || aircraft.IsFinished() || aircraft.TeamID == TeamID)
                {
                    continue;
                }
                list.Add(aircraft);
                break;
            }
        }
        else if (skillId == "Skill_Laser")
        {
            if (IsSelfPlayer())
            {
                float distance;
                // Only the self player aims. The laser targets whatever AimAt returns within
                // m_laserAimRange, and the distance result is not used.
                Entity entity = (this as PlayerAircraft).AimAt(m_laserAimRange, out distance, true, 0.5f);
                if (entity)
                {
                    list.Add(entity);
                }
            }
        }
        else if (skillId == "Skill_Flare" || skillId == "Skill_Wingman_Flare" || skillId == "Skill_Decoy")
        {
            // Flares and decoys target enMind when it is set.
            if (enMind)
            {
                list.Add(enMind);
            }
        }
        else if (skillId == "Skill_ArmorPack")
        {
            // The armor pack adds HP directly and returns before the effect plays and before
            // onSkillChanged is raised.
            HP += GlobalVar.Const.ArmorPackValue;
            onAttackedEvent.Invoke(skillId);
            return true;
        }
        sfxManager.PlayLocalSkill(skillId, list, wingplane);
        onSkillChanged.Invoke(skillId, default(SkillSlot), SkillAction.Use);
        return true;
    }

    /// <summary>
    /// Returns false only for dead or finished targets, or for invincible targets hit by another
    /// owner's skill. Every later path returns true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool HitBy(FXBase skill, Protocols.EResultMask resultType)
    {
        if (IsDead())
        {
            return false;
        }

        if (IsFinished())
        {
            return false;
        }

        if (HasState(BufferState.Invincible) && skill.owner != this)
        {
            return false;
        }

        if (IsSelfPlayer() && skill.skillConfig.HitCamMotion > 0)
        {
            CameraControl.Instance.Shake(0.015f);
        }

        // The flag marks a parry: a raised shield plus damage that, truncated to int, is zero or
        // below the shield. Shield 50 with Damage 30 parries; Damage 60 does not.
        bool flag = false;
        if (Shield > 0f)
        {
            if ((int)skill.skillConfig.Damage <= 0)
            {
                flag = true;
            }
            else if (Shield > (int)skill.skillConfig.Damage)
            {
                flag = true;
            }
        }

        // In networked games, anti-air gun damage is applied locally and other skills request a
        // result with wing index -1. No events, energy or buffs are handled here.
        if (GameInfo.gameType != GameType.Single)
        {
            if (skill.skillId == "AARGun_01")
            {
                OnDamage((int)skill.skillConfig.Damage, skill.owner, skill.skillId);
            }
            else
            {
                RequireResult(skill.owner, skill.skillId, skill.skillIndex, resultType, -1);
            }
            return true;
        }

        // The Unity bool check skips event raising once the object has been destroyed.
        if (this)
        {
            if (flag)
            {
                onGeneralEvent.Invoke(GeneralEventType.Parry);
            }
            else
            {
                onAttackedEvent.Invoke(skill.skillId);
            }
        }

        // On a parry result bit the attacker gains EnergyCharge. The target loses TargetEnergyLose
        // only if its shield is gone.
        if (skill.skillConfig.EnergyCharge > 0 && ((int)resultType & (int)EResultMask.Parry) > 0)
        {
            Aircraft owner = skill.owner as Aircraft;
            if (owner)
            {
                owner.Energy += skill.skillConfig.EnergyCharge;
            }
            if (Shield <= 0f)
            {
                Energy -= skill.skillConfig.TargetEnergyLose;
            }
        }

        // An enemy's zero-damage skill attaches no buffs while the target has a shield or
        // AntiMagic. Friendly and damaging skills always go on to attach their buffs.
        bool blocked = skill.owner.TeamID != TeamID
            && (Shield != 0f || HasState(BufferState.AntiMagic))
            && skill.skillConfig.Damage == 0;
        if (!blocked)
        {
            for (int i = 0; i < skill.buffConfigs.Count; i++)
            {
                AttachBufferWithoutResult(skill, i, resultType);
            }
        }

        // An enemy's zero-damage skill is cancelled by the shield. Damage is applied only when the
        // FLY bit is set in the result.
        if (skill.skillConfig.Damage == 0)
        {
            if (skill.owner.TeamID != TeamID)
            {
                skill.CancelByShield();
            }
        }
        else if (((int)resultType & (int)EResultMask.FLY) > 0)
        {
            OnDamage((int)skill.skillConfig.Damage, skill.owner, skill.skillId);
        }

        // The remaining checks apply only to aircraft whose self skill is Skill_PointLight, which
        // counters the attacker.
        if (m_selfSkill == null || m_selfSkill.ID != "Skill_PointLight")
        {
            return true;
        }

        if (skill.owner == Self && this == Self)
        {
            return true;
        }

        // Dead targets never counter, and a hit from a point-light skill never starts another
        // counter.
        if (!(HP > 0f) || skill.skillId.StartsWith("Skill_PointLight"))
        {
            return true;
        }

        if (HasState(BufferState.Imprisoned) || HasState(BufferState.UnControllable))
        {
            return true;
        }

        if (skill.skillId == "Skill_Silent" || skill.skillId == "Strafe_03")
        {
            return true;
        }

        Entity attacker = skill.owner;
        // CD is in milliseconds, so CD 3000 puts the next counter 3 seconds after this one.
        if (Time.time >= m_selfSkillReadyTime)
        {
            PlayDoorCounter(attacker);
            m_selfSkillReadyTime = Time.time + m_selfSkill.CD / 1000f;
        }
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnWingPlaneHitBy(FXBase fx, WingPlane wing)
    {
        // A wingplane hit always requests a FLY result, tagged with that wing's index.
        EResultMask rm = EResultMask.FLY;
        RequireResult(fx.owner, fx.skillId, fx.skillIndex, rm, GetWingPlaneIndex(wing));
    }

    /// <summary>
    /// Only two combinations do anything: a Bullet.Attack_Area_Level target with the YingLeng bit
    /// creates the buffer on the owner, and a 单位 target with the DunShan bit creates it on this
    /// aircraft. A negative Duration also ties the new buffer to the effect.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void AttachBufferWithoutResult(FXBase a, int num, EResultMask resultMask)
    {
        var bufConfig = a.buffConfigs[num];

        if (bufConfig.Target == "Bullet.Attack_Area_Level" && ((int)resultMask & (int)EResultMask.YingLeng) > 0)
        {
            int buffIndex = a.owner.bufferManager.CreateBuffer(bufConfig.ID, a.owner, a.skillId, a.level, a.skillIndex);
            if (bufConfig.Duration < 0)
            {
                a.AttachBuffer(a.owner, buffIndex);
            }
        }
        else if (bufConfig.Target == "单位" && ((int)resultMask & (int)EResultMask.DunShan) > 0)
        {
            int buffIndex = bufferManager.CreateBuffer(bufConfig.ID, a.owner, a.skillId, a.level, a.skillIndex);
            if (bufConfig.Duration < 0)
            {
                a.AttachBuffer(this, buffIndex);
            }
        }
    }

}

/*
 * Applies skill hits and skill plays that arrive from the network to an aircraft and its wing
 * planes, and builds the outgoing use-item and item-result notifications this aircraft sends.
 * HitByNet applies damage, attaches buffs, raises attack or parry events, cancels skills blocked
 * by a shield, and can trigger the golddash door counter. PreviewSkill plays the aircraft's own
 * skill locally for a preview. The Require methods each fill one NtfStartUseItem or NtfItemResult
 * and hand it to NotifyMessage. Wing-plane calls index straight into m_wingPlanes and skip empty
 * slots.
 */
using System;
using System.Collections.Generic;
using Configs;
using DG.Tweening;
using Protocols;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class Aircraft : Unit
{
    /// <summary>
    /// Applies a networked hit: the server result values go to OnDamageNet first, then the skill
    /// instance is looked up on the attacker's sfxManager by skillIndex. All later skill-based
    /// steps are skipped when that lookup returns null.
    /// </summary>
    public override void HitByNet(string skillId, Unit attacker, PlayerResult result, int skillIndex, EResultMask type)
    {
        OnDamageNet(result.hp, result.shield, result.mp, attacker, skillId);
        FXBase skill = attacker.sfxManager.GetSkill(skillIndex);

        if (skill != null)
        {
            // Buffs attach when the skill comes from a teammate, when this aircraft has no shield
            // and no AntiMagic state, or when the skill deals damage. A zero-damage enemy skill
            // against a shield or AntiMagic therefore attaches nothing.
            if (skill.owner.TeamID == TeamID || (Shield == 0 && !HasState(BufferState.AntiMagic)) || skill.skillConfig.Damage != 0)
            {
                for (int i = 0; i < skill.buffConfigs.Count; i++)
                {
                    AttachBufferWithoutResult(skill, i, type);
                }
            }

            // The variable refers to this aircraft, so the Unity object check passes whenever this
            // component is alive.
            Aircraft attackerAircraft = this;
            if (attackerAircraft)
            {
                // Shield is read after OnDamageNet has applied the result, so a parry is raised
                // only while shield remains.
                if (Shield > 0)
                {
                    attackerAircraft.onGeneralEvent.Invoke(GeneralEventType.Parry);
                }
                else
                {
                    attackerAircraft.onAttackedEvent.Invoke(skill.skillId);
                }
            }

            if (result.shield > 0 || HasState(BufferState.AntiMagic))
            {
                // Only zero-damage skills are cancelled by a shield or AntiMagic; damaging skills
                // keep running.
                if (skill.skillConfig.Damage == 0)
                {
                    skill.CancelByShield();
                }
            }

            // The golddash counter runs only on a non-network player that is alive and free to
            // act. The hit must also not be this aircraft's own golddash.
            if (m_selfSkill != null && m_selfSkill.ID == "golddash"
                && (skill.owner != Self || this != Self)
                && !IsNetPlayer()
                && HP > 0
                && !skill.skillId.StartsWith("golddash")
                && !HasState(BufferState.Imprisoned)
                && !HasState(BufferState.UnControllable))
            {
                // Flare and wingmaninterrect never trigger the counter, even when every condition
                // above holds.
                if (skill.skillId == "Flare" || skill.skillId == "wingmaninterrect")
                    return;

                Entity owner = skill.owner;
                // m_selfSkillReadyTime holds the next time the counter may fire. CD is in milliseconds, so a
                // CD of 3000 blocks the counter for 3 seconds.
                if (Time.time >= m_selfSkillReadyTime)
                {
                    PlayDoorCounter(owner);
                    m_selfSkillReadyTime = Time.time + m_selfSkill.CD / 1000f;
                }
            }
        }

        // NMSTSkill raises onAttackedEvent even when no skill instance was found, so it can fire a
        // second time after the call in the branch above.
        if (skillId == "NMSTSkill")
        {
            onAttackedEvent.Invoke(skillId);
        }
    }

    /// <summary>
    /// index must be a valid slot in m_wingPlanes, otherwise the indexer throws. An empty entry is
    /// skipped.
    /// </summary>
    public void OnWingPlaneHitbyNet(int index, string skillId, Unit attacker, PlayerResult result, int skillIndex, EResultMask type)
    {
        if(m_wingPlanes[index])
        {
            m_wingPlanes[index].HitByNet(skillId, attacker, result, skillIndex, type);
        }
    }

    /// <summary>
    /// Forwards a networked skill use to one wing plane; index must be a valid slot, as with the
    /// hit method above.
    /// </summary>
    public void WingPlaneUseSkill(string skillID, int index, Entity target, int skillindex, Vector3 position, Quaternion rotation)
    {
        if(m_wingPlanes[index])
        {
            m_wingPlanes[index].UseSkillNet(skillID, skillindex, target, position, rotation);
        }
    }

    public void WingPlaneUseSkillEnd(int index, Entity target)
    {
        if (m_wingPlanes[index])
        {
            m_wingPlanes[index].UseSkillEndNet(target);
        }
    }

    /// <summary>
    /// Only the first target id is used, cast to int; an empty list throws. If PowerUpManager
    /// returns no power-up, the harvest skill is played through the base class and its FXHarvest is
    /// used instead.
    /// </summary>
    public void PlayHarvestNet(List<long> targets, int skillIndex)
    {
        var target = (int) targets[0];
        var powerUp = MySceneManager.PowerUpManager.TryHarvestFromNet(target);
        
        if (powerUp == null)
        {
            base.PlaySkillNet(m_selfSkill.ID, new List<Entity>(), skillIndex, Vector3.zero, Quaternion.identity);
            powerUp = sfxManager.GetSkill(skillIndex) as FXHarvest;
        }
        MySceneManager.PowerUpManager.Harvest(this, target, powerUp);
    }
    
    /// <summary>
    /// Harvest returns before slot use and base playback. Any other skill first consumes the
    /// matching left or right skill slot, so the slot's use stays in step with the remote play.
    /// </summary>
    public override void PlaySkillNet(string skillID, List<Entity> targets, int skillIndex, Vector3 position,
        Quaternion rotation)
    {
        if(skillID == "harvest")
            return;
        
        if (m_leftSkillSlot.Id == skillID)
            m_leftSkillSlot.Use();
        else if (m_rightSkillSlot.Id == skillID)
            m_rightSkillSlot.Use();
        
        base.PlaySkillNet(skillID, targets, skillIndex, position, rotation);
    }

    /// <summary>
    /// Plays m_selfSkill locally with no network message; skill ids not listed do nothing.
    /// </summary>
    public void PreviewSkill(Entity target)
    {
        switch (m_selfSkill.ID)
        {
            case "counter":
                // The counter preview takes 50 from HP directly.
                HP -= 50f;
                break;
            case "wingmanskill":
                for(var i=0; i<m_wingPlanes.Count; i++)
                {
                    m_wingPlanes[i].UseSkill(null);
                }
                break;
            case "shield":
            case "flareblackhole":
            case "blackhole":
                OnSkill(m_selfSkill.ID, null, null);
                break;
            case "wingmaninterrect":
                OnSkill(m_selfSkill.ID, null, null);
                Singleton<EffectManager>.Instance.ExplosionAt(transform, transform.forward, m_instancePool, true);
                break;
            case "golddash":
                PlayDoorCounter(target);
                break;
            case "harvest":
                sfxManager.PlayLocalSkillForPowerUp(m_selfSkill.ID, new List<long>(), true);
                FXHarvest fXHarvest = sfxManager.GetLastSkill() as FXHarvest;
                // The preview point has random integer x and y from -100 to 99, because Unity's
                // int Random.Range excludes the max, at a fixed z of 100.
                fXHarvest.SetPreview(new Vector3(Random.Range(-100, 100), Random.Range(-100, 100), 100f));
                break;
            case "wingmanchangedefend":
                StartCoroutine(PlaySkillSound());
                break;
        }
    }

    /// <summary>
    /// Opens both doors outward to local x -0.46 and 0.46 over 0.2 seconds, then returns each to
    /// its stored rest x after a 0.6-second delay. It returns early if either door is missing.
    /// </summary>
    private void PlayDoorCounter(Entity target)
    {
        if (m_leftDoor == null || m_rightDoor == null)
            return;

        m_leftDoor.DOLocalMoveX(-0.46f, 0.2f).OnComplete(() =>
        {
            // The door can be destroyed before the tween completes, so it is checked again inside
            // the callback.
            if (m_leftDoor == null)
                return;
            m_leftDoor.DOLocalMoveX(m_leftDoorRestPos.x, 0.2f).SetDelay(0.6f);
        });
        m_rightDoor.DOLocalMoveX(0.46f, 0.2f);
        m_leftDoor.DOLocalMoveX(m_leftDoorRestPos.x, 0.2f).SetDelay(0.6f);
        m_rightDoor.DOLocalMoveX(m_rightDoorRestPos.x, 0.2f).SetDelay(0.6f);
    }

    public void WingPlaneRotate(Quaternion rotate, bool usebackCamera)
    {
        // Only runs for the wingmanchangedefend skill, and only entries that cast to
        // WingPlaneDefender are rotated.
        if (m_wingPlanes != null && SelfSkillID == "wingmanchangedefend")
        {
            foreach (var wingplane in m_wingPlanes)
            {
                var A = wingplane as WingPlaneDefender;
                if(A)
                {
                    A.Rotate(rotate, usebackCamera);
                }
            }
        }
    }

    /// <summary>
    /// Sends a buffer-type use request for a single target, carrying the wingman slot index.
    /// </summary>
    public void RequireUseBackwardWingman(string skillID, long targetID, int skillindex, Vector3 position, Quaternion rotation, int index)
    {
        NtfStartUseItem notify = new NtfStartUseItem();
        notify.idfrom = IdentID;
        notify.playerIdTo.Add(targetID);
        notify.skillID = skillID;
        notify.skillIndex = skillindex;
        notify.position = Utility.Vector3ToPostion(position.x, position.y, position.z);
        // Rotation is sent as Euler angles through the same position conversion used for the
        // position.
        notify.rotation = Utility.Vector3ToPostion(rotation.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z);
        notify.skillType = SkillType.Bufferskilltype;
        notify.wingmanIndex = index;
        this.NotifyMessage(notify);
    }

    /// <summary>
    /// Sends a wingman Use request for one target and one target item slot, using this aircraft's
    /// own skill id.
    /// </summary>
    public void RequireUseWingmanItem(long targetID, int targetSkillindex, int index, int skillindex, Vector3 position, Quaternion rotation)
    {
        NtfStartUseItem notify = new NtfStartUseItem();
        notify.idfrom = IdentID;
        notify.playerIdTo.Add(targetID);
        notify.itemIdTo.Add(targetSkillindex);
        notify.skillID = m_selfSkill.ID;
        notify.skillIndex = skillindex;
        notify.position = Utility.Vector3ToPostion(position.x, position.y, position.z);
        notify.rotation = Utility.Vector3ToPostion(rotation.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z);
        notify.wingmanAction = WingmanAction.Use;
        notify.skillType = SkillType.Wingmanskilltype;
        notify.wingmanIndex = index;
        this.NotifyMessage(notify);
    }

    /// <summary>
    /// Sends the matching Oddtime wingman request with zero position and rotation; skillIndex is
    /// not set here.
    /// </summary>
    public void RequireUseWingmanItemEnd(long targetID, int targetSkillindex, int index)
    {
        NtfStartUseItem notify = new NtfStartUseItem();
        notify.idfrom = IdentID;
        notify.playerIdTo.Add(targetID);
        notify.itemIdTo.Add(targetSkillindex);
        notify.skillID = m_selfSkill.ID;
        notify.rotation = Utility.Vector3ToPostion(0, 0, 0);
        notify.position = Utility.Vector3ToPostion(0, 0, 0);
        notify.wingmanAction = WingmanAction.Oddtime;
        notify.skillType = SkillType.Wingmanskilltype;
        notify.wingmanIndex = index;
        this.NotifyMessage(notify);
    }

    public void RequireUseItem(List<long> targetIDs, string type, int index, Vector3 position, Quaternion rotation)
    {
        Debug.Log("skillid:"+type);
        NtfStartUseItem m = new NtfStartUseItem();
        m.idfrom = IdentID;
        for (int i = 0; i < targetIDs.Count; ++i)
        {
            m.playerIdTo.Add(targetIDs[i]);
        }

        m.skillID = type;
        m.skillIndex = index;
        m.position = Utility.Vector3ToPostion(position.x, position.y, position.z);
        m.rotation = Utility.Vector3ToPostion(rotation.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z);
        // The skill type comes from the id prefix, Aircraft or Buffer. Any other prefix leaves
        // skillType at its default.
        if (type.StartsWith("Aircraft"))
        {
            m.skillType = SkillType.Skilltype;
        }
        else if(type.StartsWith("Buffer"))
        {
            m.skillType = SkillType.Bufferskilltype;
        }
        // Minus one is sent in place of a wingman slot for ordinary item use.
        m.wingmanIndex = -1;
        this.NotifyMessage(m);
    }

    /// <summary>
    /// A null result list sends a notification with no idto entries. resultType is cast straight to
    /// EResultMask without a range check.
    /// </summary>
    public void RequireItemResult(long atker, List<PlayerResult> playerResults, Vector3 position, string skillId, int index, int resultType)
    {
        NtfItemResult rpc = new NtfItemResult();
        rpc.idfrom = atker;
        if(playerResults != null)
        {
            for (int i = 0; i < playerResults.Count; ++i)
            {
                rpc.idto.Add(playerResults[i]);
            }
        }
        rpc.itemID = skillId;
        rpc.index = index;
        rpc.result_mask = (EResultMask)resultType;

        this.NotifyMessage(rpc);
    }
}

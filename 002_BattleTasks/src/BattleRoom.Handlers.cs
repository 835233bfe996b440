/*
 * Handles incoming battle notifications for BattleRoom and sends two outgoing ones. Each handler
 * resolves unit ids through GetUnitByID and mostly does nothing when a unit is missing. Many
 * handlers skip the unit held in m_control and AI players, so only remote human units replay skill
 * starts, respawns and actions from the network. Skill effects are looked up by index in each
 * unit's sfxManager, so item-disappear and item-result notices depend on indices registered when
 * the skill started. RequireLoad and LeaveBattle build messages from m_battle_id and the player
 * manager and send them through NotifyMessage.
 */
using System;
using Configs;
using Protocols;
using UnityEngine;
using UnityEngineExt;
using System.Collections.Generic;
using Google.Protobuf.Collections;

public partial class BattleRoom : Singleton<BattleRoom>
{
    void OnNtfStartUseItem(NtfStartUseItem data)
    {
        Unit unit = GetUnitByID(data.idfrom);

        if (null == unit)
        {
            Debug.Log("匹配主机不在্中，equip 0");
            return;
        }

        // Notices sent back about the unit held in m_control are ignored here, and so are those
        // for AI players.
        if (unit == m_control)
            return;

        if (unit.IsAIPlayer())
            return;

        // A Keeper plays its luminous animation, and its position and rotation are reset to zero
        // before the tracking, wingman or skill playback below reads them.
        if (unit is Keeper)
        {
            ((Keeper)unit).LuminousAnimation(LuminousAnimationType.Ones);
            data.position = Utility.Vector3ToPostion(0f, 0f, 0f);
            data.rotation = Utility.Vector3ToPostion(0f, 0f, 0f);
        }

        if (data.skillType == Protocols.SkillType.Tracking)
        {
            SetHarveskillPositionAndRotation(data);
            return;
        }

        // A wingman skill always ends here. It is replayed as a tracking call-out when the
        // aircraft is flying backward, and otherwise goes to the wingman's attack or return.
        if (data.skillType == Protocols.SkillType.Wingman && data.wingmanIndex != -1 && !(unit is Keeper))
        {
            Aircraft aircraft = unit as Aircraft;

            if (null != aircraft && aircraft.IsBackWard)
            {
                data.skillType = Protocols.SkillType.Tracking;
                data.wingmanAction = Protocols.WingmanAction.CallOut;
                SetHarveskillPositionAndRotation(data);
            }
            else
            {
                OnNtfWingmanUseItem(data);
            }
            return;
        }

        // For this skill id the unit must be an Aircraft, since the cast is not checked. It plays
        // the harvest net with the raw target ids and then still continues to PlaySkillNet.
        if (data.skillID == "devil_call_luminous")
        {
            ((Aircraft)unit).PlayHarvestNet(new List<long>(data.playerIdTo), data.skillIndex);
        }

        // Target ids are resolved to live entities, and the rotation is treated as Euler angles in
        // degrees, so a rotation of (0, 90, 0) becomes a quarter turn about the up axis.
        unit.PlaySkillNet(data.skillID, ReapeatedLongToEnities(data.playerIdTo), data.skillIndex,
            Utility.PostionToVector3(data.position.x, data.position.y, data.position.z),
            Quaternion.Euler(Utility.PostionToVector3(data.rotation.x, data.rotation.y, data.rotation.z)));
    }

    /// <summary>
    /// Unknown ids are dropped without a placeholder, so the list can be shorter than ids and its
    /// positions need not match the input order by index. An empty input gives an empty list.
    /// </summary>
    List<Entity> ReapeatedLongToEnities(RepeatedField<long> ids)
    {
        List<Entity> list = new List<Entity>();

        for (int i = 0; i < ids.Count; i++)
        {
            Unit unit = GetUnitByID(ids[i]);

            if (unit != null)
            {
                list.Add(unit);
            }
        }

        return list;
    }

    /// <summary>
    /// An attacker_ID of -1 means there is no attacking skill, and targetItem.HitByNet then
    /// receives null.
    /// </summary>
    void OnNtfItemDisappear(NtfItemDisappear data)
    {
        Unit unit = GetUnitByID(data.target_ID);

        if (unit == null)
            return;

        FXBase attackItem = null;
        // If an attacker is named but its unit or skill at attacker_itemIndex is missing, the
        // method returns without touching the target's skill.
        if (data.attacker_ID != -1)
        {
            Unit attackUnit = GetUnitByID(data.attacker_ID);
            if (attackUnit == null)
                return;

            attackItem = attackUnit.sfxManager.GetSkill(data.attacker_itemIndex);
            if (attackItem == null)
                return;

            if (attackItem.DestroyOnAttack)
            {
                attackUnit.sfxManager.RemoveSkill(data.attacker_itemIndex);
            }
        }

        FXBase targetItem = unit.sfxManager.GetSkill(data.target_itemIndex);
        // The target skill is removed unless its HitByNet returns true, and the Unity object test
        // skips the step when no skill exists at target_itemIndex.
        if (targetItem && !targetItem.HitByNet(attackItem))
        {
            unit.sfxManager.RemoveSkill(data.target_itemIndex);
        }
    }

    void OnNtfItemResult(NtfItemResult result)
    {
        Unit playerAttackUnit = GetUnitByID(result.idfrom);
        if (playerAttackUnit == null)
            return;

        var playerResults = result.idto;
        // Only the entry at index 0 is handled because of the break, and an empty idto does
        // nothing.
        for (int i = 0; i < playerResults.Count; i++)
        {
            if (i != 0)
                break;

            Unit victim = GetUnitByID(playerResults[i].object_guid);
            // For every item except "ironfetters", the attacker's skill at result.index applies
            // itself to the victim, which may be null here.
            if (result.itemID != "ironfetters")
            {
                FXBase item = playerAttackUnit.sfxManager.GetSkill(result.index);
                if (item != null)
                {
                    item.ApplyNet(victim);
                }
            }

            Aircraft aircraft = victim as Aircraft;

            // A result with a wingmanIndex is routed to the wingman hit logic of an Aircraft
            // victim. Otherwise the main unit takes the hit.
            if (playerResults[i].wingmanIndex != -1 && null != aircraft)
            {
                aircraft.OnWingPlaneHitbyNet(playerResults[i].wingmanIndex, result.itemID, playerAttackUnit, playerResults[i],
                    result.index, result.result_mask);
            }
            else
            {
                // victim is skipped here if the guid has no unit.
                if (victim != null)
                    victim.HitByNet(result.itemID, playerAttackUnit, playerResults[i], result.index, result.result_mask);
            }
        }
    }

    void OnNtfRelive(NtfRelive data)
    {
        Unit unit = GetUnitByID(data.idfrom);

        Debug.LogWarningFormat("There is no unit with id {0}", !unit ? "null" : unit.Name);

        // Remote human units respawn at the sent position and direction, and a DummyAircraft
        // component on the unit is moved to the same place.
        if (unit != null && unit != m_control && !unit.IsAIPlayer())
        {
            Vector3 pos = Utility.PostionToVector3(data.position.x, data.position.y, data.position.z);
            Vector3 rot = Utility.PostionToVector3(data.direction.x, data.direction.y, data.direction.z);

            unit.Respawn(pos, rot);

            DummyAircraft da = unit.GetComponent<DummyAircraft>();
            if (da)
            {
                da.Relive(pos, rot);
            }
        }

        // When the unit is the one in m_control, only its DummyTest is moved. Respawn is not
        // called for it above.
        if (unit == m_control)
        {
            DummyTest dt = m_control.gameObject.GetComponent<DummyTest>();
            if (dt)
            {
                dt.Relive(Utility.PostionToVector3(data.position.x, data.position.y, data.position.z),
                    Utility.PostionToVector3(data.direction.x, data.direction.y, data.direction.z));
            }
        }
    }

    void OnNtfDoAction(NtfDoAction data)
    {
        // The cast filters out units that are not AircraftControl, and these return the same way
        // as missing ids.
        AircraftControl unit = GetUnitByID(data.idfrom) as AircraftControl;
        if (unit == null || unit == m_control || unit.IsAIPlayer())
            return;

        // "roll" and "wheel" both go to Roll with opposite flags. Any other action id is ignored.
        switch (data.action_id)
        {
            case "roll":
                unit.Roll(true);
                break;
            case "wheel":
                unit.Roll(false);
                break;
            case "fireworks":
                unit.PlayFireworks(data.parameter);
                break;
        }
    }

    void OnNtfEscape(NtfEscape data)
    {
        int index = 0;
        Unit unit;
        // index_list is read in step with idfrom_list, so it must have at least as many entries.
        // Escapes are played only when data.result is true.
        while (index < data.idfrom_list.Count)
        {
            unit = GetUnitByID(data.idfrom_list[index]);
            if (unit != null && data.result)
            {
                unit.sfxManager.Escape(data.index_list[index]);
            }
            index++;
        }

        // A failed escape raises NotEnoughEnergy only when playerID matches the local aircraft.
        if (data.result == false && Aircraft.Self.IdentID == data.playerID)
        {
            Aircraft.Self.onGeneralEvent.Invoke(GeneralEventType.NotEnoughEnergy);
        }
    }

    public void RequireLoad(long ownId, float progress, float distance)
    {
        NtfLoadReady ntf = new NtfLoadReady();
        ntf.id = ownId;

        // Progress in 0..1 is sent as a whole percent, so 0.456 becomes 46. Distance is truncated,
        // so 12.9 becomes 12.
        ntf.progress = Mathf.RoundToInt(progress * 100);
        ntf.distance = (int)distance;
        // Capture-the-flag games never send this message.
        if (GameInfo.gameType != GameType.CTF)
        {
            NotifyMessage<NtfLoadReady>(ntf);
        }
    }

    public void LeaveBattle()
    {
        NtfLeaveBattle ntf = new NtfLeaveBattle();
        ntf.player_id = Singleton<PlayerManager>.Instance.PlayerID;
        ntf.battle_id = m_battle_id;
        NotifyMessage<NtfLeaveBattle>(ntf);
    }

    void OnNtfBattleData(NtfBattleData data)
    {
        // Moves are passed to Ack_PlayerMove one at a time in the order of moveList.
        List<long> pLongAliveIDs = new List<long>();

        foreach (NtfPlayerMove move in data.moveList)
        {
            Ack_PlayerMove(move, pLongAliveIDs.Contains(move.mover));
        }
    }

    void OnNtfDeath(NtfDeath data)
    {

        // A Keeper death spawns an armor pack from the Keeper's position and facing. Other deaths
        // use the aircraft's position and Distance.
        if (data.idfrom == KeeperId)
        {
            var k = GetUnitByID(KeeperId) as Keeper;
            // Nothing is spawned when the Keeper unit is missing.
            if (k != null)
                MySceneManager.ArmorPackManager.CreateArmorPackFromKeeper(k.transform.position, k.transform.forward, data.time, data.medKitID);
        }
        else
        {
            Aircraft k = GetUnitByID(data.idfrom) as Aircraft;
            if (k == null)
                return;
            // A crash death is played here only for remote human players, since the local player
            // and AI handle their own. k is non-null here.
            if (data.DeathType == DeathType.Crash && !k.IsSelfPlayer() && !k.IsAIPlayer())
            {
                k.KillBy(null, null, DeathType.Crash);
            }

            MySceneManager.ArmorPackManager.CreateArmorPackNet(k.transform.position, k.Distance, data.medKitID, data.time);
        }
    }

    void OnNtfCollision(NtfCollision data)
    {
        Aircraft attacker = GetUnitByID(data.idfrom) as Aircraft;
        Aircraft defender = GetUnitByID(data.idto.object_guid) as Aircraft;
        PlayerResult result = data.idto;
        // Only a defender that exists and is in the Fly state takes damage. The attacker may be
        // null when its id is unknown or is not an Aircraft.
        if (defender == null || defender.State != BattleState.Fly)
        {
            return;
        }
        defender.OnDamageNet(result.hp, result.shield, result.mp, attacker, null);
        // Impact effects are skipped for the unit in m_control. It still takes the damage above.
        if (defender == m_control)
        {
            return;
        }
        var damageType = (CollisionDamageType)data.collitype;
        // Vehicle collisions get no surface effects. For other types, a line from 10 units behind
        // the defender to 100 ahead finds the solid surface it struck.
        if (damageType != CollisionDamageType.vehicle)
        {
            RaycastHit rayHit;
            var success = Physics.Linecast(defender.transform.position - defender.transform.forward * 10, defender.transform.position + defender.transform.forward * 100, out rayHit, GameLayers.SolidMask);
            if (success)
            {
                var material = MapMaterialManager.GetPhysicMaterial(rayHit.collider, rayHit.triangleIndex);
                // A dead defender also leaves a scorch mark. Fragments are small for a rub and big
                // for other collision types.
                if (defender.IsDead())
                {
                    EffectManager.Instance.BlackGroundAt(ref rayHit);
                }
                EffectManager.Instance.FragmentFallAt(ref rayHit, defender.transform.forward, material
                , damageType == CollisionDamageType.rub ? FragmentSize.Little : FragmentSize.Big);
            }
        }
    }

    void OnNtfAckBurnItem(ReqAckBurnItem data)
    {
        Unit unit = GetUnitByID(data.playerID);
        Aircraft player = unit as Aircraft;
        if (unit == null || player == null)
            return;
        // The burn acknowledgement is passed unchanged to the aircraft, and ids that are not
        // aircraft are ignored.
        player.AckBurn(data);
    }

    void onNtfNewMedal(NtfNewMedal data)
    {
        // The medal notice is passed unchanged to listeners of onNewMedalEvent.
        onNewMedalEvent.Invoke(data);
    }
}

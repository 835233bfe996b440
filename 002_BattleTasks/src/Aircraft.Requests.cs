/*
 * Builds the battle messages for one aircraft and sets up its flight limits from server data. Each
 * Require method fills a protocol message, usually stamped with this aircraft's IdentID, and hands
 * it to NotifyMessage or Request. Both of those send nothing in single-player mode and otherwise
 * pass the message to the BattleRoom singleton. InitProperty works out the speed, turning and
 * energy limits from the battle info and config, stores the talent levels, then calls
 * ResetFlightState. The properties expose these values, and some of them read through
 * BufferedValue with a base default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//战机单元
public partial class Aircraft : Unit
{
    public void RequireItemDisappear(int index, string id, long attackerId, int attackSkillIndex, string attackSkillId)
    {
        Protocols.NtfItemDisappear response = new Protocols.NtfItemDisappear();
        response.target_itemIndex = index;
        response.target_ID = IdentID;
        response.target_itemID = id;
        response.attacker_ID = attackerId;
        response.attacker_itemIndex = attackSkillIndex;
        response.attacker_itemID = attackSkillId;
        NotifyMessage(response);
    }

    public void RequireCollision(long attackerID, Vector3 position, int strength, CollisionDamageType type)
    {
        Protocols.NtfCollision response = new Protocols.NtfCollision();
        response.collitype = (int)type;
        Protocols.PlayerResult playerResult = new Protocols.PlayerResult();
        playerResult.object_guid = IdentID;
        response.idto = playerResult;
        response.idfrom = attackerID;
        response.strength = strength;

        NotifyMessage(response);
    }

    public void RequirePickItem(int index, int rank, string skillid)
    {
        Protocols.NtfPickItem response = new Protocols.NtfPickItem();
        response.index = index;
        response.idfrom = IdentID;
        response.item_id = skillid;
        response.refreshtime = 0;

        NotifyMessage(response);
        // Picking up the SkillID5 item also runs EquipCB locally at once with Self as picker, so
        // the power-up applies without waiting for a reply.
        if (skillid == GlobalVar.SkillID5)
        {
            EquipCB(Self, skillid, index, Protocols.EResultMask.Successs, -1);
        }
    }

    // The answer to a pick-up: on success the item is equipped on the aircraft that took it.
    void EquipCB(Aircraft picker, string skillId, int index, Protocols.EResultMask result, int wingmanIndex)
    {
        // Both conditions must hold. A failed result, or a picker that converts to false, leaves
        // the aircraft unchanged.
        if (result == Protocols.EResultMask.Successs && picker)
        {
            picker.PowerUp(skillId);
        }
    }

    public void RequireRelive(Vector3 pos, Vector3 dir)
    {
        Protocols.NtfRelive response = new Protocols.NtfRelive();
        // Position and direction go through the same Utility.Vector3ToPostion conversion, so both
        // reach the wire in the protocol's Position form.
        response.position = Utility.Vector3ToPostion(pos.x, pos.y, pos.z);
        response.direction = Utility.Vector3ToPostion(dir.x, dir.y, dir.z);
        response.idfrom = IdentID;
        NotifyMessage(response);
    }

    public void RequireEscape(List<long> ownIds, List<int> skillIndexs)
    {
        Protocols.NtfEscape response = new Protocols.NtfEscape();
        response.idfrom_list.AddRange(ownIds);
        response.index_list.AddRange(skillIndexs);
        response.playerID = IdentID;
        NotifyMessage(response);
    }

    public void RequireBurnItem(string itemID)
    {
        Protocols.ReqAckBurnItem response = new Protocols.ReqAckBurnItem();
        response.playerID = IdentID;
        response.item_id = itemID;
        Request(response);
    }

    public void RequireTurbo( int exhaust)
    {
        Protocols.NtfTurbo response = new Protocols.NtfTurbo();
        response.playerID = IdentID;
        response.speedUpLeave = exhaust;
        NotifyMessage(response);
    }

    public void RequireMove(Vector3 position, Quaternion rotation, Vector3 velocity, float distance)
    {
        Protocols.NtfPlayerMove response = new Protocols.NtfPlayerMove();
        Protocols.Position pos;
        pos = Utility.Vector3ToPostion(position.x, position.y, position.z);
        response.mover = IdentID;
        // Each move is stamped with the PlayerManager's server time rather than local time.
        response.cstime = Singleton<PlayerManager>.Instance.ServerTime;

        response.x = pos.x;
        response.y = pos.y;
        response.z = pos.z;
        // Quaternion components are scaled by 100 and truncated toward zero, keeping two decimals:
        // 0.7071 becomes 70 and -0.7071 becomes -70. Velocity and distance are rounded to the
        // nearest integer instead.
        response.qx = (int)(rotation.x * 100);
        response.qy = (int)(rotation.y * 100);
        response.qz = (int)(rotation.z * 100);
        response.qw = (int)(rotation.w * 100);
        response.vx = Mathf.RoundToInt(velocity.x);
        response.vy = Mathf.RoundToInt(velocity.y);
        response.vz = Mathf.RoundToInt(velocity.z);
        response.distance = Mathf.RoundToInt(distance);

        //操作时才传后视镜相关数值让服务器同步其他玩家战机视野
        if (IsSelfPlayer() && SelfSkillID == GlobalVar.SkillID17 && CameraControl.Instance.Backward)
        {
            // The camera rotation is packed with the same ×100 truncation used for the aircraft's
            // own rotation.
            response.usebackCamera = true;
            response.backCameraX = (int)(CameraControl.Instance.transform.rotation.x * 100);
            response.backCameraY = (int)(CameraControl.Instance.transform.rotation.y * 100);
            response.backCameraZ = (int)(CameraControl.Instance.transform.rotation.z * 100);
            response.backCameraW = (int)(CameraControl.Instance.transform.rotation.w * 100);
        }
        else
        {
            // Outside that case the camera fields are still written as zero, so every move message
            // carries defined values.
            response.usebackCamera = false;
            response.backCameraX = 0;
            response.backCameraY = 0;
            response.backCameraZ = 0;
            response.backCameraW = 0;
        }
        NotifyMessage(response);
    }

    /// <summary>
    /// Returns false in single-player mode without sending anything. Otherwise it returns whatever
    /// the BattleRoom's NotifyMessage returns.
    /// </summary>
    public bool NotifyMessage<M>(M message) where M : Google.Protobuf.IMessage
    {
        if (GameInfo.gameType == GameType.Single)
        {
            return false;
        }
        return Singleton<BattleRoom>.Instance.NotifyMessage(message);
    }

    /// <summary>
    /// Same single-player gate as NotifyMessage, but it goes through BattleRoom.Request. Here only
    /// RequireBurnItem uses it.
    /// </summary>
    public bool Request<M>(M message) where M : Google.Protobuf.IMessage
    {
        if (GameInfo.gameType == GameType.Single)
        {
            return false;
        }
        return Singleton<BattleRoom>.Instance.Request(message);
    }

    //初始化属性
    public void InitProperty(Protocols.PlayerBattleInfo info, AircraftConfig config, int index, bool enemy)
    {
        long playerId = Singleton<PlayerManager>.Instance.PlayerID;
        PlaneType planeType = PlaneType.self;
        // The checks run in order. The local player's ID wins first. Next, an id equal to index or
        // an AI flag marks an AI player, and then an id equal to -index marks an NPC. With index
        // 3, id 3 gives aiPlayer, id -3 gives npc, and any other id gives net.
        if (info.id == playerId)
            planeType = PlaneType.self;
        else if (info.id == index || info.isAI)
            planeType = PlaneType.aiPlayer;
        else if (info.id == -index)
            planeType = PlaneType.npc;
        else
            planeType = PlaneType.net;
        InitUnit(info.name, info.id, planeType, info.camp, enemy);
        m_index = index;
        m_maxHP = info.aircraft_param.max_hp;
        // max_speed is scaled by 1/1000 and then by the scene's BaseSpeed. For example, 2000 with
        // a BaseSpeed of 10 gives 20.
        m_basicMaxSpeed = info.aircraft_param.max_speed / 1000f * SingletonTemplate<MySceneManager>.Instance.BaseSpeed;
        int mn = info.aircraft_param.maneuverability;
        // Maneuverability is a percentage, multiplied by 1.7 in the Bullet sub-mode and by 1.1
        // otherwise. A value of 80 in Bullet gives 0.8 × 1.7 = 1.36.
        float m = (mn / 100f) * (GameInfo.subMode == Protocols.GameSubMode.Bullet ? 1.7f : 1.1f);
        m_maxAcceleration = 30f;
        m_maxRollAngleOnTurn = config.MaxRollAngleOnTurn;
        // baseRate falls as the roll angle grows. At 60°, 60^2.8 ≈ 95,000, so baseRate ≈ 30 / 1.31
        // ≈ 22.9. rate then adds up to 50% at 60°, giving ≈ 34.4, and RotateAspect becomes 30 /
        // 34.4 ≈ 0.87.
        float baseRate = 30f / (1f + Mathf.Pow(m_maxRollAngleOnTurn, 2.8f) / 308700f);
        float rate = baseRate * (1f + 0.5f * m_maxRollAngleOnTurn / 60f);
        // Pitch uses rate, yaw uses baseRate, and both are scaled by m. Roll is four times the
        // maximum roll angle, for example 240 at 60°.
        m_maxRotateAngularVelocity = new Vector3(rate * m, baseRate * m, m_maxRollAngleOnTurn * 4f);
        m_rotateAspect = 30f / rate;
        m_maxEnergy = info.aircraft_param.boost_power;
        // Charging speed is one hundredth of the boost power, so 500 gives 5.
        m_energyChargingSpeed = info.aircraft_param.boost_power / 100f;
        m_aimRange = info.aircraft_param.aim_range;
        m_aimLockTime = 1f;
        // The constant is divided by 1000, so 5000 becomes 5.
        m_reliveTime = GlobalVar.Const.ReliveTime / 1000f;
        m_stability = info.aircraft_param.stability;
        m_bulletDamage = info.aircraft_param.attack;
        m_avatar = info.avatar;
        // For example, max_speed 2000 and max_hp 1000 give (2000 - 500) / 10 = 150.
        m_baseMaxAcceleration = (info.aircraft_param.max_speed - info.aircraft_param.max_hp / 2f) / 10f;

        foreach (var talent in info.talent_info)
        {
            m_talentLevels.Add(talent.talent_id, talent.level);
        }
        // This runs last so the HP and speed reset use the values just assigned.
        ResetFlightState();
    }
    public int Index { get { return m_index; } set { m_index = value; } }
    //最大生命值
    public int MaxHP { get { return m_maxHP; } set { m_maxHP = value; } }

    //最大速度
    public float MaxSpeed
    {
        get
        {
            // The buffered value falls back to the basic max speed and is capped at twice that
            // value. The Speed setter uses the same cap.
            float fMax = BufferedValue(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(45208), m_basicMaxSpeed);
            return Mathf.Min(fMax, m_basicMaxSpeed * 2f);
        }
    }
    //基础最大速度，飞机本身信息来的最大速度，而非使用技能后修正过的速度
    public float BasicMaxSpeed { get { return m_basicMaxSpeed; } set { m_basicMaxSpeed = value; } }

    //最大加速度
    public float MaxAcceleration
    {
        get { return m_maxAcceleration; }
    }

    //最大旋转角速度
    public Vector3 MaxRotateAngularVelocity
    {
        get { return m_maxRotateAngularVelocity; }
    }

    //俯仰偏转方向
    public float RotateAspect
    {
        get { return m_rotateAspect; }
    }
    //最大能量值
    public int MaxEnergy
    {
        get
        {
            return m_maxEnergy;
        }
    }
    //能量充能速度
    public float EnergyChargingSpeed
    {
        get { return m_energyChargingSpeed; }
    }
    //能量获得率
    public float EnergyGain
    {
        get { return BufferedValue(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(45228), 0f); }
    }
    //伤害转化能量 单位伤害点转化为能量比率  （数值/100f）-1
    public float Damage2Energy
    {
        // With the default of 100 this yields 0. A buffered 150 yields 0.5.
        get { return (BufferedValue(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(45252), 100f)) / 100f - 1; }
    }

    //瞄准距离
    public int AimRange { get { return m_aimRange; } }
    //锁定时间
    public float AimLockTime { get { return m_aimLockTime; } }
    //复活时间
    public float ReliveTime { get { return m_reliveTime; } }
    //稳定度
    public int Stability { get { return m_stability; } }
    // 激光伤害
    public int BulletDamage { get { return m_bulletDamage; } }

    // 头像
    public string Avatar { get { return m_avatar; } }

    /// <summary>
    /// Speed is clamped to the range 0 to twice the basic max speed, whatever the current buffs
    /// are.
    /// </summary>
    public float Speed { get { return m_speed; } set { m_speed = Mathf.Clamp(value, 0f, m_basicMaxSpeed*2); } }
    public float Energy { 
        get { return m_energy; }
        set {
            // The charge sound plays only for the local player, only when energy rises, and never
            // while recording.
            if (IsSelfPlayer())
            {
                if (value > m_energy)
                {
                    if (!GameInfo.Recoding)
                    {
                        GameMain.PlaySound(GlobalVar.AudioId.EnergyCharge, false);
                    }
                }
            }
            // Energy is clamped to the range 0 to MaxEnergy.
            m_energy = Mathf.Clamp(value, 0, MaxEnergy);
        }
    }

    private void ResetFlightState()
    {
        // HP and shield are refilled only from Idle or Die, and Die also switches the state to
        // Fly. In any other state the aircraft keeps its HP and shield, but the motion fields
        // below are still reset.
        if (State == BattleState.Idle || State == BattleState.Die)
        {
            if (State == BattleState.Die)
            {
                State = BattleState.Fly;
            }
            // -100 puts the last hit far in the past, so no recent-hit timing applies after a
            // reset.
            m_beHitTime = -100f;
            m_hp = m_maxHP;
            m_shield = 0f;
            m_leadPoint = 0f;
        }
        // Flight restarts at one third of the basic max speed, for example 10 when the basic max
        // speed is 30.
        m_speed = m_basicMaxSpeed / 3f;
        m_acceleration = 0f;
        m_overloadFactor = 1f;
        GameMain.StopSound(m_boostSoundId, 0.5f);
        m_angularVelocityTrend = Vector2.zero;
    }

}

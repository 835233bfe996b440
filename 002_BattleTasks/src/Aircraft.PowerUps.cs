/*
 * Manages the aircraft's two skill slots, its boost energy and its glow effect. PowerUp fills the
 * left slot first, then the right, and may spawn a weapon model that it records in
 * m_alternateShots. Burn spends a slot when firing, either at once or, for the local or AI player
 * in PVP, only after the server answers through AckBurn. UnloadSkillWeapon links the two by
 * finding a spawned model by skill ID when a slot is spent or cleared. ManageEnergy charges or
 * drains Energy by boost level, derives OverloadFactor, and calls ResetSpeedLevel when energy runs
 * out.
 */
using __NonObf;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngineExt;

public partial class Aircraft : Unit
{
    #region Logic Base Execute

    /// <summary>
    /// 发射炮弹后重算炮弹数量(服务器要求)
    /// </summary>
    public void Burn(ShootType shootType)
    {
        if (State != BattleState.Fly)
        {
            return;
        }

        // The tutorial and single pick-item PVE modes never spend slot items, so ammo stays
        // unlimited there.
        if (GameInfo.gameType == GameType.PVE
            && (GameInfo.subMode == Protocols.GameSubMode.ModeTutorial || GameInfo.subMode == Protocols.GameSubMode.ModeSinglePickItemGame))
        {
            return;
        }

        if (shootType == ShootType.Left)
        {
            if (m_leftSkillSlot.On)
            {
                // For the local or AI player in PVP, the slot is not spent here; a request goes to
                // the server, and the slot is spent later in AckBurn when the reply arrives.
                if ((IsSelfPlayer() || IsAIPlayer()) && GameInfo.gameType == GameType.PVP)
                {
                    RequireBurnItem(m_leftSkillSlot.Id);
                }
                else
                {
                    // Any other case spends the slot locally right away, and its weapon model is
                    // removed first.
                    UnloadSkillWeapon(m_leftSkillSlot.Id);
                    m_leftSkillSlot.Burn();
                }
            }
        }
        else if (shootType == ShootType.Right)
        {
            if (m_rightSkillSlot.On)
            {
                if ((IsSelfPlayer() || IsAIPlayer()) && GameInfo.gameType == GameType.PVP)
                {
                    RequireBurnItem(m_rightSkillSlot.Id);
                }
                else
                {
                    UnloadSkillWeapon(m_rightSkillSlot.Id);
                    m_rightSkillSlot.Burn();
                }
            }
        }
        // This guide event fires even when neither slot was on, but only after the state and mode
        // checks above have passed.
        onActionEvent.Invoke(TaskID.GuideBurnSkill);
    }

    /// <summary>
    /// 发射炮弹收到结果
    /// </summary>
    public void AckBurn(Protocols.ReqAckBurnItem xData)
    {
        var itemID = xData.item_id;
        UnloadSkillWeapon(itemID);
        // The reply is matched by item ID, so if both slots hold the same ID, only the left one is
        // spent.
        if (itemID == m_leftSkillSlot.Id)
        {
            m_leftSkillSlot.Burn();
        }
        else if (itemID == m_rightSkillSlot.Id)
        {
            m_rightSkillSlot.Burn();
        }
    }

    void UnloadSkillWeapon(string itemID)
    {
        // An empty slot ID or an ID with no skill config removes nothing.
        if(string.IsNullOrEmpty(itemID))
        {
            return;
        }

        var skill = ConfigManager.GetSkillConfig(itemID);
        if(skill==null)
        {
            return;
        }
        foreach (var item in m_alternateShots)
        {
            // Only the first entry whose SkillId matches is handed to RemoveReceiver.
            if (item.SkillId == itemID)
            {
                RemoveReceiver(item);
                break;
            }
        }
    }

    /// <summary>
    /// 移除技能
    /// </summary>
    public void RemoveSkill()
    {
        // Each model is unloaded while the slot still holds its ID, before Remove clears the slot.
        UnloadSkillWeapon(m_leftSkillSlot.Id);
        m_leftSkillSlot.Remove();
        UnloadSkillWeapon(m_rightSkillSlot.Id);
        m_rightSkillSlot.Remove();
    }

    /// <summary>
    /// 能力吃到
    /// </summary>
    /// <param name="powerUpID">能力ID</param>
    public void PowerUp(string powerUpID)
    {
        if (string.IsNullOrEmpty(powerUpID))
        {
            return;
        }
        // A pickup matching the ID returned by this call is ignored, with no glow and no slot
        // change.
        if (powerUpID == Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(42702))
        {
            return;
        }

        LuminousAnimation(LuminousAnimationType.Ones);

        int count = 1;
        // This pickup refills ammo rather than using up a free slot. The cap is 1.5 clips and the
        // grant is one clip. For example, with 20 bullets per clip the cap is 30; a slot holding
        // 15 gets count 30 - 15 = 15, and a full slot at 30 gets 0.
        if (powerUpID == "sj_djc")
        {
            int ammo = (int)(GlobalVar.Const.GunBulletsPerClip * 1.5f);
            count = (int)GlobalVar.Const.GunBulletsPerClip;
            if (m_leftSkillSlot.On)
            {
                if (m_leftSkillSlot.Id == "sj_djc")
                {
                    if (m_leftSkillSlot.Count + count > ammo)
                    {
                        count = ammo - m_leftSkillSlot.Count;
                    }
                    m_leftSkillSlot.Set(powerUpID, count);
                    // A full slot gains nothing, so in PVE the pickup becomes an energy charge
                    // that grows with GetDistanceRank.
                    if (count == 0 && GameInfo.gameType == GameType.PVE)
                    {
                        Energy += GlobalVar.Const.PowerUpEnergyCharge + GlobalVar.Const.PowerUpEnergyChargeDelta * GetDistanceRank();
                    }
                }
                else if (m_rightSkillSlot.On)
                {
                    if (GameInfo.gameType == GameType.PVE)
                    {
                        Energy += GlobalVar.Const.PowerUpEnergyCharge + GlobalVar.Const.PowerUpEnergyChargeDelta * GetDistanceRank();
                    }
                }
                else
                {
                    // The left slot is on and the right one is free, so the new pickup goes to the
                    // left and the previous left skill goes to the right.
                    var oldSkill = m_leftSkillSlot;
                    m_leftSkillSlot.Set(powerUpID, count);
                    m_rightSkillSlot.Set(oldSkill.Id, oldSkill.Count);
                }
            }
            else
            {
                m_leftSkillSlot.Set(powerUpID, count);
            }
            return;
        }

        // Both slots are full. In PVE the pickup becomes energy; in PVP it is lost.
        if (m_leftSkillSlot.On && m_rightSkillSlot.On)
        {
            if (GameInfo.gameType == GameType.PVE)
            {
                Energy += GlobalVar.Const.PowerUpEnergyCharge + GlobalVar.Const.PowerUpEnergyChargeDelta * GetDistanceRank();
            }
            return;
        }

        if (m_leftSkillSlot.On)
        {
            m_rightSkillSlot.Set(powerUpID, count);
        }
        else
        {
            m_leftSkillSlot.Set(powerUpID, count);
        }

        var skill = ConfigManager.GetSkillConfig(powerUpID);
        // Only skills whose config spawns at the weapon get a visible model. Others just fill the
        // slot.
        if ((int)skill.SpawnPoint != (int)SkillSpawnPoint.Weapon)
        {
            return;
        }

        var prefab = UnityEngineExt.AssetManager.Load(skill.Prefab);
        var weaponObj = (GameObject)Instantiate(prefab);
        //取到一级节点
        var weaponPoint = GetWeaponPoint(skill, false);
        weaponObj.transform.rotation = transform.rotation;
        weaponObj.transform.parent = transform;
        weaponObj.transform.position = weaponPoint.position;

        var childArray = weaponObj.transform.GetChildren();
        // Only the first child of the spawned model stays active; every later child is hidden.
        for (var i = 1; i < childArray.Length; i++)
        {
            childArray[i].gameObject.SetActive(false);
        }

        // The model is recorded with its skill ID so UnloadSkillWeapon can find it when the slot
        // is spent or removed.
        AlternateShot shadow = new AlternateShot();
        shadow.IsLeft = m_useLeftWingPoint;
        shadow.Effect = weaponObj;
        shadow.SkillId = powerUpID;
        m_alternateShots.Add(shadow);

        UnityEngineExt.ShadowManager.AddReceiver(shadow.Effect);
        UnityEngineExt.IndirectLightManager.AddReceiver(shadow.Effect);

        if (SelfSkillID == Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(42752))
        {
            weaponObj.AddComponent<WeaponFloat>();
        }
    }

    /// <summary>
    /// 管理能量
    /// </summary>
    public void ManageEnergy()
    {
        // Passive boost scales with how full the energy is. For example, Energy 50 of 100 with
        // PassiveSpeedUp 20 gives 0.5 * 20 / 100 = 0.1, so OverloadFactor is 1.1 with no boost.
        float boosterFactor = Energy / MaxEnergy * GlobalVar.Const.PassiveSpeedUp / 100f;

        // Only PVE changes Energy here, charging it while not boosting and draining it per second
        // in either gear.
        if (GameInfo.gameType == GameType.PVE)
        {
            switch (m_speedUpLevel)
            {
                case Boost.None:
                    Energy += Time.deltaTime * EnergyChargingSpeed * GlobalVar.Const.EnergyChargePerSecond;
                    OverloadFactor = 1 + boosterFactor;
                    break;

                case Boost.FirstGear:
                    Energy -= Time.deltaTime * GlobalVar.Const.BoostEnergyConsumPerSecond1;

                    OverloadFactor = 1 + GlobalVar.Const.BoostOverloadPercent1 / 100f + boosterFactor;
                    if (Energy <= 0)
                    {
                        ResetSpeedLevel();
                    }
                    break;

                // Any level other than None and FirstGear uses the second-gear drain and overload.
                default:
                    Energy -= Time.deltaTime * GlobalVar.Const.BoostEnergyConsumPerSecond2;

                    OverloadFactor = 1 + GlobalVar.Const.BoostOverloadPercent2 / 100f + boosterFactor;
                    if (Energy <= 0)
                    {
                        ResetSpeedLevel();
                    }
                    break;
            }
        }

        // In PVP, Energy is not changed here; only OverloadFactor is derived, and boost ends once
        // Energy is at or below zero.
        if (GameInfo.gameType == GameType.PVP)
        {
            if (m_speedUpLevel == Boost.None)
            {
                OverloadFactor = 1 + boosterFactor;
            }
            else
            {
                if (m_speedUpLevel == Boost.FirstGear)
                {
                    OverloadFactor = 1 + GlobalVar.Const.BoostOverloadPercent1 / 100f + boosterFactor;
                }
                else if (m_speedUpLevel == Boost.SecondGear)
                {
                    OverloadFactor = 1 + GlobalVar.Const.BoostOverloadPercent2 / 100f + boosterFactor;
                }
                if (Energy <= 0)
                {
                    ResetSpeedLevel();
                }
            }
        }

        // Comparing with the last seen value means the glow starts once when energy reaches max
        // and stops once when it leaves max, instead of restarting every call. The stop is skipped
        // while SuperArmor holds the glow.
        if (m_lastGlowEnergy != Energy)
        {
            if (Energy == MaxEnergy)
            {
                if (m_lastGlowEnergy != MaxEnergy)
                {
                    LuminousAnimation(LuminousAnimationType.Always);
                }
            }
            else if (m_lastGlowEnergy == MaxEnergy && !HasState(BufferState.SuperArmor))
            {
                LuminousAnimation(LuminousAnimationType.Stop);
            }

            m_lastGlowEnergy = Energy;
        }
    }

    /// <summary>
    /// 重置加速等级
    /// </summary>
    public void ResetSpeedLevel()
    {
        m_speedUpLevel = Boost.None;
        OverloadFactor = 1;
        // The boost sound fades out over 0.5 seconds, and the glow stops unless SuperArmor is
        // active.
        GameMain.StopSound(m_boostSoundId, 0.5f);
        if (!HasState(BufferState.SuperArmor))
        {
            LuminousAnimation(LuminousAnimationType.Stop);
        }
    }

    #endregion
}

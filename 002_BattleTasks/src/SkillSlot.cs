/*
 * Tracks one aircraft skill slot: Set loads a skill's config and adds charges, Verify checks count
 * and cooldown, and Use, Burn and Remove spend or clear the slot, each raising the owner's
 * onSkillChanged event. Init must run first, since every action reads the owner. Being a struct,
 * the slot is copied on assignment.
 */
using System;
using UnityEngine;

public struct SkillSlot
{
    public bool On;
    public string Id;
    public int Count;
    public float CD;
    public float Consume;
    public bool AimLocked;
    public float AttackRange;
    public string Icon;
    public SightBead sightBead;
    public ShootType shootType;
    public float SetTime;

    private SkillConfig regSkillConfig;
    private float lastUseTime;
    private Aircraft wAircraft;

    public void Init(Aircraft owner, ShootType type = ShootType.None)
    {
        wAircraft = owner;
        shootType = type;
    }

    public bool Verify(bool loop = false)
    {
        if (Count <= 0)
            return false;
        // Passing loop skips the cooldown check, so only Count decides.
        if (Time.time - lastUseTime < CD && !loop)
            return false;
        return true;
    }

    public float CDrate()
    {
        // Rises from 0 just after a use to 1 once CD seconds pass; with CD 2 and 1 second elapsed
        // it gives 0.5.
        return Mathf.Clamp01((Time.time - lastUseTime) / CD);
    }

    public void Use()
    {
        if (GameInfo.gameType == GameType.MAX2MIN) 
        {
            // Energy is spent only in MAX2MIN games, floored at zero.
            wAircraft.Energy -= Consume;
            if (wAircraft.Energy < 0)
            {
                wAircraft.Energy = 0;
            }
        }
        lastUseTime = Time.time;
        Count--;
        // Spending the last charge empties the slot, so the event reports an empty Id.
        if (Count == 0)
        {
            On = false;
            AimLocked = false;
            Id = string.Empty;
            AttackRange = 0;
        }
        wAircraft.onSkillChanged.Invoke(Id, this, SkillAction.Use);
    }

    public bool Burn()
    {
        if (Count <= 0)
            return false;
        if (wAircraft.IsSelfPlayer())
            GameMain.PlaySound(GlobalVar.AudioId.PowerUpBurn,false);
        if (GameInfo.gameType == GameType.MAX2MIN)
        {
            // The refund grows with the owner's distance rank.
            float charge = GlobalVar.Const.PowerUpEnergyCharge + GlobalVar.Const.PowerUpEnergyChargeDelta * wAircraft.GetDistanceRank();
            if (Id == "111")
            {
                // Skill "111" refunds in proportion to bullets left over clip size; half a clip
                // gives half the charge.
                wAircraft.Energy += charge * (Count / (float)GlobalVar.Const.GunBulletsPerClip);
            }
            else
            {
                wAircraft.Energy += charge;
            }
        }
        Count = 0;
        On = false;
        AimLocked = false;
        Id = string.Empty;
        AttackRange = 0;
        wAircraft.onSkillChanged.Invoke(Id, this, SkillAction.Burn);
        return true;
    }

    public void Remove()
    {
        Count = 0;
        On = false;
        AimLocked = false;
        Id = string.Empty;
        AttackRange = 0;
        wAircraft.onSkillChanged.Invoke(Id, this, SkillAction.Lose);
    }

    public void Set(string id, int count = 1)
    {
        if (string.IsNullOrEmpty(id))
            return;
        // A different skill discards old charges; the same id stacks, so Set("x",2) then
        // Set("x",1) gives Count 3.
        if (id != Id)
        {
            Count = 0;
        }
        regSkillConfig = ConfigManager.GetSkillConfig(id);
        AttackRange = regSkillConfig.AttackRange;
        Icon = regSkillConfig.Icon;
        // Keeps only the part after the last slash and rebuilds it as a battle-common path.
        string[] strs = Icon.Split('/');
        Icon = ResourcePath.BattleCommon(strs[strs.Length-1]);
        // Config CD is in milliseconds; this converts to seconds.
        CD = regSkillConfig.CD / 1000.0f;
        // A negative Consume means a use costs the owner's full MaxEnergy.
        Consume = regSkillConfig.Consume < 0 ? wAircraft.MaxEnergy : regSkillConfig.Consume;
        Id = id;
        On = true;
        AimLocked = false;
        sightBead = (SightBead)regSkillConfig.SightBead;
        Count += count;
        SetTime = Time.time;
        wAircraft.onSkillChanged.Invoke(Id, this, SkillAction.Eat);
    }

    public void SetAimLocked(bool locked)
    {
        // The event fires only on a real change of lock state.
        if (AimLocked != locked)
        {
            AimLocked = locked;
            wAircraft.onSkillChanged.Invoke(Id, this, SkillAction.Lock);
        }
    }
}

/*
 * Runs the per-frame rules for four PVE sub-modes (Peak, Knockout, Boss and Survival) and turns
 * the result into a star rating. Init must run first: it reads the campaign config and resets the
 * state for the current mode, and it sets the flag that lets Update do any work. Update handles a
 * scheduled keeper respawn that is shared by all modes, then applies the rules of the current
 * mode. Outside callers feed it events through OnTurretorNPCKilled, BossModeWin, SetBossModeLife
 * and SetKeeperRelive. GetStars reads the Peak lead time or the Survival destruction rate
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using Protocols;
using DG.Tweening;
using System;
using Configs;

public class PVEGameModeManager : SingletonTemplate<PVEGameModeManager>
{

    /// <summary>
    /// Gates Update. It is set by Init and cleared by OnDisable, or when a Knockout plane reaches
    /// rank 1.
    /// </summary>
    private bool m_prewarming = false;

    /// <summary>
    /// Knockout countdown in seconds. While it is positive, the Knockout checks are skipped. It is
    /// set to float.MaxValue to freeze them.
    /// </summary>
    private float m_prewarmTime = 0;

    /// <summary>
    /// Captured in Init. GetStars returns 0 while this is null.
    /// </summary>
    private CampaignConfig m_campaignConfig;

    public float LeadTime
    {
        get
        {
            return m_leadTime;
        }
    }

    public float MaxLeadTime
    {
        get
        {
            return m_maxLeadTime;
        }
    }

    /// <summary>
    /// 杀敌总数
    /// </summary>
    public int KillCount
    {
        get
        {
            return m_killCount;
        }
    }
    public int TotalCount
    {
        get
        {
            return m_totalCount;
        }
    }

    /// <summary>
    /// 塔毁灭率
    /// </summary>
    public int DestructionRate
    {
        get
        {
            // Converts the fraction to a truncated percent, e.g. 0.456 becomes 45.
            return (int)(m_destructionRate * 100);
        }
    }

    /// <summary>
    /// 勇者最大hp
    /// </summary>
    public float BosseMaxHp
    {
        get 
        {
            // Falls back to 1 until Update first captures the keeper and records its max HP, so
            // this property never returns zero.
            return m_bossMaxHp != 0 ? m_bossMaxHp : 1; 
        }
    }

    /// <summary>
    /// Absolute Time.time at which the keeper respawns. A value of 0 means no respawn is pending.
    /// </summary>
    float m_reliveTimer = 0;

    float m_leadTime;
    float m_maxLeadTime = 0;
    /// <summary>
    /// Peak mode: whether the local player currently holds a lead that is accruing time.
    /// </summary>
    bool m_leading;

    int m_killCount;
    int m_totalCount;
    float m_destructionRate = 0;

    /// <summary>
    /// Survival mode: one renderer per turret. m_destroyedCifs holds those that have been seen
    /// enabled.
    /// </summary>
    List<MeshRenderer> m_cifs;
    List<MeshRenderer> m_destroyedCifs;

    /// <summary>
    /// 勇者最大hp
    /// </summary>
    float m_bossMaxHp;

    /// <summary>
    /// Boss mode life limit. A value of zero or less disables the check. It is set to -1 after the
    /// loss fires, so the loss fires only once.
    /// </summary>
    int m_bossModeLift;

    Keeper m_boss;

    /// <summary>
    /// Marks that the boss-mode skill has already been granted.
    /// </summary>
    bool _loseTrigger;

    /// <summary>
    /// Time.time at which a Boss win is applied. A value of 0 means none is scheduled.
    /// </summary>
    float m_finishTimer;

    public void Init()
    {
        m_prewarming = true;
        m_campaignConfig = SingletonTemplate<MySceneManager>.Instance.m_campaignConfig;
        m_reliveTimer = 0;

        switch(GameInfo.subMode)
        {
            case GameSubMode.Peak:
                m_leading = false;
                m_leadTime = 0;
                m_maxLeadTime = 0;
                m_reliveTimer = Time.time + 30;
                break;

            case GameSubMode.Knockout:
                // The constants are divided by 1000f to turn milliseconds into seconds, e.g. a
                // 68000 ms total gives 68 s.
                m_prewarmTime = (GlobalVar.Const.KnockoutPrewarmTime + GlobalVar.Const.KnockoutRoundTime + GlobalVar.Const.StartWaitTime) / 1000f;
                Singleton<BattleRoom>.Instance.KnockOutCoutDown(Singleton<PlayerManager>.Instance.ServerTime, true);
                break;

            case GameSubMode.Boss:
                m_reliveTimer = Time.time + (GlobalVar.Const.StartWaitTime / 1000);
                _loseTrigger = false;
                break;

            case GameSubMode.Survival:
                m_destructionRate = 0;
                m_killCount = 0;
                m_cifs = new List<MeshRenderer>();
                m_destroyedCifs = new List<MeshRenderer>();
                // GetComponentInChildren may yield null, and the Survival loop in Update tests
                // each entry before using it.
                foreach (Turret _turret in Singleton<BattleRoom>.Instance.Turrets)
                    m_cifs.Add(_turret.GetComponentInChildren<MeshRenderer>());
                break;
        }
    }
    

    public void Update()
    {
        if (!m_prewarming)
            return;

        // keeper处理
        if (m_reliveTimer != 0 && Time.time >= m_reliveTimer)
        {
            Unit unit = Singleton<BattleRoom>.Instance.GetUnitByID(Singleton<BattleRoom>.Instance.KeeperId);

            if (unit != null && unit is Keeper)
            {
                unit.Respawn(Vector3.zero, Vector3.zero);

                // Only the first respawned keeper is kept as the boss, and its max HP is recorded
                // at that moment.
                if (!m_boss)
                {
                    m_boss = unit as Keeper;
                    m_bossMaxHp = m_boss.MaxHP;
                }
            }
            else
            {
                Debug.LogError("keeper没有找到!");
            }
            m_reliveTimer = 0;
        }

        switch (GameInfo.subMode)
        {
            case GameSubMode.Peak:
                {
                    Aircraft aircraft = Singleton<BattleRoom>.Instance.m_aircrafts[0]; // 英雄

                    // While leading, time builds up as long as the local player is element 0, and
                    // drains when someone else is. Reaching 0 ends the lead. A lead starts only
                    // when the player is element 0 and more than 30 ahead of element 1, e.g. 250
                    // against 215 gives a gap of 35.
                    if (m_leading)
                    {
                        if (aircraft == Aircraft.Self)
                        {
                            m_leadTime += Time.deltaTime;
                        }
                        else
                        {
                            m_leadTime -= Time.deltaTime;
                            if (m_leadTime <= 0)
                            {
                                m_leading = false;
                                m_leadTime = 0;
                            }
                        }
                    }
                    else if (aircraft == Aircraft.Self)
                    {
                        Aircraft keeper = Singleton<BattleRoom>.Instance.m_aircrafts[1];
                        if (aircraft.Distance - keeper.Distance > 30)
                            m_leading = true;
                    }

                    // Keeps the peak lead time, which GetStars rates.
                    if (m_leadTime > m_maxLeadTime)
                    {
                        m_maxLeadTime = m_leadTime;
                    }
                }
                break;

            case GameSubMode.Boss:
                {
                    // Grants the boss-mode skill once, after the boss has been captured.
                    if (m_boss && !_loseTrigger)
                    {
                        Aircraft.Self.AddBossModeSkill();
                        _loseTrigger = true;
                    }

                    // The local player loses once their deaths reach the life limit set by
                    // SetBossModeLife.
                    if (m_bossModeLift > 0 && Aircraft.Self.Deaths >= m_bossModeLift)
                    {
                        Aircraft.Self.Finish(false);
                        m_bossModeLift = -1;
                    }

                    // Applies the win that BossModeWin scheduled 3 s earlier.
                    if (m_finishTimer != 0 && Time.time >= m_finishTimer)
                    {
                        Aircraft.Self.Finish(true);
                        m_finishTimer = 0;
                    }
                }
                break;

            case GameSubMode.Knockout:
                //设置战斗时间
                if (m_prewarmTime > 0)
                {
                    // Uses smoothDeltaTime, so the countdown follows smoothed frame time rather
                    // than raw frame time.
                    m_prewarmTime -= Time.smoothDeltaTime;
                    break;
                }

                // Walks the list from the end and skips planes whose state is Die or later.
                for (int i = Singleton<BattleRoom>.Instance.m_aircrafts.Count - 1; i >= 0; i--)
                {
                    Aircraft plane = Singleton<BattleRoom>.Instance.m_aircrafts[i];
                    if (plane.State >= BattleState.Die)
                        continue;

                    // Rank 1 finishes that plane with false and clears m_prewarming, which stops
                    // all further Update work.
                    if (plane.Rank == 1)
                    {
                        m_prewarmTime = 0;
                        plane.Finish(false);
                        m_prewarming = false;
                        Debug.LogError(plane.name + "阵营不明确!");
                        if (plane != Aircraft.Self)
                            plane.OverloadFactor = 0.6f;
                    }
                    else if (plane.Rank == 0)
                    {
                        if (plane == Aircraft.Self)
                            plane.Finish(true);
                    }
                    else
                    {
                        // Any other rank eliminates the plane. If it is the local player, the
                        // countdown is frozen. Otherwise a new round countdown starts, and the
                        // loop breaks, so only one such plane is handled per frame.
                        Debug.LogError(plane.name + "阵营不明确!");
                        plane.Finish(false);
                        if (plane == Aircraft.Self)
                        {
                            m_prewarmTime = float.MaxValue;
                        }
                        else
                        {
                            plane.OverloadFactor = 0.6f;
                            m_prewarmTime = GlobalVar.Const.KnockoutRoundTime / 1000f;
                            //刷新战场
                            Singleton<BattleRoom>.Instance.KnockOutCoutDown(Singleton<PlayerManager>.Instance.ServerTime, false);
                        }
                        break;
                    }
                }
                break;

            case GameSubMode.Survival:
                // Survival logic waits until the local player's state reaches Fly.
                if (Aircraft.Self.State < BattleState.Fly)
                    break;

                // Applies PowerUp automatically when energy is full and the empty-named skill is
                // absent.
                if (Aircraft.Self.Energy == Aircraft.Self.MaxEnergy && !Aircraft.Self.HaveSkill(""))
                    Aircraft.Self.PowerUp("");

                #region Killcout
                // A turret renderer is recorded once, the first time it is seen enabled. Contains
                // prevents duplicates.
                foreach (MeshRenderer _cif in m_cifs)
                {
                    if (_cif)
                        if (_cif.enabled)
                            if (!m_destroyedCifs.Contains(_cif))
                                m_destroyedCifs.Add(_cif);
                }
                // The total is the live NPC count plus the turret renderers recorded so far.
                m_totalCount = Singleton<NpcManager>.Instance.GetNPCCount() + m_destroyedCifs.Count;
                #endregion

                // This is float division, so a zero total gives NaN or infinity instead of
                // throwing. For example, 6 kills out of 20 gives 0.3, which DestructionRate
                // reports as 30.
                m_destructionRate = ((float)m_killCount) / m_totalCount;
                break;
        }
    }


    public void BossModeWin()
    {
        if (GameInfo.subMode != GameSubMode.Boss)
            return;

        // Schedules the win 3 s later, and only when the boss HP is at or below zero.
        if(m_boss.HP<=0)
        {
            m_finishTimer = Time.time + 3;
        }
    }

    public int GetStars()
    {
        int stars = 0;

        if (m_campaignConfig == null)
            return stars;

        // The config's SubMode string must match the current mode name, or no stars are given.
        if (m_campaignConfig.SubMode != GameInfo.subMode.ToString())
            return stars;

        switch (GameInfo.subMode)
        {
            // Each threshold that is met adds a star, stopping at the first one missed. For
            // example, thresholds 10/20/30/40/50 with a max lead of 25 give 2 stars.
            case GameSubMode.Peak:
                if (!(m_maxLeadTime >= m_campaignConfig.Value1))
                    return stars;
                stars++;
                if (!(m_maxLeadTime >= m_campaignConfig.Value2))
                    return stars;
                stars++;
                if (!(m_maxLeadTime >= m_campaignConfig.Value3))
                    return stars;
                stars++;
                if (!(m_maxLeadTime >= m_campaignConfig.Value4))
                    return stars;
                stars++;
                if (!(m_maxLeadTime >= m_campaignConfig.Value5))
                    return stars;
                stars++;
                return stars;

            case GameSubMode.Survival:
                // Compares the truncated percent against the thresholds. For example, 45 against
                // 30 and 50 gives 1 star.
                if (DestructionRate < m_campaignConfig.Value1)
                    return stars;
                stars++;
                if (DestructionRate < m_campaignConfig.Value2)
                    return stars;
                stars++;
                if (DestructionRate < m_campaignConfig.Value3)
                    return stars;
                stars++;
                if (DestructionRate < m_campaignConfig.Value4)
                    return stars;
                stars++;
                if (DestructionRate < m_campaignConfig.Value5)
                    return stars;
                stars++;
                return stars;
        }

        // Modes other than Peak and Survival always rate 0.
        return 0;
    }

    /// <summary>
    /// 炮台、NPC死亡的计数
    /// </summary>
    public void OnTurretorNPCKilled()
    {
        // Each kill raises the Survival destruction rate computed in Update.
        ++m_killCount;
    }


    public void OnDisable()
    {
        m_prewarming = false;
    }

    public int GetBossHp()
    {
        if (!m_boss)
            return 0;

        // The HP is truncated to an int.
        return (int)m_boss.HP;
    }

    public void SetKeeperRelive()
    {
        // KeeperReliveTime is added to Time.time unscaled, whereas Init divides StartWaitTime by
        // 1000 before adding it.
        m_reliveTimer = Time.time + GlobalVar.Const.KeeperReliveTime;
    }

    ///<summary>
    ///设置boss战服务器数值
    ///</summary>
    public void SetBossModeLife(int lifes)
    {
        // Read in Update. Deaths reaching this value end Boss mode with a loss.
        m_bossModeLift = lifes;
    }


}

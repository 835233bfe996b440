/*
 * Tracks each power-up pickup in a battle scene through registration, pickup, hiding, respawn and
 * the diamond harvest effect. The constructor gives each scene pickup a guid and indexes it both
 * by guid and by object name, and AddArmorPack and RemoveArmorPack keep both indexes in step at
 * runtime. A local pickup enters through Eat by name. In SinglePVE, Eat plays effects, grants the
 * fixed item or a skill rolled from per-rank weighted tables, and schedules the respawn. In other
 * modes Eat only sends a request, and the reply is applied through EatNet by guid. Update re-shows
 * eaten pickups once server time reaches their spawnTime, and TryHarvest, Harvest and
 * TryRemoveFromHarvest bind and release harvest effects through the shared fxHarvestDic.
 */
using UnityEngine;
using UnityEngineExt;
using System.Collections.Generic;
using System;

public class PowerUpManager
{
    /// <summary>
    /// Holds only the pickups found at construction, in scene order; runtime armor packs go into
    /// the two lookup dictionaries but never into this list.
    /// </summary>
    public List<PowerUpInfo> m_powerUpInfos;
    /// <summary>
    /// One weighted table per distance rank 0 to 7, filled only in SinglePVE; each key is a running
    /// weight total and its value is the skill won by rolls below it.
    /// </summary>
    private List<Dictionary<int, string>> selfSkillProbability;
    private List<Dictionary<int, string>> enemySkillProbability;
    /// <summary>
    /// Both indexes must hold the same pickups: every add and remove touches both, and
    /// Dictionary.Add throws on a duplicate guid or object name.
    /// </summary>
    private Dictionary<int, PowerUpInfo> powerUpInfoDic;
    private Dictionary<string, PowerUpInfo> powerUpInfoNameDic;
    private InstancePool commonPool;
    private InstancePool specialPool;
    /// <summary>
    /// Last guid handed out; guids start at 1, so 0 means "assign one" in AddArmorPack and "none"
    /// in TryHarvest.
    /// </summary>
    private int guidIndex;
    /// <summary>
    /// Pickups currently bound to a harvest effect; while an entry exists, the effect's transform
    /// replaces the pickup's as the explosion point.
    /// </summary>
    private Dictionary<PowerUpInfo, FXHarvest> fxHarvestDic;
    /// <summary>
    /// Skill ids granted by local Eat, grouped by the eater's distance rank in pick order; diamonds
    /// are not recorded.
    /// </summary>
    private Dictionary<int, List<string>> pickedPowerUps;

    public PowerUpManager(List<Transform> powerUps)
    {
        m_powerUpInfos = new List<PowerUpInfo>();

        selfSkillProbability = new List<Dictionary<int, string>>();   //我方技能
        enemySkillProbability = new List<Dictionary<int, string>>();  //敌方技能

        powerUpInfoDic = new Dictionary<int, PowerUpInfo>();
        powerUpInfoNameDic = new Dictionary<string, PowerUpInfo>();

        fxHarvestDic = new Dictionary<PowerUpInfo, FXHarvest>();
        pickedPowerUps = new Dictionary<int, List<string>>();

        // Diamond explosions draw from specialPool and all other pickups from commonPool.
        commonPool = new InstancePool(AssetManager.Load<GameObject>("Effects/Prefabs/PickedUp/FX_PowerUp_DiamondBlue"), 6);
        specialPool = new InstancePool(AssetManager.Load<GameObject>("Effects/Prefabs/PickedUp/FX_PowerUp_DiamondGreen"), 2);

        // The tables are needed only in SinglePVE, the one mode where Eat rolls a skill locally.
        if (GameInfo.gameType == GameType.SinglePVE)
        {
            InitSkillProbability();
        }

        guidIndex = 0;
        string[] idDic = ConfigManager.GetPowerUpGenIds();
        HashSet<string> set = new HashSet<string>(idDic);
        // A pickup whose name is listed in the gen config gets that config's GenItem as its fixed
        // item; any other gets an empty ID, which Eat treats as a random skill. Example: three
        // transforms get guids 1, 2 and 3.
        for (int i = 0; i < powerUps.Count; i++)
        {
            var power = powerUps[i];

            var powerId = "";
            if (set.Contains(power.name))
            {
                var genPowerConfig = ConfigManager.GetPowerUpGenConfig(power.name);
                powerId = genPowerConfig.GenItem;
            }

            SetPowerUp(power, powerId);

            PowerUpInfo powerUpInfo = new PowerUpInfo();
            powerUpInfo.ID = powerId;
            powerUpInfo.gameObject = power.gameObject;
            powerUpInfo.name = power.name;

            powerUpInfo.count = 1;

            powerUpInfo.guid = ++guidIndex;

            m_powerUpInfos.Add(powerUpInfo);
        }

        // Indexing runs after every info is built; two transforms with the same name make the
        // second Add throw and abort construction.
        for (int i = 0; i < m_powerUpInfos.Count; i++)
        {
            var powerUpInfo = m_powerUpInfos[i];
            powerUpInfoDic.Add(powerUpInfo.guid, powerUpInfo);
            powerUpInfoNameDic.Add(powerUpInfo.name, powerUpInfo);
        }
    }

    //动态添加新的道具
    public void AddArmorPack(GameObject armorPack, int id = 0)
    {
        PowerUpInfo powerUpInfo = new PowerUpInfo();
        powerUpInfo.gameObject = armorPack;
        powerUpInfo.name = armorPack.gameObject.name;
        powerUpInfo.ID = GlobalVar.Const.DiamondIcon;
        powerUpInfo.count = 1;
        // An id of 0 draws the next guid; a non-zero id is used as given and does not advance
        // guidIndex.
        powerUpInfo.guid = id == 0 ? ++guidIndex : id;
        powerUpInfoDic.Add(powerUpInfo.guid, powerUpInfo);
        powerUpInfoNameDic.Add(powerUpInfo.name, powerUpInfo);
    }

    //删除已有的道具
    public void RemoveArmorPack(Transform armorPack)
    {
        // The indexer throws KeyNotFoundException when no pickup has this name; any harvest effect
        // entry for the pickup stays in fxHarvestDic.
        PowerUpInfo powerUpInfo = powerUpInfoNameDic[armorPack.name];
        if (powerUpInfo != null)
        {
            powerUpInfoDic.Remove(powerUpInfo.guid);
            powerUpInfoNameDic.Remove(powerUpInfo.name);
        }
    }

    public void SetPowerUp(Transform powerUp, string itemID)
    {

    }

    /// <summary>
    /// Local pickup by object name; an object on the power-up layer that is not a pickup point (the
    /// tutorial's own pickup) is not eaten. Diamonds are refused while invincible or not flying. Outside
    /// SinglePVE the pickup is only requested from the network and the effects run later in EatNet.
    /// </summary>
    public void Eat(Aircraft eater, string name)
    {
        // Names that are not registered pickups return here with no effect.
        if (!powerUpInfoNameDic.TryGetValue(name, out PowerUpInfo info))
            return;

        if (info.ID == GlobalVar.Const.DiamondIcon)
        {
            if (eater.HasState(BufferState.Invincible))
            {
                return;
            }
            if (eater.State != BattleState.Fly)
            {
                return;
            }
        }

        string itemID = "";
        if (GameInfo.gameType != GameType.SinglePVE)
        {
            //技能被网络赋值
            itemID = info.ID == GlobalVar.Const.DiamondIcon ? info.ID : "";

            //网络需要判断一下
            eater.RequirePickItem(info.guid, eater.Rank, itemID);
            // Nothing is hidden or marked eaten on this path; the pickup stays visible and uneaten
            // until EatNet applies the reply.
            return;
        }

        Color MatColor;
        // While recording, a local pickup does nothing: the object stays active and eaten stays
        // false.
        if (GameInfo.Recoding)
        {
            return;
        }

        info.gameObject.SetActive(false);

        Transform target = info.gameObject.transform;

        // If a harvest effect holds this pickup, the explosion plays at the effect's position
        // instead of at the hidden pickup's.
        if (fxHarvestDic.ContainsKey(info))
        {
            target = fxHarvestDic[info].transform;
        }

        Singleton<EffectManager>.Instance.PowerUpExplosionAt(target, eater.transform.forward * 50f,
            info.ID != GlobalVar.Const.DiamondIcon ? commonPool : specialPool,
            info.ID != GlobalVar.Const.DiamondIcon ? MySceneManager.DiamondRotation : MySceneManager.ItemRotation);

        // Diamonds use the second color and every other pickup the first; EatNet uses the same
        // pair.
        MatColor = new Color(0, 1, 0.7529412f, 1);
        if (info.ID == GlobalVar.Const.DiamondIcon)
        {
            MatColor = new Color(1, 0.7529412f, 0, 1);
        }

        // As t goes from 0 to 1 the glow scales by 1 - t, so t = 0.25 gives 0.75 of MatColor and t
        // = 1 gives zero.
        eater.AddHighLight(
            t =>
            {
                float power = 1f - t;
                return MatColor * power;
            },
            1f);

        eater.StartBurning(MatColor);

        // The pickup is marked eaten before the item is resolved, so even when no skill is found
        // below it stays hidden and returns in Update after ItemRefreshGap.
        info.spawnTime = Singleton<PlayerManager>.Instance.ServerTime + GlobalVar.Const.ItemRefreshGap;
        info.eaten = true;

        itemID = info.ID;
        // An empty ID means a random pickup: the skill is rolled from the eater's side table for
        // its distance rank, which must be in 0 to 7.
        if (itemID == "")
        {
            if (eater.IsSelfPlayer())
            {
                itemID = GetColoum(eater, selfSkillProbability);
            }
            else
            {
                itemID = GetColoum(eater, enemySkillProbability);
            }
        }

        if (string.IsNullOrEmpty(itemID))
        {
            Debug.Log("itemID is null or empty");
            return;
        }

        // A diamond gets long.MaxValue so Update never re-shows it, and it goes to OnSkill instead
        // of PowerUp; it is not recorded in pickedPowerUps and not released from a harvest effect.
        if (itemID == GlobalVar.Const.DiamondIcon)
        {
            info.spawnTime = long.MaxValue;
            eater.OnSkill(itemID, null, null);
            return;
        }

        eater.PowerUp(itemID);

        // Records the granted skill under the eater's current distance rank, creating that rank's
        // list on its first pick.
        if (!pickedPowerUps.ContainsKey(eater.GetDistanceRank()))
        {
            pickedPowerUps.Add(eater.GetDistanceRank(), new List<string> { itemID });  //新增
        }
        else
        {
            pickedPowerUps[eater.GetDistanceRank()].Add(itemID);
        }

        // Releases any harvest effect bound to this pickup; because eaten is already true, the
        // pickup is not re-shown.
        TryRemoveFromHarvest(info);
    }

    /// <summary>
    /// Rolls a skill from the aircraft's rank table, with at most five rolls to avoid repeating
    /// LastAcquireSkill; the final roll is kept and stored even if it still repeats.
    /// </summary>
    private string GetColoum(Aircraft a, List<Dictionary<int, string>> Prob)
    {
        string skillID = string.Empty;

        int cnt = 0;
        do
        {
            // Keys are running totals, so the largest key equals the sum of all weights.
            float TotalProb = 0;
            foreach (KeyValuePair<int, string> pair in Prob[a.GetDistanceRank()])
            {
                if (pair.Key > TotalProb)
                    TotalProb = pair.Key;
            }

            float prob = UnityEngine.Random.Range(0, TotalProb);

            // The first key in enumeration order that is above the roll wins. Example: weights 30,
            // 50 and 20 give keys 30, 80 and 100, and a roll of 45 stops at 80, choosing the
            // second skill.
            foreach (KeyValuePair<int, string> pair in Prob[a.GetDistanceRank()])
            {
                if (prob < pair.Key)
                {
                    skillID = pair.Value;
                    break;
                }
            }
            ++cnt;
        } while (a.LastAcquireSkill == skillID && cnt < 5);

        a.LastAcquireSkill = skillID;
        if(cnt == 5)
        {
            Debug.LogWarning("LastAcquireSkill equals skillID");
        }
        return skillID;
    }

    /// <summary>
    /// Applies a pickup confirmed by the network; index is the pickup's guid and id is the granted
    /// item. Unlike Eat, it also runs while recording, calls PowerUp for diamonds too, starts no
    /// burning and records nothing in pickedPowerUps.
    /// </summary>
    public void EatNet(Aircraft eater, string id, long spawnTime, int index)
    {
        PowerUpInfo info = null;
        if (powerUpInfoDic.ContainsKey(index))
        {
            info = powerUpInfoDic[index];
        }

        if (info == null)
        {
            Debug.LogError("PLAYER HAS A BUG : EAT POWER UP ERROR");
            return;
        }

        info.gameObject.SetActive(false);

        // Diamonds never respawn; other pickups respawn at the time sent by the server.
        info.spawnTime = id != GlobalVar.Const.DiamondIcon ? spawnTime : long.MaxValue;
        info.eaten = true;

        Transform target = info.gameObject.transform;

        if (fxHarvestDic.ContainsKey(info))
        {
            target = fxHarvestDic[info].transform;
        }

        Singleton<EffectManager>.Instance.PowerUpExplosionAt(target, eater.transform.forward * 50f,
            id != GlobalVar.Const.DiamondIcon ? commonPool : specialPool,
            id != GlobalVar.Const.DiamondIcon ? MySceneManager.DiamondRotation : MySceneManager.ItemRotation);

        eater.AddHighLight(
            t =>
            {
                Color color = new Color(0, 1, 0.7529412f, 1);
                if (id == GlobalVar.Const.DiamondIcon)
                {
                    color = new Color(1, 0.7529412f, 0, 1);
                }
                float power = 1f - t;
                return color * power;
            },
            1f);

        eater.PowerUp(id);

        TryRemoveFromHarvest(info);

        // Only non-diamond pickups are counted in Statistics.
        if (id != GlobalVar.Const.DiamondIcon)
        {
            Singleton<Statistics>.Instance.PickItem(info.gameObject.transform);
        }
    }

    /// <summary>
    /// Re-shows each eaten pickup once server time reaches its spawnTime and resets its state; a
    /// diamond's long.MaxValue keeps it hidden. Only the values change, so iterating the dictionary
    /// here is allowed.
    /// </summary>
    public void Update()
    {
        foreach (KeyValuePair<int, PowerUpInfo> power in powerUpInfoDic)
        {
            if (power.Value.eaten && Singleton<PlayerManager>.Instance.ServerTime >= power.Value.spawnTime)
            {
                power.Value.gameObject.SetActive(true);
                power.Value.eaten = false;
                power.Value.spawnTime = 0;
            }
        }
    }

    /// <summary>
    /// Finds a diamond that a local aircraft may start harvesting: not eaten, within range, and not
    /// already bound to an effect. It returns the first match in dictionary order; net players and
    /// misses get false with guid 0.
    /// </summary>
    public bool TryHarvest(Aircraft aircraft, float range, out int guid)
    {
        if(aircraft.IsNetPlayer())
        {
            guid = 0;
            return false;
        }

        foreach(KeyValuePair<int, PowerUpInfo> powerUpInfo in powerUpInfoDic)
        {
            Transform target;
            if(fxHarvestDic.ContainsKey(powerUpInfo.Value) && fxHarvestDic[powerUpInfo.Value])
                target = fxHarvestDic[powerUpInfo.Value].transform;
            else
                target = powerUpInfo.Value.gameObject.transform;

            if(powerUpInfo.Value.eaten)
            {
                continue;
            }

            if(Vector3.Distance(target.position, aircraft.transform.position) > range)
            {
                continue;
            }

            // A pickup that already has an effect is never offered a second one.
            if(fxHarvestDic.ContainsKey(powerUpInfoDic[powerUpInfo.Key]))
            {
                continue;
            }

            if( powerUpInfo.Value.ID == GlobalVar.Const.DiamondIcon )
            {
                guid = powerUpInfo.Key;
                return true;
            }
        }

        guid = 0;
        return false;
    }

    /// <summary>
    /// Returns the effect already bound to this guid, or null; an unregistered guid makes the
    /// indexer throw.
    /// </summary>
    public FXHarvest TryHarvestFromNet(int guid)
    {
        if(fxHarvestDic.ContainsKey(powerUpInfoDic[guid]))
        {
            return fxHarvestDic[powerUpInfoDic[guid]];
        }
        return null;
    }

    /// <summary>
    /// Binds fx only if no effect is bound yet, so a later effect for the same guid is ignored.
    /// When a binding exists, the pickup is hidden and the bound effect, which may differ from fx,
    /// is given the pickup and aircraft. With fx null and no binding, nothing happens.
    /// </summary>
    public void Harvest(Aircraft aircraft, int guid, FXHarvest fx)
    {

        if (fx != null)
        {
            if (!fxHarvestDic.ContainsKey(powerUpInfoDic[guid]))
            {
                fxHarvestDic.Add(powerUpInfoDic[guid], fx);
            }
        }

        if (fxHarvestDic.ContainsKey(powerUpInfoDic[guid]))
        {
            powerUpInfoDic[guid].gameObject.SetActive(false);
            if (fxHarvestDic[powerUpInfoDic[guid]] != null)
            {
                fxHarvestDic[powerUpInfoDic[guid]].SetPowerUp(powerUpInfoDic[guid], aircraft);
            }
        }
    }

    //销毁特效模型
    public void TryRemoveFromHarvest(PowerUpInfo info, bool isdestrying = false)
    {
        // Ends a harvest: a pickup that is not eaten is shown again, and the effect is destroyed
        // unless isdestrying reports it is already being destroyed. Removing the entry makes a
        // repeated call do nothing.
        if (fxHarvestDic.ContainsKey(info))
        {
            if (!info.eaten)
            {
                info.gameObject.SetActive(true);
            }

            if (!isdestrying)
            {
                fxHarvestDic[info].DestroyFx(true);
            }

            fxHarvestDic.Remove(info);
        }
    }

    /// <summary>
    /// Fills both tables from the campaign: a non-empty comma list in SelfSkills or EnemySkills is
    /// used as given, otherwise every id from GetPowerUpRandIds. With no campaign config, both
    /// tables stay empty.
    /// </summary>
    private void InitSkillProbability()
    {
        selfSkillProbability.Clear();
        enemySkillProbability.Clear();

        string[] selfSkills = null;
        string[] enemySkills = null;
        if (SingletonTemplate<MySceneManager>.Instance.m_campaignConfig != null)
        {
            CampaignConfig campaign = SingletonTemplate<MySceneManager>.Instance.m_campaignConfig;
            if (!string.IsNullOrEmpty(campaign.SelfSkills))
            {
                selfSkills = campaign.SelfSkills.Split(',');
            }
            else
            {
                selfSkills = ConfigManager.GetPowerUpRandIds();
            }

            if (!string.IsNullOrEmpty(campaign.EnemySkills))
            {
                enemySkills = campaign.EnemySkills.Split(',');
            }
            else
            {
                enemySkills = ConfigManager.GetPowerUpRandIds();
            }

            GetSkillProbabilityByStr(selfSkills, selfSkillProbability);

            GetSkillProbabilityByStr(enemySkills, enemySkillProbability);
        }
        else
        {
            Debug.LogError("SingletonTemplate<MySceneManager>.Instance.m_campaignConfig == null");
        }
    }

    /// <summary>
    /// Builds eight tables, where table i reads weight R(i+1), so rank 0 uses R1 and rank 7 uses
    /// R8; weights are truncated to int. Example: weights 30, 0 and 50 give {30: first, 80: third}.
    /// A null list adds no tables.
    /// </summary>
    private void GetSkillProbabilityByStr(string[] skill, List<Dictionary<int, string>> probDic)
    {
        if (skill == null)
        {
            return;
        }

        for (int i = 0; i < 8; i++)
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            int totalProb = 0;
            for (int j = 0; j < skill.Length; j++)
            {
                int prob = 0;
                // Entries carry this prefix; stripping it gives the config key.
                string skillID = skill[j].Replace("POWERUP_RAND_", "");
                PowerUpRandConfig powerUpRandConfig = ConfigManager.GetPowerUpRandConfig(skillID);
                if (i == 0)
                {
                    totalProb += (int)powerUpRandConfig.R1;
                    prob = (int)powerUpRandConfig.R1;
                }
                else if (i == 1)
                {
                    totalProb += (int)powerUpRandConfig.R2;
                    prob = (int)powerUpRandConfig.R2;
                }
                else if (i == 2)
                {
                    totalProb += (int)powerUpRandConfig.R3;
                    prob = (int)powerUpRandConfig.R3;
                }
                else if (i == 3)
                {
                    totalProb += (int)powerUpRandConfig.R4;
                    prob = (int)powerUpRandConfig.R4;
                }
                else if (i == 4)
                {
                    totalProb += (int)powerUpRandConfig.R5;
                    prob = (int)powerUpRandConfig.R5;
                }
                else if (i == 5)
                {
                    totalProb += (int)powerUpRandConfig.R6;
                    prob = (int)powerUpRandConfig.R6;
                }
                else if (i == 6)
                {
                    totalProb += (int)powerUpRandConfig.R7;
                    prob = (int)powerUpRandConfig.R7;
                }
                else if (i == 7)
                {
                    totalProb += (int)powerUpRandConfig.R8;
                    prob = (int)powerUpRandConfig.R8;
                }
                // A zero weight would repeat the previous key and make Add throw, so such skills
                // are left out.
                if (prob != 0)
                {
                    dic.Add(totalProb, powerUpRandConfig.SkillID);
                }
            }
            probDic.Add(dic);
        }
    }
    /// <summary>
    /// 获得技能的几率
    /// </summary>
    public void GetSkillProbability()
    {
        // Tallies, for each distance rank 0 to 7, how many of each known skill id that rank
        // picked; ids outside the switch are not counted.
        for (int i = 0; i < 8; i++)
        {
            float NitroCount = 0;//加速
            float SlowCount = 0;//减速
            float MagnetCount = 0;//磁铁
            float BuffCount = 0;//增益
            float ShieldCount = 0;//护盾
            float ShiftingCount = 0;//变身
            float TriplexCount = 0;//机炮
            float StrengthenCount = 0;//增强
            float FreezeCount = 0;//冰冻
            float HomingCount = 0;//追踪
            float BombCount = 0;//炸弹
            float NetCount = 0;//渔

            //防止有名次没有在的情况
            if (pickedPowerUps.ContainsKey(i))
            {
                for (int j = 0; j < pickedPowerUps[i].Count; j++)
                {
                    string skillID = pickedPowerUps[i][j];
                    if (skillID != null)
                    {
                        switch (skillID)
                        {
                            case "ACT_NITRO": NitroCount++; break;
                            case "ACT_SLOW": SlowCount++; break;
                            case "ACT_MAGNET": MagnetCount++; break;
                            case "ACT_BUFF": BuffCount++; break;
                            case "ACT_SHIELD": ShieldCount++; break;
                            case "ACT_SHIFTING": ShiftingCount++; break;
                            case "ACT_MACHINEGUN": TriplexCount++; break;
                            case "ACT_STRENGTHEN": StrengthenCount++; break;
                            case "ACT_FREEZE": FreezeCount++; break;
                            case "ACT_HOMING": HomingCount++; break;
                            case "ACT_BOMB": BombCount++; break;
                            case "ACT_NET": NetCount++; break;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Keeps a unit's skill effect objects, keyed by a per-actor skill index, and funnels local,
 * power-up and remote skill launches into one creation path. Local launches change the shared
 * skillIndex, create the effect object and, in PVP, send a use request carrying that same index.
 * Remote launches use the index that arrives with them. Created objects go into dicSkills, and
 * optional wingmen into dicWingPlanes, under that index. Later calls find, escape, remove or
 * destroy effects by the same key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;
public class SfxManager
{
    /// <summary>
    /// Unit whose weapon points, skill levels, child FXBase components and request methods are used
    /// by every launch.
    /// </summary>
    Unit o_actor;
    /// <summary>
    /// Last issued index, starting at 0: the self or AI player counts up (1, 2, 3…), any other
    /// actor counts down (-1, -2…).
    /// </summary>
    int skillIndex = 0;
    /// <summary>
    /// 技能特效
    /// </summary>
    Dictionary<int, GameObject> dicSkills;
    /// <summary>
    /// Wingman that fired a skill, keyed by skill index; CreateSkillObject reads it for skills
    /// whose config ID starts with "SkillWing".
    /// </summary>
    Dictionary<int, WingPlane> dicWingPlanes;
    /// <summary>
    /// Filled only for the meteor skill while strafe mode is on.
    /// </summary>
    List<FXBase> ownerWeapons;
    public List<FXBase> OwnerWeapons
    {
        get { return ownerWeapons; }
    }

    public SfxManager(Unit actor)
    {
        o_actor = actor;
        dicSkills = new Dictionary<int, GameObject>();
        dicWingPlanes = new Dictionary<int, WingPlane>();
        ownerWeapons = new List<FXBase>();
    }

    /// <summary>
    /// Advances the counter first, so the wingman entry, the created object and the PVP request all
    /// share one new index.
    /// </summary>
    public void PlayLocalSkill(string skillID, List<Entity> skillTargets, WingPlane wingplane = null)
    {
        if (o_actor.IsSelfPlayer() || o_actor.IsAIPlayer())
        {
            skillIndex++;
        }
        else
        {
            skillIndex--;
        }
        if (wingplane != null)
        {
            // Dictionary.Add throws if this index already has a wingman.
            dicWingPlanes.Add(skillIndex, wingplane);
        }

        Vector3 position;
        Quaternion rotation;

        Aircraft ac = o_actor as Aircraft;
        // The aimed branch is taken only for the self player's aircraft that has the self-destruct
        // skill while the camera faces backward; every other case passes zero and identity.
        if (ac && ac.IsSelfPlayer() && ac.HaveSkill(GameCSVDataTables.SKILL_SELF_DESTRUCT) && CameraControl.Instance.Backward)
        {
            // Fetched before the branches because only the last branch below uses it unchanged.
            Transform tran = o_actor.GetWeaponPoint(ConfigManager.GetSkillConfig(skillID));
            if (wingplane != null && skillID == GameCSVDataTables.SKILL_MORPHCANON)
            {
                tran = wingplane.GetWeaponPoint(ConfigManager.GetSkillConfig(skillID), false);
                position = tran.position;
                rotation = (GameInfo.PreviewMode ? wingplane.transform.rotation : CameraControl.Instance.transform.rotation);
                CreateSkillObject(skillID, skillIndex, skillTargets, position, rotation);
            }
            else if (skillID == GameCSVDataTables.SKILL_MORPHCANON
                || skillID == GameCSVDataTables.SKILL_GUIDED_DOME
                || skillID == GameCSVDataTables.SKILL_STRENGTHEN)
            {
                // A zero position tells CreateSkillObject to take both position and rotation from
                // the weapon point.
                position = Vector3.zero;
                rotation = Quaternion.identity;
                CreateSkillObject(skillID, skillIndex, skillTargets, position, rotation);
            }
            else
            {
                position = tran.position;
                // Both game types take the shot camera's rotation.
                if (GameInfo.gameType == GameType.PVP)
                {
                    rotation = CameraControl.GetShotCamera().transform.rotation;
                }
                else
                {
                    rotation = CameraControl.GetShotCamera().transform.rotation;
                }
                CreateSkillObject(skillID, skillIndex, skillTargets, position, rotation);
            }
        }
        else
        {
            position = Vector3.zero;
            rotation = Quaternion.identity;
            CreateSkillObject(skillID, skillIndex, skillTargets, position, rotation);
        }

        // Must run after CreateSkillObject, because PlayRequireSkillAnim reads the object stored
        // under the current skillIndex.
        if (GameInfo.gameType == GameType.PVP && skillID != GameCSVDataTables.SKILL_MORPHCANON && skillID != GameCSVDataTables.SKILL_STRENGTHEN && skillID != GameCSVDataTables.SKILL_KNIVES && skillID != GameCSVDataTables.SKILL_BOMBIGNORE)
        {
            PlayRequireSkillAnim(skillID, skillTargets, wingplane);
        }
    }

    /// <summary>
    /// 使用特殊道具
    /// </summary>
    /// <param name="skillID"></param>
    /// <param name="skillTargets"></param>
    /// <param name="isnew"></param>
    public void PlayLocalSkillForPowerUp(string skillID, List<long> skillTargets, bool isnew)
    {
        // Only the strengthen skill is handled; any other ID returns before the counter moves.
        if (skillID != GameCSVDataTables.SKILL_STRENGTHEN)
        {
            return;
        }
        if (o_actor.IsSelfPlayer() || o_actor.IsAIPlayer())
        {
            skillIndex++;
        }
        else
        {
            skillIndex--;
        }

        // With isnew false an index is still used up and the PVP request is still sent, but no
        // local object is created.
        if (isnew)
        {
            CreateSkillObject(skillID, skillIndex, new List<Entity>(), Vector3.zero, Quaternion.identity);
        }

        if (GameInfo.gameType == GameType.PVP)
        {
            Aircraft ac = o_actor as Aircraft;
            // Targets arrive as IDs already, so they go straight into the request.
            ac.RequireUseItem(skillTargets, skillID, skillIndex, Vector3.zero, Quaternion.identity);
        }
    }

    /// <param name="wingplane"></param>
    /// <summary>
    /// 远程玩家的技能
    /// </summary>
    /// <param name="skillID"></param>
    /// <param name="skillIndex"></param>
    /// <param name="targets"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    public void PlayRemoteSkill(string skillID, int skillIndex, List<Entity> targets, Vector3 position, Quaternion rotation, WingPlane wingplane = null)
    {
        // The sender chose the index, so the local counter is left untouched.
        Debug.LogWarning(o_actor.Name + " player skill " + skillID + " " + skillIndex);
        if (wingplane != null)
        {
            dicWingPlanes.Add(skillIndex, wingplane);
        }
        CreateSkillObject(skillID, skillIndex, targets, position, rotation);
    }

    /// <summary>
    /// Builds the effect object: loads and instantiates the config prefab, clears a matching
    /// zero-damage effect, attaches the FXBase type named by the config, places it, initialises it
    /// with the skill level and stores it under index.
    /// </summary>
    void CreateSkillObject(string skillID, int index, List<Entity> targets, Vector3 position, Quaternion rotation)
    {
        var skillConfig = ConfigManager.GetSkillConfig(skillID);
        if (skillConfig == null)
        {
            return;
        }
        // A missing config has already returned, so every later step can read skillConfig.
        var objRes = AssetManager.Load(skillConfig.Prefab);
        var skillObject = (GameObject)GameObject.Instantiate(objRes);
        skillObject.SetLayerRecursively(GameLayers.WeaponLayer);
        if (skillObject == null)
        {
            return;
        }
        // An empty script name stops here, before any FXBase is attached or the object is stored.
        if (skillConfig.Script.Length == 0)
        {
            Debug.LogErrorFormat("skillScript has no FxBase {0}", skillID);
            return;
        }
        // The first existing child effect of the same skill with zero damage is destroyed before
        // the new one is attached. The guided dome passes false and all other skills pass true.
        var fx = o_actor.GetComponentsInChildren<FXBase>();
        foreach (var item in fx)
        {
            if (item.skillId == skillID && skillConfig.Damage == 0)
            {
                if (skillID == GameCSVDataTables.SKILL_GUIDED_DOME)
                {
                    item.DestroyFx(false);
                }
                else
                {
                    item.DestroyFx(true);
                }
                break;
            }
        }

        // The component type is looked up by its name string in the config.
        Type type = ReflectManager.GetTypeByName(skillConfig.Script);
        FXBase script = (FXBase)skillObject.AddComponent(type);
        if (targets != null)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                // For the self player, locked multi-target entries are pointed at the new script.
                if (o_actor.IsSelfPlayer())
                {
                    PlayerAircraft ac = o_actor as PlayerAircraft;
                    if (ac && ac.MultiTargets.ContainsKey(targets[i]))
                    {
                        ac.MultiTargets[targets[i]].fxBase = script;
                    }
                }
            }
        }
        if (GameInfo.StrafeMode && skillID == GameCSVDataTables.SKILL_METEOR)
        {
            ownerWeapons.Add(script);
        }
        Transform weaponPoint = o_actor.GetWeaponPoint(skillConfig);
        // Wing skills aim from the wingman stored under this index, so that wingman has to be
        // registered before this call; both play methods add it first.
        if (skillConfig.ID.StartsWith("SkillWing"))
        {
            weaponPoint = GetWingPlane(index).GetWeaponPoint(skillConfig);
        }
        // 计算武器挂点
        skillObject.transform.position = position == Vector3.zero ? weaponPoint.position : position;
        // Position and rotation both depend on the position test. A zero position with any
        // rotation uses the weapon point's rotation, and a non-zero position uses the given
        // rotation.
        skillObject.transform.rotation = position == Vector3.zero ? weaponPoint.rotation : rotation;
        // Stays 0 when the actor is not an Aircraft.
        int level = 0;
        Aircraft air = o_actor as Aircraft;
        if (air)
        {
            level = air.GetSkillLevel(skillID);
        }
        script.Init(o_actor, skillID, skillConfig, level, index, targets);
        // A repeated index replaces the stored object and leaves the old one in the scene.
        if (!dicSkills.ContainsKey(index))
        {
            dicSkills.Add(index, skillObject);
        }
        else
        {
            dicSkills[index] = skillObject;
        }
    }

    /// <summary>
    /// Builds a use request from the object just created, sending target IdentIDs and choosing a
    /// wingman, backward-wingman or plain item request.
    /// </summary>
    void PlayRequireSkillAnim(string skill, List<Entity> targets, WingPlane planeObj = null)
    {
        var list = new List<Int64>();
        for (int i = 0; i < targets.Count; i++)
        {
            // Null targets and targets that are not Units add no ID.
            if (targets[i] == null)
            {
                continue;
            }
            var target = targets[i] as Unit;
            if (target != null)
            {
                list.Add(target.IdentID);
            }
        }

        var a = o_actor.GetComponent<Aircraft>();
        Transform t = dicSkills[skillIndex].transform;
        Vector3 p = Vector3.zero;
        Quaternion r = Quaternion.identity;
        // Only these three skills send their real transform. The others send zero and identity, so
        // the receiver's CreateSkillObject places them at its own weapon point.
        if (skill == GameCSVDataTables.SKILL_MORPHCANON || skill == GameCSVDataTables.SKILL_GUIDED_DOME || skill == GameCSVDataTables.SKILL_STRENGTHEN)
        {
            p = t.position;
            r = t.rotation;
        }
        if (a)
        {
            if (planeObj != null && skill.StartsWith("SkillWing"))
            {
                // An FXBase target sends its owner's ID and its own skill index. No targets sends
                // 0 and -1. Otherwise the first collected unit ID is sent with -1.
                if (targets.Count > 0 && targets[0] is FXBase)
                {
                    var fx0 = targets[0] as FXBase;
                    a.RequireUseWingmanItem(fx0.owner.IdentID, fx0.skillIndex, planeObj.Index, skillIndex, p, r);
                }
                else if (targets.Count == 0)
                {
                    a.RequireUseWingmanItem(0, -1, planeObj.Index, skillIndex, p, r);
                }
                else
                {
                    a.RequireUseWingmanItem(list[0], -1, planeObj.Index, skillIndex, p, r);
                }
            }
            else if (a.IsSelfPlayer() && a.SelfSkillID == GameCSVDataTables.SKILL_SELF_DESTRUCT
                && skill == GameCSVDataTables.SKILL_MORPHCANON && CameraControl.Instance.Backward && planeObj != null)
            {
                // With no collected IDs, 0 is sent as the target.
                a.RequireUseBackwardWingman(skill, list.Count > 0 ? list[0] : 0, skillIndex, p, r, planeObj.Index);
            }
            else
            {
                a.RequireUseItem(list, skill, skillIndex, p, r);
            }
        }
    }
    #region 技能动画

    /// <summary>
    /// 移除技能对象
    /// </summary>
    /// <param name="index"></param>
    public void RemoveSkill(int index)
    {
        // Asks the effect to disappear remotely but leaves the dictionary entry; DestroyObject
        // removes it.
        if (dicSkills.ContainsKey(index))
        {
            FXBase weapon = dicSkills[index].GetComponent<FXBase>();
            if (weapon != null)
            {
                Debug.Log("I was be eliminated " + weapon.Name + " " + index);
                weapon.DisapearRemote();
            }
            else
            {
                Debug.LogWarning("skill has no FXBase " + index);
            }
        }
        else
        {
            Debug.LogWarning("can not remove skill " + index);
        }
    }

    /// <summary>
    /// 取消某技能
    /// </summary>
    /// <param name="index"></param>
    public void Escape(int index)
    {
        // Cancels one effect through BeEscapedRemote; an object without FXBase is silently
        // skipped.
        if (dicSkills.ContainsKey(index))
        {
            FXBase weapon = dicSkills[index].GetComponent<FXBase>();
            if (weapon != null)
            {
                weapon.BeEscapedRemote();
            }
        }
        else
        {
            Debug.LogWarning("can not found skill " + index);
        }
    }

    /// <summary>
    /// 取消所有的技能
    /// </summary>
    public void EscapeAll()
    {
        // Cancels every stored effect, and entries stay in the dictionary.
        foreach (var item in dicSkills)
        {
            FXBase weapon = item.Value.GetComponent<FXBase>();
            if (weapon != null)
            {
                weapon.BeEscapedRemote();
            }
        }
    }

    /// <summary>
    /// 飞机是否被某个动画影响的飞机取消了
    /// </summary>
    /// <param name="target"></param>
    public List<int> BeEscapedBy(Unit target)
    {
        // Collects the skillIndex values given to Init for each effect that reports being
        // cancelled by target.
        List<int> skillIndexs = new List<int>();
        foreach (var item in dicSkills)
        {
            if (item.Value != null)
            {
                FXBase weapon = item.Value.GetComponent<FXBase>();
                if (weapon.BeEscapedBy(target))
                {
                    skillIndexs.Add(weapon.skillIndex);
                }
            }
        }
        return skillIndexs;
    }
    /// <summary>
    /// 质能爆炸碰撞有问题，要其他第三方主动进行调用，移除对象
    /// </summary>
    /// <param name="index"></param>
    public bool DestroyObject(int index)
    {
        // Drops the wingman and skill entries for index and destroys the object; returns true only
        // when a skill was stored.
        if (dicWingPlanes.ContainsKey(index))
        {
            dicWingPlanes.Remove(index);
        }
        if (dicSkills.ContainsKey(index))
        {
            UnityEngine.Object.Destroy(dicSkills[index]);
            dicSkills.Remove(index);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 根据技能索引获取特效脚本
    /// </summary>
    /// <param name="index">技能索引</param>
    /// <returns></returns>
    public FXBase GetSkill(int index)
    {
        // Index 0 returns null without any lookup.
        if (index == 0)
        {
            return null;
        }
        GameObject skillObject;
        if (dicSkills.TryGetValue(index, out skillObject))
        {
            return skillObject.GetComponent<FXBase>();
        }
        else
        {
            Debug.LogWarning(" Can not found skill that is " + index + ". id is " + o_actor.name);
        }
        return null;
    }

    /// <summary>
    /// Uses the counter, which only local launches change, so a remote skill is never returned here
    /// unless its index matches the counter.
    /// </summary>
    public FXBase GetLastSkill()
    {
        GameObject skillObject;
        if (dicSkills.TryGetValue(skillIndex, out skillObject))
        {
            return skillObject.GetComponent<FXBase>();
        }
        return null;
    }
    /// <summary>
    /// 获取随行战机对象
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public WingPlane GetWingPlane(int index)
    {
        // Returns null when no wingman was stored for the index.
        WingPlane item;
        if (dicWingPlanes.TryGetValue(index, out item))
        {
            return item;
        }
        return null;
    }
    public void RemoveWingPlaneSkill()
    {
        // For each wingman index, sends a disappear packet and then disappears locally; the
        // entries stay.
        if (dicWingPlanes.Count > 0)
        {
            foreach (KeyValuePair<int, WingPlane> item in dicWingPlanes)
            {
                GetSkill(item.Key).SendDisappearPacket(-1, -1, string.Empty);
                GetSkill(item.Key).DisapearRemote();
            }
        }
    }
    /// <summary>
    /// 直接销毁所有么有销毁干净的特效
    /// </summary>
    public void DestroyAllFx()
    {
        // Each stored effect is destroyed, yet dicSkills keeps its keys while the wingman map is
        // cleared.
        foreach (KeyValuePair<int, GameObject> item in dicSkills)
        {
            if (item.Value != null)
            {
                FXBase skillScript = item.Value.GetComponent<FXBase>();
                skillScript.DestroyFx(true);
            }
        }
        dicWingPlanes.Clear();
    }

    public void ChangeAIController()
    {
        // Starts at 0, so keys {-3, 2, 5} give 5 and the next self or AI launch uses 6. Keys that
        // are all negative reset the counter to 0.
        int maxIndex = 0;
        foreach (var item in dicSkills)
        {
            if (item.Key > maxIndex)
            {
                maxIndex = item.Key;
            }
        }
        skillIndex = maxIndex;
    }

    #endregion
}

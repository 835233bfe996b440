/*
 * Handles battle-server notifications inside the battle room singleton: wingman skill use is
 * replayed on remote aircraft, and server-chosen aircraft are handed from network replay to local
 * AI. It also preloads skill prefabs, effect configs and UI atlases in a coroutine, and disposes
 * the client connection when the object is destroyed. Static callbacks return to the Login or Main
 * scene after disconnects or cancels. Two comparers order aircraft by race state and by score.
 */
using Protocols;
using SharpServer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 战场内房间数据，包括客户端<->战斗服务器之间的交互，以及自身数据
/// </summary>
public partial class BattleRoom : Singleton<BattleRoom>
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnNtfWingmanUseItem(NtfStartUseItem ntf)
    {
        // playerIdTo is indexed without a count check, so the notification must carry at least one
        // target id.
        Aircraft fromP, toP;
        Vector3 position;
        Quaternion rotation;

        fromP = (GetUnitByID(ntf.idfrom) as Aircraft);//技能发起者
        toP = (GetUnitByID(ntf.playerIdTo[0]) as Aircraft);//目标
        position = Utility.PostionToVector3(ntf.position.x, ntf.position.y, ntf.position.z);
        rotation = Quaternion.Euler(Utility.PostionToVector3(ntf.rotation.x, ntf.rotation.y, ntf.rotation.z));

        // Stops when the sender is not a known Aircraft, or is the local player or an AI aircraft.
        if (!fromP || fromP.IsSelfPlayer() || fromP.IsAIPlayer())
        {
            return;
        }
        if (ntf.wingmanAction == WingmanAction.Attack)
        {
            // A first item id other than -1 means the target is one of the target aircraft's skill
            // objects, looked up through its sfxManager. Otherwise the aircraft itself is the
            // target.
            if (ntf.itemIdTo.Count > 0 && ntf.itemIdTo[0] != -1)
            {
                if (toP)
                {
                    fromP.WingPlaneUseSkill(ntf.skillID, ntf.wingmanIndex, toP.sfxManager.GetSkill(ntf.itemIdTo[0]), ntf.skillIndex, position, rotation);
                }
            }
            else
            {
                // toP is passed unchecked here, so a missing target aircraft reaches
                // WingPlaneUseSkill as null.
                fromP.WingPlaneUseSkill(ntf.skillID, ntf.wingmanIndex, toP, ntf.skillIndex, position, rotation);
            }
        }
        else
        {
            // Other actions besides Attack and Return are ignored. Return only ends the skill when
            // both the target aircraft and a valid item id are present.
            if (ntf.wingmanAction == WingmanAction.Return)
            {
                if (toP && ntf.itemIdTo.Count > 0 && ntf.itemIdTo[0] != -1)
                {
                    fromP.WingPlaneUseSkillEnd(ntf.wingmanIndex, toP.sfxManager.GetSkill(ntf.itemIdTo[0]));
                }
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnNtfChangeAIControl(NtfChangeAIControl ntf)
    {
        Unit unit;
        AircraftControl dummyAircraft;
        DummyAircraft dummy;
        foreach (long ID in ntf.AIAirplaneID)
        {
            unit = GetUnitByID(ID);
            if (unit)
            {
                dummyAircraft = unit as AircraftControl;
                if (dummyAircraft)
                {
                    #region UpdateAIControl
                    // Only aircraft that still carry a DummyAircraft component are converted.
                    // Removing it at the end means a later notification naming the same aircraft
                    // skips it.
                    dummy = dummyAircraft.GetComponent<DummyAircraft>();
                    if (dummy)
                    {
                        AircraftAI ai = dummyAircraft.gameObject.AddComponent<AircraftAI>();
                        FollowPath followPath = dummyAircraft.gameObject.AddComponent<FollowPath>();
                        // The new FollowPath starts from the aircraft's current RacePath NextNode,
                        // so the AI carries on from where the aircraft already is on the path.
                        followPath.Init(dummyAircraft.RacePath.PathNodes, dummyAircraft.RacePath.NextNode, dummyAircraft.RacePath.ItemsOfPathNodes, false);
                        dummyAircraft.SetPlayerTypePVP();
                        dummyAircraft.sfxManager.ChangeAIController();
                        Destroy(dummy);
                    }
                    #endregion
                }
            }
        }
    }

    /// <summary>
    /// Nested event types give each UnityEvent a fixed payload: a state and a number for the
    /// countdown, and one protocol message for the other events.
    /// </summary>
    public class CountDownEvent : UnityEvent<BattleState, int> { }

    public class SingleGameEndEvent : UnityEvent<AckSingleGameEnd> { }

    public class BattleEndEvent : UnityEvent<NtfBattleEnd> { }

    public class LoadBattleSceneEvent : UnityEvent<NtfLoadReady> { }

    public class BattleStartEvent : UnityEvent { }

    public class NewMedalEvent : UnityEvent<NtfNewMedal> { }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void OnDestroy()
    {
        // m_client is only disposed if it was created.
        if (m_client != null)
        {
            m_client.Dispose();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator PreloadResource()
    {
        string[] skillids = ConfigManager.GetSkillIds();
        foreach (string id in skillids)
        {
            SkillConfig skillConfig = ConfigManager.GetSkillConfig(id);

            // Skills with no prefab, or whose ID starts with "3", are skipped.
            if (string.IsNullOrEmpty(skillConfig.Prefab))
            {
                continue;
            }

            if (skillConfig.ID.StartsWith("3"))
            {
                continue;
            }

            UnityEngineExt.AssetRequest assetRequest = UnityEngineExt.AssetManager.LoadAsync(skillConfig.Prefab);
            // The coroutine yields after each request before it issues the next load.
            yield return assetRequest;
        }

        string[] effects = new string[]
        {
            "Effect1",
            "Effect2",
            "Effect3",
            "Effect4",
            "Effect5",
            "Effect6",
            "Effect7",
            "Effect8",
            "Effect9",
        };
        foreach (string name in effects)
        {
            UnityEngineExt.AssetRequest assetRequest = UnityEngineExt.AssetManager.LoadAsync("Configs/" + name);
            yield return assetRequest;
        }

        string[] atlas = new string[]
        {
            "Grey",
            "Warship",
        };
        foreach (string name in atlas)
        {
            string path = "UI/Atlas/" + name;
            // Atlases are fetched directly with no yield, so they all load in the coroutine's last
            // step.
            UnityEngineExt.AtlasManager.GetAtlas(path);
        }
    }

    static void OnRelogin()
    {
        SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
    }

    static void OnReloginCenter()
    {
        SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
    }

    static void OnBattleDisconnectedConfirmed()
    {
        // The flags are set before LoadScene so they are already in place when the Main scene
        // starts.
        GlobalData.isLostConnectinBattle = true;
        GlobalData.windowType = WindowType.MainPanel;
        SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Main);
    }

    static void OnReloginCancelBattle()
    {
        SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
    }

    static void OnReloginCancelMatch()
    {
        SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
    }

    static void OnCancelMatch()
    {
        // This sets the same flags as OnBattleDisconnectedConfirmed before returning to the Main scene.
        GlobalData.isLostConnectinBattle = true;
        GlobalData.windowType = WindowType.MainPanel;
        SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Main);
    }

    static void OnCancelBattle()
    {
        SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
    }

    /// <summary>
    /// 1、未击落的立于击落的前面
    /// 2、未击落的按距离终点的距离排序
    /// 3、已击落的按击落时剩余距离终点的距离排序
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    static int CompareStateRank(object a, object b)
    {
        // Both arguments must be Aircraft. If one is not, the as cast gives null and the first
        // member access throws.
        var left = a as Aircraft;
        var right = b as Aircraft;

        // The resulting order is: aircraft in other states by ascending Rank, then those below
        // Confrontation or in Knockout, then Disconnected aircraft last.
        if (left.State == BattleState.Disconnected)
        {
            if (right.State != BattleState.Disconnected)
            {
                return 1;
            }

            if (left == right)
                return 0;

            return 0;
        }
        if ((int)left.State < (int)BattleState.Confrontation || left.State == BattleState.Knockout)
        {
            if (right.State == BattleState.Disconnected)
            {
                return -1;
            }

            if ((int)right.State < (int)BattleState.Confrontation || right.State == BattleState.Knockout)
            {
                //相对排名，左边离终点的位置相对于右边来说谁更远（因为击落了所以剩余的分数也是固定的，所以只看前进的距离大小即可）
                return right.Distance.CompareTo(left.Distance);
            }
            return 1;
        }
        if (right.State == BattleState.Disconnected)
        {
            return -1;
        }
        if ((int)right.State < (int)BattleState.Confrontation)
        {
            return -1;
        }
        if (right.State == BattleState.Knockout)
        {
            return -1;
        }
        // Only aircraft in neither group reach this point, and a lower Rank sorts first.
        var leftRank = left.Rank;
        return leftRank.CompareTo(right.Rank);
    }

    /// <summary>
    /// 左边分数更高就给负数排在前面，右边分数更高就给正数排在后面，杀敌数一样才根据 死亡数->位置排序
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    static int CompareScore(object a, object b)
    {
        var left = a as Aircraft;
        var right = b as Aircraft;

        // More kills sorts first. For example, left 5 and right 3 gives -(2) = -2, so left is
        // placed ahead.
        if (left.Kills != right.Kills)
            return -(left.Kills - right.Kills);

        // Fewer deaths sorts first.
        if (left.Deaths != right.Deaths)
            return left.Deaths - right.Deaths;

        // The last tie-break puts the higher Index first. For example, 2 against 4 gives -(-2) =
        // 2, so left is placed after right.
        return -(left.Index - right.Index);
    }
}

/*
 * Handles the battle session's network notices (knockout, battle end, leave, reconnect) and the
 * room's start, reset, ranking and unit lookup. Notices find their unit through GetUnitByID, which
 * searches the keeper and m_aircrafts. m_disconnectedPlayerIDList and m_leaveList record who left,
 * and the reconnect notice takes players off them again. StartGame stores m_game_begin_time, and
 * the end notice must match it. Clear and a local leave both reset that time to 0. RaceRank and
 * ArenaRank sort m_aircrafts in place and then write each aircraft's index into Rank.
 */
using Configs;
using Protocols;
using SharpServer;
using System;
using System.Collections;
using System.Collections.Generic;
using Umeng;
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// 战斗房间类，管理方法和数据
/// </summary>
public partial class BattleRoom : Singleton<BattleRoom>
{
    /// <summary>
    /// Polls once per frame and ends on the first frame the condition fails, at once if the target
    /// has already passed; count defaults to 5.
    /// </summary>
    IEnumerator Timer(long baseTime, int count = 5)
    {
        // The comparison is against the server clock plus count, in whatever units that clock
        // uses.
        while (Singleton<PlayerManager>.Instance.ServerTime < baseTime + count)
            yield return null;
    }

    void OnKnockOutInfo(NtfKnockOutInfo data)
    {
        int time_knockoutfly;

        // A zero next_out_time means no restart is scheduled; any other value schedules Knockout
        // after a delay in whole seconds.
        if (data.next_out_time != 0)
        {
            time_knockoutfly = 0;

            // PVP measures the delay against server time and other modes against the local
            // timestamp; both are treated as milliseconds, so an out time 3600 ahead gives
            // Round(3.6) = 4 seconds.
            if (GameInfo.gameType == GameType.PVP)
                time_knockoutfly = (int)Math.Round((data.next_out_time - Singleton<PlayerManager>.Instance.ServerTime) / 1000f, 0);
            else
                time_knockoutfly = (int)Math.Round((data.next_out_time - Utility.Timestamp) / 1000f, 0);

            StartCoroutine(Knockout(time_knockoutfly));
        }

        for (int i = 0; i < m_aircrafts.Count; i++)
        {
            if (m_aircrafts[i].IdentID != data.id)
                continue;

            // With a restart scheduled the aircraft gets DoFinish(false, rank); without one,
            // DoFinish(true, rank) is called only for rank 0, and other ranks skip DoFinish but
            // still get the rank and Knockout state.
            if (data.next_out_time != 0)
            {
                m_aircrafts[i].DoFinish(false, data.rank);
            }
            else if (data.rank == 0)
            {
                m_aircrafts[i].DoFinish(true, data.rank);
            }

            m_aircrafts[i].Rank = data.rank;
            m_aircrafts[i].State = BattleState.Knockout;
            m_aircrafts[i].OverloadFactor = 0.6f;

            break;
        }

        // Fires even when no aircraft matched the id, and it needs Aircraft.Self to be set.
        Aircraft.Self.onRankChanged.Invoke();

        // Every knocked-out unit except the local player is hidden through SetDisconnected.
        if (data.id != Singleton<PlayerManager>.Instance.PlayerID)
            SetDisconnected(data.id);
    }

    IEnumerator Knockout(int timer)
    {
        yield return new WaitForSeconds(timer);

        // Clear may have removed the local aircraft during the wait, so the restart happens only
        // if it still exists.
        if (Aircraft.Self)
            Aircraft.Self.StartFly();
    }

    /// <summary>
    /// 战斗结束
    /// </summary>
    /// <param name="ntf"></param>
    void OnNtfBattleEnd(NtfBattleEnd ntf)
    {
        Debug.Log("战斗结束通知");

        // Notices from an earlier match carry a different launch time and are dropped; after
        // leaving, m_game_begin_time is 0, so any end notice is ignored.
        if (m_game_begin_time != ntf.launch_time)
            return;

        // The flag is set before results are applied, even if some result ids match no unit.
        m_battleDataUploaded = true;

        for (var i = 0; i < ntf.result.Count; i++)
        {
            var result = ntf.result[i];
            // Results whose id is the keeper or unknown give null here and are skipped.
            Aircraft a = GetUnitByID(result.id) as Aircraft;
            if (a)
                a.SetResult(result);
        }

        // Re-sorts with the final results so the panel and rank readers see the finishing order.
        RaceRank();

        //显示战斗结束面板
        StartCoroutine(ShowBattleOverPanel(() =>
        {
            // The end notice is queued only once the panel coroutine invokes this callback.
            QueueForSequence.Enqueue(ntf);
        }));

        Singleton<Statistics>.Instance.OnGameEnd();

        // Only the local player's award counts; gold is reported only when positive, and the loop
        // stops at the first match.
        foreach (var plr in ntf.award)
        {
            if (plr.id != Singleton<PlayerManager>.Instance.PlayerID)
                continue;

            if (plr.gold > 0)
                GameAnalytics.Bonus(plr.gold, GA.BonusSource.每日任务);

            break;
        }
    }

    void OnLeaveBattle(NtfLeaveBattle data)
    {
        m_disconnectedPlayerIDList.Add(data.player_id);

        Unit unit = GetUnitByID(data.player_id);

        //如果是自己掉线
        if (data.player_id == Singleton<PlayerManager>.Instance.PlayerID)
        {
            // Zeroing the begin time makes OnNtfBattleEnd drop any later end notice for this
            // match.
            m_game_begin_time = 0;
        }

        if (unit != null)
            Debug.LogWarning(GetUnitByID(data.player_id).Name + "断开了链接");

        // Aircraft already at Finish or beyond in the BattleState order are hidden at once; all
        // others wait in m_leaveList.
        if (unit != null && unit is Aircraft && (unit as Aircraft).State >= BattleState.Finish)
        {
            SetDisconnected(data.player_id);
            return;
        }

        m_leaveList.Add(data.player_id);
    }

    /// <summary>
    /// 设置玩家掉线（隐藏飞机）
    /// </summary>
    /// <param name="aircraftID"></param>
    private void SetDisconnected(long aircraftID)
    {
        Unit unit = GetUnitByID(aircraftID);

        if (unit == null)
            return;

        // Reads the Aircraft component from the unit's GameObject, so the unit must be a Component
        // carrying one.
        Aircraft aircraft = (unit as Component).gameObject.GetComponent<Aircraft>();

        // The state and effects are changed before the object is deactivated.
        aircraft.State = BattleState.Disconnected;
        aircraft.Shadow.SetActive(false);
        aircraft.sfxManager.DestroyAllFx();
        (aircraft as Component).gameObject.SetActive(false);
    }

    void OnReconnectBattle(NtfReconnectBattle ntf)
    {
        long player_id = ntf.player_id;

        if (m_disconnectedPlayerIDList.Contains(player_id))
        {
            m_disconnectedPlayerIDList.Remove(player_id);
        }

        Unit unit = GetUnitByID(player_id);
        if (unit == null)
        {
            //玩家还没有进入战局
            Debug.LogError("id:" + player_id + "的玩家还没有进入战局");
            return;
        }

        Debug.LogWarning(unit.Name + "重连成功");

        //如果id是自己，说明是重连!
        if (unit != Aircraft.Self)
        {
            // Another player who returns goes back to Fly, and its shadow and model are shown
            // again.
            var aircraft = (unit as Component).gameObject.GetComponent<Aircraft>();

            aircraft.State = BattleState.Fly;

            aircraft.Shadow.SetActive(true);

            //打开飞机模型，显示他
            (aircraft as Component).gameObject.SetActive(true);
        }
        else if (Aircraft.Self.State == BattleState.WaitConnect)
        {
            // When the local aircraft is waiting to reconnect and the server sends a begin time, a
            // built NtfBattleStart replays the start.
            if (ntf.battleBeginTime != 0)
            {
                NtfBattleStart data = new NtfBattleStart();

                data.launch_time = ntf.battleBeginTime;
                data.keeper_id = ntf.keeper_id;

                Ack_BattleStart(data);
            }
            else if (SingletonTemplate<MySceneManager>.Instance.m_BattleProgress == 1f)
            {
                // With no begin time yet, a fully loaded scene (progress 1) reports the local load
                // again with the round distance.
                RequireLoad(Singleton<PlayerManager>.Instance.PlayerID, 1f, SingletonTemplate<MySceneManager>.Instance.roundDistance);
            }
        }

        // Returning players leave m_leaveList so they are no longer treated as gone.
        if (m_leaveList.Contains(player_id))
        {
            //该玩家回来了，数据复位
            m_leaveList.Remove(player_id);
        }
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    /// <param name="beginTime"></param>
    /// <param name="keeperId"></param>
    public void StartGame(long beginTime, long keeperId)
    {
        // OnNtfBattleEnd accepts only notices whose launch_time equals this value.
        m_game_begin_time = beginTime;

        //飞行背景音乐
        GameMain.PlayBackgroundMusic(SingletonTemplate<MySceneManager>.Instance.currentMapConfig.BGMid, true);
        GameMain.SetBackgroundMusicVolume(0.5f);

        m_Keeper.Init(StringManager.GetString("7301"), keeperId);

        this.KeeperId = keeperId;

        // Every aircraft is prepared before the synced countdown coroutine begins.
        for (int i = 0; i < m_aircrafts.Count; i++)
        {
            m_aircrafts[i].PreStart();
        }

        StartCoroutine(CountDown4NetSync(beginTime));
    }

    /// <summary>
    /// 清空房间
    /// </summary>
    public void Clear()
    {
        isFirstPlayerFinished = false;

        m_control = null;

        m_disconnectedPlayerIDList.Clear();

        //清除玩家列表
        m_aircraftsUnsorted.Clear();
        m_aircrafts.Clear();
        // Self is reset together with the lists so no stale aircraft stays reachable.
        Aircraft.SetSelf(null);

        SingletonTemplate<PVEGameModeManager>.Inst().OnDisable();

        m_turrets.Clear();

        m_Keeper = null;

        m_leaveList.Clear();

        m_zoomFactor = 1f;

        m_unscaledTimeElapsed = 0f;

        m_animationProgress = 0f;
        // A begin time of 0 makes any late end notice from the old match ignored.
        m_game_begin_time = 0;

        Singleton<NpcManager>.Instance.Clear();

        Entity.DestroyAll();

        // Stops Knockout, panel and countdown coroutines that are still pending from the old
        // match.
        StopAllCoroutines();

        //关闭连接
        if (m_peer != null && SingletonTemplate<MySceneManager>.Instance.m_currentSceneType != SceneType.Battle)
        {
            // The connection is closed only when the current scene is not a battle scene.
            m_peer.Close(true);
        }
    }

    /// <summary>
    /// 各个飞机的排名
    /// </summary>
    public void RaceRank()
    {
        // Orders by lower BattleState value first, then shorter TotleTime, then greater Distance;
        // with equal states, times 50 and 60 put the 50 first.
        m_aircrafts.Sort((Aircraft a1, Aircraft a2) =>
        {
            if ((int)a1.State < (int)a2.State)
                return -1;
            else if ((int)a1.State > (int)a2.State)
                return 1;
            else
            {
                if (a1.TotleTime < a2.TotleTime)
                    return -1;
                else if (a1.TotleTime > a2.TotleTime)
                    return 1;
                else
                {
                    if (a1.Distance > a2.Distance)
                        return -1;
                    else if (a1.Distance < a2.Distance)
                        return 1;
                    else
                    {
                        return 0;
                    }
                }
            }
        });

        // Rank is the zero-based position in the sorted list.
        for (var i = 0; i < m_aircrafts.Count; i++)
            m_aircrafts[i].Rank = i;

        //比竞速游戏
        if (GameInfo.gameType != GameType.PVP || m_aircrafts.Count <= 1)
            return;

        // Speed factors are adjusted only in PVP with at least two aircraft.
        AutoSpeedFactor();
    }

    /// <summary>
    /// 竞技模式的飞机排序
    /// </summary>
    public void ArenaRank()
    {
        // Does nothing when the list is empty or when the current leader's state is already past
        // Planed.
        if (m_aircrafts.Count <= 0 || m_aircrafts[0].State > BattleState.Planed)
            return;

        m_aircrafts.Sort((x, y) =>
        {
            // false sorts before true, so aircraft that have not been intercepted rank ahead.
            if (x.HasBeenIntercepted != y.HasBeenIntercepted)
                return x.HasBeenIntercepted.CompareTo(y.HasBeenIntercepted);

            if (x.State != y.State)
                return (int)x.State < (int)y.State ? -1 : 1;

            // Score is (Distance + Achievement) × 1000 cut to an int, so 12.3456 + 0.5 gives
            // 12845, and gaps under 0.001 can tie; a higher score ranks first, and shorter
            // TotleTime breaks ties.
            var xScore = (int)((x.Distance + x.Achievement) * 1000);
            var yScore = (int)((y.Distance + y.Achievement) * 1000);

            if (xScore > yScore)
                return -1;

            if (xScore < yScore)
                return 1;

            if (x.TotleTime < y.TotleTime)
                return -1;

            if (x.TotleTime > y.TotleTime)
                return 1;

            return 0;
        });

        for (var i = 0; i < m_aircrafts.Count; i++)
            m_aircrafts[i].Rank = i;
    }

    /// <summary>
    /// 得到单位
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Unit GetUnitByID(long id)
    {
        // The keeper is checked first, so an aircraft sharing its id is never returned; otherwise
        // the first matching aircraft, or null.
        if (m_Keeper != null && (id == m_Keeper.IdentID))
            return m_Keeper;

        for (var i = 0; i < m_aircrafts.Count; i++)
        {
            if (m_aircrafts[i].IdentID == id)
            {
                return m_aircrafts[i];
            }
        }

        return null;
    }

    void onPickItem(NtfPickItem data)
    {   
        var idInvoke = data.idfrom;

        // Ids that match no aircraft, including the keeper's, are ignored.
        Aircraft aircraft = GetUnitByID(idInvoke) as Aircraft;
        if (aircraft == null)
            return;

        Debug.LogFormat("Test:Id {0}, itemId {1}", aircraft.name, data.item_id);

        // Refresh time and slot index go through unchanged, so the power-up manager can apply the
        // pickup.
        MySceneManager.PowerUpManager.EatNet(aircraft, data.item_id, data.refreshtime, data.index);
    }

    public IEnumerator WaitSelfFinished(UnityAction dataAction)
    {
        // Waits while the local aircraft is missing or its state is above CurrentState, then waits
        // for Finish before running the action, which may be null.
        while (!Aircraft.Self || CurrentState < Aircraft.Self.State)
            yield return null;

        while (Aircraft.Self.State < BattleState.Finish)
            yield return null;

        dataAction?.Invoke();
    }
}

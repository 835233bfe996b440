/*
 * Coroutines that pace battle phases by server time: the pre-start countdown that launches
 * aircraft and eases music volume, the knockout round countdown, the finish countdown, a plain
 * seconds timer and the delayed battle-over panel. Each countdown waits frame by frame until
 * PlayerManager's ServerTime reaches a target minus count seconds, then raises onCountDown with
 * the phase and the remaining count. Because the inner wait does not yield once its time has
 * passed, a late coroutine fires all overdue ticks in the same frame. They share m_aircrafts,
 * m_leaveList, onCountDown and m_finishShowTime.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Umeng;
using Protocols;
using Facebook.Unity;
using Configs;

public partial class BattleRoom : Singleton<BattleRoom>
{
    /// <summary>
    /// 开局倒计时，倒数结束后战机起飞并调整背景音乐音量
    /// </summary>
    /// <param name="beginTime">开战时间</param>
    /// <returns></returns>
    IEnumerator CountDown4NetSync(long beginTime)
    {
        long startTime = beginTime;
        int countDown = (int)GlobalVar.StartCountDownSeconds;
        // Milliseconds from now until one second after start; it is the divisor of the volume ramp
        // below. Started 5000 ms early, it is 6000.
        long fadeTime = startTime + 1000 - Singleton<PlayerManager>.Instance.ServerTime;

        while (countDown >= 0)
        {
            // Tick n fires at startTime - n*1000, so with 3 the ticks land at -3000, -2000, -1000
            // and 0 ms.
            while (Singleton<PlayerManager>.Instance.ServerTime < startTime - countDown * 1000)
            {
                yield return new WaitForEndOfFrame();
            }
            onCountDown.Invoke(BattleState.PreStart, countDown);
            // Only counts 3 to 0 play a sound; higher counts tick silently.
            if (countDown == 3)
            {
                GameMain.PlaySound(GlobalVar.AudioId.CountDown3, false);
            }
            else if (countDown == 2)
            {
                GameMain.PlaySound(GlobalVar.AudioId.CountDown2, false);
            }
            else if (countDown == 1)
            {
                GameMain.PlaySound(GlobalVar.AudioId.CountDown1, false);
            }
            else if (countDown == 0)
            {
                GameMain.PlaySound(GlobalVar.AudioId.CountDown0, false);
            }

            // Players who left before the launch are hidden rather than launched; their aircraft
            // stay in m_aircrafts, so the loop index needs no adjusting.
            if (countDown == 0)
            {
                for (int i = 0; i < m_aircrafts.Count; i++)
                {
                    if (m_leaveList.Contains(m_aircrafts[i].IdentID))
                    {
                        SetDisconnected(m_aircrafts[i].IdentID);
                        continue;
                    }
                    m_aircrafts[i].StartFly();
                }
            }
            countDown--;
        }

        // With fadeTime 6000, reaching this loop at startTime gives t = 1500/6000 = 0.25 and
        // volume 0.875, which climbs to 1 as t nears 0; Mathf.Lerp clamps t to 0..1.
        while (Singleton<PlayerManager>.Instance.ServerTime < startTime + 1500)
        {
            GameMain.SetBackgroundMusicVolume(Mathf.Lerp(1f, 0.5f, (float)(startTime + 1500 - Singleton<PlayerManager>.Instance.ServerTime) / (float)fadeTime));
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// 淘汰赛回合倒计时
    /// </summary>
    /// <param name="basetime">回合开始时间</param>
    /// <param name="isfirst">是否第一回合</param>
    /// <returns></returns>
    public IEnumerator KnockoutCountDown(long basetime, bool isfirst)
    {
        int count = 10;
        long endTime = basetime + GlobalVar.Const.KnockoutRoundTime;
        if (isfirst)
        {
            // The first round also spans the start wait and prewarm before its round time runs
            // out.
            endTime += GlobalVar.Const.StartWaitTime + GlobalVar.Const.KnockoutPrewarmTime;
        }
        // Ticks run from 10 down to 1 at endTime-10000 through endTime-1000; there is no tick at
        // zero.
        while (count > 0)
        {
            while (Singleton<PlayerManager>.Instance.ServerTime < endTime - count * 1000)
            {
                yield return new WaitForEndOfFrame();
            }
            onCountDown.Invoke(BattleState.Fly, count);
            count--;
        }
    }

    public IEnumerator GameFinish(long baseTime, int count)
    {
        // With count 3, ticks 3, 2, 1, 0 fire at baseTime, +1000, +2000 and +3000.
        long endTime = baseTime + count * 1000;
        while (count >= 0)
        {
            while (Singleton<PlayerManager>.Instance.ServerTime < endTime - count * 1000)
            {
                yield return new WaitForEndOfFrame();
            }
            // Aircraft are finished before the zero tick is raised.
            if (count == 0)
            {
                for (int i = 0; i < m_aircrafts.Count; i++)
                {
                    // Aircraft already at Finish or later and net players are skipped, so only
                    // local aircraft still flying are finished.
                    if (m_aircrafts[i].State >= BattleState.Finish)
                    {
                        continue;
                    }
                    if (m_aircrafts[i].IsNetPlayer())
                    {
                        continue;
                    }
                    m_aircrafts[i].Finish(false);
                }
            }
            onCountDown.Invoke(BattleState.Finish, count);
            count--;
        }
    }

    /// <summary>
    /// 按秒倒数计时
    /// </summary>
    /// <param name="timer">秒数</param>
    /// <returns></returns>
    public IEnumerator CountDownTimer(int timer)
    {
        // Only delays by timer seconds of scaled game time; zero or less returns at once.
        while (timer > 0)
        {
            timer--;
            yield return new WaitForSeconds(1f);
        }
    }

    public IEnumerator ShowBattleOverPanel(UnityAction dataAction = null)
    {
        // The panel waits for the local aircraft to finish.
        yield return WaitSelfFinished(null);
        // Remaining finish-animation time: with 2 s animation, m_finishShowTime 10 and Time.time
        // 11, it waits 1 s.
        float tmp = GlobalVar.FinishAnimationSeconds + m_finishShowTime - Time.time;
        if (tmp > 0)
        {
            yield return new WaitForSeconds(tmp);
        }
        UIManager.ShowUI(UIInfo.BattleOverPanel, true);
        // Runs after the panel is shown; a null action is skipped.
        dataAction?.Invoke();
    }
}

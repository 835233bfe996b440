/*
 * Runs the end-of-battle panel: picks which result view to show, lights the earned stars one after
 * another with tweens and sounds, animates the PVP daily fight-count progress, and maps button
 * clicks to scene loads or panel hides. The starsShown flag is shared state: the star coroutines
 * set it and PlayFightCountProgress waits on it before animating. The restart request loads the
 * battle scene only when the server acknowledges success.
 */
using Configs;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Google.Protobuf.Collections;

public partial class BattleOverPanel : UIControllerBase
{
    private void RefreshUI()
    {
        // Normal games with hasStars set hide starsGroup before LevelAward; non-normal games
        // always hide it.
        if (GameInfo.gameType == GameType.Normal)
        {
            if (hasStars)
            {
                starsGroup.gameObject.SetActive(false);
                LevelAward();
            }
            else
            {
                ShowBattleOver();
            }
        }
        else
        {
            starsGroup.gameObject.SetActive(false);
            ShowBattleResult();
        }
    }

    /// <summary>
    /// 胜利按钮的方法
    /// </summary>
    private static void WinBtn_onClick()
    {
        // Each of the three win handlers sets isWin before loading the main scene, so the flag is
        // in place before the scene load starts.
        GlobalData.instance.isWin = true;
        MySceneManager.Inst().LoadScene(SceneType.Main);
    }

    private static void WinCloseBtn_onClick()
    {
        GlobalData.instance.isWin = true;
        MySceneManager.Inst().LoadScene(SceneType.Main);
    }

    private static void WinHomeBtn_onClick()
    {
        GlobalData.instance.isWin = true;
        MySceneManager.Inst().LoadScene(SceneType.Main);
    }

    /// <summary>
    /// After a one-second wait, starts one HighStarLit per star, 0.5 s apart: three stars start at
    /// 0, 0.5 and 1.0 s. Only the last star gets both flags set, so it plays the high sound and
    /// sets starsShown. An empty list sets starsShown directly, because otherwise the progress
    /// coroutine would wait forever.
    /// </summary>
    IEnumerator PlayDataMagicCorutia(List<Transform> brightStarList)
    {
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < brightStarList.Count; i++)
        {
            StartCoroutine(HighStarLit(brightStarList[i], i * 0.5f, i == brightStarList.Count - 1, i == brightStarList.Count - 1));
        }

        if (brightStarList.Count == 0)
        {
            starsShown = true;
        }
    }

    IEnumerator HighStarLit(Transform star, float time, bool islast, bool isfinal)
    {
        float delay = time;
        yield return new WaitForSeconds(delay);
        // A zero-duration DOScale snaps the star to double size before it is shown, so it appears
        // enlarged and shrinks to normal over 0.1 s.
        star.DOScale(2, 0);
        star.gameObject.SetActive(true);
        star.DOLocalMoveY(0, 0.1f).SetEase(Ease.Linear);
        star.DOScale(1, 0.1f).SetEase(Ease.InCubic);

        if (isfinal)
        {
            GameMain.PlaySound(GlobalVar.AudioId.StarHigh, false);
        }
        else
            GameMain.PlaySound(GlobalVar.AudioId.StarLow, false);

        if (islast)
        {
            starsShown = true;
        }
    }

    /// <summary>
    /// PVP相关的UI逻辑
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayFightCountProgress(Transform MyPanel_pvp)
    {
        Text gold = MyPanel_pvp.Find("gold_ui/val_bg/Text").GetComponent<Text>();
        Text des = MyPanel_pvp.Find("tit_bg/Text").GetComponent<Text>();
        Slider slider = MyPanel_pvp.Find("win_rate").GetComponent<Slider>();
        Image Rate_img = MyPanel_pvp.Find("win_rate/Fill Area/Fill").GetComponent<Image>();
        ColorTune colorTune = Rate_img.GetComponent<ColorTune>();
        CanvasGroup group = MyPanel_pvp.Find("pvp_award_max").GetComponent<CanvasGroup>();
        gold.text = ConfigManager.GetBattleAwardConfig(GameInfo.ConfigID).Gold.ToString();
        // This is the count before this battle. With fightsOfTaday 5 and score 1 it is 4, and with
        // a limit of 10 the slider starts at 0.4 and the label reads "4/10".
        int todayfightcount = battleAward.fightsOfTaday - battleAward.score;
        int neddcount = (int)ConfigManager.GetConstConfig().FightsOfTodayAward;//今日挑战次数上限
        slider.value = (float)todayfightcount / (float)neddcount;
        des.text = StringManager.GetString("day_count");
        Text text = slider.transform.Find("ball/Text").GetComponent<Text>();//今日胜利次数
        text.text = todayfightcount + "/" + neddcount;

        // Polls once per frame until the star sequence sets starsShown, so the count and slider
        // animate only after the stars finish lighting.
        while (!starsShown)
        {
            yield return 0;
        }

        // The lambdas capture showCount, so the integer tween counts from the pre-battle value up
        // to fightsOfTaday over 0.5 s, and OnUpdate rewrites the label each frame.
        int showCount = battleAward.fightsOfTaday - battleAward.score;
        DOTween.To(() => showCount, x => showCount = x, battleAward.fightsOfTaday, 0.5f)
            .OnUpdate(() => text.text = showCount + "/" + neddcount);
        slider.DOValue((float)battleAward.fightsOfTaday / (float)neddcount, 0.5f, false)
            .OnComplete(() =>
            {
                // Writes the final count exactly, since the last OnUpdate of the parallel count
                // tween may not have shown it.
                text.text = battleAward.fightsOfTaday + "/" + neddcount;
                // Reaching the daily limit plays the glow pulse and coin sound, then fades out the
                // max-award group; otherwise ShowNextView runs at once.
                if (battleAward.fightsOfTaday >= neddcount)
                {
                    // Yoyo with 2 loops takes brightness up to 1.5 and back, 1 s in all, and only
                    // then does the follow-up run.
                    DOTween.To(() => colorTune.Brightness, x => colorTune.Brightness = x, 1.5f, 0.5f)
                        .SetLoops(2, LoopType.Yoyo)
                        .SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            // The fade starts after a 0.5 s delay, but ShowNextView is called at
                            // once and does not wait for it.
                            group.DOFade(0, 1).SetDelay(0.5f);
                            ShowNextView();
                        });
                    // Runs alongside the brightness pulse: it scales up to 1.1 and back over the
                    // same 1 s.
                    Rate_img.transform.DOScale(1.1f, 0.5f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.Linear);
                    GameMain.PlaySound(GlobalVar.AudioId.Coin, false);
                }
                else
                    ShowNextView();
            });
    }

    /// <summary>
    /// 失败按钮的方法
    /// </summary>
    private void DefeatBtn_onClick()
    {
        levelUpPanel.gameObject.SetActive(false);
    }

    private void DefeatCloseBtn_onClick()
    {
        levelUpPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// 重刷按钮的方法
    /// </summary>
    private void RetryBtn_onClick()
    {
        countDownLabel.gameObject.SetActive(false);
    }

    private static void RestartStageBtn_onClick()
    {
        // The request carries the current campaign's ID, so the same stage is started again.
        ReqSingleGameStart req = new ReqSingleGameStart();
        req.campaign_id = MySceneManager.Instance.m_campaignConfig.ID;

        PlayerManager.Instance.RequestAndReceiveMessage<ReqSingleGameStart, AckSingleGameStart>(req, (ack) =>
        {
            // Any error code other than Success leaves the player on the current scene without a
            // message.
            if (ack.error_code == BattleError.Success)
                MySceneManager.Instance.LoadScene(SceneType.Battle);
        }, 5);

    }
}

/*
 * Runs the end-of-battle result panel. A level-up view fades in and widens a bar with tweens. Two
 * entry points, one for a battle-end notification and one for a single-game-end acknowledgement,
 * each pass their message through RefreshData and then call display hooks for the award's prizes,
 * gold, medals and, for battles, score. Each path then starts TwinkleReward. Helpers format a
 * time, destroy spawned prize items and reveal an award after a delay.
 */
using System.Collections;
using Google.Protobuf.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Protocols;
 
public partial class BattleOverPanel : UIControllerBase
{   
    void ShowBattleOver()
    {
        GameMain.PlaySound(ConfigManager.GetSoundConfig().LevelUp, false);

        CanvasGroup awardTip = levelUpPanel.Find("GroupRight").GetComponent<CanvasGroup>();

        CanvasGroup content = levelUpPanel.Find("ImageCenter").GetComponent<CanvasGroup>();

        Text lbLevel = levelUpPanel.Find("ImageIcon/LabelLevel").GetComponent<Text>();
        lbLevel.text = string.Format(StringManager.GetString("huodedengji"), Singleton<PlayerManager>.Instance.PlayerInfo.level.ToString());

        // The level key joins the Primaval mode name with the player's LastLevel.
        LevelConfig lastCfg = ConfigManager.GetLevelConfig(ProtoEnum.AdventMode.Primaval.ToString() + Singleton<PlayerManager>.Instance.LastLevel);
        RandItemConfig randCfg = null;

        // The "bitems" check must come first, because any award ending in "bitems" also ends in
        // "items". If the award matches neither suffix, both objects keep their current active
        // state.
        if (lastCfg.Award.EndsWith("bitems"))
        {
            levelUpPanel.Find("GroupLeft/LabelPre").gameObject.SetActive(true);
            levelUpPanel.Find("ImageIconPre").gameObject.SetActive(false);
        }
        else if (lastCfg.Award.EndsWith("items"))
        {
            levelUpPanel.Find("GroupLeft/LabelPre").gameObject.SetActive(false);
            levelUpPanel.Find("ImageIconPre").gameObject.SetActive(true);
        }

        randCfg = ConfigManager.GetRandItemConfig(lastCfg.Award);

        Text aw = levelUpPanel.Find("GroupAward/LabelAward").GetComponent<Text>();

        aw.text = randCfg.Name;

        RectTransform rect = levelUpPanel.Find("ScrowViewRight/ScrollElement/Group/Viewport/Content").GetComponent<RectTransform>();

        levelUpPanel.gameObject.SetActive(true);

        // Both groups start transparent. The award tip fades in at once, while the centre content
        // waits for the bar tween to finish.
        awardTip.alpha = 0;
        content.alpha = 0;
        awardTip.DOFade(1, 0.3f);

        // The content's current width is captured before the tween, so the bar grows from zero
        // back to this width.
        float width = rect.rect.width;
        int value = 0;

        void OnValueChange()
        {
            // The value tweens linearly from 0 to 717 over 0.1 s, and dividing by the same 717
            // makes the ratio run from 0 to 1. For example, at value 358 the width is about half
            // of the captured width, and at 717 it is the full width.
            rect.sizeDelta = new Vector2(width * value / 717f, rect.sizeDelta.y);
        }

        void OnValueFinish()
        {
            content.DOFade(1, 0.3f);
        }

        DOTween.To(
          () => value,
          u => value = u,
          717,
          .1f
          ).SetEase(Ease.Linear).OnUpdate(OnValueChange).OnComplete(OnValueFinish);
    }

    void ShowBattleEndAwards(NtfBattleEnd battleEnd)
    {
        // A null battle-end message skips the panel entirely, without starting TwinkleReward.
        if (battleEnd == null)
        {
            return;
        }

        // Both message handlers pass the same RefreshData call, with only one argument set, before
        // reading battleAward.
        RefreshData(battleEnd, null);

        if (battleAward.prizes.Count != 0)
        {
            RepeatedField<string> atts = battleAward.prizes;
            for (int i = 0; i < atts.Count; i++)
            {
                ShowAchievement(atts[i]);
            }
        }

        if (battleAward.gold > 0)
        {
            ShowGold(null, battleEnd);
        }

        if (battleAward.score > 0)
        {
            ShowRankDelta(null, battleEnd);
        }

        if (battleAward.medals.Count != 0)
        {
            RepeatedField<string> medals = battleAward.medals;
            for (int j = 0; j < medals.Count; j++)
            {
                ShowMedal(medals[j]);
            }
        }

        StartCoroutine(TwinkleReward());
    }

    /// <summary>
    /// Unlike the battle-end path, any nonzero gold is shown here, and there is no rank-score step.
    /// </summary>
    void OnGameEnd(AckSingleGameEnd ack)
    {
        RefreshData(null, ack);

        if (ack.award.gold != 0)
        {
            ShowGold(ack, null);
        }

        if (ack.award.prizes.Count != 0)
        {
            RepeatedField<string> atts = ack.award.prizes;
            for (int i = 0; i < atts.Count; i++)
            {
                ShowAchievement(atts[i]);
            }
        }

        if (ack.award.medals.Count != 0)
        {
            RepeatedField<string> medals = ack.award.medals;
            for (int j = 0; j < medals.Count; j++)
            {
                ShowMedal(medals[j]);
            }
        }

        StartCoroutine(TwinkleReward());
    }

    void ShowPrize(string att)
    {
    }

    void ShowGold(AckSingleGameEnd ack, NtfBattleEnd battleEnd)
    {
    }

    void ShowMedal(string medal)
    {
    }

    void ShowRankDelta(AckSingleGameEnd ack, NtfBattleEnd battleEnd)
    {
    }

    void ShowAchievement(string att)
    {
    }

    /// <summary>
    /// Formats a duration as total seconds, then a colon, then milliseconds. The seconds part is
    /// built only from the TimeSpan's Minutes and Seconds fields, padded to two digits, while
    /// milliseconds are padded to three. For example, 5.042 gives "05:042" and 75.5 gives "75:500".
    /// </summary>
    string LeftTime(float sec)
    {
        System.TimeSpan span = System.TimeSpan.FromSeconds(sec);
        string seconds; ;
        if (span.Minutes * 60 + span.Seconds < 10)
        {
            seconds = "0" + (span.Minutes * 60 + span.Seconds);
        }
        else
        {
            seconds = (span.Minutes * 60 + span.Seconds).ToString();
        }
        string milli;
        string tip;

        if (span.Milliseconds < 10)
        {
            tip = "00" + span.Milliseconds;
        }
        else if (span.Milliseconds < 100)
        {
            tip = "0" + span.Milliseconds;
        }
        else
        {
            tip = span.Milliseconds.ToString();
        }
        milli = tip;

        return seconds + ":" + milli;

    }

    void ClearPrizes()
    {
        // Destroys the GameObject of each entry in prizeItems. The list itself is left as it is.
        for (int i = 0; i < prizeItems.Count; i++)
        {
            Destroy(prizeItems[i].gameObject);
        }
    }

    IEnumerator ShowPrizeWithNotic(float delayTime, GameObject award, int index)
    {
        yield return new WaitForSeconds(delayTime);
        
        ((Transform) award.Get("MaskIcon/Icon"))?.DOLocalRotate(new Vector3(0, 0, 360* 3), 0.7f, RotateMode.WorldAxisAdd);

        // Picking over UI is turned off only for the duration of the ShowPrize call, then turned
        // back on.
        EasyTouch.instance.enablePickOverUI = false;
        ShowPrize(award.Get<string>("att"));
        EasyTouch.instance.enablePickOverUI = true;
    }

}

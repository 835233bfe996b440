/*
 * Both coroutines wait for isViewReady and then animate the reward part of the battle-over panel.
 * _TwinkleReward counts GoldText up from zero to the gold award and plays a coin sound when it
 * starts and when it ends, then stores the tween in myTween1. Unless isNotUpdateExp is set,
 * TwinkleReward cycles the battleAwardConfigs entries through two text slots, one sliding out as
 * the other slides in, and then passes the level gain, experience and last level to
 * SetValueLvData.
 */
using DG.Tweening;
using DG.Tweening.Core;
using Protocols;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class BattleOverPanel : UIControllerBase
{
    private IEnumerator _TwinkleReward()
    {
        long t = 0;
        long rewardGold = oldMsg.award.gold;
        float addDelay;
        // Above 1000 and between 200 and 1000 the duration is the same gold * 0.003; only below
        // 200 is it fixed at 1.
        if (oldMsg.award.gold > 1000)
        {
            addDelay = (float)oldMsg.award.gold * 0.003f;
        }
        else if (oldMsg.award.gold < 200)
        {
            addDelay = 1;
        }
        else
        {
            addDelay = (float)oldMsg.award.gold * 0.003f;
        }
        // 500 gold gives 1.5 s, 2000 gives 6 clamped to 3 s, and 150 gives 1 s.
        float totalTime = Mathf.Clamp(addDelay, 1, 3);

        // Nothing starts until isViewReady is set, so the count and sound wait for the screen.
        while (!isViewReady)
        {
            yield return null;
        }

        // t is a captured local, so the setter and OnUpdate share it while DOTween moves it from 0
        // to rewardGold.
        Tween tween = DOTween.To(() => t, a => t = a, rewardGold, totalTime)
            .OnUpdate(() => { GoldText.text = t.ToString(); })
            .OnComplete(() => { GameMain.PlaySound(GlobalVar.AudioId.Coin, false); });
        // The opening coin sound needs a positive award, but the OnComplete sound plays whatever
        // the amount.
        if (rewardGold > 0)
        {
            GameMain.PlaySound(GlobalVar.AudioId.Coin, false);
        }
        // Kept in myTween1 so the count can be managed later along with the others.
        myTween1.Add(tween);
        yield break;
    }

    private IEnumerator TwinkleReward()
    {
        Transform trans;
        Text tempText, cacheTempText;

        while (!isViewReady)
        {
            yield return null;
        }

        if (!isNotUpdateExp)
        {
            trans = speedUpRoot.transform.Find("UpPanel");
            tempText = trans.GetChild(0).GetComponent<Text>();
            cacheTempText = trans.GetChild(1).GetComponent<Text>();
            var oritextpos = tempText.transform.localPosition;

            for (int lvnum = 0; lvnum < battleAwardConfigs.Count; lvnum++)
            {
                // index copies lvnum so each OnComplete closure keeps its own step.
                int index = lvnum;
                // isOdd is true on even steps, so tempText leaves on steps 0, 2, 4 and
                // cacheTempText leaves on 1, 3, 5.
                bool isOdd = (lvnum) % 2 == 0;
                if (lvnum == 0)
                {
                    tempText.text = GetAwardName(battleAwardConfigs[0]);
                    tempText.transform.GetChild(0).GetComponent<Text>().text = "+" + battleAwardConfigs[0].Exp + "EXP";
                    if (battleAwardConfigs.Count == 1)
                    {
                        cacheTempText.text = "";
                        cacheTempText.transform.GetChild(0).GetComponent<Text>().text = "";
                    }
                    else
                    {
                        cacheTempText.text = GetAwardName(battleAwardConfigs[1]);
                        cacheTempText.transform.GetChild(0).GetComponent<Text>().text = "+" + battleAwardConfigs[1].Exp + "EXP";
                    }
                }

                Text moveOutText = isOdd ? tempText : cacheTempText;
                Text moveInText = isOdd ? cacheTempText : tempText;
                // Steps start 1.2 s apart: 1 s, 2.2 s, 3.4 s.
                var movetweendelay = lvnum + 1 + 0.2f * lvnum;

                moveOutText.transform.DOLocalMoveY(oritextpos.y + 50, 0.2f).SetDelay(movetweendelay).OnComplete(() =>
                {
                    // The text that left is dropped to 50 below its start, so its next move-in
                    // rises into place. The other slot already shows entry index + 1, so this one
                    // is refilled with entry index + 2, or blanked when no such entry exists.
                    moveOutText.transform.localPosition = new Vector3(oritextpos.x, oritextpos.y - 50, oritextpos.z);
                    if (index + 2 >= battleAwardConfigs.Count)
                    {
                        moveOutText.text = "";
                        moveOutText.transform.GetChild(0).GetComponent<Text>().text = "";
                        return;
                    }
                    moveOutText.text = GetAwardName(battleAwardConfigs[index + 2]);
                    moveOutText.transform.GetChild(0).GetComponent<Text>().text = "+" + battleAwardConfigs[index + 2].Exp + "EXP";
                });
                moveInText.transform.DOLocalMoveY(oritextpos.y, 0.2f).SetDelay(movetweendelay);
            }
        }

        // curLv is the number of levels gained, not a level.
        int curLv = PlayerManager.Instance.PlayerInfo.level - PlayerManager.Instance.LastLevel;
        long lastLv = PlayerManager.Instance.LastLevel;
        long exp = PlayerManager.Instance.PlayerInfo.experience;
        SetValueLvData(curLv, exp, lastLv);
        yield break;
    }
}

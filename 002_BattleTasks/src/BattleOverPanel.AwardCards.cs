	/*
	 * Animates award cards onto the battle-over panel, one coroutine per card: each waits, reveals
	 * its card, slides it in from the right, then counts the card's experience label up by that
	 * card's gain. Both tweens are stored in the class's myTween and myTween1 lists. The card
	 * whose index equals the last BoxNumberList index calls SetValueLvData with the level change,
	 * current experience and previous level, whether or not it had experience to count.
	 */
	using System.Collections;
	using System.Collections.Generic;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	public partial class BattleOverPanel : UIControllerBase
	{
        // Experience each award card adds, and the award boxes, by card index.
        private List<long> MonsterExperienceList = new List<long>();
        private List<int> BoxNumberList = new List<int>();

        /// <summary>
        /// 奖励飘出
        /// </summary>
        private IEnumerator OfferAward(float delayTime, GameObject award, int index)
		{
            yield return new WaitForSeconds(delayTime);
            // The card needs a CanvasGroup; setting alpha to 1 makes it visible at the moment its
            // slide starts.
            award.GetComponent<CanvasGroup>().alpha = 1;

            int _index = index;
            GameObject _award = award;


            // From() makes the card start 1000 units to the right of its current position and move
            // back to it over 0.4 seconds.
            Tween tween = _award.transform.DOLocalMoveX(_award.transform.localPosition.x + 1000f, 0.4f).From().OnComplete(() =>
            {
                // Cards with no experience gain stay put, so no count runs for them; the last
                // card still starts the level-up display directly.
                if (MonsterExperienceList[_index] <= 0)
                {
                    if (_index == BoxNumberList.Count - 1)
                    {
                        SetValueLvData(Singleton<PlayerManager>.Instance.PlayerInfo.level - Singleton<PlayerManager>.Instance.LastLevel, Singleton<PlayerManager>.Instance.PlayerInfo.experience, Singleton<PlayerManager>.Instance.LastLevel);
                    }
                    return;
                }

                long Sum = 0;

                Text exp = _award.transform.Find("ExperienceValue").GetComponent<Text>();

                Transform expTran = _award.transform.Find("ExperienceValue");

                // The label must already hold an integer; that value is where the count starts.
                Sum = long.Parse(exp.text);

                long target = Sum + MonsterExperienceList[_index];

                expTran.DOScale(new Vector3(1.5f, 1.5f, 1.5f), .2f);

                float delay;

                // Gains of 1000 or more count for 3 seconds, gains under 200 for 1 second, and
                // gains in between for 0.003 seconds per point (500 gives 1.5 seconds).
                if (MonsterExperienceList[_index] >= 1000)
                {
                    delay = 3;
                }
                else
                {
                    if (MonsterExperienceList[_index] < 200)
                    {
                        delay = 1f;
                    }
                    else
                    {
                        delay = (MonsterExperienceList[_index] * 0.003f);

                    }

                }


                // OnUpdate writes the rising sum into the label on each tween update.
                Tween tween2 = DOTween.To(() => Sum,
                 a => Sum = a, target, Mathf.Clamp(delay,1,3)).OnUpdate(() => exp.text = Sum.ToString()).OnComplete(() =>
                 {
                     expTran.DOScale(new Vector3(1, 1, 1), .2f);

                     // Only the last card triggers the level display, so BoxNumberList must have
                     // one entry per card index.
                     if (_index == BoxNumberList.Count - 1)
                     {
                         int LastLevel = Singleton<PlayerManager>.Instance.LastLevel;

                         int LevelChange = Singleton<PlayerManager>.Instance.PlayerInfo.level - Singleton<PlayerManager>.Instance.LastLevel;

                         long Exp_BeforeChange = Singleton<PlayerManager>.Instance.PlayerInfo.experience;

                         SetValueLvData(LevelChange, Exp_BeforeChange, LastLevel);
                     }


                 });
                myTween1.Add(tween2);

            });
            myTween.Add(tween);
			yield break;
		}
	}

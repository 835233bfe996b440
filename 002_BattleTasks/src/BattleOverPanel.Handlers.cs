/*
 * Drives the battle result panel's reactions to battle room events. Show plays the rank music,
 * empties the cached lists, and subscribes three handlers to the shared BattleRoom singleton. Hide
 * removes those same handlers, kills running tweens, and saves the player's level and experience
 * as the last seen values. The end handlers store server messages in fields (oldMsg, newMsg,
 * battleAward, oldBattleResult) that UpdateRank and the confirm button state read. SetValueLvData
 * starts the experience bar tween, and ExpBarStep callbacks continue it.
 */
using UnityEngine;
using DG.Tweening;
using Protocols;
using UnityEngine.UI;

public partial class BattleOverPanel : UIControllerBase
{
	public override void Show() 
	{
		base.Show();
		GameMain.PlayBackgroundMusic(GlobalVar.AudioId.Rank, true);
		clearedObjects1.Clear();
		UpdateRank();
		clearedObjects2.Clear();
		clearedObjects3.Clear();
		clearedObjects4.Clear();
		prizeItems.Clear();
		clearedObjects5.Clear();
		ClearPrizes();
		// Each listener added here is removed in Hide, so Show and Hide must be called in pairs.
		BattleRoom.Instance.onCountDown.AddListener(OnUpdateCountDown);
		BattleRoom.Instance.onSingleGameEnd.AddListener(OnSingleGameEnd);
		BattleRoom.Instance.onBattleEnd.AddListener(OnBattleEnd);
	}
	
	public override void Hide() 
	{
		base.Hide();
		
		// The last level and experience are recorded only when player info exists.
		if (null != PlayerManager.Instance.PlayerInfo)
		{
			PlayerManager.Instance.LastLevel = PlayerManager.Instance.PlayerInfo.level;
			PlayerManager.Instance.LastExperience = PlayerManager.Instance.PlayerInfo.experience;
		}

		for (int i = 0; i < myTween.Count; i++)
		{
			if (null != myTween[i])
			{
				// Kill(false) stops each tween where it is, without completing it.
				myTween[i].Kill(false);
			}
		}
		for (int i = 0; i < myTween1.Count; i++)
		{
			if (null != myTween1[i])
			{
				myTween1[i].Kill(false);
			}
		}

		expSlider.DOKill ();
		BattleRoom.Instance.onCountDown.RemoveListener(OnUpdateCountDown);
		BattleRoom.Instance.onSingleGameEnd.RemoveListener(OnSingleGameEnd);
		BattleRoom.Instance.onBattleEnd.RemoveListener(OnBattleEnd);
	}

	/// <summary>
	/// 倒计时
	/// </summary>
	private void OnUpdateCountDown(BattleState state, int timeOut)
	{
		// Every rank row and its RankInfo child are hidden here, and UpdateRank at the end of the
		// method refreshes them.
		for (int i = 0; i < rankRows.Count; i++)
		{
			rankRows[i].gameObject.SetActive(false);
			rankRows[i].Find("RankInfo").gameObject.SetActive(false);
		}

		if (canConfirmOnCountDown)
		{
			countDownLabel.gameObject.SetActive(true);
			countDownLabel.GetComponent<Text>().text = string.Format(StringManager.GetString(ConstText.MainText_CountDown), timeOut);
			confirmButton.interactable = true;
			confirmButtonFrame.gameObject.SetActive(true);
		}
		else
		{
			countDownLabel.gameObject.SetActive(true);
			countDownLabel.GetComponent<Text>().text = string.Format(StringManager.GetString(ConstText.MainText_CountDown), timeOut);
			confirmButton.interactable = false;
			confirmButtonFrame.gameObject.SetActive(false);
			// Even when confirming during the count down is not allowed, a received battle end
			// message (newMsg) enables the confirm button.
			if (newMsg != null)
			{
				confirmButtonFrame.gameObject.SetActive(true);
				confirmButton.interactable = true;
			}
		}

		// At zero or below, the label fades over 0.5 s after a 0.5 s delay, so RefreshUI runs
		// about one second later.
		if (timeOut <= 0)
		{
			countDownLabel.GetComponent<Text>().DOFade(0f, 0.5f).SetDelay(0.5f).OnComplete(RefreshUI);
		}
		UpdateRank();
	}

	/// <summary>
	/// 碰撞状态丢失
	/// </summary>
	private void LossOfCollisionStatus(NtfKnockOutInfo result)
	{
		UpdateRank();
	}

	private void OnSingleGameEnd(AckSingleGameEnd ackSingleGameEnd)
	{
		hasStars = false;
		oldMsg = ackSingleGameEnd;
		// hasStars becomes true only when basic_stars is positive.
		if (ackSingleGameEnd.award.basic_stars > 0)
		{
			hasStars = true;
		}
		confirmButton.interactable = true;
		confirmButtonFrame.gameObject.SetActive(true);
		// In strafe mode or the Roguelike sub mode, the confirm click is fired automatically,
		// before OnGameEnd runs.
		if (GameInfo.StrafeMode || GameInfo.subMode == GameSubMode.Roguelike)
		{
			confirmButton.onClick.Invoke();
		}
		OnGameEnd(ackSingleGameEnd);
	}

	private void OnBattleEnd(NtfBattleEnd info)
	{
		Google.Protobuf.Collections.RepeatedField<BattleResult> rankList = info.result; 
		// The first result whose id matches the local player is kept. If none matches,
		// oldBattleResult keeps its earlier value.
		for (int i = 0; i < rankList.Count; ++i) 
		{
			if (rankList[i].id == PlayerManager.Instance.PlayerID) 
			{
				oldBattleResult = rankList[i];
				break;
			}
		}
		
		Google.Protobuf.Collections.RepeatedField<BattleAward> battleInfo = info.award;
		for (int i = 0; i < battleInfo.Count; ++i) 
		{
			if (battleInfo[i].id == PlayerManager.Instance.PlayerID) 
			{
				battleAward = battleInfo[i];
				UnityEngine.Debug.LogWarningFormat("奖励信息   championship:{0}  exp:{1}  gold:{2}", battleAward.fightsOfTaday, battleAward.exp, battleAward.gold);
				for (int j = 0; j < battleAward.prizes.Count; ++j)
				{
					UnityEngine.Debug.LogWarning(battleAward.prizes[j]);
				}
				break;
			}
		}

		newMsg = info;
		UpdateRank();
		// newMsg was just set to info, so the else branch runs only when info is null.
		if (newMsg != null)
		{
			confirmButtonFrame.gameObject.SetActive(true);
			confirmButton.interactable = true;
		}
		else
		{
			confirmButton.interactable = false;
			confirmButtonFrame.gameObject.SetActive(false);
		}
		ShowBattleEndAwards(info);
	}

	/// <summary>
	/// 刷新数据
	/// </summary>
	private void RefreshData(NtfBattleEnd info, AckSingleGameEnd ackSingleGameEnd)
	{
	}

	/// <summary>
	/// 获取等级信息
	/// </summary>
	private void GetLvInfo(long beforeLv, LevelConfig levelConfig, int lvNum)
	{
		levelText.text = Utility.ColorText(Palette.Yellow_Common, beforeLv.ToString());
		// For example, with beforeLv 9 and oldLevel 9, 10 > 9, so the maximum text is shown
		// instead of 10.
		nextLevelText.text = Utility.ColorText(Palette.White,
			beforeLv + 1 > oldLevel ? StringManager.GetString(ConstText.STR_MAXIMUM) : (beforeLv + 1).ToString());
		// When level ups remain, the text shows a full bar (UpExp/UpExp). Otherwise it shows the
		// current experience over UpExp.
		if (lvNum > 0)
		{
			expProgressText.text = levelConfig.UpExp.ToString() + StringManager.GetString(StrTokenType.STR_SLASH) +
							  levelConfig.UpExp.ToString();
		}
		else
		{
			expProgressText.text = PlayerManager.Instance.PlayerInfo.experience + StringManager.GetString(StrTokenType.STR_SLASH) +
							  levelConfig.UpExp.ToString();
		}
	}

	private void SetValueLvData(int lvNum, long addExp, long beforeLv)
	{
		ExpBarStep valueCycle = new ExpBarStep();
		valueCycle.beforeLv = beforeLv;
		valueCycle.lvNum = lvNum;
		valueCycle.exp = addExp;
		valueCycle.panel = this;
		valueCycle.colorTune = expSlider.transform.Find("Boom/KeyValue/Image/ExpBarFill").GetComponent<ColorTune>();
		valueCycle.img = expSlider.transform.Find("Boom/KeyValue/Image/ExpBarFill").GetComponent<Image>();
		// The config key is the prefix followed by the level number.
		LevelConfig levelConfig = ConfigManager.GetLevelConfig(Constants.Constants.battle_level_config_prefix + valueCycle.beforeLv);
		valueCycle.boxenabled = null;
		if (singleStarsRoot.Find("AddLv/Right").gameObject.activeSelf)
		{
			valueCycle.boxenabled = singleStarsRoot.Find("AddLv/Right").transform;
		}
		else
		{
			valueCycle.boxenabled = singleStarsRoot.Find("Boom/KeyValue/LvDataBg").transform;
		}

		expSlider.maxValue = levelConfig.UpExp;
		GetLvInfo(valueCycle.beforeLv, levelConfig, valueCycle.lvNum);

		// With level ups, the bar fills to its maximum and OnLevelFilled follows. Otherwise it
		// tweens to the gained experience with OnExpFilled. With no levels and no experience, no
		// tween runs, and ShowNextView is called only if its flag is set.
		if (valueCycle.lvNum > 0)
		{
			expSlider.DOValue(expSlider.maxValue, 1.5f).OnComplete(valueCycle.OnLevelFilled);
		}
		else if (valueCycle.exp != 0)
		{
			expSlider.DOValue((float)valueCycle.exp, 1.5f).OnComplete(valueCycle.OnExpFilled);
		}
		else if (showNextViewAfterExp)
		{
			ShowNextView();
		}
	}
}

/*
 * Builds the end-of-battle award view. It first picks one of two layouts by comparing today's
 * fights against the configured award threshold. It then fills in the win or rank text for team or
 * single play, gathers the star slots earned by the battle's prizes and animates them, and sets
 * the experience bar from the player's level and experience before this battle. Finally it either
 * runs the fight-count progress coroutine or calls ShowNextView. ShowBattleResult reads
 * battleAward, teamWon, singleAircraft and singleRank, and reassigns starImages,
 * battleAwardConfigs, singleStarsRoot, expSlider and the text fields on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Protocols;

public partial class BattleOverPanel : UIControllerBase
{
	private void ShowBattleResult()
	{
		awardInfo.gameObject.SetActive(true);
		Transform root;
		// The layout depends on fightsOfTaday minus score: with 5 fights, a score of 2 and a
		// threshold of 4, 3 < 4 selects the totalStarsRoot layout; a threshold of 3 would select
		// singleGoldRoot.
		if (battleAward.fightsOfTaday - battleAward.score < ConfigManager.GetConstConfig().FightsOfTodayAward)
		{
			LoadAsset(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(48348), awardInfo);
			InitComponent(true);
			// The root is read only after LoadAsset and InitComponent have run for the chosen
			// asset.
			root = totalStarsRoot;
		}
		else
		{
			LoadAsset(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50136), awardInfo);
			InitComponent(true);
			root = singleGoldRoot;
		}

		Transform resultTitle = root.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50158));
		Transform resultInfo = root.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50234));

		// In team play the title is shown on a win and the info line on a loss; the two are
		// toggled as a pair so only one is visible.
		if (GameInfo.teamType == TeamType.Team)
		{
			if (teamWon)
			{
				resultTitle.gameObject.SetActive(true);
				resultInfo.gameObject.SetActive(false);
				resultTitle.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50316)).GetComponent<Text>().text = StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50330));
			}
			else
			{
				resultTitle.gameObject.SetActive(false);
				resultInfo.gameObject.SetActive(true);
				resultInfo.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50316)).GetComponent<Text>().text = StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50358));
			}
		}
		else if (GameInfo.teamType == TeamType.Single)
		{
			// A finished single battle shows the rank text, whose string key is a fixed prefix
			// followed by singleRank, so rank 2 appends "2"; a battle in the NotFinish state shows
			// the info line instead.
			if (singleAircraft.State != BattleState.NotFinish)
			{
				resultTitle.gameObject.SetActive(true);
				resultInfo.gameObject.SetActive(false);
				resultTitle.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50316)).GetComponent<Text>().text = StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50436) + singleRank);
			}
			else
			{
				resultTitle.gameObject.SetActive(false);
				resultInfo.gameObject.SetActive(true);
				resultInfo.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50316)).GetComponent<Text>().text = StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50394));
			}
		}

		starImages.Clear();
		// starImages is filled in a fixed order: indices 0–2 are the three numbered stars, and 3
		// and 4 are the two extra slots. The prize loop below indexes by these positions.
		for (int index = 0; index < 3; index++)
		{
			starImages.Add(root.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50478) + index).Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50558)));
		}
		starImages.Add(root.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50570)).Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50558)));
		starImages.Add(root.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50652)).Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50558)));

		singleStarsRoot = root.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50734));
		expSlider = root.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50766)).GetComponent<Slider>();
		levelText = expSlider.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50832)).GetComponent<Text>();
		nextLevelText = expSlider.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50852)).GetComponent<Text>();
		gainedExpText = expSlider.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50874)).GetComponent<Text>();
		expProgressText = expSlider.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50902)).GetComponent<Text>();
		Transform bonusExp = expSlider.transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50926));
		gainedExpText.gameObject.SetActive(false);
		bonusExp.gameObject.SetActive(true);

		battleAwardConfigs = new List<BattleAwardConfig>();
		// Only prizes with positive Exp are kept, and the bonus line shows just the first of them;
		// with none, the bonus line is hidden.
		foreach (string prize in battleAward.prizes)
		{
			BattleAwardConfig awardConfig = ConfigManager.GetBattleAwardConfig(prize);
			if (awardConfig.Exp > 0L)
			{
				battleAwardConfigs.Add(awardConfig);
			}
		}
		if (battleAwardConfigs.Count != 0)
		{
			bonusExp.GetChild(0).GetComponent<Text>().text = GetAwardName(battleAwardConfigs[0]);
			bonusExp.GetChild(0).GetChild(0).GetComponent<Text>().text = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50944) + battleAwardConfigs[0].Exp.ToString() + Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50950);
		}
		else
		{
			bonusExp.gameObject.SetActive(false);
		}

		List<Transform> awardSlots = new List<Transform>();
		foreach (string prize in battleAward.prizes)
		{
			BattleAwardConfig awardConfig = ConfigManager.GetBattleAwardConfig(prize);
			if (prize.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50958)) || prize.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50982)))
			{
				// A matching prize adds its Score stars from index 0 upward, so a Score of 2 adds
				// starImages[0] and [1]. Prizes with any other prefix add no slot, and several
				// matching prizes can add the same slot more than once.
				for (int index = 0; index < awardConfig.Score; index++)
				{
					awardSlots.Add(starImages[index]);
				}
			}
			else if (prize.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51002)))
			{
				awardSlots.Add(starImages[3]);
			}
			else if (prize.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51022)))
			{
				awardSlots.Add(starImages[4]);
			}
		}
		// The coroutine receives the slots in prize order.
		StartCoroutine(PlayBrightStars(awardSlots));

		// The bar starts at LastExperience out of the UpExp for LastLevel. GetLvInfo receives the
		// number of levels gained, so a current level of 7 with a LastLevel of 5 passes 2.
		LevelConfig levelConfig = ConfigManager.GetLevelConfig(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50128) + Singleton<PlayerManager>.Instance.LastLevel);
		expSlider.maxValue = (float)levelConfig.UpExp;
		expSlider.value = (float)Singleton<PlayerManager>.Instance.LastExperience;
		GetLvInfo(Singleton<PlayerManager>.Instance.LastLevel, levelConfig, Singleton<PlayerManager>.Instance.PlayerInfo.level - Singleton<PlayerManager>.Instance.LastLevel);

		// The suffix of the level's Award string picks which of the two children under
		// singleStarsRoot is shown; if neither suffix matches, both keep their current state.
		if (levelConfig.Award.EndsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51046)))
		{
			singleStarsRoot.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51062)).gameObject.SetActive(false);
			singleStarsRoot.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51072)).gameObject.SetActive(true);
		}
		else if (levelConfig.Award.EndsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51090)))
		{
			singleStarsRoot.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51062)).gameObject.SetActive(true);
			singleStarsRoot.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51072)).gameObject.SetActive(false);
		}

		// Only the total-stars layout plays the fight-count progress; the single-gold layout goes
		// straight to the next view.
		if (root == totalStarsRoot)
		{
			StartCoroutine(PlayFightCountProgress(root));
		}
		else
		{
			ShowNextView();
		}
	}

	/// <summary>
	/// The checks run in order and the first match wins. An ID containing the first substring
	/// builds its key from the rank prefix plus the ID's last character, so an ID ending in "3"
	/// appends "3". An unmatched ID returns an empty name.
	/// </summary>
	private string GetAwardName(BattleAwardConfig awardConfig)
	{
		if (awardConfig.ID.Contains(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(48600)))
		{
			return StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(50436) + awardConfig.ID.Substring(awardConfig.ID.Length - 1));
		}
		if (awardConfig.ID.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51106)))
		{
			return StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51128));
		}
		if (awardConfig.ID.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51176)))
		{
			return StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51196));
		}
		if (awardConfig.ID.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51248)))
		{
			return StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51272));
		}
		if (awardConfig.ID.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51002)))
		{
			return StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51328));
		}
		if (awardConfig.ID.StartsWith(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51022)))
		{
			return StringManager.GetString(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51380));
		}
		return string.Empty;
	}

	private void ShowNextView()
	{
		// The stars group is hidden before the next asset is loaded under this panel and bound
		// with InitComponent(false); the retry panel is then shown.
		starsGroup.gameObject.SetActive(false);
		LoadAsset(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(51436), transform);
		InitComponent(false);
		retryPanel.gameObject.SetActive(true);
	}
}

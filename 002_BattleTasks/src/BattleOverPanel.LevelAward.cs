/*
 * Builds the battle result panel's award section. LevelAward loads either the gold or the
 * three-star prefab under awardInfo, has InitComponent look up its child widgets, and then reveals
 * the earned stars one after another in a coroutine. It fills the star-condition texts from the
 * current campaign config. For the gold variant it also shows the experience bar. On defeat,
 * InitComponent instead wires the retry panel's three buttons. The star list, the looked-up roots
 * and the cached button actions are fields shared across these methods.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Protocols;
using DG.Tweening;
using UnityEngineExt;

public partial class BattleOverPanel : UIControllerBase
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	void InitComponent(bool issuccess)
	{
		// The success branch looks up whichever award prefab LoadAsset has already placed under
		// awardInfo, so it must run after that load; a prefab that was not loaded comes back null
		// from Find.
		if (issuccess)
		{
			goldAwardRoot = awardInfo.Find("GoldAward");
			threeStarsAwardRoot = awardInfo.Find("3starsAward");
			totalStarsRoot = awardInfo.Find("TotalStars");
			singleGoldRoot = awardInfo.Find("SingleGold");
			// The gold prefab is preferred when both exist; starImages gets the three Star0..2
			// entries followed by StarSuccessEntry1 and StarSuccessEntry3, five in all.
			Transform starsholder = goldAwardRoot ? goldAwardRoot : threeStarsAwardRoot;
			if (starsholder)
			{
				for (int i = 0; i < 3; i++)
				{
					starImages.Add(starsholder.Find("Star" + i).Find("Stars"));
				}
				starImages.Add(starsholder.Find("StarSuccessEntry1").Find("Stars"));
				starImages.Add(starsholder.Find("StarSuccessEntry3").Find("Stars"));
			}
			if (goldAwardRoot)
			{
				adTipText = goldAwardRoot.Find("ADTip").GetComponent<Text>();
				singleStarsRoot = goldAwardRoot.Find("SingleStars");
				expSlider = goldAwardRoot.Find("ExpSlider").GetComponent<Slider>();
				levelText = expSlider.transform.Find("Level").GetComponent<Text>();
				nextLevelText = expSlider.transform.Find("Exp").GetComponent<Text>();
				gainedExpText = expSlider.transform.Find("LastExp").GetComponent<Text>();
				expProgressText = expSlider.transform.Find("ADLvl").GetComponent<Text>();
			}
		}
		else
		{
			// On defeat, the three button handlers are created once and kept in fields, so later
			// calls reuse the same delegate instances instead of creating new ones.
			retryPanel = base.transform.Find("BackgroundHideRay");
			retryBgButton = retryPanel.GetComponent<Button>();
			retryButton = retryPanel.Find("Retry").GetComponent<Button>();
			anotherButton = retryPanel.Find("Another").GetComponent<Button>();
			if (closeAction == null)
			{
				closeAction = new UnityAction(DefeatCloseBtn_onClick);
			}
			retryBgButton.onClick.AddListener(closeAction);
			if (retryAction == null)
			{
				retryAction = new UnityAction(RestartStageBtn_onClick);
			}
			retryButton.onClick.AddListener(retryAction);
			if (anotherAction == null)
			{
				anotherAction = new UnityAction(DefeatBtn_onClick);
			}
			anotherButton.onClick.AddListener(anotherAction);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void LoadAsset(string assetname, Transform holder)
	{
		// The instance is renamed to the bare asset name so that InitComponent's
		// awardInfo.Find("GoldAward") or Find("3starsAward") matches it; Instantiate alone would
		// append "(Clone)".
		GameObject asset = AssetManager.Load<GameObject>(ResourcePath.BattleOverPath + assetname + ".prefab");
		GameObject item = Instantiate(asset, holder);
		item.name = assetname;
		UIManager.ReplaceString(item);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void LevelAward()
	{
		// With no basic stars the award section stays hidden and nothing is loaded.
		if (oldMsg.award.basic_stars <= 0)
		{
			return;
		}
		awardInfo.gameObject.SetActive(true);
		Transform awardholder;
		if (oldMsg.award.gold > 0)
		{
			LoadAsset("GoldAward", awardInfo);
			InitComponent(true);
			awardholder = goldAwardRoot;
		}
		else
		{
			LoadAsset("3starsAward", awardInfo);
			InitComponent(true);
			awardholder = threeStarsAwardRoot;
		}
		// InitComponent has already filled starImages, so the list is cleared first; without this
		// it would hold ten entries and the indexes 3 and 4 below would point at star slots
		// instead of the success entries.
		starImages.Clear();
		for (var x = 0; x < 3; x++)
		{
			starImages.Add(awardholder.Find("Star" + x).Find("Stars"));
		}
		starImages.Add(awardholder.Find("StarSuccessEntry1").Find("Stars"));
		starImages.Add(awardholder.Find("StarSuccessEntry3").Find("Stars"));

		// For example, basic_stars = 2, extra_stars1 = 1 and extra_stars2 = 0 give Star0, Star1
		// and StarSuccessEntry1, in that order.
		List<Transform> brightStars = new List<Transform>();
		for (var x = 0; x < oldMsg.award.basic_stars; x++)
		{
			brightStars.Add(starImages[x]);
		}
		if (oldMsg.award.extra_stars1 > 0)
		{
			brightStars.Add(starImages[3]);
		}
		if (oldMsg.award.extra_stars2 > 0)
		{
			brightStars.Add(starImages[4]);
		}
		StartCoroutine(PlayBrightStars(brightStars));

		CampaignConfig config = GlobalData.instance.currentLevelConfig;
		// Enum.Parse throws if SubMode is not a GameSubMode name. In Outdistance mode the three
		// entry texts keep the prefab's text.
		if ((GameSubMode)Enum.Parse(typeof(GameSubMode), config.SubMode) != GameSubMode.Outdistance)
		{
			awardholder.Find("StarSuccessEntry1/Text").GetComponent<Text>().text = ParseAward(config.Star1, config.Value1);
			awardholder.Find("StarSuccessEntry2/Text").GetComponent<Text>().text = ParseAward(config.Star4, config.Value4);
			awardholder.Find("StarSuccessEntry3/Text").GetComponent<Text>().text = ParseAward(config.Star5, config.Value5);
		}
		if (awardholder == goldAwardRoot)
		{
			ShowExpSlider();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	IEnumerator PlayBrightStars(List<Transform >  brightStarList)
	{
		// Each star's animation finishes before the next begins, so three stars take about 0.9
		// seconds. Only the last star gets isfinal, while islast is always false here, so each
		// star plays "Star".
		for (int i = 0; i < brightStarList.Count; ++i)
		{
			yield return PlayStarAnimation(brightStarList[i], 0.3f, i == brightStarList.Count - 1, false);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	IEnumerator PlayStarAnimation(Transform star, float time, bool isfinal, bool islast)
	{
		// Each star starts at zero scale and grows to full size with an overshooting OutBack ease.
		// The sound plays only after the tween's duration has passed.
		star.localScale = new Vector3(0, 0, 0);
		star.gameObject.SetActive(true);
		star.DOScale(new Vector3(1, 1, 1), time).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(time);
		if (islast)
		{
			UnityEngineExt.AudioManager.PlaySoundClip("PerfectStar", false, 1f, 1, 0.5f, true);
		}
		else
		{
			UnityEngineExt.AudioManager.PlaySoundClip("Star", false, 1f, 1, 0.5f, true);
		}

		if (isfinal)
		{
			UnityEngineExt.AudioManager.PlaySoundClip("perfectsound", false, 1.0f, 1, 0.5f, true);
			UnityEngineExt.AudioManager.PlaySoundClip("PerfectMusic", false, 1.0f, 1, 0.5f, true);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	string ParseAward(string type, long value)
	{
		string rs = "";
		// Types not listed return an empty string. For "Equip" with value 0, the string is
		// formatted with no arguments.
		switch (type)
		{
			case "Diamond":
				rs = string.Format(StringManager.GetString(FBjgNWxsoxIjxrljOxtGy.lxuFiGTvMMPGRIqAEayZ("ELpJPkBKLQs=")), value);
				break;
			case "Gold":
				rs = string.Format(StringManager.GetString(FBjgNWxsoxIjxrljOxtGy.lxuFiGTvMMPGRIqAEayZ("ELpJPkBKLQs=")), value);
				break;
			case "Soul":
				rs = string.Format(StringManager.GetString(FBjgNWxsoxIjxrljOxtGy.lxuFiGTvMMPGRIqAEayZ("ELpJPkBKLQs=")), value);
				break;
			case "Equip":
				rs = string.Format(StringManager.GetString(FBjgNWxsoxIjxrljOxtGy.lxuFiGTvMMPGRIqAEayZ("ELpJPkBKLQs=")), value);
				if (value == 0)
				{
					rs = string.Format(StringManager.GetString(FBjgNWxsoxIjxrljOxtGy.lxuFiGTvMMPGRIqAEayZ("ELpJPkBKLQs=")), new object[0]);
				}
				break;
			case "Gem":
				rs = string.Format(StringManager.GetString(FBjgNWxsoxIjxrljOxtGy.lxuFiGTvMMPGRIqAEayZ("ELpJPkBKLQs=")), value);
				break;
			case "anss":
				rs = string.Format(StringManager.GetString(FBjgNWxsoxIjxrljOxtGy.lxuFiGTvMMPGRIqAEayZ("ELpJPkBKLQs=")), value);
				break;
		}
		return rs;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void ShowExpSlider()
	{
		// The gained-experience line is hidden entirely when no experience was earned.
		if (oldMsg.award.exp > 0)
		{
			gainedExpText.transform.parent.gameObject.SetActive(true);
			gainedExpText.text = "+" + oldMsg.award.exp + "EXP";
		}
		else
		{
			gainedExpText.transform.parent.gameObject.SetActive(false);
			gainedExpText.text = string.Empty;
		}
		adTipText.text = "";

		// The bar starts from the level and experience held before the battle, measured against
		// that level's UpExp. GetLvInfo receives the number of levels gained; for example,
		// LastLevel 4 and a current level 6 pass 2.
		LevelConfig currentlevelConfig = ConfigManager.GetLevelConfig("Level:" + Singleton<PlayerManager>.Instance.LastLevel);
		expSlider.maxValue = currentlevelConfig.UpExp;
		expSlider.value = Singleton<PlayerManager>.Instance.LastExperience;
		GetLvInfo(Singleton<PlayerManager>.Instance.LastLevel, currentlevelConfig, Singleton<PlayerManager>.Instance.PlayerInfo.level - Singleton<PlayerManager>.Instance.LastLevel);
		// An Award ending in "lvgold" shows "GameObject (1)", and one ending in "lvanss" shows
		// "GameObject". Any other ending leaves both children unchanged.
		if (currentlevelConfig.Award.EndsWith("lvgold"))
		{
			singleStarsRoot.Find("GameObject").gameObject.SetActive(false);
			singleStarsRoot.Find("GameObject (1)").gameObject.SetActive(true);
		}
		else if (currentlevelConfig.Award.EndsWith("lvanss"))
		{
			singleStarsRoot.Find("GameObject").gameObject.SetActive(true);
			singleStarsRoot.Find("GameObject (1)").gameObject.SetActive(false);
		}
		StartCoroutine(ShowExpSliderEntry());
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	IEnumerator ShowExpSliderEntry()
	{
		yield return new WaitForSeconds(0f);


		yield return new WaitForSeconds(0f);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void StartResultCoroutine()
	{
		StartCoroutine(_TwinkleReward());
	}
}

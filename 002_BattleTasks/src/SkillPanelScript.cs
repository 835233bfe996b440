/*
 * Drives a skill upgrade panel. Create finds the panel's controls, loads the skill row prefab,
 * builds seven stat display rows and fills the skill and buff id lists through InitData. Each Show
 * fills pooled rows from skillLevels, one per upgradable skill, and selects the first. A row's
 * toggle handler stores that skill's required level and calls ShowSkillDetail, which writes the
 * name, the level requirement and up to seven stat rows through AddStatRow. While the panel is
 * shown, player info changes refresh the cached diamond and level and redraw the selected skill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngineExt;

public class SkillPanelScript : UIControllerBase
{
	// 技能面板控件
	private Button upgradeButton;
	
	private Text skillLevelText;

	private Text skillNameText;

	private Text requiredLevelText;

	private Text playerLevelText;

	// 技能行Item预制体
	private GameObject skillItemPrefab;

	// 技能行Item容器
	private Transform skillItemGrid;

	/// <summary>
	/// Row i of the stat grid uses index i in valueTexts, labelTexts and incValueTexts alike, so
	/// the three lists must keep the same length and order; AddStatRow relies on this.
	/// </summary>
	private List<Text> valueTexts = new List<Text>();

	private List<Text> labelTexts = new List<Text>();

	private List<Text> incValueTexts = new List<Text>();
	
	// 可升级的技能及等级
	private Dictionary<string, long> skillLevels = new Dictionary<string, long>();

	/// <summary>
	/// Maps each skill id to the pooled row showing it; it is cleared and rebuilt on every Show.
	/// </summary>
	private Dictionary<string, GameObject> skillItems = new Dictionary<string, GameObject>();

	/// <summary>
	/// Rows instantiated once and reused across Shows; the pool only grows, up to the size of
	/// skillLevels.
	/// </summary>
	private List<GameObject> itemPool = new List<GameObject>();
	
	// 本地玩家等级
	private long playerLevel;

    // 玩家当前钻石数量
    private long diamond;

    // 技能Buff列表
    private List<string> skillBuffIds = new List<string>();

    /// 当前选中的技能信息
    private SkillConfig skillConfig = null;
    /// 当前技能所需的玩家等级
    private long RequiredLevel = 0;

    // 当前技能升级价格
    private long diamondPrice = 0;

	public override void Create() 
	{
		base.Create();

        this.upgradeButton = this.transform.Find("RightPanel/Button_Upgrade").GetComponent<Button>();
        this.skillLevelText = this.transform.Find("RightPanel/Image_ItemIco/SkillLevel_Text").GetComponent<Text>();
		this.skillNameText = this.transform.Find("MiddlePanel/ItemBar/ContentGrid").GetComponent<Text>();
        this.skillItemGrid = this.transform.Find("RightPanel/Panel_Skill");
		
        this.requiredLevelText = this.transform.Find("RightPanel/Item_Name").GetComponent<Text>();

        this.playerLevelText = this.transform.Find("RightPanel/Item_QualitySetting_Text").GetComponent<Text>();

        this.skillItemPrefab = AssetManager.Load(ResourcePath.UIItemPath + "SkillItem") as GameObject;

		// Each of the three loops finds seven rows by the suffixes 0 to 6, and that count of seven
		// caps how many stat rows ShowSkillDetail can display.
		for (int i = 0; i < 7; i++)
		{
            this.valueTexts.Add(this.transform.Find("RightPanel/SkillValueLabel_Grid/Skill_Label" + i).GetComponent<Text>());
		}

		for (int i = 0; i < 7; i++)
		{
            // labelTexts holds the Text inside each row object, and the row itself is shown and
            // hidden through that Text's parent.
            this.labelTexts.Add(this.transform.Find("RightPanel/SkillValueLabel_Grid/Skill_Value_Label" + i + "/Text").GetComponent<Text>());
		}

        for (int i = 0; i < 7; i++) {
            this.incValueTexts.Add(this.transform.Find("RightPanel/SkillValueLabel_Grid/Skill_IncValueLabel" + i).GetComponent<Text>());
        }

		// 初始化当前技能、技能Buff
        this.InitData();

        this.upgradeButton.onClick.AddListener(() => {
            string popupText = "";
            // With no upgrade price the button only shows a hint; otherwise a confirm popup opens
            // whose confirm callback does nothing.
            if (diamondPrice == 0)
            {
                popupText = "tid_purchased_skill";
                UIManager.ShowPopup(PopupType.HintPopup, popupText, null, null);
            }
            else
            {
                popupText = "tid_upgrade_skill";
                UIManager.ShowPopup(PopupType.ConfirmPopup, popupText, () => { }, null);
            }

            GameMain.PlaySound(GlobalVar.AudioId.Inside);
        });
	}
	
	public override void Show()
	{
		// 数据初始化
		this.CreateSkillItems();

        // Paired with the removal in Hide, so the panel reacts to player changes only while it is
        // visible.
        PlayerManager.Instance.onPlayerInfoChanged.AddListener(this.OnPlayerInfoChanged);

		base.Show();
	}
	
	public override void Hide()
	{
        PlayerManager.Instance.onPlayerInfoChanged.RemoveListener(this.OnPlayerInfoChanged);
		base.Hide();
	}

    private void PlayClickSound()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    private void OnPlayerInfoChanged()
    {
        // Reuses the skill and required level stored by the last toggle selection, so it expects a
        // skill to have been selected already.
        this.diamond = PlayerManager.Instance.PlayerData.diamond;
        this.playerLevel = PlayerManager.Instance.PlayerInfo.level;
        this.ShowSkillDetail(skillConfig, RequiredLevel);
    }

	private void CreateSkillItems()
	{
        skillItems.Clear();

		// 玩家等级
        long level = PlayerManager.Instance.PlayerInfo.level;

		// 补足技能行Item
        while (itemPool.Count < skillLevels.Count)
        {
            GameObject newItem = GameObject.Instantiate(skillItemPrefab);
            newItem.transform.SetParent(skillItemGrid, false);
            itemPool.Add(newItem);
        }

        // itemIndex walks itemPool in step with the enumeration of skillLevels, so the n-th skill
        // gets the n-th pooled row.
        int itemIndex = 0;
		foreach (var item in skillLevels)
		{
            var _self = this;
            SkillConfig currentSkillConfig = ConfigManager.GetSkillConfig(item.Key);
            var key = item.Key;
            // The power-up config id is the skill id with "Skill" replaced by "PowerUp"; its
            // RequiredLevel decides the dimming below and the level shown on selection.
            PowerUpRandConfig powerUpRandConfig = ConfigManager.GetPowerUpRandConfig(key.Replace("Skill", "PowerUp"));
			GameObject itemObj = itemPool[itemIndex];

            UnityEngine.UI.Image itemIco = itemObj.transform.Find("Image_ItemIco").GetComponent<UnityEngine.UI.Image>();
            itemIco.overrideSprite = AtlasManager.LoadSprite(currentSkillConfig.Icon);

            itemObj.transform.Find("Item_Select/Item_SubName_Text").GetComponent<Text>().text = currentSkillConfig.Name;
            itemObj.transform.Find("Item_Select").GetComponent<UnityEngine.UI.Toggle>().group = skillItemGrid.GetComponent<UnityEngine.UI.ToggleGroup>();

            // 是否解锁了
            CanvasGroup canvasGroup = itemObj.GetComponent<CanvasGroup>();
            // Skills above the player's level are drawn at half opacity but stay selectable,
            // because the toggle handler is attached either way.
            if (powerUpRandConfig.RequiredLevel > level)
            {
                canvasGroup.alpha = 0.5f;
            }
            else 
            {
                canvasGroup.alpha = 1.0f;
            }

            // Pooled rows keep their toggle listeners between Shows, so old handlers are removed
            // first; otherwise each Show would stack one more call to ShowSkillDetail.
            itemObj.transform.Find("Item_Select").GetComponent<UnityEngine.UI.Toggle>().onValueChanged.RemoveAllListeners();
            // The handler captures this iteration's config, power-up config and row. Turning on
            // stores the required level for OnPlayerInfoChanged, redraws the detail, brightens the
            // icon to 1.2 and scales it to 1.1 over 0.2 seconds; turning off tweens both back to
            // 1.
            itemObj.transform.Find("Item_Select").GetComponent<UnityEngine.UI.Toggle>().onValueChanged.AddListener((isOn) => {
                ColorTune colorTune = itemIco.GetComponent<ColorTune>();
                if (isOn)
                {
                    _self.RequiredLevel = powerUpRandConfig.RequiredLevel;
                    _self.ShowSkillDetail(currentSkillConfig, powerUpRandConfig.RequiredLevel);
                    DOTween.To(() => colorTune.Brightness, (x) => colorTune.Brightness = x, 1.2f, 0.2f);
                    itemObj.transform.Find("Image_ItemIco").DOScale(1.1f, 0.2f);
                    GameMain.PlaySound(GlobalVar.AudioId.Inside);
                }
                else
                {
                    itemObj.transform.Find("Image_ItemIco").DOScale(1f, 0.2f);
                    DOTween.To(() => colorTune.Brightness, (x) => colorTune.Brightness = x, 1f, 0.2f);
                }
            });

			// 当前技能
            skillItems.Add(item.Key, itemObj);
            itemIndex++;
		}
		
		if (skillItems.Count > 0)
		{
            // Unity's Toggle fires onValueChanged only when the value changes, so this shows the
            // first skill's detail only if its toggle was off; the ToggleGroup turns the other
            // toggles off.
            skillItems[skillItems.Keys.First()].transform.Find("Item_Select").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		}
	}

	// 初始化当前技能、技能Buff
    private void InitData()
    {
        // Both lists are cleared first, so the Count check below always passes here, and every
        // upgradable skill starts at level 1.
        skillBuffIds.Clear();
        // 当前可升级的列表
        skillLevels.Clear();
        diamondPrice = 0;
    	// 钻石数量赋予
        this.diamond = PlayerManager.Instance.PlayerData.diamond;
        this.playerLevel = PlayerManager.Instance.PlayerInfo.level;

        if (skillLevels.Count == 0)
        {
            var skillIds = ConfigManager.GetSkillIds();
            for (int i = 0; i < skillIds.Length; i++)
            {
                string id = skillIds[i];
                SkillConfig config = ConfigManager.GetSkillConfig(id);
                // Only skills with Upgradable equal to 1 are listed; ContainsKey keeps a repeated
                // id from making Add throw.
                if (config.Upgradable == 1 && !skillLevels.ContainsKey(id))
                {
                    skillLevels.Add(id, 1);
                }
            }
        }

        this.playerLevel -= diamondPrice;

        // Every buff id is kept; ShowSkillDetail later picks a skill's buffs out of this list by
        // id.
        var buffIds = ConfigManager.GetBuffIds();
        for (int i = 0; i < buffIds.Length; i++)
        {
            skillBuffIds.Add(buffIds[i]);
        }
    }

    // 切换技能
    private void ShowSkillDetail(SkillConfig skillConfig, long requiredLevel)
    {
        // Stored so OnPlayerInfoChanged can redraw the same skill later.
        this.skillConfig = skillConfig;

        // 钻石足够时才可升级
        this.upgradeButton.interactable = this.diamond >= 50;

		// 技能等级
        long level = skillLevels[skillConfig.ID];

		// 隐藏技能展示行
		for (int i = 0; i < valueTexts.Count; i++)
		{
            // All rows are hidden first so rows left over from a skill with more stats disappear;
            // AddStatRow only ever turns rows on.
            valueTexts[i].gameObject.SetActive(false);
		}
        for (int i = 0; i < labelTexts.Count; i++)
        {
            labelTexts[i].transform.parent.gameObject.SetActive(false);
        }
        for (int i = 0; i < incValueTexts.Count; i++)
        {
            incValueTexts[i].gameObject.SetActive(false);
        }

		// 技能名称
        this.skillNameText.text = skillConfig.Name;
        // 解锁所需等级
        this.requiredLevelText.text = "Lv." + requiredLevel + " required";
        // Reads the player's level fresh from PlayerManager, while the bracketed level below uses
        // the cached playerLevel field; the requirement text is blank once the requirement is met.
        if (PlayerManager.Instance.PlayerInfo.level >= requiredLevel)
        {
            this.requiredLevelText.text = string.Empty;
        }
        this.playerLevelText.text = "(Lv." + playerLevel.ToString() + ")";

        // index counts the filled rows. The description always takes row 0, then each nonzero stat
        // adds a row in the order Energy, Damage, Range, Radius, Duration, Cost, then buffs, and
        // any row past the seventh is dropped.
        int index = 0;
        // 描述
        AddStatRow(ref index, level, null, skillConfig.Desc, null);

        if (skillConfig.EnergyCharge != 0)
        {
            AddStatRow(ref index, level, "Energy", Utility.ColorText(Palette.White, skillConfig.EnergyCharge.ToString()), null);
        }

        if (skillConfig.Damage != 0)
        {
            if (skillConfig.DamageDelta != 0)
            {
                // The level adds whole deltas on top of the base, so level 1 already includes one:
                // Damage 100 with DamageDelta 20 at level 1 gives 120, shown with +20.
                AddStatRow(ref index, level, "Damage", Utility.ColorText(Palette.White, (skillConfig.Damage + skillConfig.DamageDelta * level).ToString()), Utility.ColorText(Palette.Lime_Common, "+" + skillConfig.DamageDelta.ToString()));
            }
            else
            {
                AddStatRow(ref index, level, "Damage", Utility.ColorText(Palette.White, (skillConfig.Damage + skillConfig.DamageDelta * level).ToString()), null);
            }
        }
        
        if (skillConfig.AttackRange != 0)
        {
            AddStatRow(ref index, level, "Range", Utility.ColorText(Palette.White, skillConfig.AttackRange.ToString()) + "m", null);
		}

        if (skillConfig.DamageRadius != 0)
        {
            if (skillConfig.DamageRadiusDelta != 0)
            {
                AddStatRow(ref index, level, "Radius", Utility.ColorText(Palette.White, (skillConfig.DamageRadius + skillConfig.DamageRadiusDelta * level).ToString()) + "m", Utility.ColorText(Palette.Lime_Common, "+" + skillConfig.DamageRadiusDelta.ToString()));
            }
            else
            {
                AddStatRow(ref index, level, "Radius", Utility.ColorText(Palette.White, (skillConfig.DamageRadius + skillConfig.DamageRadiusDelta * level).ToString()) + "m", null);
            }
        }

        if (skillConfig.Duration != 0)
        {
            // Durations are stored in milliseconds and shown in seconds: Duration 3000 with
            // DurationDelta 500 at level 1 gives 3.5s, shown with +0.5.
            float duration = (skillConfig.Duration + skillConfig.DurationDelta * level) / 1000f;
            if (skillConfig.DurationDelta != 0)
            {
                float durationDelta = skillConfig.DurationDelta / 1000f;
                AddStatRow(ref index, level, "Duration", Utility.ColorText(Palette.White, duration.ToString()) + "s", Utility.ColorText(Palette.Lime_Common, "+" + durationDelta.ToString()));
            }
            else
            {
                AddStatRow(ref index, level, "Duration", Utility.ColorText(Palette.White, duration.ToString()) + "s", null);
            }
        }

        if (skillConfig.Consume != 0)
        {
            AddStatRow(ref index, level, "Cost", Utility.ColorText(Palette.White, skillConfig.Consume.ToString()), null);
        }

        // 技能附带的Buff
        for (int buffIndex = 0; buffIndex < 4; buffIndex++)
        {
            // For each slot from 0 to 3, the buff id must equal the skill id, an underscore and
            // the slot number, such as ID_0; this loop scans every buff id for that match.
            for (int j = 0; j < skillBuffIds.Count; j++)
            {
                if (skillBuffIds[j] != skillConfig.ID + "_" + buffIndex)
                {
                    continue;
                }

                BuffConfig buffConfig = ConfigManager.GetBuffConfig(skillBuffIds[j]);
                // A Value of "-1" returns from the whole method, so no later buff slot is shown
                // either.
                if (buffConfig.Value == "-1")
                {
                    return;
                }

                // Buffs whose Property is "dt" show a duration in seconds, are skipped when
                // Duration is zero or less, and never reach the value parsing below.
                if (buffConfig.Property == "dt")
                {
                    if (buffConfig.Duration <= 0)
                    {
                        continue;
                    }

                    if (buffConfig.DurationDelta == 0)
                    {
                        float buffDuration = buffConfig.Duration / 1000f;
                        AddStatRow(ref index, level, buffConfig.Desc, Utility.ColorText(Palette.White, buffDuration.ToString()) + "s", null);
                    }
                    else
                    {
                        float buffDuration = (buffConfig.Duration + buffConfig.DurationDelta * level) / 1000f;
                        float buffDurationDelta = buffConfig.DurationDelta / 1000f;
                        AddStatRow(ref index, level, buffConfig.Desc, Utility.ColorText(Palette.White, buffDuration.ToString()) + "s", Utility.ColorText(Palette.Lime_Common, "+" + buffDurationDelta.ToString()));
                    }
                    continue;
                }

                // The positions of "%" and "-" decide how the strings are stripped before parsing;
                // Remove(percentIndex) drops the "%" and everything after it.
                int percentIndex = buffConfig.Value.IndexOf("%");
                int signIndex = buffConfig.Value.IndexOf("-");
                int deltaPercentIndex = buffConfig.ValueDelta.IndexOf("%");
                int deltaSignIndex = buffConfig.ValueDelta.IndexOf("-");
                // A delta without "%" (such as "0") is parsed as it stands.
                string deltaText = deltaPercentIndex >= 0 ? buffConfig.ValueDelta.Remove(deltaPercentIndex) : buffConfig.ValueDelta;

                float value;
                float delta;
                if (percentIndex >= 0)
                {
                    // Without a leading "-", Value is parsed as it stands. A leading "-" is
                    // removed here and added back as text when the row is shown, so "-10%" with
                    // "-2%" parses to 10 and 2.
                    if (signIndex != 0)
                    {
                        value = float.Parse(buffConfig.Value.Remove(percentIndex));
                        delta = float.Parse(deltaText);
                    }
                    else if (deltaSignIndex >= 0)
                    {
                        value = float.Parse(buffConfig.Value.Remove(percentIndex).Remove(signIndex, 1));
                        delta = float.Parse(deltaText.Remove(deltaSignIndex, 1));
                    }
                    else
                    {
                        value = float.Parse(buffConfig.Value.Remove(percentIndex).Remove(signIndex, 1));
                        delta = float.Parse(deltaText);
                    }
                }
                else
                {
                    // Without "%", both strings go whole to float.Parse, so any leading minus
                    // stays in the number.
                    value = float.Parse(buffConfig.Value);
                    delta = float.Parse(buffConfig.ValueDelta);
                }

                // Plain numbers show value plus delta times level: "30" with "10" at level 1 gives
                // 40, shown with +10.
                if (percentIndex < 0 && signIndex < 0)
                {
                    float currentValue = value + delta * level;
                    AddStatRow(ref index, level, buffConfig.Desc, Utility.ColorText(Palette.White, currentValue.ToString()), Utility.ColorText(Palette.Lime_Common, "+" + buffConfig.ValueDelta));
                }
                else if (buffConfig.ValueDelta == "0")
                {
                    // A delta of exactly "0" shows a flat percentage with no increment text.
                    if (signIndex >= 0)
                    {
                        AddStatRow(ref index, level, buffConfig.Desc, Utility.ColorText(Palette.White, "-" + value.ToString() + "%"), null);
                    }
                    else
                    {
                        AddStatRow(ref index, level, buffConfig.Desc, Utility.ColorText(Palette.White, value.ToString() + "%"), null);
                    }
                }
                else
                {
                    float currentValue = value + delta * level;
                    // A negative percentage prints "-" before the grown magnitude and shows
                    // ValueDelta as written: "-10%" with "-2%" at level 1 gives -12%, shown with
                    // -2%.
                    if (signIndex >= 0)
                    {
                        AddStatRow(ref index, level, buffConfig.Desc, Utility.ColorText(Palette.White, "-" + currentValue.ToString() + "%"), Utility.ColorText(Palette.Lime_Common, buffConfig.ValueDelta));
                    }
                    else
                    {
                        AddStatRow(ref index, level, buffConfig.Desc, Utility.ColorText(Palette.White, currentValue.ToString() + "%"), Utility.ColorText(Palette.Lime_Common, "+" + buffConfig.ValueDelta));
                    }
                }
            }
        }
    }

	/// <summary>
	/// Shows the next stat row and moves index on by one; rows past the seven found in Create are
	/// not shown.
	/// </summary>
	private void AddStatRow(ref int index, long level, string skillDesc, string val, string nextVal)
	{
		// Returning before index moves leaves it at the row count, so every later call returns
		// here as well.
		if (index >= labelTexts.Count)
		{
			return;
		}
		labelTexts[index].transform.parent.gameObject.SetActive(true);
		labelTexts[index].text = skillDesc;
        valueTexts[index].gameObject.SetActive(true);
		valueTexts[index].text = val;
		// A null nextVal leaves the increment text hidden, because ShowSkillDetail hid it
		// beforehand.
		if (nextVal != null)
		{
			incValueTexts[index].gameObject.SetActive(true);
			incValueTexts[index].text = nextVal;
		}
		index += 1;
    }
}

/*
 * Builds a campaign-selection panel from player star totals and campaign and stage configs. Create
 * sums the player's stars, loads campaign and stage configs, creates one toggle per stage, and
 * picks the stage whose star bracket the total falls into. Turning a stage toggle on fills a
 * reusable pool of level cards in the content grid. Each card is locked or unlocked by the stage's
 * star requirement and by whether the previous campaign in the same stage has stars. A separate
 * game-level toggle replaces the cards with a single card for maxLevelConfig, while Show replays
 * the content tween and re-fires the active toggle.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Google.Protobuf.Collections;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class PersonalGamePanel : UIControllerBase
{
    /// <summary>
    /// Parent for the stage-toggle container built in CreateBigToggles; DisableScrollIfFits and
    /// InitBigToggleTweens read its size and children.
    /// </summary>
    Transform level;
    Transform diffImg;
    Scrollbar scrollBar;
    Toggle gameLevelToggle;
    /// <summary>
    /// Holds the LevelBgPrefab asset loaded in Create, which is instantiated for every level card;
    /// the three prefab field names do not match the assets loaded into them.
    /// </summary>
    GameObject bigGo;
    /// <summary>
    /// Holds the BigTogPrefab asset, used once per CreateBigToggles call as the container for the
    /// stage toggles.
    /// </summary>
    GameObject smallGo;

    /// <summary>
    /// Holds the LittleTogPrefab asset, instantiated once per stage as a stage toggle.
    /// </summary>
    GameObject levelBg;
    Toggle lastSelectedTog;
    Transform star;
    Text lebourNumTex;
    Text starPowerLayerTex;
    Text starPowerLayerTex2;
    Transform starPowerLayerImg;
    Transform statstarPower;
    CampaignConfig personalGamePanelSelectCfg;
    List<CampaignConfig> bigConfigList = new List<CampaignConfig>();
    CampaignConfig configForGameLevelToggle;

    /// <summary>
    /// Maps a campaign id to its basic plus both extra star counts; when an id appears twice in the
    /// player data, the first entry is kept.
    /// </summary>
    Dictionary<string, int> getCampaignId2starDict = new Dictionary<string, int>();
    List<Transform> spriteStarList = new List<Transform>();
    List<Transform> spriteStarList2 = new List<Transform>();
    RepeatedField<CampaignData> campaignDataList;
    int starSum;
    /// <summary>
    /// Receives stageConfigList itself as its only element, so stageListAll[0] and stageConfigList
    /// are the same list.
    /// </summary>
    List<List<CampaignStageConfig>> stageListAll = new List<List<CampaignStageConfig>>();
    /// <summary>
    /// Runs parallel to stageConfigList: entry r holds every campaign whose Stage equals
    /// stageConfigList[r].ID, in GetCampaignIds order.
    /// </summary>
    List<List<CampaignConfig>> campaignListAll = new List<List<CampaignConfig>>();

    List<CampaignStageConfig> stageConfigList = new List<CampaignStageConfig>();
    /// <summary>
    /// Pool of level cards; it only grows, and cards beyond the current stage's count are hidden
    /// rather than destroyed.
    /// </summary>
    List<GameObject> listLitObj = new List<GameObject>();
    /// <summary>
    /// All campaign configs in GetCampaignIds order, except the one set aside as maxLevelConfig; a
    /// card's position here decides which campaign counts as its predecessor.
    /// </summary>
    List<CampaignConfig> LittleconfigToggleList = new List<CampaignConfig>();
    /// <summary>
    /// Stage id to stage toggle object; SelectCurrentToggle and UpdateChild look toggles up here.
    /// </summary>
    Dictionary<string, GameObject> CamasginIdToLittleToggleDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Campaign id to the first pooled card that displayed it; later reuse of that card for another
    /// campaign does not update the entry.
    /// </summary>
    Dictionary<string, GameObject> StageKeyDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// The campaign config set aside by the ID test in InitCampaignConfigs (the last matching one
    /// wins), shown by the game-level toggle.
    /// </summary>
    CampaignConfig maxLevelConfig;
    /// <summary>
    /// The single card built by the game-level toggle; a stage toggle turning on destroys it.
    /// </summary>
    GameObject lastSelectedBig;
    CampaignStageConfig campaignStageConfForGameLevelToggle;
    /// <summary>
    /// The stage toggle last turned on; Show switches it off and on again to rebuild the cards.
    /// </summary>
    Toggle activeToggle;
    /// <summary>
    /// Star total over all campaign data, compared against each stage's StarNeeded; duplicate ids
    /// are all counted here, unlike in getCampaignId2starDict.
    /// </summary>
    long allStarLess;

    /// <summary>
    /// Content position and grid spacing captured in Create so PlayContentAnimation can animate
    /// back to them.
    /// </summary>
    Vector3 parentPos;
    Vector2 gridPadding;
    Tween contentTween;
    /// <summary>
    /// Title y position recorded in Create and passed back to PanelTitleAnimation in Show.
    /// </summary>
    float NameToPlace;

    public override void Create()
    {
        // The background's AspectRatioFitter is enabled before base.Create runs.
        AspectRatioFitter fitter = transform.Find("Popup/Popup1/BackgroundImg").GetComponent<AspectRatioFitter>();
        fitter.enabled = true;
        base.Create();
        // Starts as a non-null empty object, so the first stage toggle that turns on has something
        // to destroy.
        lastSelectedBig = new GameObject();
        level = transform.Find("");
        smallGo = AssetManager.Load(ResourcePath.UIItemPath + "BigTogPrefab") as GameObject;
        levelBg = AssetManager.Load(ResourcePath.UIItemPath + "LittleTogPrefab") as GameObject;
        bigGo = AssetManager.Load(ResourcePath.UIItemPath + "LevelBgPrefab") as GameObject;
        diffImg = transform.Find("AllGameLevelPanel/Viewport/Content");
        scrollBar = transform.Find("AllGameLevelPanel/ScrollBar").GetComponent<Scrollbar>();
        // Captured before any tween moves the content or changes its spacing.
        parentPos = diffImg.transform.position;
        gridPadding = diffImg.GetComponent<GridLayoutGroup>().spacing;
        star = transform.Find("LittlePanel/LittleStarImg");
        lebourNumTex = transform.Find("AllGameLevelPanel/AimArea/TipArea/LeftNumTex").GetComponent<Text>();
        starPowerLayerImg = lebourNumTex.transform.Find("FarmDataPanel/FarmLink");
        starPowerLayerTex = transform.Find("AllGameLevelPanel/AimArea/AllStarText").GetComponent<Text>();
        starPowerLayerTex2 = starPowerLayerTex.transform.Find("FarmDataPanel/AllStarText2").GetComponent<Text>();
        gameLevelToggle = transform.Find("").GetComponent<Toggle>();
        statstarPower = transform.Find("Popup/Popup1/LayerBg");

        // Example: a campaign with basic_stars 3, extra_stars1 1 and extra_stars2 0 adds 4 to
        // allStarLess.
        RepeatedField<CampaignData> dataList = Singleton<PlayerManager>.Instance.CampaignDataList;
        for (int d = 0; d < dataList.Count; d++)
        {
            CampaignData campaignData = dataList[d];
            int currentRank = campaignData.basic_stars + campaignData.extra_stars1 + campaignData.extra_stars2;
            allStarLess += currentRank;
        }

        // Fills stageConfigList, which the bracket search below needs, and creates the stage
        // toggles that SelectCurrentToggle turns on.
        InitCampaignConfigs();

        // Finds the stage whose [StarNeeded, next StarNeeded) range holds allStarLess. Example:
        // thresholds 0, 10, 25 and a total of 12 match index 1 and stop the loop. A total of 30,
        // or a total below the first threshold, matches nothing and ends in the last-index branch.
        for (int i = 0; i < stageConfigList.Count; i++)
        {
            // On the last index, picks the last stage, or the one before it when the last is not
            // enabled.
            if (i + 1 >= stageConfigList.Count)
            {
                if (stageConfigList[stageConfigList.Count - 1].Enable != 1)
                {
                    campaignStageConfForGameLevelToggle = stageConfigList[stageConfigList.Count - 2];
                }
                else
                {
                    campaignStageConfForGameLevelToggle = stageConfigList[stageConfigList.Count - 1];
                }

                continue;
            }

            if (allStarLess < stageConfigList[i].StarNeeded || allStarLess >= stageConfigList[i + 1].StarNeeded)
            {
                continue;
            }

            // A matched stage that is not enabled falls back to the previous stage, clamped at
            // index 0.
            if (stageConfigList[i].Enable != 1)
            {
                campaignStageConfForGameLevelToggle = stageConfigList[i - 1 < 0 ? 0 : i - 1];
            }
            else
            {
                campaignStageConfForGameLevelToggle = stageConfigList[i];
            }

            break;
        }

        gameLevelToggle.group = transform.Find("").GetComponent<ToggleGroup>();
        // Clearing listeners first keeps repeated Create calls from stacking handlers.
        gameLevelToggle.onValueChanged.RemoveAllListeners();
        gameLevelToggle.onValueChanged.AddListener(OnGameLevelToggleChanged);
        StartCoroutine(DisableScrollIfFits());
        // Must run after the stage toggles exist, because it reads CamasginIdToLittleToggleDict.
        SelectCurrentToggle();
        // The y position is read before PanelTitleAnimation is called with -36.
        NameToPlace = statstarPower.position.y;
        Utility.PanelTitleAnimation(statstarPower, -36f, false);
    }

    /// <summary>
    /// After one second, disables the ScrollRect on level's parent when the parent is taller than
    /// level.
    /// </summary>
    private IEnumerator DisableScrollIfFits()
    {
        yield return new WaitForSeconds(1f);
        RectTransform levelRect = level as RectTransform;
        RectTransform parentRect = level.transform.parent.GetComponent<RectTransform>();
        if (parentRect.rect.size.y > levelRect.rect.size.y)
        {
            parentRect.GetComponent<ScrollRect>().enabled = false;
        }
    }

    /// <summary>
    /// Turns on the stage toggle for the selected level, or for the stage picked in Create when no
    /// level is selected. Setting isOn false then true raises onValueChanged even when the toggle
    /// was already on.
    /// </summary>
    private void SelectCurrentToggle()
    {
        if (string.IsNullOrEmpty(GlobalData.instance.currentLevelId))
        {
            if (campaignStageConfForGameLevelToggle != null &&
                CamasginIdToLittleToggleDict.ContainsKey(campaignStageConfForGameLevelToggle.ID))
            {
                CamasginIdToLittleToggleDict[campaignStageConfForGameLevelToggle.ID].GetComponent<Toggle>().isOn = false;
                CamasginIdToLittleToggleDict[campaignStageConfForGameLevelToggle.ID].GetComponent<Toggle>().isOn = true;
            }

            return;
        }

        // A selected level maps to its stage through the campaign config, so the stage that
        // contains the last chosen level reopens.
        CampaignConfig campaignConfig = ConfigManager.GetCampaignConfig(GlobalData.instance.currentLevelId);
        CampaignStageConfig stageConfigForGameLevelToggle = ConfigManager.GetCampaignStageConfig(campaignConfig.Stage);
        CamasginIdToLittleToggleDict[stageConfigForGameLevelToggle.ID].GetComponent<Toggle>().isOn = false;
        CamasginIdToLittleToggleDict[stageConfigForGameLevelToggle.ID].GetComponent<Toggle>().isOn = true;
    }

    /// <summary>
    /// Replays the title and content animations; re-firing activeToggle rebuilds the cards through
    /// OnStageToggleChanged.
    /// </summary>
    public override void Show()
    {
        base.Show();
        Utility.PanelTitleAnimation(statstarPower, NameToPlace, true);
        GlobalData.windowType = WindowType.PersonalGamePanel;
        if (activeToggle != null)
        {
            activeToggle.isOn = false;
            activeToggle.isOn = true;
        }

        PlayContentAnimation();
    }

    /// <summary>
    /// Kills the content move tween and the spacing tween, so their callbacks stop touching the
    /// grid while hidden.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        diffImg.DOKill();
        contentTween.Kill();
        Utility.PanelTitleAnimation(statstarPower, -36f, false);
    }

    /// <summary>
    /// Makes the "Flagds" marker visible only on the stage toggle chosen in Create; if that marker
    /// is already active, nothing changes.
    /// </summary>
    public override void UpdateChild()
    {
        base.UpdateChild();
        if (campaignStageConfForGameLevelToggle == null ||
            !CamasginIdToLittleToggleDict.ContainsKey(campaignStageConfForGameLevelToggle.ID))
        {
            return;
        }

        Transform flag = CamasginIdToLittleToggleDict[campaignStageConfForGameLevelToggle.ID].transform.Find("Flagds");
        if (flag.gameObject.activeSelf)
        {
            return;
        }

        foreach (KeyValuePair<string, GameObject> kvp in CamasginIdToLittleToggleDict)
        {
            kvp.Value.transform.Find("Flagds").gameObject.SetActive(false);
        }

        flag.gameObject.SetActive(true);
    }

    /// <summary>
    /// Configures each pooled card for a campaign in littleCfg and binds its click to open
    /// PersonalReadyPanel with that config.
    /// </summary>
    private void RefreshLittleToggles(List<CampaignConfig> littleCfg, List<GameObject> objList, int bigIndex)
    {
        for (int i = 0; i < littleCfg.Count; i++)
        {
            // A per-iteration copy is needed because the click delegate captures it.
            int index = i;
            objList[i].SetActive(true);
            objList[i].transform.Find("imgMask/PicImage").GetComponent<ColorTune>().Satruation = 1f;
            objList[i].transform.Find("imgMask/PicImage").GetComponent<ColorTune>().Brightness = 1f;
            if (!StageKeyDict.ContainsKey(littleCfg[index].ID))
            {
                StageKeyDict.Add(littleCfg[index].ID, objList[index]);
            }

            objList[index].GetComponent<Button>().onClick.RemoveAllListeners();
            objList[i].GetComponent<Button>().onClick.AddListener(delegate
            {
                GameMain.PlaySound(GlobalVar.AudioId.Appear, false);
                GlobalData.instance.currentLevelId = littleCfg[index].ID;
                personalGamePanelSelectCfg = littleCfg[index];
                GlobalData.instance.currentLevelConfig = personalGamePanelSelectCfg;
                UIManager.ShowUI(UIInfo.PersonalReadyPanel, true);
                PersonalReadyPanel readyPanel = UIManager.Instance.m_currentController.GetComponent<PersonalReadyPanel>();
                readyPanel.InitData(personalGamePanelSelectCfg);
            });
            // The previous campaign in LittleconfigToggleList is the predecessor. At index 0, prev
            // clamps to the card itself, so the first campaign is never gated by a predecessor.
            int currentCampaignId = LittleconfigToggleList.IndexOf(littleCfg[i]);
            int prevCampaignId = currentCampaignId - 1 >= 0 ? currentCampaignId - 1 : 0;
            string prevId = LittleconfigToggleList[prevCampaignId].ID;
            objList[i].transform.Find("imgMask/HeadImage").gameObject.SetActive(false);
            CampaignStageConfig StageCfg = ConfigManager.GetCampaignStageConfig(littleCfg[i].Stage);
            // Once the stage's star requirement is met, a card is locked only if its predecessor
            // is in the same stage and has no stars. Example: A and B in stage S1, then C in S2: B
            // needs stars on A, while C opens on the stage requirement alone.
            if (allStarLess >= StageCfg.StarNeeded)
            {
                starPowerLayerImg.gameObject.SetActive(false);
                starPowerLayerTex2.text = string.Empty;
                if (LittleconfigToggleList[prevCampaignId].Stage == littleCfg[i].Stage && prevCampaignId != currentCampaignId)
                {
                    if (getCampaignId2starDict.ContainsKey(prevId) && getCampaignId2starDict[prevId] > 0)
                    {
                        objList[index].GetComponent<Button>().interactable = true;
                        SetLittleItem(objList[i], littleCfg[index], false);
                        objList[i].transform.Find("imgMask/HeadImage").gameObject.SetActive(true);
                    }
                    else
                    {
                        objList[index].GetComponent<Button>().interactable = false;
                        SetLittleItem(objList[i], littleCfg[index], true);
                        objList[i].transform.Find("imgMask/PicImage").GetComponent<ColorTune>().Satruation = 0.3f;
                        objList[i].transform.Find("imgMask/PicImage").GetComponent<ColorTune>().Brightness = 0.7f;
                    }
                }
                else
                {
                    objList[index].GetComponent<Button>().interactable = true;
                    SetLittleItem(objList[i], littleCfg[index], false);
                    objList[i].transform.Find("imgMask/HeadImage").gameObject.SetActive(true);
                }
            }
            else
            {
                // When the requirement is unmet, shows the player's stars summed over all
                // campaigns against StarNeeded, for example "7/20". This overwrites the stage
                // total that ShowLittleItems just wrote, and the shared indicator ends in the
                // state the last card leaves it.
                int allStar = 0;
                foreach (int starCount in getCampaignId2starDict.Values)
                    allStar += starCount;
                starPowerLayerTex2.text = StringManager.GetString("");
                starPowerLayerTex.text = allStar + "/" + StageCfg.StarNeeded;
                starPowerLayerImg.gameObject.SetActive(true);
                objList[index].GetComponent<Button>().interactable = false;
                SetLittleItem(objList[i], littleCfg[index], true);
                objList[i].transform.Find("imgMask/PicImage").GetComponent<ColorTune>().Satruation = 0.3f;
                objList[i].transform.Find("imgMask/PicImage").GetComponent<ColorTune>().Brightness = 0.7f;
            }
        }
    }

    /// <summary>
    /// When locked, shows the lock label and star image and hides the head image; the "LittlePanel"
    /// child is hidden in both cases.
    /// </summary>
    private void SetLockState(GameObject item, bool locked)
    {
        item.transform.Find("").gameObject.SetActive(!locked);
        Transform littleStar = item.transform.Find("LittlePanel/LittleStarImg");
        littleStar.gameObject.SetActive(locked);
        littleStar.Find("").GetComponent<Text>().text = StringManager.GetString("");
        item.transform.Find("LockImage").gameObject.SetActive(locked);
        item.transform.Find("LockImage").GetComponent<Text>().text = StringManager.GetString("");
        item.transform.Find("LittlePanel").gameObject.SetActive(false);
        item.transform.Find("imgMask/HeadImage").gameObject.SetActive(!locked);
    }

    /// <summary>
    /// Fills a card with map icon, map name, sub-mode name and star slots; locked only controls the
    /// "FarmDataPanel/FarmLink" marker.
    /// </summary>
    private void SetLittleItem(GameObject item, CampaignConfig config, bool locked)
    {
        Transform picImage = item.transform.Find("imgMask/PicImage");
        picImage.Find("FarmDataPanel/FarmLink").gameObject.SetActive(locked);
        int starCount = 0;
        if (getCampaignId2starDict.ContainsKey(config.ID))
        {
            starCount = getCampaignId2starDict[config.ID];
        }

        MapConfig mapConfig = ConfigManager.GetMapConfig(config.Map);
        spriteStarList.Clear();
        spriteStarList2.Clear();
        // Five star slots, Panel0 to Panel4; the first starCount are shown. Example: 3 stars shows
        // Panel0 to Panel2, and more than 5 shows all five.
        for (int i = 0; i < 5; i++)
        {
            spriteStarList.Add(picImage.Find("Panel" + i + "/LittlePanel"));
            spriteStarList[i].gameObject.SetActive(starCount > i);
        }

        item.transform.Find("imgMask/PicImage").GetComponent<Image>().overrideSprite =
            AtlasManager.LoadSprite(mapConfig.MapIcon);
        // Appends an extra localized string to the map name when Reverse is 1.
        item.transform.Find("LockImage").GetComponent<Text>().text =
            mapConfig.ShowName + (config.Reverse != 1 ? string.Empty : StringManager.GetString(""));
        item.transform.Find("lineImage").gameObject.SetActive(true);
        Text starPowerText = item.transform.Find("lineImage").GetComponent<Text>();
        GameSubModeConfig subModeConfig = ConfigManager.GetGameSubModeConfig(config.SubMode);
        starPowerText.text = subModeConfig.ModeName;
        item.transform.Find("LittlePanel/LittleStarImg").gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates one container holding a toggle per stage. All toggles share one ToggleGroup, so only
    /// one stage is on at a time.
    /// </summary>
    private void CreateBigToggles(List<CampaignStageConfig> bigToglist, int bigIndex)
    {
        GameObject bigObj = Instantiate(smallGo);
        bigObj.transform.SetParent(level, false);
        bigObj.name = "" + bigIndex;
        for (int i = 0; i < bigToglist.Count; i++)
        {
            int index = i;
            GameObject littleTog = Instantiate(levelBg);
            // Only the first toggle created for a stage id is registered.
            if (!CamasginIdToLittleToggleDict.ContainsKey(bigToglist[index].ID))
            {
                CamasginIdToLittleToggleDict.Add(bigToglist[index].ID, littleTog);
            }

            littleTog.transform.SetParent(bigObj.transform, false);
            littleTog.transform.Find("").GetComponent<Text>().text = bigToglist[i].Title;
            littleTog.GetComponent<Toggle>().interactable = true;
            littleTog.GetComponent<Toggle>().group = transform.Find("").GetComponent<ToggleGroup>();
            littleTog.GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool isOn)
            {
                OnStageToggleChanged(littleTog, bigToglist, index, isOn);
            });
            // Stages with Enable 0 still get a toggle, but it is hidden and not interactable.
            if (bigToglist[index].Enable == 0)
            {
                littleTog.GetComponent<Toggle>().interactable = false;
                littleTog.SetActive(false);
            }
        }

        // Height grows 139 per stage, counting hidden ones. Example: 6 stages give 834.
        bigObj.GetComponent<LayoutElement>().preferredHeight = bigToglist.Count * 139;
    }

    /// <summary>
    /// On select, makes the toggle non-interactable so it cannot be clicked off, then fills the
    /// cards for campaignListAll[index]. That index works because campaignListAll is built in the
    /// same order as stageConfigList.
    /// </summary>
    private void OnStageToggleChanged(GameObject littleTog, List<CampaignStageConfig> bigToglist, int index, bool isOn)
    {
        Text title = littleTog.transform.Find("").GetComponent<Text>();
        // On deselect, restores interactability unless the stage is disabled, and dims the title
        // to size 42 at alpha 0.3.
        if (!isOn)
        {
            if (bigToglist[index].Enable != 0)
            {
                littleTog.GetComponent<Toggle>().interactable = true;
            }

            Utility.SetFontSizeAnimAndColor(title, 42, new Color(1f, 1f, 1f, 0.3f));
            return;
        }

        // Resets the scroll position whenever a stage is selected.
        scrollBar.value = 1f;
        littleTog.GetComponent<Toggle>().interactable = false;
        activeToggle = littleTog.GetComponent<Toggle>();
        ShowLittleItems(campaignListAll[index], index);
        star.gameObject.SetActive(true);
        lebourNumTex.text = bigToglist[index].Desc;
        // Removes the single game-level card so only the stage's pooled cards remain in the grid.
        if (lastSelectedBig != null)
        {
            Destroy(lastSelectedBig);
        }

        Utility.SetFontSizeAnimAndColor(title, 60, new Color(1f, 1f, 1f, 1f));
    }

    /// <summary>
    /// Shows configList in the card pool, growing the pool when needed, and writes the stage star
    /// total.
    /// </summary>
    private void ShowLittleItems(List<CampaignConfig> configList, int bigIndex)
    {
        for (int d = listLitObj.Count; d < configList.Count; d++)
        {
            GameObject obj = Instantiate(bigGo);
            obj.transform.SetParent(diffImg, false);
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            listLitObj.Add(obj);
        }

        int starCount = 0;
        int campaignCount = configList.Count;
        for (int i = 0; i < configList.Count; i++)
        {
            // Configs whose ID equals the literal tested here are dropped from the maximum and add
            // no stars. Example: four counted campaigns with 2, 5, 0 and 3 stars show "10/20".
            if (configList[i].ID == "")
            {
                campaignCount--;
            }
            else if (getCampaignId2starDict.ContainsKey(configList[i].ID))
            {
                starCount += getCampaignId2starDict[configList[i].ID];
            }
        }

        starPowerLayerTex.gameObject.SetActive(true);
        starPowerLayerTex.text = starCount.ToString() + "/" + (campaignCount * 5);
        RefreshLittleToggles(configList, listLitObj, bigIndex);
        // Cards left over from a larger earlier stage are hidden.
        for (int m = configList.Count; m < listLitObj.Count; m++)
        {
            listLitObj[m].SetActive(false);
        }
    }

    /// <summary>
    /// Drops the content 25 units with grid spacing at 300, moves it back up over 0.3 seconds, then
    /// after a 0.1 second delay tweens spacing down to 136. Scrolling is disabled until the spacing
    /// tween finishes.
    /// </summary>
    private void PlayContentAnimation()
    {
        float spacingY = 300f;
        // Killing earlier tweens first stops a repeated Show from running two sets of tweens on
        // the grid.
        DOTween.Kill(diffImg, false);
        contentTween.Kill();
        diffImg.GetComponent<GridLayoutGroup>().spacing = new Vector2(gridPadding.x, spacingY);
        diffImg.GetComponentInParent<ScrollRect>().enabled = false;
        diffImg.transform.position = new Vector3(parentPos.x, parentPos.y - 25f, parentPos.z);
        diffImg.DOMoveY(parentPos.y, 0.3f).SetEase(Ease.OutQuart);
        contentTween = DOTween.To(() => spacingY, value => spacingY = value, 136f, 0.3f)
                              .SetDelay(0.1f)
                              .OnUpdate(delegate
                              {
                                  diffImg.GetComponent<GridLayoutGroup>().spacing = new Vector2(gridPadding.x, spacingY);
                              })
                              .OnComplete(delegate
                              {
                                  // Unity's object check skips re-enabling if the content was
                                  // destroyed before the tween completed.
                                  if (diffImg)
                                  {
                                      diffImg.GetComponentInParent<ScrollRect>().enabled = true;
                                  }
                              });
    }

    /// <summary>
    /// For the first half of level's children, named "0", "1" and so on, grows each child's
    /// LayoutElement from zero size and plays it forward or backward as its toggle changes.
    /// Auto-kill is off so the tween can be replayed, and only child "0" starts playing.
    /// </summary>
    private void InitBigToggleTweens()
    {
        for (int i = 0; i < level.childCount / 2; i++)
        {
            Tweener tween = level.Find("" + i).GetComponent<LayoutElement>()
                                 .DOPreferredSize(new Vector2(0f, 0f), 0f).From();
            tween.SetAutoKill(false);
            if (i != 0)
            {
                tween.Pause();
            }

            level.Find("" + i + "").GetComponent<Toggle>().onValueChanged.AddListener(delegate(bool isOn)
            {
                if (isOn)
                {
                    tween.PlayForward();
                }
                else
                {
                    tween.PlayBackwards();
                }
            });
        }
    }

    /// <summary>
    /// Builds the star dictionary, the campaign list, the stage list and the per-stage campaign
    /// lists, then creates the stage toggles.
    /// </summary>
    private void InitCampaignConfigs()
    {
        campaignDataList = Singleton<PlayerManager>.Instance.CampaignDataList;
        for (int i = 0; i < campaignDataList.Count; i++)
        {
            CampaignData campaignData = campaignDataList[i];
            int currentRank = campaignData.basic_stars + campaignData.extra_stars1 + campaignData.extra_stars2;
            if (!getCampaignId2starDict.ContainsKey(campaignData.id))
            {
                getCampaignId2starDict.Add(campaignData.id, currentRank);
            }
        }

        if (bigConfigList.Count == 0)
        {
            string[] campaignIds = ConfigManager.GetCampaignIds();
            for (int i = 0; i < campaignIds.Length; i++)
            {
                CampaignConfig campaignConfig = ConfigManager.GetCampaignConfig(campaignIds[i]);
                if (campaignConfig.ID == "")
                {
                    maxLevelConfig = campaignConfig;
                }
                else
                {
                    LittleconfigToggleList.Add(campaignConfig);
                }
            }
        }

        // Each stage is checked against every campaign, so campaignListAll[r] keeps GetCampaignIds
        // order within a stage.
        if (stageConfigList.Count == 0)
        {
            string[] stageIds = ConfigManager.GetCampaignStageIds();
            for (int r = 0; r < stageIds.Length; r++)
            {
                CampaignStageConfig stageConfig = ConfigManager.GetCampaignStageConfig(stageIds[r]);
                stageConfigList.Add(stageConfig);
                List<CampaignConfig> campaignList = new List<CampaignConfig>();
                campaignListAll.Add(campaignList);
                for (int x = 0; x < LittleconfigToggleList.Count; x++)
                {
                    if (stageConfigList[r].ID == LittleconfigToggleList[x].Stage)
                    {
                        campaignListAll[r].Add(LittleconfigToggleList[x]);
                    }
                }
            }

            stageListAll.Add(stageConfigList);
        }

        CreateBigToggles(stageListAll[0], 0);
    }

    /// <summary>
    /// Deselecting dims the title and restores interactability. Selecting hides the star indicators
    /// and stage texts and shows a single card for maxLevelConfig in place of the pooled cards.
    /// </summary>
    private void OnGameLevelToggleChanged(bool isOn)
    {
        Text title = gameLevelToggle.transform.Find("").GetComponent<Text>();
        if (!isOn)
        {
            Utility.SetFontSizeAnimAndColor(title, 42, new Color(1f, 1f, 1f, 0.3f));
            gameLevelToggle.interactable = true;
            return;
        }

        star.gameObject.SetActive(false);
        lebourNumTex.text = string.Empty;
        gameLevelToggle.interactable = false;
        starPowerLayerTex.gameObject.SetActive(false);
        MapConfig mapConfig = ConfigManager.GetMapConfig(maxLevelConfig.Map);
        // This card is not pooled; it stays until a stage toggle turns on and destroys it.
        lastSelectedBig = Instantiate(bigGo);
        lastSelectedBig.transform.SetParent(diffImg, false);
        lastSelectedBig.transform.Find("imgMask/PicImage").GetComponent<Image>().overrideSprite =
            AtlasManager.LoadSprite(mapConfig.MapIcon);
        // The card shows the lock visuals, yet its click still reaches OnMaxLevelClick.
        SetLockState(lastSelectedBig, true);
        lastSelectedBig.GetComponent<Button>().onClick.RemoveAllListeners();
        lastSelectedBig.GetComponent<Button>().onClick.AddListener(OnMaxLevelClick);
        for (int i = 0; i < listLitObj.Count; i++)
        {
            listLitObj[i].SetActive(false);
        }

        Utility.SetFontSizeAnimAndColor(title, 60, new Color(1f, 1f, 1f, 1f));
    }

    /// <summary>
    /// Records maxLevelConfig as the current level and starts guidance through MySceneManager.
    /// </summary>
    private void OnMaxLevelClick()
    {
        GlobalData.instance.currentLevelId = maxLevelConfig.ID;
        personalGamePanelSelectCfg = maxLevelConfig;
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        SingletonTemplate<MySceneManager>.Inst().StartGuidance();
    }
}

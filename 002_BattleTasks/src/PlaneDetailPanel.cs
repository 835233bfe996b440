/*
 * Drives the aircraft detail screen of the shop. It shows one aircraft at a time in a preview,
 * lists that aircraft's default look and matching paints as toggles, and sets up the trial, buy
 * and suit buttons with their prices. GetShopConfig chooses the first aircraft, and the arrow
 * buttons step through the aircraft list that Create builds once. Every change goes through
 * UpdateShow, which rebuilds the toggles and, through the first toggle's handler, calls
 * SetPriceState. Ownership comes from the player's vehicle list, which LoadOwnVehicles copies into
 * two index-aligned lists whose remaining times UpdateChild counts down each frame. A successful
 * buy reply refreshes ownership, plays a boost animation that Show later undoes, and asks the
 * server to select the bought aircraft.
 */
using DG.Tweening;
using Google.Protobuf.Collections;
using Protocols;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

//机型页面
public class PlaneDetailPanel : UIControllerBase
{
    private Transform contentBg;
    private Text titleTips;
    private Text tips;
    private Transform previewBg;
    private Button btnLeft;
    private Button btnRight;
    private Transform selectMaskBg;
    private Transform selectMaskPaint;
    private Transform selectMaskSkin;
    private Button btnPaintLeft;
    private Button btnPaintRight;
    private Transform toggleContent;
    private Transform bottomBg;
    private Button btnTrial;
    private Button btnBuy;
    private Button btnBuySuit;
    private Text ownedText;
    private Text restTimeText;
    private GameObject toggleObj;
    private Text titleName;
    /// <summary>
    /// Direction of the last aircraft switch (-1, 0 or 1), passed to the preview's Load. Show
    /// resets it to 0.
    /// </summary>
    private int switchDir;
    private List<PaintConfig> paintsConfig = new List<PaintConfig>();
    /// <summary>
    /// Selectable entries of the current aircraft in toggle order. Index 0 is always the aircraft's
    /// own ID, meaning its default look, and paint IDs follow. SwitchPaint steps through this list.
    /// </summary>
    private List<string> paintIds = new List<string>();
    /// <summary>
    /// Maps each entry in paintIds to its toggle object, so SwitchPaint can turn toggles on and off
    /// by ID.
    /// </summary>
    private Dictionary<string, GameObject> itemObjs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Every toggle instantiated by UpdateShow, kept so DestroyToggles can remove them before a
    /// rebuild.
    /// </summary>
    private List<GameObject> toggleObjs = new List<GameObject>();
    /// <summary>
    /// Parallel to ownVehicleRestTimes: the same index refers to the same usable vehicle.
    /// </summary>
    private List<string> ownVehicleIds = new List<string>();
    /// <summary>
    /// Remaining seconds per owned vehicle. It holds GlobalData.perpetual for vehicles that never
    /// expire and 0 for expired ones.
    /// </summary>
    private List<float> ownVehicleRestTimes = new List<float>();
    private List<string> aircraftIds = new List<string>();
    /// <summary>
    /// Shop IDs read once in Create, searched by SwitchAircraft to find the shop entry for an
    /// aircraft ID.
    /// </summary>
    private string[] shopIds;
    private string selectedPaintID;
    private GameObject instObj;
    private Sprite goldSprite;
    private Sprite diamondSprite;
    private ShopConfig purchaseAircraftConfig;
    private ShopConfig initShopConfig;
    private bool hasSuit;
    private Vector3 skinPos;
    private Vector3 bottomPos;
    private Vector3 maskBgPos;
    private Vector3 previewPos;
    /// <summary>
    /// Sound handle returned by PlaySound in PlayBuyAnimation, so Hide can stop the boost sound.
    /// </summary>
    private int effect;
    /// <summary>
    /// Preview size captured in Create. PlayBuyAnimation enlarges it and Show puts it back.
    /// </summary>
    private float recordWidth;
    private float recordHeight;
    /// <summary>
    /// World Y of the bottom bar before the first slide-out, the target Show animates back to.
    /// </summary>
    private float recordY;

    public override void Create()
    {
        // The background fitter is switched on before base.Create runs.
        AspectRatioFitter aspectRatioFitter = transform.Find("Bg").GetComponent<AspectRatioFitter>();
        aspectRatioFitter.enabled = true;
        base.Create();
        contentBg = transform.Find("BgContent");
        titleTips = contentBg.Find("Title/TipsText").GetComponent<Text>();
        tips = titleTips.transform.Find("Information/Text").GetComponent<Text>();
        previewBg = contentBg.Find("AircraftPreview");
        btnLeft = contentBg.Find("Bottom/ButtonLeft").GetComponent<Button>();
        btnRight = contentBg.Find("Bottom/ButtonRight").GetComponent<Button>();
        selectMaskSkin = contentBg.Find("SkinSelector");
        toggleContent = selectMaskSkin.Find("Content");
        btnPaintLeft = selectMaskSkin.Find("ButtonLeft").GetComponent<Button>();
        btnPaintRight = selectMaskSkin.Find("ButtonRight").GetComponent<Button>();
        selectMaskBg = contentBg.Find("SkinListScrollView/SkinListView");
        selectMaskPaint = selectMaskBg.Find("PaintPanel");
        bottomBg = contentBg.Find("Bottom");
        btnTrial = bottomBg.Find("ButtonTrial").GetComponent<Button>();
        btnBuy = bottomBg.Find("ButtonPayGold").GetComponent<Button>();
        btnBuySuit = bottomBg.Find("ButtonBuyDiamond").GetComponent<Button>();
        ownedText = bottomBg.Find("OwnedText").GetComponent<Text>();
        restTimeText = bottomBg.Find("Information/Text1").GetComponent<Text>();
        goldSprite = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Gold));
        diamondSprite = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Diamond));
        titleName = TitlePanel.m_title;
        toggleObj = (AssetManager.Load(ResourcePath.UIItemPath + "AircraftSelectorToggle") as GameObject);
        InitAircraftList();
        AddListeners();
        // The Y is read before the bar is slid out, so recordY keeps the on-screen position and
        // not -34.
        recordY = bottomBg.position.y;
        Utility.PanelTitleAnimation(bottomBg, -34f, false);
        // These positions are taken once and restored in Show, undoing the moves made by
        // PlayBuyAnimation.
        skinPos = selectMaskSkin.localPosition;
        bottomPos = bottomBg.localPosition;
        maskBgPos = selectMaskBg.localPosition;
        previewPos = previewBg.localPosition;
        RectTransform recordRect = previewBg.GetComponent<RectTransform>();
        recordWidth = recordRect.rect.width;
        recordHeight = recordRect.rect.height;
    }

    public override void Show()
    {
        base.Show();
        // Ownership is reloaded before the caller's GetShopConfig builds the view, so the price
        // buttons match current data.
        LoadOwnVehicles();
        switchDir = 0;
        // Clears toggles left from the last visit. Unity's Destroy is deferred to the end of the
        // frame, so the old objects still exist while new ones are created in the same frame.
        DestroyToggles();
        // Subscribed only while visible. Hide removes the same handler, so changes to vehicle data
        // rebuild the view only when the panel is shown.
        Singleton<PlayerManager>.Instance.onVehicleDataChanged.AddListener(OnVehicleChanged);
        Utility.PanelTitleAnimation(bottomBg, recordY, true);
        selectMaskSkin.localPosition = skinPos;
        selectMaskBg.localPosition = maskBgPos;
        previewBg.localPosition = previewPos;
        // Zero-length fades snap the arrows and texts back to full alpha after PlayBuyAnimation
        // faded them out. The arrows are re-enabled because that fade's callback disabled them.
        btnLeft.GetComponent<Image>().DOFade(1f, 0f);
        btnLeft.enabled = true;
        btnRight.GetComponent<Image>().DOFade(1f, 0f);
        btnRight.enabled = true;
        titleTips.DOFade(1f, 0f);
        tips.DOFade(1f, 0f);
        Utility.SetRectTransformSize(previewBg.GetComponent<RectTransform>(), new Vector2(recordWidth, recordHeight));
    }

    public override void Hide()
    {
        // Slides the bottom bar back to -34, the hidden position also used in Create, before the
        // panel closes.
        Utility.PanelTitleAnimation(bottomBg, -34f, false);
        Singleton<PlayerManager>.Instance.onVehicleDataChanged.RemoveListener(OnVehicleChanged);
        base.Hide();
        // Fades out the boost sound over 0.2 seconds if a purchase started it.
        GameMain.StopSound(effect, 0.2f);
    }

    //更新容器中的UI 倒计时
    public override void UpdateChild()
    {
        base.UpdateChild();
        // Every running timer counts down, but only the entry of the aircraft on screen updates
        // the label. Entries at 0 (expired) are skipped. An aircraft that is not owned gives index
        // -1, which never matches i.
        for (int i = 0; i < ownVehicleRestTimes.Count; i++)
        {
            if (ownVehicleRestTimes[i] <= 0f)
                continue;
            ownVehicleRestTimes[i] -= Time.deltaTime;
            int index = ownVehicleIds.IndexOf(purchaseAircraftConfig.ItemID);
            if (index != i)
                continue;
            // For example, 125.4 seconds left shows as GetTimeStr(125), because the cast to long
            // drops the fraction.
            if (ownVehicleRestTimes[index] > 0f)
            {
                restTimeText.text = Utility.ColorText(Palette.Yellow_Common, string.Format(StringManager.GetString(StringId.COMMON_REST_TIMES), Utility.GetTimeStr((long)ownVehicleRestTimes[index])));
            }
            else
            {
                // Once the shown aircraft's time runs out, ownership is reloaded and the view
                // rebuilt. Loading again removes the expired vehicle if the server marks it
                // unusable, or keeps it with 0 seconds.
                LoadOwnVehicles();
                DestroyToggles();
                UpdateShow(purchaseAircraftConfig);
            }
        }
    }

    //机型页面 显示
    public void GetShopConfig(ShopConfig shopConfig)
    {
        // Entry point for callers. It stores the first shop entry and builds the whole view from
        // it.
        initShopConfig = shopConfig;
        UpdateShow(initShopConfig);
    }

    private void OnBuySucceeded()
    {
        // Ownership is reloaded first, so the index lookup below finds the aircraft just bought.
        LoadOwnVehicles();
        ownedText.gameObject.SetActive(false);
        restTimeText.transform.parent.gameObject.SetActive(false);
        btnTrial.gameObject.SetActive(false);
        int index = ownVehicleIds.IndexOf(purchaseAircraftConfig.ItemID);
        // Same rule as SetPriceState: a permanent purchase leaves only the "owned" label, and a
        // timed one keeps the buy button and shows the remaining time.
        if (ownVehicleRestTimes[index] == GlobalData.perpetual)
        {
            btnBuy.gameObject.SetActive(false);
            btnBuySuit.gameObject.SetActive(false);
            ownedText.gameObject.SetActive(true);
            ownedText.text = StringManager.GetString(StringId.COMMON_OWNED);
        }
        else
        {
            btnBuy.gameObject.SetActive(true);
            // The suit button stays in whatever state SetPriceState last gave it.
            if (btnBuySuit.gameObject.activeSelf)
            {
                btnBuySuit.gameObject.SetActive(true);
            }
            restTimeText.transform.parent.gameObject.SetActive(true);
        }
        previewBg.GetComponent<AircraftPreview>().AckBuyAircraft();
        PlayBuyAnimation();
    }

    private void PlayBuyAnimation()
    {
        // Moves the preview to world position (0, 2) over one second and enlarges its rect by 1.4,
        // for example 400x300 becomes 560x420. The selector and skin list slide away and the
        // arrows and description fade out. Show reverses every one of these changes.
        previewBg.DOMove(new Vector2(0f, 2f), 1f);
        Utility.SetRectTransformSize(previewBg.GetComponent<RectTransform>(), new Vector2(recordWidth * 1.4f, recordHeight * 1.4f));
        selectMaskSkin.DOMoveY(-40f, 0.2f);
        selectMaskBg.DOMoveX(100f, 0.2f);
        // The arrows are disabled only after their 0.2 second fade ends, so they cannot be clicked
        // while invisible.
        btnLeft.GetComponent<Image>().DOFade(0f, 0.2f).OnComplete(() => btnLeft.enabled = false);
        btnRight.GetComponent<Image>().DOFade(0f, 0.2f).OnComplete(() => btnRight.enabled = false);
        titleTips.DOFade(0f, 0.2f);
        tips.DOFade(0f, 0.2f);
        effect = GameMain.PlaySound(ConfigManager.GetSoundConfig().Boost2, false);
    }

    /// <summary>
    /// Rebuilds the view for the aircraft on screen whenever PlayerManager reports changed vehicle
    /// data.
    /// </summary>
    private void OnVehicleChanged()
    {
        LoadOwnVehicles();
        DestroyToggles();
        UpdateShow(purchaseAircraftConfig);
    }

    private void AddListeners()
    {
        btnPaintRight.onClick.AddListener(() => SwitchPaint(1));
        btnPaintLeft.onClick.AddListener(() => SwitchPaint(-1));
        btnLeft.onClick.AddListener(() => SwitchAircraft(-1));
        btnRight.onClick.AddListener(() => SwitchAircraft(1));
    }

    //机型切换
    private void SwitchAircraft(int dir)
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        switchDir = dir;
        DestroyToggles();
        // Steps through aircraftIds with wrap-around. With three aircraft, index 0 and dir -1
        // gives 2, and index 2 and dir 1 gives 0. An ID that is not in the list (-1) gives the
        // last entry for -1 and the first for 1.
        int index = aircraftIds.IndexOf(purchaseAircraftConfig.ItemID);
        if (index + dir < 0)
        {
            index = aircraftIds.Count - 1;
        }
        else if (index + dir >= aircraftIds.Count)
        {
            index = 0;
        }
        else
        {
            index += dir;
        }
        // Uses the first shop entry whose ItemID matches. If none matches, the view keeps its old
        // contents.
        for (int i = 0; i < shopIds.Length; i++)
        {
            ShopConfig tmpshopCfg = ConfigManager.GetShopConfig(shopIds[i]);
            if (tmpshopCfg.ItemID == aircraftIds[index])
            {
                UpdateShow(tmpshopCfg);
                break;
            }
        }
        // Both arrows stay locked for 0.8 seconds (see UnableSwitch), so rapid clicks cannot start
        // a new preview load while one is running.
        btnLeft.interactable = false;
        btnRight.interactable = false;
        StartCoroutine(UnableSwitch());
    }

    IEnumerator UnableSwitch()
    {
        yield return new WaitForSeconds(.8F);
        btnLeft.interactable = true;
        btnRight.interactable = true;
    }

    //涂装切换
    private void SwitchPaint(int dir)
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // selectedPaintID is set by the toggle handlers, so the current entry is always in
        // paintIds. The old toggle is switched off explicitly before the next one is switched on,
        // and the same wrap-around rule as SwitchAircraft applies.
        int index = paintIds.IndexOf(selectedPaintID);
        itemObjs[selectedPaintID].GetComponent<Toggle>().isOn = false;
        if (index + dir < 0)
        {
            index = paintIds.Count - 1;
        }
        else if (index + dir >= paintIds.Count)
        {
            index = 0;
        }
        else
        {
            index += dir;
        }
        string paintId = paintIds[index];
        // Turning the toggle on fires its onValueChanged handler, which updates selectedPaintID,
        // the prices and the preview paint.
        itemObjs[paintId].GetComponent<Toggle>().isOn = true;
    }

    //机型按钮设置
    private void UpdateShow(ShopConfig shopConfig)
    {
        purchaseAircraftConfig = shopConfig;
        // toggleObjs is not cleared here. Callers run DestroyToggles before this method, and the
        // list keeps growing across rebuilds.
        paintIds.Clear();
        itemObjs.Clear();
        paintsConfig.Clear();
        bool isOwnVehicle = false;
        if (ownVehicleIds.Contains(purchaseAircraftConfig.ItemID))
        {
            isOwnVehicle = true;
        }
        // Non-aircraft entries stop here with empty paint lists and no toggles, so SwitchPaint has
        // nothing to select.
        if (shopConfig.Type != (long)ShopItemType.AIRCRAFT)
            return;

        AircraftPreview preview = previewBg.GetComponent<AircraftPreview>();
        preview.Load(shopConfig.ItemID, switchDir, false, true);
        preview.SetLocked(isOwnVehicle);
        AircraftSkin airplaneItems = preview.GetAircraftItems();
        hasSuit = false;
        AircraftConfig aircraftConfig = ConfigManager.GetAircraftConfig(shopConfig.ItemID);
        titleName.text = aircraftConfig.ShowName;

        string[] allShopIds = ConfigManager.GetShopIds();
        // hasSuit is true if any shop entry for this aircraft defines a SuitPrice, not only the
        // entry being shown.
        for (int i = 0; i < allShopIds.Length; i++)
        {
            ShopConfig tmpcfg = ConfigManager.GetShopConfig(allShopIds[i]);
            if (aircraftConfig.ID == tmpcfg.ItemID && !string.IsNullOrEmpty(tmpcfg.SuitPrice))
            {
                hasSuit = true;
            }
        }

        string[] allPaintIds = ConfigManager.GetPaintIds();
        // Every paint config is loaded. The loop below keeps only the paints that belong to this
        // aircraft.
        for (int i = 0; i < allPaintIds.Length; i++)
        {
            paintsConfig.Add(ConfigManager.GetPaintConfig(allPaintIds[i]));
        }

        GameObject aircraftToggle = Instantiate(toggleObj);
        aircraftToggle.transform.SetParent(toggleContent, false);
        ToggleGroup toggleGroup = toggleContent.GetComponent<ToggleGroup>();
        aircraftToggle.GetComponent<Toggle>().group = toggleGroup;
        Sprite aircraftIcon = AtlasManager.LoadSprite(aircraftConfig.Icon);
        aircraftToggle.transform.Find("Icon").GetComponent<Image>().overrideSprite = aircraftIcon;
        Text aircraftText = aircraftToggle.transform.Find("Text").GetComponent<Text>();
        // The default-look toggle is always added first, so paintIds[0] is the aircraft ID.
        paintIds.Add(aircraftConfig.ID);
        itemObjs.Add(aircraftConfig.ID, aircraftToggle);
        toggleObjs.Add(aircraftToggle);
        btnBuy.gameObject.SetActive(true);
        // Builds the price buttons at once for the buy and trial state. The handler below runs the
        // same call again when this toggle is switched on.
        SetPriceState(shopConfig, isOwnVehicle, hasSuit);
        aircraftToggle.GetComponent<Toggle>().onValueChanged.AddListener(isOn => OnAircraftToggled(isOn, aircraftText, aircraftConfig, shopConfig, isOwnVehicle, airplaneItems));

        for (int i = 0; i < paintsConfig.Count; i++)
        {
            // A paint belongs to an aircraft when its ID up to the last underscore equals the
            // aircraft ID, so "F16_Red" goes with "F16". Every paint ID must contain an
            // underscore, because LastIndexOf returns -1 otherwise and Substring(0, -1) throws.
            int separator = paintsConfig[i].ID.LastIndexOf("_");
            string paintAircraftId = paintsConfig[i].ID.Substring(0, separator);
            if (paintAircraftId != aircraftConfig.ID)
                continue;

            // Copy of i for the lambda. It indexes the full paintsConfig list, not paintIds.
            int index = i;
            GameObject paintToggle = Instantiate(toggleObj);
            paintToggle.transform.SetParent(toggleContent, false);
            toggleGroup = toggleContent.GetComponent<ToggleGroup>();
            paintToggle.GetComponent<Toggle>().group = toggleGroup;
            Sprite paintIcon = AtlasManager.LoadSprite(paintsConfig[i].Icon);
            paintToggle.transform.Find("Icon").GetComponent<Image>().overrideSprite = paintIcon;
            Text textTips = paintToggle.transform.Find("Text").GetComponent<Text>();
            itemObjs.Add(paintsConfig[index].ID, paintToggle);
            toggleObjs.Add(paintToggle);
            paintIds.Add(paintsConfig[i].ID);
            paintToggle.GetComponent<Toggle>().onValueChanged.AddListener(isOn => OnPaintToggled(isOn, textTips, index, aircraftConfig, shopConfig, isOwnVehicle, airplaneItems));
        }

        tips.text = aircraftConfig.Special;
        titleTips.text = aircraftConfig.Desc;
        // Switching on the default toggle fires OnAircraftToggled, which sets selectedPaintID and
        // refreshes the price buttons.
        itemObjs[paintIds[0]].GetComponent<Toggle>().isOn = true;
        // The property widget is created once and reused. Later calls only refresh its values.
        if (instObj == null)
        {
            instObj = Instantiate(AssetManager.Load(ResourcePath.UIItemPath + "AircraftProperty") as GameObject);
            UIManager.ReplaceString(instObj);
            instObj.transform.SetParent(selectMaskPaint, false);
        }
        // Attribute configs are keyed by the item ID plus "_Default" and "_Max", the current and
        // top values passed to the property widget.
        AircraftAttrConfig attr = ConfigManager.GetAircraftAttrConfig(shopConfig.ItemID + "_Default");
        AircraftAttrConfig maxAttr = ConfigManager.GetAircraftAttrConfig(shopConfig.ItemID + "_Max");
        instObj.GetComponent<PropertyComponet>().Init(attr, maxAttr);
    }

    private void OnAircraftToggled(bool isOn, Text text, AircraftConfig aircraftConfig, ShopConfig shopConfig, bool isOwnVehicle, AircraftSkin airplaneItems)
    {
        // When the toggle group switches this toggle off, its label is cleared, so only the
        // selected toggle shows text.
        if (!isOn)
        {
            text.text = string.Empty;
            return;
        }
        text.text = StringManager.GetString(StringId.PAINT_DEFAULT);
        selectedPaintID = aircraftConfig.ID;
        SetPriceState(shopConfig, isOwnVehicle, hasSuit);
        // Empty paint strings tell the preview to show the aircraft's default look.
        airplaneItems.SetPaint(aircraftConfig.ID, string.Empty, string.Empty);
    }

    private void OnPaintToggled(bool isOn, Text textTips, int index, AircraftConfig aircraftConfig, ShopConfig shopConfig, bool isOwnVehicle, AircraftSkin airplaneItems)
    {
        if (!isOn)
        {
            textTips.text = string.Empty;
            return;
        }
        // index refers to paintsConfig, the list captured when the toggle was built in UpdateShow.
        textTips.text = paintsConfig[index].Name;
        selectedPaintID = paintsConfig[index].ID;
        SetPriceState(shopConfig, isOwnVehicle, hasSuit);
        airplaneItems.SetPaint(aircraftConfig.ID, selectedPaintID, string.Empty);
    }

    private void SetPriceState(ShopConfig shopConfig, bool isOwnVehicle, bool isSuit)
    {
        // Both status elements start hidden. Only the matching branch below shows them again.
        restTimeText.transform.parent.gameObject.SetActive(false);
        ownedText.gameObject.SetActive(false);
        if (isOwnVehicle)
        {
            btnTrial.gameObject.SetActive(false);
            int index = ownVehicleIds.IndexOf(shopConfig.ItemID);
            // A permanent vehicle shows the "owned" label with no buttons. A timed one keeps the
            // buy and optional suit buttons so the player can extend or make it permanent.
            if (ownVehicleRestTimes[index] == GlobalData.perpetual)
            {
                btnBuy.gameObject.SetActive(false);
                btnBuySuit.gameObject.SetActive(false);
                ownedText.gameObject.SetActive(true);
                ownedText.text = StringManager.GetString(StringId.COMMON_OWNED);
            }
            else
            {
                btnBuy.gameObject.SetActive(true);
                if (isSuit)
                {
                    btnBuySuit.gameObject.SetActive(true);
                }
                restTimeText.transform.parent.gameObject.SetActive(true);
                SetPayBtnState(shopConfig, isSuit);
            }
        }
        else if (string.IsNullOrEmpty(shopConfig.TrialPrice))
        {
            btnTrial.gameObject.SetActive(false);
            SetPayBtnState(shopConfig, isSuit);
        }
        else
        {
            // Price strings start with 'D' for diamond or 'G' for gold. GetMoney splits them so
            // that element 0 is gold, element 1 is diamond and element 2 is the third currency,
            // the same order PurchaseMethod takes.
            string[] trialPrice = Utility.GetMoney(shopConfig.TrialPrice);
            btnTrial.gameObject.SetActive(true);
            if (shopConfig.TrialPrice[0] == 'D')
            {
                btnTrial.transform.Find("moneyImage").GetComponent<Image>().overrideSprite = diamondSprite;
                btnTrial.transform.Find("money").GetComponent<Text>().text = trialPrice[1];
            }
            else if (shopConfig.TrialPrice[0] == 'G')
            {
                btnTrial.transform.Find("moneyImage").GetComponent<Image>().overrideSprite = goldSprite;
                btnTrial.transform.Find("money").GetComponent<Text>().text = trialPrice[0];
            }
            btnTrial.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString(StringId.SHOP_TRIAL);
            Text trialTimeText = btnTrial.transform.Find("TimeText").GetComponent<Text>();
            // The trial duration from the config is converted by GetTrailTime and shown as a time
            // string under the trial button.
            trialTimeText.text = Utility.GetTimeStr(Utility.GetTrailTime(shopConfig.TrialTime));
            SetPayBtnState(shopConfig, isSuit);
        }
        // Layout runs after every branch, so the buttons are placed by whatever is now visible.
        ArrangeButtons();
    }

    private void ArrangeButtons()
    {
        List<Vector3> positions = new List<Vector3>();
        // Five anchors named Pos1 to Pos5 sit under the bottom bar.
        for (int i = 0; i < 5; i++)
        {
            positions.Add(bottomBg.Find("Pos" + (i + 1)).transform.position);
        }
        bool trialActive = btnTrial.gameObject.activeSelf;
        bool buyActive = btnBuy.gameObject.activeSelf;
        bool suitActive = btnBuySuit.gameObject.activeSelf;
        // Three buttons use anchors 1, 3 and 5. Any two use 2 and 4, and buy alone uses 3, the
        // center. Any other combination, including none visible, leaves the positions as they
        // were.
        if (trialActive && buyActive && suitActive)
        {
            btnTrial.transform.position = positions[0];
            btnBuy.transform.position = positions[2];
            btnBuySuit.transform.position = positions[4];
        }
        else if (trialActive && buyActive)
        {
            btnTrial.transform.position = positions[1];
            btnBuy.transform.position = positions[3];
        }
        else if (!trialActive && buyActive && suitActive)
        {
            btnBuy.transform.position = positions[1];
            btnBuySuit.transform.position = positions[3];
        }
        else if (!trialActive && buyActive)
        {
            btnBuy.transform.position = positions[2];
        }
    }

    private void SetPayBtnState(ShopConfig shopConfig, bool isSuit)
    {
        // The buy button is always shown here, even when the caller only wanted the trial.
        btnBuy.gameObject.SetActive(true);
        Image priceImage = btnBuy.transform.Find("priceImage").GetComponent<Image>();
        Text priceText = btnBuy.transform.Find("money").GetComponent<Text>();
        string[] price = Utility.GetMoney(shopConfig.Price);
        // Only the amount of the price's currency is shown. A 'D' price shows element 1, a 'G'
        // price element 0.
        if (shopConfig.Price[0] == 'D')
        {
            priceImage.overrideSprite = diamondSprite;
            priceText.text = price[1];
        }
        else if (shopConfig.Price[0] == 'G')
        {
            priceImage.overrideSprite = goldSprite;
            priceText.text = price[0];
        }

        if (isSuit)
        {
            string[] suitPrice = Utility.GetMoney(shopConfig.SuitPrice);
            btnBuySuit.gameObject.SetActive(true);
            Image suitImage = btnBuySuit.transform.Find("priceImage").GetComponent<Image>();
            Text suitText = btnBuySuit.transform.Find("money").GetComponent<Text>();
            if (shopConfig.SuitPrice[0] == 'D')
            {
                suitImage.overrideSprite = diamondSprite;
                suitText.text = suitPrice[1];
            }
            else if (shopConfig.SuitPrice[0] == 'G')
            {
                suitImage.overrideSprite = goldSprite;
                suitText.text = suitPrice[0];
            }
        }
        else
        {
            btnBuySuit.gameObject.SetActive(false);
        }

        // Listeners are replaced, not added, so each button acts only on the shop entry last
        // passed here. The already parsed price array is captured for the buy button.
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() => OnBtnBuyPaintClicked(shopConfig, price));
        btnBuySuit.onClick.RemoveAllListeners();
        btnBuySuit.onClick.AddListener(() => OnBtnBuySuitClicked(shopConfig));
        btnTrial.onClick.RemoveAllListeners();
        btnTrial.onClick.AddListener(() => OnBtnTrialClicked(shopConfig));
    }

    #region btnclick

    private void OnBtnBuyPaintClicked(ShopConfig shopConfig, string[] price)
    {
        // The item count is always 1. All three price elements must be integers, because int.Parse
        // throws otherwise.
        PurchaseMethod(shopConfig.ID, 1, shopConfig.Type, int.Parse(price[0]), int.Parse(price[1]), int.Parse(price[2]), ItemPackage.Purchase);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    private void OnBtnBuySuitClicked(ShopConfig shopConfig)
    {
        // The suit and trial prices are parsed again at click time from the shop entry, not taken
        // from the array built for the buy button.
        string[] price = Utility.GetMoney(shopConfig.SuitPrice);
        PurchaseMethod(shopConfig.ID, 1, (int)shopConfig.Type, int.Parse(price[0]), int.Parse(price[1]), int.Parse(price[2]), ItemPackage.Suit);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    private void OnBtnTrialClicked(ShopConfig shopConfig)
    {
        // Trial requests use the same buy message with ItemPackage.Trial as the package.
        string[] price = Utility.GetMoney(shopConfig.TrialPrice);
        PurchaseMethod(shopConfig.ID, 1, (int)shopConfig.Type, int.Parse(price[0]), int.Parse(price[1]), int.Parse(price[2]), ItemPackage.Trial);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    #endregion

    private void DestroyToggles()
    {
        // Destroys each tracked toggle. The list keeps its references, so a later call passes
        // those already destroyed objects to Destroy again.
        foreach (GameObject obj in toggleObjs)
        {
            Destroy(obj);
        }
    }

    //初始化机型列表
    void InitAircraftList()
    {
        // Only aircraft entries are kept, in shop order, which sets the order the arrows cycle
        // through. It runs once from Create, so the list does not change while the panel lives.
        aircraftIds.Clear();
        shopIds = ConfigManager.GetShopIds();
        for (int i = 0; i < shopIds.Length; i++)
        {
            ShopConfig ac = ConfigManager.GetShopConfig(shopIds[i]);
            if (ac.Type != (long)ShopItemType.AIRCRAFT)
                continue;
            aircraftIds.Add(ac.ItemID);
        }
    }

    private void LoadOwnVehicles()
    {
        ownVehicleIds.Clear();
        ownVehicleRestTimes.Clear();
        RepeatedField<VehicleData> vehicleDataList = Singleton<PlayerManager>.Instance.VehicleDataList;
        for (int i = 0; i < vehicleDataList.Count; i++)
        {
            // Vehicles flagged as not usable are left out, so they count as not owned.
            if (!vehicleDataList[i].usable)
                continue;
            string vehicleId = vehicleDataList[i].id;
            ownVehicleIds.Add(vehicleId);
            long restTime = 0L;
            // An expire_time of 0 marks a vehicle that never expires.
            if (vehicleDataList[i].expire_time == 0L)
            {
                restTime = GlobalData.perpetual;
            }
            else
            {
                // Both times are in milliseconds and are cut to whole seconds before subtracting.
                // For example, expiry 1,000,000,000 and server time 999,940,000 give 1,000,000 -
                // 999,940 = 60 seconds. An expired vehicle is clamped to 0.
                restTime = vehicleDataList[i].expire_time / 1000L - Singleton<PlayerManager>.Instance.ServerTime / 1000L;
                if (restTime <= 0L)
                {
                    restTime = 0L;
                }
            }
            ownVehicleRestTimes.Add((float)restTime);
        }
    }

    #region 请求处理 服务器消息回调

    private void OnAckPurchase(AckBuyItem ack, string id, int count, int gold, int diamond, ItemPackage itemPackage)
    {
        switch (ack.error_code)
        {
            case ItemError.Success:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringId.COMMON_BUY_SUCCESS), null, null, false);
                OnBuySucceeded();
                // Analytics gets the gold amount when it is non-zero, otherwise the diamond
                // amount.
                GameAnalytics.Buy(id, count, gold != 0 ? gold : diamond, itemPackage);
                ShopConfig shopConfig = ConfigManager.GetShopConfig(id);
                // After a successful buy, the bought aircraft is selected on the server, using its
                // entry in DictionaryVehicle as the vehicle index.
                RequestSelectAircraft(shopConfig.ItemID, Singleton<PlayerManager>.Instance.DictionaryVehicle[shopConfig.ItemID]);
                break;
            case ItemError.DiamondInsufficient:
                // The popup's confirm callback opens the coin panel for the currency that was
                // short. Other error codes are ignored.
                UIManager.ShowPopup(PopupType.ChoosePopup, StringManager.GetString(StringId.COMMON_DIAMOND_NUMBER_INSUFFICIENT), GotoPay_Diamond, null, false);
                break;
            case ItemError.GoldInsufficient:
                UIManager.ShowPopup(PopupType.ChoosePopup, StringManager.GetString(StringId.COMMON_INSUFFICIENT_GOLD), GotoPay_Gold, null, false);
                break;
            default:
                break;
        }
    }

    private void OnAckSelectVehicle(AckSelectVehicle ackSelectVehicle, string vehicleId)
    {
        // Only logs the result. The view is not changed here.
        switch (ackSelectVehicle.error_code)
        {
            case ItemError.Success:
                Debug.Log(string.Format("Select vehicle {0} successful.", vehicleId));
                break;
            case ItemError.NotOwn:
                Debug.Log(string.Format("Select vehicle {0} failed, vehicle not own", vehicleId));
                break;
            default:
                break;
        }
    }

    #endregion

    #region 请求

    private void PurchaseMethod(string aId, int aCount, long aType, int aGold, int aDiamond, int aCurrency, ItemPackage aItemPackage)
    {
        ReqBuyItem reqBuy = new ReqBuyItem();
        reqBuy.shop_id = aId;
        reqBuy.type = (ItemType)aType;
        reqBuy.num = aCount;
        reqBuy.gold_price = aGold;
        reqBuy.diamond_price = aDiamond;
        reqBuy.currency_price = aCurrency;
        reqBuy.item_package = aItemPackage;
        // The lambda captures the request values, so the reply handler knows which item, amount
        // and package were bought.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqBuyItem, AckBuyItem>(reqBuy, ack => OnAckPurchase(ack, aId, aCount, aGold, aDiamond, aItemPackage), 5f);
    }

    private void RequestSelectAircraft(string vehicleId, int index)
    {
        ReqSelectVehicle reqSel = new ReqSelectVehicle();
        reqSel.vehicle_id = vehicleId;
        reqSel.vehicle_index = index;
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSelectVehicle, AckSelectVehicle>(reqSel, ack => OnAckSelectVehicle(ack, vehicleId), 5f);
    }

    #endregion

    private void GotoPay_Gold()
    {
        // moneyType is set before the coin panel opens, so it is in place when the panel reads it.
        UIManager.Instance.moneyType = MoneyType.Gold;
        UIManager.ShowUI(UIInfo.CoinPanel, true);
    }

    private void GotoPay_Diamond()
    {
        UIManager.Instance.moneyType = MoneyType.Diamond;
        UIManager.ShowUI(UIInfo.CoinPanel, true);
    }
}

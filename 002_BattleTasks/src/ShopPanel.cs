/*
 * Builds and drives the shop panel. Create looks up the child views by path, many of them through
 * StringTable, loads the item prefabs, materials and effect instances, then registers listeners,
 * builds the aircraft list and marks the pop-up panels. The helpers here switch and fill the shop
 * lists, send buy, equip and avatar requests through PlayerManager, and reset the award view. A
 * config price is a string split by Utility.GetMoney, and its first character picks the currency
 * shown or the tab that lists it. The helpers read views and prefabs that Create assigns, so
 * Create has to run before them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using System.Collections.Generic;
using Protocols;
using Configs;

public partial class ShopPanel : UIControllerBase
{
    #region 变量声明
    /// <summary>
    /// The four shop tabs, found in Create as Tab_0 to Tab_3; the tip under the fourth tab is kept
    /// in m_TranTab3Tip.
    /// </summary>
    private Toggle m_ToggleTab0;
    private Toggle m_ToggleTab1;
    private Toggle m_ToggleTab2;
    private Toggle m_ToggleTab3;

    private Transform m_TranTab3Tip;
    private Transform m_TranAwardPanel;
    private Transform m_TranAwardRect;
    private Transform m_TranAwardItems;
    private Transform m_Tran6;
    private Transform m_TranEmojiPanel;

    /// <summary>
    /// Prefab assets loaded from ResourcePath.UIItemPath in Create; they are templates to
    /// instantiate, not scene objects.
    /// </summary>
    private GameObject m_PropItemPrefab;
    private GameObject m_AircraftPrefab;
    private GameObject m_SkinItemPrefab;

    private Transform m_TranSlot3;
    private Transform m_TranSlot4;
    private Transform m_TranSlotContent;
    private Button m_ButtonSlot;

    private Transform m_TranTopRect;
    private Transform m_TranTopContent;
    private Transform m_TranWingmanBuyPanel;

    private Transform m_TranExclusiveReward;
    private Button m_ButtonExclusiveReward;
    private Image m_ImageRewardBadge;
    private Text m_TextAircraftName;
    private Text m_TextOriginalPrice;
    private Text m_TextDiscountPrice;
    private Text m_TextNormalPrice;
    private Text m_TextGoldPrice;
    private Button m_ButtonBuy;
    private Button m_ButtonVideoBuy;
    private Text m_TextRewardDetail;
    private Transform m_TranRewardLimit;

    private Transform m_TranPropDetailRect;
    private Button m_ButtonBg;
    private Image m_ImagePropIcon;
    private Image m_ImagePropBadge;
    private Text m_TextPropName;
    private Text m_TextPropPrice;
    private Button m_ButtonPropBuy;
    private Text m_TextPropDetail;
    private Transform m_TranPurchaseLimitation;

    private Transform m_TranConfirmRect;
    private Button m_ButtonConfirm;
    private Button m_ButtonConfirmCancel;
    private Transform m_TranConfirmContent;
    private Text m_TextConfirm;

    private List<ShopConfig> m_PackIDs;
    private List<ShopConfig> m_SkinIDs;
    private List<GameObject> m_AircraftItemGameObjectIDs;     //元素为预制体实例
    private List<GameObject> m_SkinItemGameObjectIDs;
    private List<GameObject> m_ExclusiveRewardItemGameObjectIDs;

    private Transform m_TranItemRoot;

    private Text m_TextTitle0;
    private Text m_TextTitle6;

    private Button m_ButtonCancle;
    private Button m_ButtonBuy1;

    private Transform m_Transform0;
    private Text m_TextInfo;
    private Scrollbar m_Scrollbar; //滚动条

    private CanvasGroup m_CanvasGroup;
    private Transform m_TranPanelRect;
    private GameObject m_GameObject;

    private string[] m_PlaneNames;
    private int m_PackSlotIndex;

    private List<string> m_ItemKeys;
    private Dictionary<string, GameObject> m_ItemObjects;
    private List<string> m_SkinIDNames;
    private List<float> m_SkinIDprices;
    private List<string> m_SkinIDWingManNames; //僚机名称集合
    private List<string> m_SkinIDWingManPrice;//僚机价格集合
    private Sprite m_SpriteGold;  //金币图标
    private Sprite m_SpriteDiamond; //钻石图标

    private PanelIndex m_PanelIndex;
    private GameObject m_CustomTimeDown;
    private GameObject m_ItemPrefab0;
    private GameObject m_ItemPrefab1;
    private string m_CurrentKey;
    private Dictionary<string, GameObject> m_CachedItems;
    private List<GameObject> m_ActiveItems;
    private ShopConfig m_CurrentConfig;

    /// <summary>
    /// One instance of each effect is created in Create and starts hidden, so showing an effect
    /// only needs SetActive rather than a new Instantiate.
    /// </summary>
    private GameObject m_BuyEffect;
    private GameObject m_RewardEffect;
    private GameObject m_ExtraEffect;
    private Material m_Material0;
    private Material m_Material1;
    private Material m_Material2;
    private Material m_Material3;
    /// <summary>
    /// Cached from the buy effect only, once in Create, so they cover the children present when it
    /// was instantiated.
    /// </summary>
    private Animator[] m_EffectAnimators;
    private ParticleSystem[] m_EffectParticles;
    private AircraftPreview m_AircraftPreview;
    private string m_SelectedName;
    /// <summary>
    /// World y of ItemsPanel, recorded at the end of Create.
    /// </summary>
    private float m_PanelRectPosY;

    // State the other parts keep, typed as they use it.
    // The shop button bar, its panels and the box (decree) view.
    private Transform m_TranBoxBtn, m_TranGivenBtn, m_TranVehicleBtn, m_TranGoldButton;
    private Button m_ButtonExchange, m_ButtonVip, m_ButtonDiamond, m_ButtonLottery, m_ButtonDiamonds, m_ButtonCloseVip;
    private GameObject m_EmptyBoxItem;
    /// <summary>
    /// These lists and the ones below start empty rather than null, so loops over them before
    /// anything is added simply do nothing.
    /// </summary>
    private List<GameObject> m_BoxItemPool = new List<GameObject>(), m_ShownBoxItems = new List<GameObject>();
    // The box chosen for an award.
    private string m_SelectedBoxId;
    // Shop lists: aircraft and wingman configs and their cards, what the player owns, and the
    // time left on each owned vehicle (GlobalData.perpetual for a permanent one).
    private Transform m_AircraftItemDetail, m_AircraftShopPanel, m_PayItemListPanel;
    private List<ShopConfig> m_AircraftShops = new List<ShopConfig>(), m_WingmanShops = new List<ShopConfig>();
    private List<GameObject> m_EmojiItems = new List<GameObject>(), m_PackItems = new List<GameObject>(), m_EmojiIconCache = new List<GameObject>();
    private List<string> m_VehicleExclusion = new List<string>(), m_HasOwnEmojis = new List<string>(), m_HasOwnPrefents = new List<string>(), vehicleWithSkinExclusion = new List<string>();
    /// <summary>
    /// Parallel to the owned vehicles, one entry per vehicle, holding GlobalData.perpetual where
    /// the vehicle never expires.
    /// </summary>
    private List<float> PermanentTime = new List<float>();
    private string[] m_EmojiIDs;
    private GameObject m_EmojiCardView, m_ShopCardItem, m_ShopItem;
    private Button m_BuyPopupBtn;
    private Text m_BuyPopupDesText, m_BuyPopupCountText;
    // The award view and what was won.
    private GameObject obj_awardEffect, obj_awardPanel;
    private Transform tra_awardTitle, tra_diamondEffect, tra_goldEffect, tra_emojiAward, tra_itemAward, tra_skinInfo;
    private Text txt_aircraftName, txt_awardPriceText, txt_emojiDesc, txt_emojiName, txt_emojiPriceText, txt_skinAircraftName, txt_skinName, txt_skinTrialText;
    private Image img_avatar, img_emojiAvatar, img_emojiIcon;
    private Button btn_avatarBtn, btn_emojiAvatarBtn, btn_skinDetialEquip;
    private Google.Protobuf.Collections.RepeatedField<AwardItem> awardItemList;
    private int gold, diamond;
    private Dictionary<string, VehicleData> dictionaryVehicle;

    // Child names of the box card view, the selected card's id and the message for a box that
    // cannot be paid.
    private static class Name
    {
        /// <summary>
        /// Only constants live here; nothing is created or stored at runtime.
        /// </summary>
        public static class Ui
        {
            public const string Element = "Element";
            public const string Extent = "Extent";
            public const string Day = "Day";
            public const string Light = "Light";
            public const string Whole = "Whole";
            public const string NormalLight = "NormalLight";
            public const string Eyes = "Eyes";
            public const string Step = "Step";
            public const string Ears = "Ears";
            public const string Backbeat = "Backbeat";
            public const string Selected = "Selected";
            /// <summary>
            /// Unlike the other entries, this one is a message text and not a child name.
            /// </summary>
            public const string Log = "Not enough to open the box";
        }
    }

    // Tab labels: 60 for the open tab, 42 for the others.
    private void SetText(Text text, int fontSize)
    {
        // Only the size changes; the label text itself is left as it is.
        text.fontSize = fontSize;
    }

    // Shows the aircraft, wingman or DIY list.
    private void ShowItem(bool aircraft, bool wingman, bool diy)
    {
        // The three flags are independent: passing true for more than one shows those lists
        // together, and all false hides every list. The aircraft flag drives the m_EmojiItems
        // cards.
        foreach (GameObject go in m_EmojiItems)
            go.SetActive(aircraft);
        foreach (GameObject go in m_PackItems)
            go.SetActive(wingman);
        // The DIY view is a single transform, so its flag toggles one object rather than a list of
        // cards.
        m_AircraftItemDetail.gameObject.SetActive(diy);
    }

    // The price of every listed item from its config.
    private void RefreshPrices()
    {
        // The loop stops at the shorter of the two lists, so any extra card keeps its old text and
        // any extra config is ignored. If either list is empty nothing changes, which is the case
        // when Create calls this before the lists are filled.
        for (int i = 0; i < m_AircraftShops.Count && i < m_EmojiItems.Count; i++)
        {
            // GetMoney splits the price string into an array of display values; the code below
            // picks one entry per card.
            string[] price = Utility.GetMoney(m_AircraftShops[i].Price);
            Text text = m_EmojiItems[i].GetComponentInChildren<Text>();
            // A card with no Text anywhere among its children is skipped rather than failing.
            if (text != null)
                text.text = m_AircraftShops[i].Price.Length > 0 && m_AircraftShops[i].Price[0] == 'D' ? price[1] : price[0];
        }
    }

    // The recharge tab lists the items bought with money (price "C...").
    private void InitRechargeItems()
    {
        // Clears earlier cards so that building the list again does not add duplicates. Destroy is
        // deferred to the end of the frame, so the old children are still present while the new
        // ones are added.
        foreach (Transform child in m_PayItemListPanel)
            Destroy(child.gameObject);
        foreach (string id in ConfigManager.GetShopIds())
        {
            ShopConfig config = ConfigManager.GetShopConfig(id);
            // Only configs whose price starts with 'C' are listed; an empty or null price is
            // skipped before its first character is read.
            if (string.IsNullOrEmpty(config.Price) || config.Price[0] != 'C')
                continue;
            GameObject item = Instantiate(m_ShopItem);
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            item.transform.SetParent(m_PayItemListPanel, false);
            // Naming the card by config ID lets it be found again later by ID.
            item.name = config.ID;
            // A pack shows its name, price and icon as the other cards do; its touch opens the diamond packs, which
            // the store sells.
            item.transform.Find("Describe/title/Text").GetComponent<Text>().text = config.Name;
            // Entry 2 of the split price is the one shown for these money-priced items.
            item.transform.Find("Price/diamond/price").GetComponent<Text>().text = Utility.GetMoney(config.Price)[2];
            item.transform.Find("Button").GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(config.Icon);
            // Every recharge card gets the same handler, so a touch opens the diamond packs
            // whichever card was touched.
            item.transform.Find("Button").GetComponent<Button>().onClick.AddListener(DiamondPanel);
        }
    }

    private void BuyEmojiPackWithGold(ShopConfig config, string[] price)
    {
        // Buys one pack paying only gold, taking the amount from entry 0 of the split price.
        // int.Parse throws a FormatException if that entry is not a whole number.
        ReqBuyItem(config.ID, 1, config.Type, int.Parse(price[0]), 0, 0, ItemPackage.Gold);
    }

    private void BuyEmojiPackWithDiamond(ShopConfig config, string[] price)
    {
        // Same request as the gold purchase, but the amount comes from entry 1 and goes in the
        // diamond slot, with gold left at 0.
        ReqBuyItem(config.ID, 1, config.Type, 0, int.Parse(price[1]), 0, ItemPackage.Diamond);
    }

    // A bought item refreshes what the player owns; a refusal is reported.
    private void AckBuyItem(AckBuyItem ack, string id, int count, int goldPrice, int diamondPrice)
    {
        // On success the panel reloads the player's data; on any other code nothing is refreshed
        // and only a warning is logged with the id, count and code.
        if (ack.error_code == ItemError.Success)
            RefreshData();
        else
            Debug.LogWarningFormat("buy {0} x{1} refused: {2}", id, count, ack.error_code);
    }

    // A box picked from the list: its card is shown (BoxItemState.Select).
    private void BlindBoxDetailEvent(int index, RandItemConfig config)
    {
        // A fresh list state is built on every pick from the player's current box list, with this
        // panel as owner, so the card always reflects the latest boxes.
        var boxes = new BoxListState { boxList = Singleton<PlayerManager>.Instance.BoxList, panel = this };
        // The box's position in the list and its config travel with the state so Select can find
        // the matching card.
        new BoxItemState { index = index, randItemConfig = config, boxes = boxes }.Select();
    }

    // Asks before buying; yes runs the purchase.
    private void ShowBuyConfirm(string text, System.Action buy)
    {
        // The action is handed to the choice popup and runs only if the player confirms; declining
        // runs nothing here.
        UIManager.ShowPopup(PopupType.ChoosePopup, text, buy);
    }

    // The award view's equip buttons: fly the aircraft, put on the skin, take the avatar.
    private void OnAwardAircraftClick(AircraftConfig aircraft)
    {
        // The aircraft always goes into slot 0.
        var req = new ReqSelectVehicle { vehicle_id = aircraft.ID, vehicle_index = 0 };
        // The reply handler is empty and the timeout is 5 seconds, so the result is not checked
        // here.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSelectVehicle, AckSelectVehicle>(req, ack => { }, 5f);
        // The award view closes at once, without waiting for the server's reply.
        obj_awardPanel.SetActive(false);
    }

    private void OnAwardSkinClick(int vehicleIndex, string skinId, string aircraftId)
    {
        // The paint is set on the vehicle in the given slot, with only the skin id filled in.
        var req = new ReqSetVehiclePaint { vehicle_id = aircraftId, vehicle_index = vehicleIndex, paintData = new PaintData { id = skinId } };
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSetVehiclePaint, AckSetVehiclePaint>(req, ack => { }, 5f);
        // As with the aircraft, the view closes before any reply arrives.
        obj_awardPanel.SetActive(false);
    }

    private void OnAwardAvatarClick(AvatarConfig avatar)
    {
        // A null avatar sends nothing but still closes the view below. The player's current name
        // is sent unchanged with the new avatar id.
        if (avatar != null)
            Singleton<PlayerManager>.Instance.SendChangeAvatarMessage(avatar.ID, Singleton<PlayerManager>.Instance.PlayerInfo.name);
        obj_awardPanel.SetActive(false);
    }

    private void OnEmojiAwardAvatarClick(AvatarConfig avatar)
    {
        // The emoji award uses the same avatar handling as the item award.
        OnAwardAvatarClick(avatar);
    }

    // The award view starts with everything hidden.
    private void ResetAwardPanel()
    {
        // Both award kinds are hidden so the caller can show just the one that applies; the title
        // stays visible.
        tra_emojiAward.gameObject.SetActive(false);
        tra_itemAward.gameObject.SetActive(false);
        tra_awardTitle.gameObject.SetActive(true);
        SetAwardMask(true);
    }

    // While the mask is on, the award cannot be touched.
    private void SetAwardMask(bool on)
    {
        // Unity's object check skips the call when the effect is unassigned or has been destroyed.
        if (obj_awardEffect)
            obj_awardEffect.SetActive(on);
    }

    private System.Collections.IEnumerator PlayAwardOpenAnim()
    {
        // SetAnim runs right away; the single yield only makes the coroutine last one frame before
        // it ends.
        SetAnim();
        yield return null;
    }
    #endregion

    /// <summary>
    /// 创建界面
    /// </summary>
    public override void Create()
    {
        // The aspect fitter on this child is enabled before base.Create runs. Each Find in this
        // method returns null for a missing path, and the GetComponent that follows would then
        // throw.
        AspectRatioFitter aspectRatioFitter = base.transform.Find(StringTable.Get(52870)).GetComponent<AspectRatioFitter>();
        aspectRatioFitter.enabled = true;
        base.Create();

        this.m_ToggleTab0 = base.transform.Find("Tab_0").GetComponent<Toggle>();
        this.m_ToggleTab1 = base.transform.Find("Tab_1").GetComponent<Toggle>();
        this.m_ToggleTab2 = base.transform.Find("Tab_2").GetComponent<Toggle>();
        this.m_ToggleTab3 = base.transform.Find("Tab_3").GetComponent<Toggle>();
        // The fourth tab's tip is found under that tab, not under the panel root.
        m_TranTab3Tip = this.m_ToggleTab3.transform.Find(StringTable.Get(75632));

        m_TranTopRect = base.transform.Find(StringTable.Get(92730));
        m_TranTopContent = m_TranTopRect.Find(StringTable.Get(92758));
        m_TranWingmanBuyPanel = base.transform.Find("WingmanBuyPanel");

        m_TranAwardPanel = base.transform.Find("AwardPanel");
        m_TranAwardRect = m_TranAwardPanel.Find(StringTable.Get(92782));
        m_TranAwardItems = m_TranAwardPanel.Find(StringTable.Get(92816));
        m_Tran6 = base.transform.Find(StringTable.Get(79302));
        m_TranEmojiPanel = base.transform.Find("EmojiPanel");

        m_PropItemPrefab = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "PropItem");
        m_AircraftPrefab = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "AircraftModelPreview");

        m_TranExclusiveReward = base.transform.Find("ExclusiveReward");
        this.m_ButtonExclusiveReward = this.m_TranExclusiveReward.GetComponent<Button>();
        // The preview, badge and price texts are looked up relative to the reward view or to one
        // of its children, so they depend on that nesting.
        m_AircraftPreview = this.m_TranExclusiveReward.Find(StringTable.Get(92966)).GetComponent<AircraftPreview>();
        m_ImageRewardBadge = this.m_TranExclusiveReward.Find(StringTable.Get(61322)).GetComponent<Image>();
        m_TextAircraftName = this.m_AircraftPreview.transform.Find(StringTable.Get(93032)).GetComponent<Text>();
        m_TextOriginalPrice = this.m_TranExclusiveReward.Find(StringTable.Get(93050)).GetComponent<Text>();
        m_TextDiscountPrice = this.m_TextOriginalPrice.transform.Find(StringTable.Get(93110)).GetComponent<Text>();
        this.m_TextNormalPrice = this.m_TranExclusiveReward.Find(StringTable.Get(93150)).GetComponent<Text>();
        this.m_TextGoldPrice = this.m_TranExclusiveReward.Find(StringTable.Get(93204)).GetComponent<Text>();
        m_ButtonBuy = this.m_TranExclusiveReward.Find("MainRect/ButtonBuy").GetComponent<Button>();
        m_ButtonVideoBuy = this.m_TranExclusiveReward.Find("MainRect/ButtonVideoBuy").GetComponent<Button>();
        m_TextRewardDetail = this.m_TranExclusiveReward.Find("MainRect/TextPropDetail").GetComponent<Text>();
        m_TranRewardLimit = this.m_TranExclusiveReward.Find("MainRect/PurchaseLimitation");

        //道具详情界面,这是弹出来的东西
        m_TranPropDetailRect = base.transform.Find("PropDetailRect");
        // The detail pop-up's own Button, probably its background, stored as m_ButtonBg.
        m_ButtonBg = this.m_TranPropDetailRect.GetComponent<Button>();
        m_ImagePropIcon = this.m_TranPropDetailRect.Find("ImagePropIcon").GetComponent<Image>();
        m_TextPropName = this.m_TranPropDetailRect.Find("MainRect/TextPropName").GetComponent<Text>();
        m_TextPropPrice = this.m_TranPropDetailRect.Find(StringTable.Get(93490)).GetComponent<Text>();
        // The same StringTable entry is used for the reward badge above, so both views use a child
        // with the same name.
        m_ImagePropBadge = this.m_TranPropDetailRect.Find(StringTable.Get(61322)).GetComponent<Image>();
        m_ButtonPropBuy = this.m_TranPropDetailRect.Find("MainRect/ButtonBuy").GetComponent<Button>();
        m_TextPropDetail = this.m_TranPropDetailRect.Find("MainRect/TextPropDetail").GetComponent<Text>();
        m_TranPurchaseLimitation = this.m_TranPropDetailRect.Find("MainRect/PurchaseLimitation");

        m_TranConfirmRect = base.transform.Find(StringTable.Get(93518));
        m_ButtonConfirm = m_TranConfirmRect.Find(StringTable.Get(93546)).GetComponent<Button>();
        m_ButtonConfirmCancel = m_TranConfirmRect.Find(StringTable.Get(93564)).GetComponent<Button>();
        m_TextConfirm = m_TranConfirmRect.Find(StringTable.Get(93584)).GetComponent<Text>();
        m_TranConfirmContent = m_TranConfirmRect.Find(StringTable.Get(93602));

        m_TranSlot3 = base.transform.Find(StringTable.Get(93624));
        m_TranSlotContent = m_TranSlot3.Find(StringTable.Get(93664));
        m_TranSlot4 = m_TranSlotContent.Find(StringTable.Get(93714));
        m_ButtonSlot = m_TranSlot3.Find(StringTable.Get(73774)).GetComponent<Button>();

        m_TranItemRoot = base.transform.Find(StringTable.Get(93742));
        m_TextTitle6 = m_TranItemRoot.Find(StringTable.Get(93776)).GetComponent<Text>();
        m_TextTitle0 = m_TranItemRoot.Find(StringTable.Get(93810)).GetComponent<Text>();
        m_ButtonCancle = m_TranItemRoot.Find(StringTable.Get(93868)).GetComponent<Button>();
        m_ButtonBuy1 = m_TranItemRoot.Find(StringTable.Get(93908)).GetComponent<Button>();
        m_Transform0 = m_TranItemRoot.Find(StringTable.Get(93948));

        // The scrollbar and the canvas group are both read from the one "Scroll View" object.
        m_Scrollbar = base.transform.Find("Scroll View").GetComponent<Scrollbar>();
        this.m_CanvasGroup = base.transform.Find("Scroll View").GetComponent<CanvasGroup>();

        m_TranPanelRect = base.transform.Find("ItemsPanel");

        this.m_CustomTimeDown = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "CustomTimeDown");
        m_ItemPrefab0 = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + StringTable.Get(94156));
        m_ItemPrefab1 = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + StringTable.Get(94210));

        GameObject buyEffectPrefab = AssetManager.Load<GameObject>(StringTable.Get(94262));
        GameObject rewardEffectPrefab = AssetManager.Load<GameObject>(StringTable.Get(94336));
        GameObject extraEffectPrefab = AssetManager.Load<GameObject>(StringTable.Get(94404));

        m_Material0 = AssetManager.Load<Material>(StringTable.Get(94498));
        m_Material1 = AssetManager.Load<Material>(StringTable.Get(94602));
        m_Material2 = AssetManager.Load<Material>(StringTable.Get(94712));
        m_Material3 = AssetManager.Load<Material>(StringTable.Get(94832));

        // The effects are instantiated once here and hidden until needed; their children's
        // animators and particles are read right away.
        m_BuyEffect = Instantiate<GameObject>(buyEffectPrefab);
        m_BuyEffect.SetActive(false);
        m_EffectAnimators = m_BuyEffect.GetComponentsInChildren<Animator>();
        m_EffectParticles = m_BuyEffect.GetComponentsInChildren<ParticleSystem>();

        m_RewardEffect = Instantiate<GameObject>(rewardEffectPrefab);
        m_RewardEffect.SetActive(false);

        m_ExtraEffect = Instantiate<GameObject>(extraEffectPrefab);
        m_ExtraEffect.SetActive(false);

        // Runs before the card lists below are built, so with empty lists it changes nothing.
        RefreshPrices();

        // The gold and diamond icons are loaded once and reused.
        m_SpriteGold = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Gold));
        m_SpriteDiamond = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Diamond));

        // The lists, the pack's buy pop-up and the buttons the other parts use, which Create never looked up; the
        // new-box mark is the fourth tab's tip, the faded list the scroll view.
        m_ShopCardItem = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "ShopCardItem");
        m_ShopItem = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "ShopItem");
        m_EmojiCardView = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "EmojiCardView");
        m_AircraftItemDetail = base.transform.Find("AircraftItemDetail");
        m_PayItemListPanel = base.transform.Find("PayItemListPanel");
        m_AircraftShopPanel = base.transform.Find("AircraftShopPanel");
        // The buy pop-up's button and texts sit under AircraftShopPanel, so that panel must be
        // found first.
        m_BuyPopupBtn = m_AircraftShopPanel.Find("BuyButton").GetComponent<Button>();
        m_BuyPopupDesText = m_AircraftShopPanel.Find("DesText").GetComponent<Text>();
        m_BuyPopupCountText = m_AircraftShopPanel.Find("CountText").GetComponent<Text>();
        m_TranGoldButton = base.transform.Find("GoldButton");
        m_ButtonDiamond = base.transform.Find("DiamondButton").GetComponent<Button>();
        m_ButtonLottery = base.transform.Find("LotteryButton").GetComponent<Button>();
        m_ButtonExchange = base.transform.Find("ExchangeButton").GetComponent<Button>();
        m_ButtonVip = base.transform.Find("VipButton").GetComponent<Button>();
        m_ButtonDiamonds = base.transform.Find("DiamondsButton").GetComponent<Button>();
        m_ButtonCloseVip = base.transform.Find("CloseVipButton").GetComponent<Button>();
        // The box buttons' panels are the ones looked up above: the award's items and rect, the box list (slot
        // window with its content for more than three boxes, the top row for three or fewer, closed again by
        // CloseVipButton), the box detail with its name, its parts shown with the tips, and the card preview.
        RegisterListeners();

        // Builds the aircraft list after the listeners are in place.
        InitAircraftItemPanel();

        // These five views are handed to UIManager as pop-ups.
        UIManager.SetPanelToPop(m_TranItemRoot);
        UIManager.SetPanelToPop(m_TranConfirmRect);
        UIManager.SetPanelToPop(m_TranExclusiveReward);
        UIManager.SetPanelToPop(m_TranPropDetailRect);
        UIManager.SetPanelToPop(m_TranWingmanBuyPanel);

        // Read before the title animation call below, so it keeps the panel's y as it stood before
        // that call.
        m_PanelRectPosY = m_TranPanelRect.transform.position.y;

        //面板布局统一功能
        Utility.PanelTitleAnimation(m_TranPanelRect, -32f, false);
    }
}

/*
 * Builds and switches the shop panel's tabs. InitAircraftItemPanel sorts shop configs into two
 * card lists. RefreshData rebuilds the player's ownership sets from PlayerManager.
 * InitLocalConfigItem uses those sets to fill an emoji pack's detail popup and wire its buy
 * button, and ReqBuyItem sends the purchase to the server. The four toggle handlers share one
 * pattern: dim their label when switched off, or show their content and refresh it when switched
 * on.
 */
using System;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Configs;
using DG.Tweening;
using UnityEngineExt;

public partial class ShopPanel : UIControllerBase {

    #region Supporting class and methods

    /// <summary>
    /// Counts and shows the emoji icons belonging to one pack. It writes the pack's description and
    /// count text for any shop type, but wires the buy button only for type 4. Every emoji id must
    /// contain an underscore, because its parent id is the text before the last '_'. For example,
    /// "p1_3" gives "p1".
    /// </summary>
    private void InitLocalConfigItem(ShopConfig t_config)
    {
        m_EmojiIconCache.Clear();
        int t_count = 0;
        var t_emojiIds = ConfigManager.GetEmojiIds();
        for (int i = 0; i < t_emojiIds.Length; i++)
        {
            var t_parentID = t_emojiIds[i].Substring(0, t_emojiIds[i].LastIndexOf('_'));
            if (t_config.ItemID == t_parentID)
            {
                EmojiConfig t_config1 = ConfigManager.GetEmojiConfig(t_emojiIds[i]);
                GameObject t_iconGo = Instantiate(m_EmojiCardView);
                t_iconGo.transform.SetParent(m_AircraftItemDetail, false);
                t_iconGo.transform.Find("str_64448").GetComponent<Text>().text = string.Empty;
                t_iconGo.GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(t_config1.Icon);
                t_count++;
            }
        }

        // t_count is the number of icons added above, so the count text matches the icons on
        // screen.
        EmojiPackConfig t_packConfig = ConfigManager.GetEmojiPackConfig(t_config.ItemID);
        m_BuyPopupDesText.text = t_packConfig.Desc;
        m_BuyPopupCountText.text = t_packConfig.Name + string.Format(StringManager.GetString("str_95366"), t_count);

        // vehicleWithSkinExclusion holds the emoji ids that RefreshData copies from EmojiDataList,
        // so RefreshData must run first for this ownership check to be current.
        bool t_hasOwn = vehicleWithSkinExclusion.Contains(t_config.ItemID);
        if (t_config.Type != 4)
        {
            return;
        }

        string[] t_price = null;
        string t_str = string.Empty;
        Action t_action = null;

        m_AircraftShopPanel.gameObject.SetActive(true);
        if (!string.IsNullOrEmpty(t_config.Price))
        {
            m_BuyPopupBtn.gameObject.SetActive(true);
        }
        // The gold amount is read from index 0 of this result and the diamond amount from index 1.
        t_price = Utility.GetMoney(t_config.Price);
        t_str = string.Empty;

        // A price starting with neither "G" nor "D" leaves t_str empty and t_action null, and both
        // are still passed to ShowBuyConfirm below.
        if (t_config.Price.StartsWith("G"))
        {
            if (Singleton<PlayerManager>.Instance.PlayerData.gold >= int.Parse(t_price[0]))
            {
                t_str = string.Format(StringManager.GetString("str_95444"), int.Parse(t_price[0]), Utility.ColorText(Palette.Yellow_Common, t_config.Name));
                t_action = () => BuyEmojiPackWithGold(t_config, t_price);
            }
            else
            {
                t_str = StringManager.GetString("str_95406");
                t_action = GoldPanel;
            }
            m_BuyPopupBtn.transform.Find("str_95482").GetComponent<Image>().overrideSprite = m_SpriteGold;
            m_BuyPopupBtn.transform.Find("str_95502").GetComponent<Text>().text = t_price[0].ToString();
        }
        else if (t_config.Price.StartsWith("D"))
        {
            if (Singleton<PlayerManager>.Instance.PlayerData.diamond >= int.Parse(t_price[1]))
            {
                t_str = string.Format(StringManager.GetString("str_95572"), int.Parse(t_price[1]), Utility.ColorText(Palette.Yellow_Common, t_config.Name));
                t_action = () => BuyEmojiPackWithDiamond(t_config, t_price);
            }
            else
            {
                t_str = StringManager.GetString("str_95534");
                t_action = DiamondPanel;
            }
            m_BuyPopupBtn.transform.Find("str_95482").GetComponent<Image>().overrideSprite = m_SpriteDiamond;
            m_BuyPopupBtn.transform.Find("str_95502").GetComponent<Text>().text = t_price[1].ToString();
        }

        // The button is reused for each pack, so old listeners are removed to keep one click from
        // running several earlier confirm actions.
        m_BuyPopupBtn.onClick.RemoveAllListeners();
        m_BuyPopupBtn.onClick.AddListener(() => ShowBuyConfirm(t_str, t_action));

        // The button is hidden after wiring, so an owned pack keeps a listener but shows no
        // button.
        if (t_hasOwn)
        {
            m_BuyPopupBtn.gameObject.SetActive(false);
        }
    }

    private void InitAircraftItemPanel()
    {
        // The shop id list is fetched once and reused on later calls.
        if (m_EmojiIDs == null)
        {
            m_EmojiIDs = ConfigManager.GetShopIds();
        }
        var t_shopIds = m_EmojiIDs;

        for (int i = 0; i < t_shopIds.Length; i++)
        {
            var t_config = ConfigManager.GetShopConfig(t_shopIds[i]);
            if (t_config.Type == 2)
            {
                var t_clientVersion = Utility.GetClientVersion();
                AircraftConfig t_aircraftConfig = ConfigManager.GetAircraftConfig(t_config.ItemID);
                // A type 2 entry is listed only when Utility.CompareVersion returns true for the
                // client version and the aircraft config's version.
                if (Utility.CompareVersion(t_clientVersion, t_aircraftConfig.Version))
                {
                    m_AircraftShops.Add(t_config);
                }
            }
            // The second tab's cards: the emoji packs and the wingmen (ItemType.Wingman).
            else if (t_config.Type == 4 || t_config.Type == (long)ItemType.Wingman)
            {
                m_WingmanShops.Add(t_config);
            }
        }

        // One card is made per kept config, in list order, so m_EmojiItems[i] belongs to
        // m_AircraftShops[i] and m_PackItems[i] to m_WingmanShops[i].
        for (int i = 0; i < m_AircraftShops.Count; i++)
        {
            GameObject t_go = Instantiate(m_ShopCardItem);
            t_go.transform.SetParent(transform.Find("str_95610"), false);
            m_EmojiItems.Add(t_go);
        }

        for (int i = 0; i < m_WingmanShops.Count; i++)
        {
            GameObject t_go = Instantiate(m_ShopItem);
            t_go.transform.SetParent(transform.Find("str_95662"), false);
            m_PackItems.Add(t_go);
        }
    }
    #endregion
    #region Protocol

    private void ReqBuyItem(string id, int count, long type, int goldPrice, int diamondPrice, int currencyPrice, ItemPackage package)
    {
        var t_req = new ReqBuyItem();
        t_req.shop_id = id;
        t_req.type = (ItemType)type;
        t_req.gold_price = goldPrice;
        t_req.diamond_price = diamondPrice;
        t_req.currency_price = currencyPrice;
        t_req.num = count;
        // The callback captures the request's id, count and gold and diamond prices, so AckBuyItem
        // receives what was asked for alongside the server's reply.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqBuyItem, AckBuyItem>(t_req, delegate (AckBuyItem ack)
        {
            AckBuyItem(ack, id, count, goldPrice, diamondPrice);
        }, 5f);
    }
    #endregion

    /// <summary>
    /// Every ownership collection is cleared and rebuilt from PlayerManager, so calling this again
    /// leaves no stale entries.
    /// </summary>
    private void RefreshData()
    {
        m_VehicleExclusion.Clear();
        m_HasOwnEmojis.Clear();
        PermanentTime.Clear();
        vehicleWithSkinExclusion.Clear();
        m_HasOwnPrefents.Clear();

        Google.Protobuf.Collections.RepeatedField<VehicleData> t_vehicleDatas
             = Singleton<PlayerManager>.Instance.VehicleDataList;
        for (int i = 0; i < t_vehicleDatas.Count; i++)
        {
            var t_gid = t_vehicleDatas[i].id;
            // Only usable vehicles are recorded. PermanentTime gets exactly one entry per id added
            // to m_VehicleExclusion, so the two lists stay index-aligned.
            if (t_vehicleDatas[i].usable)
            {
                m_VehicleExclusion.Add(t_gid);
                long t_leftTime = 0;
                // An expire_time of 0 marks a vehicle with no expiry and is stored as
                // GlobalData.perpetual.
                if (t_vehicleDatas[i].expire_time == 0)
                {
                    t_leftTime = GlobalData.perpetual;
                }
                else
                {
                    // Both times are in milliseconds and each is cut to whole seconds before
                    // subtracting. For example, expire 150000 and server 60500 give 150 - 60 = 90
                    // seconds.
                    t_leftTime = t_vehicleDatas[i].expire_time / 1000 - Singleton<PlayerManager>.Instance.ServerTime / 1000;
                    // An already expired vehicle is stored as 0 rather than a negative time.
                    if (t_leftTime <= 0)
                    {
                        t_leftTime = 0;
                    }
                }
                PermanentTime.Add(t_leftTime);
            }
        }

        var t_emojiDatas = Singleton<PlayerManager>.Instance.EmojiDataList;
        for (int i = 0; i < t_emojiDatas.Count; i++)
        {
            vehicleWithSkinExclusion.Add(t_emojiDatas[i].id);
        }

        var t_wingDatas = Singleton<PlayerManager>.Instance.WingmanDataList;
        for (int i = 0; i < t_wingDatas.Count; i++)
        {
            m_HasOwnPrefents.Add(t_wingDatas[i].id);
        }
    }

    private void OnAircraftToggleChanged(bool t_isOn)
    {
        // shopTog is written whether the toggle turns on or off, so it ends as whichever toggle's
        // callback ran last.
        GlobalData.instance.shopTog = m_ToggleTab0;
        var t_text = m_ToggleTab0.GetComponentInChildren<Text>();
        if (!t_isOn)
        {
            // A switched-off tab gets a white label at 0.3 alpha and passes 42 to SetText. A
            // switched-on tab gets full white and 60.
            t_text.color = new Color(1, 1, 1, 0.3f);
            SetText(t_text, 42);
            return;
        }
        // Each tab passes true only in its own position of ShowItem, so only its content shows.
        ShowItem(t_isOn, !t_isOn, !t_isOn);
        SetText(t_text, 60);
        t_text.color = Color.white;
        // RefreshAirCraftInfo fills the aircraft cards for None and the packs for DIY.
        RefreshAirCraftInfo(PanelIndex.None);
    }

    private void OnWingmanToggleChanged(bool t_isOn)
    {
        GlobalData.instance.shopTog = m_ToggleTab1;
        var t_text = m_ToggleTab1.GetComponentInChildren<Text>();
        if (!t_isOn)
        {
            t_text.color = new Color(1, 1, 1, 0.3f);
            SetText(t_text, 42);
            return;
        }
        ShowItem(!t_isOn, t_isOn, !t_isOn);
        SetText(t_text, 60);
        t_text.color = Color.white;
        // This tab and the DIY tab refresh with the same index and differ only in which ShowItem
        // slot is true.
        RefreshAirCraftInfo(PanelIndex.DIY);
    }

    private void OnDIYToggleChanged(bool t_isOn)
    {
        GlobalData.instance.shopTog = m_ToggleTab2;
        var t_text = m_ToggleTab2.GetComponentInChildren<Text>();
        if (!t_isOn)
        {
            SetText(t_text, 42);
            t_text.color = new Color(1, 1, 1, 0.3f);
            return;
        }
        ShowItem(!t_isOn, !t_isOn, t_isOn);
        t_text.color = Color.white;
        SetText(t_text, 60);
        RefreshAirCraftInfo(PanelIndex.DIY);
    }

    private void OnRechargeToggleChanged(bool t_isOn)
    {
        GlobalData.instance.shopTog = m_ToggleTab3;
        // The pay list follows the toggle state before the early return, so it is hidden again
        // when this tab turns off.
        m_PayItemListPanel.gameObject.SetActive(t_isOn);
        // When the tab turns on, all three are false, hiding the other tabs' content while the pay
        // list shows.
        ShowItem(!t_isOn, !t_isOn, !t_isOn);
        var t_text = m_ToggleTab3.GetComponentInChildren<Text>();
        if (!t_isOn)
        {
            SetText(t_text, 42);
            t_text.color = new Color(1, 1, 1, 0.3f);
            return;
        }
        // Recharge items are built only when the tab is switched on.
        InitRechargeItems();
        t_text.color = Color.white;
        SetText(t_text, 60);
    }
}//Class:ShopPanel

using System;
using Configs;
using DG.Tweening;
using Facebook.Unity;
using Google.Protobuf;
using Protocols;
using SharpServer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngineExt;
using Random = UnityEngine.Random;

public partial class ShopPanel : UIControllerBase {

    #region METHOD


    /// <summary>
    /// Restyles each aircraft entry from its rent text. Assumes the entry list and the shop config
    /// list have the same length and order, because both are indexed by i.
    /// </summary>
    private void RefreshAircraftList() {
        // Aircraft entries are styled only while the shop shows its own list (None). Any other
        // jump panel leaves them as they are.
        if (m_PanelIndex != PanelIndex.None)
        {
            return;
        }
        //租赁时间
        for (int i = 0; i < m_AircraftShops.Count; i++)
        {
            // The rent state is matched by comparing text with the localized strings: 14 is the
            // permanent text and 15 the expired or not-owned text. If two of these localized
            // strings were equal, the branches would mix.
            if (RentTime(m_AircraftShops[i])==StringManager.GetString(14))
            {
                m_EmojiItems[i].transform.Find("Imageliu/TimeTitle").gameObject.SetActive(false);
                m_EmojiItems[i].transform.Find("effect/effect1").GetComponent<Image>().enabled=true;
                m_EmojiItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().enabled=true;
                m_EmojiItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().text=RentTime(m_AircraftShops[i]);
                continue;
            }
            if (RentTime(m_AircraftShops[i])==StringManager.GetString(15))
            {
                m_EmojiItems[i].transform.Find("Imageliu/TimeTitle").gameObject.SetActive(true);
                m_EmojiItems[i].transform.Find("effect/effect1").GetComponent<Image>().enabled=false;
                m_EmojiItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().enabled=false;
                continue;
            }
            // The entry still has time left. Its remaining-time text is shown in the mark, like
            // the permanent case.
            m_EmojiItems[i].transform.Find("Imageliu/TimeTitle").gameObject.SetActive(false);
            m_EmojiItems[i].transform.Find("effect/effect1").GetComponent<Image>().enabled=true;
            m_EmojiItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().enabled=true;
            m_EmojiItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().text=RentTime(m_AircraftShops[i]);
        }
    }

    /// <summary>
    /// Records the jump panel first, because RefreshAircraftList reads it and returns early unless
    /// it is None.
    /// </summary>
    private void RefreshAirCraftInfo(PanelIndex jumpPanel) {
        m_PanelIndex = jumpPanel;
        m_TranGoldButton.gameObject.SetActive(false);
        m_CanvasGroup.alpha = 0;
        if (jumpPanel == PanelIndex.None)
        {
            //刷新飞机
            for (int i = 0; i < m_AircraftShops.Count; i++) {
                RefreshBag(m_AircraftShops[i], m_EmojiItems[i], ItemType.Aircraft);
            }
            RefreshAircraftList();
            return;
        }
        if (jumpPanel == PanelIndex.DIY)
        {
            for (int i = 0; i < m_WingmanShops.Count; i++)
            {
                // A wingman in this set is shown as permanent (string 14) and marked as free to
                // use. Any other wingman shows the time title and no mark.
                if (!m_HasOwnPrefents.Contains(m_WingmanShops[i].ItemID))
                {
                    //不含
                    m_PackItems[i].transform.Find("effect/effect1").GetComponent<Image>().enabled=false;
                    m_PackItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().enabled=false;
                    m_PackItems[i].transform.Find("Imageliu/TimeTitle").gameObject.SetActive(true);
                    RefreshBag(m_WingmanShops[i], m_PackItems[i], ItemType.Wingman);
                    continue;
                }

                m_PackItems[i].transform.Find("effect/effect1").GetComponent<Image>().enabled=true;
                m_PackItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().enabled=true;
                m_PackItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().text=StringManager.GetString(14);
                m_PackItems[i].transform.Find("Imageliu/TimeTitle").gameObject.SetActive(false);
                RefreshBag(m_WingmanShops[i], m_PackItems[i], ItemType.Wingman);
            }
        }
    }

    /// <summary>
    /// Fills one shop entry: wingman sign (aircraft only), name, price, icon and click action.
    /// </summary>
    void RefreshBag(ShopConfig config, GameObject bag, ItemType itemType) {

        if (itemType == ItemType.Aircraft)
        {
            bag.transform.Find("Imageliu/headImg01/Slider/Image").gameObject.SetActive(true);
            AircraftConfig airConfig = ConfigManager.GetAircraftConfig(config.ItemID);
            // The slider image is switched on and then off again around the config lookup, so
            // after this it always ends up hidden.
            bag.transform.Find("Imageliu/headImg01/Slider/Image").gameObject.SetActive(false);
            Image signImage = bag.transform.Find("headImg01/head/fleetSign03").GetComponent<Image>();
            // An aircraft with no WingmanID hides the fleet sign. Otherwise the sign shows the
            // linked wingman's sprite.
            if (string.IsNullOrEmpty(airConfig.WingmanID))
            {
                signImage.gameObject.SetActive(false);
            }
            else
            {
                WingmanConfig wingman = ConfigManager.GetWingmanConfig(airConfig.WingmanID);
                Sprite bagSign = AtlasManager.LoadSprite(wingman.Sign);
                signImage.overrideSprite = bagSign;
                signImage.gameObject.SetActive(true);
            }
        }

        bag.transform.Find("Describe/title/Text").GetComponent<Text>().text = config.Name;
        // The first character of Price picks the currency. 'D' shows price[1] with the diamond
        // icon and 'G' shows price[0] with the gold icon. Any other prefix leaves the old price
        // text in place, as an empty Price does.
        string[] price = Utility.GetMoney(config.Price);
        // 如果是代币
        if (config.Price.StartsWith("D"))
        {
            //第二条price
            bag.transform.Find("Price/diamond/price").GetComponent<Text>().text = price[1];
            bag.transform.Find("Price/diamond/icon").GetComponent<Image>().overrideSprite = m_SpriteDiamond;
        }
        // 如果是金币
        else if (config.Price.StartsWith("G"))
        {
            bag.transform.Find("Price/diamond/price").GetComponent<Text>().text = price[0];
            bag.transform.Find("Price/diamond/icon").GetComponent<Image>().overrideSprite = m_SpriteGold;
        }
        //头像
        Sprite sprite = AtlasManager.LoadSprite(config.Icon);
        bag.transform.Find("Button").GetComponent<Image>().overrideSprite = sprite;
        // Entries are reused across refreshes, so old listeners are cleared before adding one.
        // Without this, one click would run every earlier handler.
        bag.transform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();

        if (itemType == ItemType.Aircraft)
        {
            bag.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
                UIManager.ShowUI(UIInfo.PlaneDetailPanel, true);
                UIManager.Instance.m_currentController.GetComponent<PlaneDetailPanel>().GetShopConfig(config);
            });
        }
        else if (itemType == ItemType.Wingman)
        {
            bag.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
#if OTHER_PROGRAM
                // Another program's item dialog (UIManager.OpenDialog, ItemDetailDialog); left out.
                ItemDetailDialog dialog = UIManager.OpenDialog<ItemDetailDialog>(PanelIndex.ItemDetailDialog);
                dialog.InitView(BuyConfirm, (ItemType)config.ItemType, config.ItemID);
#endif
                GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
                // A wingman's card opens its buy pop-up; a pack's, its emojis.
                if (config.Type == (long)ItemType.Wingman)
                {
                    m_TranWingmanBuyPanel.gameObject.SetActive(true);
                    m_TranWingmanBuyPanel.GetComponent<WingmanBuyPanel>().GetData(config);
                    return;
                }
                InitLocalConfigItem(config);
            });
        }
        else if (itemType == ItemType.Skin)
        {
            bag.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
                InitLocalConfigItem(config);
            });
        }
    }

    /// <summary>
    /// Returns the display text for an item's rent state. Item IDs are looked up in one list, and
    /// the remaining time is read at the same index in a second, parallel list. The first match
    /// wins.
    /// </summary>
    private string RentTime(ShopConfig config)
    {
        int index = -1;
        string result = string.Empty;
        for (int i = 0; i < m_VehicleExclusion.Count; i++)
        {
            if (m_VehicleExclusion[i] == config.ItemID)
            {
                index = i;
                break;
            }
        }

        // An item that is not in the rented list counts as expired (string 15).
        if (index == -1)
        {
            result = StringManager.GetString(15);
            return result;
        }

        // The GlobalData.perpetual value is checked before the <= 0 test, so the permanent case is
        // caught even if that value is zero or negative.
        if (GlobalData.perpetual == PermanentTime[index])
        {
            result = StringManager.GetString(14);
        }
        else if (PermanentTime[index] <= 0)
        {
            result = StringManager.GetString(15);
        }
        else
        {
            // Positive remaining time is cast to long for GetTimeStr and placed into the format
            // string 16.
            result = string.Format(StringManager.GetString(16), Utility.GetTimeStr((long)PermanentTime[index]));
        }
        return result;
    }

    private void Refresh131(Protocols.NtfWingmanList msg)
    {
#if OTHER_PROGRAM
        // Another program's wingman notice (NtfWingmanList.AircraftID); left out.
        GlobalData.actingAircraftID = msg.AircraftID;
#endif
        RefreshAircraftList();
    }
    

    /// <summary>
    /// 刷新僚机
    /// </summary>
    void RefreshWingMan()
    {
        // Rebuilds the wingman state before the free-to-use markers below are restyled. Unlike the
        // DIY path, it does not refresh the name, price or click action.
        RefreshData();
        for (int i = 0; i < m_WingmanShops.Count; i++) {
            if (m_HasOwnPrefents.Contains(m_WingmanShops[i].ItemID))
            {
                m_PackItems[i].transform.Find("effect/effect1").GetComponent<Image>().enabled = true;
                m_PackItems[i].transform.Find("Imageliu/TimeTitle").gameObject.SetActive(false);
                m_PackItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().text = StringManager.GetString(14);
                m_PackItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().enabled = true;
            }
            else
            {
                m_PackItems[i].transform.Find("Imageliu/TimeTitle").gameObject.SetActive(true);
                m_PackItems[i].transform.Find("effect/effect1").GetComponent<Image>().enabled = false;
                m_PackItems[i].transform.Find("MarkNew/Text").GetComponent<Text>().enabled = false;
            }
        }
    }

    #endregion
}

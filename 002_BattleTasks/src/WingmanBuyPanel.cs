/*
 * Shows a purchase panel for one wingman shop entry. Awake caches child UI elements by fixed paths
 * and loads the gold and diamond sprites, so GetData must run after it. GetData fills the preview
 * model, name, description, icon and price from the shop and wingman configs, and wires the buy
 * button. A click hides the panel and sends a buy request. RespBuyItem shows a hint popup and, on
 * success, swaps the buy button for the Num element.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using Protocols;
using Configs;

public class WingmanBuyPanel : MonoBehaviour
{
    Button btnBuyOrClose;
    Text txtBuyShowmanName;
    Transform groupBuy;
    Text txtModelDesc;
    Button btnBuy;
    Transform buyNum;

    Text textPrice;
    Image imgMoneySign;
    Image imgSign;
    Sprite goldSP;
    Sprite ddSP;
    ShopConfig curShopItem;
    AircraftPreview showmanModel;

    void Awake()
    {
        // If a child path is renamed, Find returns null and the GetComponent call throws, so the
        // hierarchy must match these names.
        btnBuyOrClose = transform.Find("BtnBuyOrClose").GetComponent<Button>();
        txtBuyShowmanName = transform.Find("ItemName/Text").GetComponent<Text>();

        groupBuy = transform.Find("GroupBuy");
        txtModelDesc = groupBuy.Find("DescriptionText").GetComponent<Text>();
        btnBuy = groupBuy.Find("BtnBuy").GetComponent<Button>();
        buyNum = groupBuy.Find("Num");
        textPrice = btnBuy.transform.Find("NumText").GetComponent<Text>();
        imgMoneySign = textPrice.transform.Find("MoneySign").GetComponent<Image>();
        imgSign = groupBuy.Find("Sign").GetComponent<Image>();
        showmanModel = groupBuy.Find("AircarftContainer").GetComponent<AircraftPreview>();

        goldSP = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Gold));
        ddSP = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Diamond));

        btnBuyOrClose.onClick.RemoveAllListeners();
        btnBuyOrClose.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void GetData(ShopConfig shopConfig)
    {
        curShopItem = shopConfig;
        showmanModel.Load(shopConfig.ItemID, 0, false, false);//显示模型

        //读取表格
        WingmanConfig wingmanConfig = ConfigManager.GetWingmanConfig(shopConfig.ItemID);
        txtBuyShowmanName.text = wingmanConfig.ShowName;
        txtModelDesc.text = wingmanConfig.Desc;

        //图标
        imgSign.overrideSprite = AtlasManager.LoadSprite(wingmanConfig.Sign);

        //购买信息
        string[] price = Utility.GetMoney(shopConfig.Price);
        // The first character of Price picks the currency: 'D' shows price[1] with the diamond
        // sprite, 'G' shows price[0] with the gold sprite. Any other character leaves the text and
        // sign from the previous call. An empty Price throws here.
        if (shopConfig.Price[0] == 'D')
        {
            textPrice.text = price[1];
            imgMoneySign.overrideSprite = ddSP;
        }
        else if (shopConfig.Price[0] == 'G')
        {
            textPrice.text = price[0];
            imgMoneySign.overrideSprite = goldSP;
        }

        // GetData can be called again for another item, so old handlers are cleared first.
        // Otherwise one click would send a request for every earlier item.
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.gameObject.SetActive(true);
        buyNum.gameObject.SetActive(false);
        btnBuy.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            // The price entries map to gold, diamond and coin in that order. int.Parse runs only
            // at click time and throws if an entry is not an integer.
            SendNetBuy(curShopItem.ID, 1, curShopItem.Type, int.Parse(price[0]), int.Parse(price[1]), int.Parse(price[2]), ItemPackage.ItemNone);
        });

        Google.Protobuf.Collections.RepeatedField<WingmanData> curOwnedList = Singleton<PlayerManager>.Instance.WingmanDataList;

        // This runs after the default visibility is set, so an owned wingman always ends with the
        // buy button hidden.
        for (int i = 0; i < curOwnedList.Count; i++)
        {
            if (curOwnedList[i].id == shopConfig.ItemID)
            {
                btnBuy.gameObject.SetActive(false);
                buyNum.gameObject.SetActive(true);
            }
        }
    }

    #region 购买操作
    void SendNetBuy(string shopId, int num, long itemType, int goldPrice, int diamondPrice, int coinPrice, ItemPackage package)
    {
        var msg = new ReqBuyItem();
        msg.shop_id = shopId;
        msg.num = num;
        msg.type = (ItemType)itemType;
        msg.currency_price = coinPrice;
        msg.gold_price = goldPrice;
        msg.diamond_price = diamondPrice;

        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqBuyItem, AckBuyItem>(msg, RespBuyItem, 5f);
    }
    private void RespBuyItem(AckBuyItem res)
    {
        // The panel is already hidden, but success still toggles its elements. Error codes other
        // than those listed show no popup.
        if (res.error_code == ItemError.None)
        {
            UIManager.ShowPopup(PopupType.HintPopup, "购买成功");
            buyNum.gameObject.SetActive(true);
            btnBuy.gameObject.SetActive(false);
        }
        else if (res.error_code == ItemError.Gold)
        {
            UIManager.ShowPopup(PopupType.HintPopup, "金币不足,购买失败");
        }
        else if (res.error_code == ItemError.Diamond)
        {
            UIManager.ShowPopup(PopupType.HintPopup, "钻石不足,购买失败");
        }
    }

    #endregion
}

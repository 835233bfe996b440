/*
 * Runs a shop panel that lists gold packs bought with diamonds and diamond packs bought through
 * the in-app store, and sends purchases and receipts to the server. Create splits the shop configs
 * by Type into two lists and builds one row per entry of the longer list. Show then fills those
 * rows for UIManager.Instance.moneyType. In diamond mode, Show raises a lock panel, listens to the
 * store manager's purchase events and starts a 15-second timeout. TimeOutStop fills the diamond
 * rows with store prices once the store reports, and Hide removes the listeners and stops the
 * coroutine. A diamond purchase first requests an order form, then runs the store purchase and
 * keeps its receipt in PlayerPrefData.LastReceipt until a validation answer clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngineExt;

/// <summary>
/// One instance serves both money types; the rows are built once in Create and refilled each time
/// the mode changes.
/// </summary>
public class CoinPanel : UIControllerBase
{
    //変数

    //Text
    private Text m_textGold;
    private Text m_textDiamond;
    private Text m_textBuy;

    //Transform
    private Transform m_itemTransform;

    //Button
    private Button m_CloseButton;

    /// <summary>
    /// Shared backgrounds that SetListInfo toggles by config Type, so the last row filled decides
    /// which one shows.
    /// </summary>
    private Transform m_contentBack;
    private Transform m_itemBack;

    //オブジェクト
    private List<ShopConfig> m_goldShopConfigs = new List<ShopConfig>();
    /// <summary>
    /// Filled once by CreateList: Type 1 configs go to the gold list, Type 0 to the diamond list,
    /// and any other Type to neither.
    /// </summary>
    private List<ShopConfig> m_diamondShopConfigs = new List<ShopConfig>();
    /// <summary>
    /// Row objects shared by both modes; their count equals the longer config list, and rows past
    /// the current list's length are hidden.
    /// </summary>
    private List<GameObject> m_goList = new List<GameObject>();
    private int m_removeAdsGold;

    /// <summary>
    /// Set by StartTimeout; stopped by Hide and by TimeOutStop on a success or failure event.
    /// </summary>
    private Coroutine m_coroutine;

    /// <summary>
    /// Static, so it is shared by every instance: the first diamond-mode StartTimeout skips
    /// InitAgain and each later one calls it.
    /// </summary>
    private static bool isFirstInit = true;

    /// <summary>
    /// Builds the rows after CreateList, because the row count depends on both config lists.
    /// </summary>
    public override void Create()
    {
        base.Create();

        //Text
        m_textGold = transform.Find("TextGoldData").GetComponent<Text>();
        m_textDiamond = transform.Find("TextDiamondData").GetComponent<Text>();
        m_textBuy = transform.Find("TextBuy").GetComponent<Text>();

        //Transform
        m_itemTransform = transform.Find("ViewPort/Content");
        m_contentBack = transform.Find("ContentBack");
        m_itemBack = transform.Find("ViewPort/Content/BackItem");

        //GameObject
        GameObject buyitem = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "BuyItem");

        //Button
        m_CloseButton = transform.Find("CloseButton").GetComponent<Button>();
        m_CloseButton.onClick.AddListener(OnClickClose);

        //リスト作成
        CreateList();

        int goldListCnt = m_goldShopConfigs.Count;
        int diamondListCnt = m_diamondShopConfigs.Count;

        // Equal counts take the else branch, which builds the same number of rows. With 3 gold and
        // 5 diamond configs, 5 rows are built.
        if (goldListCnt > diamondListCnt)
        {
            // Enough BuyItem copies are added to cover the longer of the gold and diamond lists;
            // BackItem, already under Content, is no pack.
            for (int i = 0; i < goldListCnt; i++)
            {
                var buyitemInstance = Instantiate(buyitem);
                buyitemInstance.transform.SetParent(m_itemTransform, false);
                m_goList.Add(buyitemInstance);
            }
        }
        else
        {
            for (int i = 0; i < diamondListCnt; i++)
            {
                var buyitemInstance = Instantiate(buyitem);
                buyitemInstance.transform.SetParent(m_itemTransform, false);
                m_goList.Add(buyitemInstance);
            }
        }
    }

    /// <summary>
    /// Closes through panelInfo, the panel's own UI entry, rather than a fixed UIInfo value.
    /// </summary>
    private void OnClickClose()
    {
        UIManager.CloseUI(panelInfo);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    /// <summary>
    /// Order matters: the subscription and the balance texts come first, then StartTimeout, then
    /// the list for the current money type.
    /// </summary>
    public override void Show()
    {
        base.Show();

        // Removed again in Hide, so one listener is active for each Show/Hide pair.
        Singleton<PlayerManager>.Instance.onPlayerInfoChanged.AddListener(UpdateUI);

        UpdateShopDisplay();

        //ロック見せる
        StartTimeout();

        //テキスト更新
        UpdateShopDisplay(UIManager.Instance.moneyType);
    }

    /// <summary>
    /// Does nothing unless the panel opens in diamond mode, because only diamond packs wait on the
    /// store.
    /// </summary>
    private void StartTimeout()
    {
        if (UIManager.Instance.moneyType != MoneyType.Diamond)
        {
            return;
        }

        //コルーチン実行中は強制閉じの対策
        if (isFirstInit == true)
        {
            // Flips the flag to false, so only the first call skips the store re-initialisation.
            isFirstInit = !isFirstInit;
        }
        else
        {
            // Asks the store manager to initialise again on later opens; its reply arrives through
            // onPurchaseEvent.
            UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.InitAgain();
        }

        //IAPButtonStoreManagerのイベント登録
        UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.onPurchaseEvent.AddListener(TimeOutStop);

        m_coroutine = StartCoroutine(TimeOutRequest());

        // The lock is closed by TimeOutStop, by TimeOutRequest when the store is still missing, or
        // by the purchase handlers.
        UIManager.ShowUI(UIInfo.UILockPanelManual, false);
    }

    public override void Hide()
    {
        //共通行動
        base.Hide();

        Singleton<PlayerManager>.Instance.onPlayerInfoChanged.RemoveListener(UpdateUI);

        //イベント削除
        if (UIManager.Instance.moneyType == MoneyType.Diamond)
        {
            // Mirrors the condition in StartTimeout, so removal happens only when moneyType is
            // still Diamond at hide time.
            UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.onPurchaseEvent.RemoveListener(TimeOutStop);
        }

        //ロック消す
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
    }

    //UnityEngine.Purchasing.IAPButton.PurchaseEvent
    //LastReceipt関連で使用
    private void TimeOutStop(UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.PurchaseEvent enumData, string strData)
    {
        string priceText;

        Sprite newSprite;
        float newPrice;
        float blankPrice;
        float priceRatio;

        ShopConfig shopConfig;

        string productId;
        float outerDiamond;

        UnityEngine.Purchasing.IAPButton iapButton;

        // A deferred purchase with a non-empty message only shows a popup; the lock is still
        // closed at the end of the method.
        if (enumData == UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.PurchaseEvent.PurchaseDeferred && strData != string.Empty)
        {
            UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("Popup_PurchaseDeferred"), () => { UIManager.CloseUI(UIInfo.ErrorPopup); });
        }

        // Success or failure ends the wait, so the 15-second timeout is stopped before it can
        // close the panel.
        if (enumData == UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.PurchaseEvent.PurchaseSuccess
            || enumData == UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.PurchaseEvent.PurchaseFailure)
        {
            StopCoroutine(m_coroutine);

            //前回のレシート反映
            if (PlayerPrefData.LastReceipt != string.Empty)
            {
                // Sends a held receipt with success true, so the server's answer shows its popup
                // and clears LastReceipt and ReceiptOrderId.
                ReceiptUpdate(PlayerPrefData.LastReceipt, true, string.Empty);
            }

            // Only a success event refills the rows, using store prices in place of the config
            // prices set by UpdateShopDisplay.
            if (enumData == UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.PurchaseEvent.PurchaseSuccess)
            {
                priceText = string.Empty;
                blankPrice = 0;

                for (int i = 0; i < m_goList.Count; i++)
                {
                    if (i >= m_diamondShopConfigs.Count)
                    {
                        m_goList[i].SetActive(false);
                        continue;
                    }

                    shopConfig = m_diamondShopConfigs[i];

                    m_goList[i].SetActive(true);

                    newSprite = AtlasManager.LoadSprite(shopConfig.Icon);

                    //得られるダイヤ
                    productId = shopConfig.ItemID;
                    // The pack size is the text after the first underscore of ItemID; for an
                    // ItemID of "ab_120" the value is 120.
                    outerDiamond = Int32.Parse(productId.Substring(productId.IndexOf('_') + 1, productId.Length - (productId.IndexOf('_') + 1)));

                    // The store product is picked by the same index as the diamond config, so both
                    // lists must be in the same order.
                    newPrice = (float)UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.StoreController.products.all[i].metadata.localizedPrice;

                    //利益率計算
                    if (i == 0)
                    {
                        // The first row sets the base price per diamond and shows the
                        // special-price label instead of a ratio.
                        blankPrice = newPrice / outerDiamond;
                        priceText = StringManager.GetString("Public_SpecialPrice");
                    }
                    else
                    {
                        // Ratio is this row's unit price over the base, in tenths. With a base of
                        // 0.01 and a row of 5 for 1000 diamonds: 0.005 / 0.01 * 100 = 50, then 50
                        // / 10 = 5.0.
                        priceRatio = (int)(newPrice / outerDiamond / blankPrice * 100f) / 10f;

                        if (PlayerPrefData.Language == "zh_TW")
                        {
                            // For zh_TW the value is turned into a negative whole number. With
                            // priceRatio 5.0: (10 - 5) * 100 = 500, 500 / 10 = 50, giving -50.
                            priceRatio = -(int)((int)((10f - priceRatio) * 100f) / 10f);
                        }

                        //お得率を更新
                        priceText = string.Format(StringManager.GetString("Public_SpecialRatio"), priceRatio);
                    }

                    iapButton = m_goList[i].GetComponent<UnityEngine.Purchasing.IAPButton>();

                    // The IAPButton is added only once per row object, so repeated success events
                    // do not stack purchase handlers.
                    if (iapButton == null)
                    {
                        iapButton = m_goList[i].AddComponent<UnityEngine.Purchasing.IAPButton>();
                        iapButton.productId = shopConfig.ItemID;
                        iapButton.onPurchaseComplete = new UnityEngine.Purchasing.IAPButton.OnPurchaseCompletedEvent();
                        iapButton.onPurchaseComplete.AddListener(OnPurchaseComplete);
                        iapButton.onPurchaseFailed = new UnityEngine.Purchasing.IAPButton.OnPurchaseFailedEvent();
                        iapButton.onPurchaseFailed.AddListener(OnPurchaseFailed);
                    }

                    // A null sprite sends SetListInfo down its store branch, which shows the
                    // store's localized price string.
                    SetListInfo(m_goList[i], priceText, newSprite, outerDiamond, null, newPrice, shopConfig, i, UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.StoreController.products.all[i].metadata.localizedPriceString);
                }
            }

            // Any success or failure carrying a code shows the matching "Popup_Error_" string.
            if (strData != string.Empty)
            {
                UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("Popup_Error_" + strData), () => { UIManager.CloseUI(UIInfo.ErrorPopup); });
            }
        }

        //ロック閉じる
        UIManager.CloseUI(UIInfo.UILockPanelManual);
    }

    //PlayerManagerのイベント登録
    private void UpdateUI()
    {
        // Called by PlayerManager's onPlayerInfoChanged, which refreshes only the two balance
        // texts.
        UpdateShopDisplay();
    }

    //player情報更新
    private void UpdateShopDisplay()
    {
        // Each for loop runs once and leaves by break.
        string goldText;
        string diamondText;
        int playerDiamond;
        int playerGold;

        //テキストの桁区切り
        for(;;)
        {
            playerGold = Singleton<PlayerManager>.Instance.PlayerData.gold;
            // Values of 100 and above use group separators, so 12345 becomes "12,345" in a culture
            // that uses commas. Smaller values print plainly.
            if (playerGold >= 100)
            {
                goldText = String.Format("{0:#,0}", playerGold);
                break;
            }
            else
            {
                goldText = playerGold.ToString();
                break;
            }
        }
        m_textGold.GetComponent<Text>().text = goldText;

        //テキストの桁区切り
        for (;;)
        {
            playerDiamond = Singleton<PlayerManager>.Instance.PlayerData.diamond;
            if (playerDiamond >= 100)
            {
                diamondText = String.Format("{0:#,0}", Singleton<PlayerManager>.Instance.PlayerData.diamond);
                break;
            }
            else
            {
                diamondText = Singleton<PlayerManager>.Instance.PlayerData.diamond.ToString();
                break;
            }
        }
        m_textDiamond.GetComponent<Text>().text = diamondText;
    }

    //ショップリスト更新
    private void UpdateShopDisplay(MoneyType moneyType)
    {
        ShopConfig shopConfig;
        string priceText;
        Sprite diamondSprite;

        float price;
        float getNum;

        float blankPrice;

        string productId;
        string[] item;

        Sprite newSprite;

        float priceRatio;

        // priceText stays empty in gold mode, because gold rows hide the title.
        priceText = string.Empty;
        blankPrice = 0;

        //タイプに合わせてテキスト変更
        if (moneyType == MoneyType.Gold)
        {
            m_textBuy.text = StringManager.GetString("Shop_GetGold");

            //Shopリストを更新
            for (int i = 0; i < m_goList.Count; i++)
            {
                // Rows beyond the gold list are hidden, so stale diamond rows do not show.
                if (i >= m_goldShopConfigs.Count)
                {
                    m_goList[i].SetActive(false);
                    continue;
                }

                shopConfig = m_goldShopConfigs[i];

                m_goList[i].SetActive(true);

                newSprite = AtlasManager.LoadSprite(shopConfig.Icon);

                //価格
                item = Utility.GetMoney(shopConfig.Price);

                //得られるコイン
                productId = shopConfig.ItemID;
                getNum = Int32.Parse(productId.Substring(productId.IndexOf('_') + 1, productId.Length - (productId.IndexOf('_') + 1)));

                diamondSprite = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Diamond));
                // GetMoney returns the gold, diamond and currency prices at indices 0, 1 and 2, as
                // BuyItem's call shows. Gold packs are priced by index 1 in diamonds.
                price = int.Parse(item[1]);

                // A non-null diamond sprite sends SetListInfo down its branch that shows TextPrice
                // and the ImageGet icon.
                SetListInfo(m_goList[i], priceText, newSprite, getNum, diamondSprite, price, shopConfig, i);
            }
        }
        else if (moneyType == MoneyType.Diamond)
        {
            m_textBuy.text = StringManager.GetString("Shop_Buy");

            //Shopリストを更新
            for (int i = 0; i < m_goList.Count; i++)
            {
                if (i >= m_diamondShopConfigs.Count)
                {
                    m_goList[i].SetActive(false);
                    continue;
                }

                shopConfig = m_diamondShopConfigs[i];

                m_goList[i].SetActive(true);

                newSprite = AtlasManager.LoadSprite(shopConfig.Icon);

                //価格
                item = Utility.GetMoney(shopConfig.Price);

                //得られるダイヤ
                productId = shopConfig.ItemID;
                getNum = Int32.Parse(productId.Substring(productId.IndexOf('_') + 1, productId.Length - (productId.IndexOf('_') + 1)));

                // Diamond packs start from the config's currency price at index 2; TimeOutStop
                // later replaces it with the store price.
                price = int.Parse(item[2]);

                //お得率を更新
                if (i == 0)
                {
                    // Uses the same base and ratio math as TimeOutStop, but with config prices.
                    blankPrice = price / getNum;
                    priceText = StringManager.GetString("Public_SpecialPrice");
                }
                else
                {
                    priceRatio = (int)(price / getNum / blankPrice * 100f) / 10f;

                    if (PlayerPrefData.Language == "zh_TW")
                    {
                        priceRatio = -(int)((int)((10f - priceRatio) * 100f) / 10f);
                    }

                    priceText = string.Format(StringManager.GetString("Public_SpecialRatio"), priceRatio);
                }

                // Each filled row is hidden right after, until TimeOutStop shows it with store
                // data.
                SetListInfo(m_goList[i], priceText, newSprite, getNum, null, price, shopConfig, i, string.Empty);

                //ストア初期化まで隠す
                m_goList[i].SetActive(false);
            }
        }
    }

    //タイムアウト進行
    private IEnumerator TimeOutRequest()
    {
        // Waits 15 seconds of scaled time, then checks whether the store controller exists yet.
        yield return new WaitForSeconds(15f);

        // Only a store that is still missing closes the lock, shows a timeout popup and closes
        // this panel; otherwise the coroutine ends quietly.
        if (UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.StoreController == null)
        {
            UIManager.CloseUI(UIInfo.UILockPanelManual);
            UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("Popup_Timeout"), () => { UIManager.CloseUI(UIInfo.ErrorPopup); });
            UIManager.CloseUI(UIInfo.CoinPanel);
        }
    }

    //Unity課金反映
    private void OnPurchaseComplete(UnityEngine.Purchasing.Product product)
    {
        ShopConfig shopConfig = null;
        string[] shopIds;
        string productId = string.Empty;
        string id;

        // The receipt is stored before validation. If no answer arrives, TimeOutStop resends it
        // and OnClickBuyItem refuses new store purchases.
        UIManager.CloseUI(UIInfo.UILockPanelManual);

        //リプレイ防止
        PlayerPrefData.LastReceipt = product.receipt;

        //レシート反映
        ReceiptUpdate(product.receipt, true, string.Empty);

        Debug.Log("2,transactionID : " + product.definition.id);

        // Finds the config whose id equals the store product id; the loop keeps going, so the last
        // match wins.
        shopIds = ConfigManager.GetShopIds();

        for (int i = 0; i < shopIds.Length; i++)
        {
            //特定のID得る用
            id = shopIds[i];

            //IAPButtonのproductIdと一致するとき
            if (id == product.definition.id)
            {
                shopConfig = ConfigManager.GetShopConfig(id);
            }
        }

        if (shopConfig != null)
        {
            // The pack size after the underscore and the store's localized price are sent to
            // analytics.
            productId = shopConfig.ItemID.Substring(shopConfig.ItemID.IndexOf('_') + 1);

            //解析反映
            GameAnalytics.Pay((int)product.metadata.localizedPrice, double.Parse(productId));
        }
    }

    //レシート更新
    private void ReceiptUpdate(string strValidateData, bool success, string errorCode = "")
    {
        // On a platform other than iPhone or Android, paymentPlatform keeps the request's default
        // value.
        ReqValidatingReceipt getValidateData = new ReqValidatingReceipt();

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            getValidateData.paymentPlatform = PaymentPlatform.Apple;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            getValidateData.paymentPlatform = PaymentPlatform.Google;
        }

        getValidateData.receiptData = strValidateData;
        // Sends back the order id saved when the order form was accepted in OnClickBuyItem.
        getValidateData.orderFormID_client = PlayerPrefData.ReceiptOrderId;
        getValidateData.error_code = errorCode;

        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<Protocols.ReqValidatingReceipt, Protocols.AckValidatingReceipt>(
        getValidateData, ack =>
        {
            // With success false, the callback returns before clearing LastReceipt and
            // ReceiptOrderId, so failure reports leave them in place.
            if (!success)
            {
                return;
            }

            // A success or an already-recorded transaction gets its own message; any other state
            // shows "Popup_Error_" plus the state name.
            if(ack.transactionState == TransactionState.Success)
            {
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("Hint_PurchaseSuccess"));
            }
            else if(ack.transactionState == TransactionState.TransactionIdRecorded)
            {
                UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("Hint_TransactionIdRecorded"), () => { UIManager.CloseUI(UIInfo.ErrorPopup); });
            }
            else
            {
                UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("Popup_Error_" + ack.transactionState.ToString()), () => { UIManager.CloseUI(UIInfo.ErrorPopup); });
            }

            // Reached for every state when success is true, so a rejected receipt is also dropped.
            PlayerPrefData.LastReceipt = string.Empty;
            PlayerPrefData.ReceiptOrderId = string.Empty;
        }, 5);
    }

    //課金失敗
    private void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason reason)
    {
        // Shows the reason, lifts the lock held since OnClickBuyItem, and reports the failure to
        // the server.
        UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("Popup_Error_" + reason.ToString()), () => { UIManager.CloseUI(UIInfo.ErrorPopup); });
        UIManager.CloseUI(UIInfo.UILockPanelManual);

        // Logs only whether a receipt exists, not its content.
        Debug.LogError("Receipt: " + (product.receipt != null ? "<hidden>" : "null") + ", reason = " + reason.ToString());

        // A null receipt is sent as an empty string, with the failure reason as the error code.
        ReceiptUpdate(product.receipt != null ? product.receipt : string.Empty, false, reason.ToString());
    }

    //リストにデータ挿入
    private void SetListInfo(GameObject go, string str, Sprite forPrice, float getNum, Sprite getNumSprite, float price, ShopConfig config, int index, string zombieVal = "")
    {
        // Fills one row. getNumSprite decides the layout: a sprite means a diamond-priced gold
        // pack, and null means a store-priced diamond pack.
        Transform titleTransform = go.transform.Find("Title");
        titleTransform.GetComponent<Text>().text = str;

        // The forPrice argument carries the config's icon sprite.
        go.transform.Find("ImagePrice").GetComponent<Image>().overrideSprite = forPrice;
        go.transform.Find("TextNum").GetComponent<Text>().text = getNum.ToString();
        go.transform.Find("TextPrice").GetComponent<Text>().text = price.ToString();

        Transform diamondTransform = go.transform.Find("TextDiamond");

        // These toggles act on the shared backgrounds, not on this row.
        if (config.Type == 1)
        {
            m_itemBack.gameObject.SetActive(false);
            m_contentBack.gameObject.SetActive(true);
        }
        else if (config.Type == 0)
        {
            m_itemBack.gameObject.SetActive(true);
            m_contentBack.gameObject.SetActive(false);
        }

        // The cast uses Unity's object bool conversion, which is false for null or destroyed
        // sprites.
        if ((bool)getNumSprite)
        {
            go.transform.Find("TextPrice").gameObject.SetActive(true);
            go.transform.Find("TextZombieDiamond").GetComponent<Text>().text = string.Empty;
            go.transform.Find("ImageGet").gameObject.SetActive(true);
            go.transform.Find("ImageGet").GetComponent<Image>().overrideSprite = getNumSprite;
            diamondTransform.gameObject.SetActive(false);
            titleTransform.gameObject.SetActive(false);
        }
        else
        {
            // Store rows show zombieVal in TextZombieDiamond in place of TextPrice; from
            // UpdateShopDisplay it is empty until TimeOutStop passes the store price.
            go.transform.Find("TextPrice").gameObject.SetActive(false);
            go.transform.Find("TextZombieDiamond").GetComponent<Text>().text = zombieVal;
            go.transform.Find("ImageGet").gameObject.SetActive(false);
            diamondTransform.gameObject.SetActive(false);

            //1つ目のアイテムはお得率を出さない
            titleTransform.gameObject.SetActive(index != 0);
        }

        // Old listeners are cleared so each refresh leaves exactly one handler, bound to this
        // call's config, price and count.
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(delegate
        {
            OnClickBuyItem(go, config, price, getNum);
        });
    }

    //購入ボタン
    private void OnClickBuyItem(GameObject go, ShopConfig config, float price, float getNum)
    {
        // yesAction stays null on paths that need no confirmation popup.
        Action yesAction = null;
        string addText = string.Empty;

        GameMain.PlaySound(GlobalVar.AudioId.Inside);
        string[] shopData = Utility.GetMoney(config.Price);

        //ダイヤでゴールドを買う場合
        if (config.Type == 1)
        {
            //足りているかを判定（足りていない場合）
            if (Singleton<PlayerManager>.Instance.PlayerData.diamond < price)
            {
                // Switches the panel to diamond mode, so the actions below reopen or refill it as
                // the diamond shop.
                UIManager.Instance.moneyType = MoneyType.Diamond;
                addText = StringManager.GetString("Popup_DiamondLack");

                yesAction = delegate
                {
                    // When AccountType is 2, OpenUserInfoPanel is offered; declining reopens this
                    // panel in diamond mode.
                    if (PlayerPrefData.AccountType == 2)
                    {
                        UIManager.ShowPopup(PopupType.ChoosePopup, StringManager.GetString("Popup_OpenFB"), OpenUserInfoPanel, delegate
                        {
                            UIManager.Instance.moneyType = MoneyType.Diamond;
                            UIManager.ShowUI(UIInfo.CoinPanel, false);
                        }, false);
                    }
                    else
                    {
                        // Otherwise the open panel switches to diamond mode in place: the lock and
                        // timeout start, and the diamond list is refilled.
                        StartTimeout();
                        UpdateShopDisplay(MoneyType.Diamond);
                    }
                };
            }
            else
            {
                // The confirm text shows the diamond price and, in yellow, the gold gained.
                addText = string.Format(StringManager.GetString("Popup_DiamondBuy"), price, Utility.ColorText(Palette.Yellow_Common, getNum + StringManager.GetString("Hint_GetGold")));

                yesAction = delegate
                {
                    // The three GetMoney values are passed as gold, diamond and currency prices,
                    // in that order.
                    BuyItem(config.ID, 1, config.Type, int.Parse(shopData[0]), int.Parse(shopData[1]), int.Parse(shopData[2]), ItemPackage.None);
                };
            }
        }

        //ダイヤを買う場合
        if (config.Type == 0)
        {
            // On the Windows player, diamonds are bought through BuyItem like gold, with no store
            // step.
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                addText = string.Format(StringManager.GetString("Popup_PartsBuy"), price, Utility.ColorText(Palette.Yellow_Common, getNum + StringManager.GetString("Hint_GetCoinToStore")));

                yesAction = delegate
                {
                    BuyItem(config.ID, 1, config.Type, int.Parse(shopData[0]), int.Parse(shopData[1]), int.Parse(shopData[2]), ItemPackage.None);
                };
            }
            else if (PlayerPrefData.LastReceipt != string.Empty)
            {
                // While a receipt is held, new store purchases are refused until validation clears
                // it.
                UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("Popup_LastReceipt"), () => { UIManager.CloseUI(UIInfo.ErrorPopup); });
                return;
            }
            else
            {
                // The lock stays up through the order request and the store purchase. A refused
                // order, or the purchase-complete or purchase-failed handler, closes it.
                UIManager.ShowUI(UIInfo.UILockPanelManual, true);

                ReqOrderForm reqOrderForm = new ReqOrderForm();
                // The server's item id comes from the row's IAPButton productId, which TimeOutStop
                // set from ItemID.
                reqOrderForm.itemID = UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.GetStoreID(go.GetComponent<UnityEngine.Purchasing.IAPButton>().productId);
                Debug.LogError("itemID : " + reqOrderForm.itemID);
                reqOrderForm.shopID = config.ID;

                Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqOrderForm, AckOrderForm>(reqOrderForm, ack =>
                {
                    // Only a pending order goes on to the store purchase; its order id is kept for
                    // ReceiptUpdate.
                    if (ack.transactionState == TransactionState.Pending)
                    {
                        go.GetComponent<UnityEngine.Purchasing.IAPButton>().PurchaseProduct();
                        PlayerPrefData.ReceiptOrderId = ack.orderFormID_client;
                    }
                    else
                    {
                        UIManager.CloseUI(UIInfo.UILockPanelManual);
                        UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("Popup_Error_" + ack.transactionState.ToString()), () => { UIManager.CloseUI(UIInfo.ErrorPopup); });
                    }
                }, 5);
            }
        }

        // The store path leaves yesAction null and shows no confirmation.
        if (yesAction != null)
        {
            UIManager.ShowPopup(PopupType.ChoosePopup, addText, yesAction, null, false);
        }
    }

    //ユーザー情報画面を開く
    private static void OpenUserInfoPanel()
    {
        // Static, as it only uses managers. It closes this panel before opening the user info
        // panel.
        UIManager.CloseUI(UIInfo.CoinPanel);
        UIManager.ShowUI(UIInfo.UserInfoPanel, true);

        // Relies on ShowUI having made the user info panel the current controller.
        UserInfoPanel userInfoPanel = UIManager.Instance.m_currentController.GetComponent<UserInfoPanel>();
        userInfoPanel.SetUserInfoPanel(Singleton<PlayerManager>.Instance.PlayerInfo, Singleton<PlayerManager>.Instance.ScoreDataList, 0, 0);
        userInfoPanel.TipAccount();
    }

    //アイテム購入
    private void BuyItem(string shopId, int count, long type, int goldPrice, int diamondPrice, int currencyPrice, ItemPackage itemPackage)
    {
        ReqBuyItem reqData = new ReqBuyItem();
        reqData.shop_id = shopId;
        // The config Type is cast straight to ItemType, so config type values must match the enum
        // values.
        reqData.type = (ItemType)type;
        reqData.gold_price = goldPrice;
        reqData.diamond_price = diamondPrice;
        reqData.currency_price = currencyPrice;
        reqData.num = count;
        reqData.item_package = itemPackage;

        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<Protocols.ReqBuyItem, Protocols.AckBuyItem>(reqData, ack =>
        {
            // Only a success shows a popup and reports to analytics; diamond and coin purchases
            // are reported differently.
            if (ack.error_code == ItemError.Succeed)
            {
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("Hint_PurchaseSuccess"));

                // The config is looked up again by shop id to read its ItemID for analytics.
                ShopConfig shopConfig = ConfigManager.GetShopConfig(shopId);

                //解析取得
                if (reqData.type == ItemType.Diamond)
                {
                    //購入額取得
                    string realCurrency = shopConfig.ItemID.Substring(shopConfig.ItemID.IndexOf('_') + 1);

                    //課金解析
                    GameAnalytics.Pay(currencyPrice, double.Parse(realCurrency));
                }
                else if (reqData.type == ItemType.Coin)
                {
                    //背景音
                    GameMain.PlaySound(GlobalVar.AudioId.Coin);

                    //解析反映
                    GameAnalytics.Buy(shopConfig.ItemID, count, diamondPrice);
                }
            }
            else if (ack.error_code == ItemError.NotEnoughMoney)
            {
                // Not enough money shows a general error hint.
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("Hint_PublicError"));
            }
            else if (ack.error_code == ItemError.InvalidShopId)
            {
                // An invalid shop id is only logged.
                Debug.Log("CallBuy");
            }
        }, 5);
    }

    //リスト作成
    private void CreateList()
    {
        //データ作成
        string[] shopIds = ConfigManager.GetShopIds();
        // Fills the two config lists in shop id order; TimeOutStop's index matching with store
        // products depends on this order.
        ShopConfig shopConfig;
        string id;

        //Shopの要素数分ループ
        for (int i = 0; i < shopIds.Length; i++)
        {
            //特定のID得る用
            id = shopIds[i];

            shopConfig = ConfigManager.GetShopConfig(id);

            //Shopのゴールドコインの場合
            if (shopConfig.Type == 1)
            {
                //Listに追加
                m_goldShopConfigs.Add(shopConfig);
            }
            //Shopのダイヤの場合
            else if (shopConfig.Type == 0)
            {
                //Listに追加
                m_diamondShopConfigs.Add(shopConfig);
            }
        }
    }
}

/*
 * Drives the shared top bar of the menu screens: the back button and title, gold and diamond
 * counts, the network indicator and a power gauge. Create must run first, since it resolves every
 * child widget, loads the signal sprites, subscribes to player-info and UI-change events and draws
 * the first money and network state. After that, UpdateChild refreshes the network and power
 * display on each update. OnUIChanged reads the path of the current panel, sets the title and
 * back-bar visibility, and rebinds the back button for that panel. OnDestroy removes the two event
 * subscriptions that Create added.
 */
using System;
using UnityEngineExt;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TitlePanel : UIControllerBase
{
    #region 参数
    //相关参数
    private bool m_IsSucceedConnectServer = false;
    /// <summary>
    /// Written by OnUIChanged for each recognised panel; a panel path with no matching branch
    /// leaves both flags as they were after the previous change.
    /// </summary>
    private bool m_IsRecordList = false;
    //顶部栏
    private Transform m_backGrid;
    //箭头按钮格子
    private Transform m_arrowGrid;
    //返回按钮
    private Button m_exitBtn;
    //设置按钮
    private Button m_settingBtn;
    #region WIFI参数
    //Wifi网络名
    private Text m_netName;
    //Wifi网络图片
    private Image m_netImg;
    /// <summary>
    /// Three sprites per connection type, ordered by ping band: index 0 for under 300 ms, 1 for
    /// under 1000 ms, 2 for anything slower.
    /// </summary>
    private Sprite[] m_WifiImgList = new Sprite[3];
    private bool m_isWiFi;
    //手机网络图片
    private Sprite[] m_MoblieImgList = new Sprite[3];
    //网络情况面板
    private Transform m_netGrid;
    #endregion
    #region 账户信息栏
    //钻石栏
    private Transform m_diamondGrid;
    //当前账户余额
    private Transform m_goldGrid;
    /// <summary>
    /// Static, so every TitlePanel shares these two Text references and the most recent Create
    /// decides which widgets they point to.
    /// </summary>
    [HideInInspector]
    public static Text m_title;
    [HideInInspector]
    public static Text m_lv;
    #endregion
    #region 体力
    //体力图片
    private Image m_fill;
    //体力冷却时间
    private Text m_coldTime;
    #endregion
    #endregion

    #region 方法
    /// <summary>
    /// 创建ui
    /// </summary>
    
    public override void Create()
    {
        // Base setup runs before any child lookup below.
        base.Create();

        // The lookups are chained: the arrow grid is found under the title and the level text
        // under the arrow grid, so a missing child here makes the next Find or GetComponent throw.
        m_backGrid = transform.Find("Image/BtnGroup/BacaBtn");
        m_title = m_backGrid.Find("TextGrid/Title").GetComponent<Text>();
        m_arrowGrid = m_title.transform.Find("Arrow");
        m_lv = m_arrowGrid.Find("LvValue").GetComponent<Text>();
        m_exitBtn = m_backGrid.Find("MaskBtn").GetComponent<Button>();

        // The two grid fields are assigned exactly as written; UpdateMoney and the button bindings
        // below use the same field-to-path pairing.
        m_diamondGrid = transform.Find("TipGrid/CurrentInfo/GoldGrid/AlreadyHave");
        m_goldGrid = transform.Find("TipGrid/CurrentInfo/DiamondGrid/AlreadyHave");

        m_netImg = transform.Find("Bg/BtnGrid/Image/NetworkGrid").GetComponent<Image>();
        m_netGrid = m_netImg.transform.Find("Grid/NetName");
        m_netName = m_netGrid.Find("Text").GetComponent<Text>();

        m_settingBtn = transform.Find("Edge/BtnGrid/SettingBtn").GetComponent<Button>();

        m_fill = transform.Find("Edge/ArrowGrid/PowerGrid/Fill").GetComponent<Image>();
        m_coldTime = transform.Find("Edge/ArrowGrid/PowerGrid/Cold Time").GetComponent<Text>();

        // Must come after the grid lookups above, because it writes into their GoldText children.
        UpdateMoney();

        // Each add button is bound according to the grid field it sits under: the one below
        // m_diamondGrid opens the diamond flow, the one below m_goldGrid the gold flow.
        m_diamondGrid.Find("AddGoldBtn").GetComponent<Button>().onClick.AddListener(OnDiamondBtnClick);
        m_goldGrid.Find("AddDiamondBtn").GetComponent<Button>().onClick.AddListener(OnGoldBtnClick);
        m_netImg.GetComponent<Button>().onClick.AddListener(OnNetBtnClick);
        m_settingBtn.onClick.AddListener(OnSettingBtnClick);

        // i runs 1 to 3, so resource names get the suffixes 1, 2 and 3 and fill array slots 0 to
        // 2; the wifi array's length also bounds the mobile array, and both have length 3.
        for (int i = 1; i < m_WifiImgList.Length + 1; i++)
        {
            m_WifiImgList[i - 1] = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.wifiIco + i);
            m_MoblieImgList[i - 1] = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.mobileIco + i);
        }

        // Keeps the currency text current whenever player data changes; OnDestroy removes this
        // listener.
        PlayerManager.Instance.onPlayerInfoChanged.AddListener(OnPlayerInfoChanged);

        // Draws the network indicator once so it is correct before the first UpdateChild.
        UpdateNetwork();

        // OnUIChanged sets the title and back bar whenever the UI manager reports a change;
        // OnDestroy removes this listener as well.
        UIManager.Instance.uiChanged.AddListener(OnUIChanged);
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the singleton managers from calling back into a destroyed panel.
        PlayerManager.Instance.onPlayerInfoChanged.RemoveListener(OnPlayerInfoChanged);
        UIManager.Instance.uiChanged.RemoveListener(OnUIChanged);
    }

    /// <summary>
    /// 当玩家数据改变时
    /// </summary>
    private void OnPlayerInfoChanged()
    {
        UpdateMoney();
    }

    /// <summary>
    /// 更新钻石和金币
    /// </summary>
    private void UpdateMoney()
    {
        // num holds the diamond text and num2 the gold text.
        String num;
        String num2;
        // Amounts of 100 or more are wrapped in a rich-text colour tag: gold 250 becomes
        // "<color=#FFAE00>250</color>", while gold 99 stays "99".
        if (PlayerManager.Instance.PlayerData.gold >= 100)
        {
            num2 = string.Format("<color=#FFAE00>{0}</color>", PlayerManager.Instance.PlayerData.gold);
        }
        else
        {
            num2 = PlayerManager.Instance.PlayerData.gold.ToString();
        }

        if (PlayerManager.Instance.PlayerData.diamond >= 100)
        {
            num = string.Format("<color=#FFAE00>{0}</color>", PlayerManager.Instance.PlayerData.diamond);
        }
        else
        {
            num = PlayerManager.Instance.PlayerData.diamond.ToString();
        }

        // Each string goes to the GoldText child of the grid with the matching field name.
        m_diamondGrid.Find("GoldText").GetComponent<Text>().text = num;

        m_goldGrid.Find("GoldText").GetComponent<Text>().text = num2;
    }

    /// <summary>
    /// 更新
    /// </summary>
    
    public override void UpdateChild()
    {
        base.UpdateChild();
        // The network state is polled on every update rather than pushed by an event.
        UpdateNetwork();
        UpdatePower();
    }

    /// <summary>
    /// 更新体力图片
    /// </summary>
    private void UpdatePower()
    {
        float num = 1f;
        m_fill.fillAmount = num;
        m_coldTime.text = (num * 100) + "%";
    }


    /// <summary>
    /// 更新网络状态
    /// </summary>
    private void UpdateNetwork()
    {
        // Reset on every call so a switch from LAN to carrier data shows the mobile sprites on the
        // next refresh.
        this.m_isWiFi = false;
        string text;        //要返回的文本
        if (Application.internetReachability != NetworkReachability.NotReachable)       //检测网络连接性
        {
            // Only ReachableViaLocalAreaNetwork counts as WiFi; ReachableViaCarrierDataNetwork
            // falls through to the mobile sprite set.
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)        //WIFI
            {
                this.m_isWiFi = true;
            }
            // The localized format string receives the current ping delay as its argument.
            text = string.Format(StringManager.GetString("IdMsgNetDetectInfo"), Singleton<PlayerManager>.Instance.PingDelay.ToString());
            this.m_netName.text = text;        //文本赋值
            // Ping selects the sprite band: 120 gives index 0, 500 gives index 1 and 1500 gives
            // index 2, each taken from the WiFi or mobile array.
            if (Singleton<PlayerManager>.Instance.PingDelay < 300L)
            {
                // overrideSprite is used, so the Image's assigned sprite stays untouched
                // underneath.
                this.m_netImg.overrideSprite = (!this.m_isWiFi ? this.m_MoblieImgList[0] : this.m_WifiImgList[0]);
            }
            else
            {
                if (Singleton<PlayerManager>.Instance.PingDelay < 1000L)
                {
                    this.m_netImg.overrideSprite = (!this.m_isWiFi ? this.m_MoblieImgList[1] : this.m_WifiImgList[1]);
                }
                else
                {
                    this.m_netImg.overrideSprite = (!this.m_isWiFi ? this.m_MoblieImgList[2] : this.m_WifiImgList[2]);
                }
            }
        }
        else   //网络不可达
        {
            // With no reachability, the no-signal icon is loaded again on each call instead of
            // being cached like the signal sprites.
            this.m_netImg.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.NoSignal));
            text = StringManager.GetString("IdMsgNetDetectMiss");
            this.m_netName.text = text;        //文本赋值
        }
    }

    /// <summary>
    /// 更新panel名称
    /// </summary>
    private void OnUIChanged()
    {
        // panelData is captured by the back-button delegate below, so the click branches on the
        // panel that was current when this handler ran.
        UIPanelData panelData;
        panelData = UIManager.Instance.m_currentController.panelInfo;        //获取UIManager中最后一个Controller后，调用其的UIPanelData属性
        // The main panel hides the back bar; every other recognised panel shows it.
        if (panelData.path == UIInfo.MainPanel.path)
        {
            m_IsSucceedConnectServer = false;
            m_IsRecordList = false;
        }
        else
        {
            if (panelData.path == UIInfo.ServicePanel.path)  //服务界面
            {
                m_title.text = StringManager.GetString("TitleName_003");
                m_IsSucceedConnectServer = true;
                m_IsRecordList = false;
            }
            else
            {
                if (panelData.path == UIInfo.ShopPanel.path)    //商店界面
                {
                    m_title.text = StringManager.GetString("TitleName_004");
                    m_IsSucceedConnectServer = true;
                    m_IsRecordList = false;
                }
                else
                {
                    if (panelData.path == UIInfo.SocialPanel.path)   //聊天界面
                    {
                        m_title.text = StringManager.GetString("TitleName_005");
                        m_IsSucceedConnectServer = true;
                        m_IsRecordList = false;
                    }
                    else
                    {
                        if (panelData.path == UIInfo.UserInfoPanel.path) //信息界面
                        {
                            m_title.text = StringManager.GetString("StringUserInformation");
                            m_IsSucceedConnectServer = true;
                            m_IsRecordList = false;
                        }
                        else
                        {
                            if (panelData.path == UIInfo.HangarPanel.path)       //机库界面
                            {
                                m_title.text = StringManager.GetString("NewgistorResource_045");
                                m_IsSucceedConnectServer = true;
                                m_IsRecordList = false;
                            }
                            else
                            {
                                // The plane detail panel keeps the previous title text and is the
                                // only branch that sets m_IsRecordList to true.
                                if (panelData.path == UIInfo.PlaneDetailPanel.path)  //飞机详情界面
                                {
                                    m_IsSucceedConnectServer = true;
                                    m_IsRecordList = true;
                                }
                                else
                                {
                                    if (panelData.path == UIInfo.SkillPanel.path)     //技能界面
                                    {
                                        // The skill panel clears the title and leaves
                                        // m_IsRecordList as it was.
                                        m_title.text = "";
                                        m_IsSucceedConnectServer = true;
                                    }
                                    else
                                    {
                                        if (panelData.path == UIInfo.MedalPanel.path)//勋章界面
                                        {
                                            m_title.text = StringManager.GetString("TitleName_006");
                                            m_IsSucceedConnectServer = true;
                                            m_IsRecordList = false;
                                        }
                                        else
                                        {
                                            if (panelData.path == UIInfo.MultiplayerReadyPanel.path) //多人准备界面
                                            {
                                                m_title.text = StringManager.GetString("TitleName_MultiplayerReady");
                                                m_IsSucceedConnectServer = true;
                                                m_IsRecordList = false;
                                            }
                                            else
                                            {
                                                if (panelData.path == UIInfo.PersonalReadyPanel.path)
                                                {
                                                    m_title.text = StringManager.GetString("TitleName_PersonalReady");
                                                    m_IsSucceedConnectServer = true;
                                                    m_IsRecordList = false;
                                                }
                                                else
                                                {
                                                    if (panelData.path == UIInfo.PersonalGamePanel.path)//个人游戏界面
                                                    {
                                                        m_title.text = StringManager.GetString("NewgistorResource_010");
                                                        m_IsSucceedConnectServer = true;
                                                        m_IsRecordList = false;
                                                    }
                                                    else
                                                    {
                                                        if (panelData.path == UIInfo.RankListPanel.path)  //排行榜界面
                                                        {
                                                            m_title.text = StringManager.GetString("NewgistorResource_006");
                                                            m_IsSucceedConnectServer = true;
                                                            m_IsRecordList = false;
                                                        }
                                                        else
                                                        {
                                                            if (panelData.path == UIInfo.PlanePaintPanel.path)//涂装界面
                                                            {
                                                                m_title.text = StringManager.GetString("TitleName_PlanePaint");
                                                                m_IsSucceedConnectServer = true;
                                                                m_IsRecordList = false;
                                                            }
                                                            else
                                                            {
                                                                if (panelData.path == UIInfo.ExternalSettingPanel.path)      //设置界面
                                                                {
                                                                    m_title.text = StringManager.GetString("TitleName_007");
                                                                    m_IsSucceedConnectServer = true;
                                                                    m_IsRecordList = false;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        //顶部栏
        m_backGrid.gameObject.SetActive(m_IsSucceedConnectServer);
        // The arrow grid is hidden on every UI change, whichever panel is current.
        m_arrowGrid.gameObject.SetActive(false);
        if (m_IsSucceedConnectServer)
        {
            //返回按钮
            m_exitBtn.onClick.RemoveAllListeners();
            m_exitBtn.onClick.AddListener(delegate
            {
                // In the multiplayer ready panel, the back button quits the team through the
                // component on m_NoPopcurrentController instead of closing the UI.
                if (panelData.path == UIInfo.MultiplayerReadyPanel.path)
                {
                    GameMain.PlaySound(GlobalVar.AudioId.Disappear);
                    MultiplayerReadyPanel multiplayerReadyPanel = UIManager.Instance.m_NoPopcurrentController.GetComponent<MultiplayerReadyPanel>();
                    multiplayerReadyPanel.QuitTeam();
                }
                else
                {
                    if (panelData.path == UIInfo.ServicePanel.path)
                    {
                        // RecordPanelList serves as a back stack. With 2 entries, entry 1 is
                        // invoked and index 1 is removed, leaving one; with 0 entries the service
                        // panel itself closes.
                        int count = ServicePanel.RecordPanelList.Count;
                        if (count > 0)
                        {//返回当前记录的上一个面板
                            ServicePanel.RecordPanelList[count - 1].Invoke();
                            GameMain.PlaySound(GlobalVar.AudioId.Inside);
                            // Checked again because the invoked action runs before the removal and
                            // may itself change the list.
                            if (ServicePanel.RecordPanelList.Count > 0)
                            {
                                ServicePanel.RecordPanelList.RemoveAt(count - 1);
                            }
                        }
                        else
                        {
                            GameMain.PlaySound(GlobalVar.AudioId.Disappear);
                            // Closes whichever controller is current at click time, not the
                            // captured panelData.
                            UIManager.CloseUI(UIManager.Instance.m_currentController.panelInfo);
                        }
                    }
                    else
                    {
                        GameMain.PlaySound(GlobalVar.AudioId.Disappear);
                        UIManager.CloseUI(UIManager.Instance.m_currentController.panelInfo);
                    }
                }
            }
            );
        }
    }
    #endregion

    #region Button回调
    //钻石按钮点击事件
    private static void OnDiamondBtnClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
        // Account type 2 gets a dialog instead of going straight to the diamond coin panel.
        if (PlayerPrefData.AccountType != 2)
        {
            UIManager.Instance.moneyType = MoneyType.Diamond;//设置moneyType
            UIManager.ShowUI(UIInfo.CoinPanel);
        }
        else
        {//游客账号
            UIManager.ShowPopup(PopupType.Dialog, StringManager.GetString("IdMsgExceptionHandling"), () =>
            {
                // The choose popup is closed before UserInfoPanel is shown; the next line takes
                // the component from m_currentController, so it relies on ShowUI having made that
                // panel current.
                UIManager.CloseUI(UIInfo.ChoosePopup);         //关闭弹窗
                UIManager.ShowUI(UIInfo.UserInfoPanel, true);
                UserInfoPanel userInfoPanel = UIManager.Instance.m_currentController.GetComponent<UserInfoPanel>();
                // The panel is filled with the player's info and score list, with both trailing
                // arguments set to 0.
                userInfoPanel.SetUserInfoPanel(Singleton<PlayerManager>.Instance.PlayerInfo, Singleton<PlayerManager>.Instance.ScoreDataList, 0, 0);
                userInfoPanel.TipAccount();//为游客账号
            }, () =>
            {
                // The second callback closes the popup and then continues to the diamond coin
                // panel, as a non-guest click does.
                UIManager.CloseUI(UIInfo.ChoosePopup);
                UIManager.Instance.moneyType = MoneyType.Diamond;//设置moneyType
                UIManager.ShowUI(UIInfo.CoinPanel);
            });
        }
    }
    //金币按钮点击事件
    private static void OnGoldBtnClick()
    {
        // moneyType is set before ShowUI so it is already in place when the coin panel opens.
        UIManager.Instance.moneyType = MoneyType.Gold;//设置moneyType
        UIManager.ShowUI(UIInfo.CoinPanel);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }
    //设置按钮点击事件
    private static void OnSettingBtnClick()
    {
        UIManager.ShowUI(UIInfo.ExternalSettingPanel);
        GameMain.PlaySound(GlobalVar.AudioId.Appear);
    }

    //wifi图标点击事件
    private void OnNetBtnClick()
    {
        // Each click flips the network detail text between shown and hidden.
        this.m_netGrid.gameObject.SetActive(!this.m_netGrid.gameObject.activeSelf);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }
    #endregion
}

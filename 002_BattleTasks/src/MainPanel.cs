using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Google.Protobuf.Collections;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class MainPanel : UIControllerBase
{
    #region 各种变量

    private GameObject m_homeMap;
    private Transform m_titlePanel;
    private Transform m_headIconPlane;
    private Text m_playerNameText;
    private Text m_personalMaxScoreText;
    private Text m_topScoreText;
    private Slider m_expSlider;
    private long m_maxExp;
    private Text m_levelText;
    private Text m_aircraftNameText;
    private Button m_leftButton;
    private Button m_rightButton;
    private Transform m_aircraftBgImage;
    private Transform m_aircraftState;
    private Transform m_mapSelectionPanel;
    private Button m_selectedMapButton;
    private Button m_mapChangeButton;
    private Button m_mapClostButton;
    private Transform m_bottomPanel;
    private Button m_hangarButton;
    private Text m_hangarText;
    private Transform m_hangarNewsPoint;
    private Button m_skillButton;
    private Button m_rankListButton;
    private Text m_rankListText;
    private Button m_achievementButton;
    private Text m_achievementText;
    private Transform m_achievementNewsPoint;
    private Button m_friendButton;
    private Text m_friendText;
    private Transform m_friendNewsPoint;
    private Button m_shopButton;
    private Text m_shopText;
    private Transform m_shopNewsPoint;
    private Transform m_changeTip;
    private Button m_serviceButton;
    private Text m_serviceText;
    private Transform m_serviceNewsPoint;
    private List<Text> m_textList = new List<Text>();
    private List<AircraftConfig> m_downloadedAircraftConfigList = new List<AircraftConfig>();
    private string m_aircraftId;
    private int m_currentIndex;
    private int m_lastIndex;
    private AircraftSkin m_skin;
    private AircraftPreview m_aircraftPreview;
    private string m_paintId;
    private string m_acId;
    private bool m_currentIsGetMsgWithFriend;
    private float m_aircraftTitlePosY;
    private float m_equipTitlePosY;

    #endregion

    #region 生命周期函数(Create Show Hide)

    //创建界面
    public override void Create()
    {
        base.Create();

        //获取主界面模型
        m_homeMap = SingletonTemplate<MySceneManager>.Instance.m_homeMap;
        if (!m_homeMap)
            Debug.LogError("MainPanel: home map not found");

        //初始组件保存
        m_titlePanel = this.transform.Find($"Title");
        m_headIconPlane = m_titlePanel.Find($"HeadIcon/Plane");
        m_playerNameText = m_titlePanel.Find($"PlayerNameText").GetComponent<Text>();
        m_personalMaxScoreText = m_titlePanel.Find($"Text1").GetComponent<Text>();
        m_topScoreText = m_titlePanel.Find($"Text2/TopScore/Text").GetComponent<Text>();
        m_expSlider = m_titlePanel.Find($"ExpSlider").GetComponent<Slider>();
        m_levelText = this.transform.Find($"LevelText").GetComponent<Text>();
        m_aircraftNameText = this.transform.Find($"AircraftNameText").GetComponent<Text>();
        m_changeTip = this.transform.Find($"ChangeTip");
        m_leftButton = this.transform.Find($"LeftButton").GetComponent<Button>();
        m_rightButton = this.transform.Find($"RightButton").GetComponent<Button>();

        //加载本地化图片
        m_aircraftBgImage = this.transform.Find($"AircraftBg");
        Sprite personalGameSprite = AtlasManager.LoadSprite(StringManager.GetString("PersonalGameSprite"));
        m_aircraftBgImage.GetComponent<Image>().overrideSprite = personalGameSprite;
        m_aircraftState = this.transform.Find($"AircraftBg/Bg2/Plane");
        Sprite multiplayerSprite = AtlasManager.LoadSprite(StringManager.GetString("MultiplayerSprite"));
        m_aircraftState.GetComponent<Image>().overrideSprite = multiplayerSprite;

        //底部按钮
        m_bottomPanel = this.transform.Find($"BottomBtns");
        m_hangarButton = m_bottomPanel.Find($"HangarBtn").GetComponent<Button>();
        m_hangarText = m_hangarButton.transform.Find($"Text").GetComponent<Text>();
        m_hangarNewsPoint = m_hangarButton.transform.Find($"NewsPoint");
        m_skillButton = m_bottomPanel.Find($"SkillBtn").GetComponent<Button>();
        m_rankListButton = m_bottomPanel.Find($"RankListBtn").GetComponent<Button>();
        m_rankListText = m_rankListButton.transform.Find($"Text").GetComponent<Text>();
        m_achievementButton = m_bottomPanel.Find($"AchievementBtn").GetComponent<Button>();
        m_achievementText = m_achievementButton.transform.Find($"Text").GetComponent<Text>();
        m_achievementNewsPoint = m_achievementButton.transform.Find($"NewsPoint");
        m_friendButton = m_bottomPanel.Find($"FriendBtn").GetComponent<Button>();
        m_friendText = m_friendButton.transform.Find($"Text").GetComponent<Text>();
        m_friendNewsPoint = m_friendButton.transform.Find($"NewsPoint");
        m_serviceButton = m_bottomPanel.Find($"ServiceButton").GetComponent<Button>();
        m_serviceText = m_serviceButton.transform.Find($"Text").GetComponent<Text>();
        m_serviceNewsPoint = m_serviceButton.transform.Find($"NewsPoint");
        m_shopButton = m_bottomPanel.Find($"ShopBtn").GetComponent<Button>();
        m_shopText = m_shopButton.transform.Find($"Text").GetComponent<Text>();
        m_shopNewsPoint = m_shopButton.transform.Find($"NewsPoint");

        //列表与链表
        m_textList.Add(m_hangarText);
        m_textList.Add(m_rankListText);
        m_textList.Add(m_achievementText);
        m_textList.Add(m_friendText);
        m_textList.Add(m_serviceText);
        m_textList.Add(m_shopText);

        m_mapSelectionPanel = this.transform.Find($"MapSelection");
        m_mapChangeButton = m_mapSelectionPanel.Find($"SelectedMapBtn_0").GetComponent<Button>();
        m_selectedMapButton = m_mapSelectionPanel.Find($"SelectedMapBtn_1").GetComponent<Button>();
        m_mapClostButton = m_mapSelectionPanel.GetComponent<Button>();
        m_aircraftPreview = this.transform.Find($"Aircraft").GetComponent<AircraftPreview>();

        //获取最大等级
        string[] levelIds = ConfigManager.GetLevelIds();
        string targetLevelId;
        int i;
        for (i = 0; i < levelIds.Length; i++)
        {
            targetLevelId = levelIds[i];
            int levelNum = 0;
            string starNum = targetLevelId.Replace(GlobalVar.ConfigPre_Level, string.Empty);
            try
            {
                levelNum = int.Parse(starNum);
            }
            catch (Exception)
            {
                throw;
            }

            // After the loop m_maxExp holds the highest level number found in the level ids, not
            // an experience amount. Ids that do not parse as an int after removing the prefix
            // throw and abort Create.
            if (levelNum > m_maxExp)
                m_maxExp = levelNum;
        }

        UpdatePanelAircraftState();

        //监听事件
        m_headIconPlane.GetComponent<Button>().onClick.AddListener(OnMainHeadClick);
        m_serviceButton.onClick.AddListener(OnServiceBtnClick);

        //按屏幕比例调整主界面模型位置
        CanvasScaler canvasScaler = UIManager.Instance.canvas.GetComponent<CanvasScaler>();
        Vector3 homeMapPos = m_homeMap.transform.position;
        // The home map's x position is scaled by how much wider the screen is than the canvas
        // reference. For example, a 2.0 screen ratio against a 1.6 reference moves x by a factor
        // of 1.25. The y and z positions stay unchanged.
        float screenRatio = Screen.width / (Screen.height * 1f);
        float referenceRatio = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;
        m_homeMap.transform.position =
            new Vector3(homeMapPos.x * (screenRatio / referenceRatio), homeMapPos.y, homeMapPos.z);

        // When coming back from a battle, the first Show keeps the current windowType instead of
        // resetting it to MainPanel.
        if (SingletonTemplate<MySceneManager>.Instance.m_lastType == SceneType.Battle)
            m_currentIsGetMsgWithFriend = true;

        UIManager.SetPanelToPop(m_mapSelectionPanel);
        AddButtonListeners();

        //各种Title动画
        m_aircraftTitlePosY = m_bottomPanel.position.y;
        m_equipTitlePosY = m_titlePanel.position.y;
        // Titles start off-screen, and Hide returns them there, so every Show plays the slide-in.
        Utility.PanelTitleAnimation(m_bottomPanel, -39.4f, false);
        Utility.PanelTitleAnimation(m_titlePanel, 32f, false);

        UpdatePanelTextFont();
    }

    //设置界面是否显示
    public override void Show()
    {
        base.Show();

        Utility.PanelTitleAnimation(m_bottomPanel, m_aircraftTitlePosY, true);
        Utility.PanelTitleAnimation(m_titlePanel, m_equipTitlePosY, true);

        //红点
        UpdateNewsPoints();

        //记录当前数据
        Singleton<PlayerManager>.Instance.LastLevel = Singleton<PlayerManager>.Instance.PlayerInfo.level;
        Singleton<PlayerManager>.Instance.LastExperience = Singleton<PlayerManager>.Instance.PlayerInfo.experience;
        Singleton<PlayerManager>.Instance.LastMedalCount = Singleton<PlayerManager>.Instance.MedalDataList.Count;

        //头像与名字
        AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig(Singleton<PlayerManager>.Instance.PlayerInfo.avatar);
        Sprite avatarSprite = AtlasManager.LoadSprite(avatarConfig.IcoPath);
        m_headIconPlane.parent.GetComponent<Image>().overrideSprite = avatarSprite;
        m_playerNameText.text = Singleton<PlayerManager>.Instance.PlayerInfo.name;

        //显示地图
        if (m_homeMap)
        {
            m_homeMap.SetActive(true);
            RenderSettings.fog = true;
        }

        // Returning from the hangar slides the background in and eases the camera. Any other entry
        // snaps the camera to the same spot.
        if (GlobalData.windowType == WindowType.HangarPanel)
        {
            PlayAircraftBgAnimation();
            Camera.main.transform.DOLocalMove(new Vector3(666f, 142f, 2582f), 1f);
        }
        else
        {
            Camera.main.transform.position = new Vector3(666f, 142f, 2582f);
        }

        AircraftConfig aircraftConfig =
            ConfigManager.GetAircraftConfig(Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id);
        m_levelText.text = aircraftConfig.ShowName;
        // The name text is a direct child of the panel: hiding its parent hid the whole hub.
        m_aircraftNameText.gameObject.SetActive(false);

        // The listeners are added on Show and removed in Hide in matching pairs. Adding them
        // elsewhere would register duplicates on every Show.
        Singleton<PlayerManager>.Instance.onPlayerInfoChanged.AddListener(UpdatePanelAircraftState);
        Singleton<PlayerManager>.Instance.onVehicleDataChanged.AddListener(RefreshAircraftList);
        Singleton<PlayerManager>.Instance.onFriendNews.AddListener(UpdateFriendNewsPoint);
        Singleton<PlayerManager>.Instance.onRankAwardEvent.AddListener(OnRankAward);

        // The list must be rebuilt before LoadAircraftModel, which looks up the current index in
        // it.
        RefreshAircraftList();
        LoadAircraftModel();

        // The battle flag is consumed once, so later Shows reset windowType as usual.
        if (m_currentIsGetMsgWithFriend)
            m_currentIsGetMsgWithFriend = false;
        else
            GlobalData.windowType = WindowType.MainPanel;

        ShowMaintenanceNotice();
        UpdateTopScore();
    }

    //设置界面是否隐藏
    public override void Hide()
    {
        base.Hide();
        Utility.PanelTitleAnimation(m_bottomPanel, -39.4f, false);
        Utility.PanelTitleAnimation(m_titlePanel, 32f, false);

        Singleton<PlayerManager>.Instance.onPlayerInfoChanged.RemoveListener(UpdatePanelAircraftState);
        Singleton<PlayerManager>.Instance.onVehicleDataChanged.RemoveListener(RefreshAircraftList);
        Singleton<PlayerManager>.Instance.onFriendNews.RemoveListener(UpdateFriendNewsPoint);
        Singleton<PlayerManager>.Instance.onRankAwardEvent.RemoveListener(OnRankAward);

        //进入机库时保留地图
        if (UIManager.Instance.m_currentController.panelInfo == UIInfo.HangarPanel)
            return;

        if (m_homeMap)
        {
            RenderSettings.fog = false;
            m_homeMap.SetActive(false);
        }
    }

    #endregion

    #region 主界面按钮点击事件

    private void AddButtonListeners()
    {
        m_aircraftState.GetComponent<Button>().onClick.AddListener(OnEnterMultBtn);
        m_aircraftBgImage.GetComponent<Button>().onClick.AddListener(OnPersonalGameBtnClick);
        m_hangarButton.onClick.AddListener(OnBatteryBtnClick);
        m_skillButton.onClick.AddListener(OnSkillBtnClick);
        m_rankListButton.onClick.AddListener(OnRankListBtnClick);
        m_achievementButton.onClick.AddListener(OnAchievementBtnClick);
        m_friendButton.onClick.AddListener(OnFriendBtnClick);
        m_shopButton.onClick.AddListener(OnRechargeClick);
        m_leftButton.onClick.AddListener(ChangeAircraft_Last);
        m_rightButton.onClick.AddListener(ChangeAircraft_Next);
    }

    private static void OnMainHeadClick()
    {
        UIManager.ShowUI(UIInfo.UserInfoPanel, true);
        UserInfoPanel userInfoPanel =
            UIManager.Instance.m_currentController.GetComponent<UserInfoPanel>();
        userInfoPanel.SetUserInfoPanel(Singleton<PlayerManager>.Instance.PlayerInfo,
            Singleton<PlayerManager>.Instance.ScoreDataList, 0, 0);
        GameMain.PlaySound(GlobalVar.AudioId.Appear, false);
    }

    private static void OnServiceBtnClick()
    {
        UIManager.ShowUI(UIInfo.ServicePanel, true);
        GameMain.PlaySound(GlobalVar.AudioId.Appear, false);
    }

    private void OnBottomBtnClick(BottomBtnType type)
    {
        GameMain.PlaySound(GlobalVar.AudioId.Appear, false);
        switch (type)
        {
            case BottomBtnType.Hangar:
                UIManager.Instance.planePanelIndex = PlanePanelIndex.Hangar;
                UIManager.ShowUI(UIInfo.HangarPanel, false);
                break;
            case BottomBtnType.Skill:
                UIManager.ShowUI(UIInfo.SkillPanel, false);
                break;
            case BottomBtnType.Achievement:
                UIManager.ShowUI(UIInfo.MedalPanel, false);
                break;
            case BottomBtnType.RankList:
                UIManager.ShowUI(UIInfo.RankListPanel, false);
                break;
            case BottomBtnType.Friend:
                UIManager.ShowUI(UIInfo.SocialPanel, false);
                break;
            case BottomBtnType.Shop:
                UIManager.ShowUI(UIInfo.ShopPanel, false);
                break;
        }
    }

    private void OnBatteryBtnClick()
    {
        OnBottomBtnClick(BottomBtnType.Hangar);
    }

    private void OnSkillBtnClick()
    {
        OnBottomBtnClick(BottomBtnType.Skill);
    }

    private void OnRankListBtnClick()
    {
        OnBottomBtnClick(BottomBtnType.RankList);
    }

    private void OnAchievementBtnClick()
    {
        OnBottomBtnClick(BottomBtnType.Achievement);
    }

    private void OnFriendBtnClick()
    {
        OnBottomBtnClick(BottomBtnType.Friend);
    }

    private void OnRechargeClick()
    {
        OnBottomBtnClick(BottomBtnType.Shop);
    }

    private void OnPersonalGameBtnClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Appear, false);
        UIManager.ShowUI(UIInfo.PersonalGamePanel, false);
    }

    private void OnEnterMultBtn()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Appear, false);
        ReqCreateTeam req = new ReqCreateTeam();
        // Team creation always uses the default sub mode, and the ready panel is given the same
        // value.
        req.gameSubMode = default(GameSubMode);
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqCreateTeam, AckCreateTeam>(req,
            OnCreateTeamAck, 5f);
    }

    private void OnCreateTeamAck(AckCreateTeam ack)
    {
        // The map selection panel is closed before the ready panel opens, so it does not stay
        // behind it.
        m_mapSelectionPanel.gameObject.SetActive(false);
        UIManager.ShowUI(UIInfo.MultiplayerReadyPanel, true);
        MultiplayerReadyPanel readyPanel =
            UIManager.Instance.m_NoPopcurrentController.GetComponent<MultiplayerReadyPanel>();
        readyPanel.GetTeamData(ack.teamID, ack.owner, ack.battle_info, default(GameSubMode));
    }

    #endregion

    #region 各种工具函数

    //切换飞机
    private void ChangeAircraft(int indexOffset)
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // Only the direction of the last step is stored. LoadAircraftModel passes it to the
        // preview.
        m_lastIndex = indexOffset;

        // The index wraps at both ends. With 3 aircraft, index 0 and offset -1 gives 2, and index
        // 2 and offset +1 gives 0. This assumes a single step of -1 or +1.
        if (m_currentIndex + indexOffset < 0)
            m_currentIndex = m_downloadedAircraftConfigList.Count - 1;
        else if (m_currentIndex + indexOffset >= m_downloadedAircraftConfigList.Count)
            m_currentIndex = 0;
        else
            m_currentIndex = m_currentIndex + indexOffset;

        // The selection is only requested here. m_currentIndex and the model are recomputed from
        // PlayerInfo when the ack arrives, so a failed request puts the index back on the server's
        // vehicle.
        SetAircraft(m_downloadedAircraftConfigList[m_currentIndex].ID,
            Singleton<PlayerManager>.Instance.DictionaryVehicle[
                m_downloadedAircraftConfigList[m_currentIndex].ID]);

        //切换期间禁用按钮
        m_leftButton.interactable = false;
        m_rightButton.interactable = false;
        StartCoroutine(EnableChangeButtons());
    }

    private void ChangeAircraft_Last()
    {
        ChangeAircraft(-1);
    }

    private void ChangeAircraft_Next()
    {
        ChangeAircraft(1);
    }

    //请求选择飞机
    private void SetAircraft(string acId, int plId)
    {
        ReqSelectVehicle req = new ReqSelectVehicle();
        req.vehicle_id = acId;
        req.vehicle_index = plId;
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSelectVehicle, AckSelectVehicle>(req,
            OnSelectVehicleAck, 5f);
    }

    private void OnSelectVehicleAck(AckSelectVehicle ack)
    {
        // A default error code means success. NotExist shows a hint, and any other code is ignored
        // without feedback.
        if (ack.error_code == default(ItemError))
            OnVehicleSelected();
        else if (ack.error_code == ItemError.NotExist)
            UIManager.ShowPopup(PopupType.HintPopup, "This aircraft cannot be selected.", null, null, false);
    }

    private void OnVehicleSelected()
    {
        // The tip animation is skipped while the panel is hidden, but the list and model are still
        // refreshed.
        if (gameObject.activeSelf)
        {
            // The tween is restarted and alpha set to 1 before fading, so a second selection
            // during a running fade shows the tip fully again.
            CanvasGroup changeTipGroup = m_changeTip.GetComponent<CanvasGroup>();
            changeTipGroup.DORestart();
            changeTipGroup.alpha = 1f;
            changeTipGroup.DOFade(0f, 2f).SetEase(Ease.InExpo);
        }

        RefreshAircraftList();
        LoadAircraftModel();
        AircraftConfig aircraftConfig =
            ConfigManager.GetAircraftConfig(Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id);
        m_levelText.text = aircraftConfig.ShowName;
        // The name text is a direct child of the panel: hiding its parent hid the whole hub.
        m_aircraftNameText.gameObject.SetActive(false);
    }

    //刷新可用飞机列表
    private void RefreshAircraftList()
    {
        m_downloadedAircraftConfigList.Clear();
        RepeatedField<VehicleData> vehicleDataList = Singleton<PlayerManager>.Instance.VehicleDataList;
        for (int i = 0; i < vehicleDataList.Count; i++)
        {
            AircraftConfig aircraftConfig = ConfigManager.GetAircraftConfig(vehicleDataList[i].id);
            // Vehicles marked unusable and ids without an aircraft config are left out, so they
            // are never reachable with the arrows.
            if (!vehicleDataList[i].usable)
                continue;
            if (aircraftConfig != null)
                m_downloadedAircraftConfigList.Add(aircraftConfig);
        }

        // The arrows appear only when there is something to switch to. With zero or one aircraft
        // they are hidden, which also keeps ChangeAircraft from indexing an empty list.
        bool canChange = m_downloadedAircraftConfigList.Count > 1;
        m_leftButton.gameObject.SetActive(canChange);
        m_rightButton.gameObject.SetActive(canChange);
    }

    //加载当前飞机模型
    private void LoadAircraftModel()
    {
        m_aircraftId = Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id;
        // If the selected vehicle is not in the usable list, m_currentIndex keeps its old value
        // and the next arrow press steps from there.
        for (int i = 0; i < m_downloadedAircraftConfigList.Count; i++)
        {
            if (m_downloadedAircraftConfigList[i].ID == m_aircraftId)
            {
                m_currentIndex = i;
                break;
            }
        }

        m_aircraftPreview.Load(m_aircraftId, m_lastIndex, true, true);
    }

    //等级与经验
    private void UpdatePanelAircraftState()
    {
        long currentExp = Singleton<PlayerManager>.Instance.PlayerInfo.experience;
        long currentLevel = Singleton<PlayerManager>.Instance.PlayerInfo.level;
        m_personalMaxScoreText.text = currentLevel.ToString();

        // Levels beyond the highest configured level have no LevelConfig to read UpExp from, so
        // the bar is shown full.
        if (currentLevel > m_maxExp)
        {
            m_expSlider.value = m_expSlider.maxValue;
            return;
        }

        LevelConfig currentLevelConfig =
            ConfigManager.GetLevelConfig(GlobalVar.ConfigPre_Level + currentLevel);
        // A missing config for a level in range leaves the slider with its previous max and value.
        if (currentLevelConfig == null)
            return;

        m_expSlider.maxValue = currentLevelConfig.UpExp;
        m_expSlider.value = currentExp;
    }

    //排名显示
    private void UpdateTopScore()
    {
        RepeatedField<ScoreData> scoreDataList = Singleton<PlayerManager>.Instance.ScoreDataList;
        for (int i = 0; i < scoreDataList.Count; i++)
        {
            if (scoreDataList[i].sub_mode != default(GameSubMode))
                continue;
            if (scoreDataList[i].score_cycle != default(ScoreCycle))
                continue;

            // A percentile of exactly 100 hides the ranking badge. Only entries with the default
            // sub mode and score cycle are considered, and if several match, the last one decides.
            if (Utility.GetPercent(scoreDataList[i].rating) != 100f)
            {
                m_topScoreText.transform.parent.gameObject.SetActive(true);
                Utility.SetTOPTextColor(m_topScoreText, Utility.GetPercent(scoreDataList[i].rating),
                    Utility.GetRankString(scoreDataList[i].rating));
            }
            else
            {
                m_topScoreText.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    //红点显示
    private void UpdateNewsPoints()
    {
        m_hangarNewsPoint.gameObject.SetActive(PlayerPrefData.NewPaintOrAircraft1 == "1");
        m_shopNewsPoint.gameObject.SetActive(PlayerPrefData.NewBox == "1");
        // Null is passed because the friend badge reads only the stored flags, not the
        // notification.
        UpdateFriendNewsPoint(null);
        m_achievementNewsPoint.gameObject.SetActive(PlayerPrefData.NewMedal == "1");
        m_serviceNewsPoint.gameObject.SetActive(PlayerPrefData.ServiceHint == "1");
    }

    private void UpdateFriendNewsPoint(NtfFriendNews news)
    {
        // With no pending messages the chat flag is cleared first, so a stale stored chat sign
        // cannot keep the badge lit.
        if (Singleton<PlayerManager>.Instance.MessageCount.Count == 0)
            PlayerPrefData.FriendChatSign = "0";

        bool hasNews = PlayerPrefData.FriendApplySign == "1" || PlayerPrefData.FriendChatSign == "1" ||
                       PlayerPrefData.FriendSign == "1";
        m_friendNewsPoint.gameObject.SetActive(hasNews);
    }

    //排行奖励弹窗
    private void OnRankAward(NtfRankAwardList ntf)
    {
        // An empty award list shows nothing. Otherwise only the first award in the list is
        // displayed.
        if (ntf.list.Count <= 0)
            return;

        UIManager.ShowUI(UIInfo.RankAwardPopup, true);
        RankAwardPopup rankAwardPopup = UIManager.Instance.m_currentController.GetComponent<RankAwardPopup>();
        rankAwardPopup.GetData(ntf.list[0].id, ntf.list[0].rating);
        // Sibling index 1 places the popup near the back of its parent instead of on top of later
        // UI.
        rankAwardPopup.transform.SetSiblingIndex(1);
    }

    //维护公告
    private void ShowMaintenanceNotice()
    {
        // The notice is shown at most once while m_isForeshow stays set, and only for a positive
        // timestamp that Utility accepts.
        if (GameMain.Instance.m_isForeshow)
            return;
        if (GameMain.Instance.m_maintainingTime <= 0L)
            return;
        if (!Utility.MaintainingTimeIsLegal(GameMain.Instance.m_maintainingTime))
            return;

        // The flag is set before the popup is built, so a later Show will not queue a second
        // notice.
        GameMain.Instance.m_isForeshow = true;
        DateTime maintainTime = Utility.StampToDateTime(GameMain.Instance.m_maintainingTime);
        string dateStr = string.Format(StringManager.GetString("MaintenanceDate"), maintainTime.Year,
            maintainTime.Month, maintainTime.Day);
        string timeStr = maintainTime.ToString("HH:mm");
        int duration = Utility.GetHoursOrMinutes(GameMain.Instance.m_durationTime);
        string durationStr;
        // Durations of 60 or more use the hours string, and shorter ones use the minutes string.
        // The helper converts the raw value to a matching count.
        if (GameMain.Instance.m_durationTime >= 60)
            durationStr = string.Format(StringManager.GetString("MaintenanceHours"), duration);
        else
            durationStr = string.Format(StringManager.GetString("MaintenanceMinutes"), duration);

        string content = string.Format(StringManager.GetString("MaintenanceNotice"), dateStr + " " + timeStr,
            durationStr);
        UIManager.ShowPopup(PopupType.ErrorPopup, content, () => UIManager.CloseUI(UIInfo.ErrorPopup, null),
            null, false);
    }

    private void PlayAircraftBgAnimation()
    {
        // From() makes the parent start at x 300 and move back to its current x over one second.
        m_aircraftBgImage.parent.DOMoveX(300f, 1f).From();
    }

    private void UpdatePanelTextFont()
    {
        // German labels get a smaller font size. Every other language uses 40.
        if (StringManager.Language == "de")
        {
            for (int i = 0; i < m_textList.Count; i++)
                m_textList[i].fontSize = 32;
        }
        else
        {
            for (int i = 0; i < m_textList.Count; i++)
                m_textList[i].fontSize = 40;
        }
    }

    #endregion

    #region 协程

    private IEnumerator EnableChangeButtons()
    {
        // The 0.8 second delay sets how soon the arrows can be pressed again after a switch.
        yield return new WaitForSeconds(0.8f);
        m_leftButton.interactable = true;
        m_rightButton.interactable = true;
    }

    #endregion
}

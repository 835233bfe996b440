/*
 * Drives the team lobby screen for multiplayer, from team setup through matchmaking. The server's
 * team data enters through GetTeamData, which fills the player slots, score and rank texts, and
 * the main button. Show then subscribes to the PlayerManager events for chat, team changes, match
 * replies and match errors, and Hide removes the same handlers. Matchmaking state is kept in flags
 * such as isWaitMatchSuccess and isRuleTitleAnimReady. The match replies set these flags, and
 * UpdateChild reads them every frame to run the wait timer, the looping title animation and the
 * tip rotation.
 */
using UnityEngine;
using UnityEngine.UI;
using Configs;
using Protocols;
using UnityEngineExt;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using DG.Tweening;

/// <summary>
/// The controller lifecycle is Create once, then GetTeamData, then Show. Show and SetListItemInfo
/// use GSubMode, which only GetTeamData assigns, so GetTeamData should run before the panel is
/// shown.
/// </summary>
public class MultiplayerReadyPanel : UIControllerBase
{
    private Transform m_readyPanel;
    private Button m_readyBtn;
    private Button m_joinFriendBtn;
    /// <summary>
    /// Despite its name, this button acts as the ready button for members and as the start-match
    /// button for the owner. GetTeamData rewires it each time it runs.
    /// </summary>
    private Button m_quitBtn;

    private Transform m_battlePanel;
    private Text m_modeNameText;
    private Text m_statusText;
    private Button m_matchBtn;
    private Text m_waitTimeText;
    private Text m_tipText;
    private Text m_scoreRoundText;

    private Transform m_ruleTitle;
    private Image m_bottomImg;
    private Image m_topImg;

    private Transform m_listItem;
    private Transform m_chatMessage;
    private Text m_seasonNumText;
    private Text m_seasonDateText;

    private Button m_overviewOpenBtn;

    private Transform m_overviewPanel;
    private Button m_overviewCloseBtn;
    private Text m_scoreRulesDayText;
    private Text m_allScoreText;
    private Text m_allRankText;
    private Button m_allRankBtn;
    private Transform m_allRankImg;
    private Text m_weekScoreText;
    private Text m_weekRankText;
    private Button m_weekRankBtn;
    private Transform m_weekRankImg;
    private Text m_firstNrText;
    private Text m_battleNrText;

    private Vector3 allRankPos;
    /// <summary>
    /// World positions of the two rank images, captured in Create. PlayRankTween resets the images
    /// to these positions before each bob loop, so restarting the loop never moves the base
    /// position.
    /// </summary>
    private Vector3 weekRankPos;

    private List<string> chatMessages = new List<string>();
    private long teamID;
    private RepeatedField<PlayerBattleInfo> playerBattleInfos;
    private PlayerBattleInfo playerBattleInfo;
    /// <summary>
    /// Player id of the team owner. It is compared against PlayerManager.PlayerID to decide between
    /// the owner and member behaviour.
    /// </summary>
    private long owner;
    private GameSubMode GSubMode;
    private MapConfig Map;
    /// <summary>
    /// Maps each listed player's id to that player's slot. NtfSendMessage uses it to find where to
    /// show a chat bubble, so a chat from an id not placed by SetTeamInfo has no slot to show in.
    /// </summary>
    private Dictionary<long, Transform> playerTransforms = new Dictionary<long, Transform>();
    private List<Transform> playerItemTransforms = new List<Transform>();
    private List<UserEventPopupType> userEventPopupTypes = new List<UserEventPopupType>();
    /// <summary>
    /// True from a successful ReqTeamMatch reply until a match error or stop arrives. While it is
    /// set, UpdateChild counts the wait time.
    /// </summary>
    private bool isWaitMatchSuccess = false;
    private float waitMatchTimer = 0;
    /// <summary>
    /// Set to true in GetTeamData only when the local player owns the team. It gates hiding the
    /// main button during matching and the delayed reveal of the cancel button.
    /// </summary>
    private bool isAutoMatch = false;

    private bool isLimitMap = false;
    private float showMatchBtnTimer = 0;
    /// <summary>
    /// Seconds of waiting before the cancel-match button appears for the owner.
    /// </summary>
    private float delayTime = 10;
    private GameSubModeConfig gameSubModeConfig;
    /// <summary>
    /// A one-shot request flag. UpdateChild calls PlayRuleTitleAnim while it is true, and that
    /// method clears it at once, so the animation starts only once per request.
    /// </summary>
    private bool isRuleTitleAnimReady = false;
    private float tipTimer = 0;
    private float readyPanelPosY;

    private Tween matchTween;
    private Tween matchTextTween;
    private Tween allRankTween;
    private Tween weekRankTween;

    public override void Create()
    {
        // The AspectRatioFitter on "Button" is enabled before base.Create runs, so the fitter is
        // active for whatever the base setup does.
        AspectRatioFitter fitter = transform.Find("Button").GetComponent<AspectRatioFitter>();
        fitter.enabled = true;

        base.Create();

        SetUpChatMessageConfig();

        m_readyPanel = transform.Find("ReadyPanel");
        m_readyBtn = m_readyPanel.Find("ReadyButton").GetComponent<Button>();
        m_joinFriendBtn = m_readyPanel.Find("JoinFriendButton").GetComponent<Button>();

        m_battlePanel = transform.Find("BattlePanel");
        m_tipText = m_battlePanel.Find("TipText").GetComponent<Text>();
        m_modeNameText = m_battlePanel.Find("ModeNameText").GetComponent<Text>();
        m_matchBtn = m_battlePanel.Find("MatchButton").GetComponent<Button>();
        m_quitBtn = m_readyPanel.Find("QuitButton").GetComponent<Button>();
        m_scoreRoundText = m_quitBtn.transform.Find("ScoreRoundText").GetComponent<Text>();
        m_waitTimeText = m_battlePanel.Find("TimeText").GetComponent<Text>();
        m_statusText = m_battlePanel.Find("StatusText").GetComponent<Text>();

        m_ruleTitle = m_battlePanel.Find("RuleTitle");
        m_bottomImg = m_ruleTitle.Find("BottomImg").GetComponent<Image>();
        m_topImg = m_ruleTitle.Find("TopImg").GetComponent<Image>();

        m_listItem = transform.Find("ListItem");
        m_chatMessage = transform.Find("ChatView/Content");
        // The slot list is resolved here, while the fields that need it are filled further down.
        Transform teamList = transform.Find("PlayerList/TeamList");
        m_seasonNumText = transform.Find("SeasonNumText").GetComponent<Text>();
        m_seasonDateText = m_seasonNumText.transform.Find("SeasonDateText").GetComponent<Text>();
        m_overviewOpenBtn = m_seasonDateText.transform.Find("OverviewButton").GetComponent<Button>();

        m_allScoreText = transform.Find("AllScoreText").GetComponent<Text>();
        m_allRankText = transform.Find("AllRankText").GetComponent<Text>();
        m_allRankBtn = transform.Find("AllRankButton").GetComponent<Button>();
        m_allRankImg = m_allRankBtn.transform.Find("RankImg");
        // This stores the world position at creation time, which becomes the rest point for
        // PlayRankTween.
        allRankPos = m_allRankImg.position;
        m_weekScoreText = transform.Find("WeekScoreText").GetComponent<Text>();
        m_weekRankText = transform.Find("WeekRankText").GetComponent<Text>();
        m_weekRankBtn = transform.Find("WeekRankButton").GetComponent<Button>();
        m_weekRankImg = m_weekRankBtn.transform.Find("RankImg");
        weekRankPos = m_weekRankImg.position;
        m_firstNrText = transform.Find("FirstNrText").GetComponent<Text>();
        m_battleNrText = transform.Find("BattleNrText").GetComponent<Text>();

        m_overviewPanel = transform.Find("OverviewPanel");
        m_overviewCloseBtn = m_overviewPanel.Find("Content/CloseButton").GetComponent<Button>();
        m_scoreRulesDayText = m_overviewPanel.Find("Content/ScoreRulesDayText").GetComponent<Text>();

        // Slots are looked up by the name "Team_ItemBG_" plus an index, for every child index of
        // TeamList. A child count of 4 therefore expects names ending in 0 to 3. SetTeamInfo reads
        // indices 0 to 3 from this list.
        for (int i = 0; i < teamList.childCount; i++)
        {
            playerItemTransforms.Add(teamList.Find("Team_ItemBG_" + i));
        }

        RegisterButtonEvent();

        // The chat list and the battle panel are registered as pop panels. Both start hidden and
        // are toggled later with SetActive.
        UIManager.SetPanelToPop(m_listItem);
        UIManager.SetPanelToPop(m_battlePanel);

        AddToggle();

        // The resting y is captured before the panel is pushed to -34. Show can then animate back
        // to this value, while Hide sends the panel to -34 again.
        readyPanelPosY = m_readyPanel.transform.position.y;
        Utility.PanelTitleAnimation(m_readyPanel, -34f, false);
    }

    /// <summary>
    /// Each listener is added only once, since Create runs once per controller. The main button and
    /// the per-slot buttons are wired elsewhere because their handlers depend on team data.
    /// </summary>
    private void RegisterButtonEvent()
    {
        m_readyBtn.onClick.AddListener(OnBtnHangarClick);
        m_joinFriendBtn.onClick.AddListener(OnBtnChatClick);
        m_matchBtn.onClick.AddListener(OnBtnMatchClick);
        m_listItem.GetComponent<Button>().onClick.AddListener(OnBtnCloseClick);
        m_allRankBtn.onClick.AddListener(OnBtnAllRankClick);
        m_weekRankBtn.onClick.AddListener(OnBtnWeekRankClick);
        m_overviewOpenBtn.onClick.AddListener(OnBtnOverviewOpenClick);
        m_overviewCloseBtn.onClick.AddListener(OnBtnOverviewCloseClick);
    }

    void SetUpChatMessageConfig()
    {
        // Copies every quick-chat description, in id order, into chatMessages. OnBtnChatClick
        // later builds one clickable line per entry.
        foreach (var id in ConfigManager.GetQuickChatIds())
        {
            var config = ConfigManager.GetQuickChatConfig(id);
            chatMessages.Add(config.Desc);
        }
    }

    void SetScoreRulesDayText()
    {
        var consConfig = ConfigManager.GetConstConfig();
        // Fills the overview text with two values from the const config: rounds per day and
        // accumulated rounds. Show calls this every time, so config values are re-read whenever
        // the panel opens.
        m_scoreRulesDayText.text = string.Format(StringManager.GetString("2124"), consConfig.ScoreRoundPerDay, consConfig.ScoreRoundAccumulated);
    }

    void AddToggle()
    {
        // Resets the flag before the toggles are built. Only the switch handler set up in
        // LimitMapControllerSwitch sets it again.
        isLimitMap = false;

        GameObject MapToggle = transform.Find("LimitMapView/ClassifyGrounp/Ground_Toggle").gameObject;

        // One toggle is cloned from the template for each map whose Enable equals 1. Maps with any
        // other value get no toggle and cannot be chosen.
        string[] mapIDs = ConfigManager.GetMapIds();

        for (int i = 0; i < mapIDs.Length; i++)
        {
            // mapConfig is declared inside the loop, so each toggle's handler keeps its own map.
            // If it were declared outside the loop, every handler would share the last map.
            MapConfig mapConfig = ConfigManager.GetMapConfig(mapIDs[i]);

            if (mapConfig.Enable != 1)
            {
                continue;
            }

            GameObject a = GameObject.Instantiate(MapToggle);

            a.transform.SetParent(MapToggle.transform.parent, false);
            a.transform.Find("Text").GetComponent<Text>().text = mapConfig.ShowName;

            a.GetComponent<Toggle>().onValueChanged.AddListener((b) =>
            {
                // Only a toggle turning on selects its map. Turning a toggle off leaves Map
                // unchanged, and SafeMatch sends a map id only when Map is not null.
                if (b)
                {
                    Map = mapConfig;
                    Debug.Log("选中的地图：" + Map.ShowName);
                }
            });
        }

        // The template is hidden only after all clones are made. Hiding it first would make every
        // clone start inactive.
        MapToggle.SetActive(false);

        LimitMapControllerSwitch();
    }

    void LimitMapControllerSwitch()
    {
        Toggle limitMapControllerSwitch = transform.Find("LimitMapView/LimitMapControllerSwitch").GetComponent<Toggle>();

        // The handler sets isLimitMap only when the switch turns on. Turning the switch off does
        // not change the flag.
        limitMapControllerSwitch.onValueChanged.AddListener((b) =>
        {
            if (b)
            {
                isLimitMap = b;
            }
        });
    }

    /// <summary>
    /// Opens the hangar panel as a non-popup UI and plays the appear sound.
    /// </summary>
    static void OnBtnHangarClick()
    {
        UIManager.ShowUI(UIInfo.HangarPanel, false);
        GameMain.PlaySound(GlobalVar.AudioId.Appear);
    }

    /// <summary>
    /// The match button shown during matching cancels the match. It sends ReqTeamQuitMatch for the
    /// current team, and the outcome comes back through AckQuitMatch.
    /// </summary>
    void OnBtnMatchClick()
    {
        ReqTeamQuitMatch quitMatch = new ReqTeamQuitMatch();
        quitMatch.team_id = teamID;
        Singleton<PlayerManager>.Instance.RequestMessage<ReqTeamQuitMatch>(quitMatch);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    void OnBtnChatClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
        m_listItem.gameObject.SetActive(true);

        // The chat list is built on the first open only. Later opens find children under Content
        // and just show the existing list.
        if (m_chatMessage.childCount != 0)
        {
            return;
        }

        GameObject chatItem = AssetManager.Load(ResourcePath.UIItemPath + "ChatItem") as GameObject;

        for (int i = 0; i < chatMessages.Count; i++)
        {
            // The message is copied into a loop-local variable, so each button's handler sends its
            // own text and not the last one.
            string chat = chatMessages[i];

            var itemInputText = GameObject.Instantiate(chatItem);

            itemInputText.transform.SetParent(m_chatMessage, false);
            Text text = itemInputText.transform.Find("Text").GetComponent<Text>();
            text.text = chat;

            text.GetComponent<Button>().onClick.AddListener(() =>
            {
                ReqSendMessage(chat);
            });
        }

        // Hides the separator line on the last entry. This needs at least one quick-chat message,
        // otherwise GetChild receives an index of -1.
        m_chatMessage.GetChild(m_chatMessage.childCount - 1).Find("Line").gameObject.SetActive(false);
    }

    void OnBtnCloseClick()
    {
        m_listItem.gameObject.SetActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    void OnBtnAllRankClick()
    {
        ShowScoreChart(GSubMode, ScoreCycle.All);
    }

    void OnBtnWeekRankClick()
    {
        ShowScoreChart(GSubMode, ScoreCycle.Week);
    }

    void OnBtnOverviewOpenClick()
    {
        m_overviewPanel.gameObject.SetActive(true);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    void OnBtnOverviewCloseClick()
    {
        m_overviewPanel.gameObject.SetActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    /// <summary>
    /// Finds the first score entry matching both the sub mode and the cycle. If none matches,
    /// scoreData stays null and is still passed to the popup.
    /// </summary>
    void ShowScoreChart(GameSubMode gameSubMode, ScoreCycle scoreCycle)
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);

        RepeatedField<ScoreData> scoreDatas = Singleton<PlayerManager>.Instance.ScoreDataList;
        ScoreData scoreData = null;
        for (int i = 0; i < scoreDatas.Count; i++)
        {
            if (scoreDatas[i].sub_mode == gameSubMode && scoreDatas[i].score_cycle == scoreCycle)
            {
                scoreData = scoreDatas[i];
                break;
            }
        }

        UIManager.ShowUI(UIInfo.BrokenLinePopup, true);
        BrokenLinePopup brokenLinePopup = UIManager.GetController(UIInfo.BrokenLinePopup).GetComponent<BrokenLinePopup>();
        brokenLinePopup.GetData(scoreData, scoreCycle);
    }

    void ReqReady()
    {
        // A member confirms readiness for the team. The server's team update later comes back
        // through DeleteMember, which redraws the slots and locks the button.
        Protocols.NtfTeamReady ready = new Protocols.NtfTeamReady();
        ready.confirmed = true;
        ready.team_id = teamID;
        Singleton<PlayerManager>.Instance.RequestMessage<NtfTeamReady>(ready);
        Singleton<BattleRoom>.Instance.IsBattleEnd = false;
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    /// <summary>
    /// Only CompetitionSeasonOne actually requests a match. For any other sub mode the owner's
    /// button just resets IsBattleEnd and plays a sound.
    /// </summary>
    void ReqStartBattle(GameSubMode gameSubMode)
    {
        if (gameSubMode == GameSubMode.CompetitionSeasonOne)
        {
            SafeMatch();
        }

        Singleton<BattleRoom>.Instance.IsBattleEnd = false;
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    void OnBtnInviteClick()
    {
        UIManager.ShowUI(UIInfo.InvitePanel, true);
        // Reads the invite panel from m_currentController right after ShowUI, which assumes ShowUI
        // has just made the invite panel the current controller.
        InvitePanel invitePanel = UIManager.Instance.m_currentController.GetComponent<InvitePanel>();
        invitePanel.GetTeamData(teamID, playerBattleInfos);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    /// <summary>
    /// The entry point for team data. It stores the team, owner and player list, writes the season
    /// labels, rebuilds the main button's handler for owner or member, and then refreshes the slots
    /// and score texts.
    /// </summary>
    public void GetTeamData(long teamId, long owner, RepeatedField<PlayerBattleInfo> battleInfo, GameSubMode gameSubMode)
    {
        teamID = teamId;
        GlobalData.TeamID = teamID;
        playerBattleInfos = battleInfo;
        this.owner = owner;
        Debug.Log("当前房间所有者:" + this.owner);

        GSubMode = gameSubMode;
        GameSubModeConfig gameMode = ConfigManager.GetGameSubModeConfig(gameSubMode.ToString());
        gameSubModeConfig = gameMode;

        ConstConfig consConfig = ConfigManager.GetConstConfig();
        m_seasonNumText.text = string.Format(StringManager.GetString("2090"), consConfig.CurrentSeasonNo);
        m_seasonDateText.text = consConfig.CurrentSeasonStart + "~" + consConfig.CurrentSeasonEnd;

        // Clearing the id-to-slot map before SetTeamInfo refills it means players who have left
        // have no slot for chat bubbles.
        playerTransforms.Clear();
        // The old handler is removed first so that repeated calls never stack the ready and start
        // actions on one button.
        m_quitBtn.onClick.RemoveAllListeners();

        // For a member, the button sends a ready notice. For the owner, it is relabelled with
        // string 2200 and starts matching for the given sub mode.
        if (this.owner != Singleton<PlayerManager>.Instance.PlayerID)
        {
            isAutoMatch = false;
            m_quitBtn.onClick.AddListener(ReqReady);
        }
        else
        {
            isAutoMatch = true;
            m_quitBtn.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("2200");
            m_quitBtn.onClick.AddListener(() =>
            {
                ReqStartBattle(gameSubMode);
            });
        }

        SetTeamInfo(battleInfo);

        SetListItemInfo(GSubMode);

        // A pending auto-match request is taken only once. The flag is cleared before matching
        // starts, so a later GetTeamData does not match again.
        if (Singleton<PlayerManager>.Instance.IsAutoMatching)
        {
            Singleton<PlayerManager>.Instance.IsAutoMatching = false;
            StartAutoMatch();
        }
    }

    void StartAutoMatch()
    {
        SafeMatch();
        Singleton<BattleRoom>.Instance.IsBattleEnd = false;
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    void SetListItemInfo(GameSubMode gameSubMode)
    {
        // For the current sub mode, the All-cycle entry fills total score, rank, battle count and
        // the daily round text, and the Week entry fills weekly score and rank. Entries for other
        // modes are skipped.
        RepeatedField<ScoreData> scoreDatas = Singleton<PlayerManager>.Instance.ScoreDataList;
        m_firstNrText.text = Singleton<PlayerManager>.Instance.PlayerInfo.firstNr.ToString();

        for (int i = 0; i < scoreDatas.Count; i++)
        {
            if (scoreDatas[i].sub_mode != gameSubMode)
            {
                continue;
            }

            if (scoreDatas[i].score_cycle == ScoreCycle.All)
            {
                // Example: 3 rounds used of 5 gives "3/5" in yellow inside string
                // score_round_used. When 5 of 5 are used, string score_round_full is shown
                // instead.
                string roundText = scoreDatas[i].scoreRoundPerDayUsed + "/" + scoreDatas[i].scoreRoundPerDay;
                if (scoreDatas[i].scoreRoundPerDayUsed == scoreDatas[i].scoreRoundPerDay)
                {
                    m_scoreRoundText.text = StringManager.GetString("score_round_full");
                }
                else
                {
                    m_scoreRoundText.text = string.Format(StringManager.GetString("score_round_used"), Utility.ColorText(Palette.Yellow_Common, roundText));
                }

                m_allScoreText.text = scoreDatas[i].score.ToString();
                Utility.SetTOPTextColor(m_allRankText, Utility.GetPercent(scoreDatas[i].rating), Utility.GetRankString(scoreDatas[i].rating));
                m_battleNrText.text = scoreDatas[i].battle_nr.ToString();
            }
            else if (scoreDatas[i].score_cycle == ScoreCycle.Week)
            {
                Utility.SetTOPTextColor(m_weekRankText, Utility.GetPercent(scoreDatas[i].rating), Utility.GetRankString(scoreDatas[i].rating));
                m_weekScoreText.text = scoreDatas[i].score.ToString();
            }
        }
    }

    void SetTeamInfo(RepeatedField<PlayerBattleInfo> battleInfo)
    {
        // isContinue starts true and becomes false at the first listed player who is not ready. It
        // ends true only if every listed player is ready. Example: with three players and the
        // second not ready, it ends false and the owner's button is disabled.
        bool isContinue = true;
        long playerId = 0;
        string avatarId = string.Empty;
        string playerName = string.Empty;
        int playerLv = 0;
        string iconName;
        bool isReady = false;
        int score = 0;
        // Always walks four slots. Slot i shows battleInfo[i] when that many players exist, and
        // otherwise shows an empty slot with an invite button.
        for (int i = 0; i < 4; i++)
        {
            playerItemTransforms[i].Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();

            playerItemTransforms[i].Find("PlayerItem").gameObject.SetActive(false);
            if (battleInfo.Count > i)
            {
                playerId = battleInfo[i].id;
                avatarId = battleInfo[i].avatar;
                playerName = battleInfo[i].name;
                playerLv = battleInfo[i].level;
                // With no paint set, the slot shows the aircraft's own icon. With a paint, it
                // shows the paint's icon.
                if (string.IsNullOrEmpty(battleInfo[i].aircraft_info.paint))
                {
                    iconName = ConfigManager.GetAircraftConfig(battleInfo[i].aircraft_info.aircraft_id).Icon;
                }
                else
                {
                    PaintConfig paint = ConfigManager.GetPaintConfig(battleInfo[i].aircraft_info.paint);
                    iconName = paint.Icon;
                }
                isReady = battleInfo[i].isReady;
                score = battleInfo[i].score;
                if (isContinue && !isReady)
                {
                    isContinue = false;
                }

                // The local player's entry is cached for CheckPlayerInfoChange. When that player
                // is not the owner, the ready and hangar buttons lock once they are ready, and the
                // label switches between strings 2270 and 2200.
                if (playerId == Singleton<PlayerManager>.Instance.PlayerID)
                {
                    playerBattleInfo = battleInfo[i];
                    if (owner != playerId)
                    {
                        m_quitBtn.transform.Find("Text").GetComponent<Text>().text = isReady ? StringManager.GetString("2270") : StringManager.GetString("2200");
                        m_quitBtn.interactable = !isReady;
                        m_readyBtn.interactable = !isReady;
                    }
                }

                AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig(avatarId);

                ShowPlayerInfo(playerItemTransforms[i], false, avatarConfig.IcoPath, score, playerId, playerName, playerLv, isReady, iconName, battleInfo[i]);

                // A duplicate id in the list updates its mapping to the later slot instead of
                // throwing on Add.
                if (playerTransforms.Keys.Contains(playerId))
                {
                    playerTransforms[playerId] = playerItemTransforms[i];
                }
                else
                {
                    playerTransforms.Add(playerId, playerItemTransforms[i]);
                }
            }
            else
            {
                // Any running fade on an empty slot's chat bubble is stopped and the bubble is
                // hidden, so a departed player's message does not linger.
                playerItemTransforms[i].Find("TransformItem").GetComponent<CanvasGroup>().DOKill();
                playerItemTransforms[i].Find("TransformItem").GetComponent<CanvasGroup>().alpha = 0;
                ShowPlayerInfo(playerItemTransforms[i], true, ResourcePath.DefaultAvatar);
            }

            // Slot index 3 is deactivated on every pass, so only the first three slots are visible
            // even though four are filled.
            playerItemTransforms[3].gameObject.SetActive(false);
        }

        // Only the owner's button depends on team-wide readiness. It is enabled only when every
        // listed player is ready, which includes a team of one.
        if (Singleton<PlayerManager>.Instance.PlayerID == owner)
        {
            if (isContinue)
            {
                m_quitBtn.interactable = true;
            }
            else
            {
                m_quitBtn.interactable = false;
            }
        }
    }

    /// <summary>
    /// IsNull selects the empty-slot layout, which shows the invite button and hides the name,
    /// level, ready marks and player button. Every other parameter only matters when IsNull is
    /// false.
    /// </summary>
    void ShowPlayerInfo(Transform playerItem, bool IsNull, string iconName, int score = 0, long playerId = 0, string playerName = null, int playerLv = 0, bool isReady = false, string shipIcon = null, PlayerBattleInfo battleInfo = null)
    {
        playerItem.Find("InviteButton").gameObject.SetActive(IsNull);
        playerItem.Find("PlayerItem/Ship/Name").gameObject.SetActive(!IsNull);
        playerItem.Find("PlayerItem/Ship/Level").gameObject.SetActive(!IsNull);
        // The ship icon and host marker are always hidden here, although the ship icon's sprite is
        // still assigned below.
        playerItem.Find("PlayerItem/Ship/Icon").gameObject.SetActive(false);
        playerItem.Find("PlayerItem/Host_Up").gameObject.SetActive(false);
        playerItem.Find("Button").gameObject.SetActive(!IsNull);
        playerItem.Find("PlayerItem/ReadyButton/Ring").gameObject.SetActive(!IsNull);
        playerItem.Find("PlayerItem/ReadyButton/ReadyImage").gameObject.SetActive(!IsNull);

        Button playerBtn = playerItem.Find("Button").GetComponent<Button>();
        playerBtn.onClick.RemoveAllListeners();

        Text text22 = playerItem.Find("PlayerItem/Ship/High_Score").GetComponent<Text>();

        if (battleInfo != null)
        {
            // A rank that maps to exactly 100 percent hides the rank label. Any other value shows
            // it coloured by SetTOPTextColor. Empty slots pass no battle info and also hide it.
            if (Utility.GetPercent(battleInfo.rating) == 100f)
            {
                text22.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                text22.transform.parent.gameObject.SetActive(true);
                Utility.SetTOPTextColor(text22, Utility.GetPercent(battleInfo.rating), Utility.GetRankString(battleInfo.rating));
            }
        }
        else
        {
            text22.transform.parent.gameObject.SetActive(false);
        }

        if (IsNull)
        {
            Button inviteBtn = playerItem.Find("InviteButton").GetComponent<Button>();
            inviteBtn.onClick.RemoveAllListeners();
            // The listener is cleared before being added, because this method runs on every team
            // refresh and would otherwise stack invite handlers.
            inviteBtn.onClick.AddListener(OnBtnInviteClick);
            return;
        }

        playerItem.Find("PlayerItem/ScoreCounting/ScoreCounting/Text").GetComponent<Text>().text = score.ToString();
        playerItem.Find("PlayerItem/ReadyButton/ReadyImage").GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(iconName);

        Image stateImage = playerItem.Find("PlayerItem").GetComponent<Image>();
        // The owner always gets the host icon, even when ready. Other players get blue when ready
        // and gray when not.
        if (playerId == owner)
        {
            stateImage.overrideSprite = AtlasManager.LoadSprite(ResourcePath.playerStateIco + "icon_player_host_108");
        }
        else if (isReady)
        {
            stateImage.overrideSprite = AtlasManager.LoadSprite(ResourcePath.playerStateIco + "icon_player_blue_108");
        }
        else
        {
            stateImage.overrideSprite = AtlasManager.LoadSprite(ResourcePath.playerStateIco + "icon_player_gray_108");
        }

        playerItem.Find("PlayerItem").gameObject.SetActive(true);
        playerItem.Find("PlayerItem/Ship/Name").GetComponent<Text>().text = playerName;
        playerItem.Find("PlayerItem/Ship/Level").GetComponent<Text>().text = playerLv.ToString();
        playerItem.Find("PlayerItem/Ship/Icon").GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(shipIcon);

        // Only other players' slots respond to clicks, which open the user-event popup. The local
        // player's own slot has no click handler.
        if (playerId != Singleton<PlayerManager>.Instance.PlayerID)
        {
            playerBtn.onClick.AddListener(() =>
            {
                OnPlayerItemClick(playerId, playerItem);
            });
        }
    }

    void OnPlayerItemClick(long playerId, Transform playerItem)
    {
        ReqFriendList reqFriendList = new ReqFriendList();
        reqFriendList.list_type = FriendListType.Friend;
        // The friend list is fetched first so that the popup can offer chat and delete for
        // friends, or add for strangers. The reply is handled in OnAckFriendList, and 5f is passed
        // as the last argument of RequestAndReceiveMessage.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqFriendList, AckFriendList>(reqFriendList, (ack) =>
        {
            OnAckFriendList(ack, playerId, playerItem);
        }, 5f);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    void OnAckFriendList(AckFriendList ack, long playerId, Transform playerItem)
    {
        PlayerInfo playerInfo = null;

        // The action list is rebuilt only when the reply is a Friend list. For any other list
        // type, the popup gets whatever actions are left from the previous click, with playerInfo
        // null.
        if (ack.list_type == FriendListType.Friend)
        {
            userEventPopupTypes.Clear();
            bool isFriend = false;
            userEventPopupTypes.Add(UserEventPopupType.ShowPlayerInfo);

            for (int i = 0; i < ack.friend_list.Count; i++)
            {
                // playerInfo is filled only when the clicked player is found among the friends.
                // For a non-friend, the popup receives null info together with the AddFriend
                // action.
                if (ack.friend_list[i].info.id == playerId)
                {
                    playerInfo = ack.friend_list[i].info;
                    isFriend = true;
                    break;
                }
            }

            if (isFriend)
            {
                userEventPopupTypes.Add(UserEventPopupType.Chat);
                userEventPopupTypes.Add(UserEventPopupType.DeleteFriend);
            }
            else
            {
                userEventPopupTypes.Add(UserEventPopupType.AddFriend);
            }
        }

        UIManager.ShowUI(UIInfo.UserEventPopup, true);
        UserEventPopup userEventPopup = UIManager.GetController(UIInfo.UserEventPopup).GetComponent<UserEventPopup>();
        // The popup is anchored at the slot's world position, shifted 1 unit left and 0.45 units
        // up.
        userEventPopup.GetData(userEventPopupTypes, playerInfo, playerItem.position + new Vector3(-1f, 0.45f, 0f), teamID, null);
    }

    /// <summary>
    /// The handler for every team-info change, not only removals. It stores the new list and
    /// redraws all slots. When the team state is TeamMatchingChanceover, it also closes this panel
    /// and shows hint 2180.
    /// </summary>
    void DeleteMember(NtfTeamInfoChange teamInfo)
    {
        playerBattleInfos = teamInfo.battle_info;

        SetTeamInfo(teamInfo.battle_info);

        if (teamInfo.teamState == TeamState.TeamMatchingChanceover)
        {
            UIManager.CloseUI(panelInfo);
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("2180"));
        }
    }

    void ShowRandomTip()
    {
        string[] tipsIds = ConfigManager.GetTipsIds();
        // The int overload of Random.Range excludes the upper bound. With 3 tip ids it picks index
        // 0, 1 or 2.
        int random = UnityEngine.Random.Range(0, tipsIds.Length);
        m_tipText.text = ConfigManager.GetTipsConfig(tipsIds[random]).Desc;
    }

    void SafeMatch()
    {
        // The NoScore flag is used up by one call: it is cleared and an error popup is shown
        // instead of matching. The next call then sends the match request.
        if (Singleton<PlayerManager>.Instance.NoScore)
        {
            Singleton<PlayerManager>.Instance.NoScore = false;
            UIManager.ShowPopup(PopupType.ErrorPopup, StringManager.GetString("2278"), () =>
            {
                UIManager.CloseUI(UIInfo.ErrorPopup, null);
            });
        }
        else
        {
            GameMain.PlaySound(GlobalVar.AudioId.Inside);

            ReqTeamMatch teamMatch = new ReqTeamMatch();
            teamMatch.team_id = teamID;
            teamMatch.player_id = Singleton<PlayerManager>.Instance.PlayerID;
            // The sub mode is always CompetitionSeasonOne, whichever mode the team was created
            // with.
            teamMatch.gameSubMode = GameSubMode.CompetitionSeasonOne;
            if (Map != null)
            {
                teamMatch.map_id = Map.ID;
            }
            Singleton<PlayerManager>.Instance.RequestMessage<ReqTeamMatch>(teamMatch);
        }
    }

    public void QuitTeam()
    {
        string content;

        // A team of one leaves without confirmation. Larger teams get a confirmation popup, with
        // text 2185 for the owner and 2184 for a member.
        if (playerBattleInfos.Count <= 1)
        {
            ReqQuitTeam();
            return;
        }

        if (Singleton<PlayerManager>.Instance.PlayerID == owner)
        {
            content = StringManager.GetString("2185");
        }
        else
        {
            content = StringManager.GetString("2184");
        }

        UIManager.ShowPopup(PopupType.ChoosePopup, content, ReqQuitTeam);
    }

    public void ReqQuitTeam()
    {
        ReqAckExitTeam reqExitTeam = new ReqAckExitTeam();
        reqExitTeam.teamID = teamID;
        // The panel closes only when the exit reply arrives through AckExitTeam. 5f is passed as
        // the last argument of RequestAndReceiveMessage.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqAckExitTeam, ReqAckExitTeam>(reqExitTeam, AckExitTeam, 5f);
    }

    void AckExitTeam(ReqAckExitTeam ack)
    {
        UIManager.CloseUI(panelInfo);
    }

    void ReqSendMessage(string chat)
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);

        NtfTeamChat chatContent = new NtfTeamChat();
        chatContent.team_id = teamID;
        chatContent.msg = chat;
        chatContent.player_id = Singleton<PlayerManager>.Instance.PlayerID;

        // The sender's own bubble is not drawn here. It appears when the server's chat
        // notification reaches NtfSendMessage, like every other member's.
        Singleton<PlayerManager>.Instance.RequestMessage(chatContent);

        m_listItem.gameObject.SetActive(false);
    }

    void NtfSendMessage(NtfTeamChat ret)
    {
        long id = ret.player_id;

        // The sender's slot comes from playerTransforms, which SetTeamInfo fills from the current
        // team list.
        Transform chatItem = playerTransforms[id].Find("TransformItem");

        chatItem.Find("Text").GetComponent<Text>().text = ret.msg;

        // The bubble's tweens are restarted and alpha is forced to 1 before the new fade starts. A
        // new message then shows at full opacity even if an older fade is still running.
        chatItem.GetComponent<CanvasGroup>().DORestart(false);

        chatItem.GetComponent<CanvasGroup>().alpha = 1;

        // The fade to zero takes 3 seconds. When it completes, the chat button is enabled again.
        chatItem.GetComponent<CanvasGroup>().DOFade(0, 3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            m_joinFriendBtn.interactable = true;
        });
    }

    void AckTeamMatch(AckTeamMatch ret)
    {
        switch (ret.error_code)
        {
            // Nope means success. The panel enters the waiting state: the main button is hidden
            // for the owner, ready and chat are disabled, and the battle panel opens with the mode
            // name and the server's estimated wait.
            case TeamError.Nope:
                isWaitMatchSuccess = true;

                if (isAutoMatch)
                {
                    m_quitBtn.gameObject.SetActive(false);
                }
                m_readyBtn.interactable = false;
                m_joinFriendBtn.interactable = false;
                m_battlePanel.gameObject.SetActive(true);
                ShowRandomTip();
                m_matchBtn.gameObject.SetActive(false);
                m_modeNameText.text = gameSubModeConfig.ModeName;
                m_statusText.text = string.Format(StringManager.GetString("2273"), Utility.GetTimeStr(ret.wait_seconds, true, true));
                // Requests the title animation, which UpdateChild starts on the next frame.
                isRuleTitleAnimReady = true;
                break;
            case TeamError.MapNotFound:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("2263"));
                break;
            case TeamError.NotLeader:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("2264"));
                break;
            case TeamError.MatchFull:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("2276"));
                break;
            case TeamError.AlreadyMatch:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("team_error_already_match"));
                break;
            case TeamError.BeenMatched:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("2277"));
                break;
            default:
                break;
        }
    }

    void AckQuitMatch(NtfQuitMatch ret)
    {
        // Whatever the error code, the code below always returns the panel to its pre-match state.
        // Only the popup text depends on the code, and StopMatch shows none.
        switch (ret.failError)
        {
            case MatchError.failMatch:
                Debug.Log("Match failed");
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("2266"));
                break;
            case MatchError.PlayerStateError:
                Debug.Log("Match failed: player state error");
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("2267"));
                break;
            case MatchError.StopMatch:
                Debug.Log("Match stopped");
                break;
            case MatchError.UnknowError:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("2262"));
                break;
            default:
                break;
        }

        isWaitMatchSuccess = false;

        m_quitBtn.gameObject.SetActive(true);

        // The hangar button is re-enabled here only for the owner. A member's lock is kept by the
        // readiness logic in SetTeamInfo.
        if (isAutoMatch)
        {
            m_readyBtn.interactable = true;
        }

        m_joinFriendBtn.interactable = true;
        m_battlePanel.gameObject.SetActive(false);
        waitMatchTimer = 0;

        // Stops the fill tween and any running title rotation, and clears the restart flag.
        // Without this, the looping animation would carry on after matching ends.
        matchTween.Kill(false);
        matchTextTween.Kill(false);
        m_ruleTitle.DOKill(false);
        isRuleTitleAnimReady = false;
    }

    /// <summary>
    /// The first half of a looping cycle. Over 5 seconds the bottom fill drains from 1 to 0 while
    /// the top fills from 0 to 1. The title then eases to -180 degrees over 2 seconds and hands off
    /// to PlayRuleTitleSecondHalf.
    /// </summary>
    void PlayRuleTitleAnim()
    {
        float value = 0f;

        // Clearing the flag first keeps UpdateChild from restarting this on every frame.
        isRuleTitleAnimReady = false;
        matchTween.Kill(false);
        matchTextTween.Kill(false);
        m_ruleTitle.DOKill(false);
        // The rotation is reset to zero because the previous cycle ended at -360 degrees, and any
        // half-finished rotation was just killed.
        m_ruleTitle.rotation = Quaternion.Euler(0f, 0f, 0f);

        m_bottomImg.fillOrigin = 0;
        m_topImg.fillOrigin = 1;
        m_bottomImg.fillAmount = 1f;
        m_topImg.fillAmount = 0f;

        matchTween = DOTween.To(() => value, x => value = x, 1f, 5f)
            .OnUpdate(() =>
            {
                m_bottomImg.fillAmount = 1f - value;
                m_topImg.fillAmount = value;
            })
            .OnComplete(() =>
            {
                m_ruleTitle.DORotate(new Vector3(0f, 0f, -180f), 2f, RotateMode.Fast).SetEase(Ease.OutElastic, 1f, 1f).OnComplete(PlayRuleTitleSecondHalf);
            });
    }

    /// <summary>
    /// The mirror half: fill origins swap and the fills run back over 5 seconds. The title then
    /// rotates to -360 over 2 seconds and sets the flag, so UpdateChild starts the next cycle. A
    /// full cycle is about 14 seconds.
    /// </summary>
    void PlayRuleTitleSecondHalf()
    {
        float value = 0f;

        m_bottomImg.fillOrigin = 1;
        m_topImg.fillOrigin = 0;

        matchTween = DOTween.To(() => value, x => value = x, 1f, 5f)
            .OnUpdate(() =>
            {
                m_bottomImg.fillAmount = value;
                m_topImg.fillAmount = 1f - value;
            })
            .OnComplete(() =>
            {
                m_ruleTitle.DORotate(new Vector3(0f, 0f, -360f), 2f, RotateMode.Fast).SetEase(Ease.OutElastic, 1f, 1f).OnComplete(() =>
                {
                    isRuleTitleAnimReady = true;
                });
            });
    }

    void PlayRankTween()
    {
        float duration = 0.5f;

        ColorTune allRankTune = m_allRankImg.GetComponent<ColorTune>();
        ColorTune weekRankTune = m_weekRankImg.GetComponent<ColorTune>();
        allRankTune.Brightness = 1f;
        weekRankTune.Brightness = 1f;
        float allRankTuneValue = 1f;
        float weekRankTuneValue = 1f;

        // Positions are reset before the targets are computed, so the loop always starts from the
        // creation-time rest point and not from wherever a killed tween left the image.
        m_weekRankImg.position = weekRankPos;
        m_allRankImg.position = allRankPos;

        // The target is 10 units to the right in the image's local space, converted to world space
        // for DOMove.
        Vector3 allRankTarget = m_allRankImg.TransformPoint(new Vector3(10f, 0f, 0f));
        Vector3 weekRankTarget = m_weekRankImg.TransformPoint(new Vector3(10f, 0f, 0f));

        // Old loops are killed before new ones start. Otherwise each Show would add another
        // endless loop on the same images.
        KillRankTween();

        // Each rank image moves to its target and back every 0.5 seconds forever, while its
        // brightness swings between 1 and 2 at the same rate.
        m_allRankImg.DOMove(allRankTarget, duration).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        allRankTween = DOTween.To(() => allRankTuneValue, x => allRankTuneValue = x, 2f, duration)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo)
            .OnUpdate(() =>
            {
                allRankTune.Brightness = allRankTuneValue;
            });

        m_weekRankImg.DOMove(weekRankTarget, duration).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        weekRankTween = DOTween.To(() => weekRankTuneValue, x => weekRankTuneValue = x, 2f, duration)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo)
            .OnUpdate(() =>
            {
                weekRankTune.Brightness = weekRankTuneValue;
            });
    }

    void KillRankTween()
    {
        // DOKill on the transforms stops the DOMove loops. The stored tweens cover brightness,
        // which is not tied to the transforms.
        m_allRankImg.DOKill(false);
        m_weekRankImg.DOKill(false);
        allRankTween.Kill(false);
        weekRankTween.Kill(false);
    }

    public override void Show()
    {
        base.Show();
        Utility.PanelTitleAnimation(m_readyPanel, readyPanelPosY, true);
        GlobalData.windowType = WindowType.MultiplayerReadyPanel;

        // The score texts are refreshed on every show, since score data may have changed while the
        // panel was hidden.
        SetListItemInfo(GSubMode);

        isWaitMatchSuccess = false;
        // Opening the panel always clears the waiting state and unlocks the hangar button. A later
        // SetTeamInfo may lock the button again for a ready member.
        m_readyBtn.interactable = true;

        CheckPlayerInfoChange();

        // These four handlers are added on each Show and removed in Hide. Keeping the two lists in
        // step stops handlers from firing twice or after the panel hides.
        Singleton<PlayerManager>.Instance.onTeamChat.AddListener(NtfSendMessage);
        Singleton<PlayerManager>.Instance.onTeamInfoChanged.AddListener(DeleteMember);
        Singleton<PlayerManager>.Instance.onTeamMatch.AddListener(AckTeamMatch);
        Singleton<PlayerManager>.Instance.onMatchError.AddListener(AckQuitMatch);

        SetScoreRulesDayText();

        PlayRankTween();
    }

    void CheckPlayerInfoChange()
    {
        // No cached entry means the local player has not appeared in any team list yet, so there
        // is nothing to compare.
        if (playerBattleInfo == null)
        {
            return;
        }

        // If the avatar, name, aircraft or paint changed since the team data was received, for
        // example after a hangar visit, the server is told to refresh this player's battle info.
        // Only the team id is sent.
        if (Singleton<PlayerManager>.Instance.PlayerInfo.avatar != playerBattleInfo.avatar ||
        Singleton<PlayerManager>.Instance.PlayerInfo.name != playerBattleInfo.name ||
        Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id != playerBattleInfo.aircraft_info.aircraft_id ||
        Singleton<PlayerManager>.Instance.PlayerInfo.paint_id != playerBattleInfo.aircraft_info.paint)
        {
            NtfChangeBattleInfo changebattle = new NtfChangeBattleInfo();
            changebattle.teamID = teamID;

            Singleton<PlayerManager>.Instance.RequestMessage<NtfChangeBattleInfo>(changebattle);
        }
    }

    public override void Hide()
    {
        base.Hide();
        // The panel is moved back to -34, the same off-position Create uses, and all listeners and
        // looping tweens started by Show and matching are stopped.
        Utility.PanelTitleAnimation(m_readyPanel, -34f, false);
        Singleton<PlayerManager>.Instance.onTeamChat.RemoveListener(NtfSendMessage);
        Singleton<PlayerManager>.Instance.onTeamInfoChanged.RemoveListener(DeleteMember);
        Singleton<PlayerManager>.Instance.onTeamMatch.RemoveListener(AckTeamMatch);
        Singleton<PlayerManager>.Instance.onMatchError.RemoveListener(AckQuitMatch);
        matchTween.Kill(false);
        matchTextTween.Kill(false);
        m_ruleTitle.DOKill(false);
        KillRankTween();
    }

    public override void UpdateChild()
    {
        base.UpdateChild();

        // The B key toggles a child named DebugPanel.
        if (Input.GetKeyDown(KeyCode.B))
        {
            GameObject debugPanel = transform.Find("DebugPanel").gameObject;
            debugPanel.SetActive(!debugPanel.activeSelf);
        }

        if (isWaitMatchSuccess)
        {
            // During matching, the owner's cancel button appears after delayTime seconds, 10 by
            // default. The timer only advances while the panel is active and the button is still
            // hidden, and it resets once the button shows.
            if (isAutoMatch && transform.gameObject.activeSelf && !m_matchBtn.gameObject.activeSelf)
            {
                showMatchBtnTimer += Time.smoothDeltaTime;
                if (showMatchBtnTimer > delayTime)
                {
                    m_matchBtn.gameObject.SetActive(true);
                    showMatchBtnTimer = 0f;
                }
            }

            // Elapsed wait is summed from smoothDeltaTime, and it restarts from zero only when
            // AckQuitMatch runs.
            waitMatchTimer += Time.smoothDeltaTime;
            m_waitTimeText.text = Utility.GetTimeStr(waitMatchTimer, true, true);
        }

        if (isRuleTitleAnimReady)
        {
            PlayRuleTitleAnim();
        }

        // The tip changes every 5 seconds of deltaTime. Example: when the sum reaches 5.01 a new
        // random tip shows and the timer resets to zero, so leftover time is dropped. This runs
        // whether or not matching is in progress.
        tipTimer += Time.deltaTime;
        if (tipTimer - 5f >= 0f)
        {
            ShowRandomTip();
            tipTimer = 0f;
        }
    }

}

/*
 * Shows a ranking panel that lists players in a global or a friend ranking for either a season or
 * a weekly cycle, reusing a pool of row objects. Create looks up the UI parts and wires the
 * toggles and buttons. Show requests the friend list, subscribes to PlayerManager events and turns
 * the last chosen cycle and type toggles back on, and those toggle handlers redraw the list.
 * Global rows come from PlayerManager.TopRank and are also redrawn when onTopRank fires; friend
 * rows come from the friend list reply, with the player added and the list sorted. Both paths fill
 * rows through SetRankItem and record selfRank and selfScore, which AdjustBar reads to scroll
 * toward the player's row.
 */
using System.Collections.Generic;
using Google.Protobuf.Collections;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

/// <summary>
/// Panel controller whose list contents depend on two independent choices: the score cycle (Season
/// or Week toggle) and the rank type (Rank toggle for Global, Personal toggle for Friend).
/// </summary>
public class RankPanel : UIControllerBase
{

    private Transform m_rootTrans;
    private Toggle m_PersonalToggle;
    private Toggle m_WeekToggle;
    private Toggle m_SeasonToggle;
    private Toggle m_RankToggle;
    /// <summary>
    /// Last cycle toggle turned on (Season or Week); Show turns it back on, defaulting to Season.
    /// </summary>
    private Toggle m_lastClickToggle;
    /// <summary>
    /// Last type toggle turned on (Rank or Personal); Show turns it back on, defaulting to Rank.
    /// </summary>
    private Toggle m_lastTypeToggle;
    
    private Transform m_rankListCon;
    private ScrollRect m_scrollRect;
    private Scrollbar m_Scrollbar;
    private Text m_rankText;
    private Transform m_titleTransform;
    private GameObject m_RankItemPrefab;
    private Transform m_BtnReturnTransform;
    private Transform m_BtnLocateTransform;
    
    /// <summary>
    /// Row that stands for the local player in the global view: either their row inside the top
    /// list or an extra row appended after it.
    /// </summary>
    private GameObject myClk;
    /// <summary>
    /// Set by a row's click handler just before ShowMsgPopup, which reads it to place the popup.
    /// </summary>
    private GameObject clkItem;
    /// <summary>
    /// Player shown by the clicked row, set together with clkItem and read by ShowMsgPopup.
    /// </summary>
    private PlayerInfo clkPlayerInfo;
    /// <summary>
    /// Row pool. Rows beyond the current list length are deactivated, never destroyed, and are
    /// reused by later refreshes.
    /// </summary>
    private List<GameObject> rankClkItemList = new List<GameObject>();
    /// <summary>
    /// Holds the number of entries in the last list drawn, not a score; AdjustBar uses it as the
    /// row count.
    /// </summary>
    private int selfScore;
    /// <summary>
    /// One-based position in the friend view; in the global view it comes from GetRankNum, and -1
    /// means not ranked.
    /// </summary>
    private int selfRank;
    /// <summary>
    /// Top-three medal sprites: index 0 is first place through index 2 for third.
    /// </summary>
    private List<Sprite> sprites = new List<Sprite>();
    /// <summary>
    /// Friend list exactly as received, without the player, used only to tell whether a clicked
    /// player is a friend.
    /// </summary>
    private RepeatedField<FriendData> taskFriendList = new RepeatedField<FriendData>();
    /// <summary>
    /// Copy of the friend list plus the player, sorted by weekly score.
    /// </summary>
    private RepeatedField<FriendData> weekFriendList = new RepeatedField<FriendData>();
    /// <summary>
    /// Copy of the friend list plus the player, sorted by season score.
    /// </summary>
    private RepeatedField<FriendData> seasonFriendList = new RepeatedField<FriendData>();
    /// <summary>
    /// Popup options for a player who is not a friend.
    /// </summary>
    private List<UserEventPopupType> addFriendTypes = new List<UserEventPopupType>();
    /// <summary>
    /// Popup options for a player who is already a friend.
    /// </summary>
    private List<UserEventPopupType> friendTypes = new List<UserEventPopupType>();
    /// <summary>
    /// Popup options for the local player's own row.
    /// </summary>
    private List<UserEventPopupType> addSeasonFriendTypes = new List<UserEventPopupType>();
    private enum RankType
    { 
        Global,
        Friend,
    }
    /// <summary>
    /// Starts as Global, the enum's first member, until a type toggle handler changes it.
    /// </summary>
    private RankType m_RankType;

    /// <summary>
    /// Current cycle, set by the Season and Week handlers; RefreshRankList and OnTopRank both read
    /// it.
    /// </summary>
    private ScoreCycle m_ScoreClass;

    /// <summary>
    /// Resting y position of the title, saved before it is moved off by -34 so Show can animate it
    /// back.
    /// </summary>
    private float m_y;
    
    public override void Create()
    {
        AspectRatioFitter rect = transform.Find("Bg").GetComponent<AspectRatioFitter>();
        rect.enabled = true;
        base.Create();
        m_rootTrans = transform.Find("Rank");
        m_titleTransform = transform.Find("Title");
        m_SeasonToggle = m_rootTrans.Find("Season").GetComponent<Toggle>();
        m_WeekToggle = m_rootTrans.Find("Week").GetComponent<Toggle>();
        m_RankToggle = m_rootTrans.Find("Rank").GetComponent<Toggle>();
        m_PersonalToggle = m_rootTrans.Find("Personal").GetComponent<Toggle>();
        m_scrollRect = transform.Find("RankList").GetComponent<ScrollRect>();
        m_rankListCon = transform.Find("RankList/Viewport/Content");
        m_Scrollbar = transform.Find("Scrollbar").GetComponent<Scrollbar>();
        // The row prefab is loaded once here and instantiated each time the pool must grow.
        m_RankItemPrefab = AssetManager.Load("uiprefab/rankpanelitem") as GameObject;
        // Loads rank_1 to rank_3, so sprites[rank] in SetRankItem works for zero-based ranks 0 to
        // 2.
        for (int i = 0; i < 3; i++)
        {
            sprites.Add(AtlasManager.LoadSprite("rank_" + (i + 1)));
        }
        m_rankText = transform.Find("Tip/Text").GetComponent<Text>();
        m_BtnReturnTransform = transform.Find("top/BtnReturn");
        m_BtnLocateTransform = transform.Find("SeasonCountDown");

        // The three option lists are built once; ShowMsgPopup picks one per click.
        addFriendTypes.Add(UserEventPopupType.AddFriend);
        addFriendTypes.Add(UserEventPopupType.ShowPlayerInfo);
        friendTypes.Add(UserEventPopupType.DeleteFriend);
        friendTypes.Add(UserEventPopupType.ShowPlayerInfo);
        addSeasonFriendTypes.Add(UserEventPopupType.ShowPlayerInfo);

        AddListener();

        // Only rows already in the pool are touched here.
        foreach (var item in rankClkItemList)
        {
            item.transform.Find("OtherIco").gameObject.SetActive(false);
        }

        // The y position must be read before PanelTitleAnimation moves the title, or Show would
        // animate it to the moved position.
        m_y = m_titleTransform.position.y;
        Utility.PanelTitleAnimation(m_titleTransform, -34);
    }

    void AddListener()
    {
        m_SeasonToggle.onValueChanged.AddListener(OnSeasonToggleValueChanged);
        m_WeekToggle.onValueChanged.AddListener(OnWeekToggleValueChanged);
        m_RankToggle.onValueChanged.AddListener(OnRankToggleValueChanged);
        m_PersonalToggle.onValueChanged.AddListener(OnPersonalToggleValueChanged);
        m_BtnReturnTransform.GetComponent<Button>().onClick.AddListener(OnBtnReturnClicked);
        m_BtnLocateTransform.GetComponent<Button>().onClick.AddListener(AdjustBar);
    }

    public override void Show()
    {
        base.Show();
        Utility.PanelTitleAnimation(m_titleTransform,m_y,true);
        // The friend list is fetched again on every Show, and the reply lands in OnAckFriendList.
        ShowTopRankReq();
        // Brings back the own-row marker on the row that was last recorded as the player's.
        if (myClk != null && !myClk.transform.Find("OtherIco").gameObject.activeSelf)
        {
            myClk.transform.Find("OtherIco").gameObject.SetActive(true);
        }
        // Listeners are added on each Show and removed in Hide, so Show and Hide must alternate or
        // handlers would be registered twice.
        Singleton<PlayerManager>.Instance.onTopRank.AddListener(OnTopRank);
        Singleton<PlayerManager>.Instance.onFriendNews.AddListener(OnRankNews);
        // On the first Show nothing has been chosen yet, so the panel opens on Season and Global.
        if (m_lastClickToggle == null)
        {
            m_lastClickToggle = m_SeasonToggle;
        }
        if (m_lastTypeToggle == null)
        {
            m_lastTypeToggle = m_RankToggle;
        }
        // Setting isOn raises onValueChanged only if the toggle was off; that handler stores the
        // choice and redraws the list.
        m_lastClickToggle.isOn = true;
        m_lastTypeToggle.isOn = true;
        m_scrollRect.enabled = false;
        m_scrollRect.enabled = true;
    }
    
    public override void Hide()
    {
        base.Hide();
        // Moves the title off by the same -34 as Create, so the next Show can animate it back to
        // m_y.
        Utility.PanelTitleAnimation(m_titleTransform, -34);
        Singleton<PlayerManager>.Instance.onTopRank.RemoveListener(OnTopRank);
        Singleton<PlayerManager>.Instance.onFriendNews.RemoveListener(OnRankNews);
    }

    /// <summary>
    /// Bubble sort, descending. Each outer pass carries the highest remaining score down to index
    /// i, and ties are never swapped, so equal scores keep their arrival order. Example with season
    /// scores [5,9,7]: pass 0 gives [9,5,7], pass 1 swaps 7 and 5 to give [9,7,5].
    /// </summary>
    void SortFriendLists()
    {
        for (int i = 0; i < seasonFriendList.Count; i++)
        {
            for (int j = seasonFriendList.Count - 1; j > i; j--)
            {
                if (seasonFriendList[j].scoreDataOfSeason.score > seasonFriendList[j - 1].scoreDataOfSeason.score)
                {
                    FriendData temp = seasonFriendList[j];
                    seasonFriendList[j] = seasonFriendList[j - 1];
                    seasonFriendList[j - 1] = temp;
                }
            }
        }
        for (int i = 0; i < weekFriendList.Count; i++)
        {
            for (int j = weekFriendList.Count - 1; j > i; j--)
            {
                if (weekFriendList[j].scoreDataOfWeek.score > weekFriendList[j - 1].scoreDataOfWeek.score)
                {
                    FriendData temp = weekFriendList[j];
                    weekFriendList[j] = weekFriendList[j - 1];
                    weekFriendList[j - 1] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Only accepting or deleting a friend re-requests the friend list. Any other news is ignored.
    /// </summary>
    void OnRankNews(NtfFriendNews ntf)
    {
        if (ntf.news == FriendNews.Operation)
        {
            FriendOperation operation = ntf.friend_operation;
            if (operation == FriendOperation.Accept || operation == FriendOperation.Delete)
            {
                ShowTopRankReq();
            }
        }
    }

    /// <summary>
    /// Redraws the list for the chosen type and cycle. The global path supports only the Normal sub
    /// mode; the friend path draws nothing for any cycle other than Season or Weekly.
    /// </summary>
    void RefreshRankList(GameSubMode mode, ScoreCycle cycle, RankType type)
    {
        if (type == RankType.Global)
        {
            RepeatedField<TopRankInfo> list = new RepeatedField<TopRankInfo>();
            if (mode == GameSubMode.Normal)
            {
                // Asks PlayerManager to update the cache, then draws whatever TopRank holds now;
                // OnTopRank redraws when onTopRank fires.
                Singleton<PlayerManager>.Instance.UpdateTopRank(GameSubMode.Normal, cycle);
                if (Singleton<PlayerManager>.Instance.TopRank.ContainsKey(GameSubMode.Normal))
                {
                    list = Singleton<PlayerManager>.Instance.TopRank[GameSubMode.Normal];
                    _RefreshRankTopList(list, GameSubMode.Normal, cycle);
                }
            }
            else
            {
                Debug.LogError("Unsupported game sub mode for top rank");
            }
            // With no cached entry the list stays the new empty field, so selfScore becomes 0.
            selfScore = list.Count;
        }
        else if (type == RankType.Friend)
        {
            if (cycle == ScoreCycle.Season)
            {
                _RefreshRankList(seasonFriendList, cycle);
            }
            else if (cycle == ScoreCycle.Weekly)
            {
                _RefreshRankList(weekFriendList, cycle);
            }
            // Both friend lists are filled from the same reply plus the player, so the season
            // count equals the weekly count.
            selfScore = seasonFriendList.Count;
        }
    }

    /// <summary>
    /// Draws friend rows: hides surplus pool rows, grows the pool to the list length, then fills
    /// each row and handles the player's row.
    /// </summary>
    void _RefreshRankList(RepeatedField<FriendData> list, ScoreCycle cycle)
    {
        for (int i = list.Count; i < rankClkItemList.Count; i++)
        {
            rankClkItemList[i].SetActive(false);
        }
        while (rankClkItemList.Count < list.Count)
        {
            GameObject item = GameObject.Instantiate(m_RankItemPrefab);
            item.transform.SetParent(m_rankListCon, false);
            rankClkItemList.Add(item);
        }
        
        for (int i = 0; i < list.Count; i++)
        {
            // Copy of i captured by the click lambda. A for loop variable is shared across
            // iterations, so capturing i would make every handler see its final value.
            int index = i;  
            rankClkItemList[index].SetActive(true);

            // OtherIco marks the player's row. It is cleared first because the row may have shown
            // someone else before.
            Transform selfTransform = rankClkItemList[index].transform.Find("OtherIco");
            selfTransform.gameObject.SetActive(false);
            Text OthernumTest = rankClkItemList[index].transform.Find("Mask/Text").GetComponent<Text>();
            PlayerInfo info = list[index].info;
            rankClkItemList[index].GetComponent<Button>().enabled = true;
            // Rows are reused, so old handlers must be removed or each click would run every
            // earlier handler too.
            rankClkItemList[index].GetComponent<Button>().onClick.RemoveAllListeners();
            rankClkItemList[index].GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    clkItem = rankClkItemList[index];
                    clkPlayerInfo = list[index].info;
                    ShowMsgPopup();
                    GameMain.PlaySound(GlobalVar.AudioId.Inside);
                }
            );
            
            // The player's own row gets the marker and its Button is disabled, so it cannot open
            // the popup.
            if (info.id == Singleton<PlayerManager>.Instance.PlayerID)
            {
                    selfTransform.gameObject.SetActive(true);
                    rankClkItemList[index].GetComponent<Button>().enabled = false;
            }

            string name = info.name;
            int level = info.level;
            string icoSpritePath;

            // A paint, when set, supplies the icon; otherwise the aircraft config for vehicle_id
            // does.
            if (string.IsNullOrEmpty(info.paint_id))
            {
                icoSpritePath = ConfigManager.GetAircraftConfig(info.vehicle_id).Icon;
            }
            else
            {
                PaintConfig paintConfig = ConfigManager.GetPaintConfig(info.paint_id);
                icoSpritePath = paintConfig.Icon;
            }
            string avatarSpritePath = info.avatar;
            int score = 0;
            if (cycle == ScoreCycle.Weekly)
            {
                score = list[index].scoreDataOfWeek.score;
                int rating = list[index].scoreDataOfWeek.rating;
                // When GetPercent(rating) is 100 the text's parent is hidden; any other value
                // shows it and colors it through SetTOPTextColor.
                if (Utility.GetPercent(rating) == 100)
                {
                    OthernumTest.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    OthernumTest.transform.parent.gameObject.SetActive(true);
                    Utility.SetTOPTextColor(OthernumTest, Utility.GetPercent(rating), Utility.GetRankString(rating));
                }
            }
            else if (cycle == ScoreCycle.Season)
            {
                score = list[index].scoreDataOfSeason.score;
                int rating = list[index].scoreDataOfSeason.rating;
                if (Utility.GetPercent(rating) == 100)
                {
                    OthernumTest.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    OthernumTest.transform.parent.gameObject.SetActive(true);
                    Utility.SetTOPTextColor(OthernumTest, Utility.GetPercent(rating), Utility.GetRankString(rating));
                }
            }
            // Zero-based row index. selfRank stores it plus one, and SetRankItem adds one itself
            // when it prints ranks from 3 up.
            int rank = index;
            if (info.id == Singleton<PlayerManager>.Instance.PlayerID)
            {
                selfRank = rank + 1;
                // Tip text built from format string 4, with the one-based rank and the score both
                // colored yellow.
                m_rankText.text = string.Format(StringManager.GetString(4),
                    Utility.ColorText(Palette.Yellow_Common, selfRank.ToString()),
                    Utility.ColorText(Palette.Yellow_Common, score.ToString()));
            }
            SetRankItem(rankClkItemList[index], name, level, icoSpritePath, avatarSpritePath, score, rank);
        }
    }

    /// <summary>
    /// Draws global rows from the top list, then shows the player's rank and score in the tip text,
    /// adding an extra row for the player when they are not in the list.
    /// </summary>
    void _RefreshRankTopList(RepeatedField<TopRankInfo> list, GameSubMode mode, ScoreCycle mod)
    {
        bool isSelf = false;
        string name = string.Empty;
        int level = 0;
        string icoSpritePath = string.Empty;
        string avatarSpritePath = string.Empty;
        int score = 0;
        int rank = 0;
        // The pool is grown first and surplus rows are hidden after, so every index below
        // list.Count exists before the loop.
        while (rankClkItemList.Count < list.Count)
        {
            GameObject item = GameObject.Instantiate(m_RankItemPrefab);
            item.transform.SetParent(m_rankListCon, false);
            rankClkItemList.Add(item);
        }


        for (int i = list.Count; i < rankClkItemList.Count; i++)
        {
            rankClkItemList[i].SetActive(false);
        }

        // An empty list clears the tip and adds no self row; myClk keeps whatever it held before.
        if (list.Count == 0)
        {
            m_rankText.text = string.Empty;
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            int index = i;
            rankClkItemList[index].SetActive(true);
            // Both markers are cleared because pooled rows may carry either from an earlier fill.
            rankClkItemList[index].transform.Find("OtherIco").gameObject.SetActive(false);
            rankClkItemList[index].transform.Find("SelfIco").gameObject.SetActive(false);
            PlayerInfo info = list[index].player_info;
            rankClkItemList[index].GetComponent<Button>().enabled = true;
            rankClkItemList[index].GetComponent<Button>().onClick.RemoveAllListeners();
            // isSelf stays true for the rest of the call, which prevents the extra self row after
            // the loop.
            if (info.id == Singleton<PlayerManager>.Instance.PlayerID)
            {
                isSelf = true;
                myClk = rankClkItemList[index];
                myClk.transform.Find("OtherIco").gameObject.SetActive(true);
            }
            rankClkItemList[index].GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    clkItem = rankClkItemList[index];
                    clkPlayerInfo = list[index].player_info;
                    ShowMsgPopup();
                    GameMain.PlaySound(GlobalVar.AudioId.Inside);
                }
            );
            
            // These variables are reused after the loop for the self row, so they hold the last
            // row's values until reassigned.
            name = info.name;
            level = info.level;
            if (string.IsNullOrEmpty(info.paint_id))
            {
                icoSpritePath = ConfigManager.GetAircraftConfig(info.vehicle_id).Icon;
            }
            else
            {
                PaintConfig paintConfig = ConfigManager.GetPaintConfig(info.paint_id);
                icoSpritePath = paintConfig.Icon;
            }
            avatarSpritePath = info.avatar;
            score = list[index].score;
            rank = index;
            SetRankItem(rankClkItemList[index], name, level, icoSpritePath, avatarSpritePath, score, rank);
        }

        // The self row and the tip text use the local player's own data, not any list entry.
        name = Singleton<PlayerManager>.Instance.PlayerInfo.name;
        level = Singleton<PlayerManager>.Instance.PlayerInfo.level;
        if (string.IsNullOrEmpty(Singleton<PlayerManager>.Instance.PlayerInfo.paint_id))
        {
            icoSpritePath = ConfigManager.GetAircraftConfig(Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id)
                .Icon;
        }
        else
        {
            PaintConfig paintConfig = ConfigManager.GetPaintConfig(Singleton<PlayerManager>.Instance.PlayerInfo.paint_id);
            icoSpritePath = paintConfig.Icon;
        }

        avatarSpritePath = Singleton<PlayerManager>.Instance.PlayerInfo.avatar;

        // Uses total scores unless the cycle is Weekly. When several entries match the mode the
        // last one wins; when none match, score keeps the last list row's score from the loop.
        RepeatedField<ScoreData> list2 = Singleton<PlayerManager>.Instance.TotalScoreDataList;
        if (mod == ScoreCycle.Weekly)
        {
            list2 = Singleton<PlayerManager>.Instance.WeekScoreDataList;
        }
        for (int i = 0; i < list2.Count; i++)
        {
            if (list2[i].sub_mode == mode)
            {
                score = list2[i].score;
            }
        }

        // GetRankNum result used as is; -1 shows string 308 in the tip text instead of a number.
        rank = Singleton<PlayerManager>.Instance.GetRankNum(list);
        selfRank = rank;
        if (rank == -1)
        {
            m_rankText.text = string.Format(StringManager.GetString(4),
                Utility.ColorText(Palette.Yellow_Common, StringManager.GetString(308)),
                Utility.ColorText(Palette.Yellow_Common, score.ToString()));
        }
        else
        {
            m_rankText.text = string.Format(StringManager.GetString(4),
                Utility.ColorText(Palette.Yellow_Common, rank.ToString()),
                Utility.ColorText(Palette.Yellow_Common, score.ToString()));
        }

        // When the player is not in the list, the row right after it (index list.Count) is reused
        // if the pool has one; otherwise a new row is instantiated and added.
        if (!isSelf)
        {
            if (rankClkItemList.Count > list.Count)
            {
                myClk = rankClkItemList[list.Count];
                rankClkItemList[list.Count].gameObject.SetActive(true);
            }
            else
            {
                myClk = GameObject.Instantiate(m_RankItemPrefab);
                rankClkItemList.Add(myClk);
            }
            
            myClk.transform.Find("OtherIco").gameObject.SetActive(true);
            // Own row is not clickable, the same as in the friend view.
            myClk.GetComponent<Button>().enabled = false;
            // Needed for a newly instantiated row; a reused row already has this parent.
            myClk.transform.SetParent(m_rankListCon,false);
            // Passes the GetRankNum value; with -1, SetRankItem shows text 9018 instead of a
            // number.
            SetRankItem(myClk, name, level, icoSpritePath, avatarSpritePath, score, rank);
        }
    }

    /// <summary>
    /// Writes one row. rank -1 shows text 9018; rank 3 or more shows rank+1 (rank 5 prints "6");
    /// ranks 0 to 2 hide the number and show medal sprites[rank].
    /// </summary>
    void SetRankItem(GameObject item, string name, int level, string icoSpritePath, string avatarSpritePath, int score, int rank)
    {
        #region RankItemPrefab
        item.transform.Find("NameCon/Name").GetComponent<Text>().text = name;

        item.transform.Find("LevelCon/LevelText").GetComponent<Text>().text = level.ToString();

        //军衔图标
        if (icoSpritePath != null)
        {
            Sprite rankSprite = AtlasManager.LoadSprite(icoSpritePath);
            item.transform.Find("RankIco").GetComponent<Image>().overrideSprite = rankSprite;
        }

        // The avatar is always looked up and loaded. Only the rank icon is skipped when its path
        // is null.
        AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig(avatarSpritePath);

        //头像图标
        Sprite avatarSprite = AtlasManager.LoadSprite(avatarConfig.IcoPath);
        item.transform.Find("IcoCon/Mask/Ico").GetComponent<Image>().overrideSprite = avatarSprite;

        //barText
        item.transform.Find("Mask/Text").GetComponent<Text>().text = score.ToString();

        //排名
        if (rank == -1)
        {
            item.transform.Find("RankBG/Rank").gameObject.SetActive(true);
            item.transform.Find("Bg").gameObject.SetActive(false);
            item.transform.Find("RankBG/Rank").GetComponent<Text>().text = StringManager.GetString(9018);
        }
        else if (rank >= 3)
        {
            item.transform.Find("RankBG/Rank").gameObject.SetActive(true);
            item.transform.Find("Bg").gameObject.SetActive(false);
            item.transform.Find("RankBG/Rank").GetComponent<Text>().text = (rank+1).ToString();
        }
        else
        {
            item.transform.Find("RankBG/Rank").gameObject.SetActive(false);
            item.transform.Find("Bg").gameObject.SetActive(true);
            item.transform.Find("Bg").GetComponent<Image>().overrideSprite = sprites[rank];
        }
        #endregion
    }
    
    /// <summary>
    /// Redraws global rows for the mode that fired with the current cycle, whichever type toggle is
    /// on.
    /// </summary>
    void OnTopRank(GameSubMode mode)
    {
        // Row count kept for AdjustBar, as in RefreshRankList.
        selfScore = Singleton<PlayerManager>.Instance.TopRank[mode].Count;
        _RefreshRankTopList(Singleton<PlayerManager>.Instance.TopRank[mode], mode, m_ScoreClass);
    }
    
    /// <summary>
    /// Scrolls toward the player's row using the row count in selfScore. If the player is unranked
    /// or last, it goes to 0 only when (selfScore+1)*139 exceeds 646: 4 rows gives 695, so it
    /// moves, while 3 rows gives 556, so it stays. Example for a middle rank: with selfScore 20 and
    /// selfRank 10, PerValue is 1/15.35≈0.0651 and the value is 1-6*0.0651≈0.609.
    /// </summary>
    void AdjustBar()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
        int listHeight = selfScore * 139;
        if (selfRank == -1 || selfRank == selfScore)
        {
            if (listHeight + 139 > 646)
            {
                m_Scrollbar.value = 0f;
            }
        }
        else if (selfRank > 4)
        {
            float PerValue = 1f / (selfScore - 4.65f);
            m_Scrollbar.value = 1f - (selfRank - 4) * PerValue;
        }
        else
        {
            // Ranks 1 to 4 use 1f, the same value the toggle handlers set for a freshly drawn
            // list.
            m_Scrollbar.value = 1f;
        }
    }
    
    /// <summary>
    /// Opens the user popup next to the clicked row. It uses clkItem and clkPlayerInfo, so only row
    /// click handlers should call it.
    /// </summary>
    void ShowMsgPopup()
    {
        bool isFriend = false;
        // The popup UI must be shown before its controller is fetched for configuration.
        UIManager.ShowUI(UIInfo.UserEventPopup);
        UserEventPopup popup = UIManager
            .GetController(UIInfo.UserEventPopup).GetComponent<UserEventPopup>();
        // Popup placed at the clicked row's position, offset by (20,3,0).
        Vector3 popupPos = clkItem.transform.position + new Vector3(20f, 3f, 0f);
        // Friendship is decided by id against the received friend list; the player is not in that
        // list.
        foreach (var item in taskFriendList)
        {
            if (item.info.id == clkPlayerInfo.id)
            {
                isFriend = true;
                break;
            }
        }

        // Self gets only ShowPlayerInfo; a non-friend gets AddFriend and info; a friend gets
        // DeleteFriend and info.
        if (clkPlayerInfo.id == Singleton<PlayerManager>.Instance.PlayerID)
        {
            popup.GetData(addSeasonFriendTypes, clkPlayerInfo, popupPos, 0);
        }
        else if (!isFriend)
        {
            popup.GetData(addFriendTypes, clkPlayerInfo, popupPos, 0);
        }
        else
        {
            popup.GetData(friendTypes, clkPlayerInfo, popupPos, 0);
        }
    }
    
    void ShowTopRankReq()
    {
        // Always asks for the Season list type, the only type OnAckFriendList accepts; 5f is
        // passed with the request.
        ReqFriendList req = new ReqFriendList();
        req.list_type = FriendListType.Season;
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage
            <ReqFriendList, AckFriendList>(req, OnAckFriendList,5f);
    }
    
    #region 按钮处理规则
    /// <summary>
    /// Week cycle toggle. When turned on it resets the scrollbar, stores Weekly, enlarges its label
    /// to 60 at full alpha and redraws; when turned off its label shrinks to 42 at 0.3 alpha.
    /// </summary>
    void OnWeekToggleValueChanged(bool arg)
    {
        Text seasonText = m_WeekToggle.transform.Find("Text").GetComponent<Text>();
        if (arg)
        {
            m_Scrollbar.value = 1f;
            m_ScoreClass = ScoreCycle.Weekly;
            m_lastClickToggle = m_WeekToggle;
            Utility.SetFontSizeAnimAndColor(seasonText,
            60, 
            new Color(1, 1, 1, 1));
            RefreshRankList(GameSubMode.Normal, m_ScoreClass, m_RankType);
        }
        else
        {
            Utility.SetFontSizeAnimAndColor(seasonText, 
            42, 
            new Color(1, 1, 1, 0.3f));
        }
    }

    /// <summary>
    /// Rank toggle selects the Global type, with the same label sizes and alpha as the cycle
    /// toggles.
    /// </summary>
    void OnRankToggleValueChanged(bool arg)
    {
        Text weekText = m_RankToggle.transform.Find("Text").GetComponent<Text>();
        if (arg)
        {
            m_Scrollbar.value = 1f;
            m_RankType = RankType.Global;
            m_lastTypeToggle = m_RankToggle;
            Utility.SetFontSizeAnimAndColor(weekText, 
            60, 
            new Color(1, 1, 1, 1));
            RefreshRankList(GameSubMode.Normal, m_ScoreClass, m_RankType);
        }
        else
        {
            Utility.SetFontSizeAnimAndColor(weekText, 
            42, 
            new Color(1, 1, 1, 0.3f));
        }
    }



    void OnSeasonToggleValueChanged(bool arg)
    {
        Text weekText = m_SeasonToggle.transform.Find("Text").GetComponent<Text>();
        ConstConfig constConfig = ConfigManager.GetConstConfig();
        // The season label is rewritten on every change, on or off, with the current season number
        // from ConstConfig.
        weekText.text = string.Format(StringManager.GetString("RankSeasonTitle"),
            " " + constConfig.CurrentSeasonNo + " ");
        if (arg)
        {
            m_Scrollbar.value = 1f;
            m_lastClickToggle = m_SeasonToggle;
            m_ScoreClass = ScoreCycle.Season;
            Utility.SetFontSizeAnimAndColor(weekText, 
            60, 
            new Color(1, 1, 1, 1));
            RefreshRankList(GameSubMode.Normal, m_ScoreClass, m_RankType);
        }
        else
        {
            Utility.SetFontSizeAnimAndColor(weekText, 
            42, 
            new Color(1, 1, 1, 0.3f));
        }
    }

    /// <summary>
    /// Personal toggle selects the Friend type, which draws the sorted friend lists.
    /// </summary>
    void OnPersonalToggleValueChanged(bool arg)
    {
        Text weekText = m_PersonalToggle.transform.Find("Text").GetComponent<Text>();
        if (arg)
        {
            m_Scrollbar.value = 1f;
            m_RankType = RankType.Friend;
            m_lastTypeToggle = m_PersonalToggle;
            Utility.SetFontSizeAnimAndColor(weekText, 
            60, 
            new Color(1, 1, 1, 1));
            RefreshRankList(GameSubMode.Normal, m_ScoreClass, m_RankType);
        }
        else
        {
            Utility.SetFontSizeAnimAndColor(weekText, 
            42, 
            new Color(1, 1, 1, 0.3f));
        }
    }
    
    /// <summary>
    /// The return button only scrolls the list back to value 1 and plays a sound.
    /// </summary>
    void OnBtnReturnClicked()
    {
        m_Scrollbar.value = 1f;
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }
    
    #endregion

    void OnAckFriendList(AckFriendList a)
    {
        // Replies for other list types are ignored, so the friend lists change only on Season
        // replies.
        if (a.list_type != FriendListType.Season)
        {
            return;
        }
        // The raw list is kept without the player for the friend check; the two copies below get
        // the player added.
        taskFriendList = a.friend_list;
        weekFriendList.Clear();
        seasonFriendList.Clear();
        for (int i = 0; i < a.friend_list.Count; i++)
        {
            weekFriendList.Add(a.friend_list[i]);
            seasonFriendList.Add(a.friend_list[i]);
        }

        ScoreData seasonScore = new ScoreData();
        ScoreData weekScore = new ScoreData();
        RepeatedField<ScoreData> weekScores = Singleton<PlayerManager>.Instance.WeekScoreDataList;
        RepeatedField<ScoreData> totalScores = Singleton<PlayerManager>.Instance.TotalScoreDataList;
        // The last entry for the Normal sub mode wins in each loop.
        for (int i = 0; i < weekScores.Count; i++)
        {
            if (weekScores[i].sub_mode == GameSubMode.Normal)
            {
                weekScore = weekScores[i];
            }
        }
        for (int i = 0; i < totalScores.Count; i++)
        {
            if (totalScores[i].sub_mode == GameSubMode.Normal)
            {
                seasonScore = totalScores[i];
            }
        }

        // The player is appended to both lists so they are ranked among friends. If no Normal sub
        // mode score exists, empty score data is used.
        FriendData selfData = new FriendData();
        selfData.info = Singleton<PlayerManager>.Instance.PlayerInfo;
        selfData.scoreDataOfSeason = seasonScore;
        selfData.scoreDataOfWeek = weekScore;
        weekFriendList.Add(selfData);
        seasonFriendList.Add(selfData);
        // Sorting happens on arrival, and the friend view is redrawn when it is the one shown.
        SortFriendLists();
        // When the Global view is shown, the sorted lists wait until the Personal toggle is turned
        // on.
        if (m_RankType == RankType.Friend)
        {
            RefreshRankList(GameSubMode.Normal, m_ScoreClass, m_RankType);
        }
    }
}

/*
 * Drives the battle HUD's notification layer. Start loads two news-item prefabs and caches panels
 * found under the parent. OnEnable subscribes to the local aircraft, to each aircraft in the
 * battle room, to the keeper and to the room countdown, and those events become staggered news
 * lines, a combo banner, a centre hint, a track-alarm halo and the start and result banner. News
 * producers share one running delay, so ShowNewsDelayed releases entries an interval apart, and
 * PlayNewsTween fades them and shifts earlier ones. Start must run before any handler fires. When
 * the local aircraft ends its race, the result banner shows and this object deactivates, which
 * unsubscribes through OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Protocols;
using DG.Tweening;
using UnityEngineExt;

public class BattleWaring : MonoBehaviour
{
    /// <summary>
    /// Track entries are the only ones UpdateTrackNews rewrites in place after they are shown;
    /// Normal entries keep their text.
    /// </summary>
    private enum NewsType
    {
        Normal,
        Track,
    }

    /// <summary>
    /// Chooses the colours and animation ShowRoundInfo gives the centre banner: CountDown pops in
    /// once per tick, while Win and Lose slide through PlayResultAnim.
    /// </summary>
    private enum ResultType
    {
        Win,
        Lose,
        CountDown,
    }

    /// <summary>
    /// One news line. As a struct it is copied into listNews, and Contains or Remove there compare
    /// field by field, so the GameObject reference keeps two lines with equal text apart.
    /// </summary>
    private struct NewsInfo
    {
        public NewsType Type;
        public string StrNews;
        public GameObject GameObjectNews;
    }

    #region Private Members & Functions

    private GameObject mKillAirShow;
    private GameObject mDieAirShow;
    /// <summary>
    /// Entries whose show delay has run out, oldest first. ShowNewsDelayed caps the count at
    /// mMaxNewsCount and each entry's tween removes it when its fade ends.
    /// </summary>
    private List<NewsInfo> listNews = new List<NewsInfo>();
    /// <summary>
    /// Last lap count seen by ResetKillInfo, which only stores the new value when it changes.
    /// </summary>
    private int mLeftLap = 0;
    private Transform Trans_RoundInfo;

    /// <summary>
    /// Two stacked banner texts that always receive the same content: index 0 is the face, which
    /// can carry a gradient, and index 1 is a translucent shadow whose colour each result type
    /// sets.
    /// </summary>
    private Text[] mKillInfo = new Text[2]; //击杀
    private Text mCenterDieInfo;

    /// <summary>
    /// Distance MoveNewsUp subtracts from each visible entry's local y when a new entry appears.
    /// </summary>
    private float mNewsHeight;
    /// <summary>
    /// Largest number of entries kept in listNews; when one more arrives, the oldest is destroyed
    /// at once.
    /// </summary>
    private int mMaxNewsCount;
    /// <summary>
    /// Running delay shared by every news producer. Each producer adds mNewsInterval and waits for
    /// the value it found before adding, and Update counts it down to zero. With an interval of 0.5
    /// and three items in one frame, the waits are 0, 0.5 and 1.0.
    /// </summary>
    private float mNewsDelay;
    private float mNewsInterval;
    /// <summary>
    /// Lets only one track warning through per tracking episode; a forward of -1 clears it.
    /// </summary>
    private bool isTrackWarned = false;
    /// <summary>
    /// Lets the blanking notice show once per tracking episode; it is cleared together with
    /// isTrackWarned.
    /// </summary>
    private bool isBlankingShown = false;

    /// <summary>
    /// Created once in Start; each PlayCountDownAnim call appends its steps behind those already
    /// added.
    /// </summary>
    Sequence sequence_kill;
    /// <summary>
    /// Maps each configured skill id to its mini icon name. ShowEnemy and ShowKeeperDied look it up
    /// with the weapon icon string, and the indexer throws KeyNotFoundException for an id that was
    /// not configured.
    /// </summary>
    private Dictionary<string, string> dicSkillaMinIcon = new Dictionary<string, string>();

    /// <summary>
    /// Kills by the local player since its last death; it is set to 0 on every death of the local
    /// player.
    /// </summary>
    private int mKillStreak;
    /// <summary>
    /// Ids of units that have killed the local player, with no duplicates. Killing one of them
    /// shows the revenge combo and removes the id.
    /// </summary>
    private List<long> mKillInfoArry = new List<long>();

    /// <summary>
    /// Combo banner whose text ShowCombo sets.
    /// </summary>
    private Transform Trans_Escape;
    /// <summary>
    /// Clone of the combo banner that draws behind it; PlayComboAnim scales and fades it as an
    /// echo.
    /// </summary>
    private Transform _Trans_Escape;

    private bool isLeadLost;
    /// <summary>
    /// IdentID last seen at index 0 of m_aircrafts; -1 forces the first check to count as a change.
    /// </summary>
    private long mLeaderId;
    /// <summary>
    /// Seconds left before UpdateLeader runs again; Update counts it down and UpdateLeader sets it
    /// back to 5 after showing the lead tip.
    /// </summary>
    private float mLeaderCheckDelay;
    /// <summary>
    /// Keeps the final-distance tip to one showing for the life of this component, since only Start
    /// clears it.
    /// </summary>
    private bool isFinalTipShown;
    /// <summary>
    /// Pending fade of the centre hint; it is killed before a new one starts, so each countdown
    /// tick restarts the one-second hold.
    /// </summary>
    private Tween mCenterTween;

    /// <summary>
    /// Result panel holding the stats texts and fire images that PlayResultAnim animates.
    /// </summary>
    private Transform trackFireAnim;
    private Text Text_Kill;
    private Text Text_Death;
    private Text Text_Escape;
    private Text Text_Impact;
    /// <summary>
    /// Red halo driven by the track alarm; its alpha and active state mark whether it is visible.
    /// </summary>
    private Image imgTrackFireHaloAnim;

    /// <summary>
    /// Resolves every reference by child name. A missing child makes Find return null, and the
    /// GetComponent call that follows then throws, so later handlers never see half-set fields.
    /// </summary>
    void Start()
    {
        InitSkillIcons();
        sequence_kill = DOTween.Sequence();

        mKillAirShow = UnityEngineExt.AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "newsItem_killair");
        mDieAirShow = UnityEngineExt.AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "newsItem_dieair");

        Trans_RoundInfo = transform.parent.Find("Trans_RoundInfo");
        mCenterDieInfo = transform.parent.parent.Find("Text_Hint").GetComponent<Text>();
        for (int i = 0; i < mKillInfo.Length; i++)
        {
            mKillInfo[i] = Trans_RoundInfo.Find("Trans_KillInfo" + i).GetComponent<Text>();
        }

        Trans_Escape = transform.parent.Find("Trans_Escape");
        // The clone is made a first sibling so it draws behind the original, giving PlayComboAnim
        // a separate layer for the echo.
        _Trans_Escape = Instantiate(Trans_Escape);
        _Trans_Escape.SetParent(Trans_Escape.parent, false);
        _Trans_Escape.SetAsFirstSibling();

        trackFireAnim = transform.parent.Find("Trans_TrackFireAnim");
        Text_Kill = trackFireAnim.Find("Text_Kill").GetComponent<Text>();
        Text_Death = trackFireAnim.Find("Text_Death").GetComponent<Text>();
        Text_Escape = trackFireAnim.Find("Text_Escape").GetComponent<Text>();
        Text_Impact = trackFireAnim.Find("Text_Impact").GetComponent<Text>();
        // The stats texts start empty and only the Win banner fills them.
        Text_Kill.text = StringManager.Empty;
        Text_Death.text = StringManager.Empty;
        Text_Escape.text = StringManager.Empty;
        Text_Impact.text = StringManager.Empty;

        // The first leader check waits for the start phase to end, plus ten seconds; a
        // StartWaitTime of 3000 gives 13.
        mLeaderCheckDelay = GlobalVar.Const.StartWaitTime / 1000L + 10L;
        mLeaderId = -1L;
        // Starting as lost means the first time the local player is seen leading, the lead tip
        // shows.
        isLeadLost = true;
        ResetNewsItemText();
        isFinalTipShown = false;

        // The halo starts as transparent red and inactive; OnTrackAlarmListener activates it and
        // tweens its colour from there.
        imgTrackFireHaloAnim = transform.parent.Find("Img_TrackFireHaloAnim").GetComponent<Image>();
        Color colorHalo = Color.red;
        colorHalo.a = 0.0f;
        imgTrackFireHaloAnim.color = colorHalo;
        imgTrackFireHaloAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes into the loaded prefabs themselves, so every later Instantiate copies this text. Each
    /// loop pass overwrites the same die-prefab text, so after the loop it holds the last
    /// aircraft's name.
    /// </summary>
    private void ResetNewsItemText()
    {
        for (int i = 0; i < Singleton<BattleRoom>.Instance.m_aircrafts.Count; i++)
        {
            mDieAirShow.transform.Find("Trans_Desc").GetComponent<Text>().text = Singleton<BattleRoom>.Instance.m_aircrafts[i].Name;
        }
        mKillAirShow.transform.Find("Trans_Desc").GetComponent<Text>().text = string.Empty;
        mCenterDieInfo.text = string.Empty;
    }

    /// <summary>
    /// Subscribes only to the aircraft in m_aircrafts at this moment. OnDisable removes the same
    /// handlers, walking whatever the list holds at that point.
    /// </summary>
    void OnEnable()
    {
        Aircraft.Self.onGeneralEvent.AddListener(OnEventListener);
        Aircraft.Self.onTracked.AddListener(OnPlayerTrackEventTracked);
        Aircraft.Self.onTrackAlarm.AddListener(OnTrackAlarmListener);

        for (int n = 0; n < Singleton<BattleRoom>.Instance.m_aircrafts.Count; ++n)
        {
            Aircraft air = Singleton<BattleRoom>.Instance.m_aircrafts[n];
            air.onStateChanged.AddListener(OnAircraftStateChanged);
            air.onKilled.AddListener(dieAirWeaponShow);
        }
        // The as-cast yields null when the unit is missing or is not a Keeper, and Unity's bool
        // check on the next line then skips the subscription.
        Keeper keeper = Singleton<BattleRoom>.Instance.GetUnitByID(Singleton<BattleRoom>.Instance.KeeperId) as Keeper;
        if (keeper)
            keeper.onKilled.AddListener(onKeeperKilled);

        Singleton<BattleRoom>.Instance.onCountDown.AddListener(OnCountDown);

        // In FreeTrain the same countdown also drives the centre knockout timer through
        // onBattleStateChanged.
        if (GameInfo.subMode == GameSubMode.FreeTrain)
        {
            Singleton<BattleRoom>.Instance.onCountDown.AddListener(onBattleStateChanged);
        }
    }

    void OnDisable()
    {
        Aircraft.Self.onGeneralEvent.RemoveListener(OnEventListener);
        Aircraft.Self.onTracked.RemoveListener(OnPlayerTrackEventTracked);
        Aircraft.Self.onTrackAlarm.RemoveListener(OnTrackAlarmListener);

        for (int n = 0; n < Singleton<BattleRoom>.Instance.m_aircrafts.Count; ++n)
        {
            Aircraft air = Singleton<BattleRoom>.Instance.m_aircrafts[n];
            air.onKilled.RemoveListener(dieAirWeaponShow);
            air.onStateChanged.RemoveListener(OnAircraftStateChanged);
        }

        Keeper keeper = Singleton<BattleRoom>.Instance.GetUnitByID(Singleton<BattleRoom>.Instance.KeeperId) as Keeper;
        if (keeper)
            keeper.onKilled.RemoveListener(onKeeperKilled);

        Singleton<BattleRoom>.Instance.onCountDown.RemoveListener(OnCountDown);

        if (GameInfo.subMode == GameSubMode.FreeTrain)
        {
            Singleton<BattleRoom>.Instance.onCountDown.RemoveListener(onBattleStateChanged);
        }
    }

    /// <summary>
    /// Runs the leader check once its delay has run out, and decays the shared news delay.
    /// </summary>
    void Update()
    {
        if (mLeaderCheckDelay > 0f)
        {
            mLeaderCheckDelay -= Time.smoothDeltaTime;
        }
        else
        {
            UpdateLeader();
        }

        if (mNewsDelay > 0f)
        {
            mNewsDelay -= Time.smoothDeltaTime;
        }
        else
        {
            // Clamping at zero means that after a quiet spell the next news item shows at once,
            // instead of the negative time being carried over.
            mNewsDelay = 0f;
        }

        ResetKillInfo();

        // Within the last 1000 distance units of the round, one final-stretch tip shows. The
        // returns only end Update, since this is its last step.
        if (Aircraft.Self.Distance > SingletonTemplate<MySceneManager>.Instance.roundDistance - 1000)
        {
            if (isFinalTipShown)
                return;

            // Guide and TutorialG never get the tip; because the flag stays false, this check
            // repeats every frame.
            if (GameInfo.subMode == GameSubMode.Guide || GameInfo.subMode == GameSubMode.TutorialG)
                return;

            ShowNews(Utility.ColorText(Palette.White, StringManager.GetString("10342")), NewsType.Normal);
            isFinalTipShown = true;
        }
    }
    #endregion

    #region Kill & Impact
    void ResetKillInfo()
    {
        if (mLeftLap == Aircraft.Self.LapCount)
        {
            return;
        }
        mLeftLap = Aircraft.Self.LapCount;
    }

    /// <summary>
    /// Treats entry 0 of m_aircrafts as the leader, so the list must hold at least one aircraft.
    /// When the leader changes to someone else, the lead is marked lost. When it changes back to
    /// the local player while lost, the tip shows and further checks pause for five seconds.
    /// </summary>
    void UpdateLeader()
    {
        if (GameInfo.subMode == GameSubMode.TutorialG)
            return;

        if (GameInfo.StrafeMode)
            return;

        if (mLeaderId == Singleton<BattleRoom>.Instance.m_aircrafts[0].IdentID)
            return;

        mLeaderId = Singleton<BattleRoom>.Instance.m_aircrafts[0].IdentID;
        if (mLeaderId != Singleton<PlayerManager>.Instance.PlayerID)
        {
            isLeadLost = true;
            return;
        }

        if (!isLeadLost)
            return;

        mLeaderCheckDelay = 5f;
        isLeadLost = false;
        ShowNews(Utility.ColorText(Palette.White, StringManager.GetString("BattleTip_TakeLead")), NewsType.Normal);
    }

    /// <summary>
    /// Scans the room for the finishing aircraft and posts a finish line, built by ShowMyKill, only
    /// for the top three places.
    /// </summary>
    void ShowFinishRank(Aircraft finisher)
    {
        for (int i = 0; i < Singleton<BattleRoom>.Instance.m_aircrafts.Count; ++i)
        {
            Aircraft member = Singleton<BattleRoom>.Instance.m_aircrafts[i];
            if (member != finisher)
                continue;

            // Rank is zero-based here: Rank 2 gives 3 and is shown, while Rank 3 gives 4 and is
            // skipped.
            if (member.Rank + 1 > 3)
                continue;

            // In team mode, teammates of the local player get the light blue name colour; everyone
            // else gets the red one.
            if (GameInfo.teamType == TeamType.Team && member.TeamID == Aircraft.Self.TeamID)
            {
                ShowMyKill(Utility.ColorText(Palette.Lightblue_Battle, finisher.name) + Utility.ColorText(Palette.White, StringManager.GetString("10341")), member);
            }
            else
            {
                ShowMyKill(Utility.ColorText(Palette.lightRad_Battle, finisher.name) + Utility.ColorText(Palette.White, StringManager.GetString("10341")), member);
            }
        }
    }

    /// <summary>
    /// Posts a knockout line for another aircraft, but not when its Rank is 0 or 1.
    /// </summary>
    void ShowKnockout(Aircraft air)
    {
        if (air == Aircraft.Self)
            return;

        if (air.Rank > 1)
        {
            ShowNews(Utility.ColorText(Palette.lightRad_Battle, air.name) + Utility.ColorText(Palette.White, StringManager.GetString("BattleTip_Knockout")), NewsType.Normal);
        }
    }

    /// <summary>
    /// For other aircraft this only posts finish or knockout news. For the local aircraft it shows
    /// the result banner and closes the panel.
    /// </summary>
    void OnAircraftStateChanged(Aircraft air, BattleState oldstate, BattleState state)
    {
        if (air != Aircraft.Self)
        {
            if (state == BattleState.Finish)
            {
                if (GameInfo.subMode != GameSubMode.StuntRace && GameInfo.subMode != GameSubMode.FreeTrain)
                    ShowFinishRank(air);
            }
            else if (state == BattleState.Knockout)
            {
                if (GameInfo.subMode == GameSubMode.FreeTrain)
                    ShowKnockout(air);
            }
            return;
        }

        if (state == BattleState.Finish)
        {
            // These modes have no placing to report, so they show a generic win text.
            if (GameInfo.subMode == GameSubMode.FreeTrain || GameInfo.subMode == GameSubMode.StickyRace || GameInfo.subMode == GameSubMode.TutorialG)
            {
                ShowRoundInfo(ResultType.Win, StringManager.GetString("BattleResult_Win"));
            }
            else
            {
                // Picks a rank-specific string by key: Rank 0 builds "BattleResult_Rank1".
                ShowRoundInfo(ResultType.Win, StringManager.GetString("BattleResult_Rank" + (Aircraft.Self.Rank + 1).ToString()));
            }

            // Removing the countdown handler here stops later ticks from overwriting the result
            // banner or the centre hint.
            Singleton<BattleRoom>.Instance.onCountDown.RemoveListener(OnCountDown);
            Debug.Log("BattleWaring: finish");
            FadeOutPanel();
            // Deactivating this object fires OnDisable, which removes the remaining handlers and
            // stops this component's coroutines.
            HideBattleWaring();
        }
        else if (state == BattleState.NotFinish || state == BattleState.Knockout)
        {
            if (GameInfo.subMode == GameSubMode.FreeTrain)
            {
                ShowRoundInfo(ResultType.Lose, StringManager.GetString("BattleResult_Knockout"));
                Debug.Log("BattleWaring: knockout");
            }
            else if (GameInfo.subMode == GameSubMode.StickyRace)
            {
                ShowRoundInfo(ResultType.Lose, StringManager.GetString("BattleResult_LoseSticky"));
                Debug.Log("BattleWaring: sticky race over");
            }
            else
            {
                ShowRoundInfo(ResultType.Lose, StringManager.GetString("BattleResult_Lose"));
                Debug.Log("BattleWaring: not finish");
            }

            FadeOutPanel();
            HideBattleWaring();
        }
    }

    // The fade is a delayed tween, not a coroutine, so deactivating this object does not stop it.
    void FadeOutPanel()
    {
        // The fade fills the last half second of the finish animation: with FinishAnimationSeconds
        // at 3 it waits 2.5 s and then fades over 0.5 s. SetUpdate(true) makes it ignore
        // timeScale.
        this.transform.parent.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f).SetDelay(GlobalVar.FinishAnimationSeconds - 0.5f).SetUpdate(true);
    }

    /// <summary>
    /// Hides the news area and the centre hint. RemoveAllListeners clears every listener added to
    /// each aircraft's onKilled, including ones added by other components.
    /// </summary>
    private void HideBattleWaring()
    {
        this.transform.gameObject.SetActive(false);
        mCenterDieInfo.gameObject.SetActive(false);
        for (int i = 0; i < Singleton<BattleRoom>.Instance.m_aircrafts.Count; ++i)
        {
            Aircraft air = Singleton<BattleRoom>.Instance.m_aircrafts[i];
            air.onKilled.RemoveAllListeners();
        }
        // Kills running combo tweens without completing them, so a pending scale or fade cannot
        // fight this final fade.
        Trans_Escape.DOKill(false);
        Trans_Escape.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f).SetUpdate(true);
    }

    /// <summary>
    /// Builds a finish line from the die prefab, with the description shown instead of the kill
    /// layout. The winner's firework image goes in the camp slot, which is hidden when WinFirework
    /// leaves it without a sprite.
    /// </summary>
    void ShowMyKill(string showstr, Aircraft member)
    {
        // The slot in the shared delay is taken even when the coroutine below is not started.
        mNewsDelay += mNewsInterval;
        NewsInfo tmpInfo = new NewsInfo();
        GameObject obj = Instantiate(mDieAirShow);
        obj.transform.SetParent(transform, false);
        obj.transform.Find("Trans_AirInfo").gameObject.SetActive(false);
        Transform trans = obj.transform.Find("Trans_Desc");
        trans.GetComponent<Text>().text = showstr;
        Image tmpImgCamp = trans.Find("Trans_MyCamp").GetComponent<Image>();
        Image tmpImg = trans.Find("Trans_Camp").GetComponent<Image>();
        member.AirplaneTitle.WinFirework(tmpImgCamp);
        if (tmpImgCamp.sprite == null)
        {
            tmpImgCamp.enabled = false;
        }
        tmpImg.enabled = false;

        tmpInfo.Type = NewsType.Normal;
        tmpInfo.StrNews = showstr;
        tmpInfo.GameObjectNews = obj;
        // A coroutine cannot be started on an inactive object, hence this check.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }
        // Waits for the delay as it stood before this item added its own interval, so the first
        // item of a burst shows at once.
        StartCoroutine(ShowNewsDelayed(tmpInfo, mNewsDelay - mNewsInterval));
    }

    /// <summary>
    /// Handles every aircraft's death. With no attacker, only the local player's own death is
    /// posted, as a crash or kill notice, and its streak is reset. With an attacker, only deaths
    /// involving the local player reach the kill feed.
    /// </summary>
    void dieAirWeaponShow(Aircraft target, Unit attacker, string weaponIcon, DeathType deathType)
    {
        string killerName = string.Empty;
        string targetName = string.Empty;

        if (attacker == null)
        {
            if (target.IdentID != Aircraft.Self.IdentID)
                return;

            mKillStreak = 0;
            string str = Utility.ColorText(Palette.DarkRad_Battle, StringManager.GetString("BattleTip_Die_" + (deathType != DeathType.Crash ? "Kill" : "Crash")));
            if (string.IsNullOrEmpty(str))
                return;

            ShowNews(str, NewsType.Normal);
            return;
        }

        if (GameInfo.StrafeMode)
            return;

        if (attacker.IdentID == Aircraft.Self.IdentID)
        {
            mKillStreak++;
            killerName = attacker.name;
            targetName = Utility.ColorText(Palette.DarkRad_Battle, target.name);

            // Each ShowCombo call overwrites the banner text at once, so when several apply, the
            // last one is what shows: a revenge kill that is also the fourth in a row ends on the
            // streak text.
            if (GlobalData.instance.firstBlood)
            {
                ShowCombo(StringManager.GetString("10333"));
            }

            // 复仇
            if (mKillInfoArry.Contains(target.IdentID))
            {
                ShowCombo(StringManager.GetString("14002"));
                mKillInfoArry.Remove(target.IdentID);
            }

            // Streak notices start at the fourth kill in a row and repeat for each kill after it,
            // with the count filled into the string.
            if (mKillStreak >= 4)
            {
                ShowCombo(string.Format(StringManager.GetString("BattleTip_KillStreak"), mKillStreak));
            }
        }

        // Runs after the attacker branch, so if a unit is both attacker and target, this branch
        // sets the names.
        if (target.IdentID == Aircraft.Self.IdentID)
        {
            mKillStreak = 0;
            if (attacker is Keeper)
            {
                killerName = Utility.ColorText(Palette.Purple, attacker.Name);
            }
            else
            {
                killerName = Utility.ColorText(Palette.DarkRad_Battle, attacker.name);
            }
            targetName = target.name;

            // Remembers the killer for a revenge combo later; the Contains check keeps each id
            // listed once.
            if (!mKillInfoArry.Contains(attacker.IdentID))
            {
                mKillInfoArry.Add(attacker.IdentID);
            }
        }

        // A kill between two other units leaves both names empty and posts nothing.
        if (!string.IsNullOrEmpty(killerName) || !string.IsNullOrEmpty(targetName))
        {
            ShowEnemy(killerName, targetName, target, attacker, weaponIcon);
        }
    }

    /// <summary>
    /// Posts a feed line only when the local player kills the keeper.
    /// </summary>
    void onKeeperKilled(Aircraft attacker, string weaponIcon, Keeper keeper)
    {
        if (attacker == null)
            return;

        if (attacker != Aircraft.Self)
            return;

        string str2 = Utility.ColorText(Palette.Purple, keeper.name);
        ShowKeeperDied(str2, weaponIcon);
    }

    /// <summary>
    /// The text is set before the animation restarts, and a hide is scheduled two seconds later.
    /// </summary>
    void ShowCombo(string content)
    {
        Trans_Escape.GetComponent<Text>().text = content;
        PlayComboAnim();
        StartCoroutine(HideComboDelayed(2f));
    }

    /// <summary>
    /// Uses scaled time for both the wait and the tweens, unlike the result animation.
    /// </summary>
    IEnumerator HideComboDelayed(float delaytime)
    {
        yield return new WaitForSeconds(delaytime);

        Trans_Escape.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);
        Trans_Escape.DOScale(1.5f, 0.5f);
    }

    /// <summary>
    /// DOKill drops any in-progress hide tween, and the banner's scale and alpha are then restored.
    /// The echo clone grows to 1.5 over 0.6 s, starting at half alpha and fading out within 0.2 s
    /// after a 0.2 s delay.
    /// </summary>
    void PlayComboAnim()
    {
        Trans_Escape.DOKill(false);
        Trans_Escape.localScale = Vector3.one;
        Trans_Escape.GetComponent<CanvasGroup>().alpha = 1f;
        _Trans_Escape.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.6f);
        _Trans_Escape.GetComponent<CanvasGroup>().alpha = 0.5f;
        _Trans_Escape.GetComponent<CanvasGroup>().DOFade(0f, 0.2f).SetDelay(0.2f);
    }
    #endregion

    #region Round Info
    /// <summary>
    /// In PreStart, positive seconds show the number and zero shows the go text, which is hidden a
    /// second later; negative seconds do nothing. In Finish, each non-negative tick updates the
    /// centre hint and plays the warning sound.
    /// </summary>
    void OnCountDown(BattleState state, int second)
    {
        if (state == BattleState.PreStart)
        {
            Trans_RoundInfo.GetComponent<CanvasGroup>().alpha = 1f;
            if (second > 0)
            {
                ShowRoundInfo(ResultType.CountDown, second.ToString());
            }
            else if (second == 0)
            {
                ShowRoundInfo(ResultType.CountDown, StringManager.GetString("BattleTip_Go"));
                StartCoroutine(HideRoundInfo());
            }
        }
        else if (state == BattleState.Finish)
        {
            if (second < 0)
                return;

            mCenterDieInfo.text = string.Format(StringManager.GetString("BattleTip_KnockoutCountDown"), second);
            GameMain.PlaySound(ConfigManager.GetSoundConfig().KnockoutWarning, false);
        }
    }

    /// <summary>
    /// Hides the banner one second after the go text.
    /// </summary>
    IEnumerator HideRoundInfo()
    {
        yield return new WaitForSeconds(1f);
        Trans_RoundInfo.GetComponent<CanvasGroup>().alpha = 0f;
    }

    /// <summary>
    /// Sets both banner texts to the content at size 150, with colours chosen by type. CountDown
    /// centres the banner horizontally and animates each text, while Win and Lose start the slide
    /// through PlayResultAnim first.
    /// </summary>
    void ShowRoundInfo(ResultType type, string content)
    {
        switch (type)
        {
            case ResultType.CountDown:
                {
                    Trans_RoundInfo.localPosition = new Vector3(0f, Trans_RoundInfo.localPosition.y, Trans_RoundInfo.localPosition.z);
                    mKillInfo[0].GetComponent<UnityEngine.UI.Gradient>().enabled = true;
                    UnityEngine.UI.Gradient textGradient = mKillInfo[0].GetComponent<UnityEngine.UI.Gradient>();
                    UnityEngine.Gradient gradient = new UnityEngine.Gradient();
                    gradient.colorKeys = new GradientColorKey[] { new GradientColorKey(new Color(1f, 0.96862745f, 0.8784314f), 0f), new GradientColorKey(Color.white, 1f) };
                    textGradient.EffectGradient = gradient;
                    mKillInfo[1].color = new Color(0.38039216f, 0.38039216f, 0.38039216f, 0.47058824f);
                    for (int i = 0; i < mKillInfo.Length; i++)
                    {
                        mKillInfo[i].text = content;
                        mKillInfo[i].fontSize = 150;
                        PlayCountDownAnim(mKillInfo[i]);
                    }
                    break;
                }
            case ResultType.Win:
                {
                    PlayResultAnim();
                    // This runs after PlayResultAnim set the stats panel alpha to 1, so in Guide
                    // these zeros win and the banner and stats stay hidden.
                    if (GameInfo.subMode == GameSubMode.Guide)
                    {
                        Trans_RoundInfo.GetComponent<CanvasGroup>().alpha = 0f;
                        trackFireAnim.GetComponent<CanvasGroup>().alpha = 0f;
                    }
                    else
                    {
                        Trans_RoundInfo.GetComponent<CanvasGroup>().alpha = 1f;
                        trackFireAnim.GetComponent<CanvasGroup>().alpha = 1f;
                    }
                    mKillInfo[0].GetComponent<UnityEngine.UI.Gradient>().enabled = true;
                    UnityEngine.UI.Gradient textGradient = mKillInfo[0].GetComponent<UnityEngine.UI.Gradient>();
                    UnityEngine.Gradient gradient = new UnityEngine.Gradient();
                    gradient.colorKeys = new GradientColorKey[] { new GradientColorKey(new Color(0.99215686f, 0.6901961f, 0.047058824f), 0f), new GradientColorKey(new Color(0.99215686f, 0.93333334f, 0.3254902f), 1f) };
                    textGradient.EffectGradient = gradient;
                    mKillInfo[1].color = new Color(0.7411765f, 0.3764706f, 0.21960784f, 0.47058824f);
                    for (int i = 0; i < mKillInfo.Length; i++)
                    {
                        mKillInfo[i].text = content;
                        mKillInfo[i].fontSize = 150;
                    }
                    // Only the Win path fills the stats; on Lose they keep their earlier text.
                    Text_Kill.text = Aircraft.Self.Kills.ToString();
                    Text_Death.text = Aircraft.Self.Deaths.ToString();
                    Text_Escape.text = Aircraft.Self.Escape.ToString();
                    Text_Impact.text = Aircraft.Self.Impact.ToString();
                    break;
                }
            case ResultType.Lose:
                {
                    PlayResultAnim();
                    Trans_RoundInfo.GetComponent<CanvasGroup>().alpha = 1f;
                    // Lose turns the gradient off so the flat grey colour below shows on the face.
                    mKillInfo[0].GetComponent<UnityEngine.UI.Gradient>().enabled = false;
                    mKillInfo[0].color = new Color(0.8745098f, 0.8745098f, 0.8745098f, 1f);
                    mKillInfo[1].color = new Color(0.30588236f, 0.30588236f, 0.30588236f, 0.47058824f);
                    for (int i = 0; i < mKillInfo.Length; i++)
                    {
                        mKillInfo[i].text = content;
                        mKillInfo[i].fontSize = 150;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// The slide scales with FinishAnimationSeconds times 1.4: with 3 s, animTime is 4.2, the
    /// banner moves in for 3.78 s and leaves toward x -1500 in 0.42 s. All tweens use
    /// SetUpdate(true), so they ignore timeScale.
    /// </summary>
    void PlayResultAnim()
    {
        float animTime = GlobalVar.FinishAnimationSeconds;
        animTime = animTime * 1.4f;

        // The position is reset first, so pos.x is always 0 and the banner comes to rest at x 0
        // after starting 1586.5 to the right.
        Trans_RoundInfo.localPosition = new Vector3(0f, 50f, 0f);
        Vector3 pos = Trans_RoundInfo.localPosition;
        Trans_RoundInfo.localPosition = pos + new Vector3(1586.5f, 0f, 0f);
        Trans_RoundInfo.DOLocalMoveX(pos.x, animTime * 0.9f).SetUpdate(true).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            Trans_RoundInfo.DOLocalMoveX(-1500f, animTime * 0.1f).SetEase(Ease.InExpo).SetUpdate(true);
        });

        trackFireAnim.GetComponent<CanvasGroup>().alpha = 1f;
        // The stats panel holds, then fades out in the same last tenth as the banner's exit.
        trackFireAnim.GetComponent<CanvasGroup>().DOFade(0f, animTime * 0.1f).SetUpdate(true).SetDelay(animTime * 0.9f).SetEase(Ease.InExpo);

        Image imgTrackFire = trackFireAnim.Find("Img_TrackFire").GetComponent<Image>();
        Image imgTrackFireAnim = trackFireAnim.Find("Img_TrackFireAnim").GetComponent<Image>();
        imgTrackFire.DOFade(1f, animTime * 0.9f).SetUpdate(true).SetEase(Ease.OutExpo);
        imgTrackFireAnim.DOFade(1f, animTime * 0.9f).SetUpdate(true).SetEase(Ease.OutExpo);

        float width = imgTrackFireAnim.rectTransform.rect.width;
        // Each child starts half the image width to the left and slides back to its place, with
        // shorter times further down the list: child 0 takes 0.9 s, child 1 0.7 s and child 2 0.5
        // s. These times do not scale with animTime.
        for (int i = 0; i < imgTrackFireAnim.transform.childCount; i++)
        {
            Transform child = imgTrackFireAnim.transform.GetChild(i);
            Vector3 childPos = child.localPosition;
            child.localPosition += new Vector3(-width / 2f, 0f, 0f);
            child.DOLocalMoveX(childPos.x, 0.9f - 0.2f * i).SetUpdate(true).SetEase(Ease.OutExpo);
        }
    }

    /// <summary>
    /// The size step is a From tween: the text starts at 300 and eases back to the 150 that
    /// ShowRoundInfo set, overshooting with OutBack.
    /// </summary>
    void PlayCountDownAnim(Text text)
    {
        Trans_RoundInfo.GetComponent<CanvasGroup>().alpha = 1f;
        sequence_kill.Append(DOTween.To(() => text.fontSize, x => text.fontSize = x, 300, 0.4f).From().SetEase(Ease.OutBack));
        sequence_kill.Append(Trans_RoundInfo.GetComponent<CanvasGroup>().DOFade(1f, 0.4f).From());
        sequence_kill.Append(Trans_RoundInfo.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).SetDelay(0.7f));
    }
    #endregion

    #region News
    /// <summary>
    /// Builds a plain text line from the kill prefab, reserves its slot in the shared delay and
    /// queues it.
    /// </summary>
    void ShowNews(string content, NewsType type)
    {
        mNewsDelay += mNewsInterval;
        NewsInfo tmpInfo = new NewsInfo();
        GameObject obj = Instantiate(mKillAirShow);
        obj.transform.SetParent(transform, false);
        obj.transform.Find("Trans_Desc").GetComponent<Text>().text = content;
        tmpInfo.Type = type;
        tmpInfo.StrNews = content;
        tmpInfo.GameObjectNews = obj;
        StartCoroutine(ShowNewsDelayed(tmpInfo, mNewsDelay - mNewsInterval));
    }

    /// <summary>
    /// The tween starts before the entry is added, so the shift in PlayNewsTween moves earlier
    /// entries but not this one. The cap then destroys the oldest entry at once.
    /// </summary>
    private IEnumerator ShowNewsDelayed(NewsInfo infos, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        PlayNewsTween(infos);
        listNews.Add(infos);
        if (listNews.Count > mMaxNewsCount)
        {
            Destroy(listNews[0].GameObjectNews);
            listNews.Remove(listNews[0]);
        }
    }

    private void PlayNewsTween(NewsInfo infos)
    {
        CanvasGroup group = infos.GameObjectNews.transform.GetComponent<CanvasGroup>();
        Sequence seq = DOTween.Sequence();
        // SetDelay here applies to the whole sequence: it waits 0.2 s, fades in over 0.2 s, and at
        // 2.5 s fades out over 0.2 s, with outlines turned off as the fade-out starts.
        seq.Append(group.DOFade(1.0f, 0.2f)).SetDelay(0.2f)
            .Insert(2.5f, group.DOFade(0.0f, 0.2f).OnStart(() =>
            {
                Text[] texts = infos.GameObjectNews.transform.GetComponentsInChildren<Text>();
                foreach (var text in texts)
                {
                    Outline ot = text.GetComponent<Outline>();
                    if (ot != null)
                    {
                        ot.enabled = false;
                    }
                }
            }))
            .OnComplete(() =>
            {
                // The Contains check stops an entry already destroyed by the cap from being
                // destroyed again.
                if (listNews.Contains(infos))
                {
                    Destroy(infos.GameObjectNews);
                    listNews.Remove(infos);
                }
            });

        for (int i = 0; i < listNews.Count; i++)
        {
            MoveNewsUp(listNews[i].GameObjectNews.transform);
        }
    }

    /// <summary>
    /// The target is read from the current position, so a move still running when the next entry
    /// arrives continues from wherever it has got to.
    /// </summary>
    private void MoveNewsUp(Transform news)
    {
        news.DOLocalMoveY(news.localPosition.y - mNewsHeight, 0.2f);
    }

    /// <summary>
    /// Chooses the weapon mini icon when one is named, otherwise the impact icon for a known
    /// killer, otherwise the suicide icon. Camp images are filled by the units' firework calls, and
    /// each one stays hidden when no sprite is set.
    /// </summary>
    void ShowEnemy(string killername, string targetname, Aircraft target, Unit killer, string weaponIcon = "")
    {
        mNewsDelay += mNewsInterval;
        NewsInfo tmpInfo = new NewsInfo();
        GameObject obj = Instantiate(mDieAirShow);
        obj.transform.SetParent(transform, false);
        obj.transform.Find("Trans_Desc").gameObject.SetActive(false);
        Transform trans = obj.transform.Find("Trans_AirInfo");
        Image tmpImg = trans.GetComponent<Image>();
        if (string.IsNullOrEmpty(weaponIcon) == false)
        {
            tmpImg.overrideSprite = AtlasManager.LoadSprite(dicSkillaMinIcon[weaponIcon]);
        }
        else if (killer != null)
        {
            tmpImg.overrideSprite = AtlasManager.LoadSprite(ResourcePath.impactUIMini);
        }
        else
        {
            tmpImg.overrideSprite = AtlasManager.LoadSprite(ResourcePath.suicide);
        }
        trans.Find("Text_Killer").GetComponent<Text>().text = killername;
        trans.Find("Text_Target").GetComponent<Text>().text = targetname;
        Image tmpImgCamp = trans.Find("Trans_BloodCamp").GetComponent<Image>();
        Image tmpImgDie = trans.Find("Trans_DieCamp").GetComponent<Image>();
        target.AirplaneTitle.DieFirewaork(tmpImgDie, killer.IdentID);
        // Only aircraft killers fill the blood-camp image; a keeper killer leaves it empty, so it
        // is hidden below.
        if (killer is Aircraft)
        {
            ((Aircraft)killer).AirplaneTitle.KillFirewaork(target.IdentID, tmpImgCamp);
        }
        if (tmpImgCamp.sprite == null)
        {
            tmpImgCamp.enabled = false;
        }
        if (tmpImgDie.sprite == null)
        {
            tmpImgDie.enabled = false;
        }

        tmpInfo.Type = NewsType.Normal;
        tmpInfo.StrNews = killername + targetname;
        tmpInfo.GameObjectNews = obj;
        StartCoroutine(ShowNewsDelayed(tmpInfo, mNewsDelay - mNewsInterval));
    }

    /// <summary>
    /// Same layout as ShowEnemy with the local player as killer. The weapon check runs in the
    /// opposite order, the target id passed is -1, and the die-camp image is always hidden.
    /// </summary>
    void ShowKeeperDied(string keeperName, string weaponIcon)
    {
        mNewsDelay += mNewsInterval;
        NewsInfo tmpInfo = new NewsInfo();
        GameObject obj = Instantiate(mDieAirShow);
        obj.transform.SetParent(transform, false);
        obj.transform.Find("Trans_Desc").gameObject.SetActive(false);
        Transform trans = obj.transform.Find("Trans_AirInfo");
        Image tmpImg = trans.GetComponent<Image>();
        if (string.IsNullOrEmpty(weaponIcon))
        {
            tmpImg.overrideSprite = AtlasManager.LoadSprite(ResourcePath.impactUIMini);
        }
        else
        {
            tmpImg.overrideSprite = AtlasManager.LoadSprite(dicSkillaMinIcon[weaponIcon]);
        }
        trans.Find("Text_Killer").GetComponent<Text>().text = Aircraft.Self.name;
        trans.Find("Text_Target").GetComponent<Text>().text = keeperName;
        Image tmpImgCamp = trans.Find("Trans_BloodCamp").GetComponent<Image>();
        Image tmpImgDie = trans.Find("Trans_DieCamp").GetComponent<Image>();
        Aircraft.Self.AirplaneTitle.KillFirewaork(-1L, tmpImgCamp);
        if (tmpImgCamp.sprite == null)
        {
            tmpImgCamp.enabled = false;
        }
        tmpImgDie.enabled = false;

        tmpInfo.Type = NewsType.Normal;
        tmpInfo.StrNews = keeperName;
        tmpInfo.GameObjectNews = obj;
        StartCoroutine(ShowNewsDelayed(tmpInfo, mNewsDelay - mNewsInterval));
    }
    #endregion

    #region Detect Event
    /// <summary>
    /// Only these two event types post news; all others are ignored.
    /// </summary>
    void OnEventListener(GeneralEventType arg0)
    {
        if (arg0 == GeneralEventType.EnterGridTile)
        {
            ShowNews(Utility.ColorText(Palette.DarkRad_Battle, StringManager.GetString("10444")), NewsType.Normal);
        }
        else if (arg0 == GeneralEventType.NotEnoughEnergy)
        {
            ShowNews(Utility.ColorText(Palette.DarkRad_Battle, StringManager.GetString("10464")), NewsType.Normal);
        }
    }
    #endregion Detect Event

    #region Track
    //--------追尾预警--------
    private void OnPlayerTrackEventTracked(Aircraft owner, TrackState state, float forward, FXBase obj)
    {
        // The forward argument is read as codes: zero or more posts one warning naming obj.owner,
        // -1 ends the episode, -2 with Intercepted rewrites the track line, and -3 with Blanking
        // posts one notice.
        if (GameInfo.StrafeMode)
            return;

        if (!isTrackWarned && forward >= 0f)
        {
            isTrackWarned = true;
            ShowNews(string.Format(StringManager.GetString("10262"), Utility.ColorText(Palette.DarkRad_Battle, obj.owner.name)), NewsType.Track);
        }

        if (forward == -1f)
        {
            isTrackWarned = false;
            isBlankingShown = false;
            if (state == TrackState.Hit || state == TrackState.Elude || state == TrackState.Miss)
            {
                HideTrackAlarm();
            }
        }

        if (forward == -2f && state == TrackState.Intercepted)
        {
            UpdateTrackNews(state, StringManager.GetString("10263"), false);
            HideTrackAlarm();
        }

        if (forward == -3f && state == TrackState.Blanking && !isBlankingShown)
        {
            ShowNews(Utility.ColorText(Palette.DarkRad_Battle, StringManager.GetString("10261")), NewsType.Normal);
            isBlankingShown = true;
        }
    }

    /// <summary>
    /// Rewrites every shown Track entry while the local player is flying. If none was rewritten and
    /// the player is still flying, it posts the text as a new line instead. A Track entry still
    /// waiting on its delay is not in listNews, so it is not rewritten.
    /// </summary>
    private void UpdateTrackNews(TrackState state, string text, bool isShown)
    {
        if (state == TrackState.Hit)
            return;

        for (int i = 0; i < listNews.Count; i++)
        {
            NewsInfo tmpInfo = listNews[i];
            if (tmpInfo.Type != NewsType.Track)
                continue;

            if (Aircraft.Self.State == BattleState.Fly)
            {
                tmpInfo.GameObjectNews.transform.Find("Trans_Desc").GetComponent<Text>().text = Utility.ColorText(Palette.White, text);
                isShown = true;
            }
        }

        if (isShown)
            return;

        if (Aircraft.Self.State != BattleState.Fly)
            return;

        ShowNews(Utility.ColorText(Palette.White, text), NewsType.Normal);
    }

    /// <summary>
    /// Opening kills pending halo tweens and fades the halo in to red. Closing tweens it to red and
    /// then fades it to transparent, leaving the object active.
    /// </summary>
    void OnTrackAlarmListener(bool _open)
    {
        imgTrackFireHaloAnim.gameObject.SetActive(true);
        if (_open)
        {
            imgTrackFireHaloAnim.DOKill(false);
            imgTrackFireHaloAnim.DOColor(Color.red, 0.2f);
        }
        else
        {
            imgTrackFireHaloAnim.DOColor(Color.red, 0.2f).OnComplete(FadeOutTrackAlarm);
        }
    }

    /// <summary>
    /// Unlike closing, this ends by deactivating the halo once its 0.5 s tween completes.
    /// </summary>
    void HideTrackAlarm()
    {
        imgTrackFireHaloAnim.DOKill(false);
        imgTrackFireHaloAnim.DOColor(Color.red, 0.5f).OnComplete(HideTrackAlarmImage);
    }

    void FadeOutTrackAlarm()
    {
        Color c = Color.red;
        c.a = 0;
        imgTrackFireHaloAnim.DOColor(c, 0.2f);
    }

    void HideTrackAlarmImage()
    {
        imgTrackFireHaloAnim.gameObject.SetActive(false);
    }
    #endregion

    #region Knockout
    /// <summary>
    /// Finds the player by id and posts a knockout-next line when next_out_time is positive;
    /// otherwise it only logs.
    /// </summary>
    private void OnKnockOutInfo(NtfKnockOutInfo info)
    {
        for (int i = 0; i < SingletonTemplate<MySceneManager>.Inst().playerList.Count; i++)
        {
            if (SingletonTemplate<MySceneManager>.Inst().playerList[i].id != info.id)
                continue;

            if (info.next_out_time > 0)
            {
                string str = string.Format(StringManager.GetString("10339"), Utility.ColorText(Palette.lightRad_Battle, SingletonTemplate<MySceneManager>.Inst().playerList[i].name));
                ShowNews(str, NewsType.Normal);
            }
            else
            {
                Debug.LogWarningFormat("AlreadyRankPlayer layerName = " + SingletonTemplate<MySceneManager>.Inst().playerList[i].name);
            }
        }
    }

    /// <summary>
    /// Runs only in FreeTrain and only for Fly ticks. Each tick shows the centre hint at once and
    /// fades it out after one second. The text only changes once the countdown is at or below
    /// KnockoutRoundTime in seconds, so 10000 ms means 10 or less.
    /// </summary>
    void onBattleStateChanged(BattleState state, int second)
    {
        if (state != BattleState.Fly)
            return;

        string content = string.Format(StringManager.GetString("10345"), second);
        mCenterDieInfo.GetComponent<CanvasGroup>().DOFade(1f, 0f);

        if (second <= GlobalVar.Const.KnockoutRoundTime / 1000f)
        {
            bool isMyPlayerKnockout = false;

            // Walks from the end to the first aircraft not knocked out. For [A, local player, B
            // knocked out] it stops at the local player and sets the flag, which gives red text
            // and the warning sound.
            for (int i = Singleton<BattleRoom>.Instance.m_aircrafts.Count - 1; i >= 0; --i)
            {
                if (Singleton<BattleRoom>.Instance.m_aircrafts[i].State == BattleState.Knockout)
                    continue;

                if (Singleton<BattleRoom>.Instance.m_aircrafts[i].IdentID == Singleton<PlayerManager>.Instance.PlayerID)
                {
                    isMyPlayerKnockout = true;
                }
                break;
            }

            if (isMyPlayerKnockout)
            {
                mCenterDieInfo.text = Utility.ColorText(Palette.lightRad_Battle, content);
                GameMain.PlaySound(GlobalVar.AudioId.KnockoutWarning, false);
            }
            else
            {
                mCenterDieInfo.text = Utility.ColorText(Palette.White, content);
            }
        }

        if (mCenterTween != null)
        {
            mCenterTween.Kill(false);
        }
        mCenterTween = mCenterDieInfo.GetComponent<CanvasGroup>().DOFade(0.0f, 0.2f).SetDelay(1.0f);
    }
    #endregion

    /// <summary>
    /// Fills the icon map from config; a repeated id keeps the last icon read.
    /// </summary>
    void InitSkillIcons()
    {
        var ids = ConfigManager.GetSkillIds();
        for (int i = 0; i < ids.Length; ++i)
        {
            dicSkillaMinIcon[ids[i]] = ConfigManager.GetSkillConfig(ids[i]).MiniIcon;
        }
    }
}

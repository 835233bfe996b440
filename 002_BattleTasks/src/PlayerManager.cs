/*
 * Keeps one client-side session with the game server. It creates the network client, registers a
 * handler for each pushed message type, and caches the player's profile, vehicles, scores, medals,
 * chat and team state for the rest of the game to read. Init must run first, because it builds the
 * client and binds the handlers. Connect then opens the link, and EventHandler sends the stored id
 * and token for verification before adopting the peer, so every send fails until that is accepted.
 * Most handlers replace their cache and then raise a matching UnityEvent. Update drives heartbeats
 * that detect a dead link and estimate the server clock offset behind ServerTime, and it raises a
 * one-time maintenance warning.
 */
using UnityEngine;
using Google.Protobuf.Collections;
using Protocols;
using SharpServer;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DG.Tweening;
/// <summary>
/// Reached through Singleton&lt;PlayerManager&gt;.Instance. The getters return the cached fields
/// themselves, so callers see, and can change, the same collections that the handlers update.
/// </summary>
public class PlayerManager : Singleton<PlayerManager> {
    Client client;
    IPeer peer;
    string token;
    /// <summary>
    /// ip地址的简称
    /// </summary>
    string ipAdress;
    //区分登录账号类型
    AccountType accountType;
    /// <summary>
    /// Written by callers through LastLevel. OnPlayerInfo only compares against it, and a value of
    /// 0 turns that comparison off.
    /// </summary>
    int lastLevel;
    int lastExperience;
    /// <summary>
    /// Set by Connect, sent in ReqVerifyWorld, and matched against rank entries in GetRankNum.
    /// </summary>
    long playerId;
    PlayerInfo info;//玩家信息
    PlayerData data;
    // These start empty: ClearMemory (a language switch at login) can run before a notification fills them.
    RepeatedField<AvatarData> listAvatarData = new RepeatedField<AvatarData>();//玩家头像列表
    RepeatedField<VehicleData> listVehicleData;//飞机信息列表
    RepeatedField<EmojiData> listEmojiData;//玩家拥有的表情数据
    string emojiUsing;//装备的表情
    RepeatedField<ScoreData> listScoreData = new RepeatedField<ScoreData>();//玩家今日积分
    RepeatedField<ScoreData> listTotalScoreData = new RepeatedField<ScoreData>();//总积分
    RepeatedField<ScoreData> listWeekScoreData = new RepeatedField<ScoreData>();//周积分
    RepeatedField<MedalData> listMedalData = new RepeatedField<MedalData>();//玩家勋章列表
    RepeatedField<CampaignData> listCampaignData = new RepeatedField<CampaignData>();//战役拥有列表
    RepeatedField<WingmanData> listWingmanData;//僚机列表
    Dictionary<string,int> dictionaryVehicle = new Dictionary<string, int>();//飞机字典，<飞机id,list索引>
    HashSet<string> setVehicle = new HashSet<string>();//飞机集合，<飞机id>
    HashSet<string> setPaint = new HashSet<string>();//涂装集合，<涂装id>
    Dictionary<string,int> dictionaryPaint = new Dictionary<string, int>();//涂装字典，<涂装id,list索引>
    Dictionary<long, List<NtfFriendNews>> chatData = new Dictionary<long, List<NtfFriendNews>>();//聊天记录;
    Dictionary<long, int> messageCount = new Dictionary<long, int>();//发给每个玩家的邮件数;
    Dictionary<GameSubMode, RepeatedField<TopRankInfo>> topRank = new Dictionary<GameSubMode, RepeatedField<TopRankInfo>>();//排行榜数据
    Dictionary<GameSubMode, float> mapLastUpdateTime = new Dictionary<GameSubMode, float>();//上次更新排行榜数据的时间
    NtfTeamInfoChange teamInfo;//队伍信息
    RepeatedField<string> boxList = new RepeatedField<string>();//宝箱信息列表
    AckJoinTeam joinTeamInfo;//加入队伍消息
    bool isPVEToPVP = false;//是否PVE切换到PVP
    bool invitedInPVE;//是否在PVE模式邀请了别人
    int lastMedalCount;//玩家在上次进入游戏的时候的勋章总数
    RepeatedField<RankAwardData> rankAwardList;//排位奖励物品
    /// <summary>
    /// Real time (Time.realtimeSinceStartup) of the last heartbeat reply. Update compares it with
    /// lastTime to spot a reply that never came.
    /// </summary>
    float lastErrerTime;
    /// <summary>
    /// Real time of the last heartbeat sent. Update acts again once more than 10 seconds have
    /// passed since it.
    /// </summary>
    float lastTime;
    /// <summary>
    /// Local-minus-server timestamp offset, taken from the fastest heartbeat round trip so far.
    /// ServerTime subtracts it.
    /// </summary>
    long dTime;
    /// <summary>
    /// Shortest round trip seen so far. It starts at long.MaxValue so the first valid reply is
    /// always accepted, and ClearMemory does not reset it.
    /// </summary>
    long delayTime = long.MaxValue;
    /// <summary>
    /// Round trip of the latest heartbeat, in Utility.Timestamp units.
    /// </summary>
    long pingDelay;
    /// <summary>
    /// Set by ExitLogin. When EventHandler gets Close with this set, it loads the Login scene
    /// instead of offering a reconnect.
    /// </summary>
    bool isExitLogin = false;
    /// <summary>
    /// Set by SwitchLanguage, with the same effect on Close as isExitLogin.
    /// </summary>
    bool isSwitchlanguage = false;
    /// <summary>
    /// Limits the PVP no-score check in OnNtfScoreList to at most one hit. No shown code resets it.
    /// </summary>
    bool noScoreChecked = false;
    bool isNoScore = false;
    /// <summary>
    /// Warning lead time in whole minutes, derived in Init.
    /// </summary>
    long maintainingTime;
    /// <summary>
    /// Local timestamp shifted by dTime. Example: local 10500 with dTime 500 gives 10000. Before
    /// any accepted heartbeat dTime is 0, so this equals local time.
    /// </summary>
    public long ServerTime
    {
        get
        {
            return Utility.Timestamp - dTime;
        }
    }
    /// <summary>
    /// Half the latest round trip, as a one-way estimate: 40 gives 20.
    /// </summary>
    public long PingDelay
    {
        get
        {
            return pingDelay / 2;
        }
    }
    /// <summary>
    /// The field is set only when EventHandler adopts the peer after a verification reply, and it
    /// is dropped on Close. A socket that is open but not yet verified therefore reads as not
    /// connected.
    /// </summary>
    public bool IsConnected()
    {
        return peer != null;
    }
    /// <summary>
    /// Set to true when the player accepts a matching offer in OnNtfPlayerMatching.
    /// </summary>
    public bool IsAutoMatching { set; get; }
    /// <summary>
    /// 玩家信息改变
    /// </summary>
    public class PlyerInfoChangedEvent: UnityEvent { }
    /// <summary>
    /// 排行榜数据更新
    /// </summary>
    public class TopRankEvent : UnityEvent<GameSubMode> { }
    /// <summary>
    /// 玩家接受到消息
    /// </summary>
    public class FriendNewsEvent : UnityEvent<NtfFriendNews> { }
    /// <summary>
    /// 收到玩家表情
    /// </summary>
    public class EmojiDataChangedEvent : UnityEvent { }
    /// <summary>
    /// These events are raised by the message handlers, usually after the related cache is updated,
    /// and most of them pass the raw notification along.
    /// </summary>
    public class VehicleDataChangedEvent : UnityEvent { }
    public class MedalDataChangedEvent : UnityEvent { }
    public class TeamInfoEvent : UnityEvent<NtfTeamInfoChange> { }
    public class RefuseTeamEvent : UnityEvent<NtfRefuseTeam> { }
    public class TeamChatEvent : UnityEvent<NtfTeamChat> { }
    public class TeamMatchEvent : UnityEvent<AckTeamMatch> { }
    public class MatchErrorEvent : UnityEvent<NtfQuitMatch> { }
    public class BoxEvent : UnityEvent<NtfBoxList> { }
    public class NewMedalEvent : UnityEvent<NtfNewMedal> { }
    public class RankAwardEvent : UnityEvent<NtfRankAwardList> { }
    public class WingmanDataEvent : UnityEvent<NtfWingmanList> { }
    /// <summary>
    /// One instance of each for the singleton's lifetime, so listeners added by views stay attached
    /// through ClearMemory and reconnects.
    /// </summary>
    public PlyerInfoChangedEvent onPlayerInfoChanged = new PlyerInfoChangedEvent();
    public TopRankEvent onTopRank = new TopRankEvent();
    public FriendNewsEvent onFriendNews = new FriendNewsEvent();
    public EmojiDataChangedEvent onEmojiData = new EmojiDataChangedEvent();
    public VehicleDataChangedEvent onVehicleDataChanged = new VehicleDataChangedEvent();
    public MedalDataChangedEvent onMedalData = new MedalDataChangedEvent();
    public TeamInfoEvent onTeamInfoChanged = new TeamInfoEvent();
    public RefuseTeamEvent onRefuseTeam = new RefuseTeamEvent();
    public TeamChatEvent onTeamChat = new TeamChatEvent();
    public TeamMatchEvent onTeamMatch = new TeamMatchEvent();
    public MatchErrorEvent onMatchError = new MatchErrorEvent();
    public BoxEvent onBoxEvent = new BoxEvent();
    public NewMedalEvent onNewMedalEvent = new NewMedalEvent();
    public RankAwardEvent onRankAwardEvent = new RankAwardEvent();
    public WingmanDataEvent onWingmanDataEvent = new WingmanDataEvent();
    public int LastLevel
    {
        get { return lastLevel; }
        set { lastLevel = value; }
    }
    public int LastExperience
    {
        get { return lastExperience; }
        set { lastExperience = value; }
    }
    public long PlayerID
    {
        get { return playerId; }
    }
    public string IP
    {
        get { return ipAdress; }
    }
    public PlayerInfo PlayerInfo
    {
        get { return info; }
    }
    public PlayerData PlayerData
    {
        get { return data; }
    }
    public AccountType AccountType
    {
        get { return accountType; }
    }
    /// <summary>
    /// Null before Init. After Init it holds the default vehicle until the server sends a list, and
    /// it is emptied by ClearMemory.
    /// </summary>
    public RepeatedField<VehicleData> VehicleDataList
    {
        get { return listVehicleData; }
    }
    public RepeatedField<AvatarData> AvatarDataList
    {
        get { return listAvatarData; }
    }
    public Dictionary<string,int> DictionaryVehicle
    {
        get { return dictionaryVehicle; }
    }
    /// <summary>
    /// Null until the first emoji list arrives.
    /// </summary>
    public RepeatedField<EmojiData> EmojiDataList
    {
        get { return listEmojiData; }
    }
    public string EmojiUsing
    {
        get { return emojiUsing; }
    }
    public RepeatedField<ScoreData> ScoreDataList
    {
        get { return listScoreData; }
    }
    public RepeatedField<ScoreData> TotalScoreDataList
    {
        get { return listTotalScoreData; }
    }
    public RepeatedField<ScoreData> WeekScoreDataList
    {
        get { return listWeekScoreData; }
    }
    public RepeatedField<MedalData> MedalDataList
    {
        get { return listMedalData; }
    }
    public RepeatedField<CampaignData> CampaignDataList
    {
        get { return listCampaignData; }
    }
    /// <summary>
    /// Null until the first wingman list arrives.
    /// </summary>
    public RepeatedField<WingmanData> WingmanDataList
    {
        get { return listWingmanData; }
    }
    /// <summary>
    /// Chat history keyed by player id, holding at most 50 entries per id (see OnFriendNews).
    /// </summary>
    public Dictionary<long, List<NtfFriendNews>> ChatData
    {
        get { return chatData; }
    }
    /// <summary>
    /// Unread chat counts per sender id. ClearMemory leaves them as they are.
    /// </summary>
    public Dictionary<long, int> MessageCount
    {
        get{ return messageCount; }
    }
    public Dictionary<GameSubMode, RepeatedField<TopRankInfo>> TopRank
    {
        get { return topRank; }
    }
    public NtfTeamInfoChange TeamInfo
    {
        get { return teamInfo; }
    }
    public RepeatedField<string> BoxList
    {
        get { return boxList; }
    }
    public AckJoinTeam JoinTeamInfo
    {
        get { return joinTeamInfo; }
    }
    public bool IsPVEToPVP
    {
        get { return isPVEToPVP; }
        set { isPVEToPVP = value; }
    }
    public bool InvitedInPVE
    {
        get { return invitedInPVE; }
        set { invitedInPVE = value; }
    }
    public int LastMedalCount
    {
        get { return lastMedalCount; }
        set { lastMedalCount = value; }
    }
    /// <summary>
    /// Null until an award list arrives, and again after ClearMemory.
    /// </summary>
    public RepeatedField<RankAwardData> RankAwardList
    {
        get { return rankAwardList; }
    }

    public bool IsExitLogin
    {
        get { return isExitLogin; }
    }
    public bool NoScore
    {
        get { return isNoScore; }
        set { isNoScore = value; }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(){
        // Builds the client with EventHandler as its connection-event callback. Connect uses this
        // client, so Init must come first.
        client = new Client("127.0.0.1", 65536, 65536, 32000, EventHandler);
        
        // A placeholder profile and a one-vehicle list with a single empty paint. Code that reads
        // PlayerInfo or the vehicle list before the server sends them therefore finds values
        // instead of null.
        info = new PlayerInfo();
        info.name = "";
        info.vehicle_id = "TNT0003";
        info.vehicle_index = 0;
        info.vehicle_nr = 1;//默认第2架
        info.paint_id = string.Empty;
        info.paint_color = string.Empty;

        //初始化飞机数据
        var vehicle = new VehicleData();
        vehicle.id = "TNT0003";
        vehicle.paint_index = 0;
        var paint = new PaintData();
        paint.id = "";
        paint.current_color = string.Empty;
        vehicle.paint_list.Add(paint);

        listVehicleData = new RepeatedField<VehicleData>();
        listVehicleData.Add(vehicle);
        // Converts milliseconds to minutes with integer division. For example, 300000 gives 5, and
        // anything under 60000 gives 0, which disables the warning in Update.
        maintainingTime = GlobalVar.Const.MaintainingDelayTime / 1000 / 60;
        //绑定事件处理方法
        client.AddHandler<NtfRepeatLogin>(OnRepeatLogin);
        client.AddHandler<NtfPlayerInfo>(OnPlayerInfo);
        client.AddHandler<NtfVehicleList>(OnVehicleList);
        client.AddHandler<NtfAvatarList>(OnAvatarList);
        client.AddHandler<NtfEmojiList>(OnEmojiList);
        client.AddHandler<NtfFriendNews>(OnFriendNews);
        client.AddHandler<ReqAckHeartBeat>(OnReqAckHeartBeat);
        client.AddHandler<NtfScoreList>(OnNtfScoreList);
        client.AddHandler<NtfTeamInfoChange>(OnNtfTeamInfoChange);
        client.AddHandler<NtfRefuseTeam>(OnNtfRefuseTeam);
        client.AddHandler<NtfTeamChat>(OnNtfTeamChat);
        client.AddHandler<AckTeamMatch>(OnNtfTeamMatch);
        client.AddHandler<NtfQuitMatch>(OnNtfQuitMatch);
        client.AddHandler<NtfBoxList>(OnNtfBoxList);
        client.AddHandler<NtfBattleLoad>(OnNtfBattleLoad);
        client.AddHandler<NtfMedalList>(OnNtfMedalList);
        client.AddHandler<NtfCampaignList>(OnNtfCampaignList);
        client.AddHandler<NtfEmojiUsing>(OnNtfEmojiUsing);
        client.AddHandler<NtfPlayerMatching>(OnNtfPlayerMatching);
        client.AddHandler<NtfNewMedal>(OnNtfNewMedal);
        client.AddHandler<NtfRankAwardList>(OnReqAckRankAward);
        client.AddHandler<NtfPostHint>(OnNtfPostHint);
        client.AddHandler<ReqAckGuidance>(OnReqAckGuidance);
        client.AddHandler<NtfWingmanList>(OnNtfWingmanList);
    }

    /// <summary>
    /// 清除内存
    /// </summary>
    void ClearMemory()
    {
        // Resets the session caches. It is called on a token failure, on logout, on a language
        // switch and by LoginAfterDisconnect. The total and weekly score lists, messageCount, the
        // emoji and wingman lists, noScoreChecked and delayTime are not touched here.
        listVehicleData.Clear();
        listAvatarData.Clear();
        setPaint.Clear();
        boxList.Clear();
        teamInfo = null;
        listMedalData.Clear();
        setVehicle.Clear();
        mapLastUpdateTime.Clear();
        emojiUsing = string.Empty;
        chatData.Clear();
        // Only an adopted peer can be closed here. A connection still waiting for verification is
        // not held in this field.
        if (peer != null)
        {
            peer.Close(true);
        }
        dictionaryPaint.Clear();
        data = null;
        dictionaryVehicle.Clear();
        listScoreData.Clear();
        // PlayerInfo and PlayerData return null from here until the next NtfPlayerInfo arrives.
        info = null;
        listCampaignData.Clear();
        topRank.Clear();
        rankAwardList = null;
    }

    /// <summary>
    /// 逻辑更新
    /// </summary>
    public void Update(){
        //每10秒向服务器发送一条协议，避免服务器的断开连接
        if (peer != null)
        {
            // Runs once more than 10 real seconds have passed since the last send. Example: a beat
            // sent at 100.0 with a reply at 100.2 leaves lastErrerTime above lastTime, so at 110.1
            // another beat goes out. If no reply arrived, lastErrerTime stays below 100 and the
            // link is closed instead.
            if (Time.realtimeSinceStartup - lastTime > 10f)
            {
                if (lastErrerTime < lastTime)
                {
                    var time = DateTime.Now;
                    UnityEngine.Debug.LogError(time.ToString("yyyy-MM-dd HH:mm:ss") + " 心跳超时，断开连接");
                    peer.Close(false);
                }
                else
                {
                    SendHeartBeat();
                }
            }
        }

        // The maintenance countdown is only checked in the Battle and Main scenes.
        if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType != SceneType.Battle
            && SingletonTemplate<MySceneManager>.Instance.m_currentSceneType != SceneType.Main)
        {
            return;
        }

        // There is nothing to warn about when no maintenance time is set or when it has already
        // passed in server time.
        if (GameMain.Instance.m_maintainingTime <= 0 || GameMain.Instance.m_maintainingTime <= ServerTime)
        {
            return;
        }

        TimeSpan span = Utility.StampToDateTime(GameMain.Instance.m_maintainingTime) - Utility.StampToDateTime(ServerTime);

        // m_startcountDown makes the warning fire once. Nothing shown here sets it back.
        if (GameMain.Instance.m_startcountDown)
        {
            return;
        }

        // Example: with maintainingTime at 5 and maintenance 4.5 minutes away, 4.5 <= 5, so the
        // hint appears once with 5 formatted into string 15000011.
        if (span.TotalMinutes <= maintainingTime)
        {
            GameMain.Instance.m_startcountDown = true;
            UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(15000011), maintainingTime), null, null, false);
        }
    }
    /// <summary>
    /// 发送心跳包
    /// </summary>
    public void SendHeartBeat()
    {
        var req = new ReqAckHeartBeat();
        // ctime carries the local send time. The reply echoes it back next to the server's stime,
        // and OnReqAckHeartBeat uses both.
        req.ctime = Utility.Timestamp;
        RequestMessage(req);
        // Stamped after the send, so Update's timeout measures the next reply against this beat.
        lastTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 接收心跳包队列(已经计算出服务器时间和延迟情况)
    /// </summary>
    void OnReqAckHeartBeat(ReqAckHeartBeat ack)
    {
        // Any reply counts as proof the link is alive, even one whose timing is discarded below.
        lastErrerTime = Time.realtimeSinceStartup;
        var calTime = Utility.Timestamp;
        // Round trip in Utility.Timestamp units. Negative samples are dropped.
        pingDelay = calTime - ack.ctime;
        if (pingDelay < 0)
        {
            return;
        }
        // Together with the next check, only a round trip strictly shorter than the best so far
        // updates the offset, because the shortest exchange gives the tightest estimate of the
        // server time.
        if (!(pingDelay < delayTime * 1.3f))
        {
            return;
        }
        if (pingDelay >= delayTime)
        {
            return;
        }
        delayTime = pingDelay;
        // Assumes the server stamped stime halfway through the round trip. Example: ctime 1000,
        // reply at 1040 and stime 520 give ping 40, midpoint 1020 and dTime 500.
        dTime = ((ack.ctime + calTime) / 2) - ack.stime;
    }

    /// <summary>
    /// 建立连接
    /// </summary>
    /// <param name="adress">IP地址</param>
    /// <param name="port">端口号</param>
    /// <param name="id">玩家ID</param>
    /// <param name="token">玩家标识验证, 由账号系统获取</param>
    /// <param name="accountType">账号类型</param>
    public void Connect(string adress, int port, long id, string token, AccountType accountType){
        UnityEngine.Debug.Log("连接服务器成功" + adress + ":" + port);
        // An already adopted peer is closed before the new connect, so the old session is not kept
        // alongside the new one.
        if (peer != null)
        {
            //重新登录时 先断开和服务器的连接 再重新连接
            peer.Close(true);
        }

        //开始连接服务器
        client.Connect(adress, port, 3, 3f);
        // EventHandler sends the stored id and token in ReqVerifyWorld once the socket connects.
        playerId = id;
        this.token = token;
        ipAdress = adress;
        this.accountType = accountType;

        // Guest accounts keep their id in player prefs.
        if (accountType == AccountType.Guest)
        {
            //GUEST Login
            PlayerPrefData.GuestPlayerID = id.ToString();
        }
    }

    /// <summary>
    /// 向服务器请求 修改昵称和头像
    /// </summary>
    public void SendChangeAvatarMessage(string avatarId, string name)
    {
        var req = new ReqChangeNickAvatar();
        req.avatar = avatarId;
        req.name = name;
        // The reply is awaited with a timeout of 5. If no peer is adopted, nothing is sent and no
        // popup appears.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqChangeNickAvatar, AckChangeNickAvatar>(req, (ack) =>
        {
            string str;
            // On success the server's own error_result text is shown. Each failure maps to a
            // localized string, and an unlisted code shows an empty hint.
            switch (ack.error_code)
            {
                case RenameError.Success:
                    str = ack.error_result;
                    break;
                case RenameError.Timeout:
                    str = StringManager.GetString(541);
                    break;
                case RenameError.TooLong:
                    str = StringManager.GetString(540);
                    break;
                case RenameError.BadWord:
                    str = StringManager.GetString(539);
                    break;
                case RenameError.HaveSpecial:
                    str = StringManager.GetString(542);
                    break;
                default:
                    str = string.Empty;
                    break;
            }
            UIManager.ShowPopup(PopupType.HintPopup, str);
        }, 5);
    }

    /// <summary>
    /// 收到玩家信息
    /// 包括角色信息
    /// </summary>
    void OnPlayerInfo(NtfPlayerInfo ntf)
    {
        // The profile and the player data are both replaced by the server's copies.
        info = ntf.info;
        data = ntf.data;
        // A level-up is detected only after a caller has set LastLevel to a nonzero value. This
        // method never updates lastLevel, so the analytics call and the box flag repeat on each
        // notification while the level stays above it.
        if (lastLevel != 0 && info.level > lastLevel)
        {
            GameAnalytics.SetUserLevel(info.level);
            PlayerPrefData.NewBox="1";
        }
        onPlayerInfoChanged.Invoke();
    }

    /// <summary>
    /// 收到飞机列表
    /// </summary>
    void OnVehicleList(NtfVehicleList ntf)
    {
        for (int i = 0; i < ntf.list.Count; i++)
        {
            UnityEngine.Debug.Log("飞机ID  " + ntf.list[i].id);
        }
        // All four indexes are rebuilt from scratch, so vehicles or paints the server no longer
        // lists disappear here.
        setVehicle.Clear();
        setPaint.Clear();
        dictionaryPaint.Clear();
        dictionaryVehicle.Clear();
        listVehicleData = ntf.list;
        for (int i = 0; i < ntf.list.Count; i++)
        {
            // For duplicate vehicle ids the first index is kept, while the set simply absorbs the
            // repeats.
            if (!dictionaryVehicle.ContainsKey(ntf.list[i].id))
            {
                dictionaryVehicle.Add(ntf.list[i].id, i);
            }
            setVehicle.Add(ntf.list[i].id);
            RepeatedField<PaintData> paint = ntf.list[i].paint_list;
            for (int j = 0; j < paint.Count; j++)
            {
                // Paint slot 0 is kept out of the dictionary. Each stored value is the paint's
                // position inside its own vehicle's list, and the first vehicle to list an id
                // wins. Example: paints "", "P1" and "P2" give P1 → 1 and P2 → 2, while setPaint
                // also receives "".
                if (j != 0 && !dictionaryPaint.ContainsKey(paint[j].id))
                {
                    dictionaryPaint.Add(paint[j].id, j);
                }
                setPaint.Add(paint[j].id);
            }
        }
        onVehicleDataChanged.Invoke();
    }

    public bool IsVehicleExist(string id)
    {
        return setVehicle.Contains(id);
    }

    public bool IsPaintExist(string id)
    {
        return setPaint.Contains(id);
    }

    /// <summary>
    /// 根据涂装ID获取涂装的索引
    /// </summary>
    /// <returns>涂装索引</returns>
    /// <param name="paintid">涂装ID</param>
    public int GetPaintIndex(string paintid)
    {
        // Empty and unknown ids both return 0, the first paint slot, so callers cannot tell a
        // missing paint from the default one.
        int index=0;
        if (paintid == string.Empty)
        {
            index=0;
        }
        else
        {
            if (dictionaryPaint.ContainsKey(paintid))
            {
                index=dictionaryPaint[paintid];
            }
        }
        return index;
    }

    /// <summary>
    /// 收到头像信息
    /// </summary>
    void OnAvatarList(NtfAvatarList ntf)
    {
        // The list object from the notification replaces the empty list created at start.
        listAvatarData = ntf.list;
    }

    /// <summary>
    /// 收到玩家表情
    /// </summary>
    void OnEmojiList(NtfEmojiList ntf)
    {
        listEmojiData = ntf.list;
        onEmojiData.Invoke();
    }
    
    /// <summary>
    /// 收到装备的玩家表情
    /// </summary>
    void OnNtfEmojiUsing(NtfEmojiUsing ntf)
    {
        
        // Stored exactly as sent, as one string.
        emojiUsing = ntf.ids;
    }

    /// <summary>
    /// 收到玩家积分
    /// </summary>
    void OnNtfScoreList(NtfScoreList ntf)
    {
        // The total and weekly lists are rebuilt, while ScoreDataList is replaced by the whole
        // notification list, so it holds entries of every cycle.
        TotalScoreDataList.Clear();
        WeekScoreDataList.Clear();
        listScoreData = ntf.list;
        for(int i = 0; i < ntf.list.Count; i++)
        {
            if(ntf.list[i].score_cycle == ScoreCycle.Total)
            {
                TotalScoreDataList.Add(ntf.list[i]);

                // Only the PVP total entry is checked. NoScore is set the first time its used
                // rounds equal the per-day allowance, and after that clearing it is left to
                // callers.
                if (!noScoreChecked && ntf.list[i].sub_mode == GameSubMode.Pvp)
                {
                    if (ntf.list[i].scoreRoundPerDayUsed == ntf.list[i].scoreRoundPerDay)
                    {
                        NoScore = true;
                        noScoreChecked = true;
                    }
                }
            }
            else if(ntf.list[i].score_cycle == ScoreCycle.Weekly)
            {
                WeekScoreDataList.Add(ntf.list[i]);
            }
        }
    }

    /// <summary>
    /// 收到玩家勋章
    /// </summary>
    void OnNtfMedalList(NtfMedalList ntf)
    {
        // A lastMedalCount of -1 skips the comparison. Otherwise a longer list marks a new medal.
        // Example: last count 3 and a list of 4 set NewMedal.
        if(lastMedalCount!=-1&&ntf.list.Count > lastMedalCount)
        {
            PlayerPrefData.NewMedal="1";
        }
        listMedalData = ntf.list;
        onMedalData.Invoke();
    }

    /// <summary>
    /// 收到玩家战役信息
    /// </summary>
    void OnNtfCampaignList(NtfCampaignList ntf)
    {
        listCampaignData = ntf.list;
    }

    /// <summary>
    /// 战斗场景开始 加载初始场景布置信息
    /// </summary>
    void OnNtfBattleLoad(NtfBattleLoad ntf)
    {
        // Battle setup is handed straight to BattleRoom.
        Singleton<BattleRoom>.Instance.LoadBattle(ntf);
    }

    /// <summary>
    /// Public, and registered as the NtfFriendNews handler. After the branch for its type,
    /// onFriendNews is raised for every item, including types with no case here.
    /// </summary>
    public void OnFriendNews(NtfFriendNews ntf)
    {
        var news = ntf.news;
        switch (news)
        {
            case FriendNews.FriendListChanged:
                var operation = ntf.friend_operation;
                switch (operation)
                {
                    //别人申请加我好友 界面出现提示
                    case FriendOperation.Request:
                        PlayerPrefData.FriendApplySign="1";
                        break;
                    case FriendOperation.Accept:
                        PlayerPrefData.FriendSign="1";
                        break;
                    case FriendOperation.Reject:
                        break;
                    case FriendOperation.Blackname:
                        break;
                }

                break;
            case FriendNews.CancelBattleWithFriends:
                UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(996), ntf.name), null, null, false);
                break;
            case FriendNews.Chat:
                // History is kept per player id and capped at 50: adding the 51st message drops
                // the oldest.
                if (!chatData.ContainsKey(ntf.player_id))
                {
                    chatData.Add(ntf.player_id, new List<NtfFriendNews>());
                }
                chatData[ntf.player_id].Add(ntf);
                if (chatData[ntf.player_id].Count > 50)
                {
                    chatData[ntf.player_id].RemoveAt(0);
                }
                // Messages whose name differs from the player's own count as unread and raise the
                // chat flag. This reads info, so it needs a profile from OnPlayerInfo.
                if (ntf.name != info.name)
                {
                    //让好友列表上出现NEW标志
                    if (!messageCount.ContainsKey(ntf.player_id))
                    {
                        messageCount.Add(ntf.player_id, 1);
                    }
                    else
                    {
                        messageCount[ntf.player_id]++;
                    }
                    PlayerPrefData.FriendChatSign="1";
                }
                break;
            case FriendNews.BattleWithFriends:
                var str = string.Format(StringManager.GetString(992), ntf.name);
                // In a battle, the game is paused only while the player's own aircraft is between
                // Fly and Die. invitedInPVE marks the invite as pending while the choice popup is
                // open.
                if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
                {
                    if (Aircraft.Self != null
                        && Aircraft.Self.State >= BattleState.Fly
                        && Aircraft.Self.State < BattleState.Die)
                    {
                        GameMain.OnPauseGame();
                    }
                    invitedInPVE = true;
                }
                // Accepting requests to join the team, and declining sends a refusal. In a battle,
                // both choices clear invitedInPVE and resume the game.
                UIManager.ShowPopup(PopupType.ChoosePopup, str, () =>
                {
                    ReqJoinTeam(ntf.team_id);
                    if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
                    {
                        invitedInPVE = false;
                        GameMain.OnResumeGame();
                    }
                }, () =>
                 {
                     SendRefuseTeam(ntf.team_id);
                     if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
                     {
                         invitedInPVE = false;
                         GameMain.OnResumeGame();
                     }
                 }, false);
                break;
        }
        onFriendNews.Invoke(ntf);
    }

    void OnNtfTeamInfoChange(NtfTeamInfoChange ntf)
    {
        // Stored before any UI work, so the panel and the onTeamInfoChanged listeners both see the
        // latest team.
        teamInfo = ntf;
        if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Main)
        {
            MultiplayerReadyPanel mpRdPanel = null;
            // Only in the Main scene. Opening the ready panel makes it the current controller,
            // which is then read back so the team data can be pushed into it.
            UIManager.ShowUI(UIInfo.MultiplayerReadyPanel, true);

            mpRdPanel = UIManager.Instance.m_currentController.GetComponent<MultiplayerReadyPanel>();

            mpRdPanel.GetTeamData(ntf.teamID, ntf.owner, ntf.battle_info, ntf.gameSubMode);
        }
        onTeamInfoChanged.Invoke(ntf);
    }
    void OnNtfRefuseTeam(NtfRefuseTeam ntf)
    {
        onRefuseTeam.Invoke(ntf);
    }
    void OnNtfTeamChat(NtfTeamChat ntf)
    {
        onTeamChat.Invoke(ntf);
    }
    void OnNtfTeamMatch(AckTeamMatch ntf)
    {
        onTeamMatch.Invoke(ntf);
    }
    void OnNtfQuitMatch(NtfQuitMatch ntf)
    {
        onMatchError.Invoke(ntf);
    }
    void OnNtfBoxList(NtfBoxList ntf)
    {
        // Replaced by the list object from the notification.
        boxList = ntf.list;
        onBoxEvent.Invoke(ntf);
    }

    /// <summary>
    /// 玩家重复登录 服务器下发顶号信息
    /// </summary>
    /// <param name="ack">服务器下发的顶包信息</param> 
    void OnRepeatLogin(NtfRepeatLogin ack)
    {
        // Only TokenFaild is handled: the caches are cleared, the peer is closed and a hint is
        // shown. Other codes are ignored.
        switch (ack.error_code)
        {
            //验证服务器失败 清除数据
            case ConnectError.TokenFaild:
                ClearMemory();
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(669), null, null, false);
                break;
        }
    }

    /// <summary>
    /// 收到新勋章
    /// </summary>
    void OnNtfNewMedal(NtfNewMedal ntf)
    {
        onNewMedalEvent.Invoke(ntf);
    }

    /// <summary>
    /// 收到排位奖励
    /// </summary>
    void OnReqAckRankAward(NtfRankAwardList ntf)
    {
        // The list is stored and announced before the analytics loop runs.
        rankAwardList = ntf.list;
        onRankAwardEvent.Invoke(ntf);
        for (int i = 0; i < ntf.list.Count; i++)
        {
            Debug.Log(ntf.list[i].id);
            RankAwardConfig c = ConfigManager.GetRankAwardConfig(ntf.list[i].id);
            // The source defaults to a system reward and is refined by the config ID prefix. Gold
            // is reported as an int, and a non-empty avatar is reported as one item.
            Umeng.GA.BonusSource source;
            source = Umeng.GA.BonusSource.系统奖励;
            if (c.ID.StartsWith("ARewardSeason"))
            {
                source = Umeng.GA.BonusSource.赛季奖励;
            }
            else if (c.ID.StartsWith("ARewardWeek"))
            {
                source = Umeng.GA.BonusSource.每周奖励;
            }
            if (c.Gold > 0)
            {
                GameAnalytics.Bonus((int)c.Gold, source);
            }
            if (c.Avatar != string.Empty)
            {
                GameAnalytics.Bonus(c.Avatar, 1, 0, source);
            }
        }
    }

    /// <summary>
    /// 收到僚机
    /// </summary>
    void OnNtfWingmanList(NtfWingmanList ntf)
    {
        listWingmanData = ntf.list;
        onWingmanDataEvent.Invoke(ntf);
    }

    void OnReqAckGuidance(ReqAckGuidance ntf)
    {

    }

    /// <summary>
    /// 收到邮件消息
    /// </summary>
    void OnNtfPostHint(NtfPostHint ntf)
    {
        // Two separate prefs flags are set for new mail.
        PlayerPrefData.NewPost = "1";
        PlayerPrefData.ServiceHint = "1";
    }

    /// <summary>
    /// 收到玩家匹配信息
    /// 玩家与玩家匹配
    /// </summary>
    void OnNtfPlayerMatching(NtfPlayerMatching ntf)
    {
        // Accepting marks auto matching, leaves the team the ready panel is showing, creates a PVP
        // team and opens the ready panel with the reply. Declining does nothing.
        UIManager.ShowPopup(PopupType.ChoosePopup, ntf.name + StringManager.GetString(20000072), () =>
        {
            IsAutoMatching = true;
            if (UIManager.Instance.m_currentController.panelInfo.path == UIInfo.MultiplayerReadyPanel.path)
            {
                MultiplayerReadyPanel currentPanel = UIManager.Instance.m_currentController.GetComponent<MultiplayerReadyPanel>();
                currentPanel.ReqQuitTeam();
            }
            ReqCreateTeam req = new ReqCreateTeam();
            req.gameSubMode = GameSubMode.Pvp;
            Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqCreateTeam, AckCreateTeam>(req, (ack) =>
            {
                UIManager.ShowUI(UIInfo.MultiplayerReadyPanel, true);
                // After ShowUI, the new panel is read from m_NoPopcurrentController.
                MultiplayerReadyPanel mpRdPanel = UIManager.Instance.m_NoPopcurrentController.GetComponent<MultiplayerReadyPanel>();
                mpRdPanel.GetTeamData(ack.teamID, ack.owner, ack.battle_info, GameSubMode.Pvp);
            }, 5);

        }, null);
    }

    /// <summary>
    /// 从飞机列表中查找指定id的飞机数据
    /// </summary>
    public VehicleData GetVehicleData(string aircraftId)
    {
        // A linear scan that returns the first vehicle with the id, or null. dictionaryVehicle is
        // not consulted.
        VehicleData data = null;
        for (int i = 0; i < listVehicleData.Count; i++)
        {
            if (listVehicleData[i].id == aircraftId)
            {
                data = listVehicleData[i];
                break;
            }
        }
        return data;
    }
    /// <summary>
    /// 掉线后清除数据
    /// </summary>
    public void LoginAfterDisconnect()
    {
        // Clears only while a peer is still held. Once Close has dropped it, this does nothing.
        if (peer != null)
        {
            ClearMemory();
        }
    }
    /// <summary>
    /// 主动退出登录
    /// </summary>
    public void ExitLogin()
    {
        // The flag is set before clearing, so a later Close in EventHandler loads Login. No shown
        // code resets it.
        isExitLogin = true;
        ClearMemory();
    }
    /// <summary>
    /// 语言切换
    /// </summary>
    public void SwitchLanguage()
    {
        // Set before clearing so that a later Close loads Login. No shown code resets
        // isSwitchlanguage.
        isSwitchlanguage=true;
        ClearMemory();
    }

    /// <summary>
    /// 添加好友
    /// </summary>
    /// <param name="targetid">目标玩家ID</param>
    public void ReqAddFriend(long targetid)
    {
        var req = new ReqProcessFriend();
        req.operation = FriendOperation.Request;
        req.id = targetid;
        // Uses the default timeout of 5. Success shows nothing, each listed error maps to its own
        // string, and any other code maps to a generic one.
        RequestAndReceiveMessage<ReqProcessFriend, AckProcessFriend>(req, (error) =>
        {
            switch (error.error_code)
            {
                case FriendError.Success:
                    break;
                case FriendError.AlreadyFriend:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(469), null, null, false);
                    break;
                case FriendError.ExceedMaxCount:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(471), null, null, false);
                    break;
                case FriendError.NoSuchPlayer:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(466), null, null, false);
                    break;
                case FriendError.BlackNameFaild:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(470), null, null, false);
                    break;
                default:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(278), null, null, false);
                    break;
            }
        });
    }

    /// <summary>
    /// 请求加入多人综合战
    /// </summary>
    /// <param name="teamId">需要加入的队伍ID</param>
    public void ReqJoinTeam(long teamId)
    {
        ReqJoinTeam reqInfo = new ReqJoinTeam();
        reqInfo.teamID = teamId;
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqJoinTeam, AckJoinTeam>(reqInfo, (ack) =>
        {
            // On success inside a battle, the reply is kept in JoinTeamInfo, IsPVEToPVP is set and
            // the Main scene is loaded with the ready panel chosen as the window. Outside a battle
            // the panel opens at once. Unlisted errors show nothing.
            switch (ack.msg)
            {
                case TeamError.Success:
                    if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
                    {
                        joinTeamInfo = ack;
                        isPVEToPVP = true;
                        GlobalData.windowType = WindowType.MultiplayerReadyPanel;
                        SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Main);
                    }
                    else
                    {
                        UIManager.ShowUI(UIInfo.MultiplayerReadyPanel, true);
                        MultiplayerReadyPanel mpRdPanel = null;

                        mpRdPanel = UIManager.Instance.m_NoPopcurrentController.GetComponent<MultiplayerReadyPanel>();
                        mpRdPanel.GetTeamData(ack.teamID, ack.owner, ack.battle_info, ack.gameSubMode);
                    }
                    break;
                case TeamError.OutRange:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(20000077), null, null, false);
                    break;
                case TeamError.NoJoin:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(20000075), null, null, false);
                    break;
                case TeamError.LowAircraft:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(20000182), null, null, false);
                    break;
            }
        }, 5);
    }

    /// <summary>
    /// 拒绝组队邀请
    /// </summary>
    void SendRefuseTeam(long teamId)
    {
        var ntf = new NtfRefuseTeam();
        ntf.teamID = teamId;
        // Reads PlayerInfo.name, which is null after ClearMemory until a new profile arrives.
        ntf.name = PlayerInfo.name;
        RequestMessage(ntf);
    }

    /// <summary>
    /// 发送请求
    /// </summary>
    public bool RequestMessage<M>(M message) where M : IMessage
    {
        // peer stays null until verification is accepted, so sends made while connecting log an
        // error and return false.
        if (peer == null)
        {
            Debug.LogError("当前还未连接");
            return false;
        }
        else
        {
            return peer.Request(message);
        }
    }

    /// <summary>
    /// 事件处理方法
    /// </summary>
    void EventHandler(PeerEventType type, IPeer peer){
        // The peer argument is the new connection. It is stored in the field only by the
        // verification reply below.
        switch (type)
        {
            case PeerEventType.ConnectSucceed:
                var req = new ReqVerifyWorld();
                req.id = playerId;
                req.token = token;
                // Verifies with the id and token stored by Connect, waiting up to 10 for the
                // reply.
                peer.RequestAndReceive<ReqVerifyWorld, AckVerifyWorld>(req, ack =>
                {
                    switch (ack.error_code)
                    {
                        case ConnectError.Success:
                            this.peer = peer;
                            // Setting both times to 0 makes the timeout test false. Once more than
                            // 10 real seconds have passed since startup, the next Update sends a
                            // heartbeat.
                            lastErrerTime = lastTime = 0f;
                            GameAnalytics.Login(req.id);
                            // With no role yet, role creation opens. Otherwise the Guided bit in
                            // PlayerData.flags chooses between guidance and the Main scene, so an
                            // NtfPlayerInfo must already have set PlayerData.
                            if (string.IsNullOrEmpty(ack.roles))
                            {
                                UIManager.ShowUI(UIInfo.CreatRolePanel, true);
                                GameAnalytics.SetUserLevel(1);
                            }
                            else if ((PlayerManager.Instance.PlayerData.flags & (long)PlayerState.Guided) != (long)PlayerState.Guided)
                            {
                                SingletonTemplate<MySceneManager>.Instance.StartGuidance();
                            }
                            else
                            {
                                SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Main);
                            }
                            break;
                        // Tokenfailure still adopts the peer but does not change the scene. Any
                        // other code leaves peer null.
                        case ConnectError.Tokenfailure:
                            this.peer = peer;
                            lastErrerTime = lastTime = 0f;
                            break;
                    }
                    // Runs for every verification reply, whatever its code. With no adopted peer
                    // the resend below returns false and the saved result stays.
                    if (PlayerPrefData.ReqSingleGameEnd != string.Empty)
                    {
                        // The saved result is a length-delimited protobuf stored as Base64 text.
                        var stream = new MemoryStream(Convert.FromBase64String(PlayerPrefData.ReqSingleGameEnd));
                        // The parsed result is resent to the server as a normal request.
                        var reqSGE = ReqSingleGameEnd.Parser.ParseDelimitedFrom(stream);
                        stream.Close();
                        RequestAndReceiveMessage<ReqSingleGameEnd, AckSingleGameEnd>(reqSGE, (s) =>
                        {
                            if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
                            {
                                GameAnalytics.FinishLevel(reqSGE.singleID, s.award.basic_stars > 0);
                                Debug.Log("单机战斗结算");
                                // The saved result is cleared only once the server answers, so a
                                // resend that gets no reply keeps it for the next login.
                                PlayerPrefData.ReqSingleGameEnd = string.Empty;
                                if (s.award.gold > 0)
                                {
                                    GameAnalytics.Bonus(s.award.gold, Umeng.GA.BonusSource.通关奖励);
                                }
                                // The battle-over panel runs as a coroutine, given a callback that
                                // raises onSingleGameEnd with the reply.
                                StartCoroutine(Singleton<BattleRoom>.Instance.ShowBattleOverPanel(() => {
                                    Singleton<BattleRoom>.Instance.onSingleGameEnd.Invoke(s);
                                }));
                            }
                            else
                            {
                                PlayerPrefData.ReqSingleGameEnd = string.Empty;
                            }
                        }, 5);
                    }
                }, 10);
                return;
            case PeerEventType.ConnectFailed:
                // The error popup appears only once the client has stopped retrying, and closing
                // it returns to Login.
                if (!client.IsRetrying())
                {
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(995), () =>
                     {
                         SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
                     }, null, false);
                }
                return;
            case PeerEventType.Close:
                // Dropping the peer first makes every send fail and IsConnected false from here
                // on.
                this.peer = null;
                // While the client is still retrying, only a hint is shown, and only outside
                // battle.
                if (client.IsRetrying())
                {
                    if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType != SceneType.Battle)
                    {
                        UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(993), null, null, false);
                    }
                    return;
                }
                if (isExitLogin || isSwitchlanguage)
                {
                    SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
                    return;
                }
                // Otherwise a reachable network offers a reconnect through LoginManager, and no
                // network goes straight to Login.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(994), () =>
                     {
                         SingletonTemplate<LoginManager>.Instance.Reconnect(true);
                     }, null, false);
                }
                else
                {
                    SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
                }
                return;
            case PeerEventType.ConnectProcessing:
                // The lock panel is shown while connecting and closed by either reconnect outcome.
                UIManager.ShowUI(UIInfo.UILockPanel, true);
                return;
            case PeerEventType.ReconnectSucceed:
                UIManager.CloseUI(UIInfo.UILockPanel);
                return;
            case PeerEventType.ReconnectFailed:
                UIManager.CloseUI(UIInfo.UILockPanel);
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(996), null, null, false);
                return;
        }
    }

    /// <summary>
    /// 发送请求 并处理收到的回复
    /// </summary>
    public bool RequestAndReceiveMessage<M1,M2>(M1 message, Action<M2> callback, float timeout = 5) where M1 : IMessage where M2 : IMessage<M2>, new()
    {
        // Returns false without sending when no peer is adopted, and otherwise the peer's own
        // result. M2 must be constructible so the reply can be parsed into it.
        if (peer == null)
        {
            Debug.LogError("当前还未连接");
            return false;
        }
        return peer.RequestAndReceive<M1,M2>(message, callback, timeout);
    }

    /// <summary>
    /// 把等待返回包的回调函数释放掉
    /// 主要是加入战斗点击返回等情况时 回调函数还存在会导致userInfo被置为特定的值
    /// </summary>
    public void CancelCallback()
    {
        // Does nothing when no peer is adopted.
        if(peer != null)
        {
            peer.CancelCallback();
        }
    }

    /// <summary>
    /// 停止匹配
    /// </summary>
    public void StopMatch(long team_id)
    {
        ReqTeamQuitMatch reqInfo = new ReqTeamQuitMatch();
        reqInfo.team_id = team_id;
        // Sent one-way; no reply is awaited.
        RequestMessage<ReqTeamQuitMatch>(reqInfo);
    }
	
    /// <summary>
    /// 更新服务器的排行榜数据
    /// </summary>
    public void UpdateTopRank(GameSubMode subMode,ScoreCycle scoreCycle)
    {
        if (peer == null) // 还没有连接上服务器
        {
            return;
        }

        float threshold;

        threshold = -600f;

        float lastUpdateTime;
        // A sub-mode never requested before starts at 600. With threshold -600, the early return
        // needs the stored time to be more than 600 ahead of Time.time. On a first call Time.time
        // - 600 < -600 would need a negative Time.time, so the request goes out.
        if (!mapLastUpdateTime.TryGetValue(subMode, out lastUpdateTime))
        {
            lastUpdateTime = -threshold;
        }

        if (Time.time - lastUpdateTime < threshold)
        {
            return;
        }

        // The time is recorded before the reply arrives, whether or not one comes.
        mapLastUpdateTime[subMode] = Time.time;

        ReqTopRank req = new ReqTopRank();

        req.rank_type = subMode;
        req.scoreType = scoreCycle;

        peer.RequestAndReceive<ReqTopRank, AckTopRank>(req, ack =>
        {
            // The list is stored under the requested subMode, while the event carries the rank
            // type from the reply.
            topRank[subMode] = ack.list;
            onTopRank.Invoke(ack.rank_type);
        },3);
    }

    /// <summary>
    /// 从广播的排行榜数据中获取自己的名次
    /// </summary>
    /// <returns>名次 没上榜返回-1</returns>
    /// <param name="listTopRankInfo"></param>
    public int GetRankNum(RepeatedField<TopRankInfo> listTopRankInfo)
    {
        // The rank is 1-based. Example: the player's id at index 2 gives 3, and absence gives -1.
        int rankNum = -1;

        for (int i = 0; i < listTopRankInfo.Count; i++)
        {
            if (listTopRankInfo[i].player_info.id == playerId)
            {
                rankNum = i+1;
                break;
            }
        }

        return rankNum;
    }

    /// <summary>
    ///  根据飞机的ID获取机型信息
    /// </summary>
    public AircraftInfo GetAircraftInfo(string id)
    {
        VehicleData vehicleData;
        AircraftInfo info;
        PaintData paintData;
        vehicleData = new VehicleData();
        // There is no break, so with duplicate ids the last match wins. An unmatched id leaves a
        // fresh VehicleData whose id is the protobuf default empty string, and null is returned.
        for (int i = 0; i < listVehicleData.Count; i++)
        {
            if (id == listVehicleData[i].id)
            {
                vehicleData = listVehicleData[i];
            }
        }
        if (vehicleData.id == String.Empty)
            return null;
        info = new AircraftInfo();
        info.aircraft_id = vehicleData.id;
        // The paint comes from the vehicle's paint_list at paint_index.
        paintData = vehicleData.paint_list[vehicleData.paint_index];
        info.paint = paintData.id;
        info.color = paintData.current_color;
        info.wingman = vehicleData.wingmanID;
        return info;
    }

    /// <summary>
    ///  根据机型等级获取机型参数
    /// </summary>
    public AircraftParam GetAircraftParam(string id, int level)
    {
        // The config key is id + "_" + level, so "TNT0003" and 2 give "TNT0003_2". A missing
        // config returns null.
        string str = id + "_" + level.ToString();
        AircraftAttrConfig aircraftAttrConfig = ConfigManager.GetAircraftAttrConfig(str);
        if (aircraftAttrConfig == null)
        {
            return null;
        }
        Protocols.AircraftParam result = new Protocols.AircraftParam();
        // Each stat is cast to int. A fractional value is truncated toward zero, so 12.7 becomes
        // 12.
        result.attack = (int)aircraftAttrConfig.Attack;
        result.max_hp = (int)aircraftAttrConfig.MaxHP;
        result.attack_speed = (int)aircraftAttrConfig.AttackSpeed;
        result.boost_use = (int)aircraftAttrConfig.BoostUse;
        result.boost_power = (int)aircraftAttrConfig.BoostPower;
        result.stability = (int)aircraftAttrConfig.Stability;
        result.max_speed = (int)aircraftAttrConfig.MaxSpeed;
        result.max_acceleration = (int)aircraftAttrConfig.MaxAcceleration;
        result.maneuverability = (int)aircraftAttrConfig.Maneuverability;
        result.aim_lockTime = (int)aircraftAttrConfig.AimLockTime;
        result.aim_range = (int)aircraftAttrConfig.AimRange;
        return result;
    }
}

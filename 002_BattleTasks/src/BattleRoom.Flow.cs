/*
 * Runs the battle's network flow and ties it to scenes and UI: heartbeats, connecting to the
 * battle server, verify, load, start and finish messages, and single-player campaign start and end
 * requests. LoadBattle stores the battle id, token and load notification. A successful
 * Ack_VerifyBattle then passes that stored notification to StartPvP, and GameInfo.gameType decides
 * which branch Ack_BattleStart takes. Ack_FinishLine and PVEFinish share isFirstPlayerFinished, so
 * each starts GameFinish only while it is false and then sets it. StopCampaign keeps a Base64 copy
 * of its end request in PlayerPrefData until the server answers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using System.Collections;
using DG.Tweening;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Protocols;
using System.Runtime.CompilerServices;
using System.Text;
using Google.Protobuf;

public partial class BattleRoom : Singleton<BattleRoom>
{

    /// <summary>
    /// Uses Time.realtimeSinceStartup, which ignores Time.timeScale, and sends the client's
    /// Utility.Timestamp as ctime.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SendHeartBeat()
    {
        lastEscapeCheckTime = Time.realtimeSinceStartup;
        ReqAckHeartBeat pakcet = new ReqAckHeartBeat();
        pakcet.ctime = Utility.Timestamp;
        m_peer.Request(pakcet);
    }

    /// <summary>
    /// Records the reply on the same realtime clock that SendHeartBeat uses for
    /// lastEscapeCheckTime, so the two readings can be compared.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Ack_HeartBeat(ReqAckHeartBeat a)
    {
        lastHeartBeatRecivedAt = Time.realtimeSinceStartup;
    }

    #region battle

    /// <summary>
    /// Any previous peer is closed before connecting to the server named in the notification. The
    /// battle id, token and whole notification are kept for the later verify step.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadBattle(NtfBattleLoad ack)
    {
        Debug.Log("BattleServerIP:" + ack.battlesvr_ip + "---BattlePort:" + ack.battlesvr_port);

        // clear last peer
        if (m_peer != null)
        {
            m_peer.Close(true);
        }
        m_client.Connect(ack.battlesvr_ip, ack.battlesvr_port, 3, 3f);
        // Ack_BattleStart reads this value to choose the PVP branch.
        GameInfo.gameType = GameType.PVP;
        m_battle_id = ack.battle_id;
        m_battle_token = ack.token;
        m_battle_load = ack;
    }

    /// <summary>
    /// Success starts PvP with the notification saved by LoadBattle. RoomFull shows a popup. Any
    /// other error code does nothing here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Ack_VerifyBattle(AckVerifyBattle a)
    {
        if (a.error_code == BattleError.Success)
        {
            SingletonTemplate<MySceneManager>.Instance.StartPvP(m_battle_load);
        }
        else if (a.error_code == BattleError.RoomFull)
        {
            // When connected and already in the battle scene, OK always returns to the main scene.
            // Otherwise the "match full" popup goes back to main only if the player is still
            // connected when OK is pressed.
            if (Singleton<PlayerManager>.Instance.IsConnected() && SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
            {
                UIManager.ShowPopup(PopupType.OK, StringManager.GetString("pvp broken nunknown"), () =>
                {
                    MySceneManager.Instance.LoadScene(SceneType.Main);
                }
                , null, false);
            }
            else
            {
                UIManager.ShowPopup(PopupType.OK, StringManager.GetString("match full"), () =>
                {
                    if (Singleton<PlayerManager>.Instance.IsConnected())
                    {
                        SingletonTemplate<MySceneManager>.Instance.LoadScene(SceneType.Main);
                    }
                }
                , null, false);
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Ack_LoadReady(NtfLoadReady a)
    {
        onLoadBattleSceneEvent.Invoke(a);
    }

    /// <summary>
    /// PVP starts the game at the server's launch time. PVE only restarts a countdown.
    /// onBattleStart fires for every game type, and a heartbeat is then sent through PlayerManager.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Ack_BattleStart(NtfBattleStart a)
    {
        if (GameInfo.gameType == GameType.PVP)
        {
            StartGame(a.launch_time, a.keeper_id);

            // Players who dropped before the start are shown disconnected only after StartGame, so
            // it acts on the spawned units.
            for (int i = 0; i < m_disconnectedPlayerIDList.Count; i++)
            {
                SetDisconnected(m_disconnectedPlayerIDList[i]);
            }
        }
        else if (GameInfo.gameType == GameType.PVE)
        {
            // Converts the milliseconds left into whole seconds. For example, a 4500 ms gap gives
            // 4.5, and Math.Round's default to-even rounding turns that into 4.
            var t = (int)Math.Round((double)((a.next_out_time - Utility.Timestamp) / 1000.0f), 0);
            Debug.LogWarning("restart timer" + t);
            StartCoroutine(CountDownTimer(t));
        }

        onBattleStart.Invoke();

        Singleton<PlayerManager>.Instance.SendHeartBeat();

    }

    /// <summary>
    /// Each effect prefab is instantiated and kept alive to the end of a frame. Both instances are
    /// then destroyed, so nothing stays in the scene.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator PreloadSkills()
    {
        var objp = UnityEngine.Object.Instantiate(AssetManager.LoadAsset("SingleAssets/vfx_skill_csp_0706/skill_csp_0706_01", typeof(GameObject)));
        yield return new WaitForEndOfFrame();
        var objp2 = UnityEngine.Object.Instantiate(AssetManager.LoadAsset("SingleAssets/skill_yunshi/eff_skill_yunshi_01", typeof(GameObject)));
        yield return new WaitForEndOfFrame();

        Destroy(objp);
        Destroy(objp2);
    }

    /// <summary>
    /// Yielding on the nested coroutine makes a caller that yields on this one wait until the
    /// aircraft is created.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator SpawnAircraft(int index, bool enemy, PlayerBattleInfo item)
    {
        yield return StartCoroutine(CreateAircraft(item, index, enemy));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator SpawnKeeper()
    {
        yield return StartCoroutine(SetupKeeper());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator SpawnTurrets()
    {
        yield return StartCoroutine(SetupTurrets());
    }

    /// <summary>
    /// Only a local aircraft that is flying and not Invincible dies on a Hit event. An AI aircraft
    /// behind the self player by distance is spared. A kill is applied locally and then reported to
    /// the server.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnEnterMapEvent(GameObject a, MapEventType b)
    {
        Aircraft aircraft = a.GetComponent<Aircraft>();

        if (!aircraft)
        {
            return;
        }

        if (aircraft.IsNetPlayer())
        {
            return;
        }

        if (b != MapEventType.Hit)
        {
            return;
        }

        if (aircraft.State != BattleState.Fly || aircraft.HasState(BufferState.Invincible))
        {
            return;
        }

        if (aircraft.IsAIPlayer() && aircraft.Distance < Aircraft.Self.Distance)
        {
            return;
        }

        aircraft.KillBy(null, null, DeathType.Ninja);
        SendDeath(aircraft);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void SendDeath(Aircraft aircraft)
    {
        // The packet carries only the victim's id and the Ninja death type, with no killer.
        Protocols.NtfDeath packet = new Protocols.NtfDeath();
        packet.idfrom = aircraft.IdentID;
        packet.DeathType = DeathType.Ninja;

        this.NotifyMessage(packet);
    }

    /// <summary>
    /// Energy and boost level apply to every aircraft found, including the controlled one and AI.
    /// Rotation and movement apply only to the other networked aircraft.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Ack_PlayerMove(NtfPlayerMove a, bool isback = false)
    {
        long id;
        Aircraft aircraft;

        id = a.mover;
        aircraft = GetUnitByID(id) as Aircraft;

        if (aircraft == null)
        {
            return;
        }

        aircraft.Energy = a.mp;

        aircraft.SetSpeedUpLevel(a.boost);
        if (aircraft == m_control)
        {
            return;
        }

        if (aircraft.IsAIPlayer())
        {
            return;
        }

        // Quaternion components arrive scaled by 100, so a backCameraX of 70 becomes 0.7.
        aircraft.WingPlaneRotate(new Quaternion(a.backCameraX / 100f, a.backCameraY / 100f, a.backCameraZ / 100f, a.backCameraW / 100f), a.usebackCamera);

        // Movement is passed to the DummyAircraft component. If the component is missing, an error
        // is logged and the move is dropped.
        DummyAircraft a1 = aircraft.GetComponent<DummyAircraft>();
        if (a1 != null)
            a1.Ack_Move(a);
        else
            Debug.LogError("aerror");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    IEnumerator AircraftMoveOutOfSync(NtfPlayerMove a, bool isback, Aircraft aircraft)
    {
        yield return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Ack_FinishLine(NtfFinishLine a)
    {
        // The keeper is activated just before it is destroyed, and the reference is cleared so
        // later checks see it as gone.
        if (m_Keeper)
        {
            m_Keeper.gameObject.SetActive(true);
            Destroy(m_Keeper.gameObject);
            m_Keeper = null;
        }

        Aircraft airplane = GetUnitByID(a.idfrom) as Aircraft;

        if (airplane != null)
        {
            airplane.TotleTime = a.total_time;
            // A total_time of zero or less is passed to DoFinish as a failed finish, along with
            // the server's rank.
            airplane.DoFinish(a.total_time > 0, a.rank);
            RaceRank();
        }

        if (isFirstPlayerFinished == false)
        {
            isFirstPlayerFinished = true;
            UnityEngine.Debug.LogFormat("Ack_FinishLine[{0}]", Singleton<PlayerManager>.Instance.ServerTime);

            // The wait constant is divided by 1000 and cast to int, which truncates it to whole
            // seconds.
            StartCoroutine(GameFinish(Singleton<PlayerManager>.Instance.ServerTime, (int)(GlobalVar.Const.FinishWaitTime / 1000)));
        }

        // Only the local player's finish records m_finishShowTime and opens the result panel, with
        // no callback.
        if (airplane != null && airplane.IsSelfPlayer())
        {
            m_finishShowTime = Time.time;
            StartCoroutine(ShowBattleOverPanel(null));
        }
    }

    /// <summary>
    /// Does nothing outside PVE. In test mode it only flags TestOver for the self player and
    /// returns before ranking. The shared finish countdown runs only in the Normal, Endless and
    /// TimeLimit sub-modes. The self player's run is ended unless the sub-mode is GroupTeam.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PVEFinish(Aircraft airplane, bool ok)
    {
        if (GameInfo.gameType != GameType.PVE)
        {
            return;
        }

        if (SingletonTemplate<MySceneManager>.Inst().Test)
        {
            if (airplane.IsSelfPlayer())
            {
                SingletonTemplate<MySceneManager>.Inst().TestOver = true;
            }
            return;
        }

        RaceRank();

        if (GameInfo.subMode == GameSubMode.Normal || GameInfo.subMode == GameSubMode.Endless || GameInfo.subMode == GameSubMode.TimeLimit)
        {
            if (isFirstPlayerFinished == false)
            {
                isFirstPlayerFinished = true;
                StartCoroutine(GameFinish(Singleton<PlayerManager>.Instance.ServerTime, (int)(GlobalVar.Const.FinishWaitTime / 1000)));
            }
        }

        if (airplane.IsSelfPlayer() && GameInfo.subMode != GameSubMode.GroupTeam)
        {
            StopCampaign(ok, false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartCampaign(CampaignConfig config)
    {
        ReqSingleGameStart req;
        req = new ReqSingleGameStart();
        req.campaign_id = config.ID;

        // On the reply, the prop configuration from the scene manager's current campaign config,
        // if there is one, is copied into the new config before PVE starts.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage< ReqSingleGameStart, AckSingleGameStart>(req, (msg) => {

            if (SingletonTemplate<MySceneManager>.Instance.m_campaignConfig != null)
            {
                config.propConfig = SingletonTemplate<MySceneManager>.Instance.m_campaignConfig.propConfig;
            }
            SingletonTemplate<MySceneManager>.Instance.StartPVE(config);
        }, 5);
    }

    /// <summary>
    /// Collects the self aircraft's stats and the PVE manager's rates into the end request. It
    /// reads m_campaignConfig.ID, so a campaign config must already be set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StopCampaign(bool ok, bool quit)
    {
        m_finishShowTime = Time.time;
        var mainAircraft = Aircraft.Self;
        Singleton<NpcManager>.Instance.Clear();

        ReqSingleGameEnd req = new ReqSingleGameEnd();
        req.singleID = SingletonTemplate<MySceneManager>.Instance.m_campaignConfig.ID;

        BattleResult battleResult = new BattleResult();

        battleResult.death = mainAircraft.Deaths;
        battleResult.kill = mainAircraft.Kills;
        battleResult.impact = mainAircraft.Impact;
        battleResult.escape = mainAircraft.Escape;
        battleResult.distance = (int)mainAircraft.Distance;
        battleResult.rank = mainAircraft.Rank;
        battleResult.total_time = (int)mainAircraft.TotleTime;
        battleResult.kill_rate = SingletonTemplate<PVEGameModeManager>.Instance.DestructionRate;
        battleResult.lead_time = (int)SingletonTemplate<PVEGameModeManager>.Instance.MaxLeadTime;

        // A failed run is reported with a total_time of 0.
        if (!ok)
        {
            battleResult.total_time = 0;
        }

        req.result = battleResult;

        if (quit)
        {
            // battleResult is the same object already placed in req.result, so this -1 reaches the
            // server. A quit is sent without saving a copy and without waiting for an answer.
            battleResult.total_time = -1;
            Singleton<PlayerManager>.Instance.RequestMessage(req);
            return;
        }

        // The request is saved before it is sent, so the copy remains in PlayerPrefData until the
        // answer handler empties it.
        var mem = new MemoryStream();
        req.WriteDelimitedTo(mem);
        // The delimited bytes are kept as Base64 text, which restores them exactly.
        PlayerPrefData.ReqSingleGameEnd = Convert.ToBase64String(mem.ToArray());
        mem.Close();

        // The answer clears the saved copy and opens the results with it, as the re-sent copy's answer does.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSingleGameEnd, AckSingleGameEnd>(req, (msg) =>
        {
            Singleton<NpcManager>.Instance.Clear();
            PlayerPrefData.ReqSingleGameEnd = string.Empty;
            StartCoroutine(ShowBattleOverPanel(() => onSingleGameEnd.Invoke(msg)));
        }, 10);
    }

    #endregion

    #region common

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void KnockOutCoutDown(long basetime, bool isfirst = false)
    {
        // Starts the countdown coroutine and returns without waiting for it to finish.
        StartCoroutine(KnockoutCountDown(basetime, isfirst));
    }

    #endregion

}

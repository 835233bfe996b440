/*
 * Keeps the client side of one networked battle: a socket client that verifies the battle on
 * connect, routes each server message type to its handler, and shows reconnect or disconnect
 * popups when the link drops. Outgoing traffic goes through Request and NotifyMessage, which need
 * the peer stored by the connect callback. Update refreshes race or arena ranks, runs turret
 * respawn checks and sends heartbeats, closing the link when replies stop. AutoSpeedFactor slowly
 * tunes the speed of the AI aircraft from the local player's rank.
 */
using Google.Protobuf;
using Protocols;
using SharpServer;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public partial class BattleRoom : Singleton<BattleRoom>
{
	public CountDownEvent onCountDown = new CountDownEvent();
	public SingleGameEndEvent onSingleGameEnd = new SingleGameEndEvent();
	public BattleEndEvent onBattleEnd = new BattleEndEvent();
	public LoadBattleSceneEvent onLoadBattleSceneEvent = new LoadBattleSceneEvent();
	public BattleStartEvent onBattleStart = new BattleStartEvent();
	public NewMedalEvent onNewMedalEvent = new NewMedalEvent();

	long m_battle_id;
	string m_battle_token;
	/// <summary>
	/// Stays null until a load message is stored, so PVPAI reports 0 before then.
	/// </summary>
	NtfBattleLoad m_battle_load;

	private System.Collections.Generic.List<long> m_load_ready_ids;

	// 飞机
	public List<Aircraft> m_aircraftsUnsorted = new List<Aircraft>();
	public System.Collections.Generic.List<Aircraft> m_aircrafts = new List<Aircraft>();

	public System.Collections.Generic.List<Turret> Turrets { get { return m_turrets; } }

	private List<Turret> m_turrets = new List<Turret>();

	public long GameBeginTime { get { return m_game_begin_time; } }
	public bool IsBattleEnd { get { return m_is_battle_end; } set { m_is_battle_end = value; } }

	/// <summary>
	/// Speed factor pushed to AI aircraft; moves in 0.05 steps and is clamped to at least 0.8.
	/// </summary>
	private float m_cool_down_time;
	/// <summary>
	/// Time.time at which the local player's current spell in first place began; 0 means no timer
	/// is running.
	/// </summary>
	private float m_1stCoolDownStartTime;
	/// <summary>
	/// The same kind of timer for spells in last place.
	/// </summary>
	private float m_lastCoolDownClearTime;

	private Keeper m_Keeper;
	private AircraftControl m_control;

	public bool isFirstPlayerFinished;
	private float m_accele_time;
	private float m_accele_strongegy;
	private float m_accele_start;

	public int playerCount;

	private long m_game_begin_time;

	GameObject m_localBattleBird;

	private bool m_is_battle_end;

	public long KeeperId;

	private System.Collections.Generic.List<long> m_player_id_list;

	public int PVPAI
	{
		get
		{
            // Falls back to level 0 while no battle load has been received.
            if ( m_battle_load != null )
			    return m_battle_load.AILevel;
            return 0;
		}
	}

	private Client m_client;
	private IPeer m_peer;

	public void Init()
	{
		// The connect callback is the only code shown that sets m_peer, so nothing can be sent
		// until a connection succeeds. m_battle_id and m_battle_token must already hold the
		// battle's values, because they are copied into the verify request there.
		m_client = new Client("BATTLE_CLIENT", 64 * 1024, 64 * 1024, 32 * 1000,
			  delegate (PeerEventType a, IPeer b)
			  {
				  if (a == PeerEventType.Connected)
				  {
					  m_peer = b;
					  // Zeroing both times lets the first heartbeat check in Update see an equal
					  // pair and send a heartbeat rather than close the link.
					  lastHeartBeatRecivedAt = lastEscapeCheckTime = 0f;

					  var req = new ReqVerifyBattle();
					  req.battle_id = m_battle_id;
					  req.player_id = PlayerManager.Instance.PlayerID;
					  req.token = m_battle_token;

					  b.Request(req);
				  }
				  else if (a == PeerEventType.Error)
				  {
					  // Errors after the battle ends, or during an automatic retry, show no popup.
					  if (IsBattleEnd)
					  {
						  return;
					  }
					  if (m_client.IsRetrying())
					  {
						  return;
					  }
					  UIManager.ShowPopup(PopupType.ConfirmPopup, StringManager.GetString("STRING_CONNECT_FAILED"),
						  OnRelogin);
				  }
				  else if (a == PeerEventType.Unconnected)
				  {
					  UnityEngine.Debug.LogWarning("class BattleRoom m_client.Connect() when requeset reject");
					  // With the peer cleared, Request and NotifyMessage return false until the
					  // next connection.
					  m_peer = null;

                        if ( IsBattleEnd )
                        {
                            return;
                        }
                        if (m_client.IsRetrying())
                        {
                            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("STRING_RECONNECTING"),
                                null, null);
                        }
						else if (MySceneManager.Instance.m_currentSceneType != SceneType.Login)
						{
							if (!PlayerManager.Instance.IsConnected())
							{
								UIManager.ShowPopup(PopupType.ConfirmPopup, StringManager.GetString("STRING_DISCONNECTED"),
									OnReloginCenter);
							}
							else if (MySceneManager.Instance.m_currentSceneType == SceneType.Battle)
							{
								UIManager.ShowPopup(PopupType.ConfirmPopup, StringManager.GetString("STRING_BATTLE_DISCONNECTED"),
									OnBattleDisconnectedConfirmed);
							}
							else
							{
								UIManager.ShowPopup(PopupType.ConfirmPopup, StringManager.GetString("STRING_DISCONNECTED"),
									OnCancelMatch);
							}
						}
					}
			  });

        // Handlers are attached right after the client exists and before any connection, so no
        // early message arrives without one.
        RegisterEventHandler();

		BaseDynamic.onMapEvent.AddListener(OnEnterMapEvent);
	}

	public bool Request<M>(M message) where M : IMessage
	{
		// Returns false rather than throwing when there is no live connection.
		if (m_peer == null) return false;
		return m_peer.Request<M>(message);
	}

	public bool NotifyMessage<M>(M message) where M : IMessage
	{
		if (m_peer == null) return false;
		return m_peer.Notify<M>(message);
	}

	private void RegisterEventHandler()
	{
        m_client.AddHandler<NtfItemResult>(OnNtfItemResult);
        m_client.AddHandler<Protocols.NtfItemDisappear>(OnNtfItemDisappear);
		m_client.AddHandler<AckVerifyBattle>(Ack_VerifyBattle);
        m_client.AddHandler<Protocols.NtfRelive>(OnNtfRelive);
		m_client.AddHandler<NtfPickItem>(onPickItem);
		m_client.AddHandler<NtfStartUseItem>(OnNtfStartUseItem);
        m_client.AddHandler<Protocols.NtfLoadReady>(Ack_LoadReady);
        m_client.AddHandler<NtfBattleStart>(Ack_BattleStart);
		m_client.AddHandler<NtfFinishLine>(Ack_FinishLine);
		m_client.AddHandler<Protocols.NtfBattleEnd>(OnNtfBattleEnd);
        m_client.AddHandler<NtfDoAction>(OnNtfDoAction);
		m_client.AddHandler<NtfEscape>(OnNtfEscape);
        m_client.AddHandler<NtfLeaveBattle>(OnLeaveBattle);
		m_client.AddHandler<NtfReconnectBattle>(OnReconnectBattle);
		m_client.AddHandler<ReqAckHeartBeat>(Ack_HeartBeat);
        m_client.AddHandler<Protocols.NtfBattleData>(OnNtfBattleData);
		m_client.AddHandler<ReqAckBurnItem>(OnNtfAckBurnItem);
        m_client.AddHandler<Protocols.NtfDeath>(OnNtfDeath);
        m_client.AddHandler<Protocols.NtfNewMedal>(onNtfNewMedal);
		m_client.AddHandler<NtfChangeAIControl>(OnNtfChangeAIControl);
        m_client.AddHandler<NtfCollision>(OnNtfCollision);
	}

	float lastEscapeCheckTime;
	float lastHeartBeatRecivedAt;
	float lastHeartBeatSendAt;

	// Players who dropped out of this battle, and those of them still racing when they did.
	List<long> m_disconnectedPlayerIDList = new List<long>();
	List<long> m_leaveList = new List<long>();
	bool m_battleDataUploaded;
	float m_zoomFactor = 1f;
	float m_unscaledTimeElapsed;
	float m_animationProgress;
	// When the local player crossed the line; the battle-over panel opens a finish animation later.
	float m_finishShowTime;

	// The furthest state any aircraft in the room has reached.
	public BattleState CurrentState
	{
		// Depends on BattleState values being ordered by progress. With no aircraft, or only null
		// entries, the result is None.
		get
		{
			BattleState state = BattleState.None;
			foreach (Aircraft aircraft in m_aircrafts)
			{
				if (aircraft != null && aircraft.State > state)
					state = aircraft.State;
			}
			return state;
		}
	}

	/// <summary>
	/// A tracking skill (the harvest, or a wingman called out backward) is placed where its owner's
	/// client has it; one not running here yet is started there.
	/// </summary>
	void SetHarveskillPositionAndRotation(NtfStartUseItem data)
	{
		// Messages for a unit that is not known here are dropped.
		Unit unit = GetUnitByID(data.idfrom);
		if (unit == null)
			return;
		Vector3 position = Utility.PostionToVector3(data.position.x, data.position.y, data.position.z);
		Quaternion rotation = Quaternion.Euler(Utility.PostionToVector3(data.rotation.x, data.rotation.y, data.rotation.z));
		FXBase skill = unit.sfxManager.GetSkill(data.skillIndex);
		if (skill == null)
		{
			unit.PlaySkillNet(data.skillID, ReapeatedLongToEnities(data.playerIdTo), data.skillIndex, position, rotation);
			return;
		}
		skill.transform.position = position;
		skill.transform.rotation = rotation;
	}

	public void Update()
	{
		// F8 puts the local aircraft 1 unit short of the end of the race path and makes every
		// other aircraft finish at once.
		if (Input.GetKeyDown(KeyCode.F8))
		{
			var a = 0;
			while (a < m_aircrafts.Count)
			{
				if (m_aircrafts[a] == Aircraft.Self)
				{
					var pos = MySceneManager.RacePath.PositionFromDistance(
						MySceneManager.RacePath.MaxDistance - 1f);
					Aircraft.Self.transform.position = pos;
					Aircraft.Self.RacePath.SetDistance(MySceneManager.RacePath.MaxDistance - 1f);
				}
				else
				{
					m_aircrafts[a].Finish(true);
				}
				++a;
			}
		}

		if (Input.GetKeyDown(KeyCode.F11))
		{
			// F11 saves a screenshot named by the current local time, down to the second, under
			// the Screenshots folder in the data path.
			var path = Application.dataPath + "/Screenshots/ScreenshotCapture-"
				+ System.DateTime.Now.ToString("dd-MM-yyyy-hh-mm-ss") + ".png";
			ScreenCapture.CaptureScreenshot(path);
		}

		if (MySceneManager.Instance.m_currentSceneType == SceneType.Battle && Aircraft.Self)
		{
			if (Aircraft.Self.State < BattleState.Finish)
			{
				if (GameInfo.subMode == Protocols.GameSubMode.Arena)
				{
					// Ranks are recalculated every 20th frame, and only while the local aircraft
					// has not finished.
					if (Time.frameCount % 20 == 0)
						ArenaRank();
				}
				else
				{
					if (Time.frameCount % 20 == 0)
						RaceRank();
				}

				if (GameInfo.gameType == GameType.Arena)
				{
					foreach (var turret in m_turrets)
					{
						turret.CheckRespawn();
					}
				}
			}
		}

		if (IsBattleEnd) return;

		if (m_peer == null) return;

		// Runs a check once more than 5 seconds of real time have passed since
		// lastEscapeCheckTime. If no heartbeat reply has arrived since that time, the peer is
		// closed. Otherwise another heartbeat is sent.
		if (Time.realtimeSinceStartup - lastEscapeCheckTime > 5f)
		{
			if (lastHeartBeatRecivedAt < lastEscapeCheckTime)
			{
				Debug.LogError(DateTime.Now.ToString()
					+ " Send HeartBeat until player escaped. this will not happen unless the server Hang on.");
				m_peer.Close(false);
			}
			else
			{
				SendHeartBeat();
			}
		}
	}

    private void AutoSpeedFactor()
    {
        // The old value is kept so AI aircraft are only updated when the factor really changes.
        var last = m_cool_down_time;
        var a = 1.2f;

        // When the local player leads, the factor rises by 0.05 for each full 3 seconds the lead
        // lasts. The first 3 seconds only start the timer.
        if (Aircraft.Self.Rank == 0)
        {
            if (m_1stCoolDownStartTime == 0f)
            {
                m_1stCoolDownStartTime = Time.time;
            }
            else if (Time.time - m_1stCoolDownStartTime > 3f)
            {
                m_1stCoolDownStartTime = Time.time;
                m_cool_down_time += 0.05f;
            }
            m_lastCoolDownClearTime = 0f;

            var increaced = Mathf.Clamp(MySceneManager.Instance.AI * 0.02f, 0f, 0.2f);
            // Reads m_aircrafts[1] as the runner-up, so the list must be sorted by rank and hold
            // at least two aircraft. Example: AI level 5 adds 0.1, and a lead of 120 adds 0.03,
            // giving 1.13. 1.13 / 0.05 = 22.6 rounds to 23, so the cap becomes 1.15.
            a = 1.0f + increaced + (Aircraft.Self.Distance - m_aircrafts[1].Distance) / 200f * 0.05f;
            a = Mathf.RoundToInt(a / 0.05f) * 0.05f;
        }
        else if (Aircraft.Self.Rank == m_aircrafts.Count - 1)
        {
            if (m_lastCoolDownClearTime == 0f)
            {
                m_lastCoolDownClearTime = Time.time;
            }
            else if (Time.time - m_lastCoolDownClearTime > 3f)
            {
                m_lastCoolDownClearTime = Time.time;
                m_cool_down_time -= 0.05f;
            }
            m_1stCoolDownStartTime = 0f;
        }
        else
        {
            m_1stCoolDownStartTime = 0f;
            m_lastCoolDownClearTime = 0f;
            // Any middle rank clears both timers and sets the factor back to 1.
            m_cool_down_time = 1;
        }

        if (GameInfo.subMode == Protocols.GameSubMode.Speed)
        {
            // Speed mode caps the factor at 1.0. Other modes cap it at a, which is 1.2 unless the
            // leader branch computed a value.
            m_cool_down_time = Mathf.Clamp(m_cool_down_time, 0.8f, 1.0f);
        }
        else
        {
            m_cool_down_time = Mathf.Clamp(m_cool_down_time, 0.8f, a);
        }

        if (m_cool_down_time == last)
            return;

        foreach (var air in m_aircrafts)
            if (air.IsAIPlayer())
                air.AIAutoSpeedFactor = m_cool_down_time;
    }
}

/*
 * Runs a step-by-step tutorial race as a state machine keyed by currentTaskIdIndex. Update checks
 * the current step every frame, and event handlers (trigger hits, flight start, missile tracking,
 * aim lock, AI deaths) report when a step is done. A step is completed through TaskChange, which
 * sets suspend and raises onTaskDone; after a configured delay, CoroWaitTask moves to the next
 * TaskID value or loops back, then raises onTaskStart. Marker objects made in Start are placed
 * ahead on the player's race path by IndicatePower. Computer aircraft tagged Player2 are paced
 * around the player and, in the elude step, fire missiles at the player.
 */
using DG.Tweening;
using Protocols;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngineExt;

/// <summary>
/// 教学引导
/// </summary>
public class BattleGuidance : MonoBehaviour
{
	public int MissleAttackCount { get { return m_missleAttackCount; } }    //导弹攻击次数
	public int EludeCount { get { return m_eludeCount; } }                    //规避次数
	public int MissleAttackTime { get { return m_missleAttackTime; } }        //导弹攻击时间
	public int EludeTime { get { return m_eludeTime; } }                    //规避时间
	/// <summary>
	/// CoroWaitTask advances by adding 1, so the order of TaskID values is the tutorial order; the
	/// range checks in AdjustAISpeed and ProcessChanged also depend on that order.
	/// </summary>
	public TaskID currentTaskIdIndex = TaskID.GuideStart;    //当前任务ID
	/// <summary>
	/// Set by TaskChange for the delay between steps; while it is true Update does nothing, so a
	/// finished step cannot be completed twice.
	/// </summary>
	public bool suspend = false;                            //暂停


	[System.Serializable]
	public class TaskDone : UnityEvent<TaskID> { }
	public TaskDone onTaskDone = new TaskDone();            //任务完成时
	[System.Serializable]
	public class TaskStart : UnityEvent<TaskID> { }
	public TaskStart onTaskStart = new TaskStart();            //任务开始时
	[System.Serializable]
	public class DOTwistAnim : UnityEvent { }
	public DOTwistAnim doTwistAnim = new DOTwistAnim();

	/// <summary>
	/// Decremented on each guidance-ring crossing; GuideControl completes only once it is no longer
	/// positive.
	/// </summary>
	private int mcounter;
	private GameObject statePower;
	private Vector3 pairpowerPosition;
	private Quaternion targetRotation;
	private int mCurrentIndex;
	private InstancePool dicaopPool;
	/// <summary>
	/// Asks IndicatePower to move its target ahead of the player on the next call; cleared once the
	/// target is placed.
	/// </summary>
	private bool isMinTips = false;
	private List<Aircraft> allPC = new List<Aircraft>();

	/// <summary>
	/// Turns on AdjustAISpeed every frame from the moment the player starts flying until the
	/// GuideBurnSkill step begins.
	/// </summary>
	private bool suspending = false;

	private GameObject m_powerTargetPosition;
	private bool m_canAttack;
	private float m_attackTimer = 0;     //攻击计时
	/// <summary>
	/// Cooldown in seconds between AI missile shots. m_canAttack starts false, so the first shot
	/// also waits one full cooldown.
	/// </summary>
	private float m_attackDelay;      //攻击冷却时间
	private GameObject m_endTarget;
	/// <summary>
	/// Race distance at which the final step finishes; it stays 0 until IndicatePower places the
	/// end target.
	/// </summary>
	private float m_endDistance;     //飞行器需要到达的距离
	private Aircraft m_attacker;            //下一个追击飞机
	private int m_missleAttackTime;   // 导弹攻击时间
	private int m_eludeTime;   // 规避时间
	private int m_missleAttackCount;  // 导弹攻击次数
	private int m_eludeCount;  // 规避次数

	private void Awake()
	{
		// List order is kept; AdjustAISpeed uses each aircraft's index to choose its spacing.
		for (int i = 0; i < Singleton<BattleRoom>.Instance.m_aircrafts.Count; i++)
		{
			if (Singleton<BattleRoom>.Instance.m_aircrafts[i].tag == "Player2")
			{
				allPC.Add(Singleton<BattleRoom>.Instance.m_aircrafts[i]);
			}
		}
		currentTaskIdIndex = TaskID.GuideStart;
	}

	private void Start()
	{
		statePower = GameObject.Instantiate(AssetManager.Load("Prefaps/Effect/Texiao_daojishi") as GameObject);
		statePower.SetActive(false);
		m_powerTargetPosition = GameObject.Instantiate(AssetManager.Load("Prefaps/Task/RocketTarget") as GameObject);
		m_powerTargetPosition.SetActive(false);
		m_endTarget = GameObject.Instantiate(AssetManager.Load("Prefaps/Task/ComingSoonEffect") as GameObject);
		m_endTarget.SetActive(false);
		// The skill Duration is in milliseconds; for example, 3000 becomes a 3 s cooldown.
		m_attackDelay = ConfigManager.GetSkillConfig("Cole_5").Duration / 1000f;
		// Overload stays off until the GuideSpeedUP step starts, where CoroWaitTask turns it back
		// on.
		Aircraft.Self.CanOverLoad = false;
		dicaopPool = new InstancePool(AssetManager.Load<GameObject>("Prefaps/Effect/Texiao_kanjian_baodian"), 6);
	}

	void OnEnable()
	{
		for (int i = 0; i < allPC.Count; i++)
		{
			allPC[i].onKilled.AddListener(ProcessChanged);
		}
		Aircraft.Self.onStateChanged.AddListener(ProcessAircraftStateChanged);
		Aircraft.Self.onActionEvent.AddListener(TaskChange);
		Aircraft.Self.onTracked.AddListener(ProcessTrack);
		Aircraft.Self.onSkillChanged.AddListener(ProcessSkillChange);
	}

	void Update()
	{
		if (suspend)
		{
			return;
		}

		// Spins two child parts of the countdown marker in opposite directions, at 60 and -30
		// degrees per second. The marker is destroyed once the rings are done, and the spinning
		// stops with it.
		if (statePower != null)
		{
			var curve = statePower.transform.Find("");
			var m = statePower.transform.Find("Shizi_04");
			curve.Rotate(0, 0, Time.smoothDeltaTime * 60);
			m.Rotate(0, 0, -Time.smoothDeltaTime * 30);
		}

		if (GameInfo.subMode != GameSubMode.Guide) return;

		if (suspending)
		{
			AdjustAISpeed();
		}

		switch (currentTaskIdIndex)
		{
			case TaskID.GuideStart:
				IndicatePower(m_powerTargetPosition);
				break;
			case TaskID.GuideControl:
				// This step's marker goes 166.67 units ahead instead of the default 250.
				IndicatePower(statePower, 166.66667f);
				break;
			case TaskID.GuideSpeedUP:
				// The pickup is hidden every frame. It is placed again and shown only when energy
				// is at or below one escape's cost, because IndicatePower shows it while the skill
				// is not held.
				m_powerTargetPosition.SetActive(false);
				if (Aircraft.Self.Energy <= GlobalVar.Const.EscapeEnergyConsum)
				{
					IndicatePower(m_powerTargetPosition);
				}
				break;
			case TaskID.GuideGetSkill:
				// Polling lets this step finish even without a pickup trigger. Repeat calls are
				// ignored while suspend is true.
				if (Aircraft.Self.HaveSkill("Cole_5"))
				{
					TaskChange(TaskID.GuideGetSkill);
				}
				else
				{
					IndicatePower(m_powerTargetPosition);
				}
				break;
			case TaskID.GuideBurnSkill:
				suspending = false;
				// If the skill is lost before it is burned, the tutorial goes back to the pickup
				// step.
				if (!Aircraft.Self.HaveSkill("Cole_5"))
				{
					TaskRetracement(TaskID.GuideGetSkill);
				}
				break;
			case TaskID.GuideGetMissileSkill:
				IndicatePower(m_powerTargetPosition);
				break;
			case TaskID.GuideMissileAimAt:
				if (!Aircraft.Self.HaveSkill("Cole_5"))
				{
					TaskRetracement(TaskID.GuideGetMissileSkill);
				}
				break;
			case TaskID.GuideMissileAtk:
				IndicatePower(m_powerTargetPosition);
				break;
			case TaskID.GuideElude:
				// Energy is kept at no less than one escape's cost, so the player can always elude
				// during this step.
				if (Aircraft.Self.Energy < GlobalVar.Const.EscapeEnergyConsum)
				{
					Aircraft.Self.Energy = GlobalVar.Const.EscapeEnergyConsum;
				}
				AIAttack();
				m_powerTargetPosition.SetActive(false);
				break;
			case TaskID.GuideEnd:
				// The first frame of the end step asks for placement, which also records
				// m_endDistance 400 units ahead.
				if (!m_endTarget.activeSelf)
				{
					isMinTips = true;
				}
				IndicatePower(m_endTarget, 400);
				// Passing the recorded distance finishes the race. The AI speed factors are reset
				// because AdjustAISpeed no longer runs.
				if (m_endDistance > 0 && m_endDistance < Aircraft.Self.Distance)
				{
					Aircraft.Self.Finish(true);
					if (GameInfo.subMode == GameSubMode.Guide)
					{
						Aircraft.Self.OverloadFactor = 1.2f;
					}
					TaskChange(TaskID.GuideEnd);
					for (int i = 0; i < allPC.Count; i++)
					{
						allPC[i].OverloadFactor = 1;
					}
					TaskChange(TaskID.Done);
					GameMain.PlaySound(GlobalVar.AudioId.Win);
				}
				break;
			default:
				break;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Guidance rings count down toward finishing GuideControl; the tutorial pickup grants the
		// skill.
		if (other.gameObject.layer == GameLayers.GuidanceTrigger)
		{
			mcounter--;
			Aircraft.Self.PlaySound(GlobalVar.AudioId.CrossGuideCircle);
			isMinTips = true;
			if (mcounter > 0)
			{
				return;
			}
			TaskChange(TaskID.GuideControl);
			Destroy(statePower);
			statePower = null;
		}
		else if (other.gameObject.layer == GameLayers.PowerUpLayer)
		{
			// Only the tutorial's own pickup object counts.
			if (other.gameObject != m_powerTargetPosition) return;
			GameMain.PlaySound(GlobalVar.AudioId.PowerUp);
			isMinTips = true;
			m_powerTargetPosition.SetActive(false);
			Aircraft.Self.PowerUp("Cole_5");
			Singleton<EffectManager>.Instance.PowerUpExplosionAt(other.gameObject.transform, transform.forward * 50, dicaopPool, MySceneManager.DiamondRotation);
			Color color = new Color(0f, 1f, 0.7529412f, 1f);
			// The highlight colour is multiplied by (1 - t), so it fades to black over the effect.
			GetComponent<Aircraft>().AddHighLight(t => color * (1f - t), 1f);
			// A pickup completes only the two pickup steps; in other steps it just grants the
			// skill.
			if (currentTaskIdIndex == TaskID.GuideGetMissileSkill || currentTaskIdIndex == TaskID.GuideGetSkill)
			{
				TaskChange(currentTaskIdIndex);
			}
		}
	}

	void ProcessAircraftStateChanged(Aircraft aircraft, BattleState oldState, BattleState newState)
	{
		// currentTaskIdIndex starts at GuideStart, so the start of flight completes the first step
		// and starts AI pacing.
		if (oldState == BattleState.PreStart && newState == BattleState.Fly)
		{
			TaskChange(TaskID.GuideStart);
			suspending = true;
		}
	}

	void ProcessTrack(Aircraft aircraft, TrackState newState, float aircraftDist, FXBase skillFX)
	{
		// In the elude step, an AI missile that can now be dodged pauses the game and raises
		// doTwistAnim.
		if (skillFX.skillId == "Cole_5" && newState == TrackState.CouldBeEluded)
		{
			if (currentTaskIdIndex == TaskID.GuideElude)
			{
				GameMain.OnPauseGame();
				doTwistAnim.Invoke();
			}
		}
	}

	/// <summary>
	/// 提示目标位置
	/// </summary>
	void IndicatePower(GameObject targetPos, float distance = 250)
	{
		// When isMinTips is set, places targetPos distance units ahead of the player on the race
		// path. A target that ends up behind the player is flagged to be placed again, except the
		// end target, so the finish point stays fixed.
		if (targetPos == null) return;
		if (isMinTips)
		{
			Aircraft.Self.m_racePath.PositionFromDistance(Aircraft.Self.Distance + distance, ref pairpowerPosition, ref targetRotation, ref mCurrentIndex);
			targetPos.SetActive(true);
			targetPos.transform.position = pairpowerPosition;
			targetPos.transform.rotation = targetRotation;
			isMinTips = false;
			if (currentTaskIdIndex == TaskID.GuideEnd)
			{
				m_endDistance = distance + Aircraft.Self.Distance;
			}
		}
		Vector3 dir = targetPos.transform.position - transform.position;
		if (Vector3.Dot(transform.forward, dir.normalized) < 0 && currentTaskIdIndex != TaskID.GuideEnd)
		{
			isMinTips = true;
		}
		// Whatever target was passed in, the pickup's visibility follows whether the player holds
		// the skill.
		if (Aircraft.Self.HaveSkill("Cole_5"))
		{
			m_powerTargetPosition.SetActive(false);
		}
		else
		{
			m_powerTargetPosition.SetActive(true);
		}
	}

	//调整电脑飞机速度
	void AdjustAISpeed()
	{
		// The first frontCount aircraft are paced ahead of the player and the rest behind: 6 ahead
		// from GuideSpeedUP to GuideBurnSkill, 2 while eluding, and 4 otherwise.
		int frontCount = 4;
		if (currentTaskIdIndex >= TaskID.GuideSpeedUP && currentTaskIdIndex <= TaskID.GuideBurnSkill)
		{
			frontCount = 6;
		}
		else if (currentTaskIdIndex == TaskID.GuideElude)
		{
			frontCount = 2;
		}

		for (int i = 0; i < allPC.Count; i++)
		{
			float dist = allPC[i].Distance - Aircraft.Self.Distance;
			if (i < frontCount)
			{
				// Front aircraft i=1: more than 250 ahead slows it to 0.6, more than 150 ahead
				// keeps 1, and closer than that speeds it to 1.3.
				if (dist > 150 + i * 100)
				{
					allPC[i].OverloadFactor = 0.6f;
				}
				else if (dist > i * 150)
				{
					allPC[i].OverloadFactor = 1f;
				}
				else
				{
					allPC[i].OverloadFactor = 1.3f;
				}
			}
			else
			{
				int backIndex = i - frontCount;
				// Back aircraft with backIndex 0: more than 150 behind speeds it to 1.2, any
				// distance behind keeps 1, and ahead of the player slows it to 0.6.
				if (dist < -150 - backIndex * 100)
				{
					allPC[i].OverloadFactor = 1.2f;
				}
				else if (dist < -backIndex * 150)
				{
					allPC[i].OverloadFactor = 1f;
				}
				else
				{
					allPC[i].OverloadFactor = 0.6f;
				}
			}
		}
	}

	//电脑飞机向玩家发射导弹
	void AIAttack()
	{
		float dis = Mathf.Infinity;
		if (m_canAttack)
		{
			m_attacker = null;
			// Picks the nearest computer aircraft that is more than 100 units behind the player.
			// If none qualifies, m_canAttack stays true and the search repeats next frame.
			for (int i = 0; i < allPC.Count; i++)
			{
				float dist = Aircraft.Self.Distance - allPC[i].Distance;
				if (dist > 100f && dist < dis)
				{
					dis = dist;
					m_attacker = allPC[i];
				}
			}
			if (m_attacker != null)
			{
				m_canAttack = false;
				m_attacker.OnSkill("Cole_5", Aircraft.Self, null);
			}
		}
		else
		{
			m_attackTimer += Time.deltaTime;
			if (m_attackTimer > m_attackDelay)
			{
				m_canAttack = true;
				m_attackTimer = 0;
			}
		}
	}

	void ProcessSkillChange(string skillId, SkillSlot slot, SkillAction action)
	{
		// Reacts only to aim lock. During the aim step it completes the step. If the lock comes
		// while the missile pickup step is still in its delay, it waits for the aim step to start.
		if (!slot.AimLocked) return;
		if (currentTaskIdIndex == TaskID.GuideMissileAimAt)
		{
			TaskChange(TaskID.GuideMissileAimAt);
			StartCoroutine(ShowFireTips());
		}
		else if (currentTaskIdIndex == TaskID.GuideGetMissileSkill && suspend)
		{
			onTaskStart.AddListener(OnAimTaskStart);
		}
	}

	void OnAimTaskStart(TaskID taskID)
	{
		if (taskID != TaskID.GuideMissileAimAt) return;
		TaskChange(TaskID.GuideMissileAimAt);
		StartCoroutine(ShowFireTips());
		onTaskStart.RemoveListener(OnAimTaskStart);
	}

	IEnumerator ShowFireTips()
	{
		// After 0.2 s, and only if the player still holds the skill and is flying, it stops the
		// panel child's tweens, shows it at full alpha and pauses the game.
		yield return new WaitForSeconds(0.2f);
		if (Aircraft.Self.HaveSkill("Cole_5") && Aircraft.Self.State == BattleState.Fly)
		{
			UIControllerBase panel = UIManager.GetController(UIInfo.BattlePanel);
			if (panel != null)
			{
				CanvasGroup group = panel.transform.Find("").GetComponent<CanvasGroup>();
				group.DOKill();
				group.alpha = 1f;
				GameMain.OnPauseGame();
			}
		}
	}

	//当任务改变
	public void TaskChange(TaskID taskID)
	{
		// Acts only on the current step and only when not suspended, so duplicate reports are
		// ignored.
		if (taskID == currentTaskIdIndex)
		{
			if (suspend == false)
			{
				suspend = true;
				Debug.LogWarning(currentTaskIdIndex + " is not Finish ");
				if (taskID == TaskID.GuideMissileAtk)
				{
					m_missleAttackCount++;
				}
				else if (taskID == TaskID.GuideElude)
				{
					m_eludeCount++;
				}
				onTaskDone.Invoke(currentTaskIdIndex);
				m_powerTargetPosition.SetActive(false);
				// The guide task delay is in milliseconds and is converted to seconds for the
				// wait.
				StartCoroutine(CoroWaitTask(taskID, ConfigManager.GetGuideTaskConfig(taskID.ToString()).Delay / 1000f));
			}
		}
	}

	IEnumerator CoroWaitTask(TaskID taskID, float timer)
	{
		yield return new WaitForSeconds(timer);
		suspend = false;
		// Missile attacks and eludes repeat until their counts reach the required times; any other
		// step advances to the next TaskID value.
		if (taskID == TaskID.GuideMissileAtk && m_missleAttackCount < m_missleAttackTime)
		{
			TaskRetracement(TaskID.GuideGetMissileSkill);
		}
		else if (taskID == TaskID.GuideElude && m_eludeCount < m_eludeTime)
		{
			TaskRetracement(TaskID.GuideElude);
		}
		else
		{
			currentTaskIdIndex = taskID + 1;
		}

		// The skill is removed unless the new step uses it.
		if (currentTaskIdIndex != TaskID.GuideMissileAimAt
			&& currentTaskIdIndex != TaskID.GuideMissileAtk
			&& currentTaskIdIndex != TaskID.GuideBurnSkill
			&& Aircraft.Self.HaveSkill("Cole_5"))
		{
			Aircraft.Self.RemoveSkill();
		}
		onTaskStart.Invoke(currentTaskIdIndex);
		if (currentTaskIdIndex == TaskID.GuideSpeedUP)
		{
			Aircraft.Self.CanOverLoad = true;
		}
	}

	/// <summary>
	/// 当机体死亡时
	/// </summary>
	void ProcessChanged(Aircraft sender, Unit killer, string skillID, DeathType deathType = DeathType.Killed)
	{
		// From the missile pickup step through the missile attack step, if the player's current
		// target dies with no killer, the missile pickup step starts again.
		if (currentTaskIdIndex > TaskID.GuideBurnSkill && currentTaskIdIndex <= TaskID.GuideMissileAtk)
		{
			// A target death with no killer counts as a missed shot.
			if (killer == null && Aircraft.Self.Target != null)
			{
				if (Aircraft.Self.Target.GetComponent<Aircraft>() == sender)
				{
					TaskRetracement(TaskID.GuideGetMissileSkill);
					return;
				}
			}
		}
		if (currentTaskIdIndex == TaskID.GuideMissileAtk)
		{
			// Only a kill made by the player with the skill completes the attack step.
			if (killer == Aircraft.Self && skillID == "Cole_5")
			{
				m_powerTargetPosition.SetActive(false);
				TaskChange(TaskID.GuideMissileAtk);
			}
		}
	}

	public void TaskRetracement(TaskID taskID)
	{
		// Jumps straight to a step with no delay, no onTaskDone and no suspend change.
		currentTaskIdIndex = taskID;
		onTaskStart.Invoke(currentTaskIdIndex);
	}
}

/*
 * Flies a player or AI aircraft each frame by turning steering input into attitude, speed and
 * position, and resolves contact with terrain, map bounds, turrets and other aircraft. Apply is
 * the per-frame entry point. It shapes the input, updates speed and rotates the transform in one
 * of two modes. It then casts ahead along the frame's step and either moves freely, passes
 * through, bounces and slides, or stays put. MoveTo is an autopilot that turns a target point, an
 * optional arrival direction and an optional arrival time into input for Apply, and Roll starts a
 * timed barrel roll that UpdateFreeRotation animates through the roll damper. Overlaps reported by
 * the trigger callbacks and the forward cast in Apply all go through CalculateBounce, which reads
 * the mass and box size from the body created in Init.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Internal;
using UnityEngineExt;
using Protocols;

public class AircraftControl : Aircraft
{
	/// <summary>
	/// Rotation applied this frame, in degrees per axis; EulerAngularVelocity divides it by the
	/// frame time.
	/// </summary>
	Vector3 m_rot;
	/// <summary>
	/// Pitch (x) and yaw (y) in degrees, which the free mode integrates and rebuilds the rotation
	/// from; roll is kept separately in m_rollDamper.
	/// </summary>
	Vector2 m_eularAngles;
	/// <summary>
	/// A value of 1 selects UpdateFreeRotation; any other value selects UpdateDirectRotation.
	/// </summary>
	int m_controlMode;
	Quaternion m_cameraRotation;	// 镜头朝向
	float m_cameraAngleZ;	// 镜头Z轴倾角
	/// <summary>
	/// Per-axis turn rates after CalculateRotateVelocity has reshaped MaxRotateAngularVelocity for
	/// the current bank angle.
	/// </summary>
	Vector3 m_rotateAngularVelocity;
	/// <summary>
	/// Latest steering input: x drives yaw, y drives pitch (inverted), z drives tilt; the free mode
	/// clamps it to -1..1 only while uncontrollable.
	/// </summary>
	Vector3 m_bias;
	/// <summary>
	/// Marks which input axes are active this frame. With none set and no roll, the free mode
	/// levels the aircraft out.
	/// </summary>
	Bool3 m_valid;
	bool m_rolling;
	/// <summary>
	/// Flipped each time the tilt input newly reaches +1 or -1, which switches the tilt target
	/// between z*90 and 180 - z*90.
	/// </summary>
	bool m_isReverseX;
	bool m_rollClockwise;
	float m_lastTiltInput;
	float m_rollEndTime;
	float m_rollSideSpeed;
	/// <summary>
	/// Smoothed multiplier on MaxSpeed that accounts for turning, rolling, and climbing or diving.
	/// </summary>
	float m_speedFactor;
	/// <summary>
	/// Input eased toward m_bias, used only for AngularVelocityTrend.
	/// </summary>
	Vector3 m_smoothBias;
    protected RaycastHit m_forwardHitInfo;
	/// <summary>
	/// m_rollDamper holds the body roll in degrees; m_cameraAngleZDamper holds the camera roll,
	/// which follows or leans against it.
	/// </summary>
	AngleDamper m_rollDamper, m_cameraAngleZDamper;
	bool m_isUpsideDown;
	/// <summary>
	/// Camera lean in degrees, from 0 to 8, set from the DynamicLens preference.
	/// </summary>
	float m_speedDynamicLens;
	bool m_isHitForward;
	/// <summary>
	/// Time of the last solid collision, used both to debounce hits and to count hits that come in
	/// quick succession.
	/// </summary>
	float m_collideTime;
	int m_collideTimes;
	/// <summary>
	/// Spin from the last bounce, in degrees per second about local axes; it decays in
	/// UpdateFreeRotation.
	/// </summary>
	Vector3 m_bounceAngularVel;
	Vector3 m_lastHitNormal;
	bool m_sinking;
    bool m_rubbing;  // 是否正在碰擦
    int m_rubbingSoundId;
	/// <summary>
	/// Extra world velocity from the last bounce. Apply adds it to the forward motion and eases it
	/// toward zero.
	/// </summary>
	Vector3 m_bounceVelocity;
    ParticleSystem m_rubbingEffect;
    MapMaterialConfig m_rubbingMat;
	float m_rubbingTime;
	bool m_vehicleColliding;
	float m_vehicleCollideTime;
    protected int m_boundCollideTimes;
    protected float m_boundTime;  // 开始撞边界的时间
	Vector3 m_shakeBias;
	/// <summary>
	/// Seconds per radian of turn at 70% of the yaw rate at full turning bank; multiplied by Speed
	/// it gives a turn radius.
	/// </summary>
	float m_balance;
	Rigidbody m_rigidbody;
	BoxCollider m_boxCollider;
	Vector3 m_velocity;
	Vector3 m_lastVelocity;
	/// <summary>
	/// Bank limit for yaw turns. It resets to 30 and eases toward MaxRollAngleOnTurn under hard
	/// input.
	/// </summary>
	float m_maxRollAngle;
    public bool Rolling { get {return m_rolling;}}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Init (Player_InitData data)
	{
		base.Init(data);

		// 初始化碰撞体
		m_rigidbody = gameObject.AddComponent<Rigidbody>();
		m_rigidbody.useGravity = false;
        // Mass scales with MaxHP and is read back as m1 and m2 in CalculateBounce, so an aircraft
        // with more HP pushes a lighter one harder.
        m_rigidbody.mass = 10 * MaxHP;
        m_rigidbody.angularDrag = 0;
        m_rigidbody.drag = 0;
        m_rigidbody.interpolation = RigidbodyInterpolation.None;
		m_rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		m_boxCollider = gameObject.AddComponent<BoxCollider>();
		m_boxCollider.isTrigger = true;
		m_rigidbody.isKinematic = true;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Start()
	{
		base.Start();
		PlayerPrefData.onChanged.AddListener(OnPlayerPrefChanged);
		// Called once directly so that m_speedDynamicLens holds the current preference before the
		// first frame.
		OnPlayerPrefChanged(PlayerPrefKey.DynamicLens);
		Vector3 a = CalculateRotateVelocity(MaxRotateAngularVelocity, MaxRollAngleOnTurn);
		// a.y is the yaw rate in degrees per second at full turning bank. In radians, 0.7 of it is
		// 0.7·a.y·π/180, and this value is the inverse of that. Example: a.y = 90 gives 360/63/π/2
		// ≈ 0.91 s per radian, so at Speed 100 MoveTo assumes a turn radius of about 91.
		m_balance = 360 / Mathf.Abs(a.y * 0.7f) / Mathf.PI / 2;
		m_cameraAngleZDamper.Init(MaxRotateAngularVelocity.z * 2, MaxRotateAngularVelocity.z);
		m_rollDamper.Init(MaxRotateAngularVelocity.z * 2, MaxRotateAngularVelocity.z);
		// Starts at the unbanked rates; Apply recomputes this every frame from the roll damper.
		m_rotateAngularVelocity = MaxRotateAngularVelocity;
		SyncRotation();
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Matches the AddListener in Start, so a destroyed aircraft no longer receives preference
		// callbacks.
		PlayerPrefData.onChanged.RemoveListener(OnPlayerPrefChanged);
	}

	void OnPlayerPrefChanged(PlayerPrefKey key)
	{
		if(key == PlayerPrefKey.DynamicLens)
		{
			// Maps the 0–100 preference linearly onto 0–8 degrees; for example, 50 gives 4.
			m_speedDynamicLens = Mathf.Lerp(0, 8, PlayerPrefData.DynamicLens / 100f);
		}
	}

	// 同步姿态数据
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SyncRotation()
    {
        // Copies the transform into both the quaternion used by the direct mode and the Euler pair
        // used by the free mode, so either mode starts from the actual attitude.
        m_cameraRotation = transform.rotation;
		m_eularAngles = transform.rotation.eulerAngles;
		if(GameInfo.Recoding)
		{
			// While recording, roll is taken from the transform's z angle with zero damper speed,
			// so the attitude carries on without a jump.
			m_rollDamper.Value = transform.eulerAngles.z;
			m_rollDamper.Speed = 0;
		}
	}

	// 初始化
	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void Reset()
	{
		// Clears collision counters, bounce motion and attitude state. It resyncs from the
		// transform and only then calls base.Reset.
		m_boundCollideTimes = 0;
		m_collideTimes = 0;
        SyncRotation();
		m_rot = Vector3.zero;
		m_isHitForward = false;
		m_bounceAngularVel = Vector3.zero;
		m_bounceVelocity = Vector3.zero;
		m_sinking = false;
        m_rubbing = false;
        if (m_rubbingEffect) m_rubbingEffect.Stop();
		m_vehicleColliding = false;
		m_shakeBias = Vector3.zero;
		m_cameraAngleZ = 0;
		m_isUpsideDown = false;
		m_cameraAngleZDamper.Value = 0;
		m_rollDamper.Value = 0;
		m_smoothBias = Vector3.zero;
		m_rolling = false;
		// Matches the value UpdateFreeRotation falls back to when yaw input is below 0.8.
		m_maxRollAngle = 30;
		base.Reset();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Apply (float wantedSpeed, Vector3 bias, Bool3 valid)
	{
		// The local player's tilt input is reshaped while flying: the whole bias is scaled by its
		// 3D magnitude to the power 0.2, and then x and y are restored. Example: bias (0, 0, 0.5)
		// has magnitude 0.5 and factor 0.5^0.2 ≈ 0.87, so z becomes about 0.435; a magnitude of 1
		// leaves z unchanged.
		if (IsSelfPlayer() && State == BattleState.Fly)
		{
			// 只放大Z轴的输入
			float power = 1.2f;
			Vector2 planar = bias;
			bias *= Mathf.Pow(bias.sqrMagnitude, 0.5f * (power - 1f));
			bias.Set(planar.x, planar.y, bias.z);
		}
		m_bias = bias;
		m_valid = valid;
		// A roll ends here once its end time has passed. UpdateFreeRotation sets the end time to 0
		// while the aircraft is uncontrollable, which ends the roll on the next call.
		if (m_rolling && Time.time > m_rollEndTime)
			m_rolling = false;

		m_smoothBias = Vector3.Lerp(m_smoothBias, m_bias, Time.smoothDeltaTime * 0.5f);
		// Uses the rates at the bank that the smoothed yaw input would produce, so
		// AngularVelocityTrend runs ahead of the actual turn.
		Vector3 trend = CalculateRotateVelocity(MaxRotateAngularVelocity, -m_smoothBias.x * MaxRollAngleOnTurn);
		AngularVelocityTrend = new Vector2(-m_smoothBias.y * trend.x, m_smoothBias.x * trend.y);

		// Speed is updated before rotating, so the move below uses this frame's Speed.
		UpdateSpeed(wantedSpeed, bias, valid);
		// Rates follow the current body roll, so the pitch and yaw rates trade places as the roll
		// approaches 90 degrees.
		m_rotateAngularVelocity = CalculateRotateVelocity(MaxRotateAngularVelocity, m_rollDamper.Value);

		Vector3 lastForward = transform.forward;
		if (m_controlMode != 1)
			UpdateDirectRotation();
		else
			UpdateFreeRotation();

		Vector3 lastPosition = transform.position;
		// 移动方向
		Vector3 moveDir = Vector3.Slerp(lastForward, transform.forward, 0.5f);
		if (State == BattleState.Fly)
		{
			// During a roll the sideways slip eases toward 30% of the scene base speed; otherwise
			// it eases back to zero.
			float sideSpeed = m_rolling ? SingletonTemplate<MySceneManager>.Instance.BaseSpeed * 0.3f : 0f;
			m_rollSideSpeed = Mathf.Lerp(m_rollSideSpeed, sideSpeed, Time.smoothDeltaTime * 1f);
			if (m_rollSideSpeed > 0.01f)
			{
				// 翻滚时的侧移
				moveDir += m_cameraRotation * Vector3.right * m_rollSideSpeed * (m_rollClockwise ? 1 : -1) * Time.smoothDeltaTime / 2f;
				moveDir.Normalize();
			}
		}
		if (m_bounceVelocity.sqrMagnitude > 0f)
			m_bounceVelocity = Vector3.Lerp(m_bounceVelocity, Vector3.zero, Time.smoothDeltaTime / 0.5f);

		// This frame's displacement: forward speed plus the decaying bounce velocity.
		Vector3 offset = (moveDir * Speed + m_bounceVelocity) * Time.smoothDeltaTime;
		Vector3 posTo = transform.position + offset;
		// The local player casts twice as far, so m_forwardHitInfo, which is exposed as
		// ForwardHitInfo, reports obstacles sooner.
		float castDistance = BasicMaxSpeed * (IsSelfPlayer() ? 2 : 1);
		if (!Physics.Raycast(transform.position, offset, out m_forwardHitInfo, castDistance,
				GameLayers.SolidMask | GameLayers.BoundMask | GameLayers.WeaponMask | GameLayers.TurretMask))
		{
			// An infinite distance means no obstacle, which makes hitForward false below.
			m_forwardHitInfo.distance = float.PositiveInfinity;
		}

		// Outside flight, or for an AI aircraft whose Distance is below the local player's, the
		// aircraft moves with no collision response unless recording. In that case only a
		// weapon-layer hit is kept in m_forwardHitInfo.
		if ((State != BattleState.Fly || (IsAIPlayer() && Distance < Aircraft.Self.Distance)) && !GameInfo.Recoding)
		{
			transform.position = posTo;
			UpdateVelocity(lastPosition, posTo);
			if (m_forwardHitInfo.collider && m_forwardHitInfo.collider.gameObject.layer != GameLayers.WeaponLayer)
				m_forwardHitInfo.distance = float.PositiveInfinity;
			return;
		}

		// A hit counts when it lies within this frame's step plus 1.1 times the scaled front
		// extent of m_bounds.
		float checkDistance = offset.magnitude + (m_bounds.center.z + m_bounds.extents.z) * 1.1f * transform.localScale.z;
		bool hitForward = checkDistance > m_forwardHitInfo.distance;
		// A hit is new if at least 0.2 s have passed since the last one, or if its normal differs
		// by more than 60 degrees (dot below 0.5). Grinding along one surface therefore triggers
		// sound and damage at most once per 0.2 s.
		bool newCollision = hitForward &&
			(Time.time - m_collideTime > 0.2f || Vector3.Dot(m_lastHitNormal, m_forwardHitInfo.normal) < 0.5f);
		m_isHitForward = hitForward;
		int layer = hitForward ? m_forwardHitInfo.collider.gameObject.layer : 0;

		// In the Guide sub-mode only Aircraft.Self reacts to terrain and bounds.
		if (hitForward && (layer == GameLayers.SolidLayer || layer == GameLayers.BoundLayer)
			&& (GameInfo.subMode != GameSubMode.Guide || this == Aircraft.Self))
		{
			var material = MapMaterialManager.GetPhysicMaterial(m_forwardHitInfo.collider, m_forwardHitInfo.triangleIndex);
			// Trigger > 0 marks a material the aircraft can fly through: a new hit plays sound and
			// effects, and then the aircraft continues to posTo.
			if (material.Trigger > 0)
			{
				// 可穿透的材质
				if (newCollision)
				{
					m_lastHitNormal = m_forwardHitInfo.normal;
					m_collideTime = Time.time;
					PlaySound(material.CollisionSound, false);
					if (layer == GameLayers.SolidLayer)
					{
						Singleton<EffectManager>.Instance.FragmentFallAt(ref m_forwardHitInfo, transform.forward, material, FragmentSize.Big);
						if (GameInfo.gameType == GameType.PVP && (IsSelfPlayer() || IsAIPlayer()))
							RequireCollision(-1, transform.position, 0, CollisionDamageType.collision);
						if (IsSelfPlayer())
							CameraControl.Instance.Shake(0.01f);
					}
				}
				transform.position = posTo;
				UpdateVelocity(lastPosition, transform.position);
				return;
			}

			if (newCollision)
			{
				// Hits less than 1 s apart add to a counter, and past ten the aircraft respawns. A
				// gap over 2 s resets the counter, and a gap of 1–2 s leaves it unchanged.
				if (Time.time - m_collideTime < 1f)
				{
					m_collideTimes++;
					if (m_collideTimes > 10)
					{
						Respawn();
						return;
					}
				}
				else if (Time.time - m_collideTime > 2f)
				{
					m_collideTimes = 0;
				}
				m_lastHitNormal = m_forwardHitInfo.normal;
				m_collideTime = Time.time;
				PlaySound(material.CollisionSound, false);
				// Any new solid or bound hit drops the boost level.
				ResetSpeedLevel();

				if (layer == GameLayers.SolidLayer)
				{
					float bounciness = 0;
					// A bounce needs the hit triangle's shortest edge to exceed 1.5 and is skipped
					// while invincible. In those cases bounciness stays 0, so the Hurt value alone
					// deals no damage.
					if (!HasState(BufferState.Invincible) &&
						MapMaterialManager.GetTriangleMinEdge(m_forwardHitInfo.collider, m_forwardHitInfo.triangleIndex) > 1.5f)
					{
						bounciness = CalculateBounce(m_forwardHitInfo.normal, material.Bounciness / 100f, m_forwardHitInfo.point, null);
					}
					// 陷入地面
					if (material.SinkAngle > 0 &&
						Vector3.Angle(transform.forward, -m_forwardHitInfo.normal) < material.SinkAngle &&
						State != BattleState.Die)
					{
						// A nose pointing within SinkAngle degrees of straight into the surface
						// sinks the aircraft unless it is dying, and full bounciness is then used
						// for the damage below.
						m_sinking = true;
						bounciness = 1;
					}
					int damage = 0;
					if (material.Hurt > 0 || m_sinking)
					{
						StartSparks(0.3f);
						if (bounciness > 0.05f)
							Singleton<EffectManager>.Instance.CollisionAt(m_forwardHitInfo.point, m_forwardHitInfo.normal, Speed * transform.forward);
						// Damage is MaxCollisionDamage scaled by bounciness and by Hurt as a
						// percentage; bounciness 0.5 with Hurt 50 gives a quarter of it. An AI
						// aircraft takes at most half its MaxHP per hit.
						damage = (int)(GlobalVar.Const.MaxCollisionDamage * bounciness * material.Hurt / 100f);
						if (IsAIPlayer())
							damage = Mathf.Min(damage, MaxHP / 2);
					}
					if (damage > 0)
					{
						// Only PVE applies damage and energy locally. PVP reports the hit through
						// RequireCollision, with bounciness sent in thousandths.
						if (GameInfo.gameType == GameType.PVE)
						{
							OnDamage(damage, null, null);
							Energy += GlobalVar.Const.MaxCollisionEnergyCharge * bounciness * material.Hurt / 100f;
						}
						if (IsDead())
							Singleton<EffectManager>.Instance.BlackGroundAt(ref m_forwardHitInfo);
						Singleton<EffectManager>.Instance.FragmentFallAt(ref m_forwardHitInfo, transform.forward, material, FragmentSize.Big);
						if (GameInfo.gameType == GameType.PVP && (IsSelfPlayer() || IsAIPlayer()))
							RequireCollision(-1, transform.position, (int)(bounciness * 1000f), CollisionDamageType.collision);
					}
					if (IsSelfPlayer())
						CameraControl.Instance.Shake(0.02f);
				}
				else
				{
					// 撞到场景边界
					if (IsAIPlayer())
					{
						// An AI aircraft that hits the map bound is killed outright.
						KillBy(null, null, DeathType.Normal);
					}
					else
					{
						CalculateBounce(m_forwardHitInfo.normal, material.Bounciness / 100f, transform.position, null);
						// More than two bound hits under 1 s apart raise OutOfBound and respawn
						// the aircraft, with the same 2 s reset as solid hits.
						if (Time.time - m_boundTime < 1f)
						{
							m_boundCollideTimes++;
							if (m_boundCollideTimes > 2)
							{
								onGeneralEvent.Invoke(GeneralEventType.OutOfBound);
								Respawn();
								return;
							}
						}
						else if (Time.time - m_boundTime > 2f)
						{
							m_boundCollideTimes = 0;
						}
						m_boundTime = Time.time;
					}
				}
			}

			// 沿碰撞面滑动
			Vector3 slideTo = transform.position + Vector3.ProjectOnPlane(posTo - transform.position, m_forwardHitInfo.normal);
			if (Physics.Linecast(transform.position, slideTo, out var castHit, GameLayers.SolidMask | GameLayers.BoundMask))
				transform.position = Vector3.Lerp(transform.position, castHit.point, 0.9f);
			else
				transform.position = slideTo;
			UpdateVelocity(lastPosition, transform.position);
			return;
		}

		// Against a turret the aircraft does not move this frame. In PVE it takes a full
		// MaxCollisionDamage and the turret's HitBy is called.
		if (hitForward && layer == GameLayers.TurretLayer && !HasState(BufferState.Invincible))
		{
			// 撞到炮台
			if (GameInfo.gameType == GameType.PVE)
			{
				OnDamage((int)GlobalVar.Const.MaxCollisionDamage, null, null);
				Turret turret = m_forwardHitInfo.collider.gameObject.GetComponent<Turret>();
				turret.HitBy(null, EResultMask.All);
			}
			UpdateVelocity(lastPosition, transform.position);
			return;
		}

		transform.position = posTo;
		UpdateVelocity(lastPosition, transform.position);
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	void UpdateVelocity(Vector3 from, Vector3 to)
	{
		// Falls back to 0.016 s when the smoothed frame time is 0, which avoids dividing by zero.
		float deltaTime = Time.smoothDeltaTime;
		if (deltaTime == 0f)
			deltaTime = 0.016f;
		m_velocity = (to - from) / deltaTime;
		// LastVelocity is only updated while flying, so it keeps its value through states where
		// IsFlying is false.
		if (IsFlying())
			m_lastVelocity = m_velocity;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void UpdateDirectRotation()
	{
		// 计算转弯速度过快时的反作用缓冲
		float weight = (MaxSpeed - Speed) / 15 + 1;
		m_rot.x = -m_bias.y * Time.smoothDeltaTime * MaxRotateAngularVelocity.x;
		// Y轴旋转
		m_rot.y = m_bias.x * Time.smoothDeltaTime * MaxRotateAngularVelocity.y * weight;
		// Z轴旋转
		m_rot.z = m_bias.z * Time.smoothDeltaTime * MaxRotateAngularVelocity.z;

		// Right-multiplying applies the increments about the aircraft's own axes. This mode has no
		// separate body roll, so the camera and the body share one rotation.
		m_cameraRotation *= Quaternion.Euler(m_rot);
		transform.rotation = m_cameraRotation;
	}

	// 按倾角计算椭圆上的旋转角速度
	[MethodImpl(MethodImplOptions.NoInlining)]
	Vector3 CalculateRotateVelocity(Vector3 vector, float angle)
	{
		// Treats the x and y rates as the semi-axes of an ellipse and returns its radius along the
		// angle (into y) and along angle + 90 (into x); z passes through unchanged. The line at
		// angle θ meets the ellipse where u² = vy²vx²/(vx² + vy²tan²θ), and x + y equals u² + w²
		// there. At angle 0 the result equals the input, and at 90 the pitch and yaw rates swap.
		Vector3 rotatedVector = vector;
		float vy = vector.y;
		float vx = vector.x;
		float tan = Mathf.Tan(angle * Mathf.Deg2Rad);
		float x = vy * vy * vx * vx / (vx * vx + vy * vy * tan * tan);
		float y = vx * vx * (1 - x / (vy * vy));
		rotatedVector.y = Mathf.Sqrt(x + y);
		angle += 90;
		tan = Mathf.Tan(angle * Mathf.Deg2Rad);
		x = vy * vy * vx * vx / (vx * vx + vy * vy * tan * tan);
		y = vx * vx * (1 - x / (vy * vy));
		rotatedVector.x = Mathf.Sqrt(x + y);
		return rotatedVector;
	}

	// 速度变化
	[MethodImpl(MethodImplOptions.NoInlining)]
	void UpdateSpeed(float wantedSpeed, Vector3 bias, Bool3 valid)
	{
		float factor = 1f;
		// Hard turning lowers the speed target: full yaw or pitch input gives a factor of 1 − 1/6
		// ≈ 0.83, or 1 − 1/3 ≈ 0.67 in Practice.
		float turnLimit = GameInfo.subMode == GameSubMode.Practice ? 3f : 6f;
		factor *= 1f - Mathf.Max(bias.x * bias.x, bias.y * bias.y) / turnLimit;
		if (State == BattleState.Fly && m_rolling)
			factor *= 0.2f;
		// Diving raises the target and climbing lowers it. With gravity of 9.81 straight down, a
		// vertical dive gives ×1.29 and a vertical climb ×0.71.
		factor *= 1f + 0.3f * Vector3.Dot(transform.forward, Physics.gravity / 10f);
		if (float.IsNaN(factor) || float.IsNaN(wantedSpeed))
		{
			Debug.LogErrorFormat("desiredLinearSpeed is nan {0} {1} {2}", transform.forward, bias, wantedSpeed);
		}
		m_speedFactor = Mathf.Lerp(m_speedFactor, factor, Time.smoothDeltaTime * 2f);
		// A negative wantedSpeed, which MoveTo can pass, means the current cap.
		if (wantedSpeed < 0f || wantedSpeed > MaxSpeed * m_speedFactor)
			wantedSpeed = MaxSpeed * m_speedFactor;

		float lastSpeed = Speed;
		float speedDiffer = Mathf.Abs(wantedSpeed - Speed);
		if (speedDiffer < 0.01f)
		{
			Speed = wantedSpeed;
		}
		else
		{
			// While flying, slowing down is 0.3 times as fast as speeding up, unless MaxSpeed is
			// below BasicMaxSpeed or a roll is in progress. Speeding up is four times faster while
			// MaxSpeed exceeds BasicMaxSpeed.
			float weight = 1f;
			if (State == BattleState.Fly)
			{
				if (wantedSpeed < Speed)
				{
					weight = 0.3f;
					if (MaxSpeed < BasicMaxSpeed || m_rolling)
						weight = 1f;
				}
				else if (MaxSpeed > BasicMaxSpeed)
				{
					weight = 4f;
				}
			}
			// The lerp factor is the step divided by the difference, so speed changes by a fixed
			// MaxAcceleration·weight per second. Example: MaxAcceleration 10, weight 1, a 0.02 s
			// frame and a difference of 20 give t = 0.01, a step of 0.2. Lerp clamps t at 1, so
			// speed never overshoots.
			Speed = Mathf.Lerp(Speed, wantedSpeed, Time.smoothDeltaTime * MaxAcceleration * weight / speedDiffer);
		}
		ASpeed = (Speed - lastSpeed) / (Time.smoothDeltaTime != 0f ? Time.smoothDeltaTime : Time.deltaTime);
		// Throttle eases toward speed relative to BasicMaxSpeed plus 0.7 times positive
		// acceleration relative to MaxAcceleration.
		m_throttle = Mathf.Lerp(m_throttle, Mathf.Max(ASpeed, 0) / MaxAcceleration * 0.7f + Speed / BasicMaxSpeed,
            Time.smoothDeltaTime * 3);
	}

	// 处理旋转矩阵得到角速度
	[MethodImpl(MethodImplOptions.NoInlining)]
	void UpdateFreeRotation()
    {
		// An uncontrollable aircraft gets a random walk of shake added to 30% of its input, with
		// every axis forced active. Halving the shake when its magnitude exceeds 1 keeps it
		// bounded. When recording, the pitch shake leans toward −0.4 and pitch is not clamped.
		if (HasState(BufferState.UnControllable))
		{
			// 失控时的随机抖动
			m_shakeBias += new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(GameInfo.Recoding ? -0.4f : -0.1f, 0.1f), Random.Range(-0.1f, 0.1f));
			if (m_shakeBias.sqrMagnitude > 1f)
				m_shakeBias /= 2f;
			m_bias = m_bias * 0.3f + m_shakeBias;
			m_bias.x = Mathf.Clamp(m_bias.x, -1f, 1f);
			if (!GameInfo.Recoding)
				m_bias.y = Mathf.Clamp(m_bias.y, -1f, 1f);
			m_bias.z = Mathf.Clamp(m_bias.z, -1f, 1f);
			m_valid = Bool3.True;
			// An end time of 0 makes Apply end any roll on its next call.
			m_rollEndTime = 0f;
		}
		else
		{
			m_shakeBias = Vector3.zero;
		}

		if (m_valid.x || m_valid.y || m_valid.z || m_rolling)
		{
			// Pitch and yaw are integrated in degrees. While upside down, pitch is inverted and
			// yaw follows the sign of transform.up.y.
			m_rot.x = -m_bias.y * Time.smoothDeltaTime * m_rotateAngularVelocity.x;
			m_rot.y = m_bias.x * Time.smoothDeltaTime * m_rotateAngularVelocity.y;
			m_rot.z = m_bias.z * Time.smoothDeltaTime * m_rotateAngularVelocity.z;
			m_eularAngles.x = MathfExt.ClampAngle(m_eularAngles.x + m_rot.x * (m_isUpsideDown ? -1 : 1), 0, 360);
			int yawSign = m_isUpsideDown ? (transform.up.y > 0f ? 1 : -1) : 1;
			m_eularAngles.y = MathfExt.ClampAngle(m_eularAngles.y + m_rot.y * yawSign, 0, 360);

			if (m_rolling)
			{
				// The roll target stays ahead of the current roll by up to 179 degrees, shrinking
				// with the square root of the time left; 0.25 s left gives 0.5 × 179 = 89.5.
				float rollAngle = Mathf.Min(Mathf.Sqrt(m_rollEndTime - Time.time), 1f) * 179f;
				m_rollDamper.MoveTowards(m_rollDamper.Value + rollAngle * (m_rollClockwise ? -1 : 1),
					State != BattleState.Fly ? 1.5f : 3f);
				float cameraAngle = m_speedDynamicLens * (m_rollClockwise ? -1 : 1);
				m_cameraAngleZDamper.MoveTowards(cameraAngle, 1f);
				m_cameraAngleZ = Mathf.LerpAngle(m_cameraAngleZ, cameraAngle, Time.smoothDeltaTime * 5f);
			}
			else if (!m_isUpsideDown)
			{
				if (m_valid.z)
				{
					// 侧倾
					float tiltAngle = m_isReverseX ? 180f - m_bias.z * 90f : m_bias.z * 90f;
					m_rollDamper.MoveTowards(tiltAngle, 1f);
					float cameraAngle = Mathf.Abs(m_bias.z) * m_speedDynamicLens * (m_isReverseX ? -1 : 1);
					m_cameraAngleZDamper.MoveTowards(cameraAngle, 1f);
					m_cameraAngleZ = Mathf.LerpAngle(m_cameraAngleZ, cameraAngle, Time.smoothDeltaTime * 5f);
					// The reversal flips only on the frame the input first reaches exactly ±1, not
					// while it stays there.
					if ((m_bias.z == 1f && m_lastTiltInput != 1f) || (m_bias.z == -1f && m_lastTiltInput != -1f))
						m_isReverseX = !m_isReverseX;
					m_lastTiltInput = m_bias.z;
				}
				else
				{
					m_isReverseX = false;
					m_lastTiltInput = 0f;
					float lastRoll = m_rollDamper.Value;
					// Strong yaw input lets the bank limit creep toward MaxRollAngleOnTurn; weaker
					// input snaps it back to 30.
					if (Mathf.Abs(m_bias.x) >= 0.8f)
						m_maxRollAngle = Mathf.Lerp(m_maxRollAngle, MaxRollAngleOnTurn, Time.smoothDeltaTime * 2f);
					else
						m_maxRollAngle = 30f;
					m_rollDamper.MoveTowards(-m_bias.x * m_maxRollAngle, 1f);
					float cameraAngle = -m_bias.x * m_speedDynamicLens;
					m_cameraAngleZDamper.MoveTowards(cameraAngle, 0.05f);
					m_cameraAngleZ = Mathf.LerpAngle(m_cameraAngleZ, cameraAngle, Time.smoothDeltaTime * 5f);
					// The roll change is stored in m_rot.z so that EulerAngularVelocity reports
					// the banking rate.
					m_rot.z = m_rollDamper.Value - lastRoll;
				}
			}
		}
		else
		{
			// With no input and no roll, pitch and yaw stop, and both the body roll and the camera
			// roll level toward 0.
			m_rot.x = 0f;
			m_rot.y = 0f;
			float lastRoll = m_rollDamper.Value;
			m_rollDamper.MoveTowards(0f, 1f);
			m_cameraAngleZDamper.MoveTowards(0f, 1f);
			m_cameraAngleZ = Mathf.LerpAngle(m_cameraAngleZ, 0f, Time.smoothDeltaTime * 5f);
			m_rot.z = m_rollDamper.Value - lastRoll;
		}

		// 倒飞判定
		if (m_isUpsideDown)
		{
			// While upside down, the camera follows the body roll instead of keeping its own lean.
			m_cameraAngleZDamper.MoveTowards(m_rollDamper.Value, 1f);
			m_cameraAngleZ = Mathf.LerpAngle(m_cameraAngleZ, 0f, Time.smoothDeltaTime * 5f);
			// A pitch beyond vertical (between 90 and 270) is rewritten as the equivalent attitude
			// (180 − pitch, yaw + 180, roll + 180), which gives the same orientation with pitch
			// back inside ±90. The same rewrite is used on entry and on exit.
			if (m_eularAngles.x > 90f && m_eularAngles.x < 270f)
			{
				m_isUpsideDown = false;
				m_eularAngles.x = MathfExt.ClampAngle(180f - m_eularAngles.x, 0f, 360f);
				m_eularAngles.y = MathfExt.ClampAngle(m_eularAngles.y + 180f, 0f, 360f);
				m_rollDamper.Value = MathfExt.ClampAngle(m_rollDamper.Value + 180f, 0f, 360f);
				m_cameraAngleZDamper.Value = m_rollDamper.Value;
			}
			// With no input, upside-down flight ends once the camera roll is back within ±90
			// degrees.
			if (!m_valid.x && !m_valid.y && !m_valid.z &&
				Mathf.Abs(MathfExt.ClampAngle(m_cameraAngleZDamper.Value, -180f, 180f)) < 90f)
			{
				m_isUpsideDown = false;
			}
		}
		else if (m_eularAngles.x > 90f && m_eularAngles.x < 270f &&
			m_cameraAngleZDamper.MoveTowards(m_rollDamper.Value, 1f))
		{
			// Entering upside-down flight also requires m_cameraAngleZDamper.MoveTowards toward
			// the body roll to return true. That call advances the damper whenever the pitch test
			// passes, even when it returns false.
			m_isUpsideDown = true;
			m_eularAngles.x = MathfExt.ClampAngle(180f - m_eularAngles.x, 0f, 360f);
			m_eularAngles.y = MathfExt.ClampAngle(m_eularAngles.y + 180f, 0f, 360f);
			m_rollDamper.Value = MathfExt.ClampAngle(m_rollDamper.Value + 180f, 0f, 360f);
			m_cameraAngleZDamper.Value = m_rollDamper.Value;
		}

		// 碰撞回弹的角速度
		if (m_bounceAngularVel.sqrMagnitude > 0f)
		{
			// Bounce spin adds directly to pitch and yaw, while its z part is passed once into the
			// roll damper's speed and then cleared. The rest decays by a factor of frame/0.03,
			// about 0.55 per frame at 60 fps.
			Vector3 bounceRot = m_bounceAngularVel * Time.smoothDeltaTime;
			m_eularAngles += (Vector2)bounceRot;
			if (m_bounceAngularVel.z != 0f)
			{
				m_rollDamper.Speed += m_bounceAngularVel.z;
				m_bounceAngularVel.z = 0f;
			}
			m_rot += bounceRot;
			m_bounceAngularVel = Vector3.Lerp(m_bounceAngularVel, Vector3.zero, Time.smoothDeltaTime / 0.03f);
		}

		// The rotation is built from yaw and then pitch. The body adds the m_rollDamper roll and
		// the camera adds the m_cameraAngleZDamper roll instead, so the view can lean differently
		// from the aircraft.
		m_cameraRotation = Quaternion.Euler(0f, m_eularAngles.y, 0f);
		m_cameraRotation *= Quaternion.Euler(m_eularAngles.x, 0f, 0f);
		transform.rotation = m_cameraRotation * Quaternion.Euler(0f, 0f, m_rollDamper.Value);
		m_cameraRotation *= Quaternion.Euler(new Vector3(0f, 0f, m_cameraAngleZDamper.Value));
	}

	// 移动至指定的点
	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool MoveTo(Vector3 targetPosition, float positionTolerance,
		[DefaultValue("Vector3.zero")] Vector3 targetDirection = default(Vector3), float minDot = -1f, float targetTime = -1f, float targetSpeed = -1f)
	{
		// Steers toward targetPosition by computing input and calling Apply once. It returns true
		// when it only coasts (target behind, approach outside minDot, or targetTime already past)
		// and false when it steered; positionTolerance only selects the timed speed rule.
		Vector3 vector = targetPosition - transform.position;
		float magnitude = vector.magnitude;
		float pathLength = magnitude;
		float aimDistance = magnitude;
		vector.Normalize();
		float forwardDot = Vector3.Dot(vector, targetDirection.sqrMagnitude == 0f ? transform.forward : targetDirection);
		// When the target is behind, the previous input is kept and targetSpeed is passed on as
		// given, so a negative value means the current cap.
		if (forwardDot < 0f)
		{
			Apply(targetSpeed, m_bias, m_valid);
			return true;
		}
		float forwardSin = Mathf.Sqrt(Mathf.Max(0f, 1f - forwardDot * forwardDot));
		// Adds a rough extra distance for the turn: the turn radius times (1 − cos)/2, which is
		// zero when the target is straight ahead.
		float turnRadius = m_balance * Speed * 1.5f;
		pathLength += turnRadius * (1f - forwardDot) / 2f;
		if (targetSpeed < 0f)
		{
			targetSpeed = MaxSpeed;
		}
		if (targetDirection.sqrMagnitude != 0f)
		{
			targetDirection.Normalize();
			float num = Vector3.Dot(vector, targetDirection);
			// If the approach angle is worse than minDot, steering stops and Apply levels out with
			// no active axes.
			if (num < minDot)
			{
				Apply(targetSpeed, Vector3.zero, Bool3.False);
				return true;
			}
			float num2 = Mathf.Sqrt(Mathf.Max(0f, 1f - num * num));
			float radius = m_balance * Speed * 1.5f;
			// Aims at a lead point back along targetDirection, at most a quarter of the distance,
			// so the aircraft arrives already facing that direction.
			float lead = Mathf.Min(radius * num2, magnitude / 4f);
			pathLength += radius * (1f - num) / 2f;
			// 对准目标方向之前的点
			vector = targetPosition - targetDirection * lead - transform.position;
			aimDistance = vector.magnitude;
			vector.Normalize();
			forwardDot = Vector3.Dot(vector, transform.forward);
			forwardSin = Mathf.Sqrt(Mathf.Max(0f, 1f - forwardDot * forwardDot));
		}

		float speed = targetSpeed;
		if (targetTime > 0f)
		{
			// 指定时间移动到指定地点
			float num7 = targetTime - Time.time;
			if (num7 < 0f)
			{
				Apply(targetSpeed, Vector3.zero, Bool3.False);
				return true;
			}
			float acceleration;
			if (magnitude > positionTolerance * 3f)
			{
				// Computes the average speed the remaining time needs for pathLength. Above
				// MaxSpeed the aircraft accelerates fully, below 0 it brakes fully, and otherwise
				// it picks a constant acceleration. Example: pathLength 100, 5 s left and Speed
				// and targetSpeed both 10 give an average of 30 and an acceleration of 8. Within
				// three tolerances it simply matches targetSpeed by the deadline.
				float averageSpeed = (4f * pathLength / num7 - (Speed + targetSpeed)) / 2f;
				if (averageSpeed > MaxSpeed)
					acceleration = MaxAcceleration;
				else if (averageSpeed < 0f)
					acceleration = -MaxAcceleration;
				else
					acceleration = 2f * (averageSpeed - Speed) / num7;
			}
			else
			{
				acceleration = (targetSpeed - Speed) / num7;
			}
			speed = Mathf.Max(0f, Speed + acceleration * Time.smoothDeltaTime);
		}

		// The direction goes into the camera's local frame, with x divided by the yaw rate and y
		// by the pitch rate, and is then scaled so the larger component is 1; the slower axis gets
		// the larger share.
		Vector3 vec = Quaternion.Inverse(m_cameraRotation) * vector;
		vec.x = vec.x / m_rotateAngularVelocity.y;
		vec.y = vec.y / m_rotateAngularVelocity.x;
		vec.z = 0f;
		float cij = Mathf.Max(Mathf.Abs(vec.x), Mathf.Abs(vec.y));
		if (cij > 0)
		{
			vec /= cij;
		}
		// turnDistance is the radius of the circle tangent to the heading that passes through the
		// aim point, d/(2 sin θ), and minTurnDistance is the aircraft's own turn radius. A wider
		// turn than needed softens the input by 4m/(t + 3m), so t = 3m gives 0.67. Straight ahead,
		// sin θ is 0, t is infinite and the input becomes 0.
		float turnDistance = aimDistance / 2f / forwardSin;
		float minTurnDistance = m_balance * Speed;
		float fac = 1f;
		if (turnDistance > minTurnDistance)
		{
			fac = 4f * minTurnDistance / (turnDistance + 3f * minTurnDistance);
		}
		vec *= fac;
		vec.x = Mathf.Clamp(vec.x, -1f, 1f);
		vec.y = Mathf.Clamp(vec.y, -1f, 1f);
		// 判断是否单轴使用限制
		Bool3 bool3 = Bool3.False;
		bool3.x = Mathf.Abs(vec.x) > Mathf.Epsilon;
		bool3.y = Mathf.Abs(vec.y) > Mathf.Epsilon;
		// The input moves toward the new value by at most 6 per second, which smooths autopilot
		// steering.
		vec = Vector3.MoveTowards(m_bias, vec, Time.smoothDeltaTime * 6f);
		Apply(speed, vec, bool3);
		if (float.IsNaN(vec.x))
		{
			Debug.LogErrorFormat("MoveTo input is nan {0} {1} {2} {3}", fac, m_rotateAngularVelocity, speed, cij);
		}
		return false;
	}

	// 翻滚状态
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Roll(bool clockwise, float round = 1)
	{
		bool enoughEnergy = true;
		if (State == BattleState.Fly)
		{
			// While flying, a roll in progress blocks a new one, except in Guide.
			if (m_rolling && GameInfo.subMode != GameSubMode.Guide)
				return;
			if (GameInfo.gameType == GameType.PVE)
			{
				// In PVE a roll costs EscapeEnergyConsum. Without enough energy the roll still
				// starts below, but the escape notices are skipped and NotEnoughEnergy is raised
				// instead.
				if (Energy >= (int)GlobalVar.Const.EscapeEnergyConsum)
					Energy -= (int)GlobalVar.Const.EscapeEnergyConsum;
				else
					enoughEnergy = false;
			}
		}

		// The duration covers 360 degrees at 2.3 times the roll rate, so a rate of 180 gives about
		// 0.87 s. It doubles outside flight, and round multiplies it.
		float duration = 360f / (MaxRotateAngularVelocity.z * 2.3f);
		if (State != BattleState.Fly)
			duration *= 2f;
		m_rolling = true;
		m_rollEndTime = Time.time + duration * round;
		m_rollClockwise = clockwise;
		m_rollSideSpeed = 0f;
		if (State != BattleState.Fly)
			return;

		// 引导任务中的规避
		if (GameInfo.subMode == GameSubMode.Guide && Time.timeScale == 0f)
		{
			// In Guide, while the game is paused for the elude step, a roll completes that step:
			// the task event fires, the game resumes and every other aircraft's effects escape,
			// with no sound or energy handling.
			BattleGuidance battleGuidance = GetComponent<BattleGuidance>();
			if (battleGuidance && battleGuidance.currentTaskIdIndex == TaskID.GuideElude)
			{
				onActionEvent.Invoke(TaskID.GuideElude);
				GameMain.OnResumeGame();
				foreach (var item in Singleton<BattleRoom>.Instance.m_aircrafts)
				{
					if (item.IsSelfPlayer()) continue;
					item.sfxManager.EscapeAll();
				}
				return;
			}
		}

		PlaySound(GlobalVar.AudioId.BarrelRoll, false);
		if (GameInfo.gameType == GameType.PVE)
		{
			if (!enoughEnergy)
			{
				onGeneralEvent.Invoke(GeneralEventType.NotEnoughEnergy);
				return;
			}
			// In PVE every aircraft, and also the keeper or, in strafe mode, each existing turret,
			// is told that this aircraft escaped.
			foreach (var item in Singleton<BattleRoom>.Instance.m_aircrafts)
			{
				item.sfxManager.BeEscapedBy(this);
			}
			if (GameInfo.subMode == GameSubMode.Keeper)
			{
				Keeper keeper = Singleton<BattleRoom>.Instance.GetUnitByID(Singleton<BattleRoom>.Instance.KeeperId) as Keeper;
				keeper.sfxManager.BeEscapedBy(this);
			}
			else if (GameInfo.StrafeMode)
			{
				foreach (var turret in Singleton<BattleRoom>.Instance.Turrets)
				{
					if (!turret) continue;
					turret.sfxManager.BeEscapedBy(this);
				}
			}
			return;
		}

		if (!IsSelfPlayer() && !IsAIPlayer())
			return;

		// In PVP only the local and AI aircraft report escapes. Each mark returned by an
		// aircraft's BeEscapedBy becomes one (IdentID, mark) pair across the two parallel lists
		// passed to RequireEscape.
		List<long> escapeAircrafts = new List<long>();
		List<int> marks = new List<int>();
		foreach (var item in Singleton<BattleRoom>.Instance.m_aircrafts)
		{
			var re = item.sfxManager.BeEscapedBy(this);
			if (re.Count > 0)
			{
				foreach (var mark in re)
				{
					escapeAircrafts.Add(item.IdentID);
					marks.Add(mark);
					Debug.Log(item.IdentID + "触发规避" + re);
				}
			}
		}
		RequireEscape(escapeAircrafts, marks);
    }

	// 碰撞矩阵计算
	[MethodImpl(MethodImplOptions.NoInlining)]
	public float CalculateBounce(Vector3 normal, float bounciness, Vector3 position, AircraftControl other = null)
	{
		// Computes the impulse response of this box against another aircraft, or, when other is
		// null, against a still body of mass 1e8. v, w and r are each body's velocity, angular
		// velocity in radians and contact offset.
		Vector3 v1 = Velocity;
		Vector3 w1 = EulerAngularVelocity * Mathf.Deg2Rad;
		Vector3 r1 = position - transform.position;
		float m1 = Rigidbody.mass;
		Vector3 size1 = BoxCollider.size;
		Vector3 v2 = other ? other.Velocity : Vector3.zero;
		Vector3 w2 = other ? other.EulerAngularVelocity * Mathf.Deg2Rad : Vector3.zero;
		Vector3 r2 = other ? position - other.transform.position : Vector3.zero;
		float m2 = other ? other.Rigidbody.mass : 100000000;
		Vector3 size2 = other ? other.BoxCollider.size : Vector3.one;
		float angularVelCoefficient = 1f;
		// Super armor makes this body five times heavier and zeroes the returned factor; against
		// scenery it also cuts bounciness to a tenth.
		if (HasState(BufferState.SuperArmor))
		{
			m1 *= 5f;
			angularVelCoefficient = 0f;
			if (!other)
				bounciness *= 0.1f;
		}
		if (other && other.HasState(BufferState.SuperArmor))
			m2 *= 5f;

		Vector3 n = -normal;
		float f = bounciness;
		Vector3 relativeVelocity = v2 + Vector3.Cross(w2, r2) - v1 - Vector3.Cross(w1, r1);
		// Relative normal speed at the contact, minus 1. n points from this aircraft into the
		// surface, so approach is negative while the bodies close, and bodies separating faster
		// than 1 unit/s get no impulse.
		float approach = Vector3.Dot(relativeVelocity, n) - 1f;
		if (approach > 0f)
			return 0f;

		// 惯性张量的逆
		Matrix4x4 inertia1 = default(Matrix4x4);
		// Inverse inertia of a solid box: each diagonal entry is m/12 times the sum of the squares
		// of the other two sides. The w entry is 1 so the 4x4 matrix stays invertible.
		inertia1.SetRow(0, new Vector4(m1 / 12f * (size1.y * size1.y + size1.z * size1.z), 0f, 0f, 0f));
		inertia1.SetRow(1, new Vector4(0f, m1 / 12f * (size1.x * size1.x + size1.z * size1.z), 0f, 0f));
		inertia1.SetRow(2, new Vector4(0f, 0f, m1 / 12f * (size1.x * size1.x + size1.y * size1.y), 0f));
		inertia1.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
		inertia1 = inertia1.inverse;
		Matrix4x4 inertia2 = default(Matrix4x4);
		inertia2.SetRow(0, new Vector4(m2 / 12f * (size2.y * size2.y + size2.z * size2.z), 0f, 0f, 0f));
		inertia2.SetRow(1, new Vector4(0f, m2 / 12f * (size2.x * size2.x + size2.z * size2.z), 0f, 0f));
		inertia2.SetRow(2, new Vector4(0f, 0f, m2 / 12f * (size2.x * size2.x + size2.y * size2.y), 0f));
		inertia2.SetRow(3, new Vector4(0f, 0f, 0f, 1f));
		inertia2 = inertia2.inverse;

		Vector3 cro1 = inertia1.MultiplyPoint3x4(Vector3.Cross(r1, n));
		Vector3 cro2 = inertia2.MultiplyPoint3x4(Vector3.Cross(r2, n));
        // Normal impulse: −(1 + restitution)·approach divided by the summed inverse masses plus
        // the rotational terms; it is positive while the bodies close.
        float jn = -(1f + f) * approach /
			(1f / m1 + 1f / m2 + Vector3.Dot(Vector3.Cross(cro1, r1) + Vector3.Cross(cro2, r2), n));

		// Subtracting jn/m1 along n turns this aircraft's velocity back out of the surface.
		v1 -= jn / m1 * n;
		m_lastVelocity = v1;
		Vector3 forwardVel = Vector3.Project(v1, transform.forward);
		Vector3 sideVel = v1 - forwardVel;
		float forwardSpeed = forwardVel.magnitude;
		// The velocity after the bounce is split along the nose. A reversed forward part zeroes
		// Speed and all motion becomes bounce; a slower forward part lowers Speed and the side
		// part becomes bounce; otherwise Speed is kept and the bounce holds the side part plus the
		// forward difference.
		if (Vector3.Dot(forwardVel, transform.forward) < 0f)
		{
			Speed = 0f;
			m_bounceVelocity = v1;
		}
		else if (forwardSpeed < Speed)
		{
			Speed = forwardSpeed;
			m_bounceVelocity = sideVel;
		}
		else
		{
			m_bounceVelocity = forwardVel * (Speed / forwardSpeed - 1f) + sideVel;
		}

		// Spin comes from the angular impulse, in local axes and degrees. Hits against scenery
		// clamp pitch and yaw spin to ±360 per second.
		m_bounceAngularVel = transform.InverseTransformDirection(-jn * cro1) * Mathf.Rad2Deg;
		if (!other)
		{
			m_bounceAngularVel.x = Mathf.Clamp(m_bounceAngularVel.x, -360f, 360f);
			m_bounceAngularVel.y = Mathf.Clamp(m_bounceAngularVel.y, -360f, 360f);
		}
		// Returns the velocity change as a fraction of BasicMaxSpeed, never negative, which
		// callers use as a damage and effect factor. A change of 50 at BasicMaxSpeed 100 gives
		// 0.5.
		float param = Mathf.Max(0f, jn / m1 / BasicMaxSpeed) * angularVelCoefficient;
		return Mathf.Max(0, param);
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CheckBoxPenetration(Transform transform1, BoxCollider collider1, Transform transform2, BoxCollider collider2, out RaycastHit hit)
    {
        // Tests each of collider2's eight corners inside collider1's local box. For a corner that
        // is inside, a ray from transform2's origin through it, up to 20 units long, finds
        // collider1's surface point and normal; if that ray misses, the next corner is tried.
        Vector3[] points = new Vector3[8];
        var half = collider2.size / 2;
        points[0].Set(-half.x, half.y, half.z);
        points[1].Set(half.x, half.y, half.z);
        points[2].Set(-half.x, -half.y, half.z);
        points[3].Set(half.x, -half.y, half.z);
        points[4].Set(-half.x, half.y, -half.z);
        points[5].Set(half.x, half.y, -half.z);
        points[6].Set(-half.x, -half.y, -half.z);
        points[7].Set(half.x, -half.y, -half.z);
        Bounds bounds = new Bounds(collider1.center, collider1.size);
        for (int i = 0; i < points.Length; i++)
        {
            var pos = transform2.TransformPoint(points[i] + collider2.center);
            var point = transform1.InverseTransformPoint(pos);
            if (bounds.Contains(point))
            {
                // 射射线做碰撞计算
                var dir = pos - transform2.position;
                if (collider1.Raycast(new Ray(transform2.position, dir), out hit, 20))
                {   
                    return true;
                }
            }

        }
        // A mask of 0 hits nothing, so this call only gives the out parameter a value on the
        // no-hit path.
        Physics.Linecast(Vector3.zero, Vector3.zero, out hit, 0);
        return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnTriggerStay(Collider other)
	{
		// Only flying aircraft react to overlaps.
		if (State != BattleState.Fly)
			return;

		if (other.gameObject.layer == GameLayers.SolidLayer)
		{
			// A forward hit handled by Apply in the last 0.2 s takes priority over rubbing.
			if (m_isHitForward && Time.time - m_collideTime < 0.2f)
				return;
			// Within 0.2 s of the last rub, the effect and sound are kept running without a new
			// bounce.
			if (m_rubbing && Time.time - m_rubbingTime < 0.2f)
			{
				if (!m_rubbingEffect.isPlaying && m_rubbingMat.Hurt > 0)
					m_rubbingEffect.Play();
				if (!IsSoundPlaying(m_rubbingSoundId))
					m_rubbingSoundId = PlaySound(m_rubbingMat.RubbingSound, false);
				return;
			}
			// Rays from the center to each rub point find the first point that lies past the
			// surface, and only that point is handled in this call.
			for (int i = 0; i < m_rubPoints.Length; i++)
			{
				Vector3 dir = m_rubPoints[i].position - transform.position;
				float distance = dir.magnitude;
				// 物理碰擦
				if (!other.Raycast(new Ray(transform.position, dir), out var hit, distance))
					continue;
				var material = MapMaterialManager.GetPhysicMaterial(hit.collider, hit.triangleIndex);
				m_rubbingMat = material;
				m_rubbing = true;
				m_rubbingTime = Time.time;
				if (!IsSoundPlaying(m_rubbingSoundId))
					m_rubbingSoundId = PlaySound(material.RubbingSound, false);

				float bounciness = 0f;
				if (material.Trigger == 0)
				{
					Vector3 normal = hit.normal;
					Vector3 point = hit.point;
					// For glancing contacts, where the nose is not facing into the surface and the
					// hit is well short of the point, the center is used as the contact and the
					// normal is turned sideways with a small rearward tilt. The bounce then pushes
					// the aircraft aside rather than back.
					if (Vector3.Dot(transform.forward, normal) > -0.3f && hit.distance < distance * 0.8f)
					{
						point = transform.position;
						Vector3 side = Vector3.ProjectOnPlane(hit.normal, transform.forward);
						normal = (side.normalized - transform.forward * 0.2f).normalized;
					}
					if (!HasState(BufferState.Invincible) &&
						MapMaterialManager.GetTriangleMinEdge(hit.collider, hit.triangleIndex) > 1.5f)
					{
						bounciness = CalculateBounce(normal, material.Bounciness / 100f, point, null);
					}
				}

				m_rubbingEffect = m_rubPoints[i].GetComponent<ParticleSystem>();
				if (!m_rubbingEffect.isPlaying && material.Hurt > 0)
					m_rubbingEffect.Play();

				// Rub damage is MaxRubbingDamage scaled the same way and is not computed for
				// network players. AI damage is capped at a tenth of MaxHP and at HP − 1.
				if (!IsNetPlayer() && material.Hurt > 0)
				{
					int damage = (int)(GlobalVar.Const.MaxRubbingDamage * bounciness * material.Hurt / 100f);
					if (IsAIPlayer())
					{
						damage = Mathf.Min(damage, MaxHP / 10);
						damage = Mathf.Min((int)HP - 1, damage);
					}
					if (GameInfo.gameType == GameType.PVE)
					{
						OnDamage(damage, null, null);
						Energy += GlobalVar.Const.MaxRubbingEnergyCharge * bounciness * material.Hurt / 100f;
					}
				}

				if (bounciness > 0.05f && hit.collider.gameObject.layer == GameLayers.SolidLayer)
				{
					if (IsDead())
						Singleton<EffectManager>.Instance.BlackGroundAt(ref m_forwardHitInfo);
					Singleton<EffectManager>.Instance.FragmentFallAt(ref hit, transform.forward, material, FragmentSize.Little);
					if (GameInfo.gameType == GameType.PVP && (IsSelfPlayer() || IsAIPlayer()))
						RequireCollision(-1, transform.position, (int)(bounciness * 1000f), CollisionDamageType.rub);
				}
				if (IsSelfPlayer())
					CameraControl.Instance.Shake(0.01f);
				return;
			}
			return;
		}

		if (other.gameObject.layer == GameLayers.VehicleLayer)
		{
			// Contact between aircraft is handled at most once per 0.2 s while they overlap, and
			// not at all if either one is invincible.
			if (m_vehicleColliding && Time.time - m_vehicleCollideTime < 0.2f)
				return;
			AircraftControl otherAircraft = other.GetComponent<AircraftControl>();
			if (HasState(BufferState.Invincible) || otherAircraft.HasState(BufferState.Invincible))
				return;

			BoxCollider otherBox = other as BoxCollider;
			BoxCollider selfBox = BoxCollider;
			Vector3 normalPos = Vector3.zero;
			Vector3 point = Vector3.zero;
			bool collided = false;
			// Tests this box's surface against the other box's corners and then the reverse. Each
			// branch signs the normal so that it points from the other aircraft toward this one.
			if (CheckBoxPenetration(transform, selfBox, other.transform, otherBox, out RaycastHit hit))
			{
				normalPos = -hit.normal;
				point = hit.point;
				collided = true;
			}
			else if (CheckBoxPenetration(other.transform, otherBox, transform, selfBox, out hit))
			{
				normalPos = hit.normal;
				point = hit.point;
				collided = true;
			}
			if (!collided)
				return;

			// 受到物体撞击
			m_vehicleColliding = true;
			m_vehicleCollideTime = Time.time;
			// Uses a fixed restitution of 0.5, and only this aircraft's motion is changed here.
			float bounciness = CalculateBounce(normalPos, 0.5f, point, otherAircraft);
			if (!(bounciness > 0.01f))
				return;
			if (bounciness > 0.05f)
			{
				Singleton<EffectManager>.Instance.CollisionAt(point, normalPos, Speed * transform.forward);
				PlaySound(GlobalVar.AudioId.Aircraft_Collision, false);
			}
			// Vehicle damage is MaxCollisionVehicleDamage times bounciness; in PVP it is reported
			// together with the other aircraft's id.
			int damage = (int)(GlobalVar.Const.MaxCollisionVehicleDamage * bounciness);
			if (GameInfo.gameType == GameType.PVE)
			{
				OnDamage(damage, otherAircraft, null);
				Energy += GlobalVar.Const.MaxCollisionVehicleEngergyCharge * bounciness;
			}
			if (GameInfo.gameType == GameType.PVP && (IsSelfPlayer() || IsAIPlayer()))
				RequireCollision(otherAircraft.IdentID, transform.position, (int)(bounciness * 1000f), CollisionDamageType.vehicle);
		}
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnTriggerExit(Collider other)
	{
		// Leaving terrain or another aircraft clears that contact flag, so the next overlap counts
		// as new. The rub effect stops on any exit.
		if (other.gameObject.layer == GameLayers.SolidLayer)
		{
			m_rubbing = false;
		}
		else if (other.gameObject.layer == GameLayers.VehicleLayer)
		{
			m_vehicleColliding = false;
		}
		if (m_rubbingEffect)
			m_rubbingEffect.Stop();
	}

	/// <summary>
	/// Converts the per-frame rotation in degrees into degrees per second, falling back to
	/// deltaTime and then to 0.016 s when the frame time is zero.
	/// </summary>
	public Vector3 EulerAngularVelocity
	{
		get
		{
			if (Time.smoothDeltaTime != 0f)
				return m_rot / Time.smoothDeltaTime;
			if (Time.deltaTime != 0f)
				return m_rot / Time.deltaTime;
			return m_rot / 0.016f;
		}
	}

	public Quaternion CameraRotation { get { return m_cameraRotation; } }

	public float CameraAngleZ { get { return m_cameraAngleZ; } }

	public Vector3 InputBias { get { return m_bias; } }

	public Bool3 InputValid { get { return m_valid; } }

	public RaycastHit ForwardHitInfo { get { return m_forwardHitInfo; } }

	public Vector3 Velocity
	{
		get { return m_velocity; }
		set { m_velocity = value; }
	}

	public Vector3 LastVelocity { get { return m_lastVelocity; } }

	public Rigidbody Rigidbody { get { return m_rigidbody; } }

	public BoxCollider BoxCollider { get { return m_boxCollider; } }

	public Vector2 BounceAngularVelocity { get { return m_bounceAngularVel; } }
}

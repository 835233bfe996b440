/*
 * Drives a wingman plane that flies in formation beside its owning Aircraft, takes hits, fires
 * skills and draws a fake projected shadow. Init must run first: it builds materials, the shadow
 * quad, the trail and physics parts, leaves the object inactive and subscribes to the owner's
 * state changes. OnOwnerStateChanged then places the wingman with Spawn or ResetToOwner and
 * removes it with Die or deactivation. Each frame, Update eases the plane toward a point on a
 * circle around the owner, and LateUpdate repositions the shadow. Hits reduce local HP in PVE, or
 * come from network results, and call Die once HP reaches zero.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Configs;
using Protocols;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngineExt;

public class WingPlane : Unit
{
	protected float m_hp;

	protected float m_maxhp;

	protected Aircraft m_owner;

	/// <summary>
	/// Side sign rather than a slot number: Init stores -1 for index 0 and 1 for any other value,
	/// so multiplying a formation angle by it mirrors the wingman to the other side.
	/// </summary>
	protected int m_index;

	protected SkillConfig m_skill;

	protected bool m_usingSkill;

	protected AircraftControl m_ownerControl;

	private MeshRenderer m_renderer;

	private CharacterShaderFeature m_shaderFeature;

	private Material m_material;

	private List<MeshRenderer> m_wingRenderers = new List<MeshRenderer>();

	private Material[] m_wingMaterials;

	private Color m_wingColor;

	private GameObject m_shadow;

	private Material m_shadowMaterial;

	private float m_shadowIntensity;

	private Vector3 m_shadowPoint;

	private Vector3 m_shadowNormal;

	private ParticleSystem m_trail;

	private float m_trailEmissionRate;

	private float m_trailLifetime;

	private InstancePool m_fracturePool;

	private Bounds m_bounds;

	private Rigidbody m_rigidbody;

	private SphereCollider m_collider;

	private Vector3 m_explosionOffset;

	/// <summary>
	/// Current formation angle in degrees, kept between m_normalAngle and m_maxAngle; it widens
	/// while the path ahead is blocked.
	/// </summary>
	private float m_reserved;

	protected Transform m_emitter;

	protected Transform m_emitterLeft;

	protected Transform m_emitterRight;

	private Vector3 m_lastOffset;

	private Vector3 m_targetPosition;

	private float m_normalAngle;

	private float m_angle;

	private float m_maxAngle;

	private float m_lastCheckTime;

	private bool m_blocked;

	/// <summary>
	/// Downward shift of the formation origin, clamped to 0–2: it climbs toward 2 while the path is
	/// clear and falls toward 0 while blocked.
	/// </summary>
	private float m_drop;

	private int m_radius;

	private FlyControl m_ownerFly;

	/// <summary>
	/// True unless the owner is imprisoned or uncontrollable.
	/// </summary>
	protected bool m_skillenable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return !m_owner.HasState(BufferState.Imprisoned) && !m_owner.HasState(BufferState.UnControllable);
		}
	}

	public bool SkillEnable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return base.gameObject.activeSelf && m_skillenable && !m_usingSkill;
		}
	}

	public Aircraft Owner
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return m_owner;
		}
	}

	/// <summary>
	/// Asks the owner for the slot, which can differ from m_index because that field holds only ±1.
	/// </summary>
	public int Index
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return Owner.GetWingPlaneIndex(this);
		}
	}

	public float Angle
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return m_angle;
		}
	}

	public float NormalAngle
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return m_normalAngle;
		}
	}

	public float MaxAngle
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return m_maxAngle;
		}
	}

	/// <summary>
	/// Passes the numeric id to the member shown and returns the string it gives back; every
	/// GetText call in this class reads its string this way.
	/// </summary>
	private static string GetText(int id)
	{
		return Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(id);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Init(Aircraft owner, int index, WingmanConfig config)
	{
		// The last argument is true for any owner other than Aircraft.Self.
		InitUnit(config.ShowName, 0L, PlaneType.wingPlane, owner.TeamID, owner != Aircraft.Self);
		m_owner = owner;
		m_index = index != 0 ? 1 : -1;
		m_maxhp = config.MaxHP;
		m_hp = m_maxhp;
		m_skill = ConfigManager.GetSkillConfig(config.Skill);
		m_ownerControl = m_owner as AircraftControl;
		// GetComponentsInChildren includes the root transform, so the plane and all of its
		// children move to the wingman layer.
		Transform[] children = base.GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++)
		{
			children[i].gameObject.layer = GameLayers.WingmanLayer;
		}
		m_emitter = base.transform.Find(GetText(116966));
		m_emitterLeft = base.transform.Find(GetText(117010));
		m_emitterRight = base.transform.Find(GetText(117048));
		m_bounds = base.gameObject.GetComponent<MeshFilter>().sharedMesh.bounds;
		// Preview mode only swaps the shader and cubemap, then returns: no shadow, trail, physics
		// or state listener is set up, and the object stays active.
		if (GameInfo.PreviewMode)
		{
			m_ownerFly = owner.GetComponent<FlyControl>();
			Material material = GameObjectExtensions.GetUniqueMaterial(base.gameObject);
			material.shader = Shader.Find(GetText(45754));
			Cubemap cubemap = AssetManager.Load<Cubemap>(GetText(45802));
			material.SetTexture(GetText(41780), cubemap);
			material.globalIlluminationFlags |= MaterialGlobalIlluminationFlags.RealtimeEmissive;
			return;
		}
		m_renderer = base.gameObject.GetComponent<MeshRenderer>();
		m_renderer.shadowCastingMode = ShadowCastingMode.Off;
		m_renderer.receiveShadows = false;
		m_renderer.useLightProbes = false;
		m_renderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
		m_material = GameObjectExtensions.GetUniqueMaterial(base.gameObject);
		m_material.shader = Shader.Find(GetText(41736));
		m_material.SetTexture("_Carve", AssetManager.Load("Textures/carveTex") as Texture2D);
		SetShaderFeature(CharacterShaderFeature.Normal);
		m_fracturePool = CreateFracturePool(config.ModelPath + GetText(41884), m_material);
		MeshRenderer[] renderers = base.transform.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			MeshRenderer meshRenderer = renderers[i];
			Transform parent = meshRenderer.transform.parent;
			// A renderer counts as a wing if its own name has one prefix or its parent has one
			// exact name.
			if (meshRenderer.transform.name.StartsWith(GetText(42110)) || (parent != null && parent.name == GetText(42136)))
			{
				m_wingRenderers.Add(meshRenderer);
			}
		}
		m_wingMaterials = new Material[m_wingRenderers.Count];
		for (int i = 0; i < m_wingRenderers.Count; i++)
		{
			// Reading renderer.material gives each wing its own material instance, so offsetting U
			// by i/count staggers the wings; with 4 wings the offsets are 0, 0.25, 0.5 and 0.75.
			m_wingMaterials[i] = m_wingRenderers[i].material;
			m_wingMaterials[i].mainTextureOffset = new Vector2((float)i / (float)m_wingRenderers.Count, 0f);
			if (i == 0)
			{
				m_wingColor = m_wingMaterials[i].GetColor("_TintColor");
			}
		}
		m_shadow = Instantiate(AssetManager.Load<GameObject>(GetText(42188)));
		m_shadow.transform.parent = base.transform;
		m_shadowMaterial = m_shadow.GetComponent<MeshRenderer>().material;
		m_shadowMaterial.mainTexture = AssetManager.Load<Texture2D>(config.ModelPath + GetText(42252));
		GameObject trail = Instantiate(AssetManager.Load<GameObject>("Particles/XingJiZiZhi_Flash-yellow"), base.transform.position, base.transform.rotation);
		trail.transform.parent = base.transform;
		// Positioned halfway down to the mesh's lowest bound, below the centre of the plane.
		trail.transform.localPosition = new Vector3(0f, m_bounds.min.y / 2f, 0f);
		m_trail = trail.GetComponent<ParticleSystem>();
		m_trailEmissionRate = m_trail.emissionRate;
		m_trailLifetime = m_trail.startLifetime;
		ShadowManager.AddReceiver(base.gameObject);
		ShadowManager.AddReceiver(m_shadow);
		IndirectLightManager.AddReceiver(base.gameObject);
		m_rigidbody = base.gameObject.AddComponent<Rigidbody>();
		m_rigidbody.mass = 10f * m_maxhp;
		m_rigidbody.drag = 0f;
		m_rigidbody.angularDrag = 0f;
		m_rigidbody.useGravity = false;
		// A kinematic body lets the trigger sphere below report trigger contacts while physics
		// leaves the position that Update sets alone.
		m_rigidbody.isKinematic = true;
		m_rigidbody.interpolation = RigidbodyInterpolation.None;
		m_rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		m_collider = base.gameObject.AddComponent<SphereCollider>();
		m_collider.isTrigger = true;
		m_collider.radius = 1.5f;
		// Stays hidden until the owner's state change calls Spawn or ResetToOwner.
		base.gameObject.SetActive(false);
		m_owner.onStateChanged.AddListener(OnOwnerStateChanged);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected virtual void OnOwnerStateChanged(Aircraft arg0, BattleState arg1, BattleState arg2)
	{
		// arg1 is the previous state and arg2 the new one: only the local player's switch from
		// PreStart to Fly uses the staged entry of ResetToOwner; every other switch into Fly snaps
		// into formation.
		if (arg2 == BattleState.Fly)
		{
			if (arg1 == BattleState.PreStart && m_owner == Aircraft.Self)
			{
				ResetToOwner();
			}
			else
			{
				Spawn();
			}
		}
		else if (arg2 == BattleState.Die)
		{
			Die();
		}
		else if (arg2 == BattleState.Finish)
		{
			base.gameObject.SetActive(false);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void Spawn()
	{
		base.gameObject.SetActive(true);
		// Snaps straight onto the formation point and resets the angle and HP; the object is made
		// active first.
		base.transform.position = GetFormationPosition(m_index * m_normalAngle);
		m_targetPosition = GetFormationPosition(m_normalAngle * m_index);
		m_angle = m_normalAngle;
		base.transform.forward = m_owner.transform.forward;
		m_hp = m_maxhp;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void Die()
	{
		// The active check makes repeated calls harmless, for example when HitBy both subtracts
		// damage and handles the instant-kill skill in one hit.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		base.gameObject.SetActive(false);
		Singleton<EffectManager>.Instance.ExplosionAt(base.transform, m_explosionOffset, m_fracturePool, false);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ResetToOwner()
	{
		base.gameObject.SetActive(true);
		// Starts 70 units ahead and 50 to its side of the owner, then records that offset so
		// Update eases from here into formation.
		base.transform.position = m_owner.transform.position + m_owner.transform.forward * 70f + m_owner.transform.right * (float)m_index * 50f;
		m_lastOffset = base.transform.position - m_owner.transform.position;
		m_hp = m_maxhp;
		base.transform.forward = m_owner.transform.forward;
		m_targetPosition = GetFormationPosition(m_normalAngle * m_index);
		m_angle = m_normalAngle;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void Update()
	{
		base.Update();
		// Formation flight runs only while the owner is in Fly, Knockout or NotFinish.
		if (m_owner.State != BattleState.Fly && m_owner.State != BattleState.Knockout && m_owner.State != BattleState.NotFinish)
		{
			return;
		}
		// The forward raycast is throttled to once every 0.1 s and reaches half the owner's speed;
		// between checks the cached m_blocked result is reused.
		if (Time.time - m_lastCheckTime >= 0.1f)
		{
			m_blocked = Physics.Raycast(base.transform.position, base.transform.forward, m_owner.Speed * 0.5f, GameLayers.SolidMask);
			m_lastCheckTime = Time.time;
		}
		if (m_blocked)
		{
			// The step is per frame: a blocked path swings the wingman outward by 30° each frame,
			// and a clear one eases it back by 3° each frame until the clamp stops it at
			// m_normalAngle.
			m_angle += 30f;
			m_drop--;
		}
		else
		{
			m_angle -= 3f;
			m_drop++;
		}
		m_angle = Mathf.Clamp(m_angle, m_normalAngle, m_maxAngle);
		m_drop = Mathf.Clamp(m_drop, 0f, 2f);
		m_targetPosition = Vector3.Lerp(m_targetPosition, GetFormationPosition(m_angle * m_index), GetFollowFactor());
		// The offset from the owner is eased, not the world position, so the owner's own movement
		// carries the wingman fully and only the change of formation slot is smoothed.
		base.transform.position = m_owner.transform.position + Vector3.Lerp(m_lastOffset, m_targetPosition - m_owner.transform.position, Time.smoothDeltaTime * 3f);
		m_lastOffset = base.transform.position - m_owner.transform.position;
		// Rotation follows the owner only when the owner is not rolling; in preview mode the
		// FlyControl's roll flag is used instead.
		bool followRotation = m_ownerControl != null && !m_ownerControl.Rolling;
		if (!followRotation)
		{
			followRotation = GameInfo.PreviewMode && m_ownerFly != null && !m_ownerFly.Rolling;
		}
		if (followRotation)
		{
			base.transform.rotation = Quaternion.Lerp(base.transform.rotation, m_owner.transform.rotation, GetFollowFactor() * 0.1f);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private float GetFollowFactor()
	{
		// Perlin noise over time gives a slowly wandering blend between 0.3 and 0.9; the y
		// coordinate is 0 for index -1 and 1 for index 1, so the two sides wander independently.
		return Mathf.Lerp(0.3f, 0.9f, Mathf.PerlinNoise(Time.time, (float)m_index * 0.5f + 0.5f));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private Vector3 GetFormationPosition(float a)
	{
		// Converts degrees to radians. Angle 0 lies straight ahead on the owner's +Z, and positive
		// angles turn toward +X, so at 90° the point sits m_radius to the owner's right.
		float d = a * 0.017453292f;
		Vector3 position = new Vector3((float)m_radius * Mathf.Sin(d), 0f, (float)m_radius * Mathf.Cos(d));
		Vector3 origin = m_owner.transform.position - new Vector3(0f, m_drop, 0f);
		Vector3 eulerAngles = m_owner.transform.eulerAngles;
		// Uses the owner's pitch and yaw but zero roll, so the formation circle does not bank when
		// the owner rolls; the origin is lowered by m_drop in world Y.
		Matrix4x4 matrix4x = Matrix4x4.TRS(origin, Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, 0f)), Vector3.one);
		return matrix4x.MultiplyPoint(position);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void LateUpdate()
	{
		UpdateShadow();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateShadow()
	{
		if (m_shadow == null || VeryFarFromCamera())
		{
			return;
		}
		Vector3 lightDirection = MySceneManager.MainLightDirection;
		float lightIntensity = MySceneManager.MainLightIntensity;
		if (base.gameObject.activeSelf)
		{
			// Fades toward half the main light's intensity while the plane is active; while it is
			// inactive the value is left as it is.
			m_shadowIntensity = Mathf.Lerp(m_shadowIntensity, 0.5f * lightIntensity, Time.smoothDeltaTime * 20f);
		}
		RaycastHit hit;
		// Only a MeshCollider provides the triangleIndex needed by the width check below; any
		// other hit, or no hit, hides the shadow.
		if (!Physics.Raycast(base.transform.position, lightDirection, out hit, float.PositiveInfinity, GameLayers.SolidMask) || !(hit.collider is MeshCollider))
		{
			if (m_shadow.activeSelf)
			{
				m_shadow.SetActive(false);
			}
			return;
		}
		RaycastHit firstHit = hit;
		int tries = 2;
		while (tries-- > 0)
		{
			// Grazing light needs a wider surface: if the normal and the light are 60° apart, the
			// dot is 0.5, minWidth is 10 and the triangle must be at least about 3.3 wide.
			float minWidth = 5f / Mathf.Abs(Vector3.Dot(hit.normal, lightDirection));
			// Keeps the current surface if its normal is within 60° of last frame's, which stops
			// the shadow flickering between faces.
			if (Vector3.Dot(m_shadowNormal, hit.normal) >= 0.5f)
			{
				break;
			}
			if (!(MapMaterialManager.GetTriangleMinWidthAtPoint(hit.collider, hit.triangleIndex, hit.point) < minWidth / 3f))
			{
				break;
			}
			// If the triangle is too narrow, casts again from just past it to find the surface
			// behind; at most two such steps are made, and if the later cast finds nothing the
			// first hit is restored.
			if (!Physics.Raycast(hit.point + lightDirection * 0.1f, lightDirection, out hit, float.PositiveInfinity, GameLayers.SolidMask))
			{
				hit = firstHit;
				break;
			}
		}
		m_shadowPoint = hit.point;
		m_shadowNormal = hit.normal;
		if (!m_shadow.activeSelf)
		{
			m_shadow.SetActive(true);
		}
		// Lifted 0.5 units back toward the light so the quad sits just off the surface.
		m_shadow.transform.position = hit.point - lightDirection * 0.5f;
		m_shadow.transform.rotation = Quaternion.LookRotation(hit.normal, base.transform.forward);
		Vector3 projected = Vector3.ProjectOnPlane(lightDirection, hit.normal);
		float upDot = Vector3.Dot(m_shadow.transform.up, projected);
		float rightDot = Vector3.Dot(m_shadow.transform.right, projected);
		Vector3 scale = new Vector3(m_bounds.size.x, m_bounds.size.z, 1f);
		// Stretches the quad along each axis by how obliquely the light crosses it, capped at 10×;
		// for example, rightDot 0.8 gives sqrt(0.36) = 0.6 and a 1.67× width.
		scale.x = scale.x * (1f / Mathf.Max(Mathf.Sqrt(1f - rightDot * rightDot), 0.1f));
		scale.y = scale.y * (1f / Mathf.Max(Mathf.Sqrt(1f - upDot * upDot), 0.1f));
		m_shadow.transform.localScale = scale;
		// Pitch ranges from 0 to 90, where 0 means the forward axis is at right angles to the
		// light.
		float pitch = Mathf.Abs(Vector3.Angle(base.transform.forward, lightDirection) - 90f);
		Vector3 forwardOnPlane = Vector3.ProjectOnPlane(base.transform.forward, hit.normal);
		Vector3 axis = Vector3.Cross(lightDirection, forwardOnPlane);
		float roll = 0f;
		int side = 1;
		// When the forward axis is nearly parallel to the light, the cross product is too short to
		// give a direction, so roll stays 0.
		if (!(axis.magnitude < 0.05f))
		{
			roll = Vector3.Angle(base.transform.right, axis);
			if (roll > 90f)
			{
				roll = 180f - roll;
				side = -1;
			}
		}
		// Picks a cell in an 8×8 sprite sheet: pitch selects the column and roll the row,
		// floor(angle·7/90) giving 0–7. When side is -1 the column is shifted by one and the scale
		// below turns negative, so the same cell is sampled mirrored; for pitch 45 that is offset
		// 0.5 with scale -0.125, covering 0.375–0.5.
		m_shadowMaterial.SetTextureOffset("_MainTex", new Vector2((Mathf.Floor(pitch * 7f / 90f) + (1 - side) / 2) / 8f, Mathf.Floor(roll * 7f / 90f) / 8f));
		m_shadowMaterial.SetTextureScale("_MainTex", new Vector2((float)side / 8f, 0.125f));
		m_shadowMaterial.SetFloat("_INTENSITY", m_shadowIntensity);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void UseSkill(Entity target)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void UseSkillNet(string skillID, int skillindex, Entity target, Vector3 postion, Quaternion rotation)
	{
		List<Entity> targets = new List<Entity>();
		targets.Add(target);
		// Plays the wingman's configured skill with zero position and identity rotation; the
		// skillID, postion and rotation arguments are not used here.
		m_owner.sfxManager.PlayRemoteSkill(m_skill.ID, skillindex, targets, Vector3.zero, Quaternion.identity, this);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void UseSkillEndNet(Entity target)
	{
		// Only one specific skill id hands its effect over to this wingman.
		if (m_skill.ID != GetText(41688) || target == null)
		{
			return;
		}
		FXBase fx = target as FXBase;
		if (fx)
		{
			fx.ChangeTarget(this);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SkillEnd()
	{
		// Clears the flag that SkillEnable checks.
		m_usingSkill = false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override Transform GetWeaponPoint(SkillConfig skillConfig, bool use = false)
	{
		// Falls back to the plane's own transform when Init found no emitter child.
		if (m_emitter)
		{
			return m_emitter;
		}
		return base.transform;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override bool HitBy(FXBase skill, EResultMask resultType)
	{
		// In PVE, HP is tracked locally; in PVP the owner handles the hit. The method returns true
		// in both modes.
		if (GameInfo.gameType == GameType.PVE)
		{
			if (skill.skillConfig.Damage > 0L)
			{
				m_hp -= skill.skillConfig.Damage;
				if (m_hp <= 0f)
				{
					m_hp = 0f;
					Die();
				}
			}
			// This skill id kills outright, whatever its damage.
			if (skill.skillId == GetText(44582))
			{
				m_hp = 0f;
				Die();
			}
			if (skill.skillConfig.EnergyCharge > 0L)
			{
				// Energy charge is credited to the attacker only when it is an Aircraft.
				Aircraft attacker = skill.owner as Aircraft;
				if (attacker)
				{
					attacker.Energy += skill.skillConfig.EnergyCharge;
				}
			}
		}
		else if (GameInfo.gameType == GameType.PVP)
		{
			Owner.OnWingPlaneHitBy(skill, this);
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void HitByNet(string skillId, Unit attacker, PlayerResult result, int skillIndex, EResultMask type)
	{
		base.HitByNet(skillId, attacker, result, skillIndex, type);
		// The network result sets HP outright; it is not a damage delta.
		m_hp = result.wingmanHp;
		if (m_hp <= 0f)
		{
			m_hp = 0f;
			Die();
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override bool IsValid()
	{
		return m_hp > 0f && base.gameObject.activeSelf;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override bool IsAttackableBy(Unit attacker, bool aoe, bool prewarm)
	{
		if (attacker.TeamID == m_owner.TeamID)
		{
			return false;
		}
		// During prewarm the owner's invincibility is ignored; allies are never attackable.
		if (!prewarm && m_owner.HasState(BufferState.Invincible))
		{
			return false;
		}
		return base.gameObject.activeSelf;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SetShaderFeature(CharacterShaderFeature feature)
	{
		m_shaderFeature = feature;
		switch (feature)
		{
		case CharacterShaderFeature.Normal:
			m_material.SetOverrideTag(GetText(43874), GetText(43898));
			m_material.SetInt(GetText(43914), 1);
			m_material.SetInt(GetText(43936), 0);
			m_material.SetInt(GetText(43958), 1);
			m_material.DisableKeyword(GetText(43976));
			m_material.DisableKeyword(GetText(44016));
			m_material.DisableKeyword(GetText(44050));
			// -1 tells Unity to use the shader's own render queue; Stealth moves the plane into
			// the transparent queue at 3000.
			m_material.renderQueue = -1;
			break;
		case CharacterShaderFeature.Stealth:
			m_material.SetOverrideTag(GetText(43874), GetText(44120));
			m_material.SetInt(GetText(43914), 5);
			m_material.SetInt(GetText(43936), 10);
			m_material.SetInt(GetText(43958), 0);
			m_material.EnableKeyword(GetText(43976));
			m_material.DisableKeyword(GetText(44016));
			m_material.DisableKeyword(GetText(44050));
			m_material.renderQueue = 3000;
			break;
		case CharacterShaderFeature.CrossTravel:
			m_material.SetOverrideTag(GetText(43874), GetText(43898));
			m_material.SetInt(GetText(43914), 1);
			m_material.SetInt(GetText(43936), 0);
			m_material.SetInt(GetText(43958), 1);
			m_material.DisableKeyword(GetText(43976));
			m_material.DisableKeyword(GetText(44016));
			m_material.EnableKeyword(GetText(44050));
			m_material.renderQueue = -1;
			break;
		default:
			Debug.LogError(GetText(44146) + feature.ToString());
			break;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnDestroy()
	{
		base.OnDestroy();
		m_material = null;
		m_wingMaterials = null;
		m_shadowMaterial = null;
		if (m_fracturePool != null)
		{
			m_fracturePool.CleanUp(true);
			m_fracturePool = null;
		}
		// Preview mode never registered with the shadow or indirect-light managers in Init, so
		// there is nothing to remove.
		if (GameInfo.PreviewMode)
		{
			return;
		}
		ShadowManager.RemoveReceiver(base.gameObject);
		ShadowManager.RemoveReceiver(m_shadow);
		IndirectLightManager.RemoveReceiver(base.gameObject);
	}
}

/*
 * Draws an arc as two mirrored cubic Bezier lines from this effect to a detached end node that
 * follows the target. Start finds both line renderers, puts the end node on the target or 200
 * units ahead, and passes it to SetTrackBody. BeginAnimUpdate fades width and tint in and
 * EndAnimUpdate fades them out, and both call NormalUpdate so the curves keep moving. NormalUpdate
 * calls Cancle while playing if the target is gone, shielded, under AntiMagic or outside the
 * damage cone, and at any time if solid geometry blocks the path. The result is applied when the
 * fade-in ends, and CleanUp destroys the detached node.
 */
using Protocols;
using UnityEngine;

/// <summary>
/// 电弧效果
/// </summary>
public class FXChain : FXBase
{
	private LineRenderer m_LineRenderer = null;
	private LineRenderer m_LineRenderer2 = null;
	/// <summary>
	/// Number of curve segments; each renderer holds this plus one vertices so both end points are
	/// drawn.
	/// </summary>
	private int m_controlPointCount;		// 控制点个数
	private Material m_material = null;
	private float m_width;
	private Color m_color;
	private float m_DamageAngle;

	private Transform m_bodyRoot = null;
	/// <summary>
	/// 封装目标(Aircraft或Keeper)的包围盒
	/// </summary>
	private Bounds m_targetBound;
	private ParticleSystem m_ptChainStart;
	private ParticleSystem m_ptChainEnd;
	/// <summary>
	/// Set when Apply runs and the end particles start, so EndAnimUpdate stops them only if they
	/// were started.
	/// </summary>
	private bool m_resultApplied = false;
	/// <summary>
	/// Spin offset in degrees; Random.Range with ints gives 0 to 179, so separate arcs spin out of
	/// phase.
	/// </summary>
	private float m_randAngle = 0;

	private void Awake()
	{
		m_isChildOfEntity = true;
	}

	/// <summary>
	/// 初始化
	/// </summary>
	private void Start()
	{
		m_DamageAngle = skillConfig.DamageAngle;
		m_LineRenderer = transform.Find("linerenderer1").GetComponent<LineRenderer>();
		m_LineRenderer2 = transform.Find("linerenderer2").GetComponent<LineRenderer>();
		m_material = m_LineRenderer.material;
		// The fades scale this captured tint. The second renderer gets the same material, so one
		// SetColor call tints both lines.
		m_color = m_material.GetColor("_TintColor");
		m_width = m_LineRenderer.startWidth;
		m_LineRenderer2.material = m_material;
		m_controlPointCount = 20;
		m_LineRenderer.SetVertexCount(m_controlPointCount + 1);
		m_LineRenderer2.SetVertexCount(m_controlPointCount + 1);

		for (int i = 0; i < m_controlPointCount + 1; ++i)
		{
			m_LineRenderer.SetPosition(i, Vector3.zero);
			m_LineRenderer2.SetPosition(i, Vector3.zero);
		}

		m_bodyRoot = transform.Find("Points/target");
		// The end node starts on the target only if the target faces within 90 degrees of this
		// effect's forward; otherwise it sits 200 units straight ahead.
		if (IsTargetActive() && !IsTargetFX() && Vector3.Angle(target.transform.forward, transform.forward) < 90)
		{
			m_bodyRoot.position = target.transform.position;
			m_bodyRoot.rotation = target.transform.rotation;
		}
		else
		{
			m_bodyRoot.position = transform.position + transform.forward * 200;
			m_bodyRoot.rotation = transform.rotation;
		}
		m_ptChainEnd = transform.Find("Points/target/ParticleB").GetComponent<ParticleSystem>();
		m_ptChainStart = transform.Find("Points/target").GetComponent<ParticleSystem>();
		// Unparenting keeps the node from taking on the spin that NormalUpdate sets on this
		// transform each frame. CleanUp depends on the null parent to find and destroy it.
		m_bodyRoot.parent = null; // 该节点保持不动
		m_bodyRoot.name = "keystone";

		//为了不影响bullet动画，链子用了单独的root，所以SetTrackBody，root的断线与否对此没有影响...
		SetTrackBody(m_bodyRoot);
		m_randAngle = Random.Range(0, 180);
	}

	protected override void BeginAnimUpdate(float progress, float relativeProgress)
	{
		float width = m_width * progress;
		m_LineRenderer.SetWidth(width, width);
		m_LineRenderer2.SetWidth(width, width);
		Color c1 = Color.Lerp(Color.clear, m_color, progress);
		m_material.SetColor("_TintColor", c1);
		NormalUpdate(0, 0);

		// Once the fade-in ends, a dead target or an effect target calls Cancle; otherwise the
		// full result is applied and both particle systems start.
		if (progress >= 1)
		{
			if (!IsTargetActive() || IsTargetFX()) // 目标死亡
			{
				Cancle();
			}
			else
			{
				Apply(target, true, EResultMask.ALL);
				m_ptChainEnd.Play();
				m_ptChainStart.Play();
				m_resultApplied = true;
			}
		}
	}

	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		// This offset is taken before the end node moves onto the target later in this method, so
		// the checks and the curve use last frame's end position.
		Vector3 targetRoot_Dis = m_bodyRoot.position - transform.position;
		Aircraft aircraft = target as Aircraft;

		if (m_state == FXBase.State.playing)
		{
			if (!IsTargetActive() || IsTargetFX()) // 目标死亡
			{
				Cancle();
			}
			else if (!m_targetShieldActive && aircraft && aircraft.Shield != 0) // 玩家飞机护盾未消耗完
			{
				Cancle();
			}
			else if (!m_targetShieldActive && aircraft && aircraft.HasState(BufferState.AntiMagic)) // 魔法结界
			{
				Cancle();
			}
			else if (Vector3.Angle(transform.forward, targetRoot_Dis) > m_DamageAngle / 2f) // 超出伤害角度
			{
				Cancle();
			}
		}

		Vector3 targetRoot_P0 = transform.position;
		// The sideways bulge grows with length and has a cap: 100 units gives 5, and 400 units
		// gives 20, clamped to 10.
		float targetRoot_Dis_Width = Mathf.Clamp(targetRoot_Dis.magnitude / 20f, 0, 10);

		Vector3 targetRoot_P1 = targetRoot_P0 + transform.forward * targetRoot_Dis.magnitude / 2f + transform.right * targetRoot_Dis_Width;
		Vector3 targetRoot_P3 = targetRoot_P0 + transform.forward * targetRoot_Dis.magnitude / 2f - transform.right * targetRoot_Dis_Width;
		Vector3 targetRoot_P4 = m_bodyRoot.position - m_bodyRoot.forward * targetRoot_Dis.magnitude / 2f - m_bodyRoot.right * targetRoot_Dis_Width;
		Vector3 targetRoot_P5 = m_bodyRoot.position - m_bodyRoot.forward * targetRoot_Dis.magnitude / 2f + m_bodyRoot.right * targetRoot_Dis_Width;
		Vector3 targetRoot_P2 = m_bodyRoot.position;

		// Both curves share the ends P0 and P2; one bends through P1 and P4, the other through the
		// mirrored P3 and P5. With 20 segments, i = 10 gives t = 0.5.
		for (int i = 0; i < m_controlPointCount + 1; ++i)
		{
			float t = (float)i / (float)m_controlPointCount;
			float t2 = 1 - t;
			Vector3 v1 = t2 * t2 * t2 * targetRoot_P0
				+ t * t2 * t2 * targetRoot_P1 * 3
				+ t * t * t2 * targetRoot_P4 * 3
				+ t * t * t * targetRoot_P2
				;
			Vector3 v2 = t2 * t2 * t2 * targetRoot_P0
				+ t * t2 * t2 * targetRoot_P3 * 3
				+ t * t * t2 * targetRoot_P5 * 3
				+ t * t * t * targetRoot_P2
				;
			m_LineRenderer.SetPosition(i, v1);
			m_LineRenderer2.SetPosition(i, v2);
		}

		{ // 检查路径上的阻挡
			// Three short sphere casts at the quarter points of the straight line. Any hit whose
			// physic material has Trigger 0 calls Cancle, whatever the state.
			Vector3 checkPos1 = Vector3.Lerp(transform.position, m_bodyRoot.position, 0.25f);
			Vector3 checkPos2 = Vector3.Lerp(transform.position, m_bodyRoot.position, 0.5f);
			Vector3 checkPos3 = Vector3.Lerp(transform.position, m_bodyRoot.position, 0.75f);
			RaycastHit[] raycastHits1 = Physics.SphereCastAll(checkPos1, 0.5f, transform.forward, 0.5f, GameLayers.SolidMask);
			RaycastHit[] raycastHits2 = Physics.SphereCastAll(checkPos2, 0.5f, transform.forward, 0.5f, GameLayers.SolidMask);
			RaycastHit[] raycastHits3 = Physics.SphereCastAll(checkPos3, 0.5f, transform.forward, 0.5f, GameLayers.SolidMask);

			for (int i = 0; i < raycastHits1.Length; ++i)
			{
				var p = MapMaterialManager.GetPhysicMaterial(raycastHits1[i].collider, raycastHits1[i].triangleIndex);
				if (p.Trigger == 0)
				{
					Cancle();
					break;
				}
			}

			for (int i = 0; i < raycastHits2.Length; ++i)
			{
				var p = MapMaterialManager.GetPhysicMaterial(raycastHits2[i].collider, raycastHits2[i].triangleIndex);
				if (p.Trigger == 0)
				{
					Cancle();
					break;
				}
			}

			for (int i = 0; i < raycastHits3.Length; ++i)
			{
				var p = MapMaterialManager.GetPhysicMaterial(raycastHits3[i].collider, raycastHits3[i].triangleIndex);
				if (p.Trigger == 0)
				{
					Cancle();
					break;
				}
			}
		}

		if (IsTargetActive() && !IsTargetFX())
		{
			m_bodyRoot.position = target.transform.position;
		}

		// Spins this effect around its local z axis at 180 degrees per second, plus the random
		// offset.
		transform.localRotation = Quaternion.Euler(0, 0, Time.time * 180f + m_randAngle);
		if (target is Keeper) // 该目标为Keeper，采用锁定模式
		{
			m_bodyRoot.rotation = transform.rotation;
		}
		else // 该目标为Aircraft，采用方向模式
		{
			// With no target, this falls back to the effect's own angles.
			m_bodyRoot.rotation = Quaternion.Euler(!target ? transform.eulerAngles : target.transform.eulerAngles + new Vector3(0, 0, Time.time * 180f + m_randAngle));
		}
	}

	protected override void EndAnimUpdate(float progress, float relativeProgress)
	{
		if (m_resultApplied)
		{
			m_ptChainEnd.Stop();
			m_ptChainStart.Stop();
			m_resultApplied = false;
		}
		// The fade-out mirrors the fade-in: at progress 0.25, 75% of the width and tint remain.
		float width = m_width * (1 - progress);
		m_LineRenderer.SetWidth(width, width);
		m_LineRenderer2.SetWidth(width, width);
		Color c1 = m_color * (1 - progress);
		m_material.SetColor("_TintColor", c1);
		NormalUpdate(1, 1);
	}

	protected override void CleanUp()
	{
		if (m_bodyRoot != null)
		{
			// Only a node that is still detached is destroyed here, since it is not a child of
			// this effect.
			if (m_bodyRoot.parent == null)
			{
				Destroy(m_bodyRoot.gameObject);
			}
		}
	}

	private bool IsTargetFX()
	{
		return target is FXBase;
	}
}

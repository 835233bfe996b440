/*
 * Draws a shield from the owner's hull mesh and sweeps the `_Size` and `_Alpha` material values
 * across it as it appears and disappears, scaling with camera distance throughout. BeginAnimUpdate
 * and EndAnimUpdate each move the sweep, then call NormalUpdate, which animates the shader and
 * polls the owner's Shield. A shield drop starts CorUpdate, which pulses m_speedup into `_Height`.
 * A shield of zero plays the broken sound and cancels the effect.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;
using Protocols;

public class FXShield : FXBase
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Awake()
	{
		m_isChildOfEntity = true;
	}
	
	Material m_sm;
	float m_y;
	float m_y2;
	Bounds m_bounds;
	bool m_changeSize = false;
	
	float m_speedup;
	float m_lastShield;
	float m_deltaShield;
	Coroutine m_corUpdate;
	float m_size;
	Aircraft m_self;
	
	float m_updateRefreshSize;
	float m_viewDis;
	float m_durationSpeed;
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Start () 
	{
		m_self = owner as Aircraft;
		// Mathf.Lerp clamps its factor, so scale grows from 1 to 1.4 over the 100 units past
		// m_viewDis; for example, 50 units past it gives 1.2.
		m_size = Mathf.Lerp(1, 1.4f, (Vector3.Distance(CameraControl.GetShotCamera().transform.position, m_self.transform.position) - m_viewDis) / 100f);
		transform.localScale = Vector3.one * m_size;
		
		Transform trans = transform.Find("range");
		gameObject.GetComponent<MeshFilter>().sharedMesh = m_self.Hull;
		m_bounds = gameObject.GetComponent<MeshFilter>().sharedMesh.bounds;
		m_sm = gameObject.GetComponent<MeshRenderer>().material;
		m_sm.SetFloat(@"_Size", 100);
		m_sm.SetFloat(@"_Alpha", 100);
		
		// Detaching first makes localScale a world scale, so after reparenting the range child
		// keeps the hull bounds size whatever this object's own scale is.
		trans.parent = null;
		trans.localScale = m_bounds.size;
		trans.parent = transform;
		trans.Translate(Vector3.down * 0.5f);
		
		// This is the inverse of the duration in seconds; for example, a Duration of 5000 gives
		// 0.2, which NormalUpdate compares against progress only in the 5v5 mode.
		m_durationSpeed = 1.0f / (skillConfig.Duration / 1000);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void BeginAnimUpdate(float progress, float relativeProgress)
	{
		// m_changeSize latches, so the particles start only once, on the first update past
		// halfway.
		if (!m_changeSize && progress > 0.5f)
		{
			m_changeSize = true;
			transform.GetComponentInChildren<ParticleSystem>().Play();
		}
		m_size = Mathf.Lerp(1, 1.4f, (Vector3.Distance(CameraControl.GetShotCamera().transform.position, m_self.transform.position) - m_viewDis) / 100f);
		transform.localScale = Vector3.one * m_size;
		
		// Progress 0 puts the sweep at max.y + max.z, and progress 1 puts it at min.y + min.z,
		// because max minus size is min on each axis.
		m_y = m_bounds.max.y + m_bounds.max.z - progress * (m_bounds.size.y + m_bounds.size.z);
		m_y2 = m_y + 0.5f;
		m_sm.SetFloat("_Size", m_y);
		m_sm.SetFloat("_Alpha", m_y2);
		NormalUpdate(0, 0);
		
		if (progress >= 1)
		{
			Apply(owner, true, EResultMask.RM_ALL);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		m_size = Mathf.Lerp(1, 1.4f, (Vector3.Distance(CameraControl.GetShotCamera().transform.position, m_self.transform.position) - m_viewDis) / 100f);
		transform.localScale = Vector3.one * m_size;

		m_updateRefreshSize += Time.smoothDeltaTime / 5;

		m_sm.SetFloat("_Flicker", Mathf.PingPong(m_updateRefreshSize / 4, 0.03f) * 3 + 0.1f);
		m_sm.SetFloat("_UVOffset1", Mathf.PingPong(m_updateRefreshSize, 1));
		m_sm.SetFloat("_UVOffset2", Mathf.PingPong(m_updateRefreshSize + 0.5f, 1));
		m_sm.SetFloat("_Height", m_speedup);

		if (m_self.Shield != m_lastShield)
		{
			m_lastShield = m_self.Shield;
			// m_deltaShield holds the highest shield seen, and any change that does not exceed it
			// restarts the pulse, even partial regeneration.
			if (m_self.Shield > m_deltaShield)
			{
				m_deltaShield = m_self.Shield;
			}
			else
			{
				if (null != m_corUpdate)
				{
					StopCoroutine(m_corUpdate);
				}
				m_corUpdate = StartCoroutine(CorUpdate(0.01f, 0.1f));
			}
			
			if (m_self.Shield == 0)
			{
				owner.PlaySound(GlobalVar.AudioId.ShieldBroken, false);
				Cancle();
			}
		}

		if ((int)GameInfo.gameType == (int)GameType.Battle && GameInfo.subMode == GameSubMode.Mode5V5_CSR)
		{
			if (progress >= m_durationSpeed)
			{
				Cancle();
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void EndAnimUpdate(float progress, float relativeProgress)
	{
		m_size = Mathf.Lerp(1, 1.4f, (Vector3.Distance(CameraControl.GetShotCamera().transform.position, m_self.transform.position) - m_viewDis) / 100f);
		transform.localScale = Vector3.one * m_size;	
		// This is the same sweep run backward, so progress 1 returns to max.y + max.z.
		m_y = m_bounds.max.y + m_bounds.max.z - (1 - progress) * (m_bounds.size.y + m_bounds.size.z);
		m_y2 = m_y + 0.5f;
		
		m_sm.SetFloat("_Size", m_y);
		m_sm.SetFloat("_Alpha", m_y2);
		NormalUpdate(1, 1);
	}
	
	IEnumerator CorUpdate(float min, float max)
	{
		float timeBegin = Time.time;
		float cur = m_speedup;
		// m_speedup rises from its current value to max over 0.1 s, then falls to min over the
		// next 0.3 s; the final assignment pins it to min.
		while (Time.time - timeBegin < 0.1f)
		{
			m_speedup = Mathf.Lerp(cur, max, (Time.time - timeBegin) / 0.1f);
			yield return new WaitForEndOfFrame();
		}
		while (Time.time - timeBegin < 0.4f)
		{
			m_speedup = Mathf.Lerp(max, min, (Time.time - timeBegin - 0.1f) / 0.3f);
			yield return new WaitForEndOfFrame();
		}
		m_speedup = min;
	}
}

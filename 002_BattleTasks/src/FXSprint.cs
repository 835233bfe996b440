/*
 * Makes the sprint effect take the owner's hull mesh and gives the owner attack and move-speed
 * results when its begin phase starts. On every begin or normal update it scans all other aircraft
 * in the battle room, and each one that is within DamageRadius and whose collider is hit by a ray
 * from the owner gets HP, shield and bounce results once.
 */
using UnityEngine;
using Protocols;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class FXSprint : FXBase
{
	Material m_mt;
	Bounds m_bounds;
	float m_size = 1;
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Awake()
	{
		m_isChildOfEntity = true;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Start () 
	{
		transform.localScale = Vector3.one;
		gameObject.GetComponent<MeshFilter>().sharedMesh = owner.GetComponent<Aircraft>().Hull;
		m_bounds = gameObject.GetComponent<MeshFilter>().sharedMesh.bounds;
		m_mt = gameObject.GetComponent<MeshRenderer>().material;
	}
	
	List<Aircraft> m_listDamage = new List<Aircraft>();
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnBeginAnimUpdateStart()
	{
		Apply(owner, true, 
		      EResultMask.RM_ATTACK |
		      EResultMask.RM_MOVESPEEDABILITY);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void BeginAnimUpdate(float progress, float relativeProgress)
	{
		NormalUpdate(0, 0);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		List<Aircraft> aircrafts = Singleton<BattleRoom>.Instance.m_aircrafts;
		for (int i = 0; i < aircrafts.Count; ++i)
		{
			if (aircrafts[i].IdentID == owner.IdentID)
				continue;
			Collider col = aircrafts[i].gameObject.GetComponent<Collider>();
			Vector3 dis = aircrafts[i].transform.position - owner.transform.position;
			if (dis.magnitude <= skillConfig.DamageRadius)
			{
				RaycastHit hit;
				// The ray starts at the owner, points at the other aircraft and is capped at
				// DamageRadius.
				if (col.Raycast(new Ray(owner.transform.position, dis), out hit, skillConfig.DamageRadius))
				{
					// m_listDamage is never cleared, so each aircraft is hit at most once per
					// effect instance.
					if (m_listDamage.Contains(aircrafts[i]))
						continue;
					// This blends the inward surface normal with the approach direction; in a
					// head-on hit the normal faces the owner, so both terms equal that direction
					// and so does the result.
					Vector3 inForward = -hit.normal + dis.normalized;
					inForward = inForward.normalized;
					float bounceForce = aircrafts[i].GetComponent<AircraftControl>().CalculateBounce(inForward, 1, hit.point, owner.GetComponent<AircraftControl>());
					m_listDamage.Add(aircrafts[i]);
					Apply(aircrafts[i], true,
					      EResultMask.RM_HP |
					      EResultMask.RM_SHIELD |
					      EResultMask.RM_BOUNCE);
				} 
			}
		}
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void EndAnimUpdate(float progress, float relativeProgress)
	{
	}
}

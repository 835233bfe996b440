/*
 * Drives a growing, texture-scrolling wall that catches enemies passing through it. Start faces
 * the wall toward its owner and sets a point 4 units forward, then the begin animation grows the
 * wall toward twice the damage radius while moving it there. NormalUpdate runs on every begin,
 * normal and end update, first for aircraft and then for FX entities. An attackable aircraft
 * facing the wall's way gets armed while just behind it, and is hit once when it crosses to the
 * front. An enemy FX inside the front volume is applied once. The end animation shrinks the wall,
 * and CleanUp stops any sparks still running.
 */
using DG.Tweening;
using Protocols;
using System.Collections.Generic;
using UnityEngine;

public class FXWall : FXBase
{
	private float radius;

	private float localScale;

	private Material material;

	/// <summary>
	/// Index i tracks aircraft i of m_aircraftsUnsorted, so it relies on that list keeping the size
	/// and order it had in Start.
	/// </summary>
	private WallInfo[] wallInfos;

	private Quaternion inverseRoation;

	private Vector3 previousPos;

	private List<FXBase> list;

	private AnimationParameter[] ap;

	private void Start()
	{
		ReplaceMaterial(base.gameObject);
		// The full wall width, e.g. DamageRadius 5 gives scale 10 and a half-width of 5.
		radius = (float)(skillConfig.DamageRadius * 2);
		material = base.gameObject.GetComponent<MeshRenderer>().material;
		ap = GetComponents<AnimationParameter>();
		base.transform.LookAt(owner.transform.position);
		previousPos = base.transform.position + base.transform.forward * 4f;
		// Taken here and reused by every update to map world offsets into the wall's local x and
		// y.
		inverseRoation = Quaternion.Inverse(base.transform.rotation);
		wallInfos = new WallInfo[Singleton<BattleRoom>.Instance.m_aircraftsUnsorted.Count];
		list = new List<FXBase>();
		if (owner is Keeper)
		{
			base.transform.forward *= -1f;
		}
	}

	protected override void OnBeginAnimUpdateStart()
	{
		base.OnBeginAnimUpdateStart();
		ap[0].lifeTime = skillConfig.BeginTime / 1000f;
		ap[0].TuneMaterialTintColor(material, AnimationParameter.ColorBlendMode.Multiply);
	}

	protected override void BeginAnimUpdate(float progress, float relativeProgress)
	{
		// Eases from the current scale toward radius, so the growth compounds frame by frame.
		localScale = Mathf.Lerp(localScale, radius, relativeProgress);
		transform.localScale = Vector3.one * localScale;
		transform.position = Vector3.Lerp(transform.position, previousPos, progress);
		this.NormalUpdate(0, 0);
	}

	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		Vector3 position;
		material.mainTextureOffset += new Vector2(0.1f, 0.1f) * Time.smoothDeltaTime;
		List<Aircraft> allAircrafts = Singleton<BattleRoom>.Instance.m_aircraftsUnsorted;
		for (int i = 0; i < allAircrafts.Count; i++)
		{
			if (!allAircrafts[i].IsAttackableBy(owner, true, false))
			{
				// Resetting isHit lets this aircraft be hit again after it becomes attackable
				// again.
				this.wallInfos[i].enableSpark = false;
				this.wallInfos[i].isHit = false;
				continue;
			}

			position = allAircrafts[i].transform.position - transform.position;
			float distance = Vector3.Dot(position, transform.forward);
			Vector2 angle = inverseRoation * position;
			// isHit latches, so each crossing applies the skill only once, and only while the wall
			// is playing.
			if (wallInfos[i].enableSpark && distance > 0f && !wallInfos[i].isHit && m_state == State.playing)
			{
				wallInfos[i].isHit = true;
				allAircrafts[i].StartBurning(Color.red);
				allAircrafts[i].StartSparks(-1f);
				Apply(allAircrafts[i], true);
			}

			// Face-on test: with localScale 10, |x| < 5, |y| < 3.335 and depth below 10.
			bool inside = Vector3.Dot(transform.forward, allAircrafts[i].transform.forward) > 0f
				&& Mathf.Abs(angle.x) < (localScale * 0.5f)
				&& Mathf.Abs(angle.y) < (localScale * 0.5f) * 0.667f
				&& distance < localScale;
			if (inside)
			{
				// Arms only from behind the wall, within one scale of its plane.
				if (!wallInfos[i].enableSpark && distance < 0f && distance > -localScale)
				{
					wallInfos[i].enableSpark = true;
				}
			}
			else if (wallInfos[i].enableSpark)
			{
				this.wallInfos[i].enableSpark = false;
				allAircrafts[i].StopSparks();
			}
		}
		// Enemy-team FX entities within the front volume are applied once each, with list
		// remembering the ones already applied.
		foreach (Entity allEntity in Entity.AllEntities)
		{
			if (allEntity is FXBase)
			{
				FXBase item = allEntity as FXBase;
				if (item.owner.TeamID != owner.TeamID)
				{
					position = item.transform.position - transform.position;
					float distance = Vector3.Dot(position, transform.forward);
					Vector2 angle = this.inverseRoation * position;
					if (Vector3.Dot(transform.forward, item.transform.forward) > 0f)
					{
						if (Mathf.Abs(angle.x) < (localScale * 0.5f) && Mathf.Abs(angle.y) < (localScale * 0.5f) * 0.667f)
						{
							if (distance < localScale && distance > 0f && m_state == State.playing)
							{
								if (!list.Contains(item))
								{
									list.Add(item);
									Apply(item, true);
								}
							}
						}
					}
				}
			}
		}
	}

	protected override void OnEndAnimUpdateStart()
	{
		base.OnEndAnimUpdateStart();
		ap[1].lifeTime = skillConfig.EndTime / 1000f;
		ap[1].TuneMaterialTintColor(material, AnimationParameter.ColorBlendMode.Multiply);
	}

	protected override void EndAnimUpdate(float progress, float relativeProgress)
	{
		// Mirrors the growth and shrinks toward zero while collision checks continue.
		localScale = Mathf.Lerp(localScale, 0f, relativeProgress);
		transform.localScale = Vector3.one * localScale;
		this.NormalUpdate(1f, 1f);
	}

	/// <summary>
	/// Stops sparks on aircraft still armed, since the per-aircraft loop no longer runs after the
	/// wall ends.
	/// </summary>
	protected override void CleanUp()
	{
		List<Aircraft> allAircrafts = Singleton<BattleRoom>.Instance.m_aircraftsUnsorted;
		int num = 0;
		while (num < wallInfos.Length)
		{
			if (wallInfos[num].enableSpark)
			{
				wallInfos[num].enableSpark = false;
				allAircrafts[num].StopSparks();
			}
			num++;
		}
	}

	private struct WallInfo
	{
		public bool enableSpark;

		public bool isHit;

		public float timer;
	}
}

/*
 * A targetable unit pinned to an aircraft at a local offset that accepts any attack and, on the
 * first hit, runs an optional callback and destroys itself.
 */
using Protocols;
using UnityEngine;

public class AircraftPreviewTarget : Unit
{
	private Aircraft self;

	private System.Action onDeath;

	public void Init(long Id, Aircraft self, Vector3 localpos, System.Action onDeath)
	{
		InitUnit(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(10011), Id, PlaneType.aiPlayer, Id, true);
		this.self = self;
		// Passing false keeps the local transform, so the next line's offset is relative to the
		// aircraft.
		base.transform.SetParent(this.self.transform, false);
		base.transform.localPosition = localpos;
		this.onDeath = onDeath;
	}

	private void Start()
	{
	}

	protected override void Update()
	{
		base.Update();
	}

	public override Transform GetWeaponPoint(SkillConfig skillConfig, bool use = false)
	{
		// Any skill fired from this unit originates at the unit itself.
		return base.transform;
	}

	public override bool HitBy(FXBase skill, EResultMask resultType)
	{
		if (onDeath != null)
		{
			onDeath();
		}
		// Destroying the object ends the target after one hit.
		Object.Destroy(base.gameObject);
		return true;
	}

	public override bool IsValid()
	{
		return true;
	}

	public override bool IsAttackableBy(Unit attacker, bool aoe, bool prewarm)
	{
		return true;
	}
}

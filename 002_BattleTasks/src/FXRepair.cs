/*
 * Plays a repair effect mounted on the owner's weapon point and turned toward the owner, then
 * delivers the full skill result to the owner when the end phase begins.
 */
using System.Runtime.CompilerServices;

using UnityEngine;
using Protocols;

public class FXRepair : FXBase
{
	Vector3 localPosition;
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Start () 
	{
		// skillIndex selects the wing plane; passing false keeps local values, so zeroing the
		// local position next snaps the effect onto the point.
		base.transform.SetParent((this.owner as Aircraft).sfxManager.GetWingPlane(this.skillIndex).GetWeaponPoint(this.skillConfig, false), false);
		base.transform.localPosition = Vector3.zero;
		localPosition = base.transform.localPosition;
		base.transform.LookAt(this.owner.transform);
	}
	
	protected override void NormalUpdate (float progress, float relativeProgress)
	{
		base.NormalUpdate (progress, relativeProgress);
		base.transform.LookAt(this.owner.transform);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnEndAnimUpdateStart ()
	{
		base.OnEndAnimUpdateStart();
		if (this.owner.IsNetPlayer())
		{
			this.owner.HitBy(this, EResultMask.All);
		}
		else
		{
			Apply(this.owner, true, EResultMask.All);
		}
	}
}

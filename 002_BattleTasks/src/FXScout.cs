/*
 * Shows a scouting shape that grows to twice the skill's damage radius and stays centred on the
 * owner. Start ties the tint of both the shape and its hidden ring to the effect's lifetime, and
 * turns the shape toward the shot camera once when the owner is not the self player.
 */
using System.Runtime.CompilerServices;

using UnityEngine;
using Protocols;
using EntityPropertyState = System.Int32;
using Object = UnityEngine.Object;
/// <summary>
/// 技能效果 - 侦察
/// </summary>
public class FXScout : FXBase
{
	float r;
	float radius;
	bool isSelf;
	Transform ringTransform;
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Start()
	{
		ringTransform = base.transform.Find("ring");
		radius = skillConfig.DamageRadius * 2L;
		
		AnimationParameter ellipse = base.transform.GetComponent<AnimationParameter>();
		ellipse.lifeTime = Duration;
		ellipse.TuneMaterialTintColor(base.gameObject.GetComponent<MeshRenderer>().material, AnimationParameter.ColorBlendMode.Multiply);
		
		AnimationParameter ringEllipse = ringTransform.GetComponent<AnimationParameter>();
		ringEllipse.lifeTime = Duration;
		ringEllipse.TuneMaterialTintColor(ringTransform.gameObject.GetComponent<MeshRenderer>().material, AnimationParameter.ColorBlendMode.Multiply);
		ringTransform.gameObject.SetActive(false);
		
		isSelf = this.owner.GetComponent<Unit>().GetPlayerType() == PlaneType.self;
		if (!isSelf)
		{
			base.transform.LookAt(CameraControl.GetShotCamera().transform);
		}
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void NormalUpdate (float progress, float relativeProgress)
	{
		base.NormalUpdate(progress, relativeProgress);
		// Eases r from its current value toward radius by relativeProgress each update; starting
		// from 0 with a radius of 10, a relativeProgress of 0.5 gives 5, and 1 gives the full
		// radius.
		r = Mathf.Lerp(r, radius, relativeProgress);
		base.transform.localScale = Vector3.one * r;
		base.transform.position = this.owner.transform.position;
	}
}

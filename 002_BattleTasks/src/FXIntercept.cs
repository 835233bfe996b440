/*
 * Shows a wingman plane intercepting another skill effect. Start attaches this effect to the
 * owner's wing plane at its weapon point and keeps the target as an FXBase. The begin, normal and
 * end phases ramp up, flicker and fade a light and a lens flare. Entering the normal phase
 * redirects the intercepted effect toward the plane.
 */
using System;
using System.Linq;
using UnityEngine;
using Protocols;

//拦截
public class FXIntercept : FXBase
{
	private WingPlane plane;
	private FXBase skillFx;
	private Light fxLight;
	private LensFlare fxFlare;

	public FXIntercept() : base() { }

	void Start()
	{
		plane = owner.sfxManager.GetWingPlane(skillIndex);
		transform.SetParent(plane.transform, false);
		transform.position = plane.GetWeaponPoint(skillConfig, false).position;
		skillFx = target as FXBase;
		fxLight = GetComponent<Light>();
		fxFlare = transform.Find("lensflare0_{FFF76B9C-FD57-41b4-88CC-71628DDE635A}").GetComponent<LensFlare>();
	}

	protected override void BeginAnimUpdate(float progress, float relativeProgress)
	{
		base.BeginAnimUpdate(progress, relativeProgress);

		fxLight.intensity = Mathf.Lerp(1, 8, progress);
		fxFlare.brightness = Mathf.Lerp(0, 1, progress);
	}

	protected override void OnNormalAnimUpdateStart()
	{
		base.OnNormalAnimUpdateStart();
		if (skillFx)
		{
			var a = owner as Aircraft;
			if (!a.IsNetPlayer())
			{
				// The intercepted effect is pointed at the wing plane instead of its original
				// target.
				skillFx.ChangeTarget(plane);
			}
			if (GameInfo.gameType == GameType.PVP)
			{
				if (a)
				{
					if (a.IsNetPlayer())
						return;
					a.RequireUseWingmanItemEnd(skillFx.owner.IdentID, skillFx.skillIndex, plane.Index);
				}
			}
		}
	}

	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		base.NormalUpdate(progress, relativeProgress);
		// Perlin noise is sampled along time, with skillIndex as the second coordinate, and its
		// roughly 0..1 output is mapped to 0..2. The flare can therefore flicker above the 1
		// reached in the begin phase.
		fxFlare.brightness = Mathf.Lerp(0, 2, Mathf.PerlinNoise(Time.time, skillIndex));
	}

	protected override void EndAnimUpdate(float progress, float relativeProgress)
	{
		base.EndAnimUpdate(progress, relativeProgress);
		fxLight.intensity = Mathf.Lerp(8, 1, progress);
		// Each frame lerps from the current brightness, so the flare fades faster than linearly
		// and reaches 0 at progress 1.
		fxFlare.brightness = Mathf.Lerp(fxFlare.brightness, 0, progress);
	}

	void OnDisable()
	{
		DestroyFx(true);

	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// However the effect is destroyed, the wing plane is told its skill has ended.
		plane.SkillEnd();
	}
}

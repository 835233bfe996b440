/*
 * Drives a rocket that climbs from the owner's RevengePoint, detaches, and accelerates in a
 * straight line toward the target, applying the skill result once it is close enough, then bursts
 * and fades its trail. Start caches the child transforms, trail material, light and particles.
 * BeginAnimUpdate lifts the rocket in the owner's local space, and OnNormalAnimUpdateStart records
 * a world offset and unparents it. NormalUpdate flies from owner-plus-offset to the target and
 * calls Cancle if the target is lost, while EndAnimUpdate runs the burst once and fades the trail.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using DG.Tweening;
using Protocols;
using Object = UnityEngine.Object;

public class FXRevenge : FXBase
{

	float _damageRadius;
	Vector3 sourcePos;
	float startTime;
	float verticalSpeed;
	float g ;
	Vector3 localPosition;
	Transform owner_transform;
	float v0;
	Transform rocketRoot;
	Transform startpoints;
	Transform endpoints;
	TrailRenderer trailrenderer;
	Color trailrendererColor;
	Light _light;
	ParticleSystem ps;
	bool hitted ;
	bool startend;
	Vector3 verticalOffset;
	Vector3 startOffset;
	[MethodImpl(MethodImplOptions.NoInlining)]
	void Start ()
	{
		Aircraft aircraft = null;
		_damageRadius = this.skillConfig.DamageRadius;
		aircraft = (this.owner as Aircraft);
		if (aircraft != null)
		{
			base.transform.SetParent(this.owner.transform, false);
			// The rocket rides the owner only when the owner is an Aircraft; otherwise it stays
			// where it spawned and verticalOffset starts at zero.
			base.transform.localPosition = aircraft.RevengePoint;
			base.transform.forward = this.owner.transform.up;
			verticalOffset = aircraft.RevengePoint;
		}
		sourcePos = base.transform.position;
		if (this.target == null)
		{
			this.DestroyFx(true);
		}
		v0 = 10f;
		owner_transform = this.owner.transform;
		// g is the flight acceleration used in NormalUpdate; with a zero starting speed, 150 gives
		// 75·t² units covered.
		g = 150f;
		startTime = Time.time;
		rocketRoot = base.transform.GetChild(0);
		startpoints = base.transform.Find("Points/Point_1");
		endpoints = base.transform.Find("Points/Point_0");
		trailrenderer = base.transform.Find("Effects/RocketTail").GetComponent<TrailRenderer>();
		trailrendererColor = trailrenderer.material.GetColor("_TintColor");
		_light = base.gameObject.GetComponentInChildren<Light>();
		ps = endpoints.Find("RevengeBoom").GetComponent<ParticleSystem>();
		startOffset = base.transform.position;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void BeginAnimUpdate (float progress, float relativeProgress)
	{
		float	midHeight ; 
		
		base.BeginAnimUpdate(progress, relativeProgress);
		midHeight = 15f;
		if (progress > 0.5f)
		{
			trailrenderer.time = 0.5f;
			base.transform.DOLookAt(this.target.transform.position, 0.125f);
		}
		// Climbs 15 units per second along the parent's local Y axis; at 60 fps each frame adds
		// about 0.25.
		verticalOffset += new Vector3(0f, midHeight * Time.smoothDeltaTime, 0f);
		base.transform.localPosition = verticalOffset;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnNormalAnimUpdateStart ()
	{
		base.OnNormalAnimUpdateStart();
		// The offset is taken in world space before unparenting, and SetParent with true keeps the
		// world pose, so the flight starts where the climb ended.
		startOffset = base.transform.position - this.owner.transform.position;
		base.transform.SetParent(null, true);
		if (IsTargetActive())
		{
			verticalSpeed = 0f;
			startTime = Time.time;
			return;
		}
		Cancle();
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void NormalUpdate (float progress, float relativeProgress)
	{
		base.NormalUpdate(progress, relativeProgress);
		trailrenderer.material.mainTextureOffset += new Vector2(-1, 0) * Time.smoothDeltaTime;
		if (!IsTargetActive())
		{
			Cancle();
			return;
		}
		var ex = Vector3.Distance(owner.transform.position + startOffset, target.transform.position);
		var t = Time.time - startTime;
		// The fraction is (verticalSpeed·t + 0.5·g·t²) / distance; with a 75-unit gap, t = 0.5 s
		// gives 18.75/75 = 0.25, and t = 1 s reaches the target because Lerp clamps at 1.
		base.transform.position = Vector3.Lerp(owner.transform.position + startOffset, target.transform.position, ((verticalSpeed * t) + ((0.5f * g) * (t * t))) / ex);
		if (Vector3.Distance(base.transform.position, target.transform.position) < _damageRadius)
		{
			Apply(target, true, EResultMask.All);
		}
		base.transform.LookAt(target.transform);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void EndAnimUpdate (float progress, float relativeProgress)
	{
		base.EndAnimUpdate(progress, relativeProgress);
		// hitted limits the mesh hiding, particle swap and fragment spawn to the first end update.
		if (!hitted)
		{
			hitted = true;
			rocketRoot.GetComponent<MeshRenderer>().enabled = false;
			var ps_list = startpoints.GetComponentsInChildren<ParticleSystem>();
			for (var j = 0; j < ps_list.Length; j++)
			{
				ps_list[j].Stop();
			}
			var ps_list2 = endpoints.GetComponentsInChildren<ParticleSystem>();
			for (var j2 = 0; j2 < ps_list2.Length; j2++)
			{
				var go_2 = ps_list2[j2];
				go_2.Play();
			}
			AnimationParameter particleLightTuner = endpoints.GetComponent<AnimationParameter>();
			particleLightTuner.TuneLightIntensityBySize(_light, false);
			if (this.owner.IsNetPlayer())
			{
				RaycastHit hit;
				// Casts from 10 units behind to 100 units ahead along the rocket's facing, against
				// solid layers, to place debris that uses the struck surface's material.
				if (UnityEngine.Physics.Linecast(base.transform.position - base.transform.forward * 10f, base.transform.position + base.transform.forward * 100f, out hit, GameLayers.SolidMask))
				{
					MapMaterialConfig material = MapMaterialManager.GetPhysicMaterial(hit.collider, hit.triangleIndex);
					Singleton<EffectManager>.Instance.FragmentFallAt(ref hit, base.transform.forward, material, FragmentSize.Big);
				}
			}
		}
		trailrenderer.material.mainTextureOffset += new Vector2(-1f, 0f) * Time.smoothDeltaTime;
		// Multiplying progress by 4 makes the trail fully clear once progress reaches 0.25.
		trailrenderer.material.SetColor(
			"_TintColor",  Color.Lerp(trailrendererColor, Color.clear, progress * 4f));
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void CleanUp ()
	{
		// Reading Renderer.material creates a per-renderer copy, so that copy is destroyed here.
		UnityEngine.Object.Destroy(trailrenderer.material);
	}
}

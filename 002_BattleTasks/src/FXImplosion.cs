/*
 * An area skill effect that glides toward a predicted target position, fires a beam, then expands
 * a sphere that applies the skill to each attackable entity it reaches. Start wires up child
 * objects: a ring mesh traced by a line renderer, beam and recover particle systems, and a hidden
 * portal mesh. The begin, normal and end phase overrides share the tweener, the mat/matColor pair
 * and the hit set. Each phase runs a one-time switch when its progress reaches 1. CleanUp kills
 * the tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;
using Protocols;
using DG.Tweening;

public class FXImplosion : FXBase
{
	float damageRadius;
	float damageRadius4Anim;

	/// <summary>
	/// Holds the ring line material at first. NormalUpdate swaps it for the portal material, which
	/// EndAnimUpdate then fades.
	/// </summary>
	Material mat;
	Color matColor;
	Transform ringProtoType;
	AnimationParameter animationCtrl;
	LineRenderer lineRenderer;
	ParticleSystem[] beamSystems;
	ParticleSystem[] recoverSystems;
	Transform recover;
	/// <summary>
	/// Lets each entity be hit at most once across the whole end phase.
	/// </summary>
	HashSet<Entity> enemiesHited;
	bool recoverShown;
	Tweener tweener;
	Vector3 targetPos;

	void Start()
	{
		ReplaceMaterial(gameObject);
		damageRadius = skillConfig.DamageRadius;

		ringProtoType = transform.Find("FX_unit_spaceMover");
		ringProtoType.LookAt(ringProtoType.position + Vector3.up);
		animationCtrl = ringProtoType.GetComponent<AnimationParameter>();
		lineRenderer = ringProtoType.GetComponent<LineRenderer>();

		// The ring mesh's vertices become the line renderer's points, in mesh order, so the ring
		// is drawn as a line.
		var vertices = ringProtoType.GetComponent<MeshFilter>().sharedMesh.vertices;
		lineRenderer.SetVertexCount(vertices.Length);

		for (int i = 0; i < vertices.Length; i++)
			lineRenderer.SetPosition(i, vertices[i]);

		mat = lineRenderer.material;
		matColor = mat.GetColor("_TintColor");

		beamSystems = transform.Find("beam").GetComponentsInChildren<ParticleSystem>();
		foreach (var item in beamSystems)
		{
			// The "beam" child lives a third of Duration and the others live one and a half times
			// it. For example, Duration 3 gives 1 and 4.5.
			if (item.gameObject.name == "beam")
				item.startLifetime = Duration / 3;
			else
				item.startLifetime = Duration * 3 / 2;
		}

		recoverSystems = transform.Find("Vfx_RecoverSphere_Small.003").GetComponentsInChildren<ParticleSystem>();
		recover = transform.Find("RecoverPortal");
		recover.GetComponent<MeshRenderer>().enabled = false;

		enemiesHited = new HashSet<Entity>();
		GetComponent<SphereCollider>().radius = skillConfig.DamageRadius;
	}

	/// <summary>
	/// A non-aircraft target gives a point straight ahead of this effect at 200 units per second.
	/// For an aircraft, its forward vector is turned by its yaw and pitch trends over half of
	/// Duration and kept at an 80% blend. If a race path exists, the result is bent 40% toward the
	/// path point 200 ahead.
	/// </summary>
	Vector3 PredictTargetPosition(float time)
	{
		var aircraft = target as Aircraft;
		if (!aircraft)
			return transform.position + transform.forward * 200 * time;

		var direction = target.transform.forward;
		direction = Quaternion.Euler(0, aircraft.AngularVelocityTrend.y * Duration / 2, 0) * direction;
		var side = Vector3.Cross(Vector3.up, direction).normalized;
		direction = Quaternion.AngleAxis(aircraft.AngularVelocityTrend.x * Duration / 2, side) * direction;
		direction = Vector3.Slerp(target.transform.forward, direction, 0.8f);

		var racePath = target.GetComponent<Aircraft>().RacePath;
		if (racePath.PathNodes.Count > 0)
		{
			var pathPos = default(Vector3);
			var pathRot = default(Quaternion);
			var pathIndex = 0;
			racePath.PositionFromDistance(aircraft.Distance + 200, ref pathPos, ref pathRot, ref pathIndex);
			var pathDir = (pathPos - target.transform.position).normalized;
			direction = Vector3.Slerp(direction, pathDir, 0.4f);
		}

		if (GameInfo.gameType == GameType.PVP)
			time += Singleton<PlayerManager>.Instance.PingDelay / 1000f * 2;

		return target.transform.position + direction * aircraft.Speed * time;
	}

	protected override void OnBeginAnimUpdateStart()
	{
		// The tween arrives at BeginTime, so the prediction covers the begin phase plus the active
		// duration.
		targetPos = PredictTargetPosition(BeginTime + Duration);
		tweener = transform.DOMove(targetPos, BeginTime).SetAutoKill(false);
	}

	protected override void BeginAnimUpdate(float progress, float relativeProgress)
	{
		ringProtoType.localRotation = Quaternion.Euler(90, 0, ElapsedTime * 180);

		if (progress < 1)
			return;

		targetPos = PredictTargetPosition(Duration);
		// Retargets the move using a fresh prediction for the active phase.
		tweener = transform.DOMove(targetPos, Duration).SetAutoKill(false);

		for (int i = 0; i < beamSystems.Length; i++)
		{
			var system = beamSystems[i];
			system.Play();
		}

		var beam = transform.Find("beam");

		var light = beam.GetComponent<Light>();
		light.enabled = true;
		var lightController = beam.GetComponent<AnimationParameter>();
		lightController.lifeTime = Duration;
		lightController.TuneLightIntensityBySize(light, false);

		animationCtrl.lifeTime = Duration * 3 / 2;
		animationCtrl.TuneMaterialTintColor(lineRenderer.GetComponent<Renderer>().material, AnimationParameter.ColorBlendMode.Override);
		animationCtrl.TuneTransformScale(ringProtoType);
	}

	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		ringProtoType.localRotation = Quaternion.Euler(90, 0, ElapsedTime * 180);

		if (progress > 0.4f && Aircraft.Self.IsAttackableBy(owner, true, true))
		{
			// The distance the local aircraft can cover during the skill, plus the radius. For
			// example, speed 100, 2000 ms and radius 50 give 250.
			var myDistThreshold = Aircraft.Self.Speed * (skillConfig.Duration / 1000f) + skillConfig.DamageRadius;
			var distFromSelf = (Aircraft.Self.transform.position - transform.position).magnitude;

			if (distFromSelf < myDistThreshold && recoverShown)
				recoverShown = false;
		}

		if (progress < 1)
			return;

		recoverShown = true;

		for (int i = 0; i < recoverSystems.Length; i++)
		{
			var system = recoverSystems[i];
			system.Play();
		}

		recover.GetComponent<MeshRenderer>().enabled = true;

		mat = recover.GetComponent<MeshRenderer>().material;
		matColor = mat.GetColor("_TintColor");

		var recoverSphere = transform.Find("Vfx_RecoverSphere_Small.003");

		var light = recoverSphere.GetComponent<Light>();
		light.enabled = true;
		var lightController = recoverSphere.GetComponent<AnimationParameter>();
		lightController.lifeTime = EndTime;
		lightController.TuneLightIntensityBySize(light, false);
	}

	protected override void EndAnimUpdate(float progress, float relativeProgress)
	{
		ringProtoType.localRotation = Quaternion.Euler(90, 0, ElapsedTime * 180);

		// The radius reaches full size at progress 0.2 and is then zeroed. For example, radius 40
		// at progress 0.25 computes 50, which is over 40, so it becomes 0.
		damageRadius4Anim = damageRadius * progress * 5;
		if (damageRadius4Anim > damageRadius)
			damageRadius4Anim = 0;

		recover.localScale = Vector3.one * damageRadius4Anim * 2;

		// The factor reaches 1 at progress 0.2, so the portal is fully transparent by the time the
		// radius resets.
		var color = Color.Lerp(matColor, Color.clear, progress * progress * 25);
		mat.SetColor("_TintColor", color);

		// Hits are gathered first, so Apply is called only after the Entity.AllEntities loop has
		// finished.
		var triggered = new List<Entity>();
		foreach (var enemy in Entity.AllEntities)
		{
			var sqrDist = (enemy.transform.position - transform.position).sqrMagnitude;
			if (sqrDist < damageRadius4Anim * damageRadius4Anim)
			{
				if (enemiesHited.Contains(enemy))
					continue;
				if (!enemy.IsAttackableBy(owner, true, false))
					continue;
				enemiesHited.Add(enemy);
				triggered.Add(enemy);
			}
		}
		foreach (var e in triggered)
		{
			this.Apply(e, true, Protocols.EResultMask.All);
		}
	}

	protected override void CleanUp()
	{
		// The tweens use SetAutoKill(false), so they stay alive until they are killed here.
		tweener.Kill(false);
	}
}

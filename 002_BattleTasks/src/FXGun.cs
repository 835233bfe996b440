/*
 * Fires one visible bullet and works out at spawn time where and when it lands. Start picks the
 * locked target, or else the first solid surface along the muzzle's forward ray. A wall effect in
 * between overrides either choice. It turns that distance into an arrival time and detaches the
 * bullet and impact objects so they move in world space. NormalUpdate flies the bullet until that
 * time, then applies to the target or cancels. EndAnimUpdate plays the impact once. CleanUp
 * destroys the detached objects.
 */
using Protocols;
using UnityEngine;

public class FXGun : FXBase
{
	private float mSightRange;

	private float mBulletSpeed;

	private bool ApplyEffected;

	private float mDestoryTime;

	private RaycastHit mSightResult;

	private Transform mBullet;

	private Transform mBulletSplash;

	private Transform mBulletDestory;

	private bool mIsHitAircarft;

	private void Awake()
	{
		m_calcBySponsor = true;
		m_isChildOfEntity = true;
	}

	private void Start()
	{
		int startOffset = 50;
		mSightRange = skillConfig.AttackRange;
		mBulletSpeed = skillConfig.MoveSpeed;
		Vector3 direction = base.transform.forward;
		if (target)
		{
			mIsHitAircarft = true;
			Vector3 toTarget = target.transform.position - base.transform.position;
			// The first 50 units are subtracted as the startOffset head start. Example: target
			// 1050 units away at speed 500 arrives (1050 - 50) / 500 = 2 seconds from now.
			mDestoryTime = Time.time + (toTarget.magnitude - startOffset) / mBulletSpeed;
		}
		else
		{
			mIsHitAircarft = false;
			// If this ray misses, mDestoryTime stays 0, and the shot never resolves into an apply,
			// a cancel or an impact.
			if (Physics.Raycast(base.transform.position, base.transform.forward, out mSightResult, mSightRange, GameLayers.SolidMask))
			{
				Vector3 toSight = mSightResult.point - base.transform.position;
				mDestoryTime = Time.time + (toSight.magnitude - startOffset) / mBulletSpeed;
			}
		}

		// With no target and no sight hit, mSightResult is the default struct, so the aim point is
		// its zero point.
		Vector3 aimPoint = mIsHitAircarft ? target.transform.position : mSightResult.point;
		RaycastHit wallHit;
		if (Physics.Raycast(base.transform.position, base.transform.forward, out wallHit, Vector3.Distance(aimPoint, base.transform.position), GameLayers.WeaponMask))
		{
			FXBase hitFx = wallHit.collider.GetComponent<FXBase>();
			// Only an FXWall blocks the shot. Hitting it turns a target hit into a surface impact
			// at the wall, with a shorter arrival time.
			if (hitFx && hitFx is FXWall)
			{
				mIsHitAircarft = false;
				Vector3 toWall = wallHit.point - base.transform.position;
				mDestoryTime = Time.time + (toWall.magnitude - startOffset) / mBulletSpeed;
				mSightResult = wallHit;
			}
		}

		mBullet = base.transform.Find("");
		mBullet.parent = null;
		mBullet.forward = direction;
		// A random 0 to 25 unit push along the flight direction staggers the start point of
		// successive bullets.
		mBullet.position += direction * Random.RandomRange(0f, 25f);

		mBulletSplash = base.transform.Find("");
		// The muzzle particles are skipped while the owner is stealthed, but the light and
		// activation tuning below still run.
		if (!owner.HasState(BufferState.Stealth))
		{
			ParticleSystem[] particles = mBulletSplash.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particle in particles)
			{
				particle.Play();
			}
		}
		AnimationParameter animationParameter = mBulletSplash.gameObject.GetComponent<AnimationParameter>();
		animationParameter.TuneLightIntensityBySize(mBulletSplash.GetComponent<Light>(), false);
		animationParameter.TuneGameObjectActivation(mBulletSplash.gameObject);

		mBulletDestory = base.transform.Find("");
		mBulletDestory.parent = null;
	}

	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		mBullet.position += mBullet.forward * Time.smoothDeltaTime * mBulletSpeed;
		// A zero time means no landing point was found, so the bullet just keeps flying.
		if (mDestoryTime == 0f)
		{
			return;
		}
		if (Time.time < mDestoryTime)
		{
			return;
		}
		if (mIsHitAircarft && (bool)target)
		{
			Apply(target, add: true, EResultMask.EAll);
		}
		else
		{
			Cancle();
		}
	}

	protected override void EndAnimUpdate(float progress, float relativeProgress)
	{
		// The guard makes the impact run once, even if this update is called repeatedly.
		if (ApplyEffected)
		{
			return;
		}
		ApplyEffected = true;
		mBullet.gameObject.SetActive(false);
		if (!(mDestoryTime > 0f))
		{
			return;
		}

		Vector3 hitPoint = mSightResult.point;
		Vector3 hitNormal = mSightResult.normal;
		// Aircraft impacts use the aircraft's own splash transform instead of the ray hit, and
		// spawn no debris.
		if (mIsHitAircarft)
		{
			Aircraft aircraft = target as Aircraft;
			if ((bool)aircraft)
			{
				Transform splash = aircraft.GetBulletSplashTransform();
				hitPoint = splash.position;
				hitNormal = splash.forward;
			}
		}
		else
		{
			MapMaterialConfig mapMaterialConfig = MapMaterialManager.GetPhysicMaterial(mSightResult.collider, mSightResult.triangleIndex);
			Singleton<EffectManager>.Instance.FragmentFallAt(ref mSightResult, base.transform.forward, mapMaterialConfig, FragmentSize.Mini);
		}

		mBulletDestory.position = hitPoint;
		mBulletDestory.LookAt(hitPoint + hitNormal);
		mBulletDestory.GetComponent<ParticleSystem>().Play();
	}

	protected override void CleanUp()
	{
		// Only objects still unparented, as Start left them, are destroyed here.
		if (mBullet != null && mBullet.parent == null)
		{
			Object.Destroy(mBullet.gameObject);
		}
		if (mBulletDestory != null && mBulletDestory.parent == null)
		{
			Object.Destroy(mBulletDestory.gameObject);
		}
	}
}

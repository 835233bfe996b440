/*
 * Animates a collected power-up flying into its owning aircraft and reports its removal to the
 * power-up manager. SetPowerUp or SetPreview must run before updates, since NormalUpdate reads
 * mOwnerAircraft. Each also restarts the timer that drives the pull. In preview mode the effect
 * ends itself on arrival with an explosion and a highlight. Otherwise removal is left to the
 * manager after five seconds, or to destruction.
 */
using Protocols;
using UnityEngine;
using UnityEngineExt;

public class FXHarvest : FXBase
{
	private PowerUpInfo mPowerUp;

	private float mCreatedTime;

	private Aircraft mOwnerAircraft;

	private InstancePool mExplosionPool;

	public FXHarvest()
	{
	}

	private void Start()
	{
		mCreatedTime = Time.time;
		base.gameObject.layer = GameLayers.PowerUpLayer;
		if (GameInfo.PreviewMode)
		{
			mExplosionPool = new InstancePool(AssetManager.Load<GameObject>(""), 6);
		}
	}

	public void SetPowerUp(PowerUpInfo targetPowerUp, Aircraft owner)
	{
		// The position snaps to the power-up only on the first binding, so rebinding keeps the
		// flight smooth.
		if (mPowerUp == null)
		{
			base.transform.position = targetPowerUp.gameObject.transform.position;
		}
		mPowerUp = targetPowerUp;
		mCreatedTime = Time.time;
		mOwnerAircraft = owner;
		base.gameObject.layer = GameLayers.PowerUpLayer;
		base.name = targetPowerUp.name;
	}

	public void SetPreview(Vector3 position)
	{
		base.transform.SetParent(owner.transform);
		base.transform.localPosition = position;
		mCreatedTime = Time.time;
		mOwnerAircraft = owner as Aircraft;
	}

	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		base.NormalUpdate(progress, relativeProgress);
		// Mathf.Lerp clamps, so the factor rises from 0 to 1 over the first second. At 0.5 s the
		// effect covers half the remaining gap each frame, and from 1 s on it sits on the
		// aircraft.
		float num = Mathf.Lerp(0f, 1f, (Time.time - mCreatedTime) / 1f);
		base.transform.position = Vector3.Lerp(base.transform.position, mOwnerAircraft.transform.position, num);
		if (Time.time - mCreatedTime > 5f)
		{
			MySceneManager.PowerUpManager.TryRemoveFromHarvest(mPowerUp, false);
		}
		if (!GameInfo.PreviewMode)
		{
			return;
		}
		if (Vector3.Distance(base.transform.position, owner.transform.position) < 1f)
		{
			Destory();
			Singleton<EffectManager>.Instance.PowerUpExplosionAt(owner.transform, owner.transform.forward * 200f, mExplosionPool, MySceneManager.DiamondRotation);
			// The highlight fades linearly: the colour is scaled by 1 - a, full at a = 0 and black
			// at a = 1.
			mOwnerAircraft.AddHighLight(a => new Color(0f, 1f, 192f / 255f, 1f) * (1f - a), 1f);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (MySceneManager.PowerUpManager != null)
		{
			MySceneManager.PowerUpManager.TryRemoveFromHarvest(mPowerUp, isdestrying: true);
		}
	}

	public void Destory()
	{
		if (GameInfo.PreviewMode)
		{
			DestroyFx(true);
			return;
		}
		MySceneManager.PowerUpManager.TryRemoveFromHarvest(mPowerUp, false);
		// Only PVP games send a disappear packet; other modes just ask the manager to remove the
		// power-up.
		if (GameInfo.gameType == GameType.PVP)
		{
			SendDisappearPacket(-1L, -1, string.Empty);
		}
	}
}

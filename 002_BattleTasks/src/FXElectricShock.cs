/*
 * A shock effect that applies its full result to the target at Start, only in Offline games; its
 * overrides just call the base.
 */
using Protocols;
using UnityEngine;
using UnityEngineExt;

public class FXElectricShock : FXBase
{
	private Transform m_bodyRoot;
	private LiveLightning m_LiveLightning;

	protected override void NormalUpdate(float progress, float relativeProgress)
	{
		base.NormalUpdate(progress, relativeProgress);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void Start()
	{
		if (GameInfo.gameType == GameType.Offline)
		{
			Apply(target, true, EResultMask.ALL);
		}
	}
}

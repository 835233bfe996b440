/*
 * Tints the owning aircraft with a bluish highlight across the skill's begin, duration and end
 * span, and applies the skill to the owner when begin-animation progress reaches 1.
 */
using DG.Tweening;
using Protocols;
using UnityEngine;

public class FXUFOShield : FXBase
{
	private Aircraft aircraft;

	public FXUFOShield()
	{
	}

	private void Awake()
	{
		m_isChildOfEntity = true;
	}

	private void Start()
	{
		aircraft = owner as Aircraft;
		Color color = new Color(0.5f, 0.5f, 1f, 1f);
		float duration = skillConfig.Duration / 1000f;
		float totalTime = ((float)(skillConfig.BeginTime + skillConfig.Duration + skillConfig.EndTime) / 1000f);
		float rate = duration / totalTime;
		aircraft.AddHighLight((float t) => {
			// Full strength while t is at most rate, then linear fade to zero at t = 1; e.g. rate
			// 0.8, t 0.9 gives 0.5.
			var f = Mathf.Clamp01(1f - (t - rate) / (1f - rate));
			return color * f;
		}, totalTime);
	}

	protected override void BeginAnimUpdate(float progress, float relativeProgress)
	{
		if (progress >= 1f)
		{
			Apply(owner, true);
		}
	}

	protected override void NormalUpdate(float progress, float relativeProgress)
	{
	}

	protected override void EndAnimUpdate(float progress, float relativeProgress)
	{
	}
}

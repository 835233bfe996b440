/*
 * Keeps two terrain objects spinning about z forever with DOTween, and does nothing per frame.
 * StartDynamic kills their existing tweens and clears their z rotation. It then starts a
 * one-second linear tween on each that loops without end.
 */
using DG.Tweening;
using UnityEngine;

public class SpaceDynamic : BaseDynamic
{
	private Transform m_rotateT;

	private Transform m_rotateBlade;

	protected override void StartDynamic()
	{
		m_rotateT = TerrainBlock.Find("su/Legend_juannong_01/plane_04");
		m_rotateBlade = TerrainBlock.Find("su/Legend_yuantou_2/sl_wind_ls_ns_01");
		// Removes any tweens already running on these transforms, so they do not stack with the
		// new ones.
		m_rotateT.DOKill();
		m_rotateBlade.DOKill();

		Vector3 eulerAngles = m_rotateT.eulerAngles;
		float x = eulerAngles.x;
		Vector3 eulerAngles2 = m_rotateT.eulerAngles;
		// Sets z to 0 while keeping x and y, so the spin starts from a known angle.
		m_rotateT.rotation = Quaternion.Euler(x, eulerAngles2.y, 0f);

		Transform rotateBlade = m_rotateBlade;
		Vector3 eulerAngles3 = m_rotateBlade.eulerAngles;
		float x2 = eulerAngles3.x;
		Vector3 eulerAngles4 = m_rotateBlade.eulerAngles;
		rotateBlade.rotation = Quaternion.Euler(x2, eulerAngles4.y, 0f);

		// Incremental loops add another -30 on each pass: after 3 s z is -90, a steady 30 degrees
		// per second.
		m_rotateT.DORotate(new Vector3(m_rotateT.eulerAngles.x, m_rotateT.eulerAngles.y, -30f), 1f, RotateMode.Fast)
			.SetEase(Ease.Linear)
			.SetLoops(-1, LoopType.Incremental);
		m_rotateBlade.DORotate(new Vector3(m_rotateBlade.eulerAngles.x, m_rotateBlade.eulerAngles.y, -30f), 1f, RotateMode.Fast)
			.SetEase(Ease.Linear)
			.SetLoops(-1, LoopType.Incremental);
	}

	protected override void UpdateDynamic()
	{
	}
}

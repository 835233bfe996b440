/*
 * Spins a random subset of the larger children of "su/Train_01" around their own up axis, but only
 * while they are visible. StartDynamic takes the mean x world scale of all children and keeps a
 * child only if it is larger than that mean and also passes a 2-in-10 random draw. UpdateDynamic
 * rotates each kept child only when the camera sees it. The camera comes from Camera.main in Awake
 * and can be replaced through SetCamera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;

public class PreviewDynamic : BaseDynamic
{
	private struct Pair
	{
		public Transform trans;

		public float speed;
	}

	private List<Pair> list = new List<Pair>();

	private Camera m_camera;

	private void Awake()
	{
		m_camera = Camera.main;
	}

	protected override void StartDynamic()
	{
		Transform[] array = transform.Find("su/Train_01").GetChildren();
		float num = 0f;
		foreach (Transform child in array)
		{
			num += child.lossyScale.x;
		}
		num /= (float)array.Length;

		foreach (Transform child in array)
		{
			// Only draws of 0 or 1 go on, so each child has a 20% chance.
			if (Random.Range(0, 10) >= 2)
			{
				continue;
			}
			Vector3 lossyScale = child.lossyScale;
			if (lossyScale.x > num)
			{
				list.Add(new Pair
				{
					trans = child,
					speed = Random.Range(60, 120)
				});
			}
		}
	}

	protected override void UpdateDynamic()
	{
		if (m_camera == null)
		{
			return;
		}
		foreach (Pair current in list)
		{
			Vector3 vector = m_camera.WorldToScreenPoint(current.trans.position);
			Rect pixelRect = m_camera.pixelRect;
			// The child must be inside the pixel rect, in front of the camera and less than 3000
			// units deep.
			if (!pixelRect.Contains(vector))
			{
				continue;
			}
			if (vector.z <= 0f)
			{
				continue;
			}
			if (vector.z >= 3000f)
			{
				continue;
			}
			current.trans.Rotate(Vector3.up, current.speed * Time.smoothDeltaTime);
		}
	}

	public void SetCamera(Camera camera)
	{
		m_camera = camera;
	}
}

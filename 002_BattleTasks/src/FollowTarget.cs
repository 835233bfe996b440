/*
 * Steers this aircraft each frame toward a point held at an offset from a target, with the offset
 * rotated by the control's camera rotation. The result is passed to AircraftControl.Apply.
 * SetTarget supplies the control and the target's Aircraft, and until it runs Update returns
 * early.
 */
using System;
using UnityEngine;
using UnityEngineExt;

public class FollowTarget : MonoBehaviour
{
    private Transform target;

    private Vector3 offset;

    private AircraftControl control;

    private Aircraft aircraft;

	public void Update()
	{
		if (target == null)
		{
			return;
		}
		Vector3 goal = target.position + control.CameraRotation * offset;
		Vector3 delta = goal - base.transform.position;
		// Square root of the distance over 1000, clamped to 0..1. For example, 250 units gives
		// 0.5, so the speed is halfway from the target's speed to max speed.
		float distanceFactor = Mathf.Sqrt(Mathf.Clamp01(delta.magnitude / 1000f));
		delta.Normalize();
		Vector3 direction = Quaternion.Inverse(control.CameraRotation) * delta;
		float speed;
		// A goal behind in camera space means slowing to 80% of the target's speed to fall back.
		if (direction.z < 0f)
		{
			speed = aircraft.Speed * 0.8f;
		}
		else
		{
			speed = Mathf.Lerp(aircraft.Speed, control.MaxSpeed, distanceFactor);
		}
		// Horizontal steering is amplified 1.5 times and capped at 1, so 0.4 becomes 0.6 and 0.8
		// becomes 1.
		direction.x = Mathf.Sign(direction.x) * Mathf.Clamp01(Mathf.Abs(direction.x) * 1.5f);
		direction.y = Mathf.Sign(direction.y) * Mathf.Clamp01(Mathf.Abs(direction.y) * 1f);
		direction.z = 0f;
		// The mask flags only the axes that have nonzero steering.
		Bool3 mask = Bool3.False;
		mask.x = (Mathf.Abs(direction.x) > Mathf.Epsilon);
		mask.y = (Mathf.Abs(direction.y) > Mathf.Epsilon);
		control.Apply(speed, direction, mask);
	}

	public void SetTarget(Transform target, Vector3 offset)
	{
		control = base.gameObject.GetComponent<AircraftControl>();
		this.target = target;
		this.offset = offset;
		aircraft = target.GetComponent<Aircraft>();
	}
}

/*
 * Places an aircraft 100 units before a given distance along its race path. Update then drives it
 * to that start point by the end of the countdown. PlaceAtStart fills the fields Update reads. For
 * the local player, the camera animates toward the start area and switches to following once
 * MoveTo reports true.
 */
using UnityEngine;

namespace RaceSetup
{
    internal class RaceStartPlacer : MonoBehaviour
    {
        private AircraftControl control;

        private Coroutine coroutine;

        private Vector3 startPosition;

        private Vector3 startForward;

        private float arriveTime;

		private void Start()
		{
		}

		public void PlaceAtStart(float distance)
        {
            control = base.gameObject.GetComponent<AircraftControl>();
            // This is the deadline MoveTo must meet, equal to now plus the countdown length.
            arriveTime = Time.time + GlobalVar.StartCountDownSeconds;
            UnityEngineExt.RacePathNew racePath = control.RacePath;
            Quaternion rotation = default(Quaternion);
            int segment = 0;
            racePath.PositionFromDistance(distance, ref startPosition, ref rotation, ref segment);
            startForward = rotation * Vector3.forward;
            float backOffset = 100f;
            // Below 100 the path cannot be sampled earlier. The placer extrapolates straight back
            // along the start rotation instead, so a distance of 40 gives a point 100 units behind
            // the start point.
            if (distance < backOffset)
            {
                base.transform.position = startPosition + rotation * Vector3.back * backOffset;
            }
            else
            {
                Vector3 position = default(Vector3);
                racePath.PositionFromDistance(distance - 100f, ref position, ref rotation, ref segment);
                base.transform.position = position;
            }
            // The rotation is the one sampled at the spawn point, or the start rotation when
            // extrapolated.
            base.transform.rotation = rotation;
            control.SyncRotation();
            control.Speed = 25f;
            if (!control.IsSelfPlayer())
            {
                return;
            }
            // The look point is midway between the spawn and start points, shifted 20 units to the
            // right.
            Vector3 lookPoint = (startPosition + base.transform.position) / 2f + base.transform.right * 20f;
            CameraControl.Instance.Animate(base.transform, Vector3.zero, null, lookPoint, -0.5f, 0f);
        }

		private void Update()
        {
            // The camera follow only begins on frames where MoveTo returns true.
            if (!control.MoveTo(startPosition, 5f, startForward, -1f, arriveTime, 50f))
            {
                return;
            }
            if (control.IsSelfPlayer())
            {
                CameraControl.Instance.Follow(base.transform);
            }
        }
	}
}

/*
 * Drives an aircraft through a short, timed finishing path and hands it over to formation flight
 * at the end. BuildPath reads the aircraft's course distance and fills a list of waypoints, each
 * with a target Time.time and speed. Update then passes the current waypoint to
 * AircraftControl.MoveTo every frame and moves to the next one only when that call returns true.
 * The self player gets two waypoints that follow the race path ahead, a camera animation and a
 * brief slow-motion dip. Any other aircraft gets three waypoints that carry it forward and away
 * along a direction taken from the path. Awake must run before BuildPath, because it creates the
 * list that BuildPath appends to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;

namespace TrainingScene
{
    class BenchMark : MonoBehaviour
    {
        /// <summary>
        /// A steering target: where to be, which way to face, the Time.time by which to arrive, and
        /// the speed passed to MoveTo.
        /// </summary>
        private struct Waypoint
        {
            public Vector3 Position;
            public Vector3 Direction;
            public float ArrivalTime;
            public float Speed;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Waypoint(Vector3 position, Vector3 direction, float arrivalTime, float speed)
            {
                Position = position;
                Direction = direction;
                ArrivalTime = arrivalTime;
                Speed = speed;
            }
        }

        private List<Waypoint> waypoints;
        private int waypointIndex;
        /// <summary>
        /// Assigned only in BuildPath; Update reaches it only after BuildPath has filled the list,
        /// because an empty list makes Update return at its first check.
        /// </summary>
        private AircraftControl aircraft;
        private float pathStartTime;
        private float lastWaypointTime;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Awake()
        {
            waypoints = new List<Waypoint>();
            waypointIndex = 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void BuildPath(RacePathNew racePath)
        {
            aircraft = gameObject.GetComponent<AircraftControl>();

            var distance = aircraft.Distance;

            Vector3 position = new Vector3();
            Quaternion rotation = new Quaternion();
            var nextNode = 0;
            float finishSpeed = 40;

            // The self player's path follows the race line from its current distance; without path
            // nodes it flies straight along its own forward axis.
            if (aircraft.IsSelfPlayer())
            {
                if (racePath.PathNodes.Count > 0)
                {
                    // Looks ahead by the distance covered at speed finishSpeed in half the animation time.
                    // With FinishAnimationSeconds 2, that is 40 ahead of the current course
                    // distance.
                    racePath.PositionFromDistance(distance + finishSpeed * GlobalVar.FinishAnimationSeconds / 2, ref position, ref rotation, ref nextNode);
                    position += racePath.LapOffset;
                }
                else
                {
                    position = transform.position +
                        transform.forward * finishSpeed * GlobalVar.FinishAnimationSeconds / 2;
                    rotation = transform.rotation;
                }

                waypoints.Add(
                    new Waypoint(position, rotation * Vector3.forward, Time.time + GlobalVar.FinishAnimationSeconds / 2, finishSpeed));

                if (racePath.PathNodes.Count > 0)
                {
                    racePath.PositionFromDistance(distance + finishSpeed * GlobalVar.FinishAnimationSeconds, ref position, ref rotation, ref nextNode);
                    position += racePath.LapOffset;
                }
                else
                {
                    position = transform.position +
                        transform.forward * finishSpeed * GlobalVar.FinishAnimationSeconds;
                    rotation = transform.rotation;
                }

                waypoints.Add(
                    new Waypoint(position, rotation * Vector3.forward, Time.time + GlobalVar.FinishAnimationSeconds, finishSpeed));

                // Sets the first waypoint's height halfway between the aircraft's current height
                // and the second waypoint's height, so the climb or descent is split over both
                // legs; Waypoint is a struct, so the changed copy has to be written back into the
                // list.
                Vector3 firstPosition = waypoints[0].Position;
                firstPosition.y = (transform.position.y + waypoints[1].Position.y) / 2;

                Waypoint first = waypoints[0];
                first.Position = firstPosition;
                waypoints[0] = first;

                // Pushes x at least 0.3 away from zero (Mathf.Sign gives 1 for 0) so the camera
                // never sits straight behind; (0.1, 0.5) becomes (0.4, 0.5), normalizes to about
                // (0.62, 0.78), then scales to about (7.5, 9.4).
                Vector2 cameraOffset = UnityEngine.Random.insideUnitCircle;
                if (Mathf.Abs(cameraOffset.x) < 0.3f)
                {
                    cameraOffset.x += Mathf.Sign(cameraOffset.x) * 0.3f;
                    cameraOffset.Normalize();
                }
                cameraOffset *= 12.0f;

                var cameraPosition = transform.position + aircraft.CameraRotation * new Vector3(cameraOffset.x, cameraOffset.y, aircraft.Speed * 0.3f);
                CameraControl.Instance.Animate(transform, Vector3.zero, null, cameraPosition, 0f, 0f);

                // Starts the 0.3 s slow-motion window that Update measures.
                pathStartTime = Time.time;
            }
            else
            {
                Vector3 ct;

                if (racePath.PathNodes.Count > 0)
                {
                    racePath.PositionFromDistance(distance, ref position, ref rotation, ref nextNode);

                    // The lap offset is added only once the aircraft has reached the end of the
                    // course distance.
                    if (distance >= racePath.MaxDistance)
                    {
                        position += racePath.LapOffset;
                    }

                    RaycastHit hit;
                    // Moves the path point halfway down to any solid ground below it, which
                    // changes the away direction computed next.
                    if (Physics.Raycast(position, Vector3.down, out hit, float.PositiveInfinity, GameLayers.SolidMask))
                    {
                        position = Vector3.Lerp(position, hit.point, 0.5f);
                    }

                    ct = transform.position - position;

                    // Keeps ct from pointing downward. If the plane stands exactly on position, ct stays
                    // zero and the path runs straight ahead.
                    if (ct.y < 0f)
                    {
                        ct.Set(ct.x, 0, ct.z);
                    }

                    ct.Normalize();
                }
                else
                {
                    ct = Vector3.up;
                }

                // With finishSpeed 40 and FinishAnimationSeconds 2, the first point is 40 ahead
                // and about 10.7 along ct (80 × 0.134), and the second is 80 ahead and 80 along
                // ct, so the aircraft veers away more steeply on the second leg.
                position = transform.position +
                    transform.forward * finishSpeed * GlobalVar.FinishAnimationSeconds / 2 +
                    ct * finishSpeed * GlobalVar.FinishAnimationSeconds * (1f - Mathf.Sqrt(3f) / 2f);

                waypoints.Add(
                    new Waypoint(position, Vector3.zero, Time.time + GlobalVar.FinishAnimationSeconds / 2, finishSpeed));

                position = transform.position +
                    transform.forward * finishSpeed * GlobalVar.FinishAnimationSeconds +
                    ct * finishSpeed * GlobalVar.FinishAnimationSeconds;

                waypoints.Add(
                    new Waypoint(position, Vector3.zero, Time.time + GlobalVar.FinishAnimationSeconds, finishSpeed));

                // The final leg runs 5 s further at the same speed, 280 ahead and 280 along ct
                // when FinishAnimationSeconds is 2.
                position = transform.position +
                    transform.forward * finishSpeed * (GlobalVar.FinishAnimationSeconds + 5f) +
                    ct * finishSpeed * (GlobalVar.FinishAnimationSeconds + 5f);

                waypoints.Add(
                    new Waypoint(position, Vector3.zero, Time.time + GlobalVar.FinishAnimationSeconds + 5f, finishSpeed));

                lastWaypointTime = Time.time;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Update()
        {
            if (waypointIndex >= waypoints.Count)
            {
                return;
            }

            if (aircraft.IsSelfPlayer())
            {
                // Time.time is scaled, so this window lasts longer in real time as timeScale
                // drops; the scale eases toward 0.1 and then back to 1 at 4 units per second of
                // smoothDeltaTime.
                if (Time.time - pathStartTime < 0.3f)
                {
                    Time.timeScale = Mathf.MoveTowards(Time.timeScale, 0.1f,
                        Time.smoothDeltaTime * 4f);
                }
                else
                {
                    Time.timeScale = Mathf.MoveTowards(Time.timeScale, 1.0f,
                        Time.smoothDeltaTime * 4f);
                }
            }

            Waypoint waypoint = waypoints[waypointIndex];

            // Stays on the same waypoint each frame until MoveTo reports success.
            if (!aircraft.MoveTo(waypoint.Position, 5f, waypoint.Direction, -1f, waypoint.ArrivalTime, waypoint.Speed))
            {
                return;
            }

            // The self player rolls once, right after it reaches its first waypoint.
            if (waypointIndex == 0 && aircraft.IsSelfPlayer())
            {
                aircraft.Roll(true, 1f);
            }

            waypointIndex++;
            lastWaypointTime = Time.time;

            // Formation is called exactly once, on the frame the last waypoint is reached; after
            // that the first check returns early every frame.
            if (waypointIndex == waypoints.Count)
            {
                aircraft.Formation();
            }
        }
    }
}

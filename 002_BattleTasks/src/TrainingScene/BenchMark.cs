using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;

namespace TrainingScene
{
    class BenchMark : MonoBehaviour
    {
        private struct Waypoint
        {
            public Vector3 Position;
            public Vector3 Direction;
            public float ArrivalTime;
            public float Speed;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Waypoint(Vector3 a, Vector3 b, float d, float e)
            {
                Position = a;
                Direction = b;
                ArrivalTime = d;
                Speed = e;
            }
        }

        private List<Waypoint> waypoints;
        private int waypointIndex;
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
        public void BuildPath(RacePathNew a)
        {
            aircraft = gameObject.GetComponent<AircraftControl>();

            var b = aircraft.Distance;

            Vector3 d = new Vector3();
            Quaternion f = new Quaternion();
            var g = 0;
            float i = 40;

            if (aircraft.IsSelfPlayer())
            {
                if (a.PathNodes.Count > 0)
                {
                    // Looks ahead by the distance covered at speed i in half the animation time.
                    // With FinishAnimationSeconds 2, that is 40 ahead of the current course
                    // distance.
                    a.PositionFromDistance(b + i * GlobalVar.FinishAnimationSeconds / 2, ref d, ref f, ref g);
                    d += a.LapOffset;
                }
                else
                {
                    d = transform.position +
                        transform.forward * i * GlobalVar.FinishAnimationSeconds / 2;
                    f = transform.rotation;
                }

                waypoints.Add(
                    new Waypoint(d, f * Vector3.forward, Time.time + GlobalVar.FinishAnimationSeconds / 2, i));

                if (a.PathNodes.Count > 0)
                {
                    a.PositionFromDistance(b + i * GlobalVar.FinishAnimationSeconds, ref d, ref f, ref g);
                    d += a.LapOffset;
                }
                else
                {
                    d = transform.position +
                        transform.forward * i * GlobalVar.FinishAnimationSeconds;
                    f = transform.rotation;
                }

                waypoints.Add(
                    new Waypoint(d, f * Vector3.forward, Time.time + GlobalVar.FinishAnimationSeconds, i));

                // Sets the first waypoint's height to halfway between the plane and the second
                // waypoint, so the climb or drop is spread over both legs.
                Vector3 l = waypoints[0].Position;
                l.y = (transform.position.y + waypoints[1].Position.y) / 2;

                Waypoint t = waypoints[0];
                t.Position = l;
                waypoints[0] = t;

                Vector2 h = UnityEngine.Random.insideUnitCircle;
                // Forces the horizontal offset to at least 0.3 before normalizing, so the camera
                // never sits straight above or below the plane. The offset is then scaled to
                // radius 12.
                if (Mathf.Abs(h.x) < 0.3f)
                {
                    h.x += Mathf.Sign(h.x) * 0.3f;
                    h.Normalize();
                }
                h *= 12.0f;

                var cameraPosition = transform.position + aircraft.CameraRotation * new Vector3(h.x, h.y, aircraft.Speed * 0.3f);
                CameraControl.Instance.Animate(transform, Vector3.zero, null, cameraPosition, 0f, 0f);

                pathStartTime = Time.time;
            }
            else
            {
                Vector3 ct;

                if (a.PathNodes.Count > 0)
                {
                    a.PositionFromDistance(b, ref d, ref f, ref g);

                    // LapOffset is added only once the distance has passed the course length, so
                    // past the end the position is taken on the next lap.
                    if (b >= a.MaxDistance)
                    {
                        d += a.LapOffset;
                    }

                    RaycastHit hit;
                    if (Physics.Raycast(d, Vector3.down, out hit, float.PositiveInfinity, GameLayers.SolidMask))
                    {
                        // Moves the point halfway down to the ground below it. If nothing solid is
                        // hit, the point stays where it is.
                        d = Vector3.Lerp(d, hit.point, 0.5f);
                    }

                    ct = transform.position - d;

                    // Keeps ct from pointing downward. If the plane stands exactly on d, ct stays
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

                // The ct term uses 1 - sqrt(3)/2 (about 0.134) of the full side offset, so the
                // path bends away gently first. With FinishAnimationSeconds 2 this waypoint sits
                // 40 ahead and about 10.7 along ct.
                d = transform.position +
                    transform.forward * i * GlobalVar.FinishAnimationSeconds / 2 +
                    ct * i * GlobalVar.FinishAnimationSeconds * (1f - Mathf.Sqrt(3f) / 2f);

                // A zero direction is passed because no heading is set for these waypoints.
                waypoints.Add(
                    new Waypoint(d, Vector3.zero, Time.time + GlobalVar.FinishAnimationSeconds / 2, i));

                d = transform.position +
                    transform.forward * i * GlobalVar.FinishAnimationSeconds +
                    ct * i * GlobalVar.FinishAnimationSeconds;

                waypoints.Add(
                    new Waypoint(d, Vector3.zero, Time.time + GlobalVar.FinishAnimationSeconds, i));

                d = transform.position +
                    transform.forward * i * (GlobalVar.FinishAnimationSeconds + 5f) +
                    ct * i * (GlobalVar.FinishAnimationSeconds + 5f);

                waypoints.Add(
                    new Waypoint(d, Vector3.zero, Time.time + GlobalVar.FinishAnimationSeconds + 5f, i));

                lastWaypointTime = Time.time;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Update()
        {
            // With no waypoints, or after the last one, Update does nothing.
            if (waypointIndex >= waypoints.Count)
            {
                return;
            }

            if (aircraft.IsSelfPlayer())
            {
                // For the first 0.3 s the time scale eases toward 0.1, then back toward 1, at up
                // to 4 per second.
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

            Waypoint a = waypoints[waypointIndex];

            // Only on arrival does it advance to the next waypoint. Until then the same waypoint
            // is retried every frame.
            if (!aircraft.MoveTo(a.Position, 5f, a.Direction, -1f, a.ArrivalTime, a.Speed))
            {
                return;
            }

            // The roll is started once, on reaching the first waypoint.
            if (waypointIndex == 0 && aircraft.IsSelfPlayer())
            {
                aircraft.Roll(true, 1f);
            }

            waypointIndex++;
            lastWaypointTime = Time.time;

            // Formation is called exactly once, when the final waypoint is reached.
            if (waypointIndex == waypoints.Count)
            {
                aircraft.Formation();
            }
        }
    }
}

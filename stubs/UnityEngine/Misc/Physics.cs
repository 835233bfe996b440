// Stand-in for the Unity engine's physics: bodies and colliders as data, queries that find no obstacle (there is no
// simulation, no forces, no solid contact), and trigger contacts: each physics step sends OnTriggerEnter, OnTriggerStay
// and OnTriggerExit where a Rigidbody's collider and a trigger collider overlap, for running the game's code outside Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        private static HashSet<Tuple<Collider, Collider>> s_contacts = new HashSet<Tuple<Collider, Collider>>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // One physics step's trigger contacts, as Unity sends them: for each pair of live colliders, at least one a trigger
        // and at least one on a Rigidbody (not the same), whose world bounds overlap, OnTriggerEnter when the overlap
        // begins, OnTriggerStay while it goes on, OnTriggerExit when it stops, to the scripts on both objects (disabled
        // ones too). A collider disabled or destroyed leaves its contacts without an exit.
        internal static void Step()
        {
            Collider.s_all.RemoveAll(c => c.m_destroyed);
            List<Collider> live = Collider.s_all.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
            // Each collider's body and world bounds, worked out once for the step.
            Rigidbody[] bodies = live.ConvertAll(c => c.attachedRigidbody).ToArray();
            Bounds[] bounds = live.ConvertAll(c => c.bounds).ToArray();
            var contacts = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if ((live[i].isTrigger || live[j].isTrigger) && (bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && bounds[i].Intersects(bounds[j]))
                    {
                        contacts.Add(Tuple.Create(live[i], live[j]));
                    }
                }
            }
            var alive = new HashSet<Collider>(live);
            foreach (Tuple<Collider, Collider> pair in contacts)
            {
                Send(pair, s_contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (Tuple<Collider, Collider> pair in s_contacts)
            {
                if (!contacts.Contains(pair) && alive.Contains(pair.Item1) && alive.Contains(pair.Item2))
                {
                    Send(pair, "OnTriggerExit");
                }
            }
            s_contacts = contacts;
        }

        internal static void Reset()
        {
            s_contacts.Clear();
        }

        private static void Send(Tuple<Collider, Collider> pair, string message)
        {
            foreach (Behaviour script in pair.Item1.GetComponents<MonoBehaviour>())
            {
                script.Call(message, pair.Item2);
            }
            foreach (Behaviour script in pair.Item2.GetComponents<MonoBehaviour>())
            {
                script.Call(message, pair.Item1);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            return false;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return new RaycastHit[0];
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return false;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; set; }
        public Collider collider { get; set; }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public Vector3 velocity { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        // Forces act through the simulation, which does not run here.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
        }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> s_all = new List<Collider>();

        public Collider()
        {
            s_all.Add(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        // The world bounds: the collider's local box through the transform (position, rotation and scale).
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                var world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 e = local.extents;
                    world.Encapsulate(transform.TransformPoint(local.center + new Vector3((corner & 1) == 0 ? -e.x : e.x, (corner & 2) == 0 ? -e.y : e.y, (corner & 4) == 0 ? -e.z : e.z)));
                }
                return world;
            }
        }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.one * radius * 2f);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }
}

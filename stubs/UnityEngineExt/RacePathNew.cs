// Stand-in for UnityEngineExt.RacePathNew (the maker's race path): the track read from a map's PathRoot.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngineExt
{
    // PathRoot holds the path nodes in order (a child named SpawnPoint is the start, not a node); each
    // node's children are the items beside it: PowerUp* are power-ups, GunTurret*/ImplosionTurret* turrets.
    // A node's child named PowerUp (the map's PowerUp part, which EndlessTerrain shows by mode) holds its power-ups.
    public class RacePathNew
    {
        public class ProgressResult
        {
            public bool correctDirection;
            public bool finished;
            public bool newLap;
            public Vector3 projectedDirection;
            public Vector3 projectedPosition;
        }

        public List<Transform> PathNodes = new List<Transform>();
        public List<List<Transform>> ItemsOfPathNodes = new List<List<Transform>>();
        public List<Transform> PowerUps = new List<Transform>();
        public List<Transform> Turrets = new List<Transform>();
        public Transform SpawnPoint;
        public float MaxDistance;
        public Vector3 LapOffset;
        public float Distance;
        public int NextNode;

        protected Transform m_follower;
        readonly int m_laps;
        readonly List<float> m_nodeDistances = new List<float>();
        bool m_loopback;

        public RacePathNew(Transform pathRoot, Transform follower, int laps)
            : this(ReadNodes(pathRoot), follower, laps)
        {
            SpawnPoint = pathRoot.Find("SpawnPoint") ?? (PathNodes.Count > 0 ? PathNodes[0] : pathRoot);
        }

        protected RacePathNew(IEnumerable<Transform> nodes, Transform follower, int laps)
        {
            m_follower = follower;
            m_laps = laps;
            foreach (Transform node in nodes)
            {
                var items = new List<Transform>();
                foreach (Transform child in node)
                foreach (Transform item in child.name == "PowerUp" ? child : (IEnumerable)new[] { child })
                {
                    items.Add(item);
                    if (item.name.StartsWith("PowerUp"))
                        PowerUps.Add(item);
                    else if (item.name.StartsWith("GunTurret") || item.name.StartsWith("ImplosionTurret"))
                        Turrets.Add(item);
                }
                PathNodes.Add(node);
                ItemsOfPathNodes.Add(items);
            }
            Measure();
            NextNode = PathNodes.Count > 1 ? 1 : 0;
        }

        static List<Transform> ReadNodes(Transform pathRoot)
        {
            var nodes = new List<Transform>();
            foreach (Transform child in pathRoot)
            {
                if (child.name != "SpawnPoint")
                    nodes.Add(child);
            }
            return nodes;
        }

        void Measure()
        {
            m_nodeDistances.Clear();
            float d = 0f;
            for (int i = 0; i < PathNodes.Count; i++)
            {
                if (i > 0)
                    d += Vector3.Distance(PathNodes[i - 1].position, PathNodes[i].position);
                m_nodeDistances.Add(d);
            }
            if (m_loopback && PathNodes.Count > 1)
                d += Vector3.Distance(PathNodes[PathNodes.Count - 1].position, PathNodes[0].position);
            MaxDistance = d;
            LapOffset = m_loopback || PathNodes.Count == 0 ? Vector3.zero : PathNodes[PathNodes.Count - 1].position - PathNodes[0].position;
        }

        // A looped path closes from the last node back to the first, and its distance never finishes.
        public void SetLoopback(bool loopback)
        {
            m_loopback = loopback;
            Measure();
        }

        int SegmentCount
        {
            get { return m_loopback ? PathNodes.Count : PathNodes.Count - 1; }
        }

        Vector3 NodePosition(int index)
        {
            return PathNodes[index % PathNodes.Count].position;
        }

        int SegmentAt(float lapDistance)
        {
            int seg = 0;
            while (seg < SegmentCount - 1 && m_nodeDistances[seg + 1] <= lapDistance)
                seg++;
            return seg;
        }

        float LapDistance(float distance)
        {
            if (MaxDistance <= 0f)
                return 0f;
            float d = distance % MaxDistance;
            return d < 0f ? d + MaxDistance : d;
        }

        public Vector3 PositionFromDistance(float distance)
        {
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;
            int node = 0;
            PositionFromDistance(distance, ref position, ref rotation, ref node);
            return position;
        }

        // Distances past the end of an open path continue on the next lap, shifted by LapOffset.
        public void PositionFromDistance(float distance, ref Vector3 position, ref Quaternion rotation, ref int nextNode)
        {
            if (PathNodes.Count < 2 || MaxDistance <= 0f)
            {
                position = PathNodes.Count > 0 ? PathNodes[0].position : Vector3.zero;
                nextNode = 0;
                return;
            }
            float lap = Mathf.Floor(distance / MaxDistance);
            float d = distance - lap * MaxDistance;
            int seg = SegmentAt(d);
            Vector3 a = NodePosition(seg);
            Vector3 b = NodePosition(seg + 1);
            float length = Vector3.Distance(a, b);
            float t = length > 0f ? (d - m_nodeDistances[seg]) / length : 0f;
            position = Vector3.Lerp(a, b, t) + LapOffset * lap;
            if (b != a)
                rotation = Quaternion.LookRotation(b - a);
            nextNode = (seg + 1) % PathNodes.Count;
        }

        public void SetDistance(float distance)
        {
            Distance = distance;
            if (PathNodes.Count > 1)
                NextNode = (SegmentAt(LapDistance(distance)) + 1) % PathNodes.Count;
        }

        // Projects the follower onto the segment it is on (or the next one) and advances Distance.
        public ProgressResult Progress()
        {
            var result = new ProgressResult();
            if (m_follower == null || PathNodes.Count < 2)
                return result;
            int lapIndex = MaxDistance > 0f ? (int)Mathf.Floor(Distance / MaxDistance) : 0;
            int seg = (NextNode - 1 + PathNodes.Count) % PathNodes.Count;
            if (seg >= SegmentCount)
                seg = SegmentCount - 1;
            Vector3 pos = m_follower.position - LapOffset * lapIndex;
            float t = Project(seg, pos);
            if (t > 1f && (seg + 1 < SegmentCount || m_loopback))
            {
                seg = (seg + 1) % SegmentCount;
                if (seg == 0)
                {
                    lapIndex++;
                    pos -= LapOffset;
                    result.newLap = true;
                }
                t = Project(seg, pos);
            }
            Vector3 a = NodePosition(seg);
            Vector3 b = NodePosition(seg + 1);
            Vector3 dir = (b - a).normalized;
            float length = Vector3.Distance(a, b);
            float lapDistance = m_nodeDistances[seg] + Mathf.Clamp01(t) * length;
            if (t > 1f && seg == SegmentCount - 1 && !m_loopback)
                lapDistance = MaxDistance;
            float newDistance = lapIndex * MaxDistance + lapDistance;
            if (result.newLap && lapIndex >= m_laps && !m_loopback)
                newDistance = m_laps * MaxDistance;
            Distance = newDistance;
            NextNode = (seg + 1) % PathNodes.Count;
            result.correctDirection = Vector3.Dot(m_follower.forward, dir) >= 0f;
            result.projectedDirection = dir;
            result.projectedPosition = Vector3.Lerp(a, b, Mathf.Clamp01(t)) + LapOffset * lapIndex;
            result.finished = !m_loopback && Distance >= MaxDistance * m_laps;
            return result;
        }

        float Project(int seg, Vector3 pos)
        {
            Vector3 a = NodePosition(seg);
            Vector3 ab = NodePosition(seg + 1) - a;
            float sq = ab.sqrMagnitude;
            return sq > 0f ? Vector3.Dot(pos - a, ab) / sq : 1f;
        }

        public Transform GetBlockFromDistance(float distance)
        {
            if (PathNodes.Count == 0)
                return null;
            return PathNodes[SegmentAt(LapDistance(distance))];
        }

        // A power-up's block is the path node it stands beside.
        public Transform GetBlockFromPowerUp(Transform powerUp)
        {
            for (int i = 0; i < ItemsOfPathNodes.Count; i++)
            {
                if (ItemsOfPathNodes[i].Contains(powerUp))
                    return PathNodes[i];
            }
            return null;
        }

        public string GetBlockName(Transform block)
        {
            return block != null ? block.name : string.Empty;
        }
    }
}

// Stand-in for UnityEngine's Bounds (Unity engine API), for running the game's code outside Unity.
namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }

        public Vector3 extents { get; set; }

        public Vector3 size
        {
            get => extents * 2f;
            set => extents = value * 0.5f;
        }

        /// <summary>
        /// Read-only here, while Unity's min and max can also be set, which moves the center and
        /// extents.
        /// </summary>
        public Vector3 min => center - extents;

        public Vector3 max => center + extents;

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x
                && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        public bool Intersects(Bounds bounds)
        {
            return min.x <= bounds.max.x && max.x >= bounds.min.x
                && min.y <= bounds.max.y && max.y >= bounds.min.y
                && min.z <= bounds.max.z && max.z >= bounds.min.z;
        }

        public void Encapsulate(Vector3 point)
        {
            Encapsulate(new Bounds(point, Vector3.zero));
        }

        public void Encapsulate(Bounds bounds)
        {
            Vector3 lo = Vector3.Min(min, bounds.min);
            Vector3 hi = Vector3.Max(max, bounds.max);
            extents = (hi - lo) * 0.5f;
            center = lo + extents;
        }
    }
}

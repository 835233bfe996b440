// Stand-in for UnityEngine's Plane (Unity engine API), for running the game's code outside Unity.
using System;

namespace UnityEngine
{
    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Vector3 normal { get; }

        public float distance { get; }

        // enter is the distance along the ray; false when the ray is parallel or the plane lies behind it.
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
            if (Math.Abs(along) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }
}

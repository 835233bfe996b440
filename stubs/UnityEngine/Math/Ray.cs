// Stand-in for UnityEngine's Ray (Unity engine API), for running the game's code outside Unity.
namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }

        public Vector3 direction { get; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }
}

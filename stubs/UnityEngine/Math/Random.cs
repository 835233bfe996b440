// Stand-in for UnityEngine's Random (Unity engine API), for running the game's code outside Unity.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed)
        {
            // Seeding here yields other numbers than Unity does for the same seed, because
            // System.Random is a different generator from the xorshift one Unity uses.
            s_random = new System.Random(seed);
        }

        // Both ends included.
        public static float Range(float min, float max) => min + (max - min) * Next01();

        // max excluded; when min > max the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return s_random.Next(min, max);
            }
            if (min > max)
            {
                return min - s_random.Next(0, min - max);
            }
            return min;
        }

        public static float RandomRange(float min, float max) => Range(min, max);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_random.NextDouble() * Math.PI * 2.0;
                float radius = (float)Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }

        private static float Next01() => (float)(s_random.Next(0, 0x1000001) / (double)0x1000000);
    }
}

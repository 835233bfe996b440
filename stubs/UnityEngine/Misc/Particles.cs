// Stand-in for the Unity engine's ParticleSystem: its settings as data and a playing flag (no particles are simulated), for running the game's code outside Unity.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private MinMaxCurve m_startLifetime = new MinMaxCurve(5f);
        private MinMaxCurve m_gravityModifier = new MinMaxCurve(0f);
        private float m_shapeArc = 360f;
        private float m_shapeAngle = 25f;
        private float m_shapeLength = 5f;

        /// <summary>
        /// Only Play and Stop change this flag in this stub; in Unity a non-looping system also
        /// stops playing by itself once its duration ends and its particles die.
        /// </summary>
        public bool isPlaying { get; private set; }
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;

        public float startLifetime
        {
            get { return m_startLifetime.m_max; }
            set { m_startLifetime = new MinMaxCurve(value); }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        // As in Unity, Play, Stop and Clear act on the child systems too.
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.isPlaying = true;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.isPlaying = false;
            }
        }

        // Removes the live particles; there are none here.
        public void Clear()
        {
        }

        public struct MinMaxCurve
        {
            internal readonly float m_min;
            internal readonly float m_max;

            public MinMaxCurve(float constant)
            {
                m_min = constant;
                m_max = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                m_min = min;
                m_max = max;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // As in Unity, a module is a view of its system: setting through it changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxCurve startLifetime
            {
                get { return m_system.m_startLifetime; }
                set { m_system.m_startLifetime = value; }
            }

            public MinMaxCurve gravityModifier
            {
                get { return m_system.m_gravityModifier; }
                set { m_system.m_gravityModifier = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public float arc
            {
                get { return m_system.m_shapeArc; }
                set { m_system.m_shapeArc = value; }
            }

            public float angle
            {
                get { return m_system.m_shapeAngle; }
                set { m_system.m_shapeAngle = value; }
            }

            public float length
            {
                get { return m_system.m_shapeLength; }
                set { m_system.m_shapeLength = value; }
            }
        }
    }
}

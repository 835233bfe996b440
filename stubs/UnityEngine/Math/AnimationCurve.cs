// Stand-in for UnityEngine's AnimationCurve (Unity engine API), for running the game's code outside Unity.
using System;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // A copy, sorted by time.
        public Keyframe[] keys
        {
            get => (Keyframe[])m_keys.Clone();
            set
            {
                m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        // Straight lines between keys, held flat before the first key and after the last.
        public float Evaluate(float time)
        {
            if (m_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            for (int i = 1; i < m_keys.Length; i++)
            {
                if (time <= m_keys[i].time)
                {
                    Keyframe a = m_keys[i - 1];
                    Keyframe b = m_keys[i];
                    float span = b.time - a.time;
                    float t = span > 0f ? (time - a.time) / span : 1f;
                    return a.value + (b.value - a.value) * t;
                }
            }
            return m_keys[m_keys.Length - 1].value;
        }
    }
}

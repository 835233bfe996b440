// Stand-in for UnityEngineExt.AudioManager (the maker's library): plays a named clip on a kept audio object.
using UnityEngine;

namespace UnityEngineExt
{
    public static class AudioManager
    {
        static GameObject s_root;

        // channel, fadeTime and is2D are the library's mixing options; the stand-in mixes nothing.
        public static AudioSource PlaySoundClip(string clipName, bool loop, float volume, int channel, float fadeTime, bool is2D)
        {
            if (s_root == null)
            {
                s_root = new GameObject("AudioManager");
                Object.DontDestroyOnLoad(s_root);
            }
            AudioSource source = s_root.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>(clipName);
            source.loop = loop;
            source.volume = volume;
            source.spatialBlend = is2D ? 0f : 1f;
            source.Play();
            return source;
        }
    }

    // A lightning bolt effect drawn between point pairs or around a ball; the stand-in keeps its state.
    public class LiveLightning
    {
        public Material material;
        readonly int m_pairCount;
        readonly Color m_color;
        readonly float m_width;
        Transform m_parent;
        Vector3[] m_points = new Vector3[0];
        float m_radius;
        float m_endTime;
        bool m_playing;

        public LiveLightning(int pairCount, int segments, float jitterMin, float jitterMax, Color color, float width, float interval, float fade)
        {
            m_pairCount = pairCount;
            m_color = color;
            m_width = width;
        }

        public void CreatePairs(Transform parent, Vector3[] points)
        {
            m_parent = parent;
            m_points = points;
        }

        public void CreateBall(Transform parent, Vector3 center, float radius)
        {
            m_parent = parent;
            m_points = new[] { center };
            m_radius = radius;
        }

        // A negative duration plays until Stop.
        public void Play(float duration)
        {
            m_playing = true;
            m_endTime = duration < 0f ? float.MaxValue : Time.time + duration;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void Update()
        {
            if (m_playing && Time.time >= m_endTime)
                m_playing = false;
        }
    }
}

using UnityEngine;
using UnityEngineExt;

/// <summary>
/// A fixed set of audio sources on one object: Play takes a free source (or the one playing
/// longest) and returns an id above zero for it, which Stop and IsSoundPlaying take.
/// </summary>
public class AudioSourcePool
{
    readonly AudioSource[] m_sources;
    readonly int[] m_ids;
    readonly float[] m_startTimes;
    int m_nextId;

    public AudioSourcePool(int count, bool spatial, GameObject host)
    {
        m_sources = new AudioSource[count];
        m_ids = new int[count];
        m_startTimes = new float[count];
        for (int i = 0; i < count; i++)
        {
            m_sources[i] = host.AddComponent<AudioSource>();
            m_sources[i].spatialBlend = spatial ? 1f : 0f;
        }
    }

    // An empty path plays nothing and returns -1.
    public int Play(string soundPath, bool loop)
    {
        if (string.IsNullOrEmpty(soundPath))
        {
            return -1;
        }
        int slot = 0;
        for (int i = 0; i < m_sources.Length; i++)
        {
            if (!m_sources[i].isPlaying)
            {
                slot = i;
                break;
            }
            if (m_startTimes[i] < m_startTimes[slot])
            {
                slot = i;
            }
        }
        AudioSource source = m_sources[slot];
        source.Stop();
        source.clip = AssetManager.Load<AudioClip>(soundPath);
        source.loop = loop;
        source.Play();
        m_ids[slot] = ++m_nextId;
        m_startTimes[slot] = Time.time;
        return m_ids[slot];
    }

    int Find(int id)
    {
        for (int i = 0; i < m_ids.Length; i++)
        {
            if (id > 0 && m_ids[i] == id)
                return i;
        }
        return -1;
    }

    // The stand-in engine mixes no audio, so a fade ends at once.
    public void Stop(int id, float fadeTime)
    {
        int slot = Find(id);
        if (slot >= 0)
        {
            m_sources[slot].Stop();
            m_ids[slot] = 0;
        }
    }

    public bool IsSoundPlaying(int id)
    {
        int slot = Find(id);
        return slot >= 0 && m_sources[slot] != null && m_sources[slot].isPlaying;
    }

    public void StopAll()
    {
        for (int i = 0; i < m_sources.Length; i++)
        {
            if (m_sources[i] != null)
                m_sources[i].Stop();
            m_ids[i] = 0;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animates parts of an effect over lifeTime seconds from the moment each Tune* call starts them:
/// a light fades out from its intensity (scaled by the effect's size), a material's tint fades
/// (Multiply) or is set to tintColor and fades (Override), an object shows for the lifetime, and a
/// transform grows from nothing to its scale.
/// </summary>
public class AnimationParameter : MonoBehaviour
{
    public enum ColorBlendMode
    {
        Multiply,
        Override,
    }

    public float lifeTime = 1f;
    public Color tintColor = Color.white;

    class Track
    {
        public float start;
        public float life;
        public Light light;
        public float intensity;
        public Material material;
        public Color color;
        public GameObject activation;
        public Transform scaled;
        public Vector3 scale;
    }

    readonly List<Track> m_tracks = new List<Track>();

    Track Add()
    {
        var track = new Track { start = Time.time, life = lifeTime };
        m_tracks.Add(track);
        return track;
    }

    public void TuneLightIntensityBySize(Light light, bool bySize = true)
    {
        if (light == null)
            return;
        float size = bySize ? transform.lossyScale.x : 1f;
        Add().light = light;
        m_tracks[m_tracks.Count - 1].intensity = light.intensity * size;
    }

    public void TuneMaterialTintColor(Material material, ColorBlendMode mode)
    {
        if (material == null)
            return;
        Track track = Add();
        track.material = material;
        track.color = mode == ColorBlendMode.Override ? tintColor : material.GetColor("_TintColor");
    }

    public void TuneGameObjectActivation(GameObject go)
    {
        go.SetActive(true);
        Add().activation = go;
    }

    public void TuneTransformScale(Transform t)
    {
        Track track = Add();
        track.scaled = t;
        track.scale = t.localScale;
        t.localScale = Vector3.zero;
    }

    void Update()
    {
        for (int i = m_tracks.Count - 1; i >= 0; i--)
        {
            Track track = m_tracks[i];
            float t = track.life > 0f ? Mathf.Clamp01((Time.time - track.start) / track.life) : 1f;
            if (track.light != null)
                track.light.intensity = track.intensity * (1f - t);
            if (track.material != null)
                track.material.SetColor("_TintColor", track.color * (1f - t));
            if (track.scaled != null)
                track.scaled.localScale = track.scale * t;
            if (t >= 1f)
            {
                if (track.activation != null)
                    track.activation.SetActive(false);
                m_tracks.RemoveAt(i);
            }
        }
    }
}

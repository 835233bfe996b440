/*
 * Scrolls the texture of the terrain block's MESH renderer and keeps this object's particle
 * systems playing. StartDynamic finds the material and particle systems, and UpdateDynamic uses
 * both on each frame once BaseDynamic marks the object ready.
 */
using UnityEngine;

public class Avatar2Dynamic2 : BaseDynamic
{
    Material m_HoloMaterial;
    ParticleSystem[] m_ParticleSystems;

    // Start is called before the first frame update
    protected override void StartDynamic()
    {
        Transform skinnedMeshTransform = TerrainBlock.Find("MESH");

        if (skinnedMeshTransform)
        {
            // Reading .material gives this renderer its own material instance, so the scrolling
            // affects only this renderer.
            m_HoloMaterial = skinnedMeshTransform.GetComponent<MeshRenderer>().material;
        }

        if(m_HoloMaterial == null)
        {
            Debug.LogError("Hologram mat not fund");
        }

        m_ParticleSystems = transform.Find("Particle System").GetComponentsInChildren<ParticleSystem>();
    }

    protected override void UpdateDynamic()
    {
        // The offset follows the clock: at Time.time 4 the vertical offset is -2, so the texture
        // scrolls half a unit per second.
        m_HoloMaterial.mainTextureOffset = new Vector2(0.0f, -Time.time / 2.0f);

        foreach (ParticleSystem ps in m_ParticleSystems)
        {
            // Restarting stopped systems keeps non-looping effects running.
            if (ps.isPlaying == false)
            {
                ps.Play();
            }
        }
    }
}

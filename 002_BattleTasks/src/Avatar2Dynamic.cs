/*
 * Attaches this object's Avatar1 child to the main camera so it moves with the view, collecting
 * the child's particle systems first; the per-frame update does nothing.
 */
using UnityEngine;

public class Avatar2Dynamic : BaseDynamic
{
    ParticleSystem[] m_ParticleSystems;

    // Start is called before the first frame update
    protected override void StartDynamic()
    {
        Transform skinnedMeshTransform = transform.Find("Avatar1");

        if (skinnedMeshTransform == null)
        {
            Debug.LogError("Avatar1 not fund");
            return;
        }

        // If the camera already holds an Avatar1, setup stops here, so a second copy is never
        // attached.
        Transform existingTransform = Camera.main.transform.Find("Avatar1");

        if (existingTransform)
        {
            return;
        }

        m_ParticleSystems = skinnedMeshTransform.GetComponentsInChildren<ParticleSystem>();

        // Passing false keeps the avatar's local position, rotation and scale, so it sits relative
        // to the camera instead of keeping its world pose.
        skinnedMeshTransform.transform.SetParent(Camera.main.transform, false);
    }

    protected override void UpdateDynamic()
    {
    }
}

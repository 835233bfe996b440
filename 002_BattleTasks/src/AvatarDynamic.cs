/*
 * Moves this object's Avatar1 child onto the main camera, keeping its local pose, unless the
 * camera already carries one; the frame update does nothing.
 */
using UnityEngine;

public class AvatarDynamic : BaseDynamic
{
    ParticleSystem[] m_ParticleSystems;

    // Start is called before the first frame update
    protected override void StartDynamic()
    {
        Transform SkinnedMesh = transform.Find("Avatar1");

        // Without an Avatar1 child, setup stops before the camera is checked or changed.
        if (SkinnedMesh == null)
        {
            Debug.LogError("Looks like you're not holding in your hand the right prefab");
            return;
        }

        // This lookup stops a duplicate avatar when another instance has already attached its own.
        Transform existing = Camera.main.transform.Find("Avatar1");

        if (existing)
        {
            return;
        }

        m_ParticleSystems = SkinnedMesh.GetComponentsInChildren<ParticleSystem>();

        SkinnedMesh.transform.SetParent(Camera.main.transform, false);
    }

    // Update is called once per frame
    protected override void UpdateDynamic()
    {
    }
}

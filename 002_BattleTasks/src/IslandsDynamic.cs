/*
 * Turns the terrain block's mesh to face a point that wanders over a rectangle sized by the Bounds
 * child, and aims a fire hazard from it. Each frame the point steps toward a random target and the
 * mesh turns toward it. A ray along the hazard then places its head on the bounds plane, stretches
 * its line, moves its fire point above the player and reports vehicles it hits through onMapEvent.
 */
using System;
using UnityEngine;

public class IslandsDynamic : BaseDynamic
{
    Transform m_Root;
    Transform m_Hazard;
    Transform m_Head;
    Transform m_FirePoint;

    Vector3 m_RootOrigin;
    Vector3 m_Bounds;

    Plane m_RootPlane;
    Vector3 m_Previous;
    Vector3 m_Target;

    LineRenderer m_LineRenderer;
   
    // Start is called before the first frame update
    protected override void StartDynamic()
    {
        m_Root = TerrainBlock.Find("mesh");

        m_Hazard = transform.Find("FirePlane/Hazard");
        m_Head = m_Hazard.Find("Head");
        m_FirePoint = m_Hazard.Find("Head/FirePoint");

        Transform boundsTransform = transform.Find("Bounds");

        m_RootOrigin = boundsTransform.position;
        // lossyScale gives the world size of Bounds; x and z set the rectangle's width and depth.
        m_Bounds = boundsTransform.lossyScale;

        m_RootPlane = new Plane(Vector3.up, m_RootOrigin);
        m_Previous = m_Target = m_RootOrigin;

        // Parenting to the mesh makes the hazard turn with it, and identity rotation lines up its
        // forward with the mesh's.
        m_Hazard.parent = m_Root;
        m_Hazard.localRotation = Quaternion.identity;
        m_LineRenderer = m_Hazard.GetComponent<LineRenderer>();
    }

    protected override void UpdateDynamic()
    {
        // A new target is picked only after the point reaches the old one; MoveTowards returns the
        // target exactly when it is within one step.
        if (m_Previous == m_Target)
        {
            // Example: a scale of 20 by 10 picks x in [-10, 10] and z in [-5, 5] around the
            // origin, at the origin's height.
            m_Target = m_RootOrigin + new Vector3(UnityEngine.Random.Range(-m_Bounds.x / 2.0f, m_Bounds.x / 2.0f), 0.0f, UnityEngine.Random.Range(-m_Bounds.z / 2.0f, m_Bounds.z / 2.0f));
        }

        // The point moves 30 units per second of smoothed frame time.
        m_Previous = Vector3.MoveTowards(m_Previous, m_Target, Time.smoothDeltaTime * 30.0f);

        m_Root.LookAt(m_Previous);

        Ray ray = new Ray(m_Hazard.position, m_Hazard.forward);

        // With no hit on the plane, the head and line keep last frame's placement.
        if (m_RootPlane.Raycast(ray, out float distance))
        {
            m_Head.position = ray.GetPoint(distance);
            m_Head.LookAt(m_Head.position + Vector3.up * 10.0f);

            // The line's end point, in the hazard's local space, lies 15 units past where the ray
            // meets the plane.
            m_LineRenderer.SetPosition(1, new Vector3(0.0f, 0.0f, distance + 15.0f));
        }

        if (Player)
        {
            Plane playerPlane = new Plane(Vector3.up, Player.transform.position + Vector3.up * 5.0f);

            if (playerPlane.Raycast(ray, out distance))
            {
                m_FirePoint.position = ray.GetPoint(distance);
            }
        }

        // A vehicle within 300 units is reported on every frame the ray keeps hitting it.
        if (Physics.Raycast(m_Hazard.position, m_Hazard.forward, out RaycastHit hit, 300, VehicleLayerMask))
        {
            BaseDynamic.onMapEvent.Invoke(hit.collider.gameObject, MapEventType.Hit);
        }
    }
}

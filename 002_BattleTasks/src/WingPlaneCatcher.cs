/*
 * Forwards power-up trigger contacts to the owner aircraft, but only while this plane holds one
 * skill ID and its skill is enabled.
 */
using UnityEngine;

public class WingPlaneCatcher : WingPlane
{
    public WingPlaneCatcher()
    {

    }
    void Start()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (m_skill != null && m_skill.ID == "10000024")
        {
            if (m_skillenable && other.gameObject.layer == GameLayers.PowerUpLayer)
            {
                m_owner.OnTriggerEnter(other);
            }
        }
    }
}

/*
 * Fires the owner's skill for one skill ID when active and enabled, then marks the plane as using
 * its skill.
 */
using UnityEngine;

public class WingPlaneDecoy : WingPlane
{
    public WingPlaneDecoy()
    {
    }

    void Start()
    {
    }

    public override void UseSkill(Entity target)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (!m_skillenable)
            return;

        if (m_skill.ID == "10000027")
        {
            m_owner.OnSkill(m_skill.ID, target, this);
            m_usingSkill = true;
        }
    }
}

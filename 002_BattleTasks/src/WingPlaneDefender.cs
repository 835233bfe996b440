/*
 * A defender wing plane creates a child object under a weapon mount at a marker's position and
 * returns it as its weapon point, so skills fired through it start there. Each frame it turns that
 * mount: for the local player it follows the camera when looking backward and otherwise eases
 * toward the owner's heading, and for a net player it eases toward a rotation given to Rotate.
 */
using UnityEngine;
using System.Collections;
using Protocols;
using System.Collections.Generic;

public class WingPlaneDefender : WingPlane
{
    private float m_collTimer;
    private GameObject m_skillCollider;
    private Transform m_playerCamera;
    private Quaternion m_rotate;
    private bool m_usebackCamera;

    public WingPlaneDefender()
    {

    }

    void Start()
    {
        Vector3 position = this.transform.Find("shijiao").position;
        m_playerCamera = transform.Find("Me_Aircraft_010/Wings/weapons_005");
        m_skillCollider = new GameObject("Camera");
        // The new object is parented to the mount so it turns with it, then moved to the marker's
        // world position; GetWeaponPoint and UseSkillNet need Start to have run first.
        m_skillCollider.transform.SetParent(m_playerCamera);
        m_skillCollider.transform.position = position;
    }

    public override void UseSkill(Entity target)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (!m_skillenable)
            return;
  
    }

    protected override void Update()
    {
        base.Update();

        if (Owner.IsSelfPlayer())
        {
            if (CameraControl.Instance && CameraControl.Instance.Backward)
            {
                m_playerCamera.forward = CameraControl.Instance.transform.forward;
            }
            else
            {
                // The factor smoothDeltaTime times 3 closes about that fraction of the gap each
                // frame, for example roughly 5% at 60 fps.
                m_playerCamera.forward = Vector3.Lerp(m_playerCamera.forward, Owner.transform.forward, Time.smoothDeltaTime * 3f);
            }
        }
        else if (Owner.IsNetPlayer())
        {
            if (m_usebackCamera)
            {
                //变换武器挂点到相机后方
                m_playerCamera.rotation = Quaternion.Lerp(m_playerCamera.rotation, m_rotate, Time.smoothDeltaTime * 3f);
            }
            else
            {
                m_playerCamera.forward = Vector3.Lerp(m_playerCamera.forward, Owner.transform.forward, Time.smoothDeltaTime * 3f);
            }
        }
    }

    public void Rotate(Quaternion rotate, bool usebackCamera)
    {
        m_rotate = rotate;
        m_usebackCamera = usebackCamera;
    }

    private IEnumerator CR_DelaySkill(Entity target)
    {
        yield return new WaitForSeconds(Random.Range(0, 0.49f));

        m_owner.OnSkill(m_skill.ID, target, this);
    }

    public override Transform GetWeaponPoint(SkillConfig skillConfig, bool use = false)
    {
        return m_skillCollider.transform;

    }

    public override void UseSkillNet(string skillID, int skillindex, Entity target, Vector3 postion, Quaternion rotation)
    {
        List<Entity> args = new List<Entity>();
        args.Add(target);
        m_owner.sfxManager.PlayRemoteSkill(skillID, skillindex, args, GetWeaponPoint(m_skill).position, rotation, this);
    }
}

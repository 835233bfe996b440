/*
 * Loads the skill's prefab once, attaches an instance at the weapon point, and turns it every
 * frame to face the shot camera.
 */
using UnityEngine;

public class WingPlaneRadar : WingPlane
{
    GameObject mShowGuangquan;

    public WingPlaneRadar()
    {

    }

    void Start()
    {
        GameObject mainEffect = UnityEngineExt.AssetManager.Load<GameObject>(m_skill.Prefab);

        if (mainEffect)
        {
            mShowGuangquan = Object.Instantiate<GameObject>(mainEffect);
            // Passing false keeps local values, so the instance sits exactly on the weapon point.
            mShowGuangquan.transform.SetParent(GetWeaponPoint(m_skill), false);
            mShowGuangquan.transform.localPosition = Vector3.zero;
            mShowGuangquan.transform.LookAt(CameraControl.GetShotCamera().transform);
        }
    }

    protected override void Update()
    {
        base.Update();
        mShowGuangquan.transform.LookAt(CameraControl.GetShotCamera().transform);
    }
}

/*
 * Holds one target's entity, lock state and lock time, plus the icons and effect shown for it.
 */
using DG.Tweening;
using UnityEngine;

public class TargetData
{
    public Entity target;
    public NPCTargetState state;
    public float lockTime;
    public GameObject markIcon;
    public GameObject lockIcon;
    public GameObject AimDiffuseIcon;
    public FXBase fxBase;

    public void DestroyMarkIcon()
    {
        if (markIcon)
        {
            // Killing DOTween tweens first stops them from animating a destroyed transform;
            // nulling the field makes a repeat call do nothing.
            markIcon.transform.DOKill();
            GameObject.Destroy(markIcon);
            markIcon = null;
        }
    }

    public void DestroyLockIcon()
    {
        if (lockIcon)
        {
            lockIcon.transform.DOKill();
            GameObject.Destroy(lockIcon);
            lockIcon = null;
        }
    }
}

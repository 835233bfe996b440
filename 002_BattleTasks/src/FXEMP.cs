/*
 * Drives an expanding EMP ring centred on its owner. Start sets the maximum radius from the skill
 * config, sets lifetime and tint on both the root and its "Visual" child, and creates the hit set.
 * Each NormalUpdate then grows the scale, moves the effect to the owner, and applies the skill
 * once to each attackable non-WingPlane entity the ring has newly reached. NormalUpdate relies on
 * Start having created the hit set.
 */
using Protocols;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FXEMP : FXBase
{
    float MaxRadius;

    float CurRadius;

    bool bIsSelfEMP;

    /// <summary>
    /// Entities already hit by this effect; kept for the effect's whole life so no entity is hit
    /// twice.
    /// </summary>
    HashSet<Entity> AttackedList;

    Transform VisualTf;

    // Start is called before the first frame update
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Start()
    {
        VisualTf = base.transform.Find("Visual");

        // Scale acts as the ring's diameter, so doubling gives a hit radius equal to DamageRadius
        // at full size; in CallIn mode a Keeper owner uses a fixed 600 instead.
        MaxRadius = skillConfig.DamageRadius * 2;
        if (GameInfo.subMode == GameSubMode.CallIn && owner is Keeper)
        {
            MaxRadius = 600;
        }

        AnimationParameter ap = base.transform.GetComponent<AnimationParameter>();
        ap.lifeTime = Duration;
        ap.TuneMaterialTintColor(base.gameObject.GetComponent<MeshRenderer>().material, AnimationParameter.ColorBlendMode.Multiply);

        AnimationParameter visualAp = VisualTf.GetComponent<AnimationParameter>();
        visualAp.lifeTime = Duration;
        visualAp.TuneMaterialTintColor(VisualTf.gameObject.GetComponent<MeshRenderer>().material, AnimationParameter.ColorBlendMode.Multiply);

        bIsSelfEMP = owner.GetComponent<Unit>().GetPlayerType() == PlaneType.self;

        // Only effects whose owner is not the self player are turned to face the shot camera.
        if (!bIsSelfEMP)
        {
            base.transform.LookAt(CameraControl.GetShotCamera().transform);
        }

        AttackedList = new HashSet<Entity>();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void NormalUpdate(float progress, float relativeProgress)
    {
        // The lerp starts from the current value rather than zero, so growth eases toward
        // MaxRadius and reaches it when relativeProgress is 1.
        CurRadius = Mathf.Lerp(CurRadius, MaxRadius, relativeProgress);
        base.transform.localScale = Vector3.one * CurRadius;
        base.transform.position = owner.transform.position;

        List<Entity> NewAttackedList = new List<Entity>();
        foreach (Entity item in Entity.AllEntities)
        {
            if (item is WingPlane)
            {
                continue;
            }

            Vector3 dis = (item.transform.position - base.transform.position);
            float temp = dis.sqrMagnitude;
            // The hit test uses half the scale: with DamageRadius 50, MaxRadius is 100 and
            // entities closer than 50 units are reached.
            if (!(temp < CurRadius * CurRadius / 4f))
            {
                continue;
            }

            if (AttackedList.Contains(item))
            {
                continue;
            }

            if (!item.IsAttackableBy(owner, true, false))
            {
                continue;
            }

            AttackedList.Add(item);
            NewAttackedList.Add(item);
        }

        // Apply runs only after the scan over AllEntities has finished, once for each newly
        // reached entity.
        foreach (Entity item in NewAttackedList)
        {
            Apply(item);
            Aircraft aircraft = item.GetComponent<Aircraft>();
            if (aircraft)
            {
                aircraft.StartLightning(3);
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void CleanUp()
    {
    }
}

/*
 * Each frame, once the base update has run and the turret still has health, this turret yaws its
 * rotating part toward the player's aircraft and fires a missile skill at it on a randomized
 * cooldown. The aircraft must be in front of the turret, within 700 units and attackable. Blocked
 * line of sight delays the next attempt briefly instead of firing. Start must run before Update,
 * because Update relies on the transforms and up axis that Start caches.
 */
using UnityEngine;

public class  MissleTurret : Turret
{
    private float nextToFire;
    private Transform barrelTransform;
    private Transform shellsTransform;
    private Vector3 upAxis;
    public void Start()
    {
        shellsTransform = transform.GetChild(0).GetChild(0);
        // The up axis is cached once, so the yaw plane stays fixed even as the rotating part
        // turns.
        upAxis = shellsTransform.up;
        barrelTransform = transform.Find(Configs.INSTANCE.GetColonyMissile().FinalAnimatorComponent);
    }

    protected override void Update()
    {
        base.Update();

        if (!IsValid())
            return;

        if(!Aircraft.Self)
            return;

        Vector3 fromTurret  = Aircraft.Self.transform.position - transform.position;

        float distance = fromTurret.magnitude;
        fromTurret /= distance;

        // With fromTurret normalized, a dot product below 0.5 means the target is more than 60
        // degrees off the turret's forward.
        if(Vector3.Dot(transform.forward, fromTurret) < 0.5f)
            return;

        if (distance > 700f)
            return;

        if(!Aircraft.Self.IsAttackableBy(this, false, false))
            return;

        // rotate
        Vector3 horizontalDirection = Vector3.ProjectOnPlane(fromTurret, upAxis);
        Quaternion targetRotation = Quaternion.LookRotation(horizontalDirection); 
        // The blend factor is deltaTime * 10: at 60 fps it is about 0.17 of the remaining angle
        // per frame, and above 0.1 s per frame it passes 1 and overshoots.
        shellsTransform.rotation = Quaternion.SlerpUnclamped(shellsTransform.rotation, targetRotation, Time.deltaTime * 10.0f);

        if (Time.time < nextToFire)
            return;

        // A blocked shot retries after 0.5 to 1 s rather than waiting the full 5 to 6 s reload.
        if (Physics.Linecast(transform.position, Aircraft.Self.transform.position, GameLayers.SolidMask))
        {
            nextToFire = Time.time + Random.Range(0.5f, 1.0f);
            return;
        }

        // shoot
        nextToFire = Time.time + Random.Range(5.0f, 6.0f);
        Shoot(GlobalVar.HandDeckRepair, Aircraft.Self);

        foreach (ParticleSystem ps in barrelTransform.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Play();
        }

        AnimationParameter animParam = barrelTransform.GetComponent<AnimationParameter>();
        animParam.TuneLightIntensityBySize(barrelTransform.GetComponent<Light>());
    }
}

/*
 * Flies a homing missile and plays its trail and impact effects. Start reads speed and radii from
 * skillConfig and caches the child nodes. NormalUpdate turns the missile toward an aim point or
 * the target at a capped rate and eases its speed. It also adds random wobble, decides a hit once
 * the target falls behind, and stops at solid geometry. EndAnimUpdate switches once from flight
 * particles to hit particles and fades the trail. CleanUp destroys the trail material instance.
 */
using Protocols;
using System;
using UnityEngine;

/// <summary>
/// 导弹的效果脚本
/// </summary>
public class FXMissle : FXBase
{
    private float speed;
    /// <summary>
    /// Squared, so it can be compared with sqrMagnitude without a square root.
    /// </summary>
    private float SqMaxDamageRadius;
    private float attackRange;
    private Transform trailPos;
    private Transform fireNode;
    private Transform hitNode;
    private TrailRenderer trail;
    private Color trialStartColor;
    private Light hitLight;
    private ParticleSystem rainDust;
    /// <summary>
    /// A point 70% of the way from the launch position to the target, steered at until isFireFx is
    /// set.
    /// </summary>
    private Vector3 planeAimingAt;
    /// <summary>
    /// When set, the missile steers straight at the target. Once set it is never cleared.
    /// </summary>
    private bool isFireFx;
    /// <summary>
    /// Guards the one-time switch from flight to impact effects.
    /// </summary>
    private bool isSmokeFx;

    /// <summary>
    /// Despite its name, this is the next time a random jitter is added to the path.
    /// </summary>
    private float collisionDetectTime = 0;
    bool bHaveStartCruise = false;

    void Start()
    {
        speed = skillConfig.MoveSpeed;

        if (GameInfo.StrafeMode && owner.IsSelfPlayer())
        {
            speed *= 1.5f;
        }
        else if (GameInfo.subMode == GameSubMode.Tournament && owner is Keeper)
        {
            // Scales speed to about two thirds.
            speed *= 0.6666667f;
        }

        SqMaxDamageRadius = skillConfig.DamageRadius;
        SqMaxDamageRadius *= SqMaxDamageRadius;
        attackRange = skillConfig.AttackRange;

        trailPos = transform.GetChild(0);
        fireNode = transform.Find("trails");
        hitNode = transform.Find("Hitpos");
        trail = transform.Find("trailPos").GetComponent<TrailRenderer>();
        trialStartColor = trail.material.GetColor("_TintColor");
        hitLight = gameObject.GetComponentInChildren<Light>();
        rainDust = hitNode.Find("rainDust").GetComponent<ParticleSystem>();

        if (target)
        {
            // If the missile faces away from the target's heading (a head-on shot), it homes
            // directly from the start.
            if (Vector3.Dot(transform.forward, target.transform.forward) < 0)
            {
                isFireFx = true;
            }
            planeAimingAt = Vector3.Lerp(transform.position, target.transform.position, 0.7f);
        }
        bHaveStartCruise = false;
    }

    protected override void NormalUpdate(float progress, float relativeProgress)
    {
        if (!bHaveStartCruise)
        {
            bHaveStartCruise = true;
        }
        else
        {
            trail.time = 2;//尾迹烟雾消失
        }

        //滚动尾迹贴图
        trail.material.mainTextureOffset += new Vector2(-1, 0) * Time.smoothDeltaTime;

        var originForward = transform.forward;

        if (IsTargetActive())
        {
            var direction = target.transform.position - transform.position;
            var distance = direction.magnitude;
            // The factor drops below 1 inside a sixth of attackRange. For example, with
            // attackRange 600 and distance 50 it is 0.5, so the speed is halfway between minSpeed
            // and speed.
            var projectionFactor = Mathf.Clamp01(distance / attackRange * 6);

            if (!isFireFx)
            {
                direction = planeAimingAt - transform.position;
            }
            direction.Normalize();

            // The direction is brought into local space, and the asin of its y and x gives the
            // pitch and yaw needed.
            var rotatation = Quaternion.Inverse(transform.rotation) * direction;
            var eulerAngle = Vector3.zero;
            eulerAngle.x = -Mathf.Asin(rotatation.y) * 180 / Mathf.PI;
            eulerAngle.y = Mathf.Asin(rotatation.x) * 180 / Mathf.PI;
            // Turning is capped at 90 degrees per second per axis, which is about 1.5 degrees per
            // frame at 60 fps.
            var cruiseAngle = 90 * Time.smoothDeltaTime;
            eulerAngle.x = Mathf.Clamp(eulerAngle.x, -cruiseAngle, cruiseAngle);
            eulerAngle.y = Mathf.Clamp(eulerAngle.y, -cruiseAngle, cruiseAngle);

            // A negative local z means the target is behind the missile, so it switches to direct
            // pursuit.
            if (rotatation.z < 0)
            {
                isFireFx = true;
            }

            transform.rotation *= (Quaternion.Euler(eulerAngle));

            var minSpeed = speed;
            var aircraft = target as Aircraft;
            if (aircraft)
            {
                // Against an aircraft, the missile keeps at least 1.2 times the target's speed so
                // it still closes in when slowing. If the two are heading in opposite directions,
                // the minimum is 0.
                minSpeed = aircraft.Speed * 1.2f;
                if (Vector3.Dot(transform.forward, target.transform.forward) < 0)
                {
                    minSpeed = 0;
                }
            }
            var targetSpeed = Mathf.Lerp(minSpeed, speed, projectionFactor);
            // Exponential smoothing toward targetSpeed at a rate of 5 per second.
            m_speed = Mathf.Lerp(m_speed, targetSpeed, Time.smoothDeltaTime * 5);
        }
        else if (m_speed < speed)
        {
            m_speed = Mathf.Lerp(m_speed, speed, Time.smoothDeltaTime * 5);
        }

        // Moving along the half-way direction between the old and new facing smooths the path on
        // turns.
        var originCruise = Vector3.Slerp(originForward, transform.forward, 0.5f);
        var nextPosition = transform.position + originCruise * m_speed * Time.smoothDeltaTime;

        if (Time.time > collisionDetectTime)
        {
            // Every 0.1 to 0.3 seconds, a random offset of up to 0.3 units is added on the
            // missile's local x and y axes.
            var offset = transform.rotation * new Vector3(UnityEngine.Random.Range(-10 * 0.03f, 10 * 0.03f), UnityEngine.Random.Range(-10 * 0.03f, 10 * 0.03f), 0);
            nextPosition += offset;
            collisionDetectTime = Time.time + UnityEngine.Random.Range(0.1f, 0.3f);
        }

        if (IsTargetActive() && !IsEscaped())
        {
            var toTarget = target.transform.position - nextPosition;
            // The target is behind the next position along the direction of travel, so the missile
            // has passed it. The perpendicular miss distance then decides the hit: with
            // DamageRadius 5, a lateral offset of (3, 4) gives 25, which is not below 25, so it
            // misses.
            if (Vector3.Dot(toTarget, originCruise) < 0)
            {
                var cruise = Vector3.ProjectOnPlane(toTarget, originCruise);
                var sqMag = cruise.sqrMagnitude;
                Apply(target, sqMag < SqMaxDamageRadius, (EResultMask.CRIT | EResultMask.ORIGIN_ELEMENT_ORANGE | EResultMask.ORIGIN_ELEMENT_SPADE | EResultMask.ORIGIN_ELEMENT_CLUB | EResultMask.ORIGIN_ELEMENT_DIAMOND | EResultMask.ELEMENT_POWERUP));
            }
        }

        // In this mode, no world collision is checked while a live target is tracked.
        if (GameInfo.subMode == GameSubMode.PvpWar_Battle && IsTargetActive() && !IsEscaped())
        {
            transform.position = nextPosition;
            return;
        }

        RaycastHit hitInfo;
        bool hited = Physics.Linecast(transform.position, nextPosition, out hitInfo, GameLayers.SolidMask);

        if (hited)
        {
            MapMaterialConfig mtrl = MapMaterialManager.GetPhysicMaterial(hitInfo.collider, hitInfo.triangleIndex);
            Singleton<EffectManager>.Instance.FragmentFallAt(ref hitInfo, transform.forward, mtrl, FragmentSize.Big);

            // Fragments spawn on any solid hit, but only materials with Trigger 0 stop the missile
            // at the hit point.
            if (mtrl.Trigger == 0)
            {
                nextPosition = hitInfo.point;
                Cancle();
            }
        }

        transform.position = nextPosition;
    }

    protected override void EndAnimUpdate(float progress, float relativeProgress)
    {
        ParticleSystem[] particleSystems;

        if (!isSmokeFx)
        {
            isSmokeFx = true;

            trailPos.GetComponent<MeshRenderer>().enabled = false;
            particleSystems = fireNode.GetComponentsInChildren<ParticleSystem>();
            foreach (var p in particleSystems)
            {
                p.Stop();
            }

            particleSystems = hitNode.GetComponentsInChildren<ParticleSystem>();
            foreach (var p in particleSystems)
            {
                p.Play();
            }

            var animParam = hitNode.GetComponent<AnimationParameter>();
            animParam.TuneLightIntensityBySize(hitLight, false);

            // For net-player owners, a line cast from 10 units behind to 100 units ahead finds a
            // surface to spawn impact fragments on.
            if (owner.IsNetPlayer())
            {
                RaycastHit hitInfo;
                if (Physics.Linecast(transform.position - transform.forward * 10, transform.position + transform.forward * 100, out hitInfo, GameLayers.SolidMask))
                {
                    MapMaterialConfig mtrl = MapMaterialManager.GetPhysicMaterial(hitInfo.collider, hitInfo.triangleIndex);
                    Singleton<EffectManager>.Instance.FragmentFallAt(ref hitInfo, transform.forward, mtrl, FragmentSize.Big);
                }
            }
        }

        //滚动尾迹贴图
        trail.material.mainTextureOffset += new Vector2(-1, 0) * Time.smoothDeltaTime;

        //烟雾特效由尾部渐变消失
        trail.material.SetColor("_TintColor", Color.Lerp(trialStartColor, Color.clear, progress * 4));
    }

    protected override void CleanUp()
    {
        // Reading trail.material gives the renderer its own material instance, which is not freed
        // with the object.
        GameMain.Destroy(trail.material);
    }
}

/*
 * Drives a homing projectile effect that steers toward its target, flies into it, and then stays
 * attached to it. Start caches child parts, colours and radii from the skill config.
 * BeginAnimUpdate turns and moves it each frame and decides hit, miss or blocked by terrain.
 * NormalUpdate and EndAnimUpdate then pin it to the target and shrink it. QuitSkill and QuitEffect
 * switch the visuals from flight to impact, with trails fading out through a DOTween tween.
 */
using UnityEngine;
using DG.Tweening;
using Protocols;

public class FXFetter : FXBase
{
    private float m_moveSpeed;
    private float m_attackRadiusSqr;
    private float m_attackRadius;
    private float m_size = 6;
    private Color m_emitionColor;
    private Transform m_frontPart;
    private Light m_light;
    private float m_initLightIntensity;
    private Transform m_wings;
    private TrailRenderer[]  m_trailRenderer;
    private Color m_initTrailColor;
    private bool m_enlarging;
    private ParticleSystem[] m_particles;
    private bool m_hasCopy;
    private Quaternion m_particleParentRotation;
    private bool m_escaped;
    private Vector3 m_targetPosOffset;
    private bool m_initDone;

    void Start ()
    {
        m_moveSpeed = skillConfig.MoveSpeed;

        // Stored squared so the hit test can compare it against sqrMagnitude without a square
        // root.
        m_attackRadiusSqr = skillConfig.DamageRadius;
        m_attackRadiusSqr *= m_attackRadiusSqr;

        m_attackRadius = skillConfig.AttackRange;

        m_frontPart = transform.GetChild( 0 );
        m_light = transform.GetComponentInChildren<Light>();
        m_initLightIntensity = m_light.intensity;

        MeshRenderer renderer = transform.Find( "GameObject/constellation_flash_mesh" ).GetComponent<MeshRenderer>();
        m_emitionColor = renderer.material.GetColor( "_TintColor" );
        renderer.enabled = false;

        m_wings = transform.Find( "wing" );
        m_trailRenderer = m_wings.GetComponentsInChildren<TrailRenderer>();
        m_initTrailColor = m_trailRenderer[0].material.GetColor( "_TintColor" );
        m_particles = transform.Find( "partical" ).GetComponentsInChildren<ParticleSystem>();

        if( target )
        {
            // Initial aim point 70% of the way to the target; steering uses it until the effect
            // first has it behind itself.
            m_targetPosOffset = Vector3.Lerp( transform.position, target.transform.position, 0.7f );
        }

        m_escaped = false;
    }

    protected override void BeginAnimUpdate( float progress, float relativeProgress )
    {
        if( m_escaped )
        {
            foreach( TrailRenderer tr in m_trailRenderer )
            {
                tr.time = 1f;
            }
        }
        else
        {
            m_escaped = true;
        }

        Vector3 forward = base.transform.forward;
        if( IsTargetActive() )
        {
            Vector3 targetFlat = target.transform.position - transform.position;
            float sqrMag = targetFlat.magnitude;
            // Closeness factor from distance: with AttackRange 60 and distance 5, 5/60*6 = 0.5; at
            // 10 or more it clamps to 1.
            float coe = Mathf.Clamp01( sqrMag / m_attackRadius * 6 );
            if( !m_initDone )
            {
                // Before the first pass, steer at the fixed offset point rather than the live
                // target, giving a curved approach.
                targetFlat = m_targetPosOffset - transform.position;
            }
            targetFlat.Normalize();

            Vector3 vec = Quaternion.Inverse( base.transform.rotation ) * targetFlat;

            Vector3 ro = Vector3.zero;
            // Arcsine of the local-space direction gives pitch (from y) and yaw (from x) in
            // degrees toward the aim point.
            ro.x = -Mathf.Asin( vec.y ) * 180 / Mathf.PI;
            ro.y = Mathf.Asin( vec.x ) * 180 / Mathf.PI;
            // Caps turning at 60 degrees per second on each axis.
            var rotateDelta = 60f * Time.smoothDeltaTime;
            ro.x = Mathf.Clamp( ro.x, -rotateDelta, rotateDelta );
            ro.y = Mathf.Clamp( ro.y, -rotateDelta, rotateDelta );
            // A negative local z means the aim point is behind, so later frames steer at the real
            // target.
            if( vec.z < 0 )
            {
                m_initDone = true;
            }
            base.transform.rotation *= Quaternion.Euler( ro );

            float targetSpeed = m_moveSpeed;
            var aircraft = target as Aircraft;
            if( aircraft )
            {
                targetSpeed = aircraft.Speed * 1.5f;
            }
            // Blends by closeness: coe 0 gives 1.5 times the aircraft's speed, coe 1 gives the
            // configured speed.
            float moveSpeed = Mathf.Lerp( targetSpeed, m_moveSpeed, coe );
            m_speed = Mathf.Lerp( m_speed, moveSpeed, Time.smoothDeltaTime );
        }
        else if( m_speed < m_moveSpeed )
        {
            m_speed = Mathf.Lerp( m_speed, m_moveSpeed, Time.smoothDeltaTime * 5 );
        }

        m_wings.localRotation = Quaternion.Euler( 0, 0, ElapsedTime * 360 * 3 );

        // Moves along the average of the old and new heading, which smooths the path.
        Vector3 dir = Vector3.Slerp( forward, base.transform.forward, 0.5f );
        Vector3 len = transform.position + dir * m_speed * Time.smoothDeltaTime;

        if( IsTargetActive() && !IsEscaped() )
        {
            Vector3 targetVerFlat = target.transform.position - len;
            // A negative dot product means the target lies behind the next position, so the effect
            // has passed it this frame.
            if( Vector3.Dot( targetVerFlat, dir ) < 0 )
            {
                // Lateral miss distance, measured perpendicular to the flight direction, decides
                // whether the pass counts as a hit.
                var aircraftFlat = Vector3.ProjectOnPlane( targetVerFlat, dir );
                bool inRange = aircraftFlat.sqrMagnitude < m_attackRadiusSqr;
                Apply( target, inRange, EResultMask.All );
                BegainAnimBreak();
                if( inRange )
                {
                    m_enlarging = true;
                    var aircraft = target as Aircraft;
                    if( aircraft )
                    {
                        aircraft.AddHighLight( FlashColor, Duration );
                    }
                    QuitSkill();
                }
                else
                {
                    Cancle();
                }
            }
        }

        RaycastHit hit;
        // Sweeps the step about to be taken; only solid-layer hits are checked.
        if( Physics.Linecast( transform.position, len, out hit, GameLayers.SolidMask ) )
        {
            var mapMaterial = MapMaterialManager.GetPhysicMaterial( hit.collider, hit.triangleIndex );
            Singleton<EffectManager>.Instance.FragmentFallAt( ref hit, base.transform.forward, mapMaterial, FragmentSize.Little );
            // Materials whose Trigger is nonzero spawn fragments but let the effect fly on.
            if( mapMaterial.Trigger == 0 )
            {
                BegainAnimBreak();
                Cancle();
            }
        }

        base.transform.position = len;

        // Running out of flight time without a hit cancels the effect.
        if( progress >= 1 )
        {
            Cancle();
        }
    }

    protected override void OnNormalAnimUpdateStart()
    {
        QuitEffect();
    }

    protected override void NormalUpdate( float progress, float relativeProgress )
    {
        if( IsTargetActive() )
        {
            base.transform.position = target.transform.position;
            base.transform.rotation = target.transform.rotation;
        }
        else
        {
            Cancle();
        }
    }

    protected override void EndAnimUpdate( float progress, float relativeProgress )
    {
        if( m_enlarging && IsTargetActive() )
        {
            base.transform.position = target.transform.position;
            base.transform.rotation = target.transform.rotation;

            // Lerps from the current size, not the initial one, so the shrink compounds: at
            // progress 0.5 the current size is halved.
            m_size = Mathf.Lerp( m_size, 0, progress );
            base.transform.localScale = Vector3.one * m_size;
        }
        else
        {
            QuitSkill();
        }
    }

    void QuitSkill()
    {
        // Later calls only put the particle parent back to the rotation saved on the first call.
        if( m_hasCopy )
        {
            m_particles[0].transform.parent.rotation = m_particleParentRotation;
            return;
        }
        m_hasCopy = true;

        QuitEffect();
        m_frontPart.GetComponent<MeshRenderer>().enabled = false;

        for( var i = 0; i < m_particles.Length; ++i )
        {
            ParticleSystem p = m_particles[i];
            p.Play();
        }

        // Saved so later calls can undo the rotation inherited from the transform, which now
        // copies the target's rotation.
        m_particleParentRotation = m_particles[0].transform.parent.rotation;
        var ap = GetComponent<AnimationParameter>();
        ap.TuneLightIntensityBySize( m_light, false );
    }

    private void QuitEffect()
    {
        float t = 0;

        // Tweens a local t from 0 to 1 over 0.5 s and fades each trail's tint to clear as it goes.
        DOTween.To(()=>t,x=>t=x,1f,0.5f ).OnUpdate(()=> 
        {
            foreach( TrailRenderer tr in m_trailRenderer )
            {
                if( tr != null )
                {
                    tr.material.SetColor( "_TintColor", Color.Lerp( m_initTrailColor, Color.clear, t ) );
                }                
            }
        });
    }

    Color FlashColor (float t )
    {
        // Triangle wave with a 0.125 s period that maps to 0.2–1.0. For example, t = 0.03125 gives
        // 0.5*0.8+0.2 = 0.6.
        float val = (Mathf.PingPong(t, 0.125f / 2f) / (0.125f / 2f)) * 0.8f + 0.2f;

        return m_emitionColor * val;
    }
}

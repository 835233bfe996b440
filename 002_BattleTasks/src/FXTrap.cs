/*
 * A trap effect that is thrown, lands on solid geometry and then beams damage at nearby enemies.
 * During the begin phase it flies along a gravity arc and tumbles until a linecast hits solid
 * layers, then it aligns to the surface and aims at the nearest enemy. In the normal phase it
 * picks the nearest enemy aircraft or wing plane in the hemisphere above its up axis and aims the
 * under-wing and lamp at it with DOTween. While that unit stays within DamageRadius, it draws a
 * line beam and applies the skill every DamageInterval. Losing the target starts a cooldown of CD
 * and a coroutine that fades the beam, sharing lightTime and lightIntensity with the beam ramp-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Protocols;
using SharpServer;

public class FXTrap : FXBase
{
    private Transform myModel, underWing, lamp, pos, endEffect;
    private LensFlare flare;

    private Light my_light;
    /// <summary>
    /// cooling and reduceTime form the post-release cooldown: releaseTarget sets cooling, and
    /// NormalUpdate counts reduceTime up to trapTime.
    /// </summary>
    private float myRadius, damageTime, moveSpeed, trapTime, reduceTime; bool cooling=false;
    private float lightIntensity;
    private Aircraft targetAircraft;
    private HighLightData highLight;
    private Vector3 force, endForce;
    private float time2;
    private Vector3 newPosition;
    private ParticleSystem trapParticle;
    private LineRenderer line;
    private float lightTime;
    private Color lineColor;
    private Coroutine fadeRoutine;
    private Unit lockedUnit;
    /// <summary>
    /// Sign of -1 or 1 set in Awake; it flips the axes the trap tumbles around in flight.
    /// </summary>
    private int height;
    /// <summary>
    /// Nonzero only while a timed aim is running; the aim tween's update handler uses it to stop
    /// both tweens early.
    /// </summary>
    private float lookTime;
    private Tween turnTween, aimTween;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Awake()
    {
        // The integer Range excludes 4, so values 0 to 3 give each sign an even chance.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0: case 1:
                height = -1;
                break;
            case 2: case 3:
                height = 1;
                break;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Start()
    {
        ReplaceMaterial(gameObject);

        myModel = transform.GetChild(0);
        pos = myModel.GetChild(0);
        underWing = pos.GetChild(0);
        lamp = underWing.GetChild(0);

        my_light = lamp.GetChild(0).GetComponent<Light>();

        trapParticle = transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(115964)).GetComponent<ParticleSystem>();

        endEffect = transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(116084));

        Transform flareTransform = transform.Find(Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w.Jtim2KgS1JV(116496));
        // Reparenting the flare under the lamp makes it rotate with the lamp as it aims.
        flareTransform.parent = lamp;

        flare = flareTransform.GetComponent<LensFlare>();

        line = GetComponent<LineRenderer>();

        endForce = Physics.gravity;

        myRadius = skillConfig.DamageRadius;

        moveSpeed = skillConfig.MoveSpeed;

        // CD is in milliseconds, so 3000 becomes a 3 second cooldown.
        trapTime = skillConfig.CD / 1000f;

        // A Keeper drops the trap straight down, and any other owner throws it forward, both at
        // MoveSpeed.
        force = (!(owner is Keeper) ? transform.forward : Vector3.down) * moveSpeed;

        GetComponent<SphereCollider>().radius = skillConfig.DamageRadius;

        underWing.gameObject.layer = 0;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void BeginAnimUpdate(float progress, float relativeProgress)
    {
        RaycastHit hitInfo;

        time2 += Time.smoothDeltaTime;

        // Velocity is the launch force plus gravity times elapsed time. For example, force
        // (0,0,10) and time2 = 1 give (0,-9.81,10), which is then scaled by the frame time.
        newPosition = transform.position + (force + endForce * time2) * Time.smoothDeltaTime;

        // Casting a line from the current position to the next one catches surfaces that a single
        // large step would pass through.
        if (Physics.Linecast(transform.position, newPosition, out hitInfo, GameLayers.SolidMask))
        {
            transform.position = hitInfo.point;

            trapParticle.Play();

            // LookAt points forward along the surface normal, and the 90 degree turn about local
            // right swings up onto that normal.
            transform.LookAt(hitInfo.normal + hitInfo.point);
            transform.Rotate(Vector3.right, 90, Space.Self);

            float topHeight = 0.5f;
            // Lifts the trap along the normal by the model's offset plus 0.5 so it sits above the
            // surface.
            transform.position += transform.up * (Vector3.Distance(transform.position, pos.position) + topHeight);

            BegainAnimBreak();

            // A zero-time aim snaps the lamp to the nearest enemy at the moment of landing.
            Unit unit = getMinDistance();

            if (unit != null)
            {
                setTarget(unit, 0);
            }
        }
        else
        {
            // Tumbles about the midpoint between the under-wing and the root at 500 and 800
            // degrees per second, with the direction set by height.
            Vector3 rotateCenter = (underWing.position + transform.position) * 0.5f;

            transform.RotateAround(rotateCenter, underWing.right * height, Time.deltaTime * 500);
            transform.RotateAround(rotateCenter, underWing.up * height, Time.deltaTime * 800);

            transform.position = newPosition;
        }

        // If the flight never hits anything before progress reaches 1, Cancle is called.
        if (progress >= 1)
        {
            Cancle();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void NormalUpdate(float progress, float relativeProgress)
    {
        if (Aircraft.Self == null)
        {
            return;
        }

        // When the under-wing faces the same way as the local aircraft, it points away from the
        // player's view, so the flare is hidden.
        if (Vector3.Dot(underWing.forward, Aircraft.Self.transform.forward) > 0)
        {
            flare.brightness = 0;
        }
        else
        {
            float facing = Vector3.Dot(underWing.forward, (Aircraft.Self.transform.position - underWing.position).normalized);

            // Brightness mixes facing and nearness. With DamageRadius 50 at distance 200, near is
            // 0.5; with facing 1 that gives (0.5+0.25)^2 = 0.5625, and the brightness is 1.125.
            float near = skillConfig.DamageRadius * 2 / (Aircraft.Self.transform.position - transform.position).magnitude;
            near = Mathf.Clamp(near, 0, 1);

            flare.brightness = Mathf.Lerp(0, 2, Mathf.Pow(facing * 0.5f + near * 0.5f, 2));
        }

        // During cooldown only the flare is updated, with no scanning or damage.
        if (cooling)
        {
            reduceTime += Time.smoothDeltaTime;

            if (reduceTime > trapTime)
            {
                cooling = false;
            }

            return;
        }

        if (target == null)
        {
            Unit unit = getMinDistance();

            if (unit != null)
            {
                // Aims over 0.5 seconds at the nearest candidate even when it is out of range. It
                // becomes the target only if it is inside the radius and not invincible.
                setTarget(unit, 0.5f);

                if ((transform.position - unit.transform.position).sqrMagnitude <= myRadius * myRadius && !unit.HasState(BufferState.Invincible))
                {
                    target = unit;
                }
            }

            return;
        }

        targetAircraft = target.GetComponent<Aircraft>();

        // Stops a running fade so it does not lower lightTime while the beam brightens.
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
        }

        setTarget(targetAircraft != null ? targetAircraft : (Unit)target, 0);

        line.SetPosition(0, lamp.GetComponent<MeshRenderer>().bounds.center);
        line.SetPosition(1, target.transform.position);

        // At 10 per second the beam reaches full width and alpha in about 0.1 seconds, and
        // lightIntensity rises alongside it.
        if (lightTime < 1)
        {
            lightTime += Time.smoothDeltaTime * 10;
            lightIntensity += Time.smoothDeltaTime * 10;
        }

        my_light.intensity = lightIntensity;
        line.SetWidth(lightTime * 3, lightTime * 3);
        lineColor = new Color(1, 1, 1, lightTime);
        line.SetColors(Color.white, lineColor);

        float angle = Vector3.Angle(target.transform.position - transform.position, transform.up);

        // Uses the same radius and upper-hemisphere test as target selection, so a target that
        // leaves either is released.
        if ((transform.position - target.transform.position).magnitude > myRadius || angle >= 90)
        {
            releaseTarget();
            return;
        }

        if (targetAircraft != null)
        {
            // The previous highlight is removed before the new one is added each frame, so
            // highlights do not stack.
            if (highLight != null)
            {
                targetAircraft.RemoveHighLight(highLight);
            }

            highLight = targetAircraft.AddHighLight(highLightColor, 0.3f);

            targetAircraft.StartSparks(0.2f);
        }

        damageTime += Time.deltaTime;

        // The interval is in milliseconds, so 500 applies the skill every 0.5 seconds of
        // accumulated deltaTime.
        if (damageTime >= skillConfig.DamageInterval / 1000f)
        {
            damageTime = 0;

            Apply(target, true, EResultMask.All);

            // A hit that leaves the target invalid releases it right away.
            if (!target.IsValid())
            {
                releaseTarget();
            }
        }
    }

    /// <summary>
    /// Drops the target, starts the cooldown counted in NormalUpdate, fades the beam and kills both
    /// aiming tweens.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void releaseTarget()
    {
        if (targetAircraft != null)
        {
            targetAircraft.StopSparks();
        }

        target = null;
        targetAircraft = null;

        cooling = true;
        reduceTime = 0;

        fadeRoutine = StartCoroutine(fadeLight());

        DG.Tweening.TweenExtensions.Kill(turnTween, false);
        DG.Tweening.TweenExtensions.Kill(aimTween, false);
    }

    /// <summary>
    /// The end phase hides the model, fades the light and plays every particle system under
    /// endEffect.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnEndAnimUpdateStart()
    {
        trapParticle.Stop();

        myModel.gameObject.SetActive(false);
        fadeRoutine = StartCoroutine(fadeLight());

        var particles = endEffect.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < particles.Length; i++)
        {
            var particle = particles[i];

            particle.Play();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void EndAnimUpdate(float progress, float relativeProgress)
    { }

    /// <summary>
    /// Returns the enemy with the smallest squared distance in the hemisphere above transform.up,
    /// or null if there is none.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Unit getMinDistance()
    {
        Unit minDistanceUnit = null;

        float distance = 0;

        float minDistance = float.PositiveInfinity;

		foreach (var en in Entity.AllEntities)
		{
            if (!(en is Aircraft) && !(en is WingPlane)) continue;

            Unit enemy = en as Unit;

            Aircraft existAircraft = enemy as Aircraft;

            WingPlane enWing = enemy as WingPlane;

            if (existAircraft != null)
            {
                // Aircraft count only if they are not the owner and their State is Fly. Stealthed
                // aircraft count only when the owner has scouted them.
                if (existAircraft == owner || existAircraft.State != BattleState.Fly) continue;

                if (existAircraft.HasState(BufferState.Stealth) && !existAircraft.BeScouted(owner)) continue;
            }
            else if (enWing != null && !enWing.IsValid()) continue;

            if (enemy.TeamID == owner.TeamID) continue;

            float angle = Vector3.Angle(enemy.transform.position - transform.position, transform.up);

            if (angle >= 90) continue;

            distance = (transform.position - enemy.transform.position).sqrMagnitude;

            if (distance < minDistance)
            {
                minDistance = distance;
                minDistanceUnit = enemy;
            }
        }

        return minDistanceUnit;
    }

    /// <summary>
    /// Lowers lightTime and lightIntensity at 10 per second each frame until lightTime is no longer
    /// positive. If lockedUnit is set, the beam keeps tracking that unit.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    IEnumerator fadeLight()
    {
        while (lightTime > 0)
        {
            if (lockedUnit != null)
            {
                underWing.LookAt(lockedUnit.transform.position);

                line.SetPosition(0, lamp.GetComponent<MeshRenderer>().bounds.center);
                line.SetPosition(1, lockedUnit.transform.position);
            }

            lightTime -= Time.smoothDeltaTime * 10;

            lineColor = new Color(1, 1, 1, lightTime);
            line.SetWidth(lightTime * 3, lightTime * 3);
            line.SetColors(lineColor, lineColor);

            lightIntensity -= Time.smoothDeltaTime * 10;
            my_light.intensity = lightIntensity;

            yield return null;
        }
    }

    /// <summary>
    /// A time of 0 makes the tweens snap at once. The turn tween rotates the under-wing only about
    /// its own up axis, using the projected look direction, while the aim tween points the lamp
    /// straight at the unit.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    void setTarget(Unit unit, float time = 0)
    {
        Vector3 position = unit.transform.position;

        Vector3 look = position - underWing.position;

        // Only timed aims set lookTime, which arms the early stop in the update handler.
        if (time != 0)
        {
            lookTime = time;
        }

        if (turnTween != null)
        {
            DG.Tweening.TweenExtensions.Kill(turnTween, false);
        }

        if (aimTween != null)
        {
            DG.Tweening.TweenExtensions.Kill(aimTween, false);
        }

        turnTween = DG.Tweening.ShortcutExtensions.DOLookAt(underWing, underWing.position + Vector3.ProjectOnPlane(look, underWing.up), time, DG.Tweening.AxisConstraint.None, underWing.up);

        aimTween = DG.Tweening.TweenSettingsExtensions.OnComplete<DG.Tweening.Tweener>(DG.Tweening.TweenSettingsExtensions.OnUpdate<DG.Tweening.Tweener>(DG.Tweening.ShortcutExtensions.DOLookAt(lamp, position, time, DG.Tweening.AxisConstraint.None, null), delegate
        {
            // Does nothing unless a timed aim is pending. Once the lamp is within 5 degrees of the
            // unit, both tweens end.
            if (lookTime == 0)
            {
                return;
            }

            if (Vector3.Angle(unit.transform.position - underWing.position, lamp.forward) >= 5)
            {
                return;
            }

            lookTime = 0;
            DG.Tweening.TweenExtensions.Kill(turnTween, false);
            DG.Tweening.TweenExtensions.Kill(aimTween, false);
        }), delegate
        {
            // Completing the aim normally also clears the pending state.
            lookTime = 0;
        });
    }

    /// <summary>
    /// Fades from red toward black as value rises. For example, 0.25 gives 0.75 times red.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static Color highLightColor(float value)
    {
        return Color.red * (1 - value);
    }
}

/*
 * Flies a plane around a looping list of path node transforms. Each frame Update picks a jittered
 * point near the current node, turns its direction into a local steer vector and passes it to
 * Apply. Apply calls UpdateSpeed and then UpdateRotation, and moves the plane. Propeller colour
 * and stretch then follow the resulting speed and overload. Nothing moves until SetPath supplies
 * nodes, and the speed ratios divide by the value given through MaxSpeed. SetAircraftSpeed and
 * SetAircraftRoll change state for a short time: the speed multiplier and the roll input that
 * tweens drive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineExt;
using DG.Tweening;

public class FlyControl : MonoBehaviour
{
    private const string ColorProperty = "_Color";

    private float _maxSpeed;
    private float acceleration = 50f;//加速度
    private float minSpeed;
    private float throttle;//飞机油门，也可以理解为动力
    private float overload;
    private float speed;
    private float currentAcceleration;
    /// <summary>
    /// Speed multiplier, 1 in normal flight. It scales the top speed, the acceleration and the
    /// overload sent with OnMove.
    /// </summary>
    private float overloadFactor;
    private Vector3 steerDelta;
    private Vector3 eulerRotation;
    private Quaternion wantedPlaneRotation;//飞机期望旋转
    private Vector3 steerStrength;
    private Vector3 userControlledSteer;
    private Bool3 validAutoDirection;
    /// <summary>
    /// Used only while rolling: it flips each time the roll input reaches ±1, so that the roll
    /// target keeps turning one way.
    /// </summary>
    private bool upsideDown;
    private float rollDirection;
    private bool dead = false;

    private int targetNode;//路径序号
    private Vector3 targetPosition;
    private FlyControl currentFlyControl;//飞机控制器
    private Transform[] pathNodes;//途径点
    /// <summary>
    /// The previous frame's steer, averaged with the new one to smooth turns when the plane is not
    /// rolling.
    /// </summary>
    private Vector3 avgSteer;
    /// <summary>
    /// Set by SetPath so the next Update aims at the start node without first moving past it.
    /// </summary>
    private bool pathChanged;
    private bool rolling;
    private float currentSpeedFactor;//当前速度系数

    private List<MeshRenderer> propellers; //螺旋桨
    private Material[] propellerMaterial; //螺旋桨材料
    private Color propellerMaterialColor;//螺旋桨颜色
    private bool planeOut;

    /// <summary>
    /// 飞机是否在横滚
    /// </summary>
    public bool Rolling { get { return rolling; } }

    public void Reset()
    {
        minSpeed = 0f;
        overload = 0.5f;
        overloadFactor = 1f;
        speed = 200f;
        currentAcceleration = 0f;
        // Rotation is built from these Euler angles each frame, so they must start from the
        // current pose or the plane would snap on its first update.
        wantedPlaneRotation = transform.rotation;
        eulerRotation = wantedPlaneRotation.eulerAngles;
        dead = false;
    }

    private void Awake()
    {
        Reset();

        MeshRenderer[] allMeshRenderers = transform.GetComponentsInChildren<MeshRenderer>();

        propellers = new List<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in allMeshRenderers)
        {
            if (meshRenderer.transform.name.StartsWith("screw"))
            {
                propellers.Add(meshRenderer);
            }
            else if (meshRenderer.transform.parent && meshRenderer.transform.parent.name == "MotorHodl")
            {
                propellers.Add(meshRenderer);
            }
        }

        propellerMaterial = new Material[propellers.Count];
        for (int i = 0; i < propellers.Count; i++)
        {
            // Reading .material gives each renderer its own material instance, so the colour set
            // later does not reach shared materials.
            propellerMaterial[i] = propellers[i].material;
            // Staggers the texture phase, e.g. with 4 propellers the offsets are 0, 0.25, 0.5 and
            // 0.75.
            propellerMaterial[i].mainTextureOffset = new Vector2((float)i / propellers.Count, 0f);
            if (i == 0)
            {
                // The first propeller's colour is the base that UpdatePropellers blends toward
                // white.
                propellerMaterialColor = propellerMaterial[i].GetColor(ColorProperty);
            }
        }
    }

    private float ClampPropAngle(float angle, float start, float end)
    {
        // Every caller here passes 0 and 360, so the result lies in [0, 360), e.g. 361 becomes 1
        // and -10 becomes 350.
        while (angle >= end)
        {
            angle -= 360;
        }
        while (angle < start)
        {
            angle += 360;
        }

        if (start <= end)
        {
            if (angle < start)
            {
                angle = start;
            }
            else if (angle > end)
            {
                angle = end;
            }
        }
        else
        {
            float avg = (start + end) / 2.0f;
            if (angle <= avg)
            {
                if (angle > end)
                {
                    angle = end;
                }
            }
            else
            {
                if (angle < start)
                {
                    angle = start;
                }
            }
        }
        return angle;
    }

    private Vector3 VectorConcentrateAxis(Vector3 vector, float radian)
    {
        Vector3 vector2 = vector;

        float f2 = vector.x;
        float f3 = vector.y;
        float f4 = 0;
        float f5 = 0;
        float f6 = Mathf.Tan(radian * Mathf.Deg2Rad);

        // A zero y component gives zero x and y, the limit of the formulas below.
        if (f3 == 0f)
        {
            vector2.x = 0f;
            vector2.y = 0f;
            return vector2;
        }
        // f4 and f5 are the squared coordinates of a point on an ellipse with semi-axis y at angle
        // 0 and x at 90 degrees, so their sum is its squared radius at the given angle. At roll 0
        // the result's y is |y|; at roll 90 it is |x|.
        f4 = f3 * f3 * f2 * f2 / (f2 * f2 + f3 * f3 * f6 * f6);
        f5 = f2 * f2 * (1 - f4 / (f3 * f3));
        vector2.y = Mathf.Sqrt(f4 + f5);

        // The same radius, taken 90 degrees further on, gives x, so at roll 90 the pitch and yaw
        // strengths trade places.
        radian += 90;
        f6 = Mathf.Tan(radian * Mathf.Deg2Rad);

        f4 = f3 * f3 * f2 * f2 / (f2 * f2 + f3 * f3 * f6 * f6);
        f5 = f2 * f2 * (1 - f4 / (f3 * f3));
        vector2.x = Mathf.Sqrt(f4 + f5);
        return vector2;
    }

    public void Apply(float wantedSpeed, Vector3 bias, Bool3 valid)
    {
        userControlledSteer = bias;
        validAutoDirection = valid;
        UpdateSpeed(wantedSpeed, bias);

        Vector3 forward = transform.forward;
        UpdateRotation();
        // Moves along the direction halfway between the old and new heading, which smooths the
        // path when the plane turns sharply.
        Vector3 direction = Vector3.Slerp(forward, transform.forward, 0.5f);
        transform.position = transform.position + direction * speed * Time.smoothDeltaTime;

        // The array is passed as a single argument. Components without an OnMove method are
        // ignored.
        SendMessage("OnMove", new object[] { userControlledSteer, overload * overloadFactor }, SendMessageOptions.DontRequireReceiver);
    }

    private void UpdateSpeed(float wantedSpeed, Vector3 normalizedSteer)
    {
        float f2 = speed;
        if (wantedSpeed < 0f)
        {
            // A negative request, as Update always sends, means full speed at the current
            // multiplier.
            wantedSpeed = _maxSpeed * overloadFactor;
        }

        // Hard steering lowers the cap, e.g. a steer magnitude of 1.5 gives (1.5 - 0.5) / 4 =
        // 0.25, so the cap is 75% of top speed.
        float max_wanted_speed = _maxSpeed * overloadFactor * (1f - Mathf.Max(normalizedSteer.magnitude - 0.5f, 0f) / 4f);
        if (wantedSpeed > max_wanted_speed)
        {
            wantedSpeed = max_wanted_speed;
        }
        wantedSpeed = Mathf.Clamp(wantedSpeed, minSpeed, _maxSpeed * overloadFactor);

        float f6 = Mathf.Abs(wantedSpeed - speed);

        // For a large gap the lerp factor is acceleration / gap, so speed changes by about
        // acceleration × multiplier per second. For example, a gap of 100 gives a factor of 0.5,
        // which moves 50 units a second. Below a gap of 10 the factor is capped at 5, and the
        // approach slows as the gap shrinks.
        if (f6 >= 0.01)
        {
            speed =
                Mathf.Lerp(
                speed, wantedSpeed,
                Time.smoothDeltaTime *
                Mathf.Min(acceleration * overloadFactor / f6, 5f));
        } else
        {
            speed = wantedSpeed;
        }

        // Falls back to deltaTime so that a zero smooth delta does not divide by zero.
        currentAcceleration = (speed - f2) / (Time.smoothDeltaTime != 0f ? Time.smoothDeltaTime : Time.deltaTime);
        // Eases overload toward speed / top speed plus 0.7 at full acceleration, e.g. 1.0 in
        // steady flight at top speed, and then caps it at 1.2.
        overload = Mathf.Lerp(overload, Mathf.Max(currentAcceleration, 0f) / acceleration * 0.7f + speed / _maxSpeed, Time.smoothDeltaTime * 3f);
        if (overload > 1.2f)
        {
            overload = 1.2f;
        }
    }

    private void UpdateRotation()
    {
        if (speed < _maxSpeed / 4)
        {
            // Below a quarter of top speed the plane only yaws, at a fixed 2 × input degrees per
            // second.
            steerDelta.y = userControlledSteer.x * Time.smoothDeltaTime * 2f;
            eulerRotation.y = ClampPropAngle(eulerRotation.y + steerDelta.y, 0, 360f);
        }
        else if (speed < _maxSpeed * 0.05f)
        {
            steerDelta.y = userControlledSteer.x * Time.smoothDeltaTime * steerStrength.y * 2f;
            eulerRotation.y = ClampPropAngle(eulerRotation.y + steerDelta.y + UnityEngine.Random.Range(-0.1f, 0.1f), 0, 360f);

            float f1 = eulerRotation.x;
            eulerRotation.x = Mathf.LerpAngle(eulerRotation.x, UnityEngine.Random.Range(-1f, 1f), Time.smoothDeltaTime * 3f);
            steerDelta.x = eulerRotation.x - f1;

            float f3 = eulerRotation.z;
            eulerRotation.z = Mathf.LerpAngle(eulerRotation.z, UnityEngine.Random.Range(-1f, 1f), Time.smoothDeltaTime * 3f);
            steerDelta.z = eulerRotation.z - f3;
        }
        else
        {
            // Pitch and yaw strengths are swapped gradually with bank, so a banked plane turns
            // with the axis that now points sideways.
            Vector3 vector = VectorConcentrateAxis(steerStrength, eulerRotation.z);
            steerDelta.x = -userControlledSteer.y * Time.smoothDeltaTime * vector.x;
            steerDelta.y = userControlledSteer.x * Time.smoothDeltaTime * vector.y;
            steerDelta.z = userControlledSteer.z * Time.smoothDeltaTime * vector.z;

            // Pitch changes smaller than 0.01 degrees are ignored, but yaw is always applied.
            if (Mathf.Abs(steerDelta.x) > 0.01f)
            {
                eulerRotation.x = ClampPropAngle(eulerRotation.x + steerDelta.x, 0, 360f);
            }
            eulerRotation.y = ClampPropAngle(eulerRotation.y + steerDelta.y, 0, 360f);

            if (!validAutoDirection.z)
            {
                upsideDown = false;
                rollDirection = 0;
                float f3 = eulerRotation.z;
                // Banks against the yaw input in proportion to speed, e.g. full input of 1 at top
                // speed eases toward -45 degrees.
                eulerRotation.z = Mathf.LerpAngle(eulerRotation.z, (-userControlledSteer.x * 45 * speed) / _maxSpeed, Time.smoothDeltaTime * 1);
                steerDelta.z = eulerRotation.z - f3;
            }
            else
            {
                eulerRotation.z = ClampPropAngle(eulerRotation.z, 0, 360);

                float f4 = 0f;
                if (upsideDown)
                {
                    // Upside down, the target is mirrored through 180. A roll input that runs 0 →
                    // 1 → -1 → 0 moves the target 0 → 90, flips, 90 → 270, flips, then -90 → 0,
                    // which makes one full turn.
                    f4 = 180 - userControlledSteer.z * 90;
                }
                else
                {
                    f4 = userControlledSteer.z * 90;
                }
                eulerRotation.z = Mathf.LerpAngle(eulerRotation.z, f4, Time.smoothDeltaTime * 10f);

                if (userControlledSteer.z == 1f)//前进
                {
                    if (rollDirection != 1f)
                    {
                        upsideDown = !upsideDown;
                    }
                }
                else if (userControlledSteer.z == -1f)//后退
                {
                    if (rollDirection != -1f)
                    {
                        upsideDown = !upsideDown;
                    }
                }
                rollDirection = userControlledSteer.z;
            }
        }

        // Yaw is applied about world up and pitch about the yawed x axis; roll is added afterward
        // in local space, so Rotation leaves roll out.
        wantedPlaneRotation = Quaternion.Euler(new Vector3(0, eulerRotation.y, 0));
        wantedPlaneRotation *= Quaternion.Euler(new Vector3(eulerRotation.x, 0, 0));
        transform.rotation = wantedPlaneRotation;
        transform.Rotate(new Vector3(0, 0, eulerRotation.z));
    }


    private void Update()
    {
        float steerFactor;
        Vector3 normalizedSteer;
        Vector3 finalWantedRotation;

        if (pathNodes == null) return;

        // Positive once the plane has passed the plane through the target that faces the node's
        // forward, and then the next node is chosen.
        float d2 = Vector3.Dot(transform.position - targetPosition, pathNodes[targetNode].forward);
        if (pathChanged || d2 > 0)
        {
            if (!pathChanged)
            {
                targetNode++;
                if (targetNode >= pathNodes.Length)
                {
                    // The path wraps around, so the plane loops the nodes forever.
                    targetNode = 0;
                }
            }
            pathChanged = false;

            Vector3 a = Vector3.zero;
            Vector3 a2 = pathNodes[targetNode].lossyScale;
            // The target is jittered within a third of the node's scale, e.g. an x scale of 300
            // gives an offset from -100 to 100, in the node's orientation.
            a.x = Random.Range(-a2.x / 3, a2.x / 3);
            a.y = Random.Range(-a2.y / 3, a2.y / 3);
            a = pathNodes[targetNode].rotation * a;
            targetPosition = pathNodes[targetNode].position + a;
        }

        Vector3 direction = targetPosition - transform.position;
        // Steering is halved for targets 2000 or more away and is full up close.
        steerFactor = 1f - 0.5f * Mathf.Clamp01(direction.magnitude / 2000f);
        direction.Normalize();
        normalizedSteer = Quaternion.Inverse(transform.rotation) * direction; //求解目标点坐标

        // Local offsets are boosted and clamped to [-1, 1] with the sign kept. For example, x =
        // 0.2 at distance 1000 gives 0.2 × 3 × 0.75 = 0.45.
        normalizedSteer.x =
            Mathf.Sign(normalizedSteer.x) *
            Mathf.Clamp01(
                Mathf.Abs(normalizedSteer.x) * 3 * steerFactor);
        normalizedSteer.y =
            Mathf.Sign(normalizedSteer.y) *
            Mathf.Clamp01(
                Mathf.Abs(normalizedSteer.y) * 2 * steerFactor);

        Bool3 valid2 = Bool3.False;
        valid2.x = Mathf.Abs(normalizedSteer.x) > Mathf.Epsilon;
        valid2.y = Mathf.Abs(normalizedSteer.y) > Mathf.Epsilon;

        // While rolling, the tween-driven roll input passes through and the steer is not averaged.
        if (rolling)
        {
            valid2.z = true;
            finalWantedRotation = normalizedSteer;
            finalWantedRotation.z = userControlledSteer.z;
        }
        else
        {
            normalizedSteer.z = 0;
            valid2.z = false;
            finalWantedRotation = (normalizedSteer + avgSteer) / 2f;
            avgSteer = normalizedSteer;
        }

        // -1 asks UpdateSpeed for full speed.
        Apply(-1, finalWantedRotation, valid2);
        UpdatePropellers();
    }

    /// <summary>
    /// 用来加载飞机要飞的路线
    /// </summary>
    public void SetPath(Transform[] pathNodes, int start)
    {
        // start must be a valid index into pathNodes, since Update reads that node at once.
        this.pathNodes = pathNodes;
        targetNode = start;
        avgSteer = Vector3.zero;
        pathChanged = true;
    }

    /// <summary>
    /// 设定飞机的满油的速度倍数
    /// </summary>
    public void SetAircraftSpeed(float speedFactor)
    {
        // Calls are ignored while the multiplier is exactly 2.
        if (overloadFactor == 2f)
        {
            return;
        }

        overloadFactor = speedFactor;
        // Each accepted call starts its own timer, which sets the multiplier back to 1 three
        // seconds after that call.
        StartCoroutine(RestoreSpeedFactor()); //3秒回来
    }

    /// <summary>
    /// 设定飞机横滚
    /// </summary>
    public void SetAircraftRoll(bool rotateSwitch)
    {
        // A roll already under way cannot be restarted. Passing false still runs the tweens, but
        // Update then ignores the roll input.
        if (rolling)
        {
            return;
        }

        rolling = rotateSwitch;
        // The chain takes 0.4 s to reach 1, 0.4 s to reach -1 and 0.4 s to return to 0. A 0.1 s
        // dummy tween follows, so rolling clears after about 1.3 s.
        DOTween.To(() => userControlledSteer.z, x => userControlledSteer.z = x, 1f, 0.4f).SetEase(Ease.InCubic).OnComplete(delegate (){
        DOTween.To(() => userControlledSteer.z, x => userControlledSteer.z = x, -1f, 0.4f).SetEase(Ease.Linear).OnComplete(delegate ()
        {
            DOTween.To(() => userControlledSteer.z, x => userControlledSteer.z = x, 0f, 0.4f).SetEase(Ease.OutCubic).OnComplete(delegate ()
            {
                int delay = 0;
                DOTween.To(() => delay, x => delay = x, 1, 0.1f).OnComplete(delegate ()
                {
                    rolling = false;
                });
            });
        });
        });
    }

    //3秒后恢复速度倍数
    IEnumerator RestoreSpeedFactor()
    {
        yield return new WaitForSeconds(3);
        overloadFactor = 1f;
    }

    /// <summary>
    /// 螺旋桨效果
    /// </summary>
    private void UpdatePropellers()
    {
        if (planeOut)
        {
            return;
        }

        // White starts only above top speed and is full at 1.5 × top speed, e.g. 1.25 × top speed
        // gives a halfway blend. Only a multiplier above 1 allows that speed.
        Color color = Color.Lerp(propellerMaterialColor, Color.white, Mathf.Clamp01(speed / _maxSpeed * 2 - 2));
        foreach (var propeller in propellers)
        {
            propeller.material.SetColor(ColorProperty, color);
            Vector3 localScale = propeller.transform.localScale;
            if (overload > 1)
            {
                // Stretches the propeller as overload goes above 1, e.g. 1.2 gives a z scale of 3.
                localScale.z = 1 + (overload - 1) * 10;
            }
            else
            {
                propeller.transform.localScale = localScale;
                continue;
            }
            propeller.transform.localScale = localScale;
        }
    }

    public int MaxSpeed { set => _maxSpeed = value; }

    public Vector3 SteerStrength { set => steerStrength = value; }

    /// <summary>
    /// The yaw and pitch last set by UpdateRotation, without roll.
    /// </summary>
    public Quaternion Rotation { get => wantedPlaneRotation; }

    public float OverloadFactor { get => overloadFactor; }
    public void PlaneOut()
    {
        // Freezes the propellers' colour and scale from now on, since UpdatePropellers returns
        // early.
        planeOut = true;
    }
}

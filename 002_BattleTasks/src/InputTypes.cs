using UnityEngine;

// Which of the three axes carry input.
public struct Bool3
{
    public bool x;
    public bool y;
    public bool z;

    public static readonly Bool3 True = new Bool3 { x = true, y = true, z = true };
    public static readonly Bool3 False = new Bool3();
}

/// <summary>
/// An angle that turns toward its target with a top speed and an acceleration, slowing in time to
/// stop on it (the roll and camera tilt of AircraftControl).
/// </summary>
public struct AngleDamper
{
    public float Value;
    public float Speed;
    float m_maxSpeed;
    float m_acceleration;

    public void Init(float maxSpeed, float acceleration)
    {
        m_maxSpeed = maxSpeed;
        m_acceleration = acceleration;
        Value = 0f;
        Speed = 0f;
    }

    // factor scales the top speed; returns true once the angle is on the target.
    public bool MoveTowards(float target, float factor)
    {
        float delta = target - Value;
        float dt = Time.deltaTime;
        float top = m_maxSpeed * factor;
        float wanted = Mathf.Clamp(Mathf.Sign(delta) * Mathf.Sqrt(2f * m_acceleration * Mathf.Abs(delta)), -top, top);
        Speed = Mathf.MoveTowards(Speed, wanted, m_acceleration * dt * 4f);
        float step = Speed * dt;
        if (Mathf.Abs(delta) < 0.01f || Mathf.Abs(step) >= Mathf.Abs(delta))
        {
            Value = target;
            Speed = 0f;
            return true;
        }
        Value += step;
        return false;
    }
}

public struct DualTouchInput
{
    public int fingerId;
    public TouchPhase phase;
    public Vector2 position;
}

public struct DualTouchGesture
{
    public Vector3 bias;
    public Bool3 valid;
    public bool slideOut;
    public bool rockCW;
    public bool rockCCW;
}

/// <summary>
/// The touch stick: the first finger steers by its drag from where it went down (span pixels give
/// full deflection), letting go after a drag past twice the span is a slide-out, and a second
/// finger turned 45 degrees around the first rocks the aircraft.
/// </summary>
public struct DualTouch
{
    const float RockAngle = 45f;
    Vector2 m_span;
    int m_finger;
    bool m_holding;
    Vector2 m_origin;
    bool m_twoFingers;
    float m_rockStartAngle;

    public void SetUp(Vector2 span)
    {
        m_span = span;
    }

    public void CleanUp()
    {
        m_holding = false;
        m_twoFingers = false;
    }

    public DualTouchGesture Parse(DualTouchInput[] touches, int count)
    {
        var gesture = new DualTouchGesture();
        int first = -1;
        for (int i = 0; i < count; i++)
        {
            if (m_holding && touches[i].fingerId == m_finger)
                first = i;
        }
        if (first < 0)
        {
            m_holding = false;
            for (int i = 0; i < count && first < 0; i++)
            {
                if (touches[i].phase != TouchPhase.Ended)
                    first = i;
            }
            if (first < 0)
            {
                m_twoFingers = false;
                return gesture;
            }
            m_holding = true;
            m_finger = touches[first].fingerId;
            m_origin = touches[first].position;
        }
        Vector2 offset = touches[first].position - m_origin;
        float sx = m_span.x > 0f ? m_span.x : 1f;
        float sy = m_span.y > 0f ? m_span.y : 1f;
        if (touches[first].phase == TouchPhase.Ended)
        {
            gesture.slideOut = offset.magnitude > 2f * m_span.magnitude;
            m_holding = false;
        }
        else
        {
            gesture.bias = new Vector3(Mathf.Clamp(offset.x / sx, -1f, 1f), Mathf.Clamp(offset.y / sy, -1f, 1f), 0f);
            gesture.valid = new Bool3 { x = true, y = true };
        }
        int second = -1;
        for (int i = 0; i < count && second < 0; i++)
        {
            if (i != first && touches[i].phase != TouchPhase.Ended)
                second = i;
        }
        if (second < 0)
        {
            m_twoFingers = false;
            return gesture;
        }
        Vector2 d = touches[second].position - touches[first].position;
        float angle = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
        if (!m_twoFingers)
        {
            m_twoFingers = true;
            m_rockStartAngle = angle;
            return gesture;
        }
        float turned = ((angle - m_rockStartAngle) % 360f + 540f) % 360f - 180f;
        if (Mathf.Abs(turned) >= RockAngle)
        {
            gesture.rockCW = turned < 0f;
            gesture.rockCCW = turned > 0f;
            m_rockStartAngle = angle;
        }
        return gesture;
    }
}

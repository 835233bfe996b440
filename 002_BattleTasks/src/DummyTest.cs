/*
 * Runs the same server-sync smoothing on a separate simulated pose, kept in its own position,
 * rotation and velocity fields, and leaves the transform alone. The first Ack_Move seeds that
 * pose. Later updates project the server position forward by latency and blend the error into
 * velocity. In each Fly frame, GamingFly adds velocity to position and slerps toward the server
 * rotation. OnDrawGizmos marks the simulated position, and each update logs how far it sits from
 * the real transform. A gap longer than one second, or a latency above finishLatencyMax, makes a
 * later update snap to the server pose.
 */
using System.Collections.Generic;
using UnityEngine;
using Protocols;

public class DummyTest : MonoBehaviour
{
    //--------------------SERVER_DATA---------------------
    private Vector3 position;
    private Quaternion rotation;
    private Vector3 velocity;
    private bool linearArrived=false;
    /// <summary>
    /// Time of the last Ack_Move; GamingFly treats more than 1 s without one as a stall.
    /// </summary>
    private float lastSyncTime;
    private float maxSpeed= 50;
    private float finishLatency;
    private float finishLatencyMax;
    /// <summary>
    /// Set when an update's latency exceeds finishLatencyMax; the next accepted update then snaps
    /// position and rotation to the server.
    /// </summary>
    private bool mightbeEnd;
    //--------------------SERVER_DATA---------------------

    private bool linearing=false;
    private Vector3 shift;
    private float w;
    private float cc;
    //--------------------SERVER_DATA---------------------

    private float deltaSpeed;

    private bool endReceived;

    /// <summary>
    /// Divisor that turns the accumulated position error in shift into a velocity correction.
    /// </summary>
    private float min_d = 16f;

    private float Threshold = 0.3f;

    private float startTime;

    private int frameCounter;

    private int recordIndex;
//-------------------test------------------
    private Vector3 serverP;
    private Quaternion serverR;
    private Vector3 serverV;

    private List<Vector3> recordPostions=new List<Vector3>();

    private List<Vector3> recordRots= new List<Vector3>();

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves until linearArrived is set, which happens on the first Ack_Move.
        if (GetComponent<Aircraft>().State == BattleState.Fly && linearArrived)
        {
            GamingFly();
        }
    }

    void GamingFly()
    {
        //流逝的时间
        float deltaTime = Time.smoothDeltaTime;

        // After a stall, GamingFly returns at once every frame, which freezes the simulated pose
        // until Ack_Move sees endReceived.
        if (Time.time - lastSyncTime > 1f)
        {
            endReceived = true;
            return;
        }

        //位移
        position += velocity * deltaTime;

        //插值旋转角度
        rotation = Quaternion.Slerp(rotation, serverR, deltaTime * 3.0f);
    }

    public void Ack_Move(NtfPlayerMove xData)
    {
        // The first update only seeds the state, sets linearArrived and returns.
        if (!linearArrived)
        {
            startTime = Time.time;
            position = Utility.PostionToVector3(xData.x, xData.y, xData.z);
            serverR.Set(xData.qx / 100.0f, xData.qy / 100.0f, xData.qz / 100.0f, xData.qw / 100.0f);
            rotation = serverR;
            serverV.Set(xData.vx, xData.vy, xData.vz);
            shift = Vector3.zero;
            velocity = serverV;
            deltaSpeed = Vector3.Dot(velocity, serverR * Vector3.forward);
            endReceived = false;
            linearArrived = true;
            lastSyncTime = Time.time;
            return;
        }

        linearArrived = true;
        lastSyncTime = Time.time;

        serverP = Utility.PostionToVector3(xData.x, xData.y, xData.z);
        serverR.Set(xData.qx / 100.0f, xData.qy / 100.0f, xData.qz / 100.0f, xData.qw / 100.0f);
        serverV.Set(xData.vx, xData.vy, xData.vz);

        // A stall snaps position, rotation and velocity all at once and skips latency handling for
        // this update.
        if (endReceived)
        {
            position = serverP;
            rotation = serverR;
            velocity = serverV;
            deltaSpeed = Vector3.Dot(velocity, serverR * Vector3.forward);
            shift = Vector3.zero;
            endReceived = false;
            return;
        }

        float latency = (PlayerManager.Instance.ServerTime - xData.cstime - 16) / 1000.0f;
        if (latency < 0 || latency > finishLatency)
        {
            if (latency > finishLatencyMax)
            {
                mightbeEnd = true;
                return;
            }
            latency = Mathf.Clamp(latency, 0, finishLatency);
        }

        // Velocity is not reset here; it is rebuilt just below from serverV and the cleared shift.
        if (mightbeEnd)
        {
            mightbeEnd = false;
            position = serverP;
            rotation = serverR;
            shift = Vector3.zero;
        }

        Vector3 predict = serverP + serverV * latency;
        shift = Vector3.Lerp(shift, predict - position, 0.3f);
        velocity = serverV + shift / min_d;
        // deltaSpeed is the part of velocity that lies along the server facing.
        deltaSpeed = Vector3.Dot(velocity, serverR * Vector3.forward);

        // Logs the gap from the simulated pose to the transform first, then latency, server speed,
        // corrected speed, the offset along the transform's forward axis and the angle between
        // that axis and velocity.
        Debug.LogFormat("{3} {0} {1} {2} {4} {5}", latency, serverV.magnitude, velocity.magnitude,
            Vector3.Distance(position, transform.position), Vector3.Dot(position - transform.position, transform.forward),
            Vector3.Angle(transform.forward, velocity.normalized));
    }

    public void Relive(Vector3 position, Vector3 direction)
    {
        this.position = position;
        rotation = Quaternion.LookRotation(direction);
        // On respawn, speed is one third of PlayerAircraft's MaxSpeed, pointed along direction.
        deltaSpeed = GetComponent<PlayerAircraft>().MaxSpeed / 3;
        velocity = deltaSpeed * direction;
        shift = Vector3.zero;
    }

    //OnDrawGizmos
    void OnDrawGizmos()
    {
        // Marks the simulated position so it can be compared with the rendered aircraft in the
        // Scene view.
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(position, 1);
    }
}

/*
 * Steers a remote aircraft from server move updates. Ack_Move stores the server pose, projects it
 * forward by the message latency and turns the gap to the local transform into AircraftControl's
 * Velocity and Speed. In each Fly frame, GamingFly moves the transform by that velocity and turns
 * it toward the server rotation. Before the first update, the aircraft flies straight ahead and
 * speeds up. Once updates are older than finishLatencyMax, it stops moving until the next update
 * snaps it into place.
 */
using UnityEngine;
using Protocols;

public class DummyAircraft : MonoBehaviour
{
    //--------------------SERVER_DATA---------------------
    private Vector3 position;
    private Quaternion rotation;
    private Vector3 velocity;
    private float finishTime;
    private float finishLatency;
    private float finishLatencyMax;
    private bool endReceived;
    //--------------------SERVER_DATA---------------------

    private Vector3 shift;

    private float min_d = 16f;

    private AircraftControl aircraftControl;

    // Use this for initialization
    void Start()
    {
        aircraftControl = GetComponent<AircraftControl>();
    }

    // Update is called once per frame
    void Update()
    {
        if (aircraftControl.State == BattleState.Fly && !endReceived)
        {
            GamingFly();
        }
    }

    void GamingFly()
    {
        //流逝的时间
        float deltaTime = Time.smoothDeltaTime;

        // finishTime stays zero until the first Ack_Move, so this test chooses between
        // server-driven motion and free flight.
        if (finishTime != 0f)
        {
            if (Time.time - finishTime > finishLatencyMax)
            {
                endReceived = true;
                return;
            }

            //位移
            transform.position += aircraftControl.Velocity * deltaTime;

            //插值旋转角度
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, deltaTime * 3.0f);
        }
        else
        {
            // Free flight moves along the current facing and raises Speed by MaxAcceleration per
            // second.
            transform.position += transform.forward * aircraftControl.Speed * deltaTime;
            aircraftControl.Speed += deltaTime * aircraftControl.MaxAcceleration;
        }

        //更新位置时，进度计算更新
        aircraftControl.RacePath.Progress();
        aircraftControl.Distance = aircraftControl.RacePath.Distance;
    }

    public void Ack_Move(NtfPlayerMove xData)
    {
        if (aircraftControl.IsFinished()) return;

        finishTime = Time.time;
        position = Utility.PostionToVector3(xData.x, xData.y, xData.z);
        rotation.Set(xData.qx / 100.0f, xData.qy / 100.0f, xData.qz / 100.0f, xData.qw / 100.0f);
        velocity.Set(xData.vx, xData.vy, xData.vz);

        // Server time minus the client stamp, less 16 ms, converted to seconds; for example,
        // ServerTime 1100 and cstime 1000 give (1100 - 1000 - 16) / 1000 = 0.084 s.
        float latency = (PlayerManager.Instance.ServerTime - xData.cstime - 16) / 1000.0f;
        if (latency < 0 || latency > finishLatency)
        {
            if (latency > finishLatencyMax)
            {
                endReceived = true;
                return;
            }
            latency = Mathf.Clamp(latency, 0, finishLatency);
        }

        var endPos = position + velocity * latency;
        // After a stall, the aircraft jumps to the projected pose and drops the old correction
        // instead of steering back gradually.
        if (endReceived)
        {
            endReceived = false;
            transform.position = endPos;
            transform.rotation = rotation;
            shift = Vector3.zero;
        }

        // Each update moves shift 30% of the way toward the current error, and dividing by min_d
        // turns it into extra velocity; a steady 16-unit gap adds 1 unit/s.
        shift = Vector3.Lerp(shift, endPos - transform.position, 0.3f);
        aircraftControl.Velocity = velocity + shift / min_d;
        aircraftControl.Speed = Vector3.Dot(aircraftControl.Velocity, rotation * Vector3.forward);
    }

    public void Relive(Vector3 position, Vector3 direction)
    {
        // Resets the stored pose, speed and correction, but the transform itself is not moved
        // here.
        this.position = position;
        rotation = Quaternion.LookRotation(direction);
        aircraftControl.Speed = aircraftControl.MaxSpeed / 3;
        aircraftControl.Velocity = aircraftControl.Speed * direction;
        shift = Vector3.zero;
    }

}

/*
 * Animates an aircraft's control surfaces, engines and spinning parts from control input and
 * throttle. Start records each item's rest local rotation. Each frame, Update takes input from a
 * sibling AircraftControl if one is found; until then it uses the values last passed to
 * DynamicControlInput. Each item's type then picks a formula that turns pitch, roll, yaw or
 * throttle into an angle. Move eases the item toward its rest rotation plus that offset, while
 * NakedMove spins Rotation items continuously.
 */
using System;
using UnityEngine;

public class DynamicsControl : MonoBehaviour {
    /// <summary>
    /// Multiplied by Time.smoothDeltaTime: in Move it sets the fraction of the way to the target
    /// covered each frame, in NakedMove it scales degrees per second.
    /// </summary>
    [SerializeField] public float m_Smoothing;
    [SerializeField] public ControlItem[] m_ControlItems;

    private AircraftControl m_Aircraft;

    private Vector3 m_PlayerInput;
    private float m_Throttle;

    /// <summary>
    /// Move composes every offset onto this stored rest pose, so offsets replace each other instead
    /// of accumulating.
    /// </summary>
    private void Start() {
        foreach (ControlItem item in m_ControlItems) {
            item.originalLocalRotation = item.transform.localRotation;
        }
    }

    /// <summary>
    /// Expects a Vector3 at index 0 and a float at index 1; other types make the casts throw.
    /// Update overwrites these values once an AircraftControl is found.
    /// </summary>
    public void DynamicControlInput(object[] obj)
    {
        m_PlayerInput = (Vector3)obj[0];
        m_Throttle = (float)obj[1];
    }

    private void Update() {
        // On the frame the component is first found, the stored values are still used; aircraft
        // values take over from the next frame.
        if (m_Aircraft) {
            m_PlayerInput = m_Aircraft.InputBias;
            m_Throttle = m_Aircraft.Throttle;
        } else {
            m_Aircraft = GetComponent<AircraftControl>();
        }

        foreach (ControlItem item in m_ControlItems) {
            // Reverse flips only the pitch and yaw terms, never the roll term or throttle.
            int reverseMutliplier = item.reverse ? -1 : 1;
            switch (item.type) {
                case ControlItem.Type.LeftAileron: {
                    Move(item, Quaternion.Euler(item.amount * m_PlayerInput.z, 0, 0));
                    break;
                }
                case ControlItem.Type.RightAileron: {
                    Move(item, Quaternion.Euler(-item.amount * m_PlayerInput.z, 0, 0));
                    break;
                }
                case ControlItem.Type.Elevator: {
                    Move(item, Quaternion.Euler(item.amount * -m_PlayerInput.y * reverseMutliplier, 0, 0));
                    break;
                }
                case ControlItem.Type.LeftElevon: {
                    // Elevons mix pitch and roll, e.g. y=0.5, z=0.2 gives 0.7 on the left and 0.3
                    // on the right, each times amount.
                    float angle = m_PlayerInput.y * reverseMutliplier + m_PlayerInput.z;
                    Move(item, Quaternion.Euler(item.amount * angle, 0, 0));
                    break;
                }
                case ControlItem.Type.RightElevon: {
                    float angle = m_PlayerInput.y * reverseMutliplier - m_PlayerInput.z;
                    Move(item, Quaternion.Euler(item.amount * angle, 0, 0));
                    break;
                }
                case ControlItem.Type.Rudder: {
                    Move(item, Quaternion.Euler(0, item.amount * -m_PlayerInput.x * reverseMutliplier, 0));
                    break;
                }
                case ControlItem.Type.LeftRuddervator: {
                    // Ruddervators mix yaw and pitch about local Y, e.g. x=0, y=1 gives -amount on
                    // the left and +amount on the right.
                    float angle = -m_PlayerInput.x * reverseMutliplier - m_PlayerInput.y;
                    Move(item, Quaternion.Euler(0, item.amount * angle, 0));
                    break;
                }
                case ControlItem.Type.RightRuddervator: {
                    float angle = -m_PlayerInput.x * reverseMutliplier + m_PlayerInput.y;
                    Move(item, Quaternion.Euler(0, item.amount * angle, 0));
                    break;
                }
                case ControlItem.Type.LeftEngine: {
                    float pitch = m_PlayerInput.y * reverseMutliplier + m_PlayerInput.z;
                    float yaw = -m_PlayerInput.x * reverseMutliplier;
                    Move(item, Quaternion.Euler(item.amount * pitch, item.amount * yaw, 0));
                    break;
                }
                case ControlItem.Type.RightEngine: {
                    float pitch = m_PlayerInput.y * reverseMutliplier - m_PlayerInput.z;
                    float yaw = -m_PlayerInput.x * reverseMutliplier;
                    Move(item, Quaternion.Euler(item.amount * pitch, item.amount * yaw, 0));
                    break;
                }
                case ControlItem.Type.Accelerator: {
                        // Full throttle (1) gives no offset and zero throttle gives the full
                        // amount.
                        float lerp = 1 - m_Throttle;
                        Move(item, Quaternion.Euler(item.amount * lerp, 0, 0));
                        break;
                    }
                case ControlItem.Type.LeftAccelerator: {
                    // InverseLerp clamps, so throttle 0.5 or below gives 0, 0.9 gives 0.5, and 1.3
                    // or above gives 1.
                    float lerp = Mathf.InverseLerp(0.5f, 1.3f, m_Throttle);
                    Move(item, Quaternion.Euler(0, -item.amount * lerp, 0));
                        break;
                    }
                case ControlItem.Type.RightAccelerator: {
                    float lerp = Mathf.InverseLerp(0.5f, 1.3f, m_Throttle);
                    Move(item, Quaternion.Euler(0, item.amount * lerp, 0));
                        break;
                    }
                case ControlItem.Type.Rotation: {
                    // Squaring makes spin speed rise with the square of throttle, e.g. throttle
                    // 0.5 gives a quarter of amount.
                    float lerp = m_Throttle * m_Throttle;
                    NakedMove(item, item.amount * lerp);
                        break;
                    }
            }
        }
    }

    private void Move(ControlItem item, Quaternion rotation) {
        // The offset is applied in the item's own frame, after its rest rotation.
        Quaternion delta = item.originalLocalRotation * rotation;
        // With m_Smoothing 10 and a 0.016 s frame, the part moves about 16% toward the target per
        // frame. A factor of 1 or more snaps it straight to the target.
        item.transform.localRotation = Quaternion.Slerp(item.transform.localRotation, delta, m_Smoothing * Time.smoothDeltaTime);
    }

    /// <summary>
    /// Rotates incrementally every frame rather than toward a target pose, so the angle keeps
    /// growing and the rest rotation is ignored. The Z axis is negated.
    /// </summary>
    private void NakedMove(ControlItem item, float value) {
        switch(item.rotateAxis)
        {
            case ControlItem.RotateAxis.X: item.transform.Rotate(Vector3.right, value * m_Smoothing * Time.smoothDeltaTime); break;
            case ControlItem.RotateAxis.Y: item.transform.Rotate(Vector3.up, (value * m_Smoothing) * Time.smoothDeltaTime); break;
            case ControlItem.RotateAxis.Z: item.transform.Rotate(Vector3.forward, -value * m_Smoothing * Time.smoothDeltaTime); break;
        }
    }

    [Serializable]
    public class ControlItem {
        public enum RotateAxis {
            X,
            Y,
            Z
        }
        public enum Type {
            LeftAileron,
            RightAileron,
            Elevator,
            LeftElevon,
            RightElevon,
            Rudder,
            LeftRuddervator,
            RightRuddervator,
            LeftEngine,
            RightEngine,
            Accelerator,
            LeftAccelerator,
            RightAccelerator,
            Rotation
        }

        public Transform transform;
        public Type type;
        public RotateAxis rotateAxis;
        public float amount;
        public bool reverse;

        /// <summary>
        /// Filled in Start and read by Move.
        /// </summary>
        [HideInInspector] public Quaternion originalLocalRotation;
    }
}

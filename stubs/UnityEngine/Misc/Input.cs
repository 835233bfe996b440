// Stand-in for the Unity engine's Input: keys, axes, mouse and gyroscope as plain data that the player program sets, for running the game's code outside Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private sealed class KeyState
        {
            public bool Held;
            public int ChangedFrame = -1;
        }

        private static readonly Dictionary<KeyCode, KeyState> s_keys = new Dictionary<KeyCode, KeyState>();
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        // The player program stands in for a touch screen.
        public static bool touchSupported { get; set; } = true;

        public static Gyroscope gyro { get; } = new Gyroscope();

        // Stand-in only: presses or releases a key (mouse buttons are KeyCode.Mouse0 + n) from the
        // next frame on; GetKeyDown/GetKeyUp answer true during that frame.
        public static void SetKey(KeyCode key, bool held)
        {
            if (!s_keys.TryGetValue(key, out KeyState state))
            {
                state = new KeyState();
                s_keys[key] = state;
            }
            if (state.Held != held)
            {
                state.Held = held;
                state.ChangedFrame = Time.frameCount + 1;
            }
        }

        // Stand-in only: the value GetAxis answers for an axis name until set again.
        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        public static bool GetKey(KeyCode key)
        {
            return s_keys.TryGetValue(key, out KeyState state) && state.Held;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keys.TryGetValue(key, out KeyState state) && state.Held && state.ChangedFrame == Time.frameCount;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_keys.TryGetValue(key, out KeyState state) && !state.Held && state.ChangedFrame == Time.frameCount;
        }

        public static float GetAxis(string axisName)
        {
            return s_axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }
    }

    public sealed class Gyroscope
    {
        public bool enabled { get; set; }

        // Settable here so that the player program can tilt the device; zero without a gyroscope.
        public Vector3 gravity { get; set; }
    }
}

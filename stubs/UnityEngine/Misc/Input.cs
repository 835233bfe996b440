// Stand-in for the Unity engine's Input: keys, mouse and gyroscope as plain data that the player program sets, and the
// axes of the project's Input Manager settings (ProjectSettings/InputManager.txt beside the Assets folder) read from the
// held keys, for running the game's code outside Unity.
using System;
using System.Collections.Generic;
using System.IO;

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
        private static Dictionary<string, KeyCode[]> s_axes;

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

        // An axis of the settings: -1 while its negative key is held, 1 while its positive one is, 0 for neither or both.
        public static float GetAxis(string axisName)
        {
            if (s_axes == null)
            {
                var axes = new Dictionary<string, KeyCode[]>();
                foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, "..", "ProjectSettings", "InputManager.txt")))
                {
                    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 3 && !line.StartsWith("//"))
                    {
                        axes[words[0]] = new[] { Enum.Parse<KeyCode>(words[1]), Enum.Parse<KeyCode>(words[2]) };
                    }
                }
                s_axes = axes;
            }
            if (!s_axes.TryGetValue(axisName, out KeyCode[] keys))
            {
                throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
            return (GetKey(keys[1]) ? 1f : 0f) - (GetKey(keys[0]) ? 1f : 0f);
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

// Stand-in for the Unity engine's enums (log, platform, input, rendering, physics), for running the game's code outside Unity.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40
    }

    /// <summary>
    /// Unity marks HideFlags with the [Flags] attribute; this stub does not.
    /// </summary>
    public enum HideFlags
    {
        HideAndDontSave = 61
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public enum QualityLevel
    {
        Fastest = 0,
        Fast = 1,
        Simple = 2,
        Good = 3,
        Beautiful = 4,
        Fantastic = 5
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public enum FilterMode
    {
        Bilinear = 1
    }

    public enum FontStyle
    {
        Normal = 0
    }

    public enum LightType
    {
        Directional = 1
    }

    public enum LightShadows
    {
        None = 0,
        Soft = 2
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags
    {
        None = 0,
        RealtimeEmissive = 1
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        ContinuousDynamic = 2
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1
    }

    public enum ForceMode
    {
        Impulse = 1
    }

    public enum KeyCode
    {
        Backspace = 8,
        Escape = 27,
        Space = 32,
        Minus = 45,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Equals = 61,
        A = 97,
        B = 98,
        D = 100,
        E = 101,
        M = 109,
        N = 110,
        Q = 113,
        R = 114,
        T = 116,
        W = 119,
        X = 120,
        Z = 122,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F8 = 289,
        F9 = 290,
        F11 = 292,
        F12 = 293,
        LeftShift = 304,
        LeftControl = 306,
        Mouse0 = 323
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10
    }

    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum AmbientMode
    {
        Skybox = 0,
        Flat = 3
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}

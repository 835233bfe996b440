using System;
using UnityEngine;

// A timed glow on an aircraft: colorFunc gives the colour for the seconds since startTime.
public class HighLightData
{
    public float startTime;
    public float endTime;
    public Func<float, Color> colorFunc;
}

// Shader property names the aircraft materials take.
public static class ShaderProps
{
    public const string _Color = "_Color";
    public const string _MainTex = "_MainTex";
    public const string _MainTexTiles = "_MainTexTiles";
    public const string _ShadowTex = "_ShadowTex";
    public const string _ShadowMatrix = "_ShadowMatrix";
    public const string _ShadowStrength = "_ShadowStrength";
    public const string _WaveColor = "_WaveColor";
}

// Child names the screen effects look up.
public static class StringResources
{
    public const string Plane = "Plane";
}

// Game dictionary texts are language table rows named by their number.
public static class GameUtils
{
    public static string GetDictionaryText(int id)
    {
        return StringManager.GetString(id.ToString());
    }
}

// Aircraft's attack log entry, kept by type only (Aircraft.m_attackRecords).
public class AttackRecord
{
}

// An AI aircraft's skill plan, kept by type only (Aircraft.m_skillData).
public class SkillData
{
}

// A device listed in the debug panel, kept by type only (DebugMgr.deviceInfos).
public class DeviceInfo
{
}

using System.Collections.Generic;
using UnityEngine;

public static class MathfExt
{
    // Wraps an angle into [min, max), max - min being one turn: (370, 0, 360) gives 10, (270, -180, 180) gives -90.
    public static float ClampAngle(float angle, float min, float max)
    {
        float range = max - min;
        float a = (angle - min) % range;
        if (a < 0f)
            a += range;
        return a + min;
    }

    // Distance from p to the line through a and b.
    public static float GetTriangleHeight(Vector3 p, Vector3 a, Vector3 b)
    {
        Vector3 ab = b - a;
        float length = ab.magnitude;
        return length > 0f ? Vector3.Cross(ab, p - a).magnitude / length : (p - a).magnitude;
    }
}

public static class OtherExtensions
{
    // "RRGGBB", as Utility.StringToColor reads it.
    public static string ToHexStringRGB(Color c)
    {
        return string.Format("{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255), Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255), Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255));
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }

    // The object at a path under this one.
    public static object Get(this GameObject go, string path)
    {
        return go.transform.Find(path);
    }

    // A value a component of the object holds under a name (a field or property of type T).
    public static T Get<T>(this GameObject go, string name)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            var field = c.GetType().GetField(name);
            if (field != null && field.GetValue(c) is T value)
                return value;
            var property = c.GetType().GetProperty(name);
            if (property != null && property.GetValue(c) is T propertyValue)
                return propertyValue;
        }
        return default(T);
    }

    public static bool StartsWithPrefix(this string text, string prefix)
    {
        return !string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, System.StringComparison.Ordinal);
    }
}

using System;
using System.Globalization;
using System.Text;
using DG.Tweening;
using Protocols;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers: rich-text colours, prices, ratings, times and stamps, vectors kept as text or
/// sent as positions, and the panel title slide.
/// </summary>
public static class Utility
{
    static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // Milliseconds since 1970 (UTC), the clock the server speaks.
    public static long Timestamp
    {
        get { return DateTimeToStamp(DateTime.UtcNow); }
    }

    public static long DateTimeToStamp(DateTime time)
    {
        return (long)(time.ToUniversalTime() - s_epoch).TotalMilliseconds;
    }

    public static DateTime StampToDateTime(long stamp)
    {
        return s_epoch.AddMilliseconds(stamp).ToLocalTime();
    }

    public static string GetTimeToString(long stamp)
    {
        return StampToDateTime(stamp).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
    }

    // "mm:ss", or "hh:mm:ss" from one hour up.
    public static string GetTimeStr(long seconds)
    {
        if (seconds < 0)
            seconds = 0;
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        return t.TotalHours >= 1 ? string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds) : string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
    }

    public static string GetTimeStr(float seconds, bool showMinutes, bool showSeconds)
    {
        int total = Mathf.Max(0, (int)seconds);
        if (showMinutes && showSeconds)
            return GetTimeStr((long)total);
        return showMinutes ? (total / 60).ToString("00") : total.ToString();
    }

    // The largest whole unit: "3d", "5h", "12m", else "1m".
    public static string GetTimeStrAbbreviation(long seconds)
    {
        if (seconds >= 86400)
            return seconds / 86400 + "d";
        if (seconds >= 3600)
            return seconds / 3600 + "h";
        return Math.Max(1, seconds / 60) + "m";
    }

    // Whole hours from one hour up, else whole minutes.
    public static int GetHoursOrMinutes(int seconds)
    {
        return seconds >= 3600 ? seconds / 3600 : seconds / 60;
    }

    // A maintenance stamp is legal while it lies in the future.
    public static bool MaintainingTimeIsLegal(long stamp)
    {
        return stamp > Timestamp;
    }

    // A trial time (ShopConfig.TrialTime) in seconds; none is 0.
    public static long GetTrailTime(string trialTime)
    {
        long seconds;
        return long.TryParse(trialTime, out seconds) ? seconds : 0;
    }

    /// <summary>
    /// A price is one or more "|"-separated amounts, each led by its currency: G gold, D diamond,
    /// C money. The result holds gold, diamond and money, "0" for a currency not asked.
    /// </summary>
    public static string[] GetMoney(string price)
    {
        var money = new[] { "0", "0", "0" };
        if (string.IsNullOrEmpty(price))
            return money;
        foreach (string part in price.Split('|'))
        {
            if (part.Length < 2)
                continue;
            int slot = "GDC".IndexOf(part[0]);
            if (slot >= 0)
                money[slot] = part.Substring(1);
        }
        return money;
    }

    public static string ColorText(string color, string text)
    {
        return "<color=#" + color + ">" + text + "</color>";
    }

    // "RRGGBB" or "RRGGBBAA", with or without '#'.
    public static Color StringToColor(string hex)
    {
        if (string.IsNullOrEmpty(hex))
            return Color.white;
        hex = hex.TrimStart('#');
        float[] c = { 1f, 1f, 1f, 1f };
        for (int i = 0; i < 4 && i * 2 + 2 <= hex.Length; i++)
        {
            c[i] = int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
        }
        return new Color(c[0], c[1], c[2], c[3]);
    }

    public static Color UIColor(string hex)
    {
        return StringToColor(hex);
    }

    // Ratings are hundredths of a percent; below zero means no rating.
    public static float GetPercent(int rating)
    {
        return rating < 0 ? rating : Mathf.Min(100f, rating / 100f);
    }

    public static string GetRankString(int rating)
    {
        return "TOP" + GetPercent(rating).ToString("0.#", CultureInfo.InvariantCulture) + "%";
    }

    // The better the top percent, the warmer the colour; no rating stays white.
    public static void SetTOPTextColor(Text text, float percent, string content)
    {
        text.text = content;
        string color = percent < 0f ? Palette.White : percent <= 1f ? Palette.Yellow_Common : percent <= 10f ? Palette.Purple : percent <= 50f ? Palette.Lightblue_Battle : Palette.White;
        text.color = UIColor(color);
    }

    public static void SetFontSizeAnimAndColor(Text text, int fontSize, Color color)
    {
        text.fontSize = fontSize;
        text.color = color;
    }

    // A wide character (CJK) counts as two.
    public static int GetStringLength(string text)
    {
        if (text == null)
            return 0;
        int length = 0;
        foreach (char c in text)
        {
            length += c > 0xFF ? 2 : 1;
        }
        return length;
    }

    // Keeps letters, digits, CJK and '_'; spaces and symbols are dropped from a name.
    public static string OperationalCharacter(string text)
    {
        var sb = new StringBuilder();
        foreach (char c in text ?? string.Empty)
        {
            if (char.IsLetterOrDigit(c) || c == '_')
                sb.Append(c);
        }
        return sb.ToString();
    }

    public static bool StringIsNotBlank(string text)
    {
        return !string.IsNullOrEmpty(text) && text.Trim().Length > 0;
    }

    const string ClientVersion = "1.0.0";

    // The version this client was built as; the server refuses one that is too old.
    public static string GetClientVersion()
    {
        return ClientVersion;
    }

    // Whether the client version reaches the required one, compared part by part ("1.2.10" > "1.2.9").
    public static bool CompareVersion(string clientVersion, string requiredVersion)
    {
        string[] a = (clientVersion ?? "0").Split('.');
        string[] b = (requiredVersion ?? "0").Split('.');
        for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
        {
            int x = i < a.Length ? int.Parse(a[i]) : 0;
            int y = i < b.Length ? int.Parse(b[i]) : 0;
            if (x != y)
                return x > y;
        }
        return true;
    }

    // MHz of the first processor as the system reports it (/proc/cpuinfo), 0 when it does not.
    public static float GetprocessorFrequency()
    {
        try
        {
            foreach (string line in System.IO.File.ReadLines("/proc/cpuinfo"))
            {
                if (line.StartsWith("cpu MHz"))
                    return float.Parse(line.Substring(line.IndexOf(':') + 1), CultureInfo.InvariantCulture);
            }
        }
        catch (System.IO.IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
        return 0f;
    }

    public static Vector3 StringToVector3(string text)
    {
        string[] p = text.Trim('(', ')').Split(',');
        return new Vector3(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
    }

    public static string Vector3ToString(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z);
    }

    public static Position Vector3ToPostion(float x, float y, float z)
    {
        return new Position { x = x, y = y, z = z };
    }

    public static Vector3 PostionToVector3(float x, float y, float z)
    {
        return new Vector3(x, y, z);
    }

    // Where a world point shows on the UI: through the main camera onto the screen, then into the
    // UI camera's world.
    public static Vector3 WordToUIWordPoint(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        screen.z = 0f;
        Camera ui = UIManager.Instance.UICamera;
        return ui != null ? ui.ScreenToWorldPoint(screen) : screen;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go == null ? null : go.GetComponentInParent<T>();
    }

    public static void SetRectTransformSize(RectTransform rect, Vector2 size)
    {
        rect.sizeDelta = size;
    }

    // Moves a panel title to the height y: sliding when animate, at once otherwise.
    public static void PanelTitleAnimation(Transform title, float y, bool animate = false)
    {
        if (animate)
        {
            title.DOMoveY(y, 0.3f);
            return;
        }
        Vector3 p = title.position;
        title.position = new Vector3(p.x, y, p.z);
    }
}

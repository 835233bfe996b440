// Stand-in for the Unity player: loads the start view (the object the first scene holds), runs frames at a fixed
// step and prints the log; typed commands stand in for the screen and the touch.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    public const float Step = 1f / 30f;
    // The objects the first scene holds, in the order they wake: the main camera, the event system, then GameMain.
    public static readonly string[] StartViews = { "Scenes/Start/Main Camera", "Scenes/Start/EventSystem", "Scenes/Start/GameMain" };

    // The first scene: its objects built from the start views, then awake and running.
    public static void Start()
    {
        foreach (string path in StartViews)
        {
            var view = (GameObject)ViewLoader.Load(path, typeof(GameObject));
            UnityEngine.Object.Instantiate(view).name = view.name;
        }
    }

    // Runs frames until the condition holds or the seconds of frames have passed; true when it holds. Frames run
    // as fast as they can, or in step with the clock for a person at the keyboard.
    public static bool RunUntil(Func<bool> condition, float seconds, bool realTime = false)
    {
        for (float t = 0f; t < seconds; t += Step)
        {
            if (condition())
            {
                return true;
            }
            EngineLoop.RunFrame(Step);
            Thread.Sleep(realTime ? (int)(Step * 1000) : 1);
        }
        return condition();
    }

    // A key pressed, held for the seconds of frames (one frame at least), and released.
    public static void Press(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        RunUntil(() => false, Mathf.Max(seconds, Step), true);
        Input.SetKey(key, false);
    }

    // One typed command; false for quit.
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        bool done = true;
        switch (words[0])
        {
            case "click":
                done = words.Length > 1 && UIInput.Click(words[1]);
                break;
            case "type":
                done = words.Length > 1 && UIInput.Type(words[1], words.Length > 2 ? words[2] : string.Empty);
                break;
            case "toggle":
                done = words.Length > 2 && UIInput.SetToggle(words[1], words[2] == "on");
                break;
            case "set":
                done = words.Length > 2 && UIInput.SetValue(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "drag":
                // Onto another object by its path, or to a screen point "X Y", the finger held still SECONDS (a frame at
                // least) after the press and after the slide.
                string[] point = words.Length > 2 ? words[2].Split(' ') : new string[0];
                float x = 0f, y = 0f;
                bool toPoint = point.Length >= 2 && float.TryParse(point[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x)
                    && float.TryParse(point[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out y);
                float held = Mathf.Max(point.Length > 2 ? Seconds(point[2]) : 0f, Step);
                done = words.Length > 2 && (toPoint ? UIInput.Drag(words[1], new Vector2(x, y), () => RunUntil(() => false, held, true)) : UIInput.Drag(words[1], words[2]));
                break;
            case "key":
                KeyCode key = default(KeyCode);
                done = words.Length > 1 && Enum.TryParse(words[1], true, out key);
                if (done)
                {
                    Press(key, words.Length > 2 ? Seconds(words[2]) : 0f);
                }
                break;
            case "link":
                // A shared link opened on the phone, which hands it to the app.
                Uri link = null;
                done = words.Length > 1 && Uri.TryCreate(words[1], UriKind.Absolute, out link);
                if (done)
                {
                    Firebase.Invites.FirebaseInvites.Receive(link);
                }
                break;
            case "wait":
                RunUntil(() => false, words.Length > 1 ? Seconds(words[1]) : 1f, true);
                break;
            case "show":
                string prefix = words.Length > 1 ? words[1] : string.Empty;
                string shown = string.Concat(UIInput.Describe().Split('\n').Where(l => l.Length > 0 && l.StartsWith(prefix)).Select(l => l + "\n"));
                Console.Write(shown.Length == 0 && prefix.Length > 0 ? State(prefix) : shown);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("commands: click PATH | type PATH TEXT | toggle PATH on|off | set PATH VALUE | drag PATH TOPATH|X Y [SECONDS] | key KEY [SECONDS] | link URL | wait SECONDS | show [PATH] | quit");
                break;
        }
        if (!done)
        {
            Console.WriteLine("not on screen: " + line);
        }
        return true;
    }

    // An object with no text or control (the title over an aircraft, its health bar), named in full: active, or set
    // active under a hidden parent (the nearest active one found by its path).
    private static string State(string path)
    {
        int cut = path.Length;
        GameObject above = null;
        while (above == null && (cut = path.LastIndexOf('/', cut - 1)) > 0)
        {
            above = GameObject.Find(path.Substring(0, cut));
        }
        Transform named = cut < 0 ? GameObject.Find(path)?.transform : above?.transform.Find(path.Substring(cut + 1));
        return named == null || !named.gameObject.activeSelf ? string.Empty
            : path + (named.gameObject.activeInHierarchy ? "  active\n" : "  active under a hidden parent\n");
    }

    private static float Seconds(string text)
    {
        return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
    }

    // Option --keyboard: a desktop without a touch screen, where the keys steer.
    public static void Main(string[] args)
    {
        Input.touchSupported = !args.Contains("--keyboard");
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();
        Start();
        while (!commands.IsCompleted && !Application.QuitRequested)
        {
            if (commands.TryTake(out string line))
            {
                if (!Execute(line))
                {
                    break;
                }
                continue;
            }
            EngineLoop.RunFrame(Step);
            Thread.Sleep((int)(Step * 1000));
        }
        Application.Quit();
    }
}

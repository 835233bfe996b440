// Stand-in for the Unity engine's Application class (paths from a setting, platform, log event), for running the game's code outside Unity.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string s_dataPath;
        private static string s_persistentDataPath;

        // The game's Assets folder: UNITY_DATA_PATH, else the nearest "Assets" folder up from the
        // current directory, else ./Assets.
        public static string dataPath
        {
            get { return s_dataPath ?? (s_dataPath = DefaultDataPath()); }
            set { s_dataPath = value; }
        }

        // Where PlayerPrefs and downloads are kept: UNITY_PERSISTENT_DATA_PATH, else a folder in the temp dir.
        public static string persistentDataPath
        {
            get
            {
                return s_persistentDataPath ?? (s_persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Path.GetTempPath(), "UnityPersistentData"));
            }
            set { s_persistentDataPath = value; }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        // The platform the game targets.
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        // The application id the build is made with.
        public static string identifier { get; set; } = string.Empty;

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;

        // Stand-in only: the last url the game asked to open (nothing is opened).
        public static string LastOpenedUrl { get; set; }

        // Stand-in only: set once the game has asked to quit; the player program ends on it.
        public static bool QuitRequested { get; set; }

        public static void OpenURL(string url)
        {
            LastOpenedUrl = url;
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            QuitRequested = true;
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        private static string DefaultDataPath()
        {
            string fromEnvironment = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            if (!string.IsNullOrEmpty(fromEnvironment))
            {
                return fromEnvironment;
            }
            for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Assets");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }
    }
}

// Stand-in for the Unity engine's PlayerPrefs, kept in a text file in Application.persistentDataPath, for running the game's code outside Unity.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";

        private static readonly object s_lock = new object();
        private static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        private static string s_loadedFrom;

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        // Rewrites the file with one line per key (each Set has already appended its line).
        public static void Save()
        {
            lock (s_lock)
            {
                string path = Load();
                var text = new StringBuilder();
                foreach (KeyValuePair<string, object> pair in s_values)
                {
                    text.Append(Line(pair.Key, pair.Value));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text.ToString());
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_lock)
            {
                Load();
                return s_values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_lock)
            {
                // Unlike Unity, which writes preferences to disk on Save or when the application
                // quits, every Set here appends its line to the file at once, so a value is on
                // disk even if Save is never called.
                string path = Load();
                s_values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, Line(key, value));
            }
        }

        // Reads the file the first time, and again when Application.persistentDataPath has changed.
        // Later lines for a key replace earlier ones.
        private static string Load()
        {
            string path = Path.Combine(Application.persistentDataPath, FileName);
            if (path == s_loadedFrom)
            {
                return path;
            }
            s_values.Clear();
            s_loadedFrom = path;
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3)
                    {
                        continue;
                    }
                    string key = Unescape(parts[1]);
                    string value = Unescape(parts[2]);
                    if (parts[0] == "i")
                    {
                        s_values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        s_values[key] = value;
                    }
                }
            }
            return path;
        }

        private static string Line(string key, object value)
        {
            string type = value is int ? "i" : "s";
            string text = value is int number ? number.ToString(CultureInfo.InvariantCulture) : (string)value;
            return type + "\t" + Escape(key) + "\t" + Escape(text) + "\n";
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}

// Stand-in for the Unity engine's AndroidJavaObject and AndroidJavaClass (calls into Java on Android): there is no Java here, so calls do nothing and answer empty values, for running the game's code outside Unity.
// An application's meta-data bundle answers from the app's manifest, Assets/Plugins/Android/AndroidManifest.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private const string Bundle = "android.os.Bundle";
        private static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
        private readonly string m_className;

        // The <meta-data> entries of the manifest's application, by name; a test may set one.
        public static readonly Dictionary<string, string> MetaData = ReadMetaData();

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
        }

        public void Call(string methodName, params object[] args)
        {
        }

        // A Java object answer is an empty stand-in object, so that chained calls go on; other answers are empty.
        public T Call<T>(string methodName, params object[] args)
        {
            string value;
            if (m_className == Bundle && methodName == "getString" && MetaData.TryGetValue((string)args[0], out value))
            {
                return (T)(object)value;
            }
            return Empty<T>();
        }

        // The display's DisplayMetrics density is the screen's; an ApplicationInfo's metaData is the manifest's bundle.
        public T Get<T>(string fieldName)
        {
            if (fieldName == "metaData")
            {
                return (T)(object)new AndroidJavaObject(Bundle);
            }
            return fieldName == "xdpi" || fieldName == "ydpi" ? (T)(object)Screen.dpi : Empty<T>();
        }

        public T GetStatic<T>(string fieldName)
        {
            return Empty<T>();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Empty<T>();
        }

        public void Dispose()
        {
        }

        private static Dictionary<string, string> ReadMetaData()
        {
            var entries = new Dictionary<string, string>();
            string path = Path.Combine(Application.dataPath, "Plugins/Android/AndroidManifest.xml");
            if (File.Exists(path))
            {
                foreach (XElement data in XDocument.Load(path).Descendants("meta-data"))
                {
                    entries[(string)data.Attribute(Android + "name")] = (string)data.Attribute(Android + "value");
                }
            }
            return entries;
        }

        private static T Empty<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

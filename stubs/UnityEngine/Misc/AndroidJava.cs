// Stand-in for the Unity engine's AndroidJavaObject and AndroidJavaClass (calls into Java on Android): there is no Java here, so calls do nothing and answer empty values, for running the game's code outside Unity.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        // A Java object answer is an empty stand-in object, so that chained calls go on; other answers are empty.
        public T Call<T>(string methodName, params object[] args)
        {
            return Empty<T>();
        }

        // The display's DisplayMetrics density is the screen's.
        public T Get<T>(string fieldName)
        {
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

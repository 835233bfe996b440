using UnityEngine;

/// <summary>
/// A singleton component on a GameObject of its own, made on the first access and kept across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<T>();
            }
            return s_instance;
        }
    }
}

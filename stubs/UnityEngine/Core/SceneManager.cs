// Stand-in for the Unity engine's UnityEngine.SceneManagement: engine scenes are not written, so loading one
// destroys the scene's objects, keeps the DontDestroyOnLoad ones, builds the scene's own objects from the views under
// Assets/Scenes/<name>/ (if any) and raises sceneLoaded, for running the game's code outside Unity.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        private static Scene s_active = new Scene(string.Empty);
        private static string s_pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return s_active;
        }

        // As in Unity, the load completes at the start of the next frame.
        public static void LoadScene(string sceneName)
        {
            s_pending = sceneName;
        }

        internal static void LoadPendingScene()
        {
            if (s_pending == null)
            {
                return;
            }
            string name = s_pending;
            s_pending = null;
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go && go.transform.parent == null && !go.m_keptOnLoad)
                {
                    go.DestroyNow();
                }
            }
            s_active = new Scene(name);
            string dir = System.IO.Path.Combine(Application.dataPath, "Scenes", name);
            foreach (string file in System.IO.Directory.Exists(dir) ? System.IO.Directory.GetFiles(dir, "*.prefab") : new string[0])
            {
                var view = (GameObject)ViewLoader.Load("Scenes/" + name + "/" + System.IO.Path.GetFileNameWithoutExtension(file), typeof(GameObject));
                Object.Instantiate(view).name = view.name;
            }
            sceneLoaded?.Invoke(s_active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            s_active = new Scene(string.Empty);
            s_pending = null;
            sceneLoaded = null;
        }
    }
}

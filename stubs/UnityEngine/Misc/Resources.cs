// Stand-in for the Unity engine's Resources: text assets from files under Application.dataPath/Resources, blank placeholders for art, for running the game's code outside Unity.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".bytes", ".xml", ".json" };

        public static Object Load(string path)
        {
            return LoadAsset(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return LoadAsset(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return LoadAsset(path, systemTypeInstance);
        }

        // Nothing is held that could be unloaded: the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        // The one place that decides what a path answers for a type.
        internal static Object LoadAsset(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = FindTextFile(path);
                if (file != null)
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = name };
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                return ViewLoader.Load("Resources/" + path, type);
            }
            return Placeholder(type, name);
        }

        // Art is not shipped: a blank object of the asked type, named after the path's last part.
        internal static Object Placeholder(Type type, string name)
        {
            Object asset;
            if (type == typeof(Sprite))
            {
                asset = Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                asset = new Texture2D(64, 64);
            }
            else if (type == typeof(Material))
            {
                asset = new Material(Shader.Find("Standard"));
            }
            else if (type == typeof(Shader))
            {
                return Shader.Find(name);
            }
            else if (type == typeof(Cubemap) || type == typeof(AudioClip) || type == typeof(Font) || type == typeof(Mesh) || type == typeof(ShaderVariantCollection))
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            else
            {
                return null;
            }
            asset.name = name;
            return asset;
        }

        private static string FindTextFile(string path)
        {
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            foreach (string extension in TextExtensions)
            {
                if (File.Exists(basePath + extension))
                {
                    return basePath + extension;
                }
            }
            return File.Exists(basePath) ? basePath : null;
        }
    }
}

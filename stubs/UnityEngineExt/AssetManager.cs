// Stand-in for the maker's UnityEngineExt asset library (AssetManager, AssetRequest, AtlasManager, AssetUpdater): assets
// come from the project's Assets folder by the paths the code names, art as blank placeholders; no bundles, no updates.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEngineExt
{
    public static class AssetManager
    {
        public enum Source
        {
            AssetBundles
        }

        // Assets are read from Application.dataPath, so there is no bundle root to set.
        public static void Init(Source source, string platform, string rootPath, object unused)
        {
        }

        public static void Reinit(string rootPath)
        {
        }

        public static Object Load(string path)
        {
            return ViewLoader.Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return ViewLoader.Load(path, typeof(T)) as T;
        }

        public static Object LoadAsset(string path, Type type)
        {
            return ViewLoader.Load(path, type);
        }

        // The load is done at once: the request is complete when returned.
        public static AssetRequest LoadAsync(string path)
        {
            return new AssetRequest(Load(path));
        }

        // No bundles are held, so there is nothing to unload.
        public static void CleanUp(string[] keepBundleNames, float delay)
        {
        }

        public static void UnloadBundle(string path)
        {
        }
    }

    public class AssetRequest : CustomYieldInstruction
    {
        internal AssetRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; }

        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }
    }

    public static class AtlasManager
    {
        private static readonly Dictionary<string, Sprite> s_sprites = new Dictionary<string, Sprite>();

        // One sprite per path, as an atlas holds it. Also called as path.LoadSprite().
        public static Sprite LoadSprite(this string path)
        {
            if (!s_sprites.TryGetValue(path, out Sprite sprite))
            {
                sprite = AssetManager.Load<Sprite>(path);
                s_sprites[path] = sprite;
            }
            return sprite;
        }

        public static Texture2D GetAtlas(string path)
        {
            return AssetManager.Load<Texture2D>(path);
        }
    }

    // No update server is reachable: the update ends at once, successful, with nothing downloaded.
    public sealed class AssetUpdater
    {
        private AssetUpdater()
        {
        }

        public bool isDone { get; private set; }
        public bool success { get; private set; }
        public float progress { get; private set; }
        public string message { get; private set; } = string.Empty;
        public string version { get; private set; } = string.Empty;

        public static AssetUpdater Update(string streamingAssetsPath, string persistentDataPath, string url, Func<string, string> localize)
        {
            return new AssetUpdater { isDone = true, success = true, progress = 1f };
        }
    }
}

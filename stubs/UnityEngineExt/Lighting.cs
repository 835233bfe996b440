// Stand-in for UnityEngineExt's map lighting helpers (the maker's library): shadow blocks and indirect light per receiver.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngineExt
{
    public class ShadowBlock
    {
        public Matrix4x4 matrix = Matrix4x4.identity;
        public Texture texture;
        public Texture textureDetail;
    }

    // Objects that take the map's shadows; each receiver gets the block it stands in.
    public static class ShadowManager
    {
        static readonly Dictionary<GameObject, ShadowBlock> s_receivers = new Dictionary<GameObject, ShadowBlock>();

        public static void AddReceiver(GameObject go)
        {
            if (go != null && !s_receivers.ContainsKey(go))
                s_receivers.Add(go, new ShadowBlock());
        }

        public static void RemoveReceiver(GameObject go)
        {
            if (go != null)
                s_receivers.Remove(go);
        }

        public static ShadowBlock GetShadowBlock(GameObject go)
        {
            ShadowBlock block;
            return go != null && s_receivers.TryGetValue(go, out block) ? block : null;
        }

        // Follows each receiver: the block maps world space onto the receiver's shadow texture.
        public static void Update()
        {
            foreach (var pair in s_receivers)
            {
                if (pair.Key != null)
                    pair.Value.matrix = pair.Key.transform.worldToLocalMatrix;
            }
        }

        public static void Clear()
        {
            s_receivers.Clear();
        }
    }

    // The map's indirect light: the shadow map text holds the light colour as "r g b a" (full light without one).
    public static class IndirectLightManager
    {
        static readonly HashSet<GameObject> s_receivers = new HashSet<GameObject>();
        static Color s_color = Color.white;

        public static void Load(TextAsset data)
        {
            s_color = Color.white;
            if (data == null || string.IsNullOrEmpty(data.text))
                return;
            string[] parts = data.text.Split(new[] { ' ', '\n', '\r', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            float r, g, b, a;
            if (parts.Length >= 4 && float.TryParse(parts[0], out r) && float.TryParse(parts[1], out g) && float.TryParse(parts[2], out b) && float.TryParse(parts[3], out a))
                s_color = new Color(r, g, b, a);
        }

        public static void AddReceiver(GameObject go)
        {
            if (go != null)
                s_receivers.Add(go);
        }

        public static void RemoveReceiver(GameObject go)
        {
            if (go != null)
                s_receivers.Remove(go);
        }

        public static Color GetColor(GameObject go)
        {
            return s_color;
        }

        public static void Update()
        {
            s_receivers.RemoveWhere(go => go == null);
        }

        public static void Clear()
        {
            s_receivers.Clear();
            s_color = Color.white;
        }
    }
}

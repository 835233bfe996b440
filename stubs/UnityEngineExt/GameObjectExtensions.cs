// Stand-in for UnityEngineExt's GameObject and Transform extensions (the maker's engine helper library).
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngineExt
{
    public static class GameObjectExtensions
    {
        public static void SetLayerRecursively(this GameObject go, int layer)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }

        // The renderer's own copy of its material, so edits do not reach other objects.
        public static Material GetUniqueMaterial(this GameObject go)
        {
            Renderer renderer = go.GetComponent<Renderer>();
            return renderer != null ? renderer.material : null;
        }

        // Shows or hides by the renderers, so the object and its scripts stay active.
        public static void Show(this GameObject go, bool recursive = true)
        {
            SetVisible(go, recursive, true);
        }

        public static void Hide(this GameObject go, bool recursive = true)
        {
            SetVisible(go, recursive, false);
        }

        static void SetVisible(GameObject go, bool recursive, bool visible)
        {
            Renderer[] renderers = recursive ? go.GetComponentsInChildren<Renderer>(true) : go.GetComponents<Renderer>();
            foreach (Renderer r in renderers)
            {
                r.enabled = visible;
            }
        }

        // Puts the other object where this one was, under the same parent, and destroys this one.
        public static void ReplaceWith(this GameObject go, GameObject other)
        {
            other.transform.SetParent(go.transform.parent, false);
            other.transform.position = go.transform.position;
            other.transform.rotation = go.transform.rotation;
            other.transform.localScale = go.transform.localScale;
            other.name = go.name;
            Object.Destroy(go);
        }
    }

    public static class TransformExtensions
    {
        public static Transform[] GetChildren(this Transform t)
        {
            var children = new Transform[t.childCount];
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = t.GetChild(i);
            }
            return children;
        }
    }
}

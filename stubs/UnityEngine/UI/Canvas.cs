// Stand-in for Unity's UI core types in namespace UnityEngine (Canvas, CanvasGroup, UIVertex, RectTransformUtility),
// for running the game's code outside Unity.
namespace UnityEngine
{
    /// <summary>
    /// Canvas has no members in this stub, unlike Unity's Canvas, which carries settings such as
    /// renderMode, sortingOrder and scaleFactor.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
    }

    /// <summary>
    /// Only alpha and blocksRaycasts are kept here; Unity's CanvasGroup also has interactable and
    /// ignoreParentGroups, which this stub lacks.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
    }

    public static class RectTransformUtility
    {
        // Without a camera (screen-space overlay) the ray runs straight into the screen, as in Unity.
        private static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam == null)
            {
                return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
            }
            Vector3 near = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, cam.nearClipPlane));
            Vector3 far = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, cam.nearClipPlane + 1f));
            return new Ray(near, (far - near).normalized);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float distance))
            {
                return false;
            }
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 worldPoint))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        // The bounds of the child's rects (its own and its active descendants'), in the root's local space.
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            RectTransform[] rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            var min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            var max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Matrix4x4 toLocal = root.worldToLocalMatrix;
            foreach (RectTransform rt in rects)
            {
                Rect r = rt.rect;
                foreach (Vector2 corner in new[] { new Vector2(r.x, r.y), new Vector2(r.x, r.y + r.height), new Vector2(r.x + r.width, r.y + r.height), new Vector2(r.x + r.width, r.y) })
                {
                    Vector3 v = toLocal.MultiplyPoint3x4(rt.TransformPoint(corner));
                    min = Vector3.Min(min, v);
                    max = Vector3.Max(max, v);
                }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}

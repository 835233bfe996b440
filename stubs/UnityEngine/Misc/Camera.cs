// Stand-in for the Unity engine's Camera: settings kept as data, real projection math from its transform and the Screen size, for running the game's code outside Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_cameras = new List<Camera>();

        public Camera()
        {
            s_cameras.Add(this);
        }

        // The first enabled camera, on an active object, whose object is tagged "MainCamera".
        public static Camera main
        {
            get
            {
                s_cameras.RemoveAll(camera => !camera);
                foreach (Camera camera in s_cameras)
                {
                    if (IsLive(camera) && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                s_cameras.RemoveAll(camera => !camera);
                return s_cameras.FindAll(IsLive).ToArray();
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public DepthTextureMode depthTextureMode { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }

        // The whole screen, or the whole target texture when the camera draws into one.
        public Rect pixelRect
        {
            get
            {
                return targetTexture != null
                    ? new Rect(0f, 0f, targetTexture.width, targetTexture.height)
                    : new Rect(0f, 0f, Screen.width, Screen.height);
            }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        public float aspect
        {
            get
            {
                Rect rect = pixelRect;
                return rect.height > 0f ? rect.width / rect.height : 1f;
            }
        }

        // Screen pixels from the bottom left, z the distance in front of the camera along its forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            Rect rect = pixelRect;
            return new Vector3(rect.x + viewport.x * rect.width, rect.y + viewport.y * rect.height, viewport.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
        }

        // The inverse of WorldToScreenPoint: z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect rect = pixelRect;
            float vx = (position.x - rect.x) / rect.width;
            float vy = (position.y - rect.y) / rect.height;
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((vx - 0.5f) * 2f * half.x, (vy - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        // Half the width and height of the view at the given distance.
        private Vector2 HalfExtents(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        private static bool IsLive(Camera camera)
        {
            return camera.enabled && camera.gameObject != null && camera.gameObject.activeInHierarchy;
        }
    }
}

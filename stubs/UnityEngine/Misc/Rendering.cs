// Stand-in for the Unity engine's renderers, lights and render settings: data holders (nothing is drawn), for running the game's code outside Unity.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_sharedMaterial;
        [NonSerialized] private bool m_ownsMaterial;

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public bool useLightProbes { get; set; } = true;

        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        // Art is not shipped: a renderer without a material has a blank one.
        public Material sharedMaterial
        {
            // Unity gives null when no material is assigned; here the first read creates and keeps
            // a Standard material named Default-Material.
            get { return m_sharedMaterial ?? (m_sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" }); }
            set
            {
                m_sharedMaterial = value;
                m_ownsMaterial = false;
            }
        }

        // As in Unity, the first use makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_ownsMaterial)
                {
                    Material source = sharedMaterial;
                    m_sharedMaterial = new Material(source) { name = source.name + " (Instance)" };
                    m_ownsMaterial = true;
                }
                return m_sharedMaterial;
            }
            set
            {
                m_sharedMaterial = value;
                m_ownsMaterial = value != null;
            }
        }

        public Material[] materials
        {
            // This always has exactly one element, the instanced material; Unity gives an instance
            // for every material slot the renderer has.
            get { return new[] { material }; }
        }

        // The world-space box of the mesh this object shows, or a point at its position.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = mesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                    world.Encapsulate(new Bounds(transform.TransformPoint(corner), Vector3.zero));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] m_positions = new Vector3[2];
        internal float m_startWidth = 1f;
        internal float m_endWidth = 1f;
        internal Color m_startColor = Color.white;
        internal Color m_endColor = Color.white;

        public float startWidth
        {
            get { return m_startWidth; }
        }

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            m_startWidth = start;
            m_endWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            m_startColor = start;
            m_endColor = end;
        }
    }

    public class MeshFilter : Component
    {
        [NonSerialized] private bool m_ownsMesh;

        public Mesh sharedMesh { get; set; }

        // As in Unity, the first use makes this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!m_ownsMesh)
                {
                    Mesh copy = new Mesh { name = sharedMesh != null ? sharedMesh.name + " Instance" : "Mesh" };
                    if (sharedMesh != null)
                    {
                        // Only these five arrays are copied; Unity's copy also keeps the rest of
                        // the mesh, such as tangents, further UV sets, submeshes and bounds.
                        copy.vertices = sharedMesh.vertices;
                        copy.normals = sharedMesh.normals;
                        copy.uv = sharedMesh.uv;
                        copy.colors = sharedMesh.colors;
                        copy.triangles = sharedMesh.triangles;
                    }
                    sharedMesh = copy;
                    m_ownsMesh = true;
                }
                return sharedMesh;
            }
        }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Directional;
        public float intensity { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
    }

    public class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
    }

    public class FlareLayer : Behaviour
    {
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
    }

    public static class Graphics
    {
        // Copies one texture into another on the graphics card; there is none here.
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }
    }

    public static class QualitySettings
    {
        internal static int s_level;

        public static int antiAliasing { get; set; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // Only the index is stored; Unity also applies that level's settings, such as
            // antiAliasing, which stays as it was here.
            s_level = index;
        }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
        public static Color fogColor { get; set; } = Color.gray;
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientLight { get; set; }
        public static Material skybox { get; set; }
    }

    public static class ScreenCapture
    {
        // There is no screen to capture: the request is logged.
        public static void CaptureScreenshot(string filename)
        {
            Debug.Log("CaptureScreenshot: " + filename + " (no screen here, nothing written)");
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        // Gizmos are drawn in the editor's scene view only.
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}

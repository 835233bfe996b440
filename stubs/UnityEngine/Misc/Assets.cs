// Stand-in for the Unity engine's asset types (textures, sprites, materials, shaders, meshes, fonts, clips, text): data holders, for running the game's code outside Unity.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // The pixels are not kept (art is not shipped): a blank texture answers transparent black.
        public Color GetPixel(int x, int y)
        {
            return Color.clear;
        }
    }

    // Nothing is drawn into it: only its size and settings are kept.
    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth and format arguments are dropped, unlike Unity, where a render texture keeps
        /// them in its depth and format properties.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public int antiAliasing { get; set; } = 1;

        /// <summary>
        /// Every call makes a new texture, unlike Unity, which hands out pooled textures and reuses
        /// the ones given back to ReleaseTemporary.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        /// <summary>
        /// Nothing is returned to a pool here, because GetTemporary keeps none.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }

        /// <summary>
        /// This always reports success, unlike Unity, where creating the texture on the graphics
        /// device can fail and return false.
        /// </summary>
        public bool Create()
        {
            return true;
        }

        public void DiscardContents()
        {
        }
    }

    public sealed class Cubemap : Texture
    {
        internal Cubemap()
        {
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Rect rect { get; private set; }

        public Texture2D texture { get; private set; }

        /// <summary>
        /// The pivot is ignored, unlike Unity, where the sprite keeps it in its pivot property.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : string.Empty };
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
        internal static readonly HashSet<string> s_globalKeywords = new HashSet<string>();

        private Shader()
        {
        }

        /// <summary>
        /// Every shader reports itself as supported, unlike Unity, where the answer depends on the
        /// graphics hardware.
        /// </summary>
        public bool isSupported
        {
            get { return true; }
        }

        // Every shader is there: the one of that name, made on first use.
        public static Shader Find(string name)
        {
            // No name is ever refused, unlike Unity, which returns null for a shader it does not
            // know.
            lock (s_shaders)
            {
                if (!s_shaders.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    s_shaders[name] = shader;
                }
                return shader;
            }
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_globals[name] = value;
        }

        public static void SetGlobalInt(string name, int value)
        {
            s_globals[name] = (float)value;
        }

        public static void SetGlobalColor(string name, Color value)
        {
            s_globals[name] = value;
        }

        public static void SetGlobalMatrix(string name, Matrix4x4 value)
        {
            s_globals[name] = value;
        }

        public static void EnableKeyword(string keyword)
        {
            s_globalKeywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            s_globalKeywords.Remove(keyword);
        }
    }

    // Material properties are kept by name: floats (ints too, as Unity does), colors, vectors,
    // matrices, textures with their offset and scale, tags and keywords.
    public class Material : Object
    {
        private const string MainTex = "_MainTex";

        private readonly Dictionary<string, float> m_floats;
        private readonly Dictionary<string, Color> m_colors;
        private readonly Dictionary<string, Vector4> m_vectors;
        private readonly Dictionary<string, Matrix4x4> m_matrices;
        private readonly Dictionary<string, Texture> m_textures;
        private readonly Dictionary<string, Vector2> m_offsets;
        private readonly Dictionary<string, Vector2> m_scales;
        private readonly Dictionary<string, string> m_tags;
        private readonly HashSet<string> m_keywords;
        private int m_renderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
            m_floats = new Dictionary<string, float>();
            m_colors = new Dictionary<string, Color>();
            m_vectors = new Dictionary<string, Vector4>();
            m_matrices = new Dictionary<string, Matrix4x4>();
            m_textures = new Dictionary<string, Texture>();
            m_offsets = new Dictionary<string, Vector2>();
            m_scales = new Dictionary<string, Vector2>();
            m_tags = new Dictionary<string, string>();
            m_keywords = new HashSet<string>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
            m_matrices = new Dictionary<string, Matrix4x4>(source.m_matrices);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
            m_tags = new Dictionary<string, string>(source.m_tags);
            m_keywords = new HashSet<string>(source.m_keywords);
            m_renderQueue = source.m_renderQueue;
            globalIlluminationFlags = source.globalIlluminationFlags;
        }

        public Shader shader { get; set; }

        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        // -1 means the shader's queue; shaders here all draw in the geometry queue (2000).
        public int renderQueue
        {
            get { return m_renderQueue < 0 ? 2000 : m_renderQueue; }
            set { m_renderQueue = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTex); }
            set { SetTexture(MainTex, value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return m_offsets.TryGetValue(MainTex, out Vector2 offset) ? offset : Vector2.zero; }
            set { SetTextureOffset(MainTex, value); }
        }

        public Vector2 mainTextureScale
        {
            get { return m_scales.TryGetValue(MainTex, out Vector2 scale) ? scale : new Vector2(1f, 1f); }
            set { SetTextureScale(MainTex, value); }
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            Copy(mat.m_floats, m_floats);
            Copy(mat.m_colors, m_colors);
            Copy(mat.m_vectors, m_vectors);
            Copy(mat.m_matrices, m_matrices);
            Copy(mat.m_textures, m_textures);
            Copy(mat.m_offsets, m_offsets);
            Copy(mat.m_scales, m_scales);
        }

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetInt(string name, int value)
        {
            m_floats[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            m_colors[name] = value;
        }

        // A color the material was never given answers white, the usual default of a shader's color.
        public Color GetColor(string name)
        {
            return m_colors.TryGetValue(name, out Color value) ? value : Color.white;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_vectors[name] = value;
        }

        public void SetMatrix(string name, Matrix4x4 value)
        {
            m_matrices[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return m_textures.TryGetValue(name, out Texture value) ? value : null;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_offsets[name] = value;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            m_scales[name] = value;
        }

        public void SetOverrideTag(string tag, string value)
        {
            m_tags[tag] = value;
        }

        public void EnableKeyword(string keyword)
        {
            m_keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            m_keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return m_keywords.Contains(keyword);
        }
        private static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
        {
            to.Clear();
            foreach (KeyValuePair<string, T> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }

    public sealed class ShaderVariantCollection : Object
    {
        // Compiles the shaders ahead of drawing; nothing is drawn here.
        public void WarmUp()
        {
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector3[] m_normals = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private Color[] m_colors = new Color[0];
        private int[] m_triangles = new int[0];
        private readonly Dictionary<int, List<Vector2>> m_uvChannels = new Dictionary<int, List<Vector2>>();

        public Bounds bounds { get; set; }

        public int vertexCount
        {
            get { return m_vertices.Length; }
        }

        // Setting the vertices recalculates the bounds, as Unity does.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_vertices.Clone(); }
            set
            {
                m_vertices = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_normals.Clone(); }
            set { m_normals = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_uv.Clone(); }
            set { m_uv = (Vector2[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])m_colors.Clone(); }
            set { m_colors = (Color[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_triangles.Clone(); }
            // No index is checked against the vertex count, unlike Unity, which rejects triangles
            // that point past the vertices.
            set { m_triangles = (int[])value.Clone(); }
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // Channel 0 is stored apart from uv, so the uv property does not show it, unlike
            // Unity, where SetUVs(0, …) sets uv.
            m_uvChannels[channel] = new List<Vector2>(uvs);
        }

        // Dynamic meshes are a hint to the renderer only.
        public void MarkDynamic()
        {
        }

        // Normals are only read by the renderer; they stay as they are.
        public void RecalculateNormals()
        {
        }

        private void RecalculateBounds()
        {
            if (m_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_vertices[0];
            Vector3 max = m_vertices[0];
            foreach (Vector3 v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class Font : Object
    {
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;
        private string m_text;

        public TextAsset(string text)
        {
            m_text = text;
            m_bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get
            {
                if (m_text == null)
                {
                    using (var reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
                    {
                        m_text = reader.ReadToEnd();
                    }
                }
                return m_text;
            }
        }
    }
}

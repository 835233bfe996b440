// Stand-in for Unity's UnityEngine.UI graphics (Graphic, Text, Image, RawImage, VertexHelper, mesh effects): data
// holders, nothing is drawn; for running the game's code outside Unity.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // Nothing is drawn, so there is no mesh to rebuild: OnPopulateMesh and the mesh effects are not run.
        public virtual void SetAllDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        private Sprite m_OverrideSprite;
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        // Shown instead of sprite while set.
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set { m_OverrideSprite = value; }
        }

        public Type type { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public int fillOrigin { get; set; }

        public void SetNativeSize()
        {
            Sprite shown = overrideSprite;
            if (shown != null)
            {
                rectTransform.sizeDelta = shown.rect.size;
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount
        {
            get { return m_Vertices.Count; }
        }

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back });
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = m_Vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            m_Vertices[i] = vertex;
        }

        // The triangles' vertices in order, shared vertices repeated.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in m_Indices)
            {
                stream.Add(m_Vertices[index]);
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public virtual void ModifyMesh(Mesh mesh)
        {
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    // A UI-extensions effect that tints the vertices along a gradient; nothing is drawn, so only its setting is kept.
    public class Gradient : BaseMeshEffect
    {
        public UnityEngine.Gradient EffectGradient { get; set; }

        public override void ModifyMesh(VertexHelper vh)
        {
        }
    }

    // Nothing is drawn: the outline adds no vertices.
    public class Outline : BaseMeshEffect
    {
        public override void ModifyMesh(VertexHelper vh)
        {
        }
    }
}

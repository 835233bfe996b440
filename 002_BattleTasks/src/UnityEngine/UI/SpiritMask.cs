/*
 * Maps each vertex of a UI graphic's mesh to its position normalized within the mesh's bounding
 * rectangle and stores that in UV channel 1. The Mesh overload reads the bounds from mesh.bounds,
 * while the VertexHelper overload computes them from the vertex stream and also replaces every
 * vertex color with m_maskColor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/SpiritMask")]
    public class SpiritMask : BaseMeshEffect
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ModifyMesh(Mesh mesh)
        {
            if (!IsActive())
                return;

            var bounds = mesh.bounds;

            var vertices = mesh.vertices;

            List<Vector2> uvs = new List<Vector2>();

            for (int i = 0; i < vertices.Length; i++)
            {
                // A zero-width or zero-height mesh divides by zero here.
                uvs.Add(new Vector2((vertices[i].x - bounds.min.x) / bounds.size.x, (vertices[i].y - bounds.min.y) / bounds.size.y));
            }

            mesh.SetUVs(1, uvs);
        }

        public Color m_maskColor;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ModifyMesh(VertexHelper helper)
        {
            if (!IsActive())
                return;

            List<UIVertex> verts = null;

            if (helper.currentVertCount == 0)
                return;

            verts = new List<UIVertex>();

            helper.GetUIVertexStream(verts);

            // Starting at opposite infinities lets the first vertex set both bounds.
            Vector3 min = Vector3.one * float.PositiveInfinity;
            Vector3 max = Vector3.one * float.NegativeInfinity;
            for (int i = 0; i < verts.Count; i++)
            {
                min = Vector3.Min(min, verts[i].position);
                max = Vector3.Max(max, verts[i].position);
            }

            Vector3 size = max - min;

            UIVertex vert = new UIVertex();
            for (int i = 0; i < helper.currentVertCount; i++)
            {
                helper.PopulateUIVertex(ref vert, i);
                // Example: with min.x = -50 and size.x = 100, a vertex at x = 0 gets u = 0.5.
                vert.uv1 = new Vector2((vert.position.x - min.x) / size.x, (vert.position.y - min.y) / size.y);
                vert.color = m_maskColor;
                helper.SetUIVertex(vert, i);
            }
        }

    }
}

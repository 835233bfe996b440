/*
 * Animates a mesh as a wave. Each frame it moves every vertex away from its cached original
 * position by a sine in x and a cosine in z, then recalculates the normals. Start caches the
 * original data and marks the mesh dynamic for frequent updates.
 */
using UnityEngine;

public class WavingBackground : MonoBehaviour
{
	public float m_waveHeight;

	public float m_waveSpeed;

	private Mesh m_mesh;

	private Vector2[] m_uv;

	private Vector3[] m_vertices;

	private Vector3[] m_normals;

	private Vector3[] m_newVertices;

	private void Start()
	{
		m_mesh = GetComponent<MeshFilter>().mesh;
		m_mesh.MarkDynamic();
		m_uv = m_mesh.uv;
		m_vertices = m_mesh.vertices;
		m_normals = m_mesh.normals;
		m_newVertices = new Vector3[m_mesh.vertexCount];
	}

	private void Update()
	{
		for (int num3 = 0; num3 < m_mesh.vertexCount; num3++)
		{
			// Vertices where y - x/1.5 is above 3 or below -5 get a z swing eight times larger
			// (cos/2 instead of cos/16).
			float num = m_vertices[num3].y - m_vertices[num3].x / 1.5f;
			// Scales the speed by the fractional part of x: x=2.5 gives 1.1 and x=-2.5 gives 0.9.
			float num4 = 1f + (m_vertices[num3].x - (int)m_vertices[num3].x) / 5f;
			float num2 = m_vertices[num3].x * 2f + Time.time * m_waveSpeed * num4;
			float depth = (num > 3f || num < -5f) ? Mathf.Cos(num2) / 2f : Mathf.Cos(num2) / 16f;
			Vector3 zero = new Vector3(Mathf.Sin(num2), 0f, depth) * m_waveHeight;
			// Offsets are added to the original vertices rather than the previous frame, so motion
			// never builds up.
			m_newVertices[num3] = m_vertices[num3] + zero;
		}
		m_mesh.vertices = m_newVertices;
		m_mesh.RecalculateNormals();
	}
}

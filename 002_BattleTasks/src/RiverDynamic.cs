/*
 * Scrolls the river mesh's texture and keeps two groups of particle systems playing. StartDynamic
 * finds the river under TerrainBlock and the particles under the "Cabinet_Particle" child.
 * UpdateDynamic then drives both every frame.
 */
using UnityEngine;

public class RiverDynamic : BaseDynamic
{
	private Material m_material;

	private ParticleSystem[] m_particleSystems;

	private ParticleSystem[] m_waterSystems;

	protected override void StartDynamic()
	{
		Transform river = TerrainBlock.Find("su/River_02/tt_05_wd_river_01");
		if ((bool)river)
		{
			// Renderer.material gives this renderer its own material instance, so the offset
			// changes only this river.
			m_material = river.GetComponent<MeshRenderer>().material;
		}
		if (!m_material)
		{
			Debug.LogError("Loading Terrain");
		}
		m_particleSystems = transform.Find("Cabinet_Particle/water01").GetComponentsInChildren<ParticleSystem>();
		m_waterSystems = transform.Find("Cabinet_Particle/water_b").GetComponentsInChildren<ParticleSystem>();
	}

	protected override void UpdateDynamic()
	{
		// The vertical offset grows half a unit per second: at 4 s it is 2.
		m_material.mainTextureOffset = new Vector2(0f, Time.time / 2f);
		foreach (ParticleSystem particleSystem2 in m_particleSystems)
		{
			// Any system that has stopped is started again, so the water keeps running.
			if (!particleSystem2.isPlaying)
			{
				particleSystem2.Play();
			}
		}
		foreach (ParticleSystem particleSystem in m_waterSystems)
		{
			if (!particleSystem.isPlaying)
			{
				particleSystem.Play();
			}
		}
	}
}

/*
 * Draws lightning between two sprite markers along a power line and reports vehicles that cross
 * it. StartDynamic builds a LiveLightning with the power line's material. It gives that lightning
 * the marker positions and plays it. UpdateDynamic advances the lightning and sweeps a sphere
 * between the markers.
 */
using UnityEngine;
using UnityEngineExt;

public class SpaceDynamic2 : BaseDynamic
{
	private GameObject m_powerLine;

	private Transform m_t1;

	private Transform m_t2;

	private LiveLightning m_lightning;

	protected override void StartDynamic()
	{
		m_powerLine = transform.Find("su/PowerLine_05/Cube").gameObject;
		m_t1 = transform.Find("Sprite_biaotou01");
		m_t2 = transform.Find("Sprite_biaotou02");
		m_lightning = new LiveLightning(3, 4, 0f, 0.2f, Color.white, 10f, 0.1f, 0f);
		m_lightning.material = m_powerLine.GetComponent<MeshRenderer>().material;
		// The entries alternate between the t1 and t2 local positions, so the same two endpoints
		// appear three times.
		Vector3[] array = new Vector3[6];
		array[0] = m_t1.localPosition;
		array[1] = m_t2.localPosition;
		array[2] = m_t1.localPosition;
		array[3] = m_t2.localPosition;
		array[4] = m_t1.localPosition;
		array[5] = m_t2.localPosition;
		m_lightning.CreatePairs(m_powerLine.transform, array);
		m_lightning.Play(-1f);
	}

	protected override void UpdateDynamic()
	{
		m_lightning.Update();
		Vector3 vector = m_t2.position - m_t1.position;
		// Sweeps a sphere of radius 10 from t1 toward t2, covering their full distance, against
		// VehicleLayerMask.
		if (Physics.SphereCast(m_t1.position, 10f, vector, out RaycastHit hitInfo, vector.magnitude, VehicleLayerMask))
		{
			// Fires on every frame that a vehicle is hit, not only on the first contact.
			onMapEvent.Invoke(hitInfo.collider.gameObject, MapEventType.Hit);
			Debug.Log(hitInfo.collider.gameObject.name + "___" + MapEventType.Hit);
		}
	}
}

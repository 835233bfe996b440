/*
 * Turns this object toward target position plus offset after other updates each frame, and also
 * during editor gizmo passes.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
	// 看向目标的变换组件
	public Transform target;
	
	public Vector3 offset;
	
	void Start ()
	{
	}
	
	void LateUpdate ()
	{
		if (target)
		{
			// 看向目标
			transform.LookAt(target.position + offset);
		}
	}
	
	void OnDrawGizmos ()
	{
		// 在编辑器中也保持朝向目标
		LateUpdate();
	}
}

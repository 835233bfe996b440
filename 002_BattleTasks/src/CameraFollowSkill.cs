/*
 * Hands the camera to a follow mode for one target: Start turns off the sibling CameraControl,
 * Init derives an offset from the target's mesh bounds, LateUpdate places the camera there facing
 * the target's forward, and OnDestroy turns CameraControl back on.
 */
using UnityEngine;
public class CameraFollowSkill : MonoBehaviour
{
  private GameObject m_target;
  private CameraControl m_myControl;
  private Vector3 m_followOffset;

  private void Start()
  {
    this.m_myControl = this.GetComponent<CameraControl>();
    this.m_myControl.enabled = false;
  }

  public void Init(FXBase target)
  {
    Bounds bounds = target.GetComponentInChildren<MeshFilter>().sharedMesh.bounds;
    Vector3 size = bounds.size;
    // The offset is one mesh height up and one and a half mesh depths behind: a mesh 2 tall and 4
    // deep gives (0, 2, -6).
    this.m_followOffset = new Vector3(0.0f, size.y, -1.5f * size.z);
    this.m_target = target.gameObject;
    Debug.LogError(size.y + ",   " + (-1.5f * size.z));
  }

  private void Update()
  {
  }

  private void LateUpdate()
  {
    if (this.m_target)
    {
      this.transform.forward = this.m_target.transform.forward;
      this.transform.position = this.m_target.transform.position + m_followOffset.x * this.m_target.transform.right + m_followOffset.y * Vector3.up + m_followOffset.z * this.m_target.transform.forward;
    }
  }

  private void OnDestroy()
  {
    this.m_myControl.enabled = true;
  }
}

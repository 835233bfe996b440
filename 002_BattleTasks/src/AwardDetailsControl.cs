/*
 * Shows the assigned details panel while the pointer is held down and hides it on release.
 */
using UnityEngine;

public class AwardDetailsControl : MonoBehaviour
{
    public Transform AwardDetailsPanel;
    public void OnPointerDown()
    {
        AwardDetailsPanel.gameObject.SetActive(true);
    }
    public void OnPointerUp()
    {
        AwardDetailsPanel.gameObject.SetActive(false);
    }

}

using UnityEngine;

/// <summary>
/// Switches the debug panel between the debug and the player mode: the panel GameMain hands over
/// follows the Debug setting (PlayerPrefData.DebugMgr, "off" hides it) whenever it changes.
/// </summary>
public class ModeSwitch : MonoBehaviour
{
    Transform m_debugRoot;
    string m_mode;

    public void GetData(Transform debugRoot)
    {
        m_debugRoot = debugRoot;
        m_mode = null;
        Update();
    }

    void Update()
    {
        if (m_debugRoot == null || m_mode == PlayerPrefData.DebugMgr)
            return;
        m_mode = PlayerPrefData.DebugMgr;
        m_debugRoot.gameObject.SetActive(m_mode != "off");
    }
}

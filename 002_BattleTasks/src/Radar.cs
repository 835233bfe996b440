/*
 * Keeps an on-screen marker for every aircraft other than the local player's, pinned to the canvas
 * border and pointing toward that aircraft. Start creates one marker per aircraft from a prefab,
 * keyed by IdentID, and finds the UI canvas and UI camera by name. Each frame, Update projects
 * every aircraft to the screen and mirrors the point when the aircraft is behind the main camera.
 * It then rotates and shows or hides the marker, and pushes it onto the border through
 * ContainRectWithinSafeArea.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngineExt;
using Protocols;

public class Radar : MonoBehaviour
{
    Transform m_radar;
    /// <summary>
    /// This is the same list instance that BattleRoom holds, so Update sees its current contents.
    /// Every non-player entry needs a marker in m_monitoris, or the lookup in Update throws
    /// KeyNotFoundException.
    /// </summary>
    List<Aircraft> m_aircrafts;
    /// <summary>
    /// Maps each aircraft IdentID to its marker. A duplicate IdentID replaces the entry, and the
    /// earlier marker stays under m_radar.
    /// </summary>
    Dictionary<long, GameObject> m_monitoris = new Dictionary<long, GameObject>();
    //UI
    Camera uiCamera;
    Canvas upCanvas;
    //获得飞机数据、创建圆点

    void Start()
    {
        m_radar = transform.Find("Radar");
        m_aircrafts = Singleton<BattleRoom>.Instance.m_aircrafts;
        UnityEngine.Object monitorPrefab = AssetManager.Load(ResourcePath.UIItemPath + "RaidarMonitor");
        for (int i = 0; i < m_aircrafts.Count; i++)
        {
            if (m_aircrafts[i].IdentID == Singleton<PlayerManager>.Instance.PlayerID)
                continue;

            GameObject temObj = UnityEngine.Object.Instantiate(monitorPrefab) as GameObject;
            temObj.transform.SetParent(m_radar, false);
            temObj.name = m_aircrafts[i].Name;

            if (!m_monitoris.ContainsKey(m_aircrafts[i].IdentID))
                m_monitoris.Add(m_aircrafts[i].IdentID, temObj);
            else
                m_monitoris[m_aircrafts[i].IdentID] = temObj;
        }
        upCanvas = GameObject.Find("Canvas_Up").GetComponent<Canvas>();
        uiCamera = GameObject.Find("2DCarmera_UP").transform.GetComponent<Camera>();
    }
    void Update()
    {
        for (int i = 0; i < m_aircrafts.Count; i++)
        {
            if (m_aircrafts[i].IdentID == Singleton<PlayerManager>.Instance.PlayerID)
                continue;

            GameObject target = m_monitoris[m_aircrafts[i].IdentID];
            Vector3 screenPos = Camera.main.WorldToScreenPoint(m_aircrafts[i].transform.position);
            Vector3 forward = Camera.main.transform.TransformDirection(Vector3.forward);
            Vector3 toOther = m_aircrafts[i].transform.position - Camera.main.transform.position;
            float dotValue = Vector3.Dot(forward, toOther);
            Vector2 pos;
            //目标在摄像机后方时
            if (screenPos.z < 0)
            {
                // A point behind the camera projects inverted, so x and y are mirrored about the
                // screen centre. On a 1920×1080 screen, (300, 200) becomes (1620, 880), and both
                // branches give the same x.
                if (screenPos.x - Screen.width / 2 < 0)
                {
                    screenPos.x = Screen.width - screenPos.x;
                }
                else
                {
                    screenPos.x = -(screenPos.x - Screen.width);
                }
                screenPos.y = Screen.height - screenPos.y;
            }
            //屏幕坐标转换
            pos = uiCamera.ScreenToWorldPoint(screenPos);

            // Vector3.Angle is unsigned. It is negated for points to the right so that the z
            // rotation turns the marker's up axis toward pos; for example, pos (1, 0) gives −90°.
            float angle = Vector3.Angle(Vector3.up, pos.normalized);
            if (Vector3.Dot(Vector3.right, pos.normalized) > 0)
            {
                angle *= -1;
            }
            Quaternion o_asx = Quaternion.Euler(0, 0, angle);
            target.transform.rotation = o_asx;
            target.transform.position = new Vector3(pos.x, pos.y, 0f);

            Vector2 viePos = uiCamera.WorldToViewportPoint(pos);
            // An aircraft that is on screen and in front hides its marker, and one that is off
            // screen shows it. One that is on screen but behind the camera leaves the marker's
            // active state unchanged.
            if (viePos.x > 0 && viePos.x < 1 && viePos.y > 0 && viePos.y < 1)
            {
                if (dotValue >= 0)
                {
                    target.SetActive(false);
                }
            }
            else
            {
                target.SetActive(true);
            }
            ContainRectWithinSafeArea(target.GetComponent<RectTransform>(), upCanvas.transform);
        }
    }

    /// <summary>
    /// 矩形 与安全区的碰撞检测
    /// </summary>
    /// <param name="rectTransform"></param>
    /// <param name="targetTransform"></param>
    void ContainRectWithinSafeArea(RectTransform rectTransform, Transform targetTransform)
    {
        // Half the CanvasScaler reference resolution gives the border in canvas units, measured
        // from the canvas centre.
        Vector2 halfScreenSize = targetTransform.GetComponent<CanvasScaler>().referenceResolution / 2f;

        Bounds localBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(targetTransform, rectTransform);

        Vector2 localPosition = Vector2.zero;

        // Each ratio says how far the bounds centre must be scaled along its direction to reach
        // that border. The smaller ratio picks the edge that is hit first, so the marker always
        // lands on the border whether it starts inside or outside. With half size (960, 540) and
        // centre (480, 135), scaleX is 2 and scaleY is 4, so x goes to the right edge less the
        // extents and y becomes 270.
        float scaleX = halfScreenSize.x / Mathf.Abs(localBounds.center.x);
        float scaleY = halfScreenSize.y / Mathf.Abs(localBounds.center.y);

        if (scaleX < scaleY)
        {
            localPosition.x = (halfScreenSize.x - localBounds.extents.x) * Mathf.Sign(localBounds.center.x);
            localPosition.y = localBounds.center.y * scaleX;

            // Near a corner, this clamp stops the rect from reaching past the top or bottom edge.
            float limitY = Mathf.Abs(halfScreenSize.y - localBounds.extents.y);
            if (Mathf.Abs(localPosition.y) > limitY)
            {
                localPosition.y = limitY * Mathf.Sign(localPosition.y);
            }
        }
        else
        {
            localPosition.x = localBounds.center.x * scaleY;

            // Near a corner, this clamp stops the rect from reaching past the left or right edge.
            float limitX = Mathf.Abs(halfScreenSize.x - localBounds.extents.x);
            if (Mathf.Abs(localPosition.x) > limitX)
            {
                localPosition.x = limitX * Mathf.Sign(localPosition.x);
            }

            localPosition.y = (halfScreenSize.y - localBounds.extents.y) * Mathf.Sign(localBounds.center.y);
        }

        rectTransform.anchoredPosition = localPosition;
    }
}

/*
 * Mirrors Unity log messages into an on-screen Text panel and hosts hidden dropdowns for choosing
 * a server address and a map. Awake finds child objects by name and subscribes to
 * Application.logMessageReceived, with OnEnable and OnDisable using m_sActiveted to keep a single
 * subscription. Each message is appended with a colour chosen by its LogType, and the panel's
 * height grows by an estimate kept in m_Y. Past 10000 characters a cloned panel takes over, and
 * ClearDebug returns to the original one. Dropdown choices are written straight into
 * PlayerPrefData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 打印全部Debug.Log信息到UI上, 包括编辑器模式下
/// </summary>
public class DebugMgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; nothing here clears it on destroy.
    /// </summary>
    public static DebugMgr Instance;
    private Transform m_DebugContent;
    private Transform m_LogPanel;
    private float m_Y;
    private float m_width;
    private SceneType m_sSenType;

    // F1 事件穿透
    private bool m_touchBool = false;

    private List<DeviceInfo> deviceInfos;

    private Vector2 deviceScrollPosition = Vector2.zero;

    // 显示device弹窗
    private bool m_showDevicePopup = false;

    // 玩家testIP
    [HideInInspector]
    private Dropdown m_serverIPDropdown;

    // 切地图
    private Dropdown m_mapDropdown;

    private bool m_sActiveted = false;

    private void Awake()
    {
        Instance = this;
        m_DebugContent = transform.Find("New Text");
        m_LogPanel = transform.Find("ErrorPanel");
        m_DebugContent.gameObject.SetActive(false);

        Rect tPanelRect = m_LogPanel.GetComponent<RectTransform>().rect;
        m_width = tPanelRect.width;

        m_sSenType = MySceneManager.Inst().m_currentSceneType;

        m_serverIPDropdown = transform.Find("serverIPDropdown").GetComponent<Dropdown>();
        m_mapDropdown = transform.Find("mapDropdown").GetComponent<Dropdown>();
        m_serverIPDropdown.gameObject.SetActive(false);
        m_mapDropdown.gameObject.SetActive(false);

        // Awake runs before the first OnEnable, so setting the flag here stops OnEnable from
        // adding the handler a second time.
        Application.logMessageReceived += OnLogMessageReceived;
        m_sActiveted = true;
    }

    private void OnEnable()
    {
        if (!m_sActiveted)
        {
            m_sActiveted = true;
            Application.logMessageReceived += OnLogMessageReceived;
        }
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= OnLogMessageReceived;
        // Clearing the flag lets the next OnEnable subscribe again after this removal.
        m_sActiveted = false;
    }

    private void Start()
    {
        // server
        {
            string[] ips = { "http://203.0.113.10:8021", "http://203.0.113.20:8021", "http://127.0.0.1:8021" };
            m_serverIPDropdown.AddOptions(ips.ToList());
            // The stored IP string picks the dropdown entry by its position in the same array.
            int id = ips.ToList().IndexOf(PlayerPrefData.Ip);
            m_serverIPDropdown.value = id;
            m_serverIPDropdown.onValueChanged.RemoveAllListeners();
            m_serverIPDropdown.onValueChanged.AddListener(OnServerIdDropValueChanged);
        }

        // map
        {
            LoadMapDatas();
        }
    }

    void LoadMapDatas()
    {
        // Returns early when GameMain or its config is missing; ClickShowDebug calls this again
        // each time the panel is shown, so the list can fill later.
        if (GameMain.Instance == null)
            return;
        if (GameMain.Instance.m_nullOfConfig)
            return;

        List<string> strs = ConfigManager.GetMapIds().ToList();
        strs.Remove("1-3");
        m_mapDropdown.ClearOptions();  //清空旧的数据
        m_mapDropdown.AddOptions(strs);  //添加
        // The saved value is a position in the filtered list, not in the list ConfigManager
        // returns.
        m_mapDropdown.value = PlayerPrefData.MapIndex;
        m_mapDropdown.onValueChanged.RemoveAllListeners();
        m_mapDropdown.onValueChanged.AddListener(OnMapIdDropValueChanged);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            m_touchBool = !m_touchBool;
            // F1 flips forceModuleActive on the TouchInputModule of the object named
            // "EventSystem".
            GameObject.Find("EventSystem").GetComponent<TouchInputModule>().forceModuleActive = m_touchBool;
        }
    }

    private void LateUpdate()
    {

    }

    private void OnGUI()
    {

    }

    private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        float ratio;
        GameObject currentText;

        // Estimates how many panel widths the message spans: 100 characters at fontSize 20 in a
        // 500-wide panel gives 100*20/500 = 4.
        ratio = condition.Length * m_LogPanel.GetComponent<Text>().fontSize / m_width;

        if (m_LogPanel.GetComponent<Text>().text.Length > 10000)
        {
            // Instantiate copies the full panel, text included, so the clone's text is emptied and
            // it becomes the panel that receives appends.
            currentText = GameObject.Instantiate(m_LogPanel.gameObject);
            currentText.transform.SetParent(m_LogPanel.parent, false);
            currentText.GetComponent<Text>().text = string.Empty;
            m_LogPanel = currentText.transform;
        }

        if(ratio > 0)
        {
            m_Y += ratio * 40;
        }
        else
        {
            // An empty message gives ratio 0 and still adds one 40-unit line.
            m_Y += 40;
        }

        switch (type)
        {
            case LogType.Error:
                m_LogPanel.GetComponent<Text>().text += Utility.ColorText(Palette.DarkRad_Battle, condition) + "\n";
                break;
            case LogType.Assert:
                m_LogPanel.GetComponent<Text>().text += Utility.ColorText(Palette.DarkRad_Battle, condition) + "\n";
                break;
            case LogType.Warning:
                m_LogPanel.GetComponent<Text>().text += Utility.ColorText(Palette.Yellow_Common, condition) + "\n";
                break;
            case LogType.Log:
                m_LogPanel.GetComponent<Text>().text += condition + "\n";
                break;
            // Only exceptions also append the stack trace, in the same colour as the message.
            case LogType.Exception:  //抛出异常后的记录
                m_LogPanel.GetComponent<Text>().text += Utility.ColorText(Palette.DarkRad_Battle, condition) + "\n";
                m_LogPanel.GetComponent<Text>().text += Utility.ColorText(Palette.DarkRad_Battle, stackTrace) + "\n";
                break;
            default:
                break;
        }

        if (m_LogPanel.GetComponent<Text>().text.Length >= 10000)
        {
            m_LogPanel.GetComponent<Text>().text = m_LogPanel.GetComponent<Text>().text.Substring(0, m_LogPanel.GetComponent<Text>().text.Length - 1);
        }

        // Only the height follows m_Y. A width of 0 in sizeDelta leaves the width set by the
        // anchors unchanged.
        m_LogPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(0, m_Y);
    }

    /// <summary>
    /// 显示隐藏debugUI
    /// </summary>
    public void ClickShowDebug()
    {
        // Each element flips on its own. All three start hidden in Awake, so they stay in step.
        m_DebugContent.gameObject.SetActive( !m_DebugContent.gameObject.activeSelf);
        m_serverIPDropdown.gameObject.SetActive(!m_serverIPDropdown.gameObject.activeSelf);
        m_mapDropdown.gameObject.SetActive( !m_mapDropdown.gameObject.activeSelf);

        if (m_DebugContent.gameObject.activeSelf)
        {
            LoadMapDatas();
        }
    }

    /// <summary>
    /// 清空console窗口
    /// </summary>
    public void ClearDebug()
    {
        // ErrorPanel is the original panel; every clone made on overflow is a sibling under the
        // same parent and is destroyed here.
        var debugContent = m_LogPanel.parent.Find("ErrorPanel");
        m_LogPanel = debugContent;

        // Enumerating a Transform walks its children. Destroy only takes effect at the end of the
        // frame, so removing children inside the loop does not disturb it.
        foreach (var o in m_LogPanel.parent)
        {
            var item = (Transform)o;
            if(item != debugContent && item.name.StartsWith("ErrorPanel(Clone)"))
                Destroy(item.gameObject);
        }
        m_LogPanel.GetComponent<Text>().text = string.Empty;
        // Resets the height estimate along with the text so new messages start from the top.
        m_Y = 0;
        m_LogPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        m_sSenType = MySceneManager.Inst().m_currentSceneType;
    }

    void OnServerIdDropValueChanged(int index)
    {
        // Saves the option's text itself as the selected IP.
        PlayerPrefData.Ip = m_serverIPDropdown.options[index].text;
    }
    void OnMapIdDropValueChanged(int index)
    {
        PlayerPrefData.MapIndex = index;
        // Reads the current selection through value, which equals index while this callback runs,
        // and stores both the position and the map id text.
        PlayerPrefData.MapID = m_mapDropdown.options[m_mapDropdown.value].text;
    }
}

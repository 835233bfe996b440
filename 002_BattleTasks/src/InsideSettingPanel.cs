/*
 * Shows the in-game settings window. It creates an instance of the shared settings prefab under
 * AllContent and binds three label toggles to its system, control and senior pages. Each toggle
 * recolors its label; when turned on, it also records itself in GlobalData.setPanelLabel and plays
 * a sound, so Show can reselect the last tab. Closing returns to the pause UI when the current
 * scene is a battle, and ExecuteObj is active only in battle.
 */
using UnityEngine;
using UnityEngine.UI;

public class InsideSettingPanel : UIControllerBase
{
    Toggle m_msgLabel;
    Toggle m_controlLabel;
    Toggle m_systemLabel;
    Button m_closeBtn;

    GameObject m_settingPref;
    Transform m_settingItem;
    SystemSettingPrefab m_systemSetting;
    Transform m_executeObj;

    public InsideSettingPanel() : base()
    {
    }

    public override void Create()
    {
        base.Create();
        m_executeObj = transform.Find("ExecuteObj");
        m_closeBtn = transform.Find("AllContent/CloseBtn").GetComponent<Button>();
        m_msgLabel = transform.Find("AllContent/MsgLabel").GetComponent<Toggle>();
        m_controlLabel = transform.Find("AllContent/ControlLabel").GetComponent<Toggle>();
        m_systemLabel = transform.Find("AllContent/SystemLabel").GetComponent<Toggle>();

        m_settingPref = UnityEngineExt.AssetManager.Load("Assets/Scripts/UI/Prefab/SystemSettingPrefab.prefab") as GameObject;
        m_settingItem = GameObject.Instantiate(m_settingPref).transform;
        UIManager.ReplaceString(m_settingItem.gameObject);
        m_systemSetting = m_settingItem.GetComponent<SystemSettingPrefab>();
        m_settingItem.SetParent(transform.Find("AllContent"), false);
        // Raises the instance 22 units above its prefab-local position once it has been parented.
        m_settingItem.localPosition = new Vector3(m_settingItem.localPosition.x, m_settingItem.localPosition.y + 22f, m_settingItem.localPosition.z);

        m_msgLabel.onValueChanged.AddListener((isOn) =>
        {
            // Selected labels are opaque white; unselected ones are grey at 157/255 of each
            // channel, about 0.62.
            Color color = isOn ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(157f / 255f, 157f / 255f, 157f / 255f) ;
            m_msgLabel.transform.Find("Background/Label").GetComponent<Text>().color = color;
            if (isOn == true)
            {
                // Stored in GlobalData, so the choice outlives this Show and decides which tab the
                // next Show opens.
                GlobalData.setPanelLabel = m_msgLabel;
                GameMain.PlaySound(GlobalVar.AudioId.Inside);
            }
            // Called for both on and off, so the page follows the toggle state; the other two
            // listeners do the same for their pages.
            m_systemSetting.OpenSystemPage(isOn);
        });
        m_controlLabel.onValueChanged.AddListener((isOn) =>
        {
            Color color = isOn ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(157f / 255f, 157f / 255f, 157f / 255f);
            m_controlLabel.transform.Find("Background/Label").GetComponent<Text>().color = color;
            if (isOn == true)
            {
                GlobalData.setPanelLabel = m_controlLabel;
                GameMain.PlaySound(GlobalVar.AudioId.Inside);
            }
            m_systemSetting.OpenControlPage(isOn);
        });
        m_systemLabel.onValueChanged.AddListener((isOn) =>
        {
            Color color = isOn ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(157f / 255f, 157f / 255f, 157f / 255f);
            m_systemLabel.transform.Find("Background/Label").GetComponent<Text>().color = color;
            if (isOn == true)
            {
                GlobalData.setPanelLabel = m_systemLabel;
                GameMain.PlaySound(GlobalVar.AudioId.Inside);
            }
            m_systemSetting.OpenSeniorPage(isOn);
        });
        m_closeBtn.onClick.AddListener(() =>
        {
            UIManager.CloseUI(panelInfo);
            // Outside battle the window simply closes; in battle, the pause UI is shown again
            // after this one closes.
            if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
                UIManager.ShowUI(UIInfo.GamePause);
        });
    }

    public override void Show()
    {
        base.Show();
        if (GlobalData.setPanelLabel != null)
        {
            // Turning the stored toggle off and then on forces its listener to run with true even
            // if it was already on, which reapplies color, sound and page. The off step runs the
            // listener with false first.
            GlobalData.setPanelLabel.isOn = false;
            GlobalData.setPanelLabel.isOn = true;
        }
        else
        {
            // With no stored tab yet, the message tab is the default.
            m_msgLabel.isOn = false;
            m_msgLabel.isOn = true;
        }
        if (SingletonTemplate<MySceneManager>.Instance.m_currentSceneType == SceneType.Battle)
            m_executeObj.gameObject.SetActive(true);
        else
            m_executeObj.gameObject.SetActive(false);
    }

    public override void Hide()
    {
        base.Hide();
        // Only the control tab is reset here; the other two keep whatever interactable state they
        // had.
        m_controlLabel.interactable = true;
    }
}

/*
 * Builds and runs a settings panel with three pages (system, control and senior) whose widgets are
 * found by child name under "SystemObj", "ControlObj" and "SeniorObj". Awake looks up every
 * widget, wires the sliders and the close and language buttons, and resizes toggles for the
 * current language. Each OnEnable reloads all widget states from PlayerPrefData and re-registers
 * the toggle and button listeners, so reopening the panel always reflects stored values. Every
 * user change writes straight back to PlayerPrefData, and changing the control mode refreshes the
 * speed and avoidance choices that depend on it. The Open*Page methods are public and show or hide
 * one page each.
 */
using static GlobalVar;
using Protocols;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SystemSettingPrefab : MonoBehaviour
{
    Transform _controlObj, _systemObj;
    Button _Button_start;
    Transform _seniorObj;
    // The arrays Awake fills by index come sized from the view (inspector), so they are serialized.
    [SerializeField] Button[] _Button_backAdvancedBtns;
    [SerializeField] Toggle[] _Toggle_resolutionSelectionBtn;
    [SerializeField] Toggle[] _Toggle_qualitySelectionBtn;
    /// <summary>
    /// Holds four system-page children that AdaptLanguageLayout shows for the Chinese layout and
    /// hides for the English one.
    /// </summary>
    List<Transform> _Transform_equipmentObjs = new List<Transform>();
    /// <summary>
    /// Its length comes from the child count of "ControlGr", but the toggles are looked up by name
    /// directly under ControlObj, so there must be a "Toggle_control" child for each index.
    /// </summary>
    Toggle[] _Toggle_controlTogs;
    [SerializeField] Button[] _Button_guideBtns;
    Slider _Slider_touchSensitivity;
    Text _Text_touchSensitivityTxt;
    Slider _Slider_dynamicLens;
    Text _Text_dynamicLensTxt;
    Slider _Slider_backgroundVolume;
    Text _Text_backgroundVolumeTxt;
    Slider _Slider_sundryVolume;
    Text _Text_sundryVolumeTxt;
    Slider _Slider_FOV;
    Text _Text_FOV;
    [SerializeField] Button[] _Button_advancedBtns;
    [SerializeField] Button[] _Button_exitBtns;
    [SerializeField] Toggle[] _Toggle_SpeedBtn;
    Transform _Transform_SpeedObj;
    Button _Btn_Close;
    [SerializeField] Toggle[] _Toggle_AvoidBtn;
    [SerializeField] Button[] _Button_autoDriveBtns;
    [SerializeField] Button[] _Button_invertBtns;
    UIControllerBase mUIControllerBase;
    LanguagePanel _LanguagePanel;
    /// <summary>
    /// Original local position of "ControlGr", captured once in Awake so OpenControlPage can offset
    /// from a fixed base instead of from wherever the group was left.
    /// </summary>
    Vector3 _controlGrLocalPos;

    private void Awake()
    {
        _systemObj = transform.Find("SystemObj");
        // The inspector-set array length decides how many "Toggle_resolutionN" children are looked
        // up; a missing child throws on GetComponent.
        for (int i = 0; i < _Toggle_resolutionSelectionBtn.Length; i++)
        {
            _Toggle_resolutionSelectionBtn[i] = _systemObj.Find("Toggle_resolution" + i).GetComponent<Toggle>();
        }
        for (int i = 0; i < _Toggle_qualitySelectionBtn.Length; i++)
        {
            _Toggle_qualitySelectionBtn[i] = _systemObj.Find("Toggle_quality" + i).GetComponent<Toggle>();
        }
        // Order matters only for consistency; all four entries get the same visibility treatment.
        _Transform_equipmentObjs.Add(_systemObj.Find("Toggle_itself"));
        _Transform_equipmentObjs.Add(_systemObj.Find("Toggle_WindmillArrow"));
        _Transform_equipmentObjs.Add(_systemObj.Find("Equipment_2"));
        _Transform_equipmentObjs.Add(_systemObj.Find("Equipment_3"));
        _Slider_FOV = _systemObj.Find("Slider_FOV").GetComponent<Slider>();
        _Text_FOV = _systemObj.Find("Text_FOVTxt").GetComponent<Text>();
        _Slider_backgroundVolume = _systemObj.Find("Slider_backgroundVolume").GetComponent<Slider>();
        _Text_backgroundVolumeTxt = _systemObj.Find("Text_backgroundVolumeTxt").GetComponent<Text>();
        _Slider_sundryVolume = _systemObj.Find("Slider_sundryVolume").GetComponent<Slider>();
        _Text_sundryVolumeTxt = _systemObj.Find("Text_sundryVolumeTxt").GetComponent<Text>();
        _Button_advancedBtns[0] = _systemObj.Find("Button_guide_0").GetComponent<Button>();
        _Button_advancedBtns[1] = _systemObj.Find("Button_guide_1").GetComponent<Button>();
        _Button_start = _systemObj.Find("Button_start").GetComponent<Button>();
        // The start button's label shows the display name of the language stored in
        // PlayerPrefData.
        var languageConfig = ConfigManager.GetLanguageConfig(PlayerPrefData.Language);
        _Button_start.transform.Find("Text").GetComponent<Text>().text = languageConfig.Name;

        _controlObj = transform.Find("ControlObj");
        _Button_guideBtns[0] = _controlObj.Find("Button_gravity_0").GetComponent<Button>();
        _Button_guideBtns[1] = _controlObj.Find("Button_gravity_1").GetComponent<Button>();
        // Only the array is sized here; its elements are filled in the loop further down after the
        // other control widgets are found.
        _Toggle_controlTogs = new Toggle[_controlObj.Find("ControlGr").childCount];
        _controlGrLocalPos = _controlObj.Find("ControlGr").localPosition;
        _Button_exitBtns[0] = _controlObj.Find("Button_exit_0").GetComponent<Button>();
        _Button_exitBtns[1] = _controlObj.Find("Button_exit_1").GetComponent<Button>();
        _Slider_touchSensitivity = _controlObj.Find("Slider_touchSensitivity").GetComponent<Slider>();
        _Text_touchSensitivityTxt = _controlObj.Find("Text_touchSensitivityTxt").GetComponent<Text>();
        _Button_backAdvancedBtns[0] = _controlObj.Find("Button_invertPitch_0").GetComponent<Button>();
        _Button_backAdvancedBtns[1] = _controlObj.Find("Button_invertPitch_1").GetComponent<Button>();
        _Btn_Close = _controlObj.Find("Button_controlClose").GetComponent<Button>();
        for (int i = 0; i < _Toggle_controlTogs.Length; i++)
        {
            _Toggle_controlTogs[i] = _controlObj.Find("Toggle_control" + i).GetComponent<Toggle>();
        }

        // Senior page widgets: the dynamic lens slider and the speed and avoidance toggle groups.
        _seniorObj = this.transform.Find("SeniorObj");
        _Slider_dynamicLens = _seniorObj.Find("Slider_dynamicLens").GetComponent<Slider>();
        _Text_dynamicLensTxt = _seniorObj.Find("Text_dynamicLensTxt").GetComponent<Text>();
        for (int i = 0; i < _Toggle_SpeedBtn.Length; i++)
        {
            _Toggle_SpeedBtn[i] = _seniorObj.Find("Toggle_speed" + i).GetComponent<Toggle>();
        }
        _Transform_SpeedObj = _seniorObj.Find("Obj_drive");
        for (int i = 0; i < _Toggle_AvoidBtn.Length; i++)
        {
            _Toggle_AvoidBtn[i] = _seniorObj.Find("Toggle_avoid" + i).GetComponent<Toggle>();
        }
        _Button_autoDriveBtns[0] = _seniorObj.Find("Button_autoDrive_0").GetComponent<Button>();
        _Button_autoDriveBtns[1] = _seniorObj.Find("Button_autoDrive_1").GetComponent<Button>();
        _Button_invertBtns[0] = _seniorObj.Find("Button_invert_0").GetComponent<Button>();
        _Button_invertBtns[1] = _seniorObj.Find("Button_invert_1").GetComponent<Button>();

        // Runs last because it attaches listeners to sliders and buttons that must already be
        // assigned above.
        SoundButton();
        // Needs the resolution, quality, speed and avoidance arrays and the equipment list to be
        // filled first.
        AdaptLanguageLayout();
    }

    private void Start()
    {
        // _LanguagePanel is only assigned in the Main and Login scenes; the start button click
        // uses it.
        if (MySceneManager.Instance.m_currentSceneType == SceneType.Main ||
            MySceneManager.Instance.m_currentSceneType == SceneType.Login)
        {
            // The language panel is looked up under the nearest UIControllerBase ancestor rather
            // than under this object.
            mUIControllerBase = Utility.FindInParents<UIControllerBase>(gameObject);
            _LanguagePanel = mUIControllerBase.transform.Find("LanguagePanel").GetComponentInChildren<LanguagePanel>();
            UIManager.SetPanelToPop(_LanguagePanel.transform);
        }

        if (MySceneManager.Instance.m_currentSceneType == SceneType.Battle)
        {
            // In battle the language button is left visible but disabled, so its click handler
            // cannot run there.
            _Button_start.interactable = false;
        }
    }

    /// <summary>
    /// Resizes toggles and toggles visibility by comparing StringManager.Language against exactly
    /// two names; any other language leaves the prefab's layout unchanged.
    /// </summary>
    private void AdaptLanguageLayout()
    {
        foreach (var item in _Toggle_resolutionSelectionBtn)
        {
            if (StringManager.Language == "简体中文")
            {
                SetSize(item.GetComponent<RectTransform>(), new Vector2(109f, 70f));
            }
            else if (StringManager.Language == "English")
            {
                SetSize(item.GetComponent<RectTransform>(), new Vector2(220f, 70f));
            }
        }

        foreach (var item in _Toggle_qualitySelectionBtn)
        {
            if (StringManager.Language == "简体中文")
            {
                SetSize(item.GetComponent<RectTransform>(), new Vector2(109f, 70f));
            }
            else if (StringManager.Language == "English")
            {
                SetSize(item.GetComponent<RectTransform>(), new Vector2(220f, 70f));
            }
        }

        // The four equipment entries are shown for the Chinese layout and hidden for the English
        // one.
        foreach (var item in _Transform_equipmentObjs)
        {
            if (StringManager.Language == "简体中文")
            {
                item.gameObject.SetActive(true);
            }
            else if (StringManager.Language == "English")
            {
                item.gameObject.SetActive(false);
            }
        }

        // Speed and avoidance toggles get a wider rect and a smaller font for English, presumably
        // so longer labels fit: 220 wide at size 44 versus 250 wide at size 32.
        foreach (var item in _Toggle_SpeedBtn)
        {
            if (StringManager.Language == "简体中文")
            {
                SetSize(item.GetComponent<RectTransform>(), new Vector2(220f, 70f));
                item.transform.Find("Text_name").GetComponent<Text>().fontSize = 44;
            }
            else if (StringManager.Language == "English")
            {
                SetSize(item.GetComponent<RectTransform>(), new Vector2(250f, 70f));
                item.transform.Find("Text_name").GetComponent<Text>().fontSize = 32;
            }
        }

        foreach (var item in _Toggle_AvoidBtn)
        {
            if (StringManager.Language == "简体中文")
            {
                SetSize(item.GetComponent<RectTransform>(), new Vector2(220f, 70f));
                item.transform.Find("Text_name").GetComponent<Text>().fontSize = 44;
            }
            else if (StringManager.Language == "English")
            {
                SetSize(item.GetComponent<RectTransform>(), new Vector2(250f, 70f));
                item.transform.Find("Text_name").GetComponent<Text>().fontSize = 32;
            }
        }
    }

    /// <summary>
    /// Changes a RectTransform's size while keeping its pivot point in place, by splitting the
    /// growth between offsetMin and offsetMax in proportion to the pivot. Example: a 100x70 rect
    /// with pivot (0.5, 0.5) resized to 220x70 gives delta (120, 0), so offsetMin.x drops by 60 and
    /// offsetMax.x rises by 60.
    /// </summary>
    private void SetSize(RectTransform trans, Vector2 size)
    {
        Vector2 delta = size - trans.rect.size;
        // A pivot of 0 puts all growth on the max side, and a pivot of 1 puts it all on the min
        // side.
        trans.offsetMin = trans.offsetMin - new Vector2(delta.x * trans.pivot.x, delta.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(delta.x * (1f - trans.pivot.x), delta.y * (1f - trans.pivot.y));
    }

    /// <summary>
    /// Registers listeners once, from Awake; the listeners that OnEnable re-registers are kept
    /// separate so these are never duplicated.
    /// </summary>
    private void SoundButton()
    {
        _Slider_touchSensitivity.onValueChanged.AddListener(OnValueChangeTouchSensitivity);
        _Slider_dynamicLens.onValueChanged.AddListener(OnValueChangeDynamicLens);
        _Slider_backgroundVolume.onValueChanged.AddListener(OnValueChangeBackgroundVolume);
        _Slider_sundryVolume.onValueChanged.AddListener(OnValueChangeSundryVolume);
        _Slider_FOV.onValueChanged.AddListener(OnValueChangeFOV);

        _Btn_Close.onClick.AddListener(() =>
        {
            // Closing hides the whole panel through UIManager instead of deactivating this object
            // directly.
            UIManager.ShowUI(UIInfo.SetControlBtnPanel, false);
            GameMain.PlaySound(AudioId.Inside, false);
        });

        _Button_start.onClick.AddListener(() =>
        {
            GameMain.PlaySound(AudioId.Inside, false);
            // The panel is activated before SetLanguagePanel is called on it.
            _LanguagePanel.gameObject.SetActive(true);
            _LanguagePanel.SetLanguagePanel();
        });
    }

    /// <summary>
    /// Re-reads every stored setting on each enable so the widgets match PlayerPrefData even if
    /// values changed while the panel was hidden.
    /// </summary>
    private void OnEnable()
    {
        // Each on/off setting uses a pair of buttons: index 0 is shown when the flag is off (it
        // turns the flag on) and index 1 when it is on (it turns the flag off).
        bool invertPitch = PlayerPrefData.InvertPitch == 1;
        _Button_backAdvancedBtns[0].gameObject.SetActive(!invertPitch);
        _Button_backAdvancedBtns[1].gameObject.SetActive(invertPitch);

        bool gravity = PlayerPrefData.Gravity == 1;
        _Button_guideBtns[0].gameObject.SetActive(!gravity);
        _Button_guideBtns[1].gameObject.SetActive(gravity);

        bool showGuidance = PlayerPrefData.ShowGuidance == 1;
        _Button_advancedBtns[0].gameObject.SetActive(!showGuidance);
        _Button_advancedBtns[1].gameObject.SetActive(showGuidance);

        bool autoDrive = PlayerPrefData.AutoDrive == 1;
        _Button_autoDriveBtns[0].gameObject.SetActive(!autoDrive);
        _Button_autoDriveBtns[1].gameObject.SetActive(autoDrive);

        bool invert = PlayerPrefData.Invert == 1;
        _Button_invertBtns[0].gameObject.SetActive(!invert);
        _Button_invertBtns[1].gameObject.SetActive(invert);

        // Assigning Slider.value fires onValueChanged when the value changes, which runs the
        // Modify handlers and writes the same value back; the label is then set explicitly for the
        // case where the value did not change and no callback fired.
        _Slider_touchSensitivity.value = PlayerPrefData.TouchSensitive;
        _Text_touchSensitivityTxt.text = PlayerPrefData.TouchSensitive + "%";
        _Slider_dynamicLens.value = PlayerPrefData.DynamicLens;
        _Text_dynamicLensTxt.text = PlayerPrefData.DynamicLens + "%";
        _Slider_backgroundVolume.value = PlayerPrefData.BackgroundMusicVolume;
        _Text_backgroundVolumeTxt.text = PlayerPrefData.BackgroundMusicVolume + "%";
        _Slider_sundryVolume.value = PlayerPrefData.SoundEffetVolume;
        _Text_sundryVolumeTxt.text = PlayerPrefData.SoundEffetVolume + "%";
        _Slider_FOV.value = PlayerPrefData.FOV;
        // FOV is shown without a percent sign, unlike the other sliders.
        _Text_FOV.text = PlayerPrefData.FOV.ToString();

        // Listeners are cleared before being added so repeated enables do not stack duplicate
        // handlers; temp copies the index so each closure keeps its own value.
        for (int i = 0; i < _Toggle_qualitySelectionBtn.Length; i++)
        {
            int temp = i;
            _Toggle_qualitySelectionBtn[temp].onValueChanged.RemoveAllListeners();
            _Toggle_qualitySelectionBtn[temp].onValueChanged.AddListener((isOn) =>
            {
                // ChangeTextColor recolours the label for both states but returns isOn, so
                // settings are written only when a toggle turns on.
                if (ChangeTextColor(_Toggle_qualitySelectionBtn[temp], isOn))
                    OnClickQualityBtn(isOn, temp);
            });
        }

        for (int i = 0; i < _Toggle_resolutionSelectionBtn.Length; i++)
        {
            int temp = i;
            _Toggle_resolutionSelectionBtn[temp].onValueChanged.RemoveAllListeners();
            _Toggle_resolutionSelectionBtn[temp].onValueChanged.AddListener((isOn) =>
            {
                if (ChangeTextColor(_Toggle_resolutionSelectionBtn[temp], isOn))
                    OnClickResolutionBtn(isOn, temp);
            });
        }

        for (int i = 0; i < _Toggle_SpeedBtn.Length; i++)
        {
            int temp = i;
            _Toggle_SpeedBtn[temp].onValueChanged.RemoveAllListeners();
            _Toggle_SpeedBtn[temp].onValueChanged.AddListener((isOn) =>
            {
                if (ChangeTextColor(_Toggle_SpeedBtn[temp], isOn))
                    OnClickSpeedUpMode(isOn, temp);
            });
        }

        // The stored enums are used directly as array indices, so toggle order must match the
        // ResolutionLevel and QualityLevel numbering. This runs after the listeners are attached
        // so switching a toggle on also recolours its label and stores the value.
        _Toggle_resolutionSelectionBtn[(int)PlayerPrefData.Resolution].isOn = true;
        _Toggle_qualitySelectionBtn[(int)PlayerPrefData.Quality].isOn = true;

        // Runs after the speed listeners are attached so that turning the chosen speed toggle on
        // goes through them.
        ModifySpeedMode();

        for (int i = 0; i < _Toggle_AvoidBtn.Length; i++)
        {
            int temp = i;
            _Toggle_AvoidBtn[temp].onValueChanged.RemoveAllListeners();
            _Toggle_AvoidBtn[temp].onValueChanged.AddListener((isOn) =>
            {
                if (ChangeTextColor(_Toggle_AvoidBtn[temp], isOn))
                    OnClickEscapeTypes(isOn, temp);
            });
        }

        // Likewise placed after the avoidance listeners are registered.
        ModifyEscape();

        // Remove-then-add keeps exactly one registration of each method group across repeated
        // enables.
        _Button_backAdvancedBtns[0].onClick.RemoveListener(OnClickInvertPitchOn);
        _Button_backAdvancedBtns[0].onClick.AddListener(OnClickInvertPitchOn);
        _Button_backAdvancedBtns[1].onClick.RemoveListener(OnClickInvertPitchOff);
        _Button_backAdvancedBtns[1].onClick.AddListener(OnClickInvertPitchOff);

        // Rebinds the control-mode toggles; unlike the other groups, no toggle is switched on
        // here, that happens in OpenControlPage.
        ModifyControl();

        _Button_guideBtns[0].onClick.RemoveListener(OpenApplicationPage);
        _Button_guideBtns[0].onClick.AddListener(OpenApplicationPage);
        _Button_guideBtns[1].onClick.RemoveListener(CloseApplicationPage);
        _Button_guideBtns[1].onClick.AddListener(CloseApplicationPage);
        _Button_advancedBtns[0].onClick.RemoveListener(OnClickGuidanceOn);
        _Button_advancedBtns[0].onClick.AddListener(OnClickGuidanceOn);
        _Button_advancedBtns[1].onClick.RemoveListener(OnClickGuidanceOff);
        _Button_advancedBtns[1].onClick.AddListener(OnClickGuidanceOff);
        _Button_autoDriveBtns[0].onClick.RemoveListener(OnClickAutoDriveOn);
        _Button_autoDriveBtns[0].onClick.AddListener(OnClickAutoDriveOn);
        _Button_autoDriveBtns[1].onClick.RemoveListener(OnClickAutoDriveOff);
        _Button_autoDriveBtns[1].onClick.AddListener(OnClickAutoDriveOff);
        _Button_invertBtns[0].onClick.RemoveListener(OnClickInvertOn);
        _Button_invertBtns[0].onClick.AddListener(OnClickInvertOn);
        _Button_invertBtns[1].onClick.RemoveListener(OnClickInvertOff);
        _Button_invertBtns[1].onClick.AddListener(OnClickInvertOff);
    }

    /// <summary>
    /// Used inside the toggle listeners as both the label recolourer and the on/off gate; the
    /// colour is a fixed grey for on and white for off.
    /// </summary>
    private bool ChangeTextColor(Toggle toggle, bool isOn)
    {
        Text text = toggle.transform.Find("Text_name").GetComponent<Text>();
        text.color = isOn ? new Color(0.3764706f, 0.3764706f, 0.3764706f) : Color.white;
        return isOn;
    }

    private void OnValueChangeTouchSensitivity(float value)
    {
        ModifyTouchSensitivity(value);
    }

    /// <summary>
    /// 触控灵敏度
    /// </summary>
    private void ModifyTouchSensitivity(float value)
    {
        // The label shows the raw slider value, while the stored setting is truncated to an int,
        // so a fractional value such as 37.6 would display "37.6%" but save 37.
        _Text_touchSensitivityTxt.text = value + "%";
        PlayerPrefData.TouchSensitive = (int)value;
    }

    private void OnValueChangeDynamicLens(float value)
    {
        ModifyDynamicLens(value);
    }

    /// <summary>
    /// 动态镜头
    /// </summary>
    private void ModifyDynamicLens(float value)
    {
        _Text_dynamicLensTxt.text = value + "%";
        PlayerPrefData.DynamicLens = (int)value;
    }

    private void OnValueChangeBackgroundVolume(float value)
    {
        ModifyBackgroundVolume(value);
    }

    private void ModifyBackgroundVolume(float value)
    {
        // Same pattern as touch sensitivity: label gets the raw value plus "%", PlayerPrefData
        // gets the truncated int.
        _Text_backgroundVolumeTxt.text = value + "%";
        PlayerPrefData.BackgroundMusicVolume = (int)value;
    }

    private void OnValueChangeSundryVolume(float value)
    {
        ModifySundryVolume(value);
    }

    private void ModifySundryVolume(float value)
    {
        _Text_sundryVolumeTxt.text = value + "%";
        PlayerPrefData.SoundEffetVolume = (int)value;
    }

    private void OnValueChangeFOV(float value)
    {
        ModifyFOV(value);
    }

    private void ModifyFOV(float value)
    {
        // FOV label has no unit; the stored value is truncated to an int like the other sliders.
        _Text_FOV.text = value.ToString();
        PlayerPrefData.FOV = (int)value;
    }

    /// <summary>
    /// Converts the toggle index back to the enum, the inverse of the index lookup in OnEnable; off
    /// events are ignored so that only the newly selected toggle writes the value.
    /// </summary>
    private void OnClickResolutionBtn(bool isOn, int index)
    {
        if (!isOn) return;
        PlayerPrefData.Resolution = (ResolutionLevel)index;
    }

    private void OnClickQualityBtn(bool isOn, int index)
    {
        if (!isOn) return;
        PlayerPrefData.Quality = (QualityLevel)index;
    }

    /// <summary>
    /// Stores the raw toggle index; ModifySpeedMode later clamps whatever is stored to 0 or 1.
    /// </summary>
    private void OnClickSpeedUpMode(bool isOn, int index)
    {
        if (!isOn) return;
        PlayerPrefData.SpeedUpMode = index;
    }

    private void OnClickEscapeTypes(bool isOn, int index)
    {
        if (!isOn) return;
        PlayerPrefData.AvoidMode = index;
    }

    private void OnClickInvertPitch(bool isOn, int index)
    {
        if (!isOn) return;
        PlayerPrefData.InvertPitch = index;
    }

    /// <summary>
    /// Forces the speed choice to the first two options. The stored value is clamped, the last
    /// speed toggle and the "Obj_drive" object are hidden, and the clamped toggle is switched on.
    /// Example: a stored 2 becomes 1, toggle 1 is turned on and 1 is written back.
    /// </summary>
    private void ModifySpeedMode()
    {
        int type = PlayerPrefData.SpeedUpMode;
        type = Mathf.Clamp(type, 0, 1);

        _Toggle_SpeedBtn[_Toggle_SpeedBtn.Length - 1].gameObject.SetActive(false);
        _Transform_SpeedObj.gameObject.SetActive(false);
        // The last toggle is switched off before the chosen one is turned on, so a previously
        // selected hidden option does not stay on.
        _Toggle_SpeedBtn[_Toggle_SpeedBtn.Length - 1].isOn = false;
        _Toggle_SpeedBtn[type].isOn = true;

        // Called explicitly because setting isOn fires no callback when the toggle is already on,
        // so the clamped value is written back either way.
        OnClickSpeedUpMode(true, type);
    }

    /// <summary>
    /// Relabels the two avoidance toggles according to the control mode, then reselects the stored
    /// avoidance mode. Modes 0 and 1 use one pair of labels and every higher mode uses the other.
    /// AvoidMode is used as an index without clamping, so it must be a valid index into the
    /// avoidance toggles.
    /// </summary>
    private void ModifyEscape()
    {
        Text text1 = _Toggle_AvoidBtn[0].transform.Find("Text_name").GetComponent<Text>();
        Text text2 = _Toggle_AvoidBtn[1].transform.Find("Text_name").GetComponent<Text>();

        if (PlayerPrefData.ControlMode < 2)
        {
            text2.text = StringManager.GetString("Automatic_Evation");
            text1.text = StringManager.GetString("Ground_Surveillance");
        }
        else
        {
            text2.text = StringManager.GetString("Third_Party_Monitoring");
            text1.text = StringManager.GetString("Manual_Evation");
        }

        _Toggle_AvoidBtn[PlayerPrefData.AvoidMode].isOn = true;
        // Writes the current AvoidMode back; this matters when the toggle was already on and
        // setting isOn fired nothing.
        OnClickEscapeTypes(true, PlayerPrefData.AvoidMode);
    }

    /// <summary>
    /// Clears every control toggle's listeners before re-adding them, so calling this from both
    /// OnEnable and OpenControlPage never leaves duplicates.
    /// </summary>
    private void ModifyControl()
    {
        foreach (var item in _Toggle_controlTogs)
        {
            item.onValueChanged.RemoveAllListeners();
        }

        for (int i = 0; i < _Toggle_controlTogs.Length; i++)
        {
            int temp = i;

            // temp captures the loop index for the closure; capturing i directly would give every
            // handler the final value of i.
            _Toggle_controlTogs[temp].onValueChanged.AddListener((isOn) => OnClickControlType(isOn, temp));
        }
    }

    /// <summary>
    /// On selection the label turns to the common yellow palette colour and the index becomes the
    /// stored control mode; on deselection only the label reverts to white. The speed and avoidance
    /// refreshes run on both events, so their labels and selections follow the new mode.
    /// </summary>
    private void OnClickControlType(bool isOn, int index)
    {
        Text text = _Toggle_controlTogs[index].transform.Find("Text").GetComponent<Text>();
        if (isOn)
        {
            text.color = Utility.UIColor(Palette.Yellow_Common);
            PlayerPrefData.ControlMode = index;
        }
        else
        {
            text.color = Color.white;
        }

        ModifySpeedMode();
        ModifyEscape();
    }

    /// <summary>
    /// Page visibility is driven from outside; these methods only activate or deactivate the page
    /// roots.
    /// </summary>
    public void OpenSystemPage(bool isOn)
    {
        _systemObj.gameObject.SetActive(isOn);
    }

    public void OpenControlPage(bool isOn)
    {
        _controlObj.gameObject.SetActive(isOn);

        if (isOn)
        {
            // Listeners on the stored mode's toggle are removed before isOn is set, so selecting
            // it here does not run OnClickControlType; its label is coloured by hand instead.
            _Toggle_controlTogs[PlayerPrefData.ControlMode].onValueChanged.RemoveAllListeners();
            _Toggle_controlTogs[PlayerPrefData.ControlMode].isOn = true;

            Text text = _Toggle_controlTogs[PlayerPrefData.ControlMode].transform.Find("Text").GetComponent<Text>();
            text.color = Utility.UIColor(Palette.Yellow_Common);

            // For control mode 3 the toggle group is placed 442 units left of its original local
            // position when the page is opened.
            if (PlayerPrefData.ControlMode == 3)
            {
                // The group is moved only for mode 3; other modes leave it wherever it was last
                // placed.
                Transform trans = _controlObj.Find("ControlGr");
                trans.localPosition = new Vector3(_controlGrLocalPos.x - 442, _controlGrLocalPos.y, _controlGrLocalPos.z);
            }

            // Restores the control-mode listeners that were removed above.
            ModifyControl();
        }
    }

    public void OpenSeniorPage(bool isOn)
    {
        _seniorObj.gameObject.SetActive(isOn);
    }

    /// <summary>
    /// Each On/Off pair flips the stored flag between 1 and 0, swaps which of its two buttons is
    /// visible to match the layout set in OnEnable, and plays the same click sound.
    /// </summary>
    private void OnClickInvertPitchOn()
    {
        _Button_backAdvancedBtns[0].gameObject.SetActive(false);
        _Button_backAdvancedBtns[1].gameObject.SetActive(true);
        PlayerPrefData.InvertPitch = 1;
        GameMain.PlaySound(AudioId.Inside, false);
    }

    private void OnClickInvertPitchOff()
    {
        PlayerPrefData.InvertPitch = 0;
        _Button_backAdvancedBtns[0].gameObject.SetActive(true);
        _Button_backAdvancedBtns[1].gameObject.SetActive(false);
        GameMain.PlaySound(AudioId.Inside, false);
    }

    /// <summary>
    /// Despite the method name, this handler and CloseApplicationPage only set the stored Gravity
    /// flag and swap the gravity buttons.
    /// </summary>
    private void OpenApplicationPage()
    {
        PlayerPrefData.Gravity = 1;
        _Button_guideBtns[0].gameObject.SetActive(false);
        _Button_guideBtns[1].gameObject.SetActive(true);
        GameMain.PlaySound(AudioId.Inside, false);
    }

    private void CloseApplicationPage()
    {
        PlayerPrefData.Gravity = 0;
        _Button_guideBtns[0].gameObject.SetActive(true);
        _Button_guideBtns[1].gameObject.SetActive(false);
        GameMain.PlaySound(AudioId.Inside, false);
    }

    /// <summary>
    /// Guidance flag handlers, used by the two system-page buttons assigned from "Button_guide_0"
    /// and "Button_guide_1".
    /// </summary>
    private void OnClickGuidanceOn()
    {
        PlayerPrefData.ShowGuidance = 1;
        _Button_advancedBtns[0].gameObject.SetActive(false);
        _Button_advancedBtns[1].gameObject.SetActive(true);
        GameMain.PlaySound(AudioId.Inside, false);
    }

    private void OnClickGuidanceOff()
    {
        PlayerPrefData.ShowGuidance = 0;
        _Button_advancedBtns[0].gameObject.SetActive(true);
        _Button_advancedBtns[1].gameObject.SetActive(false);
        GameMain.PlaySound(AudioId.Inside, false);
    }

    /// <summary>
    /// Auto-drive handlers: 1 means on, 0 means off, matching the check PlayerPrefData.AutoDrive ==
    /// 1 in OnEnable.
    /// </summary>
    private void OnClickAutoDriveOn()
    {
        PlayerPrefData.AutoDrive = 1;
        _Button_autoDriveBtns[0].gameObject.SetActive(false);
        _Button_autoDriveBtns[1].gameObject.SetActive(true);
        GameMain.PlaySound(AudioId.Inside, false);
    }

    private void OnClickAutoDriveOff()
    {
        PlayerPrefData.AutoDrive = 0;
        _Button_autoDriveBtns[0].gameObject.SetActive(true);
        _Button_autoDriveBtns[1].gameObject.SetActive(false);
        GameMain.PlaySound(AudioId.Inside, false);
    }

    /// <summary>
    /// Invert handlers for the senior page; these are separate from the pitch inversion stored by
    /// OnClickInvertPitchOn and OnClickInvertPitchOff.
    /// </summary>
    private void OnClickInvertOn()
    {
        PlayerPrefData.Invert = 1;
        _Button_invertBtns[0].gameObject.SetActive(false);
        _Button_invertBtns[1].gameObject.SetActive(true);
        GameMain.PlaySound(AudioId.Inside, false);
    }

    private void OnClickInvertOff()
    {
        PlayerPrefData.Invert = 0;
        _Button_invertBtns[0].gameObject.SetActive(true);
        _Button_invertBtns[1].gameObject.SetActive(false);
        GameMain.PlaySound(AudioId.Inside, false);
    }
}

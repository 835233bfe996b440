/*
 * Drives a role-creation screen with two panes under one panel: an aircraft pane (NormalInfoTrans)
 * and a name-and-avatar pane (CreatRoleTrans), switched by CanvasGroup alpha and raycast blocking.
 * Create must run first, because it resolves every child transform, builds aircraft toggles from
 * default aircraft configs and avatar toggles from default avatar configs, and wires the buttons
 * and name input. Toggle and input listeners keep the choices in shared fields (_currentModelsId,
 * _currentIco, _roleName). OnClickSure packs those fields into a ReqCreateRole request. Show
 * disables submit and may prefill the name from the stored account name.
 */
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using Object = UnityEngine.Object;

public class CreatRolePanel : UIControllerBase
{
    private Transform _normalInfoTans;
    /// <summary>
    /// Filled by SeletedPlane in the order default aircraft appear, so slot k holds the child named
    /// AircraftBtn followed by k.
    /// </summary>
    private Transform[] _aircraftBtns = new Transform[6];
    private Transform _modelsParent;
    private Text _planeName;
    private Button _startGameBtn;
    private Button _changeRoleDetailBtn;
    private AircraftPreview _aircraftProperty;
    private Transform _creatRoleTrans;
    private Button _submitBtn;
    private Text _roleNameErrorText;
    private Transform _nameInput;
    private Transform _rolesTrans;
    private Transform _roleItemTrans;
    private Text _planeDesc;
    private GameObject _roleInfoPopup;
    /// <summary>
    /// Name after Utility.OperationalCharacter, kept in step with the input field and sent as the
    /// request name.
    /// </summary>
    private string _roleName;
    /// <summary>
    /// Selected aircraft ID, sent as vehicle_id.
    /// </summary>
    private string _currentModelsId;
    /// <summary>
    /// Selected avatar ID, sent as avatar.
    /// </summary>
    private string _currentIco;
    /// <summary>
    /// Parallel to the children of _rolesTrans: entry m backs the toggle at child m.
    /// </summary>
    private List<AvatarConfig> _unlockRoleConfigs = new List<AvatarConfig>();

    public override void Create()
    {
        // The background's AspectRatioFitter is switched on before base.Create runs.
        var aspectRatioFitter = transform.Find("Background").GetComponent<AspectRatioFitter>();
        aspectRatioFitter.enabled = true;
        base.Create();
        _normalInfoTans = transform.Find("NormalInfoTrans");
        _modelsParent = _normalInfoTans.Find("Airplanes/Mask/Inner");
        _planeName = _normalInfoTans.Find("AircraftInfo/AircraftName").GetComponent<Text>();
        _startGameBtn = _normalInfoTans.Find("StartGameBtn").GetComponent<Button>();
        _changeRoleDetailBtn = _normalInfoTans.Find("RoleInfoBtn").GetComponent<Button>();
        _aircraftProperty = _normalInfoTans.Find("AircraftPreview")
            .GetComponent<AircraftPreview>();
        _creatRoleTrans = transform.Find("CreatRoleTrans");
        _submitBtn = _creatRoleTrans.Find("SubmitBtn").GetComponent<Button>();
        _roleNameErrorText = _creatRoleTrans.Find("Error/ErrorMsg").GetComponent<Text>();
        _nameInput = _creatRoleTrans.Find("InputFieldBG/NameInputField");
        _rolesTrans = _creatRoleTrans.Find("Roles/Viewport/Content");
        _roleItemTrans = _rolesTrans.Find("RoleToggleTransform");
        _planeDesc = transform.Find("AircraftDesc").GetComponent<Text>();

        // The popup is parented under the model container so it sits with the aircraft display,
        // and its text is passed through UIManager.ReplaceString.
        _roleInfoPopup = Instantiate(AssetManager.Load(ResourcePath.UIItemPath + "PropertiesInfoPopup") as GameObject);
        _roleInfoPopup.transform.SetParent(_modelsParent, false);
        UIManager.ReplaceString(_roleInfoPopup);

        // Both lists are built before the listeners below are attached, so any toggles switched on
        // during the build do not touch the name input.
        SeletedPlane();
        ResetRoleList();
        _nameInput.GetComponent<InputField>().onValueChanged.AddListener(OnValueChanged);
        // The start button opens the name-and-avatar pane, the submit button returns to the
        // aircraft pane, and the role-info button sends the create request.
        _startGameBtn.onClick.AddListener(OnClickRoleDetailBtn);
        _submitBtn.onClick.AddListener(OnClickChangeRoleDetailBtn);
        _changeRoleDetailBtn.onClick.AddListener(SetRoleNameBackSkill);
    }

    public override void Show()
    {
        base.Show();
        UIManager.CloseUI(UIInfo.RegisterPopup);
        // Submit stays disabled until SetAutoName accepts a name.
        _submitBtn.interactable = false;
        SetUserName();
    }

    public override void Hide()
    {
        base.Hide();
    }

    private void SetUserName()
    {
        var accountType = Singleton<PlayerManager>.Instance.AccountType;
        // Prefilling happens only for Guest, Facebook and GameCenter accounts; other account types
        // start with an empty field.
        if (accountType != AccountType.Guest && accountType != AccountType.Facebook && accountType != AccountType.GameCenter)
        {
            return;
        }
        _roleName = PlayerPrefData.AccountUserName;
        _roleName = Utility.OperationalCharacter(_roleName);
        // Trims one trailing character at a time until Utility.GetStringLength reports 16 or less,
        // so a 20-unit name loses characters from the end until it fits.
        while (Utility.GetStringLength(_roleName) > 16)
        {
            _roleName = _roleName.Remove(_roleName.Length - 1, 1);
        }
        if (_roleName.Length > 0)
        {
            // Setting InputField.text raises onValueChanged when the text changes, which runs
            // SetAutoName and may enable submit.
            _nameInput.GetComponent<InputField>().text = _roleName;
        }
    }

    private void ShuffleRoleName()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);

        // UnityEngine.Random.Range with int bounds excludes the upper bound, so the name is a
        // number from 0 to 9999.
        var index = Random.Range(0, 10000);

        var autoName = index.ToString();
        _nameInput.GetComponent<InputField>().text = autoName;
        SetAutoName(autoName);
    }

    private void SetAutoName(string str)
    {
        _roleName = str;
        _roleName = Utility.OperationalCharacter(_roleName);
        // Writes the normalized text back so the field shows what will be sent.
        _nameInput.GetComponent<InputField>().text = _roleName;
        // Over-long names get the message and a disabled button; an empty name only disables the
        // button and leaves the error text as it was.
        if (Utility.GetStringLength(_roleName) > 16)
        {
            _roleNameErrorText.text =
                StringManager.GetString("822");
            _submitBtn.interactable = false;
            return;
        }
        if (_roleName.Length <= 0 || _roleName.Length > 16)
        {
            _submitBtn.interactable = false;
            return;
        }
        _roleNameErrorText.text = string.Empty;
        _submitBtn.interactable = true;
    }

    private void OnValueChanged(string str)
    {
        SetAutoName(str);
    }

    private void SeletedPlane()
    {
        var index = 0;
        var aircraftIds = ConfigManager.GetAircraftIds();
        for (int i = 0; i < aircraftIds.Length; i++)
        {
            var id = aircraftIds[i];
            var planConfig = ConfigManager.GetAircraftConfig(id);
            // Only configs with IsDefault set to 1 get a button, and index counts just those, so
            // skipped configs leave no gaps.
            if (planConfig.IsDefault != 1) continue;
            _aircraftBtns[index] = _normalInfoTans.Find("AircraftBtn" + index);
            // The second default aircraft (index 1) is the initial selection. Its preview, name
            // and attribute popup are filled here, using the IDs suffixed _1 and _3.
            if (index == 1)
            {
                _currentModelsId = planConfig.ID;
                _aircraftProperty.Load(_currentModelsId, 0, false, true);
                _planeName.text = planConfig.ShowName;
                var attrConfig = ConfigManager.GetAircraftAttrConfig(planConfig.ID + "_1");
                var attrConfig2 = ConfigManager.GetAircraftAttrConfig(planConfig.ID + "_3");

                _roleInfoPopup.GetComponent<PropertyComponet>().Init(attrConfig, attrConfig2);
            }
            // planConfig is declared inside the loop, so each listener captures its own aircraft.
            _aircraftBtns[index].GetComponent<Toggle>().onValueChanged.AddListener(
                delegate(bool isOn)
                {
                    if (!isOn) return;
                    _currentModelsId = planConfig.ID;
                    _planeName.text = planConfig.ShowName;
                    _planeDesc.text = planConfig.Desc;
                    _aircraftProperty.Load(_currentModelsId, 0, false, true);
                    var selectedAttrConfig = ConfigManager.GetAircraftAttrConfig(planConfig.ID + "_1");
                    var selectedAttrConfig2 = ConfigManager.GetAircraftAttrConfig(planConfig.ID + "_3");
                    _roleInfoPopup.GetComponent<PropertyComponet>().Init(selectedAttrConfig, selectedAttrConfig2);
                });
            if (index == 1)
            {
                // Set after the listener is attached, so if the toggle was off this also runs the
                // listener and fills _planeDesc, which the block above does not set.
                _aircraftBtns[index].GetComponent<Toggle>().isOn = true;
            }
            _aircraftBtns[index].Find("Out/Name").GetComponent<Text>().text = planConfig.ShowName;
            _aircraftBtns[index].GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(planConfig.Icon);
            index++;
        }
    }

    private void ResetRoleList()
    {
        var roleIds = ConfigManager.GetAvatarIds();
        var defaultRoleIds = new List<string>();
        AvatarConfig config;
        foreach (var id in roleIds)
        {
            config = ConfigManager.GetAvatarConfig(id);
            if (config.Default != 1) continue;
            defaultRoleIds.Add(id);
        }

        for (var n = 0; n < defaultRoleIds.Count; n++)
        {
            config = ConfigManager.GetAvatarConfig(defaultRoleIds[n]);
            // The template item is itself a child of _rolesTrans, so clones are added only until
            // the child count matches. With three default avatars and only the template present,
            // n=0 and n=1 each add one clone, and n=2 adds none.
            if (_rolesTrans.childCount < defaultRoleIds.Count)
            {
                var roleTrans = Instantiate(_roleItemTrans);
                roleTrans.SetParent(_rolesTrans, false);
            }
            _rolesTrans.GetChild(n).Find("Selected/Ico").GetComponent<Image>().overrideSprite =
                AtlasManager.LoadSprite(config.IcoPath);
            // Appended in the same order as the children, so _unlockRoleConfigs[n] matches child
            // n.
            _unlockRoleConfigs.Add(config);
        }

        for (var m = 0; m < _rolesTrans.childCount; m++)
        {
            // Copies the loop variable so each listener keeps its own index.
            var temp = m;
            _rolesTrans.GetChild(temp).GetComponent<Toggle>().group = _rolesTrans.GetComponent<ToggleGroup>();
            _rolesTrans.GetChild(temp).GetComponent<Toggle>().onValueChanged.AddListener(
                delegate(bool b) { if (b) _currentIco = _unlockRoleConfigs[temp].ID; });
        }
        // Selecting the first avatar runs its listener if it was off, giving _currentIco a
        // starting value.
        _rolesTrans.GetChild(0).GetComponent<Toggle>().isOn = true;
    }

    private void OnClickRoleDetailBtn()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // Both panes stay active; CanvasGroup alpha hides one, and blocksRaycasts stops the hidden
        // one from taking clicks.
        _normalInfoTans.GetComponent<CanvasGroup>().alpha = 0;
        _normalInfoTans.GetComponent<CanvasGroup>().blocksRaycasts = false;
        _creatRoleTrans.GetComponent<CanvasGroup>().alpha = 1;
        _creatRoleTrans.GetComponent<CanvasGroup>().blocksRaycasts = true;
    }

    private void OnClickChangeRoleDetailBtn()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // Returning to the aircraft pane needs a non-blank name; otherwise message 592 is shown
        // and the name pane stays up.
        if (Utility.StringIsNotBlank(_roleName))
        {
            _normalInfoTans.GetComponent<CanvasGroup>().alpha = 1;
            _normalInfoTans.GetComponent<CanvasGroup>().blocksRaycasts = true;
            _creatRoleTrans.GetComponent<CanvasGroup>().alpha = 0;
            _creatRoleTrans.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        else
        {
            _roleNameErrorText.text = StringManager.GetString("592");
        }
    }

    private void SetRoleNameBackSkill()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        OnClickSure();
    }

    private void OnClickSure()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        var request = new ReqCreateRole();
        request.name = _roleName;
        request.sex = 0;
        request.avatar = _currentIco;
        request.vehicle_id = _currentModelsId;
        // Error code 0 starts the guidance flow. A used user ID or the default error shows
        // error_result in a hint popup, and any other code is only logged.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqCreateRole, AckCreateRole>(request, delegate(AckCreateRole ack)
        {
            if (ack.error_code == 0)
            {
                SingletonTemplate<MySceneManager>.Instance.StartGuidance();
            }
            else if (ack.error_code == RenameError.ErrorUserIdUsed||ack.error_code == RenameError.ErrorDefault)
            {
                UIManager.ShowPopup(PopupType.HintPopup, ack.error_result);
            }
            else
            {
                Debug.Log("未知失败" + ack.error_code);
            }
        }, 10f);
    }
}

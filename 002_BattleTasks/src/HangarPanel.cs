/*
 * Drives the hangar screen that shows the player's selected aircraft. From here the player can
 * step through usable aircraft with the left and right arrows or pick one from a pooled list, and
 * each choice is sent to the server as a select-vehicle request. `RefreshProgeress` turns the
 * player manager's vehicle data into parallel lists of usable ids and remaining seconds.
 * `SetPropertyValue` then renders the aircraft named by `m_aircraftId` into text, the 3D preview
 * and a property tip, and `RefreshCountDownList` copies that aircraft's remaining time so
 * `UpdateChild` can tick it down every frame. A successful server reply, or a vehicle-data-changed
 * event subscribed in `Show` and removed in `Hide`, resets `m_aircraftId` to the player's current
 * vehicle and redraws. `Create` must run before `Show`, because `Show` restores the window
 * position that `Create` records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using static GlobalVar;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

public class HangarPanel : UIControllerBase
{
    private Text txtStarNum;
    private Text txtCountDown;
    private Text txtName;
    private Button btnStart;
    private Image imgSpecial;
    private Transform traStar;
    private Transform traWindow;
    private Button btnPaint;
    private Button btnSelect;
    private Transform traNewTip;
    private Transform traLineList;
    private Toggle toggleAircraft;
    private Toggle toggleColor;
    private Toggle toggleCharacter;
    private Toggle togglePaintCollection;
    private Toggle togglePaint;
    private Transform traAircraftContent;
    private Transform traPaintContent;
    private GameObject gobAircraftItem;
    private Text txtDesc;
    private Transform traDescription;
    private Button btnMore;
    private Button btnRight;
    private Button btnLeft;

    /// <summary>
    /// Holds at most one remaining-time value, for the displayed aircraft; `RefreshCountDownList`
    /// fills it and `RefreshCountDown` ticks and renders it.
    /// </summary>
    private List<float> lisCountDown = new List<float>();

    private GameObject gobPropertyTip;
    private GameObject gobProperty;
    /// <summary>
    /// Usable aircraft ids without duplicates, in vehicle-data order; the arrow buttons wrap around
    /// this list and the aircraft list is built from it.
    /// </summary>
    private List<string> lisUsePlayIndex = new List<string>();
    private GameObject gobAircraftPart;

    public string m_aircraftId;
    private int indexItem;
    private int indexPlane;
    private AircraftConfig acAircraftConfig;
    private AircraftAttrConfig playAircraftAttrConfig;
    private string[] paintArr3;
    private AircraftPreview ScenePreview;
    /// <summary>
    /// Set before `SetPropertyValue` whenever the aircraft may differ, so the 3D preview reloads
    /// only then; cleared after the reload.
    /// </summary>
    private bool isChange;
    private AircraftSkin aircraftSkin;
    /// <summary>
    /// Step count handed to the preview loader: the arrow direction, the list distance between old
    /// and new aircraft, or zero.
    /// </summary>
    private int playTipIndex;    
    public string AircraftId => m_aircraftId;
    private Dictionary<int, string> dicPart = new Dictionary<int, string>();  
    public Dictionary<int, string> Part => dicPart;    
    public AircraftSkin AircraftSkin => aircraftSkin;    
    private Dictionary<string, float> dicPartCountDown = new Dictionary<string, float>();    
    public Dictionary<string, float> DicPartCountDown => dicPartCountDown;

    /// <summary>
    /// Remaining seconds for each usable vehicle entry, parallel by position to `lisCountDownId`.
    /// </summary>
    private List<float> lisCountDown_2 = new List<float>();
    private List<string> lisCountDownId = new List<string>();
    private bool isScroll;
    private bool _needMoveForward;
    /// <summary>
    /// Pool of list items shared by the aircraft list and the paint list; it only grows, and
    /// surplus items are hidden.
    /// </summary>
    private List<GameObject> lisPlaneItem = new List<GameObject>();    
    /// <summary>
    /// Last toggle switched on, so reopening the list restores the same tab.
    /// </summary>
    private Toggle changeToggle;
    private GameObject worldMap;
    /// <summary>
    /// World Y of the index window as laid out, recorded before the window is moved off to -34 so
    /// `Show` can animate it back.
    /// </summary>
    private float _traWindowTrueY;

    public override void Create ()
    {
        base.Create();
        worldMap = SingletonTemplate<MySceneManager>.Instance.m_homeMap;
        txtStarNum = transform.Find("societyStarNumBg/societyStarNum").GetComponent<Text>();
        imgSpecial = transform.Find("societySprite").GetComponent<Image>();
        txtName = transform.Find("ShowName").GetComponent<Text>();
        traDescription = transform.Find("Window/PlayInfo/Description");
        traWindow = transform.Find("IndexWindow");
        btnPaint = traWindow.Find("BtnComplete").GetComponent<Button>();
        btnPaint.onClick.AddListener(() =>
        {
            UIManager.ShowUI(UIInfo.PlanePaintPanel, true);
            GameMain.PlaySound(AudioId.Appear, false);
        });
        btnStart = transform.Find("btnStart").GetComponent<Button>();
        btnRight = transform.Find("RightBtton").GetComponent<Button>();
        btnLeft = transform.Find("LeftBtn").GetComponent<Button>();
        traStar = transform.Find("societyStarBg");
        txtCountDown = transform.Find("CountDownBg/CountDown").GetComponent<Text>();
        ScenePreview = transform.Find("PlayHangar").GetComponent<AircraftPreview>();
        gobPropertyTip = AssetManager.Load(ResourcePath.UIItemPath + "HangarPropertyTip") as GameObject;
        gobAircraftPart = AssetManager.Load(ResourcePath.UIItemPath + "HangarAircraftPart") as GameObject;
        btnSelect = transform.Find("BtnSelect").GetComponent<Button>();
        traNewTip = btnSelect.transform.Find("BtnMore");
        traLineList = transform.Find("Window/HangarList/LineList");
        toggleAircraft = traLineList.Find("ToggleAircraft").GetComponent<Toggle>();
        toggleColor = traLineList.Find("ToggleColor").GetComponent<Toggle>();
        toggleCharacter = traLineList.Find("ToggleCharacter").GetComponent<Toggle>();
        togglePaintCollection = traLineList.Find("TogglePaintCollection").GetComponent<Toggle>();
        togglePaint = traLineList.Find("TogglePaint").GetComponent<Toggle>();
        traAircraftContent = traLineList.Find("AircraftList/Viewport/Content");
        traPaintContent = traLineList.Find("PaintList/Viewport/Content");
        txtDesc = transform.Find("Desc").GetComponent<Text>();
        gobAircraftItem = AssetManager.Load(ResourcePath.UIItemPath + "HangarAircraftItem") as GameObject;   
        UIManager.SetPanelToPop(traLineList);
        InitButtonEvents();
        // This must precede the next line, which moves the window and would otherwise overwrite
        // the position being saved.
        _traWindowTrueY = traWindow.position.y;
        Utility.PanelTitleAnimation(traWindow, -34f, false);
    }

    void InitButtonEvents()
    {
        btnRight.onClick.AddListener(() => SendData(1));
        btnLeft.onClick.AddListener(() => SendData(-1));
        traDescription.Find("BtnPorpertyColse").GetComponent<Button>().onClick.AddListener(() =>
        {
            traDescription.gameObject.SetActive(false);
        });
        toggleAircraft.onValueChanged.AddListener(OnToggleAircraftChange);
        togglePaint.onValueChanged.AddListener(OnTogglePaintChange);
        btnSelect.onClick.AddListener(BtnSelect);
        traLineList.GetComponent<Button>().onClick.AddListener(()=>
        {
            GameMain.PlaySound(AudioId.Inside, false);
            traLineList.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Shows the badge on the select button while the saved new-paint-or-aircraft flag equals
    /// `TRUE`, and hides it otherwise.
    /// </summary>
    void OnShowTogglePartTip()
    {
        if (PlayerPrefData.NewPaintOrAircraft2 == GlobalSave.TRUE)
        {
            traNewTip.gameObject.SetActive(true);
        }
        else
        {
            traNewTip.gameObject.SetActive(false);
        }
    }

    public override void Show ()
    {
        base.Show();
        // Returns the window from the -34 position set in `Create` or `Hide` to its recorded Y.
        Utility.PanelTitleAnimation(traWindow, _traWindowTrueY, true);
        if (worldMap)
        {
            worldMap.SetActive(true);
            RenderSettings.fog = true;
        }
        OnShowTogglePartTip();
        // Clears the arrow lock that `SendData` sets, so both arrows start usable.
        btnRight.interactable = true;
        btnLeft.interactable = true;
        // This call creates `gobProperty` through `SetPropertyValue`, which the main-panel tween
        // below dereferences.
        OnRefreshByClaim();
        RefreshCountDownList();
        Singleton<PlayerManager>.Instance.onVehicleDataChanged.AddListener(ChangePlaneInfo);
        // Coming from the main panel, the properties slide in and the camera glides; from anywhere
        // else, the camera jumps straight to the same spot.
        if (GlobalData.windowType == WindowType.MainPanel)
        {
            gobProperty.transform.parent.parent.DOMoveX(300f, 0.8f).From();
            Camera.main.transform.DOMove(new Vector3(-1839f, 142f, 2582f), 1f);
        }
        else
        {
            Camera.main.transform.position = new Vector3(-1839f, 142f, 2582f);
        }
        // This is written after the check above, so the check sees the window shown before this
        // one.
        GlobalData.windowType = WindowType.HangarPanel;
    }

    public override void Hide ()
    {
        Utility.PanelTitleAnimation(traWindow, -34f, false);
        // The world map and fog stay on when the current controller is the main panel or the paint
        // panel, and go off for any other panel.
        if (UIManager.Instance.m_currentController.panelInfo != UIInfo.MainPanel
            && UIManager.Instance.m_currentController.panelInfo != UIInfo.PlanePaintPanel
            && worldMap)
        {
            worldMap.SetActive(false);
            RenderSettings.fog = false;
        }
        Singleton<PlayerManager>.Instance.onVehicleDataChanged.RemoveListener(ChangePlaneInfo);
        UIManager.Instance.planePanelIndex = PlanePanelIndex.Hangar;
        base.Hide();
    }

    public override void UpdateChild()
    {
        base.UpdateChild();
        RefreshCountDown();
    }

    /// <summary>
    /// Every positive time in `lisCountDown_2` drops by the frame time. The single displayed copy
    /// in `lisCountDown` is a separate float and is ticked in step. A positive value shows as a
    /// formatted countdown; a value at or below zero but above `perpetual` shows the `ID_0028`
    /// text; a value equal to `perpetual` hides the badge.
    /// </summary>
    void RefreshCountDown()
    {
        for (int i = 0; i < lisCountDown_2.Count; i++)
        {
            if (lisCountDown_2[i] <= 0)
            {
                continue;
            }
            lisCountDown_2[i] -= Time.deltaTime;
        }
        for (int i = 0; i < lisCountDown.Count; i++)
        {
            if (lisCountDown[i] > 0f)
            {
                lisCountDown[i] -= Time.deltaTime;
            }
            if (lisCountDown[i] > 0f)
            {
                txtCountDown.transform.parent.gameObject.SetActive(true);
                txtCountDown.text = string.Format(StringManager.GetString("ID_0069"),
                    Utility.GetTimeStr((long) lisCountDown[i]));
            }
            else if (lisCountDown[i] > GlobalData.perpetual)
            {
                txtCountDown.transform.parent.gameObject.SetActive(true);
                txtCountDown.text = StringManager.GetString("ID_0028");
            }
            else if (lisCountDown[i] == GlobalData.perpetual)
            {
                txtCountDown.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the usable list first, then finds the positions of the new and old ids before
    /// `m_aircraftId` is overwritten. Example: old at index 1, new at index 4, gives `playTipIndex`
    /// 3; an id missing from the list counts as -1.
    /// </summary>
    private void ChangePlaneInfo()
    {
        RefreshProgeress();
        string vehicleId = Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id;
        playTipIndex = Math.Abs(lisUsePlayIndex.IndexOf(vehicleId) - lisUsePlayIndex.IndexOf(m_aircraftId));
        isChange = true;
        m_aircraftId = vehicleId;
        SetPropertyValue();
    }    

    void ShowAircraftList(int type)
    {
        // Grows the shared pool until every usable aircraft could have an item.
        while (lisPlaneItem.Count < lisUsePlayIndex.Count)
        {
            GameObject gob = Object.Instantiate(gobAircraftItem);
            lisPlaneItem.Add(gob);
        }
        // Maps the list type to a star filter: -1 shows all, 1 gives star 2, 2 gives star 1, 3
        // gives star 3; any other type only grows the pool.
        if (type == -1)
        {
            ShowAircraftByStar(-1);
        }
        else if (type == 1)
        {
            ShowAircraftByStar(2);
        }
        else if (type == 2)
        {
            ShowAircraftByStar(1);
        }
        else if (type == 3)
        {
            ShowAircraftByStar(3);
        }
    }

    /// <summary>
    /// Fills pooled items in order with the aircraft whose `Star` matches, or with every aircraft
    /// for -1. `index` counts only the items used, so later pool entries are hidden.
    /// </summary>
    void ShowAircraftByStar(int star)
    {
        traPaintContent.parent.parent.gameObject.SetActive(false);
        traAircraftContent.parent.parent.gameObject.SetActive(true);
        playTipIndex = 0;
        int index = 0;
        for (int i = 0; i < lisUsePlayIndex.Count; i++)
        {
            AircraftConfig config = ConfigManager.GetAircraftConfig(lisUsePlayIndex[i]);
            bool show = config.Star == star;
            if (star == -1)
            {
                show = true;
            }
            if (!show)
            {
                continue;
            }
            GameObject item = lisPlaneItem[index];
            item.transform.SetParent(traAircraftContent, false);
            item.SetActive(true);
            item.transform.Find("bg_content/Text").GetComponent<Text>().text = config.ShowName;
            item.transform.Find("bg_content/PaintText").gameObject.SetActive(false);
            item.transform.Find("bg_content/Icon").GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(config.Icon);
            Button button = item.GetComponent<Button>();
            // Pooled items are reused between rebuilds, so old click handlers are removed before
            // the new one is added.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // `m_aircraftId` is set before the request. `SendVehicleRequest` sends nothing
                // when this aircraft is already the player's vehicle.
                m_aircraftId = config.ID;
                SendVehicleRequest(config.ID, Singleton<PlayerManager>.Instance.DictionaryVehicle[config.ID]);
                traLineList.gameObject.SetActive(false);
                GameMain.PlaySound(AudioId.Inside, false);
            });
            index++;
        }
        for (int i = index; i < lisPlaneItem.Count; i++)
        {
            lisPlaneItem[i].SetActive(false);
        }
    }

    /// <summary>
    /// Collects paint ids from vehicles whose `usable` flag is false, skipping empty ids and
    /// duplicates, then fills the pool with them. These items get no click handler.
    /// </summary>
    void ShowPaintList()
    {
        traPaintContent.parent.parent.gameObject.SetActive(true);
        traAircraftContent.parent.parent.gameObject.SetActive(false);
        List<string> paintArr = new List<string>();
        var dataList = Singleton<PlayerManager>.Instance.VehicleDataList;
        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].usable)
            {
                continue;
            }
            var paintDataList = dataList[i].paint_list;
            for (int j = 0; j < paintDataList.Count; j++)
            {
                string paintId = paintDataList[j].id;
                if (string.IsNullOrEmpty(paintId))
                {
                    continue;
                }
                if (paintArr.Contains(paintId))
                {
                    continue;
                }
                paintArr.Add(paintId);
            }
        }
        while (lisPlaneItem.Count < paintArr.Count)
        {
            GameObject gob = Object.Instantiate(gobAircraftItem);
            lisPlaneItem.Add(gob);
        }
        for (int i = 0; i < paintArr.Count; i++)
        {
            // The aircraft id is the paint id up to its last underscore, so `x_y_2` gives `x_y`.
            // Each paint id therefore needs an underscore; without one, `LastIndexOf` returns -1
            // and `Substring` throws.
            AircraftConfig config = ConfigManager.GetAircraftConfig(paintArr[i].Substring(0, paintArr[i].LastIndexOf('_')));
            PaintConfig paintConfig = ConfigManager.GetPaintConfig(paintArr[i]);
            GameObject item = lisPlaneItem[i];
            item.SetActive(true);
            item.transform.SetParent(traPaintContent, false);
            item.transform.Find("bg_content/Text").GetComponent<Text>().text = config.ShowName;
            item.transform.Find("bg_content/PaintText").gameObject.SetActive(true);
            item.transform.Find("bg_content/PaintText").GetComponent<Text>().text = paintConfig.Name;
            item.transform.Find("bg_content/Icon").GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(paintConfig.Icon);
            item.GetComponent<Button>().onClick.RemoveAllListeners();
        }
        for (int i = paintArr.Count; i < lisPlaneItem.Count; i++)
        {
            lisPlaneItem[i].SetActive(false);
        }
    }

    void SetPropertyValue()
    {
        acAircraftConfig = ConfigManager.GetAircraftConfig(m_aircraftId);
        transform.Find("WingmanEquipPanel").GetComponent<WingmanEquipPanel>().GetData(m_aircraftId, Singleton<PlayerManager>.Instance.DictionaryVehicle[m_aircraftId]);
        txtStarNum.text = "ProgressText:" + indexPlane.ToString();
        txtName.text = acAircraftConfig.ShowName;
        string desc = acAircraftConfig.Desc;
        string special = acAircraftConfig.Special;
        // With no description, the special text is shown alone and `imgSpecial` keeps its state.
        // With a description, the special is appended in cyan when present, and `imgSpecial` is
        // hidden.
        if (string.IsNullOrEmpty(desc))
        {
            txtDesc.text = Utility.ColorText(Palette.Cyan_AircraftSpecial, acAircraftConfig.Special);
        }
        else
        {
            if (string.IsNullOrEmpty(special))
            {
                txtDesc.text = acAircraftConfig.Desc;
            }
            else
            {
                txtDesc.text = acAircraftConfig.Desc + "  " + Utility.ColorText(Palette.Cyan_AircraftSpecial, acAircraftConfig.Special);
            }
            imgSpecial.gameObject.SetActive(false);
        }
        // Reloads the 3D model only when flagged, then takes the skin from the freshly loaded
        // preview.
        if (ScenePreview && isChange)
        {
            ScenePreview.Load(m_aircraftId, playTipIndex, true, true);
            aircraftSkin = ScenePreview.GetAircraftItems();
            isChange = false;
        }
        // The property tip is instantiated once, lazily, under `PlayHangar/Properties`; later
        // calls only reactivate it.
        if (gobProperty == null)
        {
            gobProperty = Object.Instantiate(gobPropertyTip);
            UIManager.ReplaceString(gobProperty);
            gobProperty.transform.SetParent(transform.Find("PlayHangar/Properties"), false);
        }
        else
        {
            gobProperty.SetActive(true);
        }
        // Attribute rows are looked up by `id_level` and compared against the same aircraft's `_0`
        // entry.
        playAircraftAttrConfig = ConfigManager.GetAircraftAttrConfig(m_aircraftId + "_" + indexPlane);
        PropertyComponet property = gobProperty.GetComponent<PropertyComponet>();
        property.Init(playAircraftAttrConfig, ConfigManager.GetAircraftAttrConfig(m_aircraftId + "_0"));
        // `Hide` sets this index to `Hangar`, so the countdown list is refreshed unless another
        // screen changed it since.
        if (UIManager.Instance.planePanelIndex == PlanePanelIndex.Hangar)
        {
            RefreshCountDownList();
        }
    }

    /// <summary>
    /// Fills the displayed countdown only when the shown aircraft is the player's actual vehicle
    /// and has a usable entry. The first matching entry's current remaining time is copied.
    /// </summary>
    void RefreshCountDownList()
    {
        lisCountDown.Clear();
        if (Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id != m_aircraftId)
        {
            return;
        }
        int index = lisCountDownId.IndexOf(m_aircraftId);
        if (index < 0)
        {
            return;
        }
        lisCountDown.Add(lisCountDown_2[index]);
    }

    private void OnVehicleSelected()
    {
        if (gameObject.activeSelf)
        {
            // The star badge fade is restarted only while the panel is active: full alpha, then
            // fading to zero over 2 seconds.
            CanvasGroup canvasGroup = traStar.GetComponent<CanvasGroup>();
            canvasGroup.DORestart();
            canvasGroup.alpha = 1f;
            canvasGroup.DOFade(0f, 2f).SetEase(Ease.InExpo);
        }
        // The shown aircraft follows the server's current vehicle rather than the requested id.
        m_aircraftId = Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id;
        isChange = true;
        SetPropertyValue();
        btnStart.enabled = false;
    }

    private void OnRefreshByClaim()
    {
        // Also rebuilds the usable lists and resets the step count to zero, so the preview loads
        // without a step offset.
        dicPartCountDown.Clear();
        RefreshProgeress();
        m_aircraftId = Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id;
        isChange = true;
        playTipIndex = 0;
        SetPropertyValue();
    }

    void RefreshProgeress()
    {
        lisUsePlayIndex.Clear();
        lisCountDown_2.Clear();
        lisCountDownId.Clear();
        var vehicleDataList = Singleton<PlayerManager>.Instance.VehicleDataList;
        for (int i = 0; i < vehicleDataList.Count; i++)
        {
            if (!vehicleDataList[i].usable)
            {
                continue;
            }
            string id = vehicleDataList[i].id;
            long time;
            // An `expire_time` of zero marks a vehicle that never expires. Otherwise both
            // millisecond stamps are truncated to seconds before subtracting; for example, 125999
            // and 5999 give 125 - 5 = 120.
            if (vehicleDataList[i].expire_time == 0)
            {
                time = GlobalData.perpetual;
            }
            else
            {
                time = vehicleDataList[i].expire_time / 1000 - Singleton<PlayerManager>.Instance.ServerTime / 1000;
            }
            lisCountDown_2.Add((float)time);
            lisCountDownId.Add(id);
            // Duplicate ids still get a countdown entry each, but appear once in
            // `lisUsePlayIndex`.
            if (!lisUsePlayIndex.Contains(id))
            {
                lisUsePlayIndex.Add(id);
            }
            // This stores the position in the vehicle data, not in `lisUsePlayIndex`; `SendData`
            // recomputes it from `lisUsePlayIndex`.
            if (m_aircraftId == id)
            {
                indexItem = i;
            }
        }
        // Arrows only make sense with at least two usable aircraft.
        if (lisUsePlayIndex.Count > 1)
        {
            btnRight.gameObject.SetActive(true);
            btnLeft.gameObject.SetActive(true);
        }
        else
        {
            btnRight.gameObject.SetActive(false);
            btnLeft.gameObject.SetActive(false);
        }
    }
    
    void SendData(int typeId)
    {
        playTipIndex = typeId;
        isScroll = true;
        // Steps by `typeId` with wrap-around. With 3 ids, -1 from index 0 gives 2, and +1 from
        // index 2 gives 0. An id not in the list counts as -1, so +1 lands on 0 and -1 on the last
        // id.
        indexItem = lisUsePlayIndex.IndexOf(m_aircraftId);
        if (indexItem + typeId < 0)
        {
            indexItem = lisUsePlayIndex.Count - 1;
        }
        else if (indexItem + typeId < lisUsePlayIndex.Count)
        {
            indexItem += typeId;
        }
        else
        {
            indexItem = 0;
        }
        isChange = true;
        string id = lisUsePlayIndex[indexItem];
        // Both arrows stay locked until the coroutine unlocks them, which stops repeated requests
        // while one is pending.
        btnRight.interactable = false;
        btnLeft.interactable = false;
        StartCoroutine(VehicleUpdateCo(id));
        GameMain.PlaySound(AudioId.Inside, false);
    }

    private IEnumerator VehicleUpdateCo(string id)
    {
        yield return new WaitForSeconds(0.1f);
        // The vehicle_index argument is looked up by the target id. The lookup throws if that key
        // is absent from DictionaryVehicle.
        SendVehicleRequest(id, Singleton<PlayerManager>.Instance.DictionaryVehicle[id]);
        // The unlock is timed at 0.9 seconds in total and is not tied to the `OnVehicle` reply.
        yield return new WaitForSeconds(0.8f);
        btnRight.interactable = true;
        btnLeft.interactable = true;
    }

    /// <summary>
    /// `typeId` is sent as the vehicle index. No request is sent for the vehicle the player already
    /// has.
    /// </summary>
    void SendVehicleRequest(string aircraftId, int typeId )
    {
        if (aircraftId == Singleton<PlayerManager>.Instance.PlayerInfo.vehicle_id)
        {
            return;
        }
        ReqSelectVehicle msg = new ReqSelectVehicle();
        msg.vehicle_id = aircraftId;
        msg.vehicle_index = typeId;
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSelectVehicle, AckSelectVehicle>(msg, OnVehicle,5f);
    }

    void OnVehicle(AckSelectVehicle protocolResInfo)
    {
        // Only success redraws the panel. `ItemNotEnough` just logs, and any other error code is
        // ignored.
        if (protocolResInfo.error_code == ItemError.None)
        {
            OnVehicleSelected();
            return;
        }
        if(protocolResInfo.error_code == ItemError.ItemNotEnough)
        {
            Debug.Log("需要插入 资源不足弹窗");
        }
    }

    private void BtnSelect()
    {
        GameMain.PlaySound(AudioId.Inside, false);
        // Opening the list clears both new-item flags, so the badge hides on the next line.
        PlayerPrefData.NewPaintOrAircraft2 = GlobalSave.FALSE;
        PlayerPrefData.NewPaintOrAircraft1 = GlobalSave.FALSE;
        OnShowTogglePartTip();
        traLineList.gameObject.SetActive(true);
        // Switching the toggle off and then on makes `onValueChanged` fire with `true` even when
        // it was already on, so the list is rebuilt. The aircraft tab is the default before any
        // tab has been chosen.
        if (changeToggle == null)
        {
            toggleAircraft.isOn = false;
            toggleAircraft.isOn = true;
        }
        else
        {
            changeToggle.isOn = false;
            changeToggle.isOn = true;
        }
    }

    /// <summary>
    /// When on, the label is brightened to full alpha, the unfiltered aircraft list is built, and
    /// this tab is remembered; when off, the label dims to half alpha.
    /// </summary>
    void OnToggleAircraftChange(bool isOn)
    {
        Text text = toggleAircraft.transform.Find("Label").GetComponent<Text>();
        if (isOn)
        {
            GameMain.PlaySound(AudioId.Inside, false);
            text.DOFade(1f, 0.2f);
            ShowAircraftList(-1);
            changeToggle = toggleAircraft;
        }
        else
        {
            text.DOFade(0.5f, 0.2f);
        }
    }

    /// <summary>
    /// Mirrors the aircraft toggle but builds the paint list instead.
    /// </summary>
    void OnTogglePaintChange(bool isOn)
    {
        Text text = togglePaint.transform.Find("Label").GetComponent<Text>();
        if (isOn)
        {
            GameMain.PlaySound(AudioId.Inside, false);
            text.DOFade(1f, 0.2f);
            ShowPaintList();
            changeToggle = togglePaint;
        }
        else
        {
            text.DOFade(0.5f, 0.2f);
        }
    }
}

/*
 * Drives the paint screen for the aircraft chosen in the hangar: it lists that aircraft's paints,
 * lets the player buy locked ones, equip owned ones, and recolor them with preset swatches or two
 * custom slots tuned by RGB sliders. Create runs once to look up the UI, build the preset color
 * tables and bind events. Each Show rebuilds the paint list, and turning on the worn paint's
 * toggle runs SelectPaint, which refreshes the swatches, the preview and the sliders. Slider moves
 * only set per-channel dirty flags, and UpdateChild turns them into previews at most once every
 * 0.1 s per channel. Saving a color, resetting and equipping all end in SendPaint, whose success
 * handler refreshes the UI; CurrentPaintId, editColor/HValue and the two custom swatch images are
 * the state these paths share.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Protocols;
using DG.Tweening;
using Google.Protobuf;
using UnityEngineExt;

/// <summary>
/// Controller whose lifecycle comes from UIControllerBase: Create once, then Show/Hide each time
/// the panel opens or closes, and UpdateChild while it is active.
/// </summary>
public class PlanePaintPanel : UIControllerBase
{
    /// <summary>
    /// 飞机名字标签
    /// </summary>
    private Text AircraftName;
    /// <summary>
    /// 涂装名字标签
    /// </summary>
    private Text PaintName;
    /// <summary>
    /// 保存调色按钮
    /// </summary>
    private Button ColorSaveButton;
    /// <summary>
    /// 重置调色按钮
    /// </summary>
    private Button ColorResetButton;
    /// <summary>
    /// Parent of the buy/equip/arrow buttons, the paint list and the preset scroll view; it is also
    /// the transform slid in and out by the title animation.
    /// </summary>
    private Transform MainPanel;
    /// <summary>
    /// Shown only for an unowned paint on an aircraft whose expire_time is not positive; its click
    /// listener is rebound by ShowBuyInfo for each paint.
    /// </summary>
    private Button BuyButton;
    /// <summary>
    /// 续费按钮，显示剩余时间
    /// </summary>
    private Button UnlockButton;
    /// <summary>
    /// Next and previous step through PaintIdList with wraparound (see SwitchPaint).
    /// </summary>
    private Button NextButton;
    private Button PrevButton;
    /// <summary>
    /// Enabled and relabeled by UpdateEquipButton; hidden by ShowBuyInfo for unowned paints and
    /// disabled after any successful save.
    /// </summary>
    private Button EquipButton;
    /// <summary>
    /// Copies the tuned slider color into whichever custom slot is on; SetSureButtonState leaves it
    /// interactable only for owned paints.
    /// </summary>
    private Button ColorTuneSureButton;
    /// <summary>
    /// 涂装列表
    /// </summary>
    private Transform PaintList;
    private AircraftPreview Preview;
    /// <summary>
    /// 价格图标
    /// </summary>
    private Transform PriceIcon;
    /// <summary>
    /// Found by the same path as PreviewTransform, so both fields point at the same object.
    /// </summary>
    private Transform PreviewHolder;
    private Transform InfoTip;
    /// <summary>
    /// 改色调节框
    /// </summary>
    private Transform ColorTunePanel;
    /// <summary>
    /// Slider values use a 0–255 scale: code writes channel × 255 into them and divides by 255 when
    /// reading back.
    /// </summary>
    private Slider RSlider;
    private Slider GSlider;
    private Slider BSlider;
    /// <summary>
    /// Moved along x while a swatch or the tuner is active; y and z always come from
    /// PreviewOriginPosition or from its current position.
    /// </summary>
    private Transform PreviewTransform;
    /// <summary>
    /// Captured once in Create so later x shifts can restore the original y and z.
    /// </summary>
    private Vector3 PreviewOriginPosition;
    /// <summary>
    /// 预设颜色
    /// </summary>
    private Transform PresetScroll;
    private Transform PresetContent;
    /// <summary>
    /// Preset toggles; all eleven share one ToggleGroup and are enabled or disabled together by
    /// SetPresetInteractable.
    /// </summary>
    private Toggle Original_Toggle;
    private Toggle Custom1_Toggle;
    private Toggle Custom2_Toggle;
    private Toggle Red_Toggle;
    private Toggle Orange_Toggle;
    private Toggle Yellow_Toggle;
    private Toggle Green_Toggle;
    private Toggle Teal_Toggle;
    private Toggle Cyan_Toggle;
    private Toggle Blue_Toggle;
    private Toggle Purple_Toggle;
    /// <summary>
    /// The custom slot images hold the slot colors themselves: SavePaint reads them as hex and
    /// sends them as perset_color0 and perset_color1, and SelectPaint writes them from server data
    /// (gray when a slot is empty).
    /// </summary>
    private Image Custom1ColorTarget;
    private Image Custom2ColorTarget;
    /// <summary>
    /// The up and down arrow images over the preset scroll view; both blink forever and are shown
    /// or hidden by UpdateArrows.
    /// </summary>
    private Transform RutterPoint;
    private Transform BarPoint;
    /// <summary>
    /// Its 0–1 value decides which arrows UpdateArrows shows and is set by ScrollToCurrentColor and
    /// by SelectPaint.
    /// </summary>
    private Scrollbar ButtomScrollbar;
    /// <summary>
    /// 当前飞机型号涂装信息
    /// </summary>
    private List<PaintConfig> PaintConfigList = new List<PaintConfig>();
    /// <summary>
    /// 预设颜色及对应的Toggle
    /// </summary>
    private Dictionary<string, Toggle> ColorStringTogDict = new Dictionary<string, Toggle>();
    /// <summary>
    /// Filled together with ColorTogDict in a single pass over ColorStringTogDict, so the same
    /// index gives a hex key and its toggle; index 0 is the empty key of the original-color toggle.
    /// </summary>
    private List<string> colorDict = new List<string>();
    private List<Toggle> ColorTogDict = new List<Toggle>();
    /// <summary>
    /// 列表中的涂装id
    /// </summary>
    private List<string> PaintIdList = new List<string>();
    /// <summary>
    /// Maps a paint id to its list item; the original-color item is stored under the empty string,
    /// which also sits at index 0 of PaintIdList.
    /// </summary>
    private Dictionary<string, GameObject> TogByName = new Dictionary<string, GameObject>();
    /// <summary>
    /// 涂装列表单个prefab
    /// </summary>
    private GameObject espim_PerTog;
    /// <summary>
    /// 商店配置项
    /// </summary>
    private string[] espim_ShopIds;
    /// <summary>
    /// 金币Sprite
    /// </summary>
    private Sprite espim_GoldUI;
    /// <summary>
    /// 钻石Sprite
    /// </summary>
    private Sprite espim_DiamondUI;
    /// <summary>
    /// 当前的涂装id
    /// </summary>
    private string CurrentPaintId;
    /// <summary>
    /// 当前的id的下标
    /// </summary>
    private int CurrentID;
    /// <summary>
    /// RGB的颜色
    /// </summary>
    private float rColor;
    /// <summary>
    /// Green and blue channel values on the 0–255 slider scale, written by the slider handlers and
    /// by ResetSliders/SelectPaint.
    /// </summary>
    private float gColor;
    private float bColor;
    /// <summary>
    /// Slider background images whose Gradient effect ChangeSliderColor rebuilds on every channel
    /// change.
    /// </summary>
    private Image RGradientImage;
    private Image GGradientImage;
    private Image BGradientImage;
    /// <summary>
    /// Color being edited; OnValueChanged overwrites one channel at a time, so the other two keep
    /// the values from the last reset or selection.
    /// </summary>
    private Color editColor;
    private Color previewColor;
    /// <summary>
    /// Starting color for the current paint: the server-stored color, or the texture default when
    /// none is stored.
    /// </summary>
    private Color originColor;
    private bool isPlaneChanged;
    /// <summary>
    /// 三色值16进制
    /// </summary>
    private string HValue;
    /// <summary>
    /// Taken from the current UI controller in Create, so this panel must be created while the
    /// hangar panel is the current controller; only its AircraftId is read.
    /// </summary>
    private HangarPanel HP;
    private ConstConfig CfCustrom;
    /// <summary>
    /// Skin component of the preview model, replaced on every LoadPaintList; GetDefaultColor and
    /// SelectPaint need it set before any paint toggle turns on.
    /// </summary>
    private AircraftSkin AircraftPaintComponent;
    /// <summary>
    /// Time.time of the last preview pushed for each channel, used by UpdateChild to wait at least
    /// 0.1 s between pushes.
    /// </summary>
    private float LastTimeReceiveR;
    private float LastTimeReceiveG;
    private float LastTimeReceiveB;
    private bool timerStarts;
    /// <summary>
    /// Dirty flags set by the slider handlers and cleared by UpdateChild once the channel has been
    /// previewed.
    /// </summary>
    private bool rIsChanged;
    private bool gIsChanged;
    private bool bIsChanged;
    /// <summary>
    /// 是否为调色后的保存
    /// </summary>
    private bool isColorChanged;
    private Toggle fatherTog;
    /// <summary>
    /// 有时间限制的飞机剩余时间
    /// </summary>
    private float SkinRestTime;
    /// <summary>
    /// Set by LoadExpireTime to the usable vehicle entry matching the hangar aircraft; ShowBuyInfo
    /// reads its expire_time.
    /// </summary>
    private Protocols.VehicleData m_curVehicleInfo;
    /// <summary>
    /// World y of the main panel at creation, the target that ShowTitle animates back to.
    /// </summary>
    private float titleOriginY;

    public override void Create()
    {
        base.Create();
        // Cached once; LoadPaintList scans these ids to find the shop entry selling each unowned
        // paint.
        espim_ShopIds = ConfigManager.GetShopIds();
        // 基础属性配置初始化
        AircraftName = transform.Find("AircraftInformation/AircraftName").GetComponent<Text>();
        PaintName = transform.Find("AircraftInformation/PaintName").GetComponent<Text>();
        InfoTip = transform.Find("AircraftInformation/Tip");
        PreviewTransform = transform.Find("AircraftPreview");
        // Stored before any x shift so the tuner and preset handlers can rebuild the position from
        // it.
        PreviewOriginPosition = PreviewTransform.localPosition;
        ColorTunePanel = transform.Find("ColorTune");
        RSlider = ColorTunePanel.Find("Red/Slider").GetComponent<Slider>();
        GSlider = ColorTunePanel.Find("Green/Slider").GetComponent<Slider>();
        BSlider = ColorTunePanel.Find("Blue/Slider").GetComponent<Slider>();
        ColorSaveButton = ColorTunePanel.Find("Save_Button").GetComponent<Button>();
        ColorResetButton = ColorTunePanel.Find("Reset_Button").GetComponent<Button>();
        MainPanel = transform.Find("ChangeColor");
        BuyButton = MainPanel.Find("Make_Determine").GetComponent<Button>();
        UnlockButton = MainPanel.Find("Gain_Button").GetComponent<Button>();
        EquipButton = MainPanel.Find("Determine_Button").GetComponent<Button>();
        NextButton = MainPanel.Find("R_Button").GetComponent<Button>();
        PrevButton = MainPanel.Find("L_Button").GetComponent<Button>();
        ColorTuneSureButton = ColorTunePanel.Find("Determine_Button").GetComponent<Button>();
        PaintList = MainPanel.Find("PaintList");
        // Prefab cloned for the original-color item and for each paint of the aircraft.
        espim_PerTog = AssetManager.Load(ResourcePath.UIItemPath + "PaintItem") as GameObject;
        // 引入外部的图片资源
        espim_GoldUI = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Gold));
        espim_DiamondUI = AtlasManager.LoadSprite(ResourcePath.CommonIco(CommonIcoID.Diamond));
        PriceIcon = MainPanel.Find("Price");
        PreviewHolder = transform.Find("AircraftPreview");
        HP = UIManager.Instance.m_currentController.GetComponent<HangarPanel>();
        RGradientImage = transform.Find("ColorTune/Red/Background").GetComponent<Image>();
        GGradientImage = transform.Find("ColorTune/Green/Background").GetComponent<Image>();
        BGradientImage = transform.Find("ColorTune/Blue/Background").GetComponent<Image>();
        // Seeds the channel fields from the sliders' scene values; ResetSliders replaces them on
        // every Show.
        rColor = transform.Find("ColorTune/Red/Slider").GetComponent<Slider>().value;
        gColor = transform.Find("ColorTune/Green/Slider").GetComponent<Slider>().value;
        bColor = transform.Find("ColorTune/Blue/Slider").GetComponent<Slider>().value;
        CfCustrom = ConfigManager.GetConstConfig();
        // The save button always shows the gold icon.
        ColorSaveButton.transform.Find("Icon").GetComponent<Image>().overrideSprite = espim_GoldUI;

        // 预设颜色
        PresetScroll = MainPanel.Find("ThemePaintsRegulator/Scroll_View");
        PresetContent = PresetScroll.Find("Viewport/Content");
        // All preset toggles join this group so only one can be on at a time, and turning one on
        // fires the other's handler with false.
        ToggleGroup group = PresetScroll.GetComponent<ToggleGroup>();
        Original_Toggle = PresetContent.Find("Mine").GetComponent<Toggle>();
        Original_Toggle.group = group;
        Custom1_Toggle = PresetContent.Find("Custom1").GetComponent<Toggle>();
        Custom1_Toggle.group = group;
        Custom2_Toggle = PresetContent.Find("Custom2").GetComponent<Toggle>();
        Custom2_Toggle.group = group;
        Red_Toggle = PresetContent.Find("Red").GetComponent<Toggle>();
        Red_Toggle.group = group;
        Orange_Toggle = PresetContent.Find("Orange").GetComponent<Toggle>();
        Orange_Toggle.group = group;
        Yellow_Toggle = PresetContent.Find("Yellow").GetComponent<Toggle>();
        Yellow_Toggle.group = group;
        Green_Toggle = PresetContent.Find("Green").GetComponent<Toggle>();
        Green_Toggle.group = group;
        Teal_Toggle = PresetContent.Find("Teal").GetComponent<Toggle>();
        Teal_Toggle.group = group;
        Cyan_Toggle = PresetContent.Find("Cyan").GetComponent<Toggle>();
        Cyan_Toggle.group = group;
        Blue_Toggle = PresetContent.Find("Blue").GetComponent<Toggle>();
        Blue_Toggle.group = group;
        Purple_Toggle = PresetContent.Find("Purple").GetComponent<Toggle>();
        Purple_Toggle.group = group;
        // The Image children of the custom toggles act as the stored custom colors, not just as
        // decoration.
        Custom1ColorTarget = Custom1_Toggle.transform.Find("Image").GetComponent<Image>();
        Custom2ColorTarget = Custom2_Toggle.transform.Find("Image").GetComponent<Image>();
        RutterPoint = PresetScroll.Find("Arrow_Up");
        BarPoint = PresetScroll.Find("Arrow_Down");
        ButtomScrollbar = PresetScroll.Find("Scrollbar").GetComponent<Scrollbar>();

        // The empty key stands for "no custom color", matching the empty color string the server
        // data uses for the original color.
        ColorStringTogDict.Add(string.Empty, Original_Toggle);
        // Keys are produced by ToHexStringRGB, so a stored color string only matches a preset in
        // SelectPaint and ScrollToCurrentColor when it has the same hex form.
        ColorStringTogDict.Add(OtherExtensions.ToHexStringRGB(new Color(1f, 0.2f, 0.24313726f)), Red_Toggle);
        ColorStringTogDict.Add(OtherExtensions.ToHexStringRGB(new Color(1f, 0.5176471f, 0f)), Orange_Toggle);
        ColorStringTogDict.Add(OtherExtensions.ToHexStringRGB(new Color(1f, 0.99215686f, 0.3882353f)), Yellow_Toggle);
        ColorStringTogDict.Add(OtherExtensions.ToHexStringRGB(new Color(0.41568628f, 0.93333334f, 0.08235294f)), Green_Toggle);
        ColorStringTogDict.Add(OtherExtensions.ToHexStringRGB(new Color(0.12941177f, 0.8509804f, 0.6745098f)), Teal_Toggle);
        ColorStringTogDict.Add(OtherExtensions.ToHexStringRGB(new Color(0.25490198f, 0.8156863f, 0.93333334f)), Cyan_Toggle);
        ColorStringTogDict.Add(OtherExtensions.ToHexStringRGB(new Color(0.105882354f, 0.49411765f, 0.7647059f)), Blue_Toggle);
        ColorStringTogDict.Add(OtherExtensions.ToHexStringRGB(new Color(0.48235294f, 0.45490196f, 0.8235294f)), Purple_Toggle);

        // Split the dictionary into parallel lists so BindToggleEvents and ScrollToCurrentColor
        // can work by index.
        foreach (KeyValuePair<string, Toggle> colorString in ColorStringTogDict)
        {
            // 添加Key
            colorDict.Add(colorString.Key);

            // 添加
            ColorTogDict.Add(colorString.Value);
        }

        BindButtonEvents();

        // Records the shown y, then parks the title at -39 so the first ShowTitle animates it into
        // place.
        titleOriginY = MainPanel.transform.position.y;
        Utility.PanelTitleAnimation(MainPanel, -39f, false);

        // 上下箭头闪烁
        Image rutterImage = RutterPoint.GetComponent<Image>();
        Image barImage = BarPoint.GetComponent<Image>();
        rutterImage.DOFade(0f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        barImage.DOFade(0f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// 选项功能绑定
    /// </summary>
    private void BindButtonEvents()
    {
        // Listeners added here are never removed, which is fine only because Create runs once.
        NextButton.onClick.AddListener(() => SwitchPaint(1));
        PrevButton.onClick.AddListener(() => SwitchPaint(-1));
        ColorSaveButton.onClick.AddListener(OnColorSaveClick);
        ColorResetButton.onClick.AddListener(OnColorResetClick);
        BindSliderEvents();
        BindToggleEvents();
        // Renewing a time-limited aircraft goes through the aircraft's shop detail panel.
        UnlockButton.onClick.AddListener(() => OpenPlaneShop());
    }

    /// <summary>
    /// 根据滚动条位置显示上下箭头
    /// </summary>
    private void UpdateArrows()
    {
        // Below 0.1 only BarPoint shows, above 0.9 only RutterPoint shows, and anything between
        // (for example 0.5) shows both.
        if (ButtomScrollbar.value < 0.1)
        {
            RutterPoint.gameObject.SetActive(false);
            BarPoint.gameObject.SetActive(true);
        }
        else if (ButtomScrollbar.value > 0.9)
        {
            RutterPoint.gameObject.SetActive(true);
            BarPoint.gameObject.SetActive(false);
        }
        else
        {
            RutterPoint.gameObject.SetActive(true);
            BarPoint.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 绑定预设颜色及确定按钮的事件
    /// </summary>
    private void BindToggleEvents()
    {
        // SelectPaint calls this after every selection, so each toggle's listeners are cleared
        // first to keep them from piling up.
        for (int i = 0; i < ColorTogDict.Count; ++i)
        {
            // Copy of the loop variable so each lambda captures its own index.
            int index = i;
            ColorTogDict[index].onValueChanged.RemoveAllListeners();
            ColorTogDict[index].onValueChanged.AddListener(isOn =>
            {
                // The group also fires this with false when another toggle takes over; only the
                // toggle turning on acts.
                if (!isOn)
                {
                    return;
                }
                fatherTog = ColorTogDict[index];
                // Preset selection puts the preview back at x = -69, the same spot OnColorTuneSure
                // uses after the tuner closes.
                PreviewTransform.localPosition = new Vector3(-69f, PreviewOriginPosition.y, PreviewOriginPosition.z);
                // 第一个为原色
                if (index == 0)
                {
                    // The original-color toggle does not preview a color; it goes through the
                    // reset path, which clears the stored color of an owned paint.
                    OnColorResetClick();
                }
                else
                {
                    // Presets preview (and, for owned paints, save) the parsed hex color.
                    PreviewPaintColor(CurrentPaintId, Utility.StringToColor(colorDict[index]));
                }
            });
        }

        // Custom slots get their own handlers because they open the tuner instead of applying a
        // fixed color.
        Custom1_Toggle.onValueChanged.RemoveAllListeners();
        Custom1_Toggle.onValueChanged.AddListener(OnCustom1ToggleChanged);
        Custom2_Toggle.onValueChanged.RemoveAllListeners();
        Custom2_Toggle.onValueChanged.AddListener(OnCustom2ToggleChanged);
        ColorTuneSureButton.onClick.RemoveAllListeners();
        ColorTuneSureButton.onClick.AddListener(OnColorTuneSure);
    }

    /// <summary>
    /// Callers that set slider values in code remove these listeners first and call this
    /// afterwards, so code-driven changes do not raise the dirty flags.
    /// </summary>
    private void BindSliderEvents()
    {
        RSlider.onValueChanged.RemoveAllListeners();
        RSlider.onValueChanged.AddListener(RValueChanged);
        GSlider.onValueChanged.RemoveAllListeners();
        // Green is rebound through a fresh lookup of the same path GSlider was found by.
        transform.Find("ColorTune/Green/Slider").GetComponent<Slider>().onValueChanged.AddListener(GValueChanged);
        BSlider.onValueChanged.RemoveAllListeners();
        BSlider.onValueChanged.AddListener(BValueChanged);
    }

    /// <summary>
    /// 预览颜色，已拥有的涂装直接保存到服务器
    /// </summary>
    private void PreviewPaintColor(string paintId, Color color)
    {
        // Set before any early return so the next OnColorSaved reports "PaintSaved".
        isColorChanged = true;
        string hex = OtherExtensions.ToHexStringRGB(color);
        string wornPaint = Singleton<PlayerManager>.Instance.GetAircraftInfo(HP.AircraftId).paint;
        string wornColor = Singleton<PlayerManager>.Instance.GetAircraftInfo(HP.AircraftId).color;
        Color currentColor;
        // An empty stored color means the paint shows its texture default, so the comparison uses
        // that default; for example choosing a preset equal to the default on an unsaved, worn
        // paint sends nothing.
        if (wornColor != string.Empty)
        {
            currentColor = Utility.StringToColor(wornColor);
        }
        else
        {
            currentColor = GetDefaultColor(paintId);
        }

        // Unowned paints can be tried on in the preview but not saved.
        if (!Singleton<PlayerManager>.Instance.IsPaintExist(paintId))
        {
            transform.Find("AircraftPreview").GetComponent<AircraftPreview>().GetAircraftItems().PreviewColor(hex);
            return;
        }

        if (paintId == wornPaint && color == currentColor)
        {
            return;
        }

        SavePaint(hex, false);
    }

    /// <summary>
    /// 获取涂装的默认颜色
    /// </summary>
    private Color GetDefaultColor(string paintId)
    {
        // Stays white when ColorTarget is none of the three handled values.
        Color color = Color.white;

        // An empty id means the original look, so the ColorTarget comes from the aircraft config
        // instead of a paint config.
        if (string.IsNullOrEmpty(paintId))
        {
            AircraftConfig config = ConfigManager.GetAircraftConfig(HP.AircraftId);
            switch ((ColorTarget)(int)config.ColorTarget)
            {
                // Diffuse and All both read the main texture's default; Emissive reads the
                // emission map's default.
                case ColorTarget.Diffuse:
                case ColorTarget.All:
                    color = AircraftPaintComponent.GetMainTexDefaultColor();
                    break;
                case ColorTarget.Emissive:
                    color = AircraftPaintComponent.GetEmissionMapDefaultColor();
                    break;
            }
        }
        else
        {
            PaintConfig config = ConfigManager.GetPaintConfig(paintId);
            switch ((ColorTarget)(int)config.ColorTarget)
            {
                case ColorTarget.Diffuse:
                case ColorTarget.All:
                    color = AircraftPaintComponent.GetMainTexDefaultColor();
                    break;
                case ColorTarget.Emissive:
                    color = AircraftPaintComponent.GetEmissionMapDefaultColor();
                    break;
            }
        }

        return color;
    }

    /// <summary>
    /// 订阅面板的显示和隐藏的事件
    /// </summary>
    public override void Show()
    {
        // 展示（包含动画）
        base.Show();

        // The old list items must go before LoadPaintList adds new ones; their removal happens at
        // the end of the frame.
        Destroy();
        // Loading the list turns on the worn paint's toggle, which already runs SelectPaint; the
        // steps after it depend on that selection.
        LoadPaintList();
        ScrollToCurrentColor();
        LoadExpireTime();
        ResetSliders();
        UpdateArrows();

        // Added on every Show; Hide clears all scrollbar listeners, which keeps them from
        // stacking.
        ButtomScrollbar.onValueChanged.AddListener(value => UpdateArrows());

        // The title slides in from a coroutine rather than here.
        StartCoroutine(ShowTitle());
    }

    public override void Hide()
    {
        base.Hide();

        // Parks the title back at the hidden y so the next Show animates in from the same place.
        Utility.PanelTitleAnimation(MainPanel, -39f, false);

        ButtomScrollbar.onValueChanged.RemoveAllListeners();
    }

    private IEnumerator ShowTitle()
    {
        // Waits two frames before starting the title tween.
        yield return null;
        yield return null;
        Utility.PanelTitleAnimation(MainPanel, titleOriginY, true);
    }

    /// <summary>
    /// 滚动到当前颜色所在位置
    /// </summary>
    private void ScrollToCurrentColor()
    {
        string color = Singleton<PlayerManager>.Instance.GetAircraftInfo(HP.AircraftId).color;

        // Index 7 or above scrolls to 1 and indices 0–6 to 0; a color that is not a preset
        // (IndexOf gives -1, as for a custom color) also scrolls to 1.
        if (colorDict.IndexOf(color) > 6)
        {
            ButtomScrollbar.value = 1f;
        }
        else if (colorDict.IndexOf(color) >= 0)
        {
            ButtomScrollbar.value = 0f;
        }
        else
        {
            ButtomScrollbar.value = 1f;
        }
    }

    /// <summary>
    /// Updates the equip label and shows a hint after a successful equip request.
    /// </summary>
    private void OnPaintEquipped()
    {
        EquipButton.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("PaintEquipped");
        UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("PaintEquipped"), null, null, false);
    }

    private void SetPresetInteractable(bool interactable)
    {
        // Used to lock all eleven presets, including both custom slots, while an unowned paint is
        // selected.
        Original_Toggle.interactable = interactable;
        Red_Toggle.interactable = interactable;
        Orange_Toggle.interactable = interactable;
        Yellow_Toggle.interactable = interactable;
        Green_Toggle.interactable = interactable;
        Teal_Toggle.interactable = interactable;
        Cyan_Toggle.interactable = interactable;
        Blue_Toggle.interactable = interactable;
        Purple_Toggle.interactable = interactable;
        Custom1_Toggle.interactable = interactable;
        Custom2_Toggle.interactable = interactable;
    }

    /// <summary>
    /// 加载当前飞机的涂装列表
    /// </summary>
    private void LoadPaintList()
    {
        // All three lookup collections are rebuilt from scratch on each Show so they match the
        // freshly created items.
        PaintConfigList.Clear();
        TogByName.Clear();
        PaintIdList.Clear();

        AircraftConfig aircraftConfig = ConfigManager.GetAircraftConfig(HP.AircraftId);
        AircraftPreview preview = PreviewHolder.GetComponent<AircraftPreview>();
        preview.Load(aircraftConfig.ID, 0, false, true);
        // Must be set before any toggle below turns on, because the handlers run SelectPaint,
        // which uses it.
        AircraftPaintComponent = preview.GetAircraftItems();
        AircraftName.text = aircraftConfig.ShowName;
        InfoTip.gameObject.SetActive(false);

        string[] paintIds = ConfigManager.GetPaintIds();
        for (int i = 0; i < paintIds.Length; ++i)
        {
            PaintConfigList.Add(ConfigManager.GetPaintConfig(paintIds[i]));
        }

        // 原色
        GameObject originalItem = Instantiate(espim_PerTog);
        originalItem.transform.SetParent(PaintList, false);
        ToggleGroup group = PaintList.GetComponent<ToggleGroup>();
        Toggle originalToggle = originalItem.GetComponent<Toggle>();
        originalToggle.group = group;
        Sprite originalSprite = AtlasManager.LoadSprite(aircraftConfig.Icon);
        Image originalImage = originalItem.transform.Find("Image").GetComponent<Image>();
        originalImage.GetComponent<UnityEngine.UI.ColorTune>().Satruation = 1f;
        originalImage.overrideSprite = originalSprite;
        originalItem.transform.Find("Lock").gameObject.SetActive(false);
        // Keyed by the empty string and placed at index 0 of PaintIdList, which SwitchPaint relies
        // on for wraparound.
        TogByName.Add(string.Empty, originalItem);
        PaintIdList.Add(string.Empty);
        CurrentPaintId = string.Empty;
        originalToggle.onValueChanged.RemoveAllListeners();
        // A toggle that turns on makes itself non-interactable so clicking the selected item again
        // does nothing; it becomes clickable again when the group turns it off.
        originalToggle.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                ColorTunePanel.gameObject.SetActive(false);
                PaintName.text = StringManager.GetString("PaintOriginal");
                SetSureButtonState(string.Empty);
                ShowBuyInfo(null, true);
                CurrentPaintId = string.Empty;
                SelectPaint(string.Empty);
                UpdateEquipButton();
                originalToggle.interactable = false;
            }
            else
            {
                originalToggle.interactable = true;
            }
        });

        // Every paint config is scanned, but only those belonging to the hangar aircraft become
        // items.
        for (int i = 0; i < PaintConfigList.Count; ++i)
        {
            int index = i;
            string paintId = PaintConfigList[index].ID;
            // The aircraft id is everything before the last underscore, so "F1_3" gives "F1";
            // every paint id must contain an underscore for this split.
            string aircraftId = paintId.Substring(0, paintId.LastIndexOf("_"));
            if (aircraftId != HP.AircraftId)
            {
                continue;
            }

            GameObject item = Instantiate(espim_PerTog);
            item.transform.SetParent(PaintList, false);
            Toggle itemToggle = item.GetComponent<Toggle>();
            itemToggle.group = group;
            Sprite itemSprite = AtlasManager.LoadSprite(PaintConfigList[index].Icon);
            Image itemImage = item.transform.Find("Image").GetComponent<Image>();
            UnityEngine.UI.ColorTune itemTune = itemImage.GetComponent<UnityEngine.UI.ColorTune>();
            itemImage.overrideSprite = itemSprite;
            PaintIdList.Add(paintId);
            TogByName.Add(paintId, item);

            // Owned paints get a full-color icon and a handler that refreshes the equip button.
            if (Singleton<PlayerManager>.Instance.IsPaintExist(paintId))
            {
                // 已拥有
                itemTune.Satruation = 1f;
                item.transform.Find("Lock").gameObject.SetActive(false);
                itemToggle.onValueChanged.RemoveAllListeners();
                itemToggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        ColorTunePanel.gameObject.SetActive(false);
                        PaintName.text = PaintConfigList[index].Name;
                        SetSureButtonState(PaintConfigList[index].ID);
                        ShowBuyInfo(null, true);
                        CurrentPaintId = PaintConfigList[index].ID;
                        SelectPaint(PaintConfigList[index].ID);
                        UpdateEquipButton();
                        itemToggle.interactable = false;
                    }
                    else
                    {
                        itemToggle.interactable = true;
                    }
                });
            }
            else
            {
                // 未拥有，查找商店配置
                itemTune.Satruation = 0f;
                item.transform.Find("Lock").gameObject.SetActive(true);
                ShopConfig shopConfig = null;
                // Stops at the first shop entry whose ItemID is this paint; the entry found is
                // captured by the handler below.
                for (int j = 0; j < espim_ShopIds.Length; ++j)
                {
                    shopConfig = ConfigManager.GetShopConfig(espim_ShopIds[j]);
                    if (shopConfig.ItemID == PaintConfigList[index].ID)
                    {
                        break;
                    }
                }
                itemToggle.onValueChanged.RemoveAllListeners();
                // The handler skips UpdateEquipButton because ShowBuyInfo already hides the equip
                // button for unowned paints.
                itemToggle.onValueChanged.AddListener(isOn =>
                {
                    if (isOn)
                    {
                        ColorTunePanel.gameObject.SetActive(false);
                        PaintName.text = PaintConfigList[index].Name;
                        SetSureButtonState(PaintConfigList[index].ID);
                        ShowBuyInfo(shopConfig, false);
                        CurrentPaintId = PaintConfigList[index].ID;
                        SelectPaint(PaintConfigList[index].ID);
                        itemToggle.interactable = false;
                    }
                    else
                    {
                        itemToggle.interactable = true;
                    }
                });
            }
        }

        // Turning on the worn paint's toggle runs its handler and therefore SelectPaint; the worn
        // paint must be one of the items created here or the dictionary lookup throws.
        string wornPaint = Singleton<PlayerManager>.Instance.GetAircraftInfo(HP.AircraftId).paint;
        if (string.IsNullOrEmpty(wornPaint))
        {
            TogByName[string.Empty].GetComponent<Toggle>().isOn = true;
        }
        else
        {
            TogByName[wornPaint].GetComponent<Toggle>().isOn = true;
        }
    }

    /// <summary>
    /// 显示购买信息，已拥有则隐藏购买
    /// </summary>
    private void ShowBuyInfo(ShopConfig shopConfig, bool isOwned)
    {
        // Owned paints hide both purchase buttons and return before any price is read.
        if (isOwned)
        {
            BuyButton.gameObject.SetActive(false);
            UnlockButton.gameObject.SetActive(false);
            return;
        }

        // 有时限的飞机只能续费
        if (m_curVehicleInfo.expire_time > 0L)
        {
            BuyButton.gameObject.SetActive(false);
            UnlockButton.gameObject.SetActive(true);
        }
        else
        {
            BuyButton.gameObject.SetActive(true);
            UnlockButton.gameObject.SetActive(false);
        }

        EquipButton.gameObject.SetActive(false);

        // The price string's first character picks the currency: 'D' shows the diamond amount
        // (GetMoney index 1), 'G' the gold amount (index 0).
        if (shopConfig.Price[0] == 'D')
        {
            PriceIcon.GetComponent<Image>().overrideSprite = espim_DiamondUI;
            PriceIcon.Find("Text").GetComponent<Text>().text = Utility.GetMoney(shopConfig.Price)[1];
        }
        else if (shopConfig.Price[0] == 'G')
        {
            PriceIcon.GetComponent<Image>().overrideSprite = espim_GoldUI;
            PriceIcon.Find("Text").GetComponent<Text>().text = Utility.GetMoney(shopConfig.Price)[0];
        }

        // Rebound on every call so the buy click always targets the paint shown last.
        BuyButton.onClick.RemoveAllListeners();
        BuyButton.onClick.AddListener(() =>
        {
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
            if (shopConfig != null)
            {
                // GetMoney's three entries are passed as the gold, diamond and currency prices;
                // each must parse as an int.
                string[] money = Utility.GetMoney(shopConfig.Price);
                BuyItem(shopConfig.ID, 1, shopConfig.Type, int.Parse(money[0]), int.Parse(money[1]), int.Parse(money[2]), default(ItemPackage));
            }
        });
    }

    /// <summary>
    /// 已拥有的涂装才可以确定调色
    /// </summary>
    private void SetSureButtonState(string paintId)
    {
        // Color confirmation only makes sense for paints the player owns; the empty id of the
        // original look is checked the same way.
        if (Singleton<PlayerManager>.Instance.IsPaintExist(paintId))
        {
            ColorTuneSureButton.interactable = true;
        }
        else
        {
            ColorTuneSureButton.interactable = false;
        }
    }

    /// <summary>
    /// 根据当前穿戴情况刷新穿戴按钮
    /// </summary>
    private void UpdateEquipButton()
    {
        // Only reached for owned paints or the original look, so the buy button is always hidden
        // here.
        BuyButton.gameObject.SetActive(false);
        EquipButton.gameObject.SetActive(true);
        string wornPaint = Singleton<PlayerManager>.Instance.GetAircraftInfo(HP.AircraftId).paint;

        // Selecting the worn paint disables the button with the "equipped" label; two empty
        // strings count as equal, so the original look already counts as worn when nothing is
        // equipped.
        if (wornPaint == CurrentPaintId)
        {
            EquipButton.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("PaintEquipped");
            EquipButton.interactable = false;
            return;
        }

        EquipButton.interactable = true;
        EquipButton.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("PaintEquip");

        // For the original look the button is only live when some paint is worn; a null worn paint
        // skips the first check and lands in the else branch, which also shows "equipped".
        if (CurrentPaintId == string.Empty)
        {
            if (!string.IsNullOrEmpty(wornPaint))
            {
                EquipButton.onClick.RemoveAllListeners();
                EquipButton.onClick.AddListener(EquipCurrentPaint);
            }
            else
            {
                EquipButton.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("PaintEquipped");
                EquipButton.interactable = false;
            }
        }
        else
        {
            EquipButton.onClick.RemoveAllListeners();
            EquipButton.onClick.AddListener(EquipCurrentPaint);
        }
    }

    private void EquipCurrentPaint()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // Equipping resends the paint's stored color, so equipping does not change how the paint
        // looks.
        SavePaint(GetCurrentPaintColor(), true);
    }

    /// <summary>
    /// 获取当前涂装在服务器上保存的颜色
    /// </summary>
    private string GetCurrentPaintColor()
    {
        // Returns the empty string when no vehicle matches the hangar aircraft or the paint index
        // is past the end of the vehicle's paint list.
        string color = string.Empty;
        var vehicles = Singleton<PlayerManager>.Instance.VehicleDataList;

        for (int i = 0; i < vehicles.Count; ++i)
        {
            if (HP.AircraftId != vehicles[i].id)
            {
                continue;
            }

            // Uses CurrentPaintId, not a parameter, so callers must set CurrentPaintId before
            // asking for its color.
            int paintIndex = Singleton<PlayerManager>.Instance.GetPaintIndex(CurrentPaintId);
            if (vehicles[i].paint_list.Count <= paintIndex)
            {
                return color;
            }

            PaintData paint = vehicles[i].paint_list[paintIndex];
            color = paint.current_color;
            return color;
        }

        return color;
    }

    private void SavePaint(string color, bool isEquip)
    {
        // Every save also sends both custom slot colors as hex read from the swatch images, so a
        // save writes the custom slots too; an empty color string clears the stored color.
        SendPaint(HP.AircraftId,
            Singleton<PlayerManager>.Instance.DictionaryVehicle[HP.AircraftId],
            CurrentPaintId,
            Singleton<PlayerManager>.Instance.GetPaintIndex(CurrentPaintId),
            color,
            isEquip,
            OtherExtensions.ToHexStringRGB(Custom1ColorTarget.color),
            OtherExtensions.ToHexStringRGB(Custom2ColorTarget.color));
    }

    /// <summary>
    /// 进行存储数据跟服务器进行交互
    /// </summary>
    private void SendPaint(string vehicleId, int vehicleIndex, string paintId, int paintIndex, string currentColor, bool isEquip, string presetColor0, string presetColor1)
    {
        // Packs vehicle id and index, paint id and index, and the three color strings into one
        // request.
        ReqSetVehiclePaint req = new ReqSetVehiclePaint();
        req.vehicle_id = vehicleId;
        req.vehicle_index = vehicleIndex;
        PaintData paintData = new PaintData();
        paintData.id = paintId;
        paintData.current_color = currentColor;
        paintData.perset_color0 = presetColor0;
        paintData.perset_color1 = presetColor1;
        req.paintData = paintData;
        req.paint_index = paintIndex;

        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSetVehiclePaint, AckSetVehiclePaint>(req, ack =>
        {
            // Success shows the equip or save feedback, disables the equip button and resets the
            // sliders; Failed only logs, and other codes do nothing.
            if (ack.error_code == ItemError.Success)
            {
                if (isEquip)
                {
                    OnPaintEquipped();
                }
                else
                {
                    OnColorSaved();
                }
                EquipButton.interactable = false;
                // Puts the sliders back on the worn color after the server accepts the change.
                ResetSliders();
            }
            else if (ack.error_code == ItemError.Failed)
            {
                Debug.Log("设置涂装失败");
            }
        }, 5f);
    }

    private void BuyItem(string id, int count, long type, int gold, int diamond, int currency, ItemPackage package)
    {
        // The three prices are sent alongside the shop id so the server can charge the matching
        // currency.
        ReqBuyItem req = new ReqBuyItem();
        req.shop_id = id;
        req.type = (ItemType)type;
        req.gold_price = gold;
        req.diamond_price = diamond;
        req.currency_price = currency;
        req.num = count;
        req.item_package = package;

        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqBuyItem, AckBuyItem>(req, ack =>
        {
            // On success the purchased paint is switched to its owned state and the preview is
            // notified.
            if (ack.error_code == ItemError.Success)
            {
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("BuySuccess"), null, null, false);
                OnPaintBought();
                // Analytics gets the gold amount when it is nonzero, otherwise the diamond amount.
                GameAnalytics.Buy(id, count, gold != 0 ? gold : diamond);
                PreviewTransform.GetComponent<AircraftPreview>().AckBuySkin();
            }
            else if (ack.error_code == ItemError.DiamondNotEnough)
            {
                // Not enough diamonds or gold offers a popup that opens the coin panel with the
                // matching money type.
                UIManager.ShowPopup(PopupType.ChoosePopup, StringManager.GetString("DiamondNotEnough"), () =>
                {
                    UIManager.Instance.moneyType = MoneyType.Diamond;
                    UIManager.ShowUI(UIInfo.CoinPanel, true);
                }, null, false);
            }
            else if (ack.error_code == ItemError.GoldNotEnough)
            {
                UIManager.ShowPopup(PopupType.ChoosePopup, StringManager.GetString("GoldNotEnough"), () =>
                {
                    UIManager.Instance.moneyType = MoneyType.Gold;
                    UIManager.ShowUI(UIInfo.CoinPanel, true);
                }, null, false);
            }
        }, 5f);
    }

    /// <summary>
    /// 购买成功后把涂装切换为已拥有状态
    /// </summary>
    private void OnPaintBought()
    {
        // Does nothing until player data lists the paint as owned.
        if (!Singleton<PlayerManager>.Instance.IsPaintExist(CurrentPaintId))
        {
            return;
        }

        // Reloads swatches, preview and sliders now that the paint counts as owned.
        SelectPaint(CurrentPaintId);
        GameObject item = TogByName[CurrentPaintId];
        item.transform.Find("Image").GetComponent<UnityEngine.UI.ColorTune>().Satruation = 1f;
        item.transform.Find("Lock").gameObject.SetActive(false);

        string id = CurrentPaintId;
        Toggle tog = item.GetComponent<Toggle>();
        // This first switch-off still fires the old unowned handler with false, which only
        // restores interactable.
        tog.isOn = false;
        tog.onValueChanged.RemoveAllListeners();
        // Replaces the unowned handler with an owned one that captures the paint id and refreshes
        // the equip button.
        tog.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                ColorTunePanel.gameObject.SetActive(false);
                SetSureButtonState(id);
                CurrentPaintId = id;
                UpdateEquipButton();
                SelectPaint(CurrentPaintId);
                tog.interactable = false;
                PaintName.text = string.Empty;
                if (CurrentPaintId != string.Empty)
                {
                    PaintConfig config = ConfigManager.GetPaintConfig(CurrentPaintId);
                    PaintName.text = config.Name;
                }
                else
                {
                    PaintName.text = StringManager.GetString("PaintOriginal");
                }
            }
            else
            {
                tog.interactable = true;
            }
        });
        // Toggles only notify on a change, so switching off and then on again makes the new
        // handler run right away.
        tog.isOn = false;
        tog.isOn = true;
    }

    /// <summary>
    /// 左右切换涂装
    /// </summary>
    private void SwitchPaint(int step)
    {
        // Finds where the current paint sits in PaintIdList and switches its toggle off before the
        // next one turns on.
        CurrentID = PaintIdList.IndexOf(CurrentPaintId);
        TogByName[CurrentPaintId].GetComponent<Toggle>().isOn = false;

        // Wraps around the ends: with 4 items, index 0 and step -1 gives 3, and index 3 and step
        // +1 gives 0.
        if (CurrentID + step < 0)
        {
            CurrentID = PaintIdList.Count - 1;
        }
        else if (CurrentID + step >= PaintIdList.Count)
        {
            CurrentID = 0;
        }
        else
        {
            CurrentID += step;
        }

        string paintId = PaintIdList[CurrentID];
        TogByName[paintId].GetComponent<Toggle>().isOn = true;
    }

    /// <summary>
    /// 清空涂装列表
    /// </summary>
    private void Destroy()
    {
        // Object.Destroy only takes effect at the end of the frame, so childCount stays the same
        // and every index stays valid during the loop.
        for (int i = 0; i < PaintList.childCount; ++i)
        {
            UnityEngine.Object.Destroy(PaintList.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 根据当前RGB刷新三个slider的渐变背景
    /// </summary>
    public void ChangeSliderColor()
    {
        // Each slider's background runs its own channel from 0 to 1 while the other two stay at
        // their current values; with R = 255, G = 0, B = 0 the green track runs from red (1,0,0)
        // to yellow (1,1,0).
        Color rStart = new Color(0f, gColor / 255f, bColor / 255f);
        Color rEnd = new Color(1f, gColor / 255f, bColor / 255f);
        Color gStart = new Color(rColor / 255f, 0f, bColor / 255f);
        Color gEnd = new Color(rColor / 255f, 1f, bColor / 255f);
        Color bStart = new Color(rColor / 255f, gColor / 255f, 0f);
        Color bEnd = new Color(rColor / 255f, gColor / 255f, 1f);

        RGradientImage.GetComponent<UnityEngine.UI.Gradient>().EffectGradient = CreateGradient(rStart, rEnd);
        GGradientImage.GetComponent<UnityEngine.UI.Gradient>().EffectGradient = CreateGradient(gStart, gEnd);
        BGradientImage.GetComponent<UnityEngine.UI.Gradient>().EffectGradient = CreateGradient(bStart, bEnd);
    }

    private UnityEngine.Gradient CreateGradient(Color start, Color end)
    {
        // Sets only two color keys, at 0 and 1; the alpha keys keep the Gradient defaults.
        UnityEngine.Gradient gradient = new UnityEngine.Gradient();
        gradient.colorKeys = new GradientColorKey[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) };
        return gradient;
    }

    /// <summary>
    /// 将slider重置为当前穿戴的颜色
    /// </summary>
    private void ResetSliders()
    {
        // Uses the worn color when one is stored, otherwise the texture default of the current
        // paint.
        string wornColor = Singleton<PlayerManager>.Instance.GetAircraftInfo(HP.AircraftId).color;
        if (wornColor != string.Empty)
        {
            originColor = Utility.StringToColor(wornColor);
        }
        else
        {
            originColor = GetDefaultColor(CurrentPaintId);
        }
        editColor = originColor;

        // Listeners are removed while the values are set in code so no dirty flags or previews are
        // triggered.
        RSlider.onValueChanged.RemoveAllListeners();
        GSlider.onValueChanged.RemoveAllListeners();
        BSlider.onValueChanged.RemoveAllListeners();

        // Converts 0–1 channels to the slider scale; a channel of 0.5 becomes 127.5.
        rColor = RSlider.value = originColor.r * 255f;
        gColor = GSlider.value = originColor.g * 255f;
        bColor = BSlider.value = originColor.b * 255f;

        ChangeSliderColor();
        BindSliderEvents();
    }

    /// <summary>
    /// 选中涂装，刷新预设颜色、预览和slider
    /// </summary>
    private void SelectPaint(string paintId)
    {
        bool isOwned = Singleton<PlayerManager>.Instance.IsPaintExist(paintId);
        // Gray fills empty custom slots and is the slider start color when neither slot holds a
        // color.
        Color gray = new Color(0.5019608f, 0.5019608f, 0.5019608f);
        Color sliderColor = gray;

        if (isOwned)
        {
            SetPresetInteractable(true);
            // Finds the paint's server data through the vehicle index of the hangar aircraft and
            // the paint's index in its paint list.
            int vehicleIndex = Singleton<PlayerManager>.Instance.DictionaryVehicle[HP.AircraftId];
            VehicleData vehicle = Singleton<PlayerManager>.Instance.VehicleDataList[vehicleIndex];
            PaintData paint = vehicle.paint_list[Singleton<PlayerManager>.Instance.GetPaintIndex(paintId)];

            // If both slots hold colors, slot 1 is assigned last and wins as the slider color;
            // with only slot 0 set, the sliders start at slot 0's color.
            if (!string.IsNullOrEmpty(paint.perset_color0))
            {
                sliderColor = Utility.StringToColor(paint.perset_color0);
                Custom1ColorTarget.color = Utility.StringToColor(paint.perset_color0);
            }
            else
            {
                Custom1ColorTarget.color = gray;
            }

            if (!string.IsNullOrEmpty(paint.perset_color1))
            {
                sliderColor = Utility.StringToColor(paint.perset_color1);
                Custom2ColorTarget.color = Utility.StringToColor(paint.perset_color1);
            }
            else
            {
                Custom2ColorTarget.color = gray;
            }
        }
        else
        {
            Custom1ColorTarget.color = gray;
            Custom2ColorTarget.color = gray;
            SetPresetInteractable(false);
        }

        // Reads the color of CurrentPaintId, so callers must set CurrentPaintId to paintId first,
        // as every caller shown does.
        string currentColor = GetCurrentPaintColor();
        // Applies the paint with its stored color to the preview model.
        AircraftPaintComponent.SetPaint(HP.AircraftId, paintId, currentColor);

        if (currentColor != string.Empty)
        {
            originColor = Utility.StringToColor(currentColor);
        }
        else
        {
            originColor = GetDefaultColor(paintId);
        }
        editColor = originColor;
        // HValue is what the save and tuner-confirm paths send, so it is reset to the paint's
        // starting color here.
        HValue = OtherExtensions.ToHexStringRGB(editColor);
        Debug.Log("当前编辑的颜色为" + HValue);

        if (isOwned)
        {
            // Owned paints preview their stored color; unowned ones keep what SetPaint applied.
            transform.Find("AircraftPreview").GetComponent<AircraftPreview>().GetAircraftItems().PreviewColor(currentColor);

            // 选中当前颜色对应的预设
            if (ColorStringTogDict.ContainsKey(currentColor))
            {
                ColorStringTogDict[currentColor].onValueChanged.RemoveAllListeners();
                ColorStringTogDict[currentColor].isOn = true;
            }
            else if (currentColor == OtherExtensions.ToHexStringRGB(Custom1ColorTarget.color))
            {
                Custom1_Toggle.onValueChanged.RemoveAllListeners();
                Custom1_Toggle.isOn = true;
            }
            else if (currentColor == OtherExtensions.ToHexStringRGB(Custom2ColorTarget.color))
            {
                Custom2_Toggle.onValueChanged.RemoveAllListeners();
                Custom2_Toggle.isOn = true;
            }
        }
        else
        {
            // Unowned paints always show the original toggle on and the preset list scrolled to 0.
            Original_Toggle.onValueChanged.RemoveAllListeners();
            Original_Toggle.isOn = true;
            ButtomScrollbar.value = 0f;
        }

        BindToggleEvents();

        RSlider.onValueChanged.RemoveAllListeners();
        GSlider.onValueChanged.RemoveAllListeners();
        BSlider.onValueChanged.RemoveAllListeners();

        // The sliders start at the custom slot color, not at the paint's current color.
        rColor = RSlider.value = sliderColor.r * 255f;
        gColor = GSlider.value = sliderColor.g * 255f;
        bColor = BSlider.value = sliderColor.b * 255f;

        ChangeSliderColor();
        BindSliderEvents();
    }

    /// <summary>
    /// 修改某一通道的值并预览
    /// </summary>
    public void OnValueChanged(float value, int i)
    {
        // i is the Color indexer channel (0 = r, 1 = g, 2 = b); a slider value of 204 becomes 0.8.
        editColor[i] = value / 255f;

        previewColor = editColor;

        HValue = OtherExtensions.ToHexStringRGB(previewColor);

        Debug.Log("当前的颜色为" + HValue);

        // Only previews; nothing is saved until the save button or the tuner's confirm button is
        // used.
        transform.Find("AircraftPreview").GetComponent<AircraftPreview>().GetAircraftItems().PreviewColor(HValue);
    }

    /// <summary>
    /// 保存调色
    /// </summary>
    private void OnColorSaveClick()
    {
        isColorChanged = true;
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        string message = StringManager.GetString("PaintSaveConfirm");
        // Saves HValue only after the player confirms the popup.
        UIManager.ShowPopup(PopupType.ChoosePopup, message, () => SavePaint(HValue, false), null, false);
    }

    /// <summary>
    /// 重置为原色
    /// </summary>
    private void OnColorResetClick()
    {
        // False makes the success popup say "PaintReset".
        isColorChanged = false;
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        string currentColor = GetCurrentPaintColor();

        // An owned paint with a stored color saves an empty color to clear it; an owned paint
        // already at its default sends nothing; an unowned paint just reselects to undo the
        // preview.
        if (Singleton<PlayerManager>.Instance.IsPaintExist(CurrentPaintId))
        {
            if (currentColor != string.Empty)
            {
                SavePaint(string.Empty, false);
            }
        }
        else
        {
            SelectPaint(CurrentPaintId);
        }
    }

    private void OnColorSaved()
    {
        string message;
        if (isColorChanged)
        {
            message = StringManager.GetString("PaintSaved");
        }
        else
        {
            message = StringManager.GetString("PaintReset");
        }
        UIManager.ShowPopup(PopupType.HintPopup, message, null, null, false);
        // Reloads swatches, preview and sliders from the data the save has just updated.
        SelectPaint(CurrentPaintId);
    }

    /// <summary>
    /// 每0.1秒把slider的变化应用到预览，并刷新剩余时间
    /// </summary>
    public override void UpdateChild()
    {
        base.UpdateChild();

        // Previews only run while the tuner is open; flags set while it is closed stay set and
        // apply once it opens.
        if (ColorTunePanel.gameObject.activeSelf)
        {
            // Each channel updates the preview at most once every 0.1 s, so a drag that fires many
            // slider events per frame yields a few previews.
            if (rIsChanged && Time.time - LastTimeReceiveR >= 0.1f)
            {
                OnValueChanged(rColor, 0);
                LastTimeReceiveR = Time.time;
                rIsChanged = false;
            }

            if (gIsChanged && Time.time - LastTimeReceiveG >= 0.1f)
            {
                OnValueChanged(gColor, 1);
                LastTimeReceiveG = Time.time;
                gIsChanged = false;
            }

            if (bIsChanged && Time.time - LastTimeReceiveB >= 0.1f)
            {
                OnValueChanged(bColor, 2);
                LastTimeReceiveB = Time.time;
                bIsChanged = false;
            }
        }

        // Refreshes the renew button's remaining-time text while time is left.
        if (SkinRestTime > 0f)
        {
            SkinRestTime -= Time.timeScale;
            UnlockButton.transform.Find("TimeText").GetComponent<Text>().text =
                string.Format(StringManager.GetString("PaintRemainTime"), Utility.GetTimeStr((long)SkinRestTime));
        }
    }

    /// <summary>
    /// 打开当前飞机的商店详情
    /// </summary>
    private void OpenPlaneShop()
    {
        string[] shopIds = ConfigManager.GetShopIds();

        // Opens the detail panel for the first shop entry with Type 2 whose ItemID is the hangar
        // aircraft; without a match nothing opens.
        for (int i = 0; i < shopIds.Length; ++i)
        {
            ShopConfig shopConfig = ConfigManager.GetShopConfig(shopIds[i]);
            if (shopConfig.Type != 2L || shopConfig.ItemID != HP.AircraftId)
            {
                continue;
            }

            UIManager.ShowUI(UIInfo.PlaneDetailPanel, true);
            PlaneDetailPanel detailPanel = UIManager.Instance.m_currentController.GetComponent<PlaneDetailPanel>();
            detailPanel.GetShopConfig(shopConfig);
            return;
        }
    }

    /// <summary>
    /// 读取飞机的剩余使用时间
    /// </summary>
    private void LoadExpireTime()
    {
        var vehicles = Singleton<PlayerManager>.Instance.VehicleDataList;

        for (int i = 0; i < vehicles.Count; ++i)
        {
            // Skips unusable vehicles and any vehicle other than the hangar aircraft.
            if (!vehicles[i].usable)
            {
                continue;
            }

            if (vehicles[i].id != HP.AircraftId)
            {
                continue;
            }

            m_curVehicleInfo = vehicles[i];

            if (vehicles[i].expire_time != 0L)
            {
                // Both times are in milliseconds and are converted to whole seconds first: expire
                // 1,000,000 and server time 400,000 give 600 seconds; a past expiry clamps to 0.
                SkinRestTime = vehicles[i].expire_time / 1000L - Singleton<PlayerManager>.Instance.ServerTime / 1000L;
                SkinRestTime = SkinRestTime <= 0f ? 0f : SkinRestTime;
            }
            else
            {
                // A zero expire_time means no time limit, stored as GlobalData.perpetual.
                SkinRestTime = GlobalData.perpetual;
            }
        }
    }

    /// <summary>
    /// Public accessors for the same fields the slider handlers write; setting an IsChanged flag to
    /// true makes UpdateChild preview that channel on its next throttled pass.
    /// </summary>
    public float RColor
    {
        get { return rColor; }

        set { rColor = value; }
    }

    public float GColor
    {
        get { return gColor; }

        set { gColor = value; }
    }

    public float BColor
    {
        get { return bColor; }

        set { bColor = value; }
    }

    public bool TimerStarts
    {
        get { return timerStarts; }

        set { timerStarts = value; }
    }

    public bool RIsChanged
    {
        get { return rIsChanged; }

        set { rIsChanged = value; }
    }

    public bool GIsChanged
    {
        get { return gIsChanged; }

        set { gIsChanged = value; }
    }

    public bool BIsChanged
    {
        get { return bIsChanged; }

        set { bIsChanged = value; }
    }

    /// <summary>
    /// 自定义颜色1，选中时打开调色框
    /// </summary>
    private void OnCustom1ToggleChanged(bool isOn)
    {
        // Turning a custom slot on moves the preview to x = -327 and previews the slot's color,
        // which saves it when the paint is owned and the color differs from the worn one.
        Transform previewTransform = transform.Find("AircraftPreview");
        Vector3 position = previewTransform.localPosition;

        if (isOn)
        {
            fatherTog = Custom1_Toggle;
            previewTransform.localPosition = new Vector3(-327f, position.y, position.z);
            Color color = Custom1ColorTarget.color;
            PreviewPaintColor(CurrentPaintId, color);
        }

        // Also runs when the toggle turns off, so leaving the slot closes the tuner.
        ColorTunePanel.gameObject.SetActive(isOn);
    }

    /// <summary>
    /// 自定义颜色2，选中时打开调色框
    /// </summary>
    private void OnCustom2ToggleChanged(bool isOn)
    {
        // Same flow as slot 1, using the second swatch.
        Transform previewTransform = transform.Find("AircraftPreview");
        Vector3 position = previewTransform.localPosition;

        if (isOn)
        {
            fatherTog = Custom2_Toggle;
            previewTransform.localPosition = new Vector3(-327f, position.y, position.z);
            Color color = Custom2ColorTarget.color;
            PreviewPaintColor(CurrentPaintId, color);
        }

        ColorTunePanel.gameObject.SetActive(isOn);
    }

    /// <summary>
    /// 确定调色，写入当前选中的自定义颜色
    /// </summary>
    private void OnColorTuneSure()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // Puts the preview back at x = -69, where the preset handlers also place it.
        PreviewTransform.localPosition = new Vector3(-69f, PreviewOriginPosition.y, PreviewOriginPosition.z);

        // Copies the tuned color into whichever custom slot is on and closes the tuner.
        if (Custom1_Toggle.isOn)
        {
            Custom1ColorTarget.color = Utility.StringToColor(HValue);
            ColorTunePanel.gameObject.SetActive(false);
        }
        else if (Custom2_Toggle.isOn)
        {
            ColorTunePanel.gameObject.SetActive(false);
            Custom2ColorTarget.color = Utility.StringToColor(HValue);
        }

        // For owned paints this usually ends in SavePaint, which sends the updated swatch colors
        // along with the current color.
        PreviewPaintColor(CurrentPaintId, Utility.StringToColor(HValue));
    }

    #region slider的每个值变化之间的动态显示处理
    /// <summary>
    /// The slider handlers update the gradients at once but only mark the channel dirty; the model
    /// preview waits for UpdateChild.
    /// </summary>
    private void RValueChanged(float R)
    {
        rIsChanged = true;

        rColor = R;

        ChangeSliderColor();
    }

    private void GValueChanged(float G)
    {
        gIsChanged = true;

        gColor = G;

        ChangeSliderColor();
    }

    private void BValueChanged(float B)
    {
        bIsChanged = true;

        bColor = B;

        ChangeSliderColor();
    }
    #endregion

    public struct ItemValidity
    {
        public int[] gold;
        public int[] diamond;
        public int[] validity;
    }
}

/*
 * Manages a single uGUI hierarchy with three layers: Base panels under bottomUI, Pop panels under
 * ScreenCenter and Top panels under popUI, each cached by panel name in its own dictionary. ShowUI
 * picks the layer's cache, then reuses a cached panel, loads the prefab synchronously, or loads it
 * in a coroutine, and passes the result to OpenPanel. OpenPanel instantiates, localizes, registers
 * and records the current controller, then RefreshCurrent shows it. Opening a recorded non-Pop
 * panel pushes the previous non-Pop controller on a stack, which closing pops and shows again.
 * Loading screens and the hint popup are created lazily and reused, and most static entry points
 * rely on Awake having set Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngineExt;

public class UIManager : MonoBehaviour {
    /// <summary>
    /// Set by Awake; static callers reach the layer transforms and caches only through this, so
    /// they fail with a null reference before Awake has run.
    /// </summary>
    [HideInInspector]
    public static UIManager Instance;
    [HideInInspector]
    public PlanePanelIndex planePanelIndex;
    [HideInInspector]
    public MoneyType moneyType;
    public Canvas canvas;

    [HideInInspector]
    public Camera UICamera;
    public Transform m_StartUpPanel;
    /// <summary>
    /// Invoked after every open or close that reaches the end of RefreshCurrent, so listeners learn
    /// that the visible panel changed.
    /// </summary>
    public UIchanged uiChanged = new UIchanged();

    private Transform bottomUI;
    private Transform screenCenter;
    private Transform popUI;

    /// <summary>
    /// Per-layer caches keyed by UIPanelData.name; a panel's prefab is instantiated once per layer
    /// and later reactivated from here until DestroyAll clears them.
    /// </summary>
    private Dictionary<string, UIControllerBase> baseControllers = new Dictionary<string, UIControllerBase>();
    private Dictionary<string, UIControllerBase> popControllers = new Dictionary<string, UIControllerBase>();
    private Dictionary<string, UIControllerBase> topControllers = new Dictionary<string, UIControllerBase>();
    /// <summary>
    /// History of non-Pop controllers that were current when a recorded panel opened; CloseUI of a
    /// recorded panel pops the top entry and shows it again.
    /// </summary>
    private Stack<UIControllerBase> stackControllers = new Stack<UIControllerBase>();


    /// <summary>
    /// The controller most recently opened or restored, which may be a Pop panel; RefreshCurrent
    /// shows or hides this one.
    /// </summary>
    [HideInInspector]
    public UIControllerBase m_currentController;

    /// <summary>
    /// The last current controller that is not a Pop panel; it is what gets pushed on the history
    /// stack and what becomes current again after a close.
    /// </summary>
    [HideInInspector]
    public UIControllerBase m_NoPopcurrentController;
    public class UIchanged : UnityEvent
    {

    }

    public class LoadingProgress : UnityEvent<float, float>
    {
    }

    public LoadingProgress loadingProgress = new LoadingProgress();

    //HintPopup
    private GameObject hintpopupPrefab;
    private GameObject hintpopup;
    private HintPopup hpCtrl;

    [HideInInspector]
    public GameObject m_loadingPanel;
    private GameObject pveLoadingPanel;
    private GameObject pvpLoadingPanel;

    /// <summary>
    /// Looks up the fixed child objects by name, so the prefab must contain children named Canvas,
    /// Camera, bottomUI, ScreenCenter, popUI and StartUpPanel.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        canvas = base.transform.Find("Canvas").GetComponent<Canvas>();
        UICamera = base.transform.Find("Camera").GetComponent<Camera>();
        bottomUI = base.transform.Find("bottomUI");
        screenCenter = base.transform.Find("ScreenCenter");
        popUI = base.transform.Find("popUI");
        m_StartUpPanel = base.transform.Find("StartUpPanel");
    }

    private void Start()
    {

    }

    /// <summary>
    /// Instantiates each of the three loading screens at most once, under ScreenCenter; ShowLoading
    /// needs all three to exist.
    /// </summary>
    public void LoadLoadingPanel()
    {
        if (Instance.m_loadingPanel == null)
        {
            GameObject original = AssetManager.Load<GameObject>("UI/Loading/Loading");
            m_loadingPanel = UnityEngine.Object.Instantiate<GameObject>(original);
            m_loadingPanel.transform.SetParent(Instance.screenCenter, false);
        }

        if (Instance.pveLoadingPanel == null)
        {
            GameObject original2 = AssetManager.Load<GameObject>("UI/Loading/PveLoading");
            pveLoadingPanel = UnityEngine.Object.Instantiate<GameObject>(original2);
            pveLoadingPanel.transform.SetParent(Instance.screenCenter, false);
        }

        if (Instance.pvpLoadingPanel == null)
        {
            GameObject source = AssetManager.Load<GameObject>("UI/Loading/PvpLoading");
            pvpLoadingPanel = UnityEngine.Object.Instantiate<GameObject>(source);
            pvpLoadingPanel.transform.SetParent(Instance.screenCenter, false);
        }
    }

    /// <summary>
    /// HintPopup keeps one reusable instance in the Top layer, while ChoosePopup and ErrorPopup go
    /// through the normal Pop panel path; action and refuseAction are passed only to the latter
    /// two.
    /// </summary>
    public static void ShowPopup(PopupType popupType, string text, Action action = null, Action refuseAction = null, bool ChangeBtnColor = false)
    {
        switch (popupType)
        {
            case PopupType.HintPopup:
                // The prefab and its instance are created on first use and then reused, so later
                // hints only change the text.
                if (Instance.hintpopupPrefab == null)
                {
                    Instance.hintpopupPrefab = AssetManager.Load(UIInfo.HintPopup.path) as GameObject;
                }
                if (Instance.hintpopup == null)
                {
                    Instance.hintpopup = UnityEngine.Object.Instantiate<GameObject>(Instance.hintpopupPrefab);
                    ReplaceString(Instance.hintpopup);
                    Instance.hintpopup.transform.SetParent(Instance.popUI, false);
                    Instance.hpCtrl = Instance.hintpopup.GetComponent<HintPopup>();
                }
                Instance.hpCtrl.Hint(text);
                break;
            case PopupType.ChoosePopup:
                // immediate is true so the prefab loads synchronously and the controller is in
                // popControllers before the lookup on the next line.
                ShowUI(UIInfo.ChoosePopup, true);
                ChoosePopup choosePopup = Instance.popControllers[UIInfo.ChoosePopup.name].GetComponent<ChoosePopup>();
                choosePopup.GetInfo(text, action, refuseAction, ChangeBtnColor);
                break;
            case PopupType.ErrorPopup:
                ShowUI(UIInfo.ErrorPopup, true);
                ErrorPopup errorPopup = Instance.popControllers[UIInfo.ErrorPopup.name].GetComponent<ErrorPopup>();
                errorPopup.GetInfo(text, action);
                break;
        }
    }

    /// <summary>
    /// Hides all three screens first, so exactly one is active afterwards; an unmatched type leaves
    /// all of them hidden.
    /// </summary>
    public static void ShowLoading(LoadingType loadingType)
    {
        Instance.m_loadingPanel.SetActive(false);
        Instance.pveLoadingPanel.SetActive(false);
        Instance.pvpLoadingPanel.SetActive(false);

        switch (loadingType)
        {
            case LoadingType.LoadingForPve:
                // Localizes on every show; texts already replaced no longer start with "#", so
                // repeat calls leave them unchanged unless a localized string itself starts with
                // "#".
                ReplaceString(Instance.pveLoadingPanel);
                Instance.pveLoadingPanel.transform.SetAsLastSibling();
                Instance.pveLoadingPanel.SetActive(true);
                break;
            case LoadingType.LoadingForPvp:
                ReplaceString(Instance.pvpLoadingPanel);
                Instance.pvpLoadingPanel.transform.SetAsLastSibling();
                Instance.pvpLoadingPanel.SetActive(true);
                break;
            case LoadingType.Loading:
                ReplaceString(Instance.m_loadingPanel);
                Instance.m_loadingPanel.transform.SetAsLastSibling();
                Instance.m_loadingPanel.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Returns a Coroutine only when the prefab must be loaded asynchronously; callers can yield on
    /// it to wait until the panel is open, while every other path returns null after finishing
    /// synchronously or doing nothing.
    /// </summary>
    public static Coroutine ShowUI(UIPanelData panelData, bool immediate = false)
    {
        if (Instance == null)
        {
            Debug.LogError("UIManager instance is missing");
            return null;
        }

        // Opening the panel that is already current and shown does nothing, including no reload.
        if (Instance.m_currentController != null && panelData.name == Instance.m_currentController.panelInfo.name && Instance.m_currentController.gameObject.activeSelf)
        {
            return null;
        }

        Dictionary<string, UIControllerBase> collection;
        switch (panelData.uiType)
        {
            case UIType.Pop:
                collection = Instance.popControllers;
                break;
            case UIType.Top:
                collection = Instance.topControllers;
                break;
            case UIType.Base:
                collection = Instance.baseControllers;
                break;
            default:
                return null;
        }

        if (collection == null)
        {
            Debug.LogError("No panel collection for this UI type");
            return null;
        }

        // A cached panel is passed as its own GameObject; OpenPanel then finds the name in the
        // dictionary and reactivates it instead of instantiating.
        if (collection.ContainsKey(panelData.name))
        {
            Instance.OpenPanel(panelData, collection[panelData.name].gameObject);
            return null;
        }

        // Synchronous load, for callers that must use the controller right after this call
        // returns.
        if (immediate)
        {
            UnityEngine.Object resItem = AssetManager.Load(panelData.path);
            Instance.OpenPanel(panelData, resItem as GameObject);
            return null;
        }

        // Runs on the manager, so the load stops if the manager's GameObject is disabled or
        // destroyed.
        return Instance.StartCoroutine(LoadPanelAsync(panelData));
    }

    /// <summary>
    /// Waits for the asset request, then opens the panel with whatever asset came back; a null
    /// asset skips instantiation in OpenPanel.
    /// </summary>
    private static IEnumerator LoadPanelAsync(UIPanelData panelData)
    {
        AssetRequest request = AssetManager.LoadAsync(panelData.path);
        yield return request;
        Instance.OpenPanel(panelData, request.asset as GameObject);
    }

    /// <summary>
    /// Only closing is done here; the panel's hiding and the history pop happen in RefreshCurrent.
    /// </summary>
    public static void CloseUI(UIPanelData uiData, TweenCallback tweenCallback = null)
    {
        Instance.RefreshCurrent(uiData, false);
    }

    /// <summary>
    /// Chooses the layer parent and cache from the panel type, handles the history stack for
    /// recorded panels, then reactivates or instantiates the panel before showing it.
    /// </summary>
    private void OpenPanel(UIPanelData panelData, GameObject prefab)
    {
        if (prefab != null)
        {
            Transform parent = null;
            Dictionary<string, UIControllerBase> dictionary = null;
            UIType uiType = panelData.uiType;
            if (uiType == UIType.Base)
            {
                parent = this.bottomUI;
                dictionary = this.baseControllers;
            }
            else if (uiType == UIType.Pop)
            {
                parent = this.screenCenter;
                dictionary = this.popControllers;
            }
            else if (uiType == UIType.Top)
            {
                parent = this.popUI;
                dictionary = this.topControllers;
            }

            // For a recorded panel, reopening the current panel's name stops here; otherwise the
            // previous non-Pop controller is saved so closing this panel can restore it.
            if (this.m_currentController != null && panelData.bRecord)
            {
                if (panelData.name == this.m_currentController.panelInfo.name)
                {
                    return;
                }
                if (panelData.uiType == UIType.Pop)
                {
                    return;
                }
                if (this.m_NoPopcurrentController != null)
                {
                    this.stackControllers.Push(this.m_NoPopcurrentController);
                }
            }

            // A cached panel is reactivated in place; only an uncached one is instantiated,
            // localized, parented without keeping world position and registered.
            if (dictionary != null && dictionary.ContainsKey(panelData.name))
            {
                dictionary[panelData.name].gameObject.SetActive(true);
                this.m_currentController = dictionary[panelData.name];
            }
            else if (parent != null && dictionary != null)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
                ReplaceString(gameObject);
                gameObject.transform.SetParent(parent, false);
                UIControllerBase controller = gameObject.GetComponent<UIControllerBase>();
                // Create runs before panelInfo is assigned, so code inside Create cannot read
                // panelInfo from this call.
                controller.Create();
                controller.panelInfo = panelData;
                if (!dictionary.ContainsKey(panelData.name))
                {
                    dictionary.Add(panelData.name, controller);
                }
                if (controller != null)
                {
                    this.m_currentController = controller;
                }
            }
        }

        // Pop panels never become the non-Pop current, so closing a popup returns to the panel
        // beneath it.
        if (this.m_currentController.panelInfo.uiType != UIType.Pop)
        {
            this.m_NoPopcurrentController = this.m_currentController;
        }
        this.RefreshCurrent(panelData, true);
    }

    /// <summary>
    /// Texts whose content starts with "#" are treated as keys, for example "#title" becomes
    /// StringManager.GetString("title"); inactive children are included because of the true
    /// argument.
    /// </summary>
    public static void ReplaceString(GameObject go)
    {
        Text[] textArray = go.GetComponentsInChildren<Text>(true);
        for (int num = 0; num < textArray.Length; num++)
        {
            Text text = textArray[num];
            string content = text.text;
            if (content.StartsWith("#"))
            {
                text.text = StringManager.GetString(content.Substring(1));
            }
        }
    }

    public void DestroyUI(UIPanelData uiData, GameObject obj)
    {
        UnityEngine.Object.Destroy(obj);
    }

    /// <summary>
    /// Hides and destroys every cached controller, then destroys every remaining child of the three
    /// layer roots, so objects not in any cache, such as the hint popup under popUI, go too.
    /// </summary>
    public void DestroyAll()
    {
        foreach (KeyValuePair<string, UIControllerBase> current in this.baseControllers)
        {
            if (current.Value != null)
            {
                current.Value.Hide();
                UnityEngine.Object.Destroy(current.Value.gameObject);
            }
        }

        foreach (Transform transform in this.bottomUI)
        {
            UnityEngine.Object.Destroy(transform.gameObject);
        }

        foreach (KeyValuePair<string, UIControllerBase> current in this.popControllers)
        {
            if (current.Value != null)
            {
                current.Value.Hide();
                UnityEngine.Object.Destroy(current.Value.gameObject);
            }
        }

        foreach (Transform transform in this.screenCenter)
        {
            // The loading screens under ScreenCenter survive only when all three exist; if any is
            // missing, every child there is destroyed.
            if (this.m_loadingPanel != null && this.pveLoadingPanel != null && this.pvpLoadingPanel != null &&
                (transform == this.m_loadingPanel.transform ||
                 transform == this.pveLoadingPanel.transform ||
                 transform == this.pvpLoadingPanel.transform))
            {
                continue;
            }
            UnityEngine.Object.Destroy(transform.gameObject);
        }

        foreach (KeyValuePair<string, UIControllerBase> current in this.topControllers)
        {
            if (current.Value != null)
            {
                current.Value.Hide();
                UnityEngine.Object.Destroy(current.Value.gameObject);
            }
        }

        foreach (Transform transform in this.popUI)
        {
            UnityEngine.Object.Destroy(transform.gameObject);
        }

        // Clearing the caches and history makes the next ShowUI instantiate fresh panels; Destroy
        // is deferred to the end of the frame, so the destroyed objects may still appear in the
        // hierarchy until then.
        this.baseControllers.Clear();
        this.popControllers.Clear();
        this.topControllers.Clear();
        this.stackControllers.Clear();
    }

    /// <summary>
    /// On open, shows the current controller on top of its layer and pre-hides the panel it
    /// replaced; on close, hides the panel named by a and makes the previous non-Pop controller
    /// current.
    /// </summary>
    private void RefreshCurrent(UIPanelData a, bool isOpen)
    {
        if (isOpen)
        {
            // When the current controller is the one just pushed, no new panel became current, so
            // nothing is shown.
            if (this.stackControllers.Count > 0 &&
                this.m_currentController.panelInfo.name == this.stackControllers.Peek().panelInfo.name)
            {
                return;
            }
            this.m_currentController.Show();
            this.m_currentController.transform.SetAsLastSibling();
            // The top of the stack is the panel this recorded open replaced; PreHide lets it react
            // while the new panel covers it.
            if (this.stackControllers.Count > 0 && a.bRecord)
            {
                this.stackControllers.Peek().PreHide(null);
            }
            this.uiChanged.Invoke();
            return;
        }

        // A Pop panel is looked up by name and closing one that was never opened does nothing; for
        // Base panels the cached controller is used unless a is the current panel's own data, and
        // for other types the current controller is the one hidden.
        if (a.uiType == UIType.Pop)
        {
            if (!this.popControllers.ContainsKey(a.name))
            {
                return;
            }
            this.m_currentController = this.popControllers[a.name];
        }
        else if (!object.ReferenceEquals(a, this.m_currentController.panelInfo) && this.baseControllers.ContainsKey(a.name))
        {
            this.m_currentController = this.baseControllers[a.name];
        }

        this.m_currentController.Hide();
        // Only recorded panels restore history; closing an unrecorded one leaves the stack as it
        // is and returns to the last non-Pop controller.
        if (this.stackControllers.Count > 0 && a.bRecord)
        {
            UIControllerBase popctrl = this.stackControllers.Pop();
            popctrl.Show();
            popctrl.transform.SetAsLastSibling();
            this.m_NoPopcurrentController = popctrl;
        }
        // Even when a Pop panel was closed, current falls back to the last non-Pop controller,
        // which stays visible underneath.
        this.m_currentController = this.m_NoPopcurrentController;
        this.uiChanged.Invoke();
    }

    /// <summary>
    /// The reparenting is deferred by one frame through a coroutine, then the transform goes to
    /// ScreenCenter, on top of its siblings, keeping its local layout.
    /// </summary>
    public static void SetPanelToPop(Transform tra)
    {
        Instance.StartCoroutine(MovePanelToScreenCenter(tra));
    }

    private static IEnumerator MovePanelToScreenCenter(Transform tra)
    {
        yield return null;
        tra.SetParent(UIManager.Instance.screenCenter, false);
        tra.SetAsLastSibling();
    }

    /// <summary>
    /// Only Base and Pop caches are searched, so Top panels and panels not yet opened return null.
    /// </summary>
    public static UIControllerBase GetController(UIPanelData uiData)
    {
        Dictionary<string, UIControllerBase> dictionary = null;
        UIType uiType = uiData.uiType;
        if (uiType == UIType.Base)
        {
            dictionary = Instance.baseControllers;
        }
        else if (uiType == UIType.Pop)
        {
            dictionary = Instance.popControllers;
        }

        if (dictionary == null || !dictionary.ContainsKey(uiData.name))
        {
            return null;
        }
        return dictionary[uiData.name];
    }

    /// <summary>
    /// Maps each enum member name to its Description text, for example a member Gold with
    /// [Description("Coins")] gives the entry "Gold" to "Coins".
    /// </summary>
    public static Dictionary<string, string> GetEnumDic(Type enumType)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (FieldInfo fieldInfo in enumType.GetFields())
        {
            // The enum's hidden instance field is of the underlying integer type, so this keeps
            // only the declared members.
            if (fieldInfo.FieldType.IsEnum)
            {
                // Every member must carry a DescriptionAttribute, otherwise indexing the empty
                // array throws.
                object[] customAttributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                dictionary.Add(fieldInfo.Name, ((DescriptionAttribute)customAttributes[0]).Description);
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Must be started with StartCoroutine by the caller; WaitForSeconds uses scaled time, so a
    /// time scale of zero delays the action indefinitely.
    /// </summary>
    public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action.Invoke();
    }

    public delegate void OnOpenUIDelegate(bool bSuccess, object param);

    public delegate void OnLoadUIItemDelegate(GameObject resItem, object param1);
}

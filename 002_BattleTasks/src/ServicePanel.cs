/*
 * Runs a four-tab service screen (news, strategy, help and customer service) in which each tab is
 * a toggle whose handler shows its page and hides the rest. Create must run first: it finds every
 * child by hierarchy path, wires the listeners, moves the home page title to its hidden position,
 * hides the help tab when no FAQ ids exist and builds the homepage link icons from config. Show
 * then animates the title back, shows the new-post marker and turns on the first tab. The four
 * toggles and RecordPanelList are static, so every instance and any outside caller share the same
 * objects, and each tab switch empties that list.
 */
using Configs;
using DG.Tweening;
using Protocols;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class ServicePanel : UIControllerBase
{
    Transform m_topLeft;
    /// <summary>
    /// Static so other code can reach the tabs through the getters below; Create overwrites them
    /// each time it runs.
    /// </summary>
    static Toggle m_newsTog;
    static Toggle m_strategyTog;
    static Toggle m_helpTog;
    static Toggle m_serviceTog;
    /// <summary>
    /// Holds the service toggle's BG child, which Show uses as the new-post marker, not a toggle.
    /// </summary>
    Transform m_NewstogsTog;

    Transform m_content;
    Transform m_NewsPage;
    Transform m_newsItemPage;
    Transform m_research;
    Transform m_strategyPage;
    Transform m_strategyItemPage;
    Transform m_informationPanel;
    Transform m_strategyDetailPage;
    Transform m_strategyHeaderPanel;
    Transform m_helpPanel;
    Transform m_helpContent;
    Transform m_helpHeaderPanel;
    Transform m_helpBackToTop;
    Button m_suggestionBtn;
    Button m_chatBtn;
    Button m_subChatBtn;
    /// <summary>
    /// Create adds to this list without creating it, so it must already hold a list when Create
    /// runs.
    /// </summary>
    public List<Button> m_buttonList;
    SetHelpPanel m_setHelpPanel;
    Transform m_customerServicePanel;
    Transform m_customerServiceScrollView;
    Transform m_customerHeaderPanel;
    Transform m_chatContent;
    Transform m_customerFooterPanel;
    Transform m_customerServiceTitle;
    Transform m_homePage;
    Toggle m_homePageTog;
    Button m_aboutUsButton;

    Transform m_homepageContextRoot;

    /// <summary>
    /// Pool of cloned icon buttons; it only grows, and CreateHomepageIconItems hides any surplus
    /// entries.
    /// </summary>
    List<GameObject> m_homepageIconList;

    /// <summary>
    /// Shared by all instances; the tab handlers and BtnSuggestionClick clear it, and BtnChatClick
    /// removes its last entry.
    /// </summary>
    static List<System.Action> s_recordPanelList = new List<System.Action>();

    /// <summary>
    /// World-space y of the home page before Create moves it, so Show can return it to that height.
    /// </summary>
    float m_originalY;

    public static List<System.Action> RecordPanelList
    {
        get { return s_recordPanelList; }
        set { s_recordPanelList = value; }
    }

    public static Toggle NewsTog
    {
        get { return m_newsTog; }
    }

    public static Toggle StrategyTog
    {
        get { return m_strategyTog; }
    }

    public static Toggle HelpTog
    {
        get { return m_helpTog; }
    }

    public static Toggle ServiceTog
    {
        get { return m_serviceTog; }
    }

    public override void Create()
    {
        // The aspect fitter is turned on before base.Create runs.
        var aspectRatio = transform.Find("AspectRatio").GetComponent<AspectRatioFitter>();
        aspectRatio.enabled = true;
        base.Create();

        m_topLeft = transform.Find("BG/TopLeftPanel");
        m_newsTog = m_topLeft.Find("NewsTog").GetComponent<Toggle>();
        m_strategyTog = m_topLeft.Find("StrategyTog").GetComponent<Toggle>();
        m_helpTog = m_topLeft.Find("HelpTog").GetComponent<Toggle>();
        m_serviceTog = m_topLeft.Find("ServiceTog").GetComponent<Toggle>();
        m_NewstogsTog = m_serviceTog.transform.Find("BG");

        m_content = transform.Find("Content");
        m_NewsPage = m_content.Find("NewsPage");
        m_newsItemPage = m_NewsPage.Find("NewsItemPage");
        m_research = m_NewsPage.Find("Research");
        m_strategyPage = m_content.Find("StrategyPage");
        m_strategyItemPage = m_strategyPage.Find("StrategyItemPage");
        m_informationPanel = m_strategyPage.Find("StrategyItemPage/InformationPanel");
        m_strategyDetailPage = m_strategyPage.Find("StrategyDetailPage");
        m_strategyHeaderPanel = m_strategyPage.Find("StrategyHeaderPanel");

        m_helpPanel = m_content.Find("HelpPanel");
        m_helpContent = m_helpPanel.Find("HelpScrollView/Viewport/HelpContent");
        m_helpHeaderPanel = m_helpPanel.Find("HelpHeaderPanel");
        m_helpBackToTop = m_helpPanel.Find("Button_BackToTop");

        m_suggestionBtn = m_helpBackToTop.Find("SuggestionBtn").GetComponent<Button>();
        m_buttonList.Add(m_suggestionBtn);
        m_chatBtn = m_suggestionBtn.transform.Find("ChatBtn").GetComponent<Button>();
        m_buttonList.Add(m_chatBtn);
        // Looked up under the chat button and kept in m_buttonList, but AddListener gives it no
        // click handler.
        m_subChatBtn = m_chatBtn.transform.Find("ChatBtn").GetComponent<Button>();
        m_buttonList.Add(m_subChatBtn);

        m_setHelpPanel = m_helpContent.GetComponent<SetHelpPanel>();

        m_customerServicePanel = m_content.Find("CustomerServicePanel");
        m_customerServiceScrollView = m_customerServicePanel.Find("CustomerServicePanelScrollView");
        m_customerHeaderPanel = m_customerServicePanel.Find("CustomerHeaderPanel");
        m_chatContent = m_customerServicePanel.Find("CustomerServicePanelScrollView/Viewport/ChatContent");
        m_customerFooterPanel = m_customerServicePanel.Find("CustomerFooterPanel");
        m_customerServiceTitle = transform.Find("CustomerServiceTitle");

        m_homepageContextRoot = transform.Find("HomepageContextRoot");
        m_aboutUsButton = m_homepageContextRoot.Find("PlayerTog").GetComponent<Button>();

        m_homePage = transform.Find("HomePage");

        m_homepageIconList = new List<GameObject>();

        AddListener();

        // Read before PanelTitleAnimation moves the home page; reading it afterwards would store
        // the hidden y instead.
        m_originalY = m_homePage.position.y;
        Utility.PanelTitleAnimation(m_homePage, -32f, false);

        // With no FAQ entries the help tab is hidden, so its page cannot be opened from the tabs.
        string[] ids = ConfigManager.GetFAQIds();
        if (ids.Length == 0)
        {
            m_helpTog.gameObject.SetActive(false);
        }

        CreateHomepageIconItems();
    }

    /// <summary>
    /// Fills the homepage root with one icon button per config id. Chinese and Simplified Chinese
    /// system languages get every id; every other language skips ids whose config has Chinese == 1.
    /// With five ids and two of them flagged, an English device ends up with three active icons.
    /// </summary>
    private void CreateHomepageIconItems()
    {
        string[] homepageIds = null;

        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            homepageIds = ConfigManager.GetHomePageIds();
        }
        else
        {
            List<string> homepageIdsList = new List<string>();

            string[] allHomepageIds = ConfigManager.GetHomePageIds();
            for (int i = 0; i < allHomepageIds.Length; i++)
            {
                string id = allHomepageIds[i];
                UnityEngine.Debug.Log("display homepager is: " + id);
                var item = ConfigManager.GetHomePageConfig(id);
                if (item.Chinese == 1) continue;
                homepageIdsList.Add(id);
            }

            homepageIds = homepageIdsList.ToArray();
        }

        //不够就创建
        while (m_homepageIconList.Count < homepageIds.Length)
        {
            GameObject ins = GameObject.Instantiate(m_aboutUsButton.gameObject);
            ins.transform.SetParent(m_homepageContextRoot, false);
            ins.SetActive(false);
            m_homepageIconList.Add(ins);
        }

        for (int i = 0; i < homepageIds.Length; i++)
        {
            var item = ConfigManager.GetHomePageConfig(homepageIds[i]);
            SetHomePageItem(m_homepageIconList[i].transform, item);
        }

        //隐藏多余的
        for (int i = homepageIds.Length; i < m_homepageIconList.Count; i++)
        {
            m_homepageIconList[i].SetActive(false);
        }
    }

    /// <summary>
    /// Activates one pooled icon, sets its sprite from the config's Icon and makes a click open the
    /// config's URL.
    /// </summary>
    private void SetHomePageItem(Transform trans, HomePageConfig homePageConfig){
        trans.gameObject.SetActive(true);

        UnityEngine.UI.Image image = trans.GetComponent<UnityEngine.UI.Image>();
        image.overrideSprite = AtlasManager.LoadSprite(homePageConfig.Icon);

        Button btn = trans.GetComponent<Button>();
        // Pooled buttons are reused, so old handlers are removed first; otherwise one click would
        // open every URL ever assigned.
        btn.onClick.RemoveAllListeners();
        
        // The local function captures this call's homePageConfig, so each button keeps its own
        // URL.
        void ClickItem()
        {
            Application.OpenURL(homePageConfig.URL);
        }

        btn.onClick.AddListener(ClickItem);
    }

    public void SetHomePageHide()
    {
        this.m_homepageContextRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the panel, moves the home page title back to m_originalY and picks the starting tab.
    /// </summary>
    public override void Show()
    {
        base.Show();
        Utility.PanelTitleAnimation(m_homePage, m_originalY, true);

        //检测是否有新的消息
        if (PlayerPrefData.NewPost == GlobalVar.strNewInfo)
        {
            m_NewstogsTog.gameObject.SetActive(true);
        }
        else
        {
            m_NewstogsTog.gameObject.SetActive(false);
        }

        // m_homePageTog is not assigned in this class, so unless something else sets it the news
        // tab is the one turned on.
        if (m_homePageTog != null)
        {
            m_homePageTog.isOn = true;
        }
        else
        {
            m_newsTog.isOn = true;
        }

        // The stored hint is set to News on every Show, whichever tab ends up selected.
        PlayerPrefData.ServiceHint = GlobalVar.ServicePanelTag.News;
    }
    public override void Hide()
    {
        base.Hide();

        // Uses the same -32f offset as Create, so the title is hidden the same way each time.
        Utility.PanelTitleAnimation(m_homePage, -32f, false);
    }

    private void AddListener()
    {
        m_newsTog.onValueChanged.AddListener(OnNewsTog);
        m_strategyTog.onValueChanged.AddListener(OnStrategyTog);
        m_helpTog.onValueChanged.AddListener(OnHelpTog);
        m_serviceTog.onValueChanged.AddListener(OnServiceTog);
        m_suggestionBtn.onClick.AddListener(BtnSuggestionClick);
        m_chatBtn.onClick.AddListener(BtnChatClick);
    }

    /// <summary>
    /// Switches each page root and its main child on or off. The homepage icons follow the news
    /// flag, and m_homePage is hidden only while customer service is shown.
    /// </summary>
    void SetPageState(bool newsState, bool strategyState, bool helpState, bool customerServiceState)
    {
        m_NewsPage.gameObject.SetActive(newsState);
        m_newsItemPage.gameObject.SetActive(newsState);
        m_homepageContextRoot.gameObject.SetActive(newsState);
        m_strategyPage.gameObject.SetActive(strategyState);
        m_strategyItemPage.gameObject.SetActive(strategyState);
        m_helpPanel.gameObject.SetActive(helpState);
        m_helpContent.gameObject.SetActive(helpState);
        m_customerServicePanel.gameObject.SetActive(customerServiceState);
        m_customerServiceScrollView.gameObject.SetActive(customerServiceState);
        m_customerServiceTitle.gameObject.SetActive(customerServiceState);
        m_homePage.gameObject.SetActive(!customerServiceState);
    }
    /// <summary>
    /// Each tab handler follows one pattern: turning off dims the label to size 42 at 30% alpha,
    /// and turning on locks the toggle, enlarges the label to full white at size 60, shows its page
    /// and clears RecordPanelList.
    /// </summary>
    void OnNewsTog(bool isOn)
    {
        var newsToggleText = m_newsTog.transform.Find("Text").GetComponent<Text>();

        if (!isOn)
        {
            Utility.SetFontSizeAnimAndColor(newsToggleText, 42, new Color(1, 1, 1, 0.3f));
        }

        if (isOn)
        {
            // A tab that is on cannot be clicked again; it only becomes interactable once another
            // tab turns it off.
            m_newsTog.interactable = false;
            Utility.SetFontSizeAnimAndColor(newsToggleText, 60, new Color(1, 1, 1, 1));
            m_research.gameObject.SetActive(!isOn);

            // Inside this branch isOn is true, so the call is SetPageState(true, false, false,
            // false).
            SetPageState(isOn, !isOn, !isOn, !isOn);

            RecordPanelList.Clear();
        }
        else
        {
            m_newsTog.interactable = true;
        }
    }
    void OnStrategyTog(bool isOn)
    {
        var strategyToggleText = m_strategyTog.transform.Find("Text").GetComponent<Text>();
        if (!isOn)
        {
            Utility.SetFontSizeAnimAndColor(strategyToggleText, 42, new Color(1, 1, 1, 0.3f));
        }
        if (isOn)
        {
            // Detail, header and information views are hidden so the strategy tab always reopens
            // on its item list.
            m_informationPanel.gameObject.SetActive(!isOn);
            m_strategyDetailPage.gameObject.SetActive(!isOn);
            m_strategyHeaderPanel.gameObject.SetActive(!isOn);
            m_strategyTog.interactable = false;
            Utility.SetFontSizeAnimAndColor(strategyToggleText, 60, new Color(1, 1, 1, 1));
            // Resolves to SetPageState(false, true, false, false).
            SetPageState(!isOn, isOn, !isOn, !isOn);

            RecordPanelList.Clear();
        }
        else
        {
            m_strategyTog.interactable = true;
        }
    }

    void OnHelpTog(bool isOn)
    {
        var helpToggleText = m_helpTog.transform.Find("Text").GetComponent<Text>();
        if (!isOn)
        {
            Utility.SetFontSizeAnimAndColor(helpToggleText, 42, new Color(1, 1, 1, 0.3f));
        }
        if (isOn)
        {
            // The help header is hidden and the help content is sent back to its first page each
            // time the tab opens.
            m_helpHeaderPanel.gameObject.SetActive(!isOn);
            m_helpTog.interactable = false;
            Utility.SetFontSizeAnimAndColor(helpToggleText, 60, new Color(1, 1, 1, 1));
            SetPageState(!isOn, !isOn, isOn, !isOn);
            m_setHelpPanel.SetHelpPageOpenFirstPage();

            RecordPanelList.Clear();
        }
        else
        {
            m_helpTog.interactable = true;
        }
    }

    void OnServiceTog(bool isOn)
    {
        var serviceToggleText = m_serviceTog.transform.Find("Text").GetComponent<Text>();
        if (!isOn)
        {
            Utility.SetFontSizeAnimAndColor(serviceToggleText, 42, new Color(1, 1, 1, 0.3f));
        }
        if (isOn)
        {
            // Header, chat content and footer are switched off on entry; showing them again is
            // left to other code.
            m_customerHeaderPanel.gameObject.SetActive(!isOn);
            m_chatContent.gameObject.SetActive(!isOn);
            m_customerFooterPanel.gameObject.SetActive(!isOn);
            m_serviceTog.interactable = false;
            Utility.SetFontSizeAnimAndColor(serviceToggleText, 60, new Color(1, 1, 1, 1));
            // Resolves to SetPageState(false, false, false, true), which also hides m_homePage.
            SetPageState(!isOn, !isOn, !isOn, isOn);
            RecordPanelList.Clear();
        }
        else
        {
            m_serviceTog.interactable = true;
        }
    }
    /// <summary>
    /// Shows the help content at its first page, hides the help header and empties RecordPanelList
    /// before playing the Inside sound.
    /// </summary>
    void BtnSuggestionClick()
    {
        m_helpContent.gameObject.SetActive(true);
        m_setHelpPanel.SetHelpPageOpenFirstPage();
        m_helpHeaderPanel.gameObject.SetActive(false);
        RecordPanelList.Clear();
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }
    /// <summary>
    /// Opens the help content's second page for SetHelpPanel's current id, then removes only the
    /// newest RecordPanelList entry; the count check stops RemoveAt from throwing on an empty list.
    /// </summary>
    void BtnChatClick()
    {
        m_helpContent.gameObject.SetActive(true);
        m_setHelpPanel.SetHelpPageOpenSecondPage(m_setHelpPanel.m_currentId);
        m_helpHeaderPanel.gameObject.SetActive(false);

        if (RecordPanelList.Count > 0)
        {
            RecordPanelList.RemoveAt(RecordPanelList.Count - 1);
        }
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }
}

/*
 * Drives the game's login screen. When the panel is created it locates its widgets, loads the
 * account-type icons and then either logs in again with the account saved on the device or shows
 * the list of sign-in choices. Every path, whether guest, email and password, Google Play, Game
 * Center or Facebook, ends in the private Login helper, which hands the request to the shared
 * ServerConnectManager singleton. Login outcomes come back through four ServerConnectManager
 * events. Show subscribes to them and Hide removes the subscriptions, and the handlers decide
 * whether to show an error, reveal the quick "last login" block or clear a stored guest account. A
 * consent toggle, stored in PlayerPrefData, must be on before any first-time sign-in button will
 * act.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngineExt;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using GooglePlayGames;
using Facebook.Unity;
using Protocols;
using Configs;
using LoginClient = ServerConnectManager;
using LoginMode = ServerConnectManager.GameQuickLogin;
using StringDecoder = Mm4oTFMvDxfofOptOhn.h7pwFhMZfPVKcRZ4n6w;

/// <summary>
/// UI controller for the login screen. It assumes the prefab holds three sibling groups: the
/// sign-in choices, the last-login shortcut and the email form. It shows or hides those groups as
/// login attempts succeed or fail.
/// </summary>
public class LoginPanel : UIControllerBase
{
    private string temp;

    private Image m_bgIcon;

    /// <summary>
    /// Group holding the primary, secondary and guest buttons plus the consent text. Several
    /// handlers treat "this group is active" as meaning the user has already chosen to pick an
    /// account type.
    /// </summary>
    private Transform m_loginTypeContent;
    private Button m_secondaryLoginBtn;
    private Image m_secondaryIconImg;
    private Text m_secondaryLoginTxt;

    private Button m_primaryLoginBtn;
    private Image m_primaryIconImg;
    private Text m_primaryLoginTxt;

    private Button m_guestLoginBtn;
    private Image m_guestIconImg;
    private Text m_guestLoginTxt;

    private Toggle m_agreeToggle;
    private Text m_agreeTxt;
    private Text m_termsTxt;
    private Text m_andTxt;
    private Text m_privacyTxt;

    /// <summary>
    /// Shortcut block that shows the stored account and a one-tap re-login button. It is only made
    /// visible after a failure, a socket or ping event, or when the device is offline.
    /// </summary>
    private Transform m_lastLoginContent;
    private Button m_switchAccountBtn;
    private Image m_lastLoginIconImg;
    private Text m_lastLoginNameTxt;
    private Button m_lastLoginBtn;

    /// <summary>
    /// Email and password form. Error handlers check whether it is active to choose between inline
    /// error text and a popup.
    /// </summary>
    private Transform m_loginByEmailContent;
    private Button m_forgetBtn;
    private Button m_backBtn;
    private Button m_submitBtn;
    private InputField m_accountEMailInput;
    private InputField m_passwordInput;
    private Text m_errorText;

    /// <summary>
    /// Icons for each account type, loaded once in Create and reused by InitLastLoginContent and
    /// InitLoginButtons.
    /// </summary>
    private Sprite m_officialIconSprite;
    private Sprite m_googlePlayIconSprite;
    private Sprite m_gameCenterIconSprite;
    private Sprite m_facebookIconSprite;
    private Sprite m_guestIconSprite;

    /// <summary>
    /// True only when GameMain.Channel equals one fixed channel string. It switches the two main
    /// buttons from Facebook and Google Play to account login and registration.
    /// </summary>
    private bool m_useOfficialLogin;
    private ConstConfig m_constConfig;
    /// <summary>
    /// Mirror of the consent toggle. It is written only by OnAgreeToggleValueChanged, so it stays
    /// false unless that toggle event has fired at least once.
    /// </summary>
    private bool m_IsChecked;
    private Button m_settingBtn;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public LoginPanel()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Create()
    {
        // The base setup runs first, so that the transform lookups below work on an initialised
        // controller.
        base.Create();

        // Reuses the shared start-up panel as the backdrop. The panel is switched on, several of
        // its children are hidden, and its image gets a new sprite.
        Transform startUpPanel = UIManager.Instance.m_StartUpPanel;
        startUpPanel.gameObject.SetActive(true);
        startUpPanel.Find(StringDecoder.Jtim2KgS1JV(73104)).gameObject.SetActive(false);
        startUpPanel.Find(StringDecoder.Jtim2KgS1JV(73124)).gameObject.SetActive(false);
        startUpPanel.Find(StringDecoder.Jtim2KgS1JV(72406)).gameObject.SetActive(false);
        Image startUpImg = startUpPanel.Find(StringDecoder.Jtim2KgS1JV(73142)).GetComponent<Image>();
        // The sprite path is itself a localised string, so each language can point to a different
        // Resources asset.
        startUpImg.overrideSprite = Resources.Load<Sprite>(StringManager.GetString(StringDecoder.Jtim2KgS1JV(73154)));
        startUpImg.type = Image.Type.Simple;
        // Simple type plus SetNativeSize sizes the image to the sprite's own pixel dimensions
        // instead of stretching it to the old rect.
        startUpImg.SetNativeSize();
        startUpPanel.Find(StringDecoder.Jtim2KgS1JV(73176)).gameObject.SetActive(false);

        // The const config must be loaded before the icon loading below, which formats its
        // AccountTypeLogo pattern.
        m_constConfig = ConfigManager.GetConstConfig();

        // Every widget is found by a child-path key. If the prefab hierarchy is renamed, Find
        // returns null and the GetComponent call that follows throws.
        m_loginTypeContent = transform.Find(StringDecoder.Jtim2KgS1JV(73204));
        m_secondaryLoginBtn = m_loginTypeContent.Find(StringDecoder.Jtim2KgS1JV(73248)).GetComponent<Button>();
        m_secondaryLoginTxt = m_secondaryLoginBtn.transform.Find(StringDecoder.Jtim2KgS1JV(61494)).GetComponent<Text>();
        m_secondaryIconImg = m_secondaryLoginBtn.transform.Find(StringDecoder.Jtim2KgS1JV(73302)).GetComponent<Image>();
        m_primaryLoginBtn = m_loginTypeContent.Find(StringDecoder.Jtim2KgS1JV(73328)).GetComponent<Button>();
        m_primaryLoginTxt = m_primaryLoginBtn.transform.Find(StringDecoder.Jtim2KgS1JV(61494)).GetComponent<Text>();
        m_primaryIconImg = m_primaryLoginBtn.transform.Find(StringDecoder.Jtim2KgS1JV(73302)).GetComponent<Image>();
        m_guestLoginBtn = m_loginTypeContent.Find(StringDecoder.Jtim2KgS1JV(73354)).GetComponent<Button>();
        m_guestLoginTxt = m_guestLoginBtn.transform.Find(StringDecoder.Jtim2KgS1JV(61494)).GetComponent<Text>();
        m_guestIconImg = m_guestLoginBtn.transform.Find(StringDecoder.Jtim2KgS1JV(73302)).GetComponent<Image>();
        m_termsTxt = m_loginTypeContent.Find(StringDecoder.Jtim2KgS1JV(73378)).GetComponent<Text>();
        m_agreeTxt = m_termsTxt.transform.Find(StringDecoder.Jtim2KgS1JV(73416)).GetComponent<Text>();
        m_agreeToggle = m_agreeTxt.transform.Find(StringDecoder.Jtim2KgS1JV(73454)).GetComponent<Toggle>();
        m_andTxt = m_termsTxt.transform.Find(StringDecoder.Jtim2KgS1JV(73482)).GetComponent<Text>();
        m_privacyTxt = m_andTxt.transform.Find(StringDecoder.Jtim2KgS1JV(73520)).GetComponent<Text>();

        m_lastLoginContent = transform.Find(StringDecoder.Jtim2KgS1JV(73558));
        m_switchAccountBtn = m_lastLoginContent.Find(StringDecoder.Jtim2KgS1JV(73590)).GetComponent<Button>();
        m_lastLoginIconImg = m_switchAccountBtn.transform.Find(StringDecoder.Jtim2KgS1JV(73302)).GetComponent<Image>();
        m_lastLoginNameTxt = m_lastLoginContent.Find(StringDecoder.Jtim2KgS1JV(73614)).GetComponent<Text>();
        m_lastLoginBtn = m_lastLoginContent.Find(StringDecoder.Jtim2KgS1JV(73648)).GetComponent<Button>();

        m_loginByEmailContent = transform.Find(StringDecoder.Jtim2KgS1JV(73668));
        m_forgetBtn = m_loginByEmailContent.Find(StringDecoder.Jtim2KgS1JV(73702)).GetComponent<Button>();
        m_backBtn = m_loginByEmailContent.Find(StringDecoder.Jtim2KgS1JV(73746)).GetComponent<Button>();
        m_submitBtn = m_loginByEmailContent.Find(StringDecoder.Jtim2KgS1JV(73774)).GetComponent<Button>();
        m_accountEMailInput = m_loginByEmailContent.Find(StringDecoder.Jtim2KgS1JV(73804)).GetComponent<InputField>();
        m_passwordInput = m_loginByEmailContent.Find(StringDecoder.Jtim2KgS1JV(73850)).GetComponent<InputField>();
        m_errorText = m_loginByEmailContent.Find(StringDecoder.Jtim2KgS1JV(73898)).GetComponent<Text>();

        // Each icon name is AccountTypeLogo with the enum name filled in. For example, a pattern
        // "Logo_{0}" with AccountType.Guest gives "Logo_Guest".
        m_officialIconSprite = AtlasManager.LoadSprite(string.Format(m_constConfig.AccountTypeLogo, AccountType.SelreZo.ToString()));
        m_guestIconSprite = AtlasManager.LoadSprite(string.Format(m_constConfig.AccountTypeLogo, AccountType.Guest.ToString()));
        m_facebookIconSprite = AtlasManager.LoadSprite(string.Format(m_constConfig.AccountTypeLogo, AccountType.Facebook.ToString()));
        m_gameCenterIconSprite = AtlasManager.LoadSprite(string.Format(m_constConfig.AccountTypeLogo, AccountType.GameCenter.ToString()));
        m_googlePlayIconSprite = AtlasManager.LoadSprite(string.Format(m_constConfig.AccountTypeLogo, AccountType.GooglePlay.ToString()));

        m_settingBtn = transform.Find(StringDecoder.Jtim2KgS1JV(73926)).GetComponent<Button>();

        // The channel is compared once, at creation. Changing the channel later does not re-run
        // InitLoginButtons.
        if (GameMain.Channel == StringDecoder.Jtim2KgS1JV(63190))
        {
            m_useOfficialLogin = true;
        }

        // Listeners must be attached before InitAgreementToggle. Toggle.isOn raises onValueChanged
        // only when the value actually changes, and that event is the only place m_IsChecked and
        // the stored consent are set.
        AddUIListeners();
        GlobalData.windowType = WindowType.MainPanel;
        GlobalData.isLostConnectinBattle = false;
        InitLastLoginContent();
        // StartCoroutine runs AutoLogin straight away up to its first yield. When no loading panel
        // is active, the stored-account login is sent before InitLoginButtons and the agreement
        // setup below have run.
        StartCoroutine(AutoLogin());
        InitLoginButtons();
        InitAgreementText();
        InitAgreementToggle();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator InitLoginBackground()
    {
        // Loads the planet asset for one campaign's map, then caches the finished AssetRequest in
        // MySceneManager.m_dicPlanets under the map name. The ContainsKey check means a map
        // already cached is not loaded again.
        string mapName = ConfigManager.GetCampaignConfig(StringDecoder.Jtim2KgS1JV(66206)).Map;
        if (!SingletonTemplate<MySceneManager>.Instance.m_dicPlanets.ContainsKey(mapName))
        {
            MapConfig mapConfig = ConfigManager.GetMapConfig(mapName);

            AssetRequest task = AssetManager.LoadAsync(mapConfig.PlanetPath);
            yield return task;
            // The Add happens only after the asynchronous load has completed. A key already
            // present here would make Dictionary.Add throw.
            SingletonTemplate<MySceneManager>.Instance.m_dicPlanets.Add(mapName, task);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void AddUIListeners()
    {
        // Wires every fixed widget to its handler. The primary, secondary and last-login buttons
        // are wired elsewhere, because their handlers depend on the channel and on the stored
        // account.
        m_guestLoginBtn.onClick.AddListener(OnGuestLoginButtonClick);
        m_backBtn.onClick.AddListener(OnBackButtonClick);
        m_forgetBtn.onClick.AddListener(OnForgetButtonClick);
        m_accountEMailInput.onEndEdit.AddListener(OnEmailEndEdit);
        m_accountEMailInput.onValueChanged.AddListener(OnEmailValueChanged);
        m_passwordInput.onEndEdit.AddListener(OnPasswordEndEdit);
        m_passwordInput.onValueChanged.AddListener(OnPasswordValueChanged);
        m_submitBtn.onClick.AddListener(OnSubmitButtonClick);
        m_switchAccountBtn.onClick.AddListener(OnSwitchAccountButtonClick);
        m_agreeToggle.onValueChanged.AddListener(OnAgreeToggleValueChanged);
        m_termsTxt.GetComponent<Button>().onClick.AddListener(OnTermsOfServiceClick);
        m_privacyTxt.GetComponent<Button>().onClick.AddListener(OnPrivacyPolicyClick);
        m_settingBtn.onClick.AddListener(OnSettingButtonClick);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitAgreementText()
    {
        // Reads the localised agreement sentence. When it is missing or empty, the four text
        // fields keep whatever the prefab holds.
        string agreement = StringManager.GetString(StringDecoder.Jtim2KgS1JV(73942));
        if (string.IsNullOrEmpty(agreement))
        {
            return;
        }
        string[] parts = agreement.Split(new char[] { '|' });
        m_agreeTxt.text = parts[0];
        m_termsTxt.text = StringDecoder.Jtim2KgS1JV(73994) + parts[1];
        m_andTxt.text = StringDecoder.Jtim2KgS1JV(73994) + parts[2];
        m_privacyTxt.text = StringDecoder.Jtim2KgS1JV(73994) + parts[3];
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitAgreementToggle()
    {
        // Restores the toggle from the stored consent value. Because the listener is already
        // attached, a change here also sets m_IsChecked and writes the same value back.
        if (PlayerPrefData.ConsentAgreement == StringDecoder.Jtim2KgS1JV(67484))
        {
            m_agreeToggle.isOn = true;
        }
        else
        {
            m_agreeToggle.isOn = false;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitLastLoginContent()
    {
        // Cleared first so that only the handler for the current account type stays on the button,
        // even if this method runs more than once.
        m_lastLoginBtn.onClick.RemoveAllListeners();
        // Without a stored user name there is nothing to re-login with, so the sign-in choices are
        // shown instead.
        if (string.IsNullOrEmpty(PlayerPrefData.AccountUserName))
        {
            m_loginTypeContent.gameObject.SetActive(true);
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.SelreZo)
        {
            m_lastLoginIconImg.overrideSprite = m_officialIconSprite;
            string account = PlayerPrefData.SelreZoAccount;
            // The official account is shown partly. It shows up to three leading characters, then
            // a fixed separator, then the eleventh character if there is one. For example,
            // "abcdefghijkl" shows "abc", the separator and "k", and "ab" shows just "ab" and the
            // separator.
            string prefix = account.Substring(0, Mathf.Min(3, account.Length));
            m_lastLoginNameTxt.text = prefix + StringDecoder.Jtim2KgS1JV(74000) + (account.Length > 10 ? account[10].ToString() : string.Empty);
            m_lastLoginBtn.onClick.AddListener(OnSelreZoButtonClick);
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.Guest)
        {
            m_lastLoginIconImg.overrideSprite = m_guestIconSprite;
            m_lastLoginNameTxt.text = PlayerPrefData.GuestPlayerID;
            m_lastLoginBtn.onClick.AddListener(OnLastGuestLoginClick);
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.GooglePlay)
        {
            m_lastLoginIconImg.overrideSprite = m_googlePlayIconSprite;
            m_lastLoginNameTxt.text = PlayerPrefData.AccountUserName;
            m_lastLoginBtn.onClick.AddListener(OnLastGooglePlayLoginClick);
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.GameCenter)
        {
            m_lastLoginIconImg.overrideSprite = m_gameCenterIconSprite;
            m_lastLoginNameTxt.text = PlayerPrefData.AccountUserName;
            m_lastLoginBtn.onClick.AddListener(OnLastGameCenterLoginClick);
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.Facebook)
        {
            m_lastLoginIconImg.overrideSprite = m_facebookIconSprite;
            m_lastLoginNameTxt.text = PlayerPrefData.AccountUserName;
            m_lastLoginBtn.onClick.AddListener(OnLastFacebookLoginClick);
        }
        else
        {
            m_loginTypeContent.gameObject.SetActive(true);
        }

        // When there is no network, no login event will arrive to reveal the shortcut, so it is
        // shown here directly.
        if (!string.IsNullOrEmpty(PlayerPrefData.AccountUserName) && Application.internetReachability == NetworkReachability.NotReachable)
        {
            m_lastLoginContent.gameObject.SetActive(true);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator AutoLogin()
    {
        // Waits frame by frame until the loading panel is gone or inactive, so that the automatic
        // login does not start underneath it.
        while (UIManager.Instance.m_loadingPanel != null && UIManager.Instance.m_loadingPanel.activeSelf)
        {
            yield return null;
        }

        // With no stored account, the sign-in choices are shown and nothing is sent.
        if (string.IsNullOrEmpty(PlayerPrefData.AccountUserName))
        {
            m_loginTypeContent.gameObject.SetActive(true);
            yield break;
        }

        // Replays the last successful login type using the values saved in PlayerPrefData. The
        // consent toggle is not checked on this path.
        if (PlayerPrefData.AccountType == (int)AccountType.SelreZo)
        {
            Login(PlayerPrefData.SelreZoAccount, PlayerPrefData.SelreZoPassword, AccountType.SelreZo, (LoginMode)2, default(TemplateEnum));
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.Guest)
        {
            Login(PlayerPrefData.GuestAccount, string.Empty, AccountType.Guest, (LoginMode)2, default(TemplateEnum));
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.GooglePlay)
        {
            // The manual lock panel blocks input while the platform sign-in runs. Every branch
            // below closes it before calling Login or showing an error.
            UIManager.ShowUI(UIInfo.UILockPanelManual, true);
            PlayGamesPlatform.Activate();
            // An already authenticated social user is logged in at once, without the Authenticate
            // round trip.
            if (Social.localUser.authenticated)
            {
                UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                Login(Social.localUser.id, string.Empty, AccountType.GooglePlay, (LoginMode)2, default(TemplateEnum));
            }
            else
            {
                // The callback can arrive on a later frame. On failure it shows a hint built from
                // a format string and the Google Play service name, and no Login call is made.
                Social.localUser.Authenticate(delegate (bool success)
                {
                    if (success)
                    {
                        UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                        Debug.Log(StringDecoder.Jtim2KgS1JV(74810) + Social.localUser.id);
                        Login(Social.localUser.id, string.Empty, AccountType.GooglePlay, (LoginMode)2, default(TemplateEnum));
                    }
                    else
                    {
                        UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                        UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(StringDecoder.Jtim2KgS1JV(74386)), StringManager.GetString(StringDecoder.Jtim2KgS1JV(74636))), null, null, false);
                        Debug.Log(StringDecoder.Jtim2KgS1JV(23958));
                    }
                });
            }
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.GameCenter)
        {
            // Game Center follows the same steps as Google Play but does not call
            // PlayGamesPlatform.Activate first.
            UIManager.ShowUI(UIInfo.UILockPanelManual, true);
            if (Social.localUser.authenticated)
            {
                UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                Login(Social.localUser.id, string.Empty, AccountType.GameCenter, (LoginMode)2, default(TemplateEnum));
            }
            else
            {
                Social.localUser.Authenticate(delegate (bool success)
                {
                    if (success)
                    {
                        UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                        Debug.Log(StringDecoder.Jtim2KgS1JV(74810) + Social.localUser.id);
                        Login(Social.localUser.id, string.Empty, AccountType.GameCenter, (LoginMode)2, default(TemplateEnum));
                    }
                    else
                    {
                        UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                        UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(StringDecoder.Jtim2KgS1JV(74386)), StringManager.GetString(StringDecoder.Jtim2KgS1JV(74830))), null, null, false);
                        Debug.Log(StringDecoder.Jtim2KgS1JV(23958));
                    }
                });
            }
        }
        else if (PlayerPrefData.AccountType == (int)AccountType.Facebook)
        {
            // Facebook manages its own lock panel and asynchronous steps inside LoginWithFacebook.
            LoginWithFacebook();
        }
        else
        {
            m_loginTypeContent.gameObject.SetActive(true);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Login(string account, string password, AccountType accountType, LoginMode mode, TemplateEnum template, string extra1 = "", string extra2 = "", string extra3 = "")
    {
        // Sole entry point to the server. Every caller in this class passes the same mode value
        // and a default template, and the server address always comes from PlayerPrefData.Ip.
        SingletonTemplate<LoginClient>.Instance.Login(PlayerPrefData.Ip, account, password, accountType, mode, template, extra1, extra2, extra3);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnPeerEventType(SharpServer.PeerEventType eventType)
    {
        // Socket event value 1 with a stored account reveals the shortcut block. Other event
        // values leave the panel unchanged.
        if (eventType == (SharpServer.PeerEventType)1 && !string.IsNullOrEmpty(PlayerPrefData.AccountUserName))
        {
            m_lastLoginContent.gameObject.SetActive(true);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnAckPreLogin(AckPreLogin value)
    {
        // After any failed pre-login, the shortcut returns only if the user has not already opened
        // the sign-in choices, for example through the switch-account button.
        if (value.error_code != LoginError.Success && !string.IsNullOrEmpty(PlayerPrefData.AccountUserName) && !m_loginTypeContent.gameObject.activeSelf)
        {
            m_lastLoginContent.gameObject.SetActive(true);
        }

        // A rejected guest account is forgotten. The next guest button press then takes the branch
        // that sends an empty account.
        if (value.accountType == AccountType.Guest && value.error_code == LoginError.AccountOrPasswordFail)
        {
            PlayerPrefData.GuestAccount = string.Empty;
        }

        // A wrong account or password goes to the inline error line when the email form is open,
        // and to a popup otherwise.
        if (value.error_code == LoginError.AccountOrPasswordFail)
        {
            if (m_loginByEmailContent.gameObject.activeSelf)
            {
                m_errorText.text = StringManager.GetString(StringDecoder.Jtim2KgS1JV(74018));
            }
            else
            {
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringDecoder.Jtim2KgS1JV(74018)), null, null, false);
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnLoginResult(LoginError value)
    {
        // This is the same shortcut rule as OnAckPreLogin, applied to the final login result.
        if (value != LoginError.Success && !string.IsNullOrEmpty(PlayerPrefData.AccountUserName) && !m_loginTypeContent.gameObject.activeSelf)
        {
            m_lastLoginContent.gameObject.SetActive(true);
        }

        // Only these two error codes produce a message. Other failure codes change nothing on the
        // panel beyond the shortcut rule above.
        if (value == LoginError.AccountOrPasswordFail)
        {
            if (m_loginByEmailContent.gameObject.activeSelf)
            {
                m_errorText.text = StringManager.GetString(StringDecoder.Jtim2KgS1JV(74018));
            }
            else
            {
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringDecoder.Jtim2KgS1JV(74018)), null, null, false);
            }
        }
        else if (value == LoginError.AccountNotExist)
        {
            if (m_loginByEmailContent.gameObject.activeSelf)
            {
                m_errorText.text = StringManager.GetString(StringDecoder.Jtim2KgS1JV(74064));
            }
            else
            {
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringDecoder.Jtim2KgS1JV(74064)), null, null, false);
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateLoginPanel()
    {
        // Runs on every ping-state event. With a stored account, it keeps the shortcut visible
        // unless the sign-in choices are open.
        if (!string.IsNullOrEmpty(PlayerPrefData.AccountUserName) && !m_loginTypeContent.gameObject.activeSelf)
        {
            m_lastLoginContent.gameObject.SetActive(true);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Show()
    {
        base.Show();
        // Subscriptions are added on every Show and removed in Hide. The two calls must stay
        // paired, because a second Show without a Hide would add the handlers again and each event
        // would run them twice.
        GlobalData.windowType = WindowType.MainPanel;
        SingletonTemplate<LoginClient>.Instance.OnPreLoginEvent.AddListener(OnAckPreLogin);
        SingletonTemplate<LoginClient>.Instance.OnLoginEvent.AddListener(OnLoginResult);
        SingletonTemplate<LoginClient>.Instance.OnSocketStateEvent.AddListener(OnPeerEventType);
        SingletonTemplate<LoginClient>.Instance.OnPingStateEvent.AddListener(UpdateLoginPanel);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Hide()
    {
        base.Hide();
        // The email form is closed whenever the panel hides, so the next Show starts without it.
        // The typed text is not cleared here.
        m_loginByEmailContent.gameObject.SetActive(false);
        SingletonTemplate<LoginClient>.Instance.OnPreLoginEvent.RemoveListener(OnAckPreLogin);
        SingletonTemplate<LoginClient>.Instance.OnLoginEvent.RemoveListener(OnLoginResult);
        SingletonTemplate<LoginClient>.Instance.OnSocketStateEvent.RemoveListener(OnPeerEventType);
        SingletonTemplate<LoginClient>.Instance.OnPingStateEvent.RemoveListener(UpdateLoginPanel);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void UpdateChild()
    { base.UpdateChild(); }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void LoginWithFacebook()
    {
        // When the SDK is already initialised, it goes straight to the permission login. Otherwise
        // it initialises first, and OnFacebookInit continues the same steps. The lock panel is
        // shown in both cases.
        if (FB.IsInitialized)
        {
            UIManager.ShowUI(UIInfo.UILockPanelManual, true);
            FB.ActivateApp();
            List<string> permissions = new List<string>();
            permissions.Add(StringDecoder.Jtim2KgS1JV(74110));
            permissions.Add(StringDecoder.Jtim2KgS1JV(74142));
            FB.LogInWithReadPermissions(permissions, OnFacebookLoginResult);
        }
        else
        {
            UIManager.ShowUI(UIInfo.UILockPanelManual, true);
            // OnFacebookInit is the only continuation, so a failed initialisation closes the lock
            // there.
            FB.Init(OnFacebookInit, null, null);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnFacebookInit()
    {
        // Repeats the same two read permissions and result callback as the initialised branch of
        // LoginWithFacebook.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            List<string> permissions = new List<string>();
            permissions.Add(StringDecoder.Jtim2KgS1JV(74110));
            permissions.Add(StringDecoder.Jtim2KgS1JV(74142));
            FB.LogInWithReadPermissions(permissions, OnFacebookLoginResult);
        }
        else
        {
            // The initialisation failed. The lock is released and only a log line is written, with
            // no popup shown to the user.
            UIManager.CloseUI(UIInfo.UILockPanelManual, null);
            Debug.Log(StringDecoder.Jtim2KgS1JV(74156));
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnFacebookLoginResult(ILoginResult result)
    {
        // Success is judged by FB.IsLoggedIn rather than by the result object. The result is used
        // only for the error text on failure.
        if (FB.IsLoggedIn)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            Debug.Log(token.UserId + StringDecoder.Jtim2KgS1JV(74234));
            // The lock stays up while the profile coroutine runs. That coroutine closes it on
            // every exit path.
            StartCoroutine(LoadFacebookProfile());
        }
        else
        {
            UIManager.CloseUI(UIInfo.UILockPanelManual, null);
            Debug.Log(StringDecoder.Jtim2KgS1JV(74272) + result.Error);
            UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(StringDecoder.Jtim2KgS1JV(74386)), StringManager.GetString(StringDecoder.Jtim2KgS1JV(74442))), null, null, false);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator LoadFacebookProfile()
    {
        // Offline, the avatar and name fetch is skipped and the login goes ahead with only the
        // token's user id.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIManager.CloseUI(UIInfo.UILockPanelManual, null);
            Login(AccessToken.CurrentAccessToken.UserId, string.Empty, AccountType.Facebook, (LoginMode)2, default(TemplateEnum));
            yield break;
        }

        // The avatar URL is built from fixed pieces, the token's user id and the access token
        // string.
        string avatarUrl = StringDecoder.Jtim2KgS1JV(121284) + AccessToken.CurrentAccessToken.UserId + StringDecoder.Jtim2KgS1JV(121342);
        avatarUrl = avatarUrl + StringDecoder.Jtim2KgS1JV(121362) + AccessToken.CurrentAccessToken.TokenString;
        UnityWebRequest avatarRequest = UnityWebRequestTexture.GetTexture(avatarUrl);
        // Each request is given a 10-second timeout. A timeout counts as a network error in the
        // check below.
        avatarRequest.timeout = 10;
        yield return avatarRequest.SendWebRequest();

        // An HTTP error, a network error or an empty body all stop the flow with a hint popup, and
        // no server login follows.
        if (avatarRequest.isHttpError || avatarRequest.isNetworkError || avatarRequest.downloadHandler.data == null || avatarRequest.downloadHandler.data.Length == 0)
        {
            UIManager.CloseUI(UIInfo.UILockPanelManual, null);
            UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(StringDecoder.Jtim2KgS1JV(74386)), StringManager.GetString(StringDecoder.Jtim2KgS1JV(74442))), null, null, false);
            yield break;
        }

        // The avatar is stored only when decoding produced a texture. Otherwise any earlier
        // GlobalData.FacebookAvatar is kept.
        Texture2D avatar = DownloadHandlerTexture.GetContent(avatarRequest);
        if (avatar != null)
        {
            GlobalData.FacebookAvatar = avatar;
        }

        // The second request uses the same user id and token, with different fixed path and query
        // pieces, to fetch the profile as text.
        string profileUrl = StringDecoder.Jtim2KgS1JV(121284) + AccessToken.CurrentAccessToken.UserId + StringDecoder.Jtim2KgS1JV(121394);
        profileUrl = profileUrl + StringDecoder.Jtim2KgS1JV(121458) + AccessToken.CurrentAccessToken.TokenString;
        UnityWebRequest profileRequest = UnityWebRequest.Get(profileUrl);
        profileRequest.timeout = 10;
        yield return profileRequest.SendWebRequest();

        if (profileRequest.isHttpError || profileRequest.isNetworkError || profileRequest.downloadHandler.data == null || profileRequest.downloadHandler.data.Length == 0)
        {
            UIManager.CloseUI(UIInfo.UILockPanelManual, null);
            UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(StringDecoder.Jtim2KgS1JV(74386)), StringManager.GetString(StringDecoder.Jtim2KgS1JV(74442))), null, null, false);
            yield break;
        }

        // An empty body falls back to a fixed user name. Otherwise the JSON is parsed with
        // MiniJSON.
        if (string.IsNullOrEmpty(profileRequest.downloadHandler.text))
        {
            GlobalData.FacebookUsername = StringDecoder.Jtim2KgS1JV(121502);
        }
        else
        {
            string text = profileRequest.downloadHandler.text;
            // The body must be a JSON object. Indexing a missing key on the dictionary throws, and
            // a non-string value gives a null name.
            Dictionary<string, object> profile = Facebook.MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;
            string userName = profile[StringDecoder.Jtim2KgS1JV(121490)] as string;
            GlobalData.FacebookUsername = userName;
        }

        // The lock is closed before Login, so the login events that follow can show their own
        // popups.
        UIManager.CloseUI(UIInfo.UILockPanelManual, null);
        Login(AccessToken.CurrentAccessToken.UserId, string.Empty, AccountType.Facebook, (LoginMode)2, default(TemplateEnum));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitLoginButtons()
    {
        // The guest button looks the same on every channel. Only the primary and secondary buttons
        // depend on m_useOfficialLogin.
        m_guestLoginTxt.text = StringManager.GetString(StringDecoder.Jtim2KgS1JV(74484));
        m_guestIconImg.overrideSprite = m_guestIconSprite;
        // On the official channel, the primary button opens the email form and the secondary opens
        // registration. Both use the official icon and hide the same named child.
        if (m_useOfficialLogin)
        {
            m_primaryLoginTxt.text = StringManager.GetString(StringDecoder.Jtim2KgS1JV(74524));
            m_primaryIconImg.overrideSprite = m_officialIconSprite;
            m_primaryLoginBtn.transform.Find(StringDecoder.Jtim2KgS1JV(74572)).gameObject.SetActive(false);
            // Listeners are cleared before each AddListener, so a button runs exactly one handler
            // even if this setup runs again.
            m_primaryLoginBtn.onClick.RemoveAllListeners();
            m_primaryLoginBtn.onClick.AddListener(OnAccountLoginButtonClick);
            m_secondaryLoginTxt.text = StringManager.GetString(StringDecoder.Jtim2KgS1JV(74594));
            m_secondaryIconImg.overrideSprite = m_officialIconSprite;
            m_secondaryLoginBtn.transform.Find(StringDecoder.Jtim2KgS1JV(74572)).gameObject.SetActive(false);
            m_secondaryLoginBtn.onClick.RemoveAllListeners();
            m_secondaryLoginBtn.onClick.AddListener(OnRegisterButtonClick);
        }
        else
        {
            // On other channels the primary button is Facebook, and InitGooglePlayButton sets up
            // the secondary one.
            m_primaryLoginTxt.text = StringManager.GetString(StringDecoder.Jtim2KgS1JV(74442));
            m_primaryIconImg.overrideSprite = m_facebookIconSprite;
            m_primaryLoginBtn.onClick.RemoveAllListeners();
            m_primaryLoginBtn.onClick.AddListener(OnFacebookLoginButtonClick);
            InitGooglePlayButton();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitGooglePlayButton()
    {
        // Activating the Play Games platform here is what lets OnGoogleLoginButtonClick use
        // Social.localUser without activating again.
        PlayGamesPlatform.Activate();
        m_secondaryLoginTxt.text = StringManager.GetString(StringDecoder.Jtim2KgS1JV(74636));
        m_secondaryIconImg.overrideSprite = m_googlePlayIconSprite;
        m_secondaryLoginBtn.onClick.RemoveAllListeners();
        m_secondaryLoginBtn.onClick.AddListener(OnGoogleLoginButtonClick);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnGuestLoginButtonClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // First-time sign-in is refused with a hint until consent is given. The click sound still
        // plays.
        if (!m_IsChecked)
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringDecoder.Jtim2KgS1JV(74674)), null, null, false);
            return;
        }
        // Reuses the stored guest account when there is one. Otherwise it sends an empty account,
        // which is also what happens after OnAckPreLogin clears a rejected guest account.
        if (!string.IsNullOrEmpty(PlayerPrefData.GuestAccount))
        {
            Login(PlayerPrefData.GuestAccount, string.Empty, AccountType.Guest, (LoginMode)2, default(TemplateEnum));
        }
        else
        {
            Login(string.Empty, string.Empty, AccountType.Guest, (LoginMode)2, default(TemplateEnum));
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnBackButtonClick()
    {
        // Closing the form also wipes both fields and the error line, so reopening it starts clean
        // apart from the email prefill in OnAccountLoginButtonClick.
        m_loginByEmailContent.gameObject.SetActive(false);
        m_accountEMailInput.text = string.Empty;
        m_passwordInput.text = string.Empty;
        m_errorText.text = string.Empty;
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void OnForgetButtonClick()
    {
        // ShowUI is expected to make the new popup the current controller before it returns. The
        // next line reads the popup from m_currentController.
        UIManager.ShowUI(UIInfo.ChangePasswordPopup, true);
        ChangePasswordPopup popup = UIManager.Instance.m_currentController.GetComponent<ChangePasswordPopup>();
        popup.GetInfo(PlayerPrefData.Ip);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnEmailEndEdit(string value)
    {
        // Format is checked when editing ends. The error line gets a fixed message, and the
        // field's next keystroke clears it.
        if (!SingletonTemplate<LoginClient>.Instance.CheckaccountFormat(value))
        {
            m_errorText.text = StringDecoder.Jtim2KgS1JV(74734);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnEmailValueChanged(string value)
    {
        // Clearing on every change removes a stale error as soon as the user starts correcting the
        // input.
        m_errorText.text = string.Empty;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnPasswordEndEdit(string value)
    {
        // Password validity is decided by AssertNonItemLegality on the connect manager. Failure
        // shows a second fixed message.
        if (!SingletonTemplate<LoginClient>.Instance.AssertNonItemLegality(value))
        {
            m_errorText.text = StringDecoder.Jtim2KgS1JV(74754);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnPasswordValueChanged(string value)
    {
        m_errorText.text = string.Empty;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnSubmitButtonClick()
    {
        // The email check runs first and returns early, so only one error is shown at a time and
        // nothing is sent until both checks pass.
        if (!SingletonTemplate<LoginClient>.Instance.CheckaccountFormat(m_accountEMailInput.text))
        {
            m_errorText.text = StringDecoder.Jtim2KgS1JV(74734);
            return;
        }
        if (!SingletonTemplate<LoginClient>.Instance.AssertNonItemLegality(m_passwordInput.text))
        {
            m_errorText.text = StringDecoder.Jtim2KgS1JV(74754);
            return;
        }
        // On success the form's values are sent as an official-account login. The click sound
        // plays only on this path.
        Login(m_accountEMailInput.text, m_passwordInput.text, AccountType.SelreZo, (LoginMode)2, default(TemplateEnum));
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnSwitchAccountButtonClick()
    {
        // After this, the failure handlers no longer bring the shortcut back, because they require
        // the sign-in choices to be hidden.
        m_lastLoginContent.gameObject.SetActive(false);
        m_loginTypeContent.gameObject.SetActive(true);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnAgreeToggleValueChanged(bool isOn)
    {
        // The flag and the stored consent always change together. The stored value is what
        // InitAgreementToggle reads at the next Create.
        if (isOn)
        {
            m_IsChecked = true;
            PlayerPrefData.ConsentAgreement = StringDecoder.Jtim2KgS1JV(67484);
        }
        else
        {
            m_IsChecked = false;
            PlayerPrefData.ConsentAgreement = StringDecoder.Jtim2KgS1JV(67496);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void OnTermsOfServiceClick()
    {
        // The terms link is chosen per language from the stored language setting. The privacy
        // handler below uses the same lookup.
        LanguageConfig languageConfig = ConfigManager.GetLanguageConfig(PlayerPrefData.Language);
        Application.OpenURL(languageConfig.TermsOfService);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void OnPrivacyPolicyClick()
    {
        LanguageConfig languageConfig = ConfigManager.GetLanguageConfig(PlayerPrefData.Language);
        Application.OpenURL(languageConfig.PrivacyPolicy);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void OnSettingButtonClick()
    {
        // Opens the settings panel. The second argument differs from the lock and popup calls in
        // this class.
        UIManager.ShowUI(UIInfo.InsideSettingPanel, false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnSelreZoButtonClick()
    {
        // Shortcut re-login with the saved official credentials. Like the other shortcut handlers,
        // it does not consult m_IsChecked.
        Login(PlayerPrefData.SelreZoAccount, PlayerPrefData.SelreZoPassword, AccountType.SelreZo, (LoginMode)2, default(TemplateEnum));
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnLastGuestLoginClick()
    {
        // Sends the stored guest account as it is. If OnAckPreLogin has cleared it, this sends an
        // empty account.
        Login(PlayerPrefData.GuestAccount, string.Empty, AccountType.Guest, (LoginMode)2, default(TemplateEnum));
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnLastGooglePlayLoginClick()
    {
        // This repeats the Google Play flow from AutoLogin. The click sound plays straight away,
        // before the Authenticate callback arrives.
        UIManager.ShowUI(UIInfo.UILockPanelManual, true);
        PlayGamesPlatform.Activate();
        if (Social.localUser.authenticated)
        {
            UIManager.CloseUI(UIInfo.UILockPanelManual, null);
            Login(Social.localUser.id, string.Empty, AccountType.GooglePlay, (LoginMode)2, default(TemplateEnum));
        }
        else
        {
            Social.localUser.Authenticate(delegate (bool success)
            {
                if (success)
                {
                    UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                    Debug.Log(StringDecoder.Jtim2KgS1JV(74810) + Social.localUser.id);
                    Login(Social.localUser.id, string.Empty, AccountType.GooglePlay, (LoginMode)2, default(TemplateEnum));
                }
                else
                {
                    UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                    UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(StringDecoder.Jtim2KgS1JV(74386)), StringManager.GetString(StringDecoder.Jtim2KgS1JV(74636))), null, null, false);
                    Debug.Log(StringDecoder.Jtim2KgS1JV(23958));
                }
            });
        }
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnLastGameCenterLoginClick()
    {
        UIManager.ShowUI(UIInfo.UILockPanelManual, true);
        // This is the Game Center flow from AutoLogin, again without activating Play Games.
        if (Social.localUser.authenticated)
        {
            UIManager.CloseUI(UIInfo.UILockPanelManual, null);
            Login(Social.localUser.id, string.Empty, AccountType.GameCenter, (LoginMode)2, default(TemplateEnum));
        }
        else
        {
            Social.localUser.Authenticate(delegate (bool success)
            {
                if (success)
                {
                    UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                    Debug.Log(StringDecoder.Jtim2KgS1JV(74810) + Social.localUser.id);
                    Login(Social.localUser.id, string.Empty, AccountType.GameCenter, (LoginMode)2, default(TemplateEnum));
                }
                else
                {
                    UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                    UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(StringDecoder.Jtim2KgS1JV(74386)), StringManager.GetString(StringDecoder.Jtim2KgS1JV(74830))), null, null, false);
                    Debug.Log(StringDecoder.Jtim2KgS1JV(23958));
                }
            });
        }
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnLastFacebookLoginClick()
    {
        // Goes straight to the shared Facebook flow. Unlike the other shortcut handlers, it plays
        // no click sound.
        LoginWithFacebook();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnAccountLoginButtonClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // With consent, it opens the email form and fills in the last official account. Without
        // consent, it shows the same hint as the other first-time buttons.
        if (m_IsChecked)
        {
            m_loginByEmailContent.gameObject.SetActive(true);
            m_accountEMailInput.text = PlayerPrefData.SelreZoAccount;
        }
        else
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringDecoder.Jtim2KgS1JV(74674)), null, null, false);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnRegisterButtonClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        if (m_IsChecked)
        {
            UIManager.ShowUI(UIInfo.RegisterPopup, true);
            RegisterPopup popup = UIManager.Instance.m_currentController.GetComponent<RegisterPopup>();
            // The registration popup gets a string made from fixed leading and trailing pieces
            // around PlayerPrefData.Ip, not the bare address.
            popup.GetInfo(StringDecoder.Jtim2KgS1JV(74774) + PlayerPrefData.Ip + StringDecoder.Jtim2KgS1JV(74802));
        }
        else
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringDecoder.Jtim2KgS1JV(74674)), null, null, false);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnFacebookLoginButtonClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // The consent check guards the Facebook flow. A tap from the shortcut, through
        // OnLastFacebookLoginClick, skips this check.
        if (m_IsChecked)
        {
            LoginWithFacebook();
        }
        else
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringDecoder.Jtim2KgS1JV(74674)), null, null, false);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnGoogleLoginButtonClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        // The consent check runs before the lock panel, so a refused tap never leaves the lock
        // showing.
        if (!m_IsChecked)
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString(StringDecoder.Jtim2KgS1JV(74674)), null, null, false);
            return;
        }
        UIManager.ShowUI(UIInfo.UILockPanelManual, true);
        // This relies on InitGooglePlayButton having activated Play Games during Create. Otherwise
        // it follows the same authenticate-then-login steps as the Google Play shortcut.
        if (Social.localUser.authenticated)
        {
            UIManager.CloseUI(UIInfo.UILockPanelManual, null);
            Login(Social.localUser.id, string.Empty, AccountType.GooglePlay, (LoginMode)2, default(TemplateEnum));
        }
        else
        {
            Social.localUser.Authenticate(delegate (bool success)
            {
                if (success)
                {
                    UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                    Debug.Log(StringDecoder.Jtim2KgS1JV(74810) + Social.localUser.id);
                    Login(Social.localUser.id, string.Empty, AccountType.GooglePlay, (LoginMode)2, default(TemplateEnum));
                }
                else
                {
                    UIManager.CloseUI(UIInfo.UILockPanelManual, null);
                    UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString(StringDecoder.Jtim2KgS1JV(74386)), StringManager.GetString(StringDecoder.Jtim2KgS1JV(74636))), null, null, false);
                    Debug.Log(StringDecoder.Jtim2KgS1JV(23958));
                }
            });
        }
    }
}

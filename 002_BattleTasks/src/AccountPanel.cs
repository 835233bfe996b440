/*
 * Runs an account settings panel. On Awake it finds its child widgets by path, wires validation
 * and button handlers, and sets the two main buttons up either as a register flow (on
 * "DevChannel") or as Facebook and Google linking flows. GetData(bool) shows or hides only the
 * section that matches the stored account type and fills it with the user's name and avatar.
 * Linking shows a lock overlay, signs in through the external SDK, then calls
 * ServerConnectManager.GuestAccount in TouristUpgrade mode. The server's answer comes back on
 * OnAccountUpgradeEvent, which UpgradeAccountCallBack handles only while the panel is enabled.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using GooglePlayGames;
using Protocols;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;

public class AccountPanel : MonoBehaviour {

	/// <summary>
	/// Section shown by GetData when the stored account type is Guest; it holds the link and
	/// register buttons.
	/// </summary>
	private Transform m_Middle;
	private Button m_GoogleBtn;
	private Image m_GoogleLogo;
	private Button m_FacebookBtn;
	private Image m_FacebookLogo;
	private Button m_UpgradeRegisterBtn;
	/// <summary>
	/// Section shown for the SelreZo account type, with a masked username, change-password and
	/// logout buttons.
	/// </summary>
	private Transform m_LoginRoot;
	private Text m_AccountUsername;
	private Button m_ChangePassword;
	private Button m_Logout;
	/// <summary>
	/// Section shared by the GooglePlay, Facebook and GameCenter account types; GetData rewires its
	/// edit button for each type.
	/// </summary>
	private Transform m_UpgradeRoot;
	private Text m_UsernameText;
	private Image m_UpgradeAccountBtnLogo;
	private Text m_AccountType;
	private Button m_AccountEditBtn;
	private Image m_AccountEditLogo;
	/// <summary>
	/// The login/register form is not under this panel but is reached from the panel's grandparent
	/// in Awake.
	/// </summary>
	private Transform m_LoginRegisterRoot;
	private InputField m_AccountNameIF;
	private InputField m_PasswordIF;
	private Button m_CancelBtn;
	private Button m_ConfirmBtn;
	private Button m_ChangePasswordBtn;
	private Text m_ErrorMessage;

	/// <summary>
	/// Set once in Awake and read only by InitButtons, so the button layout is fixed for the
	/// panel's lifetime.
	/// </summary>
	private bool m_IsDevChannel;

	private ConstConfig m_ConstConfig;

	/// <summary>
	/// The order of steps matters: m_ConstConfig must be loaded before the AccountTypeLogo lookups,
	/// and every widget reference must be found before AddListener and InitButtons use it. If a
	/// path is missing, Find returns null and the following GetComponent call throws.
	/// </summary>
	void Awake()
	{
		if(GameMain.Channel == "DevChannel")
		{
			m_IsDevChannel = true;
		}
		m_ConstConfig = ConfigManager.GetConstConfig();

		m_Middle = transform.Find("Middle");
		m_GoogleBtn = m_Middle.Find("GoogleButton").GetComponent<Button>();
		m_GoogleLogo = m_GoogleBtn.transform.Find("IconBtn").GetComponent<Image>();
		m_FacebookBtn = m_Middle.Find("AvatarFrame").GetComponent<Button>();
		m_FacebookLogo = m_FacebookBtn.transform.Find("IconBtn").GetComponent<Image>();
		m_UpgradeRegisterBtn = m_Middle.Find("LogoutButton").GetComponent<Button>();
		// AccountTypeLogo is a format string whose placeholder is filled with the enum name, so
		// each account type maps to its own atlas sprite name.
		var guestLogo = string.Format(m_ConstConfig.AccountTypeLogo, AccountType.AccountGuest.ToString());
		m_UpgradeRegisterBtn.transform.Find("IconBtn").GetComponent<Image>().overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(guestLogo);

		m_LoginRoot = transform.Find("LoginRoot");
		m_AccountUsername = m_LoginRoot.Find("UserNameText").GetComponent<Text>();
		m_ChangePassword = m_LoginRoot.Find("ChangePasswordButton").GetComponent<Button>();
		m_Logout = m_LoginRoot.Find("LogoutButton").GetComponent<Button>();
		var accountLogo = string.Format(m_ConstConfig.AccountTypeLogo, AccountType.AccountNormal.ToString());
		var sprite = UnityEngineExt.AtlasManager.LoadSprite(accountLogo);
		m_Logout.transform.Find("IconBtn").GetComponent<Image>().overrideSprite = sprite;

		m_UpgradeRoot = transform.Find("UpgradeRoot");
		m_UsernameText = m_UpgradeRoot.Find("UserNameText").GetComponent<Text>();
		m_UpgradeAccountBtnLogo = m_UpgradeRoot.Find("UpgradeButton").GetComponent<Image>();
		m_AccountType = m_UpgradeAccountBtnLogo.transform.Find("Account").GetComponent<Text>();
		m_AccountEditBtn = m_UpgradeRoot.Find("LogoutButton").GetComponent<Button>();
		m_AccountEditLogo = m_AccountEditBtn.transform.Find("IconBtn").GetComponent<Image>();

		// This requires the panel to sit at least two levels below the object that owns
		// LoginRegisterRoot.
		m_LoginRegisterRoot = transform.parent.parent.Find("LoginRegisterRoot");
		m_AccountNameIF = m_LoginRegisterRoot.Find("AccountIF").GetComponent<InputField>();
		m_PasswordIF = m_LoginRegisterRoot.Find("PasswordIF").GetComponent<InputField>();
		m_CancelBtn = m_LoginRegisterRoot.Find("CancelButton").GetComponent<Button>();
		m_ConfirmBtn = m_LoginRegisterRoot.Find("ConfirmButton").GetComponent<Button>();
		m_ChangePasswordBtn = m_LoginRegisterRoot.Find("PasswordButton").GetComponent<Button>();
		m_ErrorMessage = m_LoginRegisterRoot.Find("StatusText1").GetComponent<Text>();

		AddListener();
		InitButtons();
	}

	void AddListener()
	{
		m_CancelBtn.onClick.AddListener(() =>
		{
			m_LoginRegisterRoot.gameObject.SetActive(false);
			GameMain.PlaySound(GlobalVar.AudioId.Inside);
		});

		// Any edit clears the previous error, so a stale message never stays on screen while the
		// user types.
		m_AccountNameIF.onValueChanged.AddListener((o) =>
		{
			m_ErrorMessage.text = string.Empty;
		});

		m_PasswordIF.onValueChanged.AddListener((o) =>
		{
			m_ErrorMessage.text = string.Empty;
		});

		// The end-of-edit checks only show early feedback. The confirm handler repeats both
		// checks, because end-edit may not have fired before the button is pressed.
		m_AccountNameIF.onEndEdit.AddListener((o) =>
		{
			if (!SingletonTemplate<ServerConnectManager>.Instance.CheckaccountFormat(m_AccountNameIF.text))
			{
				m_ErrorMessage.text = "ErrorAccount";
			}
		});

		m_PasswordIF.onEndEdit.AddListener((o) =>
		{
			if (!SingletonTemplate<ServerConnectManager>.Instance.AssertNonItemLegality(m_PasswordIF.text))
			{
				m_ErrorMessage.text = "ErrorInput";
			}
		});

		m_ConfirmBtn.onClick.AddListener(() =>
		{
			GameMain.PlaySound(GlobalVar.AudioId.Inside);
			if (!SingletonTemplate<ServerConnectManager>.Instance.CheckaccountFormat(m_AccountNameIF.text))
			{
				m_ErrorMessage.text = "ErrorAccount";
				return;
			}
			if (!SingletonTemplate<ServerConnectManager>.Instance.AssertNonItemLegality(m_PasswordIF.text))
			{
				m_ErrorMessage.text = "ErrorInput";
				return;
			}
			// Upgrades the current guest account to a normal account with the typed name and
			// password, passing the stored guest account and the IP from PlayerManager. The result
			// arrives later through UpgradeAccountCallBack.
			SingletonTemplate<ServerConnectManager>.Instance.GuestAccount(m_AccountNameIF.text, m_PasswordIF.text, AccountType.AccountNormal,
					PlayerPrefData.GuestAccount, Singleton<PlayerManager>.Instance.IP, ServerConnectManager.GameQuickLogin.TouristUpgrade);
		});

		m_ChangePasswordBtn.onClick.AddListener(ChangePassword);

		m_ChangePassword.onClick.AddListener(() =>
		{
			UIManager.ShowUI(UIInfo.ChangePasswordPopup, true);
			// m_currentController is read right after ShowUI, which assumes ShowUI has made the
			// popup the current controller.
			var changePasswordPopup = UIManager.Instance.m_currentController.GetComponent<ChangePasswordPopup>();
			changePasswordPopup.GetInfo(PlayerPrefData.Ip);
			GameMain.PlaySound(GlobalVar.AudioId.Appear);
		});

		// Clears both the stored username and the stored SelreZo password before ExitLogin.
		m_Logout.onClick.AddListener(() =>
		{
			PlayerPrefData.AccountUserName = string.Empty;
			PlayerPrefData.SelreZoPassword = string.Empty;
			Singleton<PlayerManager>.Instance.ExitLogin();
			GameMain.PlaySound(GlobalVar.AudioId.Disappear);
		});

		// The guest logout clears only the stored username.
		m_UpgradeRegisterBtn.onClick.AddListener(() =>
		{
			PlayerPrefData.AccountUserName = string.Empty;
			Singleton<PlayerManager>.Instance.ExitLogin();
			GameMain.PlaySound(GlobalVar.AudioId.Disappear);
		});
	}

	/// <summary>
	/// Both buttons are switched on first. On the dev channel, the Facebook button is hidden and
	/// the Google button becomes a register button. On other channels, the Facebook button is
	/// relabelled and re-iconed for linking, and the Google button gets the Google label, icon and
	/// LoginGoogle.
	/// </summary>
	void InitButtons()
	{
		m_FacebookBtn.gameObject.SetActive(true);
		m_GoogleBtn.gameObject.SetActive(true);
		if (m_IsDevChannel)
		{
			m_FacebookBtn.gameObject.SetActive(false);
			m_GoogleBtn.onClick.RemoveAllListeners();
			m_GoogleBtn.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("Register");
			m_GoogleLogo.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(string.Format(m_ConstConfig.AccountTypeLogo,
				AccountType.AccountNormal.ToString()));
			m_GoogleBtn.onClick.AddListener(RegisterUser);
		}
		else
		{
			m_FacebookBtn.onClick.RemoveAllListeners();
			m_FacebookBtn.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("ErrorAccountTypeLink");
			m_FacebookLogo.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(string.Format(m_ConstConfig.AccountTypeLogo,
				AccountType.AccountFacebook.ToString()));
			m_FacebookBtn.onClick.AddListener(() =>
			{
				LoginFacebook();
				GameMain.PlaySound(GlobalVar.AudioId.Inside);
			});
			m_GoogleBtn.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("GoogleAccount");
			m_GoogleLogo.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(string.Format(m_ConstConfig.AccountTypeLogo,
				AccountType.AccountGoogle.ToString()));
			m_GoogleBtn.onClick.AddListener(LoginGoogle);
		}
	}

	/// <summary>
	/// Opens the lock overlay, which a later callback closes. If the SDK is not yet initialized,
	/// login continues in InitCallback; otherwise the same read-permission request (public_profile,
	/// email) is made at once.
	/// </summary>
	void LoginFacebook()
	{
		UIManager.ShowUI(UIInfo.UILockPanelManual, true);
		if (!FB.IsInitialized)
			FB.Init(InitCallback);
		else
		{
			FB.ActivateApp();
			var perms = new List<string>();
			perms.Add("public_profile");
			perms.Add("email");
			FB.LogInWithReadPermissions(perms, AuthCallback);
		}
	}

	/// <summary>
	/// If initialization fails, this is the only place that closes the overlay opened in
	/// LoginFacebook.
	/// </summary>
	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
			List<string> perms = new List<string>();
			perms.Add("public_profile");
			perms.Add("email");
			FB.LogInWithReadPermissions(perms, AuthCallback);
		}
		else
		{
			UIManager.CloseUI(UIInfo.UILockPanelManual);
			Debug.Log("is not log");
		}
	}

	/// <summary>
	/// Decides success from FB.IsLoggedIn, not from the result object. On success the overlay stays
	/// up until GetFBProfilePic finishes.
	/// </summary>
	void AuthCallback(ILoginResult result)
	{
		if (FB.IsLoggedIn)
		{
			var aToken = AccessToken.CurrentAccessToken;
			Debug.Log(aToken.UserId + ": facebook id");
			StartCoroutine(GetFBProfilePic());
		}
		else
		{
			UIManager.CloseUI(UIInfo.UILockPanelManual);
			Debug.Log("RawResult: " + result.RawResult);
			UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString("ErrorFormat"), StringManager.GetString("ErrorAccountTypeLink")));
		}
	}

	/// <summary>
	/// Makes two requests one after the other, each with a 10-second timeout: first the avatar
	/// texture, then a JSON body holding the name. An HTTP or network error, or an empty body,
	/// closes the overlay, shows a hint popup and ends without calling the server. When the device
	/// is offline, both downloads are skipped and the server call still runs, leaving
	/// FacebookAvatar and FacebookUsername as they were.
	/// </summary>
	IEnumerator GetFBProfilePic()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			string sURL = "https://graph.facebook.com/v2.8/" + AccessToken.CurrentAccessToken.UserId + "/picture?type=square&height=256&width=256";
			sURL = sURL + "&access_token=" + AccessToken.CurrentAccessToken.TokenString;
			UnityWebRequest wwwTexture = UnityWebRequestTexture.GetTexture(sURL);
			wwwTexture.timeout = 10;

			yield return wwwTexture.SendWebRequest();

			if (wwwTexture.isHttpError || wwwTexture.isNetworkError || wwwTexture.downloadHandler.data == null || wwwTexture.downloadHandler.data.Length == 0)
			{
				UIManager.CloseUI(UIInfo.UILockPanelManual);
				UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString("ErrorFormat"), StringManager.GetString("ErrorAccountTypeLink")));
				yield break;
			}
			Texture2D t = DownloadHandlerTexture.GetContent(wwwTexture);
			// A null texture leaves any earlier avatar in place.
			if (t != null)
			{
				GlobalData.FacebookAvatar = t;
			}

			string url = "https://graph.facebook.com/v2.8/" + AccessToken.CurrentAccessToken.UserId + "?fields=name,picture&type=square&height=256&width=256";
			url = url + "&access_token=" + AccessToken.CurrentAccessToken.TokenString;
			UnityWebRequest www = UnityWebRequest.Get(url);
			www.timeout = 10;

			yield return www.SendWebRequest();

			if (www.isHttpError || www.isNetworkError || www.downloadHandler.data == null || www.downloadHandler.data.Length == 0)
			{
				UIManager.CloseUI(UIInfo.UILockPanelManual);
				UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString("ErrorFormat"), StringManager.GetString("ErrorAccountTypeLink")));
				yield break;
			}
			if (string.IsNullOrEmpty(www.downloadHandler.text))
			{
				GlobalData.FacebookUsername = "Facebook";
			}
			else
			{
				var content = www.downloadHandler.text;
				// MiniJSON returns nested objects as Dictionary<string, object>; the name is read
				// from the "name" key.
				var accountInfo = Json.Deserialize(content) as Dictionary<string, object>;
				var name = accountInfo["name"] as string;
				GlobalData.FacebookUsername = name;
			}
		}
		UIManager.CloseUI(UIInfo.UILockPanelManual);
		// The Facebook user id is sent as the account name with an empty password and the Facebook
		// account type.
		SingletonTemplate<ServerConnectManager>.Instance.GuestAccount(AccessToken.CurrentAccessToken.UserId, string.Empty, AccountType.AccountFacebook,
			PlayerPrefData.GuestAccount, PlayerPrefData.Ip, ServerConnectManager.GameQuickLogin.TouristUpgrade);
	}

	/// <summary>
	/// Passing true shows and fills the section for PlayerPrefData.AccountType; passing false hides
	/// it. Sections for other account types are never touched. For the external account types,
	/// hiding returns before any widget is filled.
	/// </summary>
	public void GetData(bool b)
	{
		if (PlayerPrefData.AccountType == (int)AccountType.Guest)
		{
			m_Middle.gameObject.SetActive(b);
		}
		else if (PlayerPrefData.AccountType == (int)AccountType.SelreZo)
		{
			m_LoginRoot.gameObject.SetActive(b);
			if (b)
			{
				var account = PlayerPrefData.SelreZoAccount;
				// Masks the account name as its first three characters, "****", then the character
				// at index 10 if there is one. For example, "abcdefghijkl" becomes "abc****k", and
				// "ab" becomes "ab****".
				var prefix = account.Substring(0, Mathf.Min(3, account.Length));
				m_AccountUsername.text = prefix + "****" + (account.Length > 10 ? account[10].ToString() : string.Empty);
			}
		}
		else if (PlayerPrefData.AccountType == (int)AccountType.GooglePlay)
		{
			m_UpgradeRoot.gameObject.SetActive(b);
			if (!b)
				return;
			if (Social.localUser != null)
			{
				Debug.Log("測試到這邊" + Social.localUser.userName);
				Debug.Log("Test: " + Social.localUser.image);
			}
			// With an avatar, the name moves onto the label over the image and the plain text is
			// cleared. Without an avatar, the image is hidden and the name goes into the plain
			// text.
			if (Social.localUser.image != null)
			{
				m_UsernameText.text = string.Empty;
				m_UpgradeAccountBtnLogo.gameObject.SetActive(true);
				m_AccountType.text = Social.localUser.userName;
				var picture = Social.localUser.image;
				// The sprite covers the whole texture and has a centered pivot.
				Sprite s = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
				m_UpgradeAccountBtnLogo.overrideSprite = s;
			}
			else
			{
				m_UpgradeAccountBtnLogo.gameObject.SetActive(false);
				m_UsernameText.text = Social.localUser.userName;
			}
			m_AccountEditLogo.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(string.Format(m_ConstConfig.AccountTypeLogo,
				AccountType.AccountGoogle.ToString()));
			// Listeners are removed before one is added, so calling GetData more than once does
			// not stack handlers.
			m_AccountEditBtn.onClick.RemoveAllListeners();
			m_AccountEditBtn.onClick.AddListener(() =>
			{
				// The Google edit button signs out of Play Games before leaving the login.
				PlayerPrefData.AccountUserName = string.Empty;
				((PlayGamesPlatform)Social.Active).SignOut();
				Singleton<PlayerManager>.Instance.ExitLogin();
				GameMain.PlaySound(GlobalVar.AudioId.Inside);
			});
		}
		else if (PlayerPrefData.AccountType == (int)AccountType.Facebook)
		{
			m_UpgradeRoot.gameObject.SetActive(b);
			if (!b)
				return;
			// Starts with the text-only layout and switches to the avatar layout only if
			// GetFBProfilePic stored a texture.
			m_UpgradeAccountBtnLogo.gameObject.SetActive(false);
			m_UsernameText.text = GlobalData.FacebookUsername;
			if(GlobalData.FacebookAvatar != null)
			{
				m_UsernameText.text = string.Empty;
				m_UpgradeAccountBtnLogo.gameObject.SetActive(true);
				m_AccountType.text = GlobalData.FacebookUsername;
				m_UpgradeAccountBtnLogo.overrideSprite = UnityEngine.Sprite.Create(GlobalData.FacebookAvatar, new UnityEngine.Rect(0.0f, 0.0f, GlobalData.FacebookAvatar.width,GlobalData.FacebookAvatar.height), new Vector2(0.5f, 0.5f));
			}
			m_AccountEditLogo.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(string.Format(m_ConstConfig.AccountTypeLogo,
				AccountType.AccountFacebook.ToString()));
			m_AccountEditBtn.onClick.RemoveAllListeners();
			m_AccountEditBtn.onClick.AddListener(() =>
			{
				// Logs out of the Facebook SDK first, then clears the stored username and exits
				// the login.
				FB.LogOut();
				PlayerPrefData.AccountUserName = string.Empty;
				Singleton<PlayerManager>.Instance.ExitLogin();
				GameMain.PlaySound(GlobalVar.AudioId.Disappear);
			});
		}
		else if (PlayerPrefData.AccountType == (int)AccountType.GameCenter)
		{
			m_UpgradeRoot.gameObject.SetActive(b);
			if (!b)
				return;
			if (Social.localUser.image != null)
			{
				m_UsernameText.text = string.Empty;
				m_UpgradeAccountBtnLogo.gameObject.SetActive(true);
				m_AccountType.text = Social.localUser.userName;
				var picture = Social.localUser.image;
				Sprite s = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
				m_UpgradeAccountBtnLogo.overrideSprite = s;
			}
			else
			{
				m_UpgradeAccountBtnLogo.gameObject.SetActive(false);
				m_UsernameText.text = Social.localUser.userName;
			}
			m_AccountEditLogo.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(string.Format(m_ConstConfig.AccountTypeLogo,
				AccountType.AccountGameCenter.ToString()));
			m_AccountEditBtn.onClick.RemoveAllListeners();
			m_AccountEditBtn.onClick.AddListener(() =>
			{
				PlayerPrefData.AccountUserName = string.Empty;
				Singleton<PlayerManager>.Instance.ExitLogin();
				GameMain.PlaySound(GlobalVar.AudioId.Disappear);
			});
		}
	}

	/// <summary>
	/// The upgrade listener is added here and removed in OnDisable, so upgrade replies that arrive
	/// while the panel is hidden are not handled.
	/// </summary>
	void OnEnable()
	{
		SingletonTemplate<ServerConnectManager>.Instance.OnAccountUpgradeEvent.AddListener(UpgradeAccountCallBack);
	}

	void OnDisable()
	{
		SingletonTemplate<ServerConnectManager>.Instance.OnAccountUpgradeEvent.RemoveListener(UpgradeAccountCallBack);
	}

	/// <summary>
	/// On success, the guest section is hidden and GetData(true) shows a section. GetData picks
	/// that section from PlayerPrefData.AccountType, so the stored type must already match the
	/// upgraded account for the right section to appear. When the email already exists, an
	/// authenticated local Play Games user is signed out. All other errors are ignored here.
	/// </summary>
	void UpgradeAccountCallBack(AckAccountUpgrade a)
	{
		if (a.error_code == AccountUpgradeError.Success)
		{
			m_Middle.gameObject.SetActive(false);
			GetData(true);
		}
		else if (a.error_code == AccountUpgradeError.ErroremailExist)
		{
			if (Social.localUser.authenticated)
			{
				((PlayGamesPlatform)Social.Active).SignOut();
			}
		}
	}

	/// <summary>
	/// PlayGamesPlatform.Activate makes Play Games the Social.Active platform before
	/// authenticating. If the user is already authenticated, the overlay is closed and no server
	/// call is made. The sound plays at once, before the asynchronous authentication finishes.
	/// </summary>
	static void LoginGoogle()
	{
		UIManager.ShowUI(UIInfo.UILockPanelManual, true);
		PlayGamesPlatform.Activate();
		if (Social.localUser.authenticated)
		{
			UIManager.CloseUI(UIInfo.UILockPanelManual);
		}
		else
		{
			Social.localUser.Authenticate((bool success) =>
			{
				if (!success)
				{
					UIManager.CloseUI(UIInfo.UILockPanelManual);
					UIManager.ShowPopup(PopupType.HintPopup, string.Format(StringManager.GetString("ErrorFormat"), StringManager.GetString("GoogleAccount")));
					Debug.Log("Google authenticate failed");
					return;
				}
				UIManager.CloseUI(UIInfo.UILockPanelManual);
				Debug.Log("成功伐！" + Social.localUser.id);
				// On success, the Play Games user id becomes the account name, with an empty
				// password and the Google account type.
				SingletonTemplate<ServerConnectManager>.Instance.GuestAccount(Social.localUser.id, string.Empty, AccountType.AccountGoogle,
					PlayerPrefData.GuestAccount, PlayerPrefData.Ip, ServerConnectManager.GameQuickLogin.TouristUpgrade);
			});
		}
		GameMain.PlaySound(GlobalVar.AudioId.Inside);
	}

	/// <summary>
	/// Hides the login/register form before opening the change-password popup, which gets its IP
	/// from PlayerManager.
	/// </summary>
	void ChangePassword()
	{
		m_LoginRegisterRoot.gameObject.SetActive(false);
		UIManager.ShowUI(UIInfo.ChangePasswordPopup, true);
		var changePasswordPopup = UIManager.Instance.m_currentController.GetComponent<ChangePasswordPopup>();
		changePasswordPopup.GetInfo(Singleton<PlayerManager>.Instance.IP);

		GameMain.PlaySound(GlobalVar.AudioId.Appear);
	}

	/// <summary>
	/// Opens the register popup and passes it a registration address built from PlayerManager's IP.
	/// </summary>
	static void RegisterUser()
	{
		UIManager.ShowUI(UIInfo.RegisterPopup, true);
		var registerPopup = UIManager.Instance.m_currentController.GetComponent<RegisterPopup>();
		registerPopup.GetInfo("http://" + Singleton<PlayerManager>.Instance.IP + ":8080/loginserver/register.php");

		GameMain.PlaySound(GlobalVar.AudioId.Appear);
	}
}

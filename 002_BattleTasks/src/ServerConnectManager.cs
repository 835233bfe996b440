/*
 * Drives the client side of the login server: it connects, then runs one pending account operation
 * (sign-in, registration, guest upgrade, verification code or password change) and reports each
 * server reply through public UnityEvents. The public entry points store their arguments in the
 * m-fields. They then either act at once on an open peer or call ConnectServer, after which the
 * Connected case of OnClientPeerEvent calls LoginQuick, which reads those fields to pick the
 * operation. Most operations take two round trips: a pre-request whose reply carries a BCrypt
 * salt, then the real request carrying the password hashed with that salt. InitClient must run
 * before any connect, and a successful sign-in hands off to PlayerManager and closes the login
 * peer.
 */
using System;
using System.Text.RegularExpressions;
using Google.Protobuf;
using Protocols;
using SharpServer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ServerConnectManager : SingletonTemplate<ServerConnectManager>
{
    //快速登录
    public enum GameQuickLogin
    {
        /// <summary>
        /// LoginQuick switches on these values to decide what runs once a connection is open; no
        /// member is 0, so while mQuickLogin still holds its default a connect runs no operation.
        /// </summary>
        TouristUpgrade = 1, //游客升级
        GameLogin = 2, //游戏内快速登录
        FillAccountRegister = 3, //账户注册
        GetVerifycode = 4, //获取验证码
        RegisterUpgrade = 5, //注册后升级
        ChangePassword = 6 //设置密码
    }

    #region UnityEvent

    /// <summary>
    /// Raised with the AckRegister result code by Register and RegisterAndUpgrade, for success as
    /// well as failure.
    /// </summary>
    public class AccountEvent : UnityEngine.Events.UnityEvent<AccountError>
    {
    }

    /// <summary>
    /// Raised by PreRegister with every pre-register reply, whatever its error code.
    /// </summary>
    public class AckPreRegisterEvent : UnityEngine.Events.UnityEvent<AckPreRegister>
    {
    }

    /// <summary>
    /// Raised by PreLogin with the error code of every second-step AckLogin.
    /// </summary>
    public class LoginEvent : UnityEngine.Events.UnityEvent<LoginError>
    {
    }

    /// <summary>
    /// Raised with every AckPreLogin before its error code is checked, so listeners also see failed
    /// pre-logins.
    /// </summary>
    public class PreLoginEvent : UnityEngine.Events.UnityEvent<AckPreLogin>
    {
    }

    //设置密码事件
    public class ChangePasswordEvent : UnityEngine.Events.UnityEvent<ChangePasswordError>
    {
    }

    //二次验证失败事件
    public class VerificationErrorEvent : UnityEngine.Events.UnityEvent<ChangePasswordError>
    {
    }

    /// <summary>
    /// Raised by OnGetVerifycode with every verification-code reply code.
    /// </summary>
    public class VerifyCodeEvent : UnityEngine.Events.UnityEvent<VerifyCodeError>
    {
    }

    /// <summary>
    /// Raised with each pre-upgrade reply before the second upgrade request is sent.
    /// </summary>
    public class Upgrade : UnityEngine.Events.UnityEvent<AckPreAccountUpgrade>
    {
    }

    /// <summary>
    /// Raised with each AckAccountUpgrade after its popup and saved data have been handled.
    /// </summary>
    public class AccountUpgrade : UnityEngine.Events.UnityEvent<AckAccountUpgrade>
    {
    }

    /// <summary>
    /// Raised only when a connection attempt fails and the client has stopped retrying.
    /// </summary>
    public class SocketStateEvent : UnityEngine.Events.UnityEvent<PeerEventType>
    {
    }

    /// <summary>
    /// Raised without arguments when PreLogin cannot send its first request.
    /// </summary>
    public class PingStateEvent : UnityEngine.Events.UnityEvent
    {
    }

    #endregion

    public AccountEvent OnAccountEvent = new AccountEvent();
    public AckPreRegisterEvent OnRegisterEvent = new AckPreRegisterEvent();
    public LoginEvent OnLoginEvent = new LoginEvent();
    public PreLoginEvent OnPreLoginEvent = new PreLoginEvent();
    /// <summary>
    /// Gets the code of the second password-change step, success included.
    /// </summary>
    public ChangePasswordEvent OnChangePasswordEvent = new ChangePasswordEvent();
    /// <summary>
    /// Gets the pre-step codes that are not VerificationSucceeded, so a wrong verification code
    /// never reaches OnChangePasswordEvent.
    /// </summary>
    public VerificationErrorEvent OnVerificationErrorEvent = new VerificationErrorEvent();
    public VerifyCodeEvent OnVerifyCodeEvent = new VerifyCodeEvent();
    public Upgrade OnUpgradeEvent = new Upgrade();
    public AccountUpgrade OnAccountUpgradeEvent = new AccountUpgrade();

    public SocketStateEvent OnSocketStateEvent = new SocketStateEvent();
    public PingStateEvent OnPingStateEvent = new PingStateEvent();

    /// <summary>
    /// Chooses the operation LoginQuick runs; Login, GuestAccount and ChangePassword set it before
    /// any connect.
    /// </summary>
    private GameQuickLogin mQuickLogin;
    /// <summary>
    /// Template passed on when requesting a verification code; only Login sets it.
    /// </summary>
    private TemplateEnum mTemplate;

    /// <summary>
    /// Created by InitClient; ConnectServer dereferences it, so InitClient has to run first.
    /// </summary>
    private Client mClient;
    /// <summary>
    /// Open login-server peer, set on Connected and cleared on Disconnected; null means the next
    /// entry point must connect first, and RequestAndReceive refuses to send while it is null.
    /// </summary>
    private IPeer mPeer;

    /// <summary>
    /// Pending operation inputs, read by LoginQuick after the connect completes; each entry point
    /// overwrites only the ones it uses, so the others keep earlier values.
    /// </summary>
    private string mAccount;
    private string mPassword;
    private AccountType mAccountType;
    private string mPersonID;
    private string mPersonName;
    private string mVerifycode;
    /// <summary>
    /// Only Login sets this; RegisterAndUpgrade passes it on to GuestAccount.
    /// </summary>
    private string mServerIp;
    /// <summary>
    /// Guest id for TouristUpgrade; only GuestAccount sets it, so a Login call with TouristUpgrade
    /// uses whatever an earlier GuestAccount call left, possibly null.
    /// </summary>
    private string mGuestAccount;

    public void InitClient()
    {
        // Every peer state change goes to OnClientPeerEvent, which is what resumes the pending
        // operation after a connect.
        mClient = new Client("ServerLogin", 64 * 1024, 64 * 1024, 32000, OnClientPeerEvent);
        // Version-check replies arrive through this handler rather than through a
        // RequestAndReceive callback.
        mClient.AddHandler<AckCheckVersion>(OnCheckVersion);
    }

    private void OnCheckVersion(AckCheckVersion obj)
    {
        // Only the upgrade-needed code produces a popup; other codes are ignored.
        if (obj.error_code == VersionError.VersionNeedUpgrade)
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("ClientVersionError"));
        }
    }


    public void ConnectServer(string wanIp)
    {
        Debug.Log("---start connect server:" + wanIp);
        // Closes any previous peer before dialing again; mPeer itself is left for the Disconnected
        // event to clear.
        if (null != mPeer)
        {
            mPeer.Close(true);
        }
        // The lock panel stays up until OnClientPeerEvent closes it on Connected or on a final
        // ConnectFailed.
        UIManager.ShowUI(UIInfo.UILockPanel,true);
        int port;
        // 20010 is the port used when the address carries none.
        string host = SplitAddress(wanIp, 20010, out port);
        mClient.Connect(host, port, 3, 3.0f);
    }

    // The login address setting is "[scheme://]host[:port]"; the port defaults to the login server's.
    public static string SplitAddress(string address, int defaultPort, out int port)
    {
        string host = address.Contains("://") ? address.Substring(address.IndexOf("://") + 3) : address;
        int colon = host.LastIndexOf(':');
        if (colon >= 0 && int.TryParse(host.Substring(colon + 1).TrimEnd('/'), out port))
        {
            return host.Substring(0, colon);
        }
        // With no colon or a non-numeric tail the port falls back to defaultPort and the colon
        // text stays in the host, so "srv/" gives "srv" and "srv:abc" gives "srv:abc", both with
        // the default port.
        port = defaultPort;
        return host.TrimEnd('/');
    }

    //登录（登录 注册 游客升级 获取验证码 设置密码）
    public void Login(string serverIp, string account, string password, AccountType accountType, GameQuickLogin gameQuickLogin,
        TemplateEnum templateEnum, string personID = "", string personName = "", string verifycode = "")
    {
        // Inputs are saved before the reachability check, so even when the method stops early they
        // replace the pending values.
        mAccount = account;
        mPassword = password;
        mAccountType = accountType;
        mPersonID = personID;
        mPersonName = personName;
        mVerifycode = verifycode;
        mQuickLogin = gameQuickLogin;
        mTemplate = templateEnum;
        mServerIp = serverIp;

        // With no network the method stops after a popup; nothing is queued for later.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("NetworkError"));
            return;
        }

        // An open peer runs the operation now; otherwise the Connected event runs it through
        // LoginQuick once ConnectServer succeeds.
        if (mPeer != null)
        {
            LoginQuick();
        }
        else
        {
            ConnectServer(serverIp);
        }
    }

    private void LoginQuick()
    {
        // Dispatches on the saved mode using the saved fields; a mode with no case here, such as
        // the default 0, sends nothing.
        switch (mQuickLogin)
        {
            case GameQuickLogin.FillAccountRegister:
                Register(mAccount, mPassword, mPersonID, mPersonName, mVerifycode, mAccountType);
                break;
            case GameQuickLogin.TouristUpgrade:
                PreAccountUpgrade(mAccount, mPassword, mAccountType, mGuestAccount);
                break;
            case GameQuickLogin.GameLogin:
                PreLogin(mAccount, mPassword, mAccountType);
                break;
            case GameQuickLogin.RegisterUpgrade:
                RegisterAndUpgrade(mAccount, mPassword, mPersonID, mPersonName, mVerifycode, mAccountType);
                break;
            case GameQuickLogin.GetVerifycode:
                // The account string is sent as both the account and the phone number.
                PreGetVerifycode(mAccount, mAccount, mTemplate);
                break;
            case GameQuickLogin.ChangePassword:
                PreChangePassword(mAccount, mVerifycode, mPassword);
                break;
        }
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    public void PreGetVerifycode(string account, string phoneNumber, TemplateEnum templateEnum)
    {
        // The reply is handled by OnGetVerifycode.
        ReqGetVerifycode request = new ReqGetVerifycode();
        request.phoneNumber = phoneNumber;
        request.account = account;
        request.templateEnum = templateEnum;
        
        Debug.Log("PreGetVerifycode........................" + request.account + " " +request.phoneNumber + " " + request.templateEnum);
        
        RequestAndReceive<ReqGetVerifycode, AckGetVerifycode>(request, OnGetVerifycode);
    }

    /// <summary>
    /// 游客升级
    /// </summary>
    public void GuestAccount(string account, string password, AccountType accountType, string guestID, string serverIp,
        GameQuickLogin gameQuickLogin)
    {
        // Unlike Login, this leaves mServerIp, mTemplate and the registration fields unchanged.
        mQuickLogin = gameQuickLogin;
        mAccount = account;
        mPassword = password;
        mGuestAccount = guestID;
        mAccountType = accountType;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("NetworkError"));
            return;
        }

        // Without a peer the chosen mode decides what LoginQuick runs after the connect; with a
        // peer the upgrade runs directly, whatever mode was passed.
        if (null == mPeer)
        {
            ConnectServer(serverIp);
            return;
        }

        PreAccountUpgrade(account, password, accountType, guestID);
    }

    /// <summary>
    /// 账户升级
    /// </summary>
    private void PreAccountUpgrade(string account, string password, AccountType accountType, string guestID)
    {
        // The anonymous object bundles this instance and the arguments, so both nested callbacks
        // read the same values.
        var ackAction = new
        {
            This = this,
            accountID = account,
            password = password,
            accountType = accountType,
            guestID = guestID
        };

        var request = new ReqPreAccountUpgrade()
        {
            account_id = ackAction.accountID,
            accountType = ackAction.accountType
        };
        Debug.Log("PreAccountUpgrade account_id:" + request.account_id);

        ackAction.This.RequestAndReceive(
            request,
            (AckPreAccountUpgrade ack) =>
            {
                // Listeners get every pre-upgrade reply first, including codes the switch below
                // ignores.
                ackAction.This.OnUpgradeEvent.Invoke(ack);
                Debug.Log("PreAccountUpgrade error_code:" + ack.error_code);

                switch (ack.error_code)
                {
                    case AccountUpgradeError.UpGradeSuccess:
                        var req = new ReqAccountUpgrade();
                        req.account_id = ackAction.accountID;
                        // The password is hashed with the server-supplied salt, and BCrypt gives
                        // the same digest for the same password and salt.
                        req.account_digest = BCrypt.Net.BCrypt.HashPassword(ackAction.password, ack.salt);
                        req.accountType = ackAction.accountType;
                        req.guest_id = ackAction.guestID;

                        Debug.Log("req." + req.account_id + " " + req.accountType + " " + req.guest_id);

                        ackAction.This.RequestAndReceive(
                            req,
                            (AckAccountUpgrade ackAccountUpgrade) =>
                            {
                                Debug.Log("AccountUpgrade error_code:" + ackAccountUpgrade.error_code);
                                switch (ackAccountUpgrade.error_code)
                                {
                                    case AccountUpgradeError.UpGradeSuccess:
                                        UIManager.ShowPopup(PopupType.HintPopup,
                                            StringManager.GetString("UpgradeSuccess"));
                                        //清除游客账户
                                        PlayerPrefData.GuestAccount = String.Empty;
                                        PlayerPrefData.AccountType = (int) ackAction.accountType;
                                        //判断账户类型
                                        if (ackAction.accountType == AccountType.SelreZoAccount)
                                        {
                                            // For the own-account type the saved password is the
                                            // salted hash, not the plain text; PreLogin recognises
                                            // it by its salt prefix and does not hash it again.
                                            PlayerPrefData.SelreZoAccount = ackAction.accountID;
                                            PlayerPrefData.SelreZoPassword = req.account_digest;
                                            PlayerPrefData.AccountUserName = ackAction.accountID;
                                        }
                                        else if (ackAction.accountType == AccountType.GameCenterAccount ||
                                                 ackAction.accountType == AccountType.GooglePlayAccount)
                                        {
                                            // Platform accounts save the display name from Unity's
                                            // Social API instead of the account id.
                                            PlayerPrefData.AccountUserName = Social.localUser.userName;
                                        }
                                        else if (ackAction.accountType == AccountType.FacebookAccount)
                                        {
                                            PlayerPrefData.AccountUserName = GlobalData.FacebookUsername;
                                        }
                                        break;
                                    case AccountUpgradeError.EquipmentError:
                                        UIManager.ShowPopup(PopupType.HintPopup,
                                            StringManager.GetString("Existguestid"));
                                        break;
                                }

                                // Fired for every second-step reply, after any popup and saved
                                // data.
                                ackAction.This.OnAccountUpgradeEvent.Invoke(ackAccountUpgrade);
                            });
                        break;
                    // Any other pre-upgrade code reaches listeners only through OnUpgradeEvent.
                    case AccountUpgradeError.EquipmentError:
                        UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("Existguestid"));
                        break;
                }
            }
        );
    }

    /// <summary>
    /// 设置密码
    /// </summary>
    public void ChangePassword(string account, string verifycode, string newPassword, string serverIp)
    {
        // Same pattern as Login: the change is queued in the fields and runs now or after the
        // connect.
        mAccount = account;
        mVerifycode = verifycode;
        mPassword = newPassword;
        mQuickLogin = GameQuickLogin.ChangePassword;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("NetworkError"));
            return;
        }

        if (mPeer != null)
        {
            PreChangePassword(account, verifycode, newPassword);
        }
        else
        {
            ConnectServer(serverIp);
        }
    }

    private void PreChangePassword(string account, string verifycode, string newPassword)
    {
        var ackAction = new
        {
            accountID = account,
            newPassword = newPassword,
            This = this,
        };

        // The verification code is checked in this first step; the new password is not sent until
        // the check passes.
        var preRequest = new ReqPreChangePassword()
        {
            account_id = ackAction.accountID,
            verifycode = verifycode,
        };
        Debug.Log("PreChangePassword:............." + preRequest.account_id);

        RequestAndReceive(
            preRequest,
            (AckPreChangePassword ackPreChangePassword) =>
            {
                Debug.Log("套盐 error_code:" + ackPreChangePassword.error_code);
                switch (ackPreChangePassword.error_code)
                {
                    case ChangePasswordError.VerificationSucceeded:
                        var request = new ReqChangePassword();
                        request.account_id = ackAction.accountID;
                        // The new password is hashed with the salt from the verification reply, so
                        // only the hash is sent.
                        request.newPassword = BCrypt.Net.BCrypt.HashPassword(ackAction.newPassword, ackPreChangePassword.salt);
                        Debug.Log("setPassWord:............." + request.account_id);
                        ackAction.This.RequestAndReceive(request, (AckChangePassword ackChangePassword) =>
                        {
                            Debug.Log("设置密码 error_code:" + ackChangePassword.error_code);
                            if (ackChangePassword.error_code == ChangePasswordError.VerificationSucceeded)
                            {
                                // The saved password becomes the new hash, in the form PreLogin
                                // expects for a saved login.
                                PlayerPrefData.SelreZoAccount = ackAction.accountID;
                                PlayerPrefData.SelreZoPassword = request.newPassword;
                                UIManager.ShowPopup(PopupType.HintPopup, "ChangePasswordSuccess");
                            }

                            // Raised for every reply to the second step, success or not.
                            ackAction.This.OnChangePasswordEvent.Invoke(ackChangePassword.error_code);
                        });
                        break;
                    default:
                        // Any verification result other than success ends the flow here without a
                        // second request.
                        ackAction.This.OnVerificationErrorEvent.Invoke(ackPreChangePassword.error_code);
                        break;
                }
            });
    }

    private void OnClientPeerEvent(PeerEventType type, IPeer peer)
    {
        switch (type)
        {
            case PeerEventType.Connected:
                // The peer must be stored before LoginQuick runs, because every request goes
                // through mPeer.
                mPeer = peer;
                LoginQuick();
                //防止重连失败的时候界面会一直在
                UIManager.CloseUI(UIInfo.UILockPanel);
                break;
            case PeerEventType.ConnectFailed:
                // Failures while the client is still retrying are ignored; only the last one
                // reaches listeners and the user.
                if (!mClient.IsRetrying())
                {
                    OnSocketStateEvent.Invoke(type);
                    UIManager.CloseUI(UIInfo.UILockPanel);
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("ConnectError"));
                }
                break;
            case PeerEventType.Disconnected:
                // Clearing the peer makes the next entry point reconnect instead of sending on a
                // closed peer.
                mPeer = null;
                break;
            case PeerEventType.Reconnecting:
                UIManager.ShowUI(UIInfo.UILockPanel, true);
                break;
            // mPeer is not reassigned here, and the pending operation is not run again.
            case PeerEventType.Reconnected:
                UIManager.CloseUI(UIInfo.UILockPanel);
                break;
            // Finalized closes the lock panel and shows the OutTime popup.
            case PeerEventType.Finalized:
                UIManager.CloseUI(UIInfo.UILockPanel);
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("OutTime"));
                break;
        }
    }

    /// <summary>
    /// 三方登录
    /// </summary>
    /// <param name="account"></param>
    /// <param name="password"></param>
    /// <param name="accountType"></param>
    private void PreLogin(string account, string password, AccountType accountType)
    {
        // The first step sends only the account and device details; the password stays local until
        // the salt arrives.
        var request = new ReqPreLogin()
        {
            account = account,
            accountType = accountType,
            ip = Network.player.ipAddress,
            Platform = Application.platform.ToString(),
            model = SystemInfo.deviceModel,
            system_version = SystemInfo.operatingSystem,
        };
        Debug.Log("Platform:" + request.Platform + " model:" + SystemInfo.deviceModel + " system_version:" +
                  request.system_version + " ip:" + request.ip);
        Debug.Log("PreLogin account:" + request.account + " accountType:" + request.accountType);

        bool isSent = RequestAndReceive(
            request,
            (AckPreLogin ackPreLogin) =>
            {
                // Every pre-login reply reaches listeners before the error check.
                OnPreLoginEvent.Invoke(ackPreLogin);
                if (ackPreLogin.error_code != LoginError.Correct)
                {
                    if (ackPreLogin.error_code == LoginError.LoginFailed)
                    {
                        Debug.Log("登陆失败");
                    }
                    return;
                }

                //游客使用游客账号登录
                if (ackPreLogin.accountType == AccountType.TouristAccount ||
                    ackPreLogin.accountType == AccountType.GuestAccount)
                {
                    // Reassigning the captured parameter means the login request and the saved
                    // user name below both use the server's guest id.
                    account = ackPreLogin.guest_id;
                    Debug.Log("guestID:" + ackPreLogin.guest_id);
                }

                // The device keeps the account's salted hash, not the password; a saved login
                // holds that hash already.
                if (!password.StartsWith(ackPreLogin.salt))
                {
                    // A BCrypt hash begins with the salt it was made from, so a saved hash made
                    // with this salt skips this step and is not hashed twice; the reassignment
                    // also changes the captured password that is saved later.
                    password = BCrypt.Net.BCrypt.HashPassword(password, ackPreLogin.salt);
                }

                // The digest is a second BCrypt hash of the salted hash with the server timestamp
                // appended, e.g. hash H and timestamp 1700 are hashed as "H1700"; EncryptStr picks
                // a new random salt each time, so the digest differs between attempts.
                var loginRequest = new ReqLogin()
                {
                    account = account,
                    digest = EncryptStr(password, ackPreLogin.timestamp),
                    deviceModel = SystemInfo.deviceModel,
                    version = Utility.GetClientVersion()
                };
                Debug.Log("[login] account = " + loginRequest.account + " deviceModel = " +
                          loginRequest.deviceModel);

                RequestAndReceive(
                    loginRequest,
                    (AckLogin ackLogin) =>
                    {
                        Debug.Log("login error_code:" + ackLogin.error_code);
                        OnLoginEvent.Invoke(ackLogin.error_code);
                        switch (ackLogin.error_code)
                        {
                            //获取WorldAgent的IP端口和Token
                            case LoginError.Correct:
                                // The world-server address, id and token from this reply go to
                                // PlayerManager, which takes over from the login server.
                                Singleton<PlayerManager>.Instance.Connect(ackLogin.worldsvr_ip, ackLogin.worldsvr_port,
                                    ackLogin.id, ackLogin.token, ackPreLogin.accountType);
                                Debug.Log("获取WorldAgent的的IP端口：" + ackLogin.worldsvr_ip + " " +
                                          ackLogin.worldsvr_port);
                                PlayerPrefData.AccountType = (int) ackPreLogin.accountType;
                                // The saved name defaults to the account, which for guests is the
                                // guest id; platform account types overwrite it below.
                                PlayerPrefData.AccountUserName = account;
                                if (ackPreLogin.accountType == AccountType.SelreZoAccount)
                                {
                                    PlayerPrefData.SelreZoAccount = account;
                                    // Saves the hash computed above, not the typed password.
                                    PlayerPrefData.SelreZoPassword = password;
                                }
                                else if (ackPreLogin.accountType == AccountType.GameCenterAccount ||
                                         ackPreLogin.accountType == AccountType.GooglePlayAccount)
                                {
                                    PlayerPrefData.AccountUserName = Social.localUser.userName;
                                }
                                else if (ackPreLogin.accountType == AccountType.FacebookAccount)
                                {
                                    PlayerPrefData.AccountUserName = GlobalData.FacebookUsername;
                                }
                                else if (ackPreLogin.accountType == AccountType.TouristAccount)
                                {
                                    // Only TouristAccount saves its guest id; GuestAccount logins
                                    // do not.
                                    PlayerPrefData.GuestAccount = ackPreLogin.guest_id;
                                }

                                // The login connection is closed once the world-server handoff has
                                // started.
                                mPeer.Close(true);
                                break;
                            case LoginError.LoginFailed:
                                Debug.Log("登陆失败");
                                break;
                            //账户被锁定
                            case LoginError.Locked:
                                Debug.Log("账户被锁定");
                                break;
                            case LoginError.PasswordError:
                                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("AccountOrPasswordError"));
                                break;
                            //服务器满
                            case LoginError.ServerBusy:
                                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("ServerFull"));
                                break;
                            //客户端错误
                            case LoginError.UnrecognizedClient:
                                UIManager.ShowPopup(PopupType.HintPopup,
                                    StringManager.GetString("ClientVersionError"));
                                break;
                        }
                    });
            });

        // isSent is false when there is no peer or the peer refused the send; only then is
        // OnPingStateEvent raised.
        if (!isSent)
        {
            OnPingStateEvent.Invoke();
            Debug.Log("PreLogin send failed");
        }
    }

    //账户注册
    public void Register(string account, string password, string personID, string personName, string verifycode,
        AccountType accountType)
    {
        // The register reply arrives in this callback. On success it signs in at once with the
        // typed password and the own-account type, whatever accountType was passed.
        PreRegister(account, password, personID, personName, verifycode, accountType,
            (AckRegister ackRegister) =>
            {
                Debug.Log("Register result:" + ackRegister.error_code);
                OnAccountEvent.Invoke(ackRegister.error_code);
                if (ackRegister.error_code == AccountError.Success)
                {
                    PreLogin(account, password, AccountType.SelreZoAccount);
                    return;
                }

                // Failures are only logged here; codes with no text are skipped.
                var errorText = GetRegisterErrorText(ackRegister.error_code);
                if (errorText != null)
                {
                    Debug.Log(errorText);
                }
            });
    }

    //注册后升级游客账户
    private void RegisterAndUpgrade(string account, string password, string personID, string personName,
        string verifycode, AccountType accountType)
    {
        // On success the guest upgrade runs next, using the saved fields and the guest id in
        // PlayerPrefData; failures are shown as popups instead of logged.
        PreRegister(account, password, personID, personName, verifycode, accountType,
            (AckRegister ackRegister) =>
            {
                Debug.Log("Register result:" + ackRegister.error_code);
                if (ackRegister.error_code == AccountError.Success)
                {
                    // The m-fields match the parameters when LoginQuick is the caller, since it
                    // passes those same fields.
                    GuestAccount(mAccount, mPassword, mAccountType, PlayerPrefData.GuestAccount, mServerIp,
                        GameQuickLogin.RegisterUpgrade);
                }
                else
                {
                    var errorText = GetRegisterErrorText(ackRegister.error_code);
                    if (errorText != null)
                    {
                        UIManager.ShowPopup(PopupType.HintPopup, errorText);
                    }
                }

                // Listeners are told after the upgrade has started or the error has been shown.
                OnAccountEvent.Invoke(ackRegister.error_code);
            });
    }

    private void PreRegister(string account, string password, string personID, string personName,
        string verifycode, AccountType accountType, Action<AckRegister> onRegister)
    {
        // Only the account goes in the first request; the reply supplies the salt used to hash the
        // password.
        var request = new ReqPreRegister()
        {
            account = account,
        };
        Debug.Log("PreRegister account:" + request.account);

        RequestAndReceive(
            request,
            (AckPreRegister ack) =>
            {
                switch (ack.error_code)
                {
                    case AccountError.Success:
                        var req = new ReqRegister()
                        {
                            account = account,
                            accountType = accountType,
                            password = BCrypt.Net.BCrypt.HashPassword(password, ack.salt),
                            personID = personID,
                            personName = personName,
                            verifycode = verifycode
                        };
                        Debug.Log("ReqRegister account:" + req.account + " accountType:" + req.accountType +
                                  " personID:" + req.personID + " personName:" + req.personName);
                        // The caller's callback receives the register reply, which is where
                        // Register and RegisterAndUpgrade differ.
                        RequestAndReceive(req, onRegister);
                        break;
                    // An existing account is only logged, with no popup; codes not listed here do
                    // nothing in this switch.
                    case AccountError.AccountExist:
                        Debug.Log("账户已存在");
                        break;
                    case AccountError.AccountFormatError:
                        UIManager.ShowPopup(PopupType.HintPopup, GetRegisterErrorText(AccountError.AccountFormatError));
                        break;
                }

                // Raised for every pre-register reply, after the second request (if any) has been
                // sent but before its reply arrives.
                OnRegisterEvent.Invoke(ack);
            });
    }

    /// <summary>
    /// Returns a fixed Chinese message for the listed codes and null for any other, Success
    /// included, so callers check for null.
    /// </summary>
    private static string GetRegisterErrorText(AccountError error)
    {
        switch (error)
        {
            case AccountError.AccountExist:
                return "账户已存在";
            case AccountError.AccountFormatError:
                return "账户格式错误";
            case AccountError.AccountOrPasswordError:
                return "用户密码错误";
            case AccountError.VerificationError:
                return "验证码错误";
            case AccountError.PhoneNumberError:
                return "手机号错误";
            case AccountError.PhoneNumberExist:
                return "手机号已绑定";
            default:
                return null;
        }
    }

    //是否合法字符
    public bool AssertNonItemLegality(string item)
    {
        // The pattern is anchored only at the start: the text must begin with lowercase letters,
        // then uppercase letters, optional digits and one '_' or '.', and anything may follow.
        // "abC1_x" matches, "Abc_" does not.
        Regex stringPattern = new Regex(@"^([a-z]+[A-Z]+[0-9]*[_.])");
        return stringPattern.IsMatch(item);
    }

    //邮箱是否合法
    public bool CheckEmail(string email)
    {
        return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    //账号是否合法
    public bool CheckaccountFormat(string account)
    {
        //            1.6到16位（字母，数字，下划线，减号）
        Regex stringPattern = new Regex(@"^[a-zA-Z0-9_-]{6,16}$");

        // These length checks repeat the 6 to 16 limit of the pattern, and a null account throws
        // on Length. "user_01" passes, while "abc12" (5 characters) and "abc 123" (space) fail.
        if (account.Length > 16)
        {
            return false;
        }

        if (account.Length < 6)
        {
            return false;
        }

        return stringPattern.IsMatch(account);
    }


    string EncryptStr(string hashedPassword, long count)
    {
        // BCrypt makes its own random salt here, so equal inputs give a different string on each
        // call.
        return BCrypt.Net.BCrypt.HashPassword(hashedPassword + count);
    }

    public bool RequestAndReceive<RequestT, AckT>(RequestT request, Action<AckT> onRsp)
        where RequestT : IMessage where AckT : IMessage<AckT>, new()
    {
        // Without an open peer nothing is sent, the callback never runs and false is returned;
        // PreLogin checks that result.
        if (mPeer == null)
        {
            Debug.LogError("connet error!");
            return false;
        }

        return mPeer.RequestAndReceive<RequestT, AckT>(request, onRsp, 10f, null);
    }

    private void OnGetVerifycode(AckGetVerifycode ack)
    {
        // Listeners get the code first; the switch below only logs, and unlisted codes produce no
        // log.
        OnVerifyCodeEvent.Invoke(ack.error_code);
        switch (ack.error_code)
        {
            case VerifyCodeError.Success:
                Debug.Log("ack.error_code ............." + ack.error_code);
                break;
            case VerifyCodeError.PhoneNumberError:
                Debug.Log("phone number error:" + ack.error_code);
                break;
            case VerifyCodeError.SendFailed:
                Debug.Log("send verifycode failed:" + ack.error_code);
                break;
            case VerifyCodeError.SendTooOften:
                Debug.Log("send verifycode too often:" + ack.error_code);
                break;
        }
    }
}

using Protocols;

/// <summary>
/// Logging in again after the world connection was lost (PlayerManager's reconnect popup), with the
/// account the last login saved in PlayerPrefData.
/// </summary>
public class LoginManager
{
    /// <summary>A login deferred until the Login scene has loaded; MySceneManager resumes it there.</summary>
    public class PendingLogin
    {
        public bool hasPending;

        // Account and e-mail logins log in again at once; the sign-in platforms go through the login panel.
        public void Resume()
        {
            var type = (AccountType)PlayerPrefData.AccountType;
            if (type == AccountType.SelreZo)
            {
                Login(PlayerPrefData.SelreZoAccount, PlayerPrefData.SelreZoPassword, type);
            }
            else if (type == AccountType.Guest && !string.IsNullOrEmpty(PlayerPrefData.GuestAccount))
            {
                Login(PlayerPrefData.GuestAccount, string.Empty, type);
            }
            else
            {
                UIManager.ShowUI(UIInfo.LoginPanel, true);
            }
        }

        private static void Login(string account, string password, AccountType type)
        {
            SingletonTemplate<ServerConnectManager>.Instance.Login(PlayerPrefData.Ip, account, password, type,
                ServerConnectManager.GameQuickLogin.GameLogin, default(TemplateEnum));
        }
    }

    // throughLoginScene: load the Login scene first and log in there.
    public void Reconnect(bool throughLoginScene)
    {
        Singleton<PlayerManager>.Instance.LoginAfterDisconnect();
        var pending = SingletonTemplate<PendingLogin>.Instance;
        if (throughLoginScene)
        {
            pending.hasPending = true;
            SingletonTemplate<MySceneManager>.Inst().LoadScene(SceneType.Login);
        }
        else
        {
            pending.Resume();
        }
    }
}

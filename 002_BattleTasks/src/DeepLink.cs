using Firebase;
using Firebase.DynamicLinks;
using UnityEngine;

public class DeepLink : MonoBehaviour
{
    private static DeepLink instance;
    private long m_fromFriendID = 0;
    private long m_numPlayerID = 0;
    private long m_numTeamID = 0;
    private bool addFirebaseEvent = false;

    private static System.Action okPressAction;
    public static DeepLink Instance
    {
        get
        {
            return instance;
        }
    }

    private void Start()
    {
        instance = this;
        addFirebaseEvent = true;
        try
        {
            Firebase.Invites.FirebaseInvites.InviteReceived += OnInviteReceived;
        }
        catch (System.Exception)
        {
            addFirebaseEvent = false;
            Debug.LogError("invite not recvd, has firebase crashlytics been set up?");
        }
    }

    private void Update()
    {
    }

    private void OnInviteReceived(object sender, Firebase.Invites.InviteReceivedEventArgs args)
    {
        Debug.LogError(args.DeepLink);
        string deepLink = args.DeepLink.ToString();

        string[] tokens = new System.Uri(deepLink).Query.Substring(1).Split('&');
        long playerID = 0;
        long teamID = 0;
        long teamCode = 0;
        for (int i = 0; i < tokens.Length; i++)
        {
            string token = tokens[i];
            if (token.StartsWith("friend") && !token.EndsWith("="))
            {
                playerID = long.Parse(token.Substring(token.LastIndexOf("=") + 1));
                Debug.LogError("friend = " + playerID);
            }
            else if (token.StartsWith("gameteam") && !token.EndsWith("="))
            {
                teamID = long.Parse(token.Substring(token.LastIndexOf("=") + 1));
                Debug.LogError("等隊伍 = " + teamID);
            }
            else if (token.StartsWith("code") && !token.EndsWith("="))
            {
                teamCode = long.Parse(token.Substring(token.LastIndexOf("=") + 1));
                Debug.LogError("等隊伍.CODE = " + teamCode);
            }
        }

        m_numPlayerID = 0;
        m_fromFriendID = 0;
        m_numTeamID = 0;

        if (playerID != 0)
        {
            m_numPlayerID = teamCode;
            m_fromFriendID = playerID;
            if (MySceneManager.Instance.m_currentSceneType == SceneType.Main)
            {
                InviteStart();
            }
        }

        if (teamID != 0)
        {
            m_numPlayerID = teamCode;
            m_numTeamID = teamID;
            if (MySceneManager.Instance.m_currentSceneType == SceneType.Main)
            {
                InviteStart();
            }
        }
    }

    public void InviteStart()
    {
        if (m_numPlayerID == 0)
        {
            return;
        }

        System.TimeSpan phoneTimeSpan = System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        System.TimeSpan timeSpan = new System.TimeSpan(((long)phoneTimeSpan.TotalMilliseconds - m_numPlayerID) * System.TimeSpan.TicksPerMillisecond);

        if (timeSpan.TotalMinutes > 5)
        {
            if (okPressAction == null)
            {
                okPressAction = OkPressFunction;
            }
            UIManager.ShowPopup(PopupType.OneButton, StringManager.GetString("80834"),
                okPressAction);
            return;
        }

        if (m_fromFriendID != 0)
        {
            PlayerManager.Instance.ReqAddFriend(m_fromFriendID);
        }

        if (m_numTeamID != 0)
        {
            PlayerManager.Instance.ReqJoinTeam(m_numTeamID);
        }

        m_fromFriendID = 0;
        m_numTeamID = 0;
        m_numPlayerID = 0;
    }

    public void TeamInvite()
    {
        DynamicLinkComponents newGameDynamicLinkComponents = null;
        if (addFirebaseEvent)
        {
            string linkurl = string.Format("https://selrovia.page.link/gameteam?friend={0}&gameteam={1}&type=5&code={2}", 0, GlobalData.TeamID, (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds);
            newGameDynamicLinkComponents = new DynamicLinkComponents(
                    new System.Uri(linkurl),
                    "https://selrovia.page.link"
            );
        }
        else
        {
            return;
        }

        newGameDynamicLinkComponents.AndroidParameters = new AndroidParameters("com.zentadex.kartenmatch.nortador");

#if !NATION_CN
        newGameDynamicLinkComponents.IOSParameters = new IOSParameters("com.zentadex.kartenmatch.nortador")
        {
            AppStoreId = "1248016039"
        };
#endif

        Debug.LogError(newGameDynamicLinkComponents.LongDynamicLink);

        ShareInvite(newGameDynamicLinkComponents.LongDynamicLink, StringManager.GetString("80890"));
    }

    public void FriendInvite()
    {
        DynamicLinkComponents newGameDynamicLinkComponents = null;
        if (addFirebaseEvent)
        {
            string linkurl = string.Format("https://selrovia.page.link/gameteam?friend={0}&gameteam={1}&type=5&code={2}", Singleton<PlayerManager>.Instance.PlayerID, 0, (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds);

            newGameDynamicLinkComponents = new DynamicLinkComponents(
                    new System.Uri(linkurl),
                    "https://selrovia.page.link"
            );
        }
        else
        {
            return;
        }

        newGameDynamicLinkComponents.AndroidParameters = new AndroidParameters("com.zentadex.kartenmatch.nortador");

#if !NATION_CN
        newGameDynamicLinkComponents.IOSParameters = new IOSParameters("com.zentadex.kartenmatch.nortador")
        {
            AppStoreId = "1248016039"
        };
#endif

        Debug.LogError(newGameDynamicLinkComponents.LongDynamicLink + " " + StringManager.GetString("80893"));

        ShareInvite(newGameDynamicLinkComponents.LongDynamicLink, StringManager.GetString("80893"));
    }


    private void ShareInvite(System.Uri url, string String80893)
    {

        using (var intentClass = new AndroidJavaClass("android.content.Intent"))
        using (var intentObject = new AndroidJavaObject("android.content.Intent"))
        {
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Invite");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), String80893 + "\n" + url.ToString());
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_HTML_TEXT"), String80893);

            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var unity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share via"))
                unity.Call("startActivity", chooser);
        }
    }

    private static void OkPressFunction()
    {
        UIManager.CloseUI(UIInfo.ErrorPopup);
    }
}

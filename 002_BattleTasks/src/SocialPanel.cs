/*
 * Runs a social screen with three tabbed lists (friends, friend applications and recommended
 * players) plus a pop-up panel for adding a friend by numeric id. Tab toggles show one list panel,
 * hide the others and send a list request to the server through PlayerManager. Every list reply
 * comes back to OnFriendListReceived, which clears the panel's content and builds one row per
 * player. Friend operations (add, accept, refuse) go through ProcessFriend, and OnProcessFriend
 * picks which list to request again from the error code and the operation. Red dots on the tabs
 * are kept in PlayerPrefData flags and updated both by server news pushed while the panel is shown
 * and by comparing application counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Google.Protobuf.Collections;
using UnityEngineExt;

/// <summary>
/// UI controller for the social screen; Create must run once before Show, because Show and every
/// handler use the transforms, prefabs and popup action lists that Create fills in.
/// </summary>
public class SocialPanel : UIControllerBase
{

    private Transform m_Transform_FriendList;
    private Transform m_Transform_FriendRedNotice;
    private Transform m_Transform_FriendApplyList;
    private Transform m_Transform_FriendApplyRedNotice;
    private Transform m_Transform_RecommendList;
    private Transform m_Transform_AddFriendObj;
    private Transform m_Transform_FriendPanel;
    private Text m_Text_FriendTotalCount;
    private Transform m_Transform_FriendContent;
    private Transform m_Transform_FriendApplyPanel;
    private Transform m_Transform_FriendApplyContent;
    private Transform m_Transform_AddPanel;
    private Transform m_Transform_RecommendPanel;
    private Text m_Text_RecommendTotalCount;
    private Transform m_Transform_RecommendContent;
    private Transform m_Transform_InviteButton;
    private Transform m_Transform_Content;
    private Transform m_Transform_FriendTitle;
    private Transform m_Transform_FriendApplyTitle;
    private Transform m_Transform_SearchInput;
    private Transform m_Transform_SearchButton;
    
    private Button m_Button_Back;
    
    private GameObject m_GameObject_FriendItem;
    private GameObject m_GameObject_FriendInfoItem;
	
	/// <summary>
	/// Last friend list received, or last one passed in by SendReq's recommend path; recommended
	/// rows are checked against it to mark which players are already friends.
	/// </summary>
	private RepeatedField<Protocols.FriendData> m_RepeatedField_FriendData;
	/// <summary>
	/// Maps a friend's player id to its row in the friend list, so a chat message pushed for that
	/// id can update the row's unread badge; it is cleared each time the friend list is rebuilt.
	/// </summary>
	private Dictionary<long, GameObject> m_DictionaryForItem = new Dictionary<long, GameObject>();
	/// <summary>
	/// Last recommended list received, kept so SendReq can rebuild the recommend rows after only
	/// the friend list has been refreshed.
	/// </summary>
	private RepeatedField<Protocols.FriendData> m_RepeatedFieldForRecommend;
    /// <summary>
    /// Actions offered in the user popup for an online friend; the other three lists are for
    /// non-friends, offline friends and the local player.
    /// </summary>
    private List<UserEventPopupType> m_ListForFriend = new List<UserEventPopupType>();
    private List<UserEventPopupType> m_ListForNoFriend = new List<UserEventPopupType>();
    private List<UserEventPopupType> m_ListForNoFriendFriend = new List<UserEventPopupType>();
    private List<UserEventPopupType> m_ListForNoFriendApply = new List<UserEventPopupType>();
    /// <summary>
    /// World y of the title group before it is moved off, used by Show to animate it back into
    /// place.
    /// </summary>
    private float m_FloatDefaultPosY;

    public override void Create()
    {
        // The background's AspectRatioFitter is enabled before base.Create runs.
        AspectRatioFitter aspectRatioFitter = this.transform.Find("Background/Image_Bg").GetComponent<AspectRatioFitter>();
        aspectRatioFitter.enabled = true;

        base.Create();

        // Each Find path has to match the panel's prefab hierarchy; a renamed child makes Find
        // return null and the following GetComponent call throws.
        m_Transform_FriendList = this.transform.Find("FriendListToggle");
        m_Transform_FriendRedNotice = this.m_Transform_FriendList.Find("Toggle0/Text_g/Image_DianHong");
        m_Transform_FriendApplyList = this.transform.Find("FriendApplyListToggle");
        m_Transform_FriendApplyRedNotice = this.m_Transform_FriendApplyList.Find("Toggle0/Text_g/Image_DianHong");
        m_Transform_RecommendList = this.transform.Find("RecommendListToggle");
        m_Transform_FriendPanel = this.transform.Find("FriendPanel");
        m_Text_FriendTotalCount = this.m_Transform_FriendPanel.Find("Text_x").GetComponent<Text>();
        m_Transform_FriendContent = this.m_Transform_FriendPanel.Find("Toggle0/Text_g/Sprite_BaoCun0/Image_BaiSe/PlayerInformation/ScrollView");
        m_Transform_FriendApplyPanel = this.transform.Find("FriendApplyPanel");
        m_Transform_FriendApplyContent = this.m_Transform_FriendApplyPanel.Find("Toggle0/Text_g/Sprite_BaoCun0/Image_BaiSe/PlayerInformation/ScrollView");
        m_Transform_RecommendPanel = this.transform.Find("RecommendPanel");
        m_Text_RecommendTotalCount = this.m_Transform_RecommendPanel.Find("Text_x").GetComponent<Text>();
        m_Transform_RecommendContent = this.m_Transform_RecommendPanel.Find("Toggle0/Text_g/Sprite_BaoCun0/Image_BaiSe/PlayerInformation/ScrollView");
        m_Transform_AddPanel = this.transform.Find("AddPanel");
        m_Transform_SearchInput = this.m_Transform_AddPanel.Find("Toggle0/Toggle1/InputField0");
        m_Transform_SearchButton = this.m_Transform_AddPanel.Find("Toggle0/Toggle1/Button_0");
        m_Button_Back = this.m_Transform_AddPanel.Find("Group/Toggle0/Background/Button_X").GetComponent<Button>();
        m_Transform_InviteButton = this.m_Transform_AddPanel.Find("Button_Invite");
        // The Group transform is the animated title block; m_FloatDefaultPosY below is read from
        // it.
        m_Transform_Content = this.transform.Find("Group");
        m_Transform_FriendTitle = this.m_Transform_Content.Find("FriendTitle");
        m_Transform_FriendApplyTitle = this.m_Transform_Content.Find("Toggle0/Text0");
        m_Transform_AddFriendObj = this.m_Transform_FriendTitle.Find("Button_Add");
        
        // Row prefabs are loaded once and cloned for each player row; SocialFriendItem is used for
        // friend and recommend rows, FriendInfoItem for application rows.
        m_GameObject_FriendItem = AssetManager.Load(ResourcePath.UIItemPath + "SocialFriendItem.prefab") as GameObject;
        m_GameObject_FriendInfoItem = AssetManager.Load(ResourcePath.UIItemPath + "FriendInfoItem.prefab") as GameObject;
        
        // Popup actions for an online friend: chat, delete or show info.
        m_ListForFriend.Add(UserEventPopupType.Chat);
        m_ListForFriend.Add(UserEventPopupType.DeleteFriend);
        m_ListForFriend.Add(UserEventPopupType.ShowPlayerInfo);

        m_ListForNoFriend.Add(UserEventPopupType.AddFriend);
        m_ListForNoFriend.Add(UserEventPopupType.ShowPlayerInfo);
        
        // An offline friend cannot be chatted with, so only delete and info are offered.
        m_ListForNoFriendFriend.Add(UserEventPopupType.DeleteFriend);
        m_ListForNoFriendFriend.Add(UserEventPopupType.ShowPlayerInfo);
        
        // Used when the clicked row is the local player, so only the info action is offered.
        m_ListForNoFriendApply.Add(UserEventPopupType.ShowPlayerInfo);

        // The handlers added here fire on every later change of each toggle, so setting isOn in
        // code runs them too.
        m_Transform_FriendList.GetComponent<Toggle>().onValueChanged.AddListener(OnFriendToggleChanged);
        m_Transform_FriendApplyList.GetComponent<Toggle>().onValueChanged.AddListener(OnFriendApplyToggleChanged);
        m_Transform_RecommendList.GetComponent<Toggle>().onValueChanged.AddListener(OnRecommendToggleChanged);
        this.m_Transform_AddFriendObj.GetComponent<Button>().onClick.AddListener(OnAddFriendClick);
        this.m_Transform_SearchButton.GetComponent<Button>().onClick.AddListener(OnSearchClick);
        this.m_Transform_AddPanel.GetComponent<Button>().onClick.AddListener(OnAddPanelClick);
        this.m_Button_Back.onClick.AddListener(OnAddPanelCloseClick);
        this.m_Transform_InviteButton.GetComponent<Button>().onClick.AddListener(OnInviteClick);

        UIManager.SetPanelToPop(m_Transform_AddPanel);
        
        // The resting y must be read before PanelTitleAnimation moves the group to -34, otherwise
        // Show would animate back to the hidden position.
        Vector3 pos = this.m_Transform_Content.transform.position;
        m_FloatDefaultPosY = pos.y;
        Utility.PanelTitleAnimation(m_Transform_Content, -34f, false);
    }

    /// <summary>
    /// Opens the screen on the friends tab, refreshes the tab red dots and starts listening for
    /// friend news; each Show must be matched by a Hide to remove that listener again.
    /// </summary>
    public override void Show()
    {
        base.Show();
        Utility.PanelTitleAnimation(m_Transform_Content, m_FloatDefaultPosY, true);

        // onValueChanged fires only when the value changes, so toggling off and on forces
        // OnFriendToggleChanged(true) to run even if the friends tab was already selected, which
        // reloads the friend list.
        m_Transform_FriendList.GetComponent<Toggle>().isOn = false;
        m_Transform_FriendList.GetComponent<Toggle>().isOn = true;

        StartCoroutine(RefreshRedNotice());
        this.m_Transform_AddPanel.gameObject.SetActive(false);
        // Hide removes this listener; without that, each reopening would add another one and one
        // news message would be handled several times.
        Singleton<PlayerManager>.Instance.onFriendNews.AddListener(OnFriendNews);
    }

    public override void Hide()
    {
        base.Hide();
        Utility.PanelTitleAnimation(m_Transform_Content, -34f, false);
        Singleton<PlayerManager>.Instance.onFriendNews.RemoveListener(OnFriendNews);
    }

    /// <summary>
    /// Coroutine that waits 0.1 seconds, then asks for the application list to set the applications
    /// red dot and sets the friends red dot from the stored flag.
    /// </summary>
    IEnumerator RefreshRedNotice()
    {
        yield return new WaitForSeconds(0.1f);

        Protocols.ReqFriendList reqf = new Protocols.ReqFriendList();
        reqf.list_type = Protocols.FriendListType.Apply;

        Singleton<PlayerManager>.Instance
            .RequestAndReceiveMessage<Protocols.ReqFriendList, Protocols.AckFriendList>(
                reqf, OnApplyListForNotice, 5f);

        // The friends dot comes only from the stored flag, which OnFriendNews sets to "1" when a
        // friend accepts while the friends tab is hidden and ShowFriendPanel resets to "0".
        if (PlayerPrefData.FriendSign == "1")
        {
            this.m_Transform_FriendRedNotice.gameObject.SetActive(true);
        }
        else
        {
            this.m_Transform_FriendRedNotice.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the applications dot when the server holds more applications than were last seen; for
    /// example, a stored FriendApplyCount of 2 and a reply with 3 entries sets the flag to "1" and
    /// shows the dot, while 2 or fewer clears it.
    /// </summary>
    void OnApplyListForNotice(Protocols.AckFriendList eventArgs)
    {
        if (eventArgs.friend_list.Count > PlayerPrefData.FriendApplyCount)
        {
            PlayerPrefData.FriendApplySign = "1";
            this.m_Transform_FriendApplyRedNotice.gameObject.SetActive(true);
        }
        else
        {
            PlayerPrefData.FriendApplySign = "0";
            this.m_Transform_FriendApplyRedNotice.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Public hook for other screens; it reloads the friend list through the same off-then-on
    /// toggle trick, but only while the friends panel is visible.
    /// </summary>
    public void RefreshFriendPanel()
    {
        if (this.m_Transform_FriendPanel.gameObject.activeSelf)
        {
            m_Transform_FriendList.GetComponent<Toggle>().isOn = false;
            m_Transform_FriendList.GetComponent<Toggle>().isOn = true;
        }
    }

    /// <summary>
    /// Handles friend news pushed by the server while the screen is shown: operation news reloads
    /// the visible list and updates tab dots, state news reloads the friend list, and message news
    /// updates one row's unread badge.
    /// </summary>
    void OnFriendNews(Protocols.NtfFriendNews data)
    {
        switch (data.news)
        {
            case Protocols.FriendNews.Operation:
                // Only the visible list is requested again; hidden lists are requested when their
                // tab is next opened.
                if (this.m_Transform_RecommendPanel.gameObject.activeSelf)
                {
                    SendReqForFriendList(Protocols.FriendListType.NoFriendApply);
                }
                else if (this.m_Transform_FriendPanel.gameObject.activeSelf)
                {
                    SendReqForFriendList(Protocols.FriendListType.Nomal);
                }
                else if (this.m_Transform_FriendApplyPanel.gameObject.activeSelf)
                {
                    SendReqForFriendList(Protocols.FriendListType.Apply);
                }

                // A new application lights the applications dot unless that tab is already open,
                // and an accepted request does the same for the friends dot.
                switch (data.friend_operation)
                {
                    case Protocols.FriendOperation.Add:
                        if (this.m_Transform_FriendApplyPanel.gameObject.activeSelf)
                        {
                            PlayerPrefData.FriendApplySign = "0";
                            this.m_Transform_FriendApplyRedNotice.gameObject.SetActive(false);
                        }
                        else
                        {
                            PlayerPrefData.FriendApplySign = "1";
                            this.m_Transform_FriendApplyRedNotice.gameObject.SetActive(true);
                        }
                        break;
                    case Protocols.FriendOperation.Accept:
                        if (this.m_Transform_FriendPanel.gameObject.activeSelf)
                        {
                            PlayerPrefData.FriendSign = "0";
                            this.m_Transform_FriendRedNotice.gameObject.SetActive(false);
                        }
                        else
                        {
                            PlayerPrefData.FriendSign = "1";
                            this.m_Transform_FriendRedNotice.gameObject.SetActive(true);
                        }
                        break;
                }
                break;
            case Protocols.FriendNews.State:
                if (this.m_Transform_FriendPanel.gameObject.activeSelf)
                {
                    SendReqForFriendList(Protocols.FriendListType.Nomal);
                }
                break;
            case Protocols.FriendNews.Message:
                // Message news only matters for the friend rows, so it is ignored while another
                // tab is open, and messages sent by the local player (matched by name) are ignored
                // too.
                if (!this.m_Transform_FriendPanel.gameObject.activeSelf)
                {
                    return;
                }

                if (data.name == Singleton<PlayerManager>.Instance.PlayerInfo.name)
                {
                    return;
                }

	            // Only friends with a row in the current list are updated; the indexer on
	            // MessageCount below expects an entry for that id to exist when the news arrives.
	            if (this.m_DictionaryForItem.ContainsKey(data.player_id))
	            {
	                GameObject gameObject_0 = this.m_DictionaryForItem[data.player_id];
	                Text textFriendNum = gameObject_0.transform.Find("Image_DianHong").Find("Text_shuLiang").GetComponent<Text>();
	                textFriendNum.transform.parent.gameObject.SetActive(true);
	                int int_0 = Singleton<PlayerManager>.Instance.MessageCount[data.player_id];
	                // The badge is capped at two digits: a count of 150 shows "99".
	                if (int_0 > 99)
	                    textFriendNum.text = 99.ToString();
	                else
	                {
	                    textFriendNum.text = int_0.ToString();
	                }
	            }
                break;
        }
    }

    /// <summary>
    /// Animates a text's font size to the given size over 0.2 seconds; DOTween tweens a local int
    /// copy, and OnUpdate writes that copy to text.fontSize each step, e.g. from 42 up to 60 when a
    /// tab is selected.
    /// </summary>
    void TweenFontSize(Text text, int size)
    {
        int fontSize = text.fontSize;
        DOTween.To(() => fontSize, (int value) =>
        {
            fontSize = value;
        }, size, 0.2f).OnUpdate(delegate()
        {
            text.fontSize = fontSize;
        });
    }

    /// <summary>
    /// Reads the add panel's input and sends an add request when it holds only the digits 0 to 9,
    /// writing an error message into the panel's Text_w otherwise.
    /// </summary>
    void SearchFriend()
    {
        bool flag = true;
        string text = this.m_Transform_SearchInput.GetComponent<InputField>().text;

        int i = 0;
        // The first character outside '0'..'9' stops the scan and blocks the request, so "12a" and
        // "-5" are both rejected with string 400040.
        while (i < text.Length)
        {
            if (text[i] < '0' || text[i] > '9')
            {
                this.m_Transform_AddPanel.Find("Text_w").GetComponent<Text>().text =
                    StringManager.GetString("400040");
                flag = false;
                break;
            }
            else
            {
                i++;
            }
        }

        if (flag)
        {
            // An empty input passes the digit scan with flag still true, so it is caught here and
            // gets string 400036 instead.
            if (text.Length <= 0)
            {
                this.m_Transform_AddPanel.Find("Text_w").GetComponent<Text>().text = StringManager.GetString("400036");
                Debug.LogError("Friend id is empty");
            }
            else
            {
                // long.Parse throws OverflowException for a digit string longer than a long can
                // hold, for example twenty nines.
                long l_0 = long.Parse(text);
                ProcessFriend(Protocols.FriendOperation.Add, l_0);

                // The panel closes as soon as the request is sent; the result is shown later as a
                // popup by OnProcessFriend.
                if (this.m_Transform_AddPanel.gameObject.activeSelf)
                {
                    this.m_Transform_AddPanel.gameObject.SetActive(false);
                }
            }
        }
    }

    void AcceptFriend(long friendId)
    {
        ProcessFriend(Protocols.FriendOperation.Accept, friendId);
    }

    void RefuseFriend(long friendId)
    {
        ProcessFriend(Protocols.FriendOperation.Cancel, friendId);
    }

    /// <summary>
    /// Sends one friend operation for a player id; the lambda captures op so that OnProcessFriend
    /// knows which operation the reply belongs to, because the reply is passed in without it.
    /// </summary>
    void ProcessFriend(Protocols.FriendOperation op, long friendId)
    {
        Protocols.ReqProcessFriend reqp = new Protocols.ReqProcessFriend();
        reqp.id = friendId;
        reqp.operation = op;

        Singleton<PlayerManager>.Instance
            .RequestAndReceiveMessage<Protocols.ReqProcessFriend, Protocols.AckProcessFriend>(
                reqp, (Protocols.AckProcessFriend ack) => OnProcessFriend(op, ack), 5f);
    }

    /// <summary>
    /// Acts on a friend operation reply by requesting affected lists again and showing a hint
    /// popup; error codes not listed in the switch only produce the log line.
    /// </summary>
    void OnProcessFriend(Protocols.FriendOperation op, Protocols.AckProcessFriend ack)
    {
        Debug.Log("ProcessFriend: " + op.ToString() + " error_code: " + ack.error_code.ToString());
        switch (ack.error_code)
        {
            case Protocols.FriendError.Success:
                // Accepting or refusing removes an entry from the applications list, so that list
                // is requested again if it is open.
                if (op == Protocols.FriendOperation.Accept || op == Protocols.FriendOperation.Cancel)
                {
                    RefreshFriendApplyList();
                }
                else if (op == Protocols.FriendOperation.Delete)
                {
                    // A deletion can change both the friend list and the friend markers on
                    // recommended rows, so whichever of those panels is visible is requested
                    // again.
                    if (this.m_Transform_FriendPanel.gameObject.activeSelf)
                    {
                        SendReqForFriendList(Protocols.FriendListType.Nomal);
                    }

                    if (this.m_Transform_RecommendPanel.gameObject.activeSelf)
                    {
                        SendReqForFriendList(Protocols.FriendListType.NoFriendApply);
                    }
                }

                // Success popups are shown only for add and delete; accept and refuse give
                // feedback by the applications list being rebuilt instead.
                if (op == Protocols.FriendOperation.Add || op == Protocols.FriendOperation.Delete)
                {
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("FriendProcessSuccess"), null, null, false);
                }
                break;
            case Protocols.FriendError.NotExist:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("FriendNotExist"), null, null, false);
                break;
            case Protocols.FriendError.FriendFull:
                string hint = string.Empty;
                // FriendFull has wording for add and accept only; for any other operation the
                // popup is shown with an empty string.
                if (op == Protocols.FriendOperation.Add)
                {
                    hint = StringManager.GetString("FriendFullOnAdd");
                }
                else if (op == Protocols.FriendOperation.Accept)
                {
                    hint = StringManager.GetString("FriendFullOnAccept");
                }
                UIManager.ShowPopup(PopupType.HintPopup, hint, null, null, false);
                break;
            case Protocols.FriendError.AlreadyFriend:
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("FriendAlreadyExist"), null, null, false);
                break;
        }
    }

    /// <summary>
    /// Public refresh for other screens: reloads the friend list if that panel is visible, or, if
    /// the recommend panel is visible, fetches the friend list only and rebuilds the recommend rows
    /// from the cached recommend list.
    /// </summary>
    public void SendReq()
    {
        if (this.m_Transform_FriendPanel.gameObject.activeSelf)
        {
            SendReqForFriendList(Protocols.FriendListType.Nomal);
        }
        else if (this.m_Transform_RecommendPanel.gameObject.activeSelf)
        {
            Protocols.ReqFriendList reqf = new Protocols.ReqFriendList();
            reqf.list_type = Protocols.FriendListType.Nomal;

            Singleton<PlayerManager>.Instance
                .RequestAndReceiveMessage<Protocols.ReqFriendList, Protocols.AckFriendList>(
                    reqf, OnFriendListForRecommend, 5f);
        }
    }

    void RefreshFriendApplyList()
    {
        if (this.m_Transform_FriendApplyPanel.gameObject.activeSelf)
        {
            SendReqForFriendList(Protocols.FriendListType.Apply);
        }
    }

    /// <summary>
    /// Opening the applications tab counts as reading them, so the flag and dot are cleared even
    /// when the panel is already open; in that case the method returns without requesting the list
    /// again.
    /// </summary>
    void ShowFriendApplyPanel()
    {
        PlayerPrefData.FriendApplySign = "0";
        this.m_Transform_FriendApplyRedNotice.gameObject.SetActive(false);
        if (this.m_Transform_FriendApplyPanel.gameObject.activeSelf)
        {
            return;
        }

        this.m_Transform_FriendApplyPanel.gameObject.SetActive(true);
        this.m_Transform_FriendPanel.gameObject.SetActive(false);
        this.m_Transform_RecommendPanel.gameObject.SetActive(false);
        this.m_Transform_AddPanel.gameObject.SetActive(false);
        SendReqForFriendList(Protocols.FriendListType.Apply);
        Debug.Log("ShowFriendApplyPanel");
    }

    /// <summary>
    /// Unlike the applications tab, this always requests the list, even when the recommend panel is
    /// already visible.
    /// </summary>
    void ShowRecommendPanel()
    {
        this.m_Transform_FriendApplyPanel.gameObject.SetActive(false);
        this.m_Transform_FriendPanel.gameObject.SetActive(false);
        this.m_Transform_AddPanel.gameObject.SetActive(false);
        this.m_Transform_RecommendPanel.gameObject.SetActive(true);
        SendReqForFriendList(Protocols.FriendListType.NoFriendApply);
        Debug.Log("ShowRecommendPanel");
    }

    /// <summary>
    /// Styles the friends tab label: selected tabs get white text tweened to size 60 and are made
    /// non-interactable so tapping them again cannot turn them off; deselected tabs fade to 30%
    /// alpha and shrink to 42.
    /// </summary>
    void OnFriendToggleChanged(bool bool_0)
    {
        Toggle toggle = this.m_Transform_FriendList.GetComponent<Toggle>();
        Text text = this.m_Transform_FriendList.GetComponentInChildren<Text>();
        this.m_Transform_FriendTitle.gameObject.SetActive(bool_0);
        if (bool_0)
        {
            TweenFontSize(text, 60);
            text.color = Color.white;
            toggle.interactable = false;
            ShowFriendPanel();
        }
        else
        {
            text.color = new Color(1f, 1f, 1f, 0.3f);
            TweenFontSize(text, 42);
            toggle.interactable = true;
        }
    }

    void OnFriendApplyToggleChanged(bool var_1)
    {
        Toggle toggle = this.m_Transform_FriendApplyList.GetComponent<Toggle>();
        Text text = this.m_Transform_FriendApplyList.GetComponentInChildren<Text>();
        this.m_Transform_FriendApplyTitle.gameObject.SetActive(var_1);
        if (var_1)
        {
            text.color = Color.white;
            TweenFontSize(text, 60);
            toggle.interactable = false;
            ShowFriendApplyPanel();
        }
        else
        {
            text.color = new Color(1f, 1f, 1f, 0.3f);
            TweenFontSize(text, 42);
            toggle.interactable = true;
        }
    }

    void OnRecommendToggleChanged(bool bool_0)
    {
        Toggle toggle = this.m_Transform_RecommendList.GetComponent<Toggle>();
        // The recommend tab switches the same title object that the applications tab uses.
        this.m_Transform_FriendApplyTitle.gameObject.SetActive(bool_0);
        Text text = this.m_Transform_RecommendList.GetComponentInChildren<Text>();
        if (bool_0)
        {
            text.color = Color.white;
            TweenFontSize(text, 60);
            ShowRecommendPanel();
            toggle.interactable = false;
        }
        else
        {
            text.color = new Color(1f, 1f, 1f, 0.3f);
            TweenFontSize(text, 42);
            toggle.interactable = true;
        }
    }

    void OnAddFriendClick()
    {
        OpenAddPanel();
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    void OnSearchClick()
    {
        SearchFriend();
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    /// <summary>
    /// A click on the add panel's own Button closes it, just as the close button does.
    /// </summary>
    void OnAddPanelClick()
    {
        this.m_Transform_AddPanel.gameObject.SetActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    void OnAddPanelCloseClick()
    {
        this.m_Transform_AddPanel.gameObject.SetActive(false);
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    /// <summary>
    /// Static because it uses no panel state; it plays the click sound and passes the invite to
    /// DeepLink.
    /// </summary>
    static void OnInviteClick()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        DeepLink.Instance.FriendInvite();
    }

    /// <summary>
    /// Reply handler for SendReq's recommend path: it stores the fresh friend list, then rebuilds
    /// the recommend rows from m_RepeatedFieldForRecommend (the recommend list cached at its last
    /// receipt), so the friend markers are checked against the new list.
    /// </summary>
    void OnFriendListForRecommend(Protocols.AckFriendList eventArgs)
    {
        m_RepeatedField_FriendData = eventArgs.friend_list;
        this.CreateNoFriendList(this.m_Transform_RecommendContent, m_RepeatedFieldForRecommend, Protocols.FriendListType.NoFriendApply);
    }

    void CloseAddPanel()
    {
        this.m_Transform_AddPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Single reply handler for all list requests, dispatched on list_type; the order matters for
    /// the Apply branch, whose stored count is the baseline OnApplyListForNotice compares against
    /// next time.
    /// </summary>
    void OnFriendListReceived(Protocols.AckFriendList eventArgs)
    {
        if (eventArgs.list_type == Protocols.FriendListType.Nomal)
        {
            // CreateFriendList runs before m_RepeatedField_FriendData is replaced, which works
            // because friend rows never read that field; only recommend rows do.
            this.CreateFriendList(eventArgs.friend_list);
            this.m_RepeatedField_FriendData = eventArgs.friend_list;
        }
        else if (eventArgs.list_type == Protocols.FriendListType.Apply)
        {
            this.CreateFriendApplyList(eventArgs.friend_list);
            PlayerPrefData.FriendApplyCount = eventArgs.friend_list.Count;
        }
        else if (eventArgs.list_type == Protocols.FriendListType.NoFriendApply)
        {
            this.CreateRecommendList(eventArgs.friend_list);
            this.m_RepeatedFieldForRecommend = eventArgs.friend_list;
        }
    }

    /// <summary>
    /// Opens the add panel with an empty input and an empty message; the early return keeps a
    /// second click from clearing text the player is typing.
    /// </summary>
    void OpenAddPanel()
    {
        if (this.m_Transform_AddPanel.gameObject.activeSelf)
        {
            return;
        }

        this.m_Transform_AddPanel.gameObject.SetActive(true);
        this.m_Transform_SearchInput.GetComponent<InputField>().text = string.Empty;
        this.m_Transform_AddPanel.Find("Text_w").GetComponent<Text>().text = string.Empty;
        // This adds a CloseAddPanel listener to the close button each time the panel opens, in
        // addition to the OnAddPanelCloseClick listener added in Create.
        this.m_Transform_AddPanel.Find("Group/Toggle0/Background/Button_X").GetComponent<Button>().onClick.AddListener(CloseAddPanel);
    }

    /// <summary>
    /// Opening the friends tab clears the friends dot and flag, hides the other panels and requests
    /// the friend list.
    /// </summary>
    void ShowFriendPanel()
    {
        PlayerPrefData.FriendSign = "0";
        this.m_Transform_FriendRedNotice.gameObject.SetActive(false);
        this.m_Transform_FriendPanel.gameObject.SetActive(true);
        this.m_Transform_FriendApplyPanel.gameObject.SetActive(false);
        this.m_Transform_RecommendPanel.gameObject.SetActive(false);
        this.m_Transform_AddPanel.gameObject.SetActive(false);
        RequestFriendList();
    }

    void RequestFriendList()
    {
        SendReqForFriendList(Protocols.FriendListType.Nomal);
        Debug.Log("UIReady = false");
    }

    /// <summary>
    /// Every list request goes through here and its reply goes to OnFriendListReceived; the final
    /// argument of 5 is passed to RequestAndReceiveMessage with every request in this class.
    /// </summary>
    void SendReqForFriendList(Protocols.FriendListType type)
    {
		Protocols.ReqFriendList reqf = new Protocols.ReqFriendList();
        reqf.list_type = type;
        Debug.Log(type);

        Singleton<PlayerManager>.Instance
            .RequestAndReceiveMessage<Protocols.ReqFriendList, Protocols.AckFriendList>(
                reqf, OnFriendListReceived, 5f);
    }

    void CreateRecommendList(RepeatedField<Protocols.FriendData> friendListData)
    {
        CreateNoFriendList(this.m_Transform_RecommendContent, friendListData, Protocols.FriendListType.NoFriendApply);
    }

    /// <summary>
    /// Rebuilds the applications list: it destroys the old rows, except a child named "Text", then
    /// creates one FriendInfoItem per entry with accept and refuse buttons bound to that player's
    /// id.
    /// </summary>
    void CreateFriendApplyList(RepeatedField<Protocols.FriendData> friendListData)
    {
        foreach (Transform transform in this.m_Transform_FriendApplyContent)
        {
            if (transform.name == "Text")
            {
                continue;
            }
            // Destroy takes effect at the end of the frame, so the old rows are still children
            // while the new ones are added in this same call.
            UnityEngine.Object.Destroy(transform.gameObject);
        }
        
        foreach (Protocols.FriendData data in friendListData)
        {
            Protocols.PlayerInfo playerInfo = data.info;
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(m_GameObject_FriendInfoItem);
            go.transform.SetParent(m_Transform_FriendApplyContent, false);
            AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig(playerInfo.avatar);
            Sprite sprite = UnityEngineExt.AtlasManager.LoadSprite(avatarConfig.IcoPath);
            go.transform.Find("Image_Logo").GetComponent<Image>().overrideSprite = sprite;
            go.transform.Find("Text_w").GetComponent<Text>().text = playerInfo.name;
            go.transform.Find("Text_Order").GetComponent<Text>().text = playerInfo.level.ToString(); // 玩家等级
            Text followGradeText = go.transform.Find("Text_Order/Text").GetComponent<Text>();
            // A rating whose GetPercent value is exactly 100 hides the rank label; any other value
            // shows it with the color and rank string from Utility.
            if(Utility.GetPercent(data.scoreDataOfSeason.rating) == 100)
            {
                followGradeText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                followGradeText.transform.parent.gameObject.SetActive(true);
                Utility.SetTOPTextColor(followGradeText, Utility.GetPercent(data.scoreDataOfSeason.rating),
                    Utility.GetRankString(data.scoreDataOfSeason.rating));
            }


            go.transform.Find("Text_Time").GetComponent<Text>().text = StringManager.GetString("400006");
            go.transform.Find("Text_ApplyTime").GetComponent<Text>().text = StringManager.GetString("400038");

            GameObject agreeButton = go.transform.Find("Button_Record").gameObject; 
            // playerInfo is declared inside the loop, so each button's lambda captures its own
            // row's player rather than the last one.
            agreeButton.GetComponent<Button>().onClick.AddListener(() => {
                AcceptFriend(playerInfo.id);
                GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
            });
            
            GameObject cancelButton = go.transform.Find("Button_Edit").gameObject;
            cancelButton.GetComponent<Button>().onClick.AddListener(() => {
                RefuseFriend(playerInfo.id);
                GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
            });
        }

        // The applications header shows the entry count formatted into string 400018.
        this.m_Transform_FriendApplyPanel.Find("Text_x").GetComponent<Text>().text =
            string.Format(StringManager.GetString("400018"), friendListData.Count);
    }

    /// <summary>
    /// The id-to-row map is cleared before rebuilding so it only holds rows of the new list;
    /// CreatePlayerItem adds to it with Dictionary.Add, which throws if the same id appears twice
    /// in one list.
    /// </summary>
    void CreateFriendList(RepeatedField<Protocols.FriendData> friendListData)
    {
        this.m_DictionaryForItem.Clear();
        CreateNoFriendList(this.m_Transform_FriendContent, friendListData, Protocols.FriendListType.Nomal);
    }

    /// <summary>
    /// Shared builder for friend and recommend rows: it clears the parent, shows a placeholder text
    /// when the list is empty, then creates rows for online players in server order followed by
    /// offline players sorted by afk_time.
    /// </summary>
    void CreateNoFriendList(Transform parent, RepeatedField<Protocols.FriendData> friendListData, Protocols.FriendListType listType)
    {
        var onLineGoodFriendList = new RepeatedField<Protocols.FriendData>();
        var offLineGoodFriendList = new RepeatedField<Protocols.FriendData>();

        int onlineNum = 0;
        int friendNum = 0;
        
        foreach (Transform transform in parent)
        {
            if (transform.name == "Text")
            {
                continue;
            }
            UnityEngine.Object.Destroy(transform.gameObject);
        }
        
        // Both count texts are cleared on every rebuild, so building one list also blanks the
        // other tab's header until that list is built again.
        this.m_Text_FriendTotalCount.text = string.Empty;
        this.m_Text_RecommendTotalCount.text = string.Empty;
        // An empty list writes the no-friends text (400020) or the no-recommendations text
        // (400033) into the matching header and creates no rows.
        if (friendListData.Count == 0)
        {
            this.m_Transform_FriendPanel.Find("Text_x").GetComponent<Text>().text = string.Empty;
            if (listType == Protocols.FriendListType.Nomal)
            {
                this.m_Text_FriendTotalCount.text = StringManager.GetString("400020");
            }
            else if(listType == Protocols.FriendListType.NoFriendApply)
            {
                this.m_Text_RecommendTotalCount.text = StringManager.GetString("400033");
            }

            return;
        }
        
        foreach (Protocols.FriendData item in friendListData)
        {
            // Null entries are skipped here, so they are never counted as online or offline.
            if (item == null)
                continue;
            
            if (item.info.state == Protocols.PlayerState.Offline)
            {
                offLineGoodFriendList.Add(item);
            }
            else
            {
                onLineGoodFriendList.Add(item);
            }
        }

        foreach (Protocols.FriendData item in onLineGoodFriendList)
        {
            CreatePlayerItem(parent, friendListData, item,
                ref onlineNum, ref friendNum, listType);
        }

        // Bubble sort with the largest afk_time first, since the ServerTime term is the same on
        // both sides and the comparison reduces to afk_time[j] > afk_time[j-1]; for example
        // afk_times 300, 100, 200 become 300, 200, 100.
        for (int i = 0; i < offLineGoodFriendList.Count; i++)
        {
            for (int j = offLineGoodFriendList.Count - 1; j > i; j--)
            {
                if ((Singleton<PlayerManager>.Instance.ServerTime / 1000f) - offLineGoodFriendList[j].info.afk_time <
                    (Singleton<PlayerManager>.Instance.ServerTime / 1000f) - offLineGoodFriendList[j - 1].info.afk_time)
                {
                    Protocols.FriendData _tempFriendData = offLineGoodFriendList[j];
                    offLineGoodFriendList[j] = offLineGoodFriendList[j - 1];
                    offLineGoodFriendList[j - 1] = _tempFriendData;
                }
            }
        }

        foreach (Protocols.FriendData item in offLineGoodFriendList)
        {
            CreatePlayerItem(parent, friendListData, item,
                ref onlineNum, ref friendNum, listType);
        }
        
    }

    /// <summary>
    /// Builds one player row and updates the running counts through ref: onlineNum for each
    /// non-offline player and, on recommend lists, friendNum for each player also in the friend
    /// list; both header texts are rewritten after every row, so the last row leaves the final
    /// totals.
    /// </summary>
    void CreatePlayerItem(Transform parent, RepeatedField<Protocols.FriendData> friendListData, Protocols.FriendData item,
        ref int onlineNum, ref int friendNum, Protocols.FriendListType listType)
    {
        Protocols.PlayerInfo playerInfo = item.info;
        // Entries with player id 0 get no row and are not counted.
        if (playerInfo.id == 0)
        {
            return;
        }
        // 飞机
        AircraftConfig vehicle = ConfigManager.GetAircraftConfig(playerInfo.vehicle_id);

        GameObject go = UnityEngine.Object.Instantiate<GameObject>(m_GameObject_FriendItem);
        go.transform.SetParent(parent, false);

        // 玩家头像
        AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig(playerInfo.avatar);
        Sprite sprite = UnityEngineExt.AtlasManager.LoadSprite(avatarConfig.IcoPath);
        Image image = go.transform.Find("Image_Logo").GetComponent<Image>();
        ColorTune tune = image.GetComponent<ColorTune>();
        // The prefab's ColorTune is reset to full saturation and brightness, and offline players
        // are dimmed below.
        tune.Satruation = 1f;
        tune.Brightness = 1f;
        image.overrideSprite = sprite;
        // 玩家等级
        Text text_6 = go.transform.Find("Text_6").GetComponent<Text>();
        text_6.text = playerInfo.level.ToString();

        // 玩家名字
        Text text_12 = go.transform.Find("Text_12").GetComponent<Text>();
        text_12.text = playerInfo.name;
        text_12.color = Color.white;

        Text followGradeText = go.transform.Find("Text_Order/Text").GetComponent<Text>();
        if (Utility.GetPercent(item.scoreDataOfSeason.rating) == 100)
        {
            followGradeText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            followGradeText.transform.parent.gameObject.SetActive(true);
            Utility.SetTOPTextColor(followGradeText, Utility.GetPercent(item.scoreDataOfSeason.rating),
                Utility.GetRankString(item.scoreDataOfSeason.rating));
        }

        // 飞机图片
        if (string.IsNullOrEmpty(playerInfo.paint_id))
        {
            sprite = UnityEngineExt.AtlasManager.LoadSprite(vehicle.Icon);
        }
        else
        {
            PaintConfig paintConfig = ConfigManager.GetPaintConfig(playerInfo.paint_id);
            sprite = UnityEngineExt.AtlasManager.LoadSprite(paintConfig.Icon);
        }

        // 玩家状态信息
        Text text_3 = go.transform.Find("Text_1").GetComponent<Text>();
        if (playerInfo.state == Protocols.PlayerState.Offline)
        {
            tune.Satruation = 0.3f;
            tune.Brightness = 0.7f;
            text_12.color = new Color(1f, 1f, 1f, 0.5f);

            // Offline time is ServerTime minus afk_time, divided by 1000 and truncated to a long:
            // for example 10,000,000 minus 9,400,000 gives 600, which is passed to
            // GetTimeStrAbbreviation and formatted into string 400017; an afk_time of 0 or less
            // shows no text.
            if (playerInfo.afk_time > 0)
            {
                // 下线持续时间
                string time = Utility.GetTimeStrAbbreviation((long)((Singleton<PlayerManager>.Instance.ServerTime - playerInfo.afk_time) / 1000f));
                text_3.text =
                    string.Format(StringManager.GetString("400017"), time);
            }
            else
            {
                text_3.text = string.Empty;
            }
        }
        else
        {
            text_3.color = Color.white;
            string text = string.Empty;
            // Preparation and Get share string 400003, Doing uses 400002, and Play, like any other
            // online state, uses 400001.
            if (playerInfo.state == Protocols.PlayerState.Play)
            {
                text = StringManager.GetString("400001");
            }
            else if (playerInfo.state == Protocols.PlayerState.Preparation)
            {
                text = StringManager.GetString("400003");
            }
            else if (playerInfo.state == Protocols.PlayerState.Get)
            {
                text = StringManager.GetString("400003");
            }
            else if (playerInfo.state == Protocols.PlayerState.Doing)
            {
                text = StringManager.GetString("400002");
            }
            else
            {
                text = StringManager.GetString("400001");
            }

            text_3.text = text;
            onlineNum++;
        }
        

        // 按钮
        Text text_0 = go.transform.Find("Image_DianHong").Find("Text_shuLiang").GetComponent<Text>();
        
        // Old listeners are removed before new ones are added, so each click runs only the actions
        // bound below.
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        if (listType == Protocols.FriendListType.Nomal)
        {
            m_DictionaryForItem.Add(playerInfo.id, go);
            bool haveNews = false;
            // The unread badge is shown only when MessageCount holds a count above zero for this
            // id, capped at "99" as in OnFriendNews.
            if (Singleton<PlayerManager>.Instance.MessageCount.ContainsKey(playerInfo.id))
            {
                if (Singleton<PlayerManager>.Instance.MessageCount[playerInfo.id] > 0)
                {
                    haveNews = true;
                    int messageNum = Singleton<PlayerManager>.Instance.MessageCount[playerInfo.id];
                    text_0.transform.parent.gameObject.SetActive(true);
                    if (messageNum > 99)
                        text_0.text = 99.ToString();
                    else
                    {
                        text_0.text = messageNum.ToString();
                    }
                }
                else
                {
                    text_0.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                text_0.transform.parent.gameObject.SetActive(false);
            }

            this.m_Text_FriendTotalCount.text = string.Format(StringManager.GetString("400013"), friendListData.Count, onlineNum);
            // A friend with unread messages opens the chat directly when clicked; otherwise the
            // action popup is shown.
            if (haveNews)
            {
                go.GetComponent<Button>().onClick.AddListener(() => ShowChat(playerInfo));
            }
            else
            {
                go.GetComponent<Button>().onClick.AddListener(() => ShowFriendPopup(playerInfo, go));
            }

        }
        else
        {
            // Rows on non-friend lists hide the badge number text.
            text_0.gameObject.SetActive(false);
        }

        if (listType == Protocols.FriendListType.NoFriendApply)
        {
            bool isFriend = false;

            // Scans the stored friend list for this player's id; every match counts towards
            // friendNum for the "total/friends" recommend header (400019), and the ImageDi marker
            // shows on friends.
            foreach (Protocols.FriendData item2 in m_RepeatedField_FriendData)
            {
                if (item2.info.id == playerInfo.id)
                {
                    isFriend = true;
                    friendNum++;
                }
            }

            Transform transform_2 = go.transform.Find("ImageDi");
            transform_2.gameObject.SetActive(isFriend);
            go.GetComponent<Button>().onClick.AddListener(() => ShowPlayerPopup(playerInfo, go, isFriend));
            this.m_Text_RecommendTotalCount.text =
                string.Format(StringManager.GetString("400019"), friendListData.Count, friendNum);
        }
    }

    /// <summary>
    /// Opens the chat screen for this friend and passes this panel to SocialChat.ShowChat.
    /// </summary>
    void ShowChat(Protocols.PlayerInfo playerInfo)
    {
        UIManager.ShowUI(UIInfo.SocialChatPanel, true);
        SocialChat socialChat = UIManager.GetController(UIInfo.SocialChatPanel).GetComponent<SocialChat>();
        socialChat.ShowChat(playerInfo, this);
    }

    /// <summary>
    /// Opens the action popup next to the clicked row, offset by (2.5, 0.45) in world units, with
    /// the online or offline friend action list.
    /// </summary>
    void ShowFriendPopup(Protocols.PlayerInfo player, GameObject go)
    {
        UIManager.ShowUI(UIInfo.UserEventPopup, true);
        UserEventPopup userEventPopup = UIManager.GetController(UIInfo.UserEventPopup).GetComponent<UserEventPopup>();
        if (player.state == Protocols.PlayerState.Offline)
        {
            userEventPopup.GetData(this.m_ListForNoFriendFriend, player, go.transform.position + new Vector3(2.5f, 0.45f, 0f), 0L, this);
        }
        else
        {
            userEventPopup.GetData(this.m_ListForFriend, player, go.transform.position + new Vector3(2.5f, 0.45f, 0f), 0L, this);
        }
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
    }

    /// <summary>
    /// Chooses the popup actions for a recommended player in order: the local player gets info
    /// only, a non-friend gets add and info, an offline friend gets delete and info, and an online
    /// friend gets chat, delete and info. This panel is passed to GetData only in the two friend
    /// cases.
    /// </summary>
    void ShowPlayerPopup(Protocols.PlayerInfo player, GameObject go, bool isFriend)
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        UIManager.ShowUI(UIInfo.UserEventPopup, true);
        UserEventPopup userEventPopup = UIManager.GetController(UIInfo.UserEventPopup).GetComponent<UserEventPopup>();
        Vector3 roomPanelPos = go.transform.position + new Vector3(2.5f, 0.45f, 0f);

        if (player.id == Singleton<PlayerManager>.Instance.PlayerID)
        {
            userEventPopup.GetData(this.m_ListForNoFriendApply, player, roomPanelPos, 0L, null);
        }
        else if (!isFriend)
        {
            userEventPopup.GetData(this.m_ListForNoFriend, player, roomPanelPos, 0L, null);
        }
        else if (player.state == Protocols.PlayerState.Offline)
        {
            userEventPopup.GetData(this.m_ListForNoFriendFriend, player, roomPanelPos, 0L, this);
        }
        else
        {
            userEventPopup.GetData(this.m_ListForFriend, player, roomPanelPos, 0L, this);
        }
    }
}

/*
 * Lists the user's online or in-battle friends as pooled rows, each with an invite button, and
 * also lets the user join a team by typing a numeric id. After Create, a caller must call
 * GetTeamData: it stores the team id and member list, wires the buttons and sends the first friend
 * list request. Each friend list reply goes to CreateFriendList, which fills the rows again.
 * Invites are recorded in GlobalData lists and a dictionary that last beyond this panel. Show and
 * Hide subscribe and unsubscribe the PlayerManager team events, which change the stored team state
 * and ask for the friend list again.
 */
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using Google.Protobuf.Collections;

public class InvitePanel : UIControllerBase
{
    Transform m_contentTran;
    Button m_AcceptBtn;
    GameObject m_prefabItem;
    Button m_InviteBtn;
    Transform m_JoinGameGroup;
    Button m_InputBtn;
    InputField m_InputTeamIdText;
    Button m_UsePieceBtn;
    Text m_AddFriendHintText;
    Button m_LineBtn;
    bool m_isCompleteReceiveData;
    /// <summary>
    /// Current team members, set only by GetTeamData or OnTeamChange; CreateFriendList and
    /// InviteStateReset read it, so one of those setters must run before any friend list reply
    /// arrives.
    /// </summary>
    RepeatedField<PlayerBattleInfo> m_playerBattleInfoList;

    /// <summary>
    /// Row pool that only grows; when fewer friends qualify, the extra rows are hidden rather than
    /// destroyed.
    /// </summary>
    private List<GameObject> m_FriendItemLTHolder = new List<GameObject>();

    /// <summary>
    /// Team id placed in each invite request; the click handler reads this field when clicked, so a
    /// team change after the rows are drawn is still picked up.
    /// </summary>
    long m_teamId;

    public override void Create()
    {
        base.Create();
        // Resolves every child control by its fixed hierarchy path and loads the row prefab once;
        // any renamed path makes Find return null and the GetComponent calls fail here.
        m_contentTran = transform.Find("UI/Window/ApplyList/Scroll View/Viewport/Content");
        m_AcceptBtn = transform.Find("UI/Window/TitleArea/Return").GetComponent<Button>();
        m_InviteBtn = transform.Find("UI/Window/CollectList/TabArea/Invite").GetComponent<Button>();
        m_prefabItem = UnityEngineExt.AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "InviteItem");
        m_JoinGameGroup = transform.Find("JoinGame");
        m_InputBtn = m_JoinGameGroup.Find("Group/OKBtn").GetComponent<Button>();
        m_InputTeamIdText = m_JoinGameGroup.Find("Group/InputField").GetComponent<InputField>();
        m_UsePieceBtn = m_JoinGameGroup.Find("Group/LineBtn").GetComponent<Button>();
        m_AddFriendHintText = m_JoinGameGroup.Find("AddFriendHint").GetComponent<Text>();
        m_LineBtn = m_JoinGameGroup.Find("Group/InBtn").GetComponent<Button>();
    }

    void AddButtonListener()
    {
        // Each button is cleared before a handler is added, so repeated GetTeamData calls leave
        // exactly one handler per button instead of stacking them.
        m_InviteBtn.onClick.RemoveAllListeners();
        m_InviteBtn.onClick.AddListener(() =>
        {
               DeepLink.Instance.TeamInvite();
        });
        m_AcceptBtn.onClick.RemoveAllListeners();
        m_AcceptBtn.onClick.AddListener(OnAcceptBtn);
        m_LineBtn.onClick.RemoveAllListeners();
        m_LineBtn.onClick.AddListener(() =>
        {
            GameMain.PlaySound(GlobalVar.AudioId.Inside);
            DeepLink.Instance.TeamInvite();
        });
        m_UsePieceBtn.onClick.RemoveAllListeners();
        // Closes the join group and blanks the typed id and hint, so reopening it shows no
        // leftover text.
        m_UsePieceBtn.onClick.AddListener(() =>
        {
            m_JoinGameGroup.gameObject.SetActive(false);
            m_InputTeamIdText.text = string.Empty;
            m_AddFriendHintText.text = string.Empty;
        });
        m_InputBtn.onClick.RemoveAllListeners();
        m_InputBtn.onClick.AddListener(OnInputBtn);
    }

    public override void Show()
    {
        base.Show();
        // Subscriptions are paired with the removals in Hide using the same method delegates;
        // showing twice without hiding would register the handlers twice.
        PlayerManager.Instance.onRefuseTeam.AddListener(OnRefuseTeam);
        PlayerManager.Instance.onTeamInfoChanged.AddListener(OnTeamChange);
    }

    public override void Hide()
    {
        base.Hide();
        PlayerManager.Instance.onRefuseTeam.RemoveListener(OnRefuseTeam);
        PlayerManager.Instance.onTeamInfoChanged.RemoveListener(OnTeamChange);
    }
    void OnRefuseTeam(NtfRefuseTeam refuseTeam)
    {
        UIManager.ShowPopup(PopupType.HintPopup, refuseTeam.name + StringManager.GetString("700154"));
    }
    void OnTeamChange(NtfTeamInfoChange changeInfo)
    {
        // Replaces the stored team state and then asks again for friends, so the next
        // CreateFriendList marks the new members.
        m_teamId = changeInfo.teamID;
        m_playerBattleInfoList = changeInfo.battle_info;
        OnSendFriendList();
    }
    /// <summary>
    /// Entry point that starts the panel with the caller's team; it is the only place the buttons
    /// get wired.
    /// </summary>
    public void GetTeamData(long teamId, RepeatedField<PlayerBattleInfo> playerBattleInfoList)
    {
        m_teamId = teamId;
        m_playerBattleInfoList = playerBattleInfoList;
        AddButtonListener();
        OnSendFriendList();
    }
    /// <summary>
    /// 유저가 팀초대를 보냈을때 유저가 초대받았음을 알림
    /// </summary>
    void InviteStateReset()
    {
        // For each friend that has a registered row and is now a team member, marks that row with
        // the member text and color, hides its invite button, and removes the friend's pending
        // entry from ltFriendId along with the ltTimer entry at the same index, because the click
        // handler appends to the two lists together.
        foreach (long id in GlobalData.instance.dicFriendItemInvitePanel.Keys)
        {
            int num1 = 0;
            int num2 = 0;
            for (num2 = 0; num2 < m_playerBattleInfoList.Count; num2++)
            {
                if (m_playerBattleInfoList[num2].id == id)
                {
                    GlobalData.instance.dicFriendItemInvitePanel[id].transform.Find("BackGround/GetText/Text").GetComponent<Text>().color = new Color(0.0f / 255.0f, 181.0f / 255.0f, 85.0f / 255.0f);
                    GlobalData.instance.dicFriendItemInvitePanel[id].transform.Find("BackGround/GetText/Text").GetComponent<Text>().text = StringManager.GetString("700162");//파티 참여중..
                    GlobalData.instance.dicFriendItemInvitePanel[id].transform.Find("BackGround/BtnArea").gameObject.SetActive(false);

                    for (num1 = 0; num1 < GlobalData.instance.ltFriendId.Count; num1++)
                    {
                        if (GlobalData.instance.ltFriendId[num1].id == id)
                        {
                            GlobalData.instance.ltFriendId.Remove(GlobalData.instance.ltFriendId[num1]);
                            GlobalData.instance.ltTimer.Remove(GlobalData.instance.ltTimer[num1]);
                        }
                    }
                }
            }
        }

    }
    void OnSendFriendList()
    {
        ReqFriendList req = new ReqFriendList();
        // Only friend-type results are used; the callback ignores a reply of any other list type.
        req.list_type = FriendListType.FriendListTypeFriend;
        PlayerManager.Instance.RequestAndReceiveMessage<ReqFriendList, AckFriendList>(
            req,
            (ack) =>
            {
                if (ack.list_type == FriendListType.FriendListTypeFriend)
                    CreateFriendList(ack.friend_list);
            }
            );
    }

    void OnInputBtn()
    {
        // An empty entry shows a hint and sends nothing.
        if (string.IsNullOrEmpty(m_InputTeamIdText.text))
        {
            m_AddFriendHintText.text = StringManager.GetString("700166");
            Debug.LogError("Input is empty.");
            return;
        }
        else
        {
            string input = m_InputTeamIdText.text;
            bool isTrue = true;

            // Accepts only ASCII digits: "12345" passes, while "12a" or "-5" stops at the first
            // bad character and shows a different hint instead of sending.
            for (int i = 0; i < input.Length; i++)
            {
                if(input[i] >= '0' && input[i] <= '9')
                {
                    continue;
                }
                else
                {
                    isTrue = false;
                    break;
                }
            }
            if (isTrue)
            {
                long inputTeamId = long.Parse(input);
                OnJoinTeamReq(inputTeamId);
                // The join group closes as soon as the request is sent, before the reply; errors
                // from the reply appear as popups.
                if(m_JoinGameGroup.gameObject.activeSelf)
                {
                    m_JoinGameGroup.gameObject.SetActive(false);
                }
            }
            else
            {
                m_AddFriendHintText.text = StringManager.GetString("700204");
            }
        }
    }

    void CreateFriendList(RepeatedField<FriendData> friendList)
    {
        // Two passes over friendList: the first counts friends that are online or in battle and
        // grows the pool to that count. The second fills rows in order. Example: with 5 friends, 3
        // of them eligible, and a pool of 4, no row is created, row 3 is hidden, and rows 0 to 2
        // are filled.
        int itemCount = 0;

        int canAddFriendItemCount = 0;
        for (int i = 0; i < friendList.Count; i++)
        {
            //친구 온라인 오프라인 체크
            if (friendList[i].info.state == PlayerState.PlayerStateOnline || friendList[i].info.state == PlayerState.PlayerStateBattle)
                canAddFriendItemCount++;
        }
        while (m_FriendItemLTHolder.Count < canAddFriendItemCount)
        {
            GameObject obj = Instantiate(m_prefabItem);
            obj.transform.SetParent(m_contentTran, false);
            obj.transform.localScale = new Vector3(1, 1, 1);
            m_FriendItemLTHolder.Add(obj);
        }
        //내게 온 친구 아이템 숨기기 
        for (int i = canAddFriendItemCount; i < m_FriendItemLTHolder.Count; i++)
            m_FriendItemLTHolder[i].gameObject.SetActive(false);

        for (int i = 0; i < friendList.Count; i++)
        {
            PlayerInfo playerInfo = friendList[i].info;
            if (playerInfo.state == PlayerState.PlayerStateOnline || playerInfo.state == PlayerState.PlayerStateBattle)
            {
                // itemCount advances only for eligible friends, so it never exceeds the counted
                // total and stays inside the pool.
                m_FriendItemLTHolder[itemCount].gameObject.SetActive(true);
                GameObject gameObject = m_FriendItemLTHolder[itemCount];
                itemCount++;
                Image avatarImage = gameObject.transform.Find("AvatarRoundImage").GetComponent<Image>();
                Text nameText = gameObject.transform.Find("Name").GetComponent<Text>();
                Text levelText = gameObject.transform.Find("Level").GetComponent<Text>();
                Text TopText = gameObject.transform.Find("Top").GetComponent<Text>();
                Text percent = gameObject.transform.Find("BackGround/GetText/Text").GetComponent<Text>();
                int rating = friendList[i].scoreDataOfSeason.rating;

                // A rating whose percent is exactly 100 hides the rank badge's parent; any other
                // value shows it with a color and rank string.
                if (Utility.GetPercent(rating) == 100.0f)
                {
                    TopText.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    TopText.transform.parent.gameObject.SetActive(true);
                    Utility.SetTOPTextColor(TopText, Utility.GetPercent(rating), Utility.GetRankString(rating));
                }
                AvatarConfig avatarConfig = ConfigManager.GetAvatarConfig(playerInfo.avatar);
                avatarImage.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(avatarConfig.IcoPath);
                nameText.text = playerInfo.name;
                levelText.text = playerInfo.level.ToString();
                long playerId = playerInfo.id;
                GameObject BtnArea = gameObject.transform.Find("BackGround/BtnArea").gameObject;
                BtnArea.transform.Find("Text").GetComponent<Text>().text = StringManager.GetString("700190");
                //이미 초대받은 유저라면.
                if (GlobalData.instance.ltFriendId.Contains(playerInfo))
                {
                    percent.text = Utility.ColorText(Palette.Yellow_Common, StringManager.GetString("700207"));
                    BtnArea.SetActive(false);
                }
                else
                {
                    percent.text = string.Empty;
                    BtnArea.SetActive(true);
                }
                // This runs after the pending check, so a friend who is already a team member ends
                // up with the member text and no button, whatever the pending state was.
                for (int j = 0; j < m_playerBattleInfoList.Count; j++)
                {
                    if (m_playerBattleInfoList[j].id == playerInfo.id)
                    {
                        percent.color = new Color(0.0f / 255.0f, 181.0f / 255.0f, 85.0f / 255.0f);
                        percent.text = StringManager.GetString("700162");
                        BtnArea.SetActive(false);
                    }

                }
                //가입신청 버튼
                BtnArea.GetComponent<Button>().onClick.RemoveAllListeners();
                // The handler captures this iteration's playerId and playerInfo, so each pooled
                // row invites the friend it is currently showing.
                BtnArea.GetComponent<Button>().onClick.AddListener(() =>
                {
                    GameMain.PlaySound(GlobalVar.AudioId.Inside);
                    ReqInviteFriend inviteFriendReq = new ReqInviteFriend();
                    inviteFriendReq.player_id = playerId;
                    inviteFriendReq.team_id = m_teamId;//이 초대에 참여해야할 팀아이디
                    // The reply arrives later, while the lines after this call run straight away:
                    // the row is marked, the button hidden and the friend added to the pending
                    // lists before the server answers. The member-limit and wait-time errors show
                    // a popup and ask for the list again, which redraws the row.
                    PlayerManager.Instance.RequestAndReceiveMessage<ReqInviteFriend, AckInviteFriend>(inviteFriendReq, (ack) =>
                    {
                        switch (ack.msg)
                        {
                            case TeamError.TeamErrorNone:
                                //성공
                                InviteStateReset();
                                break;
                            case TeamError.TeamErrorTeamMemberMax:
                                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("900049"));
                                OnSendFriendList();
                                break;
                            case TeamError.TeamErrorTimeWaiteAfterInvite:
                                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("900050"));
                                OnSendFriendList();
                                break;
                        }
                    });
                    // Updates the row registered in the shared dictionary for this friend, giving
                    // it the pending text and color and turning its button off.
                    if (GlobalData.instance.dicFriendItemInvitePanel.Count > 0)
                    {
                        GlobalData.instance.dicFriendItemInvitePanel[playerId].
                            transform.Find("BackGround/GetText/Text").GetComponent<Text>().color
                            = new Color(12.0f / 255.0f, 186.0f / 255.0f, 248.0f / 255.0f);

                        GlobalData.instance.dicFriendItemInvitePanel[playerId].
                            transform.Find("BackGround/GetText/Text").GetComponent<Text>().text
                            = StringManager.GetString("700207");
                        GlobalData.instance.dicFriendItemInvitePanel[playerId].GetComponent<Button>().interactable = false;
                    }
                    // ltTimer and ltFriendId are appended together so their indexes stay paired;
                    // InviteStateReset relies on this when it removes both at one index.
                    GlobalData.instance.ltTimer.Add(GlobalData.instance.timer);
                    GlobalData.instance.ltFriendId.Add(playerInfo);
                    BtnArea.SetActive(false);
                });
                // Rows are pooled and reused, so each refresh registers the row this friend now has.
                GlobalData.instance.dicFriendItemInvitePanel[playerId] = gameObject;
            }

        }

    }
    /// <summary>
    /// 닫기버튼 처리
    /// </summary>
    void OnAcceptBtn()
    {
        // Closes this panel through the UI manager and plays the click sound.
        UIManager.CloseUI(panelInfo);
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    void OnJoinTeamReq(long teamId)
    {
        // Sends the typed number as the id of a join operation; on success the friend list is
        // requested again, and error codes with no case here show nothing.
        ReqProcessFriend reqProcessFriend = new ReqProcessFriend();
        reqProcessFriend.operation = FriendOperation.FriendOperationJoin;
        reqProcessFriend.id = teamId;
        PlayerManager.Instance.RequestAndReceiveMessage<ReqProcessFriend, AckProcessFriend>(reqProcessFriend, (ack) =>
        {
            switch (ack.error_code)
            {
                case FriendError.FriendErrorNone:
                    OnSendFriendList();

                    break;
                case FriendError.FriendErrorNotExistAccount:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("700204"));
                    break;
                case FriendError.FriendErrorAlreadyFriend:
                case FriendError.FriendErrorAlreadyProcess:
                    UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("700159"));
                    break;

            }
        });
    }
}

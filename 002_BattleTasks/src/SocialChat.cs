using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Protocols;
using UnityEngineExt;

//聊天界面


public class SocialChat : UIControllerBase
{
    Button playerInfoCloseButton;//隐藏界面按钮
    Button ChatSendButton;//发送按钮

    GameObject ChatSelfItem;//自己消息框
    GameObject ChatOtherItem;//好友消息框

    Transform ChatContent;//聊天内容

    Text FriendNameText;//聊天对方名字

    Transform chatList;
    Scrollbar scrollbar;
    InputField chatContent;

    List<GameObject> chatOthers;  // 作为缓存池
    List<GameObject> chatSelfs;   // 作为缓存池
    int chatOtherIndex = 0;
    int chatSelfIndex = 0;
    float ChatContentMaxUpperLoc;
    float ChatListHeight;
    PlayerInfo FocusInfo;
    string playerName;

    SocialPanel socialpanel;

    public override void Create()
    {
        base.Create();

        playerInfoCloseButton = transform.Find("Content/CloseButton").GetComponent<Button>();
        playerInfoCloseButton.onClick.AddListener(OnCloseButton);

        ChatSendButton = transform.Find("RightSide/DownSide/SendButton").GetComponent<Button>();
        ChatSendButton.onClick.AddListener(OnChatSendButton);
        chatList = transform.Find("ChatArea/List/Scroll View");
        ChatContent = chatList.Find("Viewport/Content");
        FriendNameText = transform.Find("ChatArea/Title/Name_Text").GetComponent<Text>();
        scrollbar = chatList.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
        chatContent = chatList.Find("InputField").GetComponent<InputField>();
        ChatOtherItem = AssetManager.Load(ResourcePath.UIItemPath + "ChatOtherItem") as GameObject;
        ChatSelfItem = AssetManager.Load(ResourcePath.UIItemPath + "ChatSelfItem") as GameObject;
        chatOthers = new List<GameObject>();
        chatSelfs = new List<GameObject>();
        // This is the viewport height, measured once; ListMove compares the content height against
        // it.
        ChatContentMaxUpperLoc = ChatContent.parent.GetComponent<RectTransform>().rect.height;
        playerName = Singleton<PlayerManager>.Instance.PlayerInfo.name;
    }

    public override void Show()
    {
        base.Show();
        Singleton<PlayerManager>.Instance.onFriendNews.AddListener(OnRecieveMessage);
    }

    public override void Hide()
    {
        base.Hide();
        Singleton<PlayerManager>.Instance.onFriendNews.RemoveListener(OnRecieveMessage);
        CalcMessageCount();
    }

    // 计算新消息数量
    void CalcMessageCount()
    {
        if (FocusInfo == null || socialpanel == null)
            return;

        if (chatContent == null)
            return;

        chatContent.text = string.Empty;

        // Only the focused friend's unread count is set to zero; the sign is kept if any other
        // friend still has unread messages.
        if (Singleton<PlayerManager>.Instance.MessageCount.ContainsKey(FocusInfo.id))
            Singleton<PlayerManager>.Instance.MessageCount[FocusInfo.id] = 0;

        var messageCount = Singleton<PlayerManager>.Instance.MessageCount;

        var signR = string.Empty;
        foreach (var item in messageCount)
        {
            if (item.Value > 0)
            {
                signR = TextHelper.GetMessageSign();
                break;
            }
        }

        PlayerPrefData.FriendChatSign = signR;

        socialpanel.RefreshFriendPanel();
    }

    public void ShowChat(PlayerInfo friendInfo, SocialPanel socialPanel)
    {
        if (!transform.gameObject.activeSelf)
            transform.gameObject.SetActive(true);
        // An offline friend does not become the focus, so the title and bubbles keep showing the
        // previous chat, while socialpanel is always updated.
        if (friendInfo.state != Protocols.PlayerState.Offline)
        {
            FocusInfo = friendInfo;
            FriendNameText.text = FocusInfo.name;
            OnOpen();
        }
        socialpanel = socialPanel;
    }
    // 打开界面刷新聊天记录
    void OnOpen()
    {
        NtfFriendNews news;
        GameObject currItem1;

        // The pools are reused from the start each time, so the bubbles fill again in ChatData
        // order; a bubble past the counts is hidden below, never destroyed.
        chatSelfIndex = 0;
        chatOtherIndex = 0;

        // With no history for this friend every child of ChatContent is hidden, but the counters
        // are already zero, so the next message refills from the first bubble.
        if (!Singleton<PlayerManager>.Instance.ChatData.ContainsKey(FocusInfo.id))
        {
            //隐藏其他消息框
            foreach (var item in ChatContent)
            {
                ((Transform)item).gameObject.SetActive(false);
            }
            return;
        }

        // 根据聊天记录填充消息框
        for (int index = 0; index < Singleton<PlayerManager>.Instance.ChatData[FocusInfo.id].Count; ++index)
        {
            news = Singleton<PlayerManager>.Instance.ChatData[FocusInfo.id][index];
            // 往自己消息框放消息

            if (news.name == playerName)
            {
                // A new bubble is made only when the pool has none left, so each pool grows to the
                // most messages of its side seen in one chat and stays that size.
                if (chatSelfs.Count <= chatSelfIndex)
                {
                    currItem1 = GameObject.Instantiate(ChatSelfItem);
                    currItem1.transform.SetParent(ChatContent, false);
                    chatSelfs.Add(currItem1);
                }
                NewsShow(news, chatSelfs[chatSelfIndex], true);

                chatSelfIndex++;
                // 往对方消息框放消息
            }
            else
            {
                if (chatOthers.Count <= chatOtherIndex)
                {
                    currItem1 = GameObject.Instantiate(ChatOtherItem);
                    currItem1.transform.SetParent(ChatContent, false);
                    chatOthers.Add(currItem1);
                }
                NewsShow(news, chatOthers[chatOtherIndex], true);

                chatOtherIndex++;
            }
        }

        // 隐藏多余的消息框
        for (int i = chatOtherIndex; i < chatOthers.Count; ++i)
        {
            chatOthers[i].SetActive(false);
        }
        for (int i = chatSelfIndex; i < chatSelfs.Count; ++i)
        {
            chatSelfs[i].SetActive(false);
        }

        // The scroll bar is set on the next frame because the layout gives the new bubbles their
        // height only after this frame; a value of 0 puts a vertical bar at the bottom.
        base.StartCoroutine(ChatContentRebuildLayout());
    }

    //接受消息
    void OnRecieveMessage(NtfFriendNews pInfo)
    {
        if (pInfo.news != FriendNews.Chat)
            return;

        GameObject currItem = null;
        var news = pInfo;

        // Messages for any friend except the focused one are dropped here; they are expected to be
        // in ChatData for a later OnOpen.
        if (news.player_id != FocusInfo.id)
            return;

        // 往自己消息框放消息
        if (news.name == playerName)
        {
            if (chatSelfs.Count > chatSelfIndex)
            {
                currItem = chatSelfs[chatSelfIndex];
            }
            else
            {
                currItem = GameObject.Instantiate(ChatSelfItem);
                currItem.transform.SetParent(ChatContent, false);
                chatSelfs.Add(currItem);
            }

            NewsShow(news, chatSelfs[chatSelfIndex]);
            chatSelfIndex++;
        }
        // 往对方消息框放消息
        else
        {
            if (chatOthers.Count > chatOtherIndex)
            {
                currItem = chatOthers[chatOtherIndex];
            }
            else
            {
                currItem = GameObject.Instantiate(ChatOtherItem);
                currItem.transform.SetParent(ChatContent, false);
                chatOthers.Add(currItem);
            }

            NewsShow(news, chatOthers[chatOtherIndex]);
            chatOtherIndex++;
        }
    }

    // 填充数据
    void NewsShow(NtfFriendNews news, GameObject item, bool isBack = false)
    {
        item.SetActive(true);

        string outputString = news.message;
        //超过1000个字符进行截断
        if (outputString.Length > 1000)
        {
            outputString = outputString.Substring(0, 1000) + "...";
        }


        if (news.name == playerName)
        {
            Image m_Icon = item.transform.Find("RightSide/HeadIcon").GetComponent<Image>();
            AvatarConfig avatarCfg = ConfigManager.GetAvatarConfig(
                                  Singleton<PlayerManager>.Instance.PlayerInfo.avatar);
            m_Icon.overrideSprite = AtlasManager.LoadSprite(avatarCfg.IcoPath);

            item.transform.Find("RightSide/Content/HideArea/Output_Text").GetComponent<Text>().text = outputString;

        }
        else
        {
            AvatarConfig avatarCfg = ConfigManager.GetAvatarConfig(FocusInfo.avatar);
            Image m_Icon = item.transform.Find("LeftSide/HeadIcon").GetComponent<Image>();
            m_Icon.overrideSprite = AtlasManager.LoadSprite(avatarCfg.IcoPath);
            item.transform.Find("LeftSide/Content/HideArea/Output_Text").GetComponent<Text>().text =  outputString;
        }

        // History fill passes isBack so no move is started for each bubble; OnOpen scrolls once at
        // the end.
        if (isBack)
            return;

        //新消息显示后移动聊天记录
        base.StartCoroutine(ListMove());
    }
    //下一帧将滑动条置底
    IEnumerator ChatContentRebuildLayout()
    {
        yield return null;
        scrollbar.value = 0;
    }
    //在0.5秒内将聊天内容移动到底部
    void JumpToTalkBottom(Transform TalkHeight)
    {
        // The target is the viewport's y plus the content height minus half the viewport height,
        // moved over 0.5 seconds.
        TalkHeight.DOLocalMoveY(ChatContent.parent.localPosition.y
                                                     + ChatListHeight
                                                     - ChatContentMaxUpperLoc / 2, 0.5f, false);
    }
    /// <summary>
    /// 发送消息
    /// </summary>
    void OnChatSendButton()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);//音效

        //当输入框空时返回
        if (string.IsNullOrEmpty(chatContent.text))
            return;

        NtfFriendNews newMessage = null;

        newMessage = new NtfFriendNews
        {
            message = chatContent.text,
            name = playerName,
            player_id = FocusInfo.id,
            news = FriendNews.Chat
        };

        // The message goes into the local cache before the request and is not rolled back on
        // failure, so a failed send stays in the history and only the hint popup marks it.
        Singleton<PlayerManager>.Instance.OnFriendNews(newMessage); // 自己先缓存 再让服务器广播

        ReqChat request = new ReqChat
        {
            player_id = FocusInfo.id,
            message = chatContent.text
        };

        // The callback only shows a hint when success is false; the 5f passed here is handed to
        // RequestAndReceiveMessage unchanged.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqChat, AckChat>(request, (a) =>
        {
            if (!a.success)
            {
                UIManager.ShowPopup(PopupType.HintPopup, StringManager.GetString("Send Fail!!"));
            }
        }, 5f);

        // The input is cleared right after sending, without waiting for the reply, which means
        // failed text has to be typed again.
        chatContent.text = string.Empty;
    }
    /// <summary>
    /// 关闭界面
    /// </summary>
    void OnCloseButton()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        UIManager.CloseUI(panelInfo);
    }

    IEnumerator ListMove()
    {
        // Waits one frame so the content height includes the bubble that was just filled.
        yield return null;

        ChatListHeight = ChatContent.GetComponent<RectTransform>().rect.height;
        // The content is only moved once it is taller than the viewport, so short chats keep their
        // place.
        if (ChatListHeight > ChatContentMaxUpperLoc)
        {
            JumpToTalkBottom(ChatContent);
        }
    }
}

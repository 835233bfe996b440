/*
 * Drives a customer-service panel with three views over a server-side post list: a paged list of
 * topics, a thread view of the posts under one topic, and two forms, one for a new topic and one
 * for a reply. Every list read goes through GetListPostIdx, whose reply lands in ReceiveListPost.
 * That method stores the page in listPosts or in the per-topic dictionaries, then redraws only the
 * new batch through UpdateTopicContent or UpdatePostContent. Both views reuse pooled item objects
 * and request the next page when the scroll position nears the end of the content; a flag per list
 * blocks a second request until the reply arrives. The shared SubmitBtn is rewired by whichever
 * view was drawn last, and each forward step adds a callback to ServicePanel.RecordPanelList that
 * redraws the view it came from.
 */
using Google.Protobuf.Collections;
using Protocols;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;
using static ResourcePath;
///客服界面
public class CustomerServicePanel : MonoBehaviour
{
    #region 注册

    Transform RecordPanel;
    //主题
    Transform TopicList;
    Transform Topic;
    Scrollbar topicScrollbar;
    GameObject TopicObj;
    /// <summary>
    /// Height of one topic row, taken from the grid cell height; AutoPullListPost measures the
    /// content left to scroll in these units.
    /// </summary>
    float topicGridOffset;

    //子帖
    Transform TopicsDetail;
    Transform PostList;
    Transform Post;
    Scrollbar postScrollbar;
    GameObject PostObj;
    Transform TopicPage;
    /// <summary>
    /// Posts sit in a vertical layout with no fixed cell size, so the row height used for paging is
    /// the layout spacing plus a fixed 200.
    /// </summary>
    float postGridOffset;

    Transform WriteMessage;
    Text WriteMessage_Title;
    Text WriteMessage_NickName;
    Image AvatarImage;
    Transform EditToggles_Need;
    Toggle FeedbackTog;
    Toggle QATog;
    InputField ReplyInput;

    //客服
    Transform CustomerService;
    Image AvatarImageCS;
    Text NickNameTextCS;
    Transform EdittoggleType;
    Toggle BugTog;
    Toggle PostTog;
    Toggle AdviseTog;
    InputField TitleInput;
    InputField MessageInput;
    Transform NoRecord;
    Button SubmitBtn;
    Text SubmitBtn_Label;




    //缓存
    List<GameObject> topicObj = new List<GameObject>();             //Topic缓存
    /// <summary>
    /// Both pools only grow; objects past the loaded count are hidden, not destroyed, and an
    /// object's index equals the index of the post it shows.
    /// </summary>
    List<GameObject> postObj = new List<GameObject>();  //Post缓存

    /// <summary>
    /// Every topic loaded so far, in arrival order; UpdateTopicContent expects the newest batch to
    /// be at its end already.
    /// </summary>
    RepeatedField<PostData> listPosts = new RepeatedField<PostData>();
    /// <summary>
    /// Posts per topic ID, filled page by page; a topic with no key has never had a page stored,
    /// and the whole dictionary is dropped on a reset reload.
    /// </summary>
    Dictionary<long, RepeatedField<PostData>> dic_listPostsData = new Dictionary<long, RepeatedField<PostData>>();

    /// <summary>
    /// True until a topic list is drawn; it makes OnEnable request the list, and is passed negated
    /// as isNewOrReply, so the first load appends instead of resetting.
    /// </summary>
    bool firstOpen = false;
    /// <summary>
    /// Whether scrolling may request the next topic page: cleared when a request goes out, set
    /// again on an error or when the reply was a full page.
    /// </summary>
    bool canPullListPost = false;
    /// <summary>
    /// Same pull flag as canPullListPost, kept per topic ID for thread pages.
    /// </summary>
    Dictionary<long, bool> dic_canPullPost = new Dictionary<long, bool>();

    /// <summary>
    /// Page size for pulls; a reply whose count equals it is taken to mean more pages may follow.
    /// </summary>
    int postCountPerPull = 0;
    /// <summary>
    /// Index of the last topic page stored; the next pull asks for this plus one.
    /// </summary>
    int pageStartIdx = 0;
    Dictionary<long, int> dic_pageStartIdx = new Dictionary<long, int>();

    /// <summary>
    /// 类型
    /// </summary>
    PostType choosedType = PostType.PtProblemFeedback;
    /// <summary>
    /// State sent with a reply; a new topic (replyToID -1) always goes out as PsOpened instead.
    /// </summary>
    PostState choosedState = PostState.PsDefault;

    /// <summary>
    /// Topic whose thread is open; ReceiveListPost draws every thread page against it, whatever
    /// topic ID the reply carried.
    /// </summary>
    PostData choosedTopicPostData;//选中主题后的帖
    #endregion

    /// <summary>
    /// Resolves all view parts once by hierarchy path, so renaming a child in the prefab makes
    /// these Find calls return null and the chained GetComponent throw.
    /// </summary>
    void Awake()
    {
        RecordPanel = transform.Find("RecordPanel");

        TopicList = RecordPanel.Find("ViewParent/Viewport/TopicList");

        Topic = RecordPanel.Find("Content");

        TopicObj = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "TopicContent");

        topicGridOffset = Topic.GetComponent<GridLayoutGroup>().cellSize.y;

        topicScrollbar = RecordPanel.Find("Scrollbar Vertical").GetComponent<Scrollbar>();

        NoRecord = TopicList.Find("NoRecord");

        TopicsDetail = transform.Find("TopicsDetail");

        PostList = TopicsDetail.Find("ViewParent/Viewport/TopicList");

        Post = TopicsDetail.Find("Content");

        postScrollbar = TopicsDetail.Find("Scrollbar Vertical").GetComponent<Scrollbar>();

        postGridOffset = Post.GetComponent<VerticalLayoutGroup>().spacing+200;

        TopicPage = Post.Find("TopicPage");

        PostObj = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "PostContent");

        WriteMessage = transform.Find("WriteMessage");

        WriteMessage_Title = WriteMessage.Find("Title").GetComponent<Text>();

        WriteMessage_NickName = WriteMessage.Find("NickName").GetComponent<Text>();

        AvatarImage = WriteMessage.Find("HeadImage/Avatar").GetComponent<Image>();

        EditToggles_Need = WriteMessage.Find("EditToggles");

        FeedbackTog = EditToggles_Need.Find("FeedbackTog").GetComponent<Toggle>();

        QATog = EditToggles_Need.Find("QATog").GetComponent<Toggle>();

        ReplyInput = WriteMessage.Find("Message").GetComponent<InputField>();



        CustomerService = transform.Find("CustomerService");

        AvatarImageCS = CustomerService.Find("HeadImage/Avatar").GetComponent<Image>();

        NickNameTextCS = AvatarImageCS.transform.Find("Text").GetComponent<Text>();

        EdittoggleType = CustomerService.Find("EditToggles");

        BugTog = EdittoggleType.Find("BugTog").GetComponent<Toggle>();

        PostTog = EdittoggleType.Find("PostTog").GetComponent<Toggle>();

        AdviseTog = EdittoggleType.Find("AdviseTog").GetComponent<Toggle>();

        TitleInput = CustomerService.Find("Title").GetComponent<InputField>();

        MessageInput = CustomerService.Find("Message").GetComponent<InputField>();

        // The submit button lives on the parent ServicePanel's Bottom bar, not in this panel, and
        // is shared by all views here.
        Transform bottom = GetComponentInParent<ServicePanel>().transform.Find("Bottom");

        SubmitBtn = bottom.Find("SubmitBtn").GetComponent<Button>();

        SubmitBtn_Label = SubmitBtn.transform.Find("Label").GetComponent<Text>();

        firstOpen = true;

        AddOnValueChanged();
    }

    /// <summary>
    /// UnityEvent&lt;bool&gt; listeners resolve to the bool overloads and UnityEvent&lt;string&gt;
    /// ones to the string overloads, so PostTog and TitleInput both name OnValueChanged2 yet reach
    /// different methods.
    /// </summary>
    void AddOnValueChanged()
    {
        BugTog.onValueChanged.AddListener(OnValueChanged);
        PostTog.onValueChanged.AddListener(OnValueChanged2);
        AdviseTog.onValueChanged.AddListener(OnValueChanged3);
        FeedbackTog.onValueChanged.AddListener(OnValueChanged4);
        QATog.onValueChanged.AddListener(OnValueChanged5);
        ReplyInput.onValueChanged.AddListener(OnValueChanged6);
        TitleInput.onValueChanged.AddListener(OnValueChanged2);
        MessageInput.onValueChanged.AddListener(OnValueChanged1);
    }

    /// <summary>
    /// On the first open, or when NewPost is flagged "newPost", both flags are cleared and page
    /// zero of the topic list is requested with 15 items; otherwise cached topics are redrawn with
    /// no request.
    /// </summary>
    void OnEnable()
    {
        if (firstOpen || PlayerPrefData.NewPost == "newPost")
        {
            PlayerPrefData.NewPost = "noPost";
            PlayerPrefData.ServiceHint = "noPost";
            // isNewOrReply is false on the first open, so the reply takes the append path; on a
            // later flagged open it is true and every cache is reset.
            GetListPostIdx(0, 15, -1, !firstOpen);
        }
        else
        {
            UpdateTopicContent(listPosts);
        }
    }

    /// <summary>
    /// posts is the batch just added to the end of listPosts, or listPosts itself for a full
    /// redraw. count = listPosts.Count - posts.Count is where that batch starts: with 20 loaded and
    /// a batch of 5, pooled objects 15 to 19 are filled and 0 to 14 are left as they are.
    /// </summary>
    void UpdateTopicContent(RepeatedField<PostData> posts)
    {
        ServicePanel.RecordPanelList.Clear();

        // Paging is detached while items change, so value changes during the rebuild request
        // nothing; DelayeInitScrollbar re-attaches it.
        topicScrollbar.onValueChanged.RemoveAllListeners();

        SubmitBtn.interactable = true;
        SubmitBtn.gameObject.SetActive(true);

        firstOpen = false;

        int count = listPosts.Count - posts.Count;

        while (topicObj.Count < listPosts.Count)
        {
            GameObject topicGo = GameObject.Instantiate(TopicObj);
            topicObj.Add(topicGo);
        }

        for (int i = 0; i < posts.Count; i++)
        {
            GameObject topicGo = topicObj[count];
            topicGo.gameObject.SetActive(true);
            topicGo.transform.SetParent(Topic, false);

            Transform lineObj = topicGo.transform.Find("Line");
            lineObj.gameObject.SetActive(true);
            // Only the last item of this batch loses its separator line.
            if (i == posts.Count-1)
            {
                lineObj.gameObject.SetActive(false);
            }

            UpdateTopicItem(topicGo, posts[i]);

            count++;
        }
        // Pooled objects beyond the loaded topics stay hidden, for example after a reset to a
        // shorter list.
        for (int i = listPosts.Count; i < topicObj.Count; i++)
        {
            topicObj[i].gameObject.SetActive(false);
        }


        // SubmitBtn is shared, so each view removes the previous view's handler before adding its
        // own.
        SubmitBtn.onClick.RemoveAllListeners();
        SubmitBtn_Label.text = StringManager.GetString("nextpage");
        SubmitBtn.onClick.AddListener(() =>
        {
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);

            CustomerService.gameObject.SetActive(true);
            RecordPanel.gameObject.SetActive(false);

            InitCSPanel();

            // Back action for the new-topic form: it switches ServiceTog off and on again, then
            // redraws the full list.
            ServicePanel.RecordPanelList.Add(() =>
            {
                ServicePanel.ServiceTog.isOn = false;
                ServicePanel.ServiceTog.isOn = true;
                UpdateTopicContent(listPosts);
            });
        });

        // Disabling and re-enabling the ScrollRect makes it run its enable logic again with the
        // new content.
        ScrollRect scrollrect = topicScrollbar.transform.parent.GetComponent<ScrollRect>();
        scrollrect.enabled = false;
        scrollrect.enabled = true;

        StartCoroutine(DelayeInitScrollbar());
    }

    /// <summary>
    /// Waits two frames, so scrollbar value changes raised in those frames reach no paging handler.
    /// </summary>
    IEnumerator DelayeInitScrollbar()
    {
        yield return null;
        yield return null;
        topicScrollbar.onValueChanged.AddListener(OnScrollbarValueChanged);
    }

    /// <summary>
    /// Binds one pooled topic row to postData; the click handler captures postData, so old
    /// listeners are removed first or a reused row would also open its previous topic.
    /// </summary>
    void UpdateTopicItem(GameObject go, PostData postData)
    {
        Button button = go.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);

            TopicsDetail.gameObject.SetActive(true);
            postScrollbar.value = 1;
            RecordPanel.gameObject.SetActive(false);

            choosedTopicPostData = postData;
            // A thread already fetched is redrawn from cache; otherwise page zero is requested and
            // drawn when ReceiveListPost stores it.
            if (dic_listPostsData.ContainsKey(postData.topicID))
            {
                UpdatePostContent(dic_listPostsData[postData.topicID], postData);
            }
            else
            {
                GetListPostIdx(0, postCountPerPull, postData.topicID);
            }

            ServicePanel.RecordPanelList.Add(() =>
            {
                UpdateTopicContent(listPosts);
                RecordPanel.gameObject.SetActive(true);
                TopicsDetail.gameObject.SetActive(false);
            });
        });

        // This local hides the component's own transform for the rest of the method.
        Transform transform = go.transform;
        Text title = transform.Find("Title").GetComponent<Text>();
        Text label = transform.Find("Label").GetComponent<Text>();
        Text time = transform.Find("Time").GetComponent<Text>();
        Image image = transform.Find("Image").GetComponent<Image>();

        title.text = postData.title;
        UpdateToggleType(postData.topicState, label);
        time.text = Utility.GetTimeToString(postData.updateTime);
        if (postData.top)
        {
            image.overrideSprite = AtlasManager.LoadSprite("post_top");
        }
        else
        {
            image.overrideSprite = AtlasManager.LoadSprite("post_normal");
        }
    }

    /// <summary>
    /// Maps a post state to its localized label; PsDefault and any other state leave the text
    /// unchanged.
    /// </summary>
    void UpdateToggleType(PostState postState, Text textTof)
    {
        switch (postState)
        {
            case PostState.PsClosed:
                textTof.text = StringManager.GetString("alreadyend");
                break;
            case PostState.PsReplied:
                textTof.text = StringManager.GetString("alreadyreply");
                break;
            case PostState.PsOpened:
                textTof.text = StringManager.GetString("alreadysubmit");
                break;
            case PostState.PsPending:
                textTof.text = StringManager.GetString("alreadyask");
                break;
        }
    }

    /// <summary>
    /// Same batch scheme as UpdateTopicContent, but against dic_listPostsData[topicData.topicID],
    /// which must already hold the topic (the lookup throws otherwise) and already include posts at
    /// its end; count1 is the batch's start index.
    /// </summary>
    void UpdatePostContent(RepeatedField<PostData> posts, PostData topicData)
    {
        postScrollbar.onValueChanged.RemoveAllListeners();

        int count = posts.Count;
        int count1 = dic_listPostsData[topicData.topicID].Count - posts.Count;

        Text title = Post.Find("Title").GetComponent<Text>();
        title.text = topicData.title;

        while (postObj.Count < dic_listPostsData[topicData.topicID].Count)
        {
            GameObject topicGo = GameObject.Instantiate(PostObj);
            postObj.Add(topicGo);
        }
        for (int i = 0; i < count; i++)
        {
            postObj[count1].SetActive(true);
            postObj[count1].transform.SetParent(Post, false);

            UpdatePostItem(postObj[count1], posts[i]);

            count1++;
        }

        for (int i = dic_listPostsData[topicData.topicID].Count; i < postObj.Count; i++)
        {
            postObj[i].gameObject.SetActive(false);
        }

        // Closed topics hide the reply button.
        if (topicData.topicState == PostState.PsClosed)
        {
            SubmitBtn.gameObject.SetActive(false);
        }
        else
        {
            SubmitBtn.gameObject.SetActive(true);
        }
        SubmitBtn.interactable = true;

        SubmitBtn.onClick.RemoveAllListeners();
        SubmitBtn_Label.text = StringManager.GetString("posteditor");
        SubmitBtn.onClick.AddListener(() =>
        {
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);

            WriteMessage.gameObject.SetActive(true);
            TopicsDetail.gameObject.SetActive(false);

            InitWriteMessageUI(topicData);

            // Back action from the reply form: it redraws with the same posts batch that was drawn
            // when the form opened.
            ServicePanel.RecordPanelList.Add(() =>
            {
                TopicsDetail.gameObject.SetActive(true);
                UpdatePostContent(posts, topicData);
                WriteMessage.gameObject.SetActive(false);
            });
        });

        ScrollRect scrollrect = postScrollbar.transform.parent.GetComponent<ScrollRect>();
        scrollrect.enabled = false;
        scrollrect.enabled = true;

        StartCoroutine(DelayeInitPostScrollbar());
    }

    /// <summary>
    /// Same two-frame delay as DelayeInitScrollbar, for the thread scrollbar.
    /// </summary>
    IEnumerator DelayeInitPostScrollbar()
    {
        yield return null;
        yield return null;
        postScrollbar.onValueChanged.AddListener(OnPostScrollbarValueChanged);
    }

    /// <summary>
    /// Fills one thread row. replayIndex + 1 is added as numbers before the string is appended, so
    /// index 0 shows "1storey".
    /// </summary>
    void UpdatePostItem(GameObject go, PostData postData)
    {
        Transform info = go.transform.Find("Info");

        Text postname = info.Find("Text").GetComponent<Text>();
        postname.text = postData.posterName;
        Text posterTag = postname.transform.Find("Tag").GetComponent<Text>();

        Text label = info.Find("Label").GetComponent<Text>();
        UpdateToggleType(postData.postState, label);

        Text time = info.Find("Time").GetComponent<Text>();
        time.text = Utility.GetTimeToString(postData.createTime);

        Text replyindex = info.Find("ReplyIndex").GetComponent<Text>();
        replyindex.text = postData.replayIndex + 1 + "storey";

        Text brief = go.transform.Find("Brief").GetComponent<Text>();
        brief.text = postData.brief;

        Image image = go.transform.Find("Avatar").GetComponent<Image>();

        AvatarConfig avatarConfig = null;
        // User posts show the local player's avatar, not one from the post, and an empty tag.
        if (postData.posterType == PosterType.PTypeUser)
        {
            avatarConfig = ConfigManager.GetAvatarConfig(Singleton<PlayerManager>.Instance.PlayerInfo.avatar);
            image.overrideSprite = AtlasManager.LoadSprite(avatarConfig.IcoPath);
            posterTag.text = string.Empty;
        }
        else if (postData.posterType == PosterType.PTypeCS)
        {
            // Customer-service posts use a fixed avatar config and the localized tag; other poster
            // types leave the avatar and tag as the row last had them.
            avatarConfig = ConfigManager.GetAvatarConfig("102");
            image.overrideSprite = AtlasManager.LoadSprite(avatarConfig.IcoPath);
            posterTag.text = StringManager.GetString("customerservice");
        }
    }

    /// <summary>
    /// Handles every list reply. pageStart, topicID and isNewOrReply are those of the request,
    /// captured in GetListPostIdx; topicID -1 means the topic list, any other value one thread.
    /// </summary>
    void ReceiveListPost(AckListPosts ack, int pageStart, long topicID, bool isNewOrReply)
    {
        Debug.Log("GetListPostIdx errorCode:" + ack.errorCode);
        Debug.Log("GetListPostIdx ack.list.Count:" + ack.list.Count);
        Debug.Log("GetListPostIdx pageStart:" + pageStart);

        // On any error the reply is dropped silently and no view is updated; pulling, paused
        // while the request was out, starts again.
        if (ack.errorCode != PostError.PeNone)
        {
            if (topicID == -1)
                canPullListPost = true;
            else
                dic_canPullPost[topicID] = true;
            return;
        }

        // isNewOrReply (after a post, or a flagged reopen) throws away all topics and every cached
        // thread, so the next thread opened is fetched again.
        if (isNewOrReply)
        {
            // A full page means another may follow; a short one stops scroll paging.
            canPullListPost = ack.list.Count == postCountPerPull;
            pageStartIdx = 0;
            listPosts.Clear();
            dic_listPostsData.Clear();
            dic_canPullPost.Clear();
            dic_pageStartIdx.Clear();
            listPosts.AddRange(ack.list);
            UpdateTopicContent(ack.list);
            CustomerService.gameObject.SetActive(false);
            WriteMessage.gameObject.SetActive(false);
            RecordPanel.gameObject.SetActive(true);
            topicScrollbar.value = 1;
        }
        else if (topicID == -1)
        {
            // PostData is a protobuf message whose Equals compares field values, so Contains skips
            // a topic equal to one already held.
            foreach (PostData postData in ack.list)
            {
                if (!listPosts.Contains(postData))
                {
                    listPosts.Add(postData);
                }
            }
            canPullListPost = ack.list.Count == postCountPerPull;
            pageStartIdx = pageStart;
            UpdateTopicContent(ack.list);
            firstOpen = false;
        }
        else
        {
            if (!dic_listPostsData.ContainsKey(topicID))
            {
                // The first page is stored as the reply's own list; later pages are appended to
                // it.
                dic_listPostsData.Add(topicID, ack.list);
            }
            else
            {
                dic_listPostsData[topicID].AddRange(ack.list);
            }
            dic_canPullPost[topicID] = ack.list.Count == postCountPerPull;
            dic_pageStartIdx[topicID] = pageStart;
            // Drawn against choosedTopicPostData, so the reply is taken to belong to the thread
            // still open.
            UpdatePostContent(ack.list, choosedTopicPostData);
        }

        // Only a first page decides the empty marker: it shows when that page is empty, for topics
        // and threads alike.
        if (pageStart == 0)
        {
            if (ack.list.Count != 0)
            {
                NoRecord.gameObject.SetActive(false);
            }
            else
            {
                NoRecord.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Prepares the reply form for topicData; submit stays disabled until OnValueChanged6 sees
    /// text.
    /// </summary>
    void InitWriteMessageUI(PostData topicData)
    {
        SubmitBtn.interactable = false;
        ReplyInput.text = "";

        WriteMessage_Title.text = "[" + topicData.title + "]";
        WriteMessage_NickName.text = Singleton<PlayerManager>.Instance.PlayerInfo.name;
        AvatarConfig avatarConfig = null;
        avatarConfig = ConfigManager.GetAvatarConfig(Singleton<PlayerManager>.Instance.PlayerInfo.avatar);
        if (avatarConfig != null)
        {
            AvatarImage.overrideSprite = AtlasManager.LoadSprite(avatarConfig.IcoPath);
        }

        // Setting isOn raises OnValueChanged4 only if the toggle was off, making choosedState
        // PsPending; if it was already on, choosedState keeps its value.
        FeedbackTog.isOn = true;

        SubmitBtn.onClick.RemoveAllListeners();
        SubmitBtn_Label.text = StringManager.GetString("postsend");
        SubmitBtn.onClick.AddListener(() =>
        {
            // Passing topicID as replyToID marks this as a reply, so CreateNewPost sends
            // choosedState instead of PsOpened.
            CreateNewPost(topicData.title, ReplyInput.text, topicData.topicID, topicData.topicID);
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        });
    }

    /// <summary>
    /// Prepares the new-topic form. Clearing the inputs raises their change handlers, which keep
    /// submit disabled until title and message both have text.
    /// </summary>
    void InitCSPanel()
    {
        SubmitBtn.interactable = false;

        TitleInput.text = "";
        MessageInput.text = "";

        NickNameTextCS.text = Singleton<PlayerManager>.Instance.PlayerInfo.name;
        AvatarConfig avatarConfig = null;
        avatarConfig = ConfigManager.GetAvatarConfig(Singleton<PlayerManager>.Instance.PlayerInfo.avatar);
        if (avatarConfig != null)
        {
            AvatarImageCS.overrideSprite = AtlasManager.LoadSprite(avatarConfig.IcoPath);
        }

        // As with FeedbackTog, OnValueChanged resets choosedType only if BugTog was off.
        BugTog.isOn = true;

        SubmitBtn.onClick.RemoveAllListeners();
        SubmitBtn_Label.text = StringManager.GetString("postsend");
        SubmitBtn.onClick.AddListener(() =>
        {
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);

            // -1 for both IDs marks a new topic, sent as PsOpened and answered with the
            // PostSuccess_New hint.
            CreateNewPost(TitleInput.text, MessageInput.text, -1, -1);       
        });
    }


    #region 监听事件
    void OnScrollbarValueChanged(float value)
    {
        AutoPullListPost(TopicList, Topic, topicGridOffset, true);
    }

    void OnPostScrollbarValueChanged(float value)
    {
        AutoPullListPost(PostList, Post, postGridOffset, false);
    }

    /// <summary>
    /// Each toggle handler stores its choice only when switched on and greys its label; switching
    /// off turns the label white.
    /// </summary>
    void OnValueChanged(bool flag)
    {
        Text textBug = BugTog.transform.Find("Text").GetComponent<Text>();
        if (flag)
        {
            choosedType = PostType.PtProblemFeedback;
            textBug.color = new Color(0.3529412f, 0.3529412f, 0.3529412f);
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        }
        else
        {
            textBug.color = Color.white;
        }
    }

    void OnValueChanged2(bool flag)
    {
        Text text = PostTog.transform.Find("Text").GetComponent<Text>();
        if (flag)
        {
            choosedType = PostType.PtPostReward;
            text.color = new Color(0.3529412f, 0.3529412f, 0.3529412f);
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        }
        else
        {
            text.color = Color.white;
        }
    }

    void OnValueChanged3(bool flag)
    {
        Text text = AdviseTog.transform.Find("Text").GetComponent<Text>();
        if (flag)
        {
            choosedType = PostType.PtQanda;
            text.color = new Color(0.3529412f, 0.3529412f, 0.3529412f);
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        }
        else
        {
            text.color = Color.white;
        }
    }

    void OnValueChanged4(bool flag)
    {
        Text feedbackText = FeedbackTog.transform.Find("Text").GetComponent<Text>();
        if (flag)
        {
            choosedState = PostState.PsPending;
            feedbackText.color = new Color(0.3529412f, 0.3529412f, 0.3529412f);
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        }
        else
        {
            feedbackText.color = Color.white;
        }
    }

    void OnValueChanged5(bool flag)
    {
        Text textQs = QATog.transform.Find("Text").GetComponent<Text>();

        if (flag)
        {
            // QATog sends PsClosed as the reply's state.
            choosedState = PostState.PsClosed;
            textQs.color = new Color(0.3529412f, 0.3529412f, 0.3529412f);
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
        }
        else
        {
            textQs.color = Color.white;
        }
    }

    /// <summary>
    /// Enables submit for any non-empty reply. Above 500 in GetStringLength units, which need not
    /// equal str.Length, one char is dropped; writing ReplyInput.text raises this handler again, so
    /// trimming repeats until the text fits.
    /// </summary>
    void OnValueChanged6(string str)
    {
        if (Utility.GetStringLength(str) != 0)
        {
            SubmitBtn.interactable = true;
        }
        else
        {
            SubmitBtn.interactable = false;
        }

        if (Utility.GetStringLength(str) > 500)
        {
            int strLength = str.Length;
            str = str.Remove(strLength - 1);
            ReplyInput.text = str;
        }
    }

    /// <summary>
    /// The message limit works like the reply limit at 500, but submit depends on both form fields.
    /// </summary>
    void OnValueChanged1(string str)
    {
        UpdateSubmitState();

        if (Utility.GetStringLength(str) > 500)
        {
            int strLength = str.Length;
            str = str.Remove(strLength - 1);
            MessageInput.text = str;
        }
    }

    /// <summary>
    /// The title limit is 32, trimmed the same way.
    /// </summary>
    void OnValueChanged2(string str)
    {
        UpdateSubmitState();

        if (Utility.GetStringLength(str) > 32)
        {
            int strLength = str.Length;
            str = str.Remove(strLength - 1);
            TitleInput.text = str;
        }
    }

    /// <summary>
    /// Submit is enabled only when both title and message are non-empty.
    /// </summary>
    void UpdateSubmitState()
    {
        SubmitBtn.interactable = false;

        if (Utility.GetStringLength(TitleInput.text) > 0)
        {
            if (Utility.GetStringLength(MessageInput.text) > 0)
            {
                SubmitBtn.interactable = true;
            }
        }
    }
    #endregion

    /// <summary>
    /// 翻页
    /// </summary>
    /// <param name="viewport">滑动范围</param>
    /// <param name="content">滑动容器</param>
    /// <param name="grid">列表条目高度</param>
    /// <param name="isTopic">翻页处理类型</param>
    void AutoPullListPost(Transform viewport, Transform content, float grid, bool isTopic)
    {
        // y1 is how far the content has moved relative to the viewport, and y2 the content height
        // still below the viewport's middle.
        float viewHeight = viewport.GetComponent<RectTransform>().rect.height;
        float contentHeight = content.GetComponent<RectTransform>().rect.height;

        Vector3 originalPos = viewport.transform.localPosition;
        Vector3 cardPos = content.transform.localPosition;

        float y1 = cardPos.y - originalPos.y;
        float y2 = contentHeight - y1 - viewHeight / 2;

        // A pull happens only when more than one and at most five rows remain: with grid 100,
        // content 2000, view 800 and y1 1200, y2 is 400, count 4, and the next page is requested;
        // at y1 500, y2 is 1100 and count 11, so nothing happens.
        if (y2 > grid)
        {
            int count = (int)(y2 / grid);
            if (count > 5)
            {
                return;
            }

            if (isTopic)
            {
                if (canPullListPost)
                {
                    // The page index moves when the reply is stored; pulling is paused until then.
                    canPullListPost = false;
                    GetListPostIdx(pageStartIdx + 1, postCountPerPull, -1);
                }
            }
            else
            {
                long topicID = choosedTopicPostData.topicID;
                // A thread can page only after one of its pages was stored, which is when both
                // keys exist.
                if (dic_canPullPost.ContainsKey(topicID) && dic_canPullPost[topicID] && dic_pageStartIdx.ContainsKey(topicID))
                {
                    // The thread's page index only moves when the reply is stored; pulling is
                    // paused until then.
                    dic_canPullPost[topicID] = false;
                    GetListPostIdx(dic_pageStartIdx[topicID] + 1, postCountPerPull, topicID);
                }
            }
        }
    }

    /// <summary>
    /// 新的帖子请求
    /// </summary>
    /// <param name="title"></param>
    /// <param name="content"></param>
    /// <param name="topicId"></param>
    /// <param name="replyToID"></param>
    void CreateNewPost(string title, string content, long topicId = 0, long replyToID = -1)
    {
        // Builds the post from the player's identity and the chosen type. replyToID -1 sends state
        // PsOpened; any other value sends choosedState.
        ReqNewPost reqNewPost = new ReqNewPost();
        PostData postData = new PostData();
        postData.title = title;
        postData.brief = content;
        postData.section = PostSection.PsProblemFeedback;
        postData.posterName = Singleton<PlayerManager>.Instance.PlayerInfo.name;
        postData.posterID = Singleton<PlayerManager>.Instance.PlayerID;
        postData.posterType = PosterType.PTypeUser;
        postData.postType = choosedType;
        postData.topicID = topicId;
        postData.postState = PostState.PsOpened;
        if (replyToID != -1)
        {
            postData.postState = choosedState;
        }
        postData.replyToID = replyToID;
        reqNewPost.post = postData;

        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqNewPost, AckNewPost>(reqNewPost,
        AckNewPost =>
        {
            Debug.Log("请求意见碎片回包：" + AckNewPost.errorCode);
            // The hint popup is shown for success and failure alike.
            ReceiveNewPost(AckNewPost.errorCode, topicId);
            if (AckNewPost.errorCode == PostError.PeNone)
            {
                // On success the topic list is reloaded from page zero as a reset, and
                // ReceiveListPost then closes both forms and shows the topic list.
                GetListPostIdx(0, postCountPerPull, -1, true);
            }
        }, 5f);
    }

    /// <summary>
    /// Maps a post result to a localized hint; a code not listed shows an empty hint.
    /// </summary>
    void ReceiveNewPost(PostError errorCode, long topicId)
    {
        string content = "";
        switch (errorCode)
        {
            case PostError.PeNone:
                if (topicId != -1)
                {
                    content = StringManager.GetString("PostSuccess_Reply");
                }
                else
                {
                    content = StringManager.GetString("PostSuccess_New");
                }
                break;
            case PostError.PeSvrLimit:
                content = StringManager.GetString("context_1362");
                break;
            case PostError.PeInvalidInput:
                content = StringManager.GetString("context_1358");
                break;
            case PostError.PeWords:
                content = StringManager.GetString("PostError_Words");
                break;
            case PostError.PeCooldown:
                content = StringManager.GetString("PostError_Cooldown");
                break;
            case PostError.PeBan:
                content = StringManager.GetString("PostError_Ban");
                break;
            case PostError.PeBlacklist:
                content = StringManager.GetString("PostError_Blacklist");
                break;
        }

        UIManager.ShowPopup(PopupType.HintPopup, content, null, null, false);
    }

    #region 翻页

    /// <summary>
    /// Single entry for list requests. The callback captures idxStart, topicID and isNewOrReply, so
    /// ReceiveListPost knows which list the reply belongs to; AutoPullListPost advances idxStart by
    /// one per pull, so it counts pages, not items.
    /// </summary>
    void GetListPostIdx(int idxStart, int count, long topicID, bool isNewOrReply = false)
    {
        ReqListPosts req = new ReqListPosts();
        req.playerID = Singleton<PlayerManager>.Instance.PlayerID;
        req.pageStart = idxStart;
        req.pageCount = count;
        req.topicID = topicID;
        req.section = PostSection.PsProblemFeedback;

        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqListPosts, AckListPosts>(req,
           AckListPosts =>
           {
               ReceiveListPost(AckListPosts, idxStart, topicID, isNewOrReply);
           }, 5f);
    }
    #endregion
}

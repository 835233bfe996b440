/*
 * Drives a panel for equipping emojis. A fixed row of slot toggles (placeSort) shows the equipped
 * emojis, and a scrollable pool of instantiated items shows every owned emoji. Each refresh runs
 * three steps in order. UpdataEmojiUsing parses the player's '|'-separated equipped string into
 * slot positions and the owned ids. ResetEmoji then wires the slots, and GetServerEmoji resizes
 * and refreshes the pool. Selecting a slot or item raises it through EmojiAnimManager, which
 * records the last animated transform in shared fields so a click on the panel or disabling it can
 * lower that transform again. Unequipping sends the rebuilt string to the server and refreshes
 * again on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Protocols;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class EmojiPanel : MonoBehaviour
{
    /// <summary>
    /// Parent of the pooled emoji items; its GridLayoutGroup is enabled only for the first frame
    /// after each enable.
    /// </summary>
    private Transform emojiPointsTrans;
    //滚动列表
    private ScrollRect scrollView;
    //记录表情顺序
    private List<string> allEmojiList = new List<string>();
    //表情池
    private List<GameObject> showEmojisPool = new List<GameObject>();
    //表情列表（人物用）
    private List<string> emojiGetlist = new List<string>();
    //placeSort组 包含了所有表情格子
    private List<Transform> placeSort = new List<Transform>();
    //记录刷新的表情ID
    private string uploadEmojiId;
    //记录选中表情的ID
    private string selectEmojiId;
    //表情移动间距
    private float EmojiOffset;
    //描述文字obj
    private Text texEmojiDesc;
    //表情预设体
    private GameObject EmojiPrefab;
    //表情组
    private ToggleGroup emojiGroup;
    //表情是否播放动画
    private bool isTweening = true;
    //表情使用中检测
    private Transform emojiUsingTrans;
    //记录表情是否处于使用状态的bool
    private bool istweening;
    //记录数据的Dictionary
    private Dictionary<string, long> emojiDict = new Dictionary<string, long>();

    //使用中的表情id
    private string[] emojiIds;

    /// <summary>
    /// Slot i is the child named "Emojitab" + i, so a placeSort index equals a position in the
    /// equipped string.
    /// </summary>
    void Awake()
    {
        placeSort.Clear();
        texEmojiDesc = transform.Find("EmojiDesc").GetComponent<Text>();
        emojiPointsTrans = transform.Find("ScrollViewMask/EmojiPoints");
        //找到滚动列表
        scrollView = transform.Find("Scroll View").GetComponent<ScrollRect>();
        emojiGroup = GetComponent<ToggleGroup>();
        //初始化表情数
        for (int i = 0; i < GlobalData.emojiMaxCount; ++i)
        {
            int index = i;
            //placeSort组 包含了所有表情格子
            placeSort.Add(transform.Find("Emojitab" + index));
            // Slots and pool items share one ToggleGroup, so at most one of them is on at a time.
            placeSort[i].GetComponent<Toggle>().group = emojiGroup;
        }

        //取消proLayout的初始化自动移动
        transform.Find("ScrollViewMask/EmojiPoints").GetComponent<GridLayoutGroup>().enabled = false;
        // Loaded once here and reused each time GetServerEmoji grows the pool.
        EmojiPrefab = AssetManager.Load(ResourcePath.UIItemPath + "EmojiItem.prefab") as GameObject;
        // The height of slot 0's "Emoji_used" child is the distance every raise and lower tween
        // moves an emoji.
        EmojiOffset = placeSort[0].Find("Emoji_used").GetComponent<RectTransform>().sizeDelta.y;
        // A click on the panel's own Button lowers whatever emoji is still raised.
        transform.GetComponent<Button>().onClick.AddListener(CheckEmojiPos);
    }

    /// <summary>
    /// UpdataEmojiUsing must run first, because ResetEmoji and GetServerEmoji read the dictionary
    /// and lists it rebuilds.
    /// </summary>
    public void OnEnable()
    {
        // The layout group positions pool items for one frame; WaitFrameEnd then turns it off so
        // later DOLocalMoveY tweens on items are not overridden by the layout.
        emojiPointsTrans.GetComponent<GridLayoutGroup>().enabled = true;
        scrollView.enabled = true;
        texEmojiDesc.text = string.Empty;
        UpdataEmojiUsing();
        ResetEmoji();
        GetServerEmoji();
        StartCoroutine(WaitFrameEnd());
    }

    public void OnDisable()
    {
        if (emojiUsingTrans != null)
        {
            // isTweening is false only while an emoji is raised; istweening then holds false, so
            // passing it lowers the emoji before the panel hides.
            if (!isTweening)
            {
                EmojiAnimManager(emojiUsingTrans, istweening);
                emojiUsingTrans = null;
            }
        }
    }

    IEnumerator WaitFrameEnd()
    {
        yield return null;
        //在一帧之后改变移动Contents的方式，使初始时不移动
        emojiPointsTrans.GetComponent<GridLayoutGroup>().enabled = false;
    }

    //初始化表情UI
    void ResetEmoji()
    {
        // Each equipped id goes to slot emojiDict[id], not its list index: for the string "a||b",
        // b is drawn in slot 2.
        for (int i = 0; i < emojiGetlist.Count; i++)
        {
            // Copying i gives each listener its own index; the lambda would otherwise see the loop
            // variable's final value.
            int temp = i;
            EmojiConfig emojiConfigTemp = ConfigManager.GetEmojiConfig(emojiGetlist[temp]);
            Sprite emojiIcon = UnityEngineExt.AtlasManager.LoadSprite(emojiConfigTemp.Icon);
            int pos = (int)emojiDict[emojiGetlist[temp]];
            placeSort[pos].Find("Image").GetComponent<Image>().gameObject.SetActive(true);
            placeSort[pos].Find("Image").GetComponent<Image>().overrideSprite = emojiIcon;
            //表情移动部分
            placeSort[pos].GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            placeSort[pos].GetComponent<Toggle>().onValueChanged.AddListener((b) =>
            {
                MoveEmojisInit(placeSort[pos], emojiGetlist[temp], b, pos);
                // A pool item picked earlier made itself non-interactable; if it is not equipped,
                // toggling a slot makes it clickable again.
                if (!emojiGetlist.Contains(selectEmojiId) && selectEmojiId != null)
                {
                    showEmojisPool[allEmojiList.IndexOf(selectEmojiId)].GetComponent<Toggle>().interactable = true;
                }
            });
        }

        // Any slot whose index is not a value in emojiDict is treated as empty: icon hidden, text
        // cleared, and its toggle rewired to OnEmptyTabSelect.
        for (int i = 0; i < placeSort.Count; i++)
        {
            bool isUsing = false;
            foreach (var VARIABLE in emojiDict)
            {
                if (VARIABLE.Value == i)
                {
                    isUsing = true;
                }
            }

            if (isUsing)
                continue;

            placeSort[i].Find("Image").GetComponent<Image>().gameObject.SetActive(false);
            placeSort[i].transform.Find("Emoji_used").GetComponent<Text>().text = string.Empty;
            placeSort[i].GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
            placeSort[i].Find("Emoji_used").GetComponent<Button>().onClick.RemoveAllListeners();
            placeSort[i].GetComponent<Toggle>().onValueChanged.AddListener(OnEmptyTabSelect);
        }
    }

    /// <summary>
    /// Selecting a slot enables its EmojiDrop, records the id, shows the name and an unequip
    /// button, then raises the slot; deselecting lowers it and disables EmojiDrop.
    /// </summary>
    void MoveEmojisInit(Transform tran, string emojiId, bool b, int tranPos)
    {
        int index = tranPos;
        Transform EmojiUsedBtn = tran;
        Button unUsedBtn = EmojiUsedBtn.Find("Emoji_used").GetComponent<Button>();
        EmojiDrop emojiDrop = EmojiUsedBtn.GetComponent<EmojiDrop>();
        emojiDrop.enabled = false;
        if (b)
        {
            emojiDrop.enabled = true;
            uploadEmojiId = emojiId;
            EmojiConfig emojiConfig = ConfigManager.GetEmojiConfig(emojiId);
            //描述文字
            SetEmoji(emojiConfig);
            unUsedBtn.gameObject.SetActive(true);
            unUsedBtn.onClick.RemoveAllListeners();
            // 取消使用表情
            unUsedBtn.onClick.AddListener(() =>
            {
                // uploadEmojiId is read at click time, so the slot turned off belongs to the most
                // recently selected emoji.
                placeSort[(int)emojiDict[uploadEmojiId]].GetComponent<Toggle>().isOn = false;
                // Only the entry is blanked; the array keeps its length so other emojis keep their
                // slot positions.
                emojiIds[index] = string.Empty;

                var ids = string.Empty;
                for (var i = 0; i < emojiIds.Length; i++)
                {
                    // Joins with '|' and no trailing separator, matching UpdataEmojiUsing's split:
                    // ["", "", "b"] becomes "||b".
                    ids += emojiIds[i] + (i != emojiIds.Length - 1 ? "|" : string.Empty);
                }

                var reqSetEmojis = new ReqSetEmojis {emoji_ids = ids};
                // On NoError the whole panel is rebuilt from PlayerManager; the local lowering
                // below happens right away, without waiting for the reply.
                Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSetEmojis, AckSetEmojis>(reqSetEmojis,
                    (ackSetEmojis) =>
                    {
                        if (ackSetEmojis.error_code == ItemError.NoError)
                        {
                            UpdataEmojiSet();
                        }
                    }, 5f);
                GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
                unUsedBtn.gameObject.SetActive(false);
                EmojiAnimManager(EmojiUsedBtn, false);
                texEmojiDesc.text = string.Empty;
            });
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
            EmojiAnimManager(EmojiUsedBtn, true);
        }
        else
        {
            EmojiAnimManager(EmojiUsedBtn, false);
            EmojiUsedBtn.GetComponent<Toggle>().interactable = true;
            emojiDrop.enabled = false;
        }
    }

    //生成人物自身的所有表情
    void GetServerEmoji()
    {
        // The pool is resized to allEmojiList and existing objects are reused: with 5 pooled and 3
        // owned, items 3 and 4 are destroyed and removed.
        if (showEmojisPool.Count > allEmojiList.Count)
        {
            for (int i = allEmojiList.Count; i < showEmojisPool.Count; i++)
            {
                Destroy(showEmojisPool[i]);
            }

            showEmojisPool.RemoveRange(allEmojiList.Count, showEmojisPool.Count - allEmojiList.Count);
        }
        else
        {
            for (int i = showEmojisPool.Count; i < allEmojiList.Count; i++)
            {
                GameObject newGo = Instantiate(EmojiPrefab);
                UIManager.ReplaceString(newGo);
                newGo.transform.SetParent(emojiPointsTrans, false);
                //将新生成的表情格子添加到表情池中
                showEmojisPool.Add(newGo);
            }
        }

        // Every pooled item is first reset to scale 1, hidden used button and full brightness and
        // saturation, then marked.
        for (int i = 0; i < showEmojisPool.Count; i++)
        {
            int temp = i;
            string id = allEmojiList[temp];
            GameObject go = showEmojisPool[temp];
            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.Find("Emoji_used").gameObject.SetActive(false);
            EmojiConfig emojiConfig = ConfigManager.GetEmojiConfig(id);
            //由本地资源加载收集到的表情
            Sprite emojiIcon = UnityEngineExt.AtlasManager.LoadSprite(emojiConfig.Icon);
            go.transform.Find("Image").GetComponent<Image>().overrideSprite = emojiIcon;
            ColorTune colorTune = go.transform.Find("Image").GetComponent<ColorTune>();
            colorTune.Brightness = 1f;
            colorTune.Satruation = 1f;
            //组挂在根目录
            go.GetComponent<Toggle>().group = emojiGroup;
            EmojiItem emojiItem = go.GetComponent<EmojiItem>();
            emojiItem.SetContent(emojiConfig);
            //取消组件的启用
            emojiItem.enabled = false;
            //使用中的表情变灰且不可选
            if (emojiGetlist.Contains(id))
            {
                go.GetComponent<Toggle>().interactable = false;
                colorTune.Brightness = 0.7f;
                colorTune.Satruation = 0.3f;
            }
            else
            {
                go.GetComponent<Toggle>().interactable = true;
                go.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                // A selected item stores its id in both uploadEmojiId and selectEmojiId, rises,
                // turns non-interactable so another click cannot untoggle it, and freezes
                // scrolling; turning it off reverses all of this.
                go.GetComponent<Toggle>().onValueChanged.AddListener((b) =>
                {
                    if (b)
                    {
                        emojiItem.enabled = true;
                        uploadEmojiId = id;
                        selectEmojiId = id;
                        GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
                        EmojiAnimManager(go.transform, true);
                        go.transform.Find("Emoji_used").gameObject.SetActive(true);
                        go.GetComponent<Toggle>().interactable = false;
                        scrollView.enabled = false;
                    }
                    else
                    {
                        EmojiAnimManager(go.transform, false);
                        emojiItem.enabled = false;
                        go.GetComponent<Toggle>().interactable = true;
                        scrollView.enabled = true;
                    }
                });
            }
        }
    }

    void SetEmoji(EmojiConfig emojiConfig)
    {
        // Shows the config's Name as the description.
        texEmojiDesc.text = emojiConfig.Name;
        if (string.IsNullOrEmpty(uploadEmojiId))
            return;
    }

    //表情使用动画
    public void EmojiAnimManager(Transform tra, bool isUse)
    {
        // Every call records tra and !isUse, even when ignored. isTweening true means nothing is
        // raised; raising runs only then and lowering only otherwise, so repeated calls in one
        // direction do nothing.
        emojiUsingTrans = tra;
        istweening = !isUse;
        if (isUse)
        {
            if (!isTweening)
                return;

            // A raise snaps scale to 0.3, grows to 1.2 in 0.1s, then moves up by EmojiOffset; the
            // target y is taken from the position when the sequence is built.
            tra.localScale = new Vector3(0.3f, 0.3f, 1);
            Sequence sequenceEmoji = DOTween.Sequence();
            sequenceEmoji.Append(tra.DOScale(1.2f, 0.1f)).Append(tra.DOLocalMoveY(tra.localPosition.y + EmojiOffset, 0.1f));
            isTweening = false;
        }
        else
        {
            if (isTweening)
                return;

            Sequence sequenceEmoji = DOTween.Sequence();
            sequenceEmoji.Append(tra.DOScale(1f, 0.1f))
                .Append(tra.DOLocalMoveY(tra.localPosition.y - EmojiOffset, 0.1f))
                .OnComplete(() => { tra.Find("Emoji_used").GetComponent<Button>().gameObject.SetActive(false); });
            // The flag flips immediately, not when the tween ends.
            isTweening = true;
            scrollView.enabled = true;
        }
    }

    //更新表情
    public void UpdataEmojiSet()
    {
        // Same three ordered steps as OnEnable, without resetting the layout or the description.
        UpdataEmojiUsing();
        ResetEmoji();
        GetServerEmoji();
    }

    //获取已有emoji表情信息
    void UpdataEmojiUsing()
    {
        // All three collections are rebuilt from scratch on every call.
        allEmojiList.Clear();
        emojiGetlist.Clear();
        emojiDict.Clear();
        string emojiUsing = Singleton<PlayerManager>.Instance.EmojiUsing;
        // Split keeps empty entries, so index i stays slot i: "a||b" gives ["a","","b"], and an
        // empty string gives one empty entry with nothing equipped.
        emojiIds = emojiUsing.Split('|');
        for (int i = 0; i < emojiIds.Length; i++)
        {
            if (emojiIds[i] != string.Empty)
            {
                // A repeated id keeps its first position in emojiDict but is still added to
                // emojiGetlist again.
                if (!emojiDict.ContainsKey(emojiIds[i]))
                    emojiDict.Add(emojiIds[i], i);
                emojiGetlist.Add(emojiIds[i]);
            }
        }

        // Each config id whose text before the last '_' equals an owned entry's id is added once,
        // in owned-list order, then config order.
        var dict = Singleton<PlayerManager>.Instance.EmojiDataList;
        for (int i = 0; i < dict.Count; i++)
        {
            string[] strings = ConfigManager.GetEmojiIds();
            for (int j = 0; j < strings.Length; j++)
            {
                string resId = strings[j].Substring(0, strings[j].LastIndexOf('_'));
                if (dict[i].id == resId && !allEmojiList.Contains(strings[j]))
                {
                    allEmojiList.Add(strings[j]);
                }
            }
        }
    }

    //点击空白处收起表情
    void CheckEmojiPos()
    {
        // After a raise istweening is false, so this lowers the emoji, restores its
        // interactability and forgets it.
        if (emojiUsingTrans != null)
            if (!isTweening)
            {
                EmojiAnimManager(emojiUsingTrans, istweening);
                emojiUsingTrans.GetComponent<Toggle>().interactable = true;
                emojiUsingTrans = null;
            }
    }

    //选中空的表情格子
    void OnEmptyTabSelect(bool isOn)
    {
        // Choosing an empty slot turns off the last chosen emoji, whether it was in a slot or in
        // the pool.
        if (!isOn)
            return;

        if (emojiGetlist.Contains(uploadEmojiId))
        {
            placeSort[(int)emojiDict[uploadEmojiId]].GetComponent<Toggle>().isOn = false;
        }

        if (allEmojiList.Contains(uploadEmojiId))
        {
            showEmojisPool[allEmojiList.IndexOf(uploadEmojiId)].GetComponent<Toggle>().isOn = false;
        }

        // Re-enables a pool item that was picked but is not equipped, since its own handler left
        // it non-interactable.
        if (!emojiGetlist.Contains(selectEmojiId) && selectEmojiId != null)
        {
            showEmojisPool[allEmojiList.IndexOf(selectEmojiId)].GetComponent<Toggle>().interactable = true;
        }
    }
}

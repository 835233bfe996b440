/*
 * Handles an emoji being dropped onto one emoji slot. It takes the dragged EmojiItem, shows its
 * icon in the slot's frame and locks that item's toggle. It then rebuilds the player's
 * '|'-separated emoji list with the item's ID at this slot's position and sends the list to the
 * server. Pointer-enter also caches the dragged item, and a successful reply makes the enclosing
 * EmojiPanel refresh its set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Protocols;

/// <summary>
/// 表情拖放
/// </summary>
public class EmojiDrop : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
{
    private EmojiItem portraitItem;
    private Image frame;
    private string PosName;

    private void Awake()
    {
        frame = transform.Find("Image").GetComponent<Image>();
        // The object name is cached here because OnDrop parses it into the slot index.
        PosName = base.transform.name;
    }

    public void OnDrop(PointerEventData eventData)
    {
        JustGetUIPortraitItem(eventData);

        if (portraitItem == null)
            return;

        frame.overrideSprite = portraitItem.m_icoSprite;
        portraitItem.m_tog.interactable = false;

        string usingEmoji = Singleton<PlayerManager>.Instance.EmojiUsing;

        int index = -1;

        // The slot index comes from the object name: "Emojitab3" (EmojiPanel's slot names) gives 3. A name
        // that matches no sibling index leaves -1.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            if (PosName == "Emojitab" + i)
            {
                index = i;
                break;
            }
        }

        // With no emojis set yet, the list starts as emojiMaxCount null entries, which join as
        // empty fields.
        string[] emoji_id = new string[GlobalData.emojiMaxCount];
        string resultEmoji = string.Empty;

        if (!string.IsNullOrEmpty(usingEmoji))
        {
            emoji_id = usingEmoji.Split('|');
        }

        List<string> emojisList = new List<string>(emoji_id);

        if (!string.IsNullOrEmpty(portraitItem.m_emojiConfig.ID))
        {
            // An ID already in the list keeps its existing position, so dropping it on another
            // slot rewrites it in place instead of adding a second copy.
            if (emojisList.Contains(portraitItem.m_emojiConfig.ID))
            {
                index = emojisList.IndexOf(portraitItem.m_emojiConfig.ID);
            }

            emoji_id[index] = portraitItem.m_emojiConfig.ID;
        }
        else
        {
            emoji_id[index] = portraitItem.m_emojiConfig.ID;
        }

        // Nulls concatenate as empty text. With four slots, none set, and ID 7 dropped on slot 1,
        // the result is "|7||".
        for (int i = 0; i < emoji_id.Length; i++)
        {
            resultEmoji = resultEmoji + emoji_id[i] + (i != emoji_id.Length - 1 ? "|" : string.Empty);
        }

        ReqSetEmojis data = new ReqSetEmojis();

        data.emoji_ids = resultEmoji;

        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSetEmojis, AckSetEmojis>(data, A =>
        {
            if (A.error_code == ItemError.ERROR_OK)
            {
                // Only on ERROR_OK does the enclosing panel reload, so a failed request leaves the
                // displayed set unrefreshed.
                EmojiPanel emo = Utility.FindInParents<EmojiPanel>(gameObject);
                emo.UpdataEmojiSet();
            }
        }, 5f);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (eventData == null)
            return;
        JustGetUIPortraitItem(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
       
    }

    /// <summary>
    /// 延迟交互（图片拖动位置问题）
    /// </summary>
    IEnumerator DelayEnableInteract()
    {
        // Waits one frame before making this object's Toggle interactable again.
        yield return null;
        transform.GetComponent<Toggle>().interactable = true;
    }

    /// <summary>
    /// 获取拖动物体
    /// </summary>
    private void JustGetUIPortraitItem(PointerEventData eventData)
    {
        GameObject dragObject = eventData.pointerDrag;

        // When nothing is being dragged, the previously found item is kept.
        if (dragObject != null)
        {
            portraitItem = dragObject.GetComponent<EmojiItem>();
        }
    }
}

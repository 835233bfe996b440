/*
 * Fills the battle emoji panel. Awake finds the slot buttons by name, and Start gives the first
 * slots an icon and a click that plays that emoji's fireworks on the player's aircraft. Leftover
 * slots show no icon. A click on any slot hides the panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Protocols;
using System.Collections.Generic;
using UnityEngineExt;


public class EmojiPanelInBattle : MonoBehaviour
{
    List<Transform> li = new List<Transform>();
    void Awake()
    {
        for (int i = 0; i < GlobalData.emojiMaxCount; i++)
        {
            int index = i;
            li.Add(transform.Find("emoji_" + index));
        }
    }

    List<EmojiConfig> emojiDate = new List<EmojiConfig>();
	
	void Start ()
	{
        InitEmoji();
        // Expects no more configs than slots. Each closure captures its own copy of the index, so
        // a click reads its own slot's config.
        for(int i=0; i< emojiDate.Count; i++)
        {
            int temp = i;
            Sprite sp = AtlasManager.LoadSprite(emojiDate[temp].Icon);
            li[temp].Find("Image").gameObject.SetActive(true);
            li[temp].Find("Image").GetComponent<Image>().overrideSprite = sp;
            li[temp].GetComponent<Button>().onClick.AddListener(delegate() {
                Aircraft.Self.PlayFireworks(emojiDate[temp].ID);                //表情ID
                gameObject.SetActive(false);
            });
        }
        // Slots without a config only hide the panel when clicked.
        for(int i = emojiDate.Count; i < li.Count; i++)
        {
            li[i].Find("Image").gameObject.SetActive(false);
            li[i].GetComponent<Button>().onClick.AddListener(delegate () { OnClick(); });
        }
    }

    private void InitEmoji()
    {
    }

    private void OnClick()
    {
        gameObject.SetActive(false);
    }
}

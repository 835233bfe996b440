/*
 * Fills a scroll list with one entry per configured news item, reusing pooled item objects, and
 * opens a sibling detail panel when an entry is clicked. Awake caches the list container, the item
 * prefab, the detail panel and the enclosing ServicePanel, and OnEnable relies on these to grow
 * the pool, bind each entry and hide extra ones. A click hides this list, shows the title and
 * content lines in the detail panel, and queues a callback that re-toggles NewsTog and hides that
 * panel.
 */
using System;
using System.Collections.Generic;
using Protocols;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngineExt;

public class NewsItemPage : MonoBehaviour
{
    private Transform content;
    private GameObject panel;
    private SetCommonPanel setCommonPanel;
    private GameObject newsitempage;
    /// <summary>
    /// The pool only grows; when there are fewer news ids, the extra instances are kept but
    /// deactivated.
    /// </summary>
    private List<GameObject> itemList = new List<GameObject>();
    private ServicePanel servicePanel;

    private void Awake()
    {
        content = transform.Find("Scroll View/Viewport/Content");
        newsitempage = AssetManager.Load<GameObject>(ResourcePath.UIItemPath + "newsitempage");
        panel = transform.parent.Find("NewsPage").gameObject;
        setCommonPanel = panel.GetComponent<SetCommonPanel>();
        servicePanel = Utility.FindInParents<ServicePanel>(gameObject);
    }

    void OnEnable()
    {
        string[] newsIds = ConfigManager.GetNewsIds();
        // Creates just enough new instances: with 3 pooled and 5 ids it makes 2 more, and with 5
        // pooled and 3 ids it makes none.
        while (itemList.Count < newsIds.Length)
        {
            GameObject NewsItem = GameObject.Instantiate(newsitempage);
            itemList.Add(NewsItem);
        }

        for (int i = 0; i < newsIds.Length; ++i)
        {
            NewsConfig newsConfig = ConfigManager.GetNewsConfig(newsIds[i]);
            GameObject NewsItem = itemList[i];
            NewsItem.SetActive(true);
            // Passing false keeps the prefab's local layout rather than its world position.
            NewsItem.transform.SetParent(content,false);
            SetNewsContent(NewsItem,newsConfig);
        }

        for (int i = newsIds.Length; i < itemList.Count; ++i)
        {
            itemList[i].gameObject.SetActive(false);
        }
    }

    private void SetNewsContent(GameObject item,NewsConfig newsConfig)
    {
        Image cover = item.transform.Find("newsImage/Image").GetComponent<Image>();
        cover.overrideSprite= AssetManager.Load<Sprite>(newsConfig.Cover);
        item.transform.Find("Title").GetComponent<Text>().text =newsConfig.Title;
        item.transform.Find("Brief").GetComponent<Text>().text = newsConfig.Brief;
        long CreateTime = Utility.DateTimeToStamp(Convert.ToDateTime(newsConfig.CreateTime));
        Text RecordText = item.transform.Find("Time").GetComponent<Text>();
        RecordText.text = string.Format(StringManager.GetString("news_recordtime"),Utility.GetTimeToString(CreateTime));
        
        Button RecordButton = item.GetComponent<Button>();
        // Entries are rebound on every enable, so old listeners are removed to stop a single click
        // firing stale handlers.
        RecordButton.onClick.RemoveAllListeners();
        
        RecordButton.onClick.AddListener(()=>{
            GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
            panel.gameObject.SetActive(true);
            string[] strs = newsConfig.Content.Split('\n');
            // The title goes first, followed by each content line, so content "a\nb" yields
            // {Title, "a", "b"}.
            string[] toStrs = new string[strs.Length + 1];
            toStrs[0] = newsConfig.Title;
            for(int i = 1;i <= strs.Length;++i)
                toStrs[i] = strs[i - 1];

            setCommonPanel.SetItem(toStrs);
            gameObject.SetActive(false);
            servicePanel.SetHomePageHide();
            ServicePanel.RecordPanelList.Add(()=>{
                // Setting the toggle off and then on makes its value-changed handlers fire even
                // when it was already on.
                ServicePanel.NewsTog.isOn = false;
                ServicePanel.NewsTog.isOn = true;
               this.panel.gameObject.SetActive(false);
            });
    });
 }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class SetHelpPanel : MonoBehaviour
{
    private Transform itemParent;
    private GameObject sourceObj;
    private Transform ContentPage;

    private SetCommonPanel sc;
    private ServicePanel servicePanel;
    private List<string> idTitleList = new List<string>();
    private Dictionary<string, List<string>> idList = new Dictionary<string, List<string>>();
    private List<GameObject> listInstance = new List<GameObject>();
    private List<Button> Btnlist;
    public string m_currentId;

    private void Awake()
    {
        servicePanel = transform.GetComponentInParent<ServicePanel>();
        itemParent = transform.Find("_Item/_Viewport/_Content");
        ContentPage = transform.parent.Find("ContentPage");
        sourceObj = AssetManager.Load("Prefab/View/UI/SetHelp/SetHelpParts.prefab") as GameObject;
        sc = ContentPage.GetComponent<SetCommonPanel>();
    }

    /// <summary>
    /// The topic cache is rebuilt from config each time the panel is shown.
    /// </summary>
    private void OnEnable()
    {
        // Header buttons by level: 0 for the topic list, 1 for back to topics, 2 for back from the
        // content page.
        Btnlist = servicePanel.m_buttonList;
        MakeDataList();
    }

    /// <summary>
    /// Makes the cache used to display faq left menu and faq titles
    /// </summary>
    private void MakeDataList()
    {
        var ids = ConfigManager.GetFAQIds();

        idList.Clear();
        idTitleList.Clear();

        // gets titles from ids
        for (int i = 0; i < ids.Length; i++)
        {
            int index = ids[i].IndexOf('.');
            int index2 = ids[i].LastIndexOf('.');
            // A title id has exactly one dot, such as "2.1"; ids with no dot or several dots are
            // skipped here.
            if (index < 0 || index != index2)
            {
                continue;
            }

            // if its just a root entry(index: 1, index2:1) append to faq title list
            idTitleList.Add(ids[i]);
        }

        // stores all child ids from faq title keyed to title
        for (int k = 0; k < idTitleList.Count; k++)
        {
            var nextFaq = new List<string>();
            for (int i = 0; i < ids.Length; i++)
            {
                // if we start with the title id (1.1. etc) we add it to nextfaq list
                if (!ids[i].StartsWith(idTitleList[k] + "."))
                {
                    continue;
                }

                nextFaq.Add(ids[i]);
            }

            // add faq child with title content as key
            idList.Add(idTitleList[k], nextFaq);
        }
    }

    /// <summary>
    /// set initial page elements
    /// </summary>
    public void SetHelpPageOpenFirstPage()
    {
        Btnlist[2].gameObject.SetActive(false);
        Btnlist[0].gameObject.SetActive(true);
        Btnlist[1].gameObject.SetActive(false);
        SKUpdateFunc(idTitleList, 1);
        Btnlist[0].GetComponent<Text>().text = StringManager.GetString("SysUI086860");
    }

    public void SetHelpPageOpenSecondPage(string id)
    {
        // Throws if id is not a title id gathered by MakeDataList.
        var secondList = idList[id];
        var faq = ConfigManager.GetFAQConfig(id);

        Btnlist[2].gameObject.SetActive(false);
        SKUpdateFunc(secondList, 2);
        Btnlist[1].GetComponent<Text>().text = "<   " + faq.Title;
        Btnlist[1].gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills in panel with faq elements
    /// </summary>
    /// <param name="idList">ids of the faq entries to show</param>
    /// <param name="type">1 for titles, 2 for child entries</param>
    private void SKUpdateFunc(List<string> idList, int type)
    {
        // Instantiate faq instance bars to match length of id list
        while (listInstance.Count < idList.Count)
        {
            var go = GameObject.Instantiate(sourceObj);
            go.transform.SetParent(itemParent, false);
            listInstance.Add(go);
        }

        // Assigns view stuff
        for (int i = 0; i < idList.Count; i++)
        {
            // Per-iteration copy for the click closures; a C# for-loop variable is shared, so
            // capturing i would give every button the final index.
            int nextI = i;
            GameObject obj = listInstance[nextI];
            obj.gameObject.SetActive(true);
            var child = obj.transform.Find("Dotted Line");
            child.gameObject.SetActive(true);
            var faq = ConfigManager.GetFAQConfig(idList[nextI]);

            Text title = obj.transform.Find("_Text").GetComponent<Text>();
            title.text = faq.Title;

            // Removes the dotted line on last row
            if (nextI == idList.Count - 1)
            {
                child.gameObject.SetActive(false);
            }

            Button btn = obj.GetComponent<Button>();
            // Rows are reused across levels, so old handlers must go or one click would run both.
            btn.onClick.RemoveAllListeners();

            // if first level open second page
            if (type == 1)
            {
                btn.onClick.AddListener(() =>
                {
                    // Kept so the back action recorded for the content page can reopen this same
                    // second page.
                    m_currentId = idList[nextI];
                    SetHelpPageOpenSecondPage(idList[nextI]);
                    GameMain.PlaySound(GlobalVar.AudioId.Inside);
                    ServicePanel.RecordPanelList.Add(() =>
                    {
                        // Switching off then on makes the toggle change value, so its handlers run
                        // again even though it was already on.
                        ServicePanel.HelpTog.isOn = false;
                        ServicePanel.HelpTog.isOn = true;
                    });
                });
            }

            // For second level open third page
            else if (type == 2)
            {
                btn.onClick.AddListener(() =>
                {
                    // split faq content into lines
                    var ar = faq.Content.Split('\n');

                    // move the title to the front and replace with faq.title
                    var ar2 = new string[ar.Length + 1];
                    ar2[0] = faq.Title;

                    // moves everything over by one and sets content
                    for (int j = 1; j < ar2.Length; j++)
                    {
                        ar2[j] = ar[j - 1];
                    }

                    sc.SetItem(ar2);

                    // show content page and hide this list
                    ContentPage.gameObject.SetActive(true);
                    gameObject.SetActive(false);

                    Btnlist[2].gameObject.SetActive(true);
                    Btnlist[2].GetComponent<Text>().text = "<   " + faq.Title;
                    GameMain.PlaySound(GlobalVar.AudioId.Inside);
                    ServicePanel.RecordPanelList.Add(() =>
                    {
                        transform.gameObject.SetActive(true);
                        ContentPage.gameObject.SetActive(false);
                        SetHelpPageOpenSecondPage(m_currentId);
                    });
                });
            }
        }

        // hides remaining empty panel
        for (int i = idList.Count; i < listInstance.Count; i++)
        {
            listInstance[i].gameObject.SetActive(false);
        }
    }
}

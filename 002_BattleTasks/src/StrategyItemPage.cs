/*
 * Fills a scrolling list with one clickable column per guide id and routes each click to one of
 * three sibling canvases: a list of enabled game modes, a list of upgradable skills, or a shared
 * text panel that shows the guide's content. Awake finds those canvases by path under the same
 * parent and loads the column prefab. OnEnable then reuses or adds pooled columns. Each opened
 * canvas hides this page and adds a callback to ServicePanel.RecordPanelList that toggles
 * StrategyTog off and on and hides that canvas again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class StrategyItemPage : MonoBehaviour
{
    /// <summary>
    /// 小栏目列表
    /// </summary>
    private Transform goAnnounceContent;

    private Transform goCommonPanel;

    /// <summary>
    /// 通用页面
    /// </summary>
    private SetCommonPanel setCommonPanel;

    private GameObject prefabAnnouncementColumn;
    /// <summary>
    /// Pool of guide columns, indexed in step with the guide id array. It only grows. Columns
    /// beyond the current id count are deactivated, not destroyed.
    /// </summary>
    private List<GameObject> lInsAnnounceColumns = new List<GameObject>();

    private Transform goInsideCanvasPage;

    /// <summary>
    /// 游戏玩法展示
    /// </summary>
    private Transform goGameStyleContent;
    private Transform goGameStyleItem;
    private List<GameObject> lGameStyleItemIns = new List<GameObject>();


    private Transform goMys;
    private Transform goMyskllb;
    private Transform goMyskl;
    /// <summary>
    /// Pool of skill rows, copied from the SkillItem template and indexed by each skill's position
    /// in the skill id array.
    /// </summary>
    private List<GameObject> lMyskllbIns = new List<GameObject>();

    void Awake()
    {
        // Every Find result here is used again at once, so a missing canvas or path makes Awake
        // throw.
        goInsideCanvasPage = transform.parent.Find("CanvasPageInside");
        /////////////////////strategy//////////////////////
        goAnnounceContent = transform.Find("BgDown/BgNoticelb/SVNotice/Viewport/Content");
        goGameStyleContent = goInsideCanvasPage.Find("BgDown/BgNoticelb/SVNotice/Viewport/Content");

        goMys = transform.parent.Find("CanvasPageMys");
        goMyskl = goMys.Find("BgDown/BgNoticelb/SVNotice/Viewport/Content");
        goMyskllb = goMyskl.Find("SkillItem");
        goCommonPanel = transform.parent.Find("CanvasPageMycl");
        setCommonPanel = goCommonPanel.GetComponent<SetCommonPanel>();
        prefabAnnouncementColumn = AssetManager.Load("Prefabs/Strategy/StrategyItemShow.prefab") as GameObject;
        // DetailItem is a template row already inside the content. Its copies are parented beside
        // it.
        goGameStyleItem = goGameStyleContent.Find("DetailItem");
    }

    private void OnEnable()
    {
        string[] ids = ConfigManager.GetGuideIds();
        // Example: with 5 ids and 3 pooled columns, 2 are instantiated. If only 2 ids come back on
        // a later enable, columns 2 to 4 are hidden by the final loop.
        while (lInsAnnounceColumns.Count < ids.Length)
        {
            GameObject columeIns = Instantiate(prefabAnnouncementColumn);
            lInsAnnounceColumns.Add(columeIns);
        }

        for (int i = 0; i < ids.Length; i++)
        {
            GuideConfig guideConfig = ConfigManager.GetGuideConfig(ids[i]);
            GameObject colume = lInsAnnounceColumns[i];
            colume.SetActive(true);
            // Passing false keeps the prefab's local layout rather than its world position under
            // the new parent.
            colume.transform.SetParent(goAnnounceContent, false);
            SetAnnounceColumnInfo(guideConfig, colume);
        }

        for (int i = ids.Length; i < lInsAnnounceColumns.Count; i++)
        {
            lInsAnnounceColumns[i].gameObject.SetActive(false);
        }
    }

    private void SetAnnounceColumnInfo(GuideConfig guideConfig, GameObject colume)
    {
        InnerData innerData = new InnerData();
        innerData.config = guideConfig;
        innerData.page = this;
        Sprite icon = AtlasManager.LoadSprite(innerData.config.Icon);
        colume.transform.Find("Icon").GetComponent<Image>().overrideSprite = icon;
        colume.transform.Find("TitleText").GetComponent<Text>().text = innerData.config.Title;
        GameObject go = colume.transform.Find("UI stylebox/StyleText").gameObject;
        Text textContent = go.GetComponent<Text>();
        textContent.text = guideConfig.Brief;
        Button vBtn = colume.GetComponent<Button>();
        // Columns are reused on every enable. Without this, a click would also run the handlers
        // bound on earlier enables.
        vBtn.onClick.RemoveAllListeners();
        // Two guide ids open dedicated inner pages. Every other id opens the shared text panel
        // with that guide's content.
        if (guideConfig.ID == "x666")
        {
            vBtn.onClick.AddListener(OpenStrategyGuide);
        }
        else if (guideConfig.ID == "11")
        {
            vBtn.onClick.AddListener(OpenInsideMys);
        }
        else
        {
            // A fresh InnerData per column holds that column's config, so each listener shows its
            // own guide.
            vBtn.onClick.AddListener(innerData.OpenInsidePopUpPage);
        }
    }

    private void OpenStrategyGuide()
    {
        goInsideCanvasPage.gameObject.SetActive(true);
        InitGameStyleItem();
        gameObject.SetActive(false);
        // The callback restores this list view later. Setting StrategyTog off and then on makes
        // its value actually change, so its value-changed listeners run even if it was already on.
        ServicePanel.RecordPanelList.Add(delegate
        {
            ServicePanel.StrategyTog.isOn = false;
            ServicePanel.StrategyTog.isOn = true;
            goInsideCanvasPage.gameObject.SetActive(false);
        });
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
    }

    private void OpenInsideMys()
    {
        GameMain.PlaySound(GlobalVar.AudioId.Inside);
        goMys.gameObject.SetActive(true);
        SetMyskllbItem();
        gameObject.SetActive(false);
        ServicePanel.RecordPanelList.Add(delegate
        {
            ServicePanel.StrategyTog.isOn = false;
            ServicePanel.StrategyTog.isOn = true;
            goMys.gameObject.SetActive(false);
        });
    }


    class InnerData
    {
        public GuideConfig config;

        public StrategyItemPage page;

        public void OpenInsidePopUpPage()
        {
            GameMain.PlaySound(GlobalVar.AudioId.Inside);
            page.setCommonPanel.gameObject.SetActive(true);
            // The title goes first, followed by one entry per content line. Example: title "T" and
            // content "A\nB" give ["T", "A", "B"].
            string[] lines = config.Content.Split('\n');
            string[] items = new string[lines.Length + 1];
            items[0] = config.Title;
            for (int i = 1; i < items.Length; i++)
            {
                items[i] = lines[i - 1];
            }

            page.setCommonPanel.SetItem(items);
            // The page is hidden only after the panel has its items, and it stays hidden until the
            // recorded callback runs.
            page.gameObject.SetActive(false);
            ServicePanel.RecordPanelList.Add(delegate
            {
                ServicePanel.StrategyTog.isOn = false;
                ServicePanel.StrategyTog.isOn = true;
                page.setCommonPanel.gameObject.SetActive(false);
            });
        }
    }

    private void InitGameStyleItem()
    {
        string[] ids = ConfigManager.GetGameSubModeIds();
        while (lGameStyleItemIns.Count < ids.Length)
        {
            GameObject columeIns = Instantiate(goGameStyleItem.gameObject);
            columeIns.transform.SetParent(goGameStyleContent, false);
            columeIns.gameObject.SetActive(false);
            lGameStyleItemIns.Add(columeIns);
        }

        // shown counts only enabled modes, so the visible rows fill the pool from slot 0 without
        // gaps. Example: Enable values 1, 0, 1 fill slots 0 and 1.
        int shown = 0;
        for (int i = 0; i < ids.Length; i++)
        {
            GameSubModeConfig guideConfig = ConfigManager.GetGameSubModeConfig(ids[i]);
            if (guideConfig.Enable != 1) continue;
            GameObject colume = lGameStyleItemIns[shown];
            shown++;
            colume.gameObject.SetActive(true);
            colume.transform.GetComponent<Text>().text = guideConfig.ModeName;
            colume.transform.Find("TipsText").GetComponent<Text>().text = guideConfig.Tips;
        }

        for (int i = ids.Length; i < lGameStyleItemIns.Count; i++)
        {
            lGameStyleItemIns[i].gameObject.SetActive(false);
        }
    }

    private void SetMyskllbItem()
    {
        string[] ids = ConfigManager.GetSkillIds();
        while (lMyskllbIns.Count < ids.Length)
        {
            GameObject columeIns = Instantiate(goMyskllb.gameObject);
            columeIns.transform.SetParent(goMyskl, false);
            lMyskllbIns.Add(columeIns);
        }

        for (int i = 0; i < ids.Length; i++)
        {
            SkillConfig guideConfig = ConfigManager.GetSkillConfig(ids[i]);
            // A skill that is not upgradable is skipped. Its row, at the same index i, is neither
            // filled nor activated here.
            if (guideConfig.Upgradable != 1) continue;
            Sprite skillIcon = AtlasManager.LoadSprite(guideConfig.IconUI);
            GameObject colume = lMyskllbIns[i];
            colume.gameObject.SetActive(true);
            colume.transform.Find("SkillIcon/Icon").GetComponent<Image>().overrideSprite = skillIcon;
            colume.transform.Find("SkillTextBg/NameText").GetComponent<Text>().text = guideConfig.Name;
            colume.transform.Find("SkillText").GetComponent<Text>().text = guideConfig.Desc;
        }

        for (int i = ids.Length; i < lMyskllbIns.Count; i++)
        {
            lMyskllbIns[i].gameObject.SetActive(false);
        }
    }
}

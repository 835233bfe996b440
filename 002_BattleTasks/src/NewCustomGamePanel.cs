/*
 * Builds a scrollable list of custom game sub-modes and links each cell to one shared detail
 * panel. Create fills the mode list from config first, then makes one cell per mode with its icon,
 * name and click handlers. Clicking a cell's background hides it, shows that cell's tips and opens
 * the detail panel with the mode's Tips text. Clicking the tips undoes this, and the start button
 * resets every cell.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;
using Google.Protobuf;
using UnityEngine.Networking;
using UnityEngineExt;
using Configs;
public class NewCustomGamePanel : UIControllerBase
{
    const string CustomModeIcon = "CustomModeIcon";

    GameObject groupCell;
    Transform cellParent;
    GameObject mDetailRoot;
    //自定义游戏模式与数据对应
    List<GameSubModeConfig> mCustomGameModes = new List<GameSubModeConfig>();
    Button mBtnStart;
    /// <summary>
    /// Holds each cell's ButtonBG in creation order, so an index here matches the same index in
    /// mCustomGameModes.
    /// </summary>
    List<GameObject> mBtnToggles = new List<GameObject>();
    public override void Create()
    {
        base.Create();

        // Must run before the loop below, since the loop builds one cell per entry it adds.
        LoadFromAssetbundle();
        mBtnStart = transform.Find("ButtonStart").GetComponent<Button>();
        groupCell = AssetManager.Load(ResourcePath.UIItemPath + "SubModeItem") as GameObject;
        mDetailRoot = transform.Find("Detail/DetailRoot").gameObject;
        cellParent = transform.Find("GroupPanel/Scroll View/Viewport/Content").transform;

        for (int i = 0; i < mCustomGameModes.Count; i++)
        {
            // A per-iteration copy of i, so each click handler reads its own mode and not the
            // final loop value.
            int temp = i;
            GameObject item = GameObject.Instantiate(groupCell);
            item.name = "CustomGameMode" + i;
            item.transform.SetParent(cellParent, false);
            var mode = mCustomGameModes[i];

            item.GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(mode.Icon);

            GameObject button = item.transform.Find("ButtonBG").gameObject;
            mBtnToggles.Add(button);
            Transform tips = item.transform.Find("TextTips");

            EventTriggerListener.GetObjectComponent(button).onClick = (go) =>
            {
                GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
                button.GetComponent<Image>().enabled = false;
                //打开详情面板
                tips.gameObject.SetActive(true);
                // The detail panel and its Text are shared by all cells, so they show whichever
                // cell was clicked last.
                mDetailRoot.transform.parent.gameObject.SetActive(true);
                //设置详情文本
                mDetailRoot.transform.Find("Text").GetComponent<Text>().text = mCustomGameModes[temp].Tips;
            };
            EventTriggerListener.GetObjectComponent(tips.gameObject).onClick = (go) =>
            {
                button.GetComponent<Image>().enabled = true;
                tips.gameObject.SetActive(false);
                mDetailRoot.transform.parent.gameObject.SetActive(false);
            };

            item.transform.Find("Text").GetComponent<Text>().text = mode.ModeName;

            item.GetComponent<Button>().onClick.AddListener(delegate
            {
                GameMain.PlaySound(GlobalVar.AudioId.Inside, false);
            });
        }

        SetupButtonClick();
    }

    void SetupButtonClick()
    {
        mBtnStart.onClick.AddListener(delegate
        {
            for (int i = 0; i < mBtnToggles.Count; i++)
            {
                mBtnToggles[i].GetComponent<Image>().enabled = true;
                mBtnToggles[i].transform.parent.Find("TextTips").gameObject.SetActive(false);
                mDetailRoot.transform.parent.gameObject.SetActive(false);
            }
        });
    }
    public void GetTeamData()
    {

    }

    void LoadFromAssetbundle()
    {

        string[] customModeIds = ConfigManager.GetGameModeIds();
        // Returns early when the list is already filled, so a repeated call adds no duplicate
        // modes.
        if (mCustomGameModes.Count != 0)
        {
            return;
        }

        foreach (var customModeId in customModeIds)
        {
            GameSubModeConfig gameMode = ConfigManager.GetGameSubModeConfig(customModeId);
            // Keeps only modes whose Icon equals the constant; for example, if one of three ids
            // matches, only one cell is created.
            if (gameMode.Icon == CustomModeIcon)
            {
                mCustomGameModes.Add(gameMode);
            }
        }
    }

}

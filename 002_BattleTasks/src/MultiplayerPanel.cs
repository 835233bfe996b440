/*
 * Builds a game-mode menu. PrepareModes keeps only the configs whose Icon is "team_quick_1", and
 * Create instantiates one ModeItem per kept mode under modeMenu, with its icon and name. Clicking
 * an item's lightBg dims it, shows its arrow and opens the description area with that mode's tips;
 * clicking the arrow undoes this. The quit button walks every stored lightBg to restore all items
 * and close the description.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngineExt;

public class MultiplayerPanel : UIControllerBase
{
    GameObject _item;
    Transform _grid;
    /// <summary>
    /// Filled once by PrepareModes, in config id order, which also sets the order of menu items.
    /// </summary>
    List<GameSubModeConfig> _modes = new List<GameSubModeConfig>();
    Button btn_Quit;
    //说明
    GameObject desPanel;
    /// <summary>
    /// Holds each item's lightBg in the same order as _modes, for the quit handler's reset loop.
    /// </summary>
    List<GameObject> items = new List<GameObject>();
    public override void Create()
    {
        base.Create();
        // Must run before the loop below, since the number of modes sets how many items are built.
        PrepareModes();
        _item = AssetManager.Load(ResourcePath.UIItemPath + "ModeItem") as GameObject;
        desPanel = transform.Find("Description").gameObject;
        _grid = transform.Find("modeMenu");
        btn_Quit = transform.Find("btnQuitSet").GetComponent<Button>();
        for (int i = 0; i < _modes.Count; i++)
        {
            // A per-iteration copy, so each click closure reads its own mode; capturing i would
            // leave every handler with _modes.Count and index past the end.
            int index = i;
            GameObject item = Object.Instantiate(_item);
            item.name = "Item" + i;
            item.transform.SetParent(_grid, false);
            GameSubModeConfig game = _modes[i];
            item.GetComponent<Image>().overrideSprite = AtlasManager.LoadSprite(game.Icon);
            GameObject lightBg = item.transform.Find("lightBg").gameObject;
            items.Add(lightBg);
            Transform arrowTips = item.transform.Find("ArrowTips");
            EventTriggerListener.GetObjectComponent(lightBg).onClick = delegate (GameObject go)
            {
                GameMain.PlaySound(GlobalVar.AudioId.Inside);
                lightBg.GetComponent<Image>().enabled = false;
                arrowTips.gameObject.SetActive(true);
                // The description's parent is what gets shown or hidden, not desPanel itself.
                desPanel.transform.parent.gameObject.SetActive(true);
                desPanel.transform.Find("Tips").GetComponent<Text>().text = _modes[index].Tips;
            };
            EventTriggerListener.GetObjectComponent(arrowTips.gameObject).onClick = (go) =>
            {
                lightBg.GetComponent<Image>().enabled = true;
                arrowTips.gameObject.SetActive(false);
                desPanel.transform.parent.gameObject.SetActive(false);
            };
            item.transform.Find("Tips").GetComponent<Text>().text = game.ModeName;
            //将BtnStart添加点击事件
            Button.ButtonClickedEvent BtnSimpleClickedEvent = item.GetComponent<Button>().onClick;
            BtnSimpleClickedEvent.AddListener(delegate ()
            {
                GameMain.PlaySound(GlobalVar.AudioId.Inside);
            });    
        }
        btn_Quit.onClick.AddListener(() =>
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i].GetComponent<Image>().enabled = true;
                // The arrow is found through lightBg's parent, which is the item root.
                items[i].transform.parent.Find("ArrowTips").gameObject.SetActive(false);
                desPanel.transform.parent.gameObject.SetActive(false);
            }
        });
    }

    void PrepareModes()
    {
        string[] ids = ConfigManager.GetGameModeIds();
        // When modes are already loaded, the fetched ids are ignored, so a second call adds no
        // duplicates.
        if (_modes.Count == 0)
        {
            foreach (string id in ids)
            {
                GameSubModeConfig game = ConfigManager.GetGameSubModeConfig(id);
                // Configs with any other Icon are dropped; if none match, the menu stays empty.
                if (game.Icon == "team_quick_1")
                {
                    _modes.Add(game);
                }
            }
        }
    }

}

/*
 * Runs a wingman selection panel in which each enabled wingman gets one of six category toggles,
 * and a separate "none" toggle stands for no wingman. Awake binds the enabled configs to the
 * toggles in order and indexes every toggle by wingman ID. OnEnable updates each toggle's lock
 * sign from the player's unlocked wingmen. GetData must be called with an aircraft and slot index
 * before any choice is sent. It marks that vehicle's current wingman as selected, and afterwards
 * turning a toggle on sends a set-wingman request. The shared selectID field carries the current
 * choice between these steps.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Google.Protobuf.Collections;
using Protocols;
using UnityEngine;
using UnityEngine.UI;

public class WingmanEquipPanel : MonoBehaviour
{
    private List<Toggle> toggleList;
    private List<WingmanConfig> configList;
    /// <summary>
    /// Maps a wingman ID to its toggle; the empty-string key maps to the "none" toggle.
    /// </summary>
    private Dictionary<string, Toggle> togglePair;
    private Toggle noneWingman;
    private string aircraftId;
    private int index;
    /// <summary>
    /// ID of the wingman currently shown as selected, with empty meaning none; GetData reads it to
    /// undo the previous selection.
    /// </summary>
    private string selectID = string.Empty;

    [MethodImpl(MethodImplOptions.NoInlining)]
    void Awake()
    {
        toggleList = new List<Toggle>();
        configList = new List<WingmanConfig>();
        togglePair = new Dictionary<string, Toggle>();

        noneWingman = transform.Find("NoWingman").GetComponent<Toggle>();
        togglePair.Add(string.Empty, noneWingman);

        // The panel has six fixed toggle slots, which are handed out to enabled configs in order.
        for (int i = 0; i < 6; i++)
        {
            toggleList.Add(transform.Find("WingmanCategory" + i).GetComponent<Toggle>());
        }

        int count = 0;
        string[] list = ConfigManager.GetWingmanIds();
        for (int i = 0; i < list.Length; i++)
        {
            WingmanConfig config = ConfigManager.GetWingmanConfig(list[i]);
            // Only configs with Enable == 1 take a slot. For example, with IDs A, B and C where B
            // is disabled, A gets slot 0, C gets slot 1, and slots 2 to 5 are hidden by the loop
            // below.
            if (config.Enable == 1)
            {
                configList.Add(config);
                togglePair.Add(config.ID, toggleList[count]);
                count++;
            }
        }

        for (int i = count; i < toggleList.Count; i++)
        {
            toggleList[i].gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        RefreshWingmanSign();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RemoveAllListener()
    {
        // The first configList.Count toggles are exactly the ones bound to configs, so index i
        // lines up with configList[i].
        for (int i = 0; i < configList.Count; i++)
        {
            toggleList[i].onValueChanged.RemoveAllListeners();
        }
        
        noneWingman.onValueChanged.RemoveAllListeners();

    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AddDelegate()
    {
        for (int i = 0; i < configList.Count; i++)
        {
            // A per-iteration copy, so each lambda captures its own slot rather than the shared
            // loop variable.
            int index = i;
            toggleList[index].onValueChanged.RemoveAllListeners();
            
        }
        
        noneWingman.onValueChanged.RemoveAllListeners();
        
        for (int i = 0; i < configList.Count; i++)
        {
            int index = i;
            toggleList[index].onValueChanged.AddListener(isOn =>
            {
                // The Name label shows the wingman's name only while its toggle is on, and it is
                // cleared when the toggle turns off.
                Text text = toggleList[index].transform.Find("Name").GetComponent<Text>();
                if (isOn)
                {
                    // The selected toggle is locked so it can't be clicked while on; it becomes
                    // interactable again once it turns off.
                    toggleList[index].interactable = false;
                    selectID = configList[index].ID;
                    WingmanConfig config = ConfigManager.GetWingmanConfig(selectID);
                    text.text = config.ShowName;
                    this.ReqSetWingman(this.aircraftId, this.index, selectID);
                }
                else
                {
                    text.text = string.Empty;
                    toggleList[index].interactable = true;
                }
            });
            
        }
        
        // Picking "none" sends the same request with an empty wingman ID.
        noneWingman.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                noneWingman.interactable = false;
                selectID = string.Empty;

                this.ReqSetWingman(this.aircraftId, this.index, selectID);
            }
            else
            {
                noneWingman.interactable = true;
            }
        });

    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetData(string aircraftId, int index)
    {
        Debug.Log("GetData is null , aircraftId = " + aircraftId);
        // Listeners are detached first, so that setting isOn below doesn't fire a request for a
        // choice the server already holds.
        RemoveAllListener();
        
        this.aircraftId = aircraftId;
        this.index = index;

        // Undoes the previous selection's locked state and clears its name label before the new
        // vehicle's wingman is applied.
        if (togglePair.ContainsKey(selectID))
        {
            togglePair[selectID].interactable = true;
            if (!string.IsNullOrEmpty(selectID))
            {
                Text text = togglePair[selectID].transform.Find("Name").GetComponent<Text>();
                text.text = string.Empty;
            }
        }

        // A vehicle with no data is treated as having no wingman, which selects the "none" toggle.
        VehicleData vehicleData = Singleton<PlayerManager>.Instance.GetVehicleData(aircraftId);
        
        if (vehicleData == null)
        {
            selectID = string.Empty;
        }
        else
        {
            selectID = vehicleData.wingmanID;
        }
        
        // If the vehicle's wingman ID has no toggle, for example because its config is disabled,
        // no toggle is changed.
        if (togglePair.ContainsKey(selectID))
        {
            togglePair[selectID].isOn = true;
            togglePair[selectID].interactable = false;
            if (!string.IsNullOrEmpty(selectID))
            {
                WingmanConfig config = ConfigManager.GetWingmanConfig(selectID);
                Text text = togglePair[selectID].transform.Find("Name").GetComponent<Text>();
                text.text = config.ShowName;
            }
        }

        // Listeners are reattached only after the state is set, so later user clicks send
        // requests.
        AddDelegate();
    }
    
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RefreshWingmanSign()
    {
        // If the unlock list isn't loaded yet, the signs keep their current look.
        if (Singleton<PlayerManager>.Instance.WingmanDataList == null)
        {
            return;
        }

        RepeatedField<WingmanData> wingmanDatalist = Singleton<PlayerManager>.Instance.WingmanDataList;

        List<string> unlockList = new List<string>();
        for (int i = 0; i < wingmanDatalist.Count; i++)
        {
            unlockList.Add(wingmanDatalist[i].id);
        }

        foreach (var VARIABLE in togglePair)
        {
            // The "none" entry has no config and no sign, so it is skipped.
            if (string.IsNullOrEmpty(VARIABLE.Key))
            {
                continue;
            }

            WingmanConfig config = ConfigManager.GetWingmanConfig(VARIABLE.Key);

            Image image = VARIABLE.Value.transform.Find("Sign").GetComponent<Image>();

            // An unlocked wingman shows its normal sign and can be picked; a locked one shows its
            // dark sign and is made non-interactable.
            if (unlockList.Contains(VARIABLE.Key))
            {
                image.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(config.Sign);
                VARIABLE.Value.interactable = true;
                continue;
            }

            image.overrideSprite = UnityEngineExt.AtlasManager.LoadSprite(config.DarkSign);
            VARIABLE.Value.interactable = false;
        }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReqSetWingman(string plane_id, int plane_index, string wingman_ID)
    {
        ReqSetWingman msg = new ReqSetWingman();
        msg.vehicle_id = plane_id;
        msg.vehicle_index = plane_index;
        msg.wingman_id = wingman_ID;
        
        // The ack's error code decides the outcome: zero is logged as success,
        // PacketStructureError shows a hint popup, and any other code is logged.
        Singleton<PlayerManager>.Instance.RequestAndReceiveMessage<ReqSetWingman, AckSetWingman>(msg, (a) =>
        {
                
                if (a.error_code == 0)
                {
                    Debug.Log("ReqSetWingman Success");
                }
                else if(a.error_code == ItemError.PacketStructureError)
                {
                    UIManager.ShowPopup(PopupType.HintPopup, GameUtils.GetDictionaryText(300003226), null, null, false);
                }
                else
                {
                    Debug.Log("ReqSetWingman Error  Error code: " + a.error_code);
                }
                
        }, 5f);
    }
}

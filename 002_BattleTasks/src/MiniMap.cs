/*
 * Draws a vertical minimap of the battle. Awake builds one icon per aircraft in BattleRoom, using
 * the self, enemy or ally prefab and keying each icon by IdentID. It hides the map in the
 * Challenge and PlayGround sub-modes, and an inactive object then gets no LateUpdate. Each
 * LateUpdate sets every icon's height from how far that aircraft trails the first aircraft in the
 * list, and hides icons of aircraft at or past the Die state. The update step expects every
 * aircraft in the list to already have an icon from init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineExt;

public class MiniMap : MonoBehaviour
{
    ConstConfig constCfg;
    Transform panel;
    Dictionary<long, GameObject> arrowsdic;
    float panelHeight;

    void Awake()
    {
        constCfg = ConfigManager.GetConstConfig();
        init();
        if (GameInfo.subMode == Protocols.GameSubMode.Challenge)
        {
            gameObject.SetActive(false);
        }
        else if (GameInfo.subMode == Protocols.GameSubMode.PlayGround)
        {
            gameObject.SetActive(false);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void LateUpdate()
    {
        update();
    }

    void init()
    {
        panel = transform.Find("Panel");
        arrowsdic = new Dictionary<long, GameObject>();
        Rect panelRect = panel.GetComponent<RectTransform>().rect;
        panelHeight = panelRect.height;
        GameObject selfArrowObj = null;
        for (int i = 0; i < BattleRoom.Instance.m_aircrafts.Count; i++)
        {
            GameObject arrowObj;
            Aircraft aircraft = BattleRoom.Instance.m_aircrafts[i];
            if (aircraft.IdentID == Aircraft.Self.IdentID)
            {
                arrowObj = Instantiate(AssetManager.Load<GameObject>("Prefab/PanelRelated/Icon3"));
                arrowObj.transform.SetParent(panel, false);
                // Dictionary.Add throws on a repeated key, so IdentIDs in the aircraft list must
                // be unique.
                arrowsdic.Add(aircraft.IdentID, arrowObj);
                selfArrowObj = arrowObj;
            }
            else if (aircraft.IsMyEnemy())
            {
                arrowObj = Instantiate(AssetManager.Load<GameObject>("Prefab/PanelRelated/Icon1"));
                arrowObj.transform.SetParent(panel, false);
                arrowsdic.Add(aircraft.IdentID, arrowObj);
            }
            else
            {
                arrowObj = Instantiate(AssetManager.Load<GameObject>("Prefab/PanelRelated/AllyIcon"));
                arrowObj.transform.SetParent(panel, false);
                arrowsdic.Add(aircraft.IdentID, arrowObj);
            }
        }
        // Moving the icon to the last sibling draws the player's icon above all others. This
        // requires Aircraft.Self to be in the list; otherwise selfArrowObj stays null.
        selfArrowObj.transform.SetAsLastSibling();
    }

    void update()
    {
        List<Aircraft> aircraft = BattleRoom.Instance.m_aircrafts;
        for (int i = 0; i < aircraft.Count; i++)
        {
            Aircraft craft = aircraft[i];
            Transform icon = arrowsdic[craft.IdentID].transform;
            float yPos = 0;
            // For example, if the first aircraft is at Distance 500, this craft at 300 and
            // PowerUpDisFactor is 400, then yRate is 0.5 and the icon sits at half the panel
            // height. The first aircraft itself gets 0, which puts it at the top. Aircraft ahead
            // of it also land at the top, and those trailing by the factor or more sit at the
            // bottom.
            float yRate = (aircraft[0].Distance - craft.Distance) / constCfg.PowerUpDisFactor;
            yPos = (1 - Mathf.Clamp01(yRate)) * panelHeight;
            RectTransform rect = icon.GetComponent<RectTransform>();
            Vector3 iconPos = rect.anchoredPosition;
            rect.anchoredPosition = new Vector2(iconPos.x, yPos);
            // The position is still updated for dead aircraft before their icon is hidden. States
            // compare by enum order, so Die and every later value count as out.
            if (craft.State >= BattleState.Die)
            {
                arrowsdic[craft.IdentID].gameObject.SetActive(false);
                continue;
            }
            arrowsdic[craft.IdentID].gameObject.SetActive(true);
        }
    }
}

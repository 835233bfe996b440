/*
 * Keeps a name label for each battle aircraft and slides each label sideways to show where a
 * nearby unseen aircraft lies relative to the player. Start clones the template child once per
 * aircraft in the battle room, colours the name by team, keys each clone's CanvasGroup by aircraft
 * and hides it at once. Update does nothing until server time reaches GameBeginTime plus 10000.
 * After that it shows only labels of other aircraft within 41 units that the camera cannot see,
 * and places them left or right by their offset across the player's view.
 */
using System.Collections.Generic;
using UnityEngine;
using DG;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 战场位置
/// </summary>
public class BackPlane : MonoBehaviour
{
    /// <summary>
    /// Template label child, cloned for each aircraft and then hidden itself.
    /// </summary>
    GameObject PlanePerfab;
    /// <summary>
    /// Built once in Start from m_aircrafts; Update looks up every aircraft in the room by key.
    /// </summary>
    Dictionary<Aircraft, CanvasGroup> Planes;
    /// <summary>
    /// Largest horizontal label offset from the panel centre.
    /// </summary>
    float PanMax;

    Transform player;
    private void Start()
    {
        //预制体
        PlanePerfab = transform.Find("Plane ").gameObject;
        Planes = new Dictionary<Aircraft, CanvasGroup>();

        //创建飞机
        foreach (var item in Singleton<BattleRoom>.Instance.m_aircrafts)
        {
            GameObject obj = Instantiate(PlanePerfab);

            string name;
            // Names on the player's own team are light blue only in Team mode; in any other case,
            // and for every other team, they are light red.
            if (item.TeamID == Aircraft.Self.TeamID)
            {
                if (GameInfo.teamType == TeamType.Team)
                {
                    name = Utility.ColorText(Palette.Lightblue_Battle, item.Name);
                }
                else
                {
                    name = Utility.ColorText(Palette.lightRad_Battle, item.Name);
                }
            }
            else
            {
                name = Utility.ColorText(Palette.lightRad_Battle, item.Name);
            }
            obj.GetComponent<Text>().text = name;
            obj.transform.SetParent(this.transform, false);
            Planes.Add(item, obj.GetComponent<CanvasGroup>());
            // A zero-duration fade sets alpha to 0 immediately, so every label starts invisible.
            ShortcutExtensions46.DOFade(Planes[item], 0, 0);
        }
        //存储自己
        player = Aircraft.Self.transform;
        //设置不可见
        PlanePerfab.gameObject.SetActive(false);
        ShortcutExtensions46.DOFade(PlanePerfab.GetComponent<CanvasGroup>(), 0, 0);
        //最大限制
        PanMax = base.GetComponent<RectTransform>().rect.width / 2 - 300;//去除宽300
    }
    private void Update()
    {
        if (Singleton<BattleRoom>.Instance.GameBeginTime == 0 || Singleton<PlayerManager>.Instance.ServerTime < Singleton<BattleRoom>.Instance.GameBeginTime + 10000)
        {
            return;
        }

        foreach (var item in Singleton<BattleRoom>.Instance.m_aircrafts)
        {
            //距离控制
            float dis = (item.transform.position - player.position).magnitude;
            // Mathf.Lerp clamps its t to 0..1, so alpha stays 1 up to 40 units and falls to 0 at
            // 41; at 40.5 units it is 0.5.
            if (dis <= 41 && !item.IsSelfPlayer())
            {
                //距离
                ShortcutExtensions46.DOFade(Planes[item], Mathf.Lerp(1, 0, dis - 40), 0);
            }
            else
            {
                ShortcutExtensions46.DOFade(Planes[item], 0, 0);
                continue;
            }

            // Aircraft the camera can see get alpha 0 and keep their last label position.
            if (item.IsVisibleToCamera())
            {
                ShortcutExtensions46.DOFade(Planes[item], 0, 0);
                continue;
            }
            var Vec = (item.transform.position - player.position);

            //层面上的夹角是正是负
            Vector3 local = Planes[item].transform.localPosition;
            // Projecting onto the plane normal to player.forward drops depth, and the dot with the
            // unit player.right gives a signed sideways distance no larger than dis, so x stays
            // within ±PanMax; 20.5 units to the right with PanMax 300 gives x = 150.
            Vector3 pVec = Vector3.ProjectOnPlane(Vec, player.forward);
            Planes[item].transform.localPosition = new Vector3(Vector3.Dot(pVec, player.right) / 41 * PanMax, local.y, local.z);
        }
    }
}

/*
 * Lets the player drag a copy of a skill button's icon away from the button. Releasing it farther
 * than the button's height while the aircraft flies calls Burn for this side; otherwise the copy
 * tweens back and is destroyed. OnBeginDrag builds one copy per pointer id. OnDrag reveals the
 * copy past half the height and keeps it under the pointer through Dragging. OnEndDrag measures
 * the final distance and hands off to DragEnd. The copy and the rect used to project the pointer
 * are both stored by pointer id.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Protocols;
using UnityEngineExt;
using System.Collections.Generic;

public class DestroySkill : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Selects which slot list must be non-empty before a drag starts, and is passed to Burn.
    /// </summary>
    public ShootType ShootType;
    BattleUIBtn btn;

    //鼠标每个点击触碰
    Dictionary<int, GameObject> dicGO = new Dictionary<int, GameObject>();
    /// <summary>
    /// Per pointer, the RectTransform whose plane the pointer is projected onto; it starts as this
    /// button and then follows the UI element the pointer enters.
    /// </summary>
    Dictionary<int, RectTransform> dicRect = new Dictionary<int, RectTransform>();

    /// <summary>
    /// Set to the button's height. Half of it reveals the copy, and all of it at release triggers
    /// Burn; a height of 120 gives 60 and 120.
    /// </summary>
    float maxDis;
    Vector3 oldPos;//原始位置
    /// <summary>
    /// _mpos is the button's start point and mpos is the copy's point at release, both in the
    /// canvas's local space.
    /// </summary>
    Vector2 _mpos, mpos;
    Canvas canvas;
    Image img;
    float time = 0.35f;
    private void Start()
    {
        img = transform.Find("Image").GetComponent<Image>();
        btn = this.GetComponentInParent<BattleUIBtn>();
        maxDis = GetComponent<RectTransform>().rect.height;
        canvas = Utility.FindInParents<Canvas>(gameObject);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, (Vector2)transform.position, canvas.GetComponent<Camera>(), out _mpos);
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (GameInfo.subMode == GameSubMode.Trial)
        {
            // In the Trial sub-mode, drags are ignored until the guidance has reached task index
            // 7.
            if (Aircraft.Self.GetComponent<BattleGuidance>().currentTaskIdIndex < (TaskID)7)
                return;
        }
        if (ShootType == ShootType.Left)
        {
            if (btn.SkillSlotL.Count <= 0) return;
        }
        else if (ShootType == ShootType.Right)
        {
            if (btn.SkillSlotR.Count <= 0) return;
        }
        // Copies left from earlier drags, including ones still tweening back, are destroyed before
        // the new copy is made.
        foreach (var item in dicGO)
        {
            Destroy(item.Value);
        }
        dicGO[eventData.pointerId] = Instantiate(transform.Find("Image").gameObject);

        //图片拷贝
        dicGO[eventData.pointerId].transform.SetParent(transform, false);
        dicGO[eventData.pointerId].transform.SetAsLastSibling();
        Image imgTemp = dicGO[eventData.pointerId].GetComponent<Image>();
        imgTemp.overrideSprite = transform.Find("Image").GetComponent<Image>().overrideSprite;
        CanvasGroup cg = dicGO[eventData.pointerId].AddComponent<CanvasGroup>();
        //屏蔽drag和click
        cg.blocksRaycasts = false;
        dicRect[eventData.pointerId] = transform as RectTransform;
        // The copy tweens back to this local position when a drag ends short.
        oldPos = dicGO[eventData.pointerId].transform.localPosition;
        Dragging(eventData);
        //临时隐藏原有slot，不然拖拽图片会无效
        dicGO[eventData.pointerId].gameObject.SetActive(false);
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (ShootType == ShootType.Left)
        {
            if (btn.SkillSlotL.Count <= 0) return;
        }
        else if (ShootType == ShootType.Right)
        {
            if (btn.SkillSlotR.Count <= 0) return;
        }
        if (!dicGO.ContainsKey(eventData.pointerId) || dicGO[eventData.pointerId] == null) return;
        Vector2 newPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, (Vector2)dicGO[eventData.pointerId].transform.position, canvas.GetComponent<Camera>(), out newPos);
        Vector2 offset = newPos - _mpos;
        // Past half the button height, the copy becomes visible and the original icon dims to 40%
        // alpha. A pending gun shot fires once, because isGun is cleared right after.
        if (offset.magnitude > maxDis / 2)
        {
            if (dicGO[eventData.pointerId] != null)
            {
                dicGO[eventData.pointerId].gameObject.SetActive(true);
                img.color = new Color(1, 1, 1, 0.4f);
                if (GlobalData.isGun)
                {
                    Aircraft.Self.Shoot(GlobalData.shootType, null, false, 1);
                    GlobalData.isGun = false;
                }
            }
        }
        //实时跟随鼠标
        if (dicGO.ContainsKey(eventData.pointerId) && dicGO[eventData.pointerId] != null)
        {
            Dragging(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dicGO.ContainsKey(eventData.pointerId) && dicGO[eventData.pointerId] != null)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, (Vector2)dicGO[eventData.pointerId].transform.position, canvas.GetComponent<Camera>(), out mpos);
            DragEnd(eventData);
        }
    }
    //拖拽完毕后执行的方法
    void DragEnd(PointerEventData eventData)
    {
        if (img != null)
            img.color = new Color(1, 1, 1, 1);

        Vector2 tem = mpos - _mpos;
        // A release burns only past the full height and in the Fly state. With a height of 100, a
        // 90-unit release tweens back and a 110-unit release burns.
        if (tem.magnitude > maxDis && Aircraft.Self.State == BattleState.Fly)
        {
            if (dicGO[eventData.pointerId] != null)
            {
                Destroy(dicGO[eventData.pointerId]);
                dicGO[eventData.pointerId] = null;
                GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
                Aircraft.Self.Burn(ShootType);
            }
        }
        else
        {
            //先动画
            Sequence seq = DOTween.Sequence();
            GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, 1);
            //移动动画
            seq.Append(dicGO[eventData.pointerId].transform.GetComponent<Image>().DOFade(1f, time));
            seq.Insert(0f, dicGO[eventData.pointerId].transform.DOLocalMove(oldPos, time).SetEase(Ease.OutQuad));
            // The copy and pointer id are captured so the callback acts on this drag even if the
            // dictionaries change first.
            GameObject tweenGO = dicGO[eventData.pointerId];
            int pointerId = eventData.pointerId;
            seq.OnComplete(delegate ()
            {
                // Only this tween's copy is destroyed, because a new drag from the same pointer may
                // have replaced or cleared the entry meanwhile.
                if (tweenGO != null)
                {
                    Destroy(tweenGO);
                }
                if (dicGO.ContainsKey(pointerId) && dicGO[pointerId] == tweenGO)
                {
                    dicGO[pointerId] = null;
                }
            });
        }
    }

    //拖拽后图片放在drag上及时调整位置和方向
    void Dragging(PointerEventData eventData)
    {
        RectTransform rt;
        Vector3 globalMousePos;
        // When the element under the pointer has a RectTransform, that rect's plane is used for
        // this and later projections.
        if (eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
        {
            dicRect[eventData.pointerId] = eventData.pointerEnter.transform as RectTransform;
        }
        rt = dicGO[eventData.pointerId].GetComponent<RectTransform>();
        // The copy moves only when the screen point reaches that rect's plane; it then takes the
        // rect's rotation too.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(dicRect[eventData.pointerId], eventData.position, eventData.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
            rt.rotation = dicRect[eventData.pointerId].rotation;
        }
    }
}

/*
 * Makes a UI element follow the pointer while it is dragged. At drag start and on every drag
 * event, the pointer's screen position is projected onto the element's own plane, and the element
 * is moved there.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragControlBtnPos : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public void OnBeginDrag(PointerEventData eventData)
    {
        RectTransformUtilityUpdateTransform(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransformUtilityUpdateTransform(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        
    }

    void RectTransformUtilityUpdateTransform(PointerEventData eventData)
    {
        Vector3 worldPoint;
        // The conversion fails when the pointer ray misses the rect's plane. The position is then
        // left unchanged.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(transform as RectTransform, eventData.position, eventData.pressEventCamera, out worldPoint))
        {
            transform.position = worldPoint;
        }
    }
}

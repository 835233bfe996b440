using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards pointer events on a GameObject to delegates set by code, for objects that are not
/// buttons or that need the press and release apart from the click.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public Action<GameObject> onClick;
    public Action onDown;
    public Action<PointerEventData> onDownEventData;
    public Action onUp;

    public static EventTriggerListener GetObjectComponent(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public static void RemoveComponent(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener != null)
        {
            Destroy(listener);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown();
        }
        if (onDownEventData != null)
        {
            onDownEventData(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp();
        }
    }
}

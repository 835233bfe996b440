// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, the pointer and drag handler interfaces, event data,
// ExecuteEvents), for running the game's code outside Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class BaseEventData
    {
        private readonly EventSystem m_eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_eventSystem = eventSystem;
        }

        // The event system's selection, as in Unity: a Selectable pressed selects itself.
        public GameObject selectedObject
        {
            get { return m_eventSystem?.currentSelectedGameObject; }
            set { m_eventSystem?.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stores the object, while Unity also sends OnDeselect to the old selection and
        /// OnSelect to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        /// <summary>
        /// Only enabling sets current here; disabling or destroying this system leaves it as
        /// current, while Unity drops a disabled event system from current.
        /// </summary>
        protected override void OnEnable()
        {
            current = this;
        }
    }

    public class TouchInputModule : UIBehaviour
    {
        public bool forceModuleActive { get; set; }
    }

    // As Unity: a handler is sent the event only while its component is active and enabled, and an exception in
    // one is logged, not passed on.
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, e) => h.OnDrop((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = new List<T>();
            if (target != null && target.activeInHierarchy)
            {
                foreach (T handler in target.GetComponents<T>())
                {
                    if (!(handler is Behaviour behaviour) || behaviour.enabled)
                    {
                        handlers.Add(handler);
                    }
                }
            }
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // The nearest object up from the target that handles the event, or null.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && Array.Exists(t.GetComponents<T>(), h => !(h is Behaviour behaviour) || behaviour.enabled))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // Sends the event to the nearest object up from the target that handles it; that object, or null.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}

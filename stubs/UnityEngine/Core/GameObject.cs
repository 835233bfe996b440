// Stand-in for the Unity engine's GameObject (components, activation, Find), for running the game's code outside Unity.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();

        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_keptOnLoad;
        [NonSerialized] internal bool m_destroying;
        private bool m_activeSelf = true;
        private bool m_activeInHierarchy;

        /// <summary>
        /// Any int is kept here, whereas Unity accepts only layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, false)
        {
            ActivateHierarchy();
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        // A GameObject not yet awake: Instantiate and the view loader build the hierarchy first, then
        // call ActivateHierarchy on its root.
        internal GameObject(string name, bool activeSelf, bool rectTransform)
        {
            this.name = name;
            m_activeSelf = activeSelf;
            m_components.Add(rectTransform ? new RectTransform() : new Transform());
            m_components[0].m_gameObject = this;
            s_all.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_activeInHierarchy; }
        }

        public Scene scene
        {
            get { return m_keptOnLoad || transform.root.gameObject.m_keptOnLoad ? new Scene("DontDestroyOnLoad") : SceneManager.GetActiveScene(); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
            {
                return;
            }
            m_activeSelf = value;
            UpdateActiveInHierarchy();
        }

        // Brings activeInHierarchy in line with the parents, sending Awake/OnEnable/OnDisable as Unity does.
        // As in Unity, the whole hierarchy is active (or not) before the first Awake or OnEnable of it runs; an object
        // that one of them switches again gets the callbacks of its new state.
        internal void UpdateActiveInHierarchy()
        {
            var changed = new List<GameObject>();
            SetActiveInHierarchy(changed);
            foreach (GameObject go in changed)
            {
                foreach (Component component in go.m_components.ToArray())
                {
                    if (component is Behaviour behaviour)
                    {
                        behaviour.OnActiveChanged(go.m_activeInHierarchy);
                    }
                }
            }
        }

        private void SetActiveInHierarchy(List<GameObject> changed)
        {
            Transform parent = transform.parent;
            bool active = m_activeSelf && (parent == null || parent.gameObject.m_activeInHierarchy);
            if (active == m_activeInHierarchy)
            {
                return;
            }
            m_activeInHierarchy = active;
            changed.Add(this);
            foreach (Transform child in transform.m_children)
            {
                child.gameObject.SetActiveInHierarchy(changed);
            }
        }

        internal void ActivateHierarchy()
        {
            UpdateActiveInHierarchy();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                return transform.ReplaceWith(componentType);
            }
            // RequireComponent and DisallowMultipleComponent attributes are not honoured here,
            // whereas Unity adds the required components and refuses a second component of a
            // disallowed type.
            Component component = AttachComponent(componentType);
            if (component is Behaviour behaviour && m_activeInHierarchy)
            {
                behaviour.OnActiveChanged(true);
            }
            return component;
        }

        internal Component AttachComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return m_components.Find(c => type.IsInstanceOfType(c));
        }

        public Component GetComponent(string type)
        {
            return m_components.Find(c => c.GetType().Name == type);
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component component in m_components)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !m_activeInHierarchy)
            {
                return;
            }
            result.AddRange(GetComponents<T>());
            foreach (Transform child in transform.m_children)
            {
                child.gameObject.CollectInChildren(result, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && t.gameObject.m_activeInHierarchy)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component component in m_components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    received |= behaviour.CallByName(methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Finds an active GameObject by name, or by a path of names from a root.
        public static GameObject Find(string name)
        {
            bool path = name.Contains("/");
            foreach (GameObject go in s_all.ToArray())
            {
                if (!go.m_activeInHierarchy || go.m_destroyed)
                {
                    continue;
                }
                if (path ? go.transform.parent == null && name.StartsWith(go.name + "/") && go.transform.Find(name.Substring(go.name.Length + 1)) is Transform t && t.gameObject.m_activeInHierarchy
                         : go.name == name)
                {
                    return path ? go.transform.Find(name.Substring(go.name.Length + 1)).gameObject : go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return s_all.Find(go => go.m_activeInHierarchy && !go.m_destroyed && go.tag == tag);
        }

        internal override void DestroyNow()
        {
            if (m_destroyed || m_destroying)
            {
                return;
            }
            m_destroying = true;
            foreach (Transform child in transform.m_children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component component in m_components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    behaviour.OnActiveChanged(false);
                }
            }
            foreach (Component component in m_components.ToArray())
            {
                component.DestroyNow();
            }
            transform.Detach();
            m_activeInHierarchy = false;
            s_all.Remove(this);
            base.DestroyNow();
        }
    }
}

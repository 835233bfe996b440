// Stand-in for the Unity engine's UnityEngine.Object (names, Instantiate, Destroy), for running the game's code outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool m_destroyed;
        private string m_name = string.Empty;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a;
            bool bNull = !b;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !this;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                EngineLoop.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A target that is not a root marks the root of its hierarchy here, with no message,
            // while Unity logs a warning that DontDestroyOnLoad only works for root GameObjects or
            // components on them.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                go.transform.root.gameObject.m_keptOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Clone(original, parent, instantiateInWorldSpace, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, false, Tuple.Create(position, rotation));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, false, Tuple.Create(position, rotation));
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, Tuple.Create(position, rotation));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, Tuple.Create(position, rotation));
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                T found = go.GetComponent<T>();
                if (found && go.activeInHierarchy)
                {
                    return found;
                }
            }
            return null;
        }

        // A copy of the original: a GameObject is copied with its whole hierarchy and its components'
        // fields, references inside the copied hierarchy pointing at the copies, as Unity does.
        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> placement)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                // An object outside any GameObject, such as a ScriptableObject, is copied
                // shallowly here, so its array, list and plain class fields are shared with the
                // original, while Unity's copy gets its own serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyHierarchy(sourceObject, map);
            root.name = sourceObject.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            Transform t = root.transform;
            if (parent != null)
            {
                t.SetParent(parent, worldPositionStays);
            }
            if (placement != null)
            {
                t.position = placement.Item1;
                t.rotation = placement.Item2;
            }
            root.ActivateHierarchy();
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.activeSelf, source.transform is RectTransform);
            map[source] = copy;
            copy.layer = source.layer;
            copy.tag = source.tag;
            source.transform.CopyTo(copy.transform);
            map[source.transform] = copy.transform;
            foreach (Component component in source.m_components)
            {
                if (component is Transform)
                {
                    continue;
                }
                map[component] = copy.AttachComponent(component.GetType());
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.AttachTo(copy.transform);
            }
            return copy;
        }

        private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            bool engineType = source.GetType().Assembly == typeof(Object).Assembly;
            for (Type type = source.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(source) is Events.UnityEventBase persistent && field.GetValue(target) is Events.UnityEventBase copy)
                    {
                        copy.m_persistent.AddRange(persistent.m_persistent.ConvertAll(c => new KeyValuePair<Object, string>((Object)Remap(c.Key, map), c.Value)));
                    }
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    // Unity copies what it serializes: public fields and [SerializeField] ones; the
                    // stand-in's own components keep all their state.
                    bool serialized = engineType || field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (serialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(target, Remap(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Only arrays and List<T> are copied: a serializable class instance in a field is
            // returned as is, so original and clone share it, while Unity's clone gets its own
            // copy of such a value.
            return value;
        }
    }
}

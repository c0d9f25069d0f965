// Stand-in for the Unity engine (not Unity's code): GameObject (components, activation, tags, layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true, m_IsPrefab, m_DontDestroy;
        internal string m_Tag = "Untagged";
        internal int m_Layer;

        public GameObject(string name)
        {
            m_Name = name ?? "";
            EngineCore.gameObjects.Add(this);
            m_Transform = (Transform)EngineCore.Construct(typeof(Transform), this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => ActiveInTree && !IsAsset;

        // Active through the parent chain, whether or not the hierarchy is a prefab asset.
        internal bool ActiveInTree
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                    if (!t.m_GameObject.m_Active) return false;
                return true;
            }
        }

        internal GameObject Root
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent is not null) t = t.m_Parent;
                return t.m_GameObject;
            }
        }

        internal bool IsAsset => Root.m_IsPrefab;

        public int layer { get => m_Layer; set => m_Layer = value < 0 || value > 31 ? 0 : value; }
        /// <summary>
        /// Any tag is accepted here, and null or empty becomes "Untagged". Unity throws when the
        /// tag is not defined in the Tag Manager, and CompareTag logs an error for such a tag.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            EngineCore.Sync(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        // Depth first: the object itself, then its children in order; inactive subtrees are skipped unless asked.
        static bool Collect<T>(GameObject go, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !go.ActiveInTree) return false;
            foreach (Component c in go.m_Components)
                if (c is T t) { list.Add(t); if (firstOnly) return true; }
            foreach (Transform child in go.m_Transform.m_Children)
                if (Collect(child.m_GameObject, includeInactive, list, firstOnly)) return true;
            return false;
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; t is not null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.ActiveInTree) continue;
                foreach (Component c in go.m_Components) if (c is T found) return found;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adds the components named by [RequireComponent] first; Awake/OnEnable run at once unless inside
        // EngineHost.Build.
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent: '{type}' is not a concrete Component type.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_Transform)) return m_Transform;
                if (m_Transform.GetType() == typeof(Transform)) return ReplaceTransform(type);
                return null;
            }
            // Only the first type named by each RequireComponent is added here, while Unity adds
            // every type the attribute lists.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component comp = EngineCore.Construct(type, this);
            EngineCore.SyncComponent(comp);
            return comp;
        }

        // A plain Transform becomes a RectTransform (or other Transform type) keeping its place and values.
        internal Transform ReplaceTransform(Type type)
        {
            Transform old = m_Transform;
            var t = (Transform)EngineCore.Construct(type, this);
            m_Components.Remove(t);
            m_Components[m_Components.IndexOf(old)] = t;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (t.m_Parent is not null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
            t.m_Children.AddRange(old.m_Children);
            foreach (Transform child in t.m_Children) child.m_Parent = t;
            EngineCore.components.Remove(old);
            old.m_Destroyed = true;
            m_Transform = t;
            return t;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// An undefined tag simply gives null in this stub, whereas Unity throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineCore.gameObjects)
                if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in EngineCore.gameObjects)
                if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }

        // Calls the named method (any visibility, with the argument or without parameters) on every
        // MonoBehaviour of this object, enabled or not.
        internal void SendMessageInternal(string method, object arg)
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c is not MonoBehaviour || c.m_Destroyed) continue;
                var m = EngineCore.FindMessage(c.GetType(), method, arg?.GetType());
                if (m != null) EngineCore.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
        }
    }
}

// Stand-in for the Unity engine (not Unity's code): Object (identity, fake null after Destroy, Instantiate,
// Destroy, DontDestroyOnLoad, FindObjectOfType(s)).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_InstanceID;
        internal string m_Name = "";
        internal volatile bool m_Destroyed;

        public Object() { }

        public string name
        {
            get => this is Component c ? c.m_GameObject?.m_Name : m_Name;
            set { if (this is Component c) { if (c.m_GameObject != null) c.m_GameObject.m_Name = value; } else m_Name = value; }
        }

        public int GetInstanceID()
        {
            if (m_InstanceID == 0) Interlocked.CompareExchange(ref m_InstanceID, Interlocked.Increment(ref s_NextId), 0);
            return m_InstanceID;
        }

        static bool IsNull(Object o) => o is null || o.m_Destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && m_Destroyed;
        public override int GetHashCode() => GetInstanceID();
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object
            => (T)Cloner.Instantiate(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)Cloner.Instantiate(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Instantiate(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Instantiate(original, parent, position, rotation);

        // Takes effect at the end of the frame, or once t seconds of game time have passed.
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) EngineCore.DestroyLater(obj, Time.s_Time + t);
            else EngineCore.MarkForDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (IsNull(go)) return;
            if (go.m_Transform.m_Parent is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_DontDestroy = true;
        }

        // Components (or GameObjects) on active objects only; prefab assets are never found.
        public static T FindObjectOfType<T>() where T : Object
        {
            // A ScriptableObject or other non-component type is never found in this stub, whereas
            // Unity also returns loaded objects of such types.
            foreach (T o in EngineCore.FindLive<T>()) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => new List<T>(EngineCore.FindLive<T>()).ToArray();
    }
}

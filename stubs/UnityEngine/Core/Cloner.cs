// Stand-in for the Unity engine (not Unity's code): Object.Instantiate, a reflective copy of serialized fields
// with references into the original remapped to the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? ((Component)original).m_GameObject;
            GameObject root;
            EngineCore.deferDepth++;
            try
            {
                root = CloneTree(src, null, map);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
                root.m_Name = src.m_Name + "(Clone)";
                if (parent != null) root.m_Transform.SetParent(parent, false);
                if (position.HasValue) root.m_Transform.position = position.Value;
                if (rotation.HasValue) root.m_Transform.rotation = rotation.Value;
            }
            finally { EngineCore.deferDepth--; }
            EngineCore.Sync(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_Name) { m_Active = src.m_Active, m_Tag = src.m_Tag, m_Layer = src.m_Layer };
            map[src] = go;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Transform t)
                {
                    if (t.GetType() != typeof(Transform)) go.ReplaceTransform(t.GetType());
                    map[c] = go.m_Transform;
                }
                else map[c] = EngineCore.Construct(c.GetType(), go);
            }
            if (parent is not null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            foreach (Transform child in src.m_Transform.m_Children)
                if (!child.m_GameObject.m_Destroyed) CloneTree(child.m_GameObject, go.m_Transform, map);
            return go;
        }

        // Fields Unity would serialize: public or [SerializeField], not static, readonly, const or [NonSerialized],
        // of a serializable type; base classes included.
        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                            list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool IsSystem(Type t) => t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and nested lists count as serializable here because the element check
            // recurses. Unity serializes neither an array of arrays nor a List of Lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || t.ContainsGenericParameters) return false;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the clone. Unity's serializer has no null for a field
                // of a custom [Serializable] class, so an Instantiate in Unity gives the clone a
                // new empty instance there.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return v;
                case Array a:
                    {
                        Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                        return n;
                    }
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    {
                        var n = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object item in l) n.Add(CopyValue(item, map, depth));
                        return n;
                    }
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (depth >= 10) return t.IsValueType ? v : null;
            // A struct arrives here as a boxed copy already; only its reference fields need copying.
            object copy = t.IsValueType ? v : EngineCore.New(t);
            foreach (FieldInfo f in Fields(t))
            {
                if (t.IsValueType && (f.FieldType.IsPrimitive || f.FieldType.IsEnum)) continue;
                f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            }
            return copy;
        }
    }
}

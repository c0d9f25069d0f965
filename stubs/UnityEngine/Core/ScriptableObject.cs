// Stand-in for the Unity engine (not Unity's code): ScriptableObject, a data asset outside any scene.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"Instance of {type} couldn't be created because it is not a concrete ScriptableObject type.");
                return null;
            }
            var so = (ScriptableObject)EngineCore.New(type);
            SendCreated(so);
            return so;
        }

        // Awake and OnEnable, as Unity sends them to a new instance.
        internal static void SendCreated(Object so)
        {
            EngineCore.Messages m = EngineCore.For(so.GetType());
            EngineCore.Invoke(so, m.Awake);
            EngineCore.Invoke(so, m.OnEnable);
        }
    }
}

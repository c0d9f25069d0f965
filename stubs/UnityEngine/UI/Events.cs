// Stand-in for the Unity engine (not Unity's code): UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Only runtime listeners exist here; they are not serialized, so a clone made by
    // Object.Instantiate starts with none, as in Unity.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> _calls;

        public void AddListener(UnityAction call) => (_calls ??= new List<UnityAction>()).Add(call);
        public void RemoveAllListeners() => _calls?.Clear();

        public void Invoke()
        {
            if (_calls == null || _calls.Count == 0) return;
            foreach (UnityAction call in _calls.ToArray()) call?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> _calls;

        public void AddListener(UnityAction<T0> call) => (_calls ??= new List<UnityAction<T0>>()).Add(call);
        public void RemoveAllListeners() => _calls?.Clear();

        public void Invoke(T0 arg0)
        {
            if (_calls == null || _calls.Count == 0) return;
            foreach (UnityAction<T0> call in _calls.ToArray()) call?.Invoke(arg0);
        }
    }
}

// Stand-in for the Unity engine (not Unity's code): Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_Constructing;
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnabledCalled, m_Started;

        // The owning object is known while the constructor runs, so engine components may use it there.
        public Component() { m_GameObject = s_Constructing; }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        /// <summary>
        /// Unity's Component also offers TryGetComponent, GetComponentsInParent and SendMessage,
        /// which this stub lacks.
        /// </summary>
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; EngineCore.SyncComponent(this); }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield; fails on an inactive object, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine) => EngineCore.StartCoroutine(this, routine);
        /// <summary>
        /// Unity's MonoBehaviour also has the string-named StartCoroutine and StopCoroutine
        /// overloads and Invoke; this stub has none of them.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine.m_Owner, this)) EngineCore.Stop(routine); }
        public void StopCoroutine(IEnumerator routine) => EngineCore.StopOwned(this, routine);
        public void StopAllCoroutines() => EngineCore.StopOwned(this, null);
    }
}

// Stand-in for the Unity engine (not Unity's code): EngineHost, the host-side calls (scenes, prefabs, frames,
// input, reset, lookup).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static void RegisterScene(string name, Action build) => SceneManager.builders[name] = build;

        // Runs the action with Awake/OnEnable deferred until it returns; then they run over every object.
        public static void Build(Action build)
        {
            EngineCore.busy++;
            try
            {
                EngineCore.deferDepth++;
                try { build(); }
                finally { EngineCore.deferDepth--; }
                if (EngineCore.deferDepth == 0) EngineCore.SyncAll();
            }
            finally { EngineCore.busy--; }
            if (EngineCore.busy == 0 && !EngineCore.inFrame) SceneManager.RunPendingLoads();
        }

        // Makes a root object an asset outside any scene: it gets no messages, is never found, and survives loads.
        public static GameObject MakePrefab(GameObject root)
        {
            if (root == null || root.m_Transform.m_Parent is not null) throw new ArgumentException("MakePrefab takes a root GameObject.");
            root.m_IsPrefab = true;
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
            {
                c.m_EnabledCalled = false;
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            return root;
        }

        public static void Step(float dt = 1f / 60f) => EngineCore.Step(dt);

        public static void Run(float seconds)
        {
            const float dt = 1f / 60f;
            for (int i = 0, n = (int)Math.Ceiling(seconds / dt - 1e-4); i < n; i++) EngineCore.Step(dt);
        }

        // Destroys every object (kept ones and prefabs too) and resets time, input and the active scene; the
        // registered scenes stay.
        public static void Reset() => EngineCore.Reset();

        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void ReleaseKey(KeyCode key) => Input.Release(key);

        // Root objects of the scene (DontDestroyOnLoad ones included) that are active.
        public static GameObject[] Roots
        {
            get
            {
                var list = new List<GameObject>();
                foreach (GameObject go in EngineCore.gameObjects)
                    if (!go.m_Destroyed && go.m_Transform.m_Parent is null && !go.m_IsPrefab && go.m_Active) list.Add(go);
                return list.ToArray();
            }
        }

        // "Root/Child/Grandchild" through active objects; null when there is none.
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject root in Roots)
            {
                if (root.m_Name != parts[0]) continue;
                GameObject found = Descend(root, parts, 1);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject Descend(GameObject go, string[] parts, int index)
        {
            if (index == parts.Length) return go;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                GameObject c = child.m_GameObject;
                if (c.m_Active && !c.m_Destroyed && c.m_Name == parts[index])
                {
                    GameObject found = Descend(c, parts, index + 1);
                    if (found != null) return found;
                }
            }
            return null;
        }
    }
}

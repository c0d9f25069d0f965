// Stand-in for the Unity engine (not Unity's code): SceneManager and Scene; scene content comes from builders
// the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_Name;
        internal Scene(string name) { m_Name = name; }
        public string name => m_Name ?? "";
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(AsyncOperation op, string scene)> asyncLoads = new List<(AsyncOperation, string)>();
        static string s_Active = "";
        static string s_Pending;
        static AsyncOperation s_PendingOp;
        static bool s_Swapping;

        public static Scene GetActiveScene() => new Scene(s_Active);

        static bool Known(string sceneName)
        {
            if (sceneName != null && builders.ContainsKey(sceneName)) return true;
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        // Inside a frame the switch happens at its end; from the host, at once (after EngineHost.Build returns).
        public static void LoadScene(string sceneName)
        {
            if (!Known(sceneName)) return;
            s_Pending = sceneName;
            if (!EngineCore.inFrame && EngineCore.busy == 0) RunPendingLoads();
        }

        // Progress rises to 0.9 over three frames and holds there while allowSceneActivation is false; the switch
        // happens at the end of a frame, and isDone only after it.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            asyncLoads.Add((op, sceneName));
            return op;
        }

        internal static void EndOfFrame()
        {
            if (asyncLoads.Count > 0)
            {
                (AsyncOperation op, string scene) = asyncLoads[0];
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f + 1e-4f);
                else if (op.allowSceneActivation && s_Pending == null)
                {
                    asyncLoads.RemoveAt(0);
                    s_Pending = scene;
                    s_PendingOp = op;
                }
            }
            RunPendingLoads();
        }

        internal static void RunPendingLoads()
        {
            if (s_Swapping) return;
            s_Swapping = true;
            try
            {
                while (s_Pending != null)
                {
                    string scene = s_Pending;
                    AsyncOperation op = s_PendingOp;
                    s_Pending = null;
                    s_PendingOp = null;
                    Swap(scene);
                    if (op != null) { op.progress = 1f; op.isDone = true; }
                }
            }
            finally { s_Swapping = false; }
            if (!EngineCore.inFrame) EngineCore.ProcessDestroys();
        }

        // Every root not kept by DontDestroyOnLoad goes (with OnDisable/OnDestroy), then the builder makes the new
        // content; its Awake/OnEnable run after the builder returns, Start in the next frame.
        static void Swap(string scene)
        {
            foreach (GameObject go in EngineCore.gameObjects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent is null && !go.m_DontDestroy && !go.m_IsPrefab)
                    EngineCore.DestroyNow(go);
            s_Active = scene;
            EngineHost.Build(builders[scene]);
        }

        internal static void Reset()
        {
            asyncLoads.Clear();
            s_Active = "";
            s_Pending = null;
            s_PendingOp = null;
            s_Swapping = false;
        }
    }
}

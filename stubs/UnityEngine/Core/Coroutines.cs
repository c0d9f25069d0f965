// Stand-in for the Unity engine (not Unity's code): yield instructions and the coroutine runner.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_LastFrame = -1;
        internal bool m_Done;
        internal Coroutine() { }
    }

    // isDone may be set from another thread (a web request's completion).
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_IsDone;
        volatile float m_Progress;
        public bool isDone { get => m_IsDone; internal set => m_IsDone = value; }
        public float progress { get => m_Progress; internal set => m_Progress = value; }
        public bool allowSceneActivation { get; set; } = true;
    }

    internal static partial class EngineCore
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            co.m_Done = true;
            coroutines.Remove(co);
        }

        // The owner's coroutines, or only the one started with that routine.
        internal static void StopOwned(MonoBehaviour owner, IEnumerator routine)
        {
            for (int i = coroutines.Count - 1; i >= 0; i--)
            {
                Coroutine co = coroutines[i];
                if (!ReferenceEquals(co.m_Owner, owner) || (routine != null && !ReferenceEquals(co.m_Root, routine))) continue;
                co.m_Done = true;
                coroutines.RemoveAt(i);
            }
        }

        // Steps the routine until it yields something to wait for, or ends.
        static void Advance(Coroutine co)
        {
            co.m_LastFrame = Time.frameCount;
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Stop(co); ResumeWaiters(co); return; }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    ResumeWaiters(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                if (y is WaitForSeconds w) co.m_ResumeAt = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        // A routine that yielded this coroutine goes on as soon as it ends.
        static void ResumeWaiters(Coroutine done)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.m_Done && ReferenceEquals(co.m_Wait, done)) { co.m_Wait = null; Advance(co); }
        }

        static bool Ready(Coroutine co) => co.m_Wait switch
        {
            WaitForSeconds _ => Time.s_Time >= co.m_ResumeAt - 1e-6,
            Coroutine inner => inner.m_Done,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        internal static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Done || co.m_LastFrame == Time.frameCount) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { Stop(co); continue; }
                if (Ready(co)) Advance(co);
            }
        }
    }
}

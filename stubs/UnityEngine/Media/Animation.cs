// Stand-in for the Unity engine (not Unity's code): Animator, RuntimeAnimatorController and AnimationClip.
// Nothing is animated; parameters and clips are kept so the game and the host can read them back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;

        // Unity derives the length from the clip's curves; here the host sets it.
        public float length { get => m_Length; set => m_Length = value; }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_Clips = new AnimationClip[0];

        public RuntimeAnimatorController() { }

        public RuntimeAnimatorController(string name, params AnimationClip[] clips)
        {
            this.name = name;
            animationClips = clips;
        }

        // Read by the game; set by the host.
        public AnimationClip[] animationClips
        {
            get => m_Clips;
            set => m_Clips = value ?? new AnimationClip[0];
        }
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly HashSet<string> triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        // With no state machine to consume them, triggers stay set until ResetTrigger.
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);

        // Host side: whether a trigger has been set and not reset since.
        public bool IsTriggerSet(string name) => triggers.Contains(name);
    }
}

// Stand-in for the Unity engine (not Unity's code): AudioSource and AudioClip.
// Nothing is heard; playback is a clock that runs in the player loop so isPlaying behaves as in Unity.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        public float length { get => m_Length; set => m_Length = Mathf.Max(0f, value); }

        // Host side: a silent clip with a name and a length in seconds.
        public static AudioClip Create(string name, float seconds) =>
            new AudioClip { name = name, length = seconds };
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;

        [NonSerialized] private bool playing;
        [NonSerialized] private float position;
        [NonSerialized] private float oneShotRemaining;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        // True while the clip started by Play or any one-shot is still sounding.
        public bool isPlaying => playing || oneShotRemaining > 0f;

        // Host side: the last clip given to PlayOneShot and how many one-shots ran.
        public AudioClip lastOneShot { get; private set; }
        public int oneShotCount { get; private set; }

        private bool CanPlay(string what)
        {
            if (enabled && gameObject.activeInHierarchy) return true;
            Debug.LogWarning($"Can not {what} a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay("play")) return;
            position = 0f;
            playing = m_Clip != null;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
            oneShotRemaining = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay("play")) return;
            lastOneShot = clip;
            oneShotCount++;
            oneShotRemaining = Mathf.Max(oneShotRemaining, clip.length);
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        private void OnDisable() => Stop();

        private void Update()
        {
            float dt = Time.deltaTime;
            if (oneShotRemaining > 0f) oneShotRemaining = Mathf.Max(0f, oneShotRemaining - dt);
            if (!playing) return;
            if (m_Clip == null) { Stop(); return; }
            position += dt;
            if (position < m_Clip.length) return;
            if (m_Loop && m_Clip.length > 0f) position %= m_Clip.length;
            else { playing = false; position = 0f; }
        }
    }
}

// Stand-in for the Unity engine (not Unity's code): UnityEngine.Video (VideoPlayer, VideoClip).
// Nothing is shown; a clip "plays" for its length in game time and then raises loopPointReached.
using System;

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField] private double m_Length;

        public double length { get => m_Length; set => m_Length = Math.Max(0.0, value); }

        // Host side: a clip with a name and a length in seconds.
        public static VideoClip Create(string name, double seconds) =>
            new VideoClip { name = name, length = seconds };
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] private VideoClip m_Clip;
        [SerializeField] private bool m_PlayOnAwake = true;

        [NonSerialized] private bool playing;
        [NonSerialized] private double position;

        public event EventHandler loopPointReached;

        public VideoClip clip
        {
            get => m_Clip;
            set { if (value != m_Clip) { m_Clip = value; playing = false; position = 0; } }
        }

        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isPlaying => playing;

        public void Play()
        {
            if (!(enabled && gameObject.activeInHierarchy))
            {
                Debug.LogWarning("Cannot Play a disabled VideoPlayer.");
                return;
            }
            if (m_Clip == null) return;
            playing = true;
        }

        // Ends playback without raising loopPointReached.
        public void Stop()
        {
            playing = false;
            position = 0;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        private void OnDisable() => Stop();

        private void Update()
        {
            if (!playing) return;
            if (m_Clip == null) { Stop(); return; }
            position += Time.deltaTime;
            double length = m_Clip.length;
            if (position < length) return;
            playing = false;
            position = 0;
            loopPointReached?.Invoke(this);
        }
    }
}

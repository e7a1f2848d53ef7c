// Stand-in for Unity's AudioSource, AudioClip and AudioListener: playback state and clocks only, no sound is made.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public sealed class AudioListener : Behaviour
    {
        static float s_Volume = 1f;
        public static float volume { get => s_Volume; set => s_Volume = Mathf.Clamp01(value); }
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized] bool m_Playing, m_Paused;
        [System.NonSerialized] float m_Time, m_Delay, m_OneShotLeft;
        [System.NonSerialized] internal AudioClip lastOneShotClip;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public int priority { get; set; } = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public float time
        {
            get => m_Time;
            set => m_Time = clip != null && clip.length > 0f ? Mathf.Clamp(value, 0f, clip.length) : 0f;
        }

        public bool isPlaying => enabled && gameObject.activeInHierarchy && !m_Paused && (m_Playing || m_OneShotLeft > 0f);

        public void Play() { if (clip == null) return; m_Playing = true; m_Paused = false; m_Delay = 0f; m_Time = 0f; }
        public void PlayDelayed(float delay) { Play(); if (m_Playing) m_Delay = Mathf.Max(0f, delay); }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            lastOneShotClip = clip;
            m_OneShotLeft = Mathf.Max(m_OneShotLeft, clip.length);
        }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; m_OneShotLeft = 0f; }
        public void Pause() { if (m_Playing || m_OneShotLeft > 0f) m_Paused = true; }
        public void UnPause() => m_Paused = false;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip; source.spatialBlend = 1f; source.volume = volume;
            source.Play();
            Object.Destroy(go, (clip != null ? clip.length : 0f) * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        internal override void StandInAwake() { if (playOnAwake && enabled && clip != null) Play(); }

        // Audio runs on the real clock, so it advances by unscaled time unless the listener is paused.
        internal override void StandInUpdate()
        {
            if (m_Paused || AudioListener.pause) return;
            float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (m_OneShotLeft > 0f) m_OneShotLeft = Mathf.Max(0f, m_OneShotLeft - dt);
            if (!m_Playing) return;
            if (m_Delay > 0f)
            {
                float used = Mathf.Min(m_Delay, Time.unscaledDeltaTime);
                m_Delay -= used;
                dt = (Time.unscaledDeltaTime - used) * Mathf.Abs(pitch);
            }
            float len = clip != null ? clip.length : 0f;
            m_Time += dt;
            if (m_Delay > 0f) return;
            if (len <= 0f) { if (!loop) Stop(); else m_Time = 0f; }
            else if (m_Time >= len) { if (loop) m_Time %= len; else Stop(); }
        }
    }
}

// Stand-in for Unity's VideoPlayer and VideoClip: preparation, playback clock, looping and the events, with no decoding.
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public sealed class VideoClip : Object
    {
        internal VideoClip() { }
        public double length { get; internal set; }
        public double frameRate { get; internal set; } = 30.0;
        public ulong frameCount => (ulong)System.Math.Max(0.0, System.Math.Round(length * frameRate));
        public uint width { get; internal set; } = 1920;
        public uint height { get; internal set; } = 1080;
        public string originalPath { get; internal set; } = "";
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        VideoClip m_Clip;
        string m_Url = "";
        [System.NonSerialized] bool m_Preparing, m_Prepared, m_Playing, m_Paused, m_Started;
        [System.NonSerialized] double m_Time;
        [System.NonSerialized] RenderTexture m_Texture;

        public VideoSource source { get; set; } = VideoSource.VideoClip;
        public VideoClip clip { get => m_Clip; set { if (value != m_Clip) { Stop(); m_Clip = value; } } }
        public string url { get => m_Url; set { if (value != m_Url) { Stop(); m_Url = value ?? ""; } } }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        public RenderTexture targetTexture { get; set; }

        public bool isPrepared => m_Prepared;
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public double length => source == VideoSource.VideoClip && m_Clip != null ? m_Clip.length : 0.0;
        public float frameRate => source == VideoSource.VideoClip && m_Clip != null ? (float)m_Clip.frameRate : 0f;
        public ulong frameCount => source == VideoSource.VideoClip && m_Clip != null ? m_Clip.frameCount : 0ul;
        public double time { get => m_Time; set => m_Time = System.Math.Max(0.0, value); }
        public long frame { get => (long)System.Math.Floor(m_Time * frameRate); set => m_Time = frameRate > 0f ? value / (double)frameRate : 0.0; }

        public Texture texture
        {
            get
            {
                if (!m_Prepared) return null;
                if (renderMode == VideoRenderMode.RenderTexture && targetTexture != null) return targetTexture;
                if (m_Texture == null)
                {
                    int w = m_Clip != null ? (int)m_Clip.width : 1920, h = m_Clip != null ? (int)m_Clip.height : 1080;
                    m_Texture = new RenderTexture(w, h, 0) { name = "VideoTexture" };
                }
                return m_Texture;
            }
        }

        bool HasContent => source == VideoSource.VideoClip ? m_Clip != null : m_Url.Length > 0;

        public void Prepare() { if (!m_Prepared && HasContent) m_Preparing = true; }
        public void Play()
        {
            if (!HasContent) return;
            if (!m_Prepared) m_Preparing = true;
            if (!m_Playing) m_Started = false;
            m_Playing = true; m_Paused = false;
        }
        public void Pause() { if (m_Playing) m_Paused = true; else if (HasContent) { Prepare(); m_Playing = m_Paused = true; } }
        public void Stop() { m_Playing = m_Paused = m_Preparing = m_Prepared = m_Started = false; m_Time = 0.0; }

        internal override void StandInAwake() { if (playOnAwake && enabled) Play(); }

        // Preparing takes one frame; a local file that is missing fails with errorReceived, as a bad source does in Unity.
        internal override void StandInUpdate()
        {
            if (m_Preparing)
            {
                m_Preparing = false;
                if (source == VideoSource.Url && IsMissingFile(m_Url))
                {
                    m_Playing = m_Paused = false;
                    errorReceived?.Invoke(this, "VideoPlayer cannot play url : " + m_Url);
                    return;
                }
                m_Prepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!m_Prepared || !m_Playing || m_Paused) return;
            if (!m_Started) { m_Started = true; started?.Invoke(this); }
            m_Time += Time.deltaTime * playbackSpeed;
            double len = length;
            if (len > 0.0 && m_Time >= len)
            {
                loopPointReached?.Invoke(this);
                if (isLooping) m_Time %= len;
                else { m_Playing = false; m_Time = len; }
            }
        }

        static bool IsMissingFile(string url)
        {
            string path = url;
            if (path.StartsWith("file://")) path = path.Substring(7);
            else if (path.Contains("://")) return false;
            return !File.Exists(path);
        }
    }
}

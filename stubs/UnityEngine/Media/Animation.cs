// Stand-in for Unity's legacy Animation and AnimationState: states with clocks that advance each frame and stop at the clip's end; no pose is computed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationState
    {
        internal Animation owner;
        internal AnimationState() { }
        internal AnimationState CopyFor(Animation o) => new AnimationState
        {
            owner = o, name = name, clip = clip, speed = speed, wrapMode = wrapMode
        };

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();
        [System.NonSerialized] bool m_Started;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        // The states belong to one Animation; a copied component gets its own copies on first use.
        List<AnimationState> States
        {
            get
            {
                if (m_States.Count > 0 && !ReferenceEquals(m_States[0].owner, this))
                    m_States = m_States.ConvertAll(s => s.CopyFor(this));
                return m_States;
            }
        }

        AnimationState Find(string name)
        {
            foreach (var s in States) if (s.name == name) return s;
            return null;
        }

        public AnimationState this[string name] => Find(name);
        public IEnumerator GetEnumerator() => States.ToArray().GetEnumerator();
        public int GetClipCount() => States.Count;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            var s = Find(newName);
            if (s == null) States.Add(s = new AnimationState { owner = this, name = newName });
            s.clip = clip;
        }
        public void RemoveClip(string clipName) => States.RemoveAll(s => s.name == clipName);
        public void RemoveClip(AnimationClip clip) => States.RemoveAll(s => s.clip == clip);
        public AnimationClip GetClip(string name) => Find(name)?.clip;

        public bool isPlaying { get { foreach (var s in States) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { var s = Find(name); return s != null && s.enabled; }

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            if (Find(clip.name) == null) AddClip(clip, clip.name);
            return Play(clip.name, mode);
        }
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            var target = Find(animation);
            if (target == null) { Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!"); return false; }
            foreach (var s in States) if (s != target && s.enabled) { s.enabled = false; s.time = 0f; }
            target.enabled = true; target.weight = 1f;
            return true;
        }
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);

        public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = Find(name); if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in States) s.time = 0f; }
        public void Rewind(string name) { var s = Find(name); if (s != null) s.time = 0f; }

        WrapMode ModeOf(AnimationState s)
        {
            if (s.wrapMode != WrapMode.Default) return s.wrapMode;
            if (wrapMode != WrapMode.Default) return wrapMode;
            return s.clip != null && s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : WrapMode.Once;
        }

        internal override void StandInUpdate()
        {
            if (!m_Started)
            {
                m_Started = true;
                if (playAutomatically && clip != null && !isPlaying) { Play(); return; }
            }
            float dt = Time.deltaTime;
            foreach (var s in States)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                var mode = ModeOf(s);
                if ((mode == WrapMode.Once) && (s.length <= 0f || s.time >= s.length || s.time < 0f)) { s.enabled = false; s.time = 0f; }
                else if (mode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, s.length);
            }
        }
    }
}

// Stand-in for Unity's AnimationClip, RuntimeAnimatorController and AnimatorOverrideController: clips with a length, controllers listing their clips and overrides.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        float m_Length;
        public AnimationClip() { }
        public float length => m_Length;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
        public bool empty => m_Length <= 0f;

        // A curve makes the clip last until its last key, as in Unity.
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null && curve.length > 0) m_Length = Mathf.Max(m_Length, curve[curve.length - 1].time);
        }
        public void ClearCurves() => m_Length = 0f;
    }

    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] m_Clips = new AnimationClip[0];
        protected RuntimeAnimatorController() { }
        public virtual AnimationClip[] animationClips
        {
            get => (AnimationClip[])m_Clips.Clone();
            internal set => m_Clips = value == null ? new AnimationClip[0] : (AnimationClip[])value.Clone();
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        Dictionary<AnimationClip, AnimationClip> m_Overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        AnimationClip[] Originals => runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];

        public override AnimationClip[] animationClips
        {
            get
            {
                var a = Originals;
                for (int i = 0; i < a.Length; i++) if (a[i] != null && m_Overrides.TryGetValue(a[i], out var o) && o != null) a[i] = o;
                return a;
            }
        }

        public int overridesCount => Originals.Length;

        public AnimationClip this[AnimationClip originalClip]
        {
            get => originalClip != null && m_Overrides.TryGetValue(originalClip, out var o) ? o : null;
            set
            {
                if (originalClip == null || System.Array.IndexOf(Originals, originalClip) < 0) return;
                var d = new Dictionary<AnimationClip, AnimationClip>(m_Overrides);
                if (value == null) d.Remove(originalClip); else d[originalClip] = value;
                m_Overrides = d;
            }
        }

        public AnimationClip this[string name]
        {
            get { foreach (var c in Originals) if (c != null && c.name == name) return this[c]; return null; }
            set { foreach (var c in Originals) if (c != null && c.name == name) this[c] = value; }
        }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (var c in Originals) overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, this[c]));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var kv in overrides) this[kv.Key] = kv.Value;
        }
    }
}

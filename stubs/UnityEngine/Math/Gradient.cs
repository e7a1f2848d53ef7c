// Stand-in for Unity's Gradient: colour and alpha keys over 0..1, evaluated by linear blend between keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set
            {
                var k = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
                Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
                m_ColorKeys = k;
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set
            {
                var k = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
                Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
                m_AlphaKeys = k;
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        // Position of time among n sorted key times: (lower index, upper index, blend 0..1).
        void Locate(int n, Func<int, float> timeOf, float time, out int i0, out int i1, out float f)
        {
            i0 = i1 = 0; f = 0f;
            if (time <= timeOf(0)) return;
            if (time >= timeOf(n - 1)) { i0 = i1 = n - 1; return; }
            i1 = 1;
            while (timeOf(i1) < time) i1++;
            i0 = i1 - 1;
            float span = timeOf(i1) - timeOf(i0);
            f = span > 0f ? (time - timeOf(i0)) / span : 1f;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                Locate(m_ColorKeys.Length, i => m_ColorKeys[i].time, time, out int a, out int b, out float f);
                c = Color.LerpUnclamped(m_ColorKeys[a].color, m_ColorKeys[b].color, f);
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                Locate(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, time, out int a, out int b, out float f);
                alpha = Mathf.LerpUnclamped(m_AlphaKeys[a].alpha, m_AlphaKeys[b].alpha, f);
            }
            c.a = alpha;
            return c;
        }

        public bool Equals(Gradient other)
        {
            if (other is null || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++)
                if (m_ColorKeys[i].color != other.m_ColorKeys[i].color || m_ColorKeys[i].time != other.m_ColorKeys[i].time) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++)
                if (m_AlphaKeys[i].alpha != other.m_AlphaKeys[i].alpha || m_AlphaKeys[i].time != other.m_AlphaKeys[i].time) return false;
            return true;
        }
        public override bool Equals(object o) => o is Gradient g && (ReferenceEquals(this, g) || Equals(g));
        public override int GetHashCode() => m_ColorKeys.Length * 31 + m_AlphaKeys.Length;
    }
}

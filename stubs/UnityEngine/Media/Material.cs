// Stand-in for Unity's Material and Shader: a material is a dictionary of named properties ("_Color" is color, "_MainTex" mainTexture).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();

        internal Shader() { }

        public int renderQueue => 2000;
        public int maximumLOD { get; set; } = -1;

        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_Found)
            {
                if (!s_Found.TryGetValue(name, out var s) || s == null) s_Found[name] = s = new Shader { name = name };
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) { id = s_Names.Count; s_Ids[name] = id; s_Names.Add(name); }
                return id;
            }
        }

        internal static string IDToName(int id) { lock (s_Ids) return id >= 0 && id < s_Names.Count ? s_Names[id] : ""; }
    }

    public class Material : Object
    {
        // Copy-on-write property tables, so a shallow clone never shares later edits.
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        string[] m_Keywords = new string[0];
        int m_RenderQueue = -1;

        static Dictionary<string, T> With<T>(Dictionary<string, T> d, string key, T value)
        {
            var n = new Dictionary<string, T>(d); n[key] = value; return n;
        }

        internal Material() : this(Shader.Find("Standard")) { }

        public Material(Shader shader)
        {
            this.shader = shader;
            m_Colors = With(m_Colors, "_Color", Color.white);
            m_Textures = With(m_Textures, "_MainTex", (Texture)null);
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public bool enableInstancing { get; set; }
        public int renderQueue
        {
            get => m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000);
            set => m_RenderQueue = value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public string[] shaderKeywords { get => (string[])m_Keywords.Clone(); set => m_Keywords = value == null ? new string[0] : (string[])value.Clone(); }
        public void EnableKeyword(string keyword)
        {
            if (IsKeywordEnabled(keyword)) return;
            var a = new string[m_Keywords.Length + 1]; m_Keywords.CopyTo(a, 0); a[m_Keywords.Length] = keyword; m_Keywords = a;
        }
        public void DisableKeyword(string keyword) => m_Keywords = System.Array.FindAll(m_Keywords, k => k != keyword);
        public bool IsKeywordEnabled(string keyword) => System.Array.IndexOf(m_Keywords, keyword) >= 0;

        public bool HasProperty(string name) => m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name)
            || m_Textures.ContainsKey(name) || m_Offsets.ContainsKey(name) || m_Scales.ContainsKey(name);
        public bool HasProperty(int nameID) => HasProperty(Shader.IDToName(nameID));

        public void SetColor(string name, Color value) => m_Colors = With(m_Colors, name, value);
        public void SetColor(int nameID, Color value) => SetColor(Shader.IDToName(nameID), value);
        public Color GetColor(string name)
        {
            if (m_Colors.TryGetValue(name, out var c)) return c;
            return m_Vectors.TryGetValue(name, out var v) ? new Color(v.x, v.y, v.z, v.w) : new Color(0f, 0f, 0f, 0f);
        }
        public Color GetColor(int nameID) => GetColor(Shader.IDToName(nameID));

        public void SetFloat(string name, float value) => m_Floats = With(m_Floats, name, value);
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IDToName(nameID), value);
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var f) ? f : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.IDToName(nameID));

        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);

        public void SetVector(string name, Vector4 value) => m_Vectors = With(m_Vectors, name, value);
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IDToName(nameID), value);
        public Vector4 GetVector(string name)
        {
            if (m_Vectors.TryGetValue(name, out var v)) return v;
            return m_Colors.TryGetValue(name, out var c) ? new Vector4(c.r, c.g, c.b, c.a) : Vector4.zero;
        }
        public Vector4 GetVector(int nameID) => GetVector(Shader.IDToName(nameID));

        public void SetTexture(string name, Texture value) => m_Textures = With(m_Textures, name, value);
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IDToName(nameID), value);
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var t) ? t : null;
        public Texture GetTexture(int nameID) => GetTexture(Shader.IDToName(nameID));

        public void SetTextureOffset(string name, Vector2 value) => m_Offsets = With(m_Offsets, name, value);
        public void SetTextureOffset(int nameID, Vector2 value) => SetTextureOffset(Shader.IDToName(nameID), value);
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public Vector2 GetTextureOffset(int nameID) => GetTextureOffset(Shader.IDToName(nameID));

        public void SetTextureScale(string name, Vector2 value) => m_Scales = With(m_Scales, name, value);
        public void SetTextureScale(int nameID, Vector2 value) => SetTextureScale(Shader.IDToName(nameID), value);
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public Vector2 GetTextureScale(int nameID) => GetTextureScale(Shader.IDToName(nameID));

        // Interpolates the colours and floats both materials have, as Unity does for properties of the same shader.
        public void Lerp(Material start, Material end, float t)
        {
            t = Mathf.Clamp01(t);
            var colors = new Dictionary<string, Color>(m_Colors);
            foreach (var kv in start.m_Colors)
                if (end.m_Colors.TryGetValue(kv.Key, out var e)) colors[kv.Key] = Color.Lerp(kv.Value, e, t);
            var floats = new Dictionary<string, float>(m_Floats);
            foreach (var kv in start.m_Floats)
                if (end.m_Floats.TryGetValue(kv.Key, out var e)) floats[kv.Key] = Mathf.Lerp(kv.Value, e, t);
            var vectors = new Dictionary<string, Vector4>(m_Vectors);
            foreach (var kv in start.m_Vectors)
                if (end.m_Vectors.TryGetValue(kv.Key, out var e)) vectors[kv.Key] = Vector4.Lerp(kv.Value, e, t);
            m_Colors = colors; m_Floats = floats; m_Vectors = vectors;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Colors = new Dictionary<string, Color>(mat.m_Colors);
            m_Floats = new Dictionary<string, float>(mat.m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(mat.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(mat.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(mat.m_Scales);
            m_Keywords = (string[])mat.m_Keywords.Clone();
            m_RenderQueue = mat.m_RenderQueue;
            enableInstancing = mat.enableInstancing;
        }
    }
}

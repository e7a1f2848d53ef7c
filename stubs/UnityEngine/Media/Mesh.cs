// Stand-in for Unity's Mesh (vertex arrays, bounds and normals really computed) and MeshFilter.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        public Mesh() { }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        internal Mesh Duplicate() => new Mesh
        {
            name = name, m_Vertices = Copy(m_Vertices), m_Normals = Copy(m_Normals), m_Tangents = Copy(m_Tangents),
            m_Uv = Copy(m_Uv), m_Uv2 = Copy(m_Uv2), m_Colors = Copy(m_Colors), m_Triangles = Copy(m_Triangles), bounds = bounds
        };

        public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
        public Vector3[] normals { get => Copy(m_Normals); set => m_Normals = Copy(value); }
        public Vector4[] tangents { get => Copy(m_Tangents); set => m_Tangents = Copy(value); }
        public Vector2[] uv { get => Copy(m_Uv); set => m_Uv = Copy(value); }
        public Vector2[] uv2 { get => Copy(m_Uv2); set => m_Uv2 = Copy(value); }
        public Color[] colors { get => Copy(m_Colors); set => m_Colors = Copy(value); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }

        public int[] triangles
        {
            get => Copy(m_Triangles);
            set
            {
                var t = Copy(value);
                if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
                foreach (int i in t)
                    if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                m_Triangles = t;
                RecalculateBounds();
            }
        }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Per-vertex normals from the area-weighted normals of the triangles that share the vertex.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
    }

    public class MeshFilter : Component
    {
        [System.NonSerialized] Mesh m_Owned;
        public Mesh sharedMesh { get; set; }

        // As in Unity, reading mesh gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) { sharedMesh = m_Owned = new Mesh(); return m_Owned; }
                if (ReferenceEquals(sharedMesh, m_Owned)) return m_Owned;
                var copy = sharedMesh.Duplicate();
                copy.name = sharedMesh.name + " Instance";
                return sharedMesh = m_Owned = copy;
            }
            set => sharedMesh = value;
        }
    }
}

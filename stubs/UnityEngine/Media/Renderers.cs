// Stand-in for Unity's Renderer family (Mesh/SkinnedMesh/Sprite/Line/Trail/ParticleSystem renderers): state holders with world bounds; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        [System.NonSerialized] Material[] m_Owned = new Material[0];
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { var a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1]; a[0] = value; m_Materials = a; }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // As in Unity, reading material(s) swaps shared materials for copies owned by this renderer.
        Material Own(Material m)
        {
            if (m == null || System.Array.IndexOf(m_Owned, m) >= 0) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            var owned = new Material[m_Owned.Length + 1];
            m_Owned.CopyTo(owned, 0); owned[m_Owned.Length] = copy; m_Owned = owned;
            return copy;
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                var m = Own(m_Materials[0]);
                if (!ReferenceEquals(m, m_Materials[0])) { var a = (Material[])m_Materials.Clone(); a[0] = m; m_Materials = a; }
                return m;
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                var a = new Material[m_Materials.Length];
                for (int i = 0; i < a.Length; i++) a[i] = Own(m_Materials[i]);
                m_Materials = a;
                return (Material[])a.Clone();
            }
            set => sharedMaterials = value;
        }

        // Local-space box of what this renderer shows; false when it has no geometry.
        internal virtual bool GetLocalBounds(out Bounds b)
        {
            var mf = GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null) { b = mf.sharedMesh.bounds; return true; }
            b = default; return false;
        }

        internal virtual bool BoundsInWorldSpace => false;

        public Bounds bounds
        {
            get
            {
                var t = transform;
                if (!GetLocalBounds(out Bounds lb)) return new Bounds(t.position, Vector3.zero);
                if (BoundsInWorldSpace) return lb;
                Vector3 c = lb.center, e = lb.extents;
                var wb = new Bounds(t.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    wb.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return wb;
            }
        }

        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (var cam in Camera.allCameras)
                {
                    if ((cam.cullingMask & (1 << gameObject.layer)) == 0 || !cam.gameObject.activeInHierarchy) continue;
                    for (int i = 0; i < 9; i++)
                    {
                        Vector3 p = i == 8 ? b.center : b.center + new Vector3((i & 1) != 0 ? b.extents.x : -b.extents.x,
                            (i & 2) != 0 ? b.extents.y : -b.extents.y, (i & 4) != 0 ? b.extents.z : -b.extents.z);
                        Vector3 v = cam.WorldToViewportPoint(p);
                        if (v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
                    }
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        float[] m_BlendWeights = new float[0];
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get; set; }

        internal override bool GetLocalBounds(out Bounds b)
        {
            if (localBounds.size != Vector3.zero) { b = localBounds; return true; }
            if (sharedMesh != null) { b = sharedMesh.bounds; return true; }
            b = default; return false;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            var a = new float[Mathf.Max(m_BlendWeights.Length, index + 1)];
            m_BlendWeights.CopyTo(a, 0); a[index] = value; m_BlendWeights = a;
        }
        public float GetBlendShapeWeight(int index) => index < m_BlendWeights.Length ? m_BlendWeights[index] : 0f;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        internal override bool GetLocalBounds(out Bounds b)
        {
            if (sprite != null) { b = sprite.bounds; return true; }
            b = default; return false;
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }

        public int positionCount
        {
            get => m_Positions.Length;
            set { var a = new Vector3[Mathf.Max(0, value)]; System.Array.Copy(m_Positions, a, Mathf.Min(a.Length, m_Positions.Length)); m_Positions = a; }
        }
        public void SetPosition(int index, Vector3 position)
        {
            var a = (Vector3[])m_Positions.Clone(); a[index] = position; m_Positions = a;
        }
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions)
        {
            var a = new Vector3[m_Positions.Length];
            System.Array.Copy(positions, a, Mathf.Min(a.Length, positions.Length)); m_Positions = a;
        }
        public int GetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, m_Positions.Length);
            System.Array.Copy(m_Positions, positions, n); return n;
        }

        internal override bool BoundsInWorldSpace => useWorldSpace;
        internal override bool GetLocalBounds(out Bounds b)
        {
            b = default;
            if (m_Positions.Length == 0) return false;
            b = new Bounds(m_Positions[0], Vector3.zero);
            foreach (var p in m_Positions) b.Encapsulate(p);
            return true;
        }
    }

    public class TrailRenderer : Renderer
    {
        readonly struct Point { public readonly Vector3 pos; public readonly float t; public Point(Vector3 p, float tt) { pos = p; t = tt; } }
        [System.NonSerialized] List<Point> m_Points = new List<Point>();
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public float minVertexDistance { get; set; } = 0.1f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount => m_Points.Count;
        public Vector3 GetPosition(int index) => m_Points[index].pos;
        public void Clear() => m_Points = new List<Point>();

        // Records the trail's points while emitting; points older than `time` fade out.
        internal override void StandInUpdate()
        {
            float now = Time.time;
            var pts = new List<Point>();
            foreach (var p in m_Points) if (now - p.t < time) pts.Add(p);
            if (emitting && enabled)
            {
                Vector3 pos = transform.position;
                if (pts.Count == 0 || (pos - pts[pts.Count - 1].pos).magnitude >= minVertexDistance) pts.Add(new Point(pos, now));
            }
            m_Points = pts;
        }

        internal override bool BoundsInWorldSpace => true;
        internal override bool GetLocalBounds(out Bounds b)
        {
            b = default;
            if (m_Points.Count == 0) return false;
            b = new Bounds(m_Points[0].pos, Vector3.zero);
            foreach (var p in m_Points) b.Encapsulate(p.pos);
            return true;
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}

// Stand-in for Unity's RaycastHit: where a physics query hit which collider.
namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector2 textureCoord { get; internal set; }
        public Collider collider { get => m_Collider; internal set => m_Collider = value; }
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                var rb = rigidbody;
                return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }
    }
}

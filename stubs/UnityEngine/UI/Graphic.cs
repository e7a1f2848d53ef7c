// Stand-in for Unity's UI Graphic and MaskableGraphic: the base of UI visuals, holding colour, material and raycast target.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        private static Material defaultMat;
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => defaultMat ? defaultMat : (defaultMat = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material ? m_Material : defaultMaterial; set => m_Material = value; }
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;

        public Canvas canvas
        {
            get { foreach (var c in GetComponentsInParent<Canvas>(false)) if (c.isActiveAndEnabled) return c; return null; }
        }
    }

    public abstract class MaskableGraphic : Graphic { }
}

/*
 * Stamps a number texture onto a car surface. It casts a ray forward from this object and paints
 * with brush wherever the ray hits an InkCanvas. The texture comes from the parent CarPainter,
 * chosen by side and by the name of this object's grandparent.
 */
using Es.InkPainter;
using UnityEngine;

public class HelperPainter : MonoBehaviour
{

    [SerializeField]
    private Brush brush = null;

    [SerializeField]
    private bool derecha;

    private CarPainter m_carPainter;
    /// <summary>
    /// A 1-based index into the accessories array passed to Pintar. 0 means nothing blocks this
    /// painter, and a nonzero value must not exceed the array length.
    /// </summary>
    public int accesorioQueMeBloquea;

    public void Pintar(bool[] accesorios)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        if (accesorioQueMeBloquea > 0 && 
            accesorios != null && 
            accesorios.Length > 0 && 
            accesorios[accesorioQueMeBloquea - 1])
        {
            return;
        }

        if (m_carPainter == null)
        {
            // This is looked up once and then cached.
            m_carPainter = transform.GetComponentInParent<CarPainter>();
        }

        brush.BrushTexture = m_carPainter.DameNumero(derecha, transform.parent.parent.name);

        var ray = new Ray(transform.position, transform.forward);

        // It starts true so that a hit without an InkCanvas does not log an error.
        bool result = true;
            // The raycast has no distance limit, so the first collider ahead is used.
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                var canvas = hit.transform.GetComponent<InkCanvas>();
                if (canvas != null)
                {
                    result = canvas.Paint(brush, hit);
                }


                if (!result)
                {
                    Debug.LogError("Failed to paint.");
                }
            }
        
    }

}

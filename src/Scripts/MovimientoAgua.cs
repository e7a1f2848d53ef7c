/*
 * Scrolls the _MainTex offset of the Renderer's shared material, or of the RawImage's material
 * when there is no Renderer, by scrollSpeed per second.
 */
using UnityEngine;
using UnityEngine.UI;
public class MovimientoAgua : MonoBehaviour
{
    public Vector2 scrollSpeed;
    Renderer rend;
    Material m_material;
    RawImage rawImage;

    Vector2 valorActual;
    const string mainText = "_MainTex";
    void Start()
    {
        rend = GetComponent<Renderer>();
        if (!rend)
        {
            rawImage = GetComponent<RawImage>();
        }

        if (rend)
        {
            m_material = rend.sharedMaterial;
        }
        else
        {
            m_material = rawImage.material;
        }
        if (!m_material.HasProperty(mainText))
        {
            // Removes only this component, not the object.
            Destroy(this);
        }

    }
    Vector2 aux = new Vector2(0, .01f);
    // Update is called once per frame
    void Update()
    {
        // Unscaled time keeps it scrolling at timeScale 0; a scrollSpeed of (0.1, 0) lowers x by
        // 0.1 per second.
        valorActual -= Time.unscaledDeltaTime * scrollSpeed;
        aux = valorActual;
        if (m_material != null)
        {
            m_material.SetTextureOffset(mainText, aux);
        }
    }

    private void OnDisable()
    {
        if (m_material != null)
        {
            // The material is shared, so this reset reaches every user.
            m_material.SetTextureOffset(mainText, Vector2.zero);
        }
    }
}

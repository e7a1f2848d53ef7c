using UnityEngine;
using UnityEngine.UI;

public class MovimientoFondo : MonoBehaviour
{
    public Vector2 scrollSpeed;

    RawImage img;

    Vector2 valorActual;
    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<RawImage>();
    }

    // Update is called once per frame
    void Update()
    {
        // Unscaled time keeps the background scrolling even while Time.timeScale is 0.
        valorActual -= Time.unscaledDeltaTime * scrollSpeed;
        // Without a RawImage on this object, nothing scrolls.
        if (img)
        {
            Rect rect = img.uvRect;
            rect.x = valorActual.x;
            rect.y = valorActual.y;
            img.uvRect = rect;
        }
    }

    private void OnDisable()
    {
        if (img)
        {
            //empezar siempre desde el mismo sitio
            Rect rect = img.uvRect;
            rect.x = 0;
            rect.y = 0;
            img.uvRect = rect;
        }
    }
}

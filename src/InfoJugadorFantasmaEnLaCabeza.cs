/*
 * Drives a floating label for another player that shows name, rank and car rank, and keeps it
 * turned toward the local viewer. Setdatos is called once the public fields are filled. It picks
 * the rank sprite, trims both ranks to two-digit display text, and colours the car rank by the
 * car's quality from PlayerProgreso. Update runs every frame once GameManager and the local car
 * exist. It chooses the camera or the player's head as the target and rotates the label around the
 * vertical axis only.
 */
using UnityEngine;
using UnityEngine.UI;

using Progreso;

public class InfoJugadorFantasmaEnLaCabeza : MonoBehaviour {

    public Text textoNombre;
    public Text textoRango;
    public CanvasGroup canvas;
    public Image imgRango;
    public Sprite[] rangos;
    public Image altavoz;

    public string nombre = "";

    public int rango = 1;
    public int rangoCoche = 1;

    public Text textoRangoCoche;
    public Image tipoCocheSp;
    public Sprite[] tiposCocheSp;
    public Coches tipoDeCoche;

    bool activado;


    private const int DISTANCIA_MAXIMA = 50;

    // Use this for initialization
    void Start()
    {
        canvas.gameObject.SetActive(true);
        activado = true;
    }

    public void Setdatos()
    {
        if (nombre == "")
        {
            nombre = "Player";
        }

        textoNombre.text = nombre;

        // The sprite is picked from the full rank before the trim below, so 245 still gets
        // rangos[2].
        if (rango >= 200)
        {
            imgRango.sprite = rangos[2];
        }
        else if (rango >= 100)
        {
            imgRango.sprite = rangos[1];
        }
        else
        {
            imgRango.sprite = rangos[0];
        }

        // Removes the leading digit's hundreds from ranks with three or more digits. For example,
        // 245 gives "2", so a is 2 and the rank becomes 245 - 200 = 45.
        if (rango.ToString().Length > 2)
        {
            int a = 0;
            int.TryParse(rango.ToString().Substring(0, 1), out a);
            rango = rango - a * 100;
        }

        if (rangoCoche.ToString().Length > 2)
        {
            int a2 = 0;
            int.TryParse(rangoCoche.ToString().Substring(0, 1), out a2);
            rangoCoche = rangoCoche - a2 * 100;
        }

        // Pads single digits to two characters, so 7 is shown as "07".
        if (rangoCoche < 10)
        {
            textoRangoCoche.text = "0" + rangoCoche.ToString();
        }
        else
        {
            textoRangoCoche.text = rangoCoche.ToString();
        }

        int calidad = PlayerProgreso.instance.CalidadDelCoche(this.tipoDeCoche);

        // Quality 3 selects tiposCocheSp[2] and quality 2 selects tiposCocheSp[1]. Any other value
        // falls back to tiposCocheSp[0] with its own colour.
        if (calidad == 3)
        {
            textoRangoCoche.color = new Color(0.77f, 0.176f, 0.9f, 1f);
            tipoCocheSp.sprite = tiposCocheSp[2];
        }
        else if (calidad == 2)
        {
            textoRangoCoche.color = new Color(0.0156f, 0.568f, 0.266f, 1f);
            tipoCocheSp.sprite = tiposCocheSp[1];
        }
        else
        {
            textoRangoCoche.color = new Color(0.094f, 0.51f, 0.84f, 1f);
            tipoCocheSp.sprite = tiposCocheSp[0];
        }

        if (rango < 10)
        {
            textoRango.text = "0" + rango.ToString();
        }
        else
        {
            textoRango.text = rango.ToString();
        }
    }

    void Update() 
    {
        if (!canvas || !GameManager.instance || !GameManager.instance.miCochePhoton)
            return;

        Transform target;

        // The flat camera is used when playing without VR on a non-arcade camera, or with VR on
        // the arcade camera. Every other case uses the VR head transform.
        if ((Config.juegoSinVR && GameManager.instance.tipoCamara != GameManager.TipoCamara.recreativa) ||
            (!Config.juegoSinVR && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa))
        {
            if (Camera.main)
            {
                target = Camera.main.transform;
            }
            else
            {
				// The local car's transform is the fallback when the preferred target is missing,
				// so LookAt always gets a transform.
				target = GameManager.instance.miCochePhoton.transform;
            }
        }
        else
        {
            if (GameManager.instance.playerGenerico.tCabeza)
            {
                target = GameManager.instance.playerGenerico.tCabeza;
            }
            else
            {
				target = GameManager.instance.miCochePhoton.transform;
            }
        }
        
        transform.LookAt(target, Vector3.up);
        // Drops pitch and roll after LookAt so the label stays upright and only turns on its yaw.
        this.transform.eulerAngles = new Vector3(0.0f, this.transform.eulerAngles.y, 0);
    }

    public void ActivarDesactivarVoz(bool on)
    {
        altavoz.enabled = on;
    }
}

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;


/// <summary>
/// Flag button. With focus it bobs up and down in a loop. A click shrinks it, then passes its
/// sprite to the panel controller instead of invoking accionBoton.
/// </summary>
public class BotonBandera : BotonBase
{

    [SerializeField] private AnimationCurve acEnFocus;
    [SerializeField] private ControladorPanelBanderas m_Controlador;
    private bool mouseOver;

    private Coroutine corEnFocus;

	public override void SetFocus(bool enFocus, bool deInicio = false)
	{
		this.enFocus = enFocus;
		if (enFocus == false)
		{
            if (corEnFocus != null)
            {
                StopCoroutine(corEnFocus);
                // Stopping the bob leaves the button mid-motion, so y goes back to 3, the bottom
                // of the 3..12 range AnimacionEnFocus uses.
                Vector3 pos = transform.localPosition;
                pos.y = 3;
                transform.localPosition = pos;
            }
		}
		else
		{
            corEnFocus = StartCoroutine(AnimacionEnFocus());
			// deInicio focuses the button without the change sound, for focus set when the menu
			// opens.
			if (!deInicio)
			{
				ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1, 0);
			}
		}
	}

    public override void PunteroEncima()
    {
        mouseOver = true;
        if (!enFocus)
        {
            SetFocus(true);
        }
    }

    public override void PunteroOut()
    {
            mouseOver = false;
            if (enFocus && !haciendoAnimacionClick)
            {
                SetFocus(false);
            }
      
    }

	public override void EjecutarAccion()
	{
		if (haciendoAnimacionClick == false)
		{
			haciendoAnimacionClick = true;
			StartCoroutine(AnimacionClick());
			ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1, 0);
		}
	}


	private void OnMouseOver()
	{
		if(Config.inputMenu == Config.InputEnMenu.Puntero)
		{
        PunteroEncima();
		}
	}

	private void OnMouseExit()
	{
		if(Config.inputMenu == Config.InputEnMenu.Puntero)
		{
        PunteroOut();
		}
	}

	private void OnMouseDown()
	{
		if(Config.inputMenu == Config.InputEnMenu.Puntero)
		{
		EjecutarAccion();
		}
	}


	private IEnumerator AnimacionEnFocus()
    {
        float t = 0;
        while (true)
        {
            // t wraps past 1, and t grows by 3 per second, so one bob cycle takes about a third of
            // a second.
            if (t>1)
            {
             	t = 0;
            }

            Vector3 pos = transform.localPosition;
            pos.y = Mathf.Lerp(3f,12f,acEnFocus.Evaluate(t));
            transform.localPosition = pos;
            t += Time.deltaTime *3;
            yield return null;
        }
    }

    // el click no actua igual que en el resto de botones, aqui hacemos directamente que se lance el evento del controlador
    // que es el que reconocera si hay cambiado de bandera o no (habra que pasarle la imagen del boton, que coincidira con el icono de la bandera)
    private IEnumerator AnimacionClick()
    {
    	float t = 0;
        Vector3 escala = Vector3.one;
        Vector3 escalaInicial = transform.localScale;
        while(t < 1f)
        {
            // At 5 per second the press lasts about 0.2 s. Clamping t to 1 makes the last frame
            // evaluate the curve exactly at its end.
            t += Time.deltaTime * 5;
            if(t > 1)
            {
                t = 1;
            }
            escala = Vector3.Lerp(escalaInicial, escalaInicial * 0.85f, acEnFocus.Evaluate(t));
            transform.localScale = escala;
            yield return null;

        }
        haciendoAnimacionClick = false;
        // PunteroOut keeps focus while the click plays, so focus is dropped here only if the
        // pointer left during the press.
        if (!mouseOver)
        {
            SetFocus(false);
        }
		m_Controlador.AccionBotonBandera(this.GetComponent<Image>().sprite);
        haciendoAnimacionClick = false;

    }
    
    //Hace las referencias de los botones en los que influyes cuando le das arriba, izda, dcha. Para poder navegar con teclado o mando!
    [ContextMenu("help!")]
    public void BuscaReferencias()
	{
			// Expects a grid: each row is a child of one container, and the sibling indices give
			// row and column. The row above needs at least columna+1 buttons.
			int fila = transform.parent.GetSiblingIndex();
			int columna = transform.GetSiblingIndex();

			if(fila != 0)
			{
				botonArriba = transform.parent.parent.GetChild(fila-1).GetChild(columna).GetComponent<BotonBase>();
			}
			Debug.Log(columna);
			// Column 8 gets no right neighbour, so rows are expected to hold nine buttons (0..8).
			// botonAbajo is never set here.
			if(columna != 8)
			{
				botonDerecha = transform.parent.GetChild(columna+1).GetComponent<BotonBase>();
			}
			if(columna !=0)
			{
				botonIzquierda = transform.parent.GetChild(columna-1).GetComponent<BotonBase>();
			}
	}
 }

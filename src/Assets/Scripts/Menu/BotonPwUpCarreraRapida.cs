/*
 * Toggle button for choosing power-ups in a quick-race menu. Each activation flips seleccionado,
 * tints the power-up image white or dimmed, invokes accionBoton and plays a sound. Focus only
 * swaps the ConFocus and SinFocus children. With tecladoOnline set there is no power-up image, and
 * the button reinitializes itself each time it is enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class BotonPwUpCarreraRapida : BotonBase
{
    private GameObject conFocus;
    private GameObject sinFocus;

    private Image imagenPowerUp;
    
    public bool seleccionado;
    public bool tecladoOnline;

    private Color colorDesactivado;

    public Powerup.TipoPowerup m_tipoPwUp;

    /// <summary>
    /// Must run before any focus or selection call, since it caches the children those calls use.
    /// The button always ends up unselected.
    /// </summary>
    public void Inicializar(bool seleccionar)
    {
        conFocus = transform.Find("ConFocus").gameObject;
        sinFocus = transform.Find("SinFocus").gameObject;
        if (!tecladoOnline)
        {
            imagenPowerUp = transform.Find("ImagenPwUp").GetComponent<Image>();
        }

        conFocus.SetActive(false);

        colorDesactivado = Color.black;
        // Unselected power-ups are tinted black at 40% opacity.
        colorDesactivado.a = 0.4f;

        SetSeleccionado(false);
    }

    private void OnEnable()
    {
        if(tecladoOnline)
        {
            Inicializar(false);
        }
    }

    public void SetSeleccionado(bool seleccionar)
    {
        seleccionado = seleccionar;

        if (seleccionar)
        {
            if(!tecladoOnline)
            {
                imagenPowerUp.color = Color.white;
            }            
        }
        else
        {
            if(!tecladoOnline)
            {
                imagenPowerUp.color = colorDesactivado;
            }            
        }
    }

    public override void SetFocus(bool enFocus, bool deInicio = false)
    {
        this.enFocus = enFocus;

        conFocus.SetActive(enFocus);
        sinFocus.SetActive(!enFocus);

        if (enFocus && !deInicio && ManagerSonidos.instance)
        {
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1);
        }
    }

    #region Puntero

    private void OnMouseOver()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            PunteroEncima();
        }
    }

    private void OnMouseExit()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            PunteroOut();
        }
    }

    private void OnMouseDown()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            EjecutarAccion();
        }
    }

    #endregion

    public override void EjecutarAccion()
    {
        // There is no animation and no in-progress guard. Each press toggles at once, so two quick
        // presses return to the original selection.
        SetSeleccionado(!seleccionado);
        accionBoton.Invoke();

        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1f);
    }

    public override void PunteroEncima()
    {
        if (!enFocus)
        {
            SetFocus(true);
        }
    }

    public override void PunteroOut()
    {
        if (enFocus)
        {
            SetFocus(false);
        }
    }
}

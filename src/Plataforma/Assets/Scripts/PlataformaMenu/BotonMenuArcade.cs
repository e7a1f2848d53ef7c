/*
 * Drives a focusable button in the arcade selection menu that can stand for a car, a circuit or
 * another action. SetFocus shows the ConFocus child and brightens or dims images, while a selected
 * car keeps its highlight. A click shrinks ConFocus, SinFocus and up to two extra transforms to
 * 0.85 of their size along acClick, then invokes accionBoton. OnDisable cuts a running shrink
 * short and restores the scales saved when it began.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BotonMenuArcade : BotonBase
{
    [SerializeField]
    GameObject conFocus;

    [SerializeField]
    GameObject sinFocus;

    [SerializeField]
    Transform extraParaEscalarConClick;

    [SerializeField]
    Transform extra2ParaEscalarConClick;

    [SerializeField]
    AnimationCurve acClick;

    public SeleccionArcade m_SeleccionArcade;

    public bool coche;
    public bool circuito;

    public int numCoche;

    /// <summary>
    /// Once set, SetFocus no longer hides conFocus or dims the image when focus is lost.
    /// </summary>
    public bool seleccionado;

    bool mouseOver = false;

    /// <summary>
    /// Scales saved at the start of a click so that OnDisable can undo a shrink that was cut short.
    /// </summary>
    Vector3 escalaClickInicial;
    Vector3 escalaClickInicial2;
    Vector3 escalaClickInicial3;

    /// <summary>
    /// When set, accionBoton runs as the click starts, not after the shrink.
    /// </summary>
    public bool boton_customizeControl = false;

    public override void SetFocus(bool enFocus, bool deInicio = false)
    {
        this.enFocus = enFocus;

        if (!seleccionado)
            conFocus.SetActive(enFocus);

        if (coche)
        {
            if (!enFocus)
            {
                // Unfocused, unselected cars are tinted to 0.8 grey at 0.6 alpha, and focus
                // restores full white.
                if (!seleccionado)
                    sinFocus.GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.6f);
            }
            else
                sinFocus.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
        else if (circuito)
        {
            if(!enFocus)
            {
                if (!seleccionado)
                {
                    // For circuits, the tint goes on the first two children of SinFocus, which
                    // must exist.
                    sinFocus.transform.GetChild(0).GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.6f);
                    sinFocus.transform.GetChild(1).GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.6f);
                }
            }
            else
            {
                sinFocus.transform.GetChild(0).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                sinFocus.transform.GetChild(1).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }
        }

        // Losing focus clears bloqueado, so the button accepts clicks again the next time it is
        // focused.
        if (!enFocus)
            bloqueado = false;

        // The sound manager instance is checked before use.
        if (enFocus && !deInicio && ManagerSonidos.instance)
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");

    }

    IEnumerator AnimacionClick()
    { 
        escalaClickInicial = conFocus.transform.localScale;
        if (extraParaEscalarConClick != null) escalaClickInicial2 = extraParaEscalarConClick.localScale;
        if (extra2ParaEscalarConClick != null) escalaClickInicial3 = extra2ParaEscalarConClick.localScale;

        if(boton_customizeControl)
        {
            accionBoton.Invoke();
        }

        float t = 0;
        Vector3 escalaTemp = Vector3.one;

        Vector3 escalaInicial = conFocus.transform.localScale;
        Vector3 escalaFinal = escalaInicial * 0.85f;

        Vector3 escalaInicial2 = Vector3.zero;
        Vector3 escalaFinal2 = Vector3.zero;

        if (extraParaEscalarConClick != null)
        {
            escalaInicial2 = extraParaEscalarConClick.transform.localScale;
            escalaFinal2 = escalaInicial2 * 0.85f;
        }

        Vector3 escalaInicial3 = Vector3.zero;
        Vector3 escalaFinal3 = Vector3.zero;

        if (extra2ParaEscalarConClick != null)
        {
            escalaInicial3 = extra2ParaEscalarConClick.transform.localScale;
            escalaFinal3 = escalaInicial3 * 0.85f;
        }

        while (t < 1)
        {
            // OnDisable clears haciendoAnimacionClick, which ends the loop here without invoking
            // the action.
            if (!haciendoAnimacionClick) yield break;
            // t rises by five per second, so the shrink lasts about 0.2 s.
            t += Time.deltaTime * 5;

            if (t > 1)
                t = 1;

            escalaTemp = Vector3.Lerp(escalaInicial, escalaFinal, acClick.Evaluate(t));

            conFocus.transform.localScale = escalaTemp;
            sinFocus.transform.localScale = escalaTemp;

            if (extraParaEscalarConClick != null)
                extraParaEscalarConClick.localScale = Vector3.Lerp(escalaInicial2, escalaFinal2, acClick.Evaluate(t));

            if (extra2ParaEscalarConClick != null)
                extra2ParaEscalarConClick.localScale = Vector3.Lerp(escalaInicial3, escalaFinal3, acClick.Evaluate(t));

            yield return null;
        }

        haciendoAnimacionClick = false;
        if (Config.inputMenu == Config.InputEnMenu.Puntero && !mouseOver)
            SetFocus(false);

        // SetFocus(true) runs while seleccionado is still false, so conFocus is shown; setting
        // seleccionado afterwards keeps it shown on later loss of focus.
        if (coche)
        {
            m_SeleccionArcade.DesmarcarCocheSeleccionado();
            SetFocus(true);
            seleccionado = true;
        }

        if (!boton_customizeControl)
        {
            accionBoton.Invoke();
        }
    }

    void OnMouseOver()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
            PunteroEncima();
    }

    void OnMouseExit()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
            PunteroOut();
    }

    void OnMouseDown()
    {
        if (Config.inputMenu == Config.InputEnMenu.Puntero)
            EjecutarAccion();
    }

    void OnDisable()
    {
        if (haciendoAnimacionClick)
        {
            haciendoAnimacionClick = false;
            conFocus.transform.localScale = escalaClickInicial;
            sinFocus.transform.localScale = escalaClickInicial;
            if (extraParaEscalarConClick != null) extraParaEscalarConClick.localScale = escalaClickInicial2;
            if (extra2ParaEscalarConClick != null) extra2ParaEscalarConClick.localScale = escalaClickInicial3;
        }
        // Disabling always unfocuses the button, but a selected car keeps its highlight because
        // seleccionado is left as it is.
        SetFocus(false);
    }

    public override void EjecutarAccion()
    {
        if (!haciendoAnimacionClick && !bloqueado)
        {
            haciendoAnimacionClick = true;

            // Coroutines cannot start on an inactive object, so the flag is cleared again and the
            // click is dropped.
            if (gameObject.activeInHierarchy)
                StartCoroutine(AnimacionClick());
            else
                haciendoAnimacionClick = false;
        }
    }

    public override void PunteroEncima()
    {
        mouseOver = true;
        // Hover changes are ignored while bloqueado is set.
        if (!enFocus && !bloqueado)
            SetFocus(true);
    }

    public override void PunteroOut()
    {
        mouseOver = false;
        if (enFocus && !haciendoAnimacionClick && !bloqueado)
            SetFocus(false);
    }    
}

/*
 * Drives an oval menu button. SetFocus swaps a focused and an unfocused graphic and plays a change
 * sound. EjecutarAccion runs a short press coroutine that shrinks the focused graphic and up to
 * two extra transforms, then invokes accionBoton. Pointer events reach PunteroEncima, PunteroOut
 * and EjecutarAccion only when Config.inputMenu is Puntero. The inherited haciendoAnimacionClick
 * flag is shared state: it blocks new clicks, keeps focus during a press, and lets OnDisable
 * cancel the animation and restore the scales saved when it began.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BotonOvaloGenerico : BotonBase
{
    [SerializeField]
    private GameObject conFocus;
    [SerializeField]
    private GameObject sinFocus;
    [SerializeField]
    private Transform extraParaEscalarConClick;
    [SerializeField]
    private Transform extra2ParaEscalarConClick;
    [SerializeField]
    private AnimationCurve acClick;

    /// <summary>
    /// Set by PunteroEncima and cleared by PunteroOut. When a press ends, it decides whether focus
    /// should drop because the pointer has left.
    /// </summary>
    private bool mouseOver;

    /// <summary>
    /// Scales captured when a press starts, so OnDisable can put all three transforms back if the
    /// button is disabled mid-animation.
    /// </summary>
    private Vector3 escalaClickInicial;
    private Vector3 escalaClickInicial2;
    private Vector3 escalaClickInicial3;

    /// <summary>
    /// When true, accionBoton runs at the start of the press instead of after the animation
    /// finishes.
    /// </summary>
    public bool boton_customizeControl;

    /// <summary>
    /// When true, a mouse press invokes accionBotonArriba directly and skips both the pointer-mode
    /// check and the press animation.
    /// </summary>
    public bool textoArcade;

    public override void SetFocus(bool enFocus, bool deInicio = false)
    {
        this.enFocus = enFocus;

        conFocus.SetActive(enFocus);

        if (sinFocus!=null)
        {
            sinFocus.SetActive(!enFocus);
        }

        if(!enFocus)
        {
            // Losing focus also clears bloqueado, so the button accepts hover and clicks again
            // later.
            bloqueado = false;
        }

        // No sound plays for focus given at setup (deInicio), or when no ManagerSonidos instance
        // exists.
        if (enFocus && !deInicio && ManagerSonidos.instance)
        {
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1);
        }
    }

    private IEnumerator AnimacionClick()
    {
        escalaClickInicial = conFocus.transform.localScale;
        if (extraParaEscalarConClick != null) escalaClickInicial2 = extraParaEscalarConClick.localScale;
        if (extra2ParaEscalarConClick != null) escalaClickInicial3 = extra2ParaEscalarConClick.localScale;

        if(boton_customizeControl)
        {
            accionBoton.Invoke();
        }

        float t = 0;

        Vector3 s = Vector3.one;
        Vector3 escalaInicial = conFocus.transform.localScale;
        // The press target is 85% of the starting scale, e.g. (1,1,1) heads toward
        // (0.85,0.85,0.85). acClick decides how far along that blend each frame sits.
        Vector3 escalaFinal = escalaInicial * 0.85f;

        Vector3 escalaInicial2 = Vector3.zero;
        Vector3 escalaFinal2 = Vector3.zero;
        if (extraParaEscalarConClick!=null)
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
            // OnDisable clears the flag to cancel; the loop then exits without invoking the
            // action.
            if (!haciendoAnimacionClick) yield break;
            // t grows five units per second and is clamped at 1, so the press lasts about 0.2
            // seconds at any frame rate.
            t += Time.deltaTime * 5;
            if (t > 1) t = 1;
            s = Vector3.Lerp(escalaInicial, escalaFinal, acClick.Evaluate(t));
            conFocus.transform.localScale = s;

            if (extraParaEscalarConClick != null)
            {
                extraParaEscalarConClick.localScale = Vector3.Lerp(escalaInicial2, escalaFinal2, acClick.Evaluate(t));
            }
            if (extra2ParaEscalarConClick != null)
            {
                extra2ParaEscalarConClick.localScale = Vector3.Lerp(escalaInicial3, escalaFinal3, acClick.Evaluate(t));
            }

            yield return null;
        }

        haciendoAnimacionClick = false;

        // Focus was kept during the press even if the pointer left; it is released here once the
        // animation ends.
        if (Config.inputMenu == Config.InputEnMenu.Puntero && mouseOver == false)
        {
            SetFocus(false);
        }

        if (!boton_customizeControl)
        {
            accionBoton.Invoke();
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
        if(textoArcade)
        {
            accionBotonArriba.Invoke();
            return;
        }

        if (Config.inputMenu == Config.InputEnMenu.Puntero)
        {
            EjecutarAccion();
        }
    }

    private void OnDisable()
    {
        if (haciendoAnimacionClick)
        {
            haciendoAnimacionClick = false;
            conFocus.transform.localScale = escalaClickInicial;
            if (extraParaEscalarConClick != null) extraParaEscalarConClick.localScale = escalaClickInicial2;
            if (extra2ParaEscalarConClick != null) extra2ParaEscalarConClick.localScale = escalaClickInicial3;
        }
        SetFocus(false);
    }

    #endregion

    public override void EjecutarAccion()
    {
        if (!haciendoAnimacionClick && !bloqueado)
        {
            haciendoAnimacionClick = true;
            // StartCoroutine cannot run on an inactive object, so the flag is reset at once to
            // keep later clicks possible. The click sound still plays.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(AnimacionClick());
            }
            else
            {
                haciendoAnimacionClick = false;
            }
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1f);
        }
    }

    public override void PunteroEncima()
    {
        mouseOver = true;
        if (!enFocus && !bloqueado)
        {
            SetFocus(true);
        }
    }

    public override void PunteroOut()
    {
        mouseOver = false;
        // Focus stays while the press animates or while blocked; AnimacionClick drops it
        // afterwards if needed.
        if (enFocus && !haciendoAnimacionClick && !bloqueado)
        {          
            SetFocus(false);
        }
    }
}

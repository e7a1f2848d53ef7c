/*
 * Options slider button. Focus shows a highlight circle and a slider icon, and a press shrinks the
 * inner circle before invoking accionBoton. Pointer input goes through PunteroEncima, PunteroOut
 * and EjecutarAccion only in Puntero mode. The inherited haciendoAnimacionClick flag blocks a
 * second press while one is animating.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BotonSliderOpciones : BotonBase
{
    [SerializeField]
    private GameObject circuloConFocus;
    [SerializeField]
    private GameObject IconoSliderConFocus;
    private Transform circuloInterior;
    [SerializeField]
    private AnimationCurve acClick;

    public override void SetFocus(bool enFocus, bool deInicio = false)
    {
        this.enFocus = enFocus;

        circuloConFocus.SetActive(enFocus);
        IconoSliderConFocus.SetActive(enFocus);

        // Focus given at setup (deInicio) stays silent.
        if (enFocus && !deInicio)
        {
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1);
        }
    }
  
    private void Awake()
    {
        // The inner circle is the child named SinFocus; it must exist before the first press.
        circuloInterior = transform.Find("SinFocus");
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

    private IEnumerator AnimacionClick()
    {
        float t = 0;

        Vector3 s = Vector3.one;
    
        while (t < 1)
        {
            // t rises seven units per second, so the press lasts about 1/7 of a second; the action
            // runs only after it completes.
            t += Time.deltaTime * 7;
            if (t > 1) t = 1;
            s = Vector3.Lerp(Vector3.one, Vector3.one * 0.85f, acClick.Evaluate(t));
            circuloInterior.localScale = s;
            yield return null;
        }

        haciendoAnimacionClick = false;


        accionBoton.Invoke();
    }

    public override void EjecutarAccion()
    {
        if(!haciendoAnimacionClick)
        {
            haciendoAnimacionClick = true;
            StartCoroutine(AnimacionClick());

            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1f);
        }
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

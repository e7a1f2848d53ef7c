/*
 * Points a hand-held ray at a world-space screen and turns what it touches into UI focus and
 * clicks. Update measures the laser against the surface tagged detectorColisiones, then re-casts
 * from camaraAbajo at the hit texture coordinate into the UI layer, and it records a pending click
 * when the click-release input arrives over a button. A coroutine polls the shared hit every 0.1
 * seconds of real time to move focus between BotonUI components and confirm the pending click.
 * CorotinaClick plays the click animation, invokes the button's event and blocks new clicks for
 * 0.3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManoRayoPausa : MonoBehaviour
{
    public ManagerPantallaBase managerPantallaActual;
    int layerMaskUI;
    public Transform laser;
    Coroutine focusCorr;
    public bool clickEnUIUpPendiente;
    Transform tHitClickPendiente;
    public BotonUI ultimoBotonUIApretado;
    Vector3 auxEscalaLaser;
    Ray rayo;
    /// <summary>
    /// Shared between Update, which writes it, and the focus coroutine, which reads whatever the
    /// last frame left in it.
    /// </summary>
    RaycastHit hit;
    public Camera camaraAbajo;
    WaitForSecondsRealtime esperaRayoIA;
    BotonUI botonActual;
    BotonUI botonAnterior;

    bool botonApretado = false;

    BotonUI ultimoBoton;

    /// <summary>
    /// The pressed flag is reset on every enable so an interrupted click cannot keep clicks
    /// blocked.
    /// </summary>
    void OnEnable()
    {
        botonApretado = false;
        focusCorr = StartCoroutine(CorutinaFocusUI());
    }

    void OnDisable()
    {
        StopCoroutine(focusCorr);
    }

    void Start()
    {
        layerMaskUI = LayerMask.GetMask("UI");
        esperaRayoIA = new WaitForSecondsRealtime(0.1f);
    }

    /// <summary>
    /// The second raycast overwrites hit, so when the screen is struck, hit holds the UI element
    /// under the pointer, not the screen.
    /// </summary>
    void Update()
    {
        rayo = new Ray(transform.position, transform.forward * 100);

        if (Physics.Raycast(rayo, out hit, 100f))
        {
            if (hit.transform.CompareTag("detectorColisiones"))
            {
                auxEscalaLaser = laser.localScale;
                // Divides by the parent's world Z scale so the laser ends at the hit: a 2 m hit
                // under a parent scaled 0.5 gives a local Z of 4.
                auxEscalaLaser.z = hit.distance / laser.parent.lossyScale.z;
                laser.localScale = auxEscalaLaser;
                // The texture coordinate of the hit, in the 0 to 1 range, is used as a viewport
                // point of the camera that renders the screen, which maps the touch point onto the
                // UI.
                rayo = camaraAbajo.ViewportPointToRay(hit.textureCoord);

                if (Physics.Raycast(rayo, out hit, 500f, layerMaskUI) && AccionesJugador.instance.clickEnUIUp)
                {
                    if (hit.transform.CompareTag("botoncito"))
                    {
                        tHitClickPendiente = hit.transform;
                        clickEnUIUpPendiente = true;
                    }
                }
            }
            else
            {
                auxEscalaLaser = laser.localScale;
                auxEscalaLaser.z = .5f;
                laser.localScale = auxEscalaLaser;
            }
        }
        else
        {
            auxEscalaLaser = laser.localScale;
            auxEscalaLaser.z = 50f;
            laser.localScale = auxEscalaLaser;
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime keeps the polling running when Time.timeScale is zero, as in a pause
    /// menu.
    /// </summary>
    IEnumerator CorutinaFocusUI()
    {
        while (true)
        {
            //2cases,mismo collider(volver hit2.transform se pone null) u otro=>cambio de focus solo si es un botonUI
            yield return esperaRayoIA;
            if (hit.transform && hit.transform.CompareTag("botoncito"))
            {
                // Unfocuses the old button only when the pointer has moved to a different one; the
                // same button just receives focus again.
                if (!(botonActual == null) && !(hit.transform.GetComponent<BotonUI>() == botonActual))
                {
                    botonActual.EnCambioDeFoco(false);
                    botonActual = null;
                }

                botonActual = hit.transform.GetComponent<BotonUI>();
                botonActual.EnCambioDeFoco(true);

                // Special buttons also stay selected, and ultimoBoton remembers them so they are
                // deselected when the pointer leaves every button.
                if (botonActual.botonEspecialDeSeleccionado)
                {
                    botonActual.Seleccionado(true);
                    ultimoBoton = botonActual;

                }

                // A click is confirmed only if the pointer is still over the transform where the
                // release happened; otherwise the pending click is dropped.
                if (tHitClickPendiente != null)
                {
                    bool mismoBoton = hit.transform == tHitClickPendiente;
                    if (clickEnUIUpPendiente && mismoBoton)
                    {
                        if (!botonApretado)
                        {
                            StartCoroutine(CorotinaClick());
                        }//el corutina cuando acaba lo pone a false
                    }
                    else
                    {
                        tHitClickPendiente = null;
                        clickEnUIUpPendiente = false;
                    }
                }
            }
            else
            {
                if (!(botonActual == null))
                {
                    botonActual.EnCambioDeFoco(false);
                    botonActual = null;
                }

                if (ultimoBoton)
                {
                    ultimoBoton.Seleccionado(false);
                }

            }
        }
    }

    /// <summary>
    /// Returns an empty string until some button has been clicked.
    /// </summary>
    public string LeerParametroActual()
    {
        string parametro = "";
        if (ultimoBotonUIApretado != null)
        {
            parametro = ultimoBotonUIApretado.parametro;
        }
        return parametro;
    }

    /// <summary>
    /// The button is captured before waiting, so moving the pointer during the animation does not
    /// change which button is clicked.
    /// </summary>
    public IEnumerator CorotinaClick()
    {
        BotonUI botonApretar;

        if (botonActual == null) yield break;

        botonApretado = true;
        botonApretar = botonActual;
        // Only cursor buttons play a click animation, and their event fires after a 0.5 second
        // wait; these waits use scaled time, unlike the focus polling.
        if ((botonActual.GetComponent<BotonUICursores>()))
        {
            StartCoroutine(botonActual.GetComponent<BotonUICursores>().m_animacion.AnimacionClick());
            yield return new WaitForSeconds(.5f);

        }
        tHitClickPendiente = null;
        clickEnUIUpPendiente = false;

        ultimoBotonUIApretado = botonApretar;
        botonApretar.EnClick.Invoke();

        // botonApretado stays true until this ends, which stops the focus loop from starting a
        // second click.
        yield return new WaitForSeconds(0.3f);
        botonApretado = false;
    }
}

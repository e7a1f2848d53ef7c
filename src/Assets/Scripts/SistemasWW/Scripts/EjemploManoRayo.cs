/*
 * Drives a VR hand laser pointer for a UI. Each frame Update casts a ray forward. If it hits an
 * object tagged "detectorColisiones", it re-casts through camaraAbajo's viewport onto the UI
 * layer, so the shared hit field ends up describing the UI element under the pointer. A coroutine
 * started in OnEnable reads hit on a timer and moves hover between BotonBase components tagged
 * "botoncito". Update fires the hovered button on a click input, either from the sofa sensors and
 * wheel in arcade mode or from AccionesJugador otherwise. After a click it clears the selection
 * and sets heClicado, which makes the coroutine pause before hovering again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

public class EjemploManoRayo : MonoBehaviour
{
    public ManagerPantallaBase managerPantallaActual;
    int layerMaskUI;
    public Transform laser;
    bool botonApretado;
    public bool menuArcade;
    public bool lado;
    public ControladorSofaPc m_sofa;
    Coroutine focusCorr;
    public bool clickEnUIUpPendiente;
    public BotonUI ultimoBotonUIApretado;
    private void OnEnable()
    {
        // OnEnable runs before Start, so the first yield gets a still-null esperaRayoIA and waits
        // only one frame. Later loops read the field again and use the 0.03 s wait.
        focusCorr= StartCoroutine(CorutinaFocusUI());
    }
    private void OnDisable()
    {
        StopCoroutine(focusCorr);
    }
    void Start()
    {
        layerMaskUI = LayerMask.GetMask(new[] { "UI" });
        // Deactivating runs OnDisable, which stops the focus coroutine.
        if (Config.juegoSinVR) gameObject.SetActive(false);
        esperaRayoIA = new WaitForSecondsRealtime(0.03f);
    }

    
    #region
    Vector3 auxEscalaLaser;
    Ray rayo;
    RaycastHit hit;
    public Camera camaraAbajo;

    void Update()
    {
        if (menuArcade == false)
        {
            // Skips the whole frame, raycast included, while the great-grandparent transform is
            // missing or still at zero local position and rotation.
            if (transform.parent.parent.parent ==null || ( transform.parent.parent.parent.localPosition == Vector3.zero && transform.parent.parent.parent.localEulerAngles == Vector3.zero)) return;
            if(Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)gameObject.SetActive(false);
            //soloCabeza
        }
        if(menuArcade == true)
        {
            // With a wheel but neither sensor present, any key press or an Acelerar or Frenar axis
            // above 0.4 counts as a click. The catch swallows the exception thrown when nothing is
            // hovered and botonSeleccionado is null.
            if(m_sofa.volante.existe == true && m_sofa.senDer.existe == false && m_sofa.senIzq.existe == false &&
                (Input.anyKeyDown || m_sofa.player.GetAxis("Acelerar") > 0.4f || m_sofa.player.GetAxis("Frenar") > 0.4f))
            {
                try
                {
                    botonSeleccionado.EjecutarAccion();
                    botonSeleccionado.PunteroOut();
                    botonSeleccionado = null;
                    heClicado = true;
                }
                catch (Exception)
                {

                    
                }
            }
            else if (botonSeleccionado && m_sofa.controlesJugadorSofa.triggerSensorDer == true && lado == true)
            {
                botonSeleccionado.EjecutarAccion();
                botonSeleccionado.PunteroOut();
                botonSeleccionado = null;
                heClicado = true;
            }
            else if (botonSeleccionado && m_sofa.controlesJugadorSofa.triggerSensorIzq == true && lado == false)
            {
                botonSeleccionado.EjecutarAccion();
                botonSeleccionado.PunteroOut();
                botonSeleccionado = null;
                heClicado = true;
            }
            
        }
        else
        {
            if (botonSeleccionado)
            {
                // The exact type BotonCambioSpriteAnimacionMovimiento, not its subclasses, also
                // clicks on PressEnUIUp; any button clicks on clickEnUIUp.
                if (((botonSeleccionado.GetType() == typeof(BotonCambioSpriteAnimacionMovimiento)) &&
                (AccionesJugador.instance.PressEnUIUp)) || (AccionesJugador.instance.clickEnUIUp))
                {
                    botonSeleccionado.EjecutarAccion();
                    botonSeleccionado.PunteroOut();
                    botonSeleccionado = null;
                    heClicado = true;
                }

            }
        }
        


        rayo = new Ray(transform.position, transform.forward*1000);
        if (Physics.Raycast(rayo, out hit, 1000))
        {
            if (hit.transform.CompareTag("detectorColisiones"))
            {
                auxEscalaLaser = laser.localScale;
                // Converts world distance into the parent's scale so the laser reaches the hit,
                // e.g. 2 / 0.5 = local z 4.
                auxEscalaLaser.z = hit.distance / laser.parent.lossyScale.z;
                laser.localScale = auxEscalaLaser;


                // textureCoord is meaningful only when the hit collider is a MeshCollider. The
                // second cast overwrites hit, so the coroutine sees the UI target instead of the
                // detector.
                rayo = camaraAbajo.ViewportPointToRay(hit.textureCoord);
                Physics.Raycast(rayo, out hit, 5000,layerMaskUI);
            }
            else
            {

                auxEscalaLaser = laser.localScale;
                // hit still holds this object, so an object tagged botoncito hit directly by the
                // first ray can also take focus.
                auxEscalaLaser.z = 3.5f;
                laser.localScale = auxEscalaLaser;
            }
        }
        else
        {
            auxEscalaLaser = laser.localScale;
            auxEscalaLaser.z = 3.5f;
            laser.localScale = auxEscalaLaser;

        }
        #endregion

        
    }

    WaitForSecondsRealtime esperaRayoIA;
    /// <summary>
    /// Set by Update after a click; the coroutine clears it and pauses.
    /// </summary>
    bool heClicado;
    /// <summary>
    /// Shared by Update, which fires and clears it, and by the coroutine, which sets it.
    /// </summary>
    BotonBase botonSeleccionado;
    string tagBoton = "botoncito";
    IEnumerator CorutinaFocusUI()
    {
        while (true)
        {
            yield return esperaRayoIA;
            // Skips one focus pass and yields dameEspera(0.3f), so the clicked button is not
            // hovered again at once.
            if (heClicado)
            {
                heClicado = false;
                yield return WaitsForCorutines.dameEspera(0.3f);
                continue;
            }

            if (hit.transform != null && hit.transform.CompareTag(tagBoton))
            {
                BotonBase auxBoton = hit.transform.GetComponent<BotonBase>();
                if (auxBoton)
                {
                    // Only on a change: the new button gets PunteroEncima before the old one gets
                    // PunteroOut.
                    if (auxBoton != botonSeleccionado)
                    {
                        auxBoton.PunteroEncima();
                        if (botonSeleccionado) botonSeleccionado.PunteroOut();
                        botonSeleccionado = auxBoton;
                    }
                }
            }   
            else if (botonSeleccionado)
            {
                botonSeleccionado.PunteroOut();
                botonSeleccionado = null;
            }
        }
    }
}

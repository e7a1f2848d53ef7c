/*
 * Turns touch, tilt and on-screen button input from a mobile controller into values on the shared
 * AccionesJugador instance. Start blacks out the head camera, then waits for a GameObject named
 * CanvasIOs, links its ControladorMobile back to this player and raises onPlayerIosCargado. The
 * steering buttons only set direccionGiroActual, and Update eases giroHorizontal toward that
 * target each frame unless actuandoAccelerometro is set. The other button handlers write gas,
 * brake or one-shot flags directly, and Resetear clears those flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerIos : PlayerGenerico
{
    GameObject canvasGo;

    public ControladorMobile controladorMobile = null;
    public float fuerzaTouch = 1;
    /// <summary>
    /// Scales the steering ease rate in Update and the accelerometer gain; at 60 fps with value 1,
    /// Time.deltaTime * 6 is about 0.1, so giroHorizontal closes about a tenth of the remaining gap
    /// each frame.
    /// </summary>
    public float sensibilidad = 1;
    public float trasparencia = 1;

    /// <summary>
    /// Declaration order gives derecha 0, izquierda 1 and ninguno 2, and BotonVolanteApretado casts
    /// its int argument against these values.
    /// </summary>
    public enum direccionGiro { derecha, izquierda, ninguno };
    public direccionGiro direccionGiroActual = direccionGiro.ninguno;

    /// <summary>
    /// While true, Update stops easing giroHorizontal, so a value written by Accelerometro or
    /// Volante is not pulled toward the button target.
    /// </summary>
    public bool actuandoAccelerometro = false;


    IEnumerator Start()
    {
        tipoControlesVR = TipoControlesVR.soloCabeza;
        direccionGiroActual = direccionGiro.ninguno;
        tCabeza.GetComponent<FlareLayer>().enabled = false;
        Camera cam = tCabeza.GetComponent<Camera>();
        // Rendering no layers and clearing to solid black blanks this camera's view.
        cam.cullingMask = LayerMask.GetMask("Nothing");
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = Color.black;
        transform.Find("Camera (head)").gameObject.SetActive(false);

        canvasGo = GameObject.Find("CanvasIOs");
        // Polls once per frame with no timeout until the canvas exists, so the linking below waits
        // for it.
        while (!canvasGo)
        {
            yield return null;
            canvasGo = GameObject.Find("CanvasIOs");
        }


        controladorMobile = canvasGo.GetComponent<ControladorMobile>();
        // The back reference is set before the event is invoked so its listeners can already reach
        // this player.
        controladorMobile.playerIos = this;
        controladorMobile.onPlayerIosCargado.Invoke();

        yield return WaitsForCorutines.dameEspera(2f);


    }

    private void Update()
    {
        if (!actuandoAccelerometro)
        {
            switch (direccionGiroActual)
            {
                case direccionGiro.derecha:
                    AccionesJugador.instance.giroHorizontal = Mathf.Lerp(AccionesJugador.instance.giroHorizontal, 1, Time.deltaTime * 6 * sensibilidad);
                    break;
                case direccionGiro.izquierda:
                    AccionesJugador.instance.giroHorizontal = Mathf.Lerp(AccionesJugador.instance.giroHorizontal, -1, Time.deltaTime * 6 * sensibilidad); ;
                    break;
                case direccionGiro.ninguno:
                    // Recentering uses a fixed rate of 10 that ignores sensibilidad.
                    AccionesJugador.instance.giroHorizontal = Mathf.Lerp(AccionesJugador.instance.giroHorizontal, 0, Time.deltaTime * 10);
                    break;
                default:
                    break;
            }
        }

        // During a race gas is forced to 1 every frame, so BotonAccelerarSoltado zeroes it only
        // until the next Update.
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera)
            AccionesJugador.instance.gas = 1;
    }
 

    public void BotonAccelerarApretado(bool Accelerar)
    {
        
        if (Accelerar)
        {
            AccionesJugador.instance.gas = 1;
            AccionesJugador.instance.freno = 0;
        }
        else
        {
            AccionesJugador.instance.freno = 1;
            AccionesJugador.instance.gas = 0;
        }
    }

    public void BotonAccelerarSoltado()
    {
        AccionesJugador.instance.freno = 0;
        AccionesJugador.instance.gas = 0;
    }


    public void BotonVolanteApretado(int dir, float fuerza)
    {

        fuerzaTouch = fuerza;
        // Values 0 and 1 pick a direction; any other value keeps the current direction, though
        // fuerzaTouch is still stored.
        switch ((direccionGiro)dir)
        {
            case direccionGiro.derecha:
                direccionGiroActual = direccionGiro.derecha;
                break;
            case direccionGiro.izquierda:
                direccionGiroActual = direccionGiro.izquierda;
                break;
            default:
                break;
        }
    }

    public void BotonVolanteSoltado()
    {
        fuerzaTouch = 1;
        direccionGiroActual = direccionGiro.ninguno;
    }
    
    public void Accelerometro()
    {
        // Tilt inside ±0.05 counts as centred; outside it, tilt times sensibilidad is clamped to
        // ±1 and rounded to two decimals, e.g. x 0.3 with sensibilidad 2 gives 0.6 and x 0.7 gives
        // 1.
        if (Input.acceleration.x > -0.05f && Input.acceleration.x < 0.05f)
            AccionesJugador.instance.giroHorizontal = 0;
        else
            AccionesJugador.instance.giroHorizontal = (float)System.Math.Round((Mathf.Clamp(Input.acceleration.x * sensibilidad, -1, 1)), 2);

        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
        {
            Vector3 a = GameManager.instance.tCabeza.localEulerAngles;
            // Euler z comes back in 0..360; mapping it to -180..180 keeps the lerp from swinging
            // the long way round past 0.
            if (a.z > 180)
                a.z -= 360;

            // Head roll eases toward 90 degrees times minus the rounded tilt, e.g. x 0.25 targets
            // -22.5 degrees.
            a.z = Mathf.Lerp(a.z, (90f * -(float)System.Math.Round(Input.acceleration.x, 2)), Time.deltaTime * (sensibilidad * 5f));
            GameManager.instance.tCabeza.localEulerAngles = a;
        }
    }

    public void Volante(float valor)
    {
        AccionesJugador.instance.giroHorizontal = valor;
    }



    public void BotonLanzarApretado(Vector2 dir, bool swipe = false)
    {
        // Swipes pass dir through unchanged.
        if (swipe)
        {
            AccionesJugador.instance.botonesLanzamiento.direccionStick = dir;
            return;
        }
        // Touches of length 15 or less fall back to Vector2.right; longer ones are normalized with
        // axes swapped and negated, e.g. (30, 0) becomes (0, -1).
        if (dir.magnitude > 15)
            AccionesJugador.instance.botonesLanzamiento.direccionStick = new Vector2(-dir.normalized.y, -dir.normalized.x);
        else
            AccionesJugador.instance.botonesLanzamiento.direccionStick = Vector2.right;

    }




    public void BotonDerrape(bool apretado)
    {
        if (apretado)
            AccionesJugador.instance.frenoDeMano = true;
        else
            AccionesJugador.instance.frenoDeMano = false;
    }



    public void BotonCambioCamara()
    {
        AccionesJugador.instance.cambiarVistaUp = true;
    }

    public void BotonRespawn()
    {
        AccionesJugador.instance.respawn = true;
    }

    public void BotonPausa()
    {
        AccionesJugador.instance.menu = true;
    }


    /// <summary>
    /// Clears the one-shot flags set by the pause, camera and respawn buttons, and the throw
    /// direction.
    /// </summary>
    public void Resetear()
    {
        AccionesJugador.instance.menu = false;
        AccionesJugador.instance.cambiarVistaUp = false;
        AccionesJugador.instance.respawn = false;
        AccionesJugador.instance.botonesLanzamiento.direccionStick = Vector2.zero;
    }



    public override void Vibra(TipoVibracion tipoVibracion)
    {
        // Nothing is recorded when vibration is disallowed; otherwise tipoVibracionActual is
        // stored before dispatch, even for kinds that trigger no helper call.
        if (vibracionPermitida == false) return;

        tipoVibracionActual = tipoVibracion;

        switch (tipoVibracion)
        {
            case TipoVibracion.chafado:
                VibracionError();
                break;
            case TipoVibracion.explosion:
                VibracionHeavy();
                break;
            case TipoVibracion.choqueFuerte:
                VibracionHeavy();
                break;
            case TipoVibracion.cogerPw:
                VibracionMedium();
                break;
            case TipoVibracion.platanoHielo:
                break;
            case TipoVibracion.beber:
                VibracionMedium();
                break;
            case TipoVibracion.dispararLanzar:
                VibracionMedium();
                break;
            case TipoVibracion.derrape:
                break;
            case TipoVibracion.turboDerrape:
                VibracionMedium();
                break;
            case TipoVibracion.rampaSalto:
                VibracionMedium();
                break;
            case TipoVibracion.meDanConAlgo:
                VibracionMedium();
                break;
            case TipoVibracion.turboAzul:
                break;
            case TipoVibracion.caerAlAgua:
                VibracionWarning();
                break;
            case TipoVibracion.respawn:
                VibracionLight();
                break;


        }
    }


    void VibracionLight()
    {
    }

    void VibracionMedium()
    {
    }

    void VibracionHeavy()
    {
    }

    void VibracionWarning()
    {

    }

    void VibracionSuccess()
    {

    }

    void VibracionError()
    {
    }

}

/*
 * Turns VR controller, Rewired and legacy Unity input into per-frame values on the shared
 * AccionesJugador instance for a kart player, and drives controller rumble through Rewired. Start
 * picks the control mode from Config, builds the two MandoOculus readers (swapped in left-handed
 * mode), replaces the three vibration curves and fetches Rewired player 0. Update then runs one of
 * three mode routines each frame, followed by the launch-direction read and the
 * anti-motion-sickness vignette. Vibra maps an event type to a helper that restarts one shared
 * coroutine, which samples a curve over a duration. OVRManager headset events are hooked in
 * OnEnable and unhooked in OnDisable to raise recentre and pause flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using Rewired;

/// <summary>
/// Uses fields not declared here, such as tipoControlesVR, vibracionIniciada, pararVibracion,
/// fuerzaVibracion and the tSensor transforms, which come from PlayerGenerico.
/// </summary>
public class PlayerOpenVR : PlayerGenerico
{
    private int indexDerecha, indexIzquierda;
    /// <summary>
    /// Set true only when Start creates the matching MandoOculus. Until then, and for the whole
    /// session when Config.juegoSinVR is on, the update routines skip reading that controller.
    /// </summary>
    private bool mandoDerechoCargado, mandoIzquierdoCargado;
    /// <summary>
    /// In left-handed mode these names are swapped relative to the hardware: mandoIzquierdo reads
    /// the right-hand XR node and mandoDerecho reads the left.
    /// </summary>
    MandoOculus mandoDerecho, mandoIzquierdo, tracker;

    /// <summary>
    /// Last smoothed brake value in one-hand mode, kept so the next frame's lerp starts from it
    /// rather than from zero.
    /// </summary>
    float ultimoValorFreno;
    public float velocidadRespuestaGiroConFlechas = 10;
    /// <summary>
    /// Multiplier on Time.deltaTime for the one-hand brake lerp. At 10 and 60 fps the brake moves
    /// about 17% of the remaining gap per frame.
    /// </summary>
    public float velocidadRespuestaGasFrenoConFlechas = 10;

    /// <summary>
    /// Looked up in Start only when Config.configInput is Rudder. UpdateRudder does nothing while
    /// it is null.
    /// </summary>
    private ControladorRudder controladorRudder;
    public Transform manoDerecha;
    public Transform manoIzquierda;

    //Modo de Juego Oculus
    public GameObject vignette;
    /// <summary>
    /// Update writes the alpha of this renderer's sharedMaterial, so the change lands on the
    /// material asset itself and not on a per-renderer copy.
    /// </summary>
    public MeshRenderer meshVignette;

    //ReWired
    private int playerId = 0;
    /// <summary>
    /// Rewired player for playerId 0. It is assigned at the end of Start and fetched again at the
    /// top of several input routines.
    /// </summary>
    private Player player;

    //Vibracion
    public override void Vibra(TipoVibracion tipoVibracion)
    {
        // When vibration is disabled the call returns before tipoVibracionActual is touched, so
        // the previous type stays recorded.
        if(!vibracionPermitida)
        {
            return;
        }
        // Recorded before dispatch, so it also holds ninguno after a stop request. Each case
        // passes a fixed duration in seconds and a Rewired motor index of 0 or 1 to its helper.
        tipoVibracionActual = tipoVibracion;
        switch (tipoVibracion)
        {
            case TipoVibracion.ninguno:
                PararVibracion();
                break;

            case TipoVibracion.chafado:
                Chafado(0.2f, 0);
                break;

            case TipoVibracion.platanoHielo:
                PlatanoHielo(0.7f, 1);
                break;

            case TipoVibracion.explosion:
                Explosion(1.8f, 0);
                break;
            case TipoVibracion.choqueFuerte:
                ChoqueFuerte(0.1f, 0);
                break;

            case TipoVibracion.cogerPw:
                PowerUp(0.1f, 1);
                break;
            case TipoVibracion.beber:
                Beber(0.4f, 1);
                break;

            case TipoVibracion.dispararLanzar:
                DispararLanzar(0.2f, 0);
                break;
            case TipoVibracion.derrape:
                Derrape(3.9f, 1);
                break;
            case TipoVibracion.turboDerrape:
                TurboDerrape(0.2f, 0);
                break;
            case TipoVibracion.rampaSalto:
                RampaSalto(0.2f, 0);
                break;
            case TipoVibracion.turboAzul:
                TurboAzul(0.3f, 1);
                break;
            case TipoVibracion.caerAlAgua:
                CaerAlAgua(0.5f, 0);
                break;
            case TipoVibracion.respawn:
                Respawn(0.2f, 1);
                break;
            case TipoVibracion.meDanConAlgo:
                MeDanConAlgo(0.1f, 0);
                break;
            case TipoVibracion.pegarConElMartillo:
                PegarConElMartillo(0.1f, 0);
                break;
            case TipoVibracion.arranque:
                Arranque(10.0f, 1);
                break;
            case TipoVibracion.cesped:
                // A duration of ten million seconds keeps the constant rumble running until
                // another vibration replaces it, PararVibracion stops it, or pararVibracion cuts
                // the loop.
                Cesped(10000000.0f, 0);
                break;
        }
    }

    //CURVAS DE VIBRACIONES
    //Duracion 0.2
    public void Chafado(float duration, int motor)
    {
        // Each helper follows this pattern: stop the coroutine in the shared handle if one is
        // flagged as started, then start a new one. Only the latest requested vibration drives the
        // motors.
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        // The Out curve starts at full strength and falls to zero by the end of the duration.
        vibracion = StartCoroutine(Vibracion(Out, duration, motor, "chafado"));
    }

    //Duracion 0.7
    public void PlatanoHielo(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Out, duration, motor, "platanohielo"));
    }

    //Duracion 1.8
    public void Explosion(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Out, duration, motor, "explosion"));
    }

    //Duracion 0.1
    public void ChoqueFuerte(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        // The Constant curve holds full strength for the whole duration.
        vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "cochefuerte"));
    }

    //Duracion 0.1
    public void PowerUp(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "powerup"));
    }

    //Duracion 0.4
    public void Beber(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        // The In curve starts at zero and rises to full strength at the end of the duration.
        vibracion = StartCoroutine(Vibracion(In, duration, motor, "beber"));
    }
    //Duracion 0.2
    public void DispararLanzar(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Out, duration, motor, "dispararlanzar"));
    }
    //Duracion 3.9
    public void Derrape(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Out, duration, motor, "derrape"));
    }

    //Duracion 0.2
    public void TurboDerrape(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Out, duration, motor, "turboderrape"));
    }

    //Duracion 0.2
    public void RampaSalto(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Out, duration, motor, "rampasalto"));
    }

    public void TurboAzul(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Out, duration, motor, "turboazul"));
    }

    public void CaerAlAgua(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        // Ramps up over half a second on motor 0.
        vibracion = StartCoroutine(Vibracion(In, duration, motor, "caeralagua"));
    }

    public void Respawn(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }

        vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "respawn"));
    }

    public void MeDanConAlgo(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }

        vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "medanconalgo"));
    }

    public void PegarConElMartillo(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }

        vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "pegarconelmartillo"));
    }

    public void Arranque(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }

        // Ten-second ramp-up on motor 1, the longest timed vibration after cesped.
        vibracion = StartCoroutine(Vibracion(In, duration, motor, "arranque"));
    }
    public void Cesped(float duration, int motor)
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "cesped"));
    }
    public void PararVibracion()
    {
        if (vibracionIniciada)
        {
            StopCoroutine(vibracion);
            vibracionIniciada = false;
        }
        // Clearing the handle leaves no coroutine reference for the next helper to stop.
        vibracion = null;
        // Both motor indices used by the helpers, 1 and 0, are set to level zero.
        player.SetVibration(1, 0.0f, 0.0f);
        player.SetVibration(0, 0.0f, 0.0f);
    }


    //CORRUTINAS VIBRACION
    private IEnumerator Vibracion(AnimationCurve animation, float duracion, int motor, string nombre)
    {
        // Set here, inside the coroutine, so it becomes true on the coroutine's first step.
        vibracionIniciada = true;
        float t = 0f;
        // The inherited pararVibracion flag can end the loop early on any frame, before the
        // duration is reached.
        while (t < duracion && !pararVibracion)
        {
            // t advances before sampling, so the first sample is taken at deltaTime/duracion and
            // not at zero.
            t += Time.deltaTime;
            // Example: Out over 0.2 s at t = 0.1 evaluates the curve at 0.5, which gives 0.5, so
            // the motor gets half of fuerzaVibracion. Keyframes built from time and value have
            // flat tangents, so the curves ease in and out rather than change linearly.
            float vibracion = animation.Evaluate(t / duracion) * fuerzaVibracion;
            // The full duration is passed as Rewired's third argument on every frame, while the
            // level is recomputed each frame.
            player.SetVibration(motor, vibracion, duracion);
            yield return null;
        }
        // Resets the stop request once the loop exits, so the next vibration is not cut short by a
        // stale flag.
        pararVibracion = false;
    }

    //CURVES
    public AnimationCurve Out;
    /// <summary>
    /// These public curves are replaced in Start, so values set in the inspector are overwritten
    /// there.
    /// </summary>
    public AnimationCurve Constant;
    public AnimationCurve In;

    /// <summary>
    /// Shared handle for the single running vibration coroutine. The helpers stop it before
    /// starting a new one.
    /// </summary>
    Coroutine vibracion;

    float anteriorV;
    /// <summary>
    /// Smoothed steering value carried between frames. Both GasYDireccionConCursores and the
    /// one-hand stick fallback lerp toward their target from it.
    /// </summary>
    float giroDeseado;
    Vector2 auxLectorAxis;
    /// <summary>
    /// Steering derived from the controller's roll in one-hand mode, from -1 to 1.
    /// </summary>
    float giroMando;

    IEnumerator Start()
    {
        // Without VR the vignette is destroyed and control is forced to head-only, which routes
        // input through Rewired and the keyboard.
        if (Config.juegoSinVR)
        {
            if(vignette)
            {
                Destroy(vignette);
            }
            tipoControlesVR = TipoControlesVR.soloCabeza;
            if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.Menu)
            {
                // The position is set twice in a row. Only the second assignment, the origin,
                // remains.
                transform.position = new Vector3(0.0f, -2999.432f, -1.026f);

                transform.position = new Vector3(0, 0, 0);
                // Ends the coroutine here, so the rumble curves and the Rewired player below are
                // not assigned in this path.
                yield break;
            }
            else
            {
                // Outside the menu without VR, the head camera renders nothing and shows plain
                // black, and the "Camera (head)" child is hidden when found.
                tCabeza.GetComponent<FlareLayer>().enabled = false;
                var cam = tCabeza.GetComponent<Camera>();
                cam.cullingMask = LayerMask.GetMask("Nothing");
                cam.clearFlags = CameraClearFlags.SolidColor;
                cam.backgroundColor = Color.black;
                var puntero = transform.Find("Camera (head)");
                if(puntero!=null)
                {
                    puntero.gameObject.SetActive(false);
                }
            }
            // Waits two seconds before falling through to the rudder lookup, the curve setup and
            // the Rewired player fetch.
            yield return WaitsForCorutines.dameEspera(2.0f);
        }
        else
        {
            // Detaches the vignette from this object's hierarchy so it no longer follows this
            // transform.
            vignette.transform.SetParent(null);
            tipoControlesVR = Config.tipoControl;
            // Left-handed mode binds the right-hand XR node to mandoIzquierdo and the left-hand
            // node to mandoDerecho, so the rest of the class can treat "izquierdo" as the driving
            // hand.
            if (Config.modoZurdo)
            {
                mandoIzquierdo = new MandoOculus(XRNode.RightHand);
                this.mandoIzquierdoCargado = true;

                mandoDerecho = new MandoOculus(XRNode.LeftHand);
                this.mandoDerechoCargado = true;
            }

            else
            {
                mandoDerecho = new MandoOculus(XRNode.RightHand);
                this.mandoDerechoCargado = true;

                mandoIzquierdo = new MandoOculus(XRNode.LeftHand);
                this.mandoIzquierdoCargado = true;
            }
        }
        

        if(Config.configInput==Config.ConfigsInput.Rudder)
        {
            // Expects a child named RudderController with a ControladorRudder component. Find
            // returns null if the child is absent.
            controladorRudder = transform.Find("RudderController").GetComponent<ControladorRudder>();
        }

        // Builds the Out, Constant and In curves with keyframes at 0 and 1, so vibration sampling
        // uses the normalized time t/duracion.
        Out = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        Constant = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        In = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        // Every input routine reads from this player.
        player = ReInput.players.GetPlayer(playerId);
    }

    private void OnEnable()
    {
        // Handlers are added only in VR mode. OnDisable removes them under the same check, so
        // Config.juegoSinVR must not change between the two calls or the handlers stay attached.
        if (!Config.juegoSinVR)
        {
            OVRManager.display.RecenteredPose += EsperaParaRecolocar;
            OVRManager.VrFocusLost += HandleHMDUnmounted;
            OVRManager.HMDMounted += RecolocarCabeza;
        }
    }

    private void OnDisable()
    {
        if (!Config.juegoSinVR)
        {
            OVRManager.display.RecenteredPose -= EsperaParaRecolocar;
            OVRManager.VrFocusLost -= HandleHMDUnmounted;
            OVRManager.HMDMounted -= RecolocarCabeza;
        }
    }

    private void Update()
    {
        // Without an AccionesJugador instance nothing is read or written this frame, and the
        // vignette is left as it is.
        if (!AccionesJugador.instance)
        {
            return;
        }
            


        // Refreshes OVRInput state before any controller reads below.
        OVRInput.Update();

        // The mode comes from Config.tipoControl in VR, or is soloCabeza when playing without VR.
        switch (tipoControlesVR)
        {
            case TipoControlesVR.dosManos:
                UpdateControlesConDosManos();
                break;

            case TipoControlesVR.unaMano:
                UpdateControlesConUnaMano();
                break;

            case TipoControlesVR.soloCabeza:
                UpdateControlesSoloCabeza();
                break;
        }

        // Runs after the mode routine, so its launch stick value overwrites any direccionStick set
        // by Lanzar earlier in the frame.
        UpdateBotonesLanzar();


        //Vignette (Efecto visual para reducir el mareo)
        if (vignette && Config.efectoVignette && GameManager.instance && GameManager.instance.configKartJugador && GameManager.instance.tipoCamara == 0)
        {
            // Above 0.5 of angular speed the vignette is shown and its opacity grows with the
            // spin. The vignette only applies with Config.efectoVignette on, a player kart present
            // and camera type 0; otherwise it is hidden.
            if (GameManager.instance.configKartJugador.miRigidBody.angularVelocity.magnitude > 0.5f)
            {
                if (!vignette.activeInHierarchy)
                {
                    vignette.SetActive(true);
                }
                Color c = meshVignette.sharedMaterial.color;
                // Opacity is (speed - 0.5) / 2 clamped to 0..1. Example: 1.5 rad/s gives 0.5, and
                // 2.5 rad/s or more gives full opacity.
                c.a = Mathf.Clamp((GameManager.instance.configKartJugador.miRigidBody.angularVelocity.magnitude - 0.5f) / 2.0f, 0.0f, 1.0f);
                meshVignette.sharedMaterial.color = c;
            }
            else
            {
                if (vignette.activeInHierarchy)
                {
                    vignette.SetActive(false);
                }
            }
        }
        else if (vignette && vignette.activeInHierarchy)
        {
            vignette.SetActive(false);
        }
    }


    private void UpdateControlesConDosManos()
    {
        // Each hand's trigger gives gas when that hand is steering, or brake when the other hand
        // steers and no hand is holding a power-up.
        if (mandoDerechoCargado)
        {
            mandoDerecho.LeerBotones();
            AccionesJugador.instance.triggerDcho = mandoDerecho.trigger;
            AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;

            if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.manoDerechaManda)
            {
                AccionesJugador.instance.gas = mandoDerecho.trigger;
            }

            if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.manoIzquierdaManda
                && GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
            {
                AccionesJugador.instance.freno = mandoDerecho.trigger;
            }

            // Set from the right controller or the V key. The left block below only fills it when
            // this left it false.
            AccionesJugador.instance.cambiarVistaUp = mandoDerecho.touchPressUp || Input.GetKeyUp(KeyCode.V);

            if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
            {
                AccionesJugador.instance.lanzarPowerup = mandoDerecho.triggerUp;
                AccionesJugador.instance.dispararPowerup = mandoDerecho.triggerDown;
            }

            AccionesJugador.instance.clickEnUIUp = mandoDerecho.triggerUp;
            AccionesJugador.instance.PressEnUIUp = mandoDerecho.triggerPress;

            // The menu button is read from the left controller even inside the right controller's
            // block.
            AccionesJugador.instance.menu = mandoIzquierdo.botonMenu;
            AccionesJugador.instance.agarrarPwUpConManoDcha = mandoDerecho.triggerPress;
        }

        if (mandoIzquierdoCargado)
        {
            mandoIzquierdo.LeerBotones();
            AccionesJugador.instance.triggerIzdo = mandoIzquierdo.trigger;
            AccionesJugador.instance.velocidadActualManoIzquierda = mandoIzquierdo.velocidadMando;

            if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.manoIzquierdaManda)
            {
                AccionesJugador.instance.gas = mandoIzquierdo.trigger;
            }

            if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.manoDerechaManda
               && GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
            {
                AccionesJugador.instance.freno = mandoIzquierdo.trigger;
            }

            // Combines both hands with OR, so a touch release on either controller, or the V key,
            // switches the view.
            if (!AccionesJugador.instance.cambiarVistaUp)
            {
                AccionesJugador.instance.cambiarVistaUp = mandoIzquierdo.touchPressUp || Input.GetKeyUp(KeyCode.V);
            }

            if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.izda)
            {
                AccionesJugador.instance.lanzarPowerup = mandoIzquierdo.triggerUp;
                AccionesJugador.instance.dispararPowerup = mandoIzquierdo.triggerDown;
            }

            AccionesJugador.instance.recolocarCamaraUp = mandoIzquierdo.botonAXOculusPressUp;
            // The horn comes from the right controller's B/Y button even though it is assigned in
            // the left block.
            AccionesJugador.instance.claxon = mandoDerecho.botonBYOculusPressDown;
            AccionesJugador.instance.agarrarPwUpConManoIzda = mandoIzquierdo.triggerPress;
        }


        // With no hand on the wheel, gas and brake are zeroed after both hands are read, which
        // overrides any trigger value set above.
        if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.ninguno)
        {
            AccionesJugador.instance.freno = 0;
            AccionesJugador.instance.gas = 0;
        }
        // Launch and fire are cleared when no hand holds a power-up, so the trigger events above
        // only count while a power-up is held.
        if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
        {
            AccionesJugador.instance.lanzarPowerup = false;
            AccionesJugador.instance.dispararPowerup = false;
        }
    }

    private void GasYDireccionConCursores()
    {
        // Gamepad and keyboard path through Rewired: it writes steering, gas, brake, UI movement
        // and menu buttons in one pass.
        player = ReInput.players.GetPlayer(playerId);

        bool noEstaUsandoMandoVR = Config.configInput != Config.ConfigsInput.Mando;

        AccionesJugador.instance.inputHorizontal = player.GetAxis("Giro Volante");

        // Smooths steering with a rate of 5 per second. At 60 fps each frame moves about 8% of the
        // way from giroDeseado to the raw axis, so a jump from 0 to 1 reaches about 0.08 after one
        // frame.
        giroDeseado = Mathf.Lerp(giroDeseado, AccionesJugador.instance.inputHorizontal, Time.deltaTime * 5);

        AccionesJugador.instance.giroHorizontal =  giroDeseado;

        AccionesJugador.instance.gas = player.GetAxis("Acelerar");

        AccionesJugador.instance.movimientoEnUI.x = player.GetAxisRaw("MovimientoEnUI_X") * 3; //Multiplicado por tres para poder usar el cursor del rewired sin problema
        AccionesJugador.instance.movimientoEnUI.y = player.GetAxisRaw("MovimientoEnUI_Y") * 3; //Multiplicado por tres para poder usar el cursor del rewired sin problema

        // True only on the frame the camera button goes down, and false on every other frame.
        if (player.GetButtonDown("Cambiar Camara"))
        {
            AccionesJugador.instance.cambiarVistaUp = true;
        }
        else
        {
            AccionesJugador.instance.cambiarVistaUp = false;
        }

        anteriorV = player.GetAxis("MovimientoEnUI_Y");
        // Without VR the recolocar button works as a hold-to-look-back. In VR it fires a single
        // recentre on release.
        if (Config.juegoSinVR)
        {
            AccionesJugador.instance.vistaTraseraNoVr = player.GetButton("Recolocar Camara");
        }
        else
        {
            AccionesJugador.instance.recolocarCamaraUp = player.GetButtonUp("Recolocar Camara");
        }

        AccionesJugador.instance.claxon = player.GetButtonUp("Claxon");
        AccionesJugador.instance.respawn = player.GetButtonUp("Respawn");
        AccionesJugador.instance.menu = player.GetButtonUp("Pause");
        AccionesJugador.instance.aceptar = player.GetButtonUp("Aceptar");
        AccionesJugador.instance.atras = player.GetButtonUp("Atras");

        // With Config.configInput set to Mando, pressing gas and brake both past 0.5 also engages
        // the handbrake. Other configurations use the Derrape button alone.
        if (!noEstaUsandoMandoVR)
        {
            AccionesJugador.instance.freno = player.GetAxis("Frenar");
            AccionesJugador.instance.frenoDeMano = (AccionesJugador.instance.freno > 0.5f && AccionesJugador.instance.gas > 0.5f) || player.GetButton("Derrape");
        }
        else
        {
            AccionesJugador.instance.frenoDeMano = player.GetButton("Derrape");
            AccionesJugador.instance.freno = player.GetAxis("Frenar");
        }
    }

    private void conVolanteDireccion()
    {
        // Wheel steering is copied raw into giroHorizontal without the smoothing used for gamepad
        // steering.
        player = ReInput.players.GetPlayer(playerId);

        AccionesJugador.instance.inputHorizontal = player.GetAxis("Giro Volante");
        AccionesJugador.instance.giroHorizontal = AccionesJugador.instance.inputHorizontal;
    }
    private void ConVolante()
    {
        player = ReInput.players.GetPlayer(playerId);

        float gasAux = 0;

        gasAux = player.GetAxis("Acelerar");

        float frenoAux = player.GetAxis("Frenar");
        // The UI movement axes double as the horizontal and vertical inputs here.
        AccionesJugador.instance.inputHorizontal = player.GetAxisRaw("MovimientoEnUI_X");
        AccionesJugador.instance.inputVertical = player.GetAxisRaw("MovimientoEnUI_Y");
        AccionesJugador.instance.movimientoEnUI = new Vector2(AccionesJugador.instance.inputHorizontal, AccionesJugador.instance.inputVertical);

        float gas = gasAux;
        float freno = frenoAux;

        AccionesJugador.instance.gas = gas;
        AccionesJugador.instance.freno = freno;
        AccionesJugador.instance.claxon = player.GetButtonUp("Claxon");


        AccionesJugador.instance.respawn = player.GetButtonUp("Respawn");

        AccionesJugador.instance.atras = player.GetButtonUp("Atras");
        AccionesJugador.instance.aceptar = player.GetButtonUp("Aceptar");

        AccionesJugador.instance.cambiarVistaUp = player.GetButtonDown("Cambiar Camara");

        // Holding the launch button sets both fire and launch for as long as it is held.
        AccionesJugador.instance.dispararPowerup = player.GetButton("Lanzar PowerUp");
        AccionesJugador.instance.lanzarPowerup = AccionesJugador.instance.dispararPowerup;

        if (Config.juegoSinVR)
        {
            AccionesJugador.instance.vistaTraseraNoVr = player.GetButton("Recolocar Camara");
        }
        else
        {
            AccionesJugador.instance.recolocarCamaraUp = player.GetButtonUp("Recolocar Camara");
        }

        AccionesJugador.instance.menu = player.GetButtonUp("Pause");

        // Gas and brake both above 0.5 become a handbrake. The brake is then zeroed, so the kart
        // drifts instead of slowing. Example: gas 0.9 and brake 0.7 give handbrake true and brake
        // 0.
        AccionesJugador.instance.frenoDeMano = AccionesJugador.instance.gas > 0.5f && AccionesJugador.instance.freno > 0.5f;
        if(AccionesJugador.instance.frenoDeMano)
        {
            AccionesJugador.instance.freno = 0;
        }

        // Wheel mode also reads the launch stick and raises the directional launch flags.
        Lanzar();
    }

    void UpdateBotonesLanzar()
    {
        // For each axis the reading with the larger magnitude wins, between the launch stick (raw)
        // and the d-pad. The X readings are stored in y and the Y readings in x. Example: stick X
        // 0.2 and d-pad X -0.6 store -0.6 in y.
        auxLectorAxis.y =   Mathf.Abs(player.GetAxisRaw("DireccionLanzamiento_X")) > Mathf.Abs(player.GetAxis("Dpat_X")) ? player.GetAxisRaw("DireccionLanzamiento_X") : player.GetAxis("Dpat_X");
        auxLectorAxis.x =   Mathf.Abs(player.GetAxisRaw("DireccionLanzamiento_Y")) > Mathf.Abs(player.GetAxis("Dpat_Y")) ? player.GetAxisRaw("DireccionLanzamiento_Y") : player.GetAxis("Dpat_Y");

        AccionesJugador.instance.botonesLanzamiento.direccionStick = auxLectorAxis;
    }

    void UpdateControlesSoloCabeza()
    {
        //Cambiar Vista
        if (!Config.juegoSinVR)
        {
            // In VR the V key switches the view and the X key recentres on release. Without VR
            // this block is skipped, and the Rewired routines handle those buttons.
            AccionesJugador.instance.cambiarVistaUp = Input.GetKeyUp(KeyCode.V);

            //Recolocar Cámara
            if (Config.juegoSinVR)
            {
                AccionesJugador.instance.vistaTraseraNoVr = Input.GetKey(KeyCode.X);
            }
            else
            {
                AccionesJugador.instance.recolocarCamaraUp = Input.GetKeyUp(KeyCode.X);
            }
        }
        
        // A wheel device uses the wheel routines. Any other device goes through the Rewired
        // gamepad and keyboard path.
        if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Volante)
        {
            conVolanteDireccion();
            ConVolante();
        }
        else
        {
            GasYDireccionConCursores();
        }
    }

    //Para los jugadores con 1 mano 
    private void UpdateControlesConUnaMano()
    {
        // Clears the button flags first. Later sources can then OR themselves in with "if not
        // already set" without keeping last frame's values.
        AccionesJugador.instance.claxon = false;
        AccionesJugador.instance.respawn = false;
        AccionesJugador.instance.atras = false;
        AccionesJugador.instance.aceptar = false;

        AccionesJugador.instance.cambiarVistaUp = false;
        AccionesJugador.instance.recolocarCamaraUp = false;
        AccionesJugador.instance.frenoDeMano = false;

        // VolanteSensor drives with the wheel, and Rudder drives with the rudder controller.
        // Otherwise Rewired input is read unless steering comes from controller rotation.
        if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor)
        {
            conVolanteDireccion();
            ConVolante();
        }
        else if(InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
        {
            UpdateRudder();
        }
        //Si usa Config de un Mando, no lee los inputs de Mando y solo lee los inputs de los mandos VR.
        else if (!Config.giroDetectadoPorRotacionDelMando)
        {
            GasYDireccionConCursores();
        }
        

        if (mandoDerechoCargado)
        { 
            // The right controller is read only for sensor, sensor-wheel, sensor-keyboard and
            // rudder inputs. Its pose drives the hand model on the same physical side, which is
            // manoIzquierda in left-handed mode.
            if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores ||
                InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor ||
                InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.SensorTeclado ||
                InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
            {
                mandoDerecho.LeerBotones();
                AccionesJugador.instance.triggerDcho = mandoDerecho.trigger;

                if (Config.modoZurdo)
                {
                    AccionesJugador.instance.velocidadActualManoIzquierda = mandoDerecho.velocidadMando;
                    manoIzquierda.localPosition = mandoDerecho.localPos;
                    manoIzquierda.localRotation = mandoDerecho.rot;
                }
                else
                {
                    AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;
                    manoDerecha.localPosition = mandoDerecho.localPos;
                    manoDerecha.localRotation = mandoDerecho.rot;
                }
                // Keeps a launch or fire already set this frame by Rewired, and otherwise takes
                // the right trigger's release or press edge.
                if (!AccionesJugador.instance.lanzarPowerup)
                {
                    AccionesJugador.instance.lanzarPowerup = mandoDerecho.triggerUp;
                }

                if (!AccionesJugador.instance.dispararPowerup)
                {
                    AccionesJugador.instance.dispararPowerup = mandoDerecho.triggerDown;
                }
                    

                AccionesJugador.instance.PressEnUIUp = mandoDerecho.triggerPress;
                AccionesJugador.instance.clickEnUIUp = mandoDerecho.triggerUp;

                if(Config.modoZurdo)
                {
                    AccionesJugador.instance.agarrarPwUpConManoIzda = mandoDerecho.triggerPress;
                }
                else
                {
                    AccionesJugador.instance.agarrarPwUpConManoDcha = mandoDerecho.triggerPress;
                }
                

                // The horn and respawn come from the A/X and B/Y buttons unless Rewired already
                // set them this frame.
                if (!AccionesJugador.instance.claxon)
                    AccionesJugador.instance.claxon = mandoDerecho.botonAXOculusPressDown;

                if (!AccionesJugador.instance.respawn)
                    AccionesJugador.instance.respawn = mandoDerecho.botonBYOculusPressDown;

                AccionesJugador.instance.aceptar = mandoDerecho.triggerUp;
                // Back mirrors respawn, so the B/Y button serves both.
                AccionesJugador.instance.atras = AccionesJugador.instance.respawn;

                // Also reads the launch stick through Rewired for directional throws.
                Lanzar();
            }
            

        }

        // The left controller drives gas, brake and view buttons, except with the sensor-keyboard
        // and sensor-wheel inputs, which use other gas and brake sources.
        if (mandoIzquierdoCargado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.SensorTeclado  && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.VolanteSensor)
        {
            mandoIzquierdo.LeerBotones();
            AccionesJugador.instance.triggerIzdo = mandoIzquierdo.trigger;

            //Posicion del Mando
            if(Config.giroDetectadoPorRotacionDelMando)
            {
                // When steering comes from controller rotation, the left controller's pose is
                // shown on the opposite hand model, which is manoDerecha in left-handed mode.
                if (Config.modoZurdo)
                {
                    AccionesJugador.instance.velocidadActualManoIzquierda = mandoDerecho.velocidadMando;

                    manoDerecha.localPosition = mandoIzquierdo.localPos;
                    manoDerecha.localRotation = mandoIzquierdo.rot;
                }
                else
                {
                    AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;

                    manoIzquierda.localPosition = mandoIzquierdo.localPos;
                    manoIzquierda.localRotation = mandoIzquierdo.rot;
                }
                
            }
            
            // Falls back to the thumbstick only when no other source produced steering above 0.05
            // this frame. The axis name comes from the device profile and follows the handedness
            // setting.
            if(InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder && Mathf.Abs(AccionesJugador.instance.inputHorizontal) < 0.05f)
            {
                if (Config.modoZurdo)
                {
                    AccionesJugador.instance.inputHorizontal = Input.GetAxis(InputManager.instance.dispositivo.inputHorDerStr);
                }
                else
                {
                    AccionesJugador.instance.inputHorizontal = Input.GetAxis(InputManager.instance.dispositivo.inputHorIzqStr);
                }
                // The target is twice the stick value. Example: stick 0.5 aims at 1.0, approached
                // at a rate of 5 per second from the previous giroDeseado.
                giroDeseado = Mathf.Lerp(giroDeseado, AccionesJugador.instance.inputHorizontal * 2, Time.deltaTime * 5);

                AccionesJugador.instance.inputHorizontal = giroDeseado;

                if (!Config.giroDetectadoPorRotacionDelMando)
                {
                    AccionesJugador.instance.giroHorizontal = AccionesJugador.instance.inputHorizontal;
                }
            }

            // Vertical input uses the same 0.05 dead-zone fallback to the thumbstick, without
            // smoothing.
            if (Mathf.Abs(AccionesJugador.instance.inputVertical) < 0.05f)
            {
                if (Config.modoZurdo)
                {
                    AccionesJugador.instance.inputVertical = Input.GetAxis(InputManager.instance.dispositivo.inputVerDerStr);
                }
                else
                {
                    AccionesJugador.instance.inputVertical = Input.GetAxis(InputManager.instance.dispositivo.inputVerIzqStr);
                }
            }


            if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder)
            {
                AccionesJugador.instance.gas = mandoIzquierdo.trigger;
                // The grip is all-or-nothing, and the lerp turns it into a gradual brake. With
                // rate 10 at 60 fps, holding the grip from rest gives about 0.17, then 0.31, on
                // successive frames.
                float frenoAux = mandoIzquierdo.gripPress ? 1 : 0;
                AccionesJugador.instance.freno = Mathf.Lerp(ultimoValorFreno, frenoAux, Time.deltaTime * velocidadRespuestaGasFrenoConFlechas);
                // The handbrake engages with gas above 0.5 and the grip held together, or with
                // either Ctrl key.
                AccionesJugador.instance.frenoDeMano = (AccionesJugador.instance.gas > 0.5f && frenoAux > 0.5f) || Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                ultimoValorFreno = AccionesJugador.instance.freno;
            }
            else
            {
                // With the rudder, the left trigger acts only as the handbrake, because
                // UpdateRudder already set gas and brake.
                AccionesJugador.instance.frenoDeMano = mandoIzquierdo.trigger > 0.5f;
            }
            

            // B/Y release recentres the camera, A/X release switches the view, and the menu button
            // comes from this controller.
            AccionesJugador.instance.recolocarCamaraUp = mandoIzquierdo.botonBYOculusPressUp;
            AccionesJugador.instance.cambiarVistaUp = mandoIzquierdo.botonAXOculusPressUp;
            AccionesJugador.instance.menu = mandoIzquierdo.botonMenu;

        }

        // A launch flag is dropped when no hand holds a power-up, so stick or trigger launches
        // need a held power-up.
        if(GameManager.instance && GameManager.instance.movimientoManos && GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
        {
            AccionesJugador.instance.lanzarPowerup = false;
        }

        // The legacy Unity "Respawn" button can force a respawn after all the controller reads.
        if (Input.GetButtonDown("Respawn"))
        {
            AccionesJugador.instance.respawn = true;
        }

        // Roll steering runs only while the configured hand is holding the wheel. It overrides
        // giroHorizontal gradually, at a rate of 10 per second.
        if(Config.giroDetectadoPorRotacionDelMando && manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR)
        {
            //Cálculo Angulo
            float rotacionEjeZ;
            if (Config.modoZurdo)
            {
                //Si está invertido a la derecha tiene que salir negativo a la izquierda positivo
                //Invertido inicial = 30 (la rotacion del eje z del tSensor del otro mando en reposo y con el gult) = 30
                
                rotacionEjeZ = (tSensorDerechoCorregido.parent.localEulerAngles.z - 30.0f);//Rotación inicial + el recto inicial que agarro el volante
                // Euler z is in 0..360, so values above 180 are wrapped to negative. Example in
                // left-handed mode: z = 350 gives 320, wrapped to -40.
                if (rotacionEjeZ > 180.0f)
                {
                    rotacionEjeZ -= 360.0f;
                }
                else if(rotacionEjeZ < -180.0f)
                {
                    rotacionEjeZ += 360.0f;
                }
            }
            else
            {
                //Si no está invertido a la derecha tiene que salir positivo a la izquierda negativo
                //No invertido inicial = -30 (la rotacion del eje z del tSensor del otro mando en reposo y con el gult) = 30 que es lo mismo al revés
                rotacionEjeZ = (tSensorIzquierdoCorregido.parent.localEulerAngles.z + 30.0f);//Rotación inicial - el recto inicial que agarro el volante
                // Example right-handed: z = 350 gives 380, wrapped to 20, then clamped and scaled
                // to -20/70, about -0.29. Roll beyond ±70 degrees saturates at ±1.
                if (rotacionEjeZ > 180.0f)
                {
                    rotacionEjeZ -= 360.0f;
                }
                else if (rotacionEjeZ < -180.0f)
                {
                    rotacionEjeZ += 360.0f;
                }
            }
            //Clamp Angulo
            giroMando = -Mathf.Clamp(rotacionEjeZ, -70.0f, 70.0f) / 70.0f;
            // Each frame moves giroHorizontal about 17% of the way to giroMando at 60 fps.
            AccionesJugador.instance.giroHorizontal = Mathf.Lerp(AccionesJugador.instance.giroHorizontal, giroMando, Time.deltaTime * 10.0f);
        }
    }
    private void Lanzar()
    {
        // Raw launch stick values. The dominant axis picks the direction, and ties pick none.
        var lanzarH = player.GetAxisRaw("DireccionLanzamiento_X");
        var lanzarV = player.GetAxisRaw("DireccionLanzamiento_Y");

        if(Mathf.Abs(lanzarH)>Mathf.Abs(lanzarV))
        {
            // Past 0.8 on the dominant axis, down, up and hold are all set true in the same frame.
            // These flags are only ever set here, never cleared. Example: H 0.9 and V 0.3 raise
            // lanzarDerecha.
            if(lanzarH>0.8f) //lanzarDerecha
            {
                AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonDown = AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonUp = AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonHold = true;
            }
            else if(lanzarH<-0.8f)//lanzarIzquierda
            {
                AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonDown = AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonUp = AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonHold = true;
            }
        }
        else if (Mathf.Abs(lanzarV) > Mathf.Abs(lanzarH))
        {
            if (lanzarV >0.8f) //lanzarDelante
            {
                AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonDown = AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonUp = AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonHold = true;
            }
            else if (lanzarV < -0.8f)//lanzarDetras
            {
                AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonDown = AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonUp = AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonHold = true;
            }
        }

        // Written unswapped here. UpdateBotonesLanzar later in the frame overwrites this value.
        AccionesJugador.instance.botonesLanzamiento.direccionStick.x = lanzarH;
        AccionesJugador.instance.botonesLanzamiento.direccionStick.y = lanzarV;


        // A lower 0.4 threshold on either axis requests a launch even when no direction passed
        // 0.8. Example: H 0.5 and V 0.1 set lanzarPowerup but no direction flags.
        if(Mathf.Abs(AccionesJugador.instance.botonesLanzamiento.direccionStick.x)>0.4f || Mathf.Abs(AccionesJugador.instance.botonesLanzamiento.direccionStick.y) > 0.4f)
        {
            AccionesJugador.instance.lanzarPowerup = true;
        }
    }
    private void UpdateRudder()
    {
        if(controladorRudder==null)
        {
            return;
        }
        //Mover K
        var giro = controladorRudder.movimientoRudder.z;
        var frenarAcelerar = controladorRudder.movimientoRudder;
        var gas = controladorRudder.movimientoRudder.y;
        // Rudder z steers, and y is split by sign into gas and brake.
        AccionesJugador.instance.giroHorizontal = giro;
        AccionesJugador.instance.gas = Mathf.Clamp01(gas);
        // Example: y = -0.4 gives gas 0 and brake 0.4, while y = 0.7 gives gas 0.7 and brake 0.
        AccionesJugador.instance.freno = Mathf.Abs(Mathf.Clamp(gas, -1.0f, 0.0f));
    }

    void EsperaParaRecolocar()
    {
        // Defers the recentre by one frame through a coroutine instead of running it inside the
        // OVRManager event.
        StartCoroutine(CorutineEsperaParaRecolocar());
    }
    IEnumerator CorutineEsperaParaRecolocar()
    {
        yield return null;
        RecolocarCabeza();
    }

    /// <summary>
    /// Also subscribed directly to HMDMounted, so putting the headset on recentres immediately,
    /// without the one-frame delay.
    /// </summary>
    void RecolocarCabeza()
    {
        // In a race the flag is raised for AccionesJugador to handle. Otherwise a "Sofa" object's
        // ControladorSofaPc is asked to recentre, if both exist.
        if (AccionesJugador.instance)
        {
            AccionesJugador.instance.recolocarCabezaAlPonerseLasGafas = true;
        }
        else
        {
            var sofa = GameObject.Find("Sofa");
            ControladorSofaPc cSofa = null;
            if (sofa)
            {
                cSofa = sofa.GetComponent<ControladorSofaPc>();
            }
            if (cSofa)
            {
                cSofa.RecolocarCamara(false);
            }
        }

    }


    void HandleHMDUnmounted()
    {
        // Losing VR focus requests a pause unless the game is already paused. In that case the
        // flag is cleared, so it only marks pauses caused by removing the headset.
        if (AccionesJugador.instance && GameManager.instance && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnPause)
        {
            AccionesJugador.instance.pausaPorQuitarseLasGafas = true;
        }
        else if (AccionesJugador.instance)
        {
            AccionesJugador.instance.pausaPorQuitarseLasGafas = false;
        }
    }
}

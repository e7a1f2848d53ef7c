/*
 * Drives the scene where the player picks an input setup before the game loads. Start resets
 * configuration, spawns a VR rig for the platform, recenters the camera and launches
 * LoopDeteccionDispositivos. That loop runs DetectarDispositivos once per second, which sorts
 * joystick names into the teclado/volante/senDer/senIzq/mando/rudder/tracker records, then
 * CambiarUISegunMandos refreshes the availability images. Update turns key presses, or the option
 * index pointed at through controlesJugadorSofa, into a single ConfigurarYCargar run. That
 * coroutine writes Config, builds the InputManager device through AplicarDispositivoSeleccionado,
 * and loads the next scene. The cargando handle ensures only one load starts, and cargaTerminada
 * keeps Update idle while loading.
 */
using System;
using System.Collections;
using Rewired;
using UnityEngine;
using VolumetricFogAndMist;
using Valve.VR;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using UnityEngine.Events;

public class ControladorSofaPc : MonoBehaviour
{
    /// <summary>
    /// False until Start has finished its fade-out, and set back to false as soon as
    /// ConfigurarYCargar begins. While false, Update only handles the arcade keys and the V toggle,
    /// so no second selection can be made during loading.
    /// </summary>
    private bool cargaTerminada;
    private bool headsetEncontrado;
    private bool algunMandoElegido;
    /// <summary>
    /// Each selectable option has a CON, SEL and DES image, all switched by CambiarUISegunMandos.
    /// CON means the devices are present and no hand points at the option, SEL means a hand points
    /// at it, and DES means a required device is missing.
    /// </summary>
    public GameObject imgTecladoCON;
    public GameObject imgTecladoSEL;
    public GameObject imgTecladoDes;
    public GameObject imgTecladoSensorCON;
    public GameObject imgTecladoSensorSEL;
    public GameObject imgTecladoSensorDes;
    public GameObject imgMandoCON;
    public GameObject imgMandoSEL;
    public GameObject imgMandoDES;
    public GameObject imgMoveVolanteCON;
    public GameObject imgMoveVolanteSEL;
    public GameObject imgMoveVolanteDES;
    public GameObject imgVolanteCON;
    public GameObject imgVolanteSEL;
    public GameObject imgVolanteDES;
    public GameObject imgSensoresCON;
    public GameObject imgSensoresSEL;
    public GameObject imgSensoresDes;
    public GameObject imgSensoresNotRecommended;
    public GameObject imgMoveRudderCON;
    public GameObject imgMoveRudderSEL;
    public GameObject imgMoveRudderDES;

    /// <summary>
    /// The pilot figure for each option, in the same order as the image groups. Each one is
    /// recoloured through CambiarMaterial whenever its option's DES image changes state.
    /// </summary>
    public ScriptSofa pilotoKeyboard;
    public ScriptSofa pilotoKeyboardSensor;
    public ScriptSofa pilotoController;
    public ScriptSofa pilotoWheel;
    public ScriptSofa pilotoWheelSensor;
    public ScriptSofa pilotoSensors;
    public ScriptSofa pilotoRudder;

    /// <summary>
    /// Caches the availability last passed to each pilot's CambiarMaterial, so the material is only
    /// changed when availability flips rather than every second. They start false, so the first
    /// pass calls CambiarMaterial for every option that is available.
    /// </summary>
    bool b_pilotoKeyboard;
    bool b_pilotoKeyboardSensor;
    bool b_pilotoController;
    bool b_pilotoWheel;
    bool b_pilotoWheelSensor;
    bool b_pilotoSensors;
    bool b_pilotoRudder;
    
    /// <summary>
    /// Rewired player index used by Start to fetch player. The "Recolocar Camara", "Cambiar Camara"
    /// and "Aceptar" actions are read from that player, and its map categories are switched in
    /// AplicarDispositivoSeleccionado.
    /// </summary>
    int playerId = 0;
    public Player player;

    int[] handles;
    int maxControllers = 4;
    int numHandles = 0;

    /// <summary>
    /// Rebuilt on every detection pass with the raw joystick names, each followed by ", ". It is
    /// then pasted into the problem report that EnviarMailProblemaControles sends.
    /// </summary>
    string mandosString;

    /// <summary>
    /// Set the first time H sends a report, so that holding or re-pressing H cannot send another
    /// one. ConfigurarYCargar also checks this flag.
    /// </summary>
    bool mensajeEnviado = false;

    /// <summary>
    /// When false, the keyboard, gamepad and wheel choices in Update are ignored. The sensor-based
    /// choices do not check it.
    /// </summary>
    public bool tecaldoFuncional = true;
    public Text textVersion;

    /// <summary>
    /// Handle to LoopDeteccionDispositivos. Start only launches the loop when this is null,
    /// ConfigurarYCargar stops it so the device records stay fixed during loading, and the loop
    /// clears it when the scene changes.
    /// </summary>
    Coroutine saberDispC = null;
    Coroutine corPN = null;

    [SerializeField]
    private DetectorRudder detectorRudder;

    /// <summary>
    /// Device records that DetectarDispositivos replaces whole on each pass; existe says whether
    /// the device is currently seen. Start marks teclado as always present with number 1000, and
    /// later detection passes never reassign it.
    /// </summary>
    public InputManager.JoyInput teclado;
    public InputManager.JoyInput volante;
    public InputManager.JoyInput senDer;
    public InputManager.JoyInput senIzq;
    public InputManager.JoyInput mando;
    public InputManager.JoyInput rudder;
    public InputManager.JoyInput tracker;

    /// <summary>
    /// Public status flags for the sensors and tracker; this class never writes them.
    /// </summary>
    public bool sensorDerechoDetectado;
    public bool sensorIzquierdoDetectado;
    public bool sensorTrackerDetectado;

    /// <summary>
    /// Copied from controlesJugadorSofa every frame. While false with two sensors and option 5
    /// chosen, the rotation-choice flow runs instead of loading straight away.
    /// </summary>
    public bool rotacionSensoresSeleccionado;

    /// <summary>
    /// Copied from controlesJugadorSofa. 0 means no rotation style chosen, 1 highlights the
    /// joystick button and clears giroDetectadoPorRotacionDelMando, and any other value highlights
    /// the hand button and sets it.
    /// </summary>
    public int tipoDeRotacion;

    /// <summary>
    /// Counts how many times an unrecognised joystick name filled the wheel or gamepad slot during
    /// the last detection pass. One unknown name with both slots empty fills both, giving 2. At 2,
    /// choosing wheel or gamepad opens canvasSeleccionJoystick so the player says which it is.
    /// </summary>
    public int cantControlesDesconocidos = 0;
    public Transform camera;

    /// <summary>
    /// Set by SaberSiEsVolanteLogi when it meets a Rewired joystick whose name starts with 'B'.
    /// nombreVolante then holds that joystick's name; the last one seen before a match wins.
    /// </summary>
    public bool volanteNoReconocido;
    public int vecesMostradoPanelesVolante;

    public string nombreVolante;

    /// <summary>
    /// True after the wheel-only or gamepad paths in Update, false after the wheel-plus-sensor
    /// path. IniciarJuego reads it to decide between option 3 and option 4.
    /// </summary>
    public bool volanteSolo;

    /// <summary>
    /// In VR, InstanciarJugador adds the Steam or Oculus implementation of this component to this
    /// object. It supplies the pointed option per hand (tipoDeControlDer/Izq), the trigger flags,
    /// the back-button focus and the laser pointers read by Update.
    /// </summary>
    public ControlesJugadorSofa controlesJugadorSofa;
    /// <summary>
    /// posPlayerVR is where the SteamVR rig is placed. posCabeza is the target pose that
    /// RecolocarCamara moves the head to; the tracker setup lowers it by half a unit.
    /// </summary>
    public Transform posPlayerVR;
    public Transform posCabeza;

    /// <summary>
    /// Handle to the running ConfigurarYCargar. Every start site checks it for null, so only one
    /// load ever runs; only OnDisable clears it.
    /// </summary>
    private Coroutine cargando;

    public GameObject escenaSofa;
    public GameObject escenaTracker;

    public GameObject mensajeAlertaMandos;

    /// <summary>
    /// Not read by any method in this class.
    /// </summary>
    public GameObject[] prefabsMandos;

    public AudioSource sonidoBoton;
    public GameObject canvasSeleccionJoystick;

    public GameObject canvasSeleccionRotacion;
    public GameObject panelesVolante;
    public GameObject botonSeleccionMano;
    public GameObject botonSeleccionJoystick;

    public GameObject mensajeMailNoVR;
    public GameObject mensajeMailVR;

    public MailReporter mailReporter;

    public GameObject tituloSeleccionControl;
    GameObject pilotos;

    public Text textoInfoZurdo;
    public GameObject botonVolverSinFocus;
    public GameObject botonVolverConFocus;

    public GameObject panelArcade;
    /// <summary>
    /// Start subscribes ActivarRecreativaMenuArcade to this event. Whatever invokes it then
    /// triggers the arcade sensor mode once the arcade panel is visible.
    /// </summary>
    public UnityEvent controlesDetectadosArcade;

    /// <summary>
    /// Set by DetectarDispositivos when a name matches one of the known wheel model patterns, and
    /// never cleared. Once true, unknown names are no longer taken as a wheel. The inline note says
    /// dual-stick pads otherwise confuse detection.
    /// </summary>
    bool sabemosSeguroQueEsVolante = false;

    /// <summary>
    /// Set to true the first time a right-hand controller name is detected, and never reset in this
    /// class.
    /// </summary>
    [HideInInspector]
    public bool heEmpezadoADetectarDispositivosD = false;

    /// <summary>
    /// Same as the right-hand flag, for the first left-hand controller name.
    /// </summary>
    [HideInInspector]
    public bool heEmpezadoADetectarDispositivosI = false;

    string controlesEncendidos;

    /// <summary>
    /// The skyboxes that ApagarEncenderSofa switches between: day when the sofa scenery is shown,
    /// night when it is hidden.
    /// </summary>
    public Material skyBox_dia;
    public Material skyBox_noche;

    /// <summary>
    /// Scenery objects that ApagarEncenderSofa shows or hides together; in arcade mode Start hides
    /// them.
    /// </summary>
    public GameObject pilotosObjeto;
    public GameObject sofa;
    public GameObject seleccionarControl;
    public GameObject suelo;

    /// <summary>
    /// Runs as a coroutine so it can wait for the black loading screen before recentering and
    /// starting detection. Update checks cargaTerminada, so it ignores selections until the final
    /// fade-out has finished.
    /// </summary>
    IEnumerator Start()
    {
        // Runs first, so a switch to Demo monetization is already in place when the arcade checks
        // below read Config.monetizacion.
        CerrarJuegoSiEsCODEX();

        controlesDetectadosArcade.AddListener(ActivarRecreativaMenuArcade);

        cargaTerminada = false;
        // PS4 and Ios platform settings are rewritten to SteamVR, so this scene always follows the
        // PC path used by InstanciarJugador and DetectarDispositivos.
        if (Config.plataforma == GameManager.PlataformaJuego.PS4 || Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            Config.plataforma = GameManager.PlataformaJuego.SteamVR;
        }

        Cursor.visible = false;
        // The no-VR flag starts out following XRSettings. The -NoVR argument below can force it
        // on, and both values are settled before InstanciarJugador decides whether to spawn a rig.
        if (XRSettings.enabled)
            Config.juegoSinVR = false;
        else
            Config.juegoSinVR = true;

        PersistentDataManager.LoadData();
        // Resets the global device to "ninguno" with placeholder axis names. It passes the current
        // mando field, which is only replaced by a fresh record a few lines further down.
        InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.ninguno, -1, -1, -1, -1, mando, mando, "", "", "", "", "", "", InputManager.TipoSensores.ninguno);

        // Cleared on every visit; only the sensor rotation choice in Update sets it again.
        Config.giroDetectadoPorRotacionDelMando = false;

        Config.hayTracker = false;

        textVersion.text = Config.versionString();

        player = ReInput.players.GetPlayer(playerId);

        string[] argv = System.Environment.GetCommandLineArgs();
        // An exact "-NoVR" argument switches to flat mode and turns XR off for the rest of the
        // session.
        foreach (string arg in argv)
        {
            if (arg == "-NoVR")
            {
                Config.juegoSinVR = true;

                XRSettings.enabled = false;
            }
        }

        // The keyboard is assumed present with joy number 1000, and every other device starts
        // absent with number -1 until the first detection pass. tracker is not reset here.
        teclado = new InputManager.JoyInput(true, "Teclado", 1000, InputManager.DispositivosPosibles.teclado, InputManager.TipoSensores.ninguno);
        volante = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.volante, InputManager.TipoSensores.ninguno);
        senDer = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.SensorDerecho, InputManager.TipoSensores.ninguno);
        senIzq = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.SensorIzquierdo, InputManager.TipoSensores.ninguno);
        mando = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.mando, InputManager.TipoSensores.ninguno);
        rudder = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.rudder, InputManager.TipoSensores.ninguno);

        // Defaults to the main camera; in VR, InstanciarJugador replaces it with the rig's head
        // transform.
        camera = Camera.main.transform;
        InstanciarJugador();

        // A lookup by absolute hierarchy path; Volver and the selection paths toggle this object.
        pilotos = transform.Find("/EscenaSofa/Pilotos").gameObject;

        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
            ApagarEncenderSofa(false);

        // Waits for the black screen to cover the view before the camera is moved, so the jump is
        // not seen.
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(989f);

        // A call without the manual flag restores the yaw saved by an earlier manual recenter, if
        // one exists.
        RecolocarCamara();

        if (saberDispC == null)
        {
            saberDispC = StartCoroutine(LoopDeteccionDispositivos());
        }

        // If the wheel messages were already shown but the panel counter is still 0, the counter
        // is raised to 1. The wheel paths in Update keep resetting mensajesVolanteMostrados while
        // that counter is below 2.
        if (PersistentDataManager.GetInt("mensajesVolanteMostrados", 0) > 0 && PersistentDataManager.GetInt("VecesMostradosPanelesVolante", 0) == 0)
        {
            PersistentDataManager.SetInt("VecesMostradosPanelesVolante", 1);
        }

        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            panelArcade.SetActive(true);
        }

        // Shows the "press H to report" message two seconds from now, in parallel with the rest of
        // Start.
        StartCoroutine(MostrarMensajeMailProblemas());

        // The scene stays black for two seconds so the first detection passes can populate the UI.
        // After the fade-out, selections are accepted.
        yield return new WaitForSeconds(2f);
        yield return LoadingCamera.instance.DesactivarPantallaNegraSync();
        cargaTerminada = true;
    }

    /// <summary>
    /// Processed every frame, in this order: arcade keys, the V toggle on Oculus, then everything
    /// else, but only after loading has finished and while no load is running. A selection is
    /// turned into an option index (0 keyboard, 1 keyboard and sensor, 2 gamepad, 3 wheel, 4 wheel
    /// and sensor, 5 both sensors, 6 sensors and rudder, 7 wheel and tracker), which is checked
    /// against the detected devices before ConfigurarYCargar starts.
    /// </summary>
    private void Update()
    {

        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            // In arcade mode, Escape reopens the arcade panel. It closes the IP info sub-panel if
            // that is showing, otherwise it calls MovimientoPaneles(false).
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                panelArcade.SetActive(true);
                SeleccionArcade corArcade = panelArcade.transform.GetChild(0).GetComponent<SeleccionArcade>();
                if (corArcade.panelInfoIP.activeInHierarchy)
                {
                    corArcade.CerrarPanelInfoIp();
                }
                else
                {
                    corArcade.MovimientoPaneles(false);
                }
            }

            // Tab recenters without the manual flag, so the saved rotation is restored but not
            // overwritten.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                RecolocarCamara(false);
            }
        }

        // On Oculus, V toggles VR and the no-VR flag together. The selection block below is
        // skipped while V is held, so the same key press cannot also choose an option.
        if (Config.plataforma == GameManager.PlataformaJuego.Oculus && Input.GetKeyDown(KeyCode.V))
        {
            Config.juegoSinVR = !Config.juegoSinVR;
            XRSettings.enabled = !XRSettings.enabled;
        }

        if (cargaTerminada)
        {
            if (cargando == null)
            {
                // Any of these inputs recenters and saves the new rotation. Escape is left out in
                // arcade mode because there it reopens the arcade panel.
                if (player.GetButton("Recolocar Camara") || Input.GetKeyDown(KeyCode.Space) || (Input.GetKeyDown(KeyCode.Escape) && Config.monetizacion != Config.Monetizacion.ArcadeVR) || Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.C))
                {
                    RecolocarCamara(true);
                }

                // Holding Q, Z and P while pressing M stores haHechoTutorial = 2. Any non-zero
                // value makes ConfigurarYCargar load the menu scene instead of the tutorial.
                if (Input.GetKey(KeyCode.Q) && Input.GetKey(KeyCode.Z) && Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.M))
                {
                    PersistentDataManager.SetInt("haHechoTutorial", 2);
                    sonidoBoton.Play();
                }

                if (!Input.GetKey(KeyCode.V))
                {
                    // H sends one problem report. The message's first child is then hidden and its
                    // second shown, on whichever of the VR or non-VR messages is in use.
                    if (Input.GetKeyDown(KeyCode.H) && !mensajeEnviado)
                    {
                        mensajeEnviado = true;
                        EnviarMailProblemaControles(true);
                        if (Config.juegoSinVR)
                        {
                            mensajeMailNoVR.transform.GetChild(0).gameObject.SetActive(false);
                            mensajeMailNoVR.transform.GetChild(1).gameObject.SetActive(true);
                        }
                        else
                        {
                            mensajeMailVR.transform.GetChild(0).gameObject.SetActive(false);
                            mensajeMailVR.transform.GetChild(1).gameObject.SetActive(true);
                        }
                    }

                    // Selections are only read while neither the gamepad-or-wheel question nor the
                    // wheel panels are open. Those screens finish through
                    // SeleccionarConMenuJoystick and IniciarJuego.
                    if (!canvasSeleccionJoystick.activeSelf)
                    {
                        if (!panelesVolante.activeSelf)
                        {
                            // -1 means no option was triggered this frame. A trigger on a hand
                            // replaces it with the option that hand points at.
                            int input = -1;

                            if (controlesJugadorSofa)
                            {
                                // The camera-change request is consumed here, so each request
                                // recenters once.
                                if (controlesJugadorSofa.cambioCamara)
                                {
                                    controlesJugadorSofa.cambioCamara = false;
                                    RecolocarCamara(true);
                                }

                                // The back button's focused and unfocused versions are swapped
                                // only when the volver state differs from what is shown, which
                                // avoids calling SetActive every frame.
                                if (controlesJugadorSofa.volver && !botonVolverConFocus.activeSelf)
                                {
                                    botonVolverConFocus.SetActive(true);
                                    botonVolverSinFocus.SetActive(false);
                                }
                                else if (!controlesJugadorSofa.volver && !botonVolverSinFocus.activeSelf)
                                {
                                    botonVolverSinFocus.SetActive(true);
                                    botonVolverConFocus.SetActive(false);
                                }

                                // The right trigger is checked before the left. If the hand points
                                // at the back button, Volver runs and the frame ends before any
                                // option is read.
                                if (controlesJugadorSofa.triggerSensorDer)
                                {
                                    if (controlesJugadorSofa.volver)
                                    {
                                        Volver();
                                        return;
                                    }
                                    input = controlesJugadorSofa.tipoDeControlDer;
                                }
                                else if (controlesJugadorSofa.triggerSensorIzq)
                                {
                                    if (controlesJugadorSofa.volver)
                                    {
                                        Volver();
                                        return;
                                    }
                                    input = controlesJugadorSofa.tipoDeControlIzq;
                                }

                                rotacionSensoresSeleccionado = controlesJugadorSofa.rotacionSeleccionada;
                                tipoDeRotacion = controlesJugadorSofa.tipoDeRotacion;

                                // Marks the chosen rotation style on its button's indicator child.
                                // For option 5 it also stores whether steering comes from rotating
                                // the controller (anything other than 1) or from the joystick (1).
                                if (tipoDeRotacion != 0)
                                {
                                    if (tipoDeRotacion == 1)
                                    {
                                        botonSeleccionMano.transform.GetChild(1).GetChild(0).GetChild(1).gameObject.SetActive(false);
                                        botonSeleccionJoystick.transform.GetChild(1).GetChild(0).GetChild(1).gameObject.SetActive(true);
                                        if (input == 5)
                                        {
                                            Config.giroDetectadoPorRotacionDelMando = false;
                                        }
                                    }
                                    else
                                    {
                                        botonSeleccionMano.transform.GetChild(1).GetChild(0).GetChild(1).gameObject.SetActive(true);
                                        botonSeleccionJoystick.transform.GetChild(1).GetChild(0).GetChild(1).gameObject.SetActive(false);
                                        if (input == 5)
                                        {
                                            Config.giroDetectadoPorRotacionDelMando = true;
                                        }
                                    }
                                }
                                else
                                {
                                    botonSeleccionMano.transform.GetChild(1).GetChild(0).GetChild(1).gameObject.SetActive(false);
                                    botonSeleccionJoystick.transform.GetChild(1).GetChild(0).GetChild(1).gameObject.SetActive(false);
                                }
                            }

                            // Both sensors present and option 5 chosen. Until a rotation style is
                            // chosen, both laser pointers must exist. The laser of the hand that
                            // did not press is hidden, and if that leaves none visible, one is
                            // turned back on from the handedness value the previous selection left
                            // in Config.modoZurdo.
                            if (senDer.existe && senIzq.existe && input == 5)
                            {
                                if (!rotacionSensoresSeleccionado)
                                {
                                    if (!controlesJugadorSofa.puntoLaserIzquierdo || !controlesJugadorSofa.puntoLaserDerecho)
                                    {
                                        return;
                                    }

                                    if (controlesJugadorSofa.puntoLaserIzquierdo && controlesJugadorSofa.triggerSensorDer)
                                    {
                                        controlesJugadorSofa.puntoLaserIzquierdo.gameObject.SetActive(false);
                                    }
                                    else if (controlesJugadorSofa.puntoLaserDerecho)
                                    {
                                        controlesJugadorSofa.puntoLaserDerecho.gameObject.SetActive(false);
                                    }

                                    if (!controlesJugadorSofa.puntoLaserIzquierdo.gameObject.activeInHierarchy && !controlesJugadorSofa.puntoLaserDerecho.gameObject.activeInHierarchy)
                                    {
                                        if (Config.modoZurdo)
                                        {
                                            controlesJugadorSofa.puntoLaserIzquierdo.gameObject.SetActive(true);
                                        }
                                        else
                                        {
                                            controlesJugadorSofa.puntoLaserDerecho.gameObject.SetActive(true);
                                        }
                                    }
                                    // When the provisional sensor type has enum value 0, no
                                    // rotation menu is shown: controller rotation is assumed and
                                    // loading starts at once. For any other sensor type, the
                                    // rotation canvas opens and the title and pilots are hidden.
                                    if ((int)InputManager.instance.tipoDeSensoresProvisionales == 0)
                                    {
                                        canvasSeleccionRotacion.SetActive(false);
                                        rotacionSensoresSeleccionado = true;
                                        Config.giroDetectadoPorRotacionDelMando = true;


                                        if (controlesJugadorSofa.triggerSensorDer)
                                        {
                                            Config.modoZurdo = false;
                                        }
                                        else
                                        {
                                            Config.modoZurdo = true;
                                        }

                                        if (cargando == null)
                                        {
                                            cargando = StartCoroutine(ConfigurarYCargar(input));
                                        }
                                    }
                                    else
                                    {
                                        canvasSeleccionRotacion.SetActive(true);

                                        tituloSeleccionControl.SetActive(false);
                                        pilotos.SetActive(false);
                                    }

                                    // The hand that pressed sets handedness: right trigger gives
                                    // right-handed, left gives left-handed. The label below shows
                                    // the localized text for the result.
                                    if (controlesJugadorSofa.triggerSensorDer)
                                    {
                                        Config.modoZurdo = false;
                                    }
                                    else
                                    {
                                        Config.modoZurdo = true;
                                    }


                                    string textoInfo = Config.modoZurdo ? LanguageManager.instance.DameTexto("#ModoZurdoActivado") : LanguageManager.instance.DameTexto("#ModoDiestroActivado");

                                    textoInfoZurdo.text = textoInfo;
                                }
                                else
                                {
                                    if (controlesJugadorSofa.triggerSensorDer)
                                    {
                                        Config.modoZurdo = false;
                                    }
                                    else
                                    {
                                        Config.modoZurdo = true;
                                    }

                                    if (cargando == null)
                                    {
                                        cargando = StartCoroutine(ConfigurarYCargar(input));
                                    }
                                }
                            }

                            // The remaining options are only considered while the rotation menu is
                            // closed.
                            if (!canvasSeleccionRotacion.activeSelf)
                            {
                                // With both a wheel and a tracker present, only option 7 pointed
                                // at by the right hand is accepted. The return stops every other
                                // option from being considered in this layout.
                                if (volante.existe && tracker.existe)
                                {
                                    input = controlesJugadorSofa.tipoDeControlDer;
                                    if (input == 7)
                                    {
                                        if (cargando == null)
                                        {
                                            cargando = StartCoroutine(ConfigurarYCargar(input));
                                        }
                                    }
                                    return;
                                }
                                else
                                {
                                    if (teclado.existe)
                                    {
                                        // Return or pointing at option 0 picks the keyboard,
                                        // always right-handed.
                                        if (Input.GetKeyDown(KeyCode.Return) || input == 0)
                                        {
                                            if (tecaldoFuncional)
                                            {
                                                Config.modoZurdo = false;
                                                //Teclado
                                                if (cargando == null)
                                                {
                                                    cargando = StartCoroutine(ConfigurarYCargar(0));
                                                }
                                            }
                                        }
                                    }
                                }


                                if (teclado.existe)
                                {
                                    // Option 1 needs the keyboard plus at least one sensor;
                                    // handedness follows the pressing trigger.
                                    if (senDer.existe || senIzq.existe)
                                    {
                                        if (input == 1)
                                        {
                                            if (controlesJugadorSofa.triggerSensorDer)
                                            {
                                                Config.modoZurdo = false;
                                            }
                                            else
                                            {
                                                Config.modoZurdo = true;
                                            }
                                            //KeyboardSensor
                                            if (cargando == null)
                                            {
                                                cargando = StartCoroutine(ConfigurarYCargar(input));
                                            }
                                        }
                                    }
                                }

                                if (mando.existe)
                                {
                                    // Precedence makes this (Cambiar Camara held and Return not
                                    // held) or option 2. When two unknown-name slots were filled,
                                    // the same device might be a wheel or a gamepad, so the player
                                    // is asked through canvasSeleccionJoystick instead of loading.
                                    if (player.GetButton("Cambiar Camara") && !Input.GetKey(KeyCode.Return) || input == 2)
                                    {
                                        if (tecaldoFuncional)
                                        {
                                            Debug.Log("Volante solo");
                                            volanteSolo = true;
                                            if (cantControlesDesconocidos == 2)
                                            {
                                                pilotos.SetActive(false);
                                                tituloSeleccionControl.SetActive(false);
                                                canvasSeleccionJoystick.SetActive(true);
                                            }
                                            else
                                            {
                                                Config.modoZurdo = false;
                                                //Mando 
                                                if (cargando == null)
                                                {
                                                    cargando = StartCoroutine(ConfigurarYCargar(2));
                                                }
                                            }
                                        }
                                    }
                                }

                                if (volante.existe)
                                {
                                    // Releasing Aceptar without Return, or option 3, picks the
                                    // wheel. The same two-unknowns question applies. Otherwise the
                                    // panel counters decide: below 2 showings,
                                    // mensajesVolanteMostrados is reset to 0. At 0, a wheel whose
                                    // Rewired name matches SaberSiEsVolanteLogi loads directly;
                                    // any other wheel opens panelesVolante first.
                                    if ((player.GetButtonUp("Aceptar") && !Input.GetKey(KeyCode.Return) || input == 3))
                                    {
                                        if (tecaldoFuncional)
                                        {
                                            Debug.Log("Volante solo");
                                            volanteSolo = true;
                                            if (cantControlesDesconocidos == 2)
                                            {
                                                tituloSeleccionControl.SetActive(false);
                                                pilotos.SetActive(false);
                                                canvasSeleccionJoystick.SetActive(true);
                                            }
                                            else
                                            {
                                                if (PersistentDataManager.GetInt("VecesMostradosPanelesVolante", 0) < 2)
                                                {
                                                    PersistentDataManager.SetInt("mensajesVolanteMostrados", 0);
                                                }

                                                if (PersistentDataManager.GetInt("mensajesVolanteMostrados", 0) == 0)
                                                {
                                                    tituloSeleccionControl.SetActive(false);
                                                    pilotos.SetActive(false);

                                                    if (SaberSiEsVolanteLogi())
                                                    {
                                                        if (!Config.juegoSinVR)
                                                        {
                                                            // In VR the pressing trigger sets handedness. If
                                                            // reading controlesJugadorSofa throws, the catch
                                                            // falls back to right-handed, which is also the rule
                                                            // without VR.
                                                            try
                                                            {
                                                                if (controlesJugadorSofa.triggerSensorDer)
                                                                {
                                                                    Config.modoZurdo = false;
                                                                }
                                                                else
                                                                {
                                                                    Config.modoZurdo = true;
                                                                }
                                                            }
                                                            catch (Exception e)
                                                            {
                                                                Config.modoZurdo = false;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Config.modoZurdo = false;
                                                        }

                                                        if (cargando == null)
                                                        {
                                                            cargando = StartCoroutine(ConfigurarYCargar(3));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        canvasSeleccionJoystick.SetActive(false);
                                                        panelesVolante.SetActive(true);
                                                    }
                                                }
                                                else
                                                {
                                                    Config.modoZurdo = false;
                                                    //Volante
                                                    if (cargando == null)
                                                    {
                                                        cargando = StartCoroutine(ConfigurarYCargar(3));
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (volante.existe)
                                {
                                    if (senDer.existe || senIzq.existe)
                                    {
                                        // Option 4 needs a wheel and at least one sensor, and goes
                                        // through the same panel counters as the wheel path. Here
                                        // the lasers are null-checked: the non-pressing hand's
                                        // laser is hidden, and one is re-shown if both end up
                                        // hidden.
                                        if (input == 4)
                                        {
                                            Debug.Log("Volante y sensor");
                                            volanteSolo = false;

                                            if (PersistentDataManager.GetInt("VecesMostradosPanelesVolante", 0) < 2)
                                            {
                                                PersistentDataManager.SetInt("mensajesVolanteMostrados", 0);
                                            }

                                            if (PersistentDataManager.GetInt("mensajesVolanteMostrados", 0) == 0)
                                            {

                                                if ((senDer.existe || senIzq.existe))
                                                {
                                                    if (controlesJugadorSofa.triggerSensorDer)
                                                    {
                                                        if (controlesJugadorSofa.puntoLaserIzquierdo != null)
                                                            controlesJugadorSofa.puntoLaserIzquierdo.gameObject.SetActive(false);
                                                    }
                                                    else
                                                    {
                                                        if (controlesJugadorSofa.puntoLaserDerecho != null)
                                                            controlesJugadorSofa.puntoLaserDerecho.gameObject.SetActive(false);
                                                    }

                                                    if (controlesJugadorSofa.puntoLaserIzquierdo != null && controlesJugadorSofa.puntoLaserDerecho != null &&
                                                        !controlesJugadorSofa.puntoLaserIzquierdo.gameObject.activeInHierarchy && !controlesJugadorSofa.puntoLaserDerecho.gameObject.activeInHierarchy)
                                                    {
                                                        if (Config.modoZurdo)
                                                        {
                                                            controlesJugadorSofa.puntoLaserIzquierdo.gameObject.SetActive(true);
                                                        }
                                                        else
                                                        {
                                                            controlesJugadorSofa.puntoLaserDerecho.gameObject.SetActive(true);
                                                        }
                                                    }


                                                }

                                                tituloSeleccionControl.SetActive(false);
                                                pilotos.SetActive(false);

                                                if (SaberSiEsVolanteLogi())
                                                {
                                                    if (controlesJugadorSofa.triggerSensorDer)
                                                    {
                                                        Config.modoZurdo = false;
                                                    }
                                                    else
                                                    {
                                                        Config.modoZurdo = true;
                                                    }
                                                    //Volante y Sensor
                                                    if (cargando == null)
                                                    {
                                                        cargando = StartCoroutine(ConfigurarYCargar(input));
                                                    }
                                                }
                                                else
                                                {
                                                    canvasSeleccionJoystick.SetActive(false);
                                                    panelesVolante.SetActive(true);
                                                }
                                            }
                                            else
                                            {
                                                if (controlesJugadorSofa.triggerSensorDer)
                                                {
                                                    Config.modoZurdo = false;
                                                }
                                                else
                                                {
                                                    Config.modoZurdo = true;
                                                }
                                                if (cargando == null)
                                                {
                                                    cargando = StartCoroutine(ConfigurarYCargar(input));
                                                }
                                            }
                                        }
                                    }
                                }

                                // Option 6 needs both sensors and a rudder; handedness follows the
                                // pressing trigger.
                                if (senDer.existe && senIzq.existe && rudder.existe)
                                {
                                    if (input == 6)
                                    {
                                        if (controlesJugadorSofa.triggerSensorDer)
                                        {
                                            Config.modoZurdo = false;
                                        }
                                        else
                                        {
                                            Config.modoZurdo = true;
                                        }
                                        if (cargando == null)
                                        {
                                            cargando = StartCoroutine(ConfigurarYCargar(input));
                                        }
                                    }
                                }

                                // Trigger flags are cleared at the end of the frame, so one
                                // trigger press is acted on only once.
                                if (controlesJugadorSofa)
                                {
                                    controlesJugadorSofa.triggerSensorDer = false;
                                    controlesJugadorSofa.triggerSensorIzq = false;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops the detection loop and any load in progress, then nulls both handles so later null
    /// checks see nothing running.
    /// </summary>
    private void OnDisable()
    {
        if (saberDispC != null)
            StopCoroutine(saberDispC);
        if (cargando != null)
            StopCoroutine(cargando);
        StopAllCoroutines();
        saberDispC = null;
        cargando = null;
    }

    /// <summary>
    /// In flat mode the scene's main camera is kept and no rig or controlesJugadorSofa is created.
    /// In VR, a player prefab is taken from the "dinamicas" bundle, the main camera is disabled,
    /// camera is pointed at the rig's head and its volumetric fog components are switched off. A
    /// platform-specific ControlJugadorSofa component is added to this object. Platforms other than
    /// SteamVR and Oculus leave everything unchanged.
    /// </summary>
    private void InstanciarJugador()
    {

        if (Config.juegoSinVR)
            return;
        switch (Config.plataforma)
        {
            case GameManager.PlataformaJuego.SteamVR:
                string pj = "PlayerSteam";
                
                GameObject jugador = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", pj);

                // The SteamVR rig copies the position, rotation and scale of posPlayerVR.
                jugador.transform.position = posPlayerVR.position;
                jugador.transform.eulerAngles = posPlayerVR.eulerAngles;
                jugador.transform.localScale = posPlayerVR.localScale;
                Camera.main.gameObject.SetActive(false);

                PlayerSteamVR script = jugador.GetComponent<PlayerSteamVR>();
                camera = script.tCabeza;

                VolumetricFog fog = script.tCabeza.GetComponent<VolumetricFog>();
                if (fog)
                    fog.enabled = false;

                VolumetricFogPosT fogT = script.tCabeza.GetComponent<VolumetricFogPosT>();
                if (fogT)
                    fogT.enabled = false;

                controlesJugadorSofa = gameObject.AddComponent<ControlJugadorSofaSteam>();
                controlesJugadorSofa.goPlayer = jugador;
            break;
            case GameManager.PlataformaJuego.Oculus:

                jugador = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerOpenVR");

                // The Oculus rig is placed where the main camera is, turned 180 degrees in yaw,
                // and given the camera's scale. The camera values are read before the camera is
                // disabled.
                jugador.transform.position = Camera.main.transform.position;
                jugador.transform.eulerAngles = new Vector3(0, 180, 0);
                jugador.transform.localScale = Camera.main.transform.localScale;
                Camera.main.gameObject.SetActive(false);

                PlayerOpenVR scriptOculus = jugador.GetComponent<PlayerOpenVR>();
                camera = scriptOculus.tCabeza;

                fog = scriptOculus.tCabeza.GetComponent<VolumetricFog>();
                if (fog)
                    fog.enabled = false;

                fogT = scriptOculus.tCabeza.GetComponent<VolumetricFogPosT>();
                if (fogT)
                    fogT.enabled = false;

                controlesJugadorSofa = gameObject.AddComponent<ControlJugadorSofaOculus>();
                controlesJugadorSofa.goPlayer = jugador;
                break;
        }
    }

    /// <summary>
    /// Moves the head's parent so that the head lands exactly on posCabeza. Example: head at (1,
    /// 1.6, 2) and posCabeza at (0, 1.2, 0) give diff (1, 0.4, 2), and the parent is shifted by
    /// (-1, -0.4, -2). The position shift also happens in flat mode; rotation only in VR.
    /// </summary>
    public void RecolocarCamara(bool recolocarManualmente = false)
    {


        Vector3 posIni = posCabeza.position;

        Vector3 diff = camera.position - posIni;

        camera.parent.position -= diff;

        if (!Config.juegoSinVR)
        {
            float angulo;
            Quaternion deltaRotation = camera.transform.localRotation;
            angulo = -deltaRotation.eulerAngles.y;
            // A manual recenter gives the parent posCabeza's rotation, turns it by minus the
            // head's local yaw, then drops pitch and roll. Example: posCabeza yaw 180 and head
            // local yaw 30 give parent yaw 150, so the head faces 180. The result is saved as
            // "x/y/z/w".
            if (recolocarManualmente)
            {
                camera.parent.rotation = posCabeza.rotation;
                camera.parent.Rotate(Vector3.up, angulo);
                camera.parent.transform.eulerAngles = new Vector3(0, camera.parent.transform.eulerAngles.y, 0);

                string rot = camera.parent.rotation.x + "/" + camera.parent.rotation.y + "/" + camera.parent.rotation.z + "/" + camera.parent.rotation.w;
                PersistentDataManager.SetString("RotacionInicialSofa", rot);
            }
            else
            {
                // Otherwise the saved "x/y/z/w" quaternion is parsed back into the parent's
                // rotation. With nothing saved, the rotation is left as it is.
                string controlRotacion = PersistentDataManager.GetString("RotacionInicialSofa", "");
                if (controlRotacion != "")
                {
                    camera.parent.rotation = new Quaternion(float.Parse(controlRotacion.Split('/')[0]), float.Parse(controlRotacion.Split('/')[1]), float.Parse(controlRotacion.Split('/')[2]), float.Parse(controlRotacion.Split('/')[3]));
                }
            }
        }
    }

    /// <summary>
    /// Undoes a sensor selection. The pointed option and rotation choice on controlesJugadorSofa
    /// are cleared. The laser of the opposite hand from the last trigger is shown again, the
    /// rotation canvas is closed, and the title and pilots return. Which rotation canvas child gets
    /// hidden depends on whether the provisional sensor type has enum value 0.
    /// </summary>
    public void Volver()
    {
        controlesJugadorSofa.tipoDeControlDer = -1;
        controlesJugadorSofa.tipoDeRotacion = 0;
        controlesJugadorSofa.rotacionSeleccionada = false;

        if (controlesJugadorSofa.triggerSensorDer)
        {
            controlesJugadorSofa.puntoLaserIzquierdo.gameObject.SetActive(true);
        }
        else
        {
            controlesJugadorSofa.puntoLaserDerecho.gameObject.SetActive(true);
        }

        canvasSeleccionRotacion.SetActive(false);

        tituloSeleccionControl.SetActive(true);
        pilotos.SetActive(true);

        if ((int)InputManager.instance.tipoDeSensoresProvisionales == 0)
        {
            canvasSeleccionRotacion.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            canvasSeleccionRotacion.transform.GetChild(2).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Applies option botonPulsado and leaves the scene. In order: hide the arcade panel, block
    /// Update, stop detection so the device records freeze, destroy the object named
    /// DestruirAlIrmeDeLaEscena, play the click, wait for black, write Config and the input device,
    /// then load. The first else-if whose devices and index match wins. If none match, the Config
    /// input fields keep their earlier values.
    /// </summary>
    IEnumerator ConfigurarYCargar(int botonPulsado)
    {

        if (panelArcade.activeInHierarchy && Config.monetizacion == Config.Monetizacion.ArcadeVR)
            panelArcade.SetActive(false);

        cargaTerminada = false;


        if (!mensajeEnviado)
        {
            EnviarMailProblemaControles(false);
        }

        if (saberDispC != null)
        {
            StopCoroutine(saberDispC);
        }

        Destroy(GameObject.Find("DestruirAlIrmeDeLaEscena"));

        sonidoBoton.Play();

        yield return LoadingCamera.instance.ActivarPantallaNegraSync();

        if (teclado.existe && botonPulsado == 0)
        {
            //Teclado
            Config.tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;
            Config.configInput = Config.ConfigsInput.teclado;
            Config.inputMenu = Config.InputEnMenu.Teclas;
        }
        else if (teclado.existe && (senDer.existe || senIzq.existe) && botonPulsado == 1)
        {
            //Teclado y sensor
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;
            Config.configInput = Config.ConfigsInput.SensorTeclado;
            Config.inputMenu = Config.InputEnMenu.Puntero;
        }
        else if (mando.existe && botonPulsado == 2)
        {
            //Mando
            Config.tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;
            Config.configInput = Config.ConfigsInput.Mando;
            Config.inputMenu = Config.InputEnMenu.Teclas;
        }
        else if (volante.existe && botonPulsado == 3)
        {
            //Volante
            Config.tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;
            Config.configInput = Config.ConfigsInput.Volante;
            Config.inputMenu = Config.InputEnMenu.Teclas;
        }
        else if ((senDer.existe || senIzq.existe) && volante.existe && botonPulsado == 4)
        {
            //Volante y sensor
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;
            Config.configInput = Config.ConfigsInput.VolanteSensor;
            Config.inputMenu = Config.InputEnMenu.Puntero;
        }
        else if (senDer.existe && senIzq.existe && botonPulsado == 5)
        {
            //Sensores
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;
            Config.inputMenu = Config.InputEnMenu.Puntero;
            Config.configInput = Config.ConfigsInput.Sensores;
        }
        else if (senDer.existe && rudder.existe && botonPulsado == 6)
        {
            //Sensores y rudder
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;
            Config.inputMenu = Config.InputEnMenu.Puntero;
            Config.configInput = Config.ConfigsInput.Rudder;
        }
        else if (volante.existe && tracker.existe && botonPulsado == 7)
        {
            //Volante y tracker
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;
            Config.configInput = Config.ConfigsInput.VolanteSensor;
            Config.inputMenu = Config.InputEnMenu.Teclas;
        }

        // Must run after Config.configInput is set, because it switches on that value to build the
        // device and enable Rewired maps.
        AplicarDispositivoSeleccionado();

        Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;

        InputManager.instance.forceController.estoyEnSofa = false;

        // Waits half a second. Any haHechoTutorial value other than 0, including the 2 from the
        // Q+Z+P+M shortcut, skips the tutorial.
        yield return WaitsForCorutines.dameEspera(0.5f);

        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            LoadingCamera.instance.CargarEscena("EscenaTutorial");
        }
        else
        {
            LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1");
        }
    }

    /// <summary>
    /// Polls devices once per second, but only while the active scene is "Escenasofa_Pc". When the
    /// scene changes, the loop ends and clears its handle.
    /// </summary>
    IEnumerator LoopDeteccionDispositivos()
    {
        WaitForSeconds espera = WaitsForCorutines.dameEspera(1f);
        while(SceneManager.GetActiveScene() == SceneManager.GetSceneByName("Escenasofa_Pc"))
        {
            DetectarDispositivos();
            // A wheel and a tracker together switch to the tracker scenery. The Steam control
            // component on this object gets the two pedestals. After 1.5 seconds the head target
            // is lowered by 0.5 and the camera recentered, and polling stops for good.
            if (tracker.existe && volante.existe)
            {

                escenaSofa.SetActive(false);
                escenaTracker.SetActive(true);
                tituloSeleccionControl.SetActive(false);

                // GetComponent on controlesJugadorSofa's object, which is this object. This path
                // therefore expects the SteamVR control component added by InstanciarJugador.
                ControlJugadorSofaSteam script = controlesJugadorSofa.GetComponent<ControlJugadorSofaSteam>();

                script.pedestalDerecho = escenaTracker.transform.Find("PedestalDerecho");
                script.pedestalIzquierdo = escenaTracker.transform.Find("PedestalIzquierdo");

                Config.hayTracker = true;

                yield return new WaitForSeconds(1.5f);

                posCabeza.localPosition -= Vector3.up * 0.5f;
                RecolocarCamara();
                yield break;

            }
            // Only reached when no wheel-and-tracker pair exists; refreshes the option images and
            // pilots from this pass's results.
            CambiarUISegunMandos(teclado.existe, mando.existe, senDer.existe, senIzq.existe, volante.existe, rudder.existe);
            yield return espera;
        }
        saberDispC = null;
    }
    /// <summary>
    /// Sorts the current joystick names into device records, starting every record as absent. It
    /// then publishes them to the fields in one step at the end, so a device that disappears is
    /// marked absent on the next pass. The keyboard record is never touched. Each found device's
    /// joy number is its array index plus one, so the first name gets 1. That number becomes the _J
    /// suffix in AplicarDispositivoSeleccionado.
    /// </summary>
    private void DetectarDispositivos()
    {


        InputManager.JoyInput volanteEncontrado = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.volante, InputManager.TipoSensores.ninguno);

        InputManager.JoyInput sensorDerechoEncontrado = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.SensorDerecho, InputManager.TipoSensores.ninguno);
        InputManager.JoyInput sensorIzquierdoEncontrado = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.SensorIzquierdo, InputManager.TipoSensores.ninguno);

        InputManager.JoyInput mandoEncontrado = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.mando, InputManager.TipoSensores.ninguno);

        InputManager.JoyInput rudderEncontrado = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.rudder, InputManager.TipoSensores.ninguno);

        InputManager.JoyInput trackerEncontrado = new InputManager.JoyInput(false, "NONE", -1, InputManager.DispositivosPosibles.tracker, InputManager.TipoSensores.ninguno);

        string[] joystick = Input.GetJoystickNames();

        cantControlesDesconocidos = 0;

        mandosString = "Mandos conectados: \n";

        int cantControlesReales = 0;
        // Only names longer than one character count as real devices for the limit check. All
        // names, empty ones included, are added to the report string.
        for (int i = 0; i < joystick.Length; i++)
        {
            if (joystick[i].Length > 1)
            {
                cantControlesReales++;
            }
            mandosString += joystick[i];
            mandosString += ", ";
        }

        Debug.LogWarning("joystick amount " + cantControlesReales);

        // More than nine entries: if more than nine are real, the alert is shown and detection
        // stops, leaving the fields from the previous pass. Otherwise, for example 12 entries with
        // 3 real, the application quits.
        if (joystick.Length > 9)
        {
            if (cantControlesReales > 9)
            {
                mensajeAlertaMandos.SetActive(true);
                return;
            }
            else
            {
                Debug.LogError("Max joystick amount reached, Restarting the game");
                Application.Quit();
            }
        }

        Debug.LogWarning(mandosString);


        // In SteamVR, if any of the first three objects of the rig's controller manager is a
        // tracker, a synthetic "tracker" name is appended to a copy of the joystick list. The loop
        // below then sees it like any other device.
        if (Config.plataforma == GameManager.PlataformaJuego.SteamVR && !Config.juegoSinVR)
        {
            SteamVR_ControllerManager controllerManager = controlesJugadorSofa.goPlayer.GetComponent<SteamVR_ControllerManager>();
            if (controllerManager.objects[0].GetComponent<SteamVR_TrackedObject>().isTracker || controllerManager.objects[1].GetComponent<SteamVR_TrackedObject>().isTracker || controllerManager.objects[2].GetComponent<SteamVR_TrackedObject>().isTracker)
            {
                string[] nuevoJoy = new string[Input.GetJoystickNames().Length + 1];

                for (int i = 0; i < Input.GetJoystickNames().Length; i++)
                {
                    nuevoJoy[i] = Input.GetJoystickNames()[i];
                }

                nuevoJoy[Input.GetJoystickNames().Length] = "tracker";

                joystick = nuevoJoy;
            }

        }



        for (int i = 0; i < joystick.Length; i++)
        {

            InputManager.DispositivosPosibles dispositivoPosible;

            // Matching uses a lowercased copy, and the records keep the original name. A name
            // containing "wheel" plus one of the listed model tags marks a sure wheel. Any other
            // "wheel" or "b684" name is rewritten to "xbox". Without "controller" that name then
            // falls into the unknown-device branch, where it can fill both the wheel and gamepad
            // slots.
            string cadInMinusculas = joystick[i].ToLower();

            if ((cadInMinusculas.Contains("g25") && cadInMinusculas.Contains("wheel")) || (cadInMinusculas.Contains("g26") && cadInMinusculas.Contains("wheel")) || (cadInMinusculas.Contains("g27") && cadInMinusculas.Contains("wheel"))
                || (cadInMinusculas.Contains("g28") && cadInMinusculas.Contains("wheel")) || (cadInMinusculas.Contains("g29") && cadInMinusculas.Contains("wheel")) || (cadInMinusculas.Contains("g30") && cadInMinusculas.Contains("wheel")))
            {
                sabemosSeguroQueEsVolante = true;
            }
            else if ((cadInMinusculas.Contains("wheel")) || (cadInMinusculas.Contains("b684")))
                cadInMinusculas = "xbox";



            // Tracker names, or names containing "()", are only taken as a tracker when the
            // previous pass already found a wheel. Otherwise they fall through, and the later
            // checks leave them out of the unknown branch.
            if (cadInMinusculas.Contains("tracker") || cadInMinusculas.Contains("()"))
            {
                if (volante.existe)
                {
                    InputManager.TipoSensores tipo = InputManager.TipoSensores.tracker;
                    dispositivoPosible = InputManager.DispositivosPosibles.tracker;
                    trackerEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, tipo);
                    InputManager.instance.tipoDeSensoresProvisionales = tipo;
                    continue;
                }
            }
            


            // A right-hand controller. Its sensor family comes from the first keyword found in the
            // order listed, with the last branch as the default. Order matters because these are
            // substring tests, so "mr" matches inside longer words. The type also becomes
            // InputManager's provisional sensor type, which Update and Volver read; the last
            // controller seen wins.
            if (cadInMinusculas.Contains("controller") && cadInMinusculas.Contains("right"))
            {
                InputManager.TipoSensores tipo = InputManager.TipoSensores.ninguno;
                if (cadInMinusculas.Contains("oculus"))
                {
                    tipo = InputManager.TipoSensores.oculus;
                }
                else if (cadInMinusculas.Contains("cosmos"))
                {
                    tipo = InputManager.TipoSensores.cosmos;
                }
                else if (cadInMinusculas.Contains("mr"))
                {
                    tipo = InputManager.TipoSensores.wmr;
                }
                else if (cadInMinusculas.Contains("knuckles"))
                {
                    tipo = InputManager.TipoSensores.index;
                }
                else if (cadInMinusculas.Contains("vive"))
                {
                    tipo = InputManager.TipoSensores.vive;
                }
                else
                {
                    tipo = InputManager.TipoSensores.oculus;
                }
                dispositivoPosible = InputManager.DispositivosPosibles.SensorDerecho;
                sensorDerechoEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, tipo);
                InputManager.instance.tipoDeSensoresProvisionales = tipo;
                heEmpezadoADetectarDispositivosD = true;
            }
            else if (cadInMinusculas.Contains("controller") && cadInMinusculas.Contains("left"))
            {
                InputManager.TipoSensores tipo = InputManager.TipoSensores.ninguno;
                if (cadInMinusculas.Contains("oculus"))
                {
                    tipo = InputManager.TipoSensores.oculus;
                }
                else if (cadInMinusculas.Contains("cosmos"))
                {
                    tipo = InputManager.TipoSensores.cosmos;
                }
                else if (cadInMinusculas.Contains("mr"))
                {
                    tipo = InputManager.TipoSensores.wmr;
                }
                else if (cadInMinusculas.Contains("knuckles"))
                {
                    tipo = InputManager.TipoSensores.index;
                }
                else if (cadInMinusculas.Contains("vive"))
                {
                    tipo = InputManager.TipoSensores.vive;
                }
                else
                {
                    tipo = InputManager.TipoSensores.oculus;
                }
                dispositivoPosible = InputManager.DispositivosPosibles.SensorIzquierdo;
                sensorIzquierdoEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, tipo);
                InputManager.instance.tipoDeSensoresProvisionales = tipo;
                heEmpezadoADetectarDispositivosI = true;
            }
            else if (cadInMinusculas.Contains("controller") && (cadInMinusculas.Contains("xbox") || cadInMinusculas.Contains("wireless") || cadInMinusculas.Contains("pro")) || cadInMinusculas.Contains("dual"))
            {
                InputManager.TipoSensores tipo = InputManager.TipoSensores.ninguno;
                if (cadInMinusculas.Contains("xbox"))
                {
                    tipo = InputManager.TipoSensores.mandoXbox;
                }
                if (cadInMinusculas.Contains("pro"))
                {
                    tipo = InputManager.TipoSensores.mandoSwitch;
                }

                dispositivoPosible = InputManager.DispositivosPosibles.mando;
                mandoEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, tipo);
            }
            else if (cadInMinusculas.Contains("rudder"))
            {
                InputManager.TipoSensores tipo = InputManager.TipoSensores.ninguno;

                if (cadInMinusculas.Contains("oculus"))
                {
                    tipo = InputManager.TipoSensores.oculus;
                }
                dispositivoPosible = InputManager.DispositivosPosibles.rudder;
                rudderEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, tipo);
            }
            else if (cadInMinusculas.Contains("wheel") || cadInMinusculas.Contains("b684"))
            {
                dispositivoPosible = InputManager.DispositivosPosibles.volante;
                volanteEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, InputManager.TipoSensores.ninguno);
            }
            else if (cadInMinusculas != "" && cadInMinusculas != "tracker" && !cadInMinusculas.Contains("()"))
            {
                if (!volanteEncontrado.existe && !sabemosSeguroQueEsVolante)  //Sin esto los mandos de dualshock confunden los approaches.
                {
                    cantControlesDesconocidos++;
                    dispositivoPosible = InputManager.DispositivosPosibles.volante;
                    volanteEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, InputManager.TipoSensores.ninguno);
                }
                if (!mandoEncontrado.existe)
                {
                    cantControlesDesconocidos++;
                    dispositivoPosible = InputManager.DispositivosPosibles.mando;
                    mandoEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, InputManager.TipoSensores.ninguno);
                }
            }
            else if (cadInMinusculas == "")
            {   //Detector cutrecillo para PC.
                Joystick[] mandos = ReInput.controllers.GetJoysticks();
                if (mandos != null)
                {
                    foreach (var item in mandos)
                    {
                        if (item.name.Contains("XInput"))
                        {
                            InputManager.TipoSensores tipo = InputManager.TipoSensores.ninguno;
                            if (cadInMinusculas.Contains("xbox"))
                            {
                                tipo = InputManager.TipoSensores.mandoXbox;
                            }
                            if (cadInMinusculas.Contains("pro"))
                            {
                                tipo = InputManager.TipoSensores.mandoSwitch;
                            }

                            dispositivoPosible = InputManager.DispositivosPosibles.mando;
                            mandoEncontrado = new InputManager.JoyInput(true, joystick[i], i + 1, dispositivoPosible, tipo);
                        }
                    }
                }
            }
        }

        // With no wheel but a gamepad and at least one sensor, the gamepad record is copied as the
        // wheel. Its name and joy number are kept, so a wheel-and-sensor option can use the pad.
        if (!volanteEncontrado.existe && mandoEncontrado.existe)
        {
            if (sensorIzquierdoEncontrado.existe || sensorDerechoEncontrado.existe)
            {
                volanteEncontrado = new InputManager.JoyInput(true, mandoEncontrado.name, mandoEncontrado.joyNumber, InputManager.DispositivosPosibles.volante, InputManager.TipoSensores.ninguno);
            }
        }

        // Publishing all records here, rather than inside the loop, keeps the previous pass's
        // tracker value intact: the tracker branch above checks volante.existe from last time.
        volante = volanteEncontrado;
        senDer = sensorDerechoEncontrado;
        senIzq = sensorIzquierdoEncontrado;
        mando = mandoEncontrado;
        rudder = rudderEncontrado;
        tracker = trackerEncontrado;
    }

    /// <summary>
    /// Turns off every Rewired map, then builds the InputManager device for Config.configInput from
    /// axis names that end with the joy number or "_Teclado". Example: gamepad joy number 2 gives
    /// "Mando_StickIzquierdoHorizontal_J2". The UI map is re-enabled at the end for every
    /// configuration. The Sensores and Rudder cases enable no other map.
    /// </summary>
    public void AplicarDispositivoSeleccionado()
    {

        player.controllers.maps.SetAllMapsEnabled(false);


        switch (Config.configInput)
        {
            case Config.ConfigsInput.Mando:
                string stickIH = "Mando_StickIzquierdoHorizontal_J" + mando.joyNumber;

                string stickIV = "Mando_StickIzquierdoVertical_J" + mando.joyNumber;

                string triggerD = "Mando_TriggerDerecho_J" + mando.joyNumber;

                string triggerI = "Mando_TriggerIzquierdo_J" + mando.joyNumber;


                string stickDH = "Mando_StickDerechoHorizontal_J" + mando.joyNumber;

                string stickDV = "Mando_StickDerechoVertical_J" + mando.joyNumber;

                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.Mando, mando.joyNumber, mando.joyNumber, mando.joyNumber, mando.joyNumber, mando, mando, stickIH, stickIV, triggerD, triggerI, stickDH, stickDV, mando.tipoSensor);

                player.controllers.maps.SetMapsEnabled(true, "MandosGenericos");


                break;
            // Both-sensors mode takes the left stick and both triggers from the left controller
            // and the right stick from the right one, and passes the right controller's sensor
            // type.
            case Config.ConfigsInput.Sensores:
                stickIH = "Mando_StickIzquierdoHorizontal_J" + senIzq.joyNumber;

                stickIV = "Mando_StickIzquierdoVertical_J" + senIzq.joyNumber;

                triggerD = "Mando_TriggerDerecho_J" + senIzq.joyNumber;

                triggerI = "Mando_TriggerIzquierdo_J" + senIzq.joyNumber;

                //Poniendo siempre el derecho aquí ya que si no da error.
                stickDH = "Mando_StickDerechoHorizontal_J" + senDer.joyNumber;

                stickDV = "Mando_StickDerechoVertical_J" + senDer.joyNumber;


                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.Sensores, senIzq.joyNumber, senIzq.joyNumber, senDer.joyNumber, senDer.joyNumber, senDer, senIzq, stickIH, stickIV, triggerD, triggerI, stickDH, stickDV, senDer.tipoSensor);


                break;
            // Keyboard-and-sensor mode takes movement and triggers from keyboard axes and only the
            // right stick from the right controller. The sensor type is the right controller's
            // when one exists, else the left's.
            case Config.ConfigsInput.SensorTeclado:

                stickIH = "Mando_StickIzquierdoHorizontal_Teclado";

                stickIV = "Mando_StickIzquierdoVertical_Teclado";

                triggerD = "Mando_TriggerDerecho_Teclado";

                triggerI = "Mando_TriggerIzquierdo_Teclado";


                stickDH = "Mando_StickDerechoHorizontal_J" + senDer.joyNumber;

                stickDV = "Mando_StickDerechoVertical_J" + senDer.joyNumber;

                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.SensorTeclado, senIzq.joyNumber, senIzq.joyNumber, senDer.joyNumber, senDer.joyNumber, senDer, senIzq, stickIH, stickIV, triggerD, triggerI, stickDH, stickDV, senDer.existe ? senDer.tipoSensor : senIzq.tipoSensor);
                player.controllers.maps.SetMapsEnabled(true, "Teclado1Mano");
                break;
            case Config.ConfigsInput.teclado:

                stickIH = "Mando_StickIzquierdoHorizontal_Teclado";

                stickIV = "Mando_StickIzquierdoVertical_Teclado";

                triggerD = "Mando_TriggerDerecho_Teclado";

                triggerI = "Mando_TriggerIzquierdo_Teclado";


                stickDH = "Mando_StickDerechoHorizontal_Teclado";

                stickDV = "Mando_StickDerechoVertical_Teclado";

                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.teclado, senIzq.joyNumber, senIzq.joyNumber, senDer.joyNumber, senDer.joyNumber, senDer, senIzq, stickIH, stickIV, triggerD, triggerI, stickDH, stickDV, InputManager.TipoSensores.ninguno);
                player.controllers.maps.SetMapsEnabled(true, "Teclado");
                break;
            // Wheel mode maps steering, gas and brake to the wheel's Thrust axes and both D-pad
            // directions to the remaining stick names, all on the wheel's joy number.
            case Config.ConfigsInput.Volante:

                stickIH = "Thrust_Horizontal_J" + volante.joyNumber;
                stickIV = "ThrustDpad_vertical_J" + volante.joyNumber;
                triggerD = "Thrust_Gas_J" + volante.joyNumber;
                triggerI = "Thrust_Freno_J" + volante.joyNumber;

                stickDH = "ThrustDpad_horizontal_J" + volante.joyNumber;
                stickDV = "ThrustDpad_vertical_J" + volante.joyNumber;

                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.Volante, volante.joyNumber, volante.joyNumber, volante.joyNumber, volante.joyNumber, volante, volante, stickIH, stickIV, triggerD, triggerI, stickDH, stickDV, InputManager.TipoSensores.ninguno);
                player.controllers.maps.SetMapsEnabled(true, "MandosGenericos");
                break;
            // Wheel-and-sensor mode uses the steering axis for both left-stick names. With a
            // tracker present, the sensor type is forced to tracker; otherwise it comes from
            // whichever controller exists, right first.
            case Config.ConfigsInput.VolanteSensor:

                stickIH = "Thrust_Horizontal_J" + volante.joyNumber;
                stickIV = stickIH;
                triggerD = "Thrust_Gas_J" + volante.joyNumber;
                triggerI = "Thrust_Freno_J" + volante.joyNumber;

                //Poniendo siempre el derecho aquí ya que si no da error.
                stickDH = "Mando_StickDerechoHorizontal_J" + senDer.joyNumber;

                stickDV = "Mando_StickDerechoVertical_J" + senDer.joyNumber;

                if (tracker.existe)
                {
                    InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.VolanteSensor, volante.joyNumber, volante.joyNumber, senDer.joyNumber, senDer.joyNumber, volante, senDer, stickIH, stickIV, triggerD, triggerI, stickDH, stickDV, InputManager.TipoSensores.tracker);
                }
                else
                {
                    InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.VolanteSensor, volante.joyNumber, volante.joyNumber, senDer.joyNumber, senDer.joyNumber, volante, senDer, stickIH, stickIV, triggerD, triggerI, stickDH, stickDV, senDer.existe ? senDer.tipoSensor : senIzq.tipoSensor);
                }
                player.controllers.maps.SetMapsEnabled(true, "MandosGenericos");
                break;
            // Rudder mode uses the same controller axis split as both-sensors mode.
            case Config.ConfigsInput.Rudder:
                stickIH = "Mando_StickIzquierdoHorizontal_J" + senIzq.joyNumber;
                stickIV = "Mando_StickIzquierdoVertical_J" + senIzq.joyNumber;
                triggerD = "Mando_TriggerDerecho_J" + senIzq.joyNumber;
                triggerI = "Mando_TriggerIzquierdo_J" + senIzq.joyNumber;

                stickDH = "Mando_StickDerechoHorizontal_J" + senDer.joyNumber;
                stickDV = "Mando_StickDerechoVertical_J" + senDer.joyNumber;

                InputManager.instance.dispositivo = new InputManager.Dispositivo(Config.ConfigsInput.Rudder, senIzq.joyNumber, senIzq.joyNumber, senDer.joyNumber, senDer.joyNumber, senDer, senIzq, stickIH, stickIV, triggerD, triggerI, stickDH, stickDV, senDer.tipoSensor);
                break;

        }
        player.controllers.maps.SetMapsEnabled(true, "UI");
    }

    /// <summary>
    /// Refreshes the option images from device presence and the options each hand currently points
    /// at (-1 when there is no control component). Example: with both sensors present and the right
    /// hand on option 5, imgSensoresSEL is shown and imgSensoresCON hidden. Pilots are then
    /// recoloured only for options whose availability changed since the last call.
    /// </summary>
    private void CambiarUISegunMandos(bool teclado, bool mando, bool sensorDer, bool sensorIzq, bool volante, bool rudder)
    {
        int tipoDeControlDerTemp = -1;
        int tipoDeControlIzqTemp = -1;

        if (controlesJugadorSofa)
        {
            tipoDeControlDerTemp = controlesJugadorSofa.tipoDeControlDer;
            tipoDeControlIzqTemp = controlesJugadorSofa.tipoDeControlIzq;
        }

        imgTecladoCON.SetActive(teclado && (tipoDeControlDerTemp != 0) && (tipoDeControlIzqTemp != 0));
        imgTecladoSensorCON.SetActive(teclado && (sensorDer || sensorIzq) && (tipoDeControlDerTemp != 1) && (tipoDeControlIzqTemp != 1));
        imgMandoCON.SetActive(mando && (tipoDeControlDerTemp != 2) && (tipoDeControlIzqTemp != 2));
        imgVolanteCON.SetActive(volante && (tipoDeControlDerTemp != 3) && (tipoDeControlIzqTemp != 3));
        imgMoveVolanteCON.SetActive((sensorDer || sensorIzq) && volante && (tipoDeControlDerTemp != 4) && (tipoDeControlIzqTemp != 4));
        imgSensoresCON.SetActive(sensorDer && sensorIzq && (tipoDeControlDerTemp != 5) && (tipoDeControlIzqTemp != 5));
        imgMoveRudderCON.SetActive(sensorDer && sensorIzq && rudder && (tipoDeControlDerTemp != 6) && (tipoDeControlIzqTemp != 6));

        imgTecladoSEL.SetActive(teclado && (tipoDeControlDerTemp == 0 || tipoDeControlIzqTemp == 0));
        imgTecladoSensorSEL.SetActive(teclado && (sensorDer || sensorIzq) && (tipoDeControlDerTemp == 1 || tipoDeControlIzqTemp == 1));
        imgMandoSEL.SetActive(mando && (tipoDeControlDerTemp == 2 || tipoDeControlIzqTemp == 2));
        imgVolanteSEL.SetActive(volante && (tipoDeControlDerTemp == 3 || tipoDeControlIzqTemp == 3));
        imgMoveVolanteSEL.SetActive((sensorDer || sensorIzq) && volante && (tipoDeControlDerTemp == 4 || tipoDeControlIzqTemp == 4));
        imgSensoresSEL.SetActive(sensorDer && sensorIzq && (tipoDeControlDerTemp == 5 || tipoDeControlIzqTemp == 5));
        imgMoveRudderSEL.SetActive(sensorDer && sensorIzq && rudder && (tipoDeControlDerTemp == 6 || tipoDeControlIzqTemp == 6));

        imgTecladoDes.SetActive(!teclado);
        imgTecladoSensorDes.SetActive(!teclado || (!sensorDer && !sensorIzq));
        imgMandoDES.SetActive(!mando);
        imgMoveVolanteDES.SetActive((!sensorDer && !sensorIzq) || !volante);
        imgVolanteDES.SetActive(!volante);
        imgSensoresDes.SetActive(!sensorDer || !sensorIzq);
        imgMoveRudderDES.SetActive(!sensorDer || !sensorIzq || !rudder);

        // True when the cached state disagrees with the DES image: not cached as available but now
        // available, or cached as available but now missing. The pilot gets the new availability
        // and the cache is updated. Example: the keyboard is always present, so the first call
        // turns its pilot on once.
        if(!b_pilotoKeyboard && !imgTecladoDes.activeInHierarchy || b_pilotoKeyboard && imgTecladoDes.activeInHierarchy) 
        {
            pilotoKeyboard.CambiarMaterial(!imgTecladoDes.activeInHierarchy);
            b_pilotoKeyboard = !imgTecladoDes.activeInHierarchy;
        }

        if (!b_pilotoKeyboardSensor && !imgTecladoSensorDes.activeInHierarchy || b_pilotoKeyboardSensor && imgTecladoSensorDes.activeInHierarchy)
        {
            pilotoKeyboardSensor.CambiarMaterial(!imgTecladoSensorDes.activeInHierarchy);
            b_pilotoKeyboardSensor = !imgTecladoSensorDes.activeInHierarchy;
        }

        if (!b_pilotoController && !imgMandoDES.activeInHierarchy || b_pilotoController && imgMandoDES.activeInHierarchy)
        {
            pilotoController.CambiarMaterial(!imgMandoDES.activeInHierarchy);
            b_pilotoController = !imgMandoDES.activeInHierarchy;
        }

        if (!b_pilotoWheel && !imgVolanteDES.activeInHierarchy || b_pilotoWheel && imgVolanteDES.activeInHierarchy)
        {
            pilotoWheel.CambiarMaterial(!imgVolanteDES.activeInHierarchy);
            b_pilotoWheel = !imgVolanteDES.activeInHierarchy;
        }

        if (!b_pilotoWheelSensor && !imgMoveVolanteDES.activeInHierarchy || b_pilotoWheelSensor && imgMoveVolanteDES.activeInHierarchy)
        {
            pilotoWheelSensor.CambiarMaterial(!imgMoveVolanteDES.activeInHierarchy);
            b_pilotoWheelSensor = !imgMoveVolanteDES.activeInHierarchy;
        }

        if (!b_pilotoSensors && !imgSensoresDes.activeInHierarchy || b_pilotoSensors && imgSensoresDes.activeInHierarchy)
        {
            pilotoSensors.CambiarMaterial(!imgSensoresDes.activeInHierarchy);
            b_pilotoSensors = !imgSensoresDes.activeInHierarchy;
        }

        if (!b_pilotoRudder && !imgMoveRudderDES.activeInHierarchy || b_pilotoRudder && imgMoveRudderDES.activeInHierarchy)
        {
            pilotoRudder.CambiarMaterial(!imgMoveRudderDES.activeInHierarchy);
            b_pilotoRudder = !imgMoveRudderDES.activeInHierarchy;
        }
    }

    /// <summary>
    /// Answers the gamepad-or-wheel question shown when both slots were filled by unknown names.
    /// Choosing the wheel goes through the same panel counters as the wheel path in Update. Both
    /// choices are right-handed.
    /// </summary>
    public void SeleccionarConMenuJoystick(bool volante)
    {
        if (volante)
        {
            if (PersistentDataManager.GetInt("VecesMostradosPanelesVolante", 0) < 2)
            {
                PersistentDataManager.SetInt("mensajesVolanteMostrados", 0);
            }

            if (PersistentDataManager.GetInt("mensajesVolanteMostrados", 0) == 0)
            {

                if (SaberSiEsVolanteLogi())
                {
                    Config.modoZurdo = false;
                    //Volante 
                    if (cargando == null)
                    {
                        cargando = StartCoroutine(ConfigurarYCargar(3));
                    }
                }
                else
                {
                    canvasSeleccionJoystick.SetActive(false);
                    panelesVolante.SetActive(true);
                }
            }
            else
            {
                Config.modoZurdo = false;
                //Volante
                if (cargando == null)
                {
                    cargando = StartCoroutine(ConfigurarYCargar(3));
                }
            }
        }
        else
        {
            Config.modoZurdo = false;
            //Mando
            if (cargando == null)
            {
                cargando = StartCoroutine(ConfigurarYCargar(2));
            }
        }
    }

    /// <summary>
    /// Builds and sends a controller problem report, returning at once unless h is true. The report
    /// holds a new or returning marker with play statistics, the version, the player name, the raw
    /// joystick names from the last detection, Rewired's joystick names and the recognised
    /// combinations. A failed send is only logged.
    /// </summary>
    public void EnviarMailProblemaControles(bool h)
    {
        if (!h)
        {
            return;
        }
        string motivo = "";
        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            motivo += "NEW! \n";
        }
        else
        {
            motivo += "OLD.\n";
            motivo += "Min:" + PersistentDataManager.GetInt("MinutosDeJuegoTotales", 0) + " Carreras online:" + PersistentDataManager.GetInt("PartidasOnlineJugadas", 0) + " Carreras offline:" + PersistentDataManager.GetInt("PartidasOfflineJugadas", 0) + " Carreras rápidas:" + PersistentDataManager.GetInt("PartidasRapidasJugadas", 0) + "\n";
        }

        motivo += Config.versionString() + "\n";
        motivo += "Nombre: " + LogrosRecords.instance.DameMiNombre() + "\n";

        motivo += mandosString;

        motivo += "\nMandos Activos Rewired: \n";
        motivo += GenerarMensajeControlesRewired();

        motivo += "\nControles reconocidos: \n";
        motivo += GenerarMensajeControlesReconcidos();


        string Subject = "";
        if (h)
        {
            Subject = "Error Selection Controller";
        }
        else
        {
            Subject = "Controladores sin pulsar h";
        }

        try
        {
            mailReporter.SendReport(Subject, motivo);
        }
        catch (Exception e)
        {
            Debug.LogError("No se ha podido enviar el mensaje");
        }
    }

    /// <summary>
    /// Started from Start; after two seconds shows the VR or non-VR report prompt, chosen by the VR
    /// flag at that moment.
    /// </summary>
    private IEnumerator MostrarMensajeMailProblemas()
    {
        yield return new WaitForSeconds(2f);
        if (Config.juegoSinVR)
        {
            mensajeMailNoVR.SetActive(true);
        }
        else
        {
            mensajeMailVR.SetActive(true);
        }
    }

    /// <summary>
    /// Lists each Rewired joystick name on its own line, or a fixed sentence when Rewired reports
    /// none.
    /// </summary>
    private string GenerarMensajeControlesRewired()
    {
        string mensaje = "";

        Joystick[] m = ReInput.controllers.GetJoysticks();
        if (m != null)
        {
            foreach (var item in m)
            {
                mensaje += "Nombre: " + item.name + "\n";
            }
        }

        if (mensaje == "")
        {
            mensaje = "No hay joysticks en el rewired";
        }

        return mensaje;
    }

    /// <summary>
    /// Returns true at the first Rewired joystick whose name contains the fixed substring.
    /// Joysticks seen before it whose names start with 'B' are recorded in volanteNoReconocido and
    /// nombreVolante. With no match the result is false, and callers show panelesVolante.
    /// </summary>
    private bool SaberSiEsVolanteLogi()
    {
        Joystick[] mandos = ReInput.controllers.GetJoysticks();
        if (mandos != null)
        {
            foreach (var item in mandos)
            {
                if (item.name.Contains("Logi"))
                {
                    return true;
                }else if (item.name[0] == 'B')
                {
                    volanteNoReconocido = true;
                    nombreVolante = item.name;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Starts the wheel load left pending by the wheel panels. volanteSolo from the last wheel path
    /// chooses option 4, with handedness from the trigger, or option 3, right-handed.
    /// </summary>
    public void IniciarJuego()
    {

        if (!volanteSolo)
        {
            if (controlesJugadorSofa.triggerSensorDer)
            {
                Config.modoZurdo = false;
            }
            else
            {
                Config.modoZurdo = true;
            }
            //Volante y sensores
            if (cargando == null)
            {
                cargando = StartCoroutine(ConfigurarYCargar(4));
            }
        }
        else
        {
            Config.modoZurdo = false;
            //Volante
            if (cargando == null)
            {
                cargando = StartCoroutine(ConfigurarYCargar(3));
            }
        }
    }

    /// <summary>
    /// One line per option, using the same presence rules as CambiarUISegunMandos, except that the
    /// rudder line only needs one sensor.
    /// </summary>
    private string GenerarMensajeControlesReconcidos()
    {
        string cadenaMensaje = "";
        if (teclado.existe)
        {
            cadenaMensaje += "Teclado : Detectado\n";
        }
        else
        {
            cadenaMensaje += "Teclado : No Detectado\n";
        }

        if (teclado.existe && (senDer.existe || senIzq.existe))
        {
            cadenaMensaje += "Teclado y sensor : Detectado\n";
        }
        else
        {
            cadenaMensaje += "Teclado y sensor : No Detectado\n";
        }

        if (mando.existe)
        {
            cadenaMensaje += "Mando : Detectado\n";
        }
        else
        {
            cadenaMensaje += "Mando : No Detectado\n";
        }

        if (volante.existe)
        {
            cadenaMensaje += "Volante : Detectado\n";
        }
        else
        {
            cadenaMensaje += "Volante : No Detectado\n";
        }

        if (volante.existe && (senDer.existe || senIzq.existe))
        {
            cadenaMensaje += "Volante y sensor : Detectado\n";
        }
        else
        {
            cadenaMensaje += "Volante y sensor : No Detectado\n";
        }

        if (senDer.existe && senIzq.existe)
        {
            cadenaMensaje += "Sensores : Detectado\n";
        }
        else
        {
            cadenaMensaje += "Sensores : No Detectado\n";
        }

        if (rudder.existe && (senDer.existe || senIzq.existe))
        {
            cadenaMensaje += "Sensore y rudder : Detectado\n";
        }
        else
        {
            cadenaMensaje += "Sensore y rudder : No Detectado\n";
        }

        return cadenaMensaje;
    }

    /// <summary>
    /// Start registers this as the listener for controlesDetectadosArcade. If the arcade panel's
    /// first child is active, sensor arcade mode starts now; otherwise a coroutine waits for it.
    /// </summary>
    void ActivarRecreativaMenuArcade()
    {
        if (panelArcade.transform.GetChild(0).gameObject.activeInHierarchy)
        {
            panelArcade.transform.GetChild(0).GetComponent<SeleccionArcade>().ModoArcadeConSensor();
        }
        else
        {
            StartCoroutine(EsperarAQueElPanelEsteActivo());
        }
    }

    /// <summary>
    /// Checks every 0.2 seconds until the panel's first child becomes active, then starts sensor
    /// arcade mode once.
    /// </summary>
    IEnumerator EsperarAQueElPanelEsteActivo()
    {

        while (!panelArcade.transform.GetChild(0).gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.2f);
        }

        panelArcade.transform.GetChild(0).GetComponent<SeleccionArcade>().ModoArcadeConSensor();
    }

    /// <summary>
    /// Shows or hides the pilots, sofa, selection prompt and floor together, and switches the
    /// skybox to match: day when shown, night when hidden.
    /// </summary>
    public void ApagarEncenderSofa(bool estado)
    {
        pilotosObjeto.SetActive(estado);
        sofa.SetActive(estado);
        seleccionarControl.SetActive(estado);
        suelo.SetActive(estado);


        if (estado)
            RenderSettings.skybox = skyBox_dia;
        else
            RenderSettings.skybox = skyBox_noche;
    }
    
    /// <summary>
    /// On SteamVR, if the player name from LogrosRecords equals a fixed string, monetization
    /// switches to Demo. Any exception from the lookup is swallowed, leaving monetization
    /// unchanged.
    /// </summary>
    public void CerrarJuegoSiEsCODEX()
    {
        if (Config.plataforma == GameManager.PlataformaJuego.SteamVR)
        {
            try
            {
                if (LogrosRecords.instance.DameMiNombre() == "CODEX")
                {
                    Config.monetizacion = Config.Monetizacion.Demo;
                }
            }
            catch
            {
                ;
            }
        }
    }
}

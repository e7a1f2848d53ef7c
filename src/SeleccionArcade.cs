/*
 * Drives an arcade-cabinet menu in a Unity scene. It loads saved preferences through
 * PersistentDataManager into three panels (car, options, match) and lets the player edit a name, a
 * plate, a friend code and a private-server address with on-screen or physical keys. Option
 * buttons cycle values held in Config and PlayerProgreso. Update routes keyboard input to
 * whichever field is listening, refreshes the connected-device table every frame once values are
 * loaded, and moves the menu laser between the head and the hand controllers. Starting a race runs
 * AplicarTodosLosDatos, then AccionBotonEmpezarCarrera or SetearCarreraRapida directly. That
 * applies the network version, shows a controls screen and, after a key press or a timeout,
 * destroys scene singletons and loads the "Inicio" scene. The fields panelActual, numTeclado,
 * ultimoCaso, circuitosLista and powerUpsLista are shared state that most handlers read and
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;
using Rewired;
using Progreso;
using UnityEngine.XR;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// MonoBehaviour whose inspector references (paneles, text fields, buttons, m_controladorSofa,
/// recreativa and the rest) must all be assigned, because nearly every handler dereferences them
/// without checks. Awake loads the persistent store, so Start and CargarValoresMenu can read saved
/// keys from it.
/// </summary>
public class SeleccionArcade : MonoBehaviour
{
    /// <summary>
    /// The integer value of each member indexes the paneles array directly. MovimientoPaneles and
    /// AbrirPanelPartida step panelActual with ++ and --, so the member order must match the order
    /// of the panel objects in that array.
    /// </summary>
    public enum Paneles
    {
        coches = 0,
        opciones = 1,
        partida = 2,
    }
    public enum TipoCarrera
    {
        solo = 0,
        unirse = 1,
        crear = 2,
    }
    /// <summary>
    /// Selects the launch path. With solo the race is offline and AccionBotonEmpezarCarrera runs.
    /// With unirse AplicarTodosLosDatos returns before starting the race, because the join handlers
    /// set circuits themselves. With crear the race goes online with this player's friend code.
    /// With unirseSinAmigos the circuit scale is forced to 1.
    /// </summary>
    public enum TipoPartida
    {
        solo = 0,
        unirse = 1,
        crear = 2,
        unirseSinAmigos = 3,
    }

    /// <summary>
    /// Index of the visible panel in paneles. It starts at coches (0) and is moved by
    /// MovimientoPaneles and AbrirPanelPartida, which hide the old panel before showing the new
    /// one.
    /// </summary>
    public Paneles panelActual;
    public TipoCarrera carreraActual;
    bool panelInicial = true;
    public GameObject[] paneles;
    //PANEL COCHE
    [Header("PanelCoches")]
    public BotonMenuArcade[] coches;
    public GameObject[] escuderias;
    public Image escuderiaSeleccionada;
    /// <summary>
    /// Car chosen in the menu, cast from the saved integer. AplicarTodosLosDatos writes it under
    /// CochePersonal and valorInicialCoches, and also under CochePersonalCarreraRapida for solo
    /// races.
    /// </summary>
    Coches cocheElegido;
    public string nombreJugador;
    public string matriculaJugador;

    public string ipServidor;
    //textos
    public TextMeshProUGUI text_nombre;
    public TextMeshProUGUI text_matricula;
    public ControladorPanelTecladoArcade m_controladorTeclado;
    /// <summary>
    /// Scene names indexed by circuit id 0 to 21. circuitosLista stores these indexes, and
    /// Config.circuito receives the matching names. pistasNombre, DameNumeroDeVueltasSegunCircuito
    /// and the upper bound 22 in CircuitoAleatorio all assume this same order and length.
    /// </summary>
    string[] pistas = new string[22] { "23_FirstDrive", "05_Catalunya_MD", "20_YasMarina_NOCHE", "01_Melbourne_MD", "04_Sakhir_MD", "16_Sochi_MD", "02_Sepang_MD", "03_Shanghai_MD", "06_Monaco_OK", "21_Baku_MD", "08_Spielberg_MD", "09_Silverstone_MD", "10_Hockenheim_MD", "11_Budapest_MD", "12_Spa_MD", "13_Monza_MD", "14_Singapore_NOCHE", "15_Suzuka_MD", "17_Austin_MD", "18_Mexico_MD", "19_SaoPaulo_MD", "07_Gillesvilleneuve_MD" };
    /// <summary>
    /// Display names paired by index with pistas, so index 1 is scene "05_Catalunya_MD" shown as
    /// "Spain". MontarTextoCircuitosSeleccionados reads this array to build the tournament label.
    /// </summary>
    string[] pistasNombre = new string[22] { "Test Drive", "Spain", "Arab Emirates", "Australia", "Bahrein", "Russia", "Malaysia", "China", "Monaco", "Azerbaijan", "Austria", "England", "Germany", "Hungary", "Belgium", "Italy", "Singapore", "Japan", "United States", "Mexico", "Brazil", "Canada" };
  
    //PANEL OPCIONES
    [Header("PanelOpciones")]
    public TextMeshProUGUI text_vr;
    public TextMeshProUGUI text_EfectoVignette;
    public TextMeshProUGUI text_autoRespawn;
    public TextMeshProUGUI text_Controles;
    public TextMeshProUGUI text_Zurdo;
    public TextMeshProUGUI text_Servidor;
    public TextMeshProUGUI text_camara;
    /// <summary>
    /// Camera mode: 0 first person, 1 third person, 2 the cabinet view labelled "Recreativa".
    /// AccionBotonCamara keeps 2 out of reach while estadoVR is false.
    /// </summary>
    int tipoCamara = 2;
    /// <summary>
    /// Field that keyboard input currently targets: 0 name, 1 plate, 2 friend code, 3 server IP,
    /// and -1 before any field was opened. PararListenind and the keyboard handlers branch on it.
    /// </summary>
    int numTeclado = -1;
    [Header("PanelCircuitos")]
    public BotonMenuArcade[] circuitos;
    public ControladorSofaPc m_controladorSofa;

    public GameObject fondoMareo;
    public GameObject fondoMareoGameplay;

    /// <summary>
    /// True while a numeric field (2 or 3) is listening or the numeric keypad is open. Update then
    /// sends digit, separator and backspace keys to AccionIntroducirElId.
    /// </summary>
    bool tecladoNumerosActivado = false;
    public GameObject botonX;
    public GameObject botonA;
    public GameObject botonE;
    public GameObject botonT;

    /// <summary>
    /// Remembers whether the head-mounted laser is in use, so Update starts laserCabeza once when
    /// the wheel-only setup appears and tears it down once when that setup ends.
    /// </summary>
    public bool laserEnCabeza = false;
    #region TECLADO
    /// <summary>
    /// VR on or off as chosen in the menu. It is loaded from valorInicialVr and copied to
    /// Config.juegoSinVR, with the opposite value, in AplicarTodosLosDatos.
    /// </summary>
    bool estadoVR = true;

    #endregion



    /// <summary>
    /// Set by CargarValoresMenu. Until then Update skips the per-frame device scan.
    /// </summary>
    bool valoresCargados;
    public GameObject camara1;
    public GameObject recreativa;
    public GameObject pilotos;
    public GameObject sofa;
    public GameObject seleccionarControl;
    public GameObject suelo;
    /// <summary>
    /// True once the cabinet view has been switched on, by porSiAcasoElLaserNoSeEnciende or
    /// MostrarControlesAntesDeEmpezarLaCarrera. It stops the delayed OnEnable coroutine from
    /// switching the sofa back on, and stops repeat calls to ModoArcadeConSensor from the panel
    /// handlers.
    /// </summary>
    bool arcadeActivado = false;
    /// <summary>
    /// Set when at least one hand laser was reparented to a controller. abrirCerrarModoZombi leaves
    /// the cabinet state alone while this is true.
    /// </summary>
    bool arcadeActivadoSensores = false;


    /// <summary>
    /// Polls Unity's legacy Input each frame. The steps run in this order: Enter handling, the
    /// numeric field, the text field, the device scan, the controls screen skip, and the laser
    /// placement. A key handled by an earlier block can change flags that a later block tests in
    /// the same frame.
    /// </summary>
    private void Update()
    {
       
        //Aceptar Cierra los teclados
        if (Input.GetKeyDown(KeyCode.Return)|| Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (tecladoNumerico.activeInHierarchy)
            {
                AceptarTecladoNumerico();
            }
            else
            {
                PararListenind();
            }
                
        }

        //Input Teclado numerico
        if (tecladoNumerosActivado)
        {
            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                AccionIntroducirElId("-");
            }

            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                AccionIntroducirElId("0");
            }
            if (Input.GetKeyDown(KeyCode.Keypad0))
            {
                AccionIntroducirElId("0");
            }

            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                AccionIntroducirElId("1");
            }
            if (Input.GetKeyDown(KeyCode.Keypad1))
            {
                AccionIntroducirElId("1");
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                AccionIntroducirElId("2");
            }
            if (Input.GetKeyDown(KeyCode.Keypad2))
            {
                AccionIntroducirElId("2");
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                AccionIntroducirElId("3");
            }
            if (Input.GetKeyDown(KeyCode.Keypad3))
            {
                AccionIntroducirElId("3");
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                AccionIntroducirElId("4");
            }
            if (Input.GetKeyDown(KeyCode.Keypad4))
            {
                AccionIntroducirElId("4");
            }

            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                AccionIntroducirElId("5");
            }
            if (Input.GetKeyDown(KeyCode.Keypad5))
            {
                AccionIntroducirElId("5");
            }

            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                AccionIntroducirElId("6");
            }
            if (Input.GetKeyDown(KeyCode.Keypad6))
            {
                AccionIntroducirElId("6");
            }

            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                AccionIntroducirElId("7");
            }
            if (Input.GetKeyDown(KeyCode.Keypad7))
            {
                AccionIntroducirElId("7");
            }

            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                AccionIntroducirElId("8");
            }
            if (Input.GetKeyDown(KeyCode.Keypad8))
            {
                AccionIntroducirElId("8");
            }

            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                AccionIntroducirElId("9");
            }
            if (Input.GetKeyDown(KeyCode.Keypad9))
            {
                AccionIntroducirElId("9");
            }
            // Right Shift with Period also matches the next test, so both ":" and "." are sent in
            // the same frame. In the IP path ":" sets especialesSeguidos first, so the "." that
            // follows is dropped.
            if (Input.GetKeyDown(KeyCode.Period) &&Input.GetKey(KeyCode.RightShift))
            {
                AccionIntroducirElId(":");
            }
            if (Input.GetKeyDown(KeyCode.Period)|| Input.GetKeyDown(KeyCode.KeypadPeriod))
            {
                AccionIntroducirElId(".");
            }

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                AceptarTecladoNumerico();
            }
        }
        
        // Letters are sent in lower case, and AccionBotonTeclaEscribe upper-cases them while
        // modoMayusculas is true. The keys are tested independently, so several keys pressed in
        // the same frame are appended in the order of these lines, not in the order they were
        // typed.
        if (listeningTextoIniciado)
        {
            Debug.Log("Estamos escuchando");
            if (Input.GetKeyDown(KeyCode.Alpha0)) { AccionBotonTeclaEscribe("0"); }
            if (Input.GetKeyDown(KeyCode.Alpha1)) { AccionBotonTeclaEscribe("1"); }
            if (Input.GetKeyDown(KeyCode.Alpha2)) { AccionBotonTeclaEscribe("2"); }
            if (Input.GetKeyDown(KeyCode.Alpha3)) { AccionBotonTeclaEscribe("3"); }
            if (Input.GetKeyDown(KeyCode.Alpha4)) { AccionBotonTeclaEscribe("4"); }
            if (Input.GetKeyDown(KeyCode.Alpha5)) { AccionBotonTeclaEscribe("5"); }
            if (Input.GetKeyDown(KeyCode.Alpha6)) { AccionBotonTeclaEscribe("6"); }
            if (Input.GetKeyDown(KeyCode.Alpha7)) { AccionBotonTeclaEscribe("7"); }
            if (Input.GetKeyDown(KeyCode.Alpha8)) { AccionBotonTeclaEscribe("8"); }
            if (Input.GetKeyDown(KeyCode.Alpha9)) { AccionBotonTeclaEscribe("9"); }
            if (Input.GetKeyDown(KeyCode.Q)) { AccionBotonTeclaEscribe("q"); }
            if (Input.GetKeyDown(KeyCode.W)) { AccionBotonTeclaEscribe("w"); }
            if (Input.GetKeyDown(KeyCode.R)) { AccionBotonTeclaEscribe("r"); }
            if (Input.GetKeyDown(KeyCode.E)) { AccionBotonTeclaEscribe("e"); }
            if (Input.GetKeyDown(KeyCode.T)) { AccionBotonTeclaEscribe("t"); }
            if (Input.GetKeyDown(KeyCode.Y)) { AccionBotonTeclaEscribe("y"); }
            if (Input.GetKeyDown(KeyCode.U)) { AccionBotonTeclaEscribe("u"); }
            if (Input.GetKeyDown(KeyCode.I)) { AccionBotonTeclaEscribe("i"); }
            if (Input.GetKeyDown(KeyCode.O)) { AccionBotonTeclaEscribe("o"); }
            if (Input.GetKeyDown(KeyCode.P)) { AccionBotonTeclaEscribe("p"); }
            if (Input.GetKeyDown(KeyCode.Backspace)) { AccionBotonBorrar(); }
            // Holding either Shift sets modoMayusculas directly for as long as the key is down. It
            // calls AccionBotonMayusculas with true, which does not toggle, so releasing Shift
            // returns to lower case.
            if (Input.GetKeyDown(KeyCode.LeftShift)) { modoMayusculas = true; AccionBotonMayusculas(true); }
            else if (Input.GetKeyUp(KeyCode.LeftShift)) { modoMayusculas = false; AccionBotonMayusculas(true); }
            if (Input.GetKeyDown(KeyCode.RightShift)) { modoMayusculas = true; AccionBotonMayusculas(true); }
            else if (Input.GetKeyUp(KeyCode.RightShift)) { modoMayusculas = false; AccionBotonMayusculas(true); }
            if (Input.GetKeyDown(KeyCode.A)) { AccionBotonTeclaEscribe("a"); }
            if (Input.GetKeyDown(KeyCode.S)) { AccionBotonTeclaEscribe("s"); }
            if (Input.GetKeyDown(KeyCode.F)) { AccionBotonTeclaEscribe("f"); }
            if (Input.GetKeyDown(KeyCode.D)) { AccionBotonTeclaEscribe("d"); }
            if (Input.GetKeyDown(KeyCode.G)) { AccionBotonTeclaEscribe("g"); }
            if (Input.GetKeyDown(KeyCode.H)) { AccionBotonTeclaEscribe("h"); }
            if (Input.GetKeyDown(KeyCode.J)) { AccionBotonTeclaEscribe("j"); }
            if (Input.GetKeyDown(KeyCode.K)) { AccionBotonTeclaEscribe("k"); }
            if (Input.GetKeyDown(KeyCode.L)) { AccionBotonTeclaEscribe("l"); }
            if (Input.GetKeyDown(KeyCode.Return)) { AccionBotonAceptarTexto(); }
            // Caps Lock calls AccionBotonMayusculas with false, which flips modoMayusculas so the
            // case stays until the next Caps Lock. A later Shift release sets it back to false.
            if (Input.GetKeyDown(KeyCode.CapsLock))
            {
                AccionBotonMayusculas(false);
            }
            if (Input.GetKeyDown(KeyCode.Z)) { AccionBotonTeclaEscribe("z"); }
            if (Input.GetKeyDown(KeyCode.X)) { AccionBotonTeclaEscribe("x"); }
            if (Input.GetKeyDown(KeyCode.V)) { AccionBotonTeclaEscribe("v"); }
            if (Input.GetKeyDown(KeyCode.C)) { AccionBotonTeclaEscribe("c"); }
            if (Input.GetKeyDown(KeyCode.B)) { AccionBotonTeclaEscribe("b"); }
            if (Input.GetKeyDown(KeyCode.N)) { AccionBotonTeclaEscribe("n"); }
            if (Input.GetKeyDown(KeyCode.M)) { AccionBotonTeclaEscribe("m"); }
            if (Input.GetKeyDown(KeyCode.Space)) { AccionBotonTeclaEscribe(" "); }

        }

        //Sirve para detectar los controles conectados en el menu
        if (valoresCargados)
        {
            // Refreshes controlesConectados from m_controladorSofa every frame, so
            // AccionBotonControles always cycles over the devices present at the time of the
            // press.
            ControlesDetectados();
        }

        // While the controls screen is showing, any key or any button of the Rewired player ends
        // the wait early. The 13-second coroutine is stopped and the scene reload starts at once.
        // Clearing mostrandoControles makes sure the reload is started only once.
        if (mostrandoControles)
        {
            if (Input.anyKeyDown || m_controladorSofa.player.GetAnyButtonDown())
            {
                if (mostrandoControlesAntesDeEmpezar != null)
                    StopCoroutine(mostrandoControlesAntesDeEmpezar);
                StartCoroutine(DestruirGameManagerYCargarInicio());
                mostrandoControles = false;
            }
            // In VR, the hand triggers or the camera-change input also skip the screen. Any
            // exception thrown while reading those inputs is swallowed, so the per-frame loop
            // keeps running.
            if (!Config.juegoSinVR)
            {
                try { 
                if (m_controladorSofa.controlesJugadorSofa.triggerSensorDer || m_controladorSofa.controlesJugadorSofa.triggerSensorIzq || m_controladorSofa.controlesJugadorSofa.cambioCamara)
                {
                    if (mostrandoControlesAntesDeEmpezar != null)
                        StopCoroutine(mostrandoControlesAntesDeEmpezar);
                    StartCoroutine(DestruirGameManagerYCargarInicio());
                    mostrandoControles = false;
                }
                }catch (Exception) { }
            }

        }


        #region comprobadorDeLaser

        // When a wheel is present with neither hand sensor, the menu pointer moves to the head.
        // When that setup ends, cabinet mode with sensors is started if a sensor is now present.
        // Otherwise the cabinet is hidden and the sofa is restored. In either case the head laser
        // is hidden.
        if (m_controladorSofa.volante.existe && !m_controladorSofa.senDer.existe && !m_controladorSofa.senIzq.existe)
        {
            if (laserEnCabeza == false)
            {
                laserEnCabeza = true;
                StartCoroutine(laserCabeza());


            }
        }
        else
        {
            if (laserEnCabeza == true)
            {
                if (m_controladorSofa.senDer.existe || m_controladorSofa.senIzq.existe)
                {
                    ModoArcadeConSensor();
                }
                else
                {
                    recreativa.SetActive(false);
                    m_controladorSofa.ApagarEncenderSofa(true);
                }
                laserMenuArcadeCabeza.gameObject.SetActive(false);
                laserEnCabeza = false;
            }
        }
        #endregion

    }
    public Transform laserMenuArcadeDerecho;
    public Transform laserMenuArcadeIzquierdo;
    public Transform laserMenuArcadeCabeza;

    /// <summary>
    /// Parents the head laser to the sofa camera with a fixed local offset and tilt, then starts
    /// cabinet mode. All of the work happens before the first yield, which exists only so Update
    /// can start it with StartCoroutine.
    /// </summary>
    IEnumerator laserCabeza()
    {
        laserMenuArcadeCabeza.gameObject.SetActive(true);
        laserMenuArcadeCabeza.parent = m_controladorSofa.camera;
        laserMenuArcadeCabeza.localPosition = new Vector3(0.008f, -0.204f, 0.072f);
        laserMenuArcadeCabeza.localEulerAngles = new Vector3(-12.3f, 6.537f, 0.521f);
        ModoArcadeConSensor();
        yield return null;
    }





    /// <summary>
    /// Chooses the first screen. When the game was launched from the arcade menu and the last
    /// launch was not the beginner preset, the full menu opens and all saved values are loaded.
    /// Otherwise the selection panel is shown. Private-server settings, input detection and a
    /// player name given on the command line are then applied.
    /// </summary>
    void Start()
    {

        if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
        {
            // The default of 1 counts a missing key as a beginner run. On a first launch from the
            // arcade menu the selection panel is therefore shown instead of the full menu.
            carreraRapidaNoobs = PersistentDataManager.GetInt("CarreraRapidaNoobs", 1) == 1;
        }

        if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades && !carreraRapidaNoobs)
        {
            canvasNormal.SetActive(true);
            panelSeleccion.SetActive(false);
            m_controladorSofa.tecaldoFuncional = false;

            CargarValoresMenu();

        }
        else
        {
            canvasNormal.SetActive(false);
            panelSeleccion.SetActive(true);
        }
        Progreso.PlayerProgreso.instance.servidorPrivado = PersistentDataManager.GetInt("servidorPrivado", 0) == 1;
        // The row three parents above the IP text is shown only while the private-server option is
        // on. AccionBotonServidorPrivado toggles the same object.
        inputIp.transform.parent.parent.parent.gameObject.SetActive(Progreso.PlayerProgreso.instance.servidorPrivado);
        text_Servidor.text = Progreso.PlayerProgreso.instance.servidorPrivado ? "Local Photon Server" : "Default multiplayer server";
        Progreso.PlayerProgreso.instance.ipServidorPrivado = PersistentDataManager.GetString("IPServidorPrivado","192.168.1.100");
        Progreso.PlayerProgreso.instance.puertoServidorPrivado = PersistentDataManager.GetInt("PortServidorPrivado",5055);

        // The IP field holds host and port joined by ':', for example "X:5055". PararListenind and
        // AceptarTecladoNumerico split on ':' to read both parts back.
        inputIp.text = Progreso.PlayerProgreso.instance.ipServidorPrivado +":"+ Progreso.PlayerProgreso.instance.puertoServidorPrivado;

        Config.inputMenu = Config.InputEnMenu.Puntero;
        //Deteccion de mandos
        controlesConectados = new bool[7];
       
        // Fills controlesConectados, picks Config.configInput from the saved choice or the device
        // priority, and renders the controls label without changing it.
        CargarControles();
        manoVirtual = PersistentDataManager.GetInt("RotacionManoVirtualArcade", 1) == 1;
        Cursor.visible = true;


        // An argument containing "playername" anywhere in it makes the next argument the player
        // name. For example "-playername RACER" saves "RACER" under NombreArcade and sends it to
        // PlayerProgreso. If the marker appears more than once, the last name wins.
        string[] args = System.Environment.GetCommandLineArgs();

        var cogerNombre = false;
        foreach (string arg in args)
        {
            if (cogerNombre)
            {
                PersistentDataManager.SetString("NombreArcade", arg);
                PlayerProgreso.instance.SetNombreDelJugador(arg);
                cogerNombre = false;
            }
            if (arg.Contains("playername"))
            {
                cogerNombre = true;
            }
        }
    }



    /// <summary>
    /// CargarControles runs again the first time the options panel is entered through
    /// MovimientoPaneles, so the device list is fresh when the player reaches it.
    /// </summary>
    bool primeraVezEnOpciones = false;
    /// <summary>
    /// Reloads every saved menu value and calls each option handler with inicio set to true. That
    /// redraws labels and recommendation icons without stepping the value. It is called from Start
    /// and IniciarPorMenuArcade before the full menu is shown.
    /// </summary>
    public void CargarValoresMenu()
    {
        valoresCargados = true;
        cocheElegido = (Coches)PersistentDataManager.GetInt("CochePersonal", 0);
        MostrarCarroceria();
        controlesConectados = new bool[7];

        // Highlights and marks the car button whose numCoche equals the saved car. Buttons already
        // marked by an earlier call are not cleared here.
        for (int i = 0; i < coches.Length; i++)
        {
            if (coches[i].numCoche == (int)cocheElegido)
            {
                coches[i].SetFocus(true);
                coches[i].seleccionado = true;
            }
        }

        nombreJugador = PersistentDataManager.GetString("NombreArcade", "PLAYER");
        text_nombre.text = nombreJugador;
        matriculaJugador = PersistentDataManager.GetString("Matricula", "TK");
        text_matricula.text = matriculaJugador;

        // Hides the placeholder when the field has text.
        if (text_nombre.text.Length != 0)
        {
            VaciarPlaceolder(0);
        }
        else
        {
            PonerPlaceHolder(0);
        }
        if (text_matricula.text.Length != 0)
        {
            VaciarPlaceolder(1);
        }
        else
        {
            PonerPlaceHolder(0);
        }

        // The pattern from here on is to read a persisted value into Config or a field, then call
        // the matching Accion handler with true so the label and icons reflect it.
        m_controladorTeclado.Inicializar();
        estadoVR = PersistentDataManager.GetInt("valorInicialVr", 1) == 1;
        AccionBotonVR(true);
        Config.efectoVignette = PersistentDataManager.GetInt("EfectoVignette", 1) == 1;
        AccionBotonEV(true);
        // Auto-respawn is stored through PlayerPrefs rather than PersistentDataManager, with 2 as
        // the default. AccionBotonRespawnAutomatico writes it back through PlayerPrefs as 0 to 3.
        Config.hacerRespawnsALaMinimaQueFalle = (Config.TipoRespawn)PlayerPrefs.GetInt("respawnAutomatico", 2);
        AccionBotonRespawnAutomatico(true);
        // The default camera is 1 (third person) without VR and 2 (cabinet view) with VR. A saved
        // 2 is lowered to 1 by AccionBotonCamara when VR is off.
        tipoCamara = PersistentDataManager.GetInt("tipoCamara", Config.juegoSinVR ? 1 : 2);
        AccionBotonCamara(true);
        CargarControles();
        manoVirtual = PersistentDataManager.GetInt("RotacionManoVirtualArcade", 1) == 1;
        Config.modoZurdo = PersistentDataManager.GetInt("valorInicialModoZurdo", 0) == 1;
        AccionBotonZurdo(true);
        // The saved circuit list is comma-separated indexes. For example "3,7" gives
        // circuitosLista [3, 7] with buttons 3 and 7 focused and selected. The empty default
        // splits into a single "" entry, whose parse throws and is skipped by the catch, so the
        // list stays empty.
        string[] cadena_aux = PersistentDataManager.GetString("CircuitosSeleccionadosCarreraRapida", "").Split(new char[] { ',' });

        circuitosLista = new List<int>();
        circuitosBotonLista.Clear();
        for (int i = 0; i < cadena_aux.Length; i++)
        {
            try
            {
                circuitosLista.Add(int.Parse(cadena_aux[i]));

                circuitosBotonLista.Add(circuitos[int.Parse(cadena_aux[i])]);
                circuitos[int.Parse(cadena_aux[i])].SetFocus(true);
                circuitos[int.Parse(cadena_aux[i])].seleccionado = true;

            }
            catch (System.Exception)
            {
            }
        }

        MontarTextoCircuitosSeleccionados();

        // One character per power-up button, where '1' means selected, and the default selects all
        // nine. For example "101000000" selects buttons 0 and 2. Button index i is cast to
        // Powerup.TipoPowerup i, so the button order must match that enum, and the string must be
        // at least as long as powerups.
        string powerUpCad = PersistentDataManager.GetString("powerUpsCarreraRapida", "111111111");
        powerUpsLista.Clear();
        powerUpsBotonLista.Clear();
        for (int i = 0; i < powerups.Length; i++)
        {
            powerups[i].Inicializar(false);
            if (powerUpCad[i] == '1')
            {
                powerUpsLista.Add((Powerup.TipoPowerup)i);
                powerUpsBotonLista.Add(powerups[i]);
                powerups[i].SetSeleccionado(true);
                powerups[i].seleccionado = true;
            }
        }
        // The fusion toggle is stored as 1 or 0. Its visual is the permitirFusiones object, shown
        // while fusions are on.
        fusiones = PersistentDataManager.GetInt("QuieroFusiones", 1) == 1;
        permitirFusiones.SetActive(fusiones);

        // Difficulty 0, 1 or 2. AccionBotonDificultad renders it, and AplicarTodosLosDatos turns
        // it into Config.dificultadIA.
        Config.dificultadCircuito = PersistentDataManager.GetInt("dificultadArcade", 0);
        AccionBotonDificultad(true);

        Progreso.PlayerProgreso.instance.rampaDinamicas = (PlayerProgreso.EstadoRampasDinamicas)PersistentDataManager.GetInt("RampasDinamicas", 1);
        AccionBotonRampasDinamicas(true);

        // Circuit scale, where 2 is the giant layout and 1 the normal one. The default of 2 starts
        // the menu on the giant layout.
        Progreso.PlayerProgreso.instance.escalaCircuito = PersistentDataManager.GetFloat("CircuitosGigantes", 2);
        AccionBotonCaminosGrandes(true);

        // A versionPunArcade other than -1 or 0 is a room code from an earlier join and is shown
        // again. Otherwise versionPun is shown. When versionPun is still 0 a new one is generated
        // and versionPunArcade is reset to -1. For example, with both at 0 a fresh code is
        // generated and displayed.
        if (Progreso.PlayerProgreso.instance.versionPunArcade != -1  && Progreso.PlayerProgreso.instance.versionPunArcade != 0 )
        {
            codigoAmigo.text = Progreso.PlayerProgreso.instance.versionPunArcade.ToString();
            inputCodigoAmigo.text = Progreso.PlayerProgreso.instance.versionPunArcade.ToString();
            texto_tecladoNumerico.text = "";
            numeroUnirseAmigo = Progreso.PlayerProgreso.instance.versionPunArcade;
        }
        else
        {
            if (Progreso.PlayerProgreso.instance.versionPun == 0)
            {
                Progreso.PlayerProgreso.instance.versionPunArcade = -1;
                Progreso.PlayerProgreso.instance.versionPun = PhotonNetwork.GenerarVersionPUN();
            }         
            codigoAmigo.text = Progreso.PlayerProgreso.instance.versionPun.ToString();
            inputCodigoAmigo.text = Progreso.PlayerProgreso.instance.versionPun.ToString();
            texto_tecladoNumerico.text = "";
            numeroUnirseAmigo = Progreso.PlayerProgreso.instance.versionPun;
        }
        // Restores the last player count, 4 by default, which highlights button index 2.
        SeleccionarNumeroMaximoJugadores(PersistentDataManager.GetInt("NumeroJugadoresPartidaAnterior", 4));

    }
    /// <summary>
    /// Each time the object is enabled, a three-second delayed camera switch is started.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(esperamosParaActivarLaCamara());
    }
    /// <summary>
    /// After three seconds the sofa view is turned back on unless cabinet mode was activated in the
    /// meantime, and camara1 is shown in either case.
    /// </summary>
    IEnumerator esperamosParaActivarLaCamara()
    {
        yield return new WaitForSeconds(3f);
        if (!arcadeActivado)
        {
            m_controladorSofa.ApagarEncenderSofa(true);
        }
        camara1.gameObject.SetActive(true);
    }


    /// <summary>
    /// Defers the switch to cabinet mode to a coroutine, so callers return at once.
    /// </summary>
    public void ModoArcadeConSensor()
    {
        StartCoroutine(porSiAcasoElLaserNoSeEnciende());
    }
    /// <summary>
    /// Switches to cabinet mode in two timed steps. After one second the camera is repositioned,
    /// the cabinet is shown, the sofa is turned off and its keyboard is disabled. For each hand
    /// sensor present, the controller's own laser is hidden and the menu laser is placed at its
    /// parent and local pose. After one more second the controller's laser reference is pointed at
    /// the menu laser.
    /// </summary>
    IEnumerator porSiAcasoElLaserNoSeEnciende()
    {
        yield return new WaitForSeconds(1f);

        arcadeActivado = true;
        m_controladorSofa.RecolocarCamara(false);
        recreativa.SetActive(true);
        m_controladorSofa.ApagarEncenderSofa(false);
        m_controladorSofa.tecaldoFuncional = false;

        #region asignarManos
        if (m_controladorSofa.senDer.existe)
        {
            if (m_controladorSofa.controlesJugadorSofa.puntoLaserDerecho)
            {
                laserMenuArcadeDerecho.gameObject.SetActive(true);
                // Hides the controller's own laser so only the menu laser is visible at that pose.
                m_controladorSofa.controlesJugadorSofa.puntoLaserDerecho.gameObject.SetActive(false);
                laserMenuArcadeDerecho.parent = m_controladorSofa.controlesJugadorSofa.puntoLaserDerecho.parent;
                laserMenuArcadeDerecho.localPosition = m_controladorSofa.controlesJugadorSofa.puntoLaserDerecho.transform.localPosition; ;
                laserMenuArcadeDerecho.localRotation = m_controladorSofa.controlesJugadorSofa.puntoLaserDerecho.transform.localRotation; ;
                arcadeActivadoSensores = true;
            }
        }
        if (m_controladorSofa.senIzq.existe)
        {
            if (m_controladorSofa.controlesJugadorSofa.puntoLaserIzquierdo)
            {
                laserMenuArcadeIzquierdo.gameObject.SetActive(true);
                m_controladorSofa.controlesJugadorSofa.puntoLaserIzquierdo.gameObject.SetActive(false);
                laserMenuArcadeIzquierdo.parent = m_controladorSofa.controlesJugadorSofa.puntoLaserIzquierdo.parent;
                laserMenuArcadeIzquierdo.localPosition = m_controladorSofa.controlesJugadorSofa.puntoLaserIzquierdo.transform.localPosition; ;
                laserMenuArcadeIzquierdo.localRotation = m_controladorSofa.controlesJugadorSofa.puntoLaserIzquierdo.transform.localRotation; ;
                arcadeActivadoSensores = true;
            }
        }
        #endregion
        // The second wait comes before the controller's laser references are reassigned. Until
        // then the controller still refers to its own, now hidden, laser.
        yield return new WaitForSeconds(1f);

        if (m_controladorSofa.senDer.existe)
        {
            laserMenuArcadeDerecho.gameObject.SetActive(true);
            m_controladorSofa.controlesJugadorSofa.puntoLaserDerecho = laserMenuArcadeDerecho;
        }
        if (m_controladorSofa.senIzq.existe)
        {
            laserMenuArcadeIzquierdo.gameObject.SetActive(true);
            m_controladorSofa.controlesJugadorSofa.puntoLaserIzquierdo = laserMenuArcadeIzquierdo;
        }
    }
    IEnumerator esperaParaSeguir()
    {
        yield return new WaitForSeconds(2);
    }


    #region MOVIMIENTO_PANELES
    //FLECHAS MOVIMIENTO MENU X paneles
    public GameObject flechaDerecha;
    public GameObject flechaIzquierda;
    /// <summary>
    /// The right arrow is shown only on the car panel. Every other panel shows only the left arrow.
    /// </summary>
    public void GestionFlechasMovimiento()
    {
        if (panelActual == Paneles.coches)
        {
            flechaDerecha.SetActive(true);
            flechaIzquierda.SetActive(false);
        }
        else
        {
            flechaDerecha.SetActive(false);
            flechaIzquierda.SetActive(true);
        }
    }

    /// <summary>
    /// Returns from the full menu to the selection panel, turning on cabinet mode if it is not
    /// already active. The trailing return has no effect.
    /// </summary>
    public void CerrarMenuArcadeYVovlerAlPanelInicio()
    {
        canvasNormal.SetActive(false);
        panelSeleccion.SetActive(true);
        if (!arcadeActivado)
        {
            ModoArcadeConSensor();
        }
        return;
    }
    /// <summary>
    /// The direction is true for right and false for left. The early exits come in this order:
    /// zombie panel, text listening, on-screen keyboard, numeric keypad. Each one consumes the
    /// press without moving. Left on the car panel leaves for the selection panel. Any other press
    /// hides the current panel and shows the neighbouring one, then re-syncs the text fields from
    /// the stored values.
    /// </summary>
    public void MovimientoPaneles(bool direccion)
    {
        if (panelClienteZombi)
        {
            abrirCerrarModoZombi(false);
            return;
        }
        //si direccion true Derecha si false Izquierda
        if (listeningTextoIniciado)
        {
            PararListenind();
            return;
        }
        if (Teclado.activeInHierarchy)
        {
            CerrarTeclado();
            return;
        }
        if (tecladoNumerico.activeInHierarchy)
        {
            CerrarTecladoNumerico();
            return;
        }
        if (panelActual == Paneles.coches && direccion == false)
        {
            canvasNormal.SetActive(false);
            panelSeleccion.SetActive(true);
            if (!arcadeActivado)
            {
                ModoArcadeConSensor();
            }
        }
        else
        {
            paneles[(int)panelActual].SetActive(false);
            if (direccion)
            {
                // There is no range check here, so callers must keep panelActual between coches
                // and partida.
                panelActual++;
            }
            else
            {
                panelActual--;
            }
            paneles[(int)panelActual].SetActive(true);

            GestionFlechasMovimiento();

            // Shows the parsed friend code rather than the raw text. A code that failed to parse
            // shows as "0".
            inputCodigoAmigo.text = numeroUnirseAmigo.ToString();

            text_nombre.text = nombreJugador;
            text_matricula.text = matriculaJugador;


            if (text_nombre.text.Length != 0)
            {
                VaciarPlaceolder(0);
            }
            else
            {
                PonerPlaceHolder(0);
            }
            if (text_matricula.text.Length != 0)
            {
                VaciarPlaceolder(1);
            }
            else
            {
                PonerPlaceHolder(0);
            }
        }

        // Re-detects devices only on the first arrival at the options panel in this menu session.
        if(!primeraVezEnOpciones && panelActual == Paneles.opciones)
        {
            CargarControles();

            primeraVezEnOpciones = true;
        }
    }

    #endregion
    #region AccionesPaneles
    /// <summary>
    /// Commits any field being edited, then stores the car and updates the team emblem. Button
    /// highlighting is handled by the buttons and DesmarcarCocheSeleccionado.
    /// </summary>
    public void ElegirCoche(int numero)
    {
        PararListenind();
        cocheElegido = (Coches)numero;
        MostrarCarroceria();
    }
    /// <summary>
    /// Maps the three variants of each car to one emblem sprite index in escuderias, 0 to 9. A car
    /// value not listed in the switch leaves the current emblem unchanged.
    /// </summary>
    void MostrarCarroceria()
    {
        switch (cocheElegido)
        {
            case Coches.punRedbul:
            case Coches.punHrcBrireRo:
            case Coches.punMeridianoBrireRo:
                escuderiaSeleccionada.sprite = escuderias[0].GetComponent<Image>().sprite;
                break;
            case Coches.punFerrari:
            case Coches.punHrcFerrari:
            case Coches.punMeridianoFerrari:
                escuderiaSeleccionada.sprite = escuderias[1].GetComponent<Image>().sprite;
                break;

            case Coches.punMercedes:
            case Coches.punHrcMercedes:
            case Coches.punMeridianoMercedes:
                escuderiaSeleccionada.sprite = escuderias[2].GetComponent<Image>().sprite;
                break;
            case Coches.punAlpha:
            case Coches.punHrcAlpha:
            case Coches.punMeridianoAlpha:
                escuderiaSeleccionada.sprite = escuderias[3].GetComponent<Image>().sprite;
                break;
            case Coches.punAstonmartin:
            case Coches.punHrcAstonMartin:
            case Coches.punMeridianoAstonmartin:
                escuderiaSeleccionada.sprite = escuderias[4].GetComponent<Image>().sprite;
                break;
            case Coches.punMcLaren:
            case Coches.punHrcMclaren:
            case Coches.punMeridianoMclaren:
                escuderiaSeleccionada.sprite = escuderias[5].GetComponent<Image>().sprite;
                break;
            case Coches.punRacingPoint:
            case Coches.punHrcRacingPoint:
            case Coches.punMeridianoRacingPoint:
                escuderiaSeleccionada.sprite = escuderias[6].GetComponent<Image>().sprite;
                break;
            case Coches.punRenault:
            case Coches.punHrcRenault:
            case Coches.punMeridianoRenault:
                escuderiaSeleccionada.sprite = escuderias[7].GetComponent<Image>().sprite;
                break;
            case Coches.punAlfaRomeo:
            case Coches.punHrcAlfaRomeo:
            case Coches.punMeridianoAlfaRomeo:
                escuderiaSeleccionada.sprite = escuderias[8].GetComponent<Image>().sprite;
                break;
            case Coches.punHaas:
            case Coches.punHrcHaas:
            case Coches.punMeridianoHaas:
                escuderiaSeleccionada.sprite = escuderias[9].GetComponent<Image>().sprite;
                break;
        }
    }
    /// <summary>
    /// Clears the selected flag and focus on every car button, so the next ElegirCoche call starts
    /// from a clean set.
    /// </summary>
    public void DesmarcarCocheSeleccionado()
    {
        for (int i = 0; i < coches.Length; i++)
        {
            coches[i].seleccionado = false;
            coches[i].SetFocus(false);
        }
    }
    #endregion
    #region AccionesTeclados
    /// <summary>
    /// Copies the on-screen text into nombreJugador and matriculaJugador first, so the keyboard
    /// starts from the current values. It hides the panel arrows and the close button while the
    /// keyboard is open, and CerrarTeclado restores them. The title is the localized name label for
    /// 0 and the plate label for any other value.
    /// </summary>
    public void AbrirTeclado(int teclado)
    {
        PararListenind();
        nombreJugador = text_nombre.text;
        matriculaJugador = text_matricula.text;

        Teclado.SetActive(true);
        m_controladorTeclado.AbrirTeclado(teclado);
        flechaDerecha.SetActive(false);
        flechaIzquierda.SetActive(false);
        cerrarPanel1.SetActive(false);


        if (teclado == 0)
        {
            titutloTeclado.text = LanguageManager.instance.DameTexto("#NombreJugador");

        }
        else
        {
            titutloTeclado.text = LanguageManager.instance.DameTexto("#Matricula");

        }

    }
    /// <summary>
    /// Commits the previous field, then starts listening on the new one. Fields 2 and 3 listen on
    /// the numeric path and 0 and 1 on the text path. ultimoCaso is set too, so
    /// AccionIntroducirElId knows whether it is editing the IP (3) or the friend code.
    /// </summary>
    public void IniciarListening(int numeroTexto)
    {
        PararListenind();
        numTeclado = numeroTexto;

        ultimoCaso = numeroTexto;

        if(numTeclado == 2 || numTeclado == 3)
        {
            tecladoNumerosActivado = true;
        }
        else
        {
            listeningTextoIniciado = true;
        }
        
        EfectoTextoSeleccionado(true, numTeclado);
    }
    /// <summary>
    /// Ends editing of the field in numTeclado. Its listening flag is cleared, the IP is committed
    /// when numTeclado is 3, and EfectoTextoSeleccionado(false) restores and persists the field.
    /// numTeclado itself is not reset, so a later call commits the same field again.
    /// </summary>
    public void PararListenind()
    {

        if (numTeclado == 2 || numTeclado == 3)
        {
            tecladoNumerosActivado = false;
        }
        else
        {
            listeningTextoIniciado = false;
        }


        // An IP field with ':' is split into host and port, both stored in PlayerProgreso and
        // saved. For example "X:5056" gives host "X" and port 5056. Text without ':' is cleared
        // from the field, and the stored values are left unchanged.
        if (numTeclado == 3)
        {
            var cad = inputIp.text.Split(':');
            if (cad.Length > 1)
            {
                Progreso.PlayerProgreso.instance.ipServidorPrivado = cad[0];
                // TryParse writes 0 when the port part is not a number, so "X:abc" saves port 0.
                int.TryParse(cad[1], out Progreso.PlayerProgreso.instance.puertoServidorPrivado);
                PersistentDataManager.SetString("IPServidorPrivado",Progreso.PlayerProgreso.instance.ipServidorPrivado);
                PersistentDataManager.SetInt("PortServidorPrivado",Progreso.PlayerProgreso.instance.puertoServidorPrivado);

            }
            else
            {
                inputIp.text = "";
            }
        }

        // Clears the numeric buffer so the next numeric edit starts empty.
        texto_tecladoNumerico.text = "";
        EfectoTextoSeleccionado(false, numTeclado);
    }

    Coroutine AnimacionCursor;
    [SerializeField] AnimationCurve animacionCursor;
    /// <summary>
    /// Loops for as long as the coroutine runs, raising the icon's alpha by the frame time and
    /// wrapping past 1 back to 0. The result is a one-second fade-in that repeats. At 60 fps the
    /// alpha rises by about 0.0167 per frame.
    /// </summary>
    IEnumerator opacidad(Image tIcono)
    {
        float t = 0;
        while (true)
        {

            if (t > 1)
                t = 0;
            tIcono.color = new Color(tIcono.color.r, tIcono.color.g, tIcono.color.b,t);
            t += Time.deltaTime;
            yield return null;
        }
    }
    public Image cursorNombre;
    public Image cursorMatricula;
    public Image cursorCodigoAmigo;
    public Image cursorIp;
    public TextMeshProUGUI placeholderNombre;
    public TextMeshProUGUI placeholderMatricula;
    public TextMeshProUGUI placeholderId;

    public Image recomendadoEV;
    public Image noRecomendadoEV;
    public Image recomendadoRA;
    public Image noRecomendadoRA;
    public Image recomendadoCamara;
    public Image noRecomendadoCamara;
    /// <summary>
    /// With estado true the field is cleared, its frame is tinted light blue, its cursor is shown
    /// and its placeholder is hidden. With estado false an empty field is restored from the stored
    /// value, text fields are saved and numeric ones parsed, and the frame is reset to white. The
    /// texto argument uses the same numbering as numTeclado.
    /// </summary>
    public void EfectoTextoSeleccionado(bool estado, int texto)
    {
        if (estado)
        {
            switch (texto)
            {
                //Nombre jugador
                case 0:
                            // The previous name stays in nombreJugador, so leaving the field
                            // without typing restores it in the estado-false branch.
                            text_nombre.text = "";
                    text_nombre.transform.parent.parent.GetComponent<Image>().color = new Color(0.75f, 0.8f, 1);
                    cursorNombre.gameObject.SetActive(true);
                    if (AnimacionCursor != null)
                    {
                        StopCoroutine(opacidad(cursorNombre));  
                    }
                    else
                    {
                    AnimacionCursor = StartCoroutine(opacidad(cursorNombre));

                    }
                    VaciarPlaceolder(texto);

                    break;
                //Matrícula
                case 1:
                    text_matricula.text = "";
                    text_matricula.transform.parent.parent.GetComponent<Image>().color = new Color(0.75f, 0.8f, 1);
                    cursorMatricula.gameObject.SetActive(true);
                    if (AnimacionCursor != null)
                    {
                        StopCoroutine(opacidad(cursorMatricula));
                    }
                    else
                    {
                        AnimacionCursor = StartCoroutine(opacidad(cursorMatricula));

                    }
                    VaciarPlaceolder(texto);

                    break;
                //Codigo Amigo
                case 2:
                    inputCodigoAmigo.text = "";
                    inputCodigoAmigo.transform.parent.parent.GetComponent<Image>().color = new Color(0.75f, 0.8f, 1);
                    cursorCodigoAmigo.gameObject.SetActive(true);
                    if (AnimacionCursor != null)
                    {
                        StopCoroutine(opacidad(cursorCodigoAmigo));
                    }
                    else
                    {
                        AnimacionCursor = StartCoroutine(opacidad(cursorCodigoAmigo));

                    }
                    // The numeric buffer mirrors the field that was just cleared, so typing starts
                    // from an empty string.
                    texto_tecladoNumerico.text = inputCodigoAmigo.text;
                    VaciarPlaceolder(texto);

                    break;
                //Ip servidor
                case 3:
                    inputIp.text = "";
                    inputIp.transform.parent.parent.GetComponent<Image>().color = new Color(0.75f, 0.8f, 1);
                    cursorIp.gameObject.SetActive(true);
                    if (AnimacionCursor != null)
                    {
                        StopCoroutine(opacidad(cursorIp));
                    }
                    else
                    {
                        AnimacionCursor = StartCoroutine(opacidad(cursorIp));

                    }
                    texto_tecladoNumerico.text = inputIp.text;
                    VaciarPlaceolder(texto);
                    break;
                default:
                    break;

            }
        }
        else
        {
            switch (texto)
            {
                //Nombre jugador
                case 0:
                    // An empty name on leave falls back to the stored name. Whatever remains is
                    // saved under NombreArcade.
                    if (text_nombre.text == "")
                    {
                        text_nombre.text = nombreJugador;
                    }

                    nombreJugador = text_nombre.text;
                    PersistentDataManager.SetString("NombreArcade", nombreJugador);
                    text_nombre.transform.parent.parent.GetComponent<Image>().color = new Color(1, 1, 1);
                    cursorNombre.gameObject.SetActive(false);

                    break;
                //Matricula
                case 1:
                    // Same fallback for the plate, saved under Matricula.
                    if (text_matricula.text == "")
                    {
                        text_matricula.text = matriculaJugador;
                    }
                    matriculaJugador = text_matricula.text;
                    PersistentDataManager.SetString("Matricula", matriculaJugador);
                    text_matricula.transform.parent.parent.GetComponent<Image>().color = new Color(1, 1, 1);
                    cursorMatricula.gameObject.SetActive(false);
                    break;
                //Codigo amigo
                case 2:
                    // Parses the code for the join buttons. Empty or non-numeric text gives 0, and
                    // "123" gives 123. An empty field then displays a single space.
                    int.TryParse(inputCodigoAmigo.text,out numeroUnirseAmigo);
                    if (inputCodigoAmigo.text == "")
                    {

                        inputCodigoAmigo.text = " ";
                    }

                    inputCodigoAmigo.transform.parent.parent.GetComponent<Image>().color = new Color(1, 1, 1);
                    cursorCodigoAmigo.gameObject.SetActive(false);
                    texto_tecladoNumerico.text = inputCodigoAmigo.text;

                    break;
                //Ip servidor
                case 3:
                    // Parses the IP text into numeroIp. TryParse fails on text containing dots or
                    // ':' and then leaves 0. An empty field displays a single space.
                    int.TryParse(inputIp.text, out numeroIp);
                    if (inputIp.text == "")
                    {
                        inputIp.text = " ";
                    }
                    inputIp.transform.parent.parent.GetComponent<Image>().color = new Color(1, 1, 1);
                    cursorIp.gameObject.SetActive(false);
                    texto_tecladoNumerico.text = inputIp.text;

                    break;
                default:
                    break;


            }
        }

    }
    /// <summary>
    /// Hides the placeholder of the given field. Fields 2 and 3 share placeholderId.
    /// </summary>
    public void VaciarPlaceolder(int num)
    {
        switch (num)
        {
            case 0:
                placeholderNombre.text = "";

                break;
            case 1:
                placeholderMatricula.text = "";
                break;
            case 2:
                placeholderId.text = "";

                break;
            case 3:
                placeholderId.text = "";

                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Restores the default placeholder: "PLAYER" for the name, "TK" for the plate, "XXXXX" for the
    /// code. There is no case for 3.
    /// </summary>
    public void PonerPlaceHolder(int num)
    {
        switch (num)
        {
            case 0:
                placeholderNombre.text = "PLAYER";

                break;
            case 1:
                placeholderMatricula.text = "TK";

                break;
            case 2:
                placeholderId.text = "XXXXX";

                break;

            default:
                break;
        }
    }
    /// <summary>
    /// Undoes what AbrirTeclado hid. The close button comes back and the arrows are redrawn for the
    /// current panel.
    /// </summary>
    public void CerrarTeclado()
    {
        cerrarPanel1.SetActive(true);
        GestionFlechasMovimiento();
        Teclado.SetActive(false);
    }
    #endregion

    #region AccionesOpciones
    #region VR
    /// <summary>
    /// With inicio false the VR flag flips and is saved. In both cases the label is redrawn.
    /// Turning VR off re-renders the camera option with inicio true, which lowers mode 2 to 1, and
    /// hides the vignette row, which only matters in VR.
    /// </summary>
    public void AccionBotonVR(bool inicio = false)
    {
        PararListenind();
        if (!inicio)
        {
            estadoVR = !estadoVR;
            PersistentDataManager.SetInt("valorInicialVr", estadoVR ? 1 : 0);
        }
        text_vr.text ="VR: "+LanguageManager.instance.DameTexto(estadoVR? "#yes":"#no");
        if (!estadoVR)
        {
            AccionBotonCamara(true);
            text_EfectoVignette.transform.parent.parent.gameObject.SetActive(false);
        }
        else
            text_EfectoVignette.transform.parent.parent.gameObject.SetActive(true);

    }
    #endregion

    #region EfectoViñeta
    /// <summary>
    /// Flips Config.efectoVignette when not initializing. The value is saved later, in
    /// AplicarTodosLosDatos. The recommended icon shows while the effect is on and the
    /// not-recommended icon while it is off, and the motion-sickness warning is then re-evaluated.
    /// </summary>
    public void AccionBotonEV(bool inicio = false)
    {
        PararListenind();
        if (!inicio)
        {
            Config.efectoVignette = !Config.efectoVignette;
        }
        if (Config.efectoVignette)
        {
            recomendadoEV.gameObject.SetActive(true);
            noRecomendadoEV.gameObject.SetActive(false);
        }
        else
        {
            recomendadoEV.gameObject.SetActive(false);
            noRecomendadoEV.gameObject.SetActive(true);
        }

        text_EfectoVignette.text = LanguageManager.instance.DameTexto("#EfectoVignette") + " : "+LanguageManager.instance.DameTexto(Config.efectoVignette ? "#yes" : "#no");
        MostrarMareoOpcionesAvanzadas();
    }

    #endregion
    #region respawnAuto
    /// <summary>
    /// Steps through No, Low, High, Max and back to No. Each case writes its own value, 0 to 3, to
    /// PlayerPrefs and sets the icons: No shows the not-recommended icon, Max the recommended one,
    /// and Low and High neither.
    /// </summary>
    public void AccionBotonRespawnAutomatico(bool inicio = false)
    {
        PararListenind();
        if (!inicio)
        {
            Config.hacerRespawnsALaMinimaQueFalle++;
            // The comparison goes through int casts. Stepping past Max wraps to No.
            if ((int)Config.hacerRespawnsALaMinimaQueFalle > (int)Config.TipoRespawn.Max)
            {
                Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.No;
            }
        }

        switch (Config.hacerRespawnsALaMinimaQueFalle)
        {
            case Config.TipoRespawn.No:
                text_autoRespawn.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", text_autoRespawn, false, false) + ": " + LanguageManager.instance.DameTexto("#no", text_autoRespawn, false, false).ToUpper();
                PlayerPrefs.SetInt("respawnAutomatico", 0);
                
                recomendadoRA.gameObject.SetActive(false);
                noRecomendadoRA.gameObject.SetActive(true);
                break;
            case Config.TipoRespawn.Low:
                text_autoRespawn.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", text_autoRespawn, false, false) + ": " + LanguageManager.instance.DameTexto("#bajo", text_autoRespawn, false, false).ToUpper();
                PlayerPrefs.SetInt("respawnAutomatico", 1);
                
                recomendadoRA.gameObject.SetActive(false);
                noRecomendadoRA.gameObject.SetActive(false);
                break;
            case Config.TipoRespawn.High:
                text_autoRespawn.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", text_autoRespawn, false, false) + ": " + LanguageManager.instance.DameTexto("#alto", text_autoRespawn, false, false).ToUpper();
                PlayerPrefs.SetInt("respawnAutomatico", 2);
                
                recomendadoRA.gameObject.SetActive(false);
                noRecomendadoRA.gameObject.SetActive(false);
                break;
            case Config.TipoRespawn.Max:
                text_autoRespawn.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", text_autoRespawn, false, false) + ": " + LanguageManager.instance.DameTexto("#max", text_autoRespawn, false, false).ToUpper();
                PlayerPrefs.SetInt("respawnAutomatico", 3);
                
                recomendadoRA.gameObject.SetActive(true);
                noRecomendadoRA.gameObject.SetActive(false);
                break;
            default:
                break;
        }
        MostrarMareoOpcionesAvanzadas();


    }
    #endregion
    #region AccionBotonTipoCamara
    /// <summary>
    /// A saved mode 2 without VR is first lowered to 1. A press then cycles 0, 1, 2, 0, skipping 2
    /// when VR is off. For example, without VR 1 goes to 0, since 2 is replaced by 0. The value is
    /// saved later, in AplicarTodosLosDatos.
    /// </summary>
    public void AccionBotonCamara(bool inicio = false)
    {

        if (tipoCamara == 2 && !estadoVR)
        {
            tipoCamara = 1;
        }
        PararListenind();
        if (!inicio)
        {
            tipoCamara++;
            if (tipoCamara > 2)
            {
                tipoCamara = 0; 
            }
            if (tipoCamara == 2 && !estadoVR)
            {
                tipoCamara = 0;
            }
        }
        
        switch (tipoCamara)
        {
            case 0:
                text_camara.text = LanguageManager.instance.DameTexto("#View", text_camara, false, false) +": "+ LanguageManager.instance.DameTexto("#PrimeraPersona", text_camara, false, false);
                recomendadoCamara.gameObject.SetActive(false);
                noRecomendadoCamara.gameObject.SetActive(true);
                break;
            case 1:
                text_camara.text = LanguageManager.instance.DameTexto("#View", text_camara, false, false) + ": " + LanguageManager.instance.DameTexto("#TerceraPersona", text_camara, false, false);
                recomendadoCamara.gameObject.SetActive(false);
                noRecomendadoCamara.gameObject.SetActive(false);
                break;
            case 2:
                text_camara.text = LanguageManager.instance.DameTexto("#View", text_camara, false, false) + ": Recreativa";
                recomendadoCamara.gameObject.SetActive(true);
                noRecomendadoCamara.gameObject.SetActive(false);
                break;
            default:
                break;
        }
        MostrarMareoOpcionesAvanzadas();
    }

    /// <summary>
    /// Shows the motion-sickness warning on the options panel when VR is on and any of these holds:
    /// first-person camera, auto-respawn off, or vignette off. Without VR the warning is always
    /// hidden.
    /// </summary>
    void MostrarMareoOpcionesAvanzadas()
    {
        if (!estadoVR)
        {
            fondoMareo.SetActive(false);
            return;
        }
        if (tipoCamara == 0 || Config.hacerRespawnsALaMinimaQueFalle == Config.TipoRespawn.No || Config.efectoVignette == false )
        {
            fondoMareo.SetActive(true);
        }else
            fondoMareo.SetActive(false);

    }

    /// <summary>
    /// Shows the gameplay motion-sickness warning when VR is on and either the ramps move or the
    /// circuit scale is 1. Without VR it is hidden.
    /// </summary>
    void MostrarMareoGameplays()
    {
        if (!estadoVR)
        {
            fondoMareoGameplay.SetActive(false);
            return;
        }
        if (Progreso.PlayerProgreso.instance.rampaDinamicas == PlayerProgreso.EstadoRampasDinamicas.Moviendose  || Progreso.PlayerProgreso.instance.escalaCircuito == 1)
        {
            fondoMareoGameplay.SetActive(true);
        }
        else
            fondoMareoGameplay.SetActive(false);

    }
    #endregion

    #region ControlesOpciones
    public Image recomendadoCircuito;
    public Image noRecomendadoCircuito;
    /// <summary>
    /// Exit flag for the search loop in AccionBotonControles.
    /// </summary>
    bool controlDetectado;
    /// <summary>
    /// Selects the hand-rotation variant of the Sensores mode and is copied to
    /// Config.giroDetectadoPorRotacionDelMando. It is saved under RotacionManoVirtualArcade.
    /// </summary>
    bool manoVirtual;
    /// <summary>
    /// With inicio false the input mode advances to the next one whose device is connected.
    /// Sensores is visited twice: first with manoVirtual true, then, on the next press, with it
    /// false. The loop relies on the ConfigsInput order: ninguno wraps to teclado and MandoSixasis
    /// is skipped. Each mode is checked against its slot in controlesConectados. The result is
    /// saved and the label is redrawn.
    /// </summary>
    public void AccionBotonControles(bool inicio = false)
    {
        PararListenind();
        controlDetectado = false;
        if (!inicio)
        {
            // At Sensores with the virtual hand, a press switches to the joystick variant of
            // Sensores without advancing. Any other press re-enables manoVirtual and advances the
            // mode by one.
            if (Config.configInput == Config.ConfigsInput.Sensores && manoVirtual)
            {
                manoVirtual = false;
            }
            else
            {
                manoVirtual = true;
                Config.configInput++;
            }

            while (!controlDetectado)
            {

                if (Config.configInput == Config.ConfigsInput.ninguno)
                {
                    Config.configInput = Config.ConfigsInput.teclado;
                }
                if (Config.configInput == Config.ConfigsInput.MandoSixasis)
                {
                    Config.configInput++;
                }
                switch (Config.configInput)
                {
                    case Config.ConfigsInput.teclado:
                        if (controlesConectados[0])
                        {
                            controlDetectado = true;
                        }
                        else
                        {
                            Config.configInput++;
                        }
                        break;
                    case Config.ConfigsInput.Volante:
                        if (controlesConectados[3])
                        {
                            controlDetectado = true;
                        }
                        else
                        {
                            Config.configInput++;
                        }
                        break;
                    case Config.ConfigsInput.VolanteSensor:
                        if (controlesConectados[4])
                        {
                            controlDetectado = true;
                        }
                        else
                        {
                            Config.configInput++;
                        }
                        break;
                    case Config.ConfigsInput.Sensores:
                        if (controlesConectados[5])
                        {
                            controlDetectado = true;
                        }
                        else
                        {
                            Config.configInput++;
                        }
                        // Each time the loop reaches Sensores, the hand-rotation flag is applied
                        // to Config and saved, whether or not sensors were found.
                        Config.giroDetectadoPorRotacionDelMando = manoVirtual? true : false;
                        PersistentDataManager.SetInt("RotacionManoVirtualArcade", manoVirtual ? 1 : 0);
                        break;
                    case Config.ConfigsInput.SensorTeclado:
                        if (controlesConectados[1])
                        {
                            controlDetectado = true;
                        }
                        else
                        {
                            Config.configInput++;
                        }
                        break;
                    case Config.ConfigsInput.Mando:
                        if (controlesConectados[2])
                        {
                            controlDetectado = true;
                        }
                        else
                        {
                            Config.configInput++;
                        }
                        break;
                    case Config.ConfigsInput.Rudder:
                        if (controlesConectados[6])
                        {
                            controlDetectado = true;
                        }
                        else
                        {
                            Config.configInput++;
                        }
                        break;
                    default:
                        break;
                }

            }
            PersistentDataManager.SetInt("valorInicialTipoInput", (int)Config.configInput);
        }

        // Builds the label from localized keys. Sensores names the virtual-hand or the joystick
        // variant depending on manoVirtual.
        switch (Config.configInput)
        {
            case Config.ConfigsInput.teclado:
                text_Controles.text = LanguageManager.instance.DameTexto("#Controles") + ": "+LanguageManager.instance.DameTexto("#Keyboard");
                
                break;
            case Config.ConfigsInput.Volante:
                text_Controles.text = LanguageManager.instance.DameTexto("#Controles") + ": " + LanguageManager.instance.DameTexto("#SWheel");
            
                break;
            case Config.ConfigsInput.VolanteSensor:
                text_Controles.text = LanguageManager.instance.DameTexto("#Controles") + ": " + LanguageManager.instance.DameTexto("#SWheel") + " + " + LanguageManager.instance.DameTexto("#MotionControler");
            
                break;
            case Config.ConfigsInput.Sensores:
                if (manoVirtual)
                {
                    text_Controles.text = LanguageManager.instance.DameTexto("#Controles") + ": " + LanguageManager.instance.DameTexto("#MotionsControler") +" (" + LanguageManager.instance.DameTexto("#VirtualHand") + ")";
                    
                    break;
                }
                text_Controles.text = LanguageManager.instance.DameTexto("#Controles") + ": " + LanguageManager.instance.DameTexto("#MotionsControler") + " (" + LanguageManager.instance.DameTexto("#JoystickJoystick") + ")";
                
                break;
            case Config.ConfigsInput.SensorTeclado:
                text_Controles.text = LanguageManager.instance.DameTexto("#Controles") + ": " + LanguageManager.instance.DameTexto("#Keyboard") + " + "
                    + LanguageManager.instance.DameTexto("#MotionControler");
                
                break;
            case Config.ConfigsInput.Mando:
                text_Controles.text = LanguageManager.instance.DameTexto("#Controles") + ": " + LanguageManager.instance.DameTexto("#ClassicControler");
                
                break;
            case Config.ConfigsInput.Rudder:
                text_Controles.text = LanguageManager.instance.DameTexto("#Controles") + ": 3Drudder + " + LanguageManager.instance.DameTexto("#MotionControler");
               
                break;
            default:
                break;
        }
    }
    #endregion
    #region Zurdo
    /// <summary>
    /// Flips Config.modoZurdo when not initializing and redraws the label. The value is persisted
    /// under valorInicialModoZurdo in AplicarTodosLosDatos.
    /// </summary>
    public void AccionBotonZurdo(bool inicio = false)
    {
        PararListenind();
        if (!inicio)
        {
            Config.modoZurdo = !Config.modoZurdo;
            PersistentDataManager.GetInt("ModoZurdo", Config.modoZurdo ? 1 : 0);
        }
        text_Zurdo.text = "Zurdo: "+ LanguageManager.instance.DameTexto(Config.modoZurdo ? "#yes" : "#no");



    }
    #endregion
    #region Servidor Privado
    /// <summary>
    /// Flips private-server use, saves it, and shows or hides the IP row. The label names the local
    /// server or the default one.
    /// </summary>
    public void AccionBotonServidorPrivado(bool inicio = false)
    {
        PararListenind();
        if (!inicio)
        {
           Progreso.PlayerProgreso.instance.servidorPrivado = !Progreso.PlayerProgreso.instance.servidorPrivado;
            PersistentDataManager.SetInt("servidorPrivado", Progreso.PlayerProgreso.instance.servidorPrivado ? 1 : 0);
            inputIp.transform.parent.parent.parent.gameObject.SetActive(Progreso.PlayerProgreso.instance.servidorPrivado);

        }
        text_Servidor.text = Progreso.PlayerProgreso.instance.servidorPrivado ? "Local Photon Server" : "Default multiplayer server"; ;



    }

    #endregion
    #endregion

    #region AccionPanelPartida
    public GameObject panelCircuitos;
    public GameObject panelFriendCode;
    public GameObject panelcontenedoresInferiores;
    public TipoPartida tipoDePartida;
    /// <summary>
    /// Selected circuit indexes into pistas, in selection order. circuitosBotonLista holds the
    /// matching buttons in the same order, so index 0 in both is the oldest selection.
    /// AgregarQuitarCircuito keeps both lists in step.
    /// </summary>
    public List<int> circuitosLista;
    public List<BotonMenuArcade> circuitosBotonLista;
    bool circuitoRandom;
    int indexCircuitoReserva;
    public TextMeshProUGUI textoCircuitosSeleccionados;

    /// <summary>
    /// Moves one panel to the right and sets up the match panel. A tipo of 0 means solo with
    /// circuit choice only, and 2 means create with the friend-code panel too. Any other value
    /// leaves the sub-panels and tipoDePartida as they were.
    /// </summary>
    public void AbrirPanelPartida(int tipo)
    {
        PararListenind();
        paneles[(int)panelActual].SetActive(false);
        panelActual++;
        paneles[(int)panelActual].SetActive(true);
        MontarTextoCircuitosSeleccionados();

        switch (tipo)
        {
            case 0:
                panelcontenedoresInferiores.SetActive(true);
                panelCircuitos.SetActive(true);
                panelFriendCode.SetActive(false);
                tipoDePartida = TipoPartida.solo;
                break;
            case 2:
                panelcontenedoresInferiores.SetActive(true);
                panelCircuitos.SetActive(true);
                panelFriendCode.SetActive(true);
                tipoDePartida = TipoPartida.crear;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Toggles a circuit. If the circuit is already in the list it is removed and its button
    /// cleared. Otherwise it is added, and when four are already selected the oldest is dropped
    /// first. For example [1, 5, 7, 9] plus 12 gives [5, 7, 9, 12], and button 1 loses focus. The
    /// label is rebuilt and agregar is reset for the next call.
    /// </summary>
    public void AgregarQuitarCircuito(int idCircuito)
    {
        indexCircuitoReserva = idCircuito;
        //BUSCO SI YA SE HA INTRODUCIDO 
        for (int i = 0; i < circuitosLista.Count; i++)
        {
            if (circuitosLista[i] == indexCircuitoReserva)
            {
                circuitosLista.Remove(indexCircuitoReserva);
                circuitosBotonLista.Remove(circuitos[indexCircuitoReserva]);
                circuitos[indexCircuitoReserva].seleccionado = false;
                circuitos[indexCircuitoReserva].SetFocus(false);
                agregar = false;


            }

        }
        if (agregar)
        {
            //Si ya tenemos 4 circuitos dentro, reemplaza el primero por el nuevo.
            if (circuitosLista.Count == 4)
            {
                // The oldest entry is removed from both lists so they stay aligned index by index.
                circuitosLista.RemoveAt(0);

                circuitosBotonLista[0].seleccionado = false;
                circuitosBotonLista[0].SetFocus(false);
                circuitosBotonLista.RemoveAt(0);

                circuitosLista.Add(indexCircuitoReserva);
                circuitosBotonLista.Add(circuitos[indexCircuitoReserva]);

                circuitos[indexCircuitoReserva].SetFocus(true);
                circuitos[indexCircuitoReserva].seleccionado = true;


            }
            else
            {
                circuitosLista.Add(indexCircuitoReserva);
                circuitosBotonLista.Add(circuitos[indexCircuitoReserva]);

                circuitos[indexCircuitoReserva].SetFocus(true);
                circuitos[indexCircuitoReserva].seleccionado = true;

            }
        }
        MontarTextoCircuitosSeleccionados();
        agregar = true;
    }
    void MontarTextoCircuitosSeleccionados()
    {
        //Sino se ha introducido ninguno
        if (circuitosLista.Count == 0)
        {
            // With no circuit chosen the label announces a random tournament, and
            // AccionBotonEmpezarCarrera picks three random circuits at start.
            textoCircuitosSeleccionados.text = LanguageManager.instance.DameTexto("#TorneoAleatorio");
            return;
        }

        textoCircuitosSeleccionados.text = LanguageManager.instance.DameTexto("#TorneoDe") + " " + circuitosLista.Count +
            (circuitosLista.Count == 1 ? " " + LanguageManager.instance.DameTexto("#UnCircuito") + ": " : " " + LanguageManager.instance.DameTexto("#VariosCircuitos") + ": ");
        //Vamos uno por uno concatenando los circuitos seleccionados
        for (int i = 0; i < circuitosLista.Count; i++)
        {
            // Builds "<TorneoDe> N <one or several>: names". For example [1, 8] gives "… 2 …:
            // Spain, Monaco". The singular text is used only when N is 1.
            if (i == 0)
            {
                textoCircuitosSeleccionados.text += (pistasNombre[circuitosLista[i]]);
            }
            else
            {
                textoCircuitosSeleccionados.text += ", " + (pistasNombre[circuitosLista[i]]);
            }
        }

    }
    #region EligePowerups
    /// <summary>
    /// Power-up buttons. AccionBotonEmpezarCarrera reads the first nine by index and takes each
    /// button's m_tipoPwUp, while CargarValoresMenu assumes index i is type i.
    /// </summary>
    public BotonPwUpCarreraRapida[] powerups;

    public List<Powerup.TipoPowerup> powerUpsLista;
    public List<BotonPwUpCarreraRapida> powerUpsBotonLista;

    public GameObject permitirFusiones;
    public bool fusiones = true;



    /// <summary>
    /// Toggles a power-up type. An entry already in the list is removed from both lists and its
    /// button unfocused. Otherwise the type and its button are appended and the button is focused
    /// and marked. agregar is reset to true at the end.
    /// </summary>
    public void AgregarQuitarPowerUps(int powerup)
    {
        Powerup.TipoPowerup tipoPwUp = (Powerup.TipoPowerup)powerup;
        //BUSCO SI YA SE HA INTRODUCIDO 
        for (int i = 0; i < powerUpsLista.Count; i++)
        {
            if (powerUpsLista[i] == tipoPwUp)
            {
                powerUpsLista.Remove(tipoPwUp);
                powerUpsBotonLista.Remove(powerups[powerup]);
                powerups[powerup].seleccionado = false;
                powerups[powerup].SetFocus(false);
                agregar = false;


            }

        }
        if (agregar)
        {
            //Si ya hay 9 dentro, reemplaza el primero por el nuevo.
            if (circuitosLista.Count == 9)
            {
                powerUpsLista.RemoveAt(0);

                powerUpsBotonLista[0].seleccionado = false;
                powerUpsBotonLista[0].SetFocus(false);
                powerUpsBotonLista.RemoveAt(0);

                powerUpsLista.Add(tipoPwUp);
                powerUpsBotonLista.Add(powerups[powerup]);

                powerups[powerup].SetFocus(true);
                powerups[powerup].seleccionado = true;


            }
            else
            {
                powerUpsLista.Add(tipoPwUp);
                powerUpsBotonLista.Add(powerups[powerup]);

                powerups[powerup].SetFocus(true);
                powerups[powerup].seleccionado = true;

            }
        }

        agregar = true;
    }

    /// <summary>
    /// Flips fusions and their indicator. The value is saved when the race starts.
    /// </summary>
    public void FusionesPermitidas()
    {
        fusiones = !fusiones;
        permitirFusiones.SetActive(fusiones);
    }
    #endregion

    #region Numero Jugadores por carrera
    public BotonPwUpCarreraRapida[] botonesNumerosJugadores;
    public TextMeshProUGUI[] textoNumerosJugadores;
    public int numeroDeJugadoresMaximo;
    /// <summary>
    /// Button i stands for i + 2 players. Selecting 4 marks button 2 and clears the others. The
    /// number is kept for Config.kJugadoresParaComenzarPartida and saved in AplicarTodosLosDatos.
    /// </summary>
    public void SeleccionarNumeroMaximoJugadores(int numero)
    {
        numeroDeJugadoresMaximo = numero;

        for (int i = 0; i < botonesNumerosJugadores.Length; i++)
        {
            if (i == numero - 2)
            {
                botonesNumerosJugadores[i].seleccionado = true;
                textoNumerosJugadores[i].color = new Color(255, 231, 0, 255);

            }
            else
            {
                botonesNumerosJugadores[i].seleccionado = false;
                textoNumerosJugadores[i].color = new Color(255, 255, 255, 255);

            }
        }
    }

    #endregion

    #region Dificultad

    public TextMeshProUGUI text_dificultad;
    /// <summary>
    /// Cycles difficulty 0, 1, 2, 0 and shows the normal, hard or professional label. The value is
    /// saved as dificultadArcade in AplicarTodosLosDatos.
    /// </summary>
    public void AccionBotonDificultad(bool inicio = false)
    {
        if (!inicio)
        {
            Config.dificultadCircuito++;
            if (Config.dificultadCircuito > 2)
            {
                Config.dificultadCircuito = 0;
            }
        }
        switch (Config.dificultadCircuito)
        {
            case 0:
                text_dificultad.text = LanguageManager.instance.DameTexto("#textoLabelDificultadNormal");

                break;
            case 1:
                text_dificultad.text = LanguageManager.instance.DameTexto("#textoLabelDificultadHard");

                break;
            case 2:
                text_dificultad.text = LanguageManager.instance.DameTexto("#DificultadProfesional");

                break;
            default:
                break;
        }

    }
    #endregion
    #region Rampas dinámicas opcionSolocuandomovamosporlarama
    
    public TextMeshProUGUI text_rampasDinamicas;

    public Image recomendadoRampas;
    public Image noRecomendadoRampas;
    /// <summary>
    /// Cycles the ramp state through the integers 0, 1, 2 and saves it. The moving state shows the
    /// not-recommended icon, the always-on state neither icon, and any other state the recommended
    /// one.
    /// </summary>
    public void AccionBotonRampasDinamicas(bool inicio = false)
    {
        if (!inicio)
        {
            int estadoRampas = (int)Progreso.PlayerProgreso.instance.rampaDinamicas;
            estadoRampas++;
            if (estadoRampas > 2)
            {
                 estadoRampas = 0;
            }
            Progreso.PlayerProgreso.instance.rampaDinamicas = (PlayerProgreso.EstadoRampasDinamicas)estadoRampas;
            PersistentDataManager.SetInt("RampasDinamicas", (int)Progreso.PlayerProgreso.instance.rampaDinamicas);
        }
        if(Progreso.PlayerProgreso.instance.rampaDinamicas == PlayerProgreso.EstadoRampasDinamicas.Moviendose)
        {
            recomendadoRampas.gameObject.SetActive(false);
            noRecomendadoRampas.gameObject.SetActive(true);
            text_rampasDinamicas.text = LanguageManager.instance.DameTexto("#ElevacionesDinamicas");
        }
        else if (Progreso.PlayerProgreso.instance.rampaDinamicas == PlayerProgreso.EstadoRampasDinamicas.EncendidasSiempre)
        {
            recomendadoRampas.gameObject.SetActive(false);
            noRecomendadoRampas.gameObject.SetActive(false);
            text_rampasDinamicas.text = LanguageManager.instance.DameTexto("#SiElevaciones");
        }
        else
        {
            recomendadoRampas.gameObject.SetActive(true);
            noRecomendadoRampas.gameObject.SetActive(false);
            text_rampasDinamicas.text = LanguageManager.instance.DameTexto("#NoElevaciones");
        }
        MostrarMareoGameplays();
    }
    #endregion
    #region MonoGigante
    /// <summary>
    /// Circuito extra grande para VR
    /// </summary>
    public TextMeshProUGUI text_CaminosGrandes;
    
    /// <summary>
    /// Toggles the circuit scale between 1 and 2 and saves it. Any value other than 1 is shown as
    /// the giant layout, and the next press turns it into 1.
    /// </summary>
    public void AccionBotonCaminosGrandes(bool inicio = false)
    {
        if (!inicio)
        {
            if (Progreso.PlayerProgreso.instance.escalaCircuito == 1)
            {
                Progreso.PlayerProgreso.instance.escalaCircuito = 2;
            }
            else
            {
                Progreso.PlayerProgreso.instance.escalaCircuito = 1f;
            }
            PersistentDataManager.SetFloat("CircuitosGigantes", Progreso.PlayerProgreso.instance.escalaCircuito);

        }

        if (Progreso.PlayerProgreso.instance.escalaCircuito == 1)
        {
            recomendadoCircuito.gameObject.SetActive(false);
            noRecomendadoCircuito.gameObject.SetActive(true);
            text_CaminosGrandes.text = LanguageManager.instance.DameTexto("#CircuitosGigantes") + ": "+ LanguageManager.instance.DameTexto("#no");
        }
        else
        {
            recomendadoCircuito.gameObject.SetActive(true);
            noRecomendadoCircuito.gameObject.SetActive(false);
            text_CaminosGrandes.text = LanguageManager.instance.DameTexto("#CircuitosGigantes") + ": " + LanguageManager.instance.DameTexto("#yes");
        }
        MostrarMareoGameplays();

    }
    #endregion
    #region Jugar con amigos
    public TextMeshProUGUI codigoAmigo;
    /// <summary>
    /// Friend code parsed from inputCodigoAmigo when the field is left. It is shown back in the
    /// field on each panel move.
    /// </summary>
    public int numeroUnirseAmigo;
    public TextMeshProUGUI inputCodigoAmigo;

    public int numeroIp;
    public TextMeshProUGUI inputIp;
   
    public GameObject tecladoNumerico;
    public TextMeshProUGUI texto_tecladoNumerico;
    bool empezado = false;

    /// <summary>
    /// Opens the keypad with the code text (caso 0) or the IP text (any other caso) in the buffer,
    /// and hides the left arrow while it is open. AccionIntroducirElId takes its IP branch only
    /// when ultimoCaso is 3.
    /// </summary>
    public void AbrirTecladoNumerico(int caso)
    {
        PararListenind();
        texto_tecladoNumerico.text = "";
        tecladoNumerico.SetActive(true);
        if (caso == 0)
        {
            texto_tecladoNumerico.text = inputCodigoAmigo.text;
        }
        else
        {
            texto_tecladoNumerico.text = inputIp.text;
        }
        flechaIzquierda.SetActive(false);
        tecladoNumerosActivado = true;
        ultimoCaso = caso;
    }

   


    /// <summary>
    /// Closes the keypad and throws the buffer away without copying it to any field.
    /// </summary>
    public void CerrarTecladoNumerico()
    {
        texto_tecladoNumerico.text = "";
        tecladoNumerico.SetActive(false);
        flechaIzquierda.SetActive(true);
        tecladoNumerosActivado = false;
    }
    /// <summary>
    /// Copies the buffer back into its field. For the IP, text with ':' is split and saved as host
    /// and port, and text without it clears the field. Any other case writes the buffer into the
    /// friend-code field.
    /// </summary>
    public void AceptarTecladoNumerico()
    {
        tecladoNumerico.SetActive(false);
        if(ultimoCaso == 3)
        {
            inputIp.text = texto_tecladoNumerico.text;
            var cad = inputIp.text.Split(':');
            if (cad.Length > 1)
            {
                Progreso.PlayerProgreso.instance.ipServidorPrivado = cad[0];
                int.TryParse(cad[1], out Progreso.PlayerProgreso.instance.puertoServidorPrivado);
                PersistentDataManager.SetString("IPServidorPrivado", Progreso.PlayerProgreso.instance.ipServidorPrivado);
                PersistentDataManager.SetInt("PortServidorPrivado", Progreso.PlayerProgreso.instance.puertoServidorPrivado);

            }
            else
            {
                inputIp.text = "";
            }


        }
        else
        {
            inputCodigoAmigo.text = texto_tecladoNumerico.text;
        }
        flechaIzquierda.SetActive(true);
    }
    /// <summary>
    /// Loads the persistent store before Start and the menu handlers read saved keys from it.
    /// </summary>
    private void Awake()
    {
        PersistentDataManager.LoadData();
    }
    /// <summary>
    /// Set to false by the toggle handlers when an existing entry was removed, so the add branch is
    /// skipped. It is reset to true at the end of each call.
    /// </summary>
    bool agregar = true;
    /// <summary>
    /// True right after a '.' or ':' was appended to the IP, so a second separator in a row is
    /// refused. Any digit resets it.
    /// </summary>
    bool especialesSeguidos = false;
    int ultimoCaso = -1;
    bool vacio;
    /// <summary>
    /// Set when the last IP key deleted a character, so the automatic separators are not re-added
    /// right after a deletion.
    /// </summary>
    bool heBorrado;
    /// <summary>
    /// Edits the numeric buffer and mirrors it into the active field. In the IP branch "-" deletes,
    /// the length is capped at 21 and typed dots are limited to three. After each three-digit group
    /// a separator is added automatically: '.' after the first three groups and ':' after the
    /// fourth, until a ':' exists. The friend-code branch ignores "0", caps the code at five digits
    /// and treats "-" as delete.
    /// </summary>
    public void AccionIntroducirElId(string num)
    {
        heBorrado = false;
        if (ultimoCaso == 3)
        {
            

        string cadena = texto_tecladoNumerico.text;
            if (num == "-")
            {
                if (cadena.Length > 0 && !vacio)
                {
                    cadena = cadena.Remove(cadena.Length - 1);
                    especialesSeguidos = false;
                    heBorrado = true;
                }

            }
            else
            {
                if (cadena.Length < 21)
                {

                    if (num == "." || num == ":")
                    {
                       var  esSemiPoint = num == ":";



                        // A typed '.' is accepted only while there are fewer than three dots. ':'
                        // is accepted at any time, as long as the previous character was not a
                        // separator.
                        var esPointNormal = cadena.Split('.').Length < 4;
                        if (!especialesSeguidos && (esPointNormal || esSemiPoint))
                        {
                            cadena += num;
                            especialesSeguidos = true;
                        }
                    }
                    else
                    {
                        cadena += num;
                        especialesSeguidos = false;
                    }
                   

                }
                else
                {
                    if (vacio)
                    {
                        cadena = num;
                        vacio = false;
                        especialesSeguidos = false;
                    }
                }
            }

            // Cursor visibility is based on the buffer before this key was applied.
            if (texto_tecladoNumerico.text == "")
            {
                cursorIp.gameObject.SetActive(true);
            }
            else
            {
                cursorIp.gameObject.SetActive(false);
            }

            string[] cadenaAsignar = cadena.Split('.');
            if (cadena.Split(':').Length <= 1 && !heBorrado)
            {
                if (cadenaAsignar.Length < 4 && cadenaAsignar[cadenaAsignar.Length - 1].Length == 3 && !especialesSeguidos)
                {
                    cadena += ".";
                    especialesSeguidos = true;
                }

                if (cadenaAsignar.Length == 4 && cadenaAsignar[cadenaAsignar.Length - 1].Length == 3 && !especialesSeguidos)
                {
                    especialesSeguidos = true;
                    cadena += ":";
                }
            }
            texto_tecladoNumerico.text = cadena;
            inputIp.text = texto_tecladoNumerico.text;
            
            return;
        }

        //code
        string cadena1 = texto_tecladoNumerico.text;
        //no queremos que se escriba el 0
        if (num == "0")
        {
            // Zero is never entered into a friend code, so typing 1, 0, 2 gives "12".
            return;
        }
        if (num == "-")
        {
            if (cadena1.Length > 0 && !vacio)
            {
                cadena1 = cadena1.Remove(cadena1.Length - 1);
            }

        }
        else
        {
            // Up to five digits are kept, and further digits are ignored.
            if (cadena1.Length < 5)
            {
                cadena1 += num;
            }
            else
            {
                if (vacio)
                {
                    cadena1 = num;
                    vacio = false;
                }


            }

        }
        if (texto_tecladoNumerico.text == "")
        {
            cursorCodigoAmigo.gameObject.SetActive(true);
        }
        else
        {
            cursorCodigoAmigo.gameObject.SetActive(false);
        }
        texto_tecladoNumerico.text = cadena1;


        inputCodigoAmigo.text = texto_tecladoNumerico.text;


    }
    #endregion
    #endregion


    public GameObject panelSeleccion;
    public GameObject canvasNormal;



    int numeroIdOnlineConAmigos;
    public BotonOvaloGenerico jugar;

    /// <summary>
    /// Leaves the arcade menu for the normal flow. The menu's parent object and the cabinet are
    /// hidden, the sofa and its keyboard are restored, and the arcade launch flag and
    /// arcadeActivado are cleared.
    /// </summary>
    public void IniciarPorMenuNormal()
    {
        Config.giroDetectadoPorRotacionDelMando = false;
        transform.parent.gameObject.SetActive(false);
        recreativa.SetActive(false);
        m_controladorSofa.ApagarEncenderSofa(true);
        m_controladorSofa.tecaldoFuncional = true;
        Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades = false;
        arcadeActivado = false;
        if (Config.configInput != Config.ConfigsInput.Sensores)
        {
            Config.giroDetectadoPorRotacionDelMando = false;
        }
    }
    /// <summary>
    /// Enters the full arcade menu from the selection panel. The launch flag is set, the sofa
    /// keyboard is disabled, rotation steering is turned on and all saved values are loaded.
    /// </summary>
    public void IniciarPorMenuArcade()
    {
        Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades = true;
        panelSeleccion.SetActive(false);
        canvasNormal.SetActive(true);
        m_controladorSofa.tecaldoFuncional = false;
        Config.giroDetectadoPorRotacionDelMando = true;
        CargarValoresMenu();
    }
    /// <summary>
    /// Joins a friend's room by code. The code is parsed (non-numeric text gives 0) and stored in
    /// both version fields and in PlayerPrefs. tipoDePartida is set to unirse so
    /// AplicarTodosLosDatos stops before AccionBotonEmpezarCarrera. One random circuit, all nine
    /// power-ups and fusions are then set for the current race, and SetearCarreraRapida is called
    /// with the code.
    /// </summary>
    public void AccionBotonUnirse()
    {
        carreraRapidaNoobs = false;
        PersistentDataManager.SetInt("CarreraRapidaNoobs", carreraRapidaNoobs ? 1 : 0);
        PararListenind();
        Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades = true;
        int.TryParse(inputCodigoAmigo.text, out numeroIdOnlineConAmigos);
        Config.modoAmigoOnline = true;
        PlayerProgreso.instance.versionPunArcade = numeroIdOnlineConAmigos;
        PlayerProgreso.instance.versionPun = numeroIdOnlineConAmigos;
        PlayerProgreso.instance.versionPunArcadeCliente = true;
        PlayerPrefs.SetInt("ultimaSalaUnida", numeroIdOnlineConAmigos);
        PlayerPrefs.SetInt("punArcade", numeroIdOnlineConAmigos);
        tipoDePartida = TipoPartida.unirse;
        AplicarTodosLosDatos();

        circuitosLista = new List<int>();
        circuitosLista.Add(CircuitoAleatorio());
        for (int i = 0; i < 4; i++)
        {
            if (i < circuitosLista.Count)
            {
                Config.circuito[i] = pistas[circuitosLista[i]];
            }
            else
            {
                Config.circuito[i] = "";
            }
        }
        List<Powerup.TipoPowerup> todosLosPowerups = new List<Powerup.TipoPowerup>();
        for (int i = 0; i < 9; i++)
        {
            todosLosPowerups.Add((Powerup.TipoPowerup)i);
        }
        // The write uses Config.numeroActualDeCarrera as it stands, since
        // AccionBotonEmpezarCarrera, which resets it to 1, is not run on this path. The value must
        // be at least 1.
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = todosLosPowerups.ToArray();
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;
        Debug.Log("Numero amigo: " + numeroIdOnlineConAmigos);
        Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraConAmigosOnline;
        SetearCarreraRapida(numeroIdOnlineConAmigos);
    }
    /// <summary>
    /// Starts a public online quick race. The online-block flags are cleared, and a room code is
    /// reused only if an earlier join left a non-zero, non-minus-one value in
    /// numeroIdOnlineConAmigos. The race uses one random circuit and all power-ups. The scale is
    /// forced to 1 both before and after SetearCarreraRapida, which is passed version 1.
    /// </summary>
    public void ACcionBotonIniciarCarreraRapida()
    {
        carreraRapidaNoobs = false;
        PersistentDataManager.SetInt("CarreraRapidaNoobs", carreraRapidaNoobs ? 1 : 0);
        Config.modoAmigoOnline = false;
        Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraRapidaOnline;
        PlayerProgreso.instance.leaderBoardsPermitidos = true;
        PlayerProgreso.instance.onlineBloqueadoPorPsn = false;
        PlayerProgreso.instance.onlineBloqueadoPorNuevoParche = false;
        PlayerProgreso.instance.onlineBloqueadoPorNoInternet = false;
        PlayerProgreso.instance.onlineBloqueadoPorPsnPlus = false;
        PlayerProgreso.instance.datosPs4Obtenidos = true;
        if (numeroIdOnlineConAmigos != 0 && numeroIdOnlineConAmigos != -1)
        {
            PlayerProgreso.instance.versionPunArcade = numeroIdOnlineConAmigos;
            PlayerProgreso.instance.versionPun = numeroIdOnlineConAmigos;
            PlayerProgreso.instance.versionPunArcadeCliente = true;
        }
        PlayerPrefs.SetInt("ultimaSalaUnida", numeroIdOnlineConAmigos);
        PlayerPrefs.SetInt("punArcade", numeroIdOnlineConAmigos);
        tipoDePartida = TipoPartida.unirse;
        AplicarTodosLosDatos();

        circuitosLista = new List<int>();
        circuitosLista.Add(CircuitoAleatorio());
        for (int i = 0; i < 4; i++)
        {
            if (i < circuitosLista.Count)
            {
                Config.circuito[i] = pistas[circuitosLista[i]];
            }
            else
            {
                Config.circuito[i] = "";
            }
        }
        List<Powerup.TipoPowerup> todosLosPowerups = new List<Powerup.TipoPowerup>();
        for (int i = 0; i < 9; i++)
        {
            todosLosPowerups.Add((Powerup.TipoPowerup)i);
        }
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = todosLosPowerups.ToArray();
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;
        Progreso.PlayerProgreso.instance.escalaCircuito = 1f;
        SetearCarreraRapida(1);
        Progreso.PlayerProgreso.instance.escalaCircuito = 1f;
    }

    /// <summary>
    /// Start button of the match panel. Solo gives an offline quick race, and any other type an
    /// online race with friends. AplicarTodosLosDatos then saves everything, and for solo and crear
    /// it goes on to AccionBotonEmpezarCarrera.
    /// </summary>
    public void Empezar()
    {
        carreraRapidaNoobs = false;
        PersistentDataManager.SetInt("CarreraRapidaNoobs", carreraRapidaNoobs ? 1 : 0);
        Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades = true;
        if (empezado)
            return;
        if (tipoDePartida == TipoPartida.solo)
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;
            Config.modoAmigoOnline = false;
        }
        else
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
            Config.modoAmigoOnline = true;
            Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraConAmigosOnline;
        }
        AplicarTodosLosDatos();
        return;
    }
    /// <summary>
    /// Writes the menu state into saved keys, Config and PlayerProgreso before a race. An empty
    /// name falls back to "PLAYER" and an empty plate to "TK". XR is turned on or off to match the
    /// VR choice. Without VR only keyboard, gamepad or wheel input is allowed, and those three use
    /// head-only VR control while the others use one hand. Difficulty is then mapped to the AI
    /// level.
    /// </summary>
    void AplicarTodosLosDatos()
    {


        if (tipoDePartida == TipoPartida.solo)
        {
            PersistentDataManager.SetInt("CochePersonalCarreraRapida", (int)cocheElegido);
        }
        PersistentDataManager.SetInt("CochePersonal", (int)cocheElegido);
        PersistentDataManager.SetInt("valorInicialCoches", (int)cocheElegido);

        nombreJugador = text_nombre.text;
        matriculaJugador = text_matricula.text;
        if (nombreJugador == "")
        {
            nombreJugador = "PLAYER";
        }
        if (text_nombre.text.Length == 0)
        {
            nombreJugador = "PLAYER";
        }
        if (matriculaJugador == "")
        {
            matriculaJugador = "TK";
        }
        if (text_matricula.text.Length == 0)
        {
            matriculaJugador = "TK";
        }

        PersistentDataManager.SetString("NombreArcade", nombreJugador);
        PersistentDataManager.SetString("Matricula", matriculaJugador);
        PlayerProgreso.instance.SetNombreDelJugador(nombreJugador);
        PlayerProgreso.instance.SetMatriculaDelJugador(matriculaJugador);
        Debug.Log("Nombre: " + nombreJugador);
        Debug.Log("Matricula: " + matriculaJugador);
        // Config.juegoSinVR holds the opposite of estadoVR.
        Config.juegoSinVR = !estadoVR;
        if (!Config.juegoSinVR)
        {
            XRSettings.enabled = true;
        }
        else
        {
            XRSettings.enabled = false;
        }
        PersistentDataManager.SetInt("valorInicialVr", estadoVR ? 1 : 0);
        PersistentDataManager.SetInt("EfectoVignette", Config.efectoVignette ? 1 : 0);
        PlayerPrefs.GetInt("respawnAutomatico", (int)Config.hacerRespawnsALaMinimaQueFalle);
        PersistentDataManager.SetInt("tipoCamara", (int)tipoCamara);
        PersistentDataManager.SetInt("valorInicialTipoInput", (int)Config.configInput);
        Config.giroDetectadoPorRotacionDelMando = manoVirtual ? true : false;

        m_controladorSofa.AplicarDispositivoSeleccionado();



        if (!estadoVR)
        {

            if (Config.configInput != Config.ConfigsInput.teclado && Config.configInput != Config.ConfigsInput.Mando && Config.configInput != Config.ConfigsInput.Volante)
            {
                Config.configInput = Config.ConfigsInput.teclado;
            }
        }

        if (Config.configInput == Config.ConfigsInput.teclado || Config.configInput == Config.ConfigsInput.Mando || Config.configInput == Config.ConfigsInput.Volante)
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;
        }
        else
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;

        }



        //Modo Zurdo
        PersistentDataManager.SetInt("valorInicialModoZurdo", Config.modoZurdo ? 1 : 0);

        // The ArcadeVR monetization on the giant layout (scale 2) uses fixed AI levels of 20, 45
        // and 70. Every other case uses the three Config constants.
        PersistentDataManager.SetInt("dificultadArcade", (int)Config.dificultadCircuito);
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR && Progreso.PlayerProgreso.instance.escalaCircuito == 2)
        {
            if (Config.dificultadCircuito == 0)
            {
                Config.dificultadIA = 20;

            }
            else if (Config.dificultadCircuito == 1)
            {
                Config.dificultadIA = 45;
            }
            else
            {
                Config.dificultadIA = Config.dificultadIA = 70;
            }
        }
        else
        {
            if (Config.dificultadCircuito == 0)
            {
                Config.dificultadIA = Config.DIFICULTAD_NORMAl;

            }
            else if (Config.dificultadCircuito == 1)
            {
                Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
            }
            else
            {
                Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
            }
        }




            // Only the professional difficulty (2) turns on modoFormulaTK. dificultadActual is
            // one-based, so difficulty 2 is stored as 3.
            if (Config.dificultadCircuito > 1)
            {
                Config.modoFormulaTK = true;
            }
            else
            {
                Config.modoFormulaTK = false;
            }
        
        PlayerProgreso.instance.dificultadActual = Config.dificultadCircuito + 1;
        PersistentDataManager.SetInt("rampasDinamicas", (int)PlayerProgreso.instance.rampaDinamicas);
        PersistentDataManager.SetInt("NumeroJugadoresPartidaAnterior", numeroDeJugadoresMaximo);

        // Joining without friends always uses the normal circuit scale.
        if (tipoDePartida == TipoPartida.unirseSinAmigos)
        {
            Progreso.PlayerProgreso.instance.escalaCircuito = 1;
        }

        // Joins stop here, because AccionBotonUnirse and ACcionBotonIniciarCarreraRapida set
        // circuits and power-ups themselves.
        if (tipoDePartida == TipoPartida.unirse)
            return;
        AccionBotonEmpezarCarrera();
    }
    /// <summary>
    /// Resets the tournament state and fills Config for four races. The power-up array is built
    /// from the selected buttons, and the first race's power-up and fusion settings are copied to
    /// races 1 to 3. Circuits come from the selection, or three random ones, with laps per circuit.
    /// Offline the GameManager is destroyed. The race is then launched with version 0 when solo, or
    /// with the room code when online.
    /// </summary>
    public void AccionBotonEmpezarCarrera()
    {
        int cuentaPowerups = powerUpsLista.Count;
        PlayerProgreso.instance.numeroDePuntosEnElTorneo = 0;
        PlayerProgreso.instance.participantesTorneo.Clear();
        PlayerProgreso.instance.participantesTorneoIA.Clear();
        PlayerProgreso.instance.heAcabadoTorneo = false;
        Config.numeroActualDeCarrera = 1;
        // The array is sized from powerUpsLista, so that count must equal the number of buttons
        // marked seleccionado, or the fill loop writes past its end.
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[cuentaPowerups];
        int contador = 0;
        string powerups = "";
        // Trace: buttons 0 and 3 selected gives the string "100100000" and an array of those two
        // types in button order.
        for (int i = 0; i < 9; i++)
        {
            if (this.powerups[i].seleccionado)
            {
                Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][contador] = this.powerups[i].m_tipoPwUp;
                powerups += "1";
                contador++;
            }
            else
            {
                powerups += "0";
            }
        }

        PersistentDataManager.SetString("powerUpsCarreraRapida", powerups);


        PersistentDataManager.SetInt("QuieroFusiones", fusiones ? 1 : 0);
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = fusiones;
        //Copiamos Los ajustes en las siguientes carreras
        for (int i = 1; i < 4; i++)
        {
            // The same array instance is shared by all four races, since array assignment copies
            // the reference.
            Config.powerupsEnCarrera[i] = Config.powerupsEnCarrera[0];
            Config.carreraConFusiones[i] = Config.carreraConFusiones[0];

        }

        //Cargamos los circuitos
        //Si en los circuitos no hay nada lo hace random

        if (circuitosLista.Count == 0)
        {
            // With no circuit chosen, three are drawn with CircuitoAleatorio. Unused slots of
            // Config.circuito are set to "", and circuitosLista[0] is saved as
            // valorInicialCircuitos.
            for (int i = 0; i < 3; i++)
            {
                circuitosLista.Add(CircuitoAleatorio());
            }
        }
        for (int i = 0; i < 4; i++)
        {
            if (i < circuitosLista.Count)
            {
                Config.circuito[i] = pistas[circuitosLista[i]];
            }
            else
            {
                Config.circuito[i] = "";
            }
        }
        PersistentDataManager.SetInt("valorInicialCircuitos", circuitosLista[0]);

        for (int i = 0; i < circuitosLista.Count; i++)
        {
            Config.numeroVueltas[i] = DameNumeroDeVueltasSegunCircuito(circuitosLista[i]);
        }
        // The car's level is looked up by the name of the saved enum value.
        Config.porcentajeMejoraDeCochePlayer = PlayerProgreso.instance.NivelDelCoche(PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));
        Config.kJugadoresParaComenzarPartida = numeroDeJugadoresMaximo;

        //CARRERA RAPIDA--------------------
        if (Config.modoAmigoOnline)
        {
            // Online races use seven AIs and no forced enemy.
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
            Config.cantidadDeIAs = 7;
            Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;

        }
        else
        {
            //CARRERA RAPIDA IA
            Config.porcentajeMejoraDeCochePlayer = PlayerProgreso.instance.NivelDelCoche(PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonalCarreraRapida", 28)).ToString()));
            // For offline races the car level in the line above is taken from
            // CochePersonalCarreraRapida, which defaults to 28, and the GameManager is destroyed.
            if (GameManager.instance)
            {
                Destroy(GameManager.instance.gameObject);
            }
        }
        GuardarCircuitosPlayerPref();




        // Solo runs with version 0. Online runs reuse versionPunArcade when it holds a code other
        // than -1 or 0, and otherwise copy versionPun into it before launching.
        if (tipoDePartida == TipoPartida.solo)
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;

            SetearCarreraRapida(0);
        }
        else //ONLINE PON TU PIN OPTION
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
            Config.modoAmigoOnline = true;
            if (PlayerProgreso.instance.versionPunArcade != -1 && PlayerProgreso.instance.versionPunArcade != 0)
            {
                PlayerProgreso.instance.versionPun = PlayerProgreso.instance.versionPunArcade;
                PlayerProgreso.instance.versionPunArcadeCliente = true;
                PlayerPrefs.SetInt("ultimaSalaUnida", PlayerProgreso.instance.versionPunArcade);
                PlayerPrefs.SetInt("punArcade", PlayerProgreso.instance.versionPunArcade);

            }
            else
            {
                PlayerProgreso.instance.versionPunArcade = PlayerProgreso.instance.versionPun;
            }
            SetearCarreraRapida(PlayerProgreso.instance.versionPunArcade);

        }

    }
    /// <summary>
    /// Saves the selection as comma-joined indexes. For example [3, 7, 12] becomes "3,7,12", which
    /// CargarValoresMenu splits back. An empty list saves "".
    /// </summary>
    public void GuardarCircuitosPlayerPref()
    {
        string cad = "";
        for (int i = 0; i < circuitosLista.Count; i++)
        {
            if (i == 0)
            {
                cad += circuitosLista[i];
            }
            else
            {
                cad += "," + circuitosLista[i];
            }
        }
        PersistentDataManager.SetString("CircuitosSeleccionadosCarreraRapida", cad);
    }
    /// <summary>
    /// Leaves the menu for the race scene. Rotation steering is cleared unless the input is
    /// Sensores, the sofa and camara1 are turned off, the play button is locked and the network is
    /// disconnected. The menu cameras are disabled and a black screen is raised. After one wait the
    /// GameManager and ManagerSonidos instances are destroyed, and after a second wait the "Inicio"
    /// scene is loaded.
    /// </summary>
    IEnumerator DestruirGameManagerYCargarInicio()
    {
        if (Config.configInput != Config.ConfigsInput.Sensores)
        {
            Config.giroDetectadoPorRotacionDelMando = false;
        }
        camara1.gameObject.SetActive(false);
        m_controladorSofa.ApagarEncenderSofa(false);
        Debug.Log(Config.modoAmigoOnline);

        jugar.bloqueado = true;
        PhotonNetwork.Desconectarse();
        Config.porcentajeMejoraDeCochePlayer = PlayerProgreso.instance.NivelDelCoche(PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));

        if (ManagerMenu.instance != null)
        {
            ManagerMenu.instance.camaraMenuUI.enabled = false;
        }
        if (ManagerMenu.instance != null)
        {
            ManagerMenu.instance.camaraMenuCoches.enabled = false;
        }

        LoadingCamera.instance.ActivarCamaraNegraAsync(1);
        yield return (WaitsForCorutines.dameEspera(1));
        if (GameManager.instance != null)
            Destroy(GameManager.instance.gameObject);
        if (ManagerSonidos.instance != null)
            Destroy(ManagerSonidos.instance.gameObject);

        yield return (WaitsForCorutines.dameEspera(1));
        LoadingCamera.instance.CargarEscena("Inicio", false);
    }
    /// <summary>
    /// Applies the network version or room code, sets the game mode from tipoDePartida, fixes seven
    /// AIs and the laps per circuit, and starts the controls screen. The coroutine handle is kept
    /// so Update can stop it when the player skips.
    /// </summary>
    void SetearCarreraRapida(int versionPun)
    {
         PhotonNetwork.AplicarVersionPUN(versionPun);
        if (tipoDePartida == TipoPartida.solo)
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;
        }
        else
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
        }
        Config.cantidadDeIAs = 7;
        Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;

        for (int i = 0; i < circuitosLista.Count; i++)
        {
            Config.numeroVueltas[i] = DameNumeroDeVueltasSegunCircuito(circuitosLista[i]);

        }


        InputManager.instance.forceController.estoyEnSofa = false;
        mostrandoControlesAntesDeEmpezar = StartCoroutine(MostrarControlesAntesDeEmpezarLaCarrera());
        
    }

    public GameObject panelesControles;
    Coroutine mostrandoControlesAntesDeEmpezar;
    bool mostrandoControles = false;
    /// <summary>
    /// Switches to cabinet view and hides the menu panels behind the controls panel. After two
    /// seconds it shows the hint for the current input: E for keyboard and gamepad, A for the
    /// wheel, T for the sensor-based modes. Only then does it set mostrandoControles, so input
    /// during the first two seconds is not a skip. After thirteen more seconds the scene loads
    /// anyway.
    /// </summary>
    IEnumerator MostrarControlesAntesDeEmpezarLaCarrera()
    {
        arcadeActivado = true;
        m_controladorSofa.RecolocarCamara(false);
        recreativa.SetActive(true);
        m_controladorSofa.ApagarEncenderSofa(false);
        m_controladorSofa.tecaldoFuncional = false;
        canvasNormal.SetActive(true);

        panelSeleccion.SetActive(false);
        paneles[(int)panelActual].SetActive(false);


        panelesControles.SetActive(true);

        yield return new WaitForSeconds(2);
        botonE.transform.parent.gameObject.SetActive(true);
        switch (Config.configInput)
        {
            case Config.ConfigsInput.teclado:
                botonE.SetActive(true);
                break;
            case Config.ConfigsInput.Volante:
                botonA.SetActive(true);
                break;
            case Config.ConfigsInput.VolanteSensor:
                botonT.SetActive(true);
                break;
            case Config.ConfigsInput.Sensores:
                botonT.SetActive(true);
                break;
            case Config.ConfigsInput.SensorTeclado:
                botonT.SetActive(true);
                break;
            case Config.ConfigsInput.Mando:
                botonE.SetActive(true);
                break;
            case Config.ConfigsInput.Rudder:
                botonT.SetActive(true);
                break;
            default:
                break;
        }
        mostrandoControles = true;


        yield return new WaitForSeconds(13);
        StartCoroutine(DestruirGameManagerYCargarInicio());

    }
    /// <summary>
    /// True when the last launch was the beginner preset. It is saved as CarreraRapidaNoobs, and
    /// Start then shows the selection panel instead of the full menu.
    /// </summary>
    bool carreraRapidaNoobs;
    #region CarrreraRapidaNoobs
    /// <summary>
    /// Launches the fixed beginner race. The preset flag is saved first, so the next menu load
    /// opens on the selection panel. The race is offline and solo.
    /// </summary>
    public void CarreraPredefinidaNuevosJugadores()
    {
        carreraRapidaNoobs = true;
        PersistentDataManager.SetInt("CarreraRapidaNoobs", carreraRapidaNoobs ? 1 : 0);
        Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades = true;
        if (empezado)
            return;
        Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;
        Config.modoAmigoOnline = false;
        tipoDePartida = TipoPartida.solo;
        AplicarTodosLosDatosPartidaPre();

    }
    /// <summary>
    /// Applies fixed beginner settings: a random car from enum values 21 to 29 (Range excludes 30),
    /// name "PLAYER", plate "TK", vignette on, respawn High, first-person camera, left-hand mode
    /// off, ramps always on and the giant scale. Difficulty keeps the current Config value. The
    /// input rules match AplicarTodosLosDatos.
    /// </summary>
    void AplicarTodosLosDatosPartidaPre()
    {

        //coche random de 21 al 29
        cocheElegido = (Coches)(UnityEngine.Random.Range(21, 30));

        PersistentDataManager.SetInt("CochePersonalCarreraRapida", (int)cocheElegido);
        PersistentDataManager.SetInt("CochePersonal", (int)cocheElegido);
        PersistentDataManager.SetInt("valorInicialCoches", (int)cocheElegido);

        nombreJugador = "PLAYER";
        matriculaJugador = "TK";
        
        PersistentDataManager.SetString("NombreArcade", nombreJugador);
        PersistentDataManager.SetString("Matricula", matriculaJugador);
        PlayerProgreso.instance.SetNombreDelJugador(nombreJugador);
        PlayerProgreso.instance.SetMatriculaDelJugador(matriculaJugador);

        Config.efectoVignette = true;

        PersistentDataManager.SetInt("EfectoVignette", Config.efectoVignette ? 1: 0);
        Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.High;
        PlayerPrefs.GetInt("respawnAutomatico", (int)Config.hacerRespawnsALaMinimaQueFalle);
        tipoCamara = 0;
        PersistentDataManager.SetInt("tipoCamara", (int)tipoCamara);
        PersistentDataManager.SetInt("valorInicialTipoInput", (int)Config.configInput);
        manoVirtual = PersistentDataManager.GetInt("RotacionManoVirtualArcade", 1) == 1;
        Config.giroDetectadoPorRotacionDelMando = manoVirtual ? true : false;

        if (!estadoVR)
        {

            if (Config.configInput != Config.ConfigsInput.teclado && Config.configInput != Config.ConfigsInput.Mando && Config.configInput != Config.ConfigsInput.Volante)
            {
                Config.configInput = Config.ConfigsInput.teclado;
            }
        }

        if (Config.configInput == Config.ConfigsInput.teclado || Config.configInput == Config.ConfigsInput.Mando || Config.configInput == Config.ConfigsInput.Volante)
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;
        }
        else
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;

        }
        m_controladorSofa.AplicarDispositivoSeleccionado();




        //Modo Zurdo
        Config.modoZurdo = false;
        PersistentDataManager.SetInt("valorInicialModoZurdo", Config.modoZurdo ? 1 : 0);
        

        PersistentDataManager.SetInt("dificultadArcade", (int)Config.dificultadCircuito);
        if (Config.dificultadCircuito == 0)
        {
            Config.dificultadIA = Config.DIFICULTAD_NORMAl;

        }
        else if (Config.dificultadCircuito == 1)
        {
            Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
        }
        else 
        {
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
        }


        if (Config.dificultadCircuito > 1)
        {
            Config.modoFormulaTK = true;
        }
        else
        {
            Config.modoFormulaTK = false;
        }

        PlayerProgreso.instance.dificultadActual = Config.dificultadCircuito + 1;
        PlayerProgreso.instance.rampaDinamicas = PlayerProgreso.EstadoRampasDinamicas.EncendidasSiempre;
        PersistentDataManager.SetInt("rampasDinamicas", (int)PlayerProgreso.instance.rampaDinamicas);
        Progreso.PlayerProgreso.instance.escalaCircuito = 2;
        CargarCircuitosYPowerUpsPartidaPre();

    }

    public void CargarCircuitosYPowerUpsPartidaPre()
    {
        int cuentaPowerups = 9;
        PlayerProgreso.instance.numeroDePuntosEnElTorneo = 0;
        PlayerProgreso.instance.participantesTorneo.Clear();
        PlayerProgreso.instance.participantesTorneoIA.Clear();
        PlayerProgreso.instance.heAcabadoTorneo = false;
        Config.numeroActualDeCarrera = 1;
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[cuentaPowerups];
        int contador = 0;
        string powerups = "";
        //TODOS PWUPS ON
        for (int i = 0; i < 9; i++)
        {
            // All nine buttons are used in index order, so the saved string is "111111111" and the
            // array holds all nine types.
            powerups += "1";

            Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][contador] = this.powerups[i].m_tipoPwUp;
            contador++;
        }

        PersistentDataManager.SetString("powerUpsCarreraRapida", powerups);


        fusiones = true;
        PersistentDataManager.SetInt("QuieroFusiones", fusiones ? 1 : 0);
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = fusiones;
        //Copiamos Los ajustes en las siguientes carreras
        for (int i = 1; i < 4; i++)
        {
            // The same array instance is shared by all four races.
            Config.powerupsEnCarrera[i] = Config.powerupsEnCarrera[0];
            Config.carreraConFusiones[i] = Config.carreraConFusiones[0];

        }
        circuitosLista = new List<int>();
        // Fixed circuit list [0, 4, 9, 16]: Test Drive, Bahrein, Azerbaijan, Singapore, with 2, 3,
        // 4 and 3 laps from DameNumeroDeVueltasSegunCircuito.
        circuitosLista.Add(0);
        circuitosLista.Add(4);
        circuitosLista.Add(9);
        circuitosLista.Add(16);

        for (int i = 0; i < 4; i++)
        {
            if (i < circuitosLista.Count)
            {
                Config.circuito[i] = pistas[circuitosLista[i]];
            }
            else
            {
                Config.circuito[i] = "";
            }
        }
        PersistentDataManager.SetInt("valorInicialCircuitos", circuitosLista[0]);

        for (int i = 0; i < circuitosLista.Count; i++)
        {
            Config.numeroVueltas[i] = DameNumeroDeVueltasSegunCircuito(circuitosLista[i]);
        }
        Config.porcentajeMejoraDeCochePlayer = PlayerProgreso.instance.NivelDelCoche(PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));
   

        GuardarCircuitosPlayerPref();
         Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;

            SetearCarreraRapida(0);

    }
    #endregion
    /// <summary>
    /// Lap count for a circuit index in pistas. For example index 3 gives 5 and index 0 gives 2.
    /// Any index outside 0 to 21 gets 3.
    /// </summary>
    public static int DameNumeroDeVueltasSegunCircuito(int indexCircuito)
    {
        switch (indexCircuito)
        {
            case 0:
                return 2;
            case 1:
                return 3;

            case 2:
                return 4;
            case 3:
                return 5;
            case 4:
                return 3;
            case 5:
                return 4;
            case 6:
                return 3;
            case 7:
                return 3;
            case 8:
                return 3;
            case 9:
                return 4;

            case 10:
                return 3;
            case 11:
                return 3;
            case 12:
                return 4;
            case 13:
                return 3;

            case 14:
                return 4;
            case 15:
                return 4;
            case 16:
                return 3;
            case 17:
                return 3;
            case 18:
                return 4;
            case 19:
                return 3;
            case 20:
                return 3;
            case 21:
                return 5;

            default:
                return 3;

        }
    }
    /// <summary>
    /// Draws an index from 0 to 21, Range's upper bound being exclusive. When a draw equals the
    /// entry being checked it draws again, and i-- makes the loop test that same position on the
    /// next pass. With an empty list the first draw is returned.
    /// </summary>
    int CircuitoAleatorio()
    {
        int indexCircuitoRandom = UnityEngine.Random.Range(0, 22);
        if (circuitosLista.Count == 0)
        {
            return indexCircuitoRandom;
        }
        else
        {
            for (int i = 0; i < circuitosLista.Count; i++)
            {
                if (circuitosLista[i] == indexCircuitoRandom)
                {
                    indexCircuitoRandom = UnityEngine.Random.Range(0, 22);
                    i--;
                }
            }
        }

        return indexCircuitoRandom;
    }

    InputManager.JoyInput teclado;
    InputManager.JoyInput volante;
    InputManager.JoyInput senDer;
    InputManager.JoyInput senIzq;
    InputManager.JoyInput mando;
    InputManager.JoyInput rudder;

    /// <summary>
    /// Device table: 0 keyboard, 1 keyboard with at least one hand sensor, 2 gamepad, 3 wheel, 4
    /// wheel with at least one sensor, 5 both hand sensors, 6 rudder with at least one sensor.
    /// </summary>
    public bool[] controlesConectados = new bool[7];
    /// <summary>
    /// Recomputes every slot from the current existe flags of m_controladorSofa. Update calls it
    /// each frame once the menu values are loaded.
    /// </summary>
    public void ControlesDetectados()
    {
        if (m_controladorSofa.teclado.existe)
        {
            controlesConectados[0] = true;
        }
        else
        {
            controlesConectados[0] = false;
        }
        if (m_controladorSofa.teclado.existe)
        {
            if (m_controladorSofa.senDer.existe || m_controladorSofa.senIzq.existe)
            {
                controlesConectados[1] = true;
            }
            else
            {
                controlesConectados[1] = false;
            }
        }
        else
        {
            controlesConectados[1] = false;
        }
        if (m_controladorSofa.mando.existe)
        {
            controlesConectados[2] = true;
        }
        else
        {
            controlesConectados[2] = false;
        }
        if (m_controladorSofa.volante.existe)
        {
            controlesConectados[3] = true;
        }
        else
        {
            controlesConectados[3] = false;
        }
        if (m_controladorSofa.volante.existe)
        {
            if (m_controladorSofa.senDer.existe || m_controladorSofa.senIzq.existe)
            {
                controlesConectados[4] = true;
            }
            else
            {
                controlesConectados[4] = false;
            }
        }
        else
        {
            controlesConectados[4] = false;
        }

        if (m_controladorSofa.senDer.existe && m_controladorSofa.senIzq.existe)
        {
            controlesConectados[5] = true;
        }
        else
        {
            controlesConectados[5] = false;
        }
        if (m_controladorSofa.rudder.existe)
        {
            if (m_controladorSofa.senDer.existe || m_controladorSofa.senIzq.existe)
            {
                controlesConectados[6] = true;
            }
            else
            {
                controlesConectados[6] = false;
            }
        }
        else
        {
            controlesConectados[6] = false;
        }
    }
    /// <summary>
    /// Picks a default input in this order: wheel with sensor, wheel, both sensors, gamepad,
    /// keyboard with sensor, and keyboard otherwise. The rudder is never chosen here.
    /// </summary>
    public Config.ConfigsInput PrioridadDeControl()
    {
        if (controlesConectados[4])
        {
            return Config.ConfigsInput.VolanteSensor;
        }
        if (controlesConectados[3])
        {
            return Config.ConfigsInput.Volante;
        }
        if (controlesConectados[5])
        {
            return Config.ConfigsInput.Sensores;
        }
        if (controlesConectados[2])
        {
            return Config.ConfigsInput.Mando;
        }
        if (controlesConectados[1])
        {
            return Config.ConfigsInput.SensorTeclado;
        }
        return Config.ConfigsInput.teclado;
    }
    /// <summary>
    /// Detects devices, then takes the saved input mode. A missing key (-1) falls back to
    /// PrioridadDeControl, and so does a saved mode whose device slot is false. Without VR only
    /// keyboard, gamepad or wheel is kept. tipoControl is set from the result and the label is
    /// drawn without stepping.
    /// </summary>
    void CargarControles()
    {

        ControlesDetectados();
        if (PersistentDataManager.GetInt("valorInicialTipoInput", -1) == -1)
        {
            Config.configInput = PrioridadDeControl();
        }
        else
        {
            Config.configInput = (Config.ConfigsInput)PersistentDataManager.GetInt("valorInicialTipoInput", -1);
            switch (Config.configInput)
            {
                case Config.ConfigsInput.teclado:
                    if (!controlesConectados[0])
                    {
                        Config.configInput = PrioridadDeControl();
                    }
                    break;
                case Config.ConfigsInput.Volante:
                    if (!controlesConectados[3])
                    {
                        Config.configInput = PrioridadDeControl();
                    }
                    break;
                case Config.ConfigsInput.VolanteSensor:
                    if (!controlesConectados[4])
                    {
                        Config.configInput = PrioridadDeControl();
                    }
                    break;
                case Config.ConfigsInput.Sensores:
                    if (!controlesConectados[5])
                    {
                        Config.configInput = PrioridadDeControl();
                    }
                    Config.giroDetectadoPorRotacionDelMando = manoVirtual ? true : false;
                    break;
                case Config.ConfigsInput.SensorTeclado:
                    if (!controlesConectados[1])
                    {
                        Config.configInput = PrioridadDeControl();
                    }
                    break;
                case Config.ConfigsInput.Mando:
                    if (!controlesConectados[2])
                    {
                        Config.configInput = PrioridadDeControl();
                    }
                    break;
                case Config.ConfigsInput.Rudder:
                    if (!controlesConectados[6])
                    {
                        Config.configInput = PrioridadDeControl();
                    }
                    break;
                default:
                    break;
            }
        }
        if (!estadoVR)
        {

            if (Config.configInput != Config.ConfigsInput.teclado && Config.configInput != Config.ConfigsInput.Mando && Config.configInput != Config.ConfigsInput.Volante)
            {
                Config.configInput = Config.ConfigsInput.teclado;
            }
        }

        if (Config.configInput == Config.ConfigsInput.teclado || Config.configInput == Config.ConfigsInput.Mando || Config.configInput == Config.ConfigsInput.Volante)
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.soloCabeza;
        }
        else
        {
            Config.tipoControl = PlayerGenerico.TipoControlesVR.unaMano;

        }
        AccionBotonControles(true);
    }
    #region OpcionesPorSiError
    public void CerrarJuego()
    {
        // Quits the application.
        Application.Quit();
    }
    #endregion

    #region Zombiarcades

    public GameObject botonesPanelSeleccion;
    public GameObject clienteZombi;
    bool panelClienteZombi;

    /// <summary>
    /// Opens (true) or closes (false) the zombie-client panel in place of the selection buttons.
    /// The cabinet view is switched on when opening, or off and the sofa restored when closing, but
    /// only while no hand laser has been reparented. MovimientoPaneles closes this panel before any
    /// other handling.
    /// </summary>
    public void abrirCerrarModoZombi(bool accion)
    {
        //abrir
        if (accion )
        {
            if (!arcadeActivadoSensores)
            {
                ModoArcadeConSensor();
                m_controladorSofa.ApagarEncenderSofa(false);
                m_controladorSofa.tecaldoFuncional = false;
            }

        }
        else
        {
            if (!arcadeActivadoSensores)
            {
                recreativa.SetActive(false);
                m_controladorSofa.ApagarEncenderSofa(true);
                m_controladorSofa.tecaldoFuncional = true;
                arcadeActivado = false;
            }
            
        }
        panelClienteZombi = accion;
        clienteZombi.SetActive(accion);
        botonesPanelSeleccion.SetActive(!accion);

    }
    #endregion

    public GameObject Teclado;

    public TextMeshProUGUI titutloTeclado;
    public GameObject cerrarPanel1;
    bool listeningTextoIniciado;

    #region Teclado normal
    /// <summary>
    /// Appends a key to the name (numTeclado 0, up to 15 characters) or the plate (1, up to 5).
    /// Extra keys are ignored once the limit is reached. The key is upper-cased while
    /// modoMayusculas is true. The field's cursor is then shown only while the field is empty.
    /// </summary>
    public void AccionBotonTeclaEscribe(string tecla)
    {
        var texto = text_nombre;
        switch (numTeclado)
        {
            case 0:
                texto = text_nombre;
                maximoLetras = 15;
                break;
            case 1:
                texto = text_matricula;
                maximoLetras = 5;
                break;

            default:
                texto = text_nombre;
                break;
        }
        if (texto.text.Length >= maximoLetras)
            return;

        // With numTeclado 2, keys that are not digits are dropped.
        var numerico = int.TryParse(tecla, out int num);
        if (numTeclado == 2)
        {
            if (!numerico)
            {
                return;
            }
        }

        if (modoMayusculas)
        {
            tecla = tecla.ToUpper();
        }
        texto.text += tecla;


        switch (numTeclado)
        {
            case 0:

                if (text_nombre.text == "")
                {
                    cursorNombre.gameObject.SetActive(true);
                }
                else
                {
                    cursorNombre.gameObject.SetActive(false);
                }

                break;
            case 1:
                if (text_matricula.text == "")
                {
                    cursorMatricula.gameObject.SetActive(true);
                }
                else
                {
                    cursorMatricula.gameObject.SetActive(false);
                }
                break;

            case 2:
                if (inputCodigoAmigo.text == "")
                {
                    cursorCodigoAmigo.gameObject.SetActive(true);
                }
                else
                {
                    cursorCodigoAmigo.gameObject.SetActive(false);
                }
                break;
            case 3:
                if (inputIp.text == "")
                {
                    cursorIp.gameObject.SetActive(true);
                }
                else
                {
                    cursorIp.gameObject.SetActive(false);
                }
                break;
            default:
                break;
        }


    }

    #endregion
    #region Teclados Numericos
    /// <summary>
    /// Removes the last character of the name or plate field. An empty field is left as is. The
    /// cursor is then updated for the current field.
    /// </summary>
    public void AccionBotonBorrar()
    {
        var texto = text_nombre;
        switch (numTeclado)
        {
            case 0:
                texto = text_nombre;

                break;
            case 1:
                texto = text_matricula;

                break;

            default:
                texto = text_nombre;
                break;
        }
        if (texto.text.Length > 0)
        {
            texto.text = texto.text.Remove(texto.text.Length - 1);
        }
        
        switch (numTeclado)
        {
            case 0:

                if (text_nombre.text == "")
                {
                    cursorNombre.gameObject.SetActive(true);
                }
                else
                {
                    cursorNombre.gameObject.SetActive(false);
                }

                break;
            case 1:
                if (text_matricula.text == "")
                {
                    cursorMatricula.gameObject.SetActive(true);
                }
                else
                {
                    cursorMatricula.gameObject.SetActive(false);
                }
                break;

            case 2:
                if (inputCodigoAmigo.text == "")
                {
                    cursorNombre.gameObject.SetActive(true);
                }
                else
                {
                    cursorNombre.gameObject.SetActive(false);
                }
                break;

            default:
                break;

        }
    }
    #endregion
    bool modoMayusculas;
    int maximoLetras = 0;
    /// <summary>
    /// A shift value of true does nothing here, since Update already sets modoMayusculas while
    /// Shift is held. A value of false, sent by Caps Lock, toggles it.
    /// </summary>
    public void AccionBotonMayusculas(bool shift = false)
    {
        if (!shift)
        {
            modoMayusculas = !modoMayusculas;
        }

    }
    /// <summary>
    /// Confirms the on-screen keyboard. An empty name becomes "PLAYER" and an empty plate "TK". The
    /// value is copied into nombreJugador or matriculaJugador and PlayerProgreso, and the keyboard
    /// is closed. Saving to the persistent store is left to EfectoTextoSeleccionado and
    /// AplicarTodosLosDatos.
    /// </summary>
    public void AccionBotonAceptarTexto()
    {
        var texto = text_nombre;
        switch (numTeclado)
        {
            case 0:
                texto = text_nombre;

                break;
            case 1:
                texto = text_matricula;

                break;

            default:
                texto = text_nombre;
                break;
        }
        //NOMBRE
        if (numTeclado == 0)
        {
            if (texto.text == "")
            {
                texto.text = "PLAYER";
            }

            nombreJugador = texto.text;
            text_nombre.text = texto.text;
            PlayerProgreso.instance.SetNombreDelJugador(text_nombre.text);
            CerrarTeclado();
        }
        //Matricula
        else if (numTeclado == 1)
        {
            if (texto.text == "")
            {
                texto.text = "TK";
            }

            matriculaJugador = texto.text;
            text_matricula.text = texto.text;
            PlayerProgreso.instance.SetMatriculaDelJugador(text_matricula.text);
            CerrarTeclado();
        }
        //Codigo amigo
        else if (numTeclado == 2)
        {

            CerrarTeclado();
        }
    }

    #region panelInfoIp
    public GameObject panelInfoIP;

    /// <summary>
    /// Shows the panel that explains the private-server address. CerrarPanelInfoIp hides it.
    /// </summary>
    public void AccionBotonAbrirPanelInfoIp()
    {
        panelInfoIP.SetActive(true);
    }
    public void CerrarPanelInfoIp()
    {
        panelInfoIP.SetActive(false);
    }
    #endregion
}

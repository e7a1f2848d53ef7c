/*
 * A single persistent component holds the race-wide state that other scripts read through the
 * static instance. That state covers rig and hand transforms, powerup offsets, cached layer
 * numbers, mission counters and settings. Awake keeps only the first copy alive across scene
 * loads. Start then runs as a coroutine: it reads the online identity, control and camera
 * preferences, layer indices, child offset transforms and mixer volumes. After that it waits until
 * the player's easy mission exists before marking completed missions. The moving-track section
 * keeps a range of iRDS waypoints and powerup balloons in step with a moving object and later
 * restores them. LlenarListaPuntosIRDS, or MoverWaypoints with true, must run before
 * MoverWaypoints with false can put anything back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Audio;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// Gestor del juego.Controla los estados del juego y realiza el cambio de pantallas según corresponda.Existe siempre en la escena principal.
/// </summary> 
public partial class GameManager : MonoBehaviour
{
    public enum estadosDelJuego { Menu, IniciandoCarrera, EnCarrera, EnPause, FinDeCarrera, EnCarreraDeEspera, EsperandoJugadoresEnCarrera }
    public enum TipoCamara { primeraPersona, camara3d, recreativa, detrasSinVR, detrasConExpansionSinVR }
    public enum PlataformaJuego { SteamVR, Oculus, PS4, Ios }
    public GameObject prefabcubitokinect;
    public bool versionRecreativaConKinect;
    public bool esTutorial;
    public bool controlesParaZurdos;
    public bool PackMejoraCircuitos2019Activado;
    [HideInInspector]
    public Transform tCabezaCubeman;
    [HideInInspector]
    public Transform tManoDchaCubeman;
    [HideInInspector]
    public Transform tManoIzdaCubeman;
    [HideInInspector]
    public Transform tOffsetManoDchaCubeman;
    [HideInInspector]
    public Transform tOffsetManoIzdaCubeman;
    public LayerMask layersLuzCircuito;
    public LayerMask layersRecolocarTrasGolpe;
    public LayerMask layerCamaraIRDS;
    public TrampasPistas trampasPistasActual;
    public GameObject prefabDummyDios;
    public GameObject prefabPilotoIA;
    [HideInInspector]
    public CamaraManager camaraManager;
    /// <summary>
    /// Start sets this to Menu and passes it straight to OnCambioDeEstado, so subscribers get the
    /// Menu state as soon as Start runs.
    /// </summary>
    public estadosDelJuego estadoActualDelJuego;
    [HideInInspector]
    public UnityEvent enCambioDeIdioma;
    public GestorMejorasTaller gestorMejoras;
    public GameObject prefabCochePhoton;
    public Vector3 empujadorCamaraDestino;
    public Vector3 empujadorCamaraActual;
    public bool dentroDeEsferaCollider;
    public bool bajaCalidad;
    [HideInInspector]
    public int cochesEnMeta;
    [HideInInspector]
    public GameSession gameSession;
    public TipoCamara tipoCamara;
    public PlataformaJuego plataforma;

    /// <summary>
    /// Assigned in Awake by the first GameManager to wake; later copies destroy their own
    /// GameObject and leave this reference untouched.
    /// </summary>
    public static GameManager instance;
    [HideInInspector]
    public Transform tJugador;
    [HideInInspector]
    public bool irAPodio;
    [HideInInspector]
    public Transform tManoDchaVisible;
    [HideInInspector]
    public PhotonVoiceNetwork photonVoiceNetwork;
    [HideInInspector]
    public Transform tManoIzdaVisible;
    [HideInInspector]
    public Transform tHelperIKCabeza;
    public Transform tCabeza;
    public Transform tHelperPosicionCabeza;
    [HideInInspector]
    public Transform tHelperPosicionAlternativaCamara;
    [HideInInspector]
    public Transform tZonaDeJuego;
    [HideInInspector]
    public Transform tModeloManoDchaVisible;
    [HideInInspector]
    public Transform tModeloManoIzdaVisible;
    [HideInInspector]
    public ManoRayman manoRaymanDcha;
    [HideInInspector]
    public ManoRayman manoRaymanIzda;
    [HideInInspector]
    public Transform tSensorCorregidoManoDcha;
    [HideInInspector]
    public Transform tSensorCorregidoManoIzda;
    public GameObject prefabManos;
    public GameObject prefabPlayerSteam;
    public GameObject prefabPlayerPS4;
    public Material mRetrovisorSimple;
    public Material mRetrovisorDchoLow;
    public Material mRetrovisorIzdoLow;
    public LayerMask mascaraCamaraRetrovisores;

    public UnityEngine.Audio.AudioMixer audioMixer;
    public string escenaCircuito;
    public string escenaCircuitoAnterior;
    /// <summary>
    /// Because the field is public and serialized, a value saved in the inspector replaces this
    /// initializer. The track names should therefore be edited on the scene object as well as here.
    /// </summary>
    public string[] pistasNombre = new string[22] { "Test Drive", "Spain", "Arab Emirates", "Australia", "Bahrein", "Russia", "Malaysia", "China", "Monaco", "Azerbaijan", "Austria", "England", "Germany", "Hungary", "Belgium", "Italy", "Singapore", "Japan", "United States", "Mexico", "Brazil", "Canada" };


    public bool inicializacionCircuitoOK;
    [HideInInspector]
    public PlayerGenerico playerGenerico;
    public EVP.TireMarksRenderer[] tireMarksRenderers;
    [HideInInspector]
    public MovimientoManos movimientoManos;
    [HideInInspector]
    public EleccionCartelEnBoxes eleccionCartelEnBoxes;
    /// <summary>
    /// Filled in Start from the localPosition of the offsets/helper-conduccion child, so the value
    /// comes from the prefab layout rather than from this field's default.
    /// </summary>
    [HideInInspector]
    public Vector3 offsetHelperConducionRespectoVolante;
    [HideInInspector]
    public Vector3 offsetHelperRebufoRespectoVolante;
    [HideInInspector]
    public Transform tOffsetIndicadorHijoDeVolante;
    public GameObject prefabVolanteDios;
    [HideInInspector]
    public Transform tVolanteDios;
    [HideInInspector]
    public Transform tVolante;
    [HideInInspector]
    public Transform tVolanteVisualDios;
    [HideInInspector]
    public Transform tOffsetVolanteDiosHijoDeHelperPosicionCabeza;
    [HideInInspector]
    public Transform tOffsetVolanteDiosEnPuntoAnclajeKart;
    public GameObject prefabIndicadores;
    [HideInInspector]
    public Transform tIndicadores;
    [HideInInspector]
    public Indicadores indicadores;
    [HideInInspector]
    public Quaternion qRotacionLocalInicialVolanteReferencia;
    [HideInInspector]
    public ConfiguracionKart configKartJugador;
    public LayerMask cullingParaCamaraiRDS;
    public LayerMask cullingParaCamaraEyeEnRecreativa;
    public LayerMask cullingParaCamaraEyePrimeraPersona;
    public LayerMask cullingParaCamaraEyeEnDios;
    [HideInInspector]
    public Camera camaraiRDS;
    [HideInInspector]
    public IRDS.Camara.IRDSCarCamera scriptCamaraiRDS;
    [HideInInspector]
    IRDS.Camara.IRDSCarCamera scriptCamaraiRDSLite;
    public RenderTexture renderTextureCamaraiRDS;
    [HideInInspector]
    public PilotoEnRecreativa pilotoRecreativa;
    [HideInInspector]
    public VolanteDios scriptVolanteDiosParaReferenciasRecreativa;
    public GameObject prefabRetrovisorCentral;
    public GameObject prefabPowerup;
    public GameObject prefabRayoBuff;
    public Shader shaderDesaparecer;
    public Texture texturaSliceDefault;
    [HideInInspector]
    public Transform tPuppetJugadorManoDcha;
    [HideInInspector]
    public Transform tPuppetJugadorManoIzda;
    [HideInInspector]
    public Transform tOffsetMartilloDcha;
    [HideInInspector]
    public Transform tOffsetMartilloDchaThor;
    [HideInInspector]
    public Transform tOffsetMartilloIzdaThor;
    [HideInInspector]
    public Transform tOffsetMartilloDchaThorIA;
    [HideInInspector]
    public Transform tOffsetMartilloIzda;
    [HideInInspector]
    public Transform tOffsetMartilloHijoManoOriginal;
    [HideInInspector]
    public Transform tOffsetBazokaDcha;
    [HideInInspector]
    public Transform tOffsetBazokaIzda;
    [HideInInspector]
    public Transform tOffsetTochoDcha;
    [HideInInspector]
    public Transform tOffsetTochoIzda;
    [HideInInspector]
    public Transform tOffsetHieloDcha;
    [HideInInspector]
    public Transform tOffsetHieloIzda;
    [HideInInspector]
    public Transform tOffsetLataDcha;
    [HideInInspector]
    public Transform tOffsetLataIzda;
    [HideInInspector]
    public Transform tOffsetEscudoDcha;
    [HideInInspector]
    public Transform tOffsetEscudoIzda;
    [HideInInspector]
    public Transform tOffsetPocimaMiniDcha;
    [HideInInspector]
    public Transform tOffsetPocimaMaxiDcha;
    [HideInInspector]
    public Transform tOffsetPocimaMiniIzda;
    [HideInInspector]
    public Transform tOffsetPocimaMaxiIzda;
    [HideInInspector]
    public Transform tOffsetGallinaDcha;
    [HideInInspector]
    public Transform tOffsetGallinaIzda;
    [HideInInspector]
    public Transform tOffsetPlatanoDcha;
    [HideInInspector]
    public Transform tOffsetPlatanoIzda;
    [HideInInspector]
    public Transform tOffsetGenericoLanzarConBotones;
    [HideInInspector]
    public Transform tOffsetMartilloLanzarConBotones;
    [HideInInspector]
    public UnityEvent eventoCambioCamara;
    [HideInInspector]
    public Powerup[] powerUps;
    public GameObject prefabPowerups;
    [HideInInspector]
    public Transform tOffsetPuntoiRDSMaxi;
    [HideInInspector]
    public Transform tOffsetPuntoiRDSNormal;
    public Material materialInvisible;
    public Material materialCocheRespawn;

    [HideInInspector]
    public bool carreraDeEspera;

    public GameObject prefabEfectoVerdeDesaparicion;

    [HideInInspector]
    public Dictionary<int, IRDS.AI.IRDSCarControllerAI> cochesEnCircuito;

    [Tooltip("0 = particulas aplastar, 1 = particulas en suspension, 2 = particulasBuff")]
    public GameObject[] particulasPowerUps;
    public GameObject detectorColisionesPrefab;

    public GameObject iceCube;

    //CACHEOS POR SI ES GANADOR A GUARDAR
    [HideInInspector]
    public float velocidadCochePlayer;
    [HideInInspector]
    public float motorCochePlayer;
    [HideInInspector]
    public float neumaticosCochePlayer;
    [HideInInspector]
    public float pesoCochePlayer;
    [HideInInspector]
    public float frenosCochePlayer;
    [HideInInspector]
    public ControladorNiebla controladorNiebla;

    public RadioManager radioManager;
    [HideInInspector]
    public bool masterCargado;

    public AudioSource audioSourceMusica, reproductorSonidosFusiones, audioSourceRadio;
    [HideInInspector]
    public bool circuitoLluvioso;

    [HideInInspector]
    public bool puedoSalirConTurbo;
    [HideInInspector]
    public float tiempoDesdeQueCogiDelSueloAlgo;

    /// <summary>
    /// Handle for the online watchdog coroutine, which sets it back to null when it finishes so
    /// callers can tell whether one is still pending.
    /// </summary>
    private Coroutine corBlindajeOnline;

    [HideInInspector]
    public Transform[] waypointsTotales;
    [HideInInspector]
    public bool loHeSacadoUnaVez;

    private Coroutine corBuscarWaypoints;
    private WaitForSeconds esperawaypoints = WaitsForCorutines.dameEspera(0.5f);

    [HideInInspector]
    public bool AlguienHaPasadoPorMeta;
    [HideInInspector]
    public float tiempoRestanteParaFinalizarCarrera = 10;
    [HideInInspector]
    public float tiempoAlDarleAEnter = -1f;
    [HideInInspector]
    public int numeroDeVueltaActual;
    private float blindarOnlinetiempoEntreLlegadas = -1;
    private int posicionRanking = 1;
    private bool[] voces = new bool[9];

   

    private float tiempoActualizacionMisiones;

    private bool haEntradoEnEnviarStartOnline;
    private float tiempoMaximoDeCarreraOnline;

    [HideInInspector]
    public bool yaHeActivadoPista;

    private float tiempoExtraEnWarmUp;

    public GameObject particulasExplosion;
    [HideInInspector]
    public float tiempoCarrera;

    private float tiempoDebug;
    [HideInInspector]
    public Transform zepelin;

    private bool heForzadoInicio;
    private float tiempoDesconexionPorNoEmpezar;
    public ControladorIndicadorDeFusiones controladorIndicadorFusiones;
    [HideInInspector]
    public int sonidoCajaActual;
    [HideInInspector]
    public AudioSource[] sonidosCajas;    
    [HideInInspector]
    public int misionContadorNumeroDeRampasDeSaltoUsadasDuranteLaCarrera;
    [HideInInspector]
    public bool misionRebufoAlCompleto;
    [HideInInspector]
    public int misionContadorPowerupsUsados;
    [HideInInspector]
    public float misionTiempoMaximoDeVuelo;
    [HideInInspector]
    public int misionContadorchafadosPorMartillo;
    [HideInInspector]
    public int misionContadorChafadosPorGallina;
    [HideInInspector]
    public int misionContadorCongelados;
    [HideInInspector]
    public bool misionEmpujoPorSerGrande;
    [HideInInspector]
    public int misionContadorDeTurbos;
    [HideInInspector]
    public int misionContadorPlatanosExitosos;
    [HideInInspector]
    public int misionContadorJugadoresEnpequeñecidos;
    [HideInInspector]
    public int misionContadorFusionesRealizadas;
    [HideInInspector]
    public bool misionHeDañadoConBazokaPlatano;
    [HideInInspector]
    public bool misionHeRotoATAT;
    [HideInInspector]
    public bool misionHeRotoZepelin;
    [HideInInspector]
    public bool misionExitoConGallinaRoja;
    [HideInInspector]
    public int misionContadorMaxRayosAmarillos;
    [HideInInspector]
    public bool misionExitoRebotandoGallinaConMartillo;
    [HideInInspector]
    public bool misionHeEntradoAMetaDeCulo;
    [HideInInspector]
    public bool misionVueltaCompletadaMarchaAtras;
    [HideInInspector]
    public bool misionHeSidoAlgunaVezPrimero;
    [HideInInspector]
    public int misionContadorDerrapesConFuegoAlMaximo;
    [HideInInspector]
    public int misionDriftsEnCarrera;
    [HideInInspector]
    public int misionContadorMisilesAlcanzados;
    [HideInInspector]
    public bool misionHaLanzadoUnPowerupRecogidoDelSuelo;
    [HideInInspector]
    public int misionHaCaidoAlAgua;
    [HideInInspector]
    public float misionContadorSegundosMaximosDerrapados;
    [HideInInspector]
    public bool misionChoqueConCoche;
    [HideInInspector]
    public bool misionChoqueConObstaculo;
    [HideInInspector]
    public bool misionPasaPorMetaPitando;
    [HideInInspector]
    public bool misionPasaA4CochesEn4Segundos;
    [HideInInspector]
    public bool misionPasaA5CochesEn5Segundos;
    [HideInInspector]
    public bool misionPasaDeSerUltimoAPrimeroEnNSegundos;
    [HideInInspector]
    public bool misionSinSalirmeNiChocarmeEnUnaVuelta;
    [HideInInspector]
    public bool misionSinChocarmeEnUnaVuelta;
    [HideInInspector]
    public bool misionSinSalirseDeLaPistaDuranteLaCarrera;
    [HideInInspector]
    public bool sinSalirmeDeCarretera;
    [HideInInspector]
    public bool sinChocarEnVuelta;
    [HideInInspector]
    public bool heJugadoConAlguien = true;
    [HideInInspector]
    public float misionMetrosRecorridosMarchaAtrasSinChocarse;
    [HideInInspector]
    public bool misionfacilCompletada;
    [HideInInspector]
    public bool misionDificilCompletada;
    [HideInInspector]
    public bool haHechoMarchaAdelante;
    [HideInInspector]
    public int numLayerCoche;
    [HideInInspector]
    public int numLayerSuelo;
    [HideInInspector]
    public int numLayerColliderFantasmaOnline;
    [HideInInspector]
    public int numLayerCarBodies;
    [HideInInspector]
    public int numLayerCocheInvisible;

    [HideInInspector]
    public IndicadorCocheMisil indicadorBazokaZepelin;

    [HideInInspector]
    public float tiempoEsperaOnline;
    public float tiempoMaxDesc = 30;

    [HideInInspector]
    public float tiempoInicioPartida;
    public AudioClip[] clipsTurbo;
    [HideInInspector]
    public bool haEmpezado;
    private Coroutine blindajeFinCarrera;
    private bool acabando;
    [HideInInspector]
    public bool enPodioYHechoCamaraNegra;
    private GameObject[] cochesCircuitoParaNonMasterClients;
    /// <summary>
    /// Start overwrites this with the offsets/offset-ik-manovolante-izda child, so anything
    /// assigned in the inspector is replaced at startup.
    /// </summary>
    public Transform tOffsetManoVolanteIKIzda;
    [HideInInspector]
    public Transform tOffsetManoVolanteIKDcha;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlinePlatano;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlinePotiMin;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlinePotiMax;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineMartilloJugadorAuto;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineMartilloJugadorManual;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineMartilloIAMasterClient;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineMartilloIAClient;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineZooka;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineLata;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineEscudo;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineGallina;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineTocho;
    [HideInInspector]
    public Transform tOffsetManoDchaJugOnlineHielo;
    [HideInInspector]
    public Transform tOffsetManoDchaIAPlatano;
    [HideInInspector]
    public Transform tOffsetManoDchaIAPotiMin;
    [HideInInspector]
    public Transform tOffsetManoDchaIAPotiMax;
    [HideInInspector]
    public Transform tOffsetManoDchaIAMartilloJugadorAuto;
    [HideInInspector]
    public Transform tOffsetManoDchaIAMartilloJugadorManual;
    [HideInInspector]
    public Transform tOffsetManoDchaIAMartilloIAMasterClient;
    [HideInInspector]
    public Transform tOffsetManoDchaIAMartilloIAClient;
    [HideInInspector]
    public Transform tOffsetManoDchaIAZooka;
    [HideInInspector]
    public Transform tOffsetManoDchaIALata;
    [HideInInspector]
    public Transform tOffsetManoDchaIAEscudo;
    [HideInInspector]
    public Transform tOffsetManoDchaIAGallina;
    [HideInInspector]
    public Transform tOffsetManoDchaIATocho;
    [HideInInspector]
    public Transform tOffsetManoDchaIAHielo;
    [HideInInspector]
    public bool clienteIniciado;
    [HideInInspector]
    public bool laIAYaMeHaHechoElFakeDeLanzamiento;
    [HideInInspector]
    public Transform fpsCounter;
    [HideInInspector]
    public bool seHaIdoElMasterYNoSeHaPodidoSetearBienELJuegoEnElNuevo;
    [HideInInspector]
    public string infoDesconexion;
    private float desconexionForzada;
    private Coroutine InicializarJugadorCor;
    private Coroutine InicializarPartidaCor;
    private bool enCarreraNormal;
    public CochePhoton miCochePhoton;
    private bool voyPrimero;
    private float[] tiemposAdelantamiento = new float[9];
    [HideInInspector]
    public ManagerPantallaPause pantallaRanking;
    private bool yaHeInstanciadoPodio;
    [HideInInspector]
    public bool enPodio;
    private string MINOMBRE;
    private string NICK;
    private string MIPAIS;
    private string NICKNAMEJUGONLINE;
    /// <summary>
    /// Passed as the fallback when Start reads the stored "MiPais" key in online mode, so a player
    /// with no saved country keeps this value.
    /// </summary>
    private string PAISJUGONLINE = "flags_team_11";
    private Coroutine esperarAControladorMobile;

    private int tkId;
    private int posicionSalida = 1;

    public bool tengoCocheAsignado;
    [HideInInspector]
    public PhotonPlayer instanciandoYaUno;

    float tiempoEsperaPiloto;
    [HideInInspector]
    public bool empezarAGenerarCochesOnline;
    [HideInInspector]
    public MK.Glow.Legacy.MKGlow glowCamaraIRDS;
    public GameObject prefabPostProcessingCameraIRDS;
    [HideInInspector]
    public bool carreraNormalPreparada;
    private Transform tLluvia;
    private bool cesped;
    private bool aireTurbo;
    private bool aireSinTurbo;
    private bool heHechoUltimoReset;
    private int antiguoAireSinTurbo;
    private bool enPausa;
    private int contRanking;
    [HideInInspector]
    public ManagerPantallaPause pantallaPausa;
    [HideInInspector]
    public ControladorMobile controladorMobile;
    private bool jugadorHaPasadoPorMeta;
    private Coroutine corBlindajeIrAPodioOnline;
    private Coroutine podioCor;
    private bool acabaPorDescalificacion;
    [Space(5f)]
    [Header("Materiales Low")]
    public Material glowLOW;
    public Material recreativaMatLow;
    public Material cartelcurvaMatLow;
    public Material rampaPropulsoraMatLow;
    public Material circuitoMatLow;
    public Material circuitoMojadoMatLow;
    public Material simpleTownMetalicMatLow;
    public Material simpleTownMetalicMatATope;
    public Material vegetacion;
    public Material Mono;
    public Material simpletownUnlitLigthmap;
    public Material volanteMat;
    /// <summary>
    /// Helpers and caches for the moving-track section: the two helper objects are created on
    /// demand and parented under the moving object, and the stored parents and first sibling index
    /// are what MoverWaypoints(false) uses to put everything back.
    /// </summary>
    private GameObject HelperPuntosIRDSModificados;
    private GameObject HelperPowerupsModificados;
    private Transform padreInicialPuntosWaypoints;
    private GameObject padreInicialPowerups;
    /// <summary>
    /// Waypoint transforms of the moving stretch in their original sibling order; the restore step
    /// depends on this order matching consecutive indices starting at primerPuntoIRDSModificado.
    /// </summary>
    private List<Transform> puntosIRDSModificados = new List<Transform>();
    private int primerPuntoIRDSModificado;
    /// <summary>
    /// Whole seconds since the Unix epoch at the moment CalcularTiempoInicioCarreraEnEpoch last
    /// ran; it stays 0 until then.
    /// </summary>
    private int TiempoEpochInicioCarrera;

    #region EVENTOS
    public delegate void CambioDeEstado(estadosDelJuego estadoNuevo);
    /// <summary>
    /// Static, so subscribers attach to the type rather than to a particular GameManager object;
    /// Start checks for null before raising it because raising an event with no subscribers would
    /// throw.
    /// </summary>
    public static event CambioDeEstado OnCambioDeEstado;
    #endregion

    #region Common

    /// <summary>
    /// The component is detached from any parent first because DontDestroyOnLoad only keeps root
    /// GameObjects alive. A second manager arriving with a new scene destroys itself and returns
    /// before it can replace instance. The first one registers itself and survives later loads.
    /// </summary>
    private void Awake()
    {
        transform.SetParent(null);
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);
        Debugs.grabarGameplay = false;
    }

    /// <summary>
    /// Watchdog for the online join. After 60 seconds it checks haEmpezado, and if the race still
    /// has not started it disconnects with the expiry message key. It clears its handle whether or
    /// not it disconnected.
    /// </summary>
    private IEnumerator CorrutinaPorSiMeQuedoPilladoEnElOnline()
    {

        int aguantar = 60;

        yield return WaitsForCorutines.dameEspera(aguantar);

        // haEmpezado is read only once, after the full wait, so starting and then stopping before
        // 60 seconds still counts as started.
        if (!haEmpezado)
        {
            DisconnectedOnline("#TIMECONNECTINGEXPIRED");
        }

        corBlindajeOnline = null;
    }
    /// <summary>
    /// Declared as IEnumerator so Unity runs Start as a coroutine; that is what lets it yield each
    /// frame further down while the mission data is not ready.
    /// </summary>
    IEnumerator Start()
    {
        GameManager.instance.loHeSacadoUnaVez = false;


        // Only online races use the plate-based nickname and the stored country; other modes keep
        // whatever these fields already hold.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            NICKNAMEJUGONLINE = Progreso.PlayerProgreso.instance.GetMatriculaDelJugador();
            PAISJUGONLINE = PersistentDataManager.GetString("MiPais", PAISJUGONLINE);
        }

        tiempoCarrera = 0;
        // Left-handed mode survives only with one-hand VR controls. Any other control type, or
        // playing without VR, forces it off, for example two-hand controls in VR.
        if (Config.tipoControl != PlayerGenerico.TipoControlesVR.unaMano || Config.juegoSinVR)
        {
            Config.modoZurdo = false;
        }
        GameManager.instance.tiempoEsperaOnline = Config.tiempoMaxEsperaOnline;
        estadoActualDelJuego = estadosDelJuego.Menu;

        // Every platform except PS4 asks for 90 frames per second; on PS4 the engine default frame
        // rate is left alone.
        if (plataforma != GameManager.PlataformaJuego.PS4)
        {
            UnityEngine.Application.targetFrameRate = 90;

        }


        if (transform.Find("IndicadoresFusiones"))
            controladorIndicadorFusiones = transform.Find("IndicadoresFusiones").GetComponent<ControladorIndicadorDeFusiones>();

        #region Cacheo LAYERS
        // LayerMask.NameToLayer returns -1 for a layer name missing from the project settings, so
        // renaming any of these layers breaks every check that compares against the cached number.
        numLayerCoche = LayerMask.NameToLayer("coche");
        numLayerSuelo = LayerMask.NameToLayer("suelo");
        numLayerColliderFantasmaOnline = LayerMask.NameToLayer("ColliderFantasmaOnline");
        numLayerCarBodies = LayerMask.NameToLayer("CarBodies");
        numLayerCocheInvisible = LayerMask.NameToLayer("cocheInvisible");
        #endregion

        // The stored int is cast straight onto TipoCamara by position, 0 primeraPersona up to 4
        // detrasConExpansionSinVR. Reordering the enum changes what saved preferences mean. With
        // nothing stored, the default is 1 (camara3d) without VR and 0 (primeraPersona) with VR.
        tipoCamara = (TipoCamara)PersistentDataManager.GetInt("tipoCamara", (Config.juegoSinVR) ? 1 : 0);

        if (OnCambioDeEstado != null)
            OnCambioDeEstado(estadoActualDelJuego);
        tOffsetManoVolanteIKIzda = transform.Find("offsets/offset-ik-manovolante-izda");
        tOffsetManoVolanteIKDcha = transform.Find("offsets/offset-ik-manovolante-dcha");

        // Reads the per-hand and per-powerup offset transforms from this object's children, so the
        // offsets hierarchy has to be in place before anything uses those fields.
        LeerOffsetsManoDchaJugOnline();
        LeerOffsetsManoDchIA();
        LeerOffsetsPowerups();
        this.controladorNiebla = GetComponent<ControladorNiebla>();
        this.tOffsetPuntoiRDSMaxi = transform.Find("offsets/puntoCamaraiRDS-Maxi");
        this.tOffsetPuntoiRDSNormal = transform.Find("offsets/puntoCamaraiRDS-Normal");
        // These child transforms are required: Transform.Find returns null when a path is missing,
        // and reading localPosition on null would throw and stop the rest of Start.
        var offsetConducion = transform.Find("offsets/helper-conduccion");
        offsetHelperConducionRespectoVolante = offsetConducion.localPosition;

        var offsetRebufo = transform.Find("offsets/helper-rebufo");
        offsetHelperRebufoRespectoVolante = offsetRebufo.localPosition;
        tOffsetVolanteDiosHijoDeHelperPosicionCabeza = transform.Find("offsets/helper-volantedios");
        tOffsetIndicadorHijoDeVolante = transform.Find("offsets/helper-offsetindicador");
        tOffsetVolanteDiosEnPuntoAnclajeKart = transform.Find("offsets/helper-offsetVolanteDiosEnPuntoAnclajeKart");

        // Stops any earlier waypoint search before starting a new one so only one BuscarWaypoints
        // coroutine runs at a time.
        if (corBuscarWaypoints != null)
        {
            StopCoroutine(corBuscarWaypoints);
        }
        corBuscarWaypoints = StartCoroutine(BuscarWaypoints());

        // Settings are loaded before the mixer is updated so the Config volumes written here are
        // the freshly loaded ones.
        Progreso.PlayerProgreso.instance.CargarSettings();
        ActualizarAudioMixer("Musica_Volumen", Config.volumenMusica);
        ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio);
        ActualizarAudioMixer("FX_Volumen", Config.volumenSFX);
        // A spatialBlend of 0 makes these sources fully 2D, so music and radio play at the same
        // level wherever the listener is.
        if (audioSourceMusica)
            audioSourceMusica.spatialBlend = 0;
        if (audioSourceRadio)
            audioSourceRadio.spatialBlend = 0;
        // Sends the end-of-race force-feedback case when a player already exists. Any exception is
        // swallowed so that the rest of Start, including the mission checks, still runs.
        try
        {
            if (playerGenerico)
            {
                GameManager.instance.ForceFeedback(ForceFeedbackCase.finalizarCarrera, 0.0f, -1.0f);
            }
        }
        catch
        {
        }
        // Yields one frame at a time until the easy mission has been assigned.
        while (Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer == null)
        {
            yield return null;
        }
        if (Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision == Progreso.MisionActual.EstadoMision.completadaSinCobrar)
        {
            misionfacilCompletada = true;
        }

        // The hard mission is read without its own wait, so it must already be assigned by the
        // time the easy one is, or this access would fail.
        if (Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.estadoMision == Progreso.MisionActual.EstadoMision.completadaSinCobrar)
        {
            misionDificilCompletada = true;
        }

    }
    #endregion

    /// <summary>
    /// Subtracting a UTC epoch origin from UtcNow gives seconds since the Unix epoch. The cast to
    /// int drops the fraction: 86400.7 seconds after the origin stores 86400.
    /// </summary>
    void CalcularTiempoInicioCarreraEnEpoch()
    {
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        TiempoEpochInicioCarrera = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
    }

    #region Circuito movil
    /// <summary>
    /// 1: la pista inclinada sube y se queda arriba; 2: sube y vuelve a bajar pasado un tiempo.
    /// </summary>
    public void ActivarCircuito(int accion)
    {
        // Looks the track model up by the name "Modelos" on every call and does nothing if that
        // object or its InclinarPista component is missing.
        GameObject modelos = GameObject.Find("Modelos");
        InclinarPista pista = modelos ? modelos.GetComponent<InclinarPista>() : null;
        if (pista)
        {
            // Only 1 maps to -1; any other value, not just 2, passes 25 to
            // InclinarPista.ActivarPista.
            pista.ActivarPista(accion == 1 ? -1 : 25);
        }
    }

    // guarda los puntos del iRDS del tramo que se mueve con el objeto especial del circuito
    public void LlenarListaPuntosIRDS(int waypointInicial, int waypointFinal)
    {
        // The list is cleared before validation, so a missing iRDS object or a bad range leaves it
        // empty rather than holding the previous stretch.
        puntosIRDSModificados.Clear();
        GameObject irds = GameObject.Find("iRDS");
        if (irds == null || waypointInicial < 0 || waypointFinal < waypointInicial)
            return;
        // The waypoints are expected under a child called "Waypoints" of the first child of the
        // iRDS object.
        padreInicialPuntosWaypoints = irds.transform.GetChild(0).Find("Waypoints");
        if (padreInicialPuntosWaypoints == null)
            return;
        // Remembers where the stretch starts so the restore step can put each point back at its
        // original sibling position.
        primerPuntoIRDSModificado = waypointInicial;
        // The range is inclusive at both ends and clipped to the number of waypoints: asking for
        // 10 to 14 when there are 12 children collects 10 and 11 only.
        for (int i = waypointInicial; i <= waypointFinal && i < padreInicialPuntosWaypoints.childCount; i++)
        {
            puntosIRDSModificados.Add(padreInicialPuntosWaypoints.GetChild(i));
        }
    }

    // true: los puntos del tramo y los powerups pasan a moverse con el objeto especial; false: vuelven a su sitio
    public void MoverWaypoints(bool conObjetoEspecial, Transform objetoEspecial, int waypointInicial, int waypointFinal, Powerup[] powerups)
    {
        if (conObjetoEspecial)
        {
            // The list is refilled only when it is empty, or when its first entry compares as null
            // (Unity treats destroyed objects as null), and only when both indices are real, that
            // is not -1.
            if ((puntosIRDSModificados.Count == 0 || puntosIRDSModificados[0] == null) && waypointInicial != -1 && waypointFinal != -1)
                LlenarListaPuntosIRDS(waypointInicial, waypointFinal);
            if (HelperPuntosIRDSModificados == null)
                HelperPuntosIRDSModificados = new GameObject("HelperPuntosIRDSModificados");
            if (HelperPowerupsModificados == null)
                HelperPowerupsModificados = new GameObject("HelperPowerupsModificados");
            // Passing false places each helper at the moving object's local origin, so the helpers
            // inherit its motion from there.
            HelperPuntosIRDSModificados.transform.SetParent(objetoEspecial, false);
            HelperPowerupsModificados.transform.SetParent(objetoEspecial, false);
            foreach (Transform punto in puntosIRDSModificados)
            {
                // worldPositionStays true keeps each point where it was in the world. From then on
                // it moves together with the object.
                punto.SetParent(HelperPuntosIRDSModificados.transform, true);
            }
            if (powerups != null)
            {
                foreach (Powerup powerup in powerups)
                {
                    // The balloon that is moved is the grandparent of each Powerup, so the Powerup
                    // must sit two levels below it.
                    Transform globo = powerup.transform.parent.parent;
                    // Only the first balloon's parent is recorded, and every balloon is later
                    // returned to it; all balloons passed in are expected to share that parent.
                    if (padreInicialPowerups == null)
                        padreInicialPowerups = globo.parent.gameObject;
                    globo.SetParent(HelperPowerupsModificados.transform, true);
                }
            }
        }
        else
        {
            // Points return in list order to the saved parent. Each gets sibling index first index
            // plus its position: with a first index of 10 and three points, they go back to 10, 11
            // and 12. The list is kept, so a later true call moves the same points again.
            for (int i = 0; i < puntosIRDSModificados.Count; i++)
            {
                puntosIRDSModificados[i].SetParent(padreInicialPuntosWaypoints, true);
                puntosIRDSModificados[i].SetSiblingIndex(primerPuntoIRDSModificado + i);
            }
            if (HelperPowerupsModificados != null && padreInicialPowerups != null)
            {
                // Reparenting removes the child from the helper, so child 0 is taken repeatedly
                // until the helper is empty instead of iterating by index.
                while (HelperPowerupsModificados.transform.childCount > 0)
                {
                    HelperPowerupsModificados.transform.GetChild(0).SetParent(padreInicialPowerups.transform, true);
                }
            }
        }
    }
    #endregion

}

/*
 * Runs the in-race pause screen. ActivarPause switches to the arcade camera, shows the pause
 * canvases and mission status, and outside online races freezes time after a short delay;
 * DesactivarPause reverses each of those steps. While paused, Update reads stick and accept input.
 * CambiarBoton moves the highlight over indicadoresBotones, indexed by BotonesPausa, and
 * AccionBoton runs the chosen entry: resume, exit, restart, mission help, warm-up time changes, or
 * muting an online player. Online, ActualizarJugadorPs4Online fills eight player rows whose mute
 * icons are the mic1–mic8 entries. The exit coroutines fade to black, restore time and audio, and
 * load the next scene, while salirCorr and volviendo stop those paths from running twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using IRDS.AI;
using VolumetricFogAndMist;
using UnityEngine.Networking;
using Progreso;

/// <summary>
/// Start registers this object in GameManager as both pantallaRanking and pantallaPausa. It also
/// subscribes to game-state changes and race-end events, and OnDestroy removes those subscriptions.
/// </summary>
public class ManagerPantallaPause : ManagerPantallaBase
{
	/// <summary>
	/// Pointer object. In sensor-based input modes ActivarPause reparents it to the active hand,
	/// and DesactivarPause hides it again.
	/// </summary>
	public Transform laser;
	/// <summary>
	/// Headset camera. Its culling mask is mascaraUI while paused and mascaraNoUI while racing;
	/// when unassigned it is taken from GameManager.tCabeza.
	/// </summary>
	public Camera camaraVR;
    /// <summary>
    /// Holds the UI and sala layers. Start assigns it, so any inspector value is overwritten.
    /// </summary>
    [HideInInspector]
    public LayerMask mascaraUI;
    /// <summary>
    /// Holds only the sala layer. Resuming restores this mask so the pause hierarchy on the UI
    /// layer stops rendering.
    /// </summary>
    LayerMask mascaraNoUI;

    public RectTransform posIndicadorJugador;


    /// <summary>
    /// Animated character shown in the VR pause scene in place of pantallaJuego. Pausing sets it to
    /// Idle.
    /// </summary>
    public ManagerAnimacionesChica chica;
	public GameObject pantallaJuego;

    /// <summary>
    /// Per-row state of the online player list. The eight rows live in tablaJugadores, and row i's
    /// mute icon is indicadoresBotones[9 + i]. The rows are array elements, so calling SetActive or
    /// SetDisabled on tablaJugadores[i] changes the stored element itself, not a copy.
    /// </summary>
    private struct TablaJugadores
    {
        public string _nombre;
        public int _posEnTabla;
        /// <summary>
        /// A value of -1 marks an empty row. MutearPlayer and PonerQuitarHablando both return early
        /// on it, and PonerQuitarHablando matches speaking players against this id.
        /// </summary>
        public int _idPhoton;
        public bool activo;
        public Image imgAltavoz;
        public Image imgAltavozSel;

        /// <summary>
        /// Fills the row and shows the icon's parent object. The two Image references are looked up
        /// only while unset: the parent gives the speaker image and the icon itself gives the
        /// selected image. The sprites are reassigned on every call, so one row can switch between
        /// mic art (local player) and speaker art (others).
        /// </summary>
        public void SetActive(string nom, int pos, int id, GameObject icono, Sprite nuevoSpriteP, Sprite nuevoSpriteS)
        {
            _nombre = nom;
            _posEnTabla = pos;
            _idPhoton = id;
            activo = true;
            icono.transform.parent.gameObject.SetActive(true);
            if (!imgAltavoz)
            {
                imgAltavoz = icono.transform.parent.GetComponent<Image>();
            }
            if (!imgAltavozSel)
            {
                imgAltavozSel = icono.GetComponent<Image>();
            }
            imgAltavozSel.sprite = nuevoSpriteS;
            imgAltavoz.sprite = nuevoSpriteP;
        }
        /// <summary>
        /// Resets the row to the empty state: blank name, position and id of -1, inactive. Hiding
        /// the icon's parent also removes the row from HayAlgunMicroEncendido and
        /// ConocerBotonMicro, which both test whether that parent is active in the hierarchy.
        /// </summary>
        public void SetDisabled(GameObject icono)
        {
            _nombre = "";
            _posEnTabla = -1;
            _idPhoton = -1;
            activo = false;
            icono.transform.parent.gameObject.SetActive(false);
        }
    }


    public TextMeshProUGUI TextoIDOnlineWarmup;
    public TMP_FontAsset riffic;
    private CamaraManager camaraManager;
    public GameObject[] destruirChicaSprites;
    public GameObject tutorialLevantarMano;
    public GameObject tutorialLevantarManoNoVR;
    private TelevisionManager tv;

    private Coroutine EsperarAntiMonkey;
    /// <summary>
    /// Set once an abandon request has been sent. OnDestroy and VolverAlMenu both check it, so the
    /// server is notified at most once per screen.
    /// </summary>
    private bool yaHeAvisadoAServidor = false;
    public GameObject pantallaRecreativaObj;

	/// <summary>
	/// Unscaled seconds since the last handled input. Update acts on input only when this exceeds
	/// 0.2, then resets it.
	/// </summary>
	float tiempo;
	public bool pausado = false;

    /// <summary>
    /// One ranking row's UI references, filled in the inspector. Start hides the parent object of
    /// every row's nombre text.
    /// </summary>
    [System.Serializable]
    public struct infoJugador
    {
        public Text nombre;
        public Text tiempo;
        public Text pos;
        public Text xp;
        public Image icono;
        public Image bandera;
        public TextMeshProUGUI rango;
        public GameObject iconoMoneda;
    }
    public infoJugador[] infoJugadores = new infoJugador[8];

    /// <summary>
    /// antiMonkey is true for about one unscaled second after ActivarPause, counted by cAntiMonkey.
    /// While it is set, Update ignores accept, so an accept held at the moment of pausing does not
    /// press the preselected button.
    /// </summary>
    bool antiMonkey = false;
    float cAntiMonkey =0;

    /// <summary>
    /// Cached 0.3 second wait used by PonerTimeScaleACero before it sets timeScale to zero.
    /// </summary>
    WaitForSeconds espera = WaitsForCorutines.dameEspera(.3f);

    public GameObject canvasPrincipal;
    public GameObject canvasPause;
    public GameObject canvasFinDeCarrera;

    /// <summary>
    /// Camera type in use before pausing, or when the race ended. Resume switches back to it, and
    /// every exit path saves it as tipoCamara.
    /// </summary>
    GameManager.TipoCamara camaraAnterior;
    private GameObject canvasIos;

    bool[] posicionesOcupadas = new bool[8];

    /// <summary>
    /// Original label texts captured in Start. Each pause rebuilds the circuit label as this prefix
    /// plus the track name, so repeated pauses never append the name twice.
    /// </summary>
    private string textoPausa;
    private string textoPausaWarmUp;

    /// <summary>
    /// Handle of the pending freeze coroutine. Resume and the exit paths keep it so they can stop
    /// the coroutine before it sets timeScale to zero.
    /// </summary>
    Coroutine ponerACero = null;
    /// <summary>
    /// Becomes non-null once Salir starts CorrutinaSalir and is never cleared here. From then on,
    /// Update, ActivarPause and DesactivarPause return immediately.
    /// </summary>
    Coroutine salirCorr = null;

    /// <summary>
    /// Makes MostrarFinDeCarrera run its end-of-race setup only once per instance, however many
    /// FinDeCarrera changes arrive.
    /// </summary>
    bool yaHeMostradoFinal = false;
    public GameObject prefabPausaNoVR;
    public GameObject prefabRankingNoVR;
    public GameObject renderRextureCamaraIRDS;
    /// <summary>
    /// Non-VR overlays, instantiated on first use as children of the IRDS camera.
    /// </summary>
    Transform pantallaPausa;
    Transform pantallaRanking;
    /// <summary>
    /// Volumetric fog on the IRDS camera, kept only if it was enabled when first found. The
    /// overlays therefore toggle only fog that was on to begin with.
    /// </summary>
    VolumetricFog fog;

    /// <summary>
    /// Coin spinners shown only for a completed mission. The CE-prefixed fields below are the same
    /// elements on the warm-up panel, and EstadoMisiones always updates both sets together.
    /// </summary>
    public RotarObjeto rotarMoneda1;
    public RotarObjeto rotarMoneda2;

    public TextMeshProUGUI textoMisionFacil;
    public TextMeshProUGUI textoMisionDificil;

    public TextMeshProUGUI textoEstadoMisionFacil;
    public TextMeshProUGUI textoEstadoMisionDificil;


    public TextMeshProUGUI textoInfo;


    public GameObject ayudaMisionFacil;
    public GameObject ayudaMisionDificil;


    bool hayAyudafacil = true;
    bool hayAyudaDificil = true;

    public TextMeshProUGUI textoCircuito;
    /// <summary>
    /// Mission status sprites: green for completada, orange for progreso, red for any other state.
    /// </summary>
    public Sprite mRojo, mNaranja, mVerde;
    public Image misionEstadoImgFac;
    public Image misionEstadoImgDif;

    public RotarObjeto CErotarMoneda1;
    public RotarObjeto CErotarMoneda2;
    public TextMeshProUGUI CEtextoMisionFacil;
    public TextMeshProUGUI CEtextoMisionDificil;
    public GameObject CEayudaMisionFacil;
    public GameObject CEayudaMisionDificil;
    public Image CEmisionEstadoImgFac;
    public Image CEmisionEstadoImgDif;
    public TextMeshProUGUI CETextoCircuito;
    public TextMeshProUGUI CEtiempo;
    public TextMeshProUGUI CEjugadores;

    public TextMeshProUGUI CEtextoNumSala;
    public TextMeshProUGUI CEtextoSala;

	/// <summary>
	/// Each value doubles as the index of its highlight in indicadoresBotones. count acts as the
	/// "no button" sentinel: it is AccionBoton's default argument, meaning "use the current
	/// selection", and ConocerBotonMicro returns it when no mic can be reached.
	/// </summary>
	public enum BotonesPausa
	{
		continuar = 0,
		salir = 1,
		infoFacil = 2,
		infoDificil = 3,
        reiniciarCarrera = 4,
        infoFacilCe = 5,
        infoDificilCe = 6,
        restarTiempo = 7,
        sumarTiempo = 8,
        /// <summary>
        /// mic1 to mic8 occupy values 9 to 16 and are the mute toggles of player rows 0 to 7.
        /// ConocerBotonMicro relies on these eight values being consecutive.
        /// </summary>
        mic1 = 9,
        mic2 = 10,
        mic3 = 11,
        mic4 = 12,
        mic5 = 13,
        mic6 = 14,
        mic7 = 15,
        mic8 = 16,
        count 
    }
    BotonesPausa botonSeleccionado;
    enum Direcciones
	{
		arriba,
		abajo,
		derecha,
		izquierda
	}
    /// <summary>
    /// Indexed by BotonesPausa. Entries 0, 1 and 4 (continue, exit, restart) always stay visible
    /// and are highlighted with a focus animation; every other entry is shown or hidden with
    /// SetActive (see ApagarBotones). The inspector array must cover slot 16, the mic8 highlight.
    /// </summary>
    [Header("0-cont/1-salir/2-infoFacil/3-infoDif")]
    public GameObject[] indicadoresBotones;

    public GameObject pantallaInfo;

    public GameObject pantallaPausaPrincipal;

    public GameObject misiones;
    public GameObject misionesCEspera;
    public GameObject modificarTiempoGo;

    public GameObject sinMisiones;
    /// <summary>
    /// True while a mission-help page replaces the main pause panel. The next AccionBoton closes
    /// the page before doing anything else.
    /// </summary>
    bool enPantallaDeInfo;

    /// <summary>
    /// Assigns riffic as LanguageManager's Western font. Awake runs ahead of this object's Start,
    /// where the mission texts are first localised.
    /// </summary>
    void Awake()
    {
        LanguageManager.instance.fuenteOccidental = riffic;
    }

    string mensajePlayersOnline = "";

    /// <summary>
    /// Mic sprites mark the local player's row and speaker sprites every other player's row. The
    /// Sel variants go to the selected image, the NoSel variants to the parent image.
    /// </summary>
    [SerializeField]
    Sprite spriteMicSel;
    [SerializeField]
    Sprite spriteMicNoSel;
    [SerializeField]
    Sprite spriteSpeakerSel;
    [SerializeField]
    Sprite spriteSpeakerNoSel;

    /// <summary>
    /// Rank badge sprites. ActualizarJugadorPs4Online reads entries 10, 11 and 12 for ranks below
    /// 100, from 100, and from 200, so the inspector array must hold at least 13 entries.
    /// </summary>
    public Sprite[] Iconos = new Sprite[10];

	// Use this for initialization
	void Start ()
    {
        // Creates the eight rows in the empty state. Row i uses indicadoresBotones[9 + i] as its
        // icon, and when present the HUD indicator gets a blank entry for each row.
        tablaJugadores = new TablaJugadores[8];
        for (int i = 0; i < 8; i++)
        {
            tablaJugadores[i].SetDisabled(indicadoresBotones[9 + i]);

            if (GameManager.instance.indicadores)
            {
                GameManager.instance.indicadores.ActualizarJugadoresOnline(i, -1, "", packRangos[i].icono.sprite, spriteSpeakerNoSel, "0", false);
            }
        }
        botonSeleccionado = BotonesPausa.continuar;
        // The tutorial hints are found by path under pantallaInfo's parent. If that hierarchy
        // changes, Find returns null and the .gameObject access throws, aborting the rest of
        // Start.
        tutorialLevantarMano = pantallaInfo.transform.parent.Find("ApagarParaInfo/TutoLevantarMano").gameObject;
        tutorialLevantarManoNoVR = pantallaInfo.transform.parent.Find("ApagarParaInfo/TutoLevantarManoNoVR").gameObject;

        GameManager.instance.pantallaRanking = this;
        // The UI mask also includes sala, so while paused the headset still draws the room and the
        // laser, whose child is put on sala.
        mascaraUI = LayerMask.GetMask("UI", "sala");
        mascaraNoUI = LayerMask.GetMask("sala");
        camaraManager = FindObjectOfType<CamaraManager>();

        // All three canvases start hidden. Pausing or the end of the race turns on the ones
        // needed.
        canvasPrincipal.SetActive(false);
        canvasPause.SetActive(false);
        canvasFinDeCarrera.SetActive(false);
        // Without VR, the pause canvas parent is pushed to z 2.1 and the arcade screen is hidden.
        // The canvas camera then renders straight to the screen, with no render texture and a
        // depth-only clear, on top of the game view, and the panels are rescaled for that view.
        if (Config.juegoSinVR)
        {
            canvasPause.transform.parent.localPosition = new Vector3(canvasPause.transform.parent.localPosition.x, canvasPause.transform.parent.localPosition.y, 2.1f);
            pantallaRecreativaObj.SetActive(false);
            canvasPrincipal.GetComponent<Camera>().targetTexture = null;
            canvasPrincipal.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
            pantallaPausaPrincipal.transform.localScale = Vector3.one * 564.56f;
            canvasFinDeCarrera.transform.localScale = new Vector3(1.5f, 1.9f, 1f);
        }

        // Online races have no restart button, so the continue and exit indicators are moved to
        // fixed positions that fill the row without it.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            indicadoresBotones[0].transform.localPosition = new Vector3(-0.4339999f, -0.64f, -0.949f);
            indicadoresBotones[1].transform.localPosition = new Vector3(0.038f, -0.64f, -0.949f);

            // en online no hay reiniciar carrera porque te quedas en la sala
            indicadoresBotones[4].SetActive(false);

        }


        for (int i = 0; i < infoJugadores.Length; i++)
        {
            infoJugadores[i].nombre.transform.parent.gameObject.SetActive(false);
        }

        // These are static events, so OnDestroy must remove both handlers. Otherwise the events
        // would keep calling this destroyed component.
        GameManager.OnCambioDeEstado += MostrarFinDeCarrera;
        IRDSCarControllerAI.onRanceEndParameter += LlenarInfoEnTabla;

        // Mission texts are built once here. Only their completion state is refreshed on each
        // pause, in EstadoMisiones.
        ActualizarMisionesEnPantalla();

        if (GameManager.instance.tCabeza)
        {
            camaraVR = GameManager.instance.tCabeza.GetComponent<Camera>();
        }

        tv = FindObjectOfType<TelevisionManager>();

        GameManager.instance.pantallaPausa = this;


        // In ArcadeVR, children 1 and 2 of the hints' parent are hidden, and the raise-hand hint
        // that matches VR or non-VR is shown. In every other monetisation mode, only the hint
        // matching the current VR mode is hidden.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            tutorialLevantarMano.transform.parent.GetChild(1).gameObject.SetActive(false);
            tutorialLevantarMano.transform.parent.GetChild(2).gameObject.SetActive(false);
            if (Config.juegoSinVR)
            {
                tutorialLevantarManoNoVR.SetActive(true);
            }
            else
            {
                tutorialLevantarMano.SetActive(true);
            }
        }
        else if (Config.juegoSinVR)
        {
            tutorialLevantarManoNoVR.SetActive(false);
        }
        else
        {
            tutorialLevantarMano.SetActive(false);
        }

        // Captures the unmodified circuit label texts before ActivarPause starts appending the
        // track name to them.
        textoPausaWarmUp = CETextoCircuito.text;
        textoPausa = textoCircuito.text;
    }

    /// <summary>
    /// Unsubscribes from both static events. If the object is destroyed during warm-up with no
    /// notice sent yet, it sends the abandon request: the event version when modoEventoOnline is
    /// set, the quick-race version otherwise, and nothing at all in friend rooms.
    /// </summary>
    private void OnDestroy()
    {
        GameManager.OnCambioDeEstado -= MostrarFinDeCarrera;
        IRDSCarControllerAI.onRanceEndParameter -= LlenarInfoEnTabla;
        if (!yaHeAvisadoAServidor && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
            if (Config.modoEventoOnline)
            {
                yaHeAvisadoAServidor = true;
                JugadorSaliendoDeEventoDiario();
            }
            else if (!Config.modoAmigoOnline)
            {
                yaHeAvisadoAServidor = true;
                JugadorSaliendoDeCarreraRapida();
            }
        }
    }

    /// <summary>
    /// Race-end handler: forwards the finished car to GameManager.Ranking.
    /// </summary>
    void LlenarInfoEnTabla(IRDSCarControllerAI coche)
    {
        GameManager.instance.Ranking(coche);
    }

    // Update is called once per frame
    void Update ()
    {
        // Once the exit coroutine is running, the screen stops taking input and stops refreshing
        // the warm-up info.
        if (salirCorr != null)
        {
            return;
        }

        // && binds tighter than ||, so this refresh runs during an online warm-up, or whenever the
        // game state is EnPause in any mode.
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera && Config.modoDeJuego == Config.ModosDeJuego.carreraOnline || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause)
        {
            ActualizarTiempoEsperaYJugadoresOnline();
        }

        // cAntiMonkey counts unscaled seconds from the moment ActivarPause resets it, and
        // antiMonkey clears once it passes one second. Unscaled time is required because timeScale
        // is zero while paused offline.
        if (cAntiMonkey > 1)
        {
            antiMonkey = false;
        }
        else
        {
            cAntiMonkey += Time.unscaledDeltaTime;
        }

        // Input is polled only while paused, and at most once every 0.2 unscaled seconds. Every
        // handled action resets tiempo, so a held stick steps one button per interval instead of
        // one per frame.
        if (tiempo>.2f && pausado)
		{
			// Only head-only control, one-handed control on the platform value checked here, or a
			// steering wheel with tracker navigate with stick and accept in this loop. Other
			// setups drive the menu through the public CambiarSeleccionado and AccionBoton.
			if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza || (Config.tipoControl == PlayerGenerico.TipoControlesVR.unaMano && (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4) || (Config.configInput == Config.ConfigsInput.VolanteSensor && Config.hayTracker)))
			{
				// pausado is checked again because AccionBoton can resume the game. antiMonkey
				// blocks accept during the first second after pausing.
				if (AccionesJugador.instance.aceptar && !antiMonkey && pausado)
				{
					AccionBoton();
					tiempo = 0;
				}
				// The else-if chain handles a single direction per step. It checks x before y,
				// with a 0.5 dead zone on each axis, so a diagonal input moves horizontally.
				if (AccionesJugador.instance.movimientoEnUI.x > .5f)
				{
					CambiarBoton(Direcciones.derecha);
					tiempo = 0;
				}
				else if (AccionesJugador.instance.movimientoEnUI.x < -.5f)
				{
					CambiarBoton(Direcciones.izquierda);
					tiempo = 0;
				}
				else if (AccionesJugador.instance.movimientoEnUI.y < -.5f)
				{
					CambiarBoton(Direcciones.abajo);
					tiempo = 0;
				}
				else if (AccionesJugador.instance.movimientoEnUI.y > .5f)
				{
					CambiarBoton(Direcciones.arriba);
					tiempo = 0;
				}
			}
        }
		// tiempo keeps growing even while not paused, so the first input after pausing is accepted
		// as soon as antiMonkey clears.
		tiempo += Time.unscaledDeltaTime;
	}

    /// <summary>
    /// Waits the cached 0.3 seconds, then freezes time. It clears its own handle afterwards so that
    /// resume and the exits can tell no freeze is pending.
    /// </summary>
    IEnumerator PonerTimeScaleACero()
    {
        yield return espera;
        Time.timeScale = 0;
        ponerACero = null;
    }

    /// <summary>
    /// Enters pause. Only outside online races does it switch the game state to EnPause and
    /// schedule the time freeze; online, the race keeps running underneath the menu. The active
    /// camera is saved in camaraAnterior before switching to the arcade camera, and DesactivarPause
    /// depends on that saved value to switch back.
    /// </summary>
    public void ActivarPause()
    {
        if (salirCorr != null)
        {
            return;
        }

        GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.pausa, 1, -1);
        if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
        {
            GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.EnPause);
        }
        TelevisionManager.instance.SetActiveLensFlares(false);
        GameManager.instance.audioSourceMusica.Pause();

		// Music is paused, overall listener volume drops to 0.7, and the FX and voice mixer groups
		// go to 0. DesactivarPause and the exit paths restore them from Config.
		AudioListener.volume = .7f;

        GameManager.instance.ActualizarAudioMixer("FX_Volumen", 0);
        GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", 0);
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1f, 0f, true);

        if (Config.juegoSinVR)
        {
            GameManager.instance.indicadores.SacarGuardarCanvasNoVR(false);
        }

        if (Config.juegoSinVR)
        {
            ActivarPausaNoVR(true);
        }

        // Must be read before CambiarCamara below; after that call the current camera type would
        // presumably already be the arcade one.
        camaraAnterior = GameManager.instance.tipoCamara;

        // CamaraManager may not exist yet when Start runs, so it is looked up again here if still
        // missing.
        if (!camaraManager)
        {
            camaraManager = FindObjectOfType<CamaraManager>();
        }
        camaraManager.CambiarCamara(GameManager.TipoCamara.recreativa, true, false, false, false);
        camaraManager.RecolocarCamara(saltarseLerp: false, rotacion: true);
        if (!Config.juegoSinVR)
        {
            GameManager.instance.pilotoRecreativa.FuerzoActualizarAnimator(true);
        }
        // Moves the whole pause hierarchy to the UI layer and widens the headset culling mask to
        // UI plus sala, which makes the menu visible.
        Utils.SetLayerRecursively(gameObject, LayerMask.NameToLayer("UI"));
        if (!camaraVR)
        {
            camaraVR = GameManager.instance.tCabeza.GetComponent<Camera>();
        }
        camaraVR.cullingMask = mascaraUI;
        pausado = true;

        // In first person with hand controls and the car in the amartillado state, the hands' y
        // scale is set to 0.66. DesactivarPause divides y by 10 under the same conditions.
        if (camaraAnterior == GameManager.TipoCamara.primeraPersona && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            if (GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.amartillado)
            {
                Vector3 loCal = GameManager.instance.movimientoManos.transform.localScale;
                loCal.y = .66f;
                GameManager.instance.movimientoManos.transform.localScale = loCal;
            }
        }

        canvasPrincipal.SetActive(true);
        canvasPause.SetActive(true);

        // In VR, the pause scene replaces pantallaJuego with the animated character in Idle.
        if (!Config.juegoSinVR)
        {
            pantallaJuego.SetActive(false);
            chica.AnimarChica(ManagerAnimacionesChica.EstadoAnimacionChica.Idle);
            chica.gameObject.SetActive(true);
        }

        // Hides a mission's help button on both panels when its help key is empty or in ArcadeVR.
        // The hayAyuda flags steer CambiarBoton, and they are only ever cleared, never set back to
        // true. Once a help button is hidden, it stays out of navigation for this object's
        // lifetime.
        if (Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda == "" || Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            ayudaMisionFacil.SetActive(false);
            CEayudaMisionFacil.SetActive(false);
            hayAyudafacil = false;
        }

        if (Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda == "" || Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            ayudaMisionDificil.SetActive(false);
            CEayudaMisionDificil.SetActive(false);
            hayAyudaDificil = false;
        }


        // Quick races and ArcadeVR show the "no missions" panel instead of the mission and time
        // panels, and both help buttons drop out of navigation.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida || Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            misiones.SetActive(false);
            misionesCEspera.SetActive(false);
            modificarTiempoGo.SetActive(false);

            sinMisiones.SetActive(true);
            hayAyudafacil = false;
            hayAyudaDificil = false;
        }
        else
        {
            misiones.SetActive(true);
            sinMisiones.SetActive(false);
        }

        // EstadoMisiones refreshes mission progress on every pause. ApagarPantallasDeInfo then
        // ensures the main panel is showing rather than a help page left open from the previous
        // pause.
        EstadoMisiones();
        ApagarPantallasDeInfo();

        // During warm-up the warm-up panel replaces the mission panel. Array slots 2 and 3 are
        // overwritten with the warm-up highlights from slots 5 and 6, and the overwrite is
        // permanent, so infoFacil and infoDificil light the warm-up highlights from then on.
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
            misiones.SetActive(false);

            if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
			{
				misionesCEspera.SetActive(true);
				indicadoresBotones[2] = indicadoresBotones[5];
				indicadoresBotones[3] = indicadoresBotones[6];
			}

			// Friend rooms show a room number, taken from PhotonNetwork.versionPUNModo.
			if (Config.modoAmigoOnline)
            {
                CEtextoNumSala.text = PhotonNetwork.versionPUNModo.ToString();
                CEtextoNumSala.gameObject.SetActive(true);
                CEtextoSala.gameObject.SetActive(true);
            }

            // Track name lookup. numeroActualDeCarrera is 1-based into Config.circuito, and the
            // circuit number returned for that name is 1-based into pistasNombre. Example: race 2
            // on circuit number 3 reads circuito[1] and pistasNombre[2]. The warm-up label inserts
            // a space before the name; the race label does not.
            CETextoCircuito.text = textoPausaWarmUp + " " + GameManager.instance.pistasNombre[Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[(Config.numeroActualDeCarrera - 1)]) - 1];
        }
        else
        {
            textoCircuito.text = textoPausa + GameManager.instance.pistasNombre[Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[(Config.numeroActualDeCarrera - 1)]) - 1];
        }

        // In a friends warm-up, only the master client gets the buttons that change the waiting
        // time.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
            if (PhotonNetwork.isMasterClient)
            {
                modificarTiempoGo.SetActive(true);
            }
        }

        // Controller-driven modes start with continue highlighted, using CambiarBoton's
        // direct-jump form (boton 0).
        if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza || (Config.tipoControl == PlayerGenerico.TipoControlesVR.unaMano && (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4) && Config.configInput == Config.ConfigsInput.MandoSixasis || (Config.configInput == Config.ConfigsInput.VolanteSensor && Config.hayTracker)))
        {
            CambiarBoton(Direcciones.abajo, 0);
        }
        
        // Sensor modes without a tracker get the laser pointer. The chosen hand stops its grab and
        // power-up animations and plays the button-press pose. The laser is parented to the left
        // hand in modoZurdo, otherwise the right, with a fixed local pose per hand. Its first
        // child goes on the sala layer, which the paused headset mask includes.
        if(Config.configInput == Config.ConfigsInput.Sensores || (Config.configInput == Config.ConfigsInput.VolanteSensor && !Config.hayTracker) || Config.configInput == Config.ConfigsInput.SensorTeclado || Config.configInput == Config.ConfigsInput.Rudder)
        {
            if (Config.modoZurdo)
            {
                GameManager.instance.movimientoManos.manoRaymanIzda.ApagarAnimacionesAgarrePwups();
                GameManager.instance.movimientoManos.manoRaymanIzda.miAnimator.SetBool("Agarrar", false);
                GameManager.instance.movimientoManos.manoRaymanIzda.miAnimator.SetBool("ApretarBoton", true);

                laser.SetParent(GameManager.instance.movimientoManos.manoRaymanIzda.transform);
                laser.localPosition = new Vector3(-0.0097f, 0.0197f, 0.13f);
                laser.localEulerAngles = new Vector3(4.288f, 6.355f, 30.032f);
            }
            else
            {
                GameManager.instance.movimientoManos.manoRaymanDcha.ApagarAnimacionesAgarrePwups();
                GameManager.instance.movimientoManos.manoRaymanDcha.miAnimator.SetBool("Agarrar", false);
                GameManager.instance.movimientoManos.manoRaymanDcha.miAnimator.SetBool("ApretarBoton", true);

                laser.SetParent(GameManager.instance.movimientoManos.manoRaymanDcha.transform);
                laser.localPosition = new Vector3(0.0236f, 0.0189f, 0.1059f);
                laser.localEulerAngles = new Vector3(5.345f, -5.468f, 34.766f);
            }
            laser.GetChild(0).gameObject.layer = LayerMask.NameToLayer("sala");
            laser.gameObject.SetActive(true);
        }
        // Every sensor mode, including a wheel with tracker, drops any power-up held in hand and
        // resets both hands to their local origin.
        if (Config.configInput == Config.ConfigsInput.Sensores || Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado || Config.configInput == Config.ConfigsInput.Rudder)
        {
            GameManager.instance.configKartJugador.miColisionesCoche.ResetearPowerupEnMano();
            GameManager.instance.manoRaymanDcha.transform.localPosition = Vector3.zero;
            GameManager.instance.manoRaymanIzda.transform.localPosition = Vector3.zero;
        }
        GameManager.instance.movimientoManos.manoRaymanDcha.transform.localScale = Vector3.one;
        // Stops the player's car from moving while the menu is open; DesactivarPause releases it.
        GameManager.instance.configKartJugador.m_VehicelCtl.NoMoverCoche(true);

        // Any pending freeze is stopped before a new one is scheduled, so pausing again keeps at
        // most one freeze coroutine alive.
        if (ponerACero != null)
        {
            StopCoroutine(ponerACero);
        }

        if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
        {
            ponerACero = StartCoroutine(PonerTimeScaleACero());
        }
        // Starts the one-second window in which Update ignores accept.
        antiMonkey = true;
        cAntiMonkey = 0;
    }

    /// <summary>
    /// Leaves pause by reversing ActivarPause. Audio returns to the Config volumes, time to 1, and
    /// offline the state goes back to EnCarrera. The headset mask returns to sala only, the camera
    /// to camaraAnterior, the overlays, character and laser are hidden, and the car can move again.
    /// It does nothing once the exit coroutine has started.
    /// </summary>
    public void DesactivarPause()
    {
        if (salirCorr != null)
        {
            return;
        }
        GameManager.instance.audioSourceMusica.Play();
        AudioListener.volume = 1;
        GameManager.instance.ActualizarAudioMixer("FX_Volumen", Config.volumenSFX);
        GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio);

        if (Config.juegoSinVR)
        {
            GameManager.instance.indicadores.SacarGuardarCanvasNoVR(true);
        }
        if (camaraAnterior == GameManager.TipoCamara.primeraPersona && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            if (GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.amartillado)
            {
                Vector3 loCal = GameManager.instance.movimientoManos.transform.localScale;
                loCal.y /= 10;
                GameManager.instance.movimientoManos.transform.localScale = loCal;
            }
        }

        modificarTiempoGo.SetActive(false);

        if (Config.juegoSinVR)
        {
            ActivarPausaNoVR(false);
        }

        // The pending freeze must be stopped first. Otherwise, when resume comes within 0.3
        // seconds of pausing, the coroutine would set timeScale to 0 after this method set it to
        // 1.
        if (ponerACero != null)
        {
            StopCoroutine(ponerACero);
        }
        Time.timeScale = 1;
        // Clears the accept and power-up flags, so the press that closed the menu is not also read
        // as a race action.
        AccionesJugador.instance.aceptar = false;
        AccionesJugador.instance.lanzarPowerup = false;

        if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
        {
            GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.EnCarrera);
        }
        GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.pausa, 0, -1);
        // Back to the sala-only mask; the pause hierarchy stays on the UI layer but stops being
        // drawn.
        camaraVR.cullingMask = mascaraNoUI;
        camaraManager.CambiarCamara(camaraAnterior, true, false, false, false);
        camaraManager.RecolocarCamara(saltarseLerp: false, rotacion: true);

        pausado = false;
        TelevisionManager.instance.SetActiveLensFlares(true);

        canvasPrincipal.SetActive(false);
        canvasPause.SetActive(false);

        if (!Config.juegoSinVR)
        {
            pantallaJuego.SetActive(true);
            chica.gameObject.SetActive(false);
        }

        if (Config.configInput == Config.ConfigsInput.Sensores || Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado || Config.configInput == Config.ConfigsInput.Rudder)
        {
            if (Config.modoZurdo)
            {
                GameManager.instance.movimientoManos.manoRaymanIzda.miAnimator.SetBool("ApretarBoton", false);
            }
            else
            {
                GameManager.instance.movimientoManos.manoRaymanDcha.miAnimator.SetBool("ApretarBoton", false);
            }
            laser.gameObject.SetActive(false);
        }


        GameManager.instance.configKartJugador.m_VehicelCtl.NoMoverCoche(false);
        // The arcade pilot animator is released only when the restored camera is the arcade one,
        // in VR.
        if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && !Config.juegoSinVR)
        {
            GameManager.instance.pilotoRecreativa.FuerzoActualizarAnimator(false);
        }
	}

    /// <summary>
    /// Force feedback fires on every call, but the exit coroutine starts only once; any later call
    /// returns right after the feedback.
    /// </summary>
    public void Salir()
    {
        if (GameManager.instance)
        {
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.finalizarCarrera, 1, -1);
        }
        if (salirCorr != null)
        {
            return;
        }
        salirCorr = StartCoroutine(CorrutinaSalir());
    }

    /// <summary>
    /// Adds the given seconds to the shared online warm-up time and clamps the result to 0 to 240.
    /// AccionBoton passes plus or minus 20. At 230, adding 20 gives 250, clamped to 240. At 10,
    /// subtracting 20 gives -10, which becomes 0.
    /// </summary>
    public void AñadirQuitarTiempoEspera(int tiempo)
    {
        GameManager.instance.tiempoEsperaOnline += tiempo;
        if (GameManager.instance.tiempoEsperaOnline < 0)
        {
            GameManager.instance.tiempoEsperaOnline = 0;
        }
        else if (GameManager.instance.tiempoEsperaOnline > 240)
        {
            GameManager.instance.tiempoEsperaOnline = 240;
        }
    }

    /// <summary>
    /// Exit path started by Salir. During an online warm-up it does not send the abandon request
    /// itself; it records the departure in PlayerProgreso instead, 2 for a quick online race and 1
    /// for an online event. It then resets the first-place streak outside friend races, saves the
    /// camera type, fades to black, restores time, leaves the Photon room and switches to the Menu
    /// state before loading a scene.
    /// </summary>
    IEnumerator CorrutinaSalir()
    {
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
            if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraRapidaOnline)
            {
                Progreso.PlayerProgreso.instance.tenemosQueAvisarAServidorQueNosHemosSalidoEnWarmup = 2;
            }
            else if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline)
            {
                Progreso.PlayerProgreso.instance.tenemosQueAvisarAServidorQueNosHemosSalidoEnWarmup = 1;
            }
        }
        Progreso.PlayerProgreso.instance.heAcabadoTorneo = false;
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
        {
            PersistentDataManager.SetInt("rachaDePrimerosPuestos", 0);
        }
        Progreso.PlayerProgreso.instance.heAcabadoTorneo = false;
        PersistentDataManager.SetInt("tipoCamara", (int)camaraAnterior);
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1f);

        Time.timeScale = 1;
        PhotonNetwork.LeaveRoom(true);
        GameManager.instance.tipoCamara = camaraAnterior;
        GameManager.instance.inicializacionCircuitoOK = false;
        GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.Menu);

        // The first exit ever goes to the tutorial scene and marks the tutorial as done. Otherwise
        // it goes to the arcade sofa scene when the game was launched from the arcade menu, or
        // else to the main menu. VolverAlMenu makes the same choice.
        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            LoadingCamera.instance.CargarEscena("EscenaTutorial", false);
        }
        else if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
        {
            LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
        }
        else
        {
            LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
        }
    }

    /// <summary>
    /// Handler for GameManager state changes; it acts only on the first FinDeCarrera. It saves the
    /// current camera and makes the pause hierarchy visible to the headset camera. In VR it also
    /// moves the arcade screen objects to new layers. Finally it queues the end-of-race radio event
    /// and hands off to GameManager.EsperarMostrarCarrera.
    /// </summary>
    public void MostrarFinDeCarrera(GameManager.estadosDelJuego estadoAcual)
    {
        if (estadoAcual == GameManager.estadosDelJuego.FinDeCarrera && !yaHeMostradoFinal)
        {
            yaHeMostradoFinal = true;
            camaraAnterior = GameManager.instance.tipoCamara;
            Utils.SetLayerRecursively(gameObject, LayerMask.NameToLayer("UI"));
            camaraVR.cullingMask = mascaraUI;

            if (!Config.juegoSinVR)
            {
                GameManager.instance.tVolanteDios.Find("Pantalla/PantallaRecreativa").gameObject.layer = 2;//2 es ignore Raycast
                GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.pausaManager.pantallaRecreativaObj.layer = LayerMask.NameToLayer("sala");
            }

            GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.FinalCarrera);
            GameManager.instance.EsperarMostrarCarrera();
        }
    }

    IEnumerator FinCarreraRetraso()
    {
        yield return null;
        camaraManager.CambiarCamara(GameManager.TipoCamara.recreativa, true, true, false, false);
        yield return WaitsForCorutines.dameEspera(1);
    }

    /// <summary>
    /// Shows or hides the non-VR pause overlay. On first use it instantiates the prefab under the
    /// IRDS camera, turns off the render-texture camera object, and caches the fog only if it is
    /// enabled. Each call sets the camera's field of view to 55 and places the overlay 1.5 units
    /// ahead, rotated 90, 0, 180. Fog is turned off while the overlay is shown and back on when it
    /// is hidden.
    /// </summary>
    public void ActivarPausaNoVR(bool activar)
    {
        if (!pantallaPausa)
        {
            pantallaPausa = Instantiate(prefabPausaNoVR).transform;
            pantallaPausa.SetParent(GameManager.instance.camaraiRDS.transform);
            renderRextureCamaraIRDS.gameObject.SetActive(false);
            fog = GameManager.instance.camaraiRDS.GetComponent<VolumetricFog>();
            if (fog)
            {
                if (!fog.enabled)
                {
                    fog = null;
                }
            }
        }

        GameManager.instance.scriptCamaraiRDS.myCamera.fieldOfView = 55f;

        pantallaPausa.transform.localPosition = new Vector3(0, 0, 1.5f);
        pantallaPausa.transform.localEulerAngles = new Vector3(90,0,180);
        if (fog && activar)
        {
            fog.enabled = false;
        }
        else if (fog && !activar)
        {
            fog.enabled = true;
        }
        pantallaPausa.gameObject.SetActive(activar);
    }
    /// <summary>
    /// Does for the ranking overlay what ActivarPausaNoVR does for the pause overlay. It first
    /// destroys any existing pause overlay, so only the ranking remains under the camera.
    /// </summary>
    public void ActivarRankingNoVR(bool activar)
    {
        if (pantallaPausa)
        {
            Destroy(pantallaPausa.gameObject);
        }
        if (!pantallaRanking)
        {
            pantallaRanking = Instantiate(prefabRankingNoVR).transform;
            pantallaRanking.SetParent(GameManager.instance.camaraiRDS.transform);
            renderRextureCamaraIRDS.gameObject.SetActive(false);
            fog = GameManager.instance.camaraiRDS.GetComponent<VolumetricFog>();
            if (fog)
            {
                if (!fog.enabled)
                {
                    fog = null;
                }
            }
        }

        GameManager.instance.scriptCamaraiRDS.myCamera.fieldOfView = 55f;

        pantallaRanking.transform.localPosition = new Vector3(0, 0, 1.5f);
        pantallaRanking.transform.localEulerAngles = new Vector3(90, 0, 180);
        if (fog && activar)
        {
            fog.enabled = false;
        }
        else if (fog && !activar)
        {
            fog.enabled = true;
        }

        pantallaRanking.gameObject.SetActive(activar);
    }

    /// <summary>
    /// Builds each mission label from its description. Spaces are removed and "#" is prefixed to
    /// form the localisation key; then every capital N in the translated text is replaced by
    /// parametroN. For example, a description "Win N races" with parametroN 3 looks up
    /// "#WinNraces", and the N in its translation becomes 3. Both panels get the same strings, and
    /// ArcadeVR returns at once.
    /// </summary>
    private void ActualizarMisionesEnPantalla()
    {
		if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
			return;

        string parte1 = "";
        string parte2 = "";

        PlayerProgreso progreso = PlayerProgreso.instance;
        parte1 = progreso.misionDificilQueMeTocaHacer.tipoMisionDatos.descripcion;
        parte1 = parte1.Replace(" ", "");
        parte1 = LanguageManager.instance.DameTexto("#" + parte1, textoMisionDificil);
        parte1 = parte1.Replace("N", progreso.misionDificilQueMeTocaHacer.parametroN.ToString());

        parte2 = progreso.misionFacilQueMeTocaHacer.tipoMisionDatos.descripcion;
        parte2 = parte2.Replace(" ", "");
        parte2 = LanguageManager.instance.DameTexto("#" + parte2, textoMisionFacil);
        parte2 = parte2.Replace("N", progreso.misionFacilQueMeTocaHacer.parametroN.ToString());

        textoMisionDificil.text = parte1;
        textoMisionFacil.text = parte2;
        CEtextoMisionDificil.text = parte1;
        CEtextoMisionFacil.text = parte2;
    }

    /// <summary>
    /// Shows each mission's in-race status. A mission not yet completed gets its text and state
    /// from ComprobarEstadoMision. An already completed one keeps the localised "completed" text
    /// and counts as completada. On both panels, completada shows the spinning coin and the green
    /// sprite, progreso shows orange with no coin, and any other state shows red with no coin.
    /// </summary>
    private void EstadoMisiones()
    {
		if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
			return;

        PlayerProgreso progreso = PlayerProgreso.instance;
        string textoFacil = LanguageManager.instance.DameTexto("#TextoCompletado", textoEstadoMisionFacil);
        string textoDificil = LanguageManager.instance.DameTexto("#TextoCompletado", textoEstadoMisionDificil);
        PlayerProgreso.EstadoMisionEnCarrera estadoFacil = PlayerProgreso.EstadoMisionEnCarrera.progreso;
        PlayerProgreso.EstadoMisionEnCarrera estadoDificil = PlayerProgreso.EstadoMisionEnCarrera.progreso;
        if (progreso.misionFacilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.sinCompletar)
        {
            textoFacil = progreso.ComprobarEstadoMision(progreso.misionFacilQueMeTocaHacer.tipoMisionDatos.tipo, progreso.misionFacilQueMeTocaHacer.parametroN, textoEstadoMisionFacil, out estadoFacil);
        }
        else
        {
            estadoFacil = PlayerProgreso.EstadoMisionEnCarrera.completada;
        }
        if (progreso.misionDificilQueMeTocaHacer.estadoMision == MisionActual.EstadoMision.sinCompletar)
        {
            textoDificil = progreso.ComprobarEstadoMision(progreso.misionDificilQueMeTocaHacer.tipoMisionDatos.tipo, progreso.misionDificilQueMeTocaHacer.parametroN, textoEstadoMisionDificil, out estadoDificil);
        }
        else
        {
            estadoDificil = PlayerProgreso.EstadoMisionEnCarrera.completada;
        }
        textoEstadoMisionFacil.text = textoFacil;
        textoEstadoMisionDificil.text = textoDificil;

        if (estadoFacil == PlayerProgreso.EstadoMisionEnCarrera.completada)
        {
            rotarMoneda1.enabled = true;
            rotarMoneda1.gameObject.SetActive(true);
            CErotarMoneda1.enabled = true;
            CErotarMoneda1.gameObject.SetActive(true);
            misionEstadoImgFac.sprite = mVerde;
            CEmisionEstadoImgFac.sprite = mVerde;
        }
        else if (estadoFacil == PlayerProgreso.EstadoMisionEnCarrera.progreso)
        {
            rotarMoneda1.enabled = false;
            rotarMoneda1.gameObject.SetActive(false);
            CErotarMoneda1.enabled = false;
            CErotarMoneda1.gameObject.SetActive(false);
            misionEstadoImgFac.sprite = mNaranja;
            CEmisionEstadoImgFac.sprite = mNaranja;
        }
        else
        {
            rotarMoneda1.enabled = false;
            rotarMoneda1.gameObject.SetActive(false);
            CErotarMoneda1.enabled = false;
            CErotarMoneda1.gameObject.SetActive(false);
            misionEstadoImgFac.sprite = mRojo;
            CEmisionEstadoImgFac.sprite = mRojo;
        }
        if (estadoDificil == PlayerProgreso.EstadoMisionEnCarrera.completada)
        {
            rotarMoneda2.enabled = true;
            rotarMoneda2.gameObject.SetActive(true);
            CErotarMoneda2.enabled = true;
            CErotarMoneda2.gameObject.SetActive(true);
            misionEstadoImgDif.sprite = mVerde;
            CEmisionEstadoImgDif.sprite = mVerde;
        }
        else if (estadoDificil == PlayerProgreso.EstadoMisionEnCarrera.progreso)
        {
            rotarMoneda2.enabled = false;
            rotarMoneda2.gameObject.SetActive(false);
            CErotarMoneda2.enabled = false;
            CErotarMoneda2.gameObject.SetActive(false);
            misionEstadoImgDif.sprite = mNaranja;
            CEmisionEstadoImgDif.sprite = mNaranja;
        }
        else
        {
            rotarMoneda2.enabled = false;
            rotarMoneda2.gameObject.SetActive(false);
            CErotarMoneda2.enabled = false;
            CErotarMoneda2.gameObject.SetActive(false);
            misionEstadoImgDif.sprite = mRojo;
            CEmisionEstadoImgDif.sprite = mRojo;
        }
    }

    /// <summary>
    /// Formats the warm-up countdown as minutes, an apostrophe, then seconds and a double quote.
    /// Fractional seconds are dropped first. Example: 90.7 becomes 90, 90 / 60 = 1.5, so 1 minute
    /// and 30 seconds, shown as 1'30". The player count is the Photon room's player list against a
    /// fixed maximum of 8.
    /// </summary>
    public void ActualizarTiempoEsperaYJugadoresOnline()
    {
        float tempo = ((int)GameManager.instance.tiempoEsperaOnline / 60f);
        int minutos = (int)tempo;
        int segundos = (int)((tempo - minutos) * 60);

        if (segundos < 0)
        {
            segundos = 0;
        }

        string tiempoAmostrar = minutos + "'" + segundos + "\"";
        CEtiempo.text = tiempoAmostrar;

        CEjugadores.text = LanguageManager.instance.DameTexto("#JugadoresOnline") + ": " + PhotonNetwork.playerList.Length.ToString() + " /8";
    }

    /// <summary>
    /// Moves the highlight one step in dir over a fixed button layout. With boton given (not -1),
    /// it jumps straight to that button and ignores dir. Every move first clears all highlights
    /// with ApagarBotones. A move is skipped when its target is not on screen: help buttons are
    /// gated by the hayAyuda flags, and time and mic buttons by whether their indicator's parent is
    /// active in the hierarchy.
    /// </summary>
    void CambiarBoton(Direcciones dir, int boton = -1)//Para controlar con dos mandos
    {
        if (boton != -1)
        {
            botonSeleccionado = (BotonesPausa)boton;
            ApagarBotones();
            indicadoresBotones[(int)botonSeleccionado].SetActive(true);
            indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
            return;
        }
        switch (botonSeleccionado)
        {
            // From continue, right goes to exit. Up tries hard help, easy help, minus time, plus
            // time, then the mic column, taking the first one available.
            case BotonesPausa.continuar:
                if (dir == Direcciones.derecha)
                {
                    botonSeleccionado = BotonesPausa.salir;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                else if (dir == Direcciones.arriba)
                {
                    if (hayAyudaDificil)
                    {
                        botonSeleccionado = BotonesPausa.infoDificil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }
                    else if (hayAyudafacil)
                    {
                        botonSeleccionado = BotonesPausa.infoFacil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }
                    else if (indicadoresBotones[7].transform.parent.gameObject.activeInHierarchy)
                    {
                        botonSeleccionado = BotonesPausa.restarTiempo;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                    else if (indicadoresBotones[8].transform.parent.gameObject.activeInHierarchy)
                    {
                        botonSeleccionado = BotonesPausa.sumarTiempo;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }else if (HayAlgunMicroEncendido())
                    {
                        // ConocerBotonMicro returns count when no mic can be reached upward; break
                        // then leaves the selection unchanged.
                        BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                        if (bM == BotonesPausa.count) break;
                        botonSeleccionado = bM;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                }
                break;
            // Right from exit reaches restart only outside online races, where Start has hidden
            // restart.
            case BotonesPausa.salir:
                if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }else if (dir == Direcciones.arriba)
                {
                    if (hayAyudaDificil)
                    {
                        botonSeleccionado = BotonesPausa.infoDificil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }
                    else if (hayAyudafacil)
                    {
                        botonSeleccionado = BotonesPausa.infoFacil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }
                    else if (indicadoresBotones[7].transform.parent.gameObject.activeInHierarchy)
                    {
                        botonSeleccionado = BotonesPausa.restarTiempo;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                    else if (indicadoresBotones[8].transform.parent.gameObject.activeInHierarchy)
                    {
                        botonSeleccionado = BotonesPausa.sumarTiempo;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                    else if (HayAlgunMicroEncendido())
                    {
                        BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                        if (bM == BotonesPausa.count) break;
                        botonSeleccionado = bM;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                }
                else if (dir == Direcciones.derecha && Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
                {
                    botonSeleccionado = BotonesPausa.reiniciarCarrera;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
            // The help buttons and their warm-up aliases form a column: time buttons at the top,
            // easy help, then hard help, then continue. Right enters the mic column, landing on
            // the highest-numbered visible mic.
            case BotonesPausa.infoDificil: case BotonesPausa.infoDificilCe:
                if (dir == Direcciones.arriba)
                {
                    if (hayAyudafacil)
                    {
                        botonSeleccionado = BotonesPausa.infoFacil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }
                    else if (indicadoresBotones[7].transform.parent.gameObject.activeInHierarchy)
                    {
                        botonSeleccionado = BotonesPausa.restarTiempo;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                    else if (indicadoresBotones[8].transform.parent.gameObject.activeInHierarchy)
                    {
                        botonSeleccionado = BotonesPausa.sumarTiempo;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                }
                else if (dir == Direcciones.abajo)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                else if (dir == Direcciones.derecha && HayAlgunMicroEncendido())
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                break;
            // From easy help, down goes to hard help when it exists, otherwise straight to
            // continue.
            case BotonesPausa.infoFacil: case BotonesPausa.infoFacilCe:
                if (dir == Direcciones.arriba)
                {
                    if (indicadoresBotones[7].transform.parent.gameObject.activeInHierarchy)
                    {
                        botonSeleccionado = BotonesPausa.restarTiempo;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                    else if (indicadoresBotones[8].transform.parent.gameObject.activeInHierarchy)
                    {
                        botonSeleccionado = BotonesPausa.sumarTiempo;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                }
                else if (dir == Direcciones.abajo)
                {
                    if (hayAyudaDificil)
                    {
                        botonSeleccionado = BotonesPausa.infoDificil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                    else
                    {
                        botonSeleccionado = BotonesPausa.continuar;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }
                }
                else if (dir == Direcciones.derecha && HayAlgunMicroEncendido())
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                break;
            case BotonesPausa.reiniciarCarrera:
                if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.salir;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                else if (dir == Direcciones.arriba)
                {
                    if (hayAyudaDificil)
                    {
                        botonSeleccionado = BotonesPausa.infoDificil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }
                    else if (hayAyudafacil)
                    {
                        botonSeleccionado = BotonesPausa.infoFacil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }else if (HayAlgunMicroEncendido())
                    {
                        BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                        if (bM == BotonesPausa.count) break;
                        botonSeleccionado = bM;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                }
                break;
            // The two time buttons are stacked, with plus above minus. Down from minus falls
            // through to easy help, hard help or continue, whichever is first available.
            case BotonesPausa.sumarTiempo:
                if (dir == Direcciones.abajo)
                {
                    botonSeleccionado = BotonesPausa.restarTiempo;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.derecha && HayAlgunMicroEncendido())
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                break;
            case BotonesPausa.restarTiempo:
                if (dir == Direcciones.abajo)
                {
                    if (hayAyudafacil)
                    {
                        botonSeleccionado = BotonesPausa.infoFacil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                    else if (hayAyudaDificil)
                    {
                        botonSeleccionado = BotonesPausa.infoDificil;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                    }
                    else
                    {
                        botonSeleccionado = BotonesPausa.continuar;
                        ApagarBotones();
                        indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                    }
                }
                else if (dir == Direcciones.arriba)
                {
                    botonSeleccionado = BotonesPausa.sumarTiempo;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.derecha && HayAlgunMicroEncendido())
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                break;
            // Inside the mic column, up and down go to the nearest visible mic through
            // ConocerBotonMicro, and left returns to continue. mic1 has no up move, and mic8 sends
            // down back to continue as well.
            case BotonesPausa.mic1:
                if (dir == Direcciones.abajo)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.abajo);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }else if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
            case BotonesPausa.mic2:
                if (dir == Direcciones.arriba)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }else if (dir == Direcciones.abajo)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.abajo);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
            case BotonesPausa.mic3:
                if (dir == Direcciones.arriba)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.abajo)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.abajo);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
            case BotonesPausa.mic4:
                if (dir == Direcciones.arriba)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.abajo)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.abajo);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
            case BotonesPausa.mic5:
                if (dir == Direcciones.arriba)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.abajo)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.abajo);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
            case BotonesPausa.mic6:
                if (dir == Direcciones.arriba)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.abajo)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.abajo);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
            case BotonesPausa.mic7:
                if (dir == Direcciones.arriba)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.abajo)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.abajo);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.izquierda)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
            case BotonesPausa.mic8:
                if (dir == Direcciones.arriba)
                {
                    BotonesPausa bM = ConocerBotonMicro(Direcciones.arriba);
                    if (bM == BotonesPausa.count) break;
                    botonSeleccionado = bM;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].SetActive(true);
                }
                else if (dir == Direcciones.izquierda || dir == Direcciones.abajo)
                {
                    botonSeleccionado = BotonesPausa.continuar;
                    ApagarBotones();
                    indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
                    ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
                }
                break;
        }
	}

    /// <summary>
    /// True when any filled row's mute icon parent is active in the hierarchy, meaning the mic
    /// column has at least one reachable entry.
    /// </summary>
    bool HayAlgunMicroEncendido()
    {
        for (int i = 0; i < 8; i++)
        {
            if (tablaJugadores[i].activo && indicadoresBotones[9 + i].transform.parent.gameObject.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Finds the next visible mic from the current selection. When the selection is outside mic1 to
    /// mic8, up starts from count (17), scanning slots 16 down to 9, and down starts as if at mic1,
    /// scanning slots 10 to 16. If down finds nothing, it moves the selection to continue itself
    /// and returns count. Up from mic3 (11) checks slots 10 then 9; from mic1 the loop never runs
    /// and count comes back.
    /// </summary>
    BotonesPausa ConocerBotonMicro(Direcciones dir)
    {
        BotonesPausa bAMirar = botonSeleccionado;
        if ((int)botonSeleccionado > 16 || (int)botonSeleccionado < 9)
        {
            if (dir == Direcciones.arriba)
            {
                bAMirar = BotonesPausa.count;
            }
            else
            {
                bAMirar = BotonesPausa.mic1;
            }
        }
        if (dir == Direcciones.abajo)
        {
            for (int i = (int)bAMirar; i < 16; i++)
            {
                if (indicadoresBotones[i + 1].transform.parent.gameObject.activeInHierarchy)
                {
                    return (BotonesPausa)(i + 1);
                }
            }
            botonSeleccionado = BotonesPausa.continuar;
            ApagarBotones();
            indicadoresBotones[(int)botonSeleccionado].GetComponent<DummyAnimacionBoton>().AnimacionFocus();
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton");
            return BotonesPausa.count;
        }
        else if (dir == Direcciones.arriba)
        {
            for (int i = (int)bAMirar; i > 9; i--)
            {
                if (indicadoresBotones[i - 1].transform.parent.gameObject.activeInHierarchy)
                {
                    return (BotonesPausa)(i - 1);
                }
            }
        }
        return BotonesPausa.count;
    }
    /// <summary>
    /// Toggles voice for the 1-based row jugador: jugador 1 is row 0, whose icon is
    /// indicadoresBotones[9]. forzarMuteo, or the ugmRestriction flag, mutes instead of toggling.
    /// It returns without changes when the row is empty or when the car's PhotonView or CochePhoton
    /// is missing. For another player it also returns when the pilot or its PhotonVoiceSpeaker is
    /// missing.
    /// </summary>
    public void MutearPlayer(int jugador, bool forzarMuteo =false)
    {
        if (PlayerProgreso.instance.ugmRestriction)
        {
            forzarMuteo = true;
        }

        if (tablaJugadores[jugador - 1]._idPhoton == -1)
        {
            return;
        }
        PhotonView cochePhoton = PartidaSync.instance.DameCochePhotonView(tablaJugadores[jugador - 1]._idPhoton);

        if (!cochePhoton)
        {
            return;
        }
        CochePhoton etiquetaCoche = cochePhoton.GetComponent<CochePhoton>();

        if (!etiquetaCoche)
        {
            return;
        }

        // The local player's row is recognised by comparing the row's Photon id with the view id
        // of the local car.
        bool esMio = tablaJugadores[jugador - 1]._idPhoton == GameManager.instance.miCochePhoton.photonView.viewID;
        Piloto piloto = etiquetaCoche.piloto;

        if (!esMio)
        {
            if (!piloto)
            {
                return;
            }
            PhotonVoiceSpeaker pV = piloto.GetComponent<PhotonVoiceSpeaker>();
            

            if (!pV)
            {
                return;
            }
            // Toggle rule: an enabled speaker becomes disabled and a disabled one becomes enabled,
            // unless muting is forced, in which case it always ends disabled. Child 1 of the
            // icon's parent, the muted mark, shows whenever the speaker is disabled.
            pV.enabled = !forzarMuteo && !pV.isActiveAndEnabled;

            indicadoresBotones[9 + jugador - 1].transform.parent.GetChild(1).gameObject.SetActive(!pV.enabled);

            if (GameManager.instance.indicadores)
            {
                GameManager.instance.indicadores.MutearDesmutearJugadorOnline(jugador - 1, spriteSpeakerNoSel, !pV.enabled);
            }

            // The pilot's own AudioSource follows the voice state: it plays when unmuted and stops
            // when muted.
            AudioSource musicaPiloto = piloto.GetComponent<AudioSource>();
            if (musicaPiloto)
            {
                if (pV.enabled)
                {
                    musicaPiloto.Play();
                }
                else
                {
                    musicaPiloto.Stop();
                }
            }

            int cont = 0;
            for (int i = 0; i < 8; i++)
            {
                if (indicadoresBotones[9 + i].transform.parent.GetChild(1).gameObject.activeInHierarchy && tablaJugadores[i]._idPhoton!= GameManager.instance.miCochePhoton.photonView.viewID)
                {
                    cont++;
                }
            }
            int cobdicionFinalMuteados = PhotonNetwork.playerList.Length - 1;
            if (cont >= cobdicionFinalMuteados)
            {
                if (cobdicionFinalMuteados > 1)
                {
                    PlayerPrefs.SetInt("TodosMuteadosEnOnline", 1);
                }
            }
            else if (!forzarMuteo)
            {
                PlayerPrefs.SetInt("TodosMuteadosEnOnline", 0);
            }
        }
        else
        {
            // For the local row it toggles, or forces, the voice network's mutear flag. The result
            // is saved in YoMuteadoEnOnline, which ActualizarJugadorPs4Online reads to re-mute the
            // player on each refresh.
            if (GameManager.instance.photonVoiceNetwork)
            {
                GameManager.instance.photonVoiceNetwork.mutear = forzarMuteo ||! GameManager.instance.photonVoiceNetwork.mutear;

                indicadoresBotones[9 + jugador - 1].transform.parent.GetChild(1).gameObject.SetActive(GameManager.instance.photonVoiceNetwork.mutear);


                if (GameManager.instance.indicadores)
                {
                    GameManager.instance.indicadores.MutearDesmutearJugadorOnline(jugador - 1, spriteMicNoSel, GameManager.instance.photonVoiceNetwork.mutear);
                }

                PlayerPrefs.SetInt("YoMuteadoEnOnline", GameManager.instance.photonVoiceNetwork.mutear ? 1 : 0);
            }
        }
    }

    /// <summary>
    /// Public entry without the force flag, so each call toggles, except when ugmRestriction forces
    /// a mute.
    /// </summary>
    public void MutearJugador(int jugador)
    {
        MutearPlayer(jugador);
    }

    /// <summary>
    /// Clears all highlights. Slots 0, 1 and 4 (continue, exit, restart) stay visible and only lose
    /// their focus animation. Every other slot, including the mic highlights, is deactivated, while
    /// the mic icons' parents stay as they are.
    /// </summary>
    void ApagarBotones()
    {
        for (int i = 0; i < indicadoresBotones.Length; i++)
        {
            if (i < 2 || i == 4)
            {
                indicadoresBotones[i].GetComponent<DummyAnimacionBoton>().AnimacionUnfocus();
            }
            else
            {
                indicadoresBotones[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs the button given in forzarAccion, or the highlighted one when the argument is left at
    /// count. If a help page is open, it is closed first: a plain press stops there, while a forced
    /// action still runs. A forced value also becomes the new selection.
    /// </summary>
    public void AccionBoton(int forzarAccion = (int)BotonesPausa.count)//0cont-1salir-2ayudaFacil-3ayudaDificil
    {
        if (enPantallaDeInfo)
        {
            ApagarPantallasDeInfo();
            if (forzarAccion == (int)BotonesPausa.count)
            {
                return;
            }
        }
        if (forzarAccion != (int)BotonesPausa.count)
        {
            botonSeleccionado = (BotonesPausa)forzarAccion;
        }
        switch (botonSeleccionado)
        {
            case BotonesPausa.continuar:
                if (pausado)
                {
                    ApagarPantallasDeInfo();
                    DesactivarPause();
                }
                break;
            // The exit button goes through VolverAlMenu, which destroys the GameManager object,
            // not through Salir and CorrutinaSalir.
            case BotonesPausa.salir:
                StartCoroutine(VolverAlMenu());
                break;
            case BotonesPausa.infoFacil:
                enPantallaDeInfo = true;
                pantallaInfo.SetActive(true);
                pantallaPausaPrincipal.SetActive(false);
                textoInfo.text = DameTextoAyuda(Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda);
                break;
            case BotonesPausa.infoDificil:
                enPantallaDeInfo = true;
                pantallaInfo.SetActive(true);
                pantallaPausaPrincipal.SetActive(false);
                textoInfo.text = DameTextoAyuda(Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda);
                break;
            case BotonesPausa.reiniciarCarrera:
                StartCoroutine(ReiniciarCarrera());
                break;
            // Each press changes the warm-up time by 20 seconds, clamped by
            // AñadirQuitarTiempoEspera.
            case BotonesPausa.sumarTiempo:
                AñadirQuitarTiempoEspera(20);
                break;
            case BotonesPausa.restarTiempo:
                AñadirQuitarTiempoEspera(-20);
                break;
            case BotonesPausa.mic1:
                MutearPlayer(1);
                break;
            case BotonesPausa.mic2:
                MutearPlayer(2);
                break;
            case BotonesPausa.mic3:
                MutearPlayer(3);
                break;
            case BotonesPausa.mic4:
                MutearPlayer(4);
                break;
            case BotonesPausa.mic5:
                MutearPlayer(5);
                break;
            case BotonesPausa.mic6:
                MutearPlayer(6);
                break;
            case BotonesPausa.mic7:
                MutearPlayer(7);
                break;
            case BotonesPausa.mic8:
                MutearPlayer(8);
                break;
        }
    }

    /// <summary>
    /// Turns a help string into its localisation key by removing spaces and prefixing "#". The two
    /// drift hints are special cases: the keyboard variant is swapped for the general text, then an
    /// input-specific instruction is prepended, followed by two line breaks. Keyboard modes replace
    /// "X" in the instruction with "Ctrl". Rudder, or sensors of type 0, replace "X" with the
    /// localised left-trigger text. Every other mode uses the brake instruction.
    /// </summary>
    string DameTextoAyuda(string text)
    {
        string retorno = "";
         text = "#" + text.Replace(" ", "");
        retorno = LanguageManager.instance.DameTexto(text);
        if (text == "#Derrapabienduranteuntiempoparaqueteaparezcaelderrapemaximo" || text == "#Derrapautilizandolasteclasdederrape")
        {
            if (text == "#Derrapautilizandolasteclasdederrape")
            {
                retorno = LanguageManager.instance.DameTexto("#Derrapabienduranteuntiempoparaqueteaparezcaelderrapemaximo");
            }
            string instruccion = "";

            if (Config.configInput == Config.ConfigsInput.teclado ||Config.configInput == Config.ConfigsInput.SensorTeclado)
            {
                instruccion = LanguageManager.instance.DameTexto("#TutorialDerrapeBoton");
                instruccion = instruccion.Replace("X", "Ctrl");
            }
            else if (Config.configInput == Config.ConfigsInput.Rudder || (Config.configInput == Config.ConfigsInput.Sensores && (int)InputManager.instance.dispositivo.tipoDeSensor == 0))
            {
                instruccion = LanguageManager.instance.DameTexto("#TutorialDerrapeBoton");
                instruccion = instruccion.Replace("X", LanguageManager.instance.DameTexto("#TriggerIzquierdo"));
            }
            else
            {
                instruccion = LanguageManager.instance.DameTexto("#TutorialDerrapeFreno");
            }
            
            

            retorno = instruccion + " \n\n " + retorno;
        }
        return retorno;
    }

    /// <summary>
    /// Selects a button by index without running it; calling again with the current selection does
    /// nothing. Unlike CambiarBoton, it activates the indicator even for continue, exit and
    /// restart.
    /// </summary>
    public void CambiarSeleccionado(int Seleccionado)
    {
        if ((int)botonSeleccionado == Seleccionado)
        {
            return;
        }
        botonSeleccionado = (BotonesPausa)Seleccionado;
        ApagarBotones();
        indicadoresBotones[(int)botonSeleccionado].SetActive(true);
    }

    /// <summary>
    /// Closes any help page, shows the main pause panel again, and refreshes the room number label.
    /// </summary>
    void ApagarPantallasDeInfo()
    {
        enPantallaDeInfo = false;
        pantallaInfo.SetActive(false);
        pantallaInfo.SetActive(false);
        pantallaPausaPrincipal.SetActive(true);
        CEtextoNumSala.text = PhotonNetwork.versionPUNModo.ToString();
    }

    /// <summary>
    /// Exit path of the exit button. volviendo is shared with ReiniciarCarrera, so only whichever
    /// starts first ever runs. It fades to black and, when this client is the online master, hands
    /// the master role on and waits 0.1 seconds. It then resets the streak outside friend races,
    /// restores music, mixer and time, and sends the abandon request once if still in warm-up.
    /// Finally it destroys the GameManager object before loading the next scene.
    /// </summary>
    IEnumerator VolverAlMenu()
    {
        if (volviendo)
        {
            yield break;
        }
        volviendo = true;

        PartidaSync.instance.yaNoHacerNotificacionesOnlineASony = true;
        if (GameManager.instance)
        {
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.finalizarCarrera, 1, -1);
        }
        PersistentDataManager.SetInt("tipoCamara", (int)camaraAnterior);
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1f);
        // Master migration comes before the GameManager object is destroyed and the scene changes,
        // with a short wait after it.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && PhotonNetwork.isMasterClient)
        {
            PartidaSync.instance.MigrarMaster();
            yield return WaitsForCorutines.dameEspera(.1f);
        }
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
        {
            PersistentDataManager.SetInt("rachaDePrimerosPuestos", 0);
        }
        if (GameManager.instance.audioSourceMusica)
        {
            GameManager.instance.audioSourceMusica.Play();
        }

        GameManager.instance.ActualizarAudioMixer("FX_Volumen", Config.volumenSFX);
        GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio);
        // Stops any pending freeze before setting time to 1, so the next scene does not start
        // frozen.
        if (ponerACero != null)
        {
            StopCoroutine(ponerACero);
        }
        Time.timeScale = 1;
        if (!yaHeAvisadoAServidor && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
            if (Config.modoEventoOnline)
            {
                JugadorSaliendoDeEventoDiario();
                yaHeAvisadoAServidor = true;
            }
            else if (!Config.modoAmigoOnline)
            {
                JugadorSaliendoDeCarreraRapida();
                yaHeAvisadoAServidor = true;
            }
        }
        Destroy(GameManager.instance.gameObject);

        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            LoadingCamera.instance.CargarEscena("EscenaTutorial", false);
        }
        else if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
        {
            LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
        }
        else
        {
            LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
        }
    }

    /// <summary>
    /// Sends a GET request without waiting for it or reading the response. It is sent only when
    /// versionPUNInicio equals the fixed string checked here.
    /// </summary>
    public void JugadorSaliendoDeEventoDiario()
    {
        if(PhotonNetwork.versionPUNInicio != "1.9")
        {
            return;
        }
        UnityWebRequest maquinaWW = UnityWebRequest.Get("www.kartsgame.example/TK_Resources/tk_abandonDay.php");
        maquinaWW.SendWebRequest();
    }

    /// <summary>
    /// Quick-race counterpart of JugadorSaliendoDeEventoDiario, with the same version check and the
    /// same unchecked request.
    /// </summary>
    public void JugadorSaliendoDeCarreraRapida()
    {
        if (PhotonNetwork.versionPUNInicio != "1.9")
        {
            return;
        }
        UnityWebRequest maquinaWW = UnityWebRequest.Get("www.kartsgame.example/TK_Resources/tk_abandonRapida.php");
        maquinaWW.SendWebRequest();
    }

    /// <summary>
    /// Restart path. It uses the same guard, fade, and audio and time restore as VolverAlMenu, but
    /// sends no server notice and does no master migration. It destroys the GameManager object and
    /// loads the Inicio scene.
    /// </summary>
    IEnumerator ReiniciarCarrera()
    {
        if (volviendo)
        {
            yield break;
        }
        volviendo = true;

        if (GameManager.instance)
        {
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.finalizarCarrera, 1, -1);
        }
        PersistentDataManager.SetInt("tipoCamara", (int)camaraAnterior);
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1f);
        if (GameManager.instance.audioSourceMusica)
        {
            GameManager.instance.audioSourceMusica.Play();
        }

        GameManager.instance.ActualizarAudioMixer("FX_Volumen", Config.volumenSFX);
        GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio);
        if (ponerACero != null)
        {
            StopCoroutine(ponerACero);
        }
        Time.timeScale = 1;
        Destroy(GameManager.instance.gameObject);
        LoadingCamera.instance.CargarEscena("Inicio", false);
    }

    /// <summary>
    /// Runs on every enable, and on the first activation it runs before Start. Controller-driven
    /// modes get continue preselected, and online races get the player-list layout.
    /// </summary>
    void OnEnable()
    {
        if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza || (Config.tipoControl == PlayerGenerico.TipoControlesVR.unaMano && (GameManager.instance.plataforma == GameManager.PlataformaJuego.PS4) && Config.configInput == Config.ConfigsInput.MandoSixasis || (Config.configInput == Config.ConfigsInput.VolanteSensor && Config.hayTracker)))
        {
            CambiarBoton(Direcciones.abajo, 0);
        }
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            PonerPausaOnlinePs4();
        }
    }

    /// <summary>
    /// Outside ArcadeVR, switches the pause panel to the online player-list layout: the character
    /// sprite is hidden and the player list is shown. In VR the panel is rescaled to 375, and the
    /// coins and background are moved to fit. In both VR and non-VR the panel's x is set to 238.
    /// </summary>
    void PonerPausaOnlinePs4()
    {
        if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
        {
            chicaSprite.SetActive(false);
            jugadoresOnlinePs4Sprite.SetActive(true);
            if (!Config.juegoSinVR)
            {
                if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
                {
                    pantallaPausaPrincipal.transform.localScale = new Vector3(375, 375, 375);
                    CErotarMoneda1.transform.parent.localPosition = new Vector3(-0.801f, -0.02f, -0.11f);
                    rotarMoneda1.transform.parent.localPosition = new Vector3(-0.801f, -0.02f, -0.11f);
                    CErotarMoneda2.transform.parent.localPosition = new Vector3(-0.668f, 0.032f, -0.09f);
                    rotarMoneda2.transform.parent.localPosition = new Vector3(-0.668f, 0.032f, -0.09f);
                    fondo.localPosition = new Vector3(-137.5f, 82.2f, 115);
                }
            }
            Vector3 local = pantallaPausaPrincipal.transform.localPosition;
            local.x = 238;
            pantallaPausaPrincipal.transform.localPosition = local;

            mensajePlayersOnline = CEjugadores.text;
        }
    }

    /// <summary>
    /// One row's rank badge and rank number in the online list. packRangos uses the same row index
    /// as jugadores and tablaJugadores.
    /// </summary>
    [System.Serializable]
    public struct Rangos
    {
        public Image icono;
        public TextMeshProUGUI rango;
    }
    public Rangos[] packRangos;
    /// <summary>
    /// Placeholder badge shown on rows still waiting for a player.
    /// </summary>
    public Sprite estandarBusquedaPlayers;
    /// <summary>
    /// Name labels of the online rows. Cars beyond its length are never listed.
    /// </summary>
    public Text[] jugadores;

    /// <summary>
    /// Rebuilds the online list from PartidaSync.datosCoches. Only human cars (esDeIA 0) are
    /// listed, the car owned by idCocheDesconectado is skipped, and filling stops when jugadores
    /// runs out. Name and rank come from PartidaSync's caches, falling back to the car's
    /// CochePhoton data. Each filled row gets its mute state reapplied from the saved prefs, and
    /// the rows left over are reset to a waiting placeholder.
    /// </summary>
    public void ActualizarJugadorPs4Online(int idCocheDesconectado = -1)
    {
        int indice = 0;
        int rango = 0 ;
        if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
        {
            return;
        }
        foreach (PartidaSync.DatosOnlineKart datos in PartidaSync.instance.datosCoches.Values)
        {
            // If one car's entry throws, the error is logged and that car is skipped. indice is
            // not advanced in that case, so the next car takes the same row.
            try
            {
                if (datos.esDeIA == 0)
                {
                    if (idCocheDesconectado == datos.ownerId)
                    {
						continue;
                    }
					if (indice >= jugadores.Length)
                    {
                        break;
                    }

                    string nuevoTexto = "Player";
                    if (PartidaSync.instance.rangosPilotos.ContainsKey(datos.idPhoton))
                    {
                        rango = PartidaSync.instance.rangosPilotos[datos.idPhoton];
                    }
                    else
                    {
                        rango = PartidaSync.instance.DameCochePhotonView(datos.idPhoton).GetComponent<CochePhoton>().datosPiloto.rango;
                    }

                    int datosPintura;
                    if (PartidaSync.instance.rangosCoche.ContainsKey(datos.idPhoton))
                    {
                        datosPintura = PartidaSync.instance.rangosCoche[datos.idPhoton];
                    }
                    else
                    {
                        datosPintura = PartidaSync.instance.DameCochePhotonView(datos.idPhoton).GetComponent<CochePhoton>().datosPiloto.rangoCoche;
                    }

                    packRangos[indice].icono.transform.GetChild(0).gameObject.SetActive(false);
                    // Badge tier by rank: 200 or more uses Iconos[12], 100 to 199 uses Iconos[11],
                    // and anything lower uses Iconos[10].
                    if (rango >= 200)
                    {
                        packRangos[indice].icono.sprite = Iconos[12];
                    }else if (rango >= 100)
                    {
                        packRangos[indice].icono.sprite = Iconos[11];
                    }
                    else
                    {
                        packRangos[indice].icono.sprite = Iconos[10];
                    }

                    // For three-digit ranks, the leading digit's hundreds are subtracted: 153
                    // becomes 53 and 205 becomes 5. Values below 10 are then padded with a zero,
                    // so 205 shows "05" and a rank of 7 shows "07".
                    string rangoString = "";
                    if (rango.ToString().Length > 2)
                    {
                        int primerNumRan;
                        int.TryParse(rango.ToString().Substring(0, 1), out primerNumRan);
                        rango -= primerNumRan * 100;
                    }
                    if (rango < 10)
                    {
                        rangoString += "0";
                    }
                    rangoString += rango.ToString();
                    packRangos[indice].rango.text = rangoString;
                    packRangos[indice].rango.gameObject.SetActive(true);



                    if (PartidaSync.instance.nombresPilotos.ContainsKey(datos.idPhoton))
                    {
                        nuevoTexto = PartidaSync.instance.nombresPilotos[datos.idPhoton];
                    }
                    else
                    {
                        nuevoTexto = PartidaSync.instance.DameCochePhotonView(datos.idPhoton).GetComponent<CochePhoton>().datosPiloto.nombre;
                    }
                    jugadores[indice].text = nuevoTexto;


                    // The local player's row gets mic sprites and every other row gets speaker
                    // sprites. This matches MutearPlayer, which mutes the voice network for the
                    // local row and the speaker for the others.
                    bool esMio = GameManager.instance.miCochePhoton.photonView.viewID == datos.idPhoton;
                    Sprite sP = esMio ? spriteMicNoSel : spriteSpeakerNoSel;
                    Sprite sS = esMio ? spriteMicSel : spriteSpeakerSel;

                    tablaJugadores[indice].SetActive(nuevoTexto, indice, datos.idPhoton, indicadoresBotones[9 + indice], sP, sS);

                    // Under ugmRestriction, both mute prefs are forced to 1 and the row is
                    // force-muted.
                    if (PlayerProgreso.instance.ugmRestriction)
                    {
                        PlayerPrefs.SetInt("YoMuteadoEnOnline", 1);
                        PlayerPrefs.SetInt("TodosMuteadosEnOnline", 1);
                        MutearPlayer(indice + 1, true);
                    }

                    if (datos.idPhoton == GameManager.instance.miCochePhoton.photonView.viewID)
                    {
                        if (PlayerPrefs.GetInt("YoMuteadoEnOnline", 0) == 1)
                        {
                            MutearPlayer(indice + 1, true);

                        }
                    }
                    else if (PlayerPrefs.GetInt("TodosMuteadosEnOnline", 0) == 1)
                    {
                        MutearPlayer(indice + 1, true);
                    }

                    if (GameManager.instance.indicadores)
                    {
                        GameManager.instance.indicadores.ActualizarJugadoresOnline(indice, datos.idPhoton, nuevoTexto, packRangos[indice].icono.sprite, sP, rangoString);
                    }


                    indice++;
                }
            }
            catch
            {
                Debug.Log("DEV: act - error");
            }
        }
        // With no cars in datosCoches, row 0 shows the local player from PlayerProgreso. It gets
        // the same badge and rank formatting, and the local mute pref is applied.
        if (PartidaSync.instance.datosCoches.Count == 0)
        {
            rango = Progreso.PlayerProgreso.instance.GetRango();

            packRangos[0].icono.transform.GetChild(0).gameObject.SetActive(false);
            if (rango >= 200)
            {
                packRangos[0].icono.sprite = Iconos[12];
            }
            else if (rango >= 100)
            {
                packRangos[0].icono.sprite = Iconos[11];
            }
            else
            {
                packRangos[0].icono.sprite = Iconos[10];
            }

            string rangoString = "";
            if (rango.ToString().Length > 2)
            {
                int primerNumRan;
                int.TryParse(rango.ToString().Substring(0, 1), out primerNumRan);
                rango -= primerNumRan * 100;
            }
            if (rango < 10)
            {
                rangoString += "0";
            }
            rangoString += rango.ToString();
            packRangos[0].rango.text = rangoString;
            jugadores[0].text = Progreso.PlayerProgreso.instance.GetNombreDelJugador();



            tablaJugadores[0].SetActive(jugadores[0].text, 0, GameManager.instance.miCochePhoton.photonView.viewID, indicadoresBotones[9], spriteMicNoSel, spriteMicSel);

            if (GameManager.instance.indicadores)
            {
                GameManager.instance.indicadores.ActualizarJugadoresOnline(0, GameManager.instance.miCochePhoton.photonView.viewID, jugadores[0].text, packRangos[0].icono.sprite, spriteMicNoSel, rangoString);
            }



            if (PlayerProgreso.instance.ugmRestriction)
            {
                PlayerPrefs.SetInt("YoMuteadoEnOnline", 1);
                PlayerPrefs.SetInt("TodosMuteadosEnOnline", 1);
            }

            if (PlayerPrefs.GetInt("YoMuteadoEnOnline", 0) == 1)
            {
                MutearPlayer(1, true);
            }
            packRangos[0].rango.gameObject.SetActive(true);
            indice++;
        }


        // Every row from indice onward shows the localised waiting text, is emptied in
        // tablaJugadores, shows its search icon child, and hides the rank number.
        for (int i = indice; i < jugadores.Length; i++)
        {
            jugadores[i].text = LanguageManager.instance.DameTexto("#Esperando", jugadores[i]);

            if (GameManager.instance.indicadores)
            {
                GameManager.instance.indicadores.ActualizarJugadoresOnline(i, -1, jugadores[i].text, packRangos[i].icono.sprite, spriteSpeakerNoSel, "0", false);
            }
            tablaJugadores[i].SetDisabled(indicadoresBotones[9 + i]);
            packRangos[i].icono.transform.GetChild(0).gameObject.SetActive(true);
            packRangos[i].rango.gameObject.SetActive(false);
            packRangos[i].icono.sprite = estandarBusquedaPlayers;
        }
    }

    /// <summary>
    /// Finds the row whose Photon id matches. While hablando it tints that row's speaker images
    /// with the highlight colour, otherwise it sets them to white. Unknown ids, including -1 once
    /// no row holds it, are ignored.
    /// </summary>
    public void PonerQuitarHablando(int idPhoton, bool hablando)
    {
        int pos = -1;
        for (int i = 0; i < 8; i++)
        {
            if (tablaJugadores[i]._idPhoton == idPhoton)
            {
                pos = i;
                break;
            }
        }
        if (pos == -1)
        {
            return;
        }
        if (hablando)
        {
            if (tablaJugadores[pos].imgAltavoz)
            {
                tablaJugadores[pos].imgAltavoz.color = new Color(255, 216, 0);
            }
            if (tablaJugadores[pos].imgAltavozSel)
            {
                tablaJugadores[pos].imgAltavozSel.color = new Color(255, 216, 0);

            }
        }
        else
        {
            if (tablaJugadores[pos].imgAltavoz)
            {
                tablaJugadores[pos].imgAltavoz.color = new Color(255, 255, 255);
            }
            if (tablaJugadores[pos].imgAltavozSel)
            {
                tablaJugadores[pos].imgAltavozSel.color = new Color(255, 255, 255);

            }
        }
    }

    /// <summary>
    /// Restores timeScale to 1 whenever this object is disabled, so disabling the screen mid-pause
    /// never leaves the game frozen.
    /// </summary>
    void OnDisable()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Allocated in Start with eight rows, matching the mic1 to mic8 buttons and indicadoresBotones
    /// slots 9 to 16.
    /// </summary>
    TablaJugadores[] tablaJugadores;

    /// <summary>
    /// Shared guard for VolverAlMenu and ReiniciarCarrera; it is never reset, so at most one of
    /// them runs.
    /// </summary>
    bool volviendo = false;

    /// <summary>
    /// Character sprite that the online layout hides, replacing it with the player list below.
    /// </summary>
    public GameObject chicaSprite;
    public GameObject jugadoresOnlinePs4Sprite;

    /// <summary>
    /// Background transform that the online VR layout repositions.
    /// </summary>
    public Transform fondo;
}

/*
 * Turns the on-screen touch controls of a mobile race into kart input, and runs the pause menu and
 * the online player table. UI callbacks such as BotonDerecha, BotonAcelerar, BotonDerrape and
 * BotonRespawn only set boolean flags. Each frame, Update reads those flags and, through
 * CalcularGiro and the chosen steering mode, turns them into calls on playerIos. It also keeps the
 * power-up launch button and its countdown up to date. When a controller is connected, Update
 * calls updateMandoMFI instead, which reads Rewired and writes straight into
 * AccionesJugador.instance. Settings live in PlayerPrefs or PersistentDataManager and are read
 * back in Start by CargarAjustes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;

/// <summary>
/// CONTROLADOR DE MOBILE
/// </summary>
public class ControladorMobile : MonoBehaviour
{
    #region VARIABLES

    /// <summary>
    /// Steering modes. Their integer values are saved under "tipoControlIOS" and cast back on load,
    /// so Flechas=0, tanke=1, Giroscopio=2, Volante=3 must keep this order. Reordering the members
    /// would change what saved settings mean. A missing key reads as 1, which gives tanke.
    /// </summary>
    public enum TipoGiroMovil
    {
        Flechas,
        tanke,
        Giroscopio,
        Volante
    }
    /// <summary>
    /// Default steering mode. CargarAjustes, run from Start, replaces it with the saved mode.
    /// </summary>
    public TipoGiroMovil tipoGiro = TipoGiroMovil.tanke;
    /// <summary>
    /// Previous steering mode, used by MarcarControlSeleccionado to reset the old mode's button
    /// before it highlights the new one. It starts as Volante so that it differs from the default
    /// mode. CargarAjustes moves it off the loaded mode when the two match.
    /// </summary>
    TipoGiroMovil tipoGiroAnterior = TipoGiroMovil.Volante;

    /// <summary>
    /// When true and the race state is EnCarrera or EnCarreraDeEspera, Update presses the
    /// accelerator every frame with no input from the player. Start first reads it from the
    /// "MobileGasAutomatico" setting. CambiarTipoControlGiro and CargarAjustes then overwrite it
    /// according to the steering mode.
    /// </summary>
    public bool automatico = true;
    /// <summary>
    /// Power-up type for which the countdown coroutine was last started. Update compares the
    /// power-up in hand against it so the countdown restarts only when the type changes.
    /// </summary>
    Powerup.TipoPowerup powerupAnterior = Powerup.TipoPowerup.ninguno;

    /// <summary>
    /// Screen that is showing now. Only Juego runs driving logic in Update. The pause screens are
    /// driven entirely by UI callbacks.
    /// </summary>
    enum PantallaActual
    {
        Juego,
        PausaPrincipal,
        PausaControles,
        PausaCamara,
        PausaInfoMision,
        PausaSalir
    }
    private PantallaActual pantallaActual;
    public Image pantallaNegra;
    /// <summary>
    /// Image of the power-up launch button. Its parent object is what gets shown and hidden.
    /// MarcarControlSeleccionado points it at the center variant, or at the left variant for
    /// gyroscope steering.
    /// </summary>
    Image botonLanzar;
    //Si es true activamos la vista en primera persona, o si no, la vista tercera persona.
    public bool camaraPrimeraPersona;
    //si cambio la camara de primera ahora o atras
    public bool camaraAnterior;
    //si estoy usando el boton para usar al lanzar automaticamente
    public Sprite boton;
    /// <summary>
    /// Assigned from outside; nothing in this class reads it.
    /// </summary>
    public RectTransform  lanzar;
    //script del player ios en el que mandamos a llamar a la funciones que este móvil necesita.
    public PlayerIos playerIos;
    //Id del que está jugando. Normalmente es el player 0 que pertenece al jugador master de rewired.
    int playerId;
    //player del Rewired que contiene toda la informacion de los botones, joysticks y demás que el jugador master está usando en este momento.
    Player player;

    //Sprites del botón de acceleración y del de frenar cuando están activados y sin activar.
    public Sprite accelerarOn;
    /// <summary>
    /// Assigned from outside; nothing in this class reads it.
    /// </summary>
    public Sprite accelerarOff;
    public Sprite frenarOn;
    public Sprite frenarOff;

    //Botones del HUD del juego. Los botones del HUD los tenemos separados por tipos de controles moviles. (Por ejemplo: Podemos tener botones para girar izquierda y derecha en controles de botones o
    //están ocultos si estamos en controles tipo giroscopio)
    public GameObject bAutomaticos;
    public GameObject bNoAutomaticos;
    public GameObject bFlechasGiro;
    public GameObject bTanke;
    public GameObject bSalidaPerfecta;

    //Flechas de dirección con foco para cuando las estás pulsando.
    public Image flechaDer;
    public Image flechaIzq;
    public Image imgAccelerar;
    public Image imgFrenar;
    public Image imgVolante;

    public Scrollbar sbVolante;
    //Si el respawn es automático mandamos el comando automático automáticamente y lo que reponemos. Lo activas y desactivas en ajustes.
    public bool respawnAutomatico;
    //Booleano que tiene en cuenta si cambiamos al respawn automático
    public bool respawnAutomaticoAnterior;
    /// <summary>
    /// Input flags written by the UI callbacks and read each frame by Update and CalcularGiro.
    /// bCamara and bRespawn are one-shot requests that Update clears once it has handled them. The
    /// others stay set until the matching release callback runs.
    /// </summary>
    bool bDerecha, bIzquierda, bDerrape, bCamara, bFrenar, bAccelerar, bRespawn;
    //Booleano que tiene en cuenta si estamos en el volante, para lanzar la declaración oculta y animar hacia la posición 0 el volante.
    public bool bVolante;
    //booleano que usamos para comprobar si estamos intentando movernos en tanke y girar a la derecha y a la izquierda a la vez para pasar a nuestro frenado correspondiente. (El frenado normal ocupa más cantidad de frenada que el frenado en tanke que normalmente frena el coche  en distancias cortas.)
    bool frenandoTanke;

    /// <summary>
    /// Images whose alpha CambiarAplha sets to the transparency slider value.
    /// </summary>
    public Image[] imagenesAplha;
    /// <summary>
    /// Power-up images. Entries 0 and 1 are the countdown badges shown while a timed power-up is
    /// held, so the array needs at least two entries. CambiarAplha sets the alpha of every other
    /// entry to the slider value plus 0.3.
    /// </summary>
    public Image[] imagenesAplhaPower;
    /// <summary>
    /// Countdown texts paired with the first two power-up images. CorutinaParaTiempoPowerUp writes
    /// the remaining seconds into entries 0 and 1.
    /// </summary>
    public Text[] imagenesAplhaPowerText;

    Canvas canvas;
    
    //Powerups
    //Booleano que tiene en cuenta si estamos activando el SwipeParaLanzarPowerUps, para lanzar el power up hacia la dirección a la derecha con el panel SwipeArea
    public bool swipeLanzarPowerUps;
    //La dirección en la que nos movemos con el swipe
    SwipeManager swipeManager;
    private Vector3 primeraPosicionDelTouch;
    private Vector3 ultimaPosicionDelTouch;
    //distancia que tenemos que pasar para se pasa de frontera para que empiece el swipe y se lance el power up.
    float dragDistance;

    public Image flechaIzquierdaConFocus,flechaDerechaConFocus ,flechaArribaConFocus,flechaAbajoConFocus, flechaDerechaConFocusTanke,flechaIzquierdaConFocusTanke, flechaAcelerarSalidaPerfecta;

    //Controles
    GameObject botonControlBotones, botonControlTank, botonControlGiroscopio, botonControlVolante, botonFin, botonClaxon;
    
    //camara
    Button botonPrimeraPersona;
    Button botonTerceraPersona;

    /// <summary>
    /// Start seeds this with phase Ended. While the phase stays Ended, CalcularGiro uses a full
    /// turn intensity of 1 instead of touch pressure.
    /// </summary>
    [HideInInspector]
	public Touch touchGiro;

	/// <summary>
	/// Holds the sensitivity until playerIos exists: the raw slider value, or the mapped value from
	/// CargarAjustes. CargarAjustesPlayer copies it into playerIos.
	/// </summary>
	float sensibilidad;
    float transparencia;
    /// <summary>
    /// Becomes true the first time Update sees the race state as EnCarrera or EnCarreraDeEspera.
    /// That triggers the one-time switch from the start-boost layout to the normal layout.
    /// </summary>
    bool carreraIniciada;
    

    /// <summary>
    /// Start subscribes CargarAjustesPlayer to this event, so sensitivity and transparency reach
    /// playerIos when the event fires.
    /// </summary>
    public UnityEngine.Events.UnityEvent onPlayerIosCargado;
    public GameObject botonOnline;
    /// <summary>
    /// inicioGiro and tiempoDeGiro time how long an arrow or tank turn has been held, for automatic
    /// drift. CalcularGiro resets both whenever no turn is pressed.
    /// </summary>
    bool inicioGiro;
    float tiempoDeGiro;

    /// <summary>
    /// True while the compact layout for holding a power-up is applied. PowerUpEnMano checks it so
    /// that its divide and multiply steps alternate, even though Update calls it every frame.
    /// </summary>
    bool mostrarBotonPower;

    /// <summary>
    /// Button rects that PowerUpEnMano resizes. CargarBotones fills them from the hierarchy in
    /// Start.
    /// </summary>
    RectTransform botonDerechoFlechas;
    RectTransform botonDerrapeFlechas;
    RectTransform botonDerrapeAutoFlechas;
    RectTransform botonFrenarFlechas;
    RectTransform botonDerechoTanke;
    RectTransform botonIzquierdoTanke;
    RectTransform botonPausa;
    RectTransform botonRespawn;

    public Text acelerator;

    /// <summary>
    /// True during the horn cooldown started by BotonClaxon. TiempoEntreClaxons clears it.
    /// </summary>
    bool enClaxon;
    public TextMeshProUGUI textoRespawnAuto;

    /// <summary>
    /// Cached half-second wait, reused by cambiarCamara so no new wait object is made per use.
    /// </summary>
    WaitForSeconds espera1 = WaitsForCorutines.dameEspera(0.5f);

    #endregion

    #region PANTALLAS

    /// <summary>
    /// Set when VolverAlMenu or ReiniciarCarrera begins. From then on Update does nothing, and a
    /// second start of either coroutine exits at once.
    /// </summary>
    bool volviendo;
    public GameObject panelPrincipal, panelPausa, panelPausaPrincipal, panelPausaControles, panelPausaCamara, panelInfo, panelSalir;
    public GameObject ayudaMisionFacil, ayudaMisionDificil;
    public TextMeshProUGUI textoMisionFacil, textoMisionDificil;
    public TextMeshProUGUI textoEstadoMisionFacil, textoEstadoMisionDificil, textoInfo, textoGraficos, textoResolucion, textoCamaraPrimera, textoCamaraTercera;
    public Sprite mVerde, mNaranja, mRojo;
    public Image misionEstadoImgFac, misionEstadoImgDif;
    public Toggle toggleAutomatico, toggleDerrapeAutomatico, toggleVibracion;
    public Slider sliderSensibilidad;
    public Slider sliderTransparencia;
    /// <summary>
    /// Camera type stored by ActivarPausa when the pause menu opens.
    /// </summary>
    GameManager.TipoCamara camaraAlDarlePausa;
    /// <summary>
    /// Index into Progreso.PlayerProgreso.Resoluciones. Start seeds it from
    /// QualitySettings.masterTextureLimit, and CambiarResolucion cycles it.
    /// </summary>
    int resolucionActual;
    #endregion


    #region ONLINE

    /// <summary>
    /// One slot of the online player table. An _idPhoton of -1 marks an empty slot, which
    /// MutearPlayer checks before acting. The struct sits in an array, so calls such as
    /// tablaJugadores[i].SetActive change the stored element itself.
    /// </summary>
    struct TablaJugadores
    {
        public string _nombre;
        public int _posEnTabla, _idPhoton;
        public bool activo;
        /// <summary>
        /// Fills the slot and restyles its button. The highlighted, pressed and selected sprites
        /// all get nuevoSpriteP, and the Image gets nuevoSpriteS. The sprite state is a struct
        /// copy, so it is changed and then assigned back to the Button.
        /// </summary>
        public void SetActive(string nom, int pos, int id, GameObject icono, Sprite nuevoSpriteP, Sprite nuevoSpriteS)
        {
            _nombre = nom;
            _posEnTabla = pos;
            _idPhoton = id;
            activo = true;
           var aux = icono.GetComponent<Button>().spriteState;
            aux.highlightedSprite = nuevoSpriteP;
            aux.pressedSprite = nuevoSpriteP;
            aux.selectedSprite = nuevoSpriteP;
            icono.GetComponent<Button>().spriteState = aux;
            icono.GetComponent<Image>().sprite = nuevoSpriteS;
        }
        /// <summary>
        /// Empties the slot. MutearPlayer treats the -1 id as "nobody here" and returns without
        /// acting.
        /// </summary>
        public void SetDisabled()
        {
            _nombre = "";
            _posEnTabla = -1;
            _idPhoton = -1;
            activo = false;
        }
    }
    /// <summary>
    /// Eight online slots, matched by index with jugadores, espacios, packRanksImg and
    /// packRanksText. MutearPlayer loops over indexes 0 to 7, so espacios needs at least eight
    /// entries.
    /// </summary>
    TablaJugadores[] tablaJugadores = new TablaJugadores[8];

    //Este array lleva registro de si un hueco en la tabla está ocupado por algún jugador, si todos los huecos están ocupado, el juego empieza.
    bool[] posicionesOcupadas = new bool[8]; 
    public struct Rangos
    {
        public Image icono;
        public TMPro.TextMeshProUGUI rango;
        
    }

    public TMPro.TextMeshProUGUI[] jugadores;
    public Image[] packRanksImg;
    public TextMeshProUGUI[] packRanksText;

    /// <summary>
    /// Mute-button sprites. The local player's slot gets the microphone pair and every other
    /// player's slot gets the speaker pair.
    /// </summary>
    [SerializeField]
    Sprite spriteMicSel, spriteMicNoSel, spriteSpeakerSel, spriteSpeakerNoSel;

    public GameObject[] espacios;

    /// <summary>
    /// Rank tier icons. Index 0 is for ranks below 100, 1 for 100 to 199, and 2 for 200 and up.
    /// </summary>
    public Sprite[] Iconos = new Sprite[3];

    public Sprite estandarBusquedaPlayers;

    public GameObject misionesPanel, onlinePanel;
    
    #endregion
    #region FUNCIONES

    //Se ejecuta justo antes del Start, aquí cargamos los componenetes y los primeros datos del móvil
    void Awake()
    {
        // Registers itself only if a GameManager already exists. Other code reaches this
        // controller through GameManager.instance.controladorMobile.
        if(GameManager.instance)
            GameManager.instance.controladorMobile = this;
    }

    void Start()
    {
        // A missing key reads as 1, so a fresh install starts with automatic gas. CargarAjustes
        // later overrides this from the per-mode settings.
        if (PersistentDataManager.GetInt("MobileGasAutomatico", 1) == 1) automatico = true;
        else automatico = false;
        carreraIniciada = false;
   
        // These hierarchy paths must match the prefab. Transform.Find returns null for a missing
        // path, and the GetComponent call on it then throws, which stops the rest of Start.
        flechaIzquierdaConFocus = transform.Find("Juego/BotonesGiro/GirarIzquierda/GirarIzquierdaImgConFoco").GetComponent<Image>();
        flechaDerechaConFocus = transform.Find("Juego/BotonesGiro/GirarDerecha/GirarDerechaImgConFoco").GetComponent<Image>();
        flechaArribaConFocus = transform.Find("Juego/BotonesAccelerar/Accelerar/AcelerarImgConFoco").GetComponent<Image>();
        flechaAbajoConFocus = transform.Find("Juego/BotonesAccelerar/Frenar/FrenarImgConFoco").GetComponent<Image>();
        flechaDerechaConFocusTanke = transform.Find("Juego/BotonesTanke/GirarDerecha/GirarDerechaImgConFoco").GetComponent<Image>();
        flechaIzquierdaConFocusTanke = transform.Find("Juego/BotonesTanke/GirarIzquierda/GirarIzquierdaImgConFoco").GetComponent<Image>();
        flechaAcelerarSalidaPerfecta = transform.Find("Juego/BotonSalidaPerfecta/Accelerar/AcelerarImgConFoco").GetComponent<Image>();

        // Must run after the focus images above are found, because the right arrow and tank button
        // rects are taken from their parents.
        CargarBotones();

        // The child order of PanelBotones decides which button belongs to which mode: 0 arrows, 1
        // tank, 2 gyroscope, 3 wheel. MarcarControlSeleccionado relies on this order.
        var panelControl = transform.Find("Pausa/PanelControl/PanelBotones");
        botonControlBotones = panelControl.GetChild(0).gameObject;
        botonControlTank = panelControl.GetChild(1).gameObject;
        botonControlGiroscopio = panelControl.GetChild(2).gameObject;
        botonControlVolante = panelControl.GetChild(3).gameObject;
        // Child 2 of this object is the end-of-race button. It stays hidden until Update sees
        // FinDeCarrera. Update also hides it, together with children 0 and 1, while a controller
        // is connected.
        botonFin = transform.GetChild(2).gameObject;
        botonClaxon = transform.Find("Juego/BotonesTanke/BotonClaxon").gameObject;
        botonFin.SetActive(false);


        var panelCamara = transform.Find("Pausa/PanelCamara/PanelBotones");
        botonPrimeraPersona = panelCamara.GetChild(0).GetComponent<Button>();
        botonTerceraPersona = panelCamara.GetChild(1).GetComponent<Button>();

        swipeManager = this.GetComponent<SwipeManager>();
        // A completed swipe launches the held power-up in the swipe's direction through
        // LanzarPowerUpSwipe.
        swipeManager.onSwipeCompletado.AddListener(LanzarPowerUpSwipe);

        // Touch is a struct. Setting its phase to Ended makes CalcularGiro treat the turn as a
        // full-strength button press.
        touchGiro = new Touch
        {
            phase = TouchPhase.Ended
        };

        resolucionActual = QualitySettings.masterTextureLimit;

        canvas = GetComponent<Canvas>();
        
        //Búsqueda al botón de lanzar para ajustarlo
        botonLanzar = transform.Find("Juego/BotonesPowerUp/BotonPowerUpCenter/BotonLanzarImg").GetComponent<Image>();
        // Order matters here. Mission texts, control layout and quality come first. CargarAjustes
        // then reloads the saved steering mode and runs CambiarTipoControlGiro again, so its
        // layout is the one that stays.
        ActualizarMisionesEnPantalla();
        CambiarTipoControlGiro();
        CambiarGraficos(true);
        
        if (camaraAlDarlePausa == GameManager.TipoCamara.primeraPersona)
            botonPrimeraPersona.Select();
        else
            botonPrimeraPersona.Select();
        CargarAjustes();
       
        // Settings are pushed into playerIos only when this event fires. Until then they wait in
        // sensibilidad and transparencia.
        onPlayerIosCargado.AddListener(CargarAjustesPlayer);

        // Runs last, so it hides every steering group that the calls above showed and leaves only
        // the start-boost accelerator. Update undoes this when the race starts.
        SalidaPerfecta();
    }

    void Update()
    {

        #region PARTE GLOBAL
        // With a controller connected, the touch HUD is hidden and all input comes from Rewired,
        // so none of the touch logic below runs.
        if(Progreso.PlayerProgreso.instance.mandoConectado)
        {
            updateMandoMFI();
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(false);
            return;
        }

        // No touch input is processed until playerIos is assigned, or while a scene-leaving fade
        // is running.
        if (!playerIos || volviendo)
        {
            return;
        }

        //Activamos o desactivamos la camara en primera persona dependiendo de nuestro booleano
        if (bCamara)
        {
            // A camera change is applied only when the requested view differs from the one last
            // applied, and it is saved under "camaraMovil". bCamara is cleared either way, so a
            // repeated request costs nothing.
            if (camaraPrimeraPersona != camaraAnterior)
            {
                if (camaraPrimeraPersona)
                {
                    PlayerPrefs.SetInt("camaraMovil", 1);
                    GameManager.instance.movimientoManos.camaraManager.CambiarCamara(GameManager.TipoCamara.primeraPersona);
                }
                else
                {
                    PlayerPrefs.SetInt("camaraMovil", 0);
                    GameManager.instance.movimientoManos.camaraManager.CambiarCamara(GameManager.TipoCamara.recreativa);
                }
                MarcarCamaraSeleccionada();
                camaraAnterior = camaraPrimeraPersona;
            }
            bCamara = false;
        }
        #endregion

        switch (pantallaActual)
        {
            case PantallaActual.Juego:
                #region PARTE JUEGO
                // Called every frame before any input call to playerIos for this frame.
                playerIos.Resetear();
                CalcularGiro();
                // One-time race-start setup. It swaps the start-boost layout for the steering
                // layout, shows pause and respawn, and after one second sets the tank button
                // widths.
                if (!carreraIniciada)
                {
                    if(GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
                    {
                        // Looks up the HUD canvas by its absolute name "/CanvasNoVR(Clone)". If no
                        // object with that name exists, the GetComponent call throws.
                        Indicadores ind = GameObject.Find("/CanvasNoVR(Clone)").GetComponent<Indicadores>();
                        if (!Progreso.PlayerProgreso.instance.mandoConectado)
                            ind.ModificarCanvasIOS();
                        carreraIniciada = true;
                        bSalidaPerfecta.SetActive(false);
                        CambiarTipoControlGiro();
                        botonPausa.gameObject.SetActive(true);
                        botonRespawn.gameObject.SetActive(true);
                        StartCoroutine(PonerTankeBien());
                    }
                }
                
                // acelerando records whether a pedal call was made this frame, so
                // BotonAccelerarSoltado is sent only when neither pedal applied. Accelerating wins
                // over braking unless frenandoTanke is set. With manual gas, a held drift also
                // counts as accelerating. With automatic gas during the race, bFrenar alone does
                // not brake. Example: automatic gas in EnCarrera with both tank arrows held sets
                // frenandoTanke, so the first branch is skipped and the brake branch sends
                // BotonAccelerarApretado(false).
                bool acelerando = false;
                //comprobamos si el booleano de automaticos está puesto o si estamos apretando la tecla de acelerar
                if ((automatico && 
                        (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera ||
                        GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)) ||
                    bAccelerar || (bDerrape && !automatico))
                {
					if(!frenandoTanke)
                    {
                        playerIos.BotonAccelerarApretado(true);
                        acelerando = true;
                    }
                }

                // Braking goes through the same playerIos call with false. Here it comes from
                // either the brake button or both tank arrows held.
                if (!acelerando && (bFrenar || frenandoTanke))
                {
                    playerIos.BotonAccelerarApretado(false);
                    acelerando = true;
                }

                if(!acelerando)
                {
                    playerIos.BotonAccelerarSoltado();
                }


                // A held power-up shows the launch button and the compact layout. Timed types in
                // the list below also get an on-screen countdown. Any other type hides the
                // countdown and stops its coroutine.
                if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
                {
                    if (GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.martillo || 
                        GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.martilloHielo ||
                        GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.martilloBazoka ||
                        GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.martilloPocionmaxi ||
                        GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.martilloBrirero ||
                        GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.platanoMartillo ||
                        GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.platanoHielo ||
                        GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.platanoEscudo ||
                        GameManager.instance.movimientoManos.PowerupActualEnMano == Powerup.TipoPowerup.bazokaBrirero
                        )
                    {
                        // A null handle means no countdown has been started for the held power-up.
                        // A countdown that finishes by itself does not clear the handle, so it is
                        // restarted only when a different timed type is picked up.
                        if (TiempoPowerUp == null)
                        {
                            TiempoPowerUp = StartCoroutine(CorutinaParaTiempoPowerUp());
                            powerupAnterior = GameManager.instance.movimientoManos.PowerupActualEnMano;
                        }
                        else
                        {
                            if (GameManager.instance.movimientoManos.PowerupActualEnMano != powerupAnterior)
                            {
                                powerupAnterior = GameManager.instance.movimientoManos.PowerupActualEnMano;
                                StopCoroutine(TiempoPowerUp);
                                TiempoPowerUp = StartCoroutine(CorutinaParaTiempoPowerUp());
                            }
                        }
                        
                    }
                    else
                    {
                        imagenesAplhaPower[0].gameObject.SetActive(false);
                        imagenesAplhaPower[1].gameObject.SetActive(false);
                        imagenesAplhaPowerText[0].gameObject.SetActive(false);
                        imagenesAplhaPowerText[1].gameObject.SetActive(false);
                        if (TiempoPowerUp != null)
                        {
                            StopCoroutine(TiempoPowerUp);
                            TiempoPowerUp = null;
                        }
                    }
                    // The launch sprite is taken from imgsPowerups by the enum value of the held
                    // power-up, so that array must follow the enum order.
                    botonLanzar.transform.parent.gameObject.SetActive(true);
                    botonLanzar.sprite = GameManager.instance.controladorIndicadorFusiones.imgsPowerups[(int)GameManager.instance.movimientoManos.PowerupActualEnMano];
                    PowerUpEnMano(true);
                    // The horn button and the launch button are never shown at the same time.
                    botonClaxon.SetActive(false);
                }
                else
                {
                    imagenesAplhaPower[0].gameObject.SetActive(false);
                    imagenesAplhaPower[1].gameObject.SetActive(false);
                    imagenesAplhaPowerText[0].gameObject.SetActive(false);
                    imagenesAplhaPowerText[1].gameObject.SetActive(false);
                    if (TiempoPowerUp != null)
                    {
                        StopCoroutine(TiempoPowerUp);
                        TiempoPowerUp = null;
                    }
                    botonClaxon.SetActive(true);
                    PowerUpEnMano(false);
                }

                // Respawn is one-shot: one BotonRespawn call to playerIos, then the flag is
                // cleared.
                if (bRespawn)
                {
                    playerIos.BotonRespawn();
                    bRespawn = false;
                }

                // At the end of the race, child 0 is hidden; it holds the pause and respawn
                // buttons, as CargarBotones shows. The button that opens the results takes its
                // place.
                if(GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.FinDeCarrera)
                {
                    transform.GetChild(0).gameObject.SetActive(false);
                    botonFin.SetActive(true);
                }
                #endregion
                break;

            // The pause screens need no work each frame; their panels are driven by UI callbacks.
            case PantallaActual.PausaPrincipal:
                break;

            case PantallaActual.PausaControles:
                break;

            case PantallaActual.PausaCamara:
                break;

            case PantallaActual.PausaInfoMision:
                break;

            default:
                break;
        }
    }

    public void PasarTablaResultados()
    {
        GameManager.instance.Podio();
    }

    /// <summary>
    /// Caches the rects that PowerUpEnMano resizes. The brake rect is child 2 of the manual-gas
    /// group, and pause and respawn are children 0 and 1 of this object's first child.
    /// </summary>
    void CargarBotones()
    {
        botonDerechoFlechas = flechaDerechaConFocus.rectTransform.parent.GetComponent<RectTransform>();
        botonDerrapeFlechas = transform.Find("Juego/BotonesAccelerar/Derrape").GetComponent<RectTransform>();
        botonDerrapeAutoFlechas = transform.Find("Juego/BotonesAutomaticos/DerrapeAutomatico").GetComponent<RectTransform>();
        botonFrenarFlechas = bNoAutomaticos.transform.GetChild(2).GetComponent<RectTransform>();

        botonDerechoTanke = flechaDerechaConFocusTanke.rectTransform.parent.GetComponent<RectTransform>();
        botonIzquierdoTanke = flechaIzquierdaConFocusTanke.rectTransform.parent.GetComponent<RectTransform>();

        botonPausa = transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
        botonRespawn = transform.GetChild(0).GetChild(1).GetComponent<RectTransform>();
    }
    
    /// <summary>
    /// Makes room for the launch button. When a power-up appears, the arrow, drift, brake, pause
    /// and respawn widths become a third and the tank widths a half. When it goes, they are
    /// multiplied back. Example: a 300-wide button becomes 100, then 300 again. mostrarBotonPower
    /// makes each direction run once per change, so repeated calls from Update never shrink the
    /// buttons twice.
    /// </summary>
    void PowerUpEnMano(bool activo)
    {
        if (!mostrarBotonPower && activo)
        {
            mostrarBotonPower = true;
            botonDerechoFlechas.sizeDelta = new Vector2(botonDerechoFlechas.sizeDelta.x /3,botonDerechoFlechas.sizeDelta.y);
            botonDerrapeFlechas.sizeDelta = new Vector2(botonDerrapeFlechas.sizeDelta.x / 3, botonDerrapeFlechas.sizeDelta.y); ;
            botonDerrapeAutoFlechas.sizeDelta = new Vector2(botonDerrapeAutoFlechas.sizeDelta.x / 3, botonDerrapeAutoFlechas.sizeDelta.y); ;
            botonFrenarFlechas.sizeDelta = new Vector2(botonFrenarFlechas.sizeDelta.x / 3, botonFrenarFlechas.sizeDelta.y); ;


            botonDerechoTanke.sizeDelta = new Vector2(botonDerechoTanke.sizeDelta.x / 2, botonDerechoTanke.sizeDelta.y); ;
            botonIzquierdoTanke.sizeDelta = new Vector2(botonIzquierdoTanke.sizeDelta.x / 2, botonIzquierdoTanke.sizeDelta.y); ;

            botonPausa.sizeDelta = new Vector2(botonPausa.sizeDelta.x / 3, botonPausa.sizeDelta.y); ;
            botonRespawn.sizeDelta = new Vector2(botonRespawn.sizeDelta.x / 3, botonRespawn.sizeDelta.y); ;
            botonLanzar.transform.parent.gameObject.SetActive(true);
            botonLanzar.sprite = GameManager.instance.controladorIndicadorFusiones.imgsPowerups[(int)GameManager.instance.movimientoManos.PowerupActualEnMano];
        }
        else if (mostrarBotonPower && !activo)
        {
            botonDerechoFlechas.sizeDelta = new Vector2(botonDerechoFlechas.sizeDelta.x * 3, botonDerechoFlechas.sizeDelta.y); ;
            botonDerrapeFlechas.sizeDelta = new Vector2(botonDerrapeFlechas.sizeDelta.x* 3, botonDerrapeFlechas.sizeDelta.y); ;
            botonDerrapeAutoFlechas.sizeDelta = new Vector2(botonDerrapeAutoFlechas.sizeDelta.x * 3, botonDerrapeAutoFlechas.sizeDelta.y); ;
            botonFrenarFlechas.sizeDelta = new Vector2(botonFrenarFlechas.sizeDelta.x * 3, botonFrenarFlechas.sizeDelta.y); ;

            botonDerechoTanke.sizeDelta = new Vector2(botonDerechoTanke.sizeDelta.x*2 , botonDerechoTanke.sizeDelta.y); ;
            botonIzquierdoTanke.sizeDelta = new Vector2(botonIzquierdoTanke.sizeDelta.x * 2, botonIzquierdoTanke.sizeDelta.y); ;

            botonPausa.sizeDelta = new Vector2(botonPausa.sizeDelta.x * 3, botonPausa.sizeDelta.y); ;
            botonRespawn.sizeDelta = new Vector2(botonRespawn.sizeDelta.x * 3, botonRespawn.sizeDelta.y); ;
            mostrarBotonPower = false;
            botonLanzar.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns the held buttons, the tilt or the wheel scrollbar into steering and drift calls on
    /// playerIos, according to tipoGiro. Update runs it every frame in the Juego screen, before the
    /// pedal logic, which reads the frenandoTanke value set here.
    /// </summary>
    void CalcularGiro()
    {
        if (tipoGiro == TipoGiroMovil.Flechas || tipoGiro == TipoGiroMovil.tanke)
        {

            bool giro = false;
            
            // In tank mode, holding both arrows means brake: no steering call is made this frame,
            // and Update sees frenandoTanke and brakes.
            if(tipoGiro == TipoGiroMovil.tanke && bDerecha && bIzquierda)
            {
                playerIos.BotonAccelerarApretado(false);
                frenandoTanke = true;
            }
            else
            {
                frenandoTanke = false;

                //Comprobamos si estamos giramos a la derecha (y no estamos frenando con tanke) 
                if (bDerecha)
                {
                    #region codigo derrape automático
                    // Automatic drift waits until a turn has been held for more than 0.1 s. The
                    // first frame of a turn only starts the timer. Later frames add
                    // Time.deltaTime, and at 60 fps drift starts after about six or seven frames.
                    // Before that, drift is sent as off.
                    if (Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil)
                    {
                        if (inicioGiro)
                        {
                            tiempoDeGiro += Time.deltaTime;
                            if (tiempoDeGiro > 0.1f)
                            {
                                BotonDerrape(true);
                            }
                            else
                            {
                                BotonDerrape(false);
                            }
                        }
                        else
                        {
                            inicioGiro = true;
                            tiempoDeGiro = 0f;
                        }
                    }
                    #endregion
                    // Turn strength is touch pressure divided by the maximum possible pressure
                    // while the tracked touch is live. Example: pressure 0.5 of a maximum 1.0
                    // gives 0.5. Otherwise it is 1.
                    float intensidad = 1f;
                    if(touchGiro.phase != TouchPhase.Ended)
                        intensidad = touchGiro.pressure / touchGiro.maximumPossiblePressure;
                    // Direction code 0 is sent for the right arrow here, and 1 for the left arrow
                    // below.
                    playerIos.BotonVolanteApretado(0,intensidad);
                    giro = true;
                }
                // In arrow mode both arrows can be held at once. Both calls are then sent in the
                // same frame, the left one last.
                if (bIzquierda)
                {
                    #region codigo derrape automático
                    if (Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil)
                    {
                        if (inicioGiro)
                        {
                            tiempoDeGiro += Time.deltaTime;
                            if (tiempoDeGiro > 0.1f)
                            {
                                BotonDerrape(true);
                            }
                            else
                            {
                                BotonDerrape(false);
                            }
                        }
                        else
                        {
                            inicioGiro = true;
                            tiempoDeGiro = 0;
                        }
                    }
                    #endregion
                    float intensidad = 1f;
                    if (touchGiro.phase != TouchPhase.Ended)
                        intensidad = touchGiro.pressure / touchGiro.maximumPossiblePressure;
                    playerIos.BotonVolanteApretado(1, intensidad);
                    giro = true;
                }

            }
            // With no turn held, the wheel is released and the drift timer is reset, so the next
            // press waits the full 0.1 s again.
            if(!giro)
            {
                playerIos.BotonVolanteSoltado();
                if (Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil)
                {
                    tiempoDeGiro = 0;
                    inicioGiro = false;
                    BotonDerrape(false);
                }
            }
            // In tank mode with both arrows held, the brake call is sent to playerIos a second
            // time this frame.
            if(tipoGiro == TipoGiroMovil.tanke && bDerecha && bIzquierda)
            {
                playerIos.BotonAccelerarApretado(false);
            }
        }
        else if (tipoGiro == TipoGiroMovil.Giroscopio)
        {
            // playerIos reads the accelerometer itself in this mode. Automatic drift turns on when
            // the sideways tilt, Input.acceleration.x in units of g, goes past 0.35 either way.
            playerIos.Accelerometro();

            #region codigo derrape automátio
            if (Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil)
            {
                if(Input.acceleration.x < -0.35f)
                {
                    BotonDerrape(true);
                }
                else if (Input.acceleration.x > 0.35f)
                {
                    BotonDerrape(true);
                }
                else
                {
                    BotonDerrape(false);
                }
            }
            #endregion
        }
        else if (tipoGiro == TipoGiroMovil.Volante)
        {
            // The scrollbar value from 0 to 1 becomes steering from -1 to 1 via (v - 0.5) * 2.
            // Example: 0.8 gives 0.6, which is above 0.5 and so drifts when automatic drift is on.
            // 0.52 gives 0.04, which falls inside the 0.05 dead zone and becomes 0.
            float girohorizontal = sbVolante.value;
            girohorizontal = (girohorizontal - 0.5f) * 2.0f;

            float deadzone = girohorizontal;
            //quitamos el deadzone al input horizontal
            if (Mathf.Abs(deadzone) < 0.05f)
                deadzone = 0f;

            //Ponemos el derrape si el giro es fuerte
            if (Mathf.Abs(deadzone) > 0.5f)
            {
                if (Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil)
                {
                    BotonDerrape(true);
                }
            }
            else
            {
                if (Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil)
                {
                    BotonDerrape(false);
                }
            }

            playerIos.Volante(deadzone);

            // With no finger on the wheel, the scrollbar eases back to the middle. Each frame it
            // moves by Time.deltaTime * 5 of the remaining gap, about 8% at 60 fps.
            if (!bVolante)
            {
                playerIos.BotonVolanteSoltado();
                #region codigo derrape automátio
                if (Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil)
                {
                    BotonDerrape(false);
                }
                #endregion
                sbVolante.value= Mathf.Lerp(sbVolante.value, 0.5f, Time.deltaTime * 5);
            }

            // The wheel image turns by -180 degrees times the steering. Example: -1 turns it 180
            // degrees, and 0.5 turns it -90 degrees.
            Vector3 aux = imgVolante.rectTransform.localEulerAngles;
            aux.z = 180 * -girohorizontal;
            imgVolante.rectTransform.localEulerAngles = aux;
        }
    }

    #region FUNCIONES LLAMADAS DESDE LA UI

    /// <summary>
    /// Acts only on a change of state: a second press while held, or a release while not held, is
    /// ignored. The focus image that lights up belongs to the tank layout in tank mode and to the
    /// arrow layout otherwise.
    /// </summary>
    public void BotonDerecha(bool activo)
    {   
        if (bDerecha)
        {
            if (activo)
                return;
            else
            {
                bDerecha = false;
                if (tipoGiro == TipoGiroMovil.tanke)
                {
                    flechaDerechaConFocusTanke.gameObject.SetActive(false);
                }
                else
                {
                    flechaDerechaConFocus.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (!activo)
                return;
            else
            {
                bDerecha = true;
                if (tipoGiro == TipoGiroMovil.tanke)
                {
                    flechaDerechaConFocusTanke.gameObject.SetActive(true);
                }
                else
                {
                    flechaDerechaConFocus.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors BotonDerecha for the left side, with the same edge-only handling and the same choice
    /// of focus image.
    /// </summary>
    public void BotonIzquierda(bool activo)
    {
        if (bIzquierda)
        {
            if (activo)
                return;
            else
            {
                bIzquierda = false;
                if (tipoGiro == TipoGiroMovil.tanke)
                {
                    flechaIzquierdaConFocusTanke.gameObject.SetActive(false);
                }
                else
                {
                    flechaIzquierdaConFocus.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (!activo)
                return;
            else
            {
                bIzquierda = true;
                if (tipoGiro == TipoGiroMovil.tanke)
                {
                    flechaIzquierdaConFocusTanke.gameObject.SetActive(true);
                }
                else
                {
                    flechaIzquierdaConFocus.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Same edge-only pattern for the accelerator. CalcularGiro does not read this flag; Update
    /// reads it in its pedal logic.
    /// </summary>
    public void BotonAcelerar(bool activo)
    {
        if (bAccelerar)
        {
            if (activo)
                return;
            else
            {
                bAccelerar = false;
                flechaArribaConFocus.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!activo)
                return;
            else
            {
                bAccelerar = true;
                flechaArribaConFocus.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same edge-only pattern for the brake. Update gives braking effect only when no accelerate
    /// condition holds that frame.
    /// </summary>
    public void BotonFrenar(bool activo)
    {
        if (bFrenar)
        {
            if (activo)
                return;
            else
            {
                bFrenar = false;
                flechaAbajoConFocus.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!activo)
                return;
            else
            {
                bFrenar = true;
                flechaAbajoConFocus.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The flag is stored every time, so Update's manual-gas pedal logic always sees it. Starting a
    /// drift is passed on to playerIos only at kart speed 10 or above, while releasing is always
    /// passed on. Automatic drift calls this every frame, so the drift starts on the first frame
    /// the speed allows.
    /// </summary>
    public void BotonDerrape(bool activo)
    {
        bDerrape = activo;
        if (activo && GameManager.instance.configKartJugador.m_VehicelCtl.speed < 10)
            return;
        playerIos.BotonDerrape(activo);
    }

    /// <summary>
    /// Flips automatic gas and saves it under "MobileGasAutomatico". CambiarAutomatico also writes
    /// "gasAutomatico", but only in arrow mode.
    /// </summary>
    public void BotonAutomatico()
    {
        if (automatico)
        {
            automatico = false;
        }
        else
        {
            automatico = true;
        }
        CambiarAutomatico();
        PersistentDataManager.SetInt("MobileGasAutomatico", automatico ? 1 : 0);
    }

    /// <summary>
    /// Launches in the direction from the near point to the far point and hides the launch button.
    /// Example: near (0,0) and far (0,100) send (0,100).
    /// </summary>
    public void BotonPowerup(Vector2 posCerca,Vector2 posLejos)
    {
        botonLanzar.transform.parent.gameObject.SetActive(false);
        playerIos.BotonLanzarApretado(posLejos-posCerca);
    }

    /// <summary>
    /// Pause works only while racing, waiting in the race, or already paused. It opens from the
    /// Juego screen; on any other screen it closes the pause menu.
    /// </summary>
    public void BotonPausa()
    {
        if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera &&
            GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarreraDeEspera &&
            GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnPause)
            return;
        if (pantallaActual == PantallaActual.Juego)
        {
            ActivarPausa();
        }
        else
        {
            DesactivarPausa();
        }
    }

    public void BotonCamara()
    {
        bCamara = true;
    }

    /// <summary>
    /// Queues a respawn for the next Update and closes the pause menu, which also resumes the game.
    /// It works only while racing, waiting in the race, or paused.
    /// </summary>
    public void BotonRespawn()
    {
        if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera &&
            GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarreraDeEspera &&
            GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnPause)
            return;
        bRespawn = true;
        DesactivarPausa();
    }

    /// <summary>
    /// Starts the fade back to the menu only once; VolverAlMenu checks volviendo again as well.
    /// </summary>
    public void BotonSalir()
    {
        if (!volviendo)
            StartCoroutine(VolverAlMenu());
    }

	/// <summary>
	/// The first press sounds the horn and starts the cooldown. A press during the cooldown only
	/// sets claxon to false and starts no new cooldown.
	/// </summary>
	public void BotonClaxon()
	{

		if (!enClaxon)
		{
			enClaxon = true;
            AccionesJugador.instance.claxon = true;
            StartCoroutine(TiempoEntreClaxons());
			
		}
		else
		{
            AccionesJugador.instance.claxon = false;

		}
	}

	/// <summary>
	/// Holds claxon true for 0.1 s, then waits 2 s before another honk is allowed, so two honks are
	/// at least about 2.1 s apart.
	/// </summary>
	IEnumerator TiempoEntreClaxons()
	{
		yield return WaitsForCorutines.dameEspera(0.1f);

        AccionesJugador.instance.claxon = false;
		yield return WaitsForCorutines.dameEspera(2f);
		enClaxon = false;
	}

    /// <summary>
    /// Funciones que desactiva los botones no necesarios para cada tipo de control.
    /// </summary>
    void CambiarAutomatico()
    {
        // In arrow mode the automatic or manual button group is shown to match automatico, and the
        // choice is saved under "gasAutomatico". Gyroscope and wheel always use the automatic
        // group. Tank mode changes neither group here; CambiarTipoControlGiro hides both. The
        // drift button's visibility is then set for the new group.
        if (tipoGiro == TipoGiroMovil.Flechas)
        {
            if (automatico)
            {
                bAutomaticos.SetActive(true);
                bNoAutomaticos.SetActive(false);
                PlayerPrefs.SetInt("gasAutomatico", 1);
            }
            else
            {
                bAutomaticos.SetActive(false);
                bNoAutomaticos.SetActive(true);
                PlayerPrefs.SetInt("gasAutomatico", 0);
            }
        }
        else if (tipoGiro == TipoGiroMovil.Giroscopio)
        {
            bAutomaticos.SetActive(true);
            bNoAutomaticos.SetActive(false);
        }
        else if (tipoGiro == TipoGiroMovil.Volante)
        {
            bAutomaticos.SetActive(true);
            bNoAutomaticos.SetActive(false);
        }
        CambiarDerrapeAutomatico();
    }

    /// <summary>
    /// Shows or hides the manual drift button of the active button group, and saves
    /// "derrapeAutomatico" as 1 when automatic drift is on and 0 when it is off. In tank mode with
    /// automatic drift on, it returns before changing or saving anything. With it off, it saves 0
    /// and changes no button.
    /// </summary>
    void CambiarDerrapeAutomatico()
    {
        #region activar o desactivar derrape automático
        if (Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil)
        {
            if (tipoGiro == TipoGiroMovil.tanke)
                return;
            if (tipoGiro == TipoGiroMovil.Flechas)
            {
                if(automatico)
                {
                    transform.Find("Juego/BotonesAutomaticos/DerrapeAutomatico").gameObject.SetActive(false);
                }
                else
                {
                    transform.Find("Juego/BotonesAccelerar/Derrape").gameObject.SetActive(false);
                }
                
            }
            else if (tipoGiro == TipoGiroMovil.Volante)
            {
                transform.Find("Juego/BotonesAutomaticos/DerrapeAutomatico").gameObject.SetActive(false);
            }
            else if (tipoGiro == TipoGiroMovil.Giroscopio)
            {
                transform.Find("Juego/BotonesAutomaticos/DerrapeAutomatico").gameObject.SetActive(false);
            }
            PlayerPrefs.SetInt("derrapeAutomatico", 1);
            return;
        }

        if (tipoGiro == TipoGiroMovil.Flechas)
        {
            if (automatico)
            {
                transform.Find("Juego/BotonesAutomaticos/DerrapeAutomatico").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("Juego/BotonesAccelerar/Derrape").gameObject.SetActive(true);
            }
        }
        else if(tipoGiro == TipoGiroMovil.Volante)
        {
            transform.Find("Juego/BotonesAutomaticos/DerrapeAutomatico").gameObject.SetActive(true);
        }
        else if (tipoGiro == TipoGiroMovil.Giroscopio)
        {
            transform.Find("Juego/BotonesAutomaticos/DerrapeAutomatico").gameObject.SetActive(true);
        }
        PlayerPrefs.SetInt("derrapeAutomatico", 0);
        #endregion
    }

    /// <summary>
    /// Each call without inicio steps the level No, Low, High, Max and back to No. Any value not
    /// matched earlier falls to No. The label is then rebuilt from the "#RespawnAutomatico" text
    /// and the level's text in upper case. The level is saved as 0, 1, 2 or 3 only when inicio is
    /// false. With inicio true, as CargarAjustes uses it, only the label is refreshed.
    /// </summary>
    public void CambiarRespawnAutomatico(bool inicio = false)
    {
		if (!inicio)
		{
            if (Config.hacerRespawnsALaMinimaQueFalle == Config.TipoRespawn.High)
                Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.Max;
            else if (Config.hacerRespawnsALaMinimaQueFalle == Config.TipoRespawn.Low)
                Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.High;
            else if (Config.hacerRespawnsALaMinimaQueFalle == Config.TipoRespawn.No)
                Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.Low;
            else
                Config.hacerRespawnsALaMinimaQueFalle = Config.TipoRespawn.No;
        }
        switch (Config.hacerRespawnsALaMinimaQueFalle)
        {
            case Config.TipoRespawn.No:
                textoRespawnAuto.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", textoRespawnAuto, false) + ": " + LanguageManager.instance.DameTexto("#no", textoRespawnAuto, false).ToUpper();
                if(!inicio)
                    PlayerPrefs.SetInt("respawnAutomatico", 0);
                break;
            case Config.TipoRespawn.Low:
                textoRespawnAuto.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", textoRespawnAuto, false) + ": " + LanguageManager.instance.DameTexto("#bajo", textoRespawnAuto, false).ToUpper();
                if(!inicio)
                    PlayerPrefs.SetInt("respawnAutomatico", 1);
                break;
            case Config.TipoRespawn.High:
                textoRespawnAuto.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", textoRespawnAuto, false) + ": " + LanguageManager.instance.DameTexto("#alto", textoRespawnAuto, false).ToUpper();
                if(!inicio)
                    PlayerPrefs.SetInt("respawnAutomatico", 2);
                break;
            case Config.TipoRespawn.Max:
                textoRespawnAuto.text = LanguageManager.instance.DameTexto("#RespawnAutomatico", textoRespawnAuto, false) + ": " + LanguageManager.instance.DameTexto("#max", textoRespawnAuto, false).ToUpper();
                if(!inicio)
                    PlayerPrefs.SetInt("respawnAutomatico", 3);
                break;
        }
    }

    /// <summary>
    /// Shows the widgets of the current steering mode. Except in gyroscope mode, it also zeroes the
    /// head's roll. It reloads automatic gas and drift from PlayerPrefs, where a missing key counts
    /// as on. It then sets the swipe area and tells playerIos whether to read the accelerometer.
    /// Gyroscope, wheel and tank always force automatic gas, and tank also forces automatic drift
    /// without reading the saved value. The sensitivity slider is hidden only in wheel mode.
    /// </summary>
    void CambiarTipoControlGiro()
    {
        sliderSensibilidad.gameObject.SetActive(true);
        switch (tipoGiro)
        {
            case TipoGiroMovil.Flechas:
                sbVolante.gameObject.SetActive(false);
                bFlechasGiro.SetActive(true);
                bTanke.SetActive(false);
                // The head's z rotation is reset so the view is level in this mode.
                Vector3 pause = GameManager.instance.tCabeza.localEulerAngles;
                pause.z = 0;
                GameManager.instance.tCabeza.localEulerAngles = pause;
                if (PlayerPrefs.GetInt("gasAutomatico", 1) == 0)
                {
                    automatico = false;
                    toggleAutomatico.isOn = automatico;
                }
                else
                {
                    automatico = true;
                    toggleAutomatico.isOn = automatico;
                }
                #region derrape automático

                if (PlayerPrefs.GetInt("derrapeAutomatico", 1) == 0)
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = false;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                }
                else
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = true;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                }

                #endregion
                CambiarAutomatico();
                toggleAutomatico.gameObject.SetActive(true);
                toggleDerrapeAutomatico.gameObject.SetActive(true);
                // Arrow and wheel modes keep the right side free for steering, so power-up swipes
                // count only on the left part. Gyroscope and tank modes accept swipes anywhere.
                swipeManager.areasDeAccion = SwipeManager.Areas.ParcialIzquierda;
                if (playerIos)
                    playerIos.actuandoAccelerometro = false;
                break;
            case TipoGiroMovil.Giroscopio:
                sbVolante.gameObject.SetActive(false);
                bFlechasGiro.SetActive(false);
                bTanke.SetActive(false);
                automatico = true;
                #region automatico
                if (PlayerPrefs.GetInt("derrapeAutomatico", 1) == 0)
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = false;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                }
                else
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = true;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                }

                #endregion
                CambiarAutomatico();
                toggleAutomatico.gameObject.SetActive(false);
                toggleDerrapeAutomatico.gameObject.SetActive(true);
                swipeManager.areasDeAccion = SwipeManager.Areas.Total;
                if (playerIos)
                    playerIos.actuandoAccelerometro = true;
                break;
            case TipoGiroMovil.Volante:
                sbVolante.gameObject.SetActive(true);
                bFlechasGiro.SetActive(false);
                bTanke.SetActive(false);
                sliderSensibilidad.gameObject.SetActive(false);
                automatico = true;
                pause = GameManager.instance.tCabeza.localEulerAngles;
                pause.z = 0;
                GameManager.instance.tCabeza.localEulerAngles = pause;
                #region automatico
                if (PlayerPrefs.GetInt("derrapeAutomatico", 1) == 0)
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = false;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                }
                else
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = true;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                }

                #endregion
                CambiarAutomatico();
                toggleAutomatico.gameObject.SetActive(false);
                toggleDerrapeAutomatico.gameObject.SetActive(true);
                swipeManager.areasDeAccion = SwipeManager.Areas.ParcialIzquierda;
                if (playerIos)
                    playerIos.actuandoAccelerometro = false;
                break;

            case TipoGiroMovil.tanke:
                sbVolante.gameObject.SetActive(false);
                bFlechasGiro.SetActive(false);
                bAutomaticos.SetActive(false);
                bNoAutomaticos.SetActive(false);
                automatico = true;
                Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = true;
                toggleDerrapeAutomatico.gameObject.SetActive(false);
                bTanke.SetActive(true);
                pause = GameManager.instance.tCabeza.localEulerAngles;
                pause.z = 0;
                GameManager.instance.tCabeza.localEulerAngles = pause;
                toggleAutomatico.gameObject.SetActive(false);
                CambiarAutomatico();
                swipeManager.areasDeAccion = SwipeManager.Areas.Total;
                if (playerIos)
                    playerIos.actuandoAccelerometro = false;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Hides the HUD, waits half a second, and then sets cambiarVistaUp true for one frame, twice,
    /// with a false frame in between. It waits another half second before showing the HUD again.
    /// espera1 is a WaitForSeconds, so both waits use scaled time.
    /// </summary>
    IEnumerator cambiarCamara()
    {
        canvas.enabled = false;
        yield return espera1;
        AccionesJugador.instance.cambiarVistaUp = true;
        yield return null;
        AccionesJugador.instance.cambiarVistaUp = false;
        yield return null;
        AccionesJugador.instance.cambiarVistaUp = true;
        yield return null;
        AccionesJugador.instance.cambiarVistaUp = false;
        yield return espera1;
        canvas.enabled = true;
    }

/// <summary>
/// Fades to black and silences audio over one second using unscaled time, so it still runs while
/// the game is paused with timeScale 0. Example: after 0.5 s, alpha is 0.5 and volume is 0.5. It
/// then destroys the GameManager object. On the first exit it marks the tutorial as done and loads
/// the tutorial scene; otherwise it loads the menu scene.
/// </summary>
IEnumerator VolverAlMenu()
    {
        if (volviendo)
            yield break;
        volviendo = true;
        pantallaNegra.gameObject.SetActive(true);
        // Disables the exit button under panelSalir, child 1 of child 2, so it cannot be pressed
        // during the fade.
        panelSalir.transform.GetChild(2).GetChild(1).GetComponent<Button>().interactable = false;
        Color aux = pantallaNegra.color;
        float t = 0;
        while (t < 1)
        {
            t += Time.unscaledDeltaTime;
            if (t > 1)
                t = 1;
            AudioListener.volume = 1 - t;
            aux.a = t;
            pantallaNegra.color = aux;
            yield return null;
        }

        Destroy(GameManager.instance.gameObject);
        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            LoadingCamera.instance.CargarEscena("EscenaTutorial");
        }
        else
            LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1");
    }

    /// <summary>
    /// Opens the pause menu. Outside online races it sets the game state to paused and stops time.
    /// In an online race, state and time are left running, and only the kart is held with
    /// NoMoverCoche(true). Music pauses, effects and voice mixers drop to 0, and the listener
    /// volume drops to 0.7. Mission help buttons with an empty help text are hidden. Mission state
    /// is refreshed except in time trials.
    /// </summary>
    public void ActivarPausa()
    {

        pantallaActual = PantallaActual.PausaPrincipal;
        if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
        {
            GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.EnPause);
        }
        TelevisionManager.instance.SetActiveLensFlares(false);

        GameManager.instance.audioSourceMusica.Pause();
        AudioListener.volume = 0.7f;
        GameManager.instance.ActualizarAudioMixer("FX_Volumen", 0);
        GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", 0);
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuBotonNormal", 1f, 0f, true);
        panelPrincipal.SetActive(false);
        panelPausa.SetActive(true);
        camaraAlDarlePausa = GameManager.instance.tipoCamara;
        if (Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda == "")
        {
            ayudaMisionFacil.SetActive(false);
        }

        if (Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda == "")
        {
            ayudaMisionDificil.SetActive(false);
        }
        if (Config.modoDeJuego != Config.ModosDeJuego.carreraContrarreloj)
        {
            EstadoMisiones();
        }

        // ApagarPantallasDeInfo runs last, so pantallaActual ends up as PausaCamara rather than
        // PausaPrincipal. BotonPausa only checks whether the screen is Juego, so it will still
        // close the pause.
        ApagarPantallasDeInfo();
        GameManager.instance.configKartJugador.m_VehicelCtl.NoMoverCoche(true);
        if(Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
            Time.timeScale = 0;
    }

    /// <summary>
    /// Undoes ActivarPausa: restores music, full listener volume and the configured mixer volumes,
    /// and reapplies the quality settings. Outside online races the state is set to EnCarrera, even
    /// if it was EnCarreraDeEspera before pausing. timeScale is set to 1 in every mode, and the
    /// kart is released.
    /// </summary>
    public void DesactivarPausa()
    {
        GameManager.instance.audioSourceMusica.Play();
        AudioListener.volume = 1;
        GameManager.instance.ActualizarAudioMixer("FX_Volumen", Config.volumenSFX);
        GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio);

        TelevisionManager.instance.SetActiveLensFlares(true);
        ManagerCalidad.Instance.AplicarCalidad();

        if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
        {
            GameManager.instance.CambiarDeEstado(GameManager.estadosDelJuego.EnCarrera);
        }

        panelPausa.SetActive(false);
        panelPrincipal.SetActive(true);
        pantallaActual = PantallaActual.Juego;
        GameManager.instance.configKartJugador.m_VehicelCtl.NoMoverCoche(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Page 1 opens the controls page and any other value opens the camera page. Before the
    /// controls page highlights the current mode, tipoGiro is reread from "tipoControlIOS".
    /// </summary>
    public void ActivarPantalla(int pantalla)
    {

        if (pantalla == 1)
        {
            panelPausaPrincipal.SetActive(false);
            panelPausaControles.SetActive(true);
            tipoGiro = (TipoGiroMovil)PlayerPrefs.GetInt("tipoControlIOS", 1);
            pantallaActual = PantallaActual.PausaControles;
            MarcarControlSeleccionado();
        }
        else
        {
            panelPausaPrincipal.SetActive(false);
            panelPausaCamara.SetActive(true);
            pantallaActual = PantallaActual.PausaCamara;
            CambiarGraficos(true);
        }
    }

    /// <summary>
    /// Returns from any subpage to the main pause panel by hiding both subpages.
    /// </summary>
    public void DesactivarPantalla()
    {
        panelPausaPrincipal.SetActive(true);
        panelPausaControles.SetActive(false);
        panelPausaCamara.SetActive(false);
        pantallaActual = PantallaActual.PausaPrincipal;
    }

    /// <summary>
    /// Shows the help text of the easy or hard mission in the info panel, in place of the main
    /// pause panel.
    /// </summary>
    public void EncenderPantallaInfo(bool laFacil)
    {
        pantallaActual = PantallaActual.PausaInfoMision;
        if (laFacil)
        {
            textoInfo.text = Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda;
        }
        else
        {
            textoInfo.text = Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda;
        }
        panelInfo.SetActive(true);
        panelPausaPrincipal.SetActive(false);
    }

    /// <summary>
    /// Hides the info panel and shows the main pause panel again.
    /// </summary>
    public void ApagarPantallasDeInfo()
    {
        pantallaActual = PantallaActual.PausaCamara;
        panelInfo.SetActive(false);
        panelPausaPrincipal.SetActive(true);
    }

    /// <summary>
    /// Builds each mission's label from its description. Spaces are removed, "#" is added in front
    /// to form a LanguageManager key, and String.Replace then swaps every uppercase N in the
    /// translated text for the mission's parameter. Example: a translated text "Win N races" with
    /// parameter 3 becomes "Win 3 races".
    /// </summary>
    private void ActualizarMisionesEnPantalla()
    {
        string textoParaMisionDificil;
        string textoParaMisionFacil;


        Progreso.PlayerProgreso playerScript = Progreso.PlayerProgreso.instance;

        //la misión dificil
        textoParaMisionDificil = playerScript.misionDificilQueMeTocaHacer.tipoMisionDatos.descripcion;
        textoParaMisionDificil = textoParaMisionDificil.Replace(" ", "");
        textoParaMisionDificil = LanguageManager.instance.DameTexto("#" + textoParaMisionDificil, textoMisionDificil);
        textoParaMisionDificil = textoParaMisionDificil.Replace("N", playerScript.misionDificilQueMeTocaHacer.parametroN.ToString());

        //la misión facil
        textoParaMisionFacil = playerScript.misionFacilQueMeTocaHacer.tipoMisionDatos.descripcion;
        textoParaMisionFacil = textoParaMisionFacil.Replace(" ", "");
        textoParaMisionFacil = LanguageManager.instance.DameTexto("#" + textoParaMisionFacil, textoMisionFacil);
        textoParaMisionFacil = textoParaMisionFacil.Replace("N", playerScript.misionFacilQueMeTocaHacer.parametroN.ToString());

        textoMisionDificil.text = textoParaMisionDificil;
        textoMisionFacil.text = textoParaMisionFacil;
    }
    /// <summary>
    /// Both status texts start as the completed text. An uncompleted mission instead takes the text
    /// and the out state from ComprobarEstadoMision. The state picks the icon: green when
    /// completed, orange when in progress, red for any other state.
    /// </summary>
    private void EstadoMisiones()
    {
        string estadoActual, estadoProgresoActual;

        Progreso.PlayerProgreso playerScript = Progreso.PlayerProgreso.instance;

        //ponemos el estado de completada por defecto, tanto en mision dificil como en la facil
        estadoActual = LanguageManager.instance.DameTexto("#TextoCompletado", textoEstadoMisionFacil);
        estadoProgresoActual = LanguageManager.instance.DameTexto("#TextoCompletado", textoEstadoMisionDificil);

        Progreso.PlayerProgreso.EstadoMisionEnCarrera estadoEnImagen = Progreso.PlayerProgreso.EstadoMisionEnCarrera.progreso;
        Progreso.PlayerProgreso.EstadoMisionEnCarrera estadoEnImagenDif = Progreso.PlayerProgreso.EstadoMisionEnCarrera.progreso;

        if (playerScript.misionFacilQueMeTocaHacer.estadoMision == Progreso.MisionActual.EstadoMision.sinCompletar) //si no está completada
        {
            //hacemos la cuenta
            estadoActual = playerScript.ComprobarEstadoMision(playerScript.misionFacilQueMeTocaHacer.tipoMisionDatos.tipo, playerScript.misionFacilQueMeTocaHacer.parametroN, textoEstadoMisionFacil, out estadoEnImagen, false);
        }
        else //si está completada, solo se pone completada en el faltan para hacer
        {
            estadoEnImagen = Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada;
        }

        if (playerScript.misionDificilQueMeTocaHacer.estadoMision == Progreso.MisionActual.EstadoMision.sinCompletar) //si no está completada
        {
            //hacemos la cuenta
            estadoProgresoActual = playerScript.ComprobarEstadoMision(playerScript.misionDificilQueMeTocaHacer.tipoMisionDatos.tipo, playerScript.misionDificilQueMeTocaHacer.parametroN, textoEstadoMisionDificil, out estadoEnImagenDif, false);
        }
        else //si está completada, solo se pone completada en el faltan para hacer
        {
            estadoEnImagenDif = Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada;
        }
        textoEstadoMisionFacil.text = estadoActual;
        textoEstadoMisionDificil.text = estadoProgresoActual;

        #region poner imagen de verde naranja o rojo
        if(estadoEnImagen == Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada)
        {
            misionEstadoImgFac.sprite = mVerde;
        }
        else if (estadoEnImagen == Progreso.PlayerProgreso.EstadoMisionEnCarrera.progreso)
        {
            misionEstadoImgFac.sprite = mNaranja;
        }
        else
        {
            misionEstadoImgFac.sprite = mRojo;
        }

        if (estadoEnImagenDif == Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada)
        {
            misionEstadoImgDif.sprite = mVerde;
        }
        else if (estadoEnImagenDif == Progreso.PlayerProgreso.EstadoMisionEnCarrera.progreso)
        {
            misionEstadoImgDif.sprite = mNaranja;
        }
        else
        {
            misionEstadoImgDif.sprite = mRojo;
        }
        #endregion
    }

    /// <summary>
    /// Reads automatic gas from the toggle and rebuilds the buttons. This path does not write
    /// "MobileGasAutomatico".
    /// </summary>
    public void Automatico()
    {
        automatico = toggleAutomatico.isOn;
        CambiarAutomatico();
    }

    /// <summary>
    /// Reads automatic drift from the toggle. CambiarDerrapeAutomatico saves it, except in the tank
    /// case noted there.
    /// </summary>
    public void DerrapeAutomatico()
    {
        Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = toggleDerrapeAutomatico.isOn;
        CambiarDerrapeAutomatico();
    }

    /// <summary>
    /// Reads vibration from the toggle and saves it as 1 or 0 under "VibracionActivada".
    /// </summary>
    public void Vibracion()
    {
        InputManager.instance.forceController.vibracionActivada = toggleVibracion.isOn;
        PersistentDataManager.SetInt("VibracionActivada", (InputManager.instance.forceController.vibracionActivada == true) ? 1 : 0);
    }

    /// <summary>
    /// Saves the raw slider value. If playerIos exists, it maps the value to 0.6 to 1.0 through v *
    /// 0.4 + 0.6, and gyroscope mode multiplies that by 4. Example: slider 0.5 gives 0.8, or 3.2 in
    /// gyroscope mode. Without playerIos, only the raw value is stored in sensibilidad.
    /// </summary>
    public void CambiarSensibilidad()
    {
        if (playerIos != null)
        {
            PlayerPrefs.SetFloat("sensibilidadMovil", sliderSensibilidad.value);
            float valorAux = 0;
            valorAux = (sliderSensibilidad.value * 0.4f) + 0.6f;
            switch (tipoGiro)
            {
                case TipoGiroMovil.Flechas:
                    playerIos.sensibilidad = valorAux;
                    break;
                case TipoGiroMovil.tanke:
                    playerIos.sensibilidad = valorAux;
                    break;
                case TipoGiroMovil.Giroscopio:
                    playerIos.sensibilidad = valorAux * 4;
                    break;
                case TipoGiroMovil.Volante:
                    playerIos.sensibilidad = valorAux;
                    break;
                default:
                    break;
            }
            
        }
        else
        {
            sensibilidad = sliderSensibilidad.value;
            PlayerPrefs.SetFloat("sensibilidadMovil", sensibilidad);
        }


    }

    /// <summary>
    /// Sets every plain HUD image to the slider alpha. Power-up images 0 and 1 and the countdown
    /// texts follow the slider only above 0.2; at 0.2 or less they keep their last alpha. The other
    /// power-up images get the slider value plus 0.3, for example 0.5 gives 0.8. The value is saved
    /// under "transparenciaBotones".
    /// </summary>
    public void CambiarAplha()
    {
        foreach (var img in imagenesAplha)
        {
            Color aux = img.color;
            aux.a = sliderTransparencia.value;
            img.color = aux;
        }
        int i = 0;
        foreach (var img in imagenesAplhaPower)
        {
            if(i == 0 || i == 1)
            {
                if(sliderTransparencia.value > 0.2f)
                {
                    Color aux = img.color;
                    aux.a = sliderTransparencia.value;
                    img.color = aux;
                }
            }
            else
            {
                Color aux = img.color;
                aux.a = sliderTransparencia.value + 0.3f;
                img.color = aux;
            }
            
            i++;
        }
        foreach (var img in imagenesAplhaPowerText)
        {
            if (sliderTransparencia.value > 0.2f)
            {
                Color aux = img.color;
                aux.a = sliderTransparencia.value;
                img.color = aux;
            }
        }
        if (playerIos != null)
        {
            playerIos.trasparencia = sliderTransparencia.value;
            PlayerPrefs.SetFloat("transparenciaBotones", sliderTransparencia.value);
        }
        else
        {
            transparencia = sliderTransparencia.value;
            PlayerPrefs.SetFloat("transparenciaBotones", sliderTransparencia.value);
        }
    }

    /// <summary>
    /// The UI codes run 1 arrows, 2 gyroscope, 3 wheel, 4 tank, which is not the enum order. The
    /// saved value is the enum's own integer. Any other code changes nothing but still refreshes
    /// the layout, the sensitivity and the highlight.
    /// </summary>
    public void Controles(int tipo)
    {
        switch (tipo)
        {
            case 1:
                tipoGiroAnterior = tipoGiro;
                tipoGiro = TipoGiroMovil.Flechas;
                PlayerPrefs.SetInt("tipoControlIOS", (int)tipoGiro);
                break;
            case 2:
                tipoGiroAnterior = tipoGiro;
                tipoGiro = TipoGiroMovil.Giroscopio;
                PlayerPrefs.SetInt("tipoControlIOS", (int)tipoGiro);
                break;
            case 3:

                tipoGiroAnterior = tipoGiro;
                tipoGiro = TipoGiroMovil.Volante;
                PlayerPrefs.SetInt("tipoControlIOS", (int)tipoGiro);
                break;
            case 4:

                tipoGiroAnterior = tipoGiro;
                tipoGiro = TipoGiroMovil.tanke;
                PlayerPrefs.SetInt("tipoControlIOS", (int)tipoGiro);
                break;


            default:
                break;
        }
        CambiarTipoControlGiro();
        CambiarSensibilidad();
        MarcarControlSeleccionado();

    }

    /// <summary>
    /// Runs only when the mode really changed. It resets the launch button to the center variant,
    /// brings the old mode's button back to scale 1 and hides its children 0 and 3. It then scales
    /// the new mode's button to 1.1 and shows them. Gyroscope mode moves the launch button to the
    /// left variant. tipoGiroAnterior is not updated here; Controles updates it.
    /// </summary>
    void MarcarControlSeleccionado()
    {
        if (tipoGiro != tipoGiroAnterior)
        { 
            botonLanzar.transform.parent.gameObject.SetActive(false);
            botonLanzar = transform.Find("Juego/BotonesPowerUp/BotonPowerUpCenter/BotonLanzarImg").GetComponent<Image>();
            switch (tipoGiroAnterior)
            {
                case TipoGiroMovil.Flechas:
                    botonControlBotones.transform.localScale = new Vector3(1f, 1f, 1f);
                    botonControlBotones.transform.GetChild(0).gameObject.SetActive(false);
                    botonControlBotones.transform.GetChild(3).gameObject.SetActive(false);
                    break;
                case TipoGiroMovil.tanke:
                    botonControlTank.transform.localScale = new Vector3(1f, 1f, 1f);
                    botonControlTank.transform.GetChild(0).gameObject.SetActive(false);
                    botonControlTank.transform.GetChild(3).gameObject.SetActive(false);
                    break;
                case TipoGiroMovil.Giroscopio:
                    botonControlGiroscopio.transform.localScale = new Vector3(1f, 1f, 1f);
                    botonControlGiroscopio.transform.GetChild(0).gameObject.SetActive(false);
                    botonControlGiroscopio.transform.GetChild(3).gameObject.SetActive(false);
                    break;
                case TipoGiroMovil.Volante:
                    botonControlVolante.transform.localScale = new Vector3(1f, 1f, 1f);
                    botonControlVolante.transform.GetChild(0).gameObject.SetActive(false);
                    botonControlVolante.transform.GetChild(3).gameObject.SetActive(false);
                    break;
                default:
                    break;
            }

            switch (tipoGiro)
            {
                case TipoGiroMovil.Flechas:
                    botonControlBotones.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                    botonControlBotones.transform.GetChild(0).gameObject.SetActive(true);
                    botonControlBotones.transform.GetChild(3).gameObject.SetActive(true);
                    break;
                case TipoGiroMovil.tanke:
                    botonControlTank.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                    botonControlTank.transform.GetChild(0).gameObject.SetActive(true);
                    botonControlTank.transform.GetChild(3).gameObject.SetActive(true);
                    break;
                case TipoGiroMovil.Giroscopio:
                    botonControlGiroscopio.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                    botonControlGiroscopio.transform.GetChild(0).gameObject.SetActive(true);
                    botonControlGiroscopio.transform.GetChild(3).gameObject.SetActive(true);
                    botonLanzar.transform.parent.gameObject.SetActive(false);
                    botonLanzar = transform.Find("Juego/BotonesPowerUp/BotonPowerUpLeft/BotonLanzarImg").GetComponent<Image>();
                    break;
                case TipoGiroMovil.Volante:
                    botonControlVolante.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                    botonControlVolante.transform.GetChild(0).gameObject.SetActive(true);
                    botonControlVolante.transform.GetChild(3).gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Same highlight pattern as the control buttons: the selected camera panel goes to scale 1.1
    /// with children 0 and 3 shown, and the other goes back to 1. The panels are found as the
    /// grandparents of the two camera texts.
    /// </summary>
    void MarcarCamaraSeleccionada()
    {
        Transform panelCamara1 = textoCamaraPrimera.transform.parent.parent;
        Transform panelCamara2 = textoCamaraTercera.transform.parent.parent;
        if (camaraPrimeraPersona == true)
        {
            panelCamara2.transform.localScale = new Vector3(1f, 1f, 1f);
            panelCamara2.transform.GetChild(0).gameObject.SetActive(false);
            panelCamara2.transform.GetChild(3).gameObject.SetActive(false);
            panelCamara1.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            panelCamara1.transform.GetChild(0).gameObject.SetActive(true);
            panelCamara1.transform.GetChild(3).gameObject.SetActive(true);
        }
        else
        {
            panelCamara1.transform.localScale = new Vector3(1f, 1f, 1f);
            panelCamara1.transform.GetChild(0).gameObject.SetActive(false);
            panelCamara1.transform.GetChild(3).gameObject.SetActive(false);
            panelCamara2.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            panelCamara2.transform.GetChild(0).gameObject.SetActive(true);
            panelCamara2.transform.GetChild(3).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Code 1 selects first person and any other value the arcade view. The change is applied by
    /// Update on its next frame, through bCamara.
    /// </summary>
    public void CambiarCamara(int tipo)
    {
        if (tipo == 1)
        {
            camaraPrimeraPersona = true;
        }
        else
        {
            camaraPrimeraPersona = false;
        }
        bCamara = true;
    }

    /// <summary>
    /// The parameter is ignored; the current quality settings are simply reapplied.
    /// </summary>
    public void CambiarGraficos(bool refrescar = false)
    {
        ManagerCalidad.Instance.AplicarCalidad();
    }

    /// <summary>
    /// Steps the resolution index, wrapping back to 0 after _8. The _2, _4 and _8 entries divide
    /// the stored screen size by 2, 4 or 8, and any other index keeps full size. Example: 1920x1080
    /// with _4 becomes 480x270 in full-screen window mode. With refrescar the index is neither
    /// advanced nor saved.
    /// </summary>
    public void CambiarResolucion(bool refrescar = false)
    {
        if (!refrescar)
        {
            resolucionActual++;
        }
        if (resolucionActual > (int)Progreso.PlayerProgreso.Resoluciones._8)
        {
            resolucionActual = 0;
        }
        float res = 1;
        if (resolucionActual == (int)Progreso.PlayerProgreso.Resoluciones._2)
        {
            res = 2f;
        }
        else if(resolucionActual == (int)Progreso.PlayerProgreso.Resoluciones._4)
        {
            res = 4f;
        }
        else if (resolucionActual == (int)Progreso.PlayerProgreso.Resoluciones._8)
        {
            res = 8f;
        }
        textoResolucion.text = LanguageManager.instance.DameTexto("#Resolucion", textoResolucion) + ": 1/"+ res;


        float reso = 1 / res;
        int x = (int)Progreso.PlayerProgreso.instance.resolucionPantalla.x;
        int y = (int)Progreso.PlayerProgreso.instance.resolucionPantalla.y;
        int anchoNuevo = (int)(x * reso);
        y = (int)(y * reso);
        Screen.SetResolution(anchoNuevo, y, FullScreenMode.FullScreenWindow);

        if (!refrescar)
        {
            PersistentDataManager.SetInt("Resolucion", resolucionActual);
        }
    }
    /// <summary>
    /// 1 opens the exit confirmation panel; any other value returns to the main pause panel.
    /// </summary>
    public void ActivarDesactivarPanelSalir(int num)
    {
        if (num == 1)
        {
            pantallaActual = PantallaActual.PausaSalir;
            panelPausaPrincipal.SetActive(false);
            panelSalir.SetActive(true);
        }
        else
        {
            pantallaActual = PantallaActual.PausaPrincipal;
            panelPausaPrincipal.SetActive(true);
            panelSalir.SetActive(false);
        }
    }
    /// <summary>
    /// Starts the restart fade and asks the loading camera for its black screen at the same time.
    /// </summary>
    public void BotonReiniciar()
    {
        StartCoroutine(ReiniciarCarrera());
        LoadingCamera.instance.ActivarPantallaNegraSync();
    }
    /// <summary>
    /// Same one-second fade as VolverAlMenu, and it also exits early once volviendo is set. It
    /// disables the restart button, child 2 of child 2 of panelSalir. Force feedback, music, mixer
    /// volumes and timeScale 1 are restored before the GameManager object is destroyed and the
    /// "Inicio" scene is loaded.
    /// </summary>
    IEnumerator ReiniciarCarrera()
    {
        if (volviendo)
            yield break;
        volviendo = true;
        pantallaNegra.gameObject.SetActive(true);
        panelSalir.transform.GetChild(2).GetChild(2).GetComponent<Button>().interactable = false;
        Color aux = pantallaNegra.color;
        float t = 0;
        while (t < 1)
        {
            t += Time.unscaledDeltaTime;
            if (t > 1)
                t = 1;
            AudioListener.volume = 1 - t;
            aux.a = t;
            pantallaNegra.color = aux;
            yield return null;
        }


        if (GameManager.instance)
        {
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.finalizarCarrera, 1f, -1f);
        }

        if (GameManager.instance.audioSourceMusica)
        {
            GameManager.instance.audioSourceMusica.Play();
        }
        GameManager.instance.ActualizarAudioMixer("FX_Volumen", Config.volumenSFX);
        GameManager.instance.ActualizarAudioMixer("Locucion_Volumen", Config.volumenRadio);
        Time.timeScale = 1;
        Destroy(GameManager.instance.gameObject);
        LoadingCamera.instance.CargarEscena("Inicio");
    }

    void CargarAjustes()
    {
        // Loads the saved steering mode; a missing key reads as 1, which is tank.
        tipoGiro = (TipoGiroMovil)PlayerPrefs.GetInt("tipoControlIOS", 1);
        if(tipoGiro == tipoGiroAnterior)
        {
            if(tipoGiroAnterior == TipoGiroMovil.Volante)
                tipoGiroAnterior = tipoGiroAnterior + 1;
            else
                tipoGiroAnterior = TipoGiroMovil.Flechas;
        }
			// Rebuilds the layout for the loaded mode before the gas and drift settings below
			// adjust it.
			CambiarTipoControlGiro();
        // Gas is forced to automatic; only arrow mode can switch it off, when "gasAutomatico" is
        // saved as 0.
        automatico = true;
            if (tipoGiro == TipoGiroMovil.Flechas)
            {
                toggleAutomatico.gameObject.SetActive(true);
                if (PlayerPrefs.GetInt("gasAutomatico", 1) == 0)
                {
                    automatico = false;
                    toggleAutomatico.isOn = automatico;
                    CambiarAutomatico();
                }
            }
            else
            {
                toggleAutomatico.gameObject.SetActive(false);
            }

            #region automatico
            // Drift starts off and each branch turns it on from "derrapeAutomatico". When the key
            // is missing, gyroscope reads it as 0 and stays off, while the other modes read it as
            // 1 and turn drift on.
            Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = false;
            if (tipoGiro == TipoGiroMovil.tanke)
            {
                toggleDerrapeAutomatico.gameObject.SetActive(false);
				if(PlayerPrefs.GetInt("derrapeAutomatico", 1) == 1)
				{
					Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = true;
					toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
					CambiarDerrapeAutomatico();
				}
				
			}
			else if (tipoGiro == TipoGiroMovil.Flechas)
            {
                toggleDerrapeAutomatico.gameObject.SetActive(true);
                if(PlayerPrefs.GetInt("derrapeAutomatico", 1) == 1)
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = true;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                    CambiarDerrapeAutomatico();
                }
            }
            else if(tipoGiro == TipoGiroMovil.Giroscopio)
            {
                toggleDerrapeAutomatico.gameObject.SetActive(true);
                if (PlayerPrefs.GetInt("derrapeAutomatico", 0) == 1)
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = true;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                    CambiarDerrapeAutomatico();
                }

            }
            else
            {
                toggleDerrapeAutomatico.gameObject.SetActive(true);
                if (PlayerPrefs.GetInt("derrapeAutomatico", 1) == 1)
                {
                    Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil = true;
                    toggleDerrapeAutomatico.isOn = Progreso.PlayerProgreso.instance.derrapeAutomaticoMovil;
                    CambiarDerrapeAutomatico();
                }
            }
           
            #endregion

        // The saved respawn level is cast straight to the enum, with 4 as the default when nothing
        // is saved. Only the label is refreshed, so loading does not step the level.
        Config.hacerRespawnsALaMinimaQueFalle = (Config.TipoRespawn)PlayerPrefs.GetInt("respawnAutomatico", 4);
        CambiarRespawnAutomatico(true);
        if (InputManager.instance.forceController.vibracionActivada)
        {
            toggleVibracion.isOn = true;
        }
        else
        {
            toggleVibracion.isOn = false;
        }

        // Maps the saved slider value the same way for arrows, tank and wheel: v * 0.4 + 0.6.
        // Gyroscope uses (v * 0.8 + 0.2) * 4. Example: 0.5 gives 0.8 for the first three modes and
        // 2.4 for gyroscope. CargarAjustesPlayer later hands the value to playerIos.
        sensibilidad = PlayerPrefs.GetFloat("sensibilidadMovil", 0.5f);
        sliderSensibilidad.value = sensibilidad;
        
        float valorAux = (sliderSensibilidad.value*0.4f) + 0.6f;
        switch (tipoGiro)
        {
            case TipoGiroMovil.Flechas:
                sensibilidad = valorAux;
                break;
            case TipoGiroMovil.tanke:
                sensibilidad = valorAux;
                break;
            case TipoGiroMovil.Giroscopio:
                valorAux = (sliderSensibilidad.value*0.8f)+0.2f;
                sensibilidad = valorAux*4;
                break;
            case TipoGiroMovil.Volante:
                sensibilidad = valorAux;
                break;
            default:
                break;
        }

        transparencia = PlayerPrefs.GetFloat("transparenciaBotones", 0.5f);
        sliderTransparencia.value = transparencia;
        // Applies the saved camera at once and sets camaraAnterior to the same value, so Update
        // does not apply it a second time.
        if (PlayerPrefs.GetInt("camaraMovil", 0) == 1)
        {
            camaraPrimeraPersona = true;
            camaraAnterior = true;
            GameManager.instance.movimientoManos.camaraManager.CambiarCamara(GameManager.TipoCamara.primeraPersona);
        }
        else
        {
            camaraPrimeraPersona = false;
            camaraAnterior = false;
            GameManager.instance.movimientoManos.camaraManager.CambiarCamara(GameManager.TipoCamara.recreativa);
        }
        MarcarCamaraSeleccionada();

    }

    /// <summary>
    /// Hides the launch button. It launches in the swipe direction only when a power-up is held,
    /// passing true as the second argument.
    /// </summary>
    void LanzarPowerUpSwipe()
    {
        botonLanzar.transform.parent.gameObject.SetActive(false);
        if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno)
        {
            playerIos.BotonLanzarApretado(swipeManager.direccion, true);
        }
    }

    /// <summary>
    /// Función que carga la sensibilidad y la transparencia en el script PlayerIos, que tenía los valores a 0 al principio de partida
    /// </summary>
    void CargarAjustesPlayer()
    {
        playerIos.sensibilidad = sensibilidad;
        playerIos.trasparencia = transparencia;
    }

    /// <summary>
    /// Start-boost layout: only the start-boost accelerator is visible, and every steering group is
    /// hidden until Update sees the race begin.
    /// </summary>
    void SalidaPerfecta()
    {
        bSalidaPerfecta.SetActive(true);
        bTanke.SetActive(false);
        
        sbVolante.gameObject.SetActive(false);

        bFlechasGiro.SetActive(false);
        bAutomaticos.SetActive(false);
        bNoAutomaticos.SetActive(false);
    }

    /// <summary>
    /// Sets the accelerator flag directly from the start-boost button, with no edge check, and
    /// shows its focus image to match.
    /// </summary>
    public void BotonSalidaPerfecta(bool aceleramos)
    {
        bAccelerar = aceleramos;
        flechaAcelerarSalidaPerfecta.gameObject.SetActive(aceleramos);
    }

    /// <summary>
    /// Waits one second after the race starts and then sets both tank buttons to width 900 while
    /// keeping their heights.
    /// </summary>
    IEnumerator PonerTankeBien()
	{
        yield return WaitsForCorutines.dameEspera(1);

            botonDerechoTanke.sizeDelta = new Vector2(900, botonDerechoTanke.sizeDelta.y);
            botonIzquierdoTanke.sizeDelta = new Vector2(900, botonIzquierdoTanke.sizeDelta.y); ;
    }
    #region RECIBIR data del mando
    /// <summary>
    /// Clears the AccionesJugador movement fields and fills them from legacy input axes and keys.
    /// Left Shift or the down arrow switch how the trigger axis sets brake and handbrake. WASD sets
    /// the launch direction, with D and A on y and W and S on x, and the first key checked wins.
    /// claxon is assigned twice, and the F key check comes last.
    /// </summary>
    private void updateTecladoDebug()
    {
        AccionesJugador.instance.movimientoEnUI = Vector2.zero;
        AccionesJugador.instance.inputHorizontal = 0f;
        AccionesJugador.instance.inputVertical = 0f;
        AccionesJugador.instance.giroHorizontal = 0f;
        AccionesJugador.instance.cambiarVistaUp = false;
        AccionesJugador.instance.gas = 0f;
        AccionesJugador.instance.freno = 0f;
        AccionesJugador.instance.frenoDeMano = false;

        bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.DownArrow);

        if (Input.GetAxis("Mando_StickIzquierdoHorizontal_Teclado") != 0.0f)
        {
            AccionesJugador.instance.inputHorizontal = Input.GetAxis("Mando_StickIzquierdoHorizontal_Teclado");
            AccionesJugador.instance.giroHorizontal = AccionesJugador.instance.inputHorizontal;
        }
        if (Input.GetAxis("Mando_StickIzquierdoVertical_Teclado") != 0.0f)
        {
            AccionesJugador.instance.inputHorizontal = Input.GetAxis("Mando_StickIzquierdoVertical_Teclado");
        }
        
        AccionesJugador.instance.gas = Input.GetKey(KeyCode.UpArrow)? 1:0;
        if (Input.GetButtonDown(InputsNames.botonY) || Input.GetKeyUp(KeyCode.V))
        {
            AccionesJugador.instance.cambiarVistaUp = true;
        }
        AccionesJugador.instance.claxon = Input.GetButtonUp(InputsNames.botonA) || Input.GetKeyDown(KeyCode.LeftControl);

        Vector2 ass = Vector3.zero;

        if(Input.GetKey(KeyCode.D))
        {
            ass.y = 1;
        }
        else if (Input.GetKey(KeyCode.A))
        {
            ass.y = -1;
        }
        else if (Input.GetKey(KeyCode.W))
        {
            ass.x = 1;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            ass.x = -1;
        }
        AccionesJugador.instance.botonesLanzamiento.direccionStick = ass;

        if (Input.GetKey(KeyCode.RightArrow))
        {
            AccionesJugador.instance.movimientoEnUI.x = 1;
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            AccionesJugador.instance.movimientoEnUI.x = -1;
        }
        else if (Input.GetKey(KeyCode.UpArrow))
        {
            AccionesJugador.instance.movimientoEnUI.y = 1;
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            AccionesJugador.instance.movimientoEnUI.y = -1;
        }

        AccionesJugador.instance.claxon = Input.GetKeyDown(KeyCode.F);

        AccionesJugador.instance.cheat = Input.GetKeyDown(KeyCode.P);

        if (!shift)
        {
            if (Input.GetAxis("Mando_TriggerIzquierdo_Teclado") != 0.0f)
            {
                AccionesJugador.instance.freno = Input.GetAxis("Mando_TriggerIzquierdo_Teclado");
                AccionesJugador.instance.frenoDeMano = (AccionesJugador.instance.freno > 0.5f) && (AccionesJugador.instance.gas > 0.5f);
            }
        }
        else
        {
            if(Input.GetButton(InputsNames.botonX))
            {
                AccionesJugador.instance.frenoDeMano = Input.GetButton(InputsNames.botonX);
            }
            AccionesJugador.instance.frenoDeMano = Input.GetKey(KeyCode.LeftShift);
            if (Input.GetAxis("Mando_TriggerIzquierdo_Teclado") != 0.0f)
            {
                AccionesJugador.instance.freno = Input.GetAxis("Mando_TriggerIzquierdo_Teclado");
            }
        }
    }

    private void updateMandoMFI()
    {
		// Fetches the Rewired player every frame. playerId is never assigned here, so it stays 0.
		player = ReInput.players.GetPlayer(playerId);
		
        float frenar = 0;
        frenar = player.GetAxis("Frenar");
        
        float acelerar = player.GetAxis("Acelerar");
        AccionesJugador.instance.inputHorizontal = player.GetAxisRaw("MovimientoEnUI_X");
        AccionesJugador.instance.inputVertical = player.GetAxisRaw("MovimientoEnUI_Y");
        AccionesJugador.instance.giroHorizontal = player.GetAxisRaw("Giro Volante");
        AccionesJugador.instance.movimientoEnUI = new Vector2(AccionesJugador.instance.inputHorizontal, AccionesJugador.instance.inputVertical);

        float gas = frenar;
        float freno = acelerar;
        AccionesJugador.instance.gas = gas;
        AccionesJugador.instance.freno = freno;

        
        AccionesJugador.instance.claxon = player.GetButtonUp("Claxon");
        AccionesJugador.instance.respawn = player.GetButtonUp("Respawn");
        AccionesJugador.instance.atras = player.GetButtonUp("Atras");
        AccionesJugador.instance.aceptar = player.GetButtonUp("Aceptar");
        // In ArcadeVR builds, gas at 0.5 or more also counts as accept when the accept button was
        // not released this frame.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
        {
            if(!AccionesJugador.instance.aceptar)
                AccionesJugador.instance.aceptar = (AccionesJugador.instance.gas >= 0.5) ? true : false;
        }
        AccionesJugador.instance.cambiarVistaUp = player.GetButtonDown("Cambiar Camara");
        if (Config.juegoSinVR)
        {
            AccionesJugador.instance.vistaTraseraNoVr = player.GetButton("Recolocar Camara");
        }
        else
        {
            AccionesJugador.instance.recolocarCamaraUp = player.GetButtonUp("Recolocar Camara");
        }
        
        AccionesJugador.instance.menu = player.GetButtonUp("Pause");
        
        // Handbrake fires when gas and freno are both above 0.5. freno is then zeroed so the kart
        // does not brake as well.
        AccionesJugador.instance.frenoDeMano = (AccionesJugador.instance.gas > 0.5f) && (AccionesJugador.instance.freno > 0.5f);
        if(AccionesJugador.instance.frenoDeMano)
        {
        AccionesJugador.instance.freno = 0.0f;

        }
        // The cheat flag needs both camera buttons held at the same time.
        AccionesJugador.instance.cheat = (player.GetButton("Cambiar Camara") && player.GetButton("Recolocar Camara"));
        float parteHorizontal = 0;
        
        parteHorizontal = player.GetAxisRaw("DireccionLanzamiento_X");
        
        float parteVertical = 0;
        
        parteVertical = player.GetAxisRaw("DireccionLanzamiento_Y");

        float x = Mathf.Abs(parteHorizontal);
        float y = Mathf.Abs(parteVertical);

        // The launch stick picks one direction when the dominant axis goes past 0.8, and sets the
        // down, up and hold flags of that direction together. Example: horizontal 0.9 and vertical
        // 0.3 choose right. This method only sets these flags and never clears them.
        if (parteVertical > 0.8f && y > x)
        {
            AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonDown = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonUp = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonHold = true;
        }
        else if (parteVertical < -0.8f && y > x)
        {
            AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonDown = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonUp = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonHold = true;
        }
        else if (parteHorizontal < -0.8f && x > y)
        {
            AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonDown = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonUp = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonHold = true;
        }
        else if (parteHorizontal > 0.8f && x > y)
        {
            AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonDown = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonUp = true;
            AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonHold = true;
        }
        // x holds the vertical part and y the horizontal part, the same layout the keyboard path
        // uses. lanzarPowerup is set when either part goes past 0.4.
        AccionesJugador.instance.botonesLanzamiento.direccionStick.x = parteVertical;
        AccionesJugador.instance.botonesLanzamiento.direccionStick.y = parteHorizontal;
        if (Mathf.Abs(AccionesJugador.instance.botonesLanzamiento.direccionStick.x) > 0.4f || Mathf.Abs(AccionesJugador.instance.botonesLanzamiento.direccionStick.y) > 0.4f)
        {
            AccionesJugador.instance.lanzarPowerup = true;
        }
    }
	#endregion




	/// <summary>
	/// Fills the online table only in online races. Human cars in datosCoches take slots in order.
	/// Rank and name come from the PartidaSync dictionaries when present, otherwise from the car's
	/// CochePhoton. Each filled slot gets a rank icon, a rank text, a mute button styled for the
	/// local player or for others, and the saved mute state. With no cars, slot 0 shows the local
	/// player. Slots left over show the waiting text.
	/// </summary>
	public void ActualizarJugadorOnline(int idCocheDesconectado = -1)
    {
        int bucle = 0;
        int rango = 0;
        Debug.Log("ENTRO");

		if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline)
			return;

        foreach (var pareja in PartidaSync.instance.datosCoches.Values)
        {
            try
            {
                if (pareja.esDeIA == 0)
                {
                    // Stops once every name slot is filled; further human cars are not shown.
                    if (bucle >= jugadores.Length)
                    {
                        break;
                    }
                    //cambiar texto a playerX
                    Debug.Log("Player: ");

                    //Obtenemos los datos del piloto
                    string nombrePiloto = "Player";
                    int masiveRang;

                    if (PartidaSync.instance.rangosPilotos.ContainsKey(pareja.idPhoton))
                    {
                        rango = PartidaSync.instance.rangosPilotos[pareja.idPhoton];
                    }
                    else
                    {
                        rango = PartidaSync.instance.DameCochePhotonView(pareja.idPhoton).gameObject.GetComponent<CochePhoton>().datosPiloto.rango;
                    }
                    if (PartidaSync.instance.rangosCoche.ContainsKey(pareja.idPhoton))
                    {
                        masiveRang = PartidaSync.instance.rangosCoche[pareja.idPhoton];
                    }
                    else
                    {
                        masiveRang = PartidaSync.instance.DameCochePhotonView(pareja.idPhoton).gameObject.GetComponent<CochePhoton>().datosPiloto.rango;
                    }
                    //elegimos el pack que le corresponde al jugador
                    packRanksImg[bucle].transform.GetChild(0).gameObject.SetActive(false);
                    
                    // Rank tier: 200 and up uses icon 2, 100 and up icon 1, below 100 icon 0.
                    if (rango >= 200)
                    {
                        packRanksImg[bucle].sprite = Iconos[2];
                    }
                    else if (rango >= 100)
                    {
                        packRanksImg[bucle].sprite = Iconos[1];
                    }
                    else
                    {
                        packRanksImg[bucle].sprite = Iconos[0];
                    }

                    string textoRango = "";
                    //miramos que no sea mil o más el rango para controlar el masiveRang
                    if (rango.ToString().Length > 2)
                    {
                        // A rank of three or more digits loses its first digit times 100, and
                        // ranks below 10 get a leading zero. Example: 245 shows "45", 105 shows
                        // "05", and 7 shows "07".
                        int masiveRangTmp;
                        int.TryParse(rango.ToString().Substring(0, 1), out masiveRangTmp);
                        //eliminamos las centenas que ya se han contado en el masiveRang
                        rango -= masiveRangTmp * 100;
                    }
                    //Añade el 0 delante si el rango es menos a 10.
                    if (rango < 10)
                    {
                        textoRango += "0";
                    }
                    textoRango += rango;
                    packRanksText[bucle].text = textoRango;
                    packRanksText[bucle].gameObject.SetActive(true);

                    //cogemos el nombre del piloto
                    if (PartidaSync.instance.nombresPilotos.ContainsKey(pareja.idPhoton))
                    {
                        nombrePiloto = PartidaSync.instance.nombresPilotos[pareja.idPhoton];
                    }
                    else
                    {
                        nombrePiloto = PartidaSync.instance.DameCochePhotonView(pareja.idPhoton).gameObject.GetComponent<CochePhoton>().datosPiloto.nombre;
                    }
                    Debug.Log(nombrePiloto);

                    //placeholder, se pone el nombre del jugador online
                    jugadores[bucle].text = nombrePiloto;


                    Sprite nuevoSpriteP, nuevoSpriteS;

                    // The slot holding this device's car gets the microphone sprites; every other
                    // slot gets the speaker sprites.
                    bool esElMasterKart = (GameManager.instance.miCochePhoton.photonView.viewID == pareja.idPhoton);

                    nuevoSpriteP = (esElMasterKart) ? spriteMicNoSel : spriteSpeakerNoSel;
                    nuevoSpriteS = (esElMasterKart) ? spriteMicSel : spriteSpeakerSel;
                    tablaJugadores[bucle].SetActive(nombrePiloto, bucle, pareja.idPhoton, espacios[bucle], nuevoSpriteP, nuevoSpriteS);

                    // Under the ugm restriction, both mute settings are forced on and the slot is
                    // muted. MutearPlayer takes a 1-based slot number, hence bucle + 1.
                    if (Progreso.PlayerProgreso.instance.ugmRestriction)
                    {
                        PlayerPrefs.SetInt("YoMuteadoEnOnline", 1);
                        PlayerPrefs.SetInt("TodosMuteadosEnOnline", 1);
                        MutearPlayer(bucle + 1, true);
                    }
                    //Muteamos al jugador si el id coincide con el master - Esto está así porque ya se han calculado todos los online, antes de actualizar la tabla
                    if (pareja.idPhoton == GameManager.instance.miCochePhoton.photonView.viewID && PlayerPrefs.GetInt("YoMuteadoEnOnline", 0) == 1)
                    {
                        MutearPlayer(bucle + 1, true);
                    }
                    else if (pareja.idPhoton != GameManager.instance.miCochePhoton.photonView.viewID && PlayerPrefs.GetInt("TodosMuteadosEnOnline", 0) == 1)
                    {
                        MutearPlayer(bucle + 1, true);
                    }

                    Debug.Log("b: " + jugadores[bucle].text+" "+bucle);
                    bucle++;
                }
            }
            catch
            {
                // Any exception while filling a car's slot is logged and that car is skipped.
                // bucle is not advanced, so the next human car takes the same slot.
                Debug.Log("SALEX: act - error");
            }
        }
        Debug.Log("SALGO");

        // With no cars at all, slot 0 shows the local player's own name and rank with the
        // microphone sprites, and the saved self-mute is applied.
        if (PartidaSync.instance.datosCoches.Count == 0)
        {
            rango = Progreso.PlayerProgreso.instance.GetRango();


            packRanksImg[0].transform.GetChild(0).gameObject.SetActive(false);

            if (rango >= 200)
            {
                packRanksImg[0].sprite = Iconos[2];
            }
            else if (rango >= 100)
            {
                packRanksImg[0].sprite = Iconos[1];
            }
            else
            {
                packRanksImg[0].sprite = Iconos[0];
            }

            string textoRango = "";
            //miramos que no sea mil o más el rango para controlar el masiveRang
            if (rango.ToString().Length > 2)
            {
                int masiveRangTmp;
                int.TryParse(rango.ToString().Substring(0, 1), out masiveRangTmp);
                //eliminamos las centenas que ya se han contado en el masiveRang
                rango -= masiveRangTmp * 100;
            }
            //Añade el 0 delante si el rango es menos a 10.
            if (rango < 10)
            {
                textoRango += "0";
            }
            textoRango += rango;

            packRanksText[0].text = textoRango;
            jugadores[0].text = Progreso.PlayerProgreso.instance.GetNombreDelJugador();

            Sprite nuevoSpriteP, nuevoSpriteS;
            
            bool esElMasterKart = true;

                nuevoSpriteP = (esElMasterKart) ? spriteMicNoSel : spriteMicNoSel;
                nuevoSpriteS = (esElMasterKart) ? spriteMicSel : spriteMicSel;
                tablaJugadores[0].SetActive(jugadores[0].text, 0, GameManager.instance.miCochePhoton.photonView.viewID, espacios[0], nuevoSpriteP, nuevoSpriteS);


            if (Progreso.PlayerProgreso.instance.ugmRestriction)
            {
                PlayerPrefs.SetInt("YoMuteadoEnOnline", 1);
                PlayerPrefs.SetInt("TodosMuteadosEnOnline", 1);
            }

			if (PlayerPrefs.GetInt("YoMuteadoEnOnline", 0) == 1)
			{
				MutearPlayer(1, true);
			}

			packRanksText[0].gameObject.SetActive(true);
            bucle++;
        }


        //"Esperando" en la tabla online a los jugadores que no se han encontrado todavía
        for (int i = bucle; i < jugadores.Length; i++)
        {
            Debug.Log("a: " + i);
            // Each unfilled slot shows the waiting text and the search icon, and its rank text is
            // hidden. SetDisabled sets the id to -1, so MutearPlayer ignores this slot.
            jugadores[i].text = LanguageManager.instance.DameTexto("#Esperando", jugadores[i]);
            tablaJugadores[i].SetDisabled();
            packRanksImg[i].transform.GetChild(0).gameObject.SetActive(true);
            packRanksText[i].gameObject.SetActive(false);
            packRanksImg[i].sprite = estandarBusquedaPlayers;
        }

    }
	/// <summary>
	/// jugador is 1-based. Under the ugm restriction every call forces muting. For another player,
	/// the voice speaker is toggled, or switched off when forced. The mute icon follows, and the
	/// player's AudioSource is played or stopped to match. For the local player, voice transmission
	/// is toggled, or muted when forced, and the result is saved. Empty slots, or slots whose car,
	/// pilot or voice component cannot be found, return without change.
	/// </summary>
	public void MutearPlayer(int jugador, bool forzarMuteo = false)
	{
        if (Progreso.PlayerProgreso.instance.ugmRestriction)
        {
            forzarMuteo = true;
        }

		if (tablaJugadores[jugador - 1]._idPhoton == -1)
		{
			return;
		}
		PhotonView pView = PartidaSync.instance.DameCochePhotonView(tablaJugadores[jugador - 1]._idPhoton);
		if (!pView)
		{
			return;
		}
		CochePhoton cPhoton = pView.GetComponent<CochePhoton>();
		if (!cPhoton)
		{
			return;
		}

		bool esElMasterKart = (tablaJugadores[jugador - 1]._idPhoton == GameManager.instance.miCochePhoton.photonView.viewID);

		Piloto p = cPhoton.piloto;
		if (!esElMasterKart)
		{
			if (!p)
			{
				return;
			}

			PhotonVoiceSpeaker voice = p.GetComponent<PhotonVoiceSpeaker>();
			if (!voice)
			{
				return;
			}

			voice.enabled = (forzarMuteo)? false : !voice.isActiveAndEnabled;
			espacios[jugador - 1].transform.GetChild(0).gameObject.SetActive(!voice.enabled);

			AudioSource aux = p.GetComponent<AudioSource>();
			if (aux)
			{
				if (voice.enabled)
					aux.Play();
				else
					aux.Stop();
			}


			//Comprobamos si todos los coches están muteados
			int mut = 0;
			// Counts slots whose mute indicator is active, leaving out the local player's slot, to
			// decide whether everyone else is muted.
			for (int i = 0; i < 8; i++)
			{
				if (espacios[i].transform.parent.GetChild(0).gameObject.activeInHierarchy && tablaJugadores[i]._idPhoton != GameManager.instance.miCochePhoton.photonView.viewID)
				{
					mut++;
				}
			}
			int maximoPlayers = PhotonNetwork.playerList.Length - 1;
			if (mut >= maximoPlayers)
			{
				if (maximoPlayers > 1)
					PlayerPrefs.SetInt("TodosMuteadosEnOnline", 1);
			}
			else if(!forzarMuteo)
			{
				PlayerPrefs.SetInt("TodosMuteadosEnOnline", 0);
			}
		}
		else
		{
			if (GameManager.instance.photonVoiceNetwork == null)
			{
                return;
			}
			// A forced call always mutes; otherwise the current state is flipped. The mute icon
			// shows while muted, and the state is saved under "YoMuteadoEnOnline".
			GameManager.instance.photonVoiceNetwork.mutear = (forzarMuteo)? true : !GameManager.instance.photonVoiceNetwork.mutear;
            espacios[jugador - 1].transform.GetChild(0).gameObject.SetActive(GameManager.instance.photonVoiceNetwork.mutear);
			PlayerPrefs.SetInt("YoMuteadoEnOnline", (GameManager.instance.photonVoiceNetwork.mutear == true) ? 1: 0);
		}

	}


	/// <summary>
	/// UI entry point with forzarMuteo false, so each tap flips that slot's mute, except under the
	/// ugm restriction, where it always mutes.
	/// </summary>
	public void MutearJugador(int jugador)
	{
        MutearPlayer(jugador);
    }

    /// <summary>
    /// Shows either the missions panel or the online panel, never both.
    /// </summary>
    public void AlternarMisionesYOnline(bool misiones)
    {
        if (misiones)
        {
            misionesPanel.SetActive(true);
            onlinePanel.SetActive(false);
        }
        else
        {
            misionesPanel.SetActive(false);
            onlinePanel.SetActive(true);
        }
    }
    /// <summary>
    /// The missions panel is shown again every time this component is enabled.
    /// </summary>
    void OnEnable()
    {
        AlternarMisionesYOnline(true);
    }


    /// <summary>
    /// Handle of the running power-up countdown, kept so Update can stop or restart it. Update sets
    /// it to null when the countdown is stopped.
    /// </summary>
    Coroutine TiempoPowerUp;
    /// <summary>
    /// Shows the two countdown badges and counts down once per second from the held type's
    /// duration. The duration defaults to 8, and types with an empty case keep 8. The text shows
    /// whole seconds, for example "5", "4", "3", "2", "1" for a 5-second type. After that the
    /// badges and texts are hidden.
    /// </summary>
    IEnumerator CorutinaParaTiempoPowerUp()
    {
        float tiempoRestanteDelPowerUp = 8;


        imagenesAplhaPower[0].gameObject.SetActive(true);
        imagenesAplhaPower[1].gameObject.SetActive(true);
        imagenesAplhaPowerText[0].gameObject.SetActive(true);
        imagenesAplhaPowerText[1].gameObject.SetActive(true);

        switch (GameManager.instance.movimientoManos.PowerupActualEnMano)
        {
            case Powerup.TipoPowerup.martillo:
                tiempoRestanteDelPowerUp = 8;
                break;
            case Powerup.TipoPowerup.martilloPocionmaxi:
                tiempoRestanteDelPowerUp = 8;
                break;
            case Powerup.TipoPowerup.martilloBrirero:
                tiempoRestanteDelPowerUp = 7;
                break;
            case Powerup.TipoPowerup.platanoEscudo:
                tiempoRestanteDelPowerUp = 5;
                break;

            case Powerup.TipoPowerup.martilloHielo:
                tiempoRestanteDelPowerUp = 8;
                break;
            case Powerup.TipoPowerup.martilloEscudo:
                tiempoRestanteDelPowerUp = 8;
                break;
            case Powerup.TipoPowerup.martilloBazoka:
                tiempoRestanteDelPowerUp = 8;
                break;
            case Powerup.TipoPowerup.platanoMartillo:
                tiempoRestanteDelPowerUp = 5;
                break;
            case Powerup.TipoPowerup.platanoHielo:
                tiempoRestanteDelPowerUp = 5;
                break;
            case Powerup.TipoPowerup.bazokaBrirero:
                tiempoRestanteDelPowerUp = 4;
                break;
            case Powerup.TipoPowerup.brireropocionmaxi:
                break;
            case Powerup.TipoPowerup.brireroEscudo:
                break;
            case Powerup.TipoPowerup.bazokaPocionmini:
                break;
            case Powerup.TipoPowerup.bazokaPocionmaxi:
                break;
            case Powerup.TipoPowerup.bazokaPlatano:
                break;
            default:
                break;
        }

        float contador = tiempoRestanteDelPowerUp;

        while (contador > 0)
        {
            imagenesAplhaPowerText[0].text = contador.ToString();
            imagenesAplhaPowerText[1].text = contador.ToString();
            yield return WaitsForCorutines.dameEspera(1f);
            contador -= 1;
        }
        imagenesAplhaPower[0].gameObject.SetActive(false);
        imagenesAplhaPower[1].gameObject.SetActive(false);
        imagenesAplhaPowerText[0].gameObject.SetActive(false);
        imagenesAplhaPowerText[1].gameObject.SetActive(false);
    }
   
    #endregion
    #endregion
}

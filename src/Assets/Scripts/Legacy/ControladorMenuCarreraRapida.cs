/*
 * Drives the quick-race menu, which walks the player through four stages: circuit selection, a
 * difficulty pop-up, car selection and power-up selection. Inicializar looks up child panels and
 * buttons by path and restores the saved power-up and fusion choices. OnEnable restores the last
 * circuit and the list of up to four queued circuits. Choosing a difficulty writes the AI and lap
 * settings into Config. Offline play then goes to car selection and on to power-ups; online play
 * goes straight to power-ups. AccionBotonEmpezarCarrera copies everything into Config and
 * PersistentDataManager, then a coroutine either shows a pending pop-up or tears down the managers
 * and loads the "Inicio" scene. Panel transitions go through AnimPantalla, and the saliendo flag
 * makes an entry animation wait for a running exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static TrampasPistas;
using Progreso;

public class ControladorMenuCarreraRapida : ControladorPantallaMenuBase
{
    /// <summary>
    /// Indices into m_ControladorMenu.infoCircuitos queued for the race series.
    /// AgregarQuitarCircuito keeps at most four of them, and they are persisted as a
    /// comma-separated string.
    /// </summary>
    public List<int> circuitos;

    /// <summary>
    /// Position in infoCircuitos shown on the circuit panel. The last index is the random-circuit
    /// entry, which AccionBotonSeleccionarDificultad and AgregarQuitarCircuito replace with a real
    /// circuit.
    /// </summary>
    private int indexCircuitoActual = 0;
    private int indexCocheActual = 0;
    private Sprite spriteFusionesOn;
    [SerializeField] private Sprite spriteFusionesOff;
    /// <summary>
    /// True only when every power-up button is selected. Together with fusionesPermitidas it
    /// decides whether warningRecords is hidden.
    /// </summary>
    private bool todosLosPwUps;
    private bool fusionesPermitidas;
    public TextMeshProUGUI txt_agregarQuitar;
    public TextMeshProUGUI txt_ciruitos;
    public Image spriteFlechaCocheDer;
    public Image spriteFlechaCocheIzq;
    public Image spriteFlechaCircuitoDer;
    public Image spriteFlechaCircuitoIzq;

    public Sprite flechaOn;
    public Sprite flechaOff;

    private ControladorMenu m_ControladorMenu;
    private ControladorMenuConBotones m_ControladorBotones;

    private ControladorSeleccionCoches selectorDeCoches;
    private PantallaBotones m_PantallaBotones;

    private BotonBase botonDificultadNormal;
    private GameObject btn_leaderBoards;
    private GameObject panelSeleccionCircuito;
    private Image imagenCircuito;
    private TextMeshProUGUI textoNombreCircuito;
    private ControladorTablaLeaderboards tablaLeaderboards;

    private GameObject panelSeleccionDificultad;
    private Transform botonesDificultad;
    private BotonOvaloGenerico botonSinBots;
    private GameObject botonesConAmigos;
    private GameObject botonesSinAmigos;

    private GameObject panelSeleccionCoche;

    private GameObject panelSeleccionPwUps;
    private Image imagenCheckFusiones;
    private BotonPwUpCarreraRapida[] botonesPwUps;
    public Canvas canvasFondoMenuPrincipal;
    private GameObject warningRecords;
    private bool menuCargado = false;

    private Coroutine animacioncorCircuito;
    /// <summary>
    /// Direction of the last arrow press, shared by the car and circuit arrows. A press in the same
    /// direction extends the running highlight; a press in a new direction restarts it on the other
    /// arrow.
    /// </summary>
    bool antiguaFlecha;
    /// <summary>
    /// Shared countdown for both arrow highlight coroutines. Callers reset it to 0 to keep the
    /// highlight on for another 0.3 s wait.
    /// </summary>
    float tiempo;
    Coroutine animacioncor;
    /// <summary>
    /// Guards AccionBotonEmpezarCarrera against starting twice. It is cleared again whenever a
    /// pop-up interrupts the start, so the player can press again.
    /// </summary>
    private bool leHeDadoAComenzar = false;
    bool circuitoRandom;
    int indexCircuitoReserva;
    /// <summary>
    /// Working flag for AgregarQuitarCircuito. It is cleared when the circuit is already queued and
    /// set back to true at the end of every call.
    /// </summary>
    bool agregar = true;
    /// <summary>
    /// True while an exit animation runs. AnimPantalla holds any later animation until it is
    /// cleared.
    /// </summary>
    bool saliendo = false;

    public Animation animationPCoches;
    public Animation animacionPPowerups;
    public AnimationClip PCClipEntrar;
    public AnimationClip PCClipSalir;
    public AnimationClip PPClipEntrar;
    public AnimationClip PPClipSalir;

    private Coroutine corutinaCambioCircuito;

    /// <summary>
    /// Caches every child panel, text and button by hierarchy path, so renaming any of these
    /// objects breaks the lookups. Also restores the saved power-up and fusion settings.
    /// </summary>
    public override void Inicializar()
    {
        m_ControladorMenu = transform.root.GetComponent<ControladorMenu>();
        selectorDeCoches = GameObject.Find("Plataformas").GetComponent<ControladorSeleccionCoches>();

        m_ControladorBotones = transform.parent.GetComponent<ControladorMenuConBotones>();
        tablaLeaderboards = transform.parent.Find("CanvasLeaderboards").GetComponent<ControladorTablaLeaderboards>();

        panelSeleccionCircuito = transform.Find("SeleccionCircuito").gameObject;
        textoNombreCircuito = panelSeleccionCircuito.transform.Find("Botones/CambiarCircuito/Txt_NombreCircuito").GetComponent<TextMeshProUGUI>();

        imagenCircuito = panelSeleccionCircuito.transform.Find("Botones/ImagenCircuito").GetComponent<Image>();

        m_PantallaBotones = transform.Find("SeleccionCircuito").GetComponent<PantallaBotones>();
        btn_leaderBoards = transform.Find("SeleccionCircuito/Botones/Circuitos/SeleccionCircuito").gameObject;


        panelSeleccionDificultad = transform.Find("SeleccionDificultad").gameObject;

        botonesDificultad = panelSeleccionDificultad.transform.Find("Botones").Find("Circuitos");
        botonDificultadNormal = transform.Find("SeleccionDificultad/Botones/Circuitos/Btn_SinAmigos/Btn_DificultadNormal").GetComponent<BotonBase>();
        botonSinBots = transform.Find("SeleccionDificultad/Botones/Circuitos/Btn_ConAmigos/Btn_DificultadSinBots").GetComponent<BotonOvaloGenerico>();
        botonesConAmigos = transform.Find("SeleccionDificultad/Botones/Circuitos/Btn_ConAmigos").gameObject;
        botonesSinAmigos = transform.Find("SeleccionDificultad/Botones/Circuitos/Btn_SinAmigos").gameObject;

        panelSeleccionPwUps = transform.Find("SeleccionPowerUp").gameObject;
        warningRecords = panelSeleccionPwUps.transform.Find("WarningRecords").gameObject;
        botonesPwUps = panelSeleccionPwUps.transform.Find("PanelPWUps").GetComponentsInChildren<BotonPwUpCarreraRapida>();

        // Saved selection holds one character per power-up button, '1' for selected. The default
        // of nine '1's selects them all.
        string powerUpsseleccionados = PersistentDataManager.GetString("powerUpsCarreraRapida", "111111111");

        todosLosPwUps = true;
        bool quieroFusiones = PersistentDataManager.GetInt("QuieroFusiones", 1) == 1;

        // One character is read per button, so the saved string must be at least as long as the
        // button array.
        for (int i = 0; i < botonesPwUps.Length; i++)
        {
            botonesPwUps[i].Inicializar(powerUpsseleccionados[i] == '1');
            todosLosPwUps &= powerUpsseleccionados[i] == '1';
        }

        imagenCheckFusiones = panelSeleccionPwUps.transform.Find("Btn_FusionesOnOff/Img_Check").GetComponent<Image>();
        // The sprite assigned in the scene serves as the "on" image. Only the "off" sprite is
        // serialized.
        spriteFusionesOn = imagenCheckFusiones.sprite;
        SetFusionesPermitidas(quieroFusiones);
        // The records warning is hidden only when all power-ups and fusions are enabled.
        warningRecords.SetActive(!(todosLosPwUps && quieroFusiones));

        panelSeleccionCoche = transform.Find("SeleccionCoche").gameObject;
        panelSeleccionCircuito.SetActive(true);
        panelSeleccionPwUps.SetActive(false);
        panelSeleccionCoche.SetActive(false);

        // The default is the last infoCircuitos index, which is the random-circuit entry.
        SetCircuitoActual(PersistentDataManager.GetInt("UltimoCircuitoJugadoCarreraRapida", m_ControladorMenu.infoCircuitos.Length - 1));
    }

    /// <summary>
    /// Runs Inicializar on first enable. A null panelSeleccionCircuito marks a controller that has
    /// not been initialized yet.
    /// </summary>
    void OnEnable()
    {
        if (!panelSeleccionCircuito)
        {
            Inicializar();
        }
        // This call refreshes the texts against the old circuit list, so
        // ModificarTextoAgregarQuitar runs again below after the list is reloaded.
        SetCircuitoActual(PersistentDataManager.GetInt("UltimoCircuitoJugadoCarreraRapida", m_ControladorMenu.infoCircuitos.Length - 1));

        menuCargado = false;
        // menuCargado stays false for 0.5 s, and AccionBotonSeleccionarDificultad ignores clicks
        // until then.
        StartCoroutine(EsperarPanelMostrad());

        CargarCircuitosPlayerPref();
        ModificarTextoAgregarQuitar();

        PlayerProgreso.instance.partidaConAmigosSinBots = false;

        if (Config.modoAmigoOnline)
        {
            AjustarBotonesConAmigos(true);
        }
        else
        {
            AjustarBotonesConAmigos(false);
        }
    }

    /// <summary>
    /// Shows either the friends or the solo difficulty buttons and points both the initial button
    /// and the top-bar return button of the difficulty panel at the matching default. In friends
    /// mode it also shifts the button block 70 units down.
    /// </summary>
    void AjustarBotonesConAmigos(bool tipo)
    {
        if (tipo)
        {
            botonesConAmigos.SetActive(true);
            botonesSinAmigos.SetActive(false);
            // This shift is added on every enable and undone in OnDisable, so
            // Config.modoAmigoOnline must keep the same value between the two calls or the block
            // drifts.
            botonesDificultad.localPosition += new Vector3(0, -70, 0);
            panelSeleccionDificultad.GetComponent<PantallaBotones>().botonBajadaDeBarraSuperior = botonSinBots;
            panelSeleccionDificultad.GetComponent<PantallaBotones>().botonInicial = botonSinBots;
        }
        else
        {
            botonesConAmigos.SetActive(false);
            botonesSinAmigos.SetActive(true);
            panelSeleccionDificultad.GetComponent<PantallaBotones>().botonBajadaDeBarraSuperior = botonDificultadNormal;
            panelSeleccionDificultad.GetComponent<PantallaBotones>().botonInicial = botonDificultadNormal;
        }
    }

    private void OnDisable()
    {
        if (Config.modoAmigoOnline)
            PonerPanelEnSuSitio();
    }

    void PonerPanelEnSuSitio()
    {
        botonesDificultad.localPosition -= new Vector3(0, -70, 0);
    }

    /// <summary>
    /// Refreshes the add/remove text after one second, for the case where the localized text is not
    /// ready yet.
    /// </summary>
    IEnumerator EsperarTraduccionParaModificarTextos()
    {
        yield return new WaitForSeconds(1f);

        ModificarTextoAgregarQuitar();
    }

    IEnumerator EsperarPanelMostrad()
    {
        yield return WaitsForCorutines.dameEspera(0.5f);
        menuCargado = true;
    }

    /// <summary>
    /// Points the top-bar close button back to the main or online menu and enables quick-race mode
    /// on the car selector. It resets the start guard and reapplies the saved power-up selection.
    /// </summary>
    public override void AbrirPantalla()
    {
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaCarreraRapida);

        selectorDeCoches.modoCarreraRapida = true;

        leHeDadoAComenzar = false;

        // Only in VR offline play is the quick-race car placed, after a 0.5 s delay.
        if (!Config.juegoSinVR && !Config.modoAmigoOnline)
        {
            StartCoroutine(EsperaParaInstanciarCoche(true));
        }

        canvasFondoMenuPrincipal.planeDistance = -100;

        if (!Config.modoAmigoOnline)
            ManagerMenu.instance.camaraMenuCoches.enabled = true;

        string powerupsSeleccionados = PersistentDataManager.GetString("powerUpsCarreraRapida", "111111111");
        // Saved selections are reapplied only when the string has exactly nine characters.
        // Otherwise the buttons keep their current state.
        if (powerupsSeleccionados.Length == 9)
        {
            for (int i = 0; i < 9; i++)
            {
                botonesPwUps[i].SetSeleccionado(powerupsSeleccionados[i] == '1');
            }
        }
        PlayerProgreso PP = PlayerProgreso.instance;
        ModificarTextoAgregarQuitar();
    }

    /// <summary>
    /// When entrada is true, places the saved quick-race car, defaulting to 28. Otherwise places
    /// the personal car, defaulting to the first unlocked car.
    /// </summary>
    IEnumerator EsperaParaInstanciarCoche(bool entrada)
    {
        yield return WaitsForCorutines.dameEspera(0.5f);
        if (entrada)
        {
            ManagerMenu.instance.volanteDios.PonerCambiarCocheRecreativa((Coches)PersistentDataManager.GetInt("CochePersonalCarreraRapida", 28));
        }
        else
        {
            ManagerMenu.instance.volanteDios.PonerCambiarCocheRecreativa((Coches)PersistentDataManager.GetInt("CochePersonal", PlayerProgreso.instance.cochesDesbloqueados[0]));
        }
    }

    /// <summary>
    /// Leaves quick-race mode and, in VR, restores the player's personal car on the display.
    /// </summary>
    public override void CerrarPantalla()
    {
        selectorDeCoches.modoCarreraRapida = false;

        if (!Config.juegoSinVR)
        {
            ManagerMenu.instance.volanteDios.PonerCambiarCocheRecreativa((Coches)PersistentDataManager.GetInt("CochePersonal", PlayerProgreso.instance.cochesDesbloqueados[0]));
        }

        ManagerMenu.instance.camaraMenuCoches.enabled = false;
    }

    /// <summary>
    /// Steps through infoCircuitos with wrap-around in both directions. For example, with 23
    /// entries, next from 22 gives 0 and previous from 0 gives 22.
    /// </summary>
    public void AccionBotonSiguienteAnteriorCircuito(bool siguiente)
    {
        if (siguiente)
        {
            indexCircuitoActual++;
            if (indexCircuitoActual >= m_ControladorMenu.infoCircuitos.Length)
            {
                indexCircuitoActual = 0;
            }
        }
        else
        {
            indexCircuitoActual--;
            if (indexCircuitoActual < 0)
            {
                indexCircuitoActual = m_ControladorMenu.infoCircuitos.Length - 1;
            }
        }
        ModificarTextoAgregarQuitar();
        SetCircuitoActual(indexCircuitoActual);

        // In keyboard mode it also highlights the pressed arrow and plays the button-change sound.
        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            if (antiguaFlecha == siguiente)
            {
                tiempo = 0f;
                if (animacioncorCircuito == null)
                {
                    animacioncorCircuito = StartCoroutine(AnimacionFlechaCircuito(siguiente ? spriteFlechaCircuitoDer : spriteFlechaCircuitoIzq));
                }
            }
            else
            {
                tiempo = 0f;
                if (animacioncorCircuito != null)
                {
                    StopCoroutine(animacioncorCircuito);
                    spriteFlechaCircuitoDer.sprite = flechaOff;
                    spriteFlechaCircuitoIzq.sprite = flechaOff;
                }
                animacioncorCircuito = StartCoroutine(AnimacionFlechaCircuito(siguiente ? spriteFlechaCircuitoDer : spriteFlechaCircuitoIzq));
            }
            antiguaFlecha = siguiente;
            ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1f, 0f, true);
        }
    }

    /// <summary>
    /// Each pass adds deltaTime plus 0.3, so one pass already exceeds 0.2. The arrow stays lit for
    /// a single 0.3 s wait unless a repeat press resets tiempo to 0 in the meantime, which adds
    /// another pass.
    /// </summary>
    IEnumerator AnimacionFlechaCircuito(Image flecha)
    {
        flecha.sprite = flechaOn;
        while (tiempo < 0.2f)
        {
            tiempo += Time.deltaTime + 0.3f;
            yield return WaitsForCorutines.dameEspera(0.3f);
        }
        flecha.sprite = flechaOff;
        tiempo = 0f;
        // Clearing the handle lets the next same-direction press start a new highlight.
        animacioncorCircuito = null;
    }

    /// <summary>
    /// Maps 0, 1 and 2 to the normal, hard and professional AI levels. Any other value means a
    /// friends race without bots. Difficulties above 1 also turn on modoFormulaTK.
    /// </summary>
    public void AccionBotonSeleccionarDificultad(int dificultad)
    {
        if (!menuCargado)
            return;

        PlayerProgreso.instance.partidaConAmigosSinBots = false;
        if (dificultad == 0)
            Config.dificultadIA = Config.DIFICULTAD_NORMAl;
        else if (dificultad == 1)
            Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
        else if (dificultad == 2)
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
        else
        {
            PlayerProgreso.instance.partidaConAmigosSinBots = true;
        }

        Config.cantidadDeIAs = 7;

        if (dificultad > 1)
            Config.modoFormulaTK = true;
        else Config.modoFormulaTK = false;

        // dificultadActual is stored one higher than the button value, so 0 becomes 1.
        PlayerProgreso.instance.dificultadActual = dificultad + 1;

        int circuitoAleatorio = indexCircuitoActual;
        Config.circuitoRandom = false;
        // On the random entry, draws from 1 to Length-1, rejects the value returned for
        // "06_Monaco_OK", then subtracts one. With 23 entries this gives an index from 0 to 21,
        // and the last, random entry is never chosen.
        if (indexCircuitoActual == m_ControladorMenu.infoCircuitos.Length - 1)
        {
            do
            {
                circuitoAleatorio = UnityEngine.Random.Range(1, m_ControladorMenu.infoCircuitos.Length);
            }
            while (circuitoAleatorio == PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre("06_Monaco_OK"));
            circuitoAleatorio--;

            Config.circuitoRandom = true;
        }

        // Sets laps for each of the four race slots from the queued circuits. Slots without a
        // queued circuit get -1.
        for (int i = 0; i < 4; i++)
        {
            if (i < circuitos.Count)
            {
                Config.numeroVueltas[i] = SeleccionArcade.DameNumeroDeVueltasSegunCircuito(circuitos[i]);
            }
            else
            {
                Config.numeroVueltas[i] = -1;
            }
        }
        PersistentDataManager.SetFloat("valorInicialDificultad", Config.dificultadIA);

        Config.modoDeJuego = Config.ModosDeJuego.carreraRapida;

        // Only the current race slot is set here. AccionBotonEmpezarCarrera later rewrites all
        // four slots from the circuits list.
        Config.circuito[Config.numeroActualDeCarrera - 1] = m_ControladorMenu.infoCircuitos[circuitoAleatorio].nombreDeMiEscena;
        // Saves the shown index, which may be the random entry, so the menu reopens on the same
        // entry.
        PersistentDataManager.SetInt("UltimoCircuitoJugadoCarreraRapida", indexCircuitoActual);

        CerrarPopUpDificultades();

        // Online play skips car selection and goes straight to power-ups.
        if (Config.modoAmigoOnline)
        {
            AbrirPanelSeleccionPwUps();
        }
        else
        {
            PersistentDataManager.SetInt("UltimoModoJugado", 1);
            m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
            m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(AccionBotonCerrarPanelSeleccionCoche);
            AbrirPanelSeleccionDeCoche();
        }
    }

    public void AccionBotonCerrarPantallaCarreraRapida()
    {
        if (!Config.modoAmigoOnline)
            m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MenuPrincipal);
        else
            m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.ModoOnline);
    }

    /// <summary>
    /// Sets the selector's movement direction, and EsperaParaUnSoloMovimiento resets it to 0 one
    /// frame later, so each press leaves the direction set for a single frame.
    /// </summary>
    public void AccionBotonSiguienteAnteriorCoche(bool siguiente)
    {
        if (siguiente)
            selectorDeCoches.direccionMovimiento = 1;
        else
            selectorDeCoches.direccionMovimiento = -1;

        StartCoroutine(EsperaParaUnSoloMovimiento());
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoMenuCambioBoton", 1f, 0f, true);

        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            if (antiguaFlecha == siguiente)
            {
                tiempo = 0f;
                if (animacioncor == null)
                {
                    animacioncor = StartCoroutine(AnimacionFlechaCoche(siguiente ? spriteFlechaCocheDer : spriteFlechaCocheIzq));
                }
            }
            else
            {
                tiempo = 0f;
                if (animacioncor != null)
                {
                    StopCoroutine(animacioncor);
                    spriteFlechaCocheDer.sprite = flechaOff;
                    spriteFlechaCocheIzq.sprite = flechaOff;
                }
                animacioncor = StartCoroutine(AnimacionFlechaCoche(siguiente ? spriteFlechaCocheDer : spriteFlechaCocheIzq));
            }
            antiguaFlecha = siguiente;
        }
    }

    /// <summary>
    /// Same timing as AnimacionFlechaCircuito, but it uses the car arrows and the animacioncor
    /// handle.
    /// </summary>
    IEnumerator AnimacionFlechaCoche(Image flecha)
    {
        flecha.sprite = flechaOn;
        while (tiempo < 0.2f)
        {
            tiempo += Time.deltaTime + 0.3f;
            yield return WaitsForCorutines.dameEspera(0.3f);
        }
        flecha.sprite = flechaOff;
        tiempo = 0f;
        animacioncor = null;
    }

    IEnumerator EsperaParaUnSoloMovimiento()
    {
        yield return null;
        selectorDeCoches.direccionMovimiento = 0;
    }

    /// <summary>
    /// Saves the car type on the current platform as the quick-race car, then moves to power-ups.
    /// </summary>
    public void AccionBotonElegirCoche()
    {
        indexCocheActual = (int)selectorDeCoches.plataformaActual.m_tipoCoche;

        PersistentDataManager.SetInt("CochePersonalCarreraRapida", indexCocheActual);

        AbrirPanelSeleccionPwUps();
    }

    /// <summary>
    /// Exit must start before entry. The exit coroutine sets saliendo synchronously, so the circuit
    /// panel's entry waits until the car panel has finished leaving.
    /// </summary>
    public void AccionBotonCerrarPanelSeleccionCoche()
    {
        AnimacionDeSalida(1);
        AnimacionDeEntrada(0);
        StartCoroutine(EsperarTraduccionParaModificarTextos());
        selectorDeCoches.ActivarDesactivarSelector(false);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaCarreraRapida);
    }

    public void AccionBotonFusiones()
    {
        SetFusionesPermitidas(!fusionesPermitidas);
    }

    /// <summary>
    /// Counts the selected buttons first so the power-up array for race 1 can be sized exactly. It
    /// then rebuilds the nine-character saved string; for example, buttons 0 and 2 selected give
    /// "101000000" and a two-element array.
    /// </summary>
    public void AccionBotonEmpezarCarrera()
    {
        // Prevents a second start while one is already in progress.
        if (leHeDadoAComenzar)
            return;
        leHeDadoAComenzar = true;

        int numeroTotalPWUpsSeleccionados = 0;

        for (int i = 0; i < 9; i++)
        {
            if (botonesPwUps[i].seleccionado)
            {
                numeroTotalPWUpsSeleccionados++;
            }
        }

        // Resets the tournament state and treats the series as starting at race 1.
        PlayerProgreso.instance.numeroDePuntosEnElTorneo = 0;
        PlayerProgreso.instance.participantesTorneo.Clear();
        PlayerProgreso.instance.participantesTorneoIA.Clear();
        PlayerProgreso.instance.heAcabadoTorneo = false;
        Config.numeroActualDeCarrera = 1;
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[numeroTotalPWUpsSeleccionados];
        int powerupsCojidosIndex = 0;
        string powerupsSeleccionados = "";
        for (int i = 0; i < 9; i++)
        {
            if (botonesPwUps[i].seleccionado)
            {
                Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][powerupsCojidosIndex] = botonesPwUps[i].m_tipoPwUp;
                powerupsSeleccionados += "1";
                powerupsCojidosIndex++;
            }
            else
            {
                powerupsSeleccionados += "0";
            }
        }

        PlayerProgreso PP = PlayerProgreso.instance;
        PersistentDataManager.SetString("powerUpsCarreraRapida", powerupsSeleccionados);
        PersistentDataManager.SetInt("QuieroFusiones", fusionesPermitidas ? 1 : 0);

        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = fusionesPermitidas;

        // Slots 1 to 3 receive the same array reference as slot 0, so all four races share one
        // power-up set and the same fusion setting.
        for (int i = 1; i < 4; i++)
        {
            Config.powerupsEnCarrera[i] = Config.powerupsEnCarrera[0];
            Config.carreraConFusiones[i] = Config.carreraConFusiones[0];
        }

        // Queued circuits fill the race slots in order. Unused slots get an empty scene name.
        for (int i = 0; i < 4; i++)
        {
            if (i < circuitos.Count)
            {
                Config.circuito[i] = m_ControladorMenu.infoCircuitos[circuitos[i]].nombreDeMiEscena;
            }
            else
            {
                Config.circuito[i] = "";
            }
        }

        if (Config.modoAmigoOnline)
        {
            Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;
            Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraConAmigosOnline;
            Config.cantidadDeIAs = 7;
            Debugs.kForzarEnemigo = Especiales.ninguno;
            // Online races use -1 laps in every slot.
            for (int i = 0; i < 4; i++)
            {
                Config.numeroVueltas[i] = -1;
            }

            // Online races take the car level from the personal car, defaulting to 0. Offline
            // races use the quick-race car, defaulting to 28.
            Config.porcentajeMejoraDeCochePlayer = PP.NivelDelCoche(PP.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));

            // A required player count of 1 is raised to 8.
            if (Config.kJugadoresParaComenzarPartida == 1)
            {
                Config.kJugadoresParaComenzarPartida = 8;
            }
        }
        else
        {
            Config.porcentajeMejoraDeCochePlayer = PP.NivelDelCoche(PP.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonalCarreraRapida", 28)).ToString()));
            if (GameManager.instance)
                Destroy(GameManager.instance.gameObject);
        }
        GuardarCircuitosPlayerPref();

        StartCoroutine(DestruirGameManagerYCargarInicio());
    }

    /// <summary>
    /// Returns to the panel that opened power-ups: circuit selection when online, car selection
    /// when offline. It rebinds the top-bar close button to match.
    /// </summary>
    public void AccionBotonCerrarPanelPwUps()
    {
        AnimacionDeSalida(2);

        if (Config.modoAmigoOnline)
        {
            AnimacionDeEntrada(0);
            m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
            m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(AccionBotonCerrarPantallaCarreraRapida);
            StartCoroutine(EsperarTraduccionParaModificarTextos());
        }
        else
        {
            AnimacionDeEntrada(1);
            m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
            m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(AccionBotonCerrarPanelSeleccionCoche);
        }
    }

    /// <summary>
    /// Hides the top bar and opens the leaderboard for the circuit on screen. Both the table and
    /// the top bar close through AccionBotonCerrarLeaderboard.
    /// </summary>
    public void AccionBotonAbrirLeaderboard()
    {
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarLeaderboard);
        tablaLeaderboards.accionBotonCerrar.RemoveAllListeners();
        tablaLeaderboards.accionBotonCerrar.AddListener(AccionBotonCerrarLeaderboard);

        m_ControladorMenu.barraSuperior.gameObject.SetActive(false);
        tablaLeaderboards.gameObject.SetActive(true);

        tablaLeaderboards.AbrirTabla(m_ControladorMenu.infoCircuitos[indexCircuitoActual].nombreDeMiEscena, m_ControladorMenu.infoCircuitos[indexCircuitoActual].nombreCircuito, false, false);
    }

    public void AccionBotonCerrarLeaderboard()
    {
        m_ControladorMenu.barraSuperior.gameObject.SetActive(true);
        tablaLeaderboards.gameObject.SetActive(false);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaCarreraRapida);
        // In keyboard mode, focus returns to the leaderboard button, which also becomes the
        // panel's initial button.
        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            m_ControladorBotones.pantallaActual = m_PantallaBotones;
            m_ControladorBotones.SetBotonActivo(btn_leaderBoards.GetComponent<BotonBase>(), false);
            m_PantallaBotones.botonInicial = btn_leaderBoards.GetComponent<BotonBase>();
        }
    }

    /// <summary>
    /// Toggles the shown circuit in the queue; on the random entry, a circuit picked by
    /// CircuitoAleatorio is used instead. A circuit already queued is removed, unless the call
    /// comes from the difficulty step. A new one is appended, and when four are queued the oldest
    /// is dropped first; for example, [3,5,7,9] plus 2 gives [5,7,9,2].
    /// </summary>
    public void AgregarQuitarCircuito(bool viniendoDeElegirDificultad = false)
    {
        if (indexCircuitoActual == m_ControladorMenu.infoCircuitos.Length - 1)
        {
            circuitoRandom = true;
            indexCircuitoReserva = CircuitoAleatorio();
        }
        else
        {
            circuitoRandom = false;
            indexCircuitoReserva = indexCircuitoActual;
        }

        for (int i = 0; i < circuitos.Count; i++)
        {
            if (circuitos[i] == indexCircuitoReserva)
            {
                if (!viniendoDeElegirDificultad)
                {
                    circuitos.Remove(indexCircuitoReserva);
                }
                agregar = false;
            }
        }
        if (agregar)
        {
            if (circuitos.Count == 4)
            {
                // A random pick arriving from the difficulty step is not forced into a full queue.
                if ( !(circuitoRandom && viniendoDeElegirDificultad) )
                {
                    circuitos.RemoveAt(0);
                    circuitos.Add(indexCircuitoReserva);
                }
            }
            else
            {
                circuitos.Add(indexCircuitoReserva);
            }
        }
        agregar = true;
        ModificarTextoAgregarQuitar();
    }

    /// <summary>
    /// Draws a circuit index. When it matches a queued entry it redraws from 1 to 22 and tests that
    /// same entry again before moving on.
    /// </summary>
    private int CircuitoAleatorio()
    {
        int aleatorio = UnityEngine.Random.Range(0, 22); // numero del 0 al 21
        for (int i = 0; i < circuitos.Count; i++)
        {
            if (circuitos[i] == aleatorio)
            {
                aleatorio = UnityEngine.Random.Range(1, 23); // numero del 1 al 22
                i--; // comprobarlo otra vez
            }
        }
        return aleatorio;
    }

    /// <summary>
    /// Shows the remove text when the current circuit is queued and the add text otherwise,
    /// followed by the count out of four; for example, two queued circuits give "... 2/4". It
    /// refreshes the queued-names text first.
    /// </summary>
    private void ModificarTextoAgregarQuitar()
    {
        ModificarTextoCircuitosSeleccionados();
        for (int i = 0; i < circuitos.Count; i++)
        {
            if (circuitos[i] == indexCircuitoActual)
            {
                txt_agregarQuitar.text = LanguageManager.instance.DameTexto("#QuitarCircuito") + " " + circuitos.Count + "/4";
                return;
            }
        }
        txt_agregarQuitar.text = LanguageManager.instance.DameTexto("#AgregarCircuito") + " " + circuitos.Count + "/4";
    }

    /// <summary>
    /// Builds a comma-separated list of the localized names of the queued circuits, in queue order.
    /// </summary>
    private void ModificarTextoCircuitosSeleccionados()
    {
        txt_ciruitos.text = "";
        for (int i = 0; i < circuitos.Count; i++)
        {
            if (i == 0)
            {
                txt_ciruitos.text += LanguageManager.instance.DameTexto(m_ControladorMenu.infoCircuitos[circuitos[i]].nombreCircuito, txt_ciruitos, false, true);
            }
            else
            {
                txt_ciruitos.text += ", " + LanguageManager.instance.DameTexto(m_ControladorMenu.infoCircuitos[circuitos[i]].nombreCircuito, txt_ciruitos, false, true);
            }
        }
    }

    public void BorrarCircuitosAgregados()
    {
        circuitos = new List<int>(); // borro la lista
        ModificarTextoAgregarQuitar();
    }

    /// <summary>
    /// Opening the difficulty pop-up with an empty queue adds the shown circuit, so a race always
    /// has at least one circuit.
    /// </summary>
    public void AbrirPopUpDificultades()
    {
        panelSeleccionDificultad.SetActive(true);
        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
        m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(CerrarPopUpDificultades);

        if (circuitos.Count == 0)
            AgregarQuitarCircuito(false);
    }

    /// <summary>
    /// Closes the pop-up and restores the normal close action.
    /// </summary>
    public void CerrarPopUpDificultades()
    {
        panelSeleccionDificultad.SetActive(false);
        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaCarreraRapida);

        // Deactivating and reactivating the circuit panel runs OnDisable and OnEnable on its
        // components.
        panelSeleccionCircuito.SetActive(false);
        panelSeleccionCircuito.SetActive(true);

        ModificarTextoAgregarQuitar();
        ModificarTextoCircuitosSeleccionados();
    }

    public void EmpezarDesdeTutorialDerrape()
    {
        StartCoroutine(DestruirGameManagerYCargarInicio());
    }

    /// <summary>
    /// Joins the queue with commas; for example, [3,12,5] becomes "3,12,5" and an empty queue
    /// becomes "".
    /// </summary>
    public void GuardarCircuitosPlayerPref()
    {
        string stringCircuitos = "";
        for (int i = 0; i < circuitos.Count; i++)
        {
            if (i == 0)
                stringCircuitos += circuitos[i];
            else stringCircuitos += "," + circuitos[i];
        }
        PersistentDataManager.SetString("CircuitosSeleccionadosCarreraRapida", stringCircuitos);
    }

    /// <summary>
    /// Rebuilds the queue from the saved string. Parsing stops at the first entry that is not an
    /// integer and keeps the entries before it, so an empty saved string, which splits to a single
    /// empty entry, gives an empty queue.
    /// </summary>
    public void CargarCircuitosPlayerPref()
    {
        string[] cir = PersistentDataManager.GetString("CircuitosSeleccionadosCarreraRapida", "").Split(new char[] { ',' });
        circuitos = new List<int>();
        for (int i = 0; i < cir.Length; i++)
        {
            try
            {
                circuitos.Add(int.Parse(cir[i]));
            }
            catch (Exception)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Checks the pop-ups in priority order: the LIV notice, the drift tutorial, and the raise-hand
    /// tutorial. Each one shown clears leHeDadoAComenzar so the player can press start again. With
    /// none pending, it locks the start button, disconnects, fades to black, destroys GameManager
    /// and ManagerSonidos, and loads "Inicio" after two one-second waits.
    /// </summary>
    IEnumerator DestruirGameManagerYCargarInicio()
    {
        PlayerProgreso.instance.ultimoModoJugado = ControladorMenu.EstadosMenu.CarreraRapida;
        if (!PlayerProgreso.instance.mensajeLIVMostrado && PlayerProgreso.instance.tengoLIVActivado)
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.liv, "", -1);
            PlayerProgreso.instance.mensajeLIVMostrado = true;
            leHeDadoAComenzar = false;
        }
        else if (PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) != 1 && PersistentDataManager.GetInt("haHechoTutorial", 0) > 1 && PersistentDataManager.GetInt("PantallaTutorialEnMenuDerrapev2", 0) == 0 && Config.plataforma != GameManager.PlataformaJuego.Ios)
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialDerrape, "", -1);
            leHeDadoAComenzar = false;
        }
        else if (Config.mostrarTutorialLanzarAlVolverDeCarrera && PersistentDataManager.GetInt("haHechoTutorialLevantarMano", 0) == 0 && Config.plataforma != GameManager.PlataformaJuego.Ios)
        {
            // Marked as done before the pop-up is shown, so it appears only once.
            PersistentDataManager.SetInt("haHechoTutorialLevantarMano", 1);
            Config.mostrarTutorialLanzarAlVolverDeCarrera = false;
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialLevantarMano, "", -1);
            leHeDadoAComenzar = false;
        }
        else
        {
            panelSeleccionPwUps.transform.Find("Btn_IrACarrera").GetComponent<BotonBase>().bloqueado = true;

            PhotonNetwork.Desconectarse();
            ManagerMenu.instance.camaraMenuUI.enabled = false;
            ManagerMenu.instance.camaraMenuCoches.enabled = false;
            LoadingCamera.instance.ActivarCamaraNegraAsync(1f);
            yield return WaitsForCorutines.dameEspera(1f);
            if (GameManager.instance)
                Destroy(GameManager.instance.gameObject);
            if (ManagerSonidos.instance)
                Destroy(ManagerSonidos.instance.gameObject);
            yield return WaitsForCorutines.dameEspera(1f);
            LoadingCamera.instance.CargarEscena("Inicio", false);
        }
    }

    /// <summary>
    /// Also refreshes the add/remove text. In keyboard mode, when the leaderboard button has focus,
    /// it calls SiguienteBoton(0) on the button controller.
    /// </summary>
    private void SetCircuitoActual(int indexCircuito)
    {
        indexCircuitoActual = indexCircuito;

        imagenCircuito.sprite = m_ControladorMenu.infoCircuitos[indexCircuito].imagenCircuito;

        textoNombreCircuito.text = LanguageManager.instance.DameTexto(m_ControladorMenu.infoCircuitos[indexCircuito].nombreCircuito, textoNombreCircuito, false, false);

        ModificarTextoAgregarQuitar();

        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            if (m_ControladorBotones.GetBotonActual().gameObject == btn_leaderBoards)
            {
                m_ControladorBotones.SiguienteBoton(0);
            }
        }
    }

    /// <summary>
    /// Shows the saved quick-race car, defaulting to 28, swaps from the circuit panel to the car
    /// panel, and enables the selector.
    /// </summary>
    private void AbrirPanelSeleccionDeCoche()
    {
        indexCocheActual = PersistentDataManager.GetInt("CochePersonalCarreraRapida", 28);
        selectorDeCoches.PonerCoche((Coches)indexCocheActual, true);
        AnimacionDeSalida(0);
        AnimacionDeEntrada(1);
        selectorDeCoches.ActivarDesactivarSelector(true);
    }

    private void AbrirPanelSeleccionPwUps()
    {
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPanelPwUps);
        // Panel indices are 0 for circuit, 1 for car and 2 for power-ups. Online play arrives here
        // from the circuit panel.
        int pantallaAnteriorSH = 1;
        if (Config.modoAmigoOnline)
            pantallaAnteriorSH = 0;
        AnimacionDeSalida(pantallaAnteriorSH);
        AnimacionDeEntrada(2);
    }


    /// <summary>
    /// Stores the flag, updates the records warning and swaps the check sprite to match.
    /// </summary>
    private void SetFusionesPermitidas(bool permitidas)
    {
        fusionesPermitidas = permitidas;
        warningRecords.SetActive(!(todosLosPwUps && permitidas));

        if (permitidas)
            imagenCheckFusiones.sprite = spriteFusionesOn;
        else
            imagenCheckFusiones.sprite = spriteFusionesOff;

    }

    /// <summary>
    /// Recomputes whether every power-up is selected. Fewer than two selected power-ups force
    /// fusions off.
    /// </summary>
    public void ComprobarSiTodosLosPwUps()
    {
        todosLosPwUps = true;
        int numeroDePU = 0;
        for (int i = 0; i < botonesPwUps.Length; i++)
        {
            todosLosPwUps &= botonesPwUps[i].seleccionado;
            if (botonesPwUps[i].seleccionado)
                numeroDePU++;
        }

        if (numeroDePU < 2)
            SetFusionesPermitidas(false);

        warningRecords.SetActive(!(todosLosPwUps && fusionesPermitidas));
    }

    private void AnimacionDeSalida(int pantalla)
    {
        StartCoroutine(AnimPantalla(pantalla, false));
    }

    private void AnimacionDeEntrada(int pantalla)
    {
        StartCoroutine(AnimPantalla(pantalla, true));
    }

    /// <summary>
    /// Entry activates the panel before playing its clip. Exit plays the clip, waits its full
    /// length and then deactivates the panel. While an exit is running, saliendo holds any later
    /// call in the loop below.
    /// </summary>
    IEnumerator AnimPantalla(int pantalla, bool entrar)
    {
        while (saliendo)
        {
            yield return null;
        }

        ManagerMenu.instance.haciendoAnimacion = true;
        if (entrar)
        {
            if (pantalla == 0)
            {
                panelSeleccionCircuito.SetActive(true);
            }
            else if (pantalla == 1)
            {
                panelSeleccionCoche.SetActive(true);
            }
            else
            {
                panelSeleccionPwUps.SetActive(true);
            }
        }
        else
        {
            saliendo = true;
        }

        Animation anim;
        AnimationClip clip;
        if (pantalla == 0)
        {
            // Panel 0 uses this object's own Animation and its entry and exit clips. Panels 1 and
            // 2 use the serialized animations.
            anim = this.animation;
            if (entrar)
            {
                clip = clipEntrada;
            }
            else
            {
                clip = clipSalida;
            }
        }
        else if (pantalla == 1)
        {
            anim = this.animationPCoches;
            if (entrar)
            {
                clip = PCClipEntrar;
            }
            else
            {
                clip = PCClipSalir;
            }
        }
        else
        {
            anim = this.animacionPPowerups;
            if (entrar)
            {
                clip = PPClipEntrar;
            }
            else
            {
                clip = PPClipSalir;
            }
        }
        anim.clip = clip;
        anim.Play();

        yield return new WaitForSeconds(anim.clip.length);

        ManagerMenu.instance.haciendoAnimacion = false;

        if (!entrar)
        {
            if (pantalla == 0)
            {
                panelSeleccionCircuito.SetActive(false);
            }
            else if (pantalla == 1)
            {
                panelSeleccionCoche.SetActive(false);
            }
            else
            {
                panelSeleccionPwUps.SetActive(false);
            }
            // After clearing saliendo, it plays the clip again for one frame and then stops it.
            saliendo = false;
            anim.Play();
            yield return null;
            anim.Stop();
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Changes circuit, then clears corutinaCambioCircuito 0.3 s later.
    /// </summary>
    IEnumerator CambioCircuito(bool tipo)
    {
        AccionBotonSiguienteAnteriorCircuito(tipo);
        yield return WaitsForCorutines.dameEspera(0.3f);
        corutinaCambioCircuito = null;
    }

}

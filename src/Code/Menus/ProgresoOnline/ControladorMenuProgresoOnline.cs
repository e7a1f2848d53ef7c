/*
 * Runs the online-play menu screen: the daily event panel with its countdown, quick race, races
 * with friends by typed room number, leaderboards and the missions panel. Inicializar must run
 * first because it finds every UI element by hierarchy path and subscribes SetInfoEvento and
 * MostrarNumeroDeJugadoresOnline to ControlInfoServidor, whose server data drives most of the
 * screen. AbrirPantalla resets the per-visit state, and OnEnable starts the half-hourly refresh of
 * event info. Each start button checks the online state, then either asks for confirmation
 * (tipoJuego records which mode) or fills the static Config for the race.
 * DestruirGameManagerYCargarInicio then shows one pending popup or tears down the menu singletons
 * and loads the "Inicio" scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using Progreso;
using Rewired;
using UnityEngine.Networking;
using UnityEngine.Events;
using ExitGames.Client.Photon;
using System.Linq;
using System;

public class ControladorMenuProgresoOnline : ControladorPantallaMenuBase
{

    /// <summary>
    /// Three slots, one per daily event; SetInfoEvento fills slot i from eventosActuales[i].
    /// </summary>
    RawImage[] imagenEvento;
    TextMeshProUGUI txt_NombreEvento;
    TextMeshProUGUI txt_NombreEventoOFF;
    Text txt_DescripcionEvento;
    TextMeshProUGUI txt_TiempoRestante;

    [SerializeField] GameObject panelEvento;
    GameObject panelError;
    /// <summary>
    /// Shown while no server data has arrived and swapped with the ON panel once SetInfoEvento gets
    /// valid event data.
    /// </summary>
    GameObject panelEventoDiarioAApagarAlEncontrarServidor;
    GameObject panelEventoDiarioAEncenderAlEncontrarServidor;

    ControlInfoServidor infoServidor;
    ControladorMenu m_ControladorMenu;
    ControladorTablaLeaderboards tablaLeaderboards;
    ControladorMenuConBotones m_ControladorBotones;
    PantallaBotones m_PantallaBotones;

    Sprite spriteFusionesOn;
    [SerializeField] Sprite spriteFusionesOff;
    Color colorPwUpOn, colorPwUpOff;
    [SerializeField] Sprite[] spritesEventos;

    /// <summary>
    /// One cached one-second wait that every tick of CuentaAtrasEvento reuses, so the countdown
    /// allocates no new wait object per second.
    /// </summary>
    WaitForSeconds espera1 = new WaitForSeconds(1f);
    /// <summary>
    /// Seconds left in the current event as reported by the server, copied from eventosActuales[0]
    /// in SetInfoEvento. SetTimerEvento subtracts the time elapsed since the request, and
    /// CuentaAtrasEvento sets it to 0 when the countdown ends.
    /// </summary>
    int segundosRestantesSiguienteEvento = 0;

    public GameObject panelPrincipalOnline;
    public GameObject panelConAmigos;
    public TextMeshProUGUI textoIdDeLaSala, textoIdDelAmigo;
    public TextMeshProUGUI[] textosNumMaxPlayers;


    private GameObject panelMisiones;
    private GameObject panelInfoMisiones;
    private GameObject panelInfoRank5;
    TextMeshProUGUI textoAlcanzaExperiencia;
    TextMeshProUGUI textoExperienciaActual;
    TextMeshProUGUI textoMision1;
    TextMeshProUGUI textoMision2;
    Image fillBarraExperiencia;
    GameObject monedaMision1;
    GameObject monedaMision2;
    GameObject botonInfoMision1;

    GameObject botonInfoMision2;

    /// <summary>
    /// AnimPantalla compares these values as ints: 0 Principal, 1 Misiones, 2 Amigos. Any value
    /// other than 0 or 1 is treated as Amigos.
    /// </summary>
    enum eMenusProgreso { Principal, Misiones, Amigos }
    /// <summary>
    /// True while an exit animation is playing. Any AnimPantalla started during that time waits
    /// until the exit has finished and the panel has been hidden.
    /// </summary>
    bool saliendo = false;

    public Animation animationPPrincipal;
    public Animation animationPAmigos;
    public Animation animationMisiones;
    public AnimationClip PAClipEntrar, PAClipSalir, MEntrar, MSalir;

    public override void Inicializar()
    {
        // Components are taken from the root and the parent objects, so this screen must sit under
        // the menu root that holds ControladorMenu and ControlInfoServidor.
        m_ControladorMenu = transform.root.GetComponent<ControladorMenu>();
        infoServidor = transform.root.GetComponent<ControlInfoServidor>();
        m_ControladorBotones = transform.parent.GetComponent<ControladorMenuConBotones>();
        imagenEvento = new RawImage[3];

        // Every lookup below depends on exact child names and paths. If one is renamed, Find
        // returns null and the following .gameObject or GetComponent call throws, which stops
        // initialisation.
        panelEvento = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario").gameObject;
        panelError = transform.Find("PanelPrincipal/PanelError").gameObject;
        imagenEvento[0] = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelON/Izquierda/ImagenesEvento/ImgEvento1").GetComponent<RawImage>();
        imagenEvento[1] = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelON/Izquierda/ImagenesEvento/ImgEvento2").GetComponent<RawImage>();
        imagenEvento[2] = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelON/Izquierda/ImagenesEvento/ImgEvento3").GetComponent<RawImage>();
        txt_NombreEvento = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelON/Medio/Txt_Titulo").GetComponent<TextMeshProUGUI>();
        txt_NombreEventoOFF = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelOFF/Medio/Txt_comingSoon").GetComponent<TextMeshProUGUI>();
        txt_DescripcionEvento = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelON/Medio/Txt_Texto").GetComponent<Text>();
        panelEventoDiarioAApagarAlEncontrarServidor = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelOFF").gameObject;
        panelEventoDiarioAEncenderAlEncontrarServidor = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelON").gameObject;
        txt_TiempoRestante = transform.Find("PanelPrincipal/Paneles/PanelEventoDiario/Panel/PanelON/Medio/Barra1/Txt_Time").GetComponent<TextMeshProUGUI>();

        tablaLeaderboards = transform.parent.Find("CanvasLeaderboards").GetComponent<ControladorTablaLeaderboards>();
        m_PantallaBotones = transform.Find("PanelPrincipal").GetComponent<PantallaBotones>();

        colorPwUpOn = Color.white;
        colorPwUpOff = Color.black;

        // The "off" colour is black at half transparency, while the "on" colour stays opaque
        // white.
        colorPwUpOff.a = 0.5f;

        numeroPun = "";
        // On ArcadeVR builds with a saved room number, that number becomes the PUN version, so the
        // machine goes back to the last room. Otherwise the player's own generated version is
        // used. A stored value of -1 means nothing is saved.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR && PlayerPrefs.GetInt("punArcade", -1) != -1)
        {
            PlayerProgreso.instance.versionPun = PlayerPrefs.GetInt("punArcade", -1);
        }
        else
        {
            
            PlayerProgreso.instance.versionPun = PlayerProgreso.instance.versionPunPropia;
        }
        // Starts as the host side. Only AccionBotonUnirse sets this to true.
        PlayerProgreso.instance.versionPunArcadeCliente = false;

        // Until SetInfoEvento gets server data, the event title shows the "not available" text,
        // the description is empty and the OFF panel is visible.
        txt_NombreEvento.text = LanguageManager.instance.DameTexto("#DailyNoDisponible", txt_NombreEvento, false, false);
        txt_DescripcionEvento.text = "";

        panelEventoDiarioAEncenderAlEncontrarServidor.SetActive(false);
        panelEventoDiarioAApagarAlEncontrarServidor.SetActive(true);

        // SetInfoEvento runs each time the server info arrives, and MostrarNumeroDeJugadoresOnline
        // runs each time the player counts arrive. Both stay subscribed for the life of this
        // object.
        infoServidor.onInfoConseguida.AddListener(SetInfoEvento);
        infoServidor.onInfoJugadoresOnlineConseguida.AddListener(MostrarNumeroDeJugadoresOnline);

        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            // On iOS the two buttons under the friends panel's third child are shrunk to 90%. This
            // depends on the order of the children, not on their names.
            panelConAmigos.transform.GetChild(2).GetChild(0).localScale = new Vector3(0.9f, 0.9f, 0.9f);
            panelConAmigos.transform.GetChild(2).GetChild(1).localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
        // Allows AccionBotonUnirse to run again.
        unirseLlamado = false;

        panelMisiones = transform.Find("MisionesParaCarrera").gameObject;
        panelInfoMisiones = transform.Find("MisionesParaCarrera/PanelInfomisiones").gameObject;
        panelInfoRank5 = transform.Find("MisionesParaCarrera/PanelInfomisionesRank5").gameObject;
        textoAlcanzaExperiencia = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoExperiencia/Paso1/Txt_AlcanzaExperiencia").GetComponent<TextMeshProUGUI>();
        textoExperienciaActual = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoExperiencia/BarraDeExperiencia/FillBarraExperiencia/Txt_ExperienciaBarra").GetComponent<TextMeshProUGUI>();
        textoMision1 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision1/Txt_Mision").GetComponent<TextMeshProUGUI>();
        textoMision2 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision2/Txt_Mision").GetComponent<TextMeshProUGUI>();

        fillBarraExperiencia = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoExperiencia/BarraDeExperiencia/FillBarraExperiencia").GetComponent<Image>();
        monedaMision1 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision1/Moneda").gameObject;
        monedaMision2 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision2/Moneda").gameObject;

        botonInfoMision1 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision1/Btn_AyudaMision").gameObject;
        botonInfoMision2 = transform.Find("MisionesParaCarrera/PanelInfomisiones/InfoMisiones/Mision2/Btn_AyudaMision").gameObject;
    }

    public override void AbrirPantalla()
    {
        // Each opening starts on the main panel with the friends panel hidden, and resets the
        // player count to 8 with its label highlighted.
        panelConAmigos.SetActive(false);
        panelPrincipalOnline.SetActive(true);
        Config.circuitoRandom = false;
        ManagerMenu.instance.idOnlineConAmigos = -1;
        Config.kJugadoresParaComenzarPartida = 8;
        foreach (TextMeshProUGUI texto in textosNumMaxPlayers)
        {
            texto.color = Color.white;
        }

        // Index 6 is the label for 8 players: AccionMaxNumPlayersOnline selects label num - 2, so
        // 8 - 2 = 6.
        textosNumMaxPlayers[6].color = Color.yellow;
        // 0 means no friend room number has been typed yet. The -1 set just above is overwritten
        // here.
        ManagerMenu.instance.idOnlineConAmigos = 0;
        numeroPun = "";
        // ArcadeVR restores the last joined room number into the display, the typed buffer and the
        // join id, so pressing Join reconnects straight away. Otherwise the underscore placeholder
        // is shown.
        if (Config.monetizacion == Config.Monetizacion.ArcadeVR && PlayerPrefs.GetInt("ultimaSalaUnida", -1) != -1)
        {
            textoIdDelAmigo.text = PlayerPrefs.GetInt("ultimaSalaUnida", -1).ToString();
            numeroPun = textoIdDelAmigo.text;
            ManagerMenu.instance.idOnlineConAmigos = PlayerPrefs.GetInt("ultimaSalaUnida", -1);

        }
        else
        {
            textoIdDelAmigo.text = "______";
        }

        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaProgresoOnline);

        // The countdown starts only when the server has sent at least one event with an id.
        if (infoServidor.infoServidor.eventosActuales != null && infoServidor.infoServidor.eventosActuales.Length > 0  && infoServidor.infoServidor.eventosActuales[0].idEvento != null)
        {
            SetTimerEvento();
        }

        // If friend mode was still set, for example after coming back from a friends race, the
        // friends panel opens at once, with no exit animation for the main panel.
        if (Config.modoAmigoOnline)
        {
            ACcionBotonIniciarCarreraConAmigos(true);
        }

        LlamarAlServidorPorElNumeroDeJugadoresOnline();
    }

       
    /// <summary>
    /// Both wrappers start AnimPantalla and return at once. When an exit and an entry are started
    /// together, the exit sets saliendo before its first yield, so the entry waits for it.
    /// </summary>
    private void AnimacionDeSalida(int pantalla)
    {
        StartCoroutine(AnimPantalla(pantalla, false));

    }

    private void AnimacionDeEntrada(int pantalla)
    {
        StartCoroutine(AnimPantalla(pantalla, true));
    }

    /// <summary>
    /// Plays the entry or exit clip for one sub-panel. An entry activates its panel before playing.
    /// An exit hides its panel only after the clip length has elapsed, while
    /// ManagerMenu.haciendoAnimacion is true for the whole clip. Example:
    /// AccionCerrarPantallaConAmigos starts the Amigos exit, which sets saliendo and yields. The
    /// Principal entry then loops in the while until the exit clears saliendo.
    /// </summary>
    IEnumerator AnimPantalla(int pantalla, bool entrar)
    {
        // Waits for any exit animation in progress to finish before this one starts.
        while (saliendo)
        {
            yield return null;
        }

        ManagerMenu.instance.haciendoAnimacion = true;
        if (entrar)
        {
            if (pantalla == (int)eMenusProgreso.Principal)
            {
                panelPrincipalOnline.SetActive(true);
            }
            else if (pantalla == (int)eMenusProgreso.Misiones)
            {
                panelMisiones.SetActive(true);
            }
            else
            {
                panelConAmigos.SetActive(true);
            }
        }
        else
        {
            saliendo = true;
        }


        Animation anim;
        AnimationClip clip;

        // Principal uses clipEntrada and clipSalida, Misiones uses MEntrar and MSalir, and Amigos
        // uses PAClipEntrar and PAClipSalir.
        if (pantalla == (int)eMenusProgreso.Principal)
        {
            anim = animationPPrincipal;

            if (entrar)
            {
                clip = clipEntrada;
            }
            else
            {
                clip = clipSalida;
            }
        }
        else
        if (pantalla == (int)eMenusProgreso.Misiones)
        {
            anim = animationMisiones;

            if (entrar)
            {
                clip = MEntrar;
            }
            else
            {
                clip = MSalir;
            }
        }
        else
        {
            anim = animationPAmigos;

            if (entrar)
            {
                clip = PAClipEntrar;
            }
            else
            {
                clip = PAClipSalir;
            }
        }

        anim.clip = clip;
        anim.Play();

        yield return new WaitForSeconds(anim.clip.length);
        ManagerMenu.instance.haciendoAnimacion = false;

        // After an exit the panel is hidden first. The clip is then played again for one frame and
        // stopped, so the hidden object is sampled near the start of the clip instead of at its
        // last frame.
        if (!entrar)
        {
            if (pantalla == (int)eMenusProgreso.Principal)
            {
                panelPrincipalOnline.SetActive(false);
            }
            else
            if (pantalla == (int)eMenusProgreso.Misiones)
            {
                panelMisiones.SetActive(false);
            }
            else
            {
                panelConAmigos.SetActive(false);
            }
            saliendo = false;
            anim.Play();
            yield return null;
            anim.Stop();
        }
        // Runs at the end of every animation, entry or exit, and refreshes the localized "daily
        // event" label on the OFF panel.
        txt_NombreEventoOFF.text = LanguageManager.instance.DameTexto("#DAILYEVENT");
    }

    public override void CerrarPantalla()
    {
        // Stops the running event countdown, if there is one, so it does not keep ticking while
        // the screen is closed.
        if (corutineCuentaAtras != null)
            StopCoroutine(corutineCuentaAtras);

        // Hides the waiting-player counters and their bars. MostrarNumeroDeJugadoresOnline shows
        // them again when new counts arrive with a non-zero value.
        personasEsperandoCarreraRapida.gameObject.SetActive(false);
        personasEsperandoEventoDiario.gameObject.SetActive(false);

        barraAzulEventoDiario.SetActive(false);
        barraAzulCarreraRapida.SetActive(false);
    }


    public void AccionBotonCerrarPantallaProgresoOnline()
    {
        
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MenuPrincipal);
    }

    /// <summary>
    /// Returns from the friends panel to the main panel, leaves friend mode and gives the top bar's
    /// close button back the action that leaves this screen.
    /// </summary>
    public void AccionCerrarPantallaConAmigos()
    {

        AnimacionDeSalida((int)eMenusProgreso.Amigos);
        AnimacionDeEntrada((int)eMenusProgreso.Principal);
        Config.modoAmigoOnline = false;
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaProgresoOnline);
    }

    /// <summary>
    /// Starts the daily event race. The PlayerProgreso blocking flags are reset to "allowed" first,
    /// so the outer check effectively depends only on estadoOnline. When estadoOnline is not
    /// Activo, the first match wins: any server status text, then no internet (not on PS4), then
    /// the popup for a required update. In every other case execution falls through.
    /// </summary>
    public void ACcionBotonIniciarCarreraEvento()
    {
        // Ignores the press while the store message is pending.
        if (estaCargandoLaTienda) return;
        Config.modoAmigoOnline = false;
        PlayerProgreso.instance.leaderBoardsPermitidos = true;
        PlayerProgreso.instance.onlineBloqueadoPorPsn = false;
        PlayerProgreso.instance.onlineBloqueadoPorNuevoParche = false;
        PlayerProgreso.instance.onlineBloqueadoPorNoInternet = false;
        PlayerProgreso.instance.onlineBloqueadoPorPsnPlus = false;
        PlayerProgreso.instance.datosPs4Obtenidos = true;

        if (m_ControladorMenu.estadoOnline != ControladorMenu.EstadoOnline.Activo || !PlayerProgreso.instance.leaderBoardsPermitidos || PlayerProgreso.instance.onlineBloqueadoPorPsnPlus || PlayerProgreso.instance.onlineBloqueadoPorPsn || PlayerProgreso.instance.onlineBloqueadoPorNoInternet)
        {
            if (m_ControladorMenu.infoEstadoOnline != null && m_ControladorMenu.infoEstadoOnline.Length > 0)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, m_ControladorMenu.infoEstadoOnline);
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorNoInternet || (Config.plataforma != GameManager.PlataformaJuego.PS4 && Application.internetReachability == NetworkReachability.NotReachable))
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoInternet");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorNuevoParche)
            {

                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoPSNPorParche");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorPsn)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoPSN");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorPsnPlus)
            {
                PonerTiendaPlus();
                return;
            }
            else if (m_ControladorMenu.estadoOnline == ControladorMenu.EstadoOnline.ActualizacionNecesaria)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ActualizacionNecesaria, "");
                return;
            }
        }       
        
        // The event needs the server data, and without it the press does nothing, with no message
        // shown.
        if (!infoServidor.datosObtenidosOk)
        {
            return;
        }
        Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.EventoOnline;
        // A non-empty status message must be confirmed first. tipoJuego = 0 makes
        // CerrarAdvertenciaOnline continue the event path after the popup.
        if (m_ControladorMenu.infoEstadoOnline != null && m_ControladorMenu.infoEstadoOnline.Length > 0)
        {
            tipoJuego = 0;
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ConfirmarInfoOnline, m_ControladorMenu.infoEstadoOnline);
        }
        else
        {
            infoServidor.IniciarPartidaEvento();
            infoServidor.JugadorEntrandoEnEventoDiario();
            StartCoroutine(DestruirGameManagerYCargarInicio());
        }
    }

    /// <summary>
    /// Blocks the three start buttons while true. PonerNuestroMensajeDeNoPsPlus and OnDisable reset
    /// it to false.
    /// </summary>
    bool estaCargandoLaTienda = false;
    /// <summary>
    /// Set when a digit is typed by key or button. Return in Update joins only when this is true.
    /// </summary>
    bool numerosPuestosManualmente = false;

    /// <summary>
    /// Continues the mode that was paused for the confirmation popup: 0 is the daily event, 1 is
    /// quick race, 2 opens the friends panel. Any other value does nothing.
    /// </summary>
    public void CerrarAdvertenciaOnline()
    {
        switch (tipoJuego)
        {
            case 0:
                infoServidor.IniciarPartidaEvento();
                infoServidor.JugadorEntrandoEnEventoDiario();
                StartCoroutine(DestruirGameManagerYCargarInicio());
                break;
            case 1:
                SetearCarreraRapida(1);
                break;
            case 2:
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionCerrarPantallaConAmigos);
                m_ControladorMenu.CerrarPopUp();
                panelPrincipalOnline.SetActive(false);
                AnimacionDeEntrada((int)eMenusProgreso.Amigos);

                // Once the entry animation has had time to start, the friends panel is switched
                // off and on again.
                StartCoroutine(ReactivarPantalla());

                // Shows the player's current PUN version as the room number that friends must
                // type.
                textoIdDeLaSala.text = PlayerProgreso.instance.versionPun.ToString();
                UnityEngine.Debug.Log(textoIdDeLaSala.text);
                break;

        }

    }


    IEnumerator ReactivarPantalla()
    {
        
        yield return WaitsForCorutines.dameEspera(0.6f);
        panelConAmigos.SetActive(false);
        panelConAmigos.SetActive(true);

    }

    string[] nombresEventos;
    /// <summary>
    /// Stops AccionBotonUnirse from running twice. It is reset in Inicializar and when the typed id
    /// is too short.
    /// </summary>
    bool unirseLlamado = false;
    public GameObject barraAzulEventoDiario;
    public GameObject barraAzulCarreraRapida;



    public Text personasEsperandoEventoDiario;
    public Text personasEsperandoCarreraRapida;

    /// <summary>
    /// Handle of the running CuentaAtrasEvento, kept so that CerrarPantalla can stop it.
    /// </summary>
    Coroutine corutineCuentaAtras;

    public GameObject fondoComun;
    /// <summary>
    /// On iOS this stays true for 0.8 s after the screen is enabled, and
    /// AccionBotonAbrirLeaderboard ignores presses during that time.
    /// </summary>
    bool abriendoPanel = false;
    /// <summary>
    /// Starts a public quick race. It uses the same pre-checks as the event button but does not
    /// require server event data. tipoJuego = 1 is set when confirmation is needed. Otherwise
    /// SetearCarreraRapida(1) runs, so every public quick race uses PUN version 1.
    /// </summary>
    public void ACcionBotonIniciarCarreraRapida()
    {
        if (estaCargandoLaTienda) return;
        Config.modoAmigoOnline = false;
        PlayerProgreso.instance.leaderBoardsPermitidos = true;
        PlayerProgreso.instance.onlineBloqueadoPorPsn = false;
        PlayerProgreso.instance.onlineBloqueadoPorNuevoParche = false;
        PlayerProgreso.instance.onlineBloqueadoPorNoInternet = false;
        PlayerProgreso.instance.onlineBloqueadoPorPsnPlus = false;
        PlayerProgreso.instance.datosPs4Obtenidos = true;
        if (m_ControladorMenu.estadoOnline != ControladorMenu.EstadoOnline.Activo || !PlayerProgreso.instance.leaderBoardsPermitidos || PlayerProgreso.instance.onlineBloqueadoPorPsnPlus || PlayerProgreso.instance.onlineBloqueadoPorPsn || PlayerProgreso.instance.onlineBloqueadoPorNoInternet)
        {
            if (m_ControladorMenu.infoEstadoOnline != null && m_ControladorMenu.infoEstadoOnline.Length > 0)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, m_ControladorMenu.infoEstadoOnline);
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorNoInternet || (Config.plataforma != GameManager.PlataformaJuego.PS4 && Application.internetReachability == NetworkReachability.NotReachable))
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoInternet");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorNuevoParche)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoPSNPorParche");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorPsn)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoPSN");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorPsnPlus)
            {
                PonerTiendaPlus();
                return;
            }
            else if (m_ControladorMenu.estadoOnline == ControladorMenu.EstadoOnline.ActualizacionNecesaria)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ActualizacionNecesaria, "");
                return;
            }
        }
        Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraRapidaOnline;
        if (m_ControladorMenu.infoEstadoOnline != null && m_ControladorMenu.infoEstadoOnline.Length > 0)
        {
            tipoJuego = 1;
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ConfirmarInfoOnline, m_ControladorMenu.infoEstadoOnline);
        }
        else
        {
            SetearCarreraRapida(1);

        }
    }

    /// <summary>
    /// Digits typed for a friend's room, at most 5 characters. AccionIntroducirElId keeps
    /// ManagerMenu.idOnlineConAmigos in step with it.
    /// </summary>
    private string numeroPun = "";

    /// <summary>
    /// Opens the friends panel after the same online pre-checks. sinHacerSalida = true hides the
    /// main panel instantly instead of animating it out; AbrirPantalla passes true. When
    /// confirmation is needed, tipoJuego = 2 and CerrarAdvertenciaOnline opens the panel later.
    /// </summary>
    public void ACcionBotonIniciarCarreraConAmigos(bool sinHacerSalida = false)
    {
        if (estaCargandoLaTienda) return;
        PlayerProgreso.instance.leaderBoardsPermitidos = true;
        PlayerProgreso.instance.onlineBloqueadoPorPsn = false;
        PlayerProgreso.instance.onlineBloqueadoPorNuevoParche = false;
        PlayerProgreso.instance.onlineBloqueadoPorNoInternet = false;
        PlayerProgreso.instance.onlineBloqueadoPorPsnPlus = false;
        PlayerProgreso.instance.datosPs4Obtenidos = true;
        if (m_ControladorMenu.estadoOnline != ControladorMenu.EstadoOnline.Activo || !PlayerProgreso.instance.leaderBoardsPermitidos || PlayerProgreso.instance.onlineBloqueadoPorPsnPlus || PlayerProgreso.instance.onlineBloqueadoPorPsn || PlayerProgreso.instance.onlineBloqueadoPorNoInternet)
        {
            if (m_ControladorMenu.infoEstadoOnline != null && m_ControladorMenu.infoEstadoOnline.Length > 0)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, m_ControladorMenu.infoEstadoOnline);
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorNoInternet || (Config.plataforma != GameManager.PlataformaJuego.PS4 && Application.internetReachability == NetworkReachability.NotReachable))
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoInternet");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorNuevoParche)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoPSNPorParche");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorPsn)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoPSN");
                return;
            }
            else if (PlayerProgreso.instance.onlineBloqueadoPorPsnPlus)
            {
                PonerTiendaPlus();
                return;
            }
            else if (m_ControladorMenu.estadoOnline == ControladorMenu.EstadoOnline.ActualizacionNecesaria)
            {
                m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ActualizacionNecesaria, "");
                return;
            }
        }
        Config.modoDeCarreraOnline = Config.TipoDeCarreraOnline.CarreraConAmigosOnline;
        if (m_ControladorMenu.infoEstadoOnline != null && m_ControladorMenu.infoEstadoOnline.Length > 0)
        {
            tipoJuego = 2;
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ConfirmarInfoOnline, m_ControladorMenu.infoEstadoOnline);
        }
        else
        {
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionCerrarPantallaConAmigos);

            if (!sinHacerSalida)
            {
                AnimacionDeSalida((int)eMenusProgreso.Principal);
            }
            else
            {
                panelPrincipalOnline.SetActive(false);
            }
                AnimacionDeEntrada((int)eMenusProgreso.Amigos);

            // Shows the player's own PUN version as the room number to share.
            textoIdDeLaSala.text = PlayerProgreso.instance.versionPun.ToString();
            UnityEngine.Debug.Log(textoIdDeLaSala.text);
        }

        // With keyboard or menu-key navigation, PonerBotonEnFoco switches on a deep child of the
        // friends panel after the entry animation. This also happens on the confirmation path.
        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            StartCoroutine(PonerBotonEnFoco());

        }
        
    }


    /// <summary>
    /// Waits 0.6 s and then activates a child found by index path under the friends panel. Changing
    /// the order of those children changes which object is switched on.
    /// </summary>
    IEnumerator PonerBotonEnFoco()
    {
        yield return new WaitForSeconds(0.6f);
        panelConAmigos.transform.GetChild(2).GetChild(0).GetChild(2).GetChild(0).GetChild(1).gameObject.SetActive(true);
    }

    private void PonerTiendaPlus()
    {
        StartCoroutine(PonerNuestroMensajeDeNoPsPlus());
    }

    /// <summary>
    /// Shows the missing-subscription message after 0.2 s and releases the store lock.
    /// </summary>
    IEnumerator PonerNuestroMensajeDeNoPsPlus()
    {
        yield return WaitsForCorutines.dameEspera(0.2f);
        estaCargandoLaTienda = false;
        m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Proximamente, "#NoPSNPlus");
    }

    /// <summary>
    /// Sets how many players a race needs before it starts, and highlights that label in yellow.
    /// Label index = num - 2, so num = 2 uses label 0 and num = 8 uses label 6. textosNumMaxPlayers
    /// must therefore hold at least num - 1 labels.
    /// </summary>
    public void AccionMaxNumPlayersOnline(int num)
    {
        Config.kJugadoresParaComenzarPartida = num;
        foreach (TextMeshProUGUI texto in textosNumMaxPlayers)
        {
            texto.color = Color.white;
        }

        textosNumMaxPlayers[num - 2].color = Color.yellow;
    }

    /// <summary>
    /// Edits the friend room number one digit at a time. "0" acts as delete and removes the last
    /// digit. Any other string is appended while fewer than 5 characters are held. Example: the
    /// buffer "1234" plus "5" gives "12345" and id 12345; a further "0" gives "1234". Emptying the
    /// buffer shows the placeholder and sets the id to 0.
    /// </summary>
    public void AccionIntroducirElId(string num)
    {
        UnityEngine.Debug.Log(numeroPun);
        if (num == "0")
        {
            if (numeroPun.Length > 0)
                numeroPun = numeroPun.Remove(numeroPun.Length - 1);
            if (numeroPun.Length == 0)
            {
                textoIdDelAmigo.text = "______";
                ManagerMenu.instance.idOnlineConAmigos = 0;
                return;
            }
        }
        else
        {
            if (numeroPun.Length < 5)
            {
                numeroPun += num;
                numerosPuestosManualmente = true;
            }
        }



        textoIdDelAmigo.text = numeroPun;

        // TryParse writes straight into the shared id, and any text that fails to parse leaves the
        // id at 0.
        int.TryParse(numeroPun, out ManagerMenu.instance.idOnlineConAmigos);
    }

    /// <summary>
    /// Joins a friend's room. Ids below 10 only show the invalid-id popup. A valid id becomes the
    /// PUN version with the joining flag set, is saved to both prefs keys for later restores, and
    /// is passed to SetearCarreraRapida as the version.
    /// </summary>
    public void AccionBotonUnirse()
    {
        if (unirseLlamado) return;

        if (ManagerMenu.instance.idOnlineConAmigos < 10)
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.IdAmigoOnline, "");
            unirseLlamado = false;

            return;
        }
        AnimacionDeSalida((int)eMenusProgreso.Amigos);
        Config.modoAmigoOnline = true;
        // Tournament points start again from zero for the new room.
        PlayerProgreso.instance.numeroDePuntosEnElTorneo = 0;
        PlayerProgreso.instance.versionPunArcade = ManagerMenu.instance.idOnlineConAmigos;
        PlayerProgreso.instance.versionPun = ManagerMenu.instance.idOnlineConAmigos;
        PlayerProgreso.instance.versionPunArcadeCliente = true;
        
        PlayerPrefs.SetInt("ultimaSalaUnida", ManagerMenu.instance.idOnlineConAmigos);
        PlayerPrefs.SetInt("punArcade", ManagerMenu.instance.idOnlineConAmigos);

        SetearCarreraRapida(ManagerMenu.instance.idOnlineConAmigos);

        unirseLlamado = true;

    }

    /// <summary>
    /// Hosts a friends room using the player's current PUN version. Viveport and Demo builds only
    /// show their own popup. Otherwise the version is saved as both the arcade room and the last
    /// joined room, friend mode is switched on, and the menu moves to the CarreraRapida state.
    /// </summary>
    public void AccionBotonCrear()
    {
        
        if (Config.monetizacion == Config.Monetizacion.Viveport)
        {
            m_ControladorMenu.mensajePopUp.gameObject.SetActive(true);
            m_ControladorMenu.mensajePopUp.SetMensajePopUp(ControladorMensajePopUp.TiposMensaje.MensajeVivePort, "#ConAmigosVivePort");
            return;
        }
        else if (Config.monetizacion == Config.Monetizacion.Demo)
        {
            m_ControladorMenu.mensajePopUp.gameObject.SetActive(true);
            m_ControladorMenu.mensajePopUp.SetMensajePopUp(ControladorMensajePopUp.TiposMensaje.MensajeDemo, "#mensajeDemoJugarAmigos");
            return;
        }

        PhotonNetwork.AplicarVersionPUN(PlayerProgreso.instance.versionPun);
        PlayerProgreso.instance.versionPunArcade = PlayerProgreso.instance.versionPun;
        PlayerProgreso.instance.versionPunArcadeCliente = false;
        PlayerPrefs.SetInt("punArcade", PlayerProgreso.instance.versionPunArcade);
        PlayerPrefs.SetInt("ultimaSalaUnida", PlayerProgreso.instance.versionPunArcade);
        Config.modoAmigoOnline = true;
        AnimacionDeSalida((int)eMenusProgreso.Amigos);
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.CarreraRapida);

    }

    /// <summary>
    /// Opens the leaderboard for event index copa, which must be a valid index into
    /// eventosActuales. The table's and the top bar's close actions are both rebound to
    /// AccionBotonCerrarLeaderboard. Only the text before the first '~' in the event name is shown
    /// as the table title.
    /// </summary>
    public void AccionBotonAbrirLeaderboard(int copa)
    {
        if (abriendoPanel) return;

        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarLeaderboard);
        tablaLeaderboards.accionBotonCerrar.RemoveAllListeners();
        tablaLeaderboards.accionBotonCerrar.AddListener(AccionBotonCerrarLeaderboard);

        m_ControladorMenu.barraSuperior.gameObject.SetActive(false);
        tablaLeaderboards.gameObject.SetActive(true);

        string[] nom = infoServidor.infoServidor.eventosActuales[copa].nombreEvento.Split('~');
        tablaLeaderboards.AbrirTabla(infoServidor.infoServidor.eventosActuales[copa].idEvento, nom[0], true);

    }

    /// <summary>
    /// Closes the leaderboard, restores the top bar and its close action, and gives focus back to
    /// the start button of the main panel when the menu is driven by keys.
    /// </summary>
    public void AccionBotonCerrarLeaderboard()
    {
        m_ControladorMenu.barraSuperior.gameObject.SetActive(true);
        tablaLeaderboards.gameObject.SetActive(false);

        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaProgresoOnline);

        if (Config.inputMenu == Config.InputEnMenu.Teclas)
        {
            m_ControladorBotones.pantallaActual = m_PantallaBotones;
            m_ControladorBotones.SetBotonActivo(m_PantallaBotones.botonInicial, false);
        }

    }
    /// <summary>
    /// Records which mode is waiting for the confirmation popup: 0 is the event, 1 is quick race, 2
    /// is friends.
    /// </summary>
    private int tipoJuego = 0;
    /// <summary>
    /// Prepares the static Config for an online quick race in the slot numeroActualDeCarrera - 1,
    /// which must be at least 1. It enables power-up types 0 to 8 with fusions, applies versionPun
    /// to Photon, picks a random circuit, and uses 7 AIs, 8 players and lap count -1 in all 4
    /// slots.
    /// </summary>
    private void SetearCarreraRapida(int versionPun)
    {
        List<Powerup.TipoPowerup> fusioinesActivas;
        fusioinesActivas = new List<Powerup.TipoPowerup>();
        for (int i = 0; i < 9; i++)
        {
            fusioinesActivas.Add((Powerup.TipoPowerup)i);
        }
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[fusioinesActivas.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = fusioinesActivas.ToArray();
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;
        PhotonNetwork.AplicarVersionPUN(versionPun);

        Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;

        int n = 1;

        // The int overload of Random.Range excludes the upper bound, so n is between 1 and Length
        // - 1 and the index n - 1 is between 0 and Length - 2. Example: with 5 circuits, indices 0
        // to 3 can be chosen.
        n = UnityEngine.Random.Range(1, m_ControladorMenu.infoCircuitos.Length);

        Config.circuito[Config.numeroActualDeCarrera - 1] = m_ControladorMenu.infoCircuitos[n - 1].nombreDeMiEscena;
        Config.cantidadDeIAs = 7;
        Config.kJugadoresParaComenzarPartida = 8;
        Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;

        for (int i = 0; i < 4; i++)
        {
            Config.numeroVueltas[i] = -1;
        }

        // AI difficulty follows the player's rank. Ranks up to 10 give normal (1), 11 to 20 give
        // difficult (2), and higher ranks give professional (3). Example: rank 15 gives
        // DIFICULTAD_DIFICIL and dificultadActual 2.
        if (PlayerProgreso.instance.GetRango() <= 10)
        {
            Config.dificultadIA = Config.DIFICULTAD_NORMAl;
            PlayerProgreso.instance.dificultadActual = 1;
        }
        else
        if (PlayerProgreso.instance.GetRango() <= 20)
        {
            Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
            PlayerProgreso.instance.dificultadActual = 2;
        }
        else
        {
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
            PlayerProgreso.instance.dificultadActual = 3;
        }

        // The chosen difficulty is stored persistently as the starting value.
        PersistentDataManager.SetFloat("valorInicialDificultad", Config.dificultadIA);

        infoServidor.JugadorEntrandoEnCarreraRapida();
        StartCoroutine(DestruirGameManagerYCargarInicio());
    }

    /// <summary>
    /// Builds the same race setup as SetearCarreraRapida, with these differences: a fixed circuit,
    /// the player's own PUN version, no change to the player count, the server is not notified, and
    /// the online wait time is copied into the GameManager.
    /// </summary>
    private void SetearCarreraConAmigos()
    {
        List<Powerup.TipoPowerup> fusioinesActivas;
        fusioinesActivas = new List<Powerup.TipoPowerup>();
        for (int i = 0; i < 9; i++)
        {
            fusioinesActivas.Add((Powerup.TipoPowerup)i);
        }
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[fusioinesActivas.Count];
        Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = fusioinesActivas.ToArray();
        Config.carreraConFusiones[Config.numeroActualDeCarrera - 1] = true;

        PhotonNetwork.AplicarVersionPUN(PlayerProgreso.instance.versionPun);

        Config.modoDeJuego = Config.ModosDeJuego.carreraOnline;

        Config.circuito[Config.numeroActualDeCarrera - 1] = "05_Catalunya_MD";
        Config.cantidadDeIAs = 7;
        Debugs.kForzarEnemigo = TrampasPistas.Especiales.ninguno;

        for (int i = 0; i < 4; i++)
        {
            Config.numeroVueltas[i] = -1;
        }

        if (PlayerProgreso.instance.GetRango() <= 10)
        {
            Config.dificultadIA = Config.DIFICULTAD_NORMAl;
            PlayerProgreso.instance.dificultadActual = 1;
        }
        else
        if (PlayerProgreso.instance.GetRango() <= 20)
        {
            Config.dificultadIA = Config.DIFICULTAD_DIFICIL;
            PlayerProgreso.instance.dificultadActual = 2;
        }
        else
        {
            Config.dificultadIA = Config.DIFICULTAD_PROFESIONAL;
            PlayerProgreso.instance.dificultadActual = 3;
        }

        PersistentDataManager.SetFloat("valorInicialDificultad", Config.dificultadIA);
        GameManager.instance.tiempoEsperaOnline = Config.tiempoMaxEsperaOnline;
        StartCoroutine(DestruirGameManagerYCargarInicio());
    }
    public void EmpezarDesdeTutorialDerrape()
    {
        StartCoroutine(DestruirGameManagerYCargarInicio());
    }

    /// <summary>
    /// Shows the first pending popup from this chain and stops there: the microphone notice (once
    /// ever), then the LIV notice (once per session), then the drift tutorial, then the throw
    /// tutorial. None of the popup branches loads anything. Only when no popup is due does it
    /// disconnect Photon, fade to black and wait 1 s, destroy the GameManager and ManagerSonidos
    /// objects, wait another 1 s and load "Inicio".
    /// </summary>
    IEnumerator DestruirGameManagerYCargarInicio()
    {
        PlayerProgreso.instance.ultimoModoJugado = ControladorMenu.EstadosMenu.ModoOnline;

        if (!PlayerProgreso.instance.ugmRestriction && PersistentDataManager.GetInt("MensajeMicroPermitido", 0) == 0)
        {
            PersistentDataManager.SetInt("MensajeMicroPermitido", 1);

            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.AceptarMicro, "");
        }
        else if (!PlayerProgreso.instance.mensajeLIVMostrado && PlayerProgreso.instance.tengoLIVActivado)
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.liv, "");
            PlayerProgreso.instance.mensajeLIVMostrado = true;
        }
        else
        if (PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) != 1 && PersistentDataManager.GetInt("haHechoTutorial", 0) > 1 && PersistentDataManager.GetInt("PantallaTutorialEnMenuDerrapev2", 0) == 0 && Config.plataforma != GameManager.PlataformaJuego.Ios)
        {
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialDerrape, "");
        }
        else
        if (Config.mostrarTutorialLanzarAlVolverDeCarrera && PersistentDataManager.GetInt("haHechoTutorialLevantarMano", 0) == 0 && Config.plataforma != GameManager.PlataformaJuego.Ios)
        {
            PersistentDataManager.SetInt("haHechoTutorialLevantarMano", 1);
            Config.mostrarTutorialLanzarAlVolverDeCarrera = false;
            m_ControladorMenu.MostrarPopUp(ControladorMensajePopUp.TiposMensaje.TutorialLevantarMano, "");
        }
        else
        {
            PhotonNetwork.Desconectarse();
            // Sets the race upgrade percentage from the level of the player's saved personal car,
            // which is looked up by its Coches enum name.
            Config.porcentajeMejoraDeCochePlayer = PlayerProgreso.instance.NivelDelCoche(PlayerProgreso.instance.NumeroDeCocheConEsteNombre(((Coches)PersistentDataManager.GetInt("CochePersonal", 0)).ToString()));
            ManagerMenu.instance.camaraMenuUI.enabled = false;
            ManagerMenu.instance.camaraMenuCoches.enabled = false;
            LoadingCamera.instance.ActivarCamaraNegraAsync(1f);

            yield return WaitsForCorutines.dameEspera(1f);
            if (GameManager.instance)
            {
                Destroy(GameManager.instance.gameObject);
            }
            if (ManagerSonidos.instance)
            {
                Destroy(ManagerSonidos.instance.gameObject);
            }

            yield return WaitsForCorutines.dameEspera(1f);
            LoadingCamera.instance.CargarEscena("Inicio", false);
        }
    }

    /// <summary>
    /// Runs when the server info arrives. When the data is valid and event 2 has a name, each
    /// event's name is split at the first '~': the text before it is the display name, and the text
    /// after it goes into ni. The panels are switched to ON, and each picture comes from the server
    /// images when the event id contains '~' and from Resources/ImagenesEventos/&lt;id&gt;
    /// otherwise. Every event name must contain '~'. The loop writes to 3 fixed slots, so
    /// eventosActuales must hold exactly 3 events.
    /// </summary>
    private void SetInfoEvento()
    {
        if (infoServidor.datosObtenidosOk && infoServidor.infoServidor.eventosActuales[2].nombreEvento != null)
        {
            nombresEventos = new string[3];
            string[] ni = new string[3];
            for (int i = 0; i < infoServidor.infoServidor.eventosActuales.Length; i++)
            {
                ControlInfoServidor.EventoCarrera evn = infoServidor.infoServidor.eventosActuales[i];
                int n = evn.nombreEvento.IndexOf("~");
                nombresEventos[i] = evn.nombreEvento.Substring(0, n);
                ni[i] = evn.nombreEvento.Substring(n + 1, evn.nombreEvento.Length - (n + 1));
                panelEventoDiarioAEncenderAlEncontrarServidor.SetActive(true);
                panelEventoDiarioAApagarAlEncontrarServidor.SetActive(false);
                // The countdown always follows event 0, whichever event the loop is processing.
                segundosRestantesSiguienteEvento = infoServidor.infoServidor.eventosActuales[0].segundosRestantesEvento;
                if (evn.idEvento.Contains("~"))
                {
                    imagenEvento[i].texture = infoServidor.imagenDeServer[i];
                }
                else
                {
                    imagenEvento[i].texture = Resources.Load<Texture>("ImagenesEventos/" + evn.idEvento);
                }
            }

            txt_NombreEvento.text = LanguageManager.instance.DameTexto("#DAILYEVENT", txt_NombreEvento, false, true);
            // The description lists the three names as "A, B and C", with the localized "and"
            // between the last two.
            txt_DescripcionEvento.text = LanguageManager.instance.DameTexto("#DailyEventDescription") + nombresEventos[0] + ", " + nombresEventos[1] + " " + LanguageManager.instance.DameTexto("#And") + " " + nombresEventos[2];
        }
        else
        {
            panelEventoDiarioAEncenderAlEncontrarServidor.SetActive(false);
            panelEventoDiarioAApagarAlEncontrarServidor.SetActive(true);
        }

    }



    /// <summary>
    /// Works out the time left as the reported seconds minus the time elapsed since the request.
    /// Example: 3600 s reported 600 s ago leaves 3000 s, which starts the countdown. A result of
    /// zero or less asks the server again. The method removes itself as a listener first, so a
    /// later info arrival does not run it twice.
    /// </summary>
    private void SetTimerEvento()
    {
        float tiempoRestante = segundosRestantesSiguienteEvento - (Time.time - infoServidor.infoServidor.tiempoQuePediLaInfo);
        

        infoServidor.onInfoConseguida.RemoveListener(SetTimerEvento);

        if (tiempoRestante <= 0)
        {
            PedirInfo();
        }
        else
        {
            corutineCuentaAtras = StartCoroutine(CuentaAtrasEvento(tiempoRestante));
        }
    }

    public void PedirInfo()
    {   
        StartCoroutine(PedirAInfoServidorQuePidaInfo());
    }

    /// <summary>
    /// When data already exists, the request waits a random whole number of seconds from 0 to 29
    /// first. It then asks ControlInfoServidor for fresh info and registers SetTimerEvento, which
    /// unregisters itself when it runs.
    /// </summary>
    IEnumerator PedirAInfoServidorQuePidaInfo()
    {
        float tiempo = 0;

        tiempo = UnityEngine.Random.Range(0, 30);
        UnityEngine.Debug.Log(tiempo);
        if (infoServidor.datosObtenidosOk)
        {
            yield return new WaitForSeconds(tiempo);
        }
        infoServidor.PedirInfoServidor();
        infoServidor.onInfoConseguida.AddListener(SetTimerEvento);

    }
    
    /// <summary>
    /// Schedules the next refresh for 1800 s after the last request. Example: if the request was
    /// made 300 s ago, it waits 1500 s. Without data it requests straight away.
    /// </summary>
    IEnumerator PedirInfoCadaMediaHora()
    {
        float tiempo = 1800 - (Time.time - infoServidor.infoServidor.tiempoQuePediLaInfo);

        if (infoServidor.datosObtenidosOk)
        {
            yield return new WaitForSeconds(tiempo);
        }
        StartCoroutine(PedirAInfoServidorQuePidaInfo());

    }

    void LlamarAlServidorPorElNumeroDeJugadoresOnline()
    {
        infoServidor.PedirNumeroJugadoresOnline();
    }

    /// <summary>
    /// datosJugadoresOnline[1] is the number of players waiting for the daily event and [0] the
    /// number for quick race, and both must parse as integers. A label is changed only when its
    /// count is non-zero. The label's current text must have at least five space-separated words,
    /// because words 3 and 4 are replaced before the text is rebuilt from the localized prefix, the
    /// count and the singular or plural word. Example: "1" uses the singular word and "7" the
    /// plural one.
    /// </summary>
    void MostrarNumeroDeJugadoresOnline()
    {
        if (int.Parse(infoServidor.datosJugadoresOnline[1]) != 0)
        {
            personasEsperandoEventoDiario.gameObject.SetActive(true);
            barraAzulEventoDiario.SetActive(true);

            string[] palabras = personasEsperandoEventoDiario.text.Split(' ');

            palabras[3] = infoServidor.datosJugadoresOnline[1];

            if (int.Parse(infoServidor.datosJugadoresOnline[1]) == 1)
            {
                palabras[4] = LanguageManager.instance.DameTexto("#PlayerWarmUpSingular");
            }
            else
            {
                palabras[4] = LanguageManager.instance.DameTexto("#PlayerWarmUpPlural");
            }

            string concatenar = LanguageManager.instance.DameTexto("#TextoPlayersEnWarmUp") + " " + palabras[3] + " " + palabras[4];
            personasEsperandoEventoDiario.text = concatenar;
        }
        if (int.Parse(infoServidor.datosJugadoresOnline[0]) != 0)
        {
            personasEsperandoCarreraRapida.gameObject.SetActive(true);
            barraAzulCarreraRapida.SetActive(true);

            string[] palabras = personasEsperandoCarreraRapida.text.Split(' ');

            palabras[3] = infoServidor.datosJugadoresOnline[0];

            if (int.Parse(infoServidor.datosJugadoresOnline[0]) == 1)
            {
                palabras[4] = LanguageManager.instance.DameTexto("#PlayerWarmUpSingular");
            }
            else
            {
                palabras[4] = LanguageManager.instance.DameTexto("#PlayerWarmUpPlural");
            }

            string concatenar = LanguageManager.instance.DameTexto("#TextoPlayersEnWarmUp") + " " + palabras[3] + " " + palabras[4];
            personasEsperandoCarreraRapida.text = concatenar;
        }
    }
    /// <summary>
    /// Shows the time left as hh:mm:ss once per second, starting from segundos and going down by 1
    /// each tick. TimeSpan.Hours drops whole days. Example: 3725.4 s is shown as 01h:02m:05s. When
    /// the count reaches 0, the stored value is set to 0, so SetTimerEvento sees no time left and
    /// requests new info.
    /// </summary>
    IEnumerator CuentaAtrasEvento(float segundos)
    {
        float segundosRestantes = segundos;

        // A do-while, so at least one value is shown even when segundos is 1 or less.
        do
        {
            TimeSpan tiempoTimeSpan = TimeSpan.FromSeconds(segundosRestantes);
            string textoTiempo = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", tiempoTimeSpan.Hours, tiempoTimeSpan.Minutes, tiempoTimeSpan.Seconds);
            txt_TiempoRestante.text = textoTiempo;
            yield return espera1;
            segundosRestantes--;
        } while (segundosRestantes > 0);
        segundosRestantesSiguienteEvento = 0;
        SetTimerEvento();
    }

    /// <summary>
    /// Each time the screen is enabled it starts the half-hourly refresh and sets the event texts
    /// from data already received, if there is any. On iOS it also blocks leaderboard presses for
    /// 0.8 s.
    /// </summary>
    private void OnEnable()
    {
        fondoComun.SetActive(true);
        StartCoroutine(PedirInfoCadaMediaHora());

        if (infoServidor.datosObtenidosOk)
        {
            txt_NombreEvento.text = LanguageManager.instance.DameTexto("#DAILYEVENT", txt_NombreEvento, false, true);
            // Uses the names that SetInfoEvento stored, so that method must have run with valid
            // data before this line.
            txt_DescripcionEvento.text = LanguageManager.instance.DameTexto("#DailyEventDescription") + nombresEventos[0] + ", " + nombresEventos[1] + " " + LanguageManager.instance.DameTexto("#And") + " " + nombresEventos[2];
        }
        else
        {
            txt_NombreEventoOFF.text = LanguageManager.instance.DameTexto("#DAILYEVENT");
        }

        if (Config.plataforma == GameManager.PlataformaJuego.Ios)
        {
            abriendoPanel = true;
            StopCoroutine(tiempoEsperaAbriendoPanel());
            StartCoroutine(tiempoEsperaAbriendoPanel());
        }

    }

    IEnumerator tiempoEsperaAbriendoPanel()
    {
        yield return WaitsForCorutines.dameEspera(0.8f);
        abriendoPanel = false;
    }

    public GameObject botonAmigosConFocus_con;
    public GameObject botonAmigosSinFocus_con;
    public GameObject botonAmigos_check;
    public GameObject botonCarreraRapidaConFocus_con;
    public GameObject botonCarreraRapidaSinFocus_con;
    public GameObject botonCarreraRapida_check;
    public GameObject botonEventoConFocus_con;
    public GameObject botonEventoSinFocus_con;
    public GameObject botonEvento_check;

    /// <summary>
    /// The data-ready state from the previous frame. It lets Update refresh the event buttons and
    /// texts once, on the frame the data turns ready.
    /// </summary>
    bool anteriorDatosObtenidosDeServidor = false;
    float tiempoGirando;
    float tiempoCheck;

    /// <summary>
    /// Every frame, Update sets which event buttons are visible and handles the friend-room
    /// keyboard input. After the player has entered an online race, all three buttons show their
    /// normal versions and hide the check. Before that, only the event button is switched,
    /// following the server data.
    /// </summary>
    private void Update()
    {
        if (PlayerProgreso.instance.heEntradoEnUnaCarreraOnline)
        {
            botonAmigosConFocus_con.SetActive(true);
            botonAmigosSinFocus_con.SetActive(true);
            botonAmigos_check.SetActive(false);

            botonCarreraRapidaConFocus_con.SetActive(true);
            botonCarreraRapidaSinFocus_con.SetActive(true);
            botonCarreraRapida_check.SetActive(false);

            botonEventoConFocus_con.SetActive(true);
            botonEventoSinFocus_con.SetActive(true);
            botonEvento_check.SetActive(false);
        }
        else
        {
            // Any exception in this block is discarded, and the previous-frame flag is then not
            // updated on that frame.
            try
            {
                if (!infoServidor.datosObtenidosOk)
                {
                    botonEventoConFocus_con.SetActive(false);
                    botonEventoSinFocus_con.SetActive(false);
                    botonEvento_check.SetActive(true);
                }
                else
                if (infoServidor.datosObtenidosOk && !anteriorDatosObtenidosDeServidor)
                {
                    botonEventoConFocus_con.SetActive(true);
                    botonEventoSinFocus_con.SetActive(true);
                    botonEvento_check.SetActive(false);

                    txt_NombreEvento.text = LanguageManager.instance.DameTexto("#DAILYEVENT", txt_NombreEvento, false, true);
                    txt_DescripcionEvento.text = LanguageManager.instance.DameTexto("#DailyEventDescription") + nombresEventos[0] + ", " + nombresEventos[1] + " " + LanguageManager.instance.DameTexto("#And") + " " + nombresEventos[2];
                }
                anteriorDatosObtenidosDeServidor = infoServidor.datosObtenidosOk;
            }
            catch
            {
            }
        }
        


        // Keys 1 to 9 type digits. Backspace sends "0", which AccionIntroducirElId treats as
        // delete, so no digit 0 can be typed from the keyboard.
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha1))
        {
            AccionIntroducirElId("1");
        }
        else
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha2))
        {
            AccionIntroducirElId("2");
        }
        else
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha3))
        {
            AccionIntroducirElId("3");
        }
        else
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha4))
        {
            AccionIntroducirElId("4");
        }
        else
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha5))
        {
            AccionIntroducirElId("5");
        }
        else
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha6))
        {
            AccionIntroducirElId("6");
        }
        else
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha7))
        {
            AccionIntroducirElId("7");
        }
        else
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha8))
        {
            AccionIntroducirElId("8");
        }
        else
        if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha9))
        {
            AccionIntroducirElId("9");
        }

        if (UnityEngine.Input.GetKeyDown(KeyCode.Backspace))
        {
            AccionIntroducirElId("0");
        }

        if (UnityEngine.Input.GetKeyDown(KeyCode.Return))
        {

            // Return joins only when the digits were typed by hand, all 5 are present (the buffer
            // holds at most 5, so Length > 4 means exactly 5) and focus is not on the top bar's
            // close button. Any other Return clears the typed-by-hand flag.
            if (numerosPuestosManualmente && numeroPun.Length > 4 && m_ControladorBotones.GetBotonActual() != m_ControladorMenu.barraSuperior.btn_Cerrar.GetComponent<BotonBase>())
            {
                AccionBotonUnirse();
            }
            else
            {
                numerosPuestosManualmente = false;
            }
        }


        if (Config.monetizacion == Config.Monetizacion.ArcadeVR && Input.GetKeyDown(KeyCode.R))
        {
            ResetearValores();
        }
    }

    /// <summary>
    /// On ArcadeVR, R clears both saved room numbers, goes back to host mode, generates a new own
    /// PUN version and shows it as the room number.
    /// </summary>
    private void ResetearValores()
    {
        PlayerProgreso.instance.versionPunArcade = -1;
        PlayerProgreso.instance.versionPunArcadeCliente = false;
        PlayerPrefs.SetInt("punArcade", -1);
        PlayerPrefs.SetInt("ultimaSalaUnida", -1);
        textoIdDelAmigo.text = "______";

        PlayerProgreso.instance.versionPunPropia = PhotonNetwork.GenerarVersionPUN();
        PlayerProgreso.instance.versionPun = PlayerProgreso.instance.versionPunPropia;
        textoIdDeLaSala.text = PlayerProgreso.instance.versionPun.ToString();


    }


    private void OnDisable()
    {
        estaCargandoLaTienda = false;
    }

    bool IniciarCarreraTorneo = false;

    /// <summary>
    /// Hides the missions panel and then starts the event race when IniciarCarreraTorneo is true,
    /// or the quick race otherwise.
    /// </summary>
    public void AccionBotonEmpezarCarreraOnline()
    {
        panelMisiones.SetActive(false);
        if (IniciarCarreraTorneo)
        {
            ACcionBotonIniciarCarreraEvento();
        }
        else
        {
            ACcionBotonIniciarCarreraRapida();
        }
    }
    bool misionesMostradas = false;
    /// <summary>
    /// Opens the missions panel. In Demo builds at rank 5 or higher it shows the rank-5 panel, and
    /// the top bar's close button starts the online race. Otherwise that button closes the panel.
    /// The main buttons screen is hidden while the panel is open.
    /// </summary>
    public void AbrirPanelMisiones()
    {
        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
        if (m_ControladorMenu.infoParaMenu.rangoActual >= 5 && Config.monetizacion == Config.Monetizacion.Demo)
        {
            panelInfoMisiones.SetActive(false);
            panelInfoRank5.SetActive(true);
            m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(AccionBotonEmpezarCarreraOnline);

        }
        else
        {
            m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(CerrarPanelMisiones);

        }
        misionesMostradas = true;
        m_PantallaBotones.gameObject.SetActive(false);
        StartCoroutine(AnimPantalla((int)eMenusProgreso.Misiones, true));
        ActualizarPanelMisiones();
    }

    /// <summary>
    /// Plays the missions exit animation, shows the main buttons again and gives the close button
    /// back the action that leaves the screen.
    /// </summary>
    public void CerrarPanelMisiones()
    {
        StartCoroutine(AnimPantalla((int)eMenusProgreso.Misiones, false));
        misionesMostradas = false;
        m_PantallaBotones.gameObject.SetActive(true);
        m_ControladorMenu.barraSuperior.accionBotonCerrar.RemoveAllListeners();
        m_ControladorMenu.barraSuperior.accionBotonCerrar.AddListener(AccionBotonCerrarPantallaProgresoOnline);
    }

    /// <summary>
    /// Opens the game's store page: in the browser on non-VR builds, in the Steam overlay on other
    /// non-Oculus builds, and through the controller's link-after-headset-removal call on Oculus.
    /// It then runs the close button's current action.
    /// </summary>
    public void AccionBotonComprarJuego()
    {
        if (Config.plataforma != GameManager.PlataformaJuego.Oculus)
        {
            if (Config.juegoSinVR)
            {
                Application.OpenURL("https://store.steampowered.com/app/1088950/Touring_Karts/");
            }
            else
            {
                Steamworks.SteamAPI.Init();
                Steamworks.SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/1088950/Touring_Karts/");
            }

        }
        else
        {
            m_ControladorMenu.AbrirLinkAlQuitarteElCasco("https://www.oculus.com/experiences/rift/2343958732291362/?locale=es_ES");

        }

        m_ControladorMenu.barraSuperior.accionBotonCerrar.Invoke();
    }

    /// <summary>
    /// Fills the missions panel. Example: with 300 of 1000 experience, " N " in the reach text
    /// becomes " 1000 ", the bar text reads "300/1000" and the fill is 0.3. Each mission key is its
    /// name with spaces removed and a '#' prefix. Every capital N in the localized result is
    /// replaced by the mission parameter.
    /// </summary>
    private void ActualizarPanelMisiones()
    {
        int expa = m_ControladorMenu.infoParaMenu.experienciaActual;
        int exps = m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
        string cadena = LanguageManager.instance.DameTexto("#Reach", textoAlcanzaExperiencia, false, false);
        cadena = cadena.Replace(" N ", " " + exps.ToString() + " ");
        textoAlcanzaExperiencia.text = cadena;
        textoExperienciaActual.text = expa + "/" + m_ControladorMenu.infoParaMenu.experienciaParaSiguienteNivel;
        fillBarraExperiencia.fillAmount = (float)expa / (float)exps;
        cadena = m_ControladorMenu.infoParaMenu.misionFacil;
        cadena = cadena.Replace(" ", "");
        cadena = LanguageManager.instance.DameTexto("#" + cadena, textoMision1, false, true);
        cadena = cadena.Replace("N", PlayerProgreso.instance.misionFacilQueMeTocaHacer.parametroN.ToString());
        textoMision1.text = cadena;
        cadena = m_ControladorMenu.infoParaMenu.misionDificil;
        cadena = cadena.Replace(" ", "");
        cadena = LanguageManager.instance.DameTexto("#" + cadena, textoMision2, false, true);
        cadena = cadena.Replace("N", PlayerProgreso.instance.misionDificilQueMeTocaHacer.parametroN.ToString());
        textoMision2.text = cadena;

        // The help button is shown only when that mission has help text, and the coin only when
        // the mission is completed but not collected.
        botonInfoMision1.SetActive(m_ControladorMenu.infoParaMenu.ayudaMisionFacil.Length > 0);
        botonInfoMision2.SetActive(m_ControladorMenu.infoParaMenu.ayudaMisionDificil.Length > 0);

        monedaMision1.SetActive(m_ControladorMenu.infoParaMenu.estadoMisionFacil == MisionActual.EstadoMision.completadaSinCobrar);
        monedaMision2.SetActive(m_ControladorMenu.infoParaMenu.estadoMisionDificil == MisionActual.EstadoMision.completadaSinCobrar);
        StartCoroutine(PonerBotonActivoInfoMision(expa, exps));
    }

    /// <summary>
    /// Waits 0.1 s so that activeInHierarchy reflects the panel just opened. When the experience
    /// bar is full, no coin is showing, a help button is visible and at least one mission is not
    /// yet collected, focus moves to the first visible help button.
    /// </summary>
    private IEnumerator PonerBotonActivoInfoMision(int xpa, int xps)
    {
        yield return new WaitForSeconds(0.1f);

        if (xpa == xps && !monedaMision1.activeInHierarchy && !monedaMision2.activeInHierarchy)
        {
            if (botonInfoMision1.activeInHierarchy || botonInfoMision2.activeInHierarchy)
            {
                if (m_ControladorMenu.infoParaMenu.estadoMisionFacil != MisionActual.EstadoMision.cobrada || m_ControladorMenu.infoParaMenu.estadoMisionDificil != MisionActual.EstadoMision.cobrada)
                {
                    if (botonInfoMision1.activeInHierarchy)
                    {
                        m_ControladorBotones.SetBotonActivo(botonInfoMision1.GetComponent<BotonOvaloGenerico>(), false);
                    }
                    else
                    if (botonInfoMision2.activeInHierarchy)
                    {
                        m_ControladorBotones.SetBotonActivo(botonInfoMision2.GetComponent<BotonOvaloGenerico>(), false);
                    }
                }
            }
        }
    }
}

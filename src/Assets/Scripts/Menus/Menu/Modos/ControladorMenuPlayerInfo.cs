/*
 * Drives the player profile screen of the menu. Inicializar looks up the child panels by hierarchy
 * path and fills in the name, plate, flag, play statistics and completion percentages from saved
 * data. AbrirPantalla then picks which sub-panel to show from pending flags on ControladorMenu.
 * Every switch goes through SetPantallaActual, which hides all panels and rebinds the top bar
 * close button, so the close action matches the panel being shown. The keyboard panel can also be
 * opened from other menu states, and the calling state is remembered for the way back.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ControladorMenuPlayerInfo : ControladorPantallaMenuBase
{
    public TextMeshProUGUI textoPorcentajeTrofeos;
    public TextMeshProUGUI textoPorcentajeAchievements;

    public TextMeshProUGUI txt_NombreJugador;
    public TextMeshProUGUI txt_MatriculaJugador;

    public ControladorMenu m_ControladorMenu;
    /// <summary>
    /// Sub-panels are resolved by child name in Inicializar, so renaming a child in the hierarchy
    /// makes the chained Find and GetComponent calls throw.
    /// </summary>
    private ControladorPanelTrofeos panelTrofeos;
    private GameObject panelMainInfo;
    private ControladorPanelTeclado panelTeclado;
    private ControladorPanelBanderas panelBanderas;
    private Image banderaActual;
    private ControladorPanelAchivements panelLogros;
    private GameObject fondoFicha;

    private TextMeshProUGUI txt_TiempoDeJuego;
    private TextMeshProUGUI txt_PartidasOffline;
    private TextMeshProUGUI txt_PartidasOnline;
    private TextMeshProUGUI txt_PartidasRapidas;

    public Sprite[] escuderias;
    public Image pilotoImg;

    /// <summary>
    /// Sub-panels that SetPantallaActual can show. pantallaActual holds the current one, which lets
    /// AccionBotonVolverAPantallaPrincipal know whether a flag choice must be saved.
    /// </summary>
    private enum PantallasInfo
    {
        pantallaPrincipal,
        nombreJugador,
        banderas,
        matricula,
        trofeos,
        logros
    }

    private PantallasInfo pantallaActual;
    private GameObject goPantallaActual;

    // Datos del jugador
    public string nombreJugador;
    public string matriculaJugador;

    /// <summary>
    /// The menu state that opened the keyboard from another screen;
    /// AccionBotonVolverAPantallaQueHaLLamadoAlTeclado returns to it.
    /// </summary>
    private ControladorMenu.EstadosMenu estadoAntesDelTeclado;
    [HideInInspector]
    public bool venimosDeOpciones;

    public GameObject fondoComun;

    public override void Inicializar()
    {
        m_ControladorMenu = transform.parent.GetComponent<ControladorMenu>();
        panelMainInfo = transform.Find("MainInfo").gameObject;
        panelTrofeos = transform.Find("Trofeos").GetComponent<ControladorPanelTrofeos>();
        // The trophy list is filled in offline mode here, but SetPantallaActual sets the mode
        // again each time trophies are shown.
        panelTrofeos.LlenarListaPistas(ControladorPanelTrofeos.ModoCopas.offline);
        panelTeclado = transform.Find("PanelTeclado").GetComponent<ControladorPanelTeclado>();
        panelTeclado.Inicializar();
        panelBanderas = transform.Find("Banderas").GetComponent<ControladorPanelBanderas>();
        panelLogros = transform.Find("Achivements").GetComponent<ControladorPanelAchivements>();
        panelLogros.Inicializar();
        fondoFicha = transform.Find("Fondo/FondoFichaPiloto").gameObject;

        banderaActual = panelMainInfo.transform.Find("Botones/Btn_Bandera/Textos/BanderaActual").GetComponent<Image>();
        // The flag name saved under MiPais selects a sprite from Resources/Flags320; with nothing
        // saved, the default name is used.
        string bandera = PersistentDataManager.GetString("MiPais", "flags_team_11");
        banderaActual.sprite = Resources.Load<Sprite>("Flags320/" + bandera);

        // Panel info de juego;
        txt_TiempoDeJuego = panelMainInfo.transform.Find("InfoJuego/Info/Txt_TiempodejuegoPlayer").GetComponent<TextMeshProUGUI>();
        // Statistics are read only here, so values saved later appear only after Inicializar runs
        // again.
        txt_TiempoDeJuego.text = PersistentDataManager.GetInt("MinutosDeJuegoTotales", 0).ToString();
        txt_PartidasOffline = panelMainInfo.transform.Find("InfoJuego/Info/Txt_PartidasOfflineJugadasPlayer").GetComponent<TextMeshProUGUI>();
        txt_PartidasOffline.text = PersistentDataManager.GetInt("PartidasOfflineJugadas", 0).ToString();
        txt_PartidasOnline = panelMainInfo.transform.Find("InfoJuego/Info/Txt_PartidasOnlineJugadasPlayer").GetComponent<TextMeshProUGUI>();
        txt_PartidasOnline.text = PersistentDataManager.GetInt("PartidasOnlineJugadas", 0).ToString();
        txt_PartidasRapidas = panelMainInfo.transform.Find("InfoJuego/Info/Txt_CarrerasRapidasJugadasPlayer").GetComponent<TextMeshProUGUI>();
        txt_PartidasRapidas.text = PersistentDataManager.GetInt("PartidasRapidasJugadas", 0).ToString();


        // Datos del jugador
        txt_NombreJugador = panelMainInfo.transform.Find("Botones/Btn_Nombre/Textos/Txt_NombrePlayer").GetComponent<TextMeshProUGUI>();
        nombreJugador = Progreso.PlayerProgreso.instance.GetNombreDelJugador();
        // An empty saved name is shown as TK. The plate has no such fallback and can show empty.
        if (nombreJugador == "")
        {
            nombreJugador = "TK";
        }
        txt_NombreJugador.text = nombreJugador;
        txt_MatriculaJugador = panelMainInfo.transform.Find("Botones/Btn_Matricula/Textos/Txt_MatriculaPlayer").GetComponent<TextMeshProUGUI>();
        matriculaJugador = Progreso.PlayerProgreso.instance.GetMatriculaDelJugador();
        txt_MatriculaJugador.text = matriculaJugador;

        ActualizarPorcentajesTrofeosYAchievements();

        // cuatroTercios is set by ControladorMenuPrincipal.Inicializar when the camera aspect is
        // below 1.7, so that screen must be initialized first. In that case the fifth child is
        // scaled to 0.9 in x and y.
        if (m_ControladorMenu.pantallasMenu[0].GetComponent<ControladorMenuPrincipal>().cuatroTercios)
        {
            transform.GetChild(4).localScale = new Vector3(0.9f, 0.9f, 1);
        }
    }

    public override void AbrirPantalla()
    {
        // Pending flags are checked in priority order: fusions, then trophies, then missions, then
        // a return from a race, and otherwise the main panel. Only the fusion flag is cleared
        // here.
        if (m_ControladorMenu.tengoQueMostrarFusiones)
        {
            SetPantallaActual(PantallasInfo.logros);
            m_ControladorMenu.tengoQueMostrarFusiones = false;
        }
        else if (m_ControladorMenu.tengoQueMostrarTrofeos)
        {
            SetPantallaActual(PantallasInfo.trofeos);
            if (m_ControladorMenu.tengoQueMostrarMisiones)
            {
                // When missions are also pending, closing the trophy panel leads to
                // MisionesRewards instead of the main panel.
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaYMostrarMisiones);
            }
        }
        else if (m_ControladorMenu.tengoQueMostrarMisiones)
        {
            // With only missions pending, the close action is bound and run at once, so this
            // screen is skipped and the menu moves to MisionesRewards.
            m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaYMostrarMisiones);
            m_ControladorMenu.barraSuperior.accionBotonCerrar.Invoke();
        }
        else if (Progreso.PlayerProgreso.instance.vuelvoDeCarrera)
        {
            // Coming back from a race sends the menu straight to the main menu without showing any
            // panel.
            m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MenuPrincipal);
        }
        else
        {
            SetPantallaActual(PantallasInfo.pantallaPrincipal);
        }
    }

    public override void CerrarPantalla()
    {
        // Leaves the main panel visible and the rest hidden, so the next open starts from a known
        // layout.
        panelMainInfo.SetActive(true);
        panelTeclado.gameObject.SetActive(false);
        panelBanderas.gameObject.SetActive(false);
        panelTrofeos.gameObject.SetActive(false);
        panelLogros.gameObject.SetActive(false);
    }

    public void AccionBotonNombreJugador()
    {
        // On PS4 the name button does nothing.
        if (Config.plataforma == GameManager.PlataformaJuego.PS4) {
            return;
        }
        else 
        {
            SetPantallaActual(PantallasInfo.nombreJugador);
        }
    }

    public void AccionBotonBanderas()
    {
        SetPantallaActual(PantallasInfo.banderas);
    }

    public void AccionBotonMatricula()
    {
        // ugmRestriction blocks editing the plate.
        if (Progreso.PlayerProgreso.instance.ugmRestriction)
        {
            return;
        }
        else
        {
            SetPantallaActual(PantallasInfo.matricula);
        }
    }

    public void AccionBotonTrofeos()
    {
        SetPantallaActual(PantallasInfo.trofeos);
    }

    public void AccionBotonLogros()
    {
        SetPantallaActual(PantallasInfo.logros);
    }
    public void AccionBotonVolverDeFusiones()
    {
        // Re-runs the priority chain in AbrirPantalla. Because the fusion flag is already cleared,
        // it shows trophies if that flag is still set and otherwise follows the remaining
        // branches.
        AbrirPantalla();
    }

    public void AccionBotonVolverAPantallaPrincipal()
    {
        // Only leaving the flag panel commits a choice; GuardarBanderaSeleccionada returns the
        // sprite shown on the flag button. The name and plate screens just return.
        if (pantallaActual == PantallasInfo.banderas)
        {
            banderaActual.sprite = panelBanderas.GuardarBanderaSeleccionada();
        }
        SetPantallaActual(PantallasInfo.pantallaPrincipal);
    }

    public void AccionBotonVolverAPantallaQueHaLLamadoAlTeclado()
    {
        m_ControladorMenu.CambiarEstadoMenu(estadoAntesDelTeclado);
    } 

    /// <summary>
    /// Other menu states use this to reuse the keyboard in mode 2. Panels are hidden the same way
    /// as in SetPantallaActual, but pantallaActual is left unchanged.
    /// </summary>
    public void AccionAbrirTecladoDesdeOtraPantalla(ControladorMenu.EstadosMenu estado)
    {
        panelTrofeos.gameObject.SetActive(false);
        panelMainInfo.SetActive(false);
        panelTeclado.gameObject.SetActive(false);
        panelBanderas.gameObject.SetActive(false);
        panelLogros.gameObject.SetActive(false);
        fondoFicha.SetActive(true);

        panelTeclado.gameObject.SetActive(true);
        panelTeclado.AbrirTeclado(2);
        m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonVolverAPantallaQueHaLLamadoAlTeclado);
        // Stored so the close action bound above can return to the calling state.
        estadoAntesDelTeclado = estado;
    }
    public void AccionBotonCerrarPantallaInfoPlayer()
    {
        // Returns to whatever menu state was active before this screen.
        m_ControladorMenu.CambiarEstadoMenu(m_ControladorMenu.estadoAnteriorMenu);
    }

    public void AccionBotonCerrarPantallaYMostrarMisiones()
    {
        m_ControladorMenu.CambiarEstadoMenu(ControladorMenu.EstadosMenu.MisionesRewards);
    }

    private void SetPantallaActual(PantallasInfo nuevaPantalla)
    {
        // Every panel is hidden and the profile background shown first, so each case only enables
        // its own panel; the trophy and achievement cases then hide the background again.
        panelTrofeos.gameObject.SetActive(false);
        panelMainInfo.SetActive(false);
        panelTeclado.gameObject.SetActive(false);
        panelBanderas.gameObject.SetActive(false);
        panelLogros.gameObject.SetActive(false);
        fondoFicha.SetActive(true);

        pantallaActual = nuevaPantalla;
        switch (pantallaActual)
        {
            case PantallasInfo.pantallaPrincipal:
                panelMainInfo.SetActive(true);
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonCerrarPantallaInfoPlayer);
                break;
            case PantallasInfo.nombreJugador:
                panelTeclado.gameObject.SetActive(true);
                // Keyboard mode 0 is used for the name and 1 for the plate, while mode 2 comes
                // from AccionAbrirTecladoDesdeOtraPantalla.
                panelTeclado.AbrirTeclado(0);
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonVolverAPantallaPrincipal);
                break;
            case PantallasInfo.banderas:
                panelBanderas.gameObject.SetActive(true);
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonVolverAPantallaPrincipal);
                break;
            case PantallasInfo.matricula:
                panelTeclado.gameObject.SetActive(true);
                panelTeclado.AbrirTeclado(1);
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonVolverAPantallaPrincipal);
                break;
            case PantallasInfo.trofeos:
                panelTrofeos.gameObject.SetActive(true);
                // Trophies use online mode only when carreraOnlineSinAmigos is set, otherwise
                // offline, and the panel is refreshed after the mode is set.
                if (m_ControladorMenu.carreraOnlineSinAmigos)
                {
                    panelTrofeos.modoDeLasCopas = ControladorPanelTrofeos.ModoCopas.online;
                }
                else 
                {
                    panelTrofeos.modoDeLasCopas = ControladorPanelTrofeos.ModoCopas.offline;
                }
                panelTrofeos.ActualizarPanelTrofeos();
                fondoFicha.SetActive(false);
                // The trophy panel also raises the top bar through ControladorMenuConBotones on
                // the menu object.
                m_ControladorMenu.GetComponent<ControladorMenuConBotones>().SubirBarraSuperior();
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonVolverAPantallaPrincipal);
                break;
            case PantallasInfo.logros:
                panelLogros.gameObject.SetActive(true);
                // The achievements panel receives the fusion flag and the new fusions. Its close
                // action re-runs AbrirPantalla rather than going straight to the main panel.
                panelLogros.AbrirPanel(m_ControladorMenu.tengoQueMostrarFusiones, m_ControladorMenu.fusionesNuevas);
                fondoFicha.SetActive(false);
                m_ControladorMenu.barraSuperior.SetAccionBotonCerrar(AccionBotonVolverDeFusiones);
            break;
        }
    }

    public void ActualizarPorcentajesTrofeosYAchievements()
    {
        // Integer average of the offline and online trophy percentages, truncated: 80 and 45 give
        // 125 / 2 = 62, shown as 62%.
        int porcentajeTrofeos = (ManagerMenu.instance.DimePorcentajeTrofeosOfline() + ManagerMenu.instance.DimePorcentajeTrofeosOnline()) /2;
        textoPorcentajeTrofeos.text = porcentajeTrofeos.ToString() + "%";
        textoPorcentajeAchievements.text = ManagerMenu.instance.DimePorcentajeAchievements().ToString() + "%";
    }

    private void OnEnable()
    {
        fondoComun.SetActive(true);
        // Runs on every enable; at 100% offline trophies the trophy panel unlocks its Achilles
        // trophies.
        if (ManagerMenu.instance.DimePorcentajeTrofeosOfline() >= 100)
        {
            panelTrofeos.ActivarTrofeosAchilles();
        }
        // The saved CochePersonal value is cast to Coches, mapped to a team index and used to
        // index escuderias. Any exception, such as an index past the array end, is swallowed and
        // leaves the pilot image unchanged.
        try
        {
            Coches SpritesEscuderias = (Coches)PersistentDataManager.GetInt("CochePersonal", 0);
            pilotoImg.sprite = escuderias[(int)ManagerMenu.instance.gestorMejorasTaller.DimeMiEquipo(SpritesEscuderias)];
        }
        catch
        {

        }
    }
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Progreso;
using Rewired;

public class ControladorMenu : MonoBehaviour
{
    public InfoParaMenu infoParaMenu;
    public EstadosMenu EstadoActualMenu;
    public EstadosMenu estadoActualMenu { get { return EstadoActualMenu; } set { EstadoActualMenu = value;} }
    public EstadosMenu estadoAnteriorMenu;
    public string infoEstadoOnline = "";
    [HideInInspector]
    public ControladorBarraSuperior barraSuperior;
    public FichaCircuito[] infoCircuitos;
    public FichaCircuito extra;
    public enum EstadosMenu { MenuPrincipal, Opciones, InfoJugador, MisionesRewards, ModoOffline, ModoOnline, CarreraRapida, Taller }
    public enum EstadoOnline { Activo, ActualizacionNecesaria, ServerOff}

    [Space(5f)]
    [Header("Referencias sprites")]
    public Sprite[] spriteTrofeos;

    [Space(1f)]
    private AudioSource audioSourceSonidosMenu;

    public bool meQuedaRegaloPorRecoger;
    public bool tengoQueMostrarTrofeos;
    public bool tengoQueMostrarFusiones;
    public int paso = 1;
    public List<Powerup.TipoPowerup> fusionesNuevas;
    public bool tengoQueMostrarMisiones;

    public EstadoOnline estadoOnline;
    public ControlInfoServidor controlInfoServidor;
    public ControladorMenuPlayerInfo controladorMenuPlayerInfo;
    public ControladorMenuCarreraRapida controladorMenuCarreraRapida;

    public ControladorMenuConBotones controladorMenuConBotones;
    public ControladorInfoScroll controladorInfoScroll;

    public Player player;

    public FondoMenuTouringKarts controladorDelVideoDeFondo;
    public Sprite[] imagenesRangos;
    [HideInInspector]
    public GameObject[] pantallasMenu;

    private ControladorPantallaMenuBase[] controladoresPantallas;

    private ControladorInfoScroll controladorInformacionScrollInferior;
    public ControladorMensajePopUp mensajePopUp;

    private ControladorTablaLeaderboards tablaLeaderboards;

    //MENSAJES
    bool mensajeInicioMostrado;
    bool mostrarFusionesActivo;
    bool mostrarRecompensasActivo;
    bool pasarDelMensajePromo;
    int victorias;

    [HideInInspector]
    public bool carreraOnlineSinAmigos;
    float tiempoDebug;
    bool estabaConectado;

    bool saliendo;

    [HideInInspector]
    public bool bloquearBotones;

    //******************* START ********************

    private bool primeraEntrada = true;       
    bool m_HasOpenedURL;
    bool isUserPresent;

    IEnumerator Start()
    {
        player = ReInput.players.GetPlayer(0);
        infoCircuitos[0] = extra;
        PlayerProgreso.instance.escalaCircuito = 1.0f;
        bloquearBotones = true;
        
        for (int i = 0; i < 4; i++)
        {
            Config.numeroVueltas[i] = -1;
        }

        if (PhotonNetwork.connectionState == ConnectionState.Connected || PhotonNetwork.connected)
        {
            PhotonNetwork.Desconectarse();
        }

        if(Config.monetizacion == Config.Monetizacion.ArcadeVR && PersistentDataManager.GetInt("haHechoTutorialLevantarMano") == 0)
        {
            PersistentDataManager.SetInt("haHechoTutorialLevantarMano", 1);
            PersistentDataManager.SetInt("PantallaTutorialEnMenuDerrapev2", 1);
            PersistentDataManager.SetInt("PantallaTutorialEnMenuFusiones", 1);
        }

        yield return LoadingCamera.instance.ActivarPantallaNegraSync(100.0f);
        yield return null;

        if(Config.monetizacion == Config.Monetizacion.Viveport)
        {
            Config.tiempoMaxEsperaOnline = 120.0f;
        }
        else
        {
            Config.tiempoMaxEsperaOnline = 90.0f;
        }

        string matri = "";

        matri = PlayerProgreso.instance.GetMatriculaDelJugador();

        infoParaMenu.matriculaJugador = matri;
        infoParaMenu.eventoCambioMatricula = new UnityEvent();
        PlayerProgreso.instance.partidaConAmigosSinBots = false;
        InicializarMenu();
        
        yield return controlInfoServidor.CorrutinaPedirInfoServidor();

        yield return new WaitForSeconds(1.0f);
        while(CarPainter.intance.numCochesAProcesar != 0)
        {
            yield return WaitsForCorutines.dameEspera(0.1f);
        }
        
        estadoOnline = controlInfoServidor.DameEstadoOnline();                

        infoEstadoOnline = controlInfoServidor.infoServidor.infoStatusOnline;
  
        if (Debugs.kDejarJugarOnLineSiempre) estadoOnline = EstadoOnline.Activo;       

        bool vengoDeCarreraOnline = (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline);
        bool vengoDeCarreraRapida = (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida);
        
        bool eraCarreraConAmigos = vengoDeCarreraOnline && (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline);

        bool eraCarreraOnlineDeEvento = vengoDeCarreraOnline && Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline;
        
        bool estadoOnlineOk = Config.circuito[1] != "";
        
        bool vengoDeCarrera = PlayerProgreso.instance.vuelvoDeCarrera;

        paso = 0;

        //Mensaje de que se termino el torneo, mensaje significativo.
        if ((vengoDeCarreraRapida || eraCarreraConAmigos) && estadoOnlineOk && PlayerProgreso.instance.heAcabadoTorneo || eraCarreraOnlineDeEvento && PlayerProgreso.instance.heAcabadoTorneo)
        {
            tablaLeaderboards.AccionAbrirLeaderboardTorneo();            
            yield return WaitsForCorutines.dameEspera(3);
            yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
            bloquearBotones = false;
            PlayerProgreso.instance.heAcabadoTorneo = false;
            while (paso == 0)
                yield return null;                                    
        }
        else paso = 1;

        //Mensaje de que tiene que levelupar
        int rangoJugador = PlayerProgreso.instance.GetRango();
        if (PlayerProgreso.instance.GetExperienciaRango() >= PlayerProgreso.instance.GetExperienciaMaximaParaSiguienteRango(rangoJugador + 3))
        {
            while(PlayerProgreso.instance.GetExperienciaRango() >= PlayerProgreso.instance.GetExperienciaMaximaParaSiguienteRango(-1))
            {
                PlayerProgreso.instance.SetRango(PlayerProgreso.instance.GetRango() + 1);
            }

            barraSuperior.AcualizarEstadoBotonRango();
        }

        if (PlayerProgreso.instance.GetExperienciaRango() >= PlayerProgreso.instance.GetExperienciaMaximaParaSiguienteRango(-1)
            || ((vengoDeCarreraOnline && !eraCarreraConAmigos) && vengoDeCarrera))
        {
            VerXP();
            yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
            while (paso == 1)
                yield return null;
        }
        else paso = 2;

        //Mirar si tenemos la promo de victorias o si tenemos que mostrar el mensaje de primera @VR
        bool hayMensajeVictorias = false;
        if (PlayerProgreso.instance.promocionDiciembreRachaVictoriasSalidaDemo)
        {
            if (Config.plataforma == GameManager.PlataformaJuego.SteamVR)
            {
                if (Config.monetizacion == Config.Monetizacion.Demo || Config.monetizacion == Config.Monetizacion.Viveport)
                {
                    victorias = PersistentDataManager.GetInt("rachaDePrimerosPuestos", 0);

                    if (Config.monetizacion == Config.Monetizacion.Demo && victorias >= 3)
                    {
                        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
                        mensajePopUp.gameObject.SetActive(true);
                        mensajePopUp.SetMensajePopUpDemo(false, victorias, true);
                        hayMensajeVictorias = true;
                    }
                    else if(Config.monetizacion == Config.Monetizacion.Viveport && victorias >= 5 && PlayerPrefs.GetString("PromoCodePromocionDemo", "").Length < 2)
                    {
                        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
                        mensajePopUp.gameObject.SetActive(true);
                        controlInfoServidor.onPromocodeComprobado.AddListener(mensajeConCodeEventoDemo);
                        controlInfoServidor.PreguntarPorPromoCodeDemo();
                        hayMensajeVictorias = true;                    
                    }

                    if (!hayMensajeVictorias)
                    {
                        if (PlayerPrefs.GetString("PromoCodePromocionDemo", "").Length < 2)
                        {
                            if (PlayerProgreso.instance.mensajeExplicacionPromocionRachaVictoriaInicioMostrado)
                            {
                                //Muestraenos las victorias si las tienes.
                                if (victorias > 0)
                                {
                                    if (vengoDeCarreraOnline && !eraCarreraConAmigos)
                                    {
                                        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
                                        mensajePopUp.gameObject.SetActive(true);
                                        mensajePopUp.SetMensajePopUpDemo(false, victorias);
                                    }
                                    else
                                    {
                                        paso = 3;
                                    }
                                }
                                else
                                {
                                    paso = 3;
                                }
                            }
                            else
                            {
                                if (!mensajeInicioMostrado && !vengoDeCarrera)
                                {
                                    yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
                                    mensajePopUp.gameObject.SetActive(true);
                                    mensajePopUp.SetMensajePopUpDemo(true);
                                    mensajeInicioMostrado = true;
                                    PlayerProgreso.instance.mensajeExplicacionPromocionRachaVictoriaInicioMostrado = true;
                                }
                                else
                                {
                                    paso = 3;
                                }
                            }
                        }
                        else paso = 3;
                    }
                }
                else paso = 3;
            }
            else paso = 3;
        }
        else paso = 3;

        while (paso == 2)
            yield return null;
        

        //Mensaje de revancha
        if ((vengoDeCarreraOnline && !eraCarreraConAmigos) && PlayerProgreso.instance.nombreIDDeCarreraRevanchaOnline != "" && Time.time - PlayerProgreso.instance.tiempoFinalCarrera < 30f)
        {
            Config.numeroActualDeCarrera = 1;//Hacemos esto para que se quede en la ultima carrera si no le da tiempo a abrir la pantalla de revancha.
            VerSiRevancha();
            yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
            bloquearBotones = false;
            while (paso == 3)
                yield return null;
        }
        paso = 4;       
        Config.numeroActualDeCarrera = 1;
        TerminamosDeInicializar();
    }

    public void TerminamosDeInicializar()
    {
        StartCoroutine(TerminamosDeInicializarCor());
    }

    public void VerXP()
    {
        MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ExperienciaRango);
    }

    public void VerSiRevancha()
    {
        Config.numeroActualDeCarrera = 1;//Hacemos esto para que se quede en la ultima carrera si no le da tiempo a abrir la pantalla de revancha.
        barraSuperior.accionBotonCerrar.RemoveAllListeners();
        barraSuperior.accionBotonCerrar.AddListener(mensajePopUp.Cerrar);
        MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Revancha);
    }

    IEnumerator TerminamosDeInicializarCor()
    {
        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
        
        bool eraCarreraOnline = Config.modoDeJuego == Config.ModosDeJuego.carreraOnline;
        bool eraCArreraRapida = Config.modoDeJuego == Config.ModosDeJuego.carreraRapida;
        bool eraCarreraConAmigos = eraCarreraOnline && Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline;
        bool eraCarreraOnlineDeEvento = eraCarreraOnline && Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline;
        bool estadoOnlineOk = Config.circuito[1] != "";
        bool vengoDeCarrera = PlayerProgreso.instance.vuelvoDeCarrera;

        carreraOnlineSinAmigos = eraCarreraOnline && !eraCarreraConAmigos;

        EstadosMenu estado;
        if (vengoDeCarrera && Config.plataforma != GameManager.PlataformaJuego.PS4)
        {
            estado = PlayerProgreso.instance.ultimoModoJugado;
        }
        else
        {
            estado = EstadosMenu.MenuPrincipal;
            estadoAnteriorMenu = EstadosMenu.MenuPrincipal;
            estadoActualMenu = EstadosMenu.MenuPrincipal;
            PlayerProgreso.instance.ultimoModoJugado = estado;
        }

        if (vengoDeCarrera)
        {
            //Mostrar leaderboards si fuiste a por un record.
            if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
            {
                if (eraCarreraOnlineDeEvento || Config.monetizacion == Config.Monetizacion.Viveport)
                {
                    Config.nuevoRecordConseguido = false;
                }

                tengoQueMostrarMisiones = true;
                tengoQueMostrarTrofeos = PersistentDataManager.GetInt("HeConseguidoNuevoTrofeo", 0) == 1;
                fusionesNuevas = PlayerProgreso.instance.CompararFusionesRealizadasEnCarrera();
                tengoQueMostrarFusiones = fusionesNuevas.Count > 0;
                bool tablonDeRecordsCerrado = true;

                if (Config.nuevoRecordConseguido)
                {
                    tablonDeRecordsCerrado = false;
                    if (eraCarreraOnlineDeEvento)
                    {
                        if (LogrosRecords.instance)
                        {
                            barraSuperior.gameObject.SetActive(false);
                            tablaLeaderboards.gameObject.SetActive(true);
                            barraSuperior.SetAccionBotonCerrar(VolverDeLeaderboardsAlRomperRecord);
                            tablaLeaderboards.accionBotonCerrar.RemoveAllListeners();
                            tablaLeaderboards.accionBotonCerrar.AddListener(VolverDeLeaderboardsAlRomperRecord);
                            bloquearBotones = false;
                            tablaLeaderboards.AbrirTabla(Config.nombreEventoOnline[Config.numeroActualDeCarrera - 1], Config.nombreEventoOnline[Config.numeroActualDeCarrera - 1].Replace('_', ' '), true);
                        }
                        else
                        {
                            tablaLeaderboards.gameObject.SetActive(false);
                            Config.nuevoRecordConseguido = false;
                            tablonDeRecordsCerrado = true;
                            paso = 5;
                        }
                    }
                    else
                    {
                        if (LogrosRecords.instance)
                        {
                            barraSuperior.gameObject.SetActive(false);
                            tablaLeaderboards.gameObject.SetActive(true);
                            barraSuperior.SetAccionBotonCerrar(VolverDeLeaderboardsAlRomperRecord);
                            tablaLeaderboards.accionBotonCerrar.RemoveAllListeners();
                            tablaLeaderboards.accionBotonCerrar.AddListener(VolverDeLeaderboardsAlRomperRecord);
                            bloquearBotones = false;
                            tablaLeaderboards.AbrirTabla(Config.circuito[Config.numeroActualDeCarrera - 1], LogrosRecords.instance.ConvertirNombreEscenaANombreCircuito(Config.circuito[Config.numeroActualDeCarrera - 1]));
                        }
                        else
                        {
                            tablaLeaderboards.gameObject.SetActive(false);
                            Config.nuevoRecordConseguido = false;
                            tablonDeRecordsCerrado = true;
                            paso = 5;
                        }
                    }

                    if (!tablonDeRecordsCerrado)
                    {
                        Config.nuevoRecordConseguido = false;
                        barraSuperior.SetAccionBotonCerrar(VolverDeLeaderboardsAlRomperRecord);
                    }
                    else
                    {
                        paso = 5;
                    }
                }
                else paso = 5;
                
                while (paso == 4)
                    yield return null;
                
                if (PersistentDataManager.GetInt("mensajesVolanteMostrados") == 1 || PersistentDataManager.GetInt("mensajesVolanteMostrados") == 2)
                {
                    barraSuperior.AccionBotonOpciones();
                    yield return WaitsForCorutines.dameEspera(0.5f);
                    pantallasMenu[1].GetComponent<ControladorMenuOpciones>().AccionBotonControles();
                    yield return WaitsForCorutines.dameEspera(0.9f);
                    pantallasMenu[1].GetComponent<ControladorMenuOpciones>().AbrirConfiInputs();
                    yield return WaitsForCorutines.dameEspera(0.1f);

                    if (PersistentDataManager.GetInt("mensajesVolanteMostrados") == 1)
                        PersistentDataManager.SetInt("mensajesVolanteMostrados",3);

                    if (PersistentDataManager.GetInt("mensajesVolanteMostrados") == 2)
                        PersistentDataManager.SetInt("mensajesVolanteMostrados", 4);

                    Config.mensajeAcualizacionMostrado = true;
                    yield break;
                }                

            }
            else if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
            {
                CambiarEstadoMenu(estado);
            }
        }
        paso = 5;

        Config.modoDeJuego = Config.ModosDeJuego.menu;
        Config.modoEventoOnline = false;
        Config.modoAmigoOnline = false;

        if (controlInfoServidor.datosObtenidosOk)
        {
            if ((int)controlInfoServidor.DimeEstadoDeMiVersion() > 0)
            {                
                Config.mensajeAcualizacionMostrado = true;
                string noticia = "";
                if (controlInfoServidor.infoServidor.idNoticia >= 0 && PersistentDataManager.GetInt("ultimaNoticiaMostrada", -1) != controlInfoServidor.infoServidor.idNoticia)
                {
                    PersistentDataManager.SetInt("ultimaNoticiaMostrada", controlInfoServidor.infoServidor.idNoticia);
                    noticia = controlInfoServidor.infoServidor.noticia;                    
                }
                barraSuperior.accionBotonCerrar.RemoveAllListeners();
                barraSuperior.accionBotonCerrar.AddListener(mensajePopUp.CancelarActualizacion);
                MostrarPopUp(ControladorMensajePopUp.TiposMensaje.ActualizacionNecesaria, noticia);
            }
            else
            {
                if (controlInfoServidor.infoServidor.idNoticia >= 0)
                {
                    if (PersistentDataManager.GetInt("ultimaNoticiaMostrada", -1) != controlInfoServidor.infoServidor.idNoticia)
                    {
                        PersistentDataManager.SetInt("ultimaNoticiaMostrada", controlInfoServidor.infoServidor.idNoticia);
                        Config.mensajeNoticiaMostrado = true;
                        barraSuperior.accionBotonCerrar.RemoveAllListeners();
                        barraSuperior.accionBotonCerrar.AddListener(mensajePopUp.CancelarActualizacion);
                        MostrarPopUp(ControladorMensajePopUp.TiposMensaje.Noticia, controlInfoServidor.infoServidor.noticia);
                    }
                    else
                    {
                        paso = 6;
                    }
                }
                else
                {
                    paso = 6;
                }
            }
        }
        else
        {
            paso = 6;
        }

        while (paso == 5)
            yield return null;

        #if UNITY_STANDALONE_WIN || UNITY_EDITOR

        if (PersistentDataManager.GetInt("hayQueForzarLaFusionGallinaBrirero", 0) == 0)
        {
            pasarDelMensajePromo = true;
        }
        #endif

        if (tengoQueMostrarFusiones)
        {
            mostrarFusionesActivo = true;
            CambiarEstadoMenu(EstadosMenu.InfoJugador);
        }
        else if (tengoQueMostrarTrofeos)
        {           
            CambiarEstadoMenu(EstadosMenu.InfoJugador);
        }
        else if (tengoQueMostrarMisiones)
        {
            mostrarRecompensasActivo = true;
            CambiarEstadoMenu(EstadosMenu.MisionesRewards);
        }
        else
        {
            AnimacionDeEntrada(pantallasMenu[(int)estado], controladoresPantallas[(int)estado], estado, estado);
        }
        //PREPARAR ENTRADA DEL MENU
        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(1.0f);
        
        bloquearBotones = false;
        PlayerProgreso.instance.vuelvoDeCarrera = false;
        
    }

    private void mensajeConCodeEventoDemo()
    {
        mensajePopUp.SetMensajePopUpDemo(false, victorias, true);
    }
    

    public void ReproducemeEste(AudioClip audioClip)
    {
        audioSourceSonidosMenu.clip = audioClip;
        audioSourceSonidosMenu.Play();
    }
        
    private void Update()
    {
    }

	private void OnEnable()
	{
        Time.timeScale = 1.8f;
	}

	private void OnDisable()
	{
        Time.timeScale = 1.0f;
	}

	private void OnDestroy()
	{
        Time.timeScale = 1.0f;
	}

	public void CambiarEstadoMenu(EstadosMenu estadoDestino)
    {
        if (estadoDestino == estadoActualMenu)
            return;

        switch (estadoDestino)
        {
            case EstadosMenu.ModoOffline: case EstadosMenu.Taller:
                    if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
                        barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
                    else barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar);
                break;

            case EstadosMenu.Opciones: case EstadosMenu.InfoJugador: case EstadosMenu.ModoOnline:  case EstadosMenu.CarreraRapida:
                barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
                break;
            case EstadosMenu.MisionesRewards:
                barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
                break;
            default:
                if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
                    barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.OpcionesCerrar);
                else barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.TodosLosBotones);
                break;
        }

        if (tengoQueMostrarFusiones || tengoQueMostrarMisiones || tengoQueMostrarTrofeos)
        {            
            controladoresPantallas[(int)estadoActualMenu].CerrarPantalla();
            pantallasMenu[(int)estadoActualMenu].gameObject.SetActive(false);
            pantallasMenu[(int)estadoDestino].gameObject.SetActive(true);
            controladoresPantallas[(int)estadoDestino].AbrirPantalla();
        }
        else
        {
            AnimacionDeSalida(pantallasMenu[(int)estadoActualMenu], controladoresPantallas[(int)estadoActualMenu], estadoActualMenu, estadoDestino);
            AnimacionDeEntrada(pantallasMenu[(int)estadoDestino], controladoresPantallas[(int)estadoDestino], estadoActualMenu, estadoDestino);
        }


        if(estadoActualMenu == EstadosMenu.InfoJugador && pantallasMenu[(int)EstadosMenu.InfoJugador].GetComponent<ControladorMenuPlayerInfo>().venimosDeOpciones)
        {
            estadoAnteriorMenu = EstadosMenu.MenuPrincipal;
            estadoActualMenu = estadoDestino;
            pantallasMenu[(int)EstadosMenu.InfoJugador].GetComponent<ControladorMenuPlayerInfo>().venimosDeOpciones = false;
        }
        else
        {            
            estadoAnteriorMenu = estadoActualMenu;
            estadoActualMenu = estadoDestino;
        }
    }

    public void AnimacionDeSalida(GameObject pantalla, ControladorPantallaMenuBase controlador, EstadosMenu estadoActual, EstadosMenu estadoDestino)
    {         
        controlador.CerrarPantalla();
        StartCoroutine(AnimPantalla(pantalla.transform.GetChild(0).GetComponent<RectTransform>(), false, controlador, estadoActual, estadoDestino));
    }
    public void AnimacionDeEntrada(GameObject pantalla, ControladorPantallaMenuBase controlador, EstadosMenu estadoActual, EstadosMenu estadoDestino)
    {
        StartCoroutine(AnimPantalla(pantalla.transform.GetChild(0).GetComponent<RectTransform>(), true, controlador, estadoActual, estadoDestino));
    }

    IEnumerator AnimPantalla(RectTransform pantalla, bool entrar, ControladorPantallaMenuBase controlador, EstadosMenu estadoActual, EstadosMenu estadoDestino)
    {
        bloquearBotones = true;
        while (saliendo)
            yield return null;
        bloquearBotones = true;
        ManagerMenu.instance.haciendoAnimacion = true;
        if (entrar)
            pantalla.transform.parent.gameObject.SetActive(true);
                 
        if (controlador.animation)
        {
            if (entrar)
            {
                if(estadoActual == EstadosMenu.MisionesRewards && estadoDestino == EstadosMenu.ModoOffline)
                {
                    pantalla.gameObject.SetActive(true);
                    controlador.AbrirPantalla();
                    ManagerMenu.instance.haciendoAnimacion = false;
                    bloquearBotones = false;
                    yield break;
                }

                controlador.animation.clip = controlador.clipEntrada;

                if (estadoDestino == EstadosMenu.MenuPrincipal)
                {
                    controladorInfoScroll.AnimacionTexto(); 

                }                

            }
            else
            {
                if (estadoActual == EstadosMenu.ModoOffline && estadoDestino == EstadosMenu.MisionesRewards)
                {
                    pantalla.transform.parent.gameObject.SetActive(false);
                    saliendo = false;
                    bloquearBotones = false;
                    ManagerMenu.instance.haciendoAnimacion = false;
                    yield break;
                }
                if (estadoDestino == EstadosMenu.MenuPrincipal)
                    controladorInfoScroll.CerrarImagen(-2, false);
                
                controlador.animation.clip = controlador.clipSalida;
                saliendo = true;
            }
            controlador.animation.Play();
            yield return new WaitForSeconds(controlador.animation.clip.length);
        }        
        ManagerMenu.instance.haciendoAnimacion = false;

        if (!entrar)
        {
            pantalla.transform.parent.gameObject.SetActive(false);
            saliendo = false;
            bloquearBotones = false;
            controlador.animation.Play();
            yield return null;
            controlador.animation.Stop();
        }
        else
        {
            bloquearBotones = false;
            controlador.AbrirPantalla();
        }
        
    }

    public void CambiarMenuParaRecibirRegalo(Regalo.TipoRegalo tipoRegaloARecoger, int idRegalo, bool hayMasRegalos)
    {
        pantallasMenu[(int)EstadosMenu.MisionesRewards].gameObject.SetActive(false);
        ControladorMenuProgresoOffline controladorMenuProgresoOffline = pantallasMenu[(int)EstadosMenu.ModoOffline].GetComponent<ControladorMenuProgresoOffline>();
        if (controladorMenuProgresoOffline)
            controladorMenuProgresoOffline.heIdoARecogerRegalos = false;
        switch (tipoRegaloARecoger)
        {
            case Regalo.TipoRegalo.Accesorio:
                estadoActualMenu = EstadosMenu.Taller;
                if (hayMasRegalos) estadoAnteriorMenu = EstadosMenu.MisionesRewards;
                if (Config.monetizacion == Config.Monetizacion.ArcadeVR)
                    barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.SoloBotonCerrar);
                else barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar);
                pantallasMenu[(int)estadoActualMenu].gameObject.SetActive(true);
                controladoresPantallas[(int)estadoActualMenu].GetComponent<ControladorMenuTaller>().AbrirPantallaYRecibirAccesorio(idRegalo);
                break;
            case Regalo.TipoRegalo.Circuito:
                estadoActualMenu = EstadosMenu.ModoOffline;
                barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar);
                pantallasMenu[(int)estadoActualMenu].gameObject.SetActive(true);
                controladoresPantallas[(int)estadoActualMenu].AbrirPantalla();
                controladoresPantallas[(int)estadoActualMenu].GetComponent<ControladorMenuProgresoOffline>().RecibirCircuitoRegalo(idRegalo - 1);
                break;
            case Regalo.TipoRegalo.Claxon:
                estadoActualMenu = EstadosMenu.Taller;
                if(hayMasRegalos) estadoAnteriorMenu = EstadosMenu.MisionesRewards;
                barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar);
                pantallasMenu[(int)estadoActualMenu].gameObject.SetActive(true);
                controladoresPantallas[(int)estadoActualMenu].GetComponent<ControladorMenuTaller>().AbrirPantallaYRecibirClaxon(idRegalo);
                break;
            case Regalo.TipoRegalo.Coche:
                estadoActualMenu = EstadosMenu.Taller;
                if (hayMasRegalos) estadoAnteriorMenu = EstadosMenu.MisionesRewards;
                barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar);
                pantallasMenu[(int)estadoActualMenu].gameObject.SetActive(true);
                controladoresPantallas[(int)estadoActualMenu].GetComponent<ControladorMenuTaller>().AbrirPantallaYRecibirCoche(idRegalo);
                break;
            case Regalo.TipoRegalo.Derrape:
                estadoActualMenu = EstadosMenu.Taller;
                if(hayMasRegalos) estadoAnteriorMenu = EstadosMenu.MisionesRewards;
                barraSuperior.SetEstadoBarraSuperior(ControladorBarraSuperior.EstadosBarraSuperior.DineroCerrar);
                pantallasMenu[(int)estadoActualMenu].gameObject.SetActive(true);
                controladoresPantallas[(int)estadoActualMenu].GetComponent<ControladorMenuTaller>().AbrirPantallaYRecibirDerrape(idRegalo);
                break;
        }
        if (hayMasRegalos)
        {
            barraSuperior.SetAccionBotonCerrar(VolverParaRecibirMasRegalos);            
        }
        else {
            pantallasMenu[(int)EstadosMenu.MisionesRewards].GetComponent<ControladorMenuMisionesRewards>().TerminarRecogerRegalos();
        }
    }

    public void VolverParaRecibirMasRegalos()
    {
        CambiarEstadoMenu(EstadosMenu.MisionesRewards);
    }

    public struct InfoParaMenu
    {
        public int rangoActual { get { return PlayerProgreso.instance.GetRango(); } }
        public int experienciaActual { get { return PlayerProgreso.instance.puntosXp; } }
        public int experienciaParaSiguienteNivel { get { return PlayerProgreso.instance.misionDificilQueMeTocaHacer.PuntosXpRequeridosParaLaMisionActual(); } }
        public string misionFacil { get { return PlayerProgreso.instance.misionFacilQueMeTocaHacer.tipoMisionDatos.descripcion; } }
        public string ayudaMisionFacil { get { return PlayerProgreso.instance.misionFacilQueMeTocaHacer.tipoMisionDatos.ayuda; } }
        public MisionActual.EstadoMision estadoMisionFacil { get { return PlayerProgreso.instance.misionFacilQueMeTocaHacer.estadoMision; } }
        public string misionDificil { get { return PlayerProgreso.instance.misionDificilQueMeTocaHacer.tipoMisionDatos.descripcion; } }
        public string ayudaMisionDificil { get { return PlayerProgreso.instance.misionDificilQueMeTocaHacer.tipoMisionDatos.ayuda; } }
        public MisionActual.EstadoMision estadoMisionDificil { get { return PlayerProgreso.instance.misionDificilQueMeTocaHacer.estadoMision; } }
        public int dineroActual { get { return PlayerProgreso.instance.monedas; } }

        public UnityEvent eventoCambioMatricula;
        string matricula;
        public string matriculaJugador{
            get { return matricula; }
            set{
                matricula = value;
                if (eventoCambioMatricula != null)
                    eventoCambioMatricula.Invoke();
            }
        }
    }

    public void MostrarPopUp(ControladorMensajePopUp.TiposMensaje mensaje, string msg = "", int aux = -1)
    {
        mensajePopUp.gameObject.SetActive(true);
        mensajePopUp.SetMensajePopUp(mensaje, msg, aux);
    }

    public void CerrarPopUp()
    {
        mensajePopUp.gameObject.SetActive(false);
    }

    public void VolverDeLeaderboardsAlRomperRecord()
    {        
        barraSuperior.gameObject.SetActive(true);
        tablaLeaderboards.gameObject.SetActive(false);
        paso = 5;
    }

    void InicializarMenu()
    {
        estadoActualMenu = EstadosMenu.MenuPrincipal;
        estadoAnteriorMenu = EstadosMenu.MenuPrincipal;

        #region Inicializar Pantallas
        pantallasMenu = new GameObject[8];

        pantallasMenu[(int)EstadosMenu.MenuPrincipal] = (GameObject)transform.Find("CanvasMenuPrincipal").gameObject;
        pantallasMenu[(int)EstadosMenu.Opciones] = (GameObject)transform.Find("CanvasOpciones").gameObject;
        pantallasMenu[(int)EstadosMenu.InfoJugador] = (GameObject)transform.Find("CanvasPlayerInfo").gameObject;
        pantallasMenu[(int)EstadosMenu.MisionesRewards] = (GameObject)transform.Find("CanvasMisionesRewards").gameObject;
        pantallasMenu[(int)EstadosMenu.ModoOffline] = (GameObject)transform.Find("CanvasProgresoOffline").gameObject;
        pantallasMenu[(int)EstadosMenu.ModoOnline] = (GameObject)transform.Find("CanvasProgresoOnline").gameObject;
        pantallasMenu[(int)EstadosMenu.CarreraRapida] = (GameObject)transform.Find("CanvasCarreraRapida").gameObject;
        pantallasMenu[(int)EstadosMenu.Taller] = (GameObject)transform.Find("CanvasTaller").gameObject;

        audioSourceSonidosMenu = GetComponent<AudioSource>();

        barraSuperior = transform.Find("CanvasBarraSuperior").GetComponent<ControladorBarraSuperior>();
        barraSuperior.Inicializar();
        
        controladorInformacionScrollInferior = (ControladorInfoScroll)(pantallasMenu[0].transform.Find("PanelScrollInfo").GetComponent<ControladorInfoScroll>());

        mensajePopUp = (ControladorMensajePopUp)(transform.Find("CanvasPopUpsAdvertencia").GetComponent<ControladorMensajePopUp>());


        controladoresPantallas = new ControladorPantallaMenuBase[pantallasMenu.Length];
        for (int i = 0; i < pantallasMenu.Length; i++)
        {
            pantallasMenu[i].SetActive(false);
            controladoresPantallas[i] = pantallasMenu[i].GetComponent<ControladorPantallaMenuBase>();
            controladoresPantallas[i].Inicializar();
        }


        if (Config.plataforma == GameManager.PlataformaJuego.PS4)
        {
            controlInfoServidor.onInfoConseguida.AddListener(VerSiVersionEsIgualOSuperior);
        }
        else
        {
            controladorInformacionScrollInferior.gameObject.SetActive(true);
            controladorInformacionScrollInferior.Inicializar();
        }

        foreach (Transform child in transform)
        {
            if (!Config.juegoSinVR)
            {
                child.GetComponent<CanvasScaler>().uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            }
        }

        tablaLeaderboards = transform.Find("CanvasLeaderboards").GetComponent<ControladorTablaLeaderboards>();
        tablaLeaderboards.gameObject.SetActive(false);

        pantallasMenu[(int)EstadosMenu.Opciones].GetComponent<ControladorMenuOpciones>().CargarValores();
        
        mensajePopUp.gameObject.SetActive(false);

        controladorMenuConBotones = transform.GetComponent<ControladorMenuConBotones>();
        
        controladorDelVideoDeFondo = transform.GetChild(0).GetChild(0).GetComponent<FondoMenuTouringKarts>();
        #endregion
    }

    public void VerSiVersionEsIgualOSuperior()
    {
        if (controlInfoServidor.DimeSiEstaPasandoRevision() != ControlInfoServidor.EstadoRevision.Pasada)
        {
            controladorInformacionScrollInferior.gameObject.SetActive(false);
        }
        else
        {
            controladorInformacionScrollInferior.gameObject.SetActive(true);
            controladorInformacionScrollInferior.Inicializar();
        }
    }

    void ActivarODesactivarBarra()
    {
    }

    #region Recargar

    public void RecargarOpciones()
    {
        StartCoroutine(coroutinaRecargarPagina());
    }

    IEnumerator coroutinaRecargarPagina()
    {
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(3.0f);
        
        pantallasMenu[(int)EstadosMenu.Opciones].SetActive(false);
        pantallasMenu[(int)EstadosMenu.Opciones].SetActive(true);

        yield return LoadingCamera.instance.DesactivarPantallaNegraSync(3.0f);
    }

    public void RecargarMenu()
    {
        Config.modoDeJuego = Config.ModosDeJuego.menu;
        PlayerProgreso.instance.vuelvoDeCarrera = false;

        if (PlayerProgreso.instance.GetExperienciaRango() >= PlayerProgreso.instance.GetExperienciaMaximaParaSiguienteRango(-1))
        PlayerProgreso.instance.SetRango(PlayerProgreso.instance.GetRango() + 1);

        LoadingCamera.instance.CargarEscena( "Menu_TouringKarts 1", false);
    }

    #endregion

    public void AbrirLinkAlQuitarteElCasco(string link)
    {
        if(abrirLink == null)
            abrirLink = StartCoroutine(CorroutinaAbrirURLAlQuitarteElCasco(link));
    }

    Coroutine abrirLink;
    IEnumerator CorroutinaAbrirURLAlQuitarteElCasco(string link)
    {
        #if UNITY_STANDALONE_WIN
        isUserPresent = false;
        m_HasOpenedURL = false;
        while (!isUserPresent)
        {
            isUserPresent = AccionesJugador.instance.pausaPorQuitarseLasGafas;
            Debug.Log("Tiene el casco puesto? " + isUserPresent);
            if (isUserPresent && !m_HasOpenedURL)
            {
                Debug.Log("Mostramos el link");
                m_HasOpenedURL = true;
                Application.OpenURL(link);
            }
            yield return null;
        }
        #endif
        abrirLink = null;
        yield break;
    }

    public void CochePruebaMostrarPopUp()
    {
        MostrarPopUp(ControladorMensajePopUp.TiposMensaje.CochePrueba);
    }

    public void TerminarCochePruebaYMostrarPopUp()
    {
        PersistentDataManager.SetInt("CochePersonal", PlayerProgreso.instance.cocheEnPruebaAntes);
        PlayerProgreso.instance.cocheEnPruebaAntes = 0;

        MostrarPopUp(ControladorMensajePopUp.TiposMensaje.SerPRO);
    }

    public void AntiMonkeyGlobal()
    {
        StartCoroutine(CorutinaAntiMonkeyGlobal());
    }
    IEnumerator CorutinaAntiMonkeyGlobal()
    {
        yield return WaitsForCorutines.dameEspera(0.8f);
        Config.inputMenu = Config.InputEnMenu.Puntero;
    }
}

/*
 * Runs one race in a VR kart game from start to finish. CorutinaInicializarPartida builds the
 * player rig, steering wheel and indicators, waits for InicializarJugador, then starts the race.
 * Online, the master client waits until every other player reports ready; offline, it goes through
 * television or radio start-up. During the race, ComprobarMisionesDeAdelantamiento records when
 * each position was reached so it can set overtaking mission flags. FinDeCarrera sets end-of-lap
 * mission flags and starts FinalizarCarrera, which hands control to the end-of-race camera.
 * TerminarCarreraPorFalloEnRanking updates persistent counters, streaks and stars, then loads the
 * next scene and destroys this manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Requests the asset bundles for a circuit by its scene name: the circuit's own bundle, a
    /// shared specifics bundle and usually a scene bundle. A name that matches no case requests
    /// nothing, so a new circuit needs its own case here.
    /// </summary>
    void CachearBundleCircuito(string nombreCircuito)
    {
        switch (nombreCircuito)
        {
            case "01_Melbourne_MD":
                AssetsBundlesManager.instance.ObtenerBundle("melbourne", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-melbourne", true);
                break;
            case "02_Sepang_MD":
                AssetsBundlesManager.instance.ObtenerBundle("sepang", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-sepang", true);
                break;
            // Shanghai requests only two bundles and has no scene bundle.
            case "03_Shanghai_MD":
                AssetsBundlesManager.instance.ObtenerBundle("shanghai", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                break;
            // Sakhir requests the desert specifics bundle instead of the normal one; Austin below
            // does the same.
            case "04_Sakhir_MD":
                AssetsBundlesManager.instance.ObtenerBundle("sakhir", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosdesierto", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-sakhir", true);
                break;
            case "05_Catalunya_MD":
                AssetsBundlesManager.instance.ObtenerBundle("catalunya", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-catalunya", true);
                break;
            case "06_Monaco_OK":
                AssetsBundlesManager.instance.ObtenerBundle("monaco", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-monaco", true);
                break;
            case "07_Gillesvilleneuve_MD":
                AssetsBundlesManager.instance.ObtenerBundle("guillesvilleneuve", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-guillesvilleneuve", true);
                break;
            case "08_Spielberg_MD":
                AssetsBundlesManager.instance.ObtenerBundle("spielberg", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-spielberg", true);
                break;
            case "09_Silverstone_MD":
                AssetsBundlesManager.instance.ObtenerBundle("silverstone", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-silverstone", true);
                break;
            case "10_Hockenheim_MD":
                AssetsBundlesManager.instance.ObtenerBundle("hockenheim", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-hockenheim", true);
                break;
            case "11_Budapest_MD":
                AssetsBundlesManager.instance.ObtenerBundle("budapest", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-budapest", true);
                break;
            case "12_Spa_MD":
                AssetsBundlesManager.instance.ObtenerBundle("spa", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-spa", true);
                break;
            case "13_Monza_MD":
                AssetsBundlesManager.instance.ObtenerBundle("monza", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-monza", true);
                break;
            case "14_Singapore_NOCHE":
                AssetsBundlesManager.instance.ObtenerBundle("singapore", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-singapore", true);
                break;
            case "15_Suzuka_MD":
                AssetsBundlesManager.instance.ObtenerBundle("suzuka", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-suzuka", true);
                break;
            case "16_Sochi_MD":
                AssetsBundlesManager.instance.ObtenerBundle("sochi", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-sochi", true);
                break;
            case "17_Austin_MD":
                AssetsBundlesManager.instance.ObtenerBundle("austin", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosdesierto", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-austin", true);
                break;
            case "18_Mexico_MD":
                AssetsBundlesManager.instance.ObtenerBundle("mexico", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-mexico", true);
                break;
            case "19_SaoPaulo_MD":
                AssetsBundlesManager.instance.ObtenerBundle("saopaulo", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-saopaulo", true);
                break;
            case "20_YasMarina_NOCHE":
                AssetsBundlesManager.instance.ObtenerBundle("yasmarina", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-yasmarina", true);
                break;
            case "21_Baku_MD":
                AssetsBundlesManager.instance.ObtenerBundle("baku", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-baku", true);
                break;
            case "22_CircuitoPruebas_TK":
                AssetsBundlesManager.instance.ObtenerBundle("circuitopruebas", true);
                AssetsBundlesManager.instance.ObtenerBundle("especificosnormal", true);
                AssetsBundlesManager.instance.ObtenerBundle("escena-pruebas", true);
                break;
        }
    }
    /// <summary>
    /// Maps the current level number to a lighting or weather label such as "Dia", "Noche",
    /// "LLuvia", "Atardecer" or "Desierto". For example, level 14 returns "Noche" and level 4
    /// returns "Desierto". A number outside 1–22 leaves the result null, so callers must handle
    /// null.
    /// </summary>
    public string DimeTipoDelCircuito()
    {
        int audio = GameManager.instance.DimeElNumerDelNivel();
        string tipoCircuito = null;
        switch (audio)
        {
            case 1 /*MELBOURNE*/:
            case 3 /*SHANGHAI*/:
            case 5 /*CATALUNYA*/:
            case 6 /*MONACO*/:
            case 10 /*HOCKENHEIM*/:
            case 12 /*SPA*/:
            case 16 /*SOCHI*/:
            case 17 /*AUSTIN*/:
            case 21 /*BAKU*/:
                tipoCircuito = "Dia";
                break;
            case 8 /*SPIELBERG*/:
            case 13 /*MONZA*/:
            case 14 /*SINGAPORE NOCHE*/:
            case 18 /*MEXICO*/:
            case 22 /*CIRCUITO PRUEBAS*/:
                tipoCircuito = "Noche";
                break;
            case 2 /*SEPANG*/:
            case 9 /*SILVERSTONE*/:
            case 11 /*BUDAPEST*/:
            case 19 /*SAO PAULO*/:
                tipoCircuito = "LLuvia";
                break;
            case 7 /*GILLES VILLE*/:
            case 15 /*SUZUKA*/:
                tipoCircuito = "Atardecer";
                break;
            case 4 /*SAKHIR*/:
            case 20 /*YAS MARINA*/:
                tipoCircuito = "Desierto";
                break;
        }
        return tipoCircuito;
    }
    /// <summary>
    /// Coroutine that sets up the race. Each step feeds fields that later steps read: the hands
    /// prefab and player prefab supply the head, sensors and play zone, and the play zone is used
    /// to create the steering wheel. inicializacionCircuitoOK stays false until InicializarJugador
    /// has finished.
    /// </summary>
    IEnumerator CorutinaInicializarPartida()
    {
        inicializacionCircuitoOK = false;
        // inicializar variables de la carrera
        escenaCircuitoAnterior = escenaCircuito;
        #region SONIDOS PARA CAJAS DE POWERUP
        // Five pooled 3D sources for powerup-box sounds are built only when SFX volume is above
        // zero and the current race has a non-empty powerup list; otherwise sonidosCajas is null.
        // Because this check runs before the default powerup list is filled in further down, a
        // race whose entry is still null gets no box sources.
        if (Config.volumenSFX > 0)
        {
            // Config.numeroActualDeCarrera is 1-based, hence the -1 on every index into the
            // per-race arrays.
            if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] != null && Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length > 0)
            {
                sonidosCajas = new AudioSource[5];
                for (int i = 0; i < 5; i++)
                {
                    GameObject audioSourcePaSonidoCajaDePow = new GameObject();
                    audioSourcePaSonidoCajaDePow.name = "audioSourceCajaPow" + i;
                    sonidosCajas[i] = audioSourcePaSonidoCajaDePow.AddComponent<AudioSource>();
                    sonidosCajas[i].loop = false;
                    // Takes the first mixer group whose path matches "FX"; the sources are heard
                    // fully in 3D between 1 and 20 units.
                    sonidosCajas[i].outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];
                    sonidosCajas[i].spatialBlend = 1f;
                    sonidosCajas[i].minDistance = 1;
                    sonidosCajas[i].maxDistance = 20;
                    sonidosCajas[i].playOnAwake = false;
                }
            }
            else
                sonidosCajas = null;
        }
        else
            sonidosCajas = null;
        #endregion
        // Listeners from a previous race are removed before the reset, so camera-change callbacks
        // from that race cannot run during this one.
        eventoCambioCamara.RemoveAllListeners();
        ResetearGameManager();

        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            StartRaceOnline();
        }
        #region Creación de prefabs de jugador, indicadores y manos
        // creamos las manos
        GameObject prefabManos = null;
        // The hands and player prefabs are read right after these calls. If a lookup returns null,
        // the GetComponent calls that follow throw.
        prefabManos = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "Manos");
        movimientoManos = prefabManos.GetComponent<MovimientoManos>();
        // helper para metralleta
        GameObject helperMetralleta = new GameObject();
        helperMetralleta.name = "helperPosicionCabeza";
        tHelperPosicionCabeza = helperMetralleta.transform;

        // helper para camaras alternativas
        GameObject helperCamara = new GameObject();
        helperCamara.name = "helperPosicionAlternativaCamara";
        tHelperPosicionAlternativaCamara = helperCamara.transform;
        GameObject playerPrefab = null;
        plataforma = Config.plataforma;
        // Selects the player rig for the platform. Any other platform leaves playerPrefab null,
        // and the GetComponent call on it below then throws.
        switch (plataforma)
        {
            case GameManager.PlataformaJuego.SteamVR:
                playerPrefab = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerSteam");
                break;

            case GameManager.PlataformaJuego.Oculus:
                playerPrefab = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerOpenVR");
                break;

            case GameManager.PlataformaJuego.PS4:
                playerPrefab = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerPS4");
                break;

            case GameManager.PlataformaJuego.Ios:
                playerPrefab = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PlayerIOS");
                break;

            default:
                break;
        }
        // guardamos los objetos de las manos del player
        tManoDchaVisible = prefabManos.transform.Find("manoDcha");
        tManoIzdaVisible = prefabManos.transform.Find("manoIzda");
        // guardamos los datos de la plataforma en la que estamos

        playerGenerico = playerPrefab.GetComponent<PlayerGenerico>();
        tCabeza = playerGenerico.tCabeza;
        tHelperIKCabeza = playerGenerico.tHelperIKCabeza;

        tModeloManoDchaVisible = prefabManos.transform.Find("manoDcha/pivotManoRayman_v2/ManoRayman");
        tModeloManoIzdaVisible = prefabManos.transform.Find("manoIzda/pivotManoRayman_v2/ManoRayman");

        manoRaymanDcha = prefabManos.transform.Find("manoDcha/pivotManoRayman_v2").GetComponent<ManoRayman>();
        manoRaymanIzda = prefabManos.transform.Find("manoIzda/pivotManoRayman_v2").GetComponent<ManoRayman>();
        tSensorCorregidoManoDcha = playerGenerico.tSensorDerechoCorregido;
        tSensorCorregidoManoIzda = playerGenerico.tSensorIzquierdoCorregido;
        tZonaDeJuego = playerGenerico.tZonaDeJuego;

        // instanciamos el prefab del volante
        tVolanteDios = Instantiate(prefabVolanteDios, tZonaDeJuego).transform;
        tVolanteDios.name = "volante-dios";
        tVolante = tVolanteDios.transform.Find("VolanteMovible");
        tVolanteDios.transform.parent = null;
        tVolanteDios.transform.position = new Vector3(0, -3000, 0);
        tVolanteDios.transform.eulerAngles = new Vector3(0, 0, 0);
        tVolanteDios.transform.localScale = new Vector3(5, 5, 5);
        scriptVolanteDiosParaReferenciasRecreativa = tVolanteDios.GetComponent<VolanteDios>();
        // The arcade pilot is read from the wheel's first child only in VR mode; without VR,
        // pilotoRecreativa is not set here.
        if (!Config.juegoSinVR)
        {
            pilotoRecreativa = scriptVolanteDiosParaReferenciasRecreativa.transform.GetChild(0).GetComponent<PilotoEnRecreativa>();
        }
        #region prefab circuito e indicadores
        try
        {
            int numeroFranciaMal = int.Parse(Config.circuito[Config.numeroActualDeCarrera - 1].Split('_')[0]);
        }
        catch
        {
            Debug.Log("1585 GameManager: " + Config.circuito[Config.numeroActualDeCarrera - 1]);
        }

        // creamos los indicadores
        string nombrePrefabLiteralConKinect = "indicadores";
        string nombrePrefabLiteralConoVR = "CanvasNoVR";
        // VR uses the "indicadores" prefab and non-VR uses "CanvasNoVR". Only the VR version is
        // attached to the wheel below.
        string nombrePrefabLiteral = nombrePrefabLiteralConKinect;
        if (Config.juegoSinVR)
        {
            nombrePrefabLiteral = nombrePrefabLiteralConoVR;
        }
        GameObject gm = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", nombrePrefabLiteral);

        indicadores = gm.GetComponent<Indicadores>();

        tIndicadores = gm.transform;

        if (!Config.juegoSinVR)
        {
            PonerIndicadoresEnVolante();
        }
        #endregion
        #endregion
        empujadorCamaraActual = new Vector3(0, 0, 0);
        empujadorCamaraDestino = new Vector3(0, 0, 0);
        // Scales the hands up by 10/3 for the race; FinalizarCarrera later sets them to 0.6 when
        // the control mode is not head-only.
        movimientoManos.transform.localScale = Vector3.one * (10f / 3f);
        // Any InicializarJugador run still in progress is stopped first, so two player
        // initialisations never overlap.
        if (InicializarJugadorCor != null) StopCoroutine(InicializarJugadorCor);
        InicializarJugadorCor = StartCoroutine(InicializarJugador());
        yield return InicializarJugadorCor;
        // Set only after player initialisation finishes, so code that checks this flag sees a
        // fully initialised circuit.
        inicializacionCircuitoOK = true;
        
          yield return WaitsForCorutines.dameEspera(0.5f);

        // The arcade camera starts low (0.5) in VR; at the end of this coroutine, 5 s after the
        // start, it is raised to 2.6.
        if (tipoCamara == TipoCamara.recreativa && !Config.juegoSinVR)
        {
            scriptCamaraiRDS.height = 0.5f;
        }
        if (configKartJugador)
        {
            if (configKartJugador.tPuntoCamaraiRDS)
                scriptCamaraiRDS.target = configKartJugador.tPuntoCamaraiRDS;
        }
        scriptCamaraiRDS.SetTargetPosition();
        // PowerUPs   
        if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] == null)
        {
            // A race with no powerup list gets all nine types, cast from 0 to 8. An empty,
            // non-null list instead means no powerups, and the scene's "PowerUps" object is
            // destroyed.
            Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[9];
            for (int i = 0; i < Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length; i++)
            {
                Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][i] = (Powerup.TipoPowerup)i;
            }
        }
        // The circuit's "PowerUps" object, if present, either gets ManagerPowerupsCircuito or is
        // destroyed, depending on the list length.
        GameObject pre = GameObject.Find("PowerUps");
        if (Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length <= 0)
        {
            if (pre)
                Destroy(pre);
        }
        else
        {
            if (pre)
                pre.AddComponent<ManagerPowerupsCircuito>();
        }
        // desconexion forzada
        desconexionForzada = 0;


        // After a one-second wait the sound manager prepares its sources; any exception it throws
        // is swallowed so that race start continues.
        yield return WaitsForCorutines.dameEspera(1);
        try
        {
            ManagerSonidos.instance.PrepararAudioSources();
        }
        catch
        {

        }
        // haEmpezado is set and the black loading camera is removed before the online or offline
        // start logic runs.
        haEmpezado = true;
        LoadingCamera.instance.DesactivarCamaraNegraAsync();
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            // comprobación de si estamos en una carrera online jugada con amigos. Se lanza la carrera cuando el master lo ordena y ya está todo el mundo cargado (mediante funciones RPC)
            if (PhotonNetwork.isMasterClient)
            {
                // A waiting race on the master creates the networked GameSession scene object and
                // starts immediately, without waiting for other players.
                if (carreraDeEspera || estadoActualDelJuego == estadosDelJuego.EnCarreraDeEspera)
                {
                    PhotonNetwork.InstantiateSceneObject("GameSession", Vector3.zero, Quaternion.identity, 0, null);
                    ComenzarLaCarrera();
                    
                }
                else
                {
                    // se ha instanciado el gameSession y hay que hacer el esperar a que estén todos los demás
                    // si es de carrera debe enviar que está listo para que la ejecute
                    enCarreraNormal = true;
                    // The master reports that it has loaded, then polls every 0.2 s until the
                    // other players are ready.
                    CambiarDeEstado(estadosDelJuego.EsperandoJugadoresEnCarrera);
                    miCochePhoton.EnviarComunicarQueYaHaCargadoMasterLaCarreraNormal();
                    WaitForSeconds tiempoEsperaEstado = WaitsForCorutines.dameEspera(0.2f);
                    bool haEntrado = false;

                    while (!haEntrado)
                    {
                        yield return tiempoEsperaEstado;
                        // Each poll adds at least 0.2 to desconexionForzada, so the 400 limit is
                        // passed after at most 2000 polls. That is roughly 400 s of waiting or
                        // more.
                        desconexionForzada += Time.deltaTime + 0.2f;
                        if (desconexionForzada > 400)
                        {
                            DisconnectedOnline("#TIMEEXPIRED-CONNECTIONLOSED");
                        }
                        // The master does not count itself. With 4 players in playerList, the loop
                        // ends once 3 cars have reported ready.
                        if (numeroDeCochesPreparados.Count >= PhotonNetwork.playerList.Length - 1)
                        {
                            haEntrado = true;
                            miCochePhoton.EnviarComunicarQueEmpiezaPartida();



                        }
                    }
                    // The race start time is computed only after everyone is ready, just before
                    // the race begins.
                    CalcularTiempoInicioCarreraEnEpoch();
                    ComenzarLaCarrera();
                }
            }
            else
            {
                // Non-master clients only start the indicators here; the master's start message
                // drives the rest.
                indicadores.EmpezarCarrera();
            }
        }
        else
        {
            // When a television manager exists, it runs the offline start. Otherwise the state
            // goes to IniciandoCarrera with the grid radio, and after 4 s to EnCarrera with the
            // start radio.
            if (TelevisionManager.instance != null)
            {
                TelevisionManager.instance.IniciarCarrera();
            }
            else
            {
                CambiarDeEstado(estadosDelJuego.IniciandoCarrera);

                radioManager.radioPrioritaria(RadioManager.EventoRadio.RepasoParrilla);
                ComenzarLaCarrera();
                yield return WaitsForCorutines.dameEspera(4f);


                radioManager.radioPrioritaria(RadioManager.EventoRadio.InicioCarrera);
                CambiarDeEstado(estadosDelJuego.EnCarrera);
            }

            CalcularTiempoInicioCarreraEnEpoch();
        }
        if (Config.juegoSinVR)
        {
            indicadores.SacarGuardarCanvasNoVR(true);
        }

        // tiempos de inicio carrera
        yield return WaitsForCorutines.dameEspera(5f);
        // Restores the normal arcade camera height 5 s after the start sequence, if that camera
        // still exists.
        if (tipoCamara == GameManager.TipoCamara.recreativa && scriptCamaraiRDS)
        {
            scriptCamaraiRDS.height = 2.6f;
        }
    }

    #region Funciones relacionadas con la "misión contrincantes"

    // momento en el que se llegó al último puesto
    float tiempoLlegadaUltimoPuesto = float.NegativeInfinity;

    // la N (segundos) de la misión de pasar de último a primero, la que me toca hacer
    float misionValorN
    {
        get
        {
            // The N for the last-to-first mission comes from the easy mission when its type is 42,
            // and otherwise from the hard mission.
            Progreso.MisionActual misionFacil = Progreso.PlayerProgreso.instance.misionFacilQueMeTocaHacer;
            return misionFacil.tipoMisionDatos.tipo == 42 ? misionFacil.parametroN : Progreso.PlayerProgreso.instance.misionDificilQueMeTocaHacer.parametroN;
        }
    }

    /// <summary>
    /// Called with the player's new position. It does nothing unless the state is EnCarrera. It
    /// updates the last-to-first flag and the per-position timestamps used for the overtaking
    /// flags.
    /// </summary>
    public void ComprobarMisionesDeAdelantamiento(int posicionNueva)
    {
        if (estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera)
            return;
        // misión de pasar de ser ultimo a primero en N segundos
        if (posicionNueva == 8)
        {
            // Position 8 is treated as last place. tiempoLlegadaUltimoPuesto starts at negative
            // infinity, so reaching first without ever having been last gives an infinite gap,
            // which never beats N.
            tiempoLlegadaUltimoPuesto = Time.time;
        }
        else if (posicionNueva == 1)
        {
            // Example: last at t=10 and first at t=25 with N=20 gives a gap of 15 < 20, so the
            // flag is set.
            if (Time.time - tiempoLlegadaUltimoPuesto < misionValorN)
            {
                misionPasaDeSerUltimoAPrimeroEnNSegundos = true;
            }
        }
        // misión de pasar de cochea 5 en N segundos
        if (posicionNueva == PartidaSync.instance.datosCoches.Count)
        {

            // Reaching the last position by car count records no timestamp and stops here.
            return;
        }
        else if (posicionNueva == 1)
        {
            // voyPrimero marks that the player holds first place. On the first drop out of first
            // place, slot 1 is overwritten with the current time.
            voyPrimero = true;
        }
        else
        {
            if (voyPrimero)
            {
                tiemposAdelantamiento[1] = Time.time;
                voyPrimero = false;
            }
        }

        // Slot p of tiemposAdelantamiento always holds the last time position p was reached.
        // Position 1 uses slot 1, and slot 0 is never written here.
        int offsetPos = posicionNueva - 1;
        tiemposAdelantamiento[offsetPos + 1] = Time.time;
        // Checks for the 4-car flag need slot p+3 to exist within the car count. With 8 cars,
        // positions 5 and above return here.
        if (posicionNueva + 4 > PartidaSync.instance.datosCoches.Count)
        {
            return;
        }

        // Compares reaching this position with the time recorded for the position three places
        // behind. Example with 8 cars: reaching 2nd at t=30 when 5th was reached at t=27 gives 3 <
        // 4, so the flag is set.
        if (tiemposAdelantamiento[offsetPos + 1] - tiemposAdelantamiento[offsetPos + 4] < 4)
        {
            misionPasaA4CochesEn4Segundos = true;
        }
        if (posicionNueva + 5 > PartidaSync.instance.datosCoches.Count)
        {
            return;
        }
        // The same check one place further back: slot p+4 must have been reached less than 5 s
        // before slot p. With 8 cars, this is checked only up to position 3.
        if (tiemposAdelantamiento[offsetPos + 1] - tiemposAdelantamiento[offsetPos + 5] < 5)
        {
            misionPasaA5CochesEn5Segundos = true;
        }
    }

    #endregion
    /// <summary>
    /// Coroutine started by FinDeCarrera. It updates win and loss streaks, then hands the view to
    /// the end-of-race follow camera on the player's kart.
    /// </summary>
    IEnumerator FinalizarCarrera()
    {
        EVP.VehicleController vehicle = configKartJugador.m_VehicelCtl;
        if (!vehicle)
        {
            vehicle = configKartJugador.transform.GetComponent<EVP.VehicleController>();
        }
        // The player's vehicle is marked as not AI before TerminarCarrera is called on it below. A
        // negative speed at the line sets the backwards-finish mission flag.
        vehicle.esDeIA = false;
        if(vehicle.speed < 0)
        {
            misionHeEntradoAMetaDeCulo = true;
        }
        // First place counts as a win and positions above 3 count as a loss; positions 2 and 3
        // leave the streak unchanged.
        if (miCochePhoton.posicion == 1)
        {
            Progreso.PlayerProgreso.instance.SetRachaVictoriasDerrotas(true);
        }
        if (miCochePhoton.posicion > 3)
        {
            Progreso.PlayerProgreso.instance.SetRachaVictoriasDerrotas(false);
        }
        // When enPodio is set, the coroutine stops after the streak update and skips the camera
        // and UI changes.
        if (enPodio)
            yield break;
        if (tipoCamara != TipoCamara.recreativa)
            movimientoManos.camaraManager.CambiarCamara(GameManager.TipoCamara.recreativa, true, true, true, false);
        tZonaDeJuego.localScale = Vector3.one;
        // Waits 0.1 s after forcing the arcade camera, then closes the pause screen if it is open,
        // and only then moves to FinDeCarrera.
        yield return WaitsForCorutines.dameEspera(0.1f);
        if (pantallaPausa.pausado)
        {
            pantallaPausa.DesactivarPause();
        }

        CambiarDeEstado(estadosDelJuego.FinDeCarrera);
        // The follow camera component is reused if present, or added once to the arcade camera
        // object. The arcade camera script is then disabled so it no longer moves the view.
        CamaraSeguidoraCocheFinCarrera camaraSeguidoraCuerpoCocheFinCarrera = scriptCamaraiRDS.transform.gameObject.GetComponent<CamaraSeguidoraCocheFinCarrera>();
        if (!camaraSeguidoraCuerpoCocheFinCarrera)
        {
            camaraSeguidoraCuerpoCocheFinCarrera = scriptCamaraiRDS.transform.gameObject.AddComponent<CamaraSeguidoraCocheFinCarrera>();
        }
        camaraSeguidoraCuerpoCocheFinCarrera.target = vehicle.transform;

        scriptCamaraiRDS.transform.LookAt(configKartJugador.piloto.transform, Vector3.up);
        scriptCamaraiRDS.enabled = false;
        if (Config.juegoSinVR)
        {
            indicadores.SacarGuardarCanvasNoVR(false);
        }
        configKartJugador.miColisionesCoche.ResetearPowerupEnMano();
        if (Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
        {
            movimientoManos.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        }
        // Puts the wheel model back into its end-of-race rotation: the first child at 180° on Z
        // and its child at zero.
        tVolante.GetChild(0).localEulerAngles = new Vector3(0, 0, 180);
        tVolante.GetChild(0).GetChild(0).localEulerAngles = new Vector3(0, 0, 0);
        vehicle.TerminarCarrera();
        // The follow camera starts after a delay that depends on finishing position, in
        // AcercarseAlJugador. The television video is removed one frame later.
        StartCoroutine(AcercarseAlJugador(camaraSeguidoraCuerpoCocheFinCarrera));
        yield return null;

        TelevisionManager.instance.QuitarVideo();
    }

    /// <summary>
    /// Checks end-of-race missions at the finish line, then starts FinalizarCarrera. Online
    /// notifications are turned off first so nothing more is sent for this race.
    /// </summary>
    public//tiene que ser publica para que se llame desde el script del coche, desde la deteccion de la linea de meta
    void FinDeCarrera()
    {
        // Mission flags: the horn was sounding at the line; no forward gear was ever used, so the
        // lap counts as done in reverse; and the lap had no crashes and, separately, no crashes
        // and no going off track.
        if (miCochePhoton.claxonSource.isPlaying) misionPasaPorMetaPitando = true;

        PartidaSync.instance.yaNoHacerNotificacionesOnlineASony = true;
        if(!instance.haHechoMarchaAdelante)
            instance.misionVueltaCompletadaMarchaAtras = true;
        if (instance.sinSalirmeDeCarretera && instance.sinChocarEnVuelta)
        {
            instance.misionSinSalirmeNiChocarmeEnUnaVuelta = true;
        }
        if (instance.sinChocarEnVuelta)
            instance.misionSinChocarmeEnUnaVuelta = true;

        StartCoroutine(FinalizarCarrera());
    }

    IEnumerator AcercarseAlJugador(CamaraSeguidoraCocheFinCarrera cam)
    {
        // Delay is (cars + 1 − position) × 0.5 s. With 8 cars, 1st waits 4 s and 8th waits 0.5 s,
        // so better finishers wait longer before the camera closes in.
        float duration = (PartidaSync.instance.datosCoches.Count + 1 - PartidaSync.instance.datosCoches[miCochePhoton.photonView.viewID].posicion) * 0.5f;
        yield return WaitsForCorutines.dameEspera(duration);
        cam.empezar = true;
    }

    /// <summary>
    /// Coroutine that closes the race. It stores play time, mode counters, the first-place streak
    /// and star results, then fades to black, saves progress and loads the next scene. It destroys
    /// this GameManager in every branch.
    /// </summary>
    IEnumerator TerminarCarreraPorFalloEnRanking()
    {
        Progreso.PlayerProgreso.instance.GuardarTiempoDeJuego();
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            Progreso.PlayerProgreso.instance.carrerasOnlineTotales++;
            PersistentDataManager.SetInt("carrerasOnlineTotales", PersistentDataManager.GetInt("carrerasOnlineTotales", 0));
        }
        else if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline)
        {
            Progreso.PlayerProgreso.instance.carrerasOfflineTotales++;
            PersistentDataManager.SetInt("carrerasOfflineTotales", PersistentDataManager.GetInt("carrerasOfflineTotales", 0));
        }
        else if (Config.modoDeJuego == Config.ModosDeJuego.carreraRapida)
        {
            Progreso.PlayerProgreso.instance.partidasRapidasTotales++;
            PersistentDataManager.SetInt("partidasRapidasTotales", PersistentDataManager.GetInt("partidasRapidasTotales", 0));
        }
        switch (Config.modoDeJuego)
        {
            case Config.ModosDeJuego.carreraOffline:
                PersistentDataManager.SetInt("PartidasOfflineJugadas", PersistentDataManager.GetInt("PartidasOfflineJugadas", 0) + 1);
                break;
            case Config.ModosDeJuego.carreraOnline:
                PersistentDataManager.SetInt("PartidasOnlineJugadas", PersistentDataManager.GetInt("PartidasOnlineJugadas", 0) + 1);
                break;
            case Config.ModosDeJuego.carreraRapida:
                PersistentDataManager.SetInt("PartidasRapidasJugadas", PersistentDataManager.GetInt("PartidasRapidasJugadas", 0) + 1);
                break;
        }
        // The streak of first places is kept only for online races not played with friends. A
        // disqualified win resets it to zero.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
        {
            // comprobamos la racha de primeros puestos conquistada con guardado local
            int rachaLocal = PersistentDataManager.GetInt("rachaDePrimerosPuestos", 0);
            if (miCochePhoton.posicion == 1 && !miCochePhoton.descalificado)
            {
                rachaLocal++;
            }
            else
            {
                rachaLocal = 0;
            }
            PersistentDataManager.SetInt("rachaDePrimerosPuestos", rachaLocal);
        }
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOffline)
        {
            int antiguasEstrellasGanadas = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuito(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]), Progreso.PlayerProgreso.instance.dificultadActual);
            // Stars are 4 minus the finishing position: 1st gives 3 and 3rd gives 1, while 4th and
            // worse give 0 or less and are never saved.
            int actualesEstrellasGanadas = (4 - miCochePhoton.posicion);

            // Offline stars are saved only when they beat the stored count for this circuit and
            // difficulty and the player is not disqualified. Otherwise the new-trophy flag is
            // cleared.
            if (((actualesEstrellasGanadas > antiguasEstrellasGanadas) && (actualesEstrellasGanadas > 0)) && !miCochePhoton.descalificado)
            {
                Progreso.PlayerProgreso.instance.GuardarEstrellasGanadasEnCircuito(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]), (4 - miCochePhoton.posicion), Progreso.PlayerProgreso.instance.dificultadActual);

            }
            else
                PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);

            Progreso.PlayerProgreso.instance.mostrarProgresoPorqueVengoDeCarrera = true;
        }
        else if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && Config.modoDeCarreraOnline != Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
        {
            int antiguoPtojador = -1;
            int antiguasEstrellasGanadas = -1;
            int actualesEstrellasGanadas = (4 - miCochePhoton.posicion);
            // Online results use four slots. The first slot whose stored stars are fewer than the
            // new count is chosen. Example: 2nd place (2 stars) with slots [3,2,1,0] picks slot 2.
            for (int i = 0; i < 4; i++)
            {
                antiguasEstrellasGanadas = Progreso.PlayerProgreso.instance.DimeEstrellasGanadasEnCircuitoOnline(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]), i);
                if (antiguasEstrellasGanadas < actualesEstrellasGanadas)
                {
                    antiguoPtojador = i;
                    break;
                }
            }

            // When a slot was found, its stored stars are already lower, so saving depends only on
            // the new count being positive and the player not disqualified.
            if (antiguoPtojador != -1)
            {
                if (((actualesEstrellasGanadas > antiguasEstrellasGanadas) && (actualesEstrellasGanadas > 0)) && !miCochePhoton.descalificado)
                {
                    Progreso.PlayerProgreso.instance.GuardarEstrellasGanadasEnCircuitoOnline(Progreso.PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]), (4 - miCochePhoton.posicion), antiguoPtojador);

                }
            }
            else
                PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);
        }
        else
            PersistentDataManager.SetInt("HeConseguidoNuevoTrofeo", 0);

        // Fades to black over one second, then writes the player progress to PlayerPrefs before
        // any scene change.
        yield return LoadingCamera.instance.ActivarPantallaNegraSync(1f);

        // guardar progreso.
        Progreso.DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();

        // lanzar la menú principal
        if (PersistentDataManager.GetInt("haHechoTutorial", 0) == 0)
        {
            // On the first completed race the tutorial flag is set, this manager is destroyed, and
            // the tutorial scene loads instead of the menu.
            PersistentDataManager.SetInt("haHechoTutorial", 1);
            if (instance)
                Destroy(instance.gameObject);
            LoadingCamera.instance.CargarEscena("EscenaTutorial", false);
            yield break;
        }
        // Games launched from the arcade menu go back to the sofa scene; all others load the main
        // menu. The manager is destroyed afterwards in both cases.
        if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
        {
            LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
        }
        else
        {
            LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false); // TOURINGKARTS PS4 CAMBIO NIVEL
        }
        if (instance)
            Destroy(instance.gameObject);
    }
}

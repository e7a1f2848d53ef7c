/*
 * Runs one race of the GameManager partial class, from setup to forced finish, with online play
 * going through Photon and PartidaSync. ComenzarLaCarrera, StartRaceOnline and
 * CargarEscenaCircuitoEInicializarPartida start a race, and InicializarPartida sends the local
 * car's data before starting the init coroutine. Update is a per-frame watchdog: it counts race
 * time and warm-up, start-wait and race-length timers, and calls AcabarCarrera or
 * DisconnectedOnline when one expires. AcabarCarrera runs AcabarLaCarrera once, which fixes the
 * rankings and force-finishes the AI cars. ResetearGameManager clears the per-race state so the
 * next race starts from scratch.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Networking;


public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Puts the per-race state back to its starting values so the same manager can run another
    /// race. In online mode it also restarts the stuck-client watchdog coroutine, so call it once
    /// per race and not again in the middle of one.
    /// </summary>
    public void ResetearGameManager()
    {
        posicionSalida = 1;
        carreraNormalPreparada = false;

        // Clearing the backing field makes ArrayCochesCircuitoParaNonMasterClients rebuild its car
        // list on its next read. Assigning the property two lines down has no effect, because its
        // setter ignores the value.
        cochesCircuitoParaNonMasterClients = null;
        cascosCoches.Clear();
        idJugadores.Clear();
        ArrayCochesCircuitoParaNonMasterClients = null;
        inicializacionCircuitoOK = false;
        // The init coroutines are stopped so a run left over from the last race can't keep writing
        // into the state being reset here.
        if (InicializarPartidaCor != null)
        {

            StopCoroutine(InicializarPartidaCor);

        }
        cochesJugadoresRivales.Clear();
        tkId = 0;
        if (InicializarJugadorCor != null)
        {
            StopCoroutine(InicializarJugadorCor);

        }
        // The keys are copied into a list first, so the loop writes to the dictionary without
        // iterating the collection it changes. Every known client goes back to waiting for a car.
        List<int> keys = new List<int>(datosClientes.Keys);
        foreach (int key in keys)
        {
            datosClientes[key] = PartidaSync.EstadoCliente.esperandoCoche;

        }

        tiempoCarrera = 0;

        tiempoCarrera = 0;
        instanciandoYaUno = null;
        tengoCocheAsignado = false;

        // Mission flags that track a rule broken during the race start true and switch off when it
        // fails. Counters start at zero, and flags that mark an achievement start false.
        misionSinSalirseDeLaPistaDuranteLaCarrera = true;
        misionSinChocarmeEnUnaVuelta = false;
        misionSinSalirmeNiChocarmeEnUnaVuelta = false;
        misionDriftsEnCarrera = 0;
        misionPasaPorMetaPitando = false;
        misionChoqueConCoche = false;
        misionChoqueConObstaculo = false;
        misionContadorNumeroDeRampasDeSaltoUsadasDuranteLaCarrera = 0;
        misionVueltaCompletadaMarchaAtras = false;

        sinSalirmeDeCarretera = true;
        sinChocarEnVuelta = true;
        haHechoMarchaAdelante = false;

        // Only online races get the watchdog coroutine. Any earlier one is stopped first so two
        // never run side by side.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
        {
            if (corBlindajeOnline != null) StopCoroutine(corBlindajeOnline);
            corBlindajeOnline = StartCoroutine(CorrutinaPorSiMeQuedoPilladoEnElOnline());
        }
        haEmpezado = false;
    }
    /// <summary>
    /// Reads the online nickname and country, then caches the anchor transforms under the "offsets"
    /// child that power-ups, hands and cameras use. Last, it restarts the waypoint search.
    /// </summary>
    void StartRaceOnline()
    {
        NICKNAMEJUGONLINE = Progreso.PlayerProgreso.instance.GetMatriculaDelJugador();
        // The current PAISJUGONLINE value is passed as the default, so it stays as it is when no
        // country has been saved.
        PAISJUGONLINE = PersistentDataManager.GetString("MiPais", PAISJUGONLINE);

        tiempoCarrera = 0;

        Transform t = transform.Find("IndicadoresFusiones");

        if (t)
        {
            controladorIndicadorFusiones = t.GetComponent<ControladorIndicadorDeFusiones>();
        }

        tOffsetManoVolanteIKIzda = transform.Find("offsets/offset-ik-manovolante-izda");
        tOffsetManoVolanteIKDcha = transform.Find("offsets/offset-ik-manovolante-dcha");

        LeerOffsetsManoDchaJugOnline();
        LeerOffsetsManoDchIA();
        LeerOffsetsPowerups();
        controladorNiebla = GetComponent<ControladorNiebla>();

        tOffsetPuntoiRDSMaxi = transform.Find("offsets/puntoCamaraiRDS-Maxi");
        tOffsetPuntoiRDSNormal = transform.Find("offsets/puntoCamaraiRDS-Normal");
        Transform tempOffsetVolandeDiosrespectoAHelperConduccion = transform.Find("offsets/helper-conduccion");

        // These helper offsets are only overwritten when their transform exists. Otherwise the
        // previous value stays, unlike the transform fields above, which become null when Find
        // fails.
        if (tempOffsetVolandeDiosrespectoAHelperConduccion)
        {
            offsetHelperConducionRespectoVolante = tempOffsetVolandeDiosrespectoAHelperConduccion.localPosition;
        }

        Transform tempOffsetVolandeDiosrespectoRebufo = transform.Find("offsets/helper-rebufo");

        if (tempOffsetVolandeDiosrespectoRebufo)
        {
            offsetHelperRebufoRespectoVolante = tempOffsetVolandeDiosrespectoRebufo.localPosition;
        }

        tOffsetVolanteDiosHijoDeHelperPosicionCabeza = transform.Find("offsets/helper-volantedios");
        tOffsetIndicadorHijoDeVolante = transform.Find("offsets/helper-offsetindicador");
        tOffsetVolanteDiosEnPuntoAnclajeKart = transform.Find("offsets/helper-offsetVolanteDiosEnPuntoAnclajeKart");

        // The waypoint coroutine is stopped before it is restarted, so at most one search runs.
        // ComenzarLaCarrera uses the same pattern.
        if (corBuscarWaypoints != null)
        {
            StopCoroutine(corBuscarWaypoints);
        }
        corBuscarWaypoints = StartCoroutine(BuscarWaypoints());

    }

    /// <summary>
    /// Turns a 0–1 volume into a mixer value in decibels by rounding to the nearest tenth and
    /// looking up a fixed curve. For example 0.34 gives round(3.4) = 3, which becomes -10; 0 gives
    /// -80, which the Unity mixer treats as silence. A value that rounds outside 0–10 matches no
    /// case and is passed through unchanged.
    /// </summary>
    public void ActualizarAudioMixer(string grupo, float valor)
    {
        switch (Mathf.RoundToInt(valor * 10))
        {
            case 0:
                valor = -80;
                break;
            case 1:
                valor = -50;
                break;
            case 2:
                valor = -20;
                break;
            case 3:
                valor = -10;
                break;
            case 4:
                valor = -6;
                break;
            case 5:
                valor = -3;
                break;
            case 6:
                valor = -1.5f;
                break;
            case 7:
                valor = 0;
                break;
            case 8:
                valor = 2;
                break;
            case 9:
                valor = 5;
                break;
            case 10:
                valor = 10;
                break;
        }
        // The value is written to the mixer of the singleton instance, not of this object, so
        // calls on any GameManager reach the shared mixer. Nothing is written while no instance
        // exists.
        if (instance)
        {
            instance.audioMixer.SetFloat(grupo, valor);
        }
    }

    public float GetTiempoCarrera()
    {
        return tiempoCarrera;
    }

    /// <summary>
    /// Fills waypointsTotales with the children of the "RacingLine" object found under the first
    /// child of the scene object named "iRDS". It exits at once in the sofa, menu and tutorial
    /// scenes, which have no circuit.
    /// </summary>
    IEnumerator BuscarWaypoints()
    {
        Scene escena = SceneManager.GetActiveScene();
        if (escena == SceneManager.GetSceneByName("EscenaSofa") || escena == SceneManager.GetSceneByName("Menu_TouringKarts 1") || escena == SceneManager.GetSceneByName("EscenaTutorial"))
        {
            // The coroutine handle is set to null before every exit, so callers can tell through
            // corBuscarWaypoints whether a search is still running.
            corBuscarWaypoints = null;
            yield break;
        }
        GameObject irds;

        // The iRDS object can appear after this starts, for example while a circuit scene is
        // loading, so it is polled once per esperawaypoints wait until it exists.
        do
        {
            irds = GameObject.Find("iRDS");
            yield return esperawaypoints;
        } while (irds == null);
        Transform HForw = irds.transform.GetChild(0).Find("Waypoints");
        HForw = irds.transform.GetChild(0).Find("RacingLine");

        // The array holds the RacingLine children in hierarchy order, so index i is the i-th point
        // along the line.
        waypointsTotales = new Transform[HForw.childCount];
        for (int i = 0; i < HForw.childCount; i++)
        {
            waypointsTotales[i] = HForw.GetChild(i);
        }

        corBuscarWaypoints = null;

    }


    /// <summary>
    /// Runs every frame as a set of independent timers that guard online races against clients
    /// getting stuck or races never ending. It also counts race time and refreshes mission
    /// progress.
    /// </summary>
    void Update()
    {
        // Only the master client, on lap 3 of the Mexico circuit with dynamic ramps not set to
        // always off, turns on the dynamic track elements, once. yaHeActivadoPista blocks repeats
        // and is not cleared in ResetearGameManager.
        if (estadoActualDelJuego != estadosDelJuego.EnCarreraDeEspera && !yaHeActivadoPista &&
              PhotonNetwork.isMasterClient && numeroDeVueltaActual == 3 &&
              Config.circuito[Config.numeroActualDeCarrera - 1] == Progreso.PlayerProgreso.instance.NombreDelCircuitoConEsteNumero((int)Progreso.PlayerProgreso.NombresDeCircuitos.mexico)
              && Progreso.PlayerProgreso.instance.rampaDinamicas != Progreso.PlayerProgreso.EstadoRampasDinamicas.ApagadasSiempre)
        {
            PartidaSync.instance.ActivarCircuito((int)Progreso.PlayerProgreso.NombresDeCircuitos.mexico);
            yaHeActivadoPista = true;
        }

        // After the waiting-room countdown (tiempoEsperaOnline) reaches zero, extra warm-up time
        // builds up. Passing tiempoMaxDesc disconnects the client, with the limit doubled while
        // the loading camera shows its black screen. Past 15 seconds the master forces the start
        // once.
        if (tiempoEsperaOnline <= 0 && estadoActualDelJuego == estadosDelJuego.EnCarreraDeEspera && PartidaSync.instance)
        {
            tiempoExtraEnWarmUp += Time.deltaTime;
            int multiplicadorDescaliada = 1;
            if (LoadingCamera.instance.estadoActual == LoadingCamera.EstadosCamaraLoading.pantallaNegraActivada)
            {
                multiplicadorDescaliada = 2;
            }
            if (tiempoExtraEnWarmUp > tiempoMaxDesc * multiplicadorDescaliada)
            {
                DisconnectedOnline("#TryingToConnect");
            }
            if (PhotonNetwork.isMasterClient && tiempoExtraEnWarmUp > 15 && !heForzadoInicio)
            {
                gameSession.ForzarEmpezarCarrera();
                heForzadoInicio = true;
            }
        }
        else
        {
            // Leaving the waiting state, or having countdown time left, resets the extra warm-up
            // count, so only time spent stuck in a row is counted.
            tiempoExtraEnWarmUp = 0;
        }

        // The master ends an online race once it has run 600 seconds with nobody across the line.
        // Setting the remaining time to -20 keeps the finish-line countdown below zero, and
        // AcabarCarrera's guard keeps the end routine from starting twice.
        if (!AlguienHaPasadoPorMeta && PhotonNetwork.isMasterClient && Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera)
        {
            tiempoMaximoDeCarreraOnline += Time.deltaTime;
            if (tiempoMaximoDeCarreraOnline > 600)
            {
                tiempoRestanteParaFinalizarCarrera = -20;
                AcabarCarrera();
            }
        }

        // More than 70 seconds in a row spent waiting for players or starting the race disconnects
        // the client. The counter resets whenever the game is in any other state.
        if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && (estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera || estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera))
        {
            tiempoDesconexionPorNoEmpezar += Time.deltaTime;
            if (tiempoDesconexionPorNoEmpezar > 70)
            {
                tiempoMaximoDeCarreraOnline = 0;
                DisconnectedOnline("#TIMEEXPIRED-CONNECTIONLOSED");
            }
        }
        else
        {
            tiempoDesconexionPorNoEmpezar = 0;

        }
        // Race time only runs during the race and after it ends, so it keeps counting while late
        // cars finish. In the waiting room the online countdown ticks down instead, and the
        // waiting indicators are refreshed.
        if (estadoActualDelJuego == estadosDelJuego.EnCarrera || estadoActualDelJuego == estadosDelJuego.FinDeCarrera)
        {

            tiempoCarrera += Time.deltaTime;
        }
        else
        {
            if (estadoActualDelJuego == estadosDelJuego.EnCarreraDeEspera && !haEntradoEnEnviarStartOnline)
            {
                tiempoEsperaOnline -= Time.deltaTime;
                if (indicadores)
                {
                    indicadores.ActualizarJugOnline();
                    indicadores.ActualizarTiempoEspera();
                }
            }
        }

        // The grace period, in seconds, allowed after blindarOnlinetiempoEntreLlegadas before the
        // ranking-failure end is forced.
        int secondsCountDown = 15;

        if (enPodio)
        {
            secondsCountDown = 18;
        }


        // If the local driver hasn't finished within the grace period after the recorded arrival
        // time, and no such end has begun, TerminarCarreraPorFalloEnRanking starts. A time of -1
        // turns this check off.
        if (configKartJugador && configKartJugador.piloto && blindajeFinCarrera == null && !enPodio && !configKartJugador.piloto.finalCarrera && blindarOnlinetiempoEntreLlegadas != -1 &&
             blindarOnlinetiempoEntreLlegadas + secondsCountDown < Time.time)
        {
            blindajeFinCarrera = StartCoroutine(TerminarCarreraPorFalloEnRanking());
        }


        // Once a car has crossed the finish line, the rest have tiempoRestanteParaFinalizarCarrera
        // seconds (10 after ResetearTiempoRestanteParaPasarPorMeta). When it runs out the race
        // ends, called each frame, with AcabarCarrera's guard keeping it to one run.
        if (AlguienHaPasadoPorMeta)
        {


            tiempoRestanteParaFinalizarCarrera -= Time.deltaTime;
            if (tiempoRestanteParaFinalizarCarrera <= 0)
            {
                AcabarCarrera();
            }
        }

        // Mission progress is checked at most once every 2 seconds, during or after the race, and
        // only after playing with others in a mode other than the default. It is skipped under
        // ArcadeVR monetization.
        if (heJugadoConAlguien && Config.modoDeJuego != default(Config.ModosDeJuego) && Config.monetizacion != Config.Monetizacion.ArcadeVR && tiempoActualizacionMisiones + 2f < Time.time)
        {
            if (estadoActualDelJuego == estadosDelJuego.EnCarrera || estadoActualDelJuego == estadosDelJuego.FinDeCarrera)
            {
                Progreso.PlayerProgreso scriptprogreso = Progreso.PlayerProgreso.instance;
                Progreso.PlayerProgreso.EstadoMisionEnCarrera estadoMision = Progreso.PlayerProgreso.EstadoMisionEnCarrera.progreso;

                // The easy mission is checked until it is marked done in this race. It counts as
                // done if the check reports it so, or if the mission's own state is no longer "not
                // completed". The result is shown in the indicators, with true meaning the easy
                // slot.
                if (!misionfacilCompletada ||
                    (scriptprogreso.misionFacilQueMeTocaHacer.estadoMision != Progreso.MisionActual.EstadoMision.completadaSinCobrar && !misionfacilCompletada))
                {
                    scriptprogreso.ComprobarEstadoMision(scriptprogreso.misionFacilQueMeTocaHacer.tipoMisionDatos.tipo, scriptprogreso.misionFacilQueMeTocaHacer.parametroN, null, out estadoMision, false);
                    if (scriptprogreso.misionFacilQueMeTocaHacer.estadoMision != Progreso.MisionActual.EstadoMision.sinCompletar)
                    {
                        estadoMision = Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada;
                    }
                    indicadores.ActualizarMisiones(true, estadoMision, false);
                    if (estadoMision == Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada)
                    {
                        misionfacilCompletada = true;
                    }
                }

                // The same check for the hard mission, shown in the indicators with false meaning
                // the hard slot.
                if (!misionDificilCompletada ||
                (scriptprogreso.misionDificilQueMeTocaHacer.estadoMision != Progreso.MisionActual.EstadoMision.completadaSinCobrar && !misionDificilCompletada))
                {
                    scriptprogreso.ComprobarEstadoMision(scriptprogreso.misionDificilQueMeTocaHacer.tipoMisionDatos.tipo, scriptprogreso.misionDificilQueMeTocaHacer.parametroN, null, out estadoMision, false);
                    if (scriptprogreso.misionDificilQueMeTocaHacer.estadoMision != Progreso.MisionActual.EstadoMision.sinCompletar)
                    {
                        estadoMision = Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada;
                    }
                    indicadores.ActualizarMisiones(false, estadoMision, false);
                    if (estadoMision == Progreso.PlayerProgreso.EstadoMisionEnCarrera.completada)
                    {
                        misionDificilCompletada = true;
                    }
                }
                tiempoActualizacionMisiones = Time.time;

            }


        }





    }

    /// <summary>
    /// The acabando flag makes this idempotent, so the per-frame callers in Update start
    /// AcabarLaCarrera at most once. The flag is not cleared in this file.
    /// </summary>
    void AcabarCarrera()
    {
        if (acabando)
        {
            return;
        }
        StartCoroutine(AcabarLaCarrera());
        acabando = true;
    }


    /// <summary>
    /// Ends the race: it marks the ending as a disqualification, switches to FinDeCarrera, fixes
    /// every car's ranking at its current position and force-finishes every AI controller that
    /// hasn't finished. Off the podium it then fades to black.
    /// </summary>
    IEnumerator AcabarLaCarrera()
    {
        acabaPorDescalificacion = true;
        if (estadoActualDelJuego != estadosDelJuego.FinDeCarrera)
        {
            CambiarDeEstado(estadosDelJuego.FinDeCarrera);
        }
        enPodioYHechoCamaraNegra = true;
        // Rankings are copied from live positions before any car is force-finished, so the order
        // at the end matches the track order at this moment.
        foreach (int id in PartidaSync.instance.datosCoches.Keys)
        {
            PhotonView ph = PartidaSync.instance.DameCochePhotonView(id);
            CochePhoton cp = null;
            if (ph)
            {
                cp = ph.GetComponent<CochePhoton>();
            }
            if (cp)
            {
                cp.posicionRanking = cp.posicion;
            }
        }
        int totalcoches = PartidaSync.instance.datosCoches.Count;
        int cont = 0;
        // A frame passes after the state change before the AI controllers are gathered.
        yield return null;
        List<IRDS.AI.IRDSCarControllerAI> irdss = new List<IRDS.AI.IRDSCarControllerAI>();
        // Exceptions while gathering are swallowed, so the loop keeps the controllers found before
        // a failure and the end routine still goes on.
        try
        {
            foreach (int id in PartidaSync.instance.datosCoches.Keys)
            {
                {
                    PhotonView ph = PartidaSync.instance.DameCochePhotonView(id);
                    IRDS.AI.IRDSCarControllerAI iri = null;
                    if (ph)
                    {
                        iri = ph.GetComponent<IRDS.AI.IRDSCarControllerAI>();
                    }

                    if (iri && !iri.GetEndRace())
                    {
                        if (!irdss.Contains(iri))
                        {
                            irdss.Add(iri);
                        }

                        cont++;
                    }
                }

            }
        }
        catch
        {
        }
        // AI cars are force-finished one at a time, 0.05 s apart. An exception from one car is
        // ignored so the rest still finish.
        for (int i = 0; i < irdss.Count; i++)
        {
            try
            {
                irdss[i].EndRaceForced();
            }
            catch
            {
            }
            yield return WaitsForCorutines.dameEspera(0.05f);
        }
        irdss.Clear();

        yield return WaitsForCorutines.dameEspera(1);
        
        if (!enPodio)
        {
            yield return LoadingCamera.instance.ActivarPantallaNegraSync(1);
        }
        
    }

    /// <summary>
    /// Builds, on first read, an array of car GameObjects in the order of PartidaSync's datosCoches
    /// keys, then returns the cached array until ResetearGameManager clears the backing field. A
    /// car with no PhotonView leaves a null entry. The setter does nothing.
    /// </summary>
    public GameObject[] ArrayCochesCircuitoParaNonMasterClients
    {

        get
        {
            if (cochesCircuitoParaNonMasterClients == null)
            {
                GameObject[] temp = new GameObject[PartidaSync.instance.datosCoches.Keys.Count];
                int i = 0;
                foreach (int id in PartidaSync.instance.datosCoches.Keys)
                {

                    PhotonView ph = PartidaSync.instance.DameCochePhotonView(id);
                    GameObject go = ph ? ph.gameObject : null;

                    temp[i] = go;
                    i++;
                }
                cochesCircuitoParaNonMasterClients = temp;
                return temp;
            }
            else
            {
                return cochesCircuitoParaNonMasterClients;
            }

        }
        set
        {

        }
    }
    /// <summary>
    /// Starts the television broadcast and restarts the waypoint search, since the circuit's iRDS
    /// object may have changed since the last search.
    /// </summary>
    public void ComenzarLaCarrera()
    {
        TelevisionManager.instance.IniciarCarrera();
        if (corBuscarWaypoints != null)
        {
            StopCoroutine(corBuscarWaypoints);
        }
        corBuscarWaypoints = StartCoroutine(BuscarWaypoints());

    }

    /// <summary>
    /// Gives the remaining cars 10 seconds to cross the line, which Update counts down after the
    /// first car finishes.
    /// </summary>
    public void ResetearTiempoRestanteParaPasarPorMeta()
    {
        tiempoRestanteParaFinalizarCarrera = 10;
    }

    /// <summary>
    /// Makes nearby AI and player cars jump with a force that depends on distance. It is full
    /// strength inside a quarter of zonaAfectada, 1000 beyond three quarters, and 2000 -
    /// 1000·distance/zonaAfectada in between, all times multiplicadorFuerza. For example, zona 20
    /// at distance 10 gives 2000 - 500 = 1500. Cars beyond zonaAfectada are not affected.
    /// </summary>
    public static void EfectoTemblorEnLosCochesQueTengoCerca(Vector3 miPosicion, float zonaAfectada, int multiplicadorFuerza = 1)
    {
        foreach (int id in PartidaSync.instance.datosCoches.Keys)
        {
            PhotonView ph = PartidaSync.instance.DameCochePhotonView(id);
            if (ph)
            {
                {
                    GameObject go = ph.gameObject;
                    float distance = Vector3.Distance(miPosicion, go.transform.position);

                    if (distance < zonaAfectada)
                    {
                        CochePhoton cp = go.GetComponent<CochePhoton>();

                        if (cp.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.IA || cp.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.jugador)
                        {

                            float zonaInnerSinsaltoDistan = zonaAfectada / 4 * 3;
                            float zonaOuterSinSaltoDistan = zonaAfectada / 4;
                            float fuerzaAplicada = 2000 * multiplicadorFuerza;
                            if (distance > zonaInnerSinsaltoDistan)//fuera del anillo del temblor hacia afuera
                            {
                                fuerzaAplicada = 1000 * multiplicadorFuerza;
                            }
                            else
                            {
                                if (distance < zonaOuterSinSaltoDistan)//el anillo mas intenso del temblor
                                {
                                    fuerzaAplicada = 2000 * multiplicadorFuerza;

                                }
                                else//el anillo degradado
                                {
                                    fuerzaAplicada = distance * (-1000 / zonaAfectada) + 2000;
                                    fuerzaAplicada = fuerzaAplicada * multiplicadorFuerza;
                                }

                            }

                            // Whether the force is applied is left to the car's collision
                            // component, which by its name only jumps when grounded.
                            go.GetComponent<ColisionesCoche>().AplicarSaltoSiEstoyEnSuelo(fuerzaAplicada);

                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Picks the circuit scene for the current race, where numeroActualDeCarrera counts from 1. An
    /// empty name keeps the previous escenaCircuito. The master and other clients then load it with
    /// their own coroutine.
    /// </summary>
    public void CargarEscenaCircuitoEInicializarPartida()
    {
        if (Config.circuito[(Config.numeroActualDeCarrera - 1)].Length > 0)
        {
            escenaCircuito = Config.circuito[(Config.numeroActualDeCarrera - 1)];
        }

        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(CorutinaCargarEscenaCircuitoEInicializarPartidaMaster(escenaCircuito));

            // While in the waiting state the master also makes the room visible and open, so more
            // players can find and join it before the race.
            if (estadoActualDelJuego == estadosDelJuego.EnCarreraDeEspera)
            {
                PhotonNetwork.room.IsVisible = true;
                PhotonNetwork.room.IsOpen = true;
            }

        }
        else
        {
            StartCoroutine(CorutinaCargarEscenaCircuitoEInicializarPartidaCliente(escenaCircuito));

        }
    }
    /// <summary>
    /// Sets the game state and raises OnCambioDeEstado. Asking for the current state is ignored and
    /// raises no event, so listeners only hear real changes.
    /// </summary>
    public void CambiarDeEstado(estadosDelJuego estadoDestino)
    {

        if (estadoActualDelJuego == estadoDestino)
        {
            return;
        }
        estadoActualDelJuego = estadoDestino;
        if (OnCambioDeEstado != null)
        {
            OnCambioDeEstado(estadoActualDelJuego);
        }

    }
    /// <summary>
    /// Caches the hand anchor transforms the online player uses for each power-up. A path that
    /// isn't found leaves its field null.
    /// </summary>
    void LeerOffsetsManoDchaJugOnline()
    {
        tOffsetManoDchaJugOnlinePlatano = transform.Find("offsets/powerups-JugOnline/platano");
        tOffsetManoDchaJugOnlinePotiMin = transform.Find("offsets/powerups-JugOnline/potiMin");
        tOffsetManoDchaJugOnlinePotiMax = transform.Find("offsets/powerups-JugOnline/potiMax");
        tOffsetManoDchaJugOnlineMartilloJugadorAuto = transform.Find("offsets/powerups-JugOnline/martillo-jugador-auto");
        tOffsetManoDchaJugOnlineMartilloJugadorManual = transform.Find("offsets/powerups-JugOnline/martillo-jugador-manual");
        tOffsetManoDchaJugOnlineMartilloIAClient = transform.Find("offsets/powerups-JugOnline/martillo-IA-Client");
        tOffsetManoDchaJugOnlineZooka = transform.Find("offsets/powerups-JugOnline/zooka");
        tOffsetManoDchaJugOnlineLata = transform.Find("offsets/powerups-JugOnline/lata");
        tOffsetManoDchaJugOnlineEscudo = transform.Find("offsets/powerups-JugOnline/potiMax");
        tOffsetManoDchaJugOnlineGallina = transform.Find("offsets/powerups-JugOnline/gallina");
        tOffsetManoDchaJugOnlineTocho = transform.Find("offsets/powerups-JugOnline/tocho");
        tOffsetManoDchaJugOnlineHielo = transform.Find("offsets/powerups-JugOnline/hielo");
    }
    /// <summary>
    /// The AI's version of the hand anchors, with separate hammer anchors for the master client and
    /// for other clients.
    /// </summary>
    void LeerOffsetsManoDchIA()
    {
        tOffsetManoDchaIAPlatano = transform.Find("offsets/offsets-mano-ia/platano");
        tOffsetManoDchaIAPotiMin = transform.Find("offsets/offsets-mano-ia/potiMin");
        tOffsetManoDchaIAPotiMax = transform.Find("offsets/offsets-mano-ia/potiMax");
        tOffsetManoDchaIAMartilloJugadorAuto = transform.Find("offsets/offsets-mano-ia/martillo-jugador-auto");
        tOffsetManoDchaIAMartilloJugadorManual = transform.Find("offsets/offsets-mano-ia/martillo-jugador-manual");
        tOffsetManoDchaIAMartilloIAMasterClient = transform.Find("offsets/offsets-mano-ia/martillo-IA-MasterClient");
        tOffsetManoDchaIAMartilloIAClient = transform.Find("offsets/offsets-mano-ia/martillo-IA-Client");
        tOffsetManoDchaIAZooka = transform.Find("offsets/offsets-mano-ia/zooka");
        tOffsetManoDchaIALata = transform.Find("offsets/offsets-mano-ia/lata");
        tOffsetManoDchaIAEscudo = transform.Find("offsets/offsets-mano-ia/potiMax");
        tOffsetManoDchaIAGallina = transform.Find("offsets/offsets-mano-ia/gallina");
        tOffsetManoDchaIATocho = transform.Find("offsets/offsets-mano-ia/tocho");
        tOffsetManoDchaIAHielo = transform.Find("offsets/offsets-mano-ia/hielo");
    }

    /// <summary>
    /// Caches the left and right anchors for each held power-up, plus the anchors used when
    /// power-ups are thrown automatically with buttons.
    /// </summary>
    void LeerOffsetsPowerups()
    {
        tOffsetMartilloDcha = transform.Find("offsets/powerups/martillo-dcha");
        tOffsetMartilloDchaThor = transform.Find("offsets/powerups/martillo-dcha-thor");
        tOffsetMartilloIzdaThor = transform.Find("offsets/powerups/martillo-izda-thor");
        tOffsetMartilloDchaThorIA = transform.Find("offsets/powerups/martillo-dcha-thor-ia");
        tOffsetMartilloIzda = transform.Find("offsets/powerups/martillo-izda");
        tOffsetMartilloHijoManoOriginal = transform.Find("offsets/powerups/martillo-hijoManoOriginal");
        tOffsetBazokaDcha = transform.Find("offsets/powerups/Bazoka-dcha");
        tOffsetBazokaIzda = transform.Find("offsets/powerups/Bazoka-izda");
        tOffsetLataDcha = transform.Find("offsets/powerups/lata-dcha");
        tOffsetLataIzda = transform.Find("offsets/powerups/lata-izda");
        tOffsetEscudoDcha = transform.Find("offsets/powerups/escudo-dcha");
        tOffsetEscudoIzda = transform.Find("offsets/powerups/escudo-izda");
        tOffsetPocimaMiniDcha = transform.Find("offsets/powerups/pocimaMini-dcha");
        tOffsetPocimaMaxiDcha = transform.Find("offsets/powerups/pocimaMaxi-dcha");
        tOffsetPocimaMiniIzda = transform.Find("offsets/powerups/pocimaMini-izda");
        tOffsetPocimaMaxiIzda = transform.Find("offsets/powerups/pocimaMaxi-izda");
        tOffsetGallinaDcha = transform.Find("offsets/powerups/gallina-dcha");
        tOffsetGallinaIzda = transform.Find("offsets/powerups/gallina-izda");
        tOffsetPlatanoDcha = transform.Find("offsets/powerups/platano-dcha");
        tOffsetPlatanoIzda = transform.Find("offsets/powerups/platano-izda");
        tOffsetTochoDcha = transform.Find("offsets/powerups/tocho-dcha");
        tOffsetTochoIzda = transform.Find("offsets/powerups/tocho-izda");
        tOffsetHieloDcha = transform.Find("offsets/powerups/hielo-dcha");
        tOffsetHieloIzda = transform.Find("offsets/powerups/hielo-izda");
        tOffsetGenericoLanzarConBotones = transform.Find("offsets/powerups/generico-lanzamiento-automatico");
        tOffsetMartilloLanzarConBotones = transform.Find("offsets/powerups/martillo-automatico");
    }

    /// <summary>
    /// Sends the local player's car, ranks, names, country, drift and helmet to PartidaSync, then
    /// restarts the match init coroutine. In online event mode the event's car for this race
    /// replaces the saved personal car.
    /// </summary>
    public void InicializarPartida()
    {

        int cocheElegido = PersistentDataManager.GetInt("CochePersonal");

        if (Config.modoEventoOnline)
        {
            cocheElegido = Config.cocheEvento[Config.numeroActualDeCarrera - 1];
        }

        // The drift value is passed one lower than GetUltimoDerrapeMontado returns, which by its
        // use here is a zero-based index.
        PartidaSync.instance.ConocerDatosDeLosCochesRivales(PhotonNetwork.player.ID, cocheElegido
            , Progreso.PlayerProgreso.instance.GetRango(), Progreso.PlayerProgreso.instance.GetRangoCoche(), Progreso.PlayerProgreso.instance.GetNombreDelJugador(),
            NICKNAMEJUGONLINE, PAISJUGONLINE, (int)Progreso.DataController.instance.GetUltimoDerrapeMontado() - 1,
            Progreso.DataController.instance.GetUltimoCascoMontado());

        // Any init coroutine still running is stopped first, so a second call restarts
        // initialization and no two runs overlap.
        if (InicializarPartidaCor != null)
        {

            StopCoroutine(InicializarPartidaCor);

        }
        InicializarPartidaCor = StartCoroutine(CorutinaInicializarPartida());

    }

    /// <summary>
    /// Asks AssetsBundlesManager to drop its cached copy of every circuit asset bundle and every
    /// circuit scene bundle by name, as listed here.
    /// </summary>
    void DesCachearTodosLosBundles()
    {
        AssetsBundlesManager.instance.DescachearBundle("especificosdesierto");
        AssetsBundlesManager.instance.DescachearBundle("especificosnormal");
        AssetsBundlesManager.instance.DescachearBundle("austin");
        AssetsBundlesManager.instance.DescachearBundle("baku");
        AssetsBundlesManager.instance.DescachearBundle("budapest");
        AssetsBundlesManager.instance.DescachearBundle("catalunya");
        AssetsBundlesManager.instance.DescachearBundle("guillesvilleneuve");
        AssetsBundlesManager.instance.DescachearBundle("hockenheim");
        AssetsBundlesManager.instance.DescachearBundle("melbourne");
        AssetsBundlesManager.instance.DescachearBundle("mexico");
        AssetsBundlesManager.instance.DescachearBundle("monaco");
        AssetsBundlesManager.instance.DescachearBundle("monza");
        AssetsBundlesManager.instance.DescachearBundle("sakhir");
        AssetsBundlesManager.instance.DescachearBundle("saopaulo");
        AssetsBundlesManager.instance.DescachearBundle("sepang");
        AssetsBundlesManager.instance.DescachearBundle("shanghai");
        AssetsBundlesManager.instance.DescachearBundle("silverstone");
        AssetsBundlesManager.instance.DescachearBundle("singapore");
        AssetsBundlesManager.instance.DescachearBundle("sochi");
        AssetsBundlesManager.instance.DescachearBundle("spa");
        AssetsBundlesManager.instance.DescachearBundle("spielberg");
        AssetsBundlesManager.instance.DescachearBundle("suzuka");
        AssetsBundlesManager.instance.DescachearBundle("yasmarina");
        AssetsBundlesManager.instance.DescachearBundle("circuitopruebas");

        AssetsBundlesManager.instance.DescachearBundle("escena-catalunya");
        AssetsBundlesManager.instance.DescachearBundle("escena-melbourne");
        AssetsBundlesManager.instance.DescachearBundle("escena-shanghai");
        AssetsBundlesManager.instance.DescachearBundle("escena-sakhir");
        AssetsBundlesManager.instance.DescachearBundle("escena-monaco");
        AssetsBundlesManager.instance.DescachearBundle("escena-guillesvilleneuve");
        AssetsBundlesManager.instance.DescachearBundle("escena-spielberg");
        AssetsBundlesManager.instance.DescachearBundle("escena-silverstone");
        AssetsBundlesManager.instance.DescachearBundle("escena-hockenheim");
        AssetsBundlesManager.instance.DescachearBundle("escena-budapest");
        AssetsBundlesManager.instance.DescachearBundle("escena-spa");
        AssetsBundlesManager.instance.DescachearBundle("escena-monza");
        AssetsBundlesManager.instance.DescachearBundle("escena-singapore");
        AssetsBundlesManager.instance.DescachearBundle("escena-suzuka");
        AssetsBundlesManager.instance.DescachearBundle("escena-sochi");
        AssetsBundlesManager.instance.DescachearBundle("escena-austin");
        AssetsBundlesManager.instance.DescachearBundle("escena-mexico");
        AssetsBundlesManager.instance.DescachearBundle("escena-saopaulo");
        AssetsBundlesManager.instance.DescachearBundle("escena-yasmarina");
        AssetsBundlesManager.instance.DescachearBundle("escena-baku");
        AssetsBundlesManager.instance.DescachearBundle("escena-pruebas");




    }

}

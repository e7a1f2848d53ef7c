/*
 * Sets up online kart races over Photon. The master client switches on the iRDS manager and spawns
 * the cars. It registers every kart it owns in PartidaSync's shared tables, keyed by PhotonView
 * viewID, while each other client polls those tables until it finds the kart whose ownerId matches
 * its player ID and takes it over. When a player joins, the master waits for that player's entry
 * in datosCochesClientes, removes an AI kart, spawns a rival kart in its grid slot and copies the
 * player's nick, name, ranks, flag, drift particles and helmet into the same tables. Helpers
 * attach the listening rig and steering wheel to the local kart, send the iRDS camera to a render
 * texture, find the nearest racing-line point and load the circuit scene before race
 * initialisation starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using IRDS.AI;
using IRDS.Game;
using EVP;
using HighlightingSystem;
using EasyTouch = HedgehogTeam.EasyTouch.EasyTouch;
using MK.Glow.Legacy;
using Progreso;
using HighlightSelectOutline = HighlightingSystem.Highlighter;

public partial class GameManager : MonoBehaviour
{
    #region vario

    /// <summary>
    /// Profile of a remote player, read by the master when it spawns that player's kart; an _id of
    /// -1 counts as "not yet received" while GenerarNuevoCochePlayerPhoton waits.
    /// </summary>
    public class DatosCochesClientes
    {
        /// <summary>
        /// _derrape is later cast to ControladorParticulasDerrape.TipoParticula, and _casco is
        /// copied unchanged into the kart's cascoPiloto.
        /// </summary>
        public int _id, _rango, _rangoCoche, _derrape, _casco;
        public Coches _nombreCoche;
        public string _nombreJugador, _nick, _pais;

        public DatosCochesClientes(int id, Coches nombreCoche, int rango, int rangoCoche, string nombreJugador, string nick, string pais, int derrape, int casco)
        {
            _id = id; _nombreCoche = nombreCoche; _rango = rango; _rangoCoche = rangoCoche;
            _nombreJugador = nombreJugador; _nick = nick; _pais = pais; _derrape = derrape; _casco = casco;
        }
    }
    /// <summary>
    /// Keyed by Photon player ID, because GenerarNuevoCochePlayerPhoton looks entries up with
    /// newPlayer.ID.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, DatosCochesClientes> datosCochesClientes = new Dictionary<int, DatosCochesClientes>();
    [HideInInspector]
    public Dictionary<int, PartidaSync.EstadoCliente> datosClientes = new Dictionary<int, PartidaSync.EstadoCliente>();
    /// <summary>
    /// Maps a rival kart's viewID to the Photon player ID that drives it; the entry is written or
    /// overwritten once that kart's pilot exists.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, int> idJugadores = new Dictionary<int, int>();
    [HideInInspector]
    public Dictionary<int, int> cascosCoches = new Dictionary<int, int>();
    [HideInInspector]
    public List<int> numeroDeCochesPreparados = new List<int>();
    /// <summary>
    /// AI karts the master registered as its own in InicializarJugador.
    /// </summary>
    private List<CochePhoton> cochesIA = new List<CochePhoton>();
    /// <summary>
    /// Karts the master spawned for joining players, in place of removed AI karts.
    /// </summary>
    private List<CochePhoton> cochesJugadoresRivales = new List<CochePhoton>();
    /// <summary>
    /// Cached 0.1 s wait, reused on every poll while a joining player's data is awaited, so no new
    /// wait object is created per iteration.
    /// </summary>
    private WaitForSeconds esperaInstanciaCoche = WaitsForCorutines.dameEspera(0.1f);
    /// <summary>
    /// Cached 0.5 s poll interval for a client waiting for the race to be ready.
    /// </summary>
    private WaitForSeconds esperaCarreraLista = WaitsForCorutines.dameEspera(0.5f);

    /// <summary>
    /// Moves the manager's own transform onto the grid slot of the local kart, so miCochePhoton and
    /// its posSalida must already be set.
    /// </summary>
    void PonerEnLaParrillaDeSalida()
    {
        transform.position = IRDSMonobehaviorSingleton<IRDSPlaceCars>.Instance.gridPositions[miCochePhoton.posSalida].position;
    }

    /// <summary>
    /// Runs the check as a coroutine so the 5 second grace period doesn't block the caller.
    /// </summary>
    public void MasterSeDesconecta()
    {
        StartCoroutine(MasterDesconectadoYMiroSiYoMeDesconectoTambien());
    }

    /// <summary>
    /// After 5 seconds it leaves for the disconnection scene only if the flag is still set. If the
    /// game was set up correctly under the new master within that time, the coroutine just ends.
    /// </summary>
    IEnumerator MasterDesconectadoYMiroSiYoMeDesconectoTambien()
    {
        yield return WaitsForCorutines.dameEspera(5f);
        if (!seHaIdoElMasterYNoSeHaPodidoSetearBienELJuegoEnElNuevo)
            yield break;
       
        infoDesconexion = "#MASTERDISCONNECTED";
        LoadingCamera.instance.CargarEscena("EscenaDesconexionDelOnline");
    }

    #endregion
    #region corrutinecitas varias

    /// <summary>
    /// Gives the local player a kart. The master spawns and registers all karts itself, and a
    /// non-master waits for the kart the master assigned to it. Both paths then attach the rig and
    /// the camera and look up the track traps.
    /// </summary>
    IEnumerator InicializarJugador()
    {
        // Cleared first, so this coroutine doesn't work from a car list left over from an earlier
        // race.
        cochesCircuitoParaNonMasterClients = null;
        // Waits one frame at a time, with no timeout, because the next line calls into this
        // script.
        while (!scriptVolanteDiosParaReferenciasRecreativa)
        {
            Debug.Log("ESPERANDO scriptVolanteDiosParaReferenciasRecreativa EN CORRUTINA, OJO NO SE QUEDE");
            yield return null;
        }
        scriptVolanteDiosParaReferenciasRecreativa.PonerCambiarCocheRecreativa(DimeMiCoche());
        DefinirSiCircuitoEsLluvioso();
        if (PhotonNetwork.isMasterClient) // yo soy el master, toca hacer cosas raras ...
        {
            #region master client

            // The manager is switched on and then given one frame, so it can initialise before
            // InstanciarCoches and GetCurrentCar rely on it.
            GameObject.Find("iRDS").transform.Find("IRDSManager").gameObject.SetActive(true);
            yield return null;
            InstanciarCoches();
            tJugador = IRDSStatistics.GetCurrentCar().transform;
            ColocarOrejasYActualizarReferenciasVolante();
            InicializarCamaraiRDS();
            PartidaSync partidaSync = PartidaSync.instance;
            // Each car is sorted into one of three cases: the master's own kart, an AI kart
            // (registered with the master's player ID as owner) or another human's kart, which is
            // skipped apart from the counter.
            foreach (IRDSCarControllerAI item in cochesEnCircuito.Values)
            {
                CochePhoton cochiItem = item.GetComponent<CochePhoton>();
                ConfiguracionKart configItem = item.GetComponent<ConfiguracionKart>();
                if (item.transform == tJugador)
                {
                    // 1 if the car has already finished the race, otherwise 0; the same encoding
                    // is used for every kart registered below.
                    int estadoCarrera = 0;
                    if(item.GetEndRace()) estadoCarrera = 1;
                    miCochePhoton = cochiItem;
                    configItem.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheMasterClientOwned);
                    PartidaSync.DatosOnlineKart infoCochePhoton = new PartidaSync.DatosOnlineKart(item.racePosition, item.NavigateTWaypoints.Lap, PhotonNetwork.player.ID, partidaSync.GettouringKartId(), miCochePhoton.photonView.viewID, item.CurrentWaypointS, configItem.EsDeIA(), estadoCarrera);
                    // Dictionary.Add throws on a duplicate viewID, so this registration must run
                    // only once per kart.
                    partidaSync.datosCoches.Add(miCochePhoton.photonView.viewID,infoCochePhoton);
                    partidaSync.cochesEnPista.Add(cochiItem.photonView);
                    partidaSync.cochesPhotonEnPista.Add(cochiItem);
                    if (Debugs.logs)
                        Debug.Log("MasterClient se pilla el coche [" + miCochePhoton.photonView.viewID + "]; Datos:" + infoCochePhoton);
                    item.GetComponent<PhotonView>().RequestOwnership();
                    // The counter advances for every car in the loop, whichever branch it takes.
                    ++tkId;
                }
                else
                {
                    // Human karts that are not the local one are left unregistered here.
                    if (!item.IsPlayer)
                    {
                        int estadoCarrera = 0;
                        if (item.GetEndRace()) estadoCarrera = 1;
                        configItem.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheMasterClientOwned);
                        cochesIA.Add(cochiItem);
                        PartidaSync.DatosOnlineKart infoCochePhoton = new PartidaSync.DatosOnlineKart(item.racePosition, item.NavigateTWaypoints.Lap, PhotonNetwork.player.ID, partidaSync.GettouringKartId(), cochiItem.photonView.viewID, item.CurrentWaypointS, configItem.EsDeIA(), estadoCarrera);
                        partidaSync.datosCoches.Add(cochiItem.photonView.viewID,infoCochePhoton);
                        partidaSync.cochesEnPista.Add(cochiItem.photonView);
                        partidaSync.cochesPhotonEnPista.Add(cochiItem);
                        item.GetComponent<PhotonView>().RequestOwnership();
                        if (Debugs.logs)
                            Debug.Log("MasterClient crea el coche [" + cochiItem.photonView.viewID + "] para IA ; Datos:" + infoCochePhoton);
                    }

                    ++tkId;
                }
            }
            #endregion
        }
        else // yo NO soy el master, hay que pillar id del coche ... y paja y paja ...
        {

            // Non-master path: poll every 0.1 s until the master has written an entry whose
            // ownerId equals this player's ID.
            WaitForSeconds esperaCocheAsignado = WaitsForCorutines.dameEspera(.1f);
            if (Debugs.logs)
                Debug.Log("Coche asignado? mi id es PhotonNetwork.player.ID =>" + PhotonNetwork.player.ID);
            // Reference time for both disconnect timeouts below.
            float tiempoADesconectar = Time.time;
            while (!tengoCocheAsignado)
            {
                yield return esperaCocheAsignado;
                foreach (int kartId in PartidaSync.instance.datosCoches.Keys)
                {
                    // The first entry owned by this player is taken; the key is also stored as
                    // miPhotonViewID.
                    if (PartidaSync.instance.datosCoches[kartId].ownerId == PhotonNetwork.player.ID)
                    {
                        PhotonView pv = PartidaSync.instance.DameCochePhotonView(kartId);
                        // The view can still be missing locally; the client keeps polling and
                        // disconnects only once 30 seconds have passed since polling started.
                        if (pv != null)
                        {
                            // Any exception during the takeover leaves the foreach with
                            // tengoCocheAsignado still false, so the whole search repeats on the
                            // next poll.
                            try
                            {
                                pv.RequestOwnership();
                                tJugador = pv.transform;
                                miCochePhoton = tJugador.GetComponent<CochePhoton>();
                                PartidaSync.instance.miPhotonViewID = kartId;
                                if (Debugs.logs)
                                    Debug.Log("OK, hago takeover del coche con photonView.viewID:" + pv.viewID);
                                PartidaSync.instance.EncenderCochesEnCliente(kartId);

                                // preparo un montón de mrd de datos para actualizar el estado del coche
                                miCochePhoton.datosPiloto.nombre = PlayerProgreso.instance.GetNombreDelJugador();
                                // The plate gets the online nickname and the name read from the
                                // player's progress, the same values written into datosPiloto.
                                miCochePhoton.SetMatricula(NICKNAMEJUGONLINE, miCochePhoton.datosPiloto.nombre);
                                miCochePhoton.datosPiloto.nick = NICKNAMEJUGONLINE;
                                miCochePhoton.datosPiloto.rango = PlayerProgreso.instance.GetRango();
                                miCochePhoton.datosPiloto.rangoCoche = PlayerProgreso.instance.GetRangoCoche();
                                miCochePhoton.datosPiloto.pais = PAISJUGONLINE;
                                miCochePhoton.cascoPiloto = DataController.instance.GetUltimoCascoMontado();
                                

                                #region expediente de la muerte: dimensión desconocida

                                // Each table is updated if the viewID is already there and added
                                // to otherwise, so repeated takeovers overwrite entries instead of
                                // making Add throw.
                                if (PartidaSync.instance.nicksPilotos.ContainsKey(miCochePhoton.photonView.viewID))
                                    PartidaSync.instance.nicksPilotos[miCochePhoton.photonView.viewID] = miCochePhoton.datosPiloto.nick;
                                else
                                    PartidaSync.instance.nicksPilotos.Add(miCochePhoton.photonView.viewID, miCochePhoton.datosPiloto.nick);

                                if (PartidaSync.instance.nombresPilotos.ContainsKey(miCochePhoton.photonView.viewID))
                                    PartidaSync.instance.nombresPilotos[miCochePhoton.photonView.viewID] = miCochePhoton.datosPiloto.nombre;
                                else
                                    PartidaSync.instance.nombresPilotos.Add(miCochePhoton.photonView.viewID, miCochePhoton.datosPiloto.nombre);

                                if (PartidaSync.instance.rangosPilotos.ContainsKey(miCochePhoton.photonView.viewID))
                                    PartidaSync.instance.rangosPilotos[miCochePhoton.photonView.viewID] = miCochePhoton.datosPiloto.rango;
                                else
                                    PartidaSync.instance.rangosPilotos.Add(miCochePhoton.photonView.viewID, miCochePhoton.datosPiloto.rango);

                                if (PartidaSync.instance.rangosCoche.ContainsKey(miCochePhoton.photonView.viewID))
                                    PartidaSync.instance.rangosCoche[miCochePhoton.photonView.viewID] = miCochePhoton.datosPiloto.rangoCoche;
                                else
                                    PartidaSync.instance.rangosCoche.Add(miCochePhoton.photonView.viewID, miCochePhoton.datosPiloto.rangoCoche);

                                if (PartidaSync.instance.particulasDerrapePilotos.ContainsKey(miCochePhoton.photonView.viewID))
                                    PartidaSync.instance.particulasDerrapePilotos[miCochePhoton.photonView.viewID] = ((int)miCochePhoton.particulaDerrape);
                                else
                                    PartidaSync.instance.particulasDerrapePilotos.Add(miCochePhoton.photonView.viewID, ((int)miCochePhoton.particulaDerrape));

                                if (PartidaSync.instance.cascosPilotos.ContainsKey(miCochePhoton.photonView.viewID))
                                    PartidaSync.instance.cascosPilotos[miCochePhoton.photonView.viewID] = miCochePhoton.cascoPiloto;
                                else
                                    PartidaSync.instance.cascosPilotos.Add(miCochePhoton.photonView.viewID, miCochePhoton.cascoPiloto);

                                if (PartidaSync.instance.banderasPilotos.ContainsKey(miCochePhoton.photonView.viewID))
                                    PartidaSync.instance.banderasPilotos[miCochePhoton.photonView.viewID] = miCochePhoton.datosPiloto.pais;
                                else
                                    PartidaSync.instance.banderasPilotos.Add(miCochePhoton.photonView.viewID, miCochePhoton.datosPiloto.pais);
                                #endregion


                                // UI parts are refreshed only if they exist; when the mobile
                                // controller isn't there yet, EsperarAControladorMobile is called
                                // instead.
                                if (pantallaPausa)
                                    pantallaPausa.ActualizarJugadorPs4Online();
                                if (controladorMobile)
                                    controladorMobile.ActualizarJugadorOnline();
                                else EsperarAControladorMobile();

                                // Hands this kart's ranks, drift particles, helmet, name, nick and
                                // country to PartidaSync together with its kart id.
                                PartidaSync.instance.ConocerDatosDelCocheNuevo(kartId, miCochePhoton.datosPiloto.rango, miCochePhoton.datosPiloto.rangoCoche, (int)miCochePhoton.particulaDerrape, miCochePhoton.cascoPiloto, miCochePhoton.datosPiloto.nombre, miCochePhoton.datosPiloto.nick, miCochePhoton.datosPiloto.pais);

                                ConfiguracionKart myConfigKart = miCochePhoton.GetComponent<ConfiguracionKart>();
                                myConfigKart.m_VehicelCtl = miCochePhoton.GetComponent<VehicleController>();
                                // Upgrades use the car stored under "CochePersonal", or the first
                                // unlocked car when that key is absent, scaled by the player
                                // upgrade percentage.
                                gestorMejoras.ActualizarIndiceMejorasParaEstaDificultad((Coches)PersistentDataManager.GetInt("CochePersonal", PlayerProgreso.instance.cochesDesbloqueados[0]),Config.porcentajeMejoraDeCochePlayer,myConfigKart);

                                // Setting the flag and breaking ends the foreach and the outer
                                // while together.
                                tengoCocheAsignado = true;
                                break;
                            }
                            catch
                            {
                                break;
                            }
                        }
                        else if (tiempoADesconectar + 30f < Time.time)
                        {
                            PhotonNetwork.Desconectarse();
                        }
                    }
                    else if (tiempoADesconectar + 60f < Time.time)
                    {
                        PhotonNetwork.Desconectarse();
                    }
                }
            }
            if (Debugs.logs)
                Debug.Log("Orejas");
            // Runs only after a kart is assigned, because it returns early while tJugador is null.
            ColocarOrejasYActualizarReferenciasVolante();

            if (Debugs.logs)
                Debug.Log("Cam iRDS");
            InicializarCamaraiRDS();
        }
        // Shared by both paths: the traps script is taken from the "Cube" child of the "Enemigos"
        // object; without that object only an error is logged.
        GameObject enemigos = GameObject.Find("Enemigos");
        if (enemigos != null)
        {
            trampasPistasActual = enemigos.transform.Find("Cube").GetComponent<TrampasPistas>();
        }
        else
        {
            Debug.LogError("No hay objeto 'Enemigos' en la escena... WTF ?! :(");
        }
        ColorcarLluviaEnJugadorSegunNivel();
        // Clears the coroutine handle, so other code can tell that initialisation finished.
        InicializarJugadorCor = null;
    }

    /// <summary>
    /// Master side: replaces the last AI kart with a kart for a newly joined player. A forced grid
    /// position, if given, overrides the slot freed by the AI kart.
    /// </summary>
    public IEnumerator GenerarNuevoCochePlayerPhoton(PhotonPlayer newPlayer, int posSalidaForzada = -1)
    {

        WaitForSeconds espera = WaitsForCorutines.dameEspera(.1f);
        // instanciandoYaUno works as a lock, so only one join is processed at a time, and nothing
        // starts before empezarAGenerarCochesOnline is set. Coroutines run on the main thread, so
        // the check and the assignment below can't interleave.
        while (instanciandoYaUno != null || !empezarAGenerarCochesOnline)
        {
            yield return (espera);
        }
        instanciandoYaUno = newPlayer;
        IRDSPlaceCars cochecitos = IRDSMonobehaviorSingleton<IRDSPlaceCars>.Instance;
        PartidaSync partidaSync = PartidaSync.instance;

        bool infoRecibida = false;
        #region recibir nick
        // Each poll adds one frame's deltaTime, not the 0.1 s wait; at 60 fps a poll adds about
        // 0.017. The counter resets whenever the player's entry is present.
        float playerSeHaDesconectado = 0;
        while (!infoRecibida)
        {

            // Iterates over a copy of the keys, so the dictionary can change between polls without
            // upsetting the loop.
            List<int> miembrosTotalesDeLaSyncList = new List<int>(datosCochesClientes.Keys);
            playerSeHaDesconectado += Time.deltaTime;
            if (datosCochesClientes.ContainsKey(newPlayer.ID))
                playerSeHaDesconectado = 0f;
            if(playerSeHaDesconectado > 10f)
            {
                // The lock is released only if this coroutine holds it, then the join is
                // abandoned.
                if (instanciandoYaUno == newPlayer)
                    instanciandoYaUno = null;
                yield break;
            }
            foreach (var item in miembrosTotalesDeLaSyncList)
            {
                // Data counts as received once the player's entry exists and its _id is no longer
                // -1.
                if (item == newPlayer.ID && datosCochesClientes[item]._id != -1)
                    infoRecibida = true;
            }
           


            yield return esperaInstanciaCoche;
        }
        #endregion


        // eliminamos coche IA master y ponemos coche player
        #region ultimoCocheIA encontrado
        GameObject cocheEliminado = null;
        int ultimoCocheIAId = -1;
        WaitForSeconds esperarACargarCochesIA = WaitsForCorutines.dameEspera(.1f);
        // Starting grid slot: the forced one, or the running posicionSalida counter.
        int posicionNueva = posSalidaForzada != -1 ? posSalidaForzada : posicionSalida;
        // Retries every 0.1 s while EncontrarUltimoCocheIA returns -1. If an id is found but its
        // view isn't, the loop still ends, nothing is removed and posicionNueva keeps its starting
        // value.
        while (ultimoCocheIAId == -1)
        {
            ultimoCocheIAId = EncontrarUltimoCocheIA();
            if (ultimoCocheIAId != -1)
            {
                PhotonView cocheItem = PartidaSync.instance.DameCochePhotonView(ultimoCocheIAId);
                if (cocheItem != null)
                {
                    Transform cocheI = cocheItem.transform;
                    // The new kart inherits the grid slot of the AI kart it replaces.
                    posicionNueva = cocheI.GetComponent<CochePhoton>().posSalida;


                    partidaSync.datosCoches.Remove(cocheItem.viewID);
                    EliminarCocheIA(cochecitos, cocheI.GetComponent<IRDSCarControllerAI>());
                    cocheEliminado = cocheI.gameObject;
                    // The loop breaks right after Remove, because continuing to enumerate Keys
                    // after changing the dictionary would throw.
                    foreach (var item in PartidaSync.instance.cochesInstanciadosPorPhoton.Keys)
                    {
                        if (item == ultimoCocheIAId)
                        {
                            PartidaSync.instance.cochesInstanciadosPorPhoton.Remove(item);
                            break;
                        }
                    }

                }
            }
            // Also waits once after a successful pass, so this stage always takes at least 0.1 s.
            yield return (esperarACargarCochesIA);
        }
        #endregion

        // A forced slot wins over the slot freed by the removed AI kart.
        if(posSalidaForzada != -1)
            posicionNueva = posSalidaForzada;
        GameObject coche = InstanciarCocheJugadorRivalOnline(cochecitos, posicionNueva, datosCochesClientes[newPlayer.ID]._nombreCoche.ToString(),datosCochesClientes[newPlayer.ID]._nick); // LA LÍNEA MÁS IMPORTANTE
        eleccionCartelEnBoxes.AñadirCartel(posicionNueva, coche.transform);

        IRDSCarControllerAI IARC = coche.GetComponent<IRDSCarControllerAI>();
        // Advances the default slot for the next join that has no AI slot or forced slot.
        posicionSalida++;


        #region pasando datos de currentTokenData a nuestro photonCoche

        int estadoCarrera = 0;
        if (IARC.GetEndRace()) estadoCarrera = 1;
        CochePhoton cochePhoton = IARC.GetComponent<CochePhoton>();
        // Marks the kart as taken over by the master for a remote player, as opposed to
        // cocheMasterClientOwned used for the master's own karts.
        IARC.GetComponent<ConfiguracionKart>().DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheMasterClientTakeOver);
        cochesJugadoresRivales.Add(cochePhoton);


        // Built like the master's own entries, except that -1 is passed where the master passes
        // its player ID and 0 where it passes EsDeIA().
        PartidaSync.DatosOnlineKart infoCochePhoton = new PartidaSync.DatosOnlineKart(IARC.racePosition, IARC.NavigateTWaypoints.Lap, -1, partidaSync.GettouringKartId(), cochePhoton.photonView.viewID, IARC.CurrentWaypointS, 0, estadoCarrera);
        partidaSync.datosCoches.Add(cochePhoton.photonView.viewID,infoCochePhoton);

        partidaSync.cochesPhotonEnPista.Add(cochePhoton);
        // Writes the new kart into the first empty slot or the slot of the removed AI kart; if
        // neither is found, the array is left unchanged.
        for (int i = 0; i < ArrayCochesCircuitoParaNonMasterClients.Length; i++)
        {
            if (ArrayCochesCircuitoParaNonMasterClients[i] == null ||  cocheEliminado == ArrayCochesCircuitoParaNonMasterClients[i])
            {
                ArrayCochesCircuitoParaNonMasterClients[i] = IARC.gameObject;
                break;
            }
        }
        #endregion





        #region diccionarios coches player Online



        // Same update-or-add pattern as the client takeover, fed from the joining player's
        // datosCochesClientes entry.
        if (PartidaSync.instance.nicksPilotos.ContainsKey(cochePhoton.photonView.viewID))
            PartidaSync.instance.nicksPilotos[cochePhoton.photonView.viewID] = datosCochesClientes[newPlayer.ID]._nick;
        else
            PartidaSync.instance.nicksPilotos.Add(cochePhoton.photonView.viewID, datosCochesClientes[newPlayer.ID]._nick);

        if (PartidaSync.instance.nombresPilotos.ContainsKey(cochePhoton.photonView.viewID))
            PartidaSync.instance.nombresPilotos[cochePhoton.photonView.viewID] = datosCochesClientes[newPlayer.ID]._nombreJugador;
        else
            PartidaSync.instance.nombresPilotos.Add(cochePhoton.photonView.viewID, datosCochesClientes[newPlayer.ID]._nombreJugador);

        if (PartidaSync.instance.rangosPilotos.ContainsKey(cochePhoton.photonView.viewID))
            PartidaSync.instance.rangosPilotos[cochePhoton.photonView.viewID] = datosCochesClientes[newPlayer.ID]._rango;
        else
            PartidaSync.instance.rangosPilotos.Add(cochePhoton.photonView.viewID, datosCochesClientes[newPlayer.ID]._rango);

        if (PartidaSync.instance.rangosCoche.ContainsKey(cochePhoton.photonView.viewID))
            PartidaSync.instance.rangosCoche[cochePhoton.photonView.viewID] = datosCochesClientes[newPlayer.ID]._rangoCoche;
        else
            PartidaSync.instance.rangosCoche.Add(cochePhoton.photonView.viewID, datosCochesClientes[newPlayer.ID]._rangoCoche);

        if (PartidaSync.instance.banderasPilotos.ContainsKey(cochePhoton.photonView.viewID))
            PartidaSync.instance.banderasPilotos[cochePhoton.photonView.viewID] = datosCochesClientes[newPlayer.ID]._pais;
        else
            PartidaSync.instance.banderasPilotos.Add(cochePhoton.photonView.viewID, datosCochesClientes[newPlayer.ID]._pais);

        if (PartidaSync.instance.particulasDerrapePilotos.ContainsKey(cochePhoton.photonView.viewID))
            PartidaSync.instance.particulasDerrapePilotos[cochePhoton.photonView.viewID] = datosCochesClientes[newPlayer.ID]._derrape;
        else
            PartidaSync.instance.particulasDerrapePilotos.Add(cochePhoton.photonView.viewID, datosCochesClientes[newPlayer.ID]._derrape);

        if (PartidaSync.instance.cascosPilotos.ContainsKey(cochePhoton.photonView.viewID))
            PartidaSync.instance.cascosPilotos[cochePhoton.photonView.viewID] = datosCochesClientes[newPlayer.ID]._casco;
        else
            PartidaSync.instance.cascosPilotos.Add(cochePhoton.photonView.viewID, datosCochesClientes[newPlayer.ID]._casco);
        #endregion


        if (pantallaPausa)
            pantallaPausa.ActualizarJugadorPs4Online();
        if (controladorMobile)
            controladorMobile.ActualizarJugadorOnline();
        else EsperarAControladorMobile();

        #region ponemos datos
        // Copies the same profile onto the kart itself, so its plate and effects match the shared
        // tables.
        cochePhoton.SetMatricula(datosCochesClientes[newPlayer.ID]._nick, datosCochesClientes[newPlayer.ID]._nombreJugador);
        cochePhoton.datosPiloto.nombre = datosCochesClientes[newPlayer.ID]._nombreJugador;
        cochePhoton.datosPiloto.pais = datosCochesClientes[newPlayer.ID]._pais;
        cochePhoton.datosPiloto.nick = datosCochesClientes[newPlayer.ID]._nick;
        cochePhoton.datosPiloto.rango = datosCochesClientes[newPlayer.ID]._rango;
        cochePhoton.datosPiloto.rangoCoche = datosCochesClientes[newPlayer.ID]._rangoCoche;
        cochePhoton.particulaDerrape = (ControladorParticulasDerrape.TipoParticula)datosCochesClientes[newPlayer.ID]._derrape;
        cochePhoton.cascoPiloto = datosCochesClientes[newPlayer.ID]._casco;
        #endregion


        // Stored on the kart, so a later reset to the grid uses the slot it actually took.
        cochePhoton.posSalida = posicionNueva;


        ++tkId;
        // Starts the 40 second wait for the kart's pilot to appear.
        tiempoEsperaPiloto = Time.time;
        while (!cochePhoton.piloto)
        {
            // If the kart was destroyed or its entry removed meanwhile, the lock is released and
            // the join is dropped without disconnecting anyone.
            if (!cochePhoton || !partidaSync.datosCoches.ContainsKey(cochePhoton.photonView.viewID))
            {
                instanciandoYaUno = null;
                yield break; // hemos perdido mucha información
            }

            int segundosDeEspera = 40;
            // Gives up after 40 seconds, or as soon as a normal race starts, and disconnects the
            // player through PartidaSync.
            if((tiempoEsperaPiloto + segundosDeEspera < Time.time) || (estadoActualDelJuego == estadosDelJuego.IniciandoCarrera && enCarreraNormal))
            {
                if (cochePhoton)
                {
                    partidaSync.DesconectarJugador(newPlayer, cochePhoton);
                    instanciandoYaUno = null;
                }
                yield break;
            }
            
            yield return WaitsForCorutines.dameEspera(.1f);
        }
        // Links the pilot to this kart only when no kart is linked yet.
        if (!cochePhoton.piloto.tCocheAsociado)
        {
            cochePhoton.piloto.tCocheAsociado = coche.transform;
        }
        cochePhoton.piloto.PonerMaterialEquipo(false);
        // Records the viewID to player ID mapping, overwriting an earlier entry for the same view.
        if (!idJugadores.ContainsKey(cochePhoton.photonView.viewID))
            idJugadores.Add(cochePhoton.photonView.viewID, newPlayer.ID);
        else
            idJugadores[cochePhoton.photonView.viewID] = newPlayer.ID;
        // Releases the lock, so the next waiting join can proceed.
        instanciandoYaUno = null;
    }
    #endregion








    #region configs volante
    /// <summary>
    /// Needs tVolante to be set already; PonerIndicadoresEnVolante fills it in when it is missing.
    /// </summary>
    void ColocarOrejasYActualizarReferenciasVolante()
    {
        if (tJugador == null)
            return;

        // The rig is parented to the kart's driving helper with a zeroed local pose, so it follows
        // the driver's head point exactly.
        Transform tJugadorCabeza = tJugador.Find("helper-conduccion");
        playerGenerico.tOrejas.SetParent(tJugadorCabeza);
        playerGenerico.tOrejas.localEulerAngles = Vector3.zero;
        playerGenerico.tOrejas.localPosition = Vector3.zero;
        playerGenerico.tOrejas.localScale = Vector3.one;
        configKartJugador = tJugador.GetComponent<ConfiguracionKart>();
        movimientoManos.tVolanteReferencia = tVolante.Find("pivot/volanteReferencia");
        tVolanteVisualDios = tVolante.Find("pivot/Volante");
        movimientoManos.tVolanteVisualDios = tVolanteVisualDios;
        movimientoManos.tVolanteVisualKart = configKartJugador.tVolante;
        // Stores the reference wheel's starting local rotation, so later wheel rotation can be
        // measured from it.
        qRotacionLocalInicialVolanteReferencia = movimientoManos.tVolanteReferencia.localRotation;
    }
    #endregion

    #region cam
    /// <summary>
    /// Returns early, and configures nothing, when the iRDS object or its Main_Camera child is
    /// missing.
    /// </summary>
    void InicializarCamaraiRDS()
    {
        GameObject tCamaraIRDS = GameObject.Find("iRDS");
        if (tCamaraIRDS == null || tCamaraIRDS.transform.Find("IRDSManager/Main_Camera") == null)
            return;
        camaraiRDS = tCamaraIRDS.transform.Find("IRDSManager/Main_Camera").GetComponent<Camera>();
        // Detached from the manager, so the camera's transform no longer follows its parent.
        camaraiRDS.transform.SetParent(null);
        // The view goes to a render texture rather than straight to the screen, and is limited to
        // the configured layers.
        camaraiRDS.targetTexture = renderTextureCamaraiRDS;
        camaraiRDS.cullingMask = (int)cullingParaCamaraiRDS;
        glowCamaraIRDS = camaraiRDS.gameObject.GetComponent<MKGlow>();
        if (glowCamaraIRDS && PlayerProgreso.instance.intensidadGlowIRDS != -1f)
        {
            glowCamaraIRDS.bloomIntensity = PlayerProgreso.instance.intensidadGlowIRDS;
        }
        // Bloom 0.2 without VR, 0.05 with VR.
        if (Config.juegoSinVR)
        {
            camaraiRDS.GetComponent<MKGlow>().bloomIntensity = .2f;
        }
        else
        {
            camaraiRDS.GetComponent<MKGlow>().bloomIntensity = 5e-2f;
        }
        camaraiRDS.renderingPath = RenderingPath.Forward;
        // Low quality cuts the far plane to 500 and leaves HDR alone; other levels use 1000 and
        // turn HDR on.
        if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
        {
            camaraiRDS.farClipPlane = 500;
        }
        else
        {
            camaraiRDS.farClipPlane = 1000;
            camaraiRDS.allowHDR = true;
        }
        scriptCamaraiRDS = camaraiRDS.GetComponent<IRDS.Camara.IRDSCarCamera>();
        // Removes this camera's listener, so the scene doesn't end up with a second AudioListener.
        Destroy(camaraiRDS.GetComponent<AudioListener>());
        // Fixed follow settings: 4 units high and 10 behind, with separate damping for rotation
        // and height.
        scriptCamaraiRDS.overrideLookAt = true;
        scriptCamaraiRDS.height = (4f);
        scriptCamaraiRDS.distance = (10f);
        scriptCamaraiRDS.rotationDamping = (2f);
        scriptCamaraiRDS.heightDamping = (3.2f);
        // Fog is set for the circuit, then adjusted for the camera type only when the quality
        // settings enable fog.
        controladorNiebla.PonerNieblaSegunNivel(escenaCircuito);
        if (ManagerCalidad.Instance.niebla)
        {
            controladorNiebla.CambiarNieblaSegunCamara(tipoCamara == TipoCamara.recreativa);
        }
    }
    #endregion
    /// <summary>
    /// Linear search over the RacingLine children, returning the index of the closest one. With no
    /// children, or with all points 9999 units or farther away, it returns 0.
    /// </summary>
    public int puntoIRDSmasCercanoAEstePunto(Vector3 posicion)
    {
        int puntoMasCercanoActual = 0;
        Transform tRacingLineManager = GameObject.Find("iRDS").transform.Find("IRDSManager").gameObject.transform.Find("RacingLine");
        float iRDSmasCercano = 9999;
        for (int i = 0; i < tRacingLineManager.childCount; i++)
        {
            float distanciaActual = Vector3.Distance(posicion, tRacingLineManager.GetChild(i).transform.position);
            if (distanciaActual < iRDSmasCercano)
            {
                iRDSmasCercano = distanciaActual;
                puntoMasCercanoActual = i;
            }
        }
        return puntoMasCercanoActual;
    }

    /// <summary>
    /// Master side: sets the lap count, picks the scene variant and loads it through Photon before
    /// restarting race initialisation.
    /// </summary>
    IEnumerator CorutinaCargarEscenaCircuitoEInicializarPartidaMaster(string nombreEscena)
    {
        bool escenaValida = true;
        try
        {
            // Uses the configured laps for the current race, whose index counts from 1. A value of
            // -1, or an online race in its waiting state, gives 999999 laps instead.
            if(Config.numeroVueltas[Config.numeroActualDeCarrera - 1] != -1 && (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline || (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && estadoActualDelJuego != estadosDelJuego.EnCarreraDeEspera)))
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.laps = Config.numeroVueltas[Config.numeroActualDeCarrera - 1];
            else
                IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.laps = 999999;
            escenaCircuitoAnterior = escenaCircuito;
            // Reads the first two characters as a number; a name such as "05Circuito" with a non-1
            // circuit scale becomes "05Circuitox2", and 23 never gets the suffix.
            string numero = nombreEscena.Substring(0, 2);
            int numerin = -1;
            bool isNumeric = int.TryParse(numero, out numerin);

            if (PlayerProgreso.instance.escalaCircuito != 1f && isNumeric && numerin != 23)
            {

                nombreEscena += "x2";
            }
        }
        catch
        {
            // A name shorter than two characters or a race index out of range lands here: the menu
            // scene loads, this manager is destroyed and the coroutine stops.
            escenaValida = false;
            SceneManager.LoadScene("Menu_TouringKarts 1");
            Destroy(gameObject);
        }
        if (!escenaValida)
            yield break;

        yield return PhotonNetwork.LoadLevelAsync(nombreEscena);
        // Stops any initialisation already running, so only one CorutinaInicializarPartida is
        // active.
        if (InicializarPartidaCor != null)
            StopCoroutine(InicializarPartidaCor);
        InicializarPartidaCor = StartCoroutine(CorutinaInicializarPartida());
    }

    /// <summary>
    /// Client side: waits up to 60 seconds, polling every 0.5 s, for the race to be ready, then
    /// starts initialisation. A master client skips the wait.
    /// </summary>
    IEnumerator CorutinaCargarEscenaCircuitoEInicializarPartidaCliente(string nombreEscena)
    {
        float tiempoDesconexion = Time.time;
        while(!carreraNormalPreparada && !PhotonNetwork.isMasterClient)
        {
            Debug.Log("ESPERANDO - carreraNormalPreparada");
            int segundos = 60;
            if (tiempoDesconexion + segundos < Time.time)
            {
                instance.DisconnectedOnline("#TryingToConnect");
                yield break;
            }
            yield return esperaCarreraLista;
        }
        // Set unconditionally, so a client that became master while waiting also ends up with the
        // flag true.
        carreraNormalPreparada = true;
        if (InicializarPartidaCor != null)
            StopCoroutine(InicializarPartidaCor);
        InicializarPartidaCor = StartCoroutine(CorutinaInicializarPartida());
    }


    #region indicadores
    /// <summary>
    /// The indicators first take their pose from the offset transform, relative to the visual
    /// wheel. They are then moved under tVolante, keeping that world pose, so they don't turn with
    /// the visual wheel.
    /// </summary>
    public void PonerIndicadoresEnVolante()
    {
        if (tVolante == false)
            tVolante = tVolanteDios.Find("VolanteMovible");
        Transform tVolanteVisual = tVolante.Find("pivot/Volante");
        tIndicadores.SetParent(tVolanteVisual);
        tIndicadores.localPosition = tOffsetIndicadorHijoDeVolante.localPosition;
        tIndicadores.localScale = tOffsetIndicadorHijoDeVolante.localScale;
        tIndicadores.localRotation = tOffsetIndicadorHijoDeVolante.localRotation;
        tIndicadores.SetParent(tVolante);
    }

    /// <summary>
    /// In arcade mode the wheel sits under tVolanteDios with a 25 degree tilt. Otherwise it is
    /// posed under the play area's parent and then moved under tZonaDeJuego, keeping that world
    /// pose.
    /// </summary>
    public void RecolocarVolanteEnRecreativa()
    {
        if (tipoCamara == TipoCamara.recreativa)
        {
            tVolante.SetParent(tVolanteDios);
            tVolante.localEulerAngles = new Vector3(25, 0, 0);
            tVolante.localPosition = Vector3.zero;
            tVolante.localScale = Vector3.one;
        }
        else
        {
            tVolante.SetParent(tZonaDeJuego.parent);
            // The circuit counts as large when its scale is 1 or only one circuit has this name;
            // large gets scale 5 at (0, -1.47, 3), small gets scale 2.5 at (0, -0.57, 2.119).
            bool esGrandeElCircuito = PlayerProgreso.instance.escalaCircuito == 1f || PlayerProgreso.instance.NumeroDeCircuitoConEsteNombre(Config.circuito[Config.numeroActualDeCarrera - 1]) == 1;
            tVolante.localPosition = esGrandeElCircuito ? new Vector3(0, -1.47f, 3f) : new Vector3(0, -.57f, 2.119f);
            tVolante.localEulerAngles = new Vector3(4f, 0, 0);
            float escalaRandam = esGrandeElCircuito ? 5f:2.5f;
            tVolante.localScale = new Vector3(escalaRandam, escalaRandam, escalaRandam);
            tVolante.SetParent(tZonaDeJuego);
        }
    }
    #endregion
}

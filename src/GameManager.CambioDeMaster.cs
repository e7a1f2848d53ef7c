/*
 * Spawns, registers and replaces the AI karts of an online Photon race. It also grafts AI driving
 * onto a remote player's kart when that player's slot has to be driven locally. InstanciarCocheIA
 * creates a kart as a networked scene object at a grid slot and registers it with the IRDS
 * placement system and cochesEnCircuito. The callers then fill in pilot data, apply difficulty and
 * vehicle stats, and record the kart in PartidaSync's per-viewID dictionaries and track lists.
 * When this client becomes master, each AI kart of the previous master is rebuilt as a new kart at
 * the old kart's pose, and its synced pilot data and waypoint progress are carried over. The AI
 * records keyed by the old view ID are then discarded and the old kart is destroyed over the
 * network.
 */
using IRDS.AI;
using IRDS.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Fills the grid slot pos with a freshly spawned AI kart of a random model, then announces its
    /// pilot data to the room and takes ownership. Once the kart is placed in the first free slot
    /// of ArrayCochesCircuitoParaNonMasterClients the method returns early. So the hiding and
    /// particle steps at the end run only when that array has no free slot.
    /// </summary>
    public void InstanciarIaAlDesconectarseJugadorFantasma(int pos)
    {
        IRDSPlaceCars cochecitos = IRDSPlaceCars.Instance;
        string[] ar_Coches = DameArrayDeCochesDisponibles();
        int rcn = Config.cantidadDeIAs;

        // Random.Range with int bounds excludes the maximum, so any index in the array can be
        // drawn. An empty array yields index 0 and the lookup below throws.
        int idCocheRandom = Random.Range(0, ar_Coches.Length);

        // The array entry must exactly match a Coches enum name, or Enum.Parse throws.
        Coches cocheAIrnR = (Coches)System.Enum.Parse(typeof(Coches), ar_Coches[idCocheRandom]);
        string namePilot = pilotoDelCoche(cocheAIrnR);

        IRDSCarControllerAI cocheIaInstanciada = InstanciarCocheIA(cochecitos, pos, ar_Coches[idCocheRandom], namePilot);
        CochePhoton cp = cocheIaInstanciada.transform.GetComponent<CochePhoton>();
        cp.posSalida = pos;

        // The tournament name and nick arrays are zero-based while pos is the grid slot, so slot 1
        // reads index 0. In these two modes pos must be at least 1.
        if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline || Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
            cp.datosPiloto.nombre = Progreso.PlayerProgreso.instance.nombresPilotosIAEnTorneo[pos - 1];
        else
            cp.datosPiloto.nombre = namePilot;

        if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline || Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
            cp.datosPiloto.nick = Progreso.PlayerProgreso.instance.nicksPilotosIAEnTorneo[pos - 1];
        else
            cp.datosPiloto.nick = matriculaDelCoche(cocheAIrnR);
        cp.datosPiloto.pais = paisDelCoche(cocheAIrnR);

        // The skid effect stays at type 0 unless Random.Range(0, 3) returns 0 (one chance in
        // three). In that case a type from 0 to 5 is drawn.
        int pd = 0;
        if (Random.Range(0, 3) < 1)
        {
            pd = Random.Range(0, 6);
        }
        cp.particulaDerrape = (ControladorParticulasDerrape.TipoParticula)pd;
        cp.cascoPiloto = 1;

        eleccionCartelEnBoxes.AñadirCartel(cp.posSalida, cocheIaInstanciada.transform);

        EVP.VehicleController vc = cocheIaInstanciada.GetComponent<EVP.VehicleController>();

        ConfiguracionKart cfKart = cocheIaInstanciada.transform.GetComponent<ConfiguracionKart>();
        cfKart.m_VehicelCtl = vc;
        AplicarDificultadIA(cp, cocheAIrnR, cfKart);

        // Each dictionary is keyed by the new kart's viewID, and Dictionary.Add throws if that key
        // is already present.
        PartidaSync.instance.nicksPilotos.Add(cp.photonView.viewID, cp.datosPiloto.nick);
        PartidaSync.instance.nombresPilotos.Add(cp.photonView.viewID, cp.datosPiloto.nombre);
        PartidaSync.instance.rangosPilotos.Add(cp.photonView.viewID, cp.datosPiloto.rango);
        PartidaSync.instance.rangosCoche.Add(cp.photonView.viewID, cp.datosPiloto.rangoCoche);
        PartidaSync.instance.particulasDerrapePilotos.Add(cp.photonView.viewID, (int)cp.particulaDerrape);
        PartidaSync.instance.cascosPilotos.Add(cp.photonView.viewID, cp.cascoPiloto);
        PartidaSync.instance.banderasPilotos.Add(cp.photonView.viewID, cp.datosPiloto.pais);
        if (pantallaPausa)
            pantallaPausa.ActualizarJugadorPs4Online(-1);
        // Without a mobile controller yet, EsperarAControladorMobile is called instead, so that
        // refresh is left to that method.
        if (controladorMobile)
            controladorMobile.ActualizarJugadorOnline(-1);
        else
            EsperarAControladorMobile();

        // Copies the kart's summed stat totals into the live controller limits, with braking
        // halved: frenosTotal 8 gives maxBrakeForce 4. Mass comes from pesoTotal.
        vc.maxSpeedForward = vc.velocidadTotal;
        vc.maxDriveForce = vc.motorTotal;
        vc.maxBrakeForce = vc.frenosTotal * 0.5f;
        vc.tireFriction = vc.neumaticosTotal;
        cocheIaInstanciada.GetComponent<Rigidbody>().mass = vc.pesoTotal;

        // Ends as 1 when the AI controller reports the race as finished, otherwise 0. It is sent
        // in the kart's DatosOnlineKart record.
        int estadoAterrizaje = 0;
        if (cocheIaInstanciada.GetEndRace())
        {
            estadoAterrizaje = 1;
        }
        else
        {
            if (estadoAterrizaje == 2)
            {
                estadoAterrizaje = 2;
            }
        }

        // Marks the kart as owned by the master client before its sync record is built.
        cfKart.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheMasterClientOwned, 0);

        cochesIA.Add(cp);
        // The record holds race position, lap, this player's ID as owner, a newly issued touring
        // kart ID, the view ID, the current waypoint and the AI flag.
        PartidaSync.DatosOnlineKart d = new PartidaSync.DatosOnlineKart(cocheIaInstanciada.racePosition, cocheIaInstanciada.NavigateTWaypoints.Lap, PhotonNetwork.player.ID, PartidaSync.instance.GettouringKartId(), cp.photonView.viewID, cocheIaInstanciada.CurrentWaypointS, cfKart.EsDeIA(), estadoAterrizaje, 1000);
        PartidaSync.instance.datosCoches.Add(cp.photonView.viewID, d);
        PartidaSync.instance.cochesEnPista.Add(cp.photonView);
        PartidaSync.instance.cochesPhotonEnPista.Add(cp);
        // Ownership is requested after every local list and dictionary already holds the kart.
        cocheIaInstanciada.GetComponent<PhotonView>().RequestOwnership();
        PartidaSync.instance.ConocerDatosDelCocheNuevo(cp.photonView.viewID, cp.datosPiloto.rango, cp.datosPiloto.rango, (int)cp.particulaDerrape, cp.cascoPiloto, cp.datosPiloto.nombre, cp.datosPiloto.nick, cp.datosPiloto.pais);

        for (int i = 0; i < ArrayCochesCircuitoParaNonMasterClients.Length; i++)
        {
            if (ArrayCochesCircuitoParaNonMasterClients[i] == null)
            {
                ArrayCochesCircuitoParaNonMasterClients[i] = cocheIaInstanciada.gameObject;
                return;
            }
        }
        // With no free slot in a friends-only race, the kart is parked at (5000, 5000, 5000). Its
        // AI respawn is blocked and its rigidbody is paused, so it takes no part in the race.
        if (Progreso.PlayerProgreso.instance.partidaConAmigosSinBots)
        {
            cfKart.transform.position = Vector3.one * 5000;
            cfKart.GetComponent<ColisionesCoche>().bloquearRespawnIA = true;
            cfKart.GetComponent<EVP.RigidbodyPause>().pause = true;
        }
        cp.SetParticulasAparicion(false);
    }

    /// <summary>
    /// Entry point when this client becomes master. It drops every AI kart from cochesEnPista and
    /// starts the coroutine that rebuilds the karts passed in cochesIA.
    /// </summary>
    public void MeHagoMasterAsiQueInstanciameLasIas(List<PhotonView> cochesIA, int idAntiguoMaster, PartidaSync.DatosIRDSNavigate datosIrdsNavigate)
    {
        if (cochesEnCircuito == null)
            cochesEnCircuito = new Dictionary<int, IRDSCarControllerAI>();

        // AI karts are gathered first and removed afterwards. Removing by index inside the forward
        // loop would shift the list and skip the entry that follows each removal.
        List<PhotonView> aEliminar = new List<PhotonView>();
        for (int i = 0; i < PartidaSync.instance.cochesEnPista.Count; i++)
        {
            if (PartidaSync.instance.cochesEnPista[i].GetComponent<CochePhoton>().esDeIA)
            {
                aEliminar.Add(PartidaSync.instance.cochesEnPista[i]);
            }
        }
        for (int i = 0; i < aEliminar.Count; i++)
        {
            PartidaSync.instance.cochesEnPista.Remove(aEliminar[i]);
        }

        StartCoroutine(CambiarIasAlCambiarDeMaster(cochesIA, idAntiguoMaster, datosIrdsNavigate));


    }
    /// <summary>
    /// Runs the master-change rebuild in timed stages. First it waits 0.2 s, then it replaces every
    /// old AI kart. After another 0.1 s it restores waypoint progress and restarts the race
    /// statistics, and after a final 0.2 s it refreshes the clients.
    /// </summary>
    public IEnumerator CambiarIasAlCambiarDeMaster(List<PhotonView> cochesIA, int idAntiguoMaster, PartidaSync.DatosIRDSNavigate datosIrdsNavigate)
    {
        yield return WaitsForCorutines.dameEspera(0.2f);
        List<IRDSNavigateTWaypoints> cochesIaNuevos = new List<IRDSNavigateTWaypoints>();
        List<int> idsIasAntiguas = new List<int>();
        for (int i = 0; i < cochesIA.Count; i++)
        {
            CochePhoton cp = cochesIA[i].gameObject.GetComponent<CochePhoton>();
            // The old view ID is stored before the call below, because that call destroys the old
            // kart. The list stays index-aligned with cochesIaNuevos for the later waypoint
            // lookup.
            idsIasAntiguas.Add(cp.photonView.viewID);
            cochesIaNuevos.Add(InstanciarIaAlCambiarDeMaster(cp));
        }

        yield return WaitsForCorutines.dameEspera(.1f);

        // The restore runs after the wait, so it acts on karts that have existed for at least one
        // frame.
        PonerValoresIRDSBienAlCambiarEnMaster(cochesIaNuevos, idsIasAntiguas, datosIrdsNavigate);
        IRDSStatistics.Instance.StartTheRace();

        yield return WaitsForCorutines.dameEspera(0.2f);
        PartidaSync.instance.ActualizarClientes();
    }
    /// <summary>
    /// Builds a replacement for one AI kart of the previous master and moves the synced data from
    /// the old view ID to the new one. It then destroys the old kart and returns the new kart's
    /// waypoint navigator for state restoration.
    /// </summary>
    public IRDSNavigateTWaypoints InstanciarIaAlCambiarDeMaster(CochePhoton cochePhotonIaAApagar)
    {
        IRDSPlaceCars cochecitos = IRDSPlaceCars.Instance;

        Coches cocheAIrnR = cochePhotonIaAApagar.miTipoDeCoche;
        string namePilot = pilotoDelCoche(cocheAIrnR);

        // The kart is spawned at its grid slot so IRDS registers it, then moved straight to the
        // old kart's current position and rotation.
        IRDSCarControllerAI cocheIaInstanciada = instance.InstanciarCocheIA(cochecitos, cochePhotonIaAApagar.posSalida, cocheAIrnR.ToString(), namePilot);
        cocheIaInstanciada.transform.position = cochePhotonIaAApagar.transform.position;
        cocheIaInstanciada.transform.rotation = cochePhotonIaAApagar.transform.rotation;
        CochePhoton cp = cocheIaInstanciada.transform.GetComponent<CochePhoton>();
        cp.posSalida = cochePhotonIaAApagar.posSalida;

        // The name is always recomputed from the model. Nick, country, both ranks and skid type
        // come from the old kart's synced entries. When an entry is missing they fall back to the
        // plate, the model's country, 10, 10 and type 0.
        cp.datosPiloto.nombre = namePilot;
        cp.datosPiloto.nick = PartidaSync.instance.nicksPilotos.ContainsKey(cochePhotonIaAApagar.photonView.viewID) ? PartidaSync.instance.nicksPilotos[cochePhotonIaAApagar.photonView.viewID] : matriculaDelCoche(cocheAIrnR);
        cp.datosPiloto.pais = PartidaSync.instance.banderasPilotos.ContainsKey(cochePhotonIaAApagar.photonView.viewID) ? PartidaSync.instance.banderasPilotos[cochePhotonIaAApagar.photonView.viewID] : paisDelCoche(cocheAIrnR);
        cp.datosPiloto.rango = PartidaSync.instance.rangosPilotos.ContainsKey(cochePhotonIaAApagar.photonView.viewID) ? PartidaSync.instance.rangosPilotos[cochePhotonIaAApagar.photonView.viewID] : 10;
        cp.datosPiloto.rangoCoche = PartidaSync.instance.rangosCoche.ContainsKey(cochePhotonIaAApagar.photonView.viewID) ? PartidaSync.instance.rangosCoche[cochePhotonIaAApagar.photonView.viewID] : 10;
        cp.particulaDerrape = (ControladorParticulasDerrape.TipoParticula)(PartidaSync.instance.particulasDerrapePilotos.ContainsKey(cochePhotonIaAApagar.photonView.viewID) ? PartidaSync.instance.particulasDerrapePilotos[cochePhotonIaAApagar.photonView.viewID] : 0);
        cp.cascoPiloto = 1;

        // The old entries are removed only after they have been read above.
        PartidaSync.instance.nicksPilotos.Remove(cochePhotonIaAApagar.photonView.viewID);
        PartidaSync.instance.nombresPilotos.Remove(cochePhotonIaAApagar.photonView.viewID);
        PartidaSync.instance.rangosPilotos.Remove(cochePhotonIaAApagar.photonView.viewID);
        PartidaSync.instance.rangosCoche.Remove(cochePhotonIaAApagar.photonView.viewID);
        PartidaSync.instance.particulasDerrapePilotos.Remove(cochePhotonIaAApagar.photonView.viewID);
        PartidaSync.instance.cascosPilotos.Remove(cochePhotonIaAApagar.photonView.viewID);
        PartidaSync.instance.banderasPilotos.Remove(cochePhotonIaAApagar.photonView.viewID);
        PartidaSync.instance.cochesEnPista.Remove(cochePhotonIaAApagar.photonView);

        if (instance.pantallaPausa)
            instance.pantallaPausa.ActualizarJugadorPs4Online(-1);
        if (controladorMobile)
            controladorMobile.ActualizarJugadorOnline(-1);
        else
            EsperarAControladorMobile();

        eleccionCartelEnBoxes.AñadirCartel(cp.posSalida, cocheIaInstanciada.transform);

        EVP.VehicleController vc = cocheIaInstanciada.GetComponent<EVP.VehicleController>();

        ConfiguracionKart cfKart = cocheIaInstanciada.transform.GetComponent<ConfiguracionKart>();
        cfKart.m_VehicelCtl = vc;
        AplicarDificultadIA(cp, cocheAIrnR, cfKart);

        // Each entry is written with a key check: overwritten if present, added if not.
        if (PartidaSync.instance.nicksPilotos.ContainsKey(cp.photonView.viewID)) PartidaSync.instance.nicksPilotos[cp.photonView.viewID] = cp.datosPiloto.nick; else PartidaSync.instance.nicksPilotos.Add(cp.photonView.viewID, cp.datosPiloto.nick);
        if (PartidaSync.instance.nombresPilotos.ContainsKey(cp.photonView.viewID)) PartidaSync.instance.nombresPilotos[cp.photonView.viewID] = cp.datosPiloto.nombre; else PartidaSync.instance.nombresPilotos.Add(cp.photonView.viewID, cp.datosPiloto.nombre);
        if (PartidaSync.instance.rangosPilotos.ContainsKey(cp.photonView.viewID)) PartidaSync.instance.rangosPilotos[cp.photonView.viewID] = cp.datosPiloto.rango; else PartidaSync.instance.rangosPilotos.Add(cp.photonView.viewID, cp.datosPiloto.rango);
        if (PartidaSync.instance.rangosCoche.ContainsKey(cp.photonView.viewID)) PartidaSync.instance.rangosCoche[cp.photonView.viewID] = cp.datosPiloto.rangoCoche; else PartidaSync.instance.rangosCoche.Add(cp.photonView.viewID, cp.datosPiloto.rangoCoche);
        if (PartidaSync.instance.particulasDerrapePilotos.ContainsKey(cp.photonView.viewID)) PartidaSync.instance.particulasDerrapePilotos[cp.photonView.viewID] = (int)cp.particulaDerrape; else PartidaSync.instance.particulasDerrapePilotos.Add(cp.photonView.viewID, (int)cp.particulaDerrape);
        if (PartidaSync.instance.cascosPilotos.ContainsKey(cp.photonView.viewID)) PartidaSync.instance.cascosPilotos[cp.photonView.viewID] = cp.cascoPiloto; else PartidaSync.instance.cascosPilotos.Add(cp.photonView.viewID, cp.cascoPiloto);
        if (PartidaSync.instance.banderasPilotos.ContainsKey(cp.photonView.viewID)) PartidaSync.instance.banderasPilotos[cp.photonView.viewID] = cp.datosPiloto.pais; else PartidaSync.instance.banderasPilotos.Add(cp.photonView.viewID, cp.datosPiloto.pais);
        pantallaPausa.ActualizarJugadorPs4Online(-1);

        // Same stat copy as the disconnect path, with braking at half of frenosTotal.
        vc.maxSpeedForward = vc.velocidadTotal;
        vc.maxDriveForce = vc.motorTotal;
        vc.maxBrakeForce = vc.frenosTotal * 0.5f;
        vc.tireFriction = vc.neumaticosTotal;
        cocheIaInstanciada.GetComponent<Rigidbody>().mass = vc.pesoTotal;

        int estadoAterrizaje = 0;
        if (cocheIaInstanciada.GetEndRace())
        {
            estadoAterrizaje = 1;
        }
        else
        {
            if (estadoAterrizaje == 2)
            {
                estadoAterrizaje = 2;
            }
        }

        cfKart.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheMasterClientOwned, 0);

        cochesIA.Add(cp);
        // Reuses the old kart's touring kart ID when it is from 0 to 6; then tkId is passed. Any
        // other value, such as the default 20 for a kart without a record, gets a new ID from
        // GettouringKartId.
        int idKart = PartidaSync.instance.datosCoches.ContainsKey(cochePhotonIaAApagar.photonView.viewID) ? PartidaSync.instance.datosCoches[cochePhotonIaAApagar.photonView.viewID].touringkartsId : 20;
        PartidaSync.DatosOnlineKart d = new PartidaSync.DatosOnlineKart(cocheIaInstanciada.racePosition, cocheIaInstanciada.NavigateTWaypoints.Lap, PhotonNetwork.player.ID, idKart < 7 && idKart >= 0 ? tkId : PartidaSync.instance.GettouringKartId(), cp.photonView.viewID, cocheIaInstanciada.CurrentWaypointS, cfKart.EsDeIA(), estadoAterrizaje, 1000);
        PartidaSync.instance.datosCoches.Add(cp.photonView.viewID, d);
        PartidaSync.instance.cochesEnPista.Add(cp.photonView);
        PartidaSync.instance.cochesPhotonEnPista.Add(cp);
        cocheIaInstanciada.GetComponent<PhotonView>().RequestOwnership();
        PartidaSync.instance.ConocerDatosDelCocheNuevo(cp.photonView.viewID, cp.datosPiloto.rango, cp.datosPiloto.rangoCoche, (int)cp.particulaDerrape, cp.cascoPiloto, cp.datosPiloto.nombre, cp.datosPiloto.nick, cp.datosPiloto.pais);

        // Unlike the disconnect path, this method does not return once a slot is found. The flag
        // records whether a slot was taken, so the remaining cleanup still runs for the old kart.
        bool enArray = false;
        for (int i = 0; i < ArrayCochesCircuitoParaNonMasterClients.Length; i++)
        {
            if (ArrayCochesCircuitoParaNonMasterClients[i] == null)
            {
                ArrayCochesCircuitoParaNonMasterClients[i] = cocheIaInstanciada.gameObject;
                enArray = true;
                break;
            }
        }

        if (!enArray)
            cp.SetParticulasAparicion(false);

        // The old kart's DatosOnlineKart is removed here, after its touring kart ID was read
        // above.
        PartidaSync.instance.datosCoches.Remove(cochePhotonIaAApagar.photonView.viewID);
        cochePhotonIaAApagar.SetParticulasAparicion(false);
        cochesEnCircuito.Remove(cochePhotonIaAApagar.photonView.viewID);
        PartidaSync.instance.cochesPhotonEnPista.Remove(cochePhotonIaAApagar);
        // The pilot object is destroyed first, when present, and then the kart itself.
        if (cochePhotonIaAApagar.piloto)
            PhotonNetwork.Destroy(cochePhotonIaAApagar.piloto.gameObject);
        PhotonNetwork.Destroy(cochePhotonIaAApagar.gameObject);
        // The loop breaks right after Remove, because continuing to enumerate a dictionary after
        // changing it throws InvalidOperationException.
        foreach (int k in PartidaSync.instance.cochesInstanciadosPorPhoton.Keys)
        {
            if (k == cochePhotonIaAApagar.photonView.viewID)
            {
                PartidaSync.instance.cochesInstanciadosPorPhoton.Remove(k);
                break;
            }
        }

        // Same parking as in the disconnect path: it applies only to a friends-only race with no
        // free array slot.
        if (!enArray && Progreso.PlayerProgreso.instance.partidaConAmigosSinBots)
        {
            cfKart.transform.position = Vector3.one * 5000;
            cfKart.GetComponent<ColisionesCoche>().bloquearRespawnIA = true;
            cfKart.GetComponent<EVP.RigidbodyPause>().pause = true;
        }
        return cocheIaInstanciada.NavigateTWaypoints;
    }
    /// <summary>
    /// Copies the old master's waypoint state onto each replacement kart. cochesIaNuevos[i] was
    /// built from the kart whose old view ID is idsIasAntiguas[i]. That ID is looked up in ar_ids,
    /// and the matching index selects the value from every parallel array. A kart whose ID is
    /// absent keeps its fresh navigator state, and nothing is copied if ar_ids is null.
    /// </summary>
    void PonerValoresIRDSBienAlCambiarEnMaster(List<IRDSNavigateTWaypoints> cochesIaNuevos, List<int> idsIasAntiguas, PartidaSync.DatosIRDSNavigate datosIrdsNavigate)
    {
        if (datosIrdsNavigate.ar_ids != null)
        {
            for (int i = 0; i < cochesIaNuevos.Count; i++)
            {
                IRDSNavigateTWaypoints cocheVariablesIus = cochesIaNuevos[i];
                // -1 stands for no match. For example, old ID 1002 found at ar_ids[3] gives index
                // 3 for every field below.
                int cocheVariablesID = -1;
                for (int j = 0; j < datosIrdsNavigate.ar_ids.Length; j++)
                {
                    if (idsIasAntiguas[i] == datosIrdsNavigate.ar_ids[j])
                    {
                        cocheVariablesID = j;
                        break;
                    }
                }
                if (cocheVariablesID != -1)
                {
                    cocheVariablesIus.currentWaypoint = datosIrdsNavigate.ar_currentWaypoints[cocheVariablesID];
                    cocheVariablesIus.currentWaypointRight = datosIrdsNavigate.ar_currentWaypointRights[cocheVariablesID];
                    cocheVariablesIus.currentWaypointLeft = datosIrdsNavigate.ar_currentWaypointLeft[cocheVariablesID];
                    cocheVariablesIus.currentWaypointRightOnCar = datosIrdsNavigate.ar_currentWaypointRightOnCar[cocheVariablesID];
                    cocheVariablesIus.currentWaypointLeftOnCar = datosIrdsNavigate.ar_currentWaypointLeftOnCar[cocheVariablesID];
                    cocheVariablesIus.currentWaypointS = datosIrdsNavigate.ar_currentWaypointS[cocheVariablesID];
                    cocheVariablesIus.currentWaypointLaps = datosIrdsNavigate.ar_currentWaypointLaps[cocheVariablesID];
                    cocheVariablesIus.currentWaypointB = datosIrdsNavigate.ar_currentWaypointBs[cocheVariablesID];
                    cocheVariablesIus.currentWaypointPit = datosIrdsNavigate.ar_currentWaypointPits[cocheVariablesID];
                    cocheVariablesIus.previousWaypoint = datosIrdsNavigate.ar_previousWaypoints[cocheVariablesID];
                    cocheVariablesIus.previousWaypointSteer = datosIrdsNavigate.ar_previousWaypointSteers[cocheVariablesID];
                    cocheVariablesIus.currentWaypointsForSpeed = datosIrdsNavigate.ar_currentWaypointsForSpeeds[cocheVariablesID];
                    cocheVariablesIus.currentWaypointsForSpeed = datosIrdsNavigate.ar_lastWaypointsForSpeeds[cocheVariablesID];
                    cocheVariablesIus.clampOffsetL = datosIrdsNavigate.ar_clampOffsetLs[cocheVariablesID];
                    cocheVariablesIus.clampOffsetR = datosIrdsNavigate.ar_clampOffsetRs[cocheVariablesID];
                    cocheVariablesIus.lapCounterWidth = datosIrdsNavigate.ar_lapCounterWidths[cocheVariablesID];
                    cocheVariablesIus.Lap = datosIrdsNavigate.ar_Lap[cocheVariablesID];
                }
            }
        }
    }
    /// <summary>
    /// Turns a remote player's kart into a locally AI-driven one. It adds a waypoint navigator, an
    /// input component, an AI controller running on the kart's existing physics, and the Edys input
    /// bridge wired to both. The kart is then registered in cochesEnCircuito under its view ID.
    /// </summary>
    public void MeHagoMasterAsiQuePonIrdsEnLosCLientes(PhotonView cliente, PartidaSync.DatosIRDSNavigate datosIrdsNavigate, bool soyNuevoMaster)
    {
        IRDSNavigateTWaypoints nav = cliente.gameObject.AddComponent<IRDSNavigateTWaypoints>();
        // The navigator's values are set by a coroutine after a 0.1 s delay, not on the frame the
        // component is added.
        StartCoroutine(SetearVariablesAlIRDSEnClientes(nav, datosIrdsNavigate));
        IRDSCarControllInput ci = cliente.gameObject.AddComponent<IRDSCarControllInput>();
        IRDSCarControllerAI rc = cliente.gameObject.AddComponent<IRDSCarControllerAI>();
        rc.isExternalCarPhysics = true;
        // The AI controller's race-end event is routed to FinDeCarrera.
        rc.onRaceEnd += FinDeCarrera;
        IRDSCarControllInputEdys cie = cliente.gameObject.AddComponent<IRDSCarControllInputEdys>();
        cie.carInputs = ci;
        cie.carAI = rc;
        cie.frontWheels = new Transform[2];
        // Front wheels are found by child path; Transform.Find returns null when a path is absent.
        cie.frontWheels[0] = cliente.transform.Find("WheelColliders/WheelFL");
        cie.frontWheels[1] = cliente.transform.Find("WheelColliders/WheelFR");
        // A client that is the new master keeps the bridge for only 0.3 s before destroying it.
        if (soyNuevoMaster)
            StartCoroutine(DestruirEdys(cie));

        if (cochesEnCircuito == null)
            cochesEnCircuito = new Dictionary<int, IRDSCarControllerAI>();
        // Dictionary.Add throws if this view ID is already registered.
        cochesEnCircuito.Add(cliente.viewID, rc);
    }
    IEnumerator DestruirEdys(IRDSCarControllInputEdys edys)
    {
        yield return WaitsForCorutines.dameEspera(.3f);
        Destroy(edys);
    }
    /// <summary>
    /// Restores waypoint state on a kart that persists across the master change. The lookup key is
    /// therefore that kart's own current view ID. If ar_ids is null or the ID is absent, the
    /// navigator keeps its own values.
    /// </summary>
    IEnumerator SetearVariablesAlIRDSEnClientes(IRDSNavigateTWaypoints cliente, PartidaSync.DatosIRDSNavigate datosIrdsNavigate)
    {
        yield return WaitsForCorutines.dameEspera(.1f);
        int datosNavigateTWaypoints = -1;

        if (datosIrdsNavigate.ar_ids == null)
        {
            yield break;
        }
        for (int i = 0; i < datosIrdsNavigate.ar_ids.Length; i++)
        {
            if (cliente.GetComponent<PhotonView>().viewID == datosIrdsNavigate.ar_ids[i])
            {
                datosNavigateTWaypoints = i;
                break;
            }
        }
        if (datosNavigateTWaypoints != -1)
        {
            cliente.currentWaypoint = datosIrdsNavigate.ar_currentWaypoints[datosNavigateTWaypoints];
            cliente.currentWaypointRight = datosIrdsNavigate.ar_currentWaypointRights[datosNavigateTWaypoints];
            cliente.currentWaypointLeft = datosIrdsNavigate.ar_currentWaypointLeft[datosNavigateTWaypoints];
            cliente.currentWaypointRightOnCar = datosIrdsNavigate.ar_currentWaypointRightOnCar[datosNavigateTWaypoints];
            cliente.currentWaypointLeftOnCar = datosIrdsNavigate.ar_currentWaypointLeftOnCar[datosNavigateTWaypoints];
            cliente.currentWaypointS = datosIrdsNavigate.ar_currentWaypointS[datosNavigateTWaypoints];
            cliente.currentWaypointLaps = datosIrdsNavigate.ar_currentWaypointLaps[datosNavigateTWaypoints];
            cliente.currentWaypointB = datosIrdsNavigate.ar_currentWaypointBs[datosNavigateTWaypoints];
            cliente.currentWaypointPit = datosIrdsNavigate.ar_currentWaypointPits[datosNavigateTWaypoints];
            cliente.previousWaypoint = datosIrdsNavigate.ar_previousWaypoints[datosNavigateTWaypoints];
            cliente.previousWaypointSteer = datosIrdsNavigate.ar_previousWaypointSteers[datosNavigateTWaypoints];
            cliente.currentWaypointsForSpeed = datosIrdsNavigate.ar_currentWaypointsForSpeeds[datosNavigateTWaypoints];
            cliente.currentWaypointsForSpeed = datosIrdsNavigate.ar_lastWaypointsForSpeeds[datosNavigateTWaypoints];
            cliente.clampOffsetL = datosIrdsNavigate.ar_clampOffsetLs[datosNavigateTWaypoints];
            cliente.clampOffsetR = datosIrdsNavigate.ar_clampOffsetRs[datosNavigateTWaypoints];
            cliente.lapCounterWidth = datosIrdsNavigate.ar_lapCounterWidths[datosNavigateTWaypoints];
            cliente.Lap = datosIrdsNavigate.ar_Lap[datosNavigateTWaypoints];
        }
    }
    /// <summary>
    /// Spawns a kart reserved for a rival human player as a networked scene object at grid slot
    /// posicion. It is registered with IRDS as a player car using the first-player settings and
    /// added to the local dictionaries and track lists. The kart is returned whether or not a free
    /// slot was found.
    /// </summary>
    public GameObject InstanciarCocheJugadorRivalOnline(IRDSPlaceCars cochecitos, int posicion, string coche, string nombre)
    {
        GameObject cocheJugadorRival = PhotonNetwork.InstantiateSceneObject(coche, cochecitos.gridPositions[posicion].position, cochecitos.gridPositions[posicion].rotation, 0, null);
        cocheJugadorRival.name = coche + "_RivalOnline";
        cocheJugadorRival.GetComponent<ConfiguracionKart>().cocheReservadoParaJugador = true;
        IRDSCarControllerAI cocheJugadorRivalIRDS = cocheJugadorRival.GetComponent<IRDSCarControllerAI>();
        cochecitos.AddNewPlayerCar(cocheJugadorRival.GetComponent<IRDSCarControllerAI>(), IRDSLevelLoadVariables.Instance.firstPlayerSettings, nombre);
        CochePhoton cp = cocheJugadorRival.GetComponent<CochePhoton>();
        // cochesEnCircuito must already exist here, because this method does not create it.
        cochesEnCircuito.Add(cp.photonView.viewID, cocheJugadorRivalIRDS);
        PartidaSync.instance.cochesEnPista.Add(cp.photonView);
        PartidaSync.instance.cochesPhotonEnPista.Add(cp);

        for (int i = 0; i < ArrayCochesCircuitoParaNonMasterClients.Length; i++)
        {
            if (ArrayCochesCircuitoParaNonMasterClients[i] == null)
            {
                ArrayCochesCircuitoParaNonMasterClients[i] = cocheJugadorRival;
                return cocheJugadorRival;
            }
        }
        // Runs only when no slot in the non-master array was free, because the loop returns as
        // soon as it fills one.
        cp.SetParticulasAparicion(false, true);
        return cocheJugadorRival;
    }
    /// <summary>
    /// Takes an AI kart out of the race. Its appearance particles are turned off, it is removed
    /// from cochesEnCircuito, IRDS placement and both PartidaSync track lists, and then its pilot
    /// and the kart are destroyed over the network.
    /// </summary>
    public void EliminarCocheIA(IRDSPlaceCars cochecitos, IRDSCarControllerAI iaCar)
    {
        iaCar.GetComponent<CochePhoton>().SetParticulasAparicion(false);
        cochesEnCircuito.Remove(iaCar.GetComponent<CochePhoton>().photonView.viewID);
        cochecitos.RemoveCar(iaCar);
        PartidaSync.instance.cochesEnPista.Remove(iaCar.transform.GetComponent<CochePhoton>().photonView);
        PartidaSync.instance.cochesPhotonEnPista.Remove(iaCar.transform.GetComponent<CochePhoton>());
        // The pilot is reached through ConfiguracionKart and destroyed before the kart that holds
        // the reference.
        PhotonNetwork.Destroy(iaCar.transform.GetComponent<ConfiguracionKart>().piloto.gameObject);
        PhotonNetwork.Destroy(iaCar.gameObject);
    }
    /// <summary>
    /// Shared spawn step for every AI kart. The prefab named by coche is created at grid slot
    /// posicion as a Photon scene object, which belongs to the room rather than to a player. The
    /// kart is registered with IRDS as an AI car and entered in cochesEnCircuito, which must
    /// already exist. Its race end is linked to the vehicle controller, and a collision detector is
    /// attached.
    /// </summary>
    public IRDSCarControllerAI InstanciarCocheIA(IRDSPlaceCars cochecitos, int posicion, string coche, string nombre)
    {
        GameObject cocheIaInstanciada = PhotonNetwork.InstantiateSceneObject(coche, cochecitos.gridPositions[posicion].position, cochecitos.gridPositions[posicion].rotation, 0, null);
        cocheIaInstanciada.name = coche + "_IA";
        IRDSCarControllerAI iaCar = cocheIaInstanciada.GetComponent<IRDSCarControllerAI>();
        cochecitos.AddNewAICar(iaCar, Color.white, nombre, IRDSLevelLoadVariables.Instance.driverSettings);
        CochePhoton cp = cocheIaInstanciada.GetComponent<CochePhoton>();
        cochesEnCircuito.Add(cp.photonView.viewID, iaCar);
        iaCar.onRaceEnd += cocheIaInstanciada.GetComponent<EVP.VehicleController>().TerminarCarrera;
        // The detector is parented to the kart with zero local position and rotation, so it sits
        // at the kart's origin.
        GameObject detectorColisiones = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "detectorColisiones");
        detectorColisiones.transform.parent = cocheIaInstanciada.transform;
        detectorColisiones.transform.localPosition = Vector3.zero;
        detectorColisiones.transform.localEulerAngles = Vector3.zero;

        return iaCar;
    }

    /// <summary>
    /// Returns a difficulty of 4 - pos, shifted by a random amount. Draws below 0.1, 0.2 and 0.3
    /// subtract 3, 2 and 1. Draws above 0.9, 0.8 and 0.7 add 3, 2 and 1. Anything from 0.3 to 0.7
    /// leaves it as is. For example, pos 2 gives base 2: r = 0.15 gives 0, r = 0.5 keeps 2, and r =
    /// 0.95 gives 5. The result spans 1 - pos to 7 - pos.
    /// </summary>
    int CalcularDificultadIAPorCoche(int pos)
    {
        int d = 4 - pos;

        float r = Random.Range(0.0f, 1.0f);
        if (r < 0.1f)
        {
            d -= 3;
        }
        else if (r < 0.2f)
        {
            d -= 2;
        }
        else if (r < 0.3f)
        {
            d -= 1;
        }
        else if (r > 0.9)
        {
            d += 3;
        }
        else if (r > 0.8)
        {
            d += 2;
        }
        else if (r > 0.7)
        {
            d += 1;
        }

        return d;
    }

}

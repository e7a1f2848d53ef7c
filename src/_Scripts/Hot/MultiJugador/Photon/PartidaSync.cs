/*
 * Keeps the race state of a Photon room in step across peers. In Start, the master client builds
 * the shared random data and placeholder pilot dictionaries, then sends them with the
 * InicializarPartida RPC; late joiners get the same data from OnPhotonPlayerConnected. TickDeSync,
 * running on the master, binds waiting players to cars once a second and refreshes each car's
 * position, lap, waypoint and drift in datosCoches, which OnPhotonSerializeView streams to the
 * other peers. Car lookups go through the cochesEnPista and cochesPhotonEnPista caches, which
 * prune destroyed entries as they scan. Join, leave and master-migration handlers add or remove
 * cars and record abandons. On migration, the whole state is flattened to arrays and sent to the
 * chosen peer, which rebuilds it in CambiarMaster.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using IRDS.AI;
using IRDS.Game;

/// <summary>
/// Every RPC and the stream in OnPhotonSerializeView go through this object's PhotonView, so the
/// attribute keeps one present. PunBehaviour supplies the player connect and disconnect callbacks
/// overridden below, and IPunObservable supplies the stream hook.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class PartidaSync : PunBehaviour, IPunObservable
{
	// ------------ Datos del Struct útiles para guardar las variables y ordenarlas
	#region DatosOnlineKart
	public struct JugadorAbandonado
	{
		/// <summary>
		/// Stores the pilot name, the car type and the flag string of a player removed mid-race. It
		/// is built from CochePhoton data in DestruirCoche and DesconectarJugador. Over the network
		/// it travels as a string, an int and a string, and EventoConocerAbandono rebuilds it from
		/// those.
		/// </summary>
		public string nombre;
		public Coches tipoDeCoche;
		public string bandera;

		public JugadorAbandonado(string n, Coches t, string b)
		{
			nombre = n;
			tipoDeCoche = t;
			bandera = b;
		}
	}
	/// <summary>
	/// Holds the sync record of one car, stored in datosCoches under the car's PhotonView id, which
	/// is also its idPhoton field. It is a value type, so every edit must copy the entry, change
	/// the copy and write it back under the same key, as SetEstadoAuxiliar does. Editing the copy
	/// alone changes nothing in the dictionary.
	/// </summary>
	public struct DatosOnlineKart
	{
		public int posicion;
		public int vueltaActual;
		/// <summary>
		/// Holds the Photon player ID of the car's owner. The value -1 marks a car with no bound
		/// player: TickDeSync may hand such a car to any waiting player, and both disconnect paths
		/// count it as belonging to the player who left.
		/// </summary>
		public int ownerId;
		/// <summary>
		/// Holds a slot index. GettouringKartId hands out the lowest free slot, and the destroy
		/// paths shift later slots down by one, forcing any result outside 0..7 back to 0.
		/// </summary>
		public int touringkartsId;
		public int idPhoton;
		public int waypointActual;
		public int esDeIA; // 1 es IA, 0 no es IA
		public int campoAuxiliar;
		/// <summary>
		/// Defaults to 1000 in the constructor. On the master, each TickDeSync pass overwrites it
		/// with the CochePhoton derrape value of the car.
		/// </summary>
		public int derrape;

		public DatosOnlineKart(int posicion, int vueltas,
			int ownerId, int touringkartsId, int idPhoton,
			int waypointMasCercano, int esDeIA, int campoAuxiliar, int derrape = 1000)
		{
			this.posicion = posicion;
			this.vueltaActual = vueltas;
			this.ownerId = ownerId;
			this.touringkartsId = touringkartsId;
			this.idPhoton = idPhoton;
			this.waypointActual = waypointMasCercano;
			this.esDeIA = esDeIA;
			this.campoAuxiliar = campoAuxiliar;
			this.derrape = derrape;

		}
		/// <summary>
		/// Covers only position, lap, owner, slot, view id and waypoint. The IA flag, the auxiliary
		/// field and the drift value are left out of the text.
		/// </summary>
		public override string ToString()
		{
			return "pos->" + posicion + ",vueltas->" + vueltaActual + ",ownerId,->" + ownerId + ",tkid->" + touringkartsId + ",idph->" + idPhoton + ",wp->" + waypointActual;
		}
	}
	/// <summary>
	/// Carries waypoint-navigator state as parallel arrays, where index i of every array describes
	/// the car whose view id is ar_ids[i]. In a waiting race, all arrays are null, and
	/// CambiarMaster tests ar_ids for null before it uses them. opponentsQty comes from the sending
	/// peer's own car.
	/// </summary>
	public struct DatosIRDSNavigate
	{
		public int[] ar_ids;
		public int[] ar_currentWaypoints;
		public int[] ar_currentWaypointRights;
		public int[] ar_currentWaypointLeft;
		public int[] ar_currentWaypointRightOnCar;
		public int[] ar_currentWaypointLeftOnCar;
		public int[] ar_currentWaypointS;
		public int[] ar_currentWaypointLaps;
		public int[] ar_currentWaypointBs;
		public int[] ar_currentWaypointPits;
		public int[] ar_previousWaypoints;
		public int[] ar_previousWaypointSteers;
		public int[] ar_currentWaypointsForSpeeds;
		public int[] ar_lastWaypointsForSpeeds;
		public float[] ar_clampOffsetLs;
		public float[] ar_clampOffsetRs;
		public float[] ar_lapCounterWidths;
		public int[] ar_Lap;
		public int opponentsQty;
	}
	/// <summary>
	/// The numeric values matter. datosClientes entries are cast to int for transfer and for the
	/// TickDeSync comparison, and CambiarMaster casts the ints back, so renumbering would break
	/// both ends.
	/// </summary>
	public enum EstadoCliente
	{
		esperandoCoche = 0,
		conCocheAsignado = 1
	}
	#endregion

	/// <summary>
	/// Grows locally when DestruirCoche or DesconectarJugador removes a car during a race, and
	/// remotely through EventoConocerAbandono. CambiarMaster replaces it wholesale with the list
	/// held by the old master.
	/// </summary>
	public List<JugadorAbandonado> Abandonos = new List<JugadorAbandonado>();

	// ------------ Todo lo que está en modo online, aparece aquí en Diccionario o lista ------------
	// ------------------------------------------------------------------------------------------------
	[HideInInspector]
	public int randomOnlineEntre0y1 = -1;

	/// <summary>
	/// Holds thirty waypoint indices drawn by the master in Start. Clients receive the array in
	/// InicializarPartida, so every peer uses the same sequence.
	/// </summary>
	public int[] randomsRutaZepelin;
	/// <summary>
	/// Holds one entry per lap, chosen by the master in Start and copied to clients by
	/// InicializarPartida.
	/// </summary>
	public TrampasPistas.Especiales[] randomsBichosRarosVueltas;

	[HideInInspector]
	public int[] ar_ids_Master;
	[HideInInspector]
	public int[] ar_currentWaypoints_Master;
	[HideInInspector]
	public int[] ar_currentWaypointRights_Master;
	[HideInInspector]
	public int[] ar_currentWaypointLeft_Master;
	[HideInInspector]
	public int[] ar_currentWaypointRightOnCar_Master;
	[HideInInspector]
	public int[] ar_currentWaypointLeftOnCar_Master;
	[HideInInspector]
	public int[] ar_currentWaypointS_Master;
	[HideInInspector]
	public int[] ar_currentWaypointLaps_Master;
	[HideInInspector]
	public int[] ar_currentWaypointBs_Master;
	[HideInInspector]
	public int[] ar_currentWaypointPits_Master;
	[HideInInspector]
	public int[] ar_previousWaypoints_Master;
	[HideInInspector]
	public int[] ar_previousWaypointSteers_Master;
	[HideInInspector]
	public int[] ar_currentWaypointsForSpeeds_Master;
	[HideInInspector]
	public int[] ar_lastWaypointsForSpeeds_Master;
	[HideInInspector]
	public float[] ar_clampOffsetLs_Master;
	[HideInInspector]
	public float[] ar_clampOffsetRs_Master;
	[HideInInspector]
	public float[] ar_lapCounterWidths_Master;
	[HideInInspector]
	public int[] ar_Lap_Master;

	Coroutine corAvisar;

	/// <summary>
	/// When true, a non-master peer that sees the master leave after FinDeCarrera returns at once.
	/// It then skips saving progress and loading a menu scene.
	/// </summary>
	[HideInInspector]
	public bool daIgualQueMasterSeDesconecte;

	/// <summary>
	/// Collects ids to drop from cochesInstanciadosPorPhoton in EncenderCochesEnCliente. Removal
	/// waits until after the key enumeration, because removing during a foreach over Keys would
	/// invalidate the enumerator.
	/// </summary>
	List<int> aEliminar = new List<int>();

	[HideInInspector]
	public bool yaNoHacerNotificacionesOnlineASony = true;

	/// <summary>
	/// Holds a cached 0.1 s wait that EsperarAComprobacion yields before it applies a powerup hit.
	/// </summary>
	WaitForSeconds espera = WaitsForCorutines.dameEspera(0.1f);

	/// <summary>
	/// Maps a PhotonView id to the CochePhoton of the car spawned for it. Entries can point at
	/// destroyed objects; EncenderCochesEnCliente drops those, and the destroy paths remove their
	/// key.
	/// </summary>
	public Dictionary<int, CochePhoton> cochesInstanciadosPorPhoton = new Dictionary<int, CochePhoton>();
	/// <summary>
	/// Holds per-car sync records keyed by view id. The master edits the entries in place. Every
	/// stream read on a client replaces the whole dictionary with a new one.
	/// </summary>
	public Dictionary<int, DatosOnlineKart> datosCoches = new Dictionary<int, DatosOnlineKart>();
	/// <summary>
	/// These two lists are lookup caches for DameCochePhotonView and
	/// DameCochePhotonSegunPhotonView. They are filled lazily on cache misses and rebuilt wholesale
	/// during migration and client refresh.
	/// </summary>
	public List<PhotonView> cochesEnPista = new List<PhotonView>();
	public List<CochePhoton> cochesPhotonEnPista = new List<CochePhoton>();

	// ------------ Variable Singleton ------------
	///<summary>Singleton de la clase, no puede haber más de uno de cada.</summary>
	public static PartidaSync instance;


	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para saber si ha llegado el inicio de partida.</summary>
	public const string RPC_InicializarPartida = "InicializarPartida";

	// leer todo en el diccionario
	private List<PhotonView> pvAEliminar = new List<PhotonView>();
	/// <summary>
	/// pvAEliminar and cpAEliminar hold dead entries found during an indexed scan. Those entries
	/// are removed only after the scan, so the indices of the loop stay valid while it runs.
	/// </summary>
	private List<CochePhoton> cpAEliminar = new List<CochePhoton>();
	// --------------- Métodos de acceso a los diccionarios del SyncPartida para el script de cada coche
	public PhotonView DameCochePhotonView(int id)
	{
		// Scans the cache in order, queuing destroyed entries and returning the first live view
		// whose viewID matches, after the queued entries are pruned. On a miss, it prunes, asks
		// PhotonView.Find, and stores the result in the first null slot or appends it. It returns
		// null when Find fails. Example: cache [A(5), destroyed, B(9)] with id 9 queues the
		// destroyed entry, removes it and returns B, leaving [A, B].
		PhotonView devolver;

		for (int i = 0; i < cochesEnPista.Count; i++)
		{
			// The implicit bool check on a Unity object is also false for an object that has been
			// destroyed but not nulled, so both kinds of dead entry get pruned.
			if (cochesEnPista[i] == null || !cochesEnPista[i])
			{
				pvAEliminar.Add(cochesEnPista[i]);
			}
			else if(cochesEnPista[i].viewID == id)
			{
				PhotonView car = cochesEnPista[i];
				foreach (PhotonView item in pvAEliminar)
				{
					cochesEnPista.Remove(item);
				}
				pvAEliminar.Clear();
				return car;
			}
		}

		foreach (PhotonView item in pvAEliminar)
		{
			cochesEnPista.Remove(item);
		}
		pvAEliminar.Clear();

		devolver = PhotonView.Find(id);
		if (!devolver) { return null; }

		for (int i = 0; i < cochesEnPista.Count; i++)
		{
			if (cochesEnPista[i] == null)
			{
				cochesEnPista[i] = devolver;
				return cochesEnPista[i];
			}
		}
		cochesEnPista.Add(devolver);
		return devolver;
	}
	public CochePhoton DameCochePhotonSegunPhotonView(PhotonView pv)
	{
		// Mirrors DameCochePhotonView, but matches on the CochePhoton's photonView instead of an
		// id. On a cache miss, it reads the component from the given view and returns null if
		// there is none.
		CochePhoton devolver;
		for (int i = 0; i < cochesPhotonEnPista.Count; i++)
		{
			if (!cochesPhotonEnPista[i])
			{
				cpAEliminar.Add(cochesPhotonEnPista[i]);
			}
			else if (cochesPhotonEnPista[i].photonView == pv)
			{
				CochePhoton car = cochesPhotonEnPista[i];
				foreach (CochePhoton item in cpAEliminar)
				{
					cochesPhotonEnPista.Remove(item);
				}
				cpAEliminar.Clear();
				return car;
			}
		}

		foreach (CochePhoton item in cpAEliminar)
		{
			cochesPhotonEnPista.Remove(item);
		}
		cpAEliminar.Clear();

		devolver = pv.GetComponent<CochePhoton>();
		if (!devolver) { return null; }

		for (int i = 0; i < cochesPhotonEnPista.Count; i++)
		{
			if (cochesPhotonEnPista[i] == null)
			{
				cochesPhotonEnPista[i] = devolver;
				return cochesPhotonEnPista[i];
			}
		}
		cochesPhotonEnPista.Add(devolver);
		return devolver;
	}

	///<summary>Diccionario llave JugadorPhotonViewId ; Nick</summary>
	public Dictionary<int, string> nicksPilotos = new Dictionary<int, string>();
	/// <summary>
	/// Returns an empty string when the view id has no entry. Callers cannot tell a missing pilot
	/// from one whose nick is empty.
	/// </summary>
	public string DameNickPiloto(int idPhoton)
	{
		if (nicksPilotos.ContainsKey(idPhoton))
			return nicksPilotos[idPhoton];
		else
			return "";
	}

	///<summary>Diccionario llave JugadorPhotonViewId ; nombre</summary>
	public Dictionary<int, string> nombresPilotos = new Dictionary<int, string>();
	/// <summary>
	/// Returns an empty string for an unknown view id.
	/// </summary>
	public string DameNombrePiloto(int idPhoton)
	{
		if (nombresPilotos.ContainsKey(idPhoton))
			return nombresPilotos[idPhoton];
		else
			return "";
	}

	///<summary>Diccionario llave JugadorPhotonViewId ; rango</summary>
	public Dictionary<int, int> rangosPilotos = new Dictionary<int, int>();
	/// <summary>
	/// Returns 0 for an unknown view id, which is the same value Start stores as a placeholder.
	/// </summary>
	public int DameRangoPiloto(int idPhoton)
	{
		if (rangosPilotos.ContainsKey(idPhoton))
			return rangosPilotos[idPhoton];
		else
			return 0;
	}

	///<summary>Diccionario llave JugadorPhotonViewId ; rango del coche</summary>
	public Dictionary<int, int> rangosCoche = new Dictionary<int, int>();
	/// <summary>
	/// Returns 0 for an unknown view id.
	/// </summary>
	public int DameRangoCoche(int idPhoton)
	{
		if (rangosCoche.ContainsKey(idPhoton))
			return rangosCoche[idPhoton];
		else
			return 0;
	}


	///<summary>Diccionario llave JugadorPhotonViewId ; bandera</summary>
	public Dictionary<int, string> banderasPilotos = new Dictionary<int, string>();
	/// <summary>
	/// Reads banderasPilotos, so the returned text is the flag string stored for the pilot. It is
	/// empty for an unknown id.
	/// </summary>
	public string DamePaisPiloto(int idPhoton)
	{
		if (banderasPilotos.ContainsKey(idPhoton))
			return banderasPilotos[idPhoton];
		else
			return "";
	}

	/// <summary>
	/// Maps a view id to an int that EventoConocerDatosDelCocheNuevo casts to
	/// ControladorParticulasDerrape.TipoParticula.
	/// </summary>
	public Dictionary<int, int> particulasDerrapePilotos = new Dictionary<int, int>();
	/// <summary>
	/// Returns -1 for an unknown view id, so callers can tell a missing entry apart from a stored
	/// value of 0.
	/// </summary>
	public int DameParticulasDerrape(int idPhoton)
	{
		if (particulasDerrapePilotos.ContainsKey(idPhoton))
		{
			return particulasDerrapePilotos[idPhoton];
		}
		else
		{
			return -1;
		}
	}
	///<summary>Diccionario llave JugadorPhotonViewId ; casco</summary>
	public Dictionary<int, int> cascosPilotos = new Dictionary<int, int>();
	/// <summary>
	/// Returns -1 for an unknown view id, so callers can tell a missing entry apart from helmet
	/// index 0.
	/// </summary>
	public int DameCascosPilotos(int idPhoton)
	{
		if (cascosPilotos.ContainsKey(idPhoton))
		{
			return cascosPilotos[idPhoton];
		}
		else
		{
			return -1;
		}
	}


	[HideInInspector]
	public int miPhotonViewID = -1;


	// ------------ Variables para la inicialización
	#region Inicio del Circuito
	WaitForSeconds esperaAvisarQuePartidaHaComenzado = WaitsForCorutines.dameEspera(1f);
	/// <summary>Partida Inicializada, cuando está a false hasta que s einicia a true permanece la cámara negra.</summary>
	[HideInInspector]
	public bool partidaInicializada = false;
	#endregion

	/// <summary>
	/// Sets the polling interval that Start uses while it waits for the circuit to finish
	/// initialising.
	/// </summary>
	WaitForSeconds esperaInicio = WaitsForCorutines.dameEspera(0.1f);
	/// <summary>
	/// Starts true. Start sets it to false on non-master peers, and CambiarMaster sets it to true
	/// again on the peer that takes over. The disconnect handler reads it through instance to learn
	/// whether this peer was already master.
	/// </summary>
	bool soyElMasterClient = true;

	/// <summary>
	/// The static instance is overwritten on each Awake, so the last PartidaSync to wake is the one
	/// other scripts reach.
	/// </summary>
	private void Awake()
	{
		partidaInicializada = false;
		instance = this;
	}
	/// <summary>
	/// Corutinas que mandan los RPCs para sincronizar los datos que haga falta sincronizar al principio de la carrera
	/// </summary>
	IEnumerator Start()
	{
		//iniciamos con la idea de que seremos el Master

		if (PhotonNetwork.isMasterClient)
		{
			// Random.Range with int arguments excludes the upper bound, so each entry lies in
			// 0..waypointsTotales.Length-1.
			randomsRutaZepelin = new int[30];
			for (int i = 0; i < 30; i++)
			{
				randomsRutaZepelin[i] = Random.Range(0, GameManager.instance.waypointsTotales.Length);
			}
			// The draw below relies on a TrampasPistas in the scene; FindObjectOfType returns null
			// when there is none.
			TrampasPistas tp = FindObjectOfType<TrampasPistas>();
			// Config.numeroActualDeCarrera counts from 1, hence the -1 when indexing. A lap count
			// of -1 is turned into 0, which yields an empty array of specials.
			int vueltas = Config.numeroVueltas[Config.numeroActualDeCarrera - 1];
			if (Config.numeroVueltas[Config.numeroActualDeCarrera - 1] == -1)
				vueltas = 0;
			randomsBichosRarosVueltas = new TrampasPistas.Especiales[vueltas];
			List<TrampasPistas.Especiales> especiales = new List<TrampasPistas.Especiales>();
			// Marks positions in the especiales list that have already been drawn. There are 13
			// flags, one per enum value tried in the loop below, so no list index can exceed the
			// array.
			bool[] quitados = new bool[13];
			// Tries enum values 0 to 12, skips three of them, and keeps the others only when
			// TrampasPistas reports them present on this track.
			for (int i = 0; i < 13; i++)
			{
				quitados[i] = false;
				if (i != (int)TrampasPistas.Especiales.turboBox && i != (int)TrampasPistas.Especiales.minaTurbo && i != (int)TrampasPistas.Especiales.minaOpositeCountermeasures)
				{
					if (tp.dimeSiEsteBichoEsta((TrampasPistas.Especiales)i))
						especiales.Add((TrampasPistas.Especiales)i);
				}
			}
			// Draws specials without repetition until it has min(vueltas, especiales.Count) of
			// them; a draw of a used index just retries. Example: 3 laps and 5 candidates gives 3
			// distinct picks. With 5 laps and 2 candidates, only slots 0 and 1 are filled, and
			// slots 2 to 4 keep the enum value 0.
			int contador = 0;
			while (contador < vueltas && especiales.Count > contador)
			{
				int indiceRandom = Random.Range(0, especiales.Count);
				if (!quitados[indiceRandom])
				{
					randomsBichosRarosVueltas[contador] = especiales[indiceRandom];
					contador++;
					quitados[indiceRandom] = true;
				}
			}

			// With the pack active, and with the configured lap both non-negative and inside the
			// array, that lap's entry is replaced by 'especial'. The track must also report
			// 'especial' present. Example: configured lap 1 with 3 laps sets index 1.
			if (GameManager.instance.PackMejoraCircuitos2019Activado && randomsBichosRarosVueltas.Length > tp.vueltaEnLaQueApareceElEspecial && tp.dimeSiEsteBichoEsta(TrampasPistas.Especiales.especial) && tp.vueltaEnLaQueApareceElEspecial > -1)
			{
				randomsBichosRarosVueltas[tp.vueltaEnLaQueApareceElEspecial] = TrampasPistas.Especiales.especial;
			}

			for (int i = 0; i < randomsBichosRarosVueltas.Length; i++)
			{
				if (Debugs.logs)
					Debug.Log("+-+-+- Randoms bichos raros (MasterClient):" + randomsBichosRarosVueltas[i]);
			}

			// Waits until the circuit has finished initialising, so cochesEnCircuito is filled
			// before its cars are listed below.
			while (!GameManager.instance.inicializacionCircuitoOK)
			{
				yield return esperaInicio;
			}

			// Gives every car on the circuit an entry in all five dictionaries, using "FAIL" or 0
			// where nothing is known yet. The dictionaries sent to clients then cover every car.
			// EventoConocerDatosDelCocheNuevo later overwrites these placeholders with real
			// values.
			foreach (IRDSCarControllerAI coche in GameManager.instance.cochesEnCircuito.Values)
			{
				if (!nicksPilotos.ContainsKey(coche.GetComponent<PhotonView>().viewID))
					nicksPilotos.Add(coche.GetComponent<PhotonView>().viewID, "FAIL");
				if (!nombresPilotos.ContainsKey(coche.GetComponent<PhotonView>().viewID))
					nombresPilotos.Add(coche.GetComponent<PhotonView>().viewID, "FAIL");
				if (!banderasPilotos.ContainsKey(coche.GetComponent<PhotonView>().viewID))
					banderasPilotos.Add(coche.GetComponent<PhotonView>().viewID, "FAIL");
				if (!rangosPilotos.ContainsKey(coche.GetComponent<PhotonView>().viewID))
					rangosPilotos.Add(coche.GetComponent<PhotonView>().viewID, 0);
				if (!rangosCoche.ContainsKey(coche.GetComponent<PhotonView>().viewID))
					rangosCoche.Add(coche.GetComponent<PhotonView>().viewID, 0);
			}

			// Set to 0 for this broadcast. OnPhotonPlayerConnected sends 1 for a late joiner,
			// which separates the two call paths.
			int numeroMensaje = 0;
			// The powerup enums are sent as int arrays; the receiver casts each value back to
			// Powerup.TipoPowerup.
			int[] powerups = new int[Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length];
			for (int i = 0; i < Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length; i++)
			{
				powerups[i] = (int)Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][i];
			}
			// The upper bound is exclusive, so the value is 0 or 1.
			randomOnlineEntre0y1 = Random.Range(0, 2);
			int[] powerups0 = null;
			int[] powerups1 = null;
			int[] powerups2 = null;
			int[] powerups3 = null;

			// Copies each of the four per-race powerup lists only when it exists; a null list is
			// sent as null, and the receiver stores null in that slot.
			if (Config.powerupsEnCarrera[0] != null)
			{
				powerups0 = new int[Config.powerupsEnCarrera[0].Length];
				for (int i = 0; i < Config.powerupsEnCarrera[0].Length; i++)
				{
					powerups0[i] = (int)Config.powerupsEnCarrera[0][i];
				}
			}
			if (Config.powerupsEnCarrera[1] != null)
			{
				powerups1 = new int[Config.powerupsEnCarrera[1].Length];
				for (int i = 0; i < Config.powerupsEnCarrera[1].Length; i++)
				{
					powerups1[i] = (int)Config.powerupsEnCarrera[1][i];
				}
			}
			if (Config.powerupsEnCarrera[2] != null)
			{
				powerups2 = new int[Config.powerupsEnCarrera[2].Length];
				for (int i = 0; i < Config.powerupsEnCarrera[2].Length; i++)
				{
					powerups2[i] = (int)Config.powerupsEnCarrera[2][i];
				}
			}
			if (Config.powerupsEnCarrera[3] != null)
			{
				powerups3 = new int[Config.powerupsEnCarrera[3].Length];
				for (int i = 0; i < Config.powerupsEnCarrera[3].Length; i++)
				{
					powerups3[i] = (int)Config.powerupsEnCarrera[3][i];
				}
			}
			// PhotonTargets.Others keeps the master from running the RPC on itself. The argument
			// order must match the InicializarPartida parameters exactly, and
			// OnPhotonPlayerConnected sends the same list.
			photonView.RPC(RPC_InicializarPartida, PhotonTargets.Others, numeroMensaje, Inicio.semilla, GameManager.instance.tiempoEsperaOnline,
														rangosPilotos, rangosCoche,
														particulasDerrapePilotos,
														cascosPilotos,
														nombresPilotos, nicksPilotos, banderasPilotos,
														randomsRutaZepelin, randomsBichosRarosVueltas,
														powerups, Config.circuito,
														randomOnlineEntre0y1, Config.kJugadoresParaComenzarPartida,
														Config.circuitoRandom, Config.numeroVueltasOnline, Config.numeroActualDeCarrera,
														powerups0, powerups1, powerups2, powerups3,
														Config.dificultadIA, Config.carreraConFusiones, (int)Progreso.PlayerProgreso.instance.rampaDinamicas,
														Progreso.PlayerProgreso.instance.escalaCircuito

														);
		}
		else
		{
			// A peer that is not master at start only records the fact; it waits for the master's
			// InicializarPartida.
			soyElMasterClient = false;
		}
	}

	public void EmpezarAAvisarAPs4()
	{

	}

	/// <summary>
	/// Activates every car in cochesInstanciadosPorPhoton. The car whose id equals the argument is
	/// set as client-owned with IA flag 0. Each other car is set as a client car with the IA flag
	/// from datosCoches, starts its non-owned logic, and swaps the head object on its pilot for a
	/// helmet from gestorMejoras. Cars whose entry is already null are queued for removal.
	/// </summary>
	public void EncenderCochesEnCliente(int idPhotonViewDeMiCoche)
	{
		foreach (var idPhoton in cochesInstanciadosPorPhoton.Keys)
		{
			if (cochesInstanciadosPorPhoton[idPhoton] == null)
			{
				aEliminar.Add(idPhoton);
			}
			else
			{
				cochesInstanciadosPorPhoton[idPhoton].gameObject.SetActive(true);

				if (idPhoton == idPhotonViewDeMiCoche)
				{
					cochesInstanciadosPorPhoton[idPhoton].miConfigKart.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheClientOwned, 0);
				}
				else
				{
					// Any exception while setting up a remote car, such as a missing datosCoches
					// entry for its id, destroys that car's ConfiguracionKart GameObject and
					// queues the id for removal.
					try
					{
						if (cochesInstanciadosPorPhoton[idPhoton] && cochesInstanciadosPorPhoton[idPhoton].miConfigKart)
						{
							cochesInstanciadosPorPhoton[idPhoton].miConfigKart.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheClient, datosCoches[idPhoton].esDeIA);
						}
						cochesInstanciadosPorPhoton[idPhoton].StartDeCochePhotonNoOwned();
						if (cochesInstanciadosPorPhoton[idPhoton].piloto.cabezaRara != null)
							Destroy(cochesInstanciadosPorPhoton[idPhoton].piloto.cabezaRara);
						var cascoQueLlevoYo = GameManager.instance.gestorMejoras.DameMiCasco(GameManager.instance.gestorMejoras.DimeMiEquipo(cochesInstanciadosPorPhoton[idPhoton].miTipoDeCoche), 1, cochesInstanciadosPorPhoton[idPhoton].cascoPiloto);

						// Without a pilot, the helmet stays unparented, but its rotation and scale
						// are still reset and it is still activated.
						if (cochesInstanciadosPorPhoton[idPhoton].piloto)
						{
							cascoQueLlevoYo.transform.parent = cochesInstanciadosPorPhoton[idPhoton].piloto.huesoCabeza;
							cascoQueLlevoYo.transform.position = cochesInstanciadosPorPhoton[idPhoton].piloto.huesoCabeza.position;
							cochesInstanciadosPorPhoton[idPhoton].piloto.cabezaRara = cascoQueLlevoYo;
						}
						cascoQueLlevoYo.transform.localEulerAngles = Vector3.zero;
						cascoQueLlevoYo.transform.localScale = new Vector3(1, 1, 1);
						cascoQueLlevoYo.SetActive(true);
					}
					catch
					{
						Destroy(cochesInstanciadosPorPhoton[idPhoton].miConfigKart.gameObject);
						aEliminar.Add(idPhoton);
					}
				}
			}
		}
		// Removal happens here, after enumeration ends, so the Keys enumerator above is never
		// invalidated.
		foreach (var id in aEliminar)
		{
			cochesInstanciadosPorPhoton.Remove(id);
		}
	}

	/// <summary>
	/// Turns on one newly joined human car on a client. It plays a sound, shows a banner with the
	/// rank padded to two digits (rank 7 becomes "07-" plus the name, rank 12 becomes "12-" plus
	/// the name) and activates the car as a client car. It then waits in 0.1 s steps until the
	/// pilot exists before it attaches the helmet. The car's id must be present in datosCoches and
	/// cochesInstanciadosPorPhoton, or the lookups throw.
	/// </summary>
	public IEnumerator EncenderCocheNuevoEnClientesCreados(CochePhoton coche)
	{
		Debug.Log("Enciendo coche en cliente");
		ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("powerupRecogido", 1f, 0f, true);
		if (GameManager.instance && GameManager.instance.indicadores != null)
		{
			string nombre = "";
			int rangoActual = coche.datosPiloto.rango;
			nombre += (rangoActual < 10 ? "0" + rangoActual : rangoActual.ToString()) + "-";
			nombre += coche.datosPiloto.nombre;
			GameManager.instance.indicadores.MostrarJugadorNuevoJugadorQueSeVa(nombre, true);
		}
		coche.gameObject.SetActive(true);
		coche.miConfigKart.DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheClient, datosCoches[coche.photonView.viewID].esDeIA);
		coche.StartDeCochePhotonNoOwned();
		var cascoQueLlevoYo = GameManager.instance.gestorMejoras.DameMiCasco(GameManager.instance.gestorMejoras.DimeMiEquipo(cochesInstanciadosPorPhoton[coche.photonView.viewID].miTipoDeCoche), 1, coche.cascoPiloto);

		// Polls without a limit, so the coroutine keeps running until the pilot is assigned.
		WaitForSeconds espera = WaitsForCorutines.dameEspera(0.1f);
		while (!coche.piloto)
		{
			yield return espera;
		}
		cascoQueLlevoYo.transform.parent = coche.piloto.huesoCabeza;
		cascoQueLlevoYo.transform.position = coche.piloto.huesoCabeza.position;
		cascoQueLlevoYo.transform.localEulerAngles = Vector3.zero;
		cascoQueLlevoYo.transform.localScale = new Vector3(1, 1, 1);
		coche.piloto.cabezaRara = cascoQueLlevoYo;
		// The remote hand objects of the pilot are switched off once the helmet is attached.
		coche.piloto.tManoRemotaDcha.gameObject.SetActive(false);
		coche.piloto.tManoRemotaIzda.gameObject.SetActive(false);
	}

	/// <summary>
	/// Uses copy, change and store because DatosOnlineKart is a struct. The indexer throws
	/// KeyNotFoundException when the id has no entry.
	/// </summary>
	public void SetEstadoAuxiliar(int id, int valor)
	{
		DatosOnlineKart dol = datosCoches[id];
		dol.campoAuxiliar = valor;
		datosCoches[id] = dol;
	}

	/// <summary>
	/// Uses the same copy, change and store pattern for the drift value, and throws the same way on
	/// an unknown id.
	/// </summary>
	public void SetDerrape(int id, int valor)
	{
		DatosOnlineKart dol = datosCoches[id];
		dol.derrape = valor;
		datosCoches[id] = dol;
	}
	// ------------ Datos del sistema de conexiones online ------------
	bool cerrar = false;
	/// <summary>
	/// Holds the tick loop handle, so OnEnable and CambiarMaster start only one loop, and
	/// EventoActualizarClientes can stop it on a peer that is no longer master.
	/// </summary>
	Coroutine tickCoroutine = null;

	WaitForSeconds esperaRevisarCoches = WaitsForCorutines.dameEspera(1f);
	/// <summary>
	/// Runs on the master, once per second, until cerrar is set. Nothing happens until the circuit
	/// reports that it is initialised. The first pass binds waiting players to cars. The second
	/// pass copies race position, lap, waypoint and drift from each car's controller into
	/// datosCoches, which the stream then sends to clients.
	/// </summary>
	IEnumerator TickDeSync()
	{
		while (!cerrar)
		{
			yield return esperaRevisarCoches;
			//proceso cada X tiempo
			if (GameManager.instance.inicializacionCircuitoOK)
			{
				// Both key sets are copied to lists because the loops below write to datosCoches
				// and datosClientes by key. Writing to them while enumerating their live key
				// collections would invalidate the enumerators.
				List<int> keysClientes = new List<int>(GameManager.instance.datosClientes.Keys);
				List<int> keys = new List<int>(datosCoches.Keys);
				foreach (int idPlayer in keysClientes)
				{
					if ((int)GameManager.instance.datosClientes[idPlayer] == (int)EstadoCliente.esperandoCoche)
					{
						foreach (int idCoche in keys)
						{
							DatosOnlineKart doc = datosCoches[idCoche];
							bool haAsignado = false;
							// A waiting player takes the first car, in key order, that has no
							// owner or is already theirs. Example: player 3 waiting with cars
							// {101: owner 2, 102: owner -1} gives car 102 to owner 3, and player 3
							// becomes conCocheAsignado. With no match, the player stays waiting
							// and is tried again on the next tick.
							if (datosCoches[idCoche].ownerId == -1 || datosCoches[idCoche].ownerId == idPlayer)
							{
								if (Debugs.logs)
									Debug.Log("Vinculamos coche [" + idCoche + "] a jugador [" + idPlayer + "]");
								doc.ownerId = idPlayer;
								GameManager.instance.datosClientes[idPlayer] = EstadoCliente.conCocheAsignado;
								haAsignado = true;
							}
							datosCoches[idCoche] = doc;
							if (haAsignado) { break; }
						}
					}
				}
				foreach (int key in keys)
				{
					DatosOnlineKart doK = datosCoches[key];
					// Only cars still present in cochesEnCircuito are refreshed; the other entries
					// keep their last values.
					if (GameManager.instance.cochesEnCircuito.ContainsKey(doK.idPhoton))
					{
						doK.posicion = GameManager.instance.cochesEnCircuito[doK.idPhoton].racePosition;
						doK.vueltaActual = GameManager.instance.cochesEnCircuito[doK.idPhoton].NavigateTWaypoints.Lap;
						doK.waypointActual = GameManager.instance.cochesEnCircuito[doK.idPhoton].CurrentWaypointS;
						// The CochePhoton reference on the controller is filled lazily the first
						// time it is missing. The updated record is written back only inside this
						// check, so a destroyed controller leaves its entry unchanged.
						if (GameManager.instance.cochesEnCircuito[doK.idPhoton])
						{
							if (!GameManager.instance.cochesEnCircuito[doK.idPhoton].cochePhoton)
							{
								GameManager.instance.cochesEnCircuito[doK.idPhoton].cochePhoton = GameManager.instance.cochesEnCircuito[doK.idPhoton].GetComponent<CochePhoton>();
							}
							doK.derrape = GameManager.instance.cochesEnCircuito[doK.idPhoton].cochePhoton.derrape;
							datosCoches[key] = doK;
						}
					}
				}
			}
		}
	}

	IEnumerator IrAvisandoASonyDeQueEstamosEnOnline()
	{
		yield return null;
	}

	/// <summary>
	/// Returns the lowest slot that no datosCoches entry uses, out of 0..count. Example: slots {0,
	/// 1, 3} with three entries give an array of four flags, and index 2 is free, so it returns 2;
	/// slots {0, 1, 2} return 3. A stored slot above count would throw IndexOutOfRangeException.
	/// </summary>
	public int GettouringKartId()
	{
		List<int> keys = new List<int>(datosCoches.Keys);
		int numeroDeCoches = keys.Count + 1;
		bool[] mirarSiAsignado = new bool[numeroDeCoches];
		for (int i = 0; i < numeroDeCoches; i++)
			mirarSiAsignado[i] = false;
		foreach (int key in keys)
		{
			DatosOnlineKart dol = datosCoches[key];
			mirarSiAsignado[dol.touringkartsId] = true;
		}
		for (int i = 0; i < numeroDeCoches; i++)
		{
			if (!mirarSiAsignado[i])
				return i;
		}
		return keys.Count;
	}

	/// <summary>
	/// Only the master starts the tick loop, and only when none is running yet. It also resets the
	/// online wait time to the configured maximum.
	/// </summary>
	private void OnEnable()
	{
		if (PhotonNetwork.isMasterClient)
		{
			if (tickCoroutine == null)
			{
				tickCoroutine = StartCoroutine(TickDeSync());
			}
			GameManager.instance.tiempoEsperaOnline = Config.tiempoMaxEsperaOnline;
		}
	}

	/// <summary>
	/// Sets cerrar only on the master; the tick loop notices it after its current one-second wait
	/// and ends.
	/// </summary>
	private void OnDisable()
	{
		if (PhotonNetwork.isMasterClient)
		{
			cerrar = true;
		}
	}

	/// <summary>
	/// The writer sends every datosCoches value as one array. A reader rebuilds the dictionary
	/// keyed by each record's idPhoton, so on the writer each key must equal its record's idPhoton.
	/// When the car count changes, the pause screen and the mobile controller are refreshed. With
	/// no pause screen yet, ActualizarEnUnRato retries every second.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			DatosOnlineKart[] datosParaEnviar = new DatosOnlineKart[datosCoches.Keys.Count];
			List<int> keys = new List<int>(datosCoches.Keys);
			int contador = 0;
			foreach (int key in datosCoches.Keys)
			{
				DatosOnlineKart dol = datosCoches[key];
				datosParaEnviar[contador] = dol;
				contador++;
			}
			stream.SendNext(datosParaEnviar);
		}
		else
		{
			// A fresh dictionary is created on each read. A duplicate idPhoton in the received
			// array makes Add throw.
			datosCoches = new Dictionary<int, DatosOnlineKart>();
			{
				DatosOnlineKart[] datos = (DatosOnlineKart[])stream.ReceiveNext();
				for (int i = 0; i < datos.Length; i++)
				{
					datosCoches.Add(datos[i].idPhoton, datos[i]);
				}
				// tamañoAnterior starts at 0, so the first read that contains any cars triggers a
				// refresh.
				if (tamañoAnterior != datosCoches.Count)
				{
					if (GameManager.instance.pantallaPausa)
					{
						GameManager.instance.pantallaPausa.ActualizarJugadorPs4Online(-1);
						if (GameManager.instance.controladorMobile)
						{
							GameManager.instance.controladorMobile.ActualizarJugadorOnline(-1);
						}
						else
						{
							GameManager.instance.EsperarAControladorMobile();
						}
					}
					else
					{
						if (actualizarEnUnRatoCor != null)
						{
							StopCoroutine(actualizarEnUnRatoCor);
						}
						actualizarEnUnRatoCor = StartCoroutine(ActualizarEnUnRato());
					}
				}
				tamañoAnterior = datosCoches.Count;
			}
		}
	}

	/// <summary>
	/// Holds the datosCoches count from the previous stream read; it is compared on each read to
	/// detect joins and leaves.
	/// </summary>
	int tamañoAnterior;

	/// <summary>
	/// Holds the handle of the pending retry, so a new count change can stop the old retry before
	/// it starts another.
	/// </summary>
	Coroutine actualizarEnUnRatoCor;
	/// <summary>
	/// Waits one second, clears its handle, then refreshes the pause screen if one exists;
	/// otherwise it starts a new copy of itself and stores that handle.
	/// </summary>
	IEnumerator ActualizarEnUnRato()
	{
		yield return WaitsForCorutines.dameEspera(1f);
		actualizarEnUnRatoCor = null;
		if (GameManager.instance.pantallaPausa)
		{
			GameManager.instance.pantallaPausa.ActualizarJugadorPs4Online(-1);
		}
		else
		{
			actualizarEnUnRatoCor = StartCoroutine(ActualizarEnUnRato());
		}
	}

	/// <summary>
	/// Runs on the master only. It marks the new player as waiting for a car and closes the room at
	/// the player threshold. It then starts spawning the player's car. In event or friends mode it
	/// also sends the AI names. Finally it sends InicializarPartida to that player alone, with
	/// numeroMensaje 1 and the current dictionaries.
	/// </summary>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (PhotonNetwork.isMasterClient)
		{
			if (Debugs.logs)
				Debug.Log("Se ha conectado jugador online [" + newPlayer.ID + "]");

			// Dictionary.Add throws if the player ID is already present.
			GameManager.instance.datosClientes.Add(newPlayer.ID, EstadoCliente.esperandoCoche);
			// Once the room holds enough players, it is hidden and closed, so no further players
			// can find or join it.
			if (PhotonNetwork.room.PlayerCount >= Config.kJugadoresParaComenzarPartida)
			{
				PhotonNetwork.room.IsVisible = false;
				PhotonNetwork.room.IsOpen = false;
			}

			StartCoroutine(GameManager.instance.GenerarNuevoCochePlayerPhoton(newPlayer, -1));
			int numeroMensaje = 1;
			int[] powerups = new int[Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length];
			for (int i = 0; i < Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1].Length; i++)
			{
				powerups[i] = (int)Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][i];
			}
			if (Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.EventoOnline || Config.modoDeCarreraOnline == Config.TipoDeCarreraOnline.CarreraConAmigosOnline)
			{
				//aviso para evento de ia visitante a algún cliente online.
				string nombresIa = "";
				string nicksIa = "";
				for (int i = 0; i < Progreso.PlayerProgreso.instance.nombresPilotosIAEnTorneo.Length; i++)
				{
					nombresIa += Progreso.PlayerProgreso.instance.nombresPilotosIAEnTorneo[i] + "/";
					nicksIa += Progreso.PlayerProgreso.instance.nicksPilotosIAEnTorneo[i] + "/";
				}
				if (nombresIa.Length > 0) { nombresIa = nombresIa.Remove(nombresIa.Length - 1); }
				if (nicksIa.Length > 0) { nicksIa = nicksIa.Remove(nicksIa.Length - 1); }

				// Sent only to the new player, before InicializarPartida below.
				photonView.RPC(PartidaSync.RPC_InformarDeNombresIa, newPlayer, nombresIa, nicksIa);
			}

			int[] powerups0 = null;
			int[] powerups1 = null;
			int[] powerups2 = null;
			int[] powerups3 = null;
			if (Config.powerupsEnCarrera[0] != null)
			{
				powerups0 = new int[Config.powerupsEnCarrera[0].Length];
				for (int i = 0; i < Config.powerupsEnCarrera[0].Length; i++)
				{
					powerups0[i] = (int)Config.powerupsEnCarrera[0][i];
				}
			}
			if (Config.powerupsEnCarrera[1] != null)
			{
				powerups1 = new int[Config.powerupsEnCarrera[1].Length];
				for (int i = 0; i < Config.powerupsEnCarrera[1].Length; i++)
				{
					powerups1[i] = (int)Config.powerupsEnCarrera[1][i];
				}
			}
			if (Config.powerupsEnCarrera[2] != null)
			{
				powerups2 = new int[Config.powerupsEnCarrera[2].Length];
				for (int i = 0; i < Config.powerupsEnCarrera[2].Length; i++)
				{
					powerups2[i] = (int)Config.powerupsEnCarrera[2][i];
				}
			}
			if (Config.powerupsEnCarrera[3] != null)
			{
				powerups3 = new int[Config.powerupsEnCarrera[3].Length];
				for (int i = 0; i < Config.powerupsEnCarrera[3].Length; i++)
				{
					powerups3[i] = (int)Config.powerupsEnCarrera[3][i];
				}
			}
			photonView.RPC(RPC_InicializarPartida, newPlayer, numeroMensaje, Inicio.semilla, GameManager.instance.tiempoEsperaOnline,
														rangosPilotos, rangosCoche,
														particulasDerrapePilotos,
														cascosPilotos,
														nombresPilotos, nicksPilotos, banderasPilotos,
														randomsRutaZepelin, randomsBichosRarosVueltas,
														powerups, Config.circuito,
														randomOnlineEntre0y1, Config.kJugadoresParaComenzarPartida,
														Config.circuitoRandom, Config.numeroVueltasOnline, Config.numeroActualDeCarrera,
														powerups0, powerups1, powerups2, powerups3,
														Config.dificultadIA, Config.carreraConFusiones, (int)Progreso.PlayerProgreso.instance.rampaDinamicas,
														Progreso.PlayerProgreso.instance.escalaCircuito
														);
		}
	}

	/// <summary>
	/// Handles a leaving player. Both roles first look for the datosCoches key owned by the leaver
	/// or unowned (-1), keeping the last match in enumeration order. The master destroys that car,
	/// may spawn an AI in the freed start slot and clears the client state. A peer not yet master
	/// that receives this as the new master either leaves the match after the race or flags the
	/// loss of the master. A client shows a banner and drops the matching entries.
	/// </summary>
	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		if (Debugs.logs)
			Debug.Log("Se ha desconectado jugador online [" + otherPlayer.ID + "] -- MC: " + PhotonNetwork.isMasterClient.ToString());

		if (PhotonNetwork.isMasterClient)
		{
			int idPhotonJugadorQueSeDesconecta = -1;
			foreach (int key in datosCoches.Keys)
			{
				DatosOnlineKart dol = datosCoches[key];
				if (dol.ownerId == otherPlayer.ID || dol.ownerId == -1)
				{
					idPhotonJugadorQueSeDesconecta = key;
				}
			}
			// Reached only for players known to datosClientes. Outside FinDeCarrera it shows a
			// leave banner, destroys the car and keeps the slot it started in.
			if (GameManager.instance.datosClientes.ContainsKey(otherPlayer.ID))
			{
				int posDeSalida = -1;
				if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.FinDeCarrera)
				{
					Debug.Log("Key jugador que se desconecta en 'datosCoches':" + idPhotonJugadorQueSeDesconecta);
					if (GameManager.instance && GameManager.instance.indicadores != null)
					{
						string nombre = "Player";
						if (datosCoches.ContainsKey(idPhotonJugadorQueSeDesconecta) && instance.nombresPilotos.ContainsKey(datosCoches[idPhotonJugadorQueSeDesconecta].idPhoton))
						{
							// The rank goes in front of the name, padded to two digits: rank 3
							// becomes "03-" plus the name.
							int rango = rangosPilotos[datosCoches[idPhotonJugadorQueSeDesconecta].idPhoton];
							nombre = (rango < 10 ? "0" + rango : rango.ToString()) + "-";
							nombre += instance.nombresPilotos[datosCoches[idPhotonJugadorQueSeDesconecta].idPhoton];
						}
						GameManager.instance.indicadores.MostrarJugadorNuevoJugadorQueSeVa(nombre, false);
					}
					if (idPhotonJugadorQueSeDesconecta != -1)
						posDeSalida = DestruirCoche(idPhotonJugadorQueSeDesconecta);
					if (GameManager.instance.datosCochesClientes.ContainsKey(otherPlayer.ID))
					{
						GameManager.instance.datosCochesClientes.Remove(otherPlayer.ID);
					}
				}

				// With fewer than 8 cars, if no slot came back from the destroyed car, the lowest
				// free start slot is found. Every remaining car's posSalida is marked, then slots
				// 1..8 are scanned. Example: taken slots 1, 2 and 4 give slot 3. An AI is spawned
				// there only when the game is not racing or starting a race.
				if (datosCoches.Count < 8)
				{
					if (posDeSalida == -1)
					{
						bool[] posiciones = new bool[8];
						foreach (int key in datosCoches.Keys)
						{

							// posSalida counts from 1, hence the -1. A car without a CochePhoton,
							// or with a slot outside 1..8, would throw here.
							posiciones[DameCochePhotonView(datosCoches[key].idPhoton).GetComponent<CochePhoton>().posSalida - 1] = true;
						}
						for (int i = 0; i < 8; i++)
						{
							if (!posiciones[i])
							{
								posDeSalida = i + 1;
								break;
							}
						}
					}
					if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.IniciandoCarrera)
						GameManager.instance.InstanciarIaAlDesconectarseJugadorFantasma(posDeSalida);
				}
				else
				{
					// With 8 or more cars, every unowned car is destroyed, iterating over a copy
					// of the keys so the removals are allowed. Outside a race, an AI is spawned
					// for each at posDeSalida.
					foreach (int key in new List<int>(datosCoches.Keys))
					{
						if (datosCoches.ContainsKey(key) && datosCoches[key].ownerId == -1)
						{
							DestruirCoche(key);
							if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.IniciandoCarrera)
								GameManager.instance.InstanciarIaAlDesconectarseJugadorFantasma(posDeSalida);
						}
					}
				}
				GameManager.instance.datosClientes.Remove(otherPlayer.ID);

				if (GameManager.instance.instanciandoYaUno != null && GameManager.instance.instanciandoYaUno.ID == otherPlayer.ID)
				{
					GameManager.instance.instanciandoYaUno = null;
				}
			}
			else
			{
				// Here this peer is master now but was not before (soyElMasterClient is still
				// false). After the race it saves progress, destroys GameManager and loads a menu
				// scene, unless daIgualQueMasterSeDesconecte is set. Before that point it marks
				// the game as not reset and calls MasterSeDesconecta.
				if (!instance.soyElMasterClient)
				{
					//Soy masterClient y alguien me llama esto cuando no debe
					if (GameManager.instance && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.FinDeCarrera)
					{
						if (daIgualQueMasterSeDesconecte)
						{
							//Me la pela si se desconecta el Master porque supongo que ya he terminado la partida.
							return;
						}
						Progreso.DataController.instance.GrabarPlayerProgresoEnPlayerPrefs();
						GameObject.Destroy(GameManager.instance.gameObject);
						if (Progreso.PlayerProgreso.instance.lanzandoElJuegoDesdeElMenuEspecialDeArcades)
						{
							LoadingCamera.instance.CargarEscena("EscenaSofa_Pc", false);
						}
						else
						{
							LoadingCamera.instance.CargarEscena("Menu_TouringKarts 1", false);
						}
					}
					else
					{
						GameManager.instance.seHaIdoElMasterYNoSeHaPodidoSetearBienELJuegoEnElNuevo = true;
						GameManager.instance.MasterSeDesconecta();
					}
				}
			}
			// Final cleanup on the master: drop the leaver's car record and any client car data
			// still stored for the player.
			if (datosCoches.ContainsKey(idPhotonJugadorQueSeDesconecta))
			{
				datosCoches.Remove(idPhotonJugadorQueSeDesconecta);
			}
			if (GameManager.instance.datosCochesClientes.ContainsKey(otherPlayer.ID))
			{
				GameManager.instance.datosCochesClientes.Remove(otherPlayer.ID);
			}
		}
		else
		{

			// Client path: same owner lookup as on the master, keeping the last matching key.
			int idPhotonJugadorQueSeDesconecta = -1;
			foreach (int key in datosCoches.Keys)
			{
				DatosOnlineKart dol = datosCoches[key];
				if (dol.ownerId == otherPlayer.ID || dol.ownerId == -1)
				{
					idPhotonJugadorQueSeDesconecta = key;
				}
			}

			if (Debugs.logs)
				Debug.Log("Key jugador que se desconecta en 'datosCoches':" + idPhotonJugadorQueSeDesconecta);
			if (GameManager.instance && GameManager.instance.indicadores != null)
			{
				// Falls back to "Player" when no name is stored or the stored name is empty. The
				// rank prefix is added only when a name entry exists.
				string nombre = "Player";
				string nombreMaletero = "";
				if (datosCoches.ContainsKey(idPhotonJugadorQueSeDesconecta) && instance.nombresPilotos.ContainsKey(datosCoches[idPhotonJugadorQueSeDesconecta].idPhoton))
				{
					int rango = rangosPilotos[datosCoches[idPhotonJugadorQueSeDesconecta].idPhoton];
					nombreMaletero += (rango < 10 ? "0" + rango : rango.ToString()) + "-";
					nombre = instance.nombresPilotos[datosCoches[idPhotonJugadorQueSeDesconecta].idPhoton];
				}
				if (nombre == null || nombre == "")
					nombre = "Player";
				nombreMaletero += nombre;
				GameManager.instance.indicadores.MostrarJugadorNuevoJugadorQueSeVa(nombreMaletero, false);
			}
			// Removes every entry owned by the leaver or unowned, iterating over a copy of the
			// keys; any exception here is swallowed.
			try
			{
				foreach (int key in new List<int>(datosCoches.Keys))
				{
					DatosOnlineKart dol = datosCoches[key];
					if (dol.ownerId == otherPlayer.ID || dol.ownerId == -1)
					{
						datosCoches.Remove(key);
					}
				}
			}
			catch { }
		}

		// Runs for every role: refreshes the pause screen with the leaver's ID and the mobile
		// controller. Failures are swallowed, so a missing UI never stops the handler.
		try
		{
			if (GameManager.instance.pantallaPausa)
			{
				GameManager.instance.pantallaPausa.ActualizarJugadorPs4Online(otherPlayer.ID);
			}
			if (GameManager.instance.controladorMobile)
			{
				GameManager.instance.controladorMobile.ActualizarJugadorOnline(-1);
			}
			else
			{
				GameManager.instance.EsperarAControladorMobile();
			}
		}
		catch
		{

		}
	}

	/// <summary>
	/// Returns the removed car's posSalida, or -1 when no PhotonView is found for the id. It
	/// removes the car from both caches, cochesEnCircuito, the IRDS statistics and placement,
	/// datosCoches and cochesInstanciadosPorPhoton, then takes ownership of the view and
	/// network-destroys the object. During a race, a waiting race or a race start, it also records
	/// the abandon, broadcasts it and lowers the player threshold.
	/// </summary>
	public int DestruirCoche(int idPhotonJugadorQueSeDesconecta)
	{
		int posDeSalida = -1;
		PhotonView pv = DameCochePhotonView(idPhotonJugadorQueSeDesconecta);
		if (pv)
		{
			GameObject go = pv.gameObject;
			CochePhoton dc = go.GetComponent<CochePhoton>();
			posDeSalida = dc.posSalida;
			JugadorAbandonado a = new JugadorAbandonado(dc.datosPiloto.nombre, dc.miTipoDeCoche, dc.datosPiloto.pais);
			IRDSCarControllerAI coche = go.GetComponent<IRDSCarControllerAI>();

			instance.cochesEnPista.Remove(dc.photonView);
			instance.cochesPhotonEnPista.Remove(dc);
			GameManager.instance.cochesEnCircuito.Remove(dc.photonView.viewID);

			// Shifts slots by key position, counting from 1. Every key whose position is greater
			// than the removed car's slot loses one. Example: keys in order a(0), b(1), c(2),
			// d(3), removing b: b's own record drops to 0 before it is deleted, c becomes 1 and d
			// becomes 2. Any result outside 0..7 is set to 0.
			List<int> keys = new List<int>(datosCoches.Keys);
			int contador = 0;
			foreach (int key in keys)
			{
				contador++;
				if (contador > datosCoches[idPhotonJugadorQueSeDesconecta].touringkartsId)
					{
					DatosOnlineKart doc = datosCoches[key];
					doc.touringkartsId -= 1;
					if (doc.touringkartsId < 0 || doc.touringkartsId > 7)
					{
						doc.touringkartsId = 0;
					}
					datosCoches[key] = doc;
				}
			}
			IRDSStatistics.Instance.RemoveOpponent(coche);
			IRDSPlaceCars.Instance.RemoveCar(coche, false);
			datosCoches.Remove(idPhotonJugadorQueSeDesconecta);
			// Breaks right after Remove, so the Keys enumerator is never advanced after the
			// dictionary changes.
			foreach (int key in cochesInstanciadosPorPhoton.Keys)
			{
				if (key == idPhotonJugadorQueSeDesconecta)
				{
					cochesInstanciadosPorPhoton.Remove(key);
					break;
				}
			}

			// Ownership of the view is requested before PhotonNetwork.Destroy removes the object
			// for every peer.
			dc.photonView.RequestOwnership();
			PhotonNetwork.Destroy(go);

			// Abandonos
			if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera)
			{
				Abandonos.Add(a);
				EnviarConocerAbandono(a);

				Config.kJugadoresParaComenzarPartida--;
			}
		}
		return posDeSalida;
	}

	/// <summary>
	/// Removes the car of a given player and CochePhoton, as CambiarMaster does for the old
	/// master's car. It matches DestruirCoche, but checks for a missing controller and object,
	/// swallows errors from Destroy, and records abandons only while racing or waiting. It also
	/// lists the car as prepared and drops the player's client state.
	/// </summary>
	public void DesconectarJugador(PhotonPlayer otherPlayer, CochePhoton cocheP)
	{
		GameObject go = cocheP.gameObject;

		int idPhotonViewID = cocheP.photonView.viewID;

		int posDeSalida = go.GetComponent<CochePhoton>().posSalida;
		JugadorAbandonado a = new JugadorAbandonado(cocheP.datosPiloto.nombre, cocheP.miTipoDeCoche, cocheP.datosPiloto.pais);
		IRDSCarControllerAI coche = go.GetComponent<IRDSCarControllerAI>();


		if (GameManager.instance.cochesEnCircuito != null)
		{
			GameManager.instance.cochesEnCircuito.Remove(cocheP.photonView.viewID);
		}

		List<int> keys = new List<int>(datosCoches.Keys);
		int contador = 0;
		foreach (int key in keys)
		{
			contador++;
			// If the car has no datosCoches entry, no slots are shifted.
			if (datosCoches.ContainsKey(idPhotonViewID) && contador > datosCoches[idPhotonViewID].touringkartsId)
			{
				DatosOnlineKart doc = datosCoches[key];
				doc.touringkartsId -= 1;
				if (doc.touringkartsId < 0 || doc.touringkartsId > 7)
				{
					doc.touringkartsId = 0;
				}
				datosCoches[key] = doc;
			}
		}

		if (coche)
		{
			IRDSStatistics.Instance.RemoveOpponent(coche);
			IRDSPlaceCars.Instance.RemoveCar(coche, false);
		}
		datosCoches.Remove(idPhotonViewID);
		foreach (int key in cochesInstanciadosPorPhoton.Keys)
		{
			if (key == idPhotonViewID)
			{
				cochesInstanciadosPorPhoton.Remove(key);
				break;
			}
		}
		if (go)
		{
			try
			{
				PhotonNetwork.Destroy(go);
			}
			catch { }
		}
		// Abandonos
		if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera)
		{
			Abandonos.Add(a);
			EnviarConocerAbandono(a);
			Config.kJugadoresParaComenzarPartida--;

			// Adds the id to the prepared list at most once.
			if (!GameManager.instance.numeroDeCochesPreparados.Contains(idPhotonViewID))
				GameManager.instance.numeroDeCochesPreparados.Add(idPhotonViewID);
		}
		if (cochesInstanciadosPorPhoton.ContainsKey(idPhotonViewID))
		{
			cochesInstanciadosPorPhoton.Remove(idPhotonViewID);
		}

		GameManager.instance.datosClientes.Remove(otherPlayer.ID);
	}

	#region Eventos RPC (Remote procedure calls) Todo lo que esté aquí será llamadd desde la red, aquí empieza todo.

	/// <summary>
	/// Network entry point that forwards everything unchanged. Its parameter order must match the
	/// argument lists sent from Start and OnPhotonPlayerConnected.
	/// </summary>
	[PunRPC]
	void InicializarPartida(int numeroMensaje, int semilla,
							float tiempoEspera,
							Dictionary<int, int> rangosPilotos, Dictionary<int, int> rangosCoches,
							Dictionary<int, int> particulasDerrapePilotos, Dictionary<int, int> cascosPilotos,
							Dictionary<int, string> nombresPilotos, Dictionary<int, string> nicksPilotos, Dictionary<int, string> banderasPilotos,
							int[] randomsRutaZepelin, TrampasPistas.Especiales[] randomsBichosRarosVueltas,
							int[] powerups, string[] circuito,
							int randomOnlineEntre0y1, int numJugadoresMaxPartida,
							bool circuitoRandom, int[] vueltasOnline, int numeroActualDeCarreraEnTorneo,
							int[] powUpsCarrera0, int[] powUpsCarrera1, int[] powUpsCarrera2, int[] powUpsCarrera3,
							int difIA, bool[] fusiones, int elevaciones, float escalaCircuito
							)
	{
		InicializamosLaPartida(numeroMensaje, semilla, tiempoEspera, rangosPilotos, rangosCoches, particulasDerrapePilotos, cascosPilotos, nombresPilotos,
								nicksPilotos, banderasPilotos, randomsRutaZepelin, randomsBichosRarosVueltas, powerups, circuito,
								randomOnlineEntre0y1, numJugadoresMaxPartida, circuitoRandom, vueltasOnline, numeroActualDeCarreraEnTorneo,
								powUpsCarrera0, powUpsCarrera1, powUpsCarrera2, powUpsCarrera3, difIA, fusiones, elevaciones, escalaCircuito);
	}
	/// <summary>
	/// Applies the master's configuration on this peer: race number, circuit, wait time, player
	/// threshold, laps, fusions, ramps, scale, AI difficulty and powerups. It reseeds Unity's
	/// Random with the shared seed and replaces the local pilot dictionaries.
	/// GameManager.InicializarPartida runs only on the first call and only in the waiting-race
	/// state; clienteIniciado is set on every call.
	/// </summary>
	void InicializamosLaPartida(int numeroMensaje, int semilla,
							   float tiempoEspera,
							   Dictionary<int, int> rangosPilotos, Dictionary<int, int> rangosCoches,
							   Dictionary<int, int> particulasDerrapePilotos, Dictionary<int, int> cascosPilotos,
							   Dictionary<int, string> nombresPilotos, Dictionary<int, string> nicksPilotos, Dictionary<int, string> banderasPilotos,
							   int[] randomsRutaZepelin, TrampasPistas.Especiales[] randomsBichosRarosVueltas,
							   int[] powerups, string[] circuito,
							   int randomOnlineEntre0y1, int numJugadoresMaxPartida,
							   bool circuitoRandom, int[] vueltasOnline, int numeroActualDeCarreraEnTorneo,
							   int[] powUpsCarrera0, int[] powUpsCarrera1, int[] powUpsCarrera2, int[] powUpsCarrera3,
							   int difIA, bool[] fusiones, int elevaciones, float escalaCircuito
							   )
	{
		Config.numeroActualDeCarrera = numeroActualDeCarreraEnTorneo;
		// The race number is set first, because it selects which circuit entry becomes the scene.
		GameManager.instance.escenaCircuito = circuito[Config.numeroActualDeCarrera - 1];
		Config.circuito = circuito;
		GameManager.instance.tiempoEsperaOnline = tiempoEspera;
		// A short wait is extended. Example: 12 s becomes 22 s, while 20 s is left unchanged.
		if (GameManager.instance.tiempoEsperaOnline < 15f)
		{
			GameManager.instance.tiempoEsperaOnline += 10f;
		}

		Config.kJugadoresParaComenzarPartida = numJugadoresMaxPartida;
		Config.circuitoRandom = circuitoRandom;
		Config.numeroVueltasOnline = vueltasOnline;
		this.randomsRutaZepelin = randomsRutaZepelin;
		Config.carreraConFusiones = fusiones;

		Progreso.PlayerProgreso.instance.rampaDinamicas = (Progreso.PlayerProgreso.EstadoRampasDinamicas)elevaciones;
		Progreso.PlayerProgreso.instance.escalaCircuito = escalaCircuito;

		// Each of the four per-race powerup slots is replaced by the received list, or set to null
		// when none was sent.
		if (powUpsCarrera0 != null)
		{
			Config.powerupsEnCarrera[0] = new Powerup.TipoPowerup[powUpsCarrera0.Length];
			for (int i = 0; i < powUpsCarrera0.Length; i++)
			{
				Config.powerupsEnCarrera[0][i] = (Powerup.TipoPowerup)powUpsCarrera0[i];
			}
		}
		else
		{
			Config.powerupsEnCarrera[0] = null;
		}
		if (powUpsCarrera1 != null)
		{
			Config.powerupsEnCarrera[1] = new Powerup.TipoPowerup[powUpsCarrera1.Length];
			for (int i = 0; i < powUpsCarrera1.Length; i++)
			{
				Config.powerupsEnCarrera[1][i] = (Powerup.TipoPowerup)powUpsCarrera1[i];
			}
		}
		else
		{
			Config.powerupsEnCarrera[1] = null;
		}
		if (powUpsCarrera2 != null)
		{
			Config.powerupsEnCarrera[2] = new Powerup.TipoPowerup[powUpsCarrera2.Length];
			for (int i = 0; i < powUpsCarrera2.Length; i++)
			{
				Config.powerupsEnCarrera[2][i] = (Powerup.TipoPowerup)powUpsCarrera2[i];
			}
		}
		else
		{
			Config.powerupsEnCarrera[2] = null;
		}
		if (powUpsCarrera3 != null)
		{
			Config.powerupsEnCarrera[3] = new Powerup.TipoPowerup[powUpsCarrera3.Length];
			for (int i = 0; i < powUpsCarrera3.Length; i++)
			{
				Config.powerupsEnCarrera[3][i] = (Powerup.TipoPowerup)powUpsCarrera3[i];
			}
		}
		else
		{
			Config.powerupsEnCarrera[3] = null;
		}
		Config.dificultadIA = difIA;

		this.randomsBichosRarosVueltas = randomsBichosRarosVueltas;
		this.randomOnlineEntre0y1 = randomOnlineEntre0y1;
		// Seeding with the master's value makes later Random draws on this peer start from the
		// same sequence as the other peers that received the seed.
		Random.InitState(semilla);
		this.rangosPilotos = rangosPilotos;
		this.rangosCoche = rangosCoches;
		this.nombresPilotos = nombresPilotos;
		this.nicksPilotos = nicksPilotos;
		this.banderasPilotos = banderasPilotos;
		this.particulasDerrapePilotos = particulasDerrapePilotos;
		this.cascosPilotos = cascosPilotos;
		// Written after the four slots above, so the current race's list wins if its index is one
		// of 0..3.
		Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1] = new Powerup.TipoPowerup[powerups.Length];
		for (int i = 0; i < powerups.Length; i++)
		{
			Config.powerupsEnCarrera[Config.numeroActualDeCarrera - 1][i] = (Powerup.TipoPowerup)powerups[i];
		}

		Debug.Log("PunRPC InicializarPartida llamado!");
		// Guards against a second InicializarPartida from starting the game again.
		if (!partidaInicializada)
		{
			partidaInicializada = true;
			if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
			{
				GameManager.instance.InicializarPartida();
			}
		}
		GameManager.instance.clienteIniciado = true;
	}



	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para enviar y recibir los datos de los coches rivales de un jugador a otro y tener sincronizado los coches en cada jugador.</summary>
	private const string RPC_conocerDatosDeLosCochesRivales = "EventoConocerDatosDeLosCochesRivales";
	/// <summary>
	/// Sent only to the master client, which stores the data in GameManager.datosCochesClientes.
	/// </summary>
	public void ConocerDatosDeLosCochesRivales(int idJugador, int coche, int rango, int rangoCoche, string name, string nick, string pais, int derrape, int casco)
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_conocerDatosDeLosCochesRivales, PhotonTargets.MasterClient, idJugador, coche, rango, rangoCoche, name, nick, pais, derrape, casco);
	}

	/// <summary>
	/// Runs on the master. Add throws if data for this player ID already exists. It also plays the
	/// join sound, shows the rank-prefixed banner and extends a wait under 15 s by 10 s.
	/// </summary>
	[PunRPC]
	void EventoConocerDatosDeLosCochesRivales(int idJugador, int coche, int rango, int rangoCoche, string name, string nick, string pais, int derrape, int casco)
	{
		GameManager.DatosCochesClientes dc = new GameManager.DatosCochesClientes(idJugador, (Coches)coche, rango, rangoCoche, name, nick, pais, derrape, casco);
		GameManager.instance.datosCochesClientes.Add(idJugador, dc);

		ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("powerupRecogido", 1f, 0f, true);
		if (GameManager.instance && GameManager.instance.indicadores != null)
		{
			string nombre = "";
			nombre += (rango < 10 ? "0" + rango : rango.ToString()) + "-";
			nombre += name;
			GameManager.instance.indicadores.MostrarJugadorNuevoJugadorQueSeVa(nombre, true);
		}

		//siempre que entre alguien nuevo en el multijugador subimos 10 segundos por si alguien tardara en un bajón a última hora de hacer todo el proceso.
		if (GameManager.instance.tiempoEsperaOnline < 15f)
		{
			GameManager.instance.tiempoEsperaOnline += 10f;
		}

	}

	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para enviar y recibir los datos del coche cuando se genera.</summary>
	private const string RPC_conocerDatosDelCocheNuevo = "EventoConocerDatosDelCocheNuevo";
	/// <summary>
	/// The IA flag is moved to the second argument so the order matches the parameters of
	/// EventoConocerDatosDelCocheNuevo.
	/// </summary>
	public void ConocerDatosDelCocheNuevo(int idJugador, int rango, int rangoCoche, int particulasDerrape, int cascosCoches, string nombre, string nickName, string pais, bool Ia = false)
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_conocerDatosDelCocheNuevo, PhotonTargets.Others, idJugador, Ia, rango, rangoCoche, particulasDerrape, cascosCoches, nombre, nickName, pais);
	}

	/// <summary>
	/// Fills in the pilot data of the car with this view id, or returns at once if the car does not
	/// exist yet. Empty names become "Player" and empty nicks become "TK". Each of the seven pilot
	/// dictionaries is inserted or overwritten, and the UI is refreshed. The master, or a car whose
	/// view is this object's own view, stops there. Other clients turn a human car on through the
	/// coroutine and an AI car through EncenderCochesEnCliente.
	/// </summary>
	[PunRPC]
	void EventoConocerDatosDelCocheNuevo(int idJugador, bool ia, int rango, int rangoCoche, int particulasDerrape, int cascopiloto, string nombre, string nickName, string pais)
	{
		PhotonView pv = DameCochePhotonView(idJugador);

		if (!pv)
		{
			//El coche aún no ha sido creado, no hacemos nada hasta que sea creado (cuando se cree ya nos llaman de nuevo a esta función).
			return;
		}

		CochePhoton dc = pv.GetComponent<CochePhoton>();

		if (nombre == "")
			nombre = "Player";
		if (nickName == "")
			nickName = "TK";
		dc.SetMatricula(nickName, nombre);
		dc.datosPiloto.nombre = nombre;
		dc.datosPiloto.nick = nickName;
		dc.datosPiloto.rango = rango;
		dc.datosPiloto.rangoCoche = rangoCoche;
		dc.datosPiloto.pais = pais;

		dc.SetRango(rango);
		dc.SetRangoCoche(rangoCoche);
		dc.particulaDerrape = (ControladorParticulasDerrape.TipoParticula)particulasDerrape;
		dc.cascoPiloto = cascopiloto;
		// Inserts when the id is new and overwrites otherwise, so repeated calls for one car never
		// throw.
		if (!nicksPilotos.ContainsKey(dc.photonView.viewID))
		{
			nicksPilotos.Add(dc.photonView.viewID, nickName);
		}
		else
		{
			nicksPilotos[dc.photonView.viewID] = nickName;
		}

		if (!nombresPilotos.ContainsKey(dc.photonView.viewID))
		{
			nombresPilotos.Add(dc.photonView.viewID, nombre);
		}
		else
		{
			nombresPilotos[dc.photonView.viewID] = nombre;
		}

		if (!rangosPilotos.ContainsKey(dc.photonView.viewID))
		{
			rangosPilotos.Add(dc.photonView.viewID, rango);
		}
		else
		{
			rangosPilotos[dc.photonView.viewID] = rango;
		}

		if (!rangosCoche.ContainsKey(dc.photonView.viewID))
		{
			rangosCoche.Add(dc.photonView.viewID, rangoCoche);
		}
		else
		{
			rangosCoche[dc.photonView.viewID] = rangoCoche;
		}

		if (!banderasPilotos.ContainsKey(dc.photonView.viewID))
		{
			banderasPilotos.Add(dc.photonView.viewID, pais);
		}
		else
		{
			banderasPilotos[dc.photonView.viewID] = pais;
		}




		if (!particulasDerrapePilotos.ContainsKey(dc.photonView.viewID))
		{
			particulasDerrapePilotos.Add(dc.photonView.viewID, particulasDerrape);
		}
		else
		{
			particulasDerrapePilotos[dc.photonView.viewID] = particulasDerrape;
		}

		if (!cascosPilotos.ContainsKey(dc.photonView.viewID))
		{
			cascosPilotos.Add(dc.photonView.viewID, cascopiloto);
		}
		else
		{
			cascosPilotos[dc.photonView.viewID] = cascopiloto;
		}

		if (GameManager.instance.pantallaPausa)
		{
			GameManager.instance.pantallaPausa.ActualizarJugadorPs4Online(-1);
		}
		if (GameManager.instance.controladorMobile)
		{
			GameManager.instance.controladorMobile.ActualizarJugadorOnline(-1);
		}
		else
		{
			GameManager.instance.EsperarAControladorMobile();
		}

		// Stops before turning the car on when this peer is master or when the resolved view is
		// this sync object's own view.
		if (PhotonNetwork.isMasterClient || photonView == pv)
			return;

		if (!ia)
		{
			StartCoroutine(EncenderCocheNuevoEnClientesCreados(pv.GetComponent<CochePhoton>()));
		}
		else
		{
			EncenderCochesEnCliente(idJugador);
		}

		//siempre que entre alguien nuevo en el multijugador subimos 10 segundos por si alguien tardara en un bajón a última hora de hacer todo el proceso.
		if (GameManager.instance.tiempoEsperaOnline < 15f)
		{
			GameManager.instance.tiempoEsperaOnline += 10f;
		}
	}

	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para conocer el abandono de alguien y meterlo a en la pantalla de abandonos.</summary>
	private const string RPC_conocerAbandono = "EventoConocerAbandono";
	/// <summary>
	/// Flattens the record to name, car type as int and flag. Other peers rebuild it and append it
	/// to their Abandonos.
	/// </summary>
	public void EnviarConocerAbandono(JugadorAbandonado jugador)
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_conocerAbandono, PhotonTargets.Others, jugador.nombre, (int)jugador.tipoDeCoche, jugador.bandera);
	}

	[PunRPC]
	void EventoConocerAbandono(string nombre, int tipo, string bandera)
	{
		JugadorAbandonado a = new JugadorAbandonado(nombre, (Coches)tipo, bandera);
		Abandonos.Add(a);
	}

	private const string RPC_IrAPodio = "EventoIrAPodio";
	/// <summary>
	/// PhotonTargets.All includes the sender, so the podium logic also runs locally through the
	/// RPC.
	/// </summary>
	public void EnviarIrAPodio()
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_IrAPodio, PhotonTargets.All);
	}

	/// <summary>
	/// Ends the race if it has not ended, raises the podium flag and fades to black in 1 s, unless
	/// the podium fade has already happened.
	/// </summary>
	[PunRPC]
	void EventoIrAPodio()
	{
		if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.FinDeCarrera)
		{
			GameManager.instance.FinDeCarrera();
		}
		GameManager.instance.irAPodio = true;
		if (!GameManager.instance.enPodioYHechoCamaraNegra)
		{
			LoadingCamera.instance.ActivarCamaraNegraAsync(1f);
		}

	}

	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para comunicar el choque entre dos coches.</summary>
	private const string RPC_conocerColisiones = "EventoConocerColisiones";
	/// <summary>
	/// Tells the other peers that the car with idPhoton hit the car with idPhotonOtro; maxi is
	/// passed through to ChoqueOnline.
	/// </summary>
	public void EnviarConocerColisiones(int idPhoton, int idPhotonOtro, bool maxi)
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_conocerColisiones, PhotonTargets.Others, idPhoton, idPhotonOtro, maxi);
	}

	/// <summary>
	/// Resolves the hit car's ColisionesCoche and returns when there is none. Otherwise it applies
	/// the crash from the launching car's CochePhoton.
	/// </summary>
	[PunRPC]
	void EventoConocerColisiones(int idPhoton, int idPhotonOtro, bool maxi)
	{
		ColisionesCoche cc = DameCochePhotonView(idPhotonOtro).transform.GetComponent<ColisionesCoche>();
		int idPhotonLanzador = idPhoton;
		PhotonView pv = DameCochePhotonView(idPhotonLanzador);

		if (!cc)
		{
			//El coche aún no ha sido creado, no hacemos nada hasta que sea creado (cuando se cree ya nos llaman de nuevo a esta función).
			return;
		}

		cc.ChoqueOnline(DameCochePhotonView(idPhotonLanzador).GetComponent<CochePhoton>(), maxi);
	}

	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para hacer sonar el claxon de un coche en el resto de jugadores.</summary>
	private const string RPC_conocerClaxonSonando = "EventoConocerClaxonSonando";
	/// <summary>
	/// Sends the horn index of the sender's last mounted horn, so other peers play that same horn
	/// on the car.
	/// </summary>
	public void EnviarClaxonSonando(int idPhoton)
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_conocerClaxonSonando, PhotonTargets.Others, idPhoton, Progreso.DataController.instance.GetUltimoClaxonMontado());
	}

	[PunRPC]
	void EventoConocerClaxonSonando(int idPhoton, int numClaxon)
	{
		CochePhoton coche = DameCochePhotonView(idPhoton).GetComponent<CochePhoton>();
		coche.ClaxonOnline(numClaxon);
	}

	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para comprobar si un powerup lanzado afecta al coche objetivo.</summary>
	private const string RPC_ComprobarAfectarPowerup = "EventoComprobarAfectarPowerup";
	/// <summary>
	/// Asks every other peer to check whether a powerup of the given type from one car affects
	/// another car.
	/// </summary>
	public void EnviarComprobarAfectarPowerup(int idPhotonLanzador, int idPhotonTarget, int tipo)
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_ComprobarAfectarPowerup, PhotonTargets.Others, idPhotonLanzador, idPhotonTarget, tipo);
	}

	/// <summary>
	/// Requires a local car and a CochePhoton on the target. When this peer is master and the
	/// target has a ConfiguracionKart, any target is processed. In every other case, only a hit on
	/// this peer's own car goes on. The effect is applied after a short delay.
	/// </summary>
	[PunRPC]
	void EventoComprobarAfectarPowerup(int idPhotonLanzador, int idPhotonTarget, int tipo)
	{
		CochePhoton cp = DameCochePhotonView(idPhotonTarget).GetComponent<CochePhoton>();
		if (!GameManager.instance.miCochePhoton || !cp)
			return;
		if (!PhotonNetwork.isMasterClient || !cp.miConfigKart)
		{
			if (GameManager.instance.miCochePhoton.photonView.viewID != idPhotonTarget)
				return;
		}
		if (GameManager.instance.miCochePhoton.photonView.viewID == idPhotonLanzador)
		{
			Debug.Log("<color=green>" + tipo + "</green>");
		}
		StartCoroutine(EsperarAComprobacion(idPhotonLanzador, idPhotonTarget, tipo, cp));
	}

	/// <summary>
	/// Waits 0.1 s, then does nothing if the target is gone or is amartillado, invencible,
	/// congelado or respawn. Otherwise it applies the effect for the powerup family. mia is set
	/// true, so the hit sounds always play.
	/// </summary>
	IEnumerator EsperarAComprobacion(int idPhotonLanzador, int idPhotonTarget, int tipo, CochePhoton cochePhotonObjetivo)
	{
		yield return espera;

		PhotonView pvC = DameCochePhotonView(idPhotonLanzador);
		CochePhoton cp = pvC.GetComponent<CochePhoton>();
		if (cochePhotonObjetivo == null || cochePhotonObjetivo.estadoCocheActual == ColisionesCoche.EstadoVehiculo.amartillado ||
			cochePhotonObjetivo.estadoCocheActual == ColisionesCoche.EstadoVehiculo.invencible ||
			cochePhotonObjetivo.estadoCocheActual == ColisionesCoche.EstadoVehiculo.congelado ||
			cochePhotonObjetivo.estadoCocheActual == ColisionesCoche.EstadoVehiculo.respawn)
		{
			yield break;
		}
		ColisionesCoche cc = cochePhotonObjetivo.GetComponent<ColisionesCoche>();
		bool mia = true;
		switch ((Powerup.TipoPowerup)tipo)
		{
			case Powerup.TipoPowerup.martillo:
			case Powerup.TipoPowerup.martilloBrirero:
			case Powerup.TipoPowerup.martilloPocionmaxi:
			case Powerup.TipoPowerup.martilloEscudo:
				if (mia)
				{
					string sonido;
					// When no fixed sound is set (-1), a suffix from 1 to 3 is drawn, because the
					// upper bound is exclusive. Otherwise the fixed randomSonido value is
					// appended.
					if (ManagerSonidos.instance.randomSonido == -1)
					{
						sonido = "sonidoGolpeadoPorMartillo0" + Random.Range(1, 4);
					}
					else
					{
						sonido = "sonidoGolpeadoPorMartillo0" + ManagerSonidos.instance.randomSonido.ToString();
					}
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonObjetivo.canalDefault, sonido, 1f, 0f, false, cochePhotonObjetivo.soyJugador);
				}
				cc.AplicarMartillo(true, false);
				break;
			case Powerup.TipoPowerup.martilloBazoka:
				if (mia)
				{
					string sonido;
					if (ManagerSonidos.instance.randomSonido == -1)
					{
						sonido = "sonidoGolpeadoPorMartillo0" + Random.Range(1, 4);
					}
					else
					{
						sonido = "sonidoGolpeadoPorMartillo0" + ManagerSonidos.instance.randomSonido.ToString();
					}
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonObjetivo.canalDefault, sonido, 1f, 0f, false, cochePhotonObjetivo.soyJugador);
				}
				// This effect gets the launching car's transform.
				cc.AplicarSoyLaBomba(cp.transform);
				break;
			case Powerup.TipoPowerup.gallina:
			case Powerup.TipoPowerup.gallinaBrirero:
			case Powerup.TipoPowerup.gallinaPlatano:
			case Powerup.TipoPowerup.gallinaPocionmini:
			case Powerup.TipoPowerup.gallinaPocionmaxi:
			case Powerup.TipoPowerup.gallinaMartillo:
			case Powerup.TipoPowerup.gallinaBazoka:
			case Powerup.TipoPowerup.gallinaHielo:
			case Powerup.TipoPowerup.gallinaEscudo:
				cc.AplicarGallina(false);
				break;

			case Powerup.TipoPowerup.platano:
			case Powerup.TipoPowerup.platanoBrirero:
			case Powerup.TipoPowerup.platanoPocionmaxi:
				if (mia)
				{
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonObjetivo.canalDefault, "sonidoPisarPlatano", 1f, 0f, false, cochePhotonObjetivo.soyJugador);
				}
				cc.AplicarPlatano((Powerup.TipoPowerup)tipo);
				break;

			case Powerup.TipoPowerup.pocionmini:
				cc.AplicarEfectoPocion(false);
				break;

			case Powerup.TipoPowerup.hielo:
			case Powerup.TipoPowerup.martilloHielo:
			case Powerup.TipoPowerup.bazokaHielo:
			case Powerup.TipoPowerup.hieloBrirero:
			case Powerup.TipoPowerup.hieloPocionmaxi:
			case Powerup.TipoPowerup.hieloEscudo:
				if (mia)
				{
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(cp.canalDefault, "sonidoPisarPlatano", 1f, 0f, false, cochePhotonObjetivo.soyJugador);
				}
				cc.AplicarHielo((Powerup.TipoPowerup)tipo, true);
				break;
			// These types, and any unlisted value, have no effect here.
			case Powerup.TipoPowerup.brirero:
			case Powerup.TipoPowerup.pocionmaxi:
			case Powerup.TipoPowerup.bazoka:
			case Powerup.TipoPowerup.escudo:
			case Powerup.TipoPowerup.ninguno:
			case Powerup.TipoPowerup.random:
			case Powerup.TipoPowerup.tocho:
			case Powerup.TipoPowerup.platanoEscudo:
			case Powerup.TipoPowerup.platanoMartillo:
			case Powerup.TipoPowerup.platanoHielo:
			case Powerup.TipoPowerup.brireropocionmaxi:
			case Powerup.TipoPowerup.brireroEscudo:
			case Powerup.TipoPowerup.bazokaPocionmini:
			case Powerup.TipoPowerup.bazokaPocionmaxi:
			case Powerup.TipoPowerup.bazokaPlatano:
			case Powerup.TipoPowerup.bazokaBrirero:
			case Powerup.TipoPowerup.bazokaEscudo:
			default:
				break;
		}
	}

	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para colocar el fondo negro.</summary>
	private const string RPC_PonerPantallaNegra = "EventoPonerPantallaNegra";
	/// <summary>
	/// Makes every other peer fade to black in 1 s; the sender's own screen is untouched.
	/// </summary>
	public void EnviarPonerPantallaNegra()
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_PonerPantallaNegra, PhotonTargets.Others);
	}

	[PunRPC]
	void EventoPonerPantallaNegra()
	{
		LoadingCamera.instance.ActivarCamaraNegraAsync(1f);
	}

	///<summary>Llamada de PUN a través de red para informar de la revancha creada.</summary>
	private const string RPC_InformarDeRevancha = "EventoInformarDeRevancha";
	/// <summary>
	/// Sent to All, so the sender stores the name as well.
	/// </summary>
	public void InformarDeRevancha(string nombre)
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_InformarDeRevancha, PhotonTargets.All, nombre);
	}

	///<summary>Llamada de PUN a través de red para saber si llega información de la revancha creada.</summary>
	[PunRPC]
	void EventoInformarDeRevancha(string nombre)
	{
		// Only the first rematch name is kept; later ones are ignored while a name is stored.
		if (Progreso.PlayerProgreso.instance.nombreIDDeCarreraRevanchaOnline == "")
		{
			Progreso.PlayerProgreso.instance.nombreIDDeCarreraRevanchaOnline = nombre;
		}
	}


	///<summary>Llamada de PUN a través de red para enviar los puntos de un jugador al resto de jugadores.</summary>
	private const string RPC_InformarDePuntosFinalesTorneo = "EventoInformarDePuntosFinalesTorneo";
	/// <summary>
	/// Sent to All, so every peer, the sender included, appends this participant to its tournament
	/// list.
	/// </summary>
	public void InformarDePuntosFinalesTorneo(string nombre, int puntos, int rank, string bandera, int coche = -1)
	{
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_InformarDePuntosFinalesTorneo, PhotonTargets.All, nombre, puntos, rank, bandera, coche);
	}

	[PunRPC]
	void EventoInformarDePuntosFinalesTorneo(string nombre, int puntos, int rank, string bandera, int coche)
	{
		Progreso.PlayerProgreso.ParticipantesTorneo pp = new Progreso.PlayerProgreso.ParticipantesTorneo(nombre, puntos, rank, bandera, coche, false);
		Progreso.PlayerProgreso.instance.participantesTorneo.Add(pp);
	}

	private const string RPC_InformarDePuntosIaEvento = "EventoInformarDePuntosIaEvento";
	/// <summary>
	/// Returns when there are no AI participants. Otherwise it flattens the list into five
	/// dictionaries keyed 0..n-1, one per field, and sends them to the other peers.
	/// </summary>
	public void InformarDePuntosIaEvento()
	{
		if (Progreso.PlayerProgreso.instance.participantesTorneoIA.Count == 0)
			return;

		Dictionary<int, string> nombresIA = new Dictionary<int, string>();
		Dictionary<int, int> puntuacionIA = new Dictionary<int, int>();
		Dictionary<int, int> rangoIA = new Dictionary<int, int>();
		Dictionary<int, string> banderaIA = new Dictionary<int, string>();
		Dictionary<int, int> cocheIA = new Dictionary<int, int>();

		for (int i = 0; i < Progreso.PlayerProgreso.instance.participantesTorneoIA.Count; i++)
		{
			nombresIA.Add(i, Progreso.PlayerProgreso.instance.participantesTorneoIA[i].nombre);
			puntuacionIA.Add(i, Progreso.PlayerProgreso.instance.participantesTorneoIA[i].puntuacion);
			rangoIA.Add(i, Progreso.PlayerProgreso.instance.participantesTorneoIA[i].rango);
			banderaIA.Add(i, Progreso.PlayerProgreso.instance.participantesTorneoIA[i].bandera);
			cocheIA.Add(i, Progreso.PlayerProgreso.instance.participantesTorneoIA[i].escuderia);
		}
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_InformarDePuntosIaEvento, PhotonTargets.Others, nombresIA, puntuacionIA, rangoIA, banderaIA, cocheIA);
	}


	[PunRPC]
	void EventoInformarDePuntosIaEvento(Dictionary<int, string> nombresIA, Dictionary<int, int> puntuacionIA, Dictionary<int, int> rangoIA, Dictionary<int, string> banderaIA, Dictionary<int, int> cocheIA)
	{
		Progreso.PlayerProgreso.instance.participantesTorneoIA.Clear();
		// Reads keys 0..Count-1 in order, matching how the sender builds the dictionaries; the
		// local AI list is cleared first, so the received one replaces it.
		for (int i = 0; i < nombresIA.Count; i++)
		{
			Progreso.PlayerProgreso.instance.participantesTorneoIA.Add(new Progreso.PlayerProgreso.ParticipantesTorneo(nombresIA[i], puntuacionIA[i], rangoIA[i], banderaIA[i], cocheIA[i], true));
		}
	}

	private const string RPC_InformarDeNombresIa = "EventoInformarDeNombresIa";
	/// <summary>
	/// Splits the '/'-joined strings built in OnPhotonPlayerConnected; an empty string yields one
	/// empty name.
	/// </summary>
	[PunRPC]
	void EventoInformarDeNombresIa(string nombres, string nicks)
	{
		Progreso.PlayerProgreso.instance.nombresPilotosIAEnTorneo = nombres.Split(new char[] { '/' });
		Progreso.PlayerProgreso.instance.nicksPilotosIAEnTorneo = nicks.Split(new char[] { '/' });
	}

	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para saber si ha llegado el evento apra entrar en funcionamiento para evitar colisiones mientras ambos clientes están preparados.</summary>
	private const string RPC_ActivarCircuito = "EventoActivarCircuito";
	/// <summary>
	/// Does nothing in the waiting-race state. Otherwise the action goes to every peer, the sender
	/// included.
	/// </summary>
	public void ActivarCircuito(int accion)
	{
		if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
			return;

		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_ActivarCircuito, PhotonTargets.All, accion);
	}

	[PunRPC]
	void EventoActivarCircuito(int accion)
	{
		// Action 1 calls ActivarCircuito(1), while actions 2 and 3 both call ActivarCircuito(2);
		// any other value is ignored.
		switch (accion)
		{
			case 1:
				GameManager.instance.ActivarCircuito(1);
				break;
			case 2:
				GameManager.instance.ActivarCircuito(2);
				break;
			case 3:
				GameManager.instance.ActivarCircuito(2);
				break;
			default:
				break;
		}
	}

	// ------------ Constantes RPC ------------
	///<summary>Llamada de PUN a través de red para pasar los datos obtenidos de este cliente al nuevo master ptra que sepa música de la situación.</summary>
	private const string RPC_DarTodosLosDatosAlNuevoMasterAlDesconectarseElViejoMaster = "EventoDarTodosLosDatosAlNuevoMasterAlDesconectarseElViejoMaster";
	/// <summary>
	/// Sends this peer's full race state to the chosen player when the master leaves. That state
	/// covers abandons, spawned cars, datosCoches, the track cache with start slots, prepared cars,
	/// client states, client car data, pilot dictionaries and navigator state. Every collection is
	/// flattened into parallel arrays. The target's own entries are removed from datosClientes and
	/// datosCochesClientes, here as well as in the payload.
	/// </summary>
	public void DarTodosLosDatosAlNuevoMasterAlDesconectarseElViejoMaster(PhotonPlayer player)
	{
		PhotonView pv = GetComponent<PhotonView>();

		// lista de abandonos
		string[] jugadores_nombres = new string[Abandonos.Count];
		int[] jugadores_tipoCoche = new int[Abandonos.Count];
		string[] jugadores_Bandera = new string[Abandonos.Count];
		for (int i = 0; i < Abandonos.Count; i++)
		{
			jugadores_nombres[i] = Abandonos[i].nombre;
			jugadores_tipoCoche[i] = (int)Abandonos[i].tipoDeCoche;
			jugadores_Bandera[i] = Abandonos[i].bandera;
		}

		// cochesInstanciadosPorPhoton
		Dictionary<int, int> cochesInstanciadosPorPhotonParaEnviar = new Dictionary<int, int>();
		foreach (var key in cochesInstanciadosPorPhoton.Keys)
		{
			cochesInstanciadosPorPhotonParaEnviar.Add(key, cochesInstanciadosPorPhoton[key].photonView.viewID);
		}

		// datosCoches
		int[] datosCoches_key = new int[datosCoches.Count];
		int[] datosCoches_posicion = new int[datosCoches.Count];
		int[] datosCoches_vueltaActual = new int[datosCoches.Count];
		int[] datosCoches_ownerId = new int[datosCoches.Count];
		int[] datosCoches_touringkartsId = new int[datosCoches.Count];
		int[] datosCoches_idPhoton = new int[datosCoches.Count];
		int[] datosCoches_waypointActual = new int[datosCoches.Count];
		int[] datosCoches_esDeIA = new int[datosCoches.Count];
		int[] datosCoches_campoAuxiliar = new int[datosCoches.Count];
		int[] datosCoches_derrape = new int[datosCoches.Count];
		int count = 0;
		foreach (var key in datosCoches.Keys)
		{
			DatosOnlineKart doc = datosCoches[key];
			datosCoches_key[count] = key;
			datosCoches_posicion[count] = doc.posicion;
			datosCoches_vueltaActual[count] = doc.vueltaActual;
			// AI cars are handed to the new master's player ID. Example: esDeIA 1 with owner 2,
			// sent to player 5, goes out with owner 5; human cars keep their owner.
			datosCoches_ownerId[count] = doc.esDeIA == 1 ? player.ID : doc.ownerId;
			datosCoches_touringkartsId[count] = doc.touringkartsId;
			datosCoches_idPhoton[count] = doc.idPhoton;
			datosCoches_waypointActual[count] = doc.waypointActual;
			datosCoches_esDeIA[count] = doc.esDeIA;
			datosCoches_campoAuxiliar[count] = doc.campoAuxiliar;
			datosCoches_derrape[count] = doc.derrape;
			count++;
		}

		// cochesEnPista
		int[] cochesEnPistaParaEnviar = new int[cochesEnPista.Count];
		int[] posicionesSalida = new int[cochesEnPista.Count];
		// posicionesSalida is parallel to cochesEnPistaParaEnviar, index for index.
		for (int i = 0; i < cochesEnPista.Count; i++)
		{
			cochesEnPistaParaEnviar[i] = cochesEnPista[i].viewID;
			posicionesSalida[i] = cochesEnPista[i].GetComponent<CochePhoton>().posSalida;
		}
		// numCochesPreparados
		int[] numCochesPreparadosParaEnviar = new int[GameManager.instance.numeroDeCochesPreparados.Count];
		for (int i = 0; i < GameManager.instance.numeroDeCochesPreparados.Count; i++)
		{
			numCochesPreparadosParaEnviar[i] = GameManager.instance.numeroDeCochesPreparados[i];
		}
		Dictionary<int, int> datosClientesParaEnviar = new Dictionary<int, int>();
		if (GameManager.instance.datosClientes.ContainsKey(player.ID))
		{
			GameManager.instance.datosClientes.Remove(player.ID);
		}
		foreach (var key in GameManager.instance.datosClientes.Keys)
		{
			datosClientesParaEnviar.Add(key, (int)GameManager.instance.datosClientes[key]);
		}

		// datosCochesClientes
		if (GameManager.instance.datosCochesClientes.ContainsKey(player.ID))
		{
			GameManager.instance.datosCochesClientes.Remove(player.ID);
		}
		int[] datosCochesClientes_key = new int[GameManager.instance.datosCochesClientes.Count];
		int[] datosCochesClientes_id = new int[GameManager.instance.datosCochesClientes.Count];
		int[] datosCochesClientes_tipoCoche = new int[GameManager.instance.datosCochesClientes.Count];
		int[] datosCochesClientes_rango = new int[GameManager.instance.datosCochesClientes.Count];
		int[] datosCochesClientes_rangoCoche = new int[GameManager.instance.datosCochesClientes.Count];
		string[] datosCochesClientes_nombreJugador = new string[GameManager.instance.datosCochesClientes.Count];
		string[] datosCochesClientes_nick = new string[GameManager.instance.datosCochesClientes.Count];
		string[] datosCochesClientes_pais = new string[GameManager.instance.datosCochesClientes.Count];
		int[] datosCochesClientes_derrape = new int[GameManager.instance.datosCochesClientes.Count];
		int[] datosCochesClientes_casco = new int[GameManager.instance.datosCochesClientes.Count];
		count = 0;
		foreach (int key in GameManager.instance.datosCochesClientes.Keys)
		{
			datosCochesClientes_key[count] = key;
			datosCochesClientes_id[count] = GameManager.instance.datosCochesClientes[key]._id;
			datosCochesClientes_tipoCoche[count] = (int)GameManager.instance.datosCochesClientes[key]._nombreCoche;
			datosCochesClientes_rango[count] = GameManager.instance.datosCochesClientes[key]._rango;
			datosCochesClientes_rangoCoche[count] = GameManager.instance.datosCochesClientes[key]._rangoCoche;
			datosCochesClientes_nombreJugador[count] = GameManager.instance.datosCochesClientes[key]._nombreJugador;
			datosCochesClientes_nick[count] = GameManager.instance.datosCochesClientes[key]._nick;
			datosCochesClientes_pais[count] = GameManager.instance.datosCochesClientes[key]._pais;
			datosCochesClientes_derrape[count] = GameManager.instance.datosCochesClientes[key]._derrape;
			datosCochesClientes_casco[count] = GameManager.instance.datosCochesClientes[key]._casco;
			count++;
		}

		// IRDS modular
		int[] ar_ids, ar_currentWaypoints, ar_currentWaypointRights, ar_currentWaypointLeft, ar_currentWaypointRightOnCar,
			ar_currentWaypointLeftOnCar, ar_currentWaypointS, ar_currentWaypointLaps, ar_currentWaypointBs, ar_currentWaypointPits,
			ar_previousWaypoints, ar_previousWaypointSteers, ar_currentWaypointsForSpeeds, ar_lastWaypointsForSpeeds, ar_Lap;
		float[] ar_clampOffsetLs, ar_clampOffsetRs, ar_lapCounterWidths;
		// Navigator state is captured only outside a waiting race; otherwise every array is null,
		// which the receiver checks through ar_ids.
		if (!GameManager.instance.carreraDeEspera)
		{
			ar_ids = new int[cochesEnPista.Count];
			ar_currentWaypoints = new int[cochesEnPista.Count];
			ar_currentWaypointRights = new int[cochesEnPista.Count];
			ar_currentWaypointLeft = new int[cochesEnPista.Count];
			ar_currentWaypointRightOnCar = new int[cochesEnPista.Count];
			ar_currentWaypointLeftOnCar = new int[cochesEnPista.Count];
			ar_currentWaypointS = new int[cochesEnPista.Count];
			ar_currentWaypointLaps = new int[cochesEnPista.Count];
			ar_currentWaypointBs = new int[cochesEnPista.Count];
			ar_currentWaypointPits = new int[cochesEnPista.Count];
			ar_previousWaypoints = new int[cochesEnPista.Count];
			ar_previousWaypointSteers = new int[cochesEnPista.Count];
			ar_currentWaypointsForSpeeds = new int[cochesEnPista.Count];
			ar_lastWaypointsForSpeeds = new int[cochesEnPista.Count];
			ar_clampOffsetLs = new float[cochesEnPista.Count];
			ar_clampOffsetRs = new float[cochesEnPista.Count];
			ar_lapCounterWidths = new float[cochesEnPista.Count];
			ar_Lap = new int[cochesEnPista.Count];
			for (int i = 0; i < cochesEnPista.Count; i++)
			{
				IRDSNavigateTWaypoints ird = cochesEnPista[i].GetComponent<IRDSNavigateTWaypoints>();
				ar_ids[i] = cochesEnPista[i].viewID;
				ar_currentWaypoints[i] = ird.currentWaypoint;
				ar_currentWaypointRights[i] = ird.currentWaypointRight;
				ar_currentWaypointLeft[i] = ird.currentWaypointLeft;
				ar_currentWaypointRightOnCar[i] = ird.currentWaypointRightOnCar;
				ar_currentWaypointLeftOnCar[i] = ird.currentWaypointLeftOnCar;
				ar_currentWaypointS[i] = ird.currentWaypointS;
				ar_currentWaypointLaps[i] = ird.currentWaypointLaps;
				ar_currentWaypointBs[i] = ird.currentWaypointB;
				ar_currentWaypointPits[i] = ird.currentWaypointPit;
				ar_previousWaypoints[i] = ird.previousWaypoint;
				ar_previousWaypointSteers[i] = ird.previousWaypointSteer;
				ar_currentWaypointsForSpeeds[i] = ird.currentWaypointsForSpeed;
				ar_lastWaypointsForSpeeds[i] = ird.currentWaypointsForSpeed;
				ar_clampOffsetLs[i] = ird.clampOffsetL;
				ar_clampOffsetRs[i] = ird.clampOffsetR;
				ar_lapCounterWidths[i] = ird.lapCounterWidth;
				ar_Lap[i] = ird.Lap;
			}
		}
		else
		{
			ar_ids = null;
			ar_currentWaypoints = null;
			ar_currentWaypointRights = null;
			ar_currentWaypointLeft = null;
			ar_currentWaypointRightOnCar = null;
			ar_currentWaypointLeftOnCar = null;
			ar_currentWaypointS = null;
			ar_currentWaypointLaps = null;
			ar_currentWaypointBs = null;
			ar_currentWaypointPits = null;
			ar_previousWaypoints = null;
			ar_previousWaypointSteers = null;
			ar_currentWaypointsForSpeeds = null;
			ar_lastWaypointsForSpeeds = null;
			ar_clampOffsetLs = null;
			ar_clampOffsetRs = null;
			ar_lapCounterWidths = null;
			ar_Lap = null;
		}

		DatosIRDSNavigate datosIrdsNavigate = new DatosIRDSNavigate();
		datosIrdsNavigate.ar_ids = ar_ids;
		datosIrdsNavigate.ar_currentWaypoints = ar_currentWaypoints;
		datosIrdsNavigate.ar_currentWaypointRights = ar_currentWaypointRights;
		datosIrdsNavigate.ar_currentWaypointLeft = ar_currentWaypointLeft;
		datosIrdsNavigate.ar_currentWaypointRightOnCar = ar_currentWaypointRightOnCar;
		datosIrdsNavigate.ar_currentWaypointLeftOnCar = ar_currentWaypointLeftOnCar;
		datosIrdsNavigate.ar_currentWaypointS = ar_currentWaypointS;
		datosIrdsNavigate.ar_currentWaypointLaps = ar_currentWaypointLaps;
		datosIrdsNavigate.ar_currentWaypointBs = ar_currentWaypointBs;
		datosIrdsNavigate.ar_currentWaypointPits = ar_currentWaypointPits;
		datosIrdsNavigate.ar_previousWaypoints = ar_previousWaypoints;
		datosIrdsNavigate.ar_previousWaypointSteers = ar_previousWaypointSteers;
		datosIrdsNavigate.ar_currentWaypointsForSpeeds = ar_currentWaypointsForSpeeds;
		datosIrdsNavigate.ar_lastWaypointsForSpeeds = ar_lastWaypointsForSpeeds;
		datosIrdsNavigate.ar_clampOffsetLs = ar_clampOffsetLs;
		datosIrdsNavigate.ar_clampOffsetRs = ar_clampOffsetRs;
		datosIrdsNavigate.ar_lapCounterWidths = ar_lapCounterWidths;
		datosIrdsNavigate.ar_Lap = ar_Lap;
		// This uses the sending peer's own car, so that car must still exist.
		datosIrdsNavigate.opponentsQty = GameManager.instance.miCochePhoton.GetComponent<IRDSCarControllerAI>().GetOpponentsQty();

		// llamar a RPC
		pv.RPC(RPC_DarTodosLosDatosAlNuevoMasterAlDesconectarseElViejoMaster, player,
													jugadores_nombres, jugadores_tipoCoche, jugadores_Bandera, cochesInstanciadosPorPhotonParaEnviar,
													datosCoches_key, datosCoches_posicion, datosCoches_vueltaActual, datosCoches_ownerId,
													datosCoches_touringkartsId, datosCoches_idPhoton, datosCoches_waypointActual, datosCoches_esDeIA, datosCoches_campoAuxiliar, datosCoches_derrape,
													cochesEnPistaParaEnviar, numCochesPreparadosParaEnviar, datosClientesParaEnviar,
													datosCochesClientes_key, datosCochesClientes_id, datosCochesClientes_tipoCoche,
													datosCochesClientes_rango, datosCochesClientes_rangoCoche, datosCochesClientes_nombreJugador,
													datosCochesClientes_nick, datosCochesClientes_pais, datosCochesClientes_derrape, datosCochesClientes_casco,
													GameManager.instance.idJugadores, Config.kJugadoresParaComenzarPartida,
													GameManager.instance.miCochePhoton.photonView.viewID, posicionesSalida,
													rangosPilotos, rangosCoche, particulasDerrapePilotos, cascosPilotos,
													nombresPilotos, nicksPilotos, banderasPilotos, GameManager.instance.carreraDeEspera, 
													datosIrdsNavigate.ar_ids, datosIrdsNavigate.ar_currentWaypoints, datosIrdsNavigate.ar_currentWaypointRights, datosIrdsNavigate.ar_currentWaypointLeft, datosIrdsNavigate.ar_currentWaypointRightOnCar,
													datosIrdsNavigate.ar_currentWaypointLeftOnCar, datosIrdsNavigate.ar_currentWaypointS, datosIrdsNavigate.ar_currentWaypointLaps, datosIrdsNavigate.ar_currentWaypointBs, datosIrdsNavigate.ar_currentWaypointPits,
													datosIrdsNavigate.ar_previousWaypoints, datosIrdsNavigate.ar_previousWaypointSteers, datosIrdsNavigate.ar_currentWaypointsForSpeeds, datosIrdsNavigate.ar_lastWaypointsForSpeeds, datosIrdsNavigate.ar_clampOffsetLs,
													datosIrdsNavigate.ar_clampOffsetRs, datosIrdsNavigate.ar_lapCounterWidths, datosIrdsNavigate.ar_Lap,datosIrdsNavigate.opponentsQty);
	}

	/// <summary>
	/// Network entry point that repacks the navigator arrays into a DatosIRDSNavigate and runs
	/// CambiarMaster as a coroutine. Its parameter order must match the sender's argument list.
	/// </summary>
	[PunRPC]
	void EventoDarTodosLosDatosAlNuevoMasterAlDesconectarseElViejoMaster(string[] abandonos_nombres, int[] abandonos_tipoCoche,
														string[] abandonos_Bandera, Dictionary<int, int> cochesInstanciadosPorPhotonParaEnviar,
														int[] datosCoches_key, int[] datosCoches_posicion, int[] datosCoches_vueltaActual, int[] datosCoches_ownerId,
														int[] datosCoches_touringkartsId, int[] datosCoches_idPhoton, int[] datosCoches_waypointActual, int[] datosCoches_esDeIA,
														int[] datosCoches_campoAuxiliar, int[] datosCoches_derrape,
														int[] cochesEnPistaParaEnviar, int[] numCochesPreparadosParaEnviar,
														Dictionary<int, int> datosClientesParaEnviar,
														int[] datosCochesClientes_key,
														int[] datosCochesClientes_id, int[] datosCochesClientes_tipoCoche,
														int[] datosCochesClientes_rango,
														int[] datosCochesClientes_rangoCoche, string[] datosCochesClientes_nombreJugador,
														string[] datosCochesClientes_nick, string[] datosCochesClientes_pais, int[] datosCochesClientes_derrape, int[] datosCochesClientes_casco,
														Dictionary<int, int> idJugadoresEnviar,
														int numJugadoresParaEmpezarPartida, int idAntiguoMaster, int[] posicionesSalida,
														Dictionary<int, int> rangosPilotosE, Dictionary<int, int> rangosCocheE,
														Dictionary<int, int> particulasDerrapePilotosE,
														Dictionary<int, int> cascosPilotosE,
														Dictionary<int, string> nombresPilotosE, Dictionary<int, string> nicksPilotosE, Dictionary<int, string> banderasPilotosE,
														bool esCarreraDeEspera,
														int[] ar_ids, int[] ar_currentWaypoints, int[] ar_currentWaypointRights, int[] ar_currentWaypointLeft, int[] ar_currentWaypointRightOnCar,
														int[] ar_currentWaypointLeftOnCar, int[] ar_currentWaypointS, int[] ar_currentWaypointLaps, int[] ar_currentWaypointBs, int[] ar_currentWaypointPits,
														int[] ar_previousWaypoints, int[] ar_previousWaypointSteers, int[] ar_currentWaypointsForSpeeds, int[] ar_lastWaypointsForSpeeds, float[] ar_clampOffsetLs,
														float[] ar_clampOffsetRs, float[] ar_lapCounterWidths, int[] ar_Lap,int opponentsQty
														)
	{
		GameManager.instance.carreraDeEspera = esCarreraDeEspera;

		DatosIRDSNavigate datosIrdsNavigate = new DatosIRDSNavigate();
		datosIrdsNavigate.ar_ids = ar_ids;
		datosIrdsNavigate.ar_currentWaypoints = ar_currentWaypoints;
		datosIrdsNavigate.ar_currentWaypointRights = ar_currentWaypointRights;
		datosIrdsNavigate.ar_currentWaypointLeft = ar_currentWaypointLeft;
		datosIrdsNavigate.ar_currentWaypointRightOnCar = ar_currentWaypointRightOnCar;
		datosIrdsNavigate.ar_currentWaypointLeftOnCar = ar_currentWaypointLeftOnCar;
		datosIrdsNavigate.ar_currentWaypointS = ar_currentWaypointS;
		datosIrdsNavigate.ar_currentWaypointLaps = ar_currentWaypointLaps;
		datosIrdsNavigate.ar_currentWaypointBs = ar_currentWaypointBs;
		datosIrdsNavigate.ar_currentWaypointPits = ar_currentWaypointPits;
		datosIrdsNavigate.ar_previousWaypoints = ar_previousWaypoints;
		datosIrdsNavigate.ar_previousWaypointSteers = ar_previousWaypointSteers;
		datosIrdsNavigate.ar_currentWaypointsForSpeeds = ar_currentWaypointsForSpeeds;
		datosIrdsNavigate.ar_lastWaypointsForSpeeds = ar_lastWaypointsForSpeeds;
		datosIrdsNavigate.ar_clampOffsetLs = ar_clampOffsetLs;
		datosIrdsNavigate.ar_clampOffsetRs = ar_clampOffsetRs;
		datosIrdsNavigate.ar_lapCounterWidths = ar_lapCounterWidths;
		datosIrdsNavigate.ar_Lap = ar_Lap;
		datosIrdsNavigate.opponentsQty = opponentsQty;

		StartCoroutine(CambiarMaster(abandonos_nombres, abandonos_tipoCoche, abandonos_Bandera, cochesInstanciadosPorPhotonParaEnviar,
									datosCoches_key, datosCoches_posicion, datosCoches_vueltaActual, datosCoches_ownerId,
									datosCoches_touringkartsId, datosCoches_idPhoton, datosCoches_waypointActual, datosCoches_esDeIA, datosCoches_campoAuxiliar, datosCoches_derrape,
									cochesEnPistaParaEnviar, numCochesPreparadosParaEnviar, datosClientesParaEnviar,
									datosCochesClientes_key, datosCochesClientes_id, datosCochesClientes_tipoCoche,
									datosCochesClientes_rango, datosCochesClientes_rangoCoche, datosCochesClientes_nombreJugador,
									datosCochesClientes_nick, datosCochesClientes_pais, datosCochesClientes_derrape, datosCochesClientes_casco,
									idJugadoresEnviar, numJugadoresParaEmpezarPartida,
									idAntiguoMaster, posicionesSalida,
									rangosPilotosE, rangosCocheE,
									particulasDerrapePilotosE, cascosPilotosE,
									nombresPilotosE, nicksPilotosE, banderasPilotosE,
									datosIrdsNavigate));
	}

	/// <summary>
	/// Rebuilds master state on this peer in a fixed order. It claims the master role, sets laps
	/// when navigator data came, replaces the pilot dictionaries minus the old master's entries and
	/// refreshes the UI. It then rebuilds abandons, spawned cars, datosCoches and the track cache,
	/// along with AI and IRDS setup. Prepared cars, client states, client car data, player ids and
	/// threshold follow. After 0.3 s it disconnects the old master's car if it still exists,
	/// restarts the tick loop and resumes the waiting-race routine.
	/// </summary>
	IEnumerator CambiarMaster(string[] abandonos_nombres, int[] abandonos_tipoCoche,
														string[] abandonos_Bandera, Dictionary<int, int> cochesInstanciadosPorPhotonParaEnviar,
														int[] datosCoches_key, int[] datosCoches_posicion, int[] datosCoches_vueltaActual, int[] datosCoches_ownerId,
														int[] datosCoches_touringkartsId, int[] datosCoches_idPhoton, int[] datosCoches_waypointActual, int[] datosCoches_esDeIA,
														int[] datosCoches_campoAuxiliar, int[] datosCoches_derrape,
														int[] cochesEnPistaParaEnviar, int[] numCochesPreparadosParaEnviar,
														Dictionary<int, int> datosClientesParaEnviar,
														int[] datosCochesClientes_key,
														int[] datosCochesClientes_id, int[] datosCochesClientes_tipoCoche,
														int[] datosCochesClientes_rango,
														int[] datosCochesClientes_rangoCoche, string[] datosCochesClientes_nombreJugador,
														string[] datosCochesClientes_nick, string[] datosCochesClientes_pais, int[] datosCochesClientes_derrape, int[] datosCochesClientes_casco,
														Dictionary<int, int> idJugadoresEnviar,
														int numJugadoresParaEmpezarPartida, int idAntiguoMaster, int[] posicionesSalida,
														Dictionary<int, int> rangosPilotosE, Dictionary<int, int> rangosCocheE,
														Dictionary<int, int> particulasDerrapePilotosE,
														Dictionary<int, int> cascosPilotosE,
														Dictionary<int, string> nombresPilotosE, Dictionary<int, string> nicksPilotosE, Dictionary<int, string> banderasPilotosE,
														DatosIRDSNavigate datosIrdsNavigate
														)
	{
		soyElMasterClient = true;
		Debug.Log("SOY EL MASTER AHORA");
		// Makes this peer master, taking the owner of its own car as the player.
		PhotonNetwork.SetMasterClient(GameManager.instance.miCochePhoton.photonView.owner);

		if (datosIrdsNavigate.ar_ids != null)
		{
			IRDSLevelLoadVariables.Instance.laps = Config.numeroVueltas[Config.numeroActualDeCarrera - 1];
			IRDSStatistics.totalLaps = IRDSLevelLoadVariables.Instance.laps;
		}


		rangosPilotos = rangosPilotosE;
		rangosCoche = rangosCocheE;

		particulasDerrapePilotos = particulasDerrapePilotosE;

		cascosPilotos = cascosPilotosE;

		nombresPilotos = nombresPilotosE;
		nicksPilotos = nicksPilotosE;
		banderasPilotos = banderasPilotosE;

		// idAntiguoMaster is the old master's car view id, as the sender passes its own car's
		// viewID, so these removals use view-id keys.
		if (rangosPilotos.ContainsKey(idAntiguoMaster))
		{
			rangosPilotos.Remove(idAntiguoMaster);
		}
		if (rangosCoche.ContainsKey(idAntiguoMaster))
		{
			rangosCoche.Remove(idAntiguoMaster);
		}
		if (particulasDerrapePilotos.ContainsKey(idAntiguoMaster))
		{
			particulasDerrapePilotos.Remove(idAntiguoMaster);
		}
		if (cascosPilotos.ContainsKey(idAntiguoMaster))
		{
			cascosPilotos.Remove(idAntiguoMaster);
		}
		if (nombresPilotos.ContainsKey(idAntiguoMaster))
		{
			nombresPilotos.Remove(idAntiguoMaster);
		}
		if (nicksPilotos.ContainsKey(idAntiguoMaster))
		{
			nicksPilotos.Remove(idAntiguoMaster);
		}
		if (banderasPilotos.ContainsKey(idAntiguoMaster))
		{
			banderasPilotos.Remove(idAntiguoMaster);
		}
		if (GameManager.instance.pantallaPausa)
		{
			GameManager.instance.pantallaPausa.ActualizarJugadorPs4Online(-1);
		}
		if (GameManager.instance.controladorMobile)
		{
			GameManager.instance.controladorMobile.ActualizarJugadorOnline(-1);
		}
		else
		{
			GameManager.instance.EsperarAControladorMobile();
		}

		Abandonos.Clear();
		for (int i = 0; i < abandonos_nombres.Length; i++)
		{
			Abandonos.Add(new JugadorAbandonado(abandonos_nombres[i], (Coches)abandonos_tipoCoche[i], abandonos_Bandera[i]));
		}

		cochesInstanciadosPorPhoton.Clear();
		foreach (var key in cochesInstanciadosPorPhotonParaEnviar.Keys)
		{
			// Each view id is resolved with PhotonView.Find, so every sent car must still exist on
			// this peer.
			cochesInstanciadosPorPhoton.Add(key, PhotonView.Find(cochesInstanciadosPorPhotonParaEnviar[key]).GetComponent<CochePhoton>());
		}

		datosCoches.Clear();
		for (int i = 0; i < datosCoches_key.Length; i++)
		{
			datosCoches.Add(datosCoches_key[i], new DatosOnlineKart(datosCoches_posicion[i], datosCoches_vueltaActual[i],
														datosCoches_ownerId[i], datosCoches_touringkartsId[i], datosCoches_idPhoton[i],
														datosCoches_waypointActual[i], datosCoches_esDeIA[i], datosCoches_campoAuxiliar[i], datosCoches_derrape[i]));
		}

		List<PhotonView> carsForIRDSIAs = new List<PhotonView>();
		cochesEnPista.Clear();
		for (int i = 0; i < cochesEnPistaParaEnviar.Length; i++)
		{
			PhotonView c = PhotonView.Find(cochesEnPistaParaEnviar[i]);
			PhotonView c2 = PhotonView.Find(idAntiguoMaster);
			// Matches only while the old master's car object still exists. That car stays out of
			// the caches but still gets its start slot and is handed to the AI setup.
			bool soyCocheConMasterVivo = c2 && c == c2;
			if (!soyCocheConMasterVivo)
			{
				cochesEnPista.Add(c);
				cochesPhotonEnPista.Add(c.GetComponent<CochePhoton>());
			}
			c.GetComponent<CochePhoton>().posSalida = posicionesSalida[i];
			// datosCoches must hold an entry for every car in the list, or the lookup throws. AI
			// cars go to the AI list; each human car gets navigator setup, flagged when it is this
			// peer's own car.
			if (datosCoches[cochesEnPistaParaEnviar[i]].esDeIA == 1 || soyCocheConMasterVivo)
			{
				carsForIRDSIAs.Add(c);
			}
			else
			{
				GameManager.instance.MeHagoMasterAsiQuePonIrdsEnLosCLientes(c, datosIrdsNavigate,
														datosCoches[cochesEnPistaParaEnviar[i]].ownerId ==
														GameManager.instance.miCochePhoton.photonView.owner.ID);
			}
		}
		GameManager.instance.MeHagoMasterAsiQueInstanciameLasIas(carsForIRDSIAs, idAntiguoMaster, datosIrdsNavigate);
		IRDSPlaceCars.Instance.InitializeAllFromLevelloadObjectSettings();


		GameManager.instance.numeroDeCochesPreparados.Clear();
		for (int i = 0; i < numCochesPreparadosParaEnviar.Length; i++)
		{
			GameManager.instance.numeroDeCochesPreparados.Add(numCochesPreparadosParaEnviar[i]);
		}

		GameManager.instance.datosClientes.Clear();
		foreach (var key in datosClientesParaEnviar.Keys)
		{
			GameManager.instance.datosClientes.Add(key, (EstadoCliente)datosClientesParaEnviar[key]);
		}

		GameManager.instance.datosCochesClientes.Clear();
		for (int i = 0; i < datosCochesClientes_key.Length; i++)
		{
			GameManager.instance.datosCochesClientes.Add(datosCochesClientes_key[i], new GameManager.DatosCochesClientes(
																datosCochesClientes_id[i], (Coches)datosCochesClientes_tipoCoche[i],
																datosCochesClientes_rango[i], datosCochesClientes_rangoCoche[i],
																datosCochesClientes_nombreJugador[i], datosCochesClientes_nick[i], datosCochesClientes_pais[i], datosCochesClientes_derrape[i], datosCochesClientes_casco[i]));
		}

		GameManager.instance.idJugadores = idJugadoresEnviar;
		Config.kJugadoresParaComenzarPartida = numJugadoresParaEmpezarPartida;

		// The old master's car is disconnected only after this 0.3 s pause.
		yield return WaitsForCorutines.dameEspera(0.3f);
		PhotonView pv = PhotonView.Find(idAntiguoMaster);
		if (pv)
		{
			DesconectarJugador(pv.owner, pv.GetComponent<CochePhoton>());
		}

		if (tickCoroutine == null)
		{
			tickCoroutine = StartCoroutine(TickDeSync());
		}
		if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
		{
			GameManager.instance.gameSession.EmpezarFuncionEsperarALosJugadoresEnCarreraEspera();
		}
		GameManager.instance.seHaIdoElMasterYNoSeHaPodidoSetearBienELJuegoEnElNuevo = false;
		GameManager.instance.empezarAGenerarCochesOnline = true;
	}

	private const string RPC_ActualizarClientes = "EventoActualizarClientes";
	/// <summary>
	/// Pushes the master's datosCoches, as parallel arrays, together with the track cache view ids
	/// and the pilot dictionaries to every other peer. Several dictionaries appear twice in the
	/// argument list, matching the two sets of parameters on the receiver.
	/// </summary>
	public void ActualizarClientes()
	{
		// DatosDelSync

		// 1. DatosOnlineKart datosCoches;
		int[] datosCoches_key = new int[datosCoches.Count];
		int[] datosCoches_posicion = new int[datosCoches.Count];
		int[] datosCoches_vueltaActual = new int[datosCoches.Count];
		int[] datosCoches_ownerId = new int[datosCoches.Count];
		int[] datosCoches_touringkartsId = new int[datosCoches.Count];
		int[] datosCoches_idPhoton = new int[datosCoches.Count];
		int[] datosCoches_waypointActual = new int[datosCoches.Count];
		int[] datosCoches_esDeIA = new int[datosCoches.Count];
		int[] datosCoches_campoAuxiliar = new int[datosCoches.Count];
		int[] datosCoches_derrape = new int[datosCoches.Count];
		int count = 0;
		foreach (var key in datosCoches.Keys)
		{
			datosCoches_key[count] = key;
			datosCoches_posicion[count] = datosCoches[key].posicion;
			datosCoches_vueltaActual[count] = datosCoches[key].vueltaActual;
			datosCoches_ownerId[count] = datosCoches[key].ownerId;
			datosCoches_touringkartsId[count] = datosCoches[key].touringkartsId;
			datosCoches_idPhoton[count] = datosCoches[key].idPhoton;
			datosCoches_waypointActual[count] = datosCoches[key].waypointActual;
			datosCoches_esDeIA[count] = datosCoches[key].esDeIA;
			datosCoches_campoAuxiliar[count] = datosCoches[key].campoAuxiliar;
			datosCoches_derrape[count] = datosCoches[key].derrape;
			count++;
		}

		// 2. lista de PhotonViews cochesEnPista;
		int[] cochesEnPistaEnviar = new int[cochesEnPista.Count];
		for (int i = 0; i < cochesEnPista.Count; i++)
		{
			cochesEnPistaEnviar[i] = cochesEnPista[i].viewID;
		}

		// ---- enviarlo con RPC
		PhotonView pv = GetComponent<PhotonView>();
		pv.RPC(RPC_ActualizarClientes, PhotonTargets.Others,
								cochesEnPistaEnviar, nicksPilotos, nombresPilotos, rangosPilotos, particulasDerrapePilotos, cascosPilotos, banderasPilotos,
                                datosCoches_key, datosCoches_posicion, datosCoches_vueltaActual,
								datosCoches_ownerId, datosCoches_touringkartsId, datosCoches_idPhoton, datosCoches_waypointActual, datosCoches_esDeIA,
								datosCoches_campoAuxiliar, datosCoches_derrape, rangosCoche, particulasDerrapePilotos, cascosPilotos,
								nombresPilotos, nicksPilotos, banderasPilotos);
	}

	/// <summary>
	/// Makes this peer follow the sender's state. It stops its own tick loop, rebuilds the track
	/// cache from the view ids and appends each car's CochePhoton, then replaces the dictionaries
	/// and datosCoches. The second dictionary assignments overwrite the first, so the leading
	/// nicks, names, ranks, particles, helmets and flags are the ones kept; rangosCoche comes from
	/// rangosCochesE.
	/// </summary>
	[PunRPC]
	void EventoActualizarClientes(int[] cochesEnPistaEnviar, Dictionary<int, string> nicks, Dictionary<int, string> nombres,
									Dictionary<int, int> rangos, Dictionary<int, int> particulas, Dictionary<int, int> cascos, Dictionary<int, string> banderas,
                                    int[] datosCoches_key, int[] datosCoches_posicion, int[] datosCoches_vueltaActual, int[] datosCoches_ownerId,
									int[] datosCoches_touringkartsId, int[] datosCoches_idPhoton, int[] datosCoches_waypointActual, int[] datosCoches_esDeIA,
									int[] datosCoches_campoAuxiliar, int[] datosCoches_derrape,
									Dictionary<int, int> rangosCochesE,
									Dictionary<int, int> particulasDerrapePilotosE,
									Dictionary<int, int> cascosPilotosE,
									Dictionary<int, string> nombresPilotosE, Dictionary<int, string> nicksPilotosE, Dictionary<int, string> banderasPilotosE)
	{
		if (tickCoroutine != null)
			StopCoroutine(tickCoroutine);
		particulasDerrapePilotos = particulasDerrapePilotosE;
		cascosPilotos = cascosPilotosE;
		nombresPilotos = nombresPilotosE;
		nicksPilotos = nicksPilotosE;
		banderasPilotos = banderasPilotosE;

		cochesEnPista.Clear();
		for (int i = 0; i < cochesEnPistaEnviar.Length; i++)
		{
			cochesEnPista.Add(PhotonView.Find(cochesEnPistaEnviar[i]));
			cochesPhotonEnPista.Add(cochesEnPista[i].GetComponent<CochePhoton>());
		}
		nicksPilotos = nicks;
		nombresPilotos = nombres;
		rangosPilotos = rangos;
		rangosCoche = rangosCochesE;
		particulasDerrapePilotos = particulas;
		cascosPilotos = cascos;
		banderasPilotos = banderas;
		datosCoches.Clear();
		for (int i = 0; i < datosCoches_key.Length; i++)
		{
			datosCoches.Add(datosCoches_key[i], new DatosOnlineKart(datosCoches_posicion[i], datosCoches_vueltaActual[i],
														datosCoches_ownerId[i], datosCoches_touringkartsId[i], datosCoches_idPhoton[i],
														datosCoches_waypointActual[i], datosCoches_esDeIA[i], datosCoches_campoAuxiliar[i], datosCoches_derrape[i]));
		}
		GameManager.instance.seHaIdoElMasterYNoSeHaPodidoSetearBienELJuegoEnElNuevo = false;
	}

	/// <summary>
	/// Returns when no other players remain, or when the game is neither in a waiting race nor
	/// racing. Otherwise it picks the other player with the lowest Photon ID and sends them the
	/// full state. Example: others with IDs 7, 3 and 9 give player 3.
	/// </summary>
	public void MigrarMaster()
	{
		if (PhotonNetwork.otherPlayers.Length == 0 || (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarreraDeEspera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera))
		{
			// no hay más jugadores o todavía no estamos en carrera así que no me interesa mandar los datos pendientes que son inválidos todavía
			return;
		}

		foreach (var item in datosCoches.Values)
		{
			if (item.ownerId != GameManager.instance.miCochePhoton.photonView.ownerId)
			{
				PhotonView pv = PhotonView.Find(item.idPhoton);
				break;
			}
		}

		PhotonPlayer idANuevoMaster = null;
		int idMaster = -1;
		foreach (var item in PhotonNetwork.otherPlayers)
		{
			if (idMaster == -1 || item.ID < idMaster)
			{
				idMaster = item.ID;
				idANuevoMaster = item;
			}
		}

		DarTodosLosDatosAlNuevoMasterAlDesconectarseElViejoMaster(idANuevoMaster);
	}
	#endregion
}

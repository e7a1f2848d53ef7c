/*
 * Keeps a racing car in step across a Photon (PUN) multiplayer session and drives the local
 * visuals, audio and network events tied to it. Start sorts the car into player, AI or ghost, then
 * sets up audio, accessories, wheels and LOD groups, and reads rank and cosmetic data from
 * PartidaSync keyed by the PhotonView ID. OnPhotonSerializeView writes transform, wheel,
 * Rigidbody, mode and state fields on the owner and reads them back in the same order on replicas.
 * FixedUpdate and Update then blend toward those values and turn them into state effects. The RPC
 * pairs wrap events into EventosEspecialesManager or GameManager calls, and the standing-start
 * routine animates the body while acumulacionParaTurboSalida is above zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EVP;
using IRDS.AI;

/// <summary>
/// The PhotonView is required because its viewID keys every PartidaSync lookup and every RPC goes
/// through it.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class CochePhoton : Photon.PunBehaviour, IPunObservable
{
	/// <summary>
	/// Picks which variant of the trailing fields EscribirDatosCochePhotonEnRed sends; desconocido
	/// never reaches the stream, since the writer always replaces it with one of the other three.
	/// </summary>
	enum TipoCochePhotonParaEscritura
	{
		desconocido = 0,
		Jugador,
		IA,
		CocheParaRivalOnline
	}

	public enum EstadoKartEnPartidaOnline
	{
		cocheOffline = 0,
		cocheMasterClientOwned,
		cocheMasterClientTakeOver,
		cocheClientOwned,
		cocheClient
	}

	enum ManoDiestra
	{
		desconocida = 0,
		derecha,
		izquierda
	}

	/// <summary>
	/// Sent over the network as an int and cast back in LeerDatosCochePhotonDeRed, so member order
	/// is part of the wire format: the writer's literal 3 for AI cars is IA and its literal 1 for
	/// rival cars is primeraPersona.
	/// </summary>
	public enum ModoDeJuegoCoche
	{
		dios = 0,
		primeraPersona,
		recreativa,
		IA,
		desconocido
	}

	/// <summary>
	/// Also sent as an int; the writer's default of 2 when no player rig exists maps to SoloCabeza,
	/// and the literal 1 sent for rival cars maps to VRUnaMano.
	/// </summary>
	public enum TipoControles
	{
		VRDosManos = 0,
		VRUnaMano,
		SoloCabeza,
		NxClasico,
		NxJoyconLanza,
		desconocido
	}

	public enum TipoDeCocheOnline
	{
		jugador = 0,
		IA,
		fantasmaJugador,
		fantasmaIA
	}

	[HideInInspector] public int posSalida = 1;
	GameObject goTurbo;
	[HideInInspector] public bool yendoPowerup;

	public MeshRenderer[] renderersRuedas = new MeshRenderer[8];
	public MeshRenderer[] renderersCarroceria = new MeshRenderer[3];
	[HideInInspector] public LineRenderer[] lineRenderersKart = new LineRenderer[4];
	Material miMaterialeAntes;
	public Material materialRuedasAntes;
	Coroutine corutinaParpadeoRespawn;

	[HideInInspector] public bool esUnCocheQueControloYoEnOnline = true;
	[HideInInspector] public int derrape = 50000;
	int miIdPhoton = -1;
	public ModoDeJuegoCoche modoDeJuego = ModoDeJuegoCoche.desconocido;

	[HideInInspector] public TipoControles tipoControles = TipoControles.desconocido;

	Quaternion rotacionCorrectaVolante = Quaternion.identity;
	public bool soyDelorean;
	public bool soyKart;
	public bool soyKartEspecialRecreativa;
	[HideInInspector] public bool cocheTakeOverEnClient;
	[HideInInspector] public bool finCarrera;
	public int posicion = 100;
	public int posicionRanking = 100;
	[HideInInspector] public Transform helperManoDerVolanteFantasmaOnline;
	[HideInInspector] public Transform helperManoIzqVolanteFantasmaOnline;
	/// <summary>
	/// One flag per accessory slot 0 to 4. For the player, slot i corresponds to accessory ID
	/// numCoche * 100 + i + 1; other cars roll each slot at random in Start. The array is handed to
	/// the painter and to the accessory customiser.
	/// </summary>
	bool[] accesoriosAMontar = new bool[5];
	public List<GameObject> collidersCoche = new List<GameObject>();
	/// <summary>
	/// Seconds after a drift starts at which HacerDerrape pins its particle intensity to 1.
	/// </summary>
	int tiempoMaximoDerrapando = 4;
	int clipDelClaxonDelCocheOnline = -1;
	[HideInInspector] public bool descalificado;
	[HideInInspector] public ControladorParticulasDerrape.TipoParticula particulaDerrape = ControladorParticulasDerrape.TipoParticula.COUNT;
	[HideInInspector] public int cascoPiloto = 1;
	[HideInInspector] public bool noAplicarEfecto;
	[HideInInspector] public ControladorParticulasDerrape particulasDerrape;
	[HideInInspector] public bool soyAtacadoPorMonoNube;
	[HideInInspector] public bool powerupVaHaciaEl;
	[HideInInspector] public MonoLanzadorPlatanos mono;
	[HideInInspector] public AudioSource canalDefault;
	[HideInInspector] public AudioSource claxonSource;
	public Coches miTipoDeCoche;
	ParticleSystem particulasAgua;

	GameObject trail;
	[HideInInspector] public bool estoyEnTurboDePuntos;
	[HideInInspector] public TipoDeCocheOnline tipoDeCocheOnline;
	private Rigidbody miRigidBody;
	private Transform tRuedaVisualFR;
	private Transform tRuedaVisualFL;
	private Transform tRuedaVisualRR;
	private Transform tRuedaVisualRL;
	Transform tPivotRuedaVisualRR;
	Transform tPivotRuedaVisualRL;
	ColisionesCoche.EstadoVehiculo estadoCocheSegunRed;
	bool estoyEnTurboSegunRed;
	bool estoyEnTurboActual;
	public ColisionesCoche.EstadoVehiculo estadoCocheActual;
	Transform tCabezaDios;
	Transform tManoDerechaDios;
	Transform tManoIzquierdaDios;
	public EstadoKartEnPartidaOnline estadoCocheEnPartidaOnline;
	[HideInInspector] public AudioSource canalLoop;

	/// <summary>
	/// Latest target values received in LeerDatosCochePhotonDeRed. On replicas, FixedUpdate and
	/// Update move the real transforms toward them each step instead of jumping.
	/// </summary>
	Vector3 posJugadorCorrecta;
	Quaternion rotCocheCorrecta;

	//Ruedas coche normal
	Vector3 posRuedaFRCorrecta;
	Vector3 posRuedaFLCorrecta;
	Vector3 posRuedaRRCorrecta;
	Vector3 posRuedaRLCorrecta;

	Vector3 posLlantaFRCorrecta;
	Vector3 posLlantaFLCorrecta;
	Vector3 posLlantaRRCorrecta;
	Vector3 posLlantaRLCorrecta;

	Quaternion rotRuedaFRCorrecta;
	Quaternion rotRuedaFLCorrecta;
	Quaternion rotRuedaRRCorrecta;
	Quaternion rotRuedaRLCorrecta;

	Quaternion rotLlantaFRCorrecta;
	Quaternion rotLlantaFLCorrecta;
	Quaternion rotLlantaRRCorrecta;
	Quaternion rotLlantaRLCorrecta;
	Vector3 velocidadCorrectaRB;
	Quaternion rotacionCorrectaRB;
	Vector3 velocidadAngularCorrectaRB;

	Vector3 posicionCorrectaCabezaDios;
	Vector3 posicionCorrectaManoDerechaDios;
	Vector3 posicionCorrectaManoIzquierdaDios;
	Quaternion rotacionCorrectaCabezaDios;
	Quaternion rotacionCorrectaManoDerechaDios;
	Quaternion rotacionCorrectaManoIzquierdaDios;
	/// <summary>
	/// Multiplier for Time.deltaTime in the replica lerps. With a 0.02 s step the factor is 0.2, so
	/// each step closes a fifth of the remaining gap.
	/// </summary>
	[HideInInspector] public const float smoothingDelay = 10;
	[HideInInspector] public Collider colliderDelChasis;
	[HideInInspector] public Piloto piloto;
	private AudioSource sonidoMotor;
	public Transform tVolanteQueIndicaConfigKart;
	[HideInInspector] public GameObject bloqueDeHielo;
	public GameObject modeloHielo;
	public bool soyJugador;
	[HideInInspector] public bool tienePowerUpNivel2;
	[HideInInspector] public float tiempoUltimoLanzamiento;
	bool creadas;
	[HideInInspector] public DatosPiloto datosPiloto;
	public AnimationClip deloreanIdle;
	public string pais;
	bool moverParticulasEscape;
	public bool esDeIA;
	public bool esDeFantasma;
	[HideInInspector] public ConfiguracionKart miConfigKart;
	int ultimaVueltaQueHeSaltado;
	PartidaSync.DatosOnlineKart datoCoche;
	[HideInInspector] public bool loHeSacadoUnaVez;

	/// <summary>
	/// Per-driver display data. Start overwrites rango and rangoCoche from PartidaSync when entries
	/// exist for this view ID, and nick and nombre feed the licence-plate text.
	/// </summary>
	public struct DatosPiloto
	{
		public string nombre;
		public string pais;
		public int rango;
		public int rangoCoche;

		public string nick;

		public void SetParameters(string Inombre, string Ipais, int IRango, int rCoche, string INick)
		{
			nombre = Inombre;
			pais = Ipais;
			rango = IRango;
			rangoCoche = rCoche;
			nick = INick;
		}
	}

	/// <summary>
	/// Finds the trail child on first use, so this works even if called before Start has cached it;
	/// FixedUpdate calls it only when the networked super-turbo flag changes.
	/// </summary>
	public void SetTrailTurbo(bool activar)
	{
		if (!trail)
		{
			trail = transform.Find("TrailTurboDePuntos").gameObject;
		}

		trail.SetActive(activar);
	}

	/// <summary>
	/// Runs once per car, guarded by creadas, and is also started by the network writer if the
	/// wheel transforms are still missing. Each wheel is rebuilt through gestorMejoras, and one
	/// frame passes before the wheel renderers are gathered. Renderers whose names start with Low
	/// go only to LOD2, while the rest go to LOD0 and LOD1. The LOD group must hold at least three
	/// levels.
	/// </summary>
	private IEnumerator CrearRuedas()
	{
		if (creadas)
		{
			yield break;
		}

		creadas = true;
		tRuedaVisualRL = transform.Find("Ruedas/SCTire_RL");
		tRuedaVisualRR = transform.Find("Ruedas/SCTire_RR");
		tRuedaVisualFL = transform.Find("Ruedas/SCTire_FL");
		tRuedaVisualFR = transform.Find("Ruedas/SCTire_FR");


		GameManager.instance.gestorMejoras.PonmeMiRueda(miTipoDeCoche.ToString(), false, tRuedaVisualRL, soyJugador,
			((int) miTipoDeCoche) > 19);
		GameManager.instance.gestorMejoras.PonmeMiRueda(miTipoDeCoche.ToString(), false, tRuedaVisualFL, soyJugador,
			((int) miTipoDeCoche) > 19);
		GameManager.instance.gestorMejoras.PonmeMiRueda(miTipoDeCoche.ToString(), true, tRuedaVisualRR, soyJugador,
			((int) miTipoDeCoche) > 19);
		GameManager.instance.gestorMejoras.PonmeMiRueda(miTipoDeCoche.ToString(), true, tRuedaVisualFR, soyJugador,
			((int) miTipoDeCoche) > 19);

		yield return null;

		Transform t = transform.Find("Ruedas");
		renderersRuedas = t.GetComponentsInChildren<MeshRenderer>();
		if (renderersRuedas[0] != null)
		{
			materialRuedasAntes = renderersRuedas[0].sharedMaterial;
		}

		LODGroup mygroup = transform.transform.GetComponent<LODGroup>();
		var lods = mygroup.GetLODs();
		List<MeshRenderer> ruedasLOD0yLod1 = new List<MeshRenderer>();
		List<MeshRenderer> ruedasSoloLOD2 = new List<MeshRenderer>();

		for (int i = 0; i < renderersRuedas.Length; i++)
		{
			if (renderersRuedas[i].name.StartsWith("Low"))
			{
				ruedasSoloLOD2.Add(renderersRuedas[i]);
			}
			else
			{
				ruedasLOD0yLod1.Add(renderersRuedas[i]);
			}
		}

		// Builds a new renderer array per level by copying the existing entries and appending the
		// wheel renderers. For example, a LOD0 with 5 renderers plus 8 full-detail wheel renderers
		// becomes an array of 13. LOD2 gains the Low wheels only for non-player cars, so the
		// player's LOD2 is left unchanged.
		for (int i = 0; i < 3; i++)
		{
			var actualRenderers = lods[i].renderers;
			Renderer[] newRender = null;
			if (i != 2)
			{
				int numeroTotalConNuevas = actualRenderers.Length + ruedasLOD0yLod1.Count;
				newRender = new Renderer[numeroTotalConNuevas];
				for (int j = 0; j < actualRenderers.Length; j++)
				{
					newRender[j] = actualRenderers[j];
				}

				for (int j = actualRenderers.Length; j < numeroTotalConNuevas; j++)
				{
					newRender[j] = ruedasLOD0yLod1[j - actualRenderers.Length];
				}

				lods[i].renderers = newRender;
			}
			else
			{
				if (!soyJugador)
				{
					int numeroTotalConNuevas = actualRenderers.Length + ruedasSoloLOD2.Count;
					newRender = new Renderer[numeroTotalConNuevas];
					for (int j = 0; j < actualRenderers.Length; j++)
					{
						newRender[j] = actualRenderers[j];
					}

					for (int j = actualRenderers.Length; j < numeroTotalConNuevas; j++)
					{
						newRender[j] = ruedasSoloLOD2[j - actualRenderers.Length];
					}

					lods[i].renderers = newRender;
				}
			}
		}

		// GetLODs hands back an array of LOD structs, so the edits only take effect once written
		// back with SetLODs; bounds are recalculated because the group now includes the wheels.
		mygroup.SetLODs(lods);
		mygroup.RecalculateBounds();
	}

	/// <summary>
	/// Sets up the car in a fixed order. Role flags come first, because every later step branches
	/// on soyJugador, esDeIA or esDeFantasma. Audio, renderers, materials, plate, accessories,
	/// wheels, exhaust placement and engine sound follow. Start relies on many child paths existing
	/// under the car and on the GameManager, ManagerSonidos, PartidaSync and AssetsBundlesManager
	/// singletons already running.
	/// </summary>
	private void Start()
	{
		claxonSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		claxonSource.playOnAwake = false;
		claxonSource.clip =
			ManagerSonidos.instance.GetClip(Progreso.DataController.instance.SaberNombreClaxonMontado(-1));
		colliderDelChasis = transform.Find("colider/Box02").GetComponent<Collider>();
		collidersCoche.Add(colliderDelChasis.gameObject);

		miConfigKart = GetComponent<ConfiguracionKart>();
		tPivotRuedaVisualRR = transform.Find("Ruedas/Pivot_RR");
		tPivotRuedaVisualRL = transform.Find("Ruedas/Pivot_RL");
		// Role rules: a ConfiguracionKart marked as the player makes this the local player. Any
		// other ConfiguracionKart that has not been eliminated makes it an AI car. Everything
		// else, including a car with no ConfiguracionKart at all, becomes a ghost that this client
		// does not control.
		if (miConfigKart && miConfigKart.soyJugador)
		{
			soyJugador = true;
			esDeFantasma = false;
			esDeIA = false;
			esUnCocheQueControloYoEnOnline = true;
		}
		else if (miConfigKart && !miConfigKart.heSidoEliminado)
		{
			esDeIA = true;
			soyJugador = false;
			esDeFantasma = false;
		}
		else
		{
			esDeFantasma = true;
			soyJugador = false;
			esDeIA = false;
			esUnCocheQueControloYoEnOnline = false;
		}

		miVehicleController = GetComponent<VehicleController>();

		miRigidBody = transform.GetComponent<Rigidbody>();

		if (!canalDefault)
		{
			canalDefault = gameObject.AddComponent<AudioSource>();
		}

		// The player's own sounds play in 2D at top priority 0. Other cars play in 3D with linear
		// falloff from 10 to 100 units at priority 200, so they fade with distance and lose out
		// first when voices run short.
		if (soyJugador)
		{
			canalDefault.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("FX")[0];
			canalDefault.spatialBlend = 0;
			canalDefault.priority = 0;
		}
		else
		{
			canalDefault.priority = 200;
			canalDefault.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("FX")[0];
			canalDefault.spatialBlend = 1;
			canalDefault.rolloffMode = AudioRolloffMode.Linear;
			canalDefault.minDistance = 10;
			canalDefault.maxDistance = 100;
			canalDefault.spread = 40;
			canalDefault.dopplerLevel = 1;
		}

		canalDefault.loop = false;
		canalDefault.playOnAwake = false;

		if (soyKart)
		{
			lineRenderersKart[0] = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Lines/FL")
				.GetComponent<LineRenderer>();
			lineRenderersKart[1] = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Lines/FR")
				.GetComponent<LineRenderer>();
			lineRenderersKart[2] = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Lines/RL")
				.GetComponent<LineRenderer>();
			lineRenderersKart[3] = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Lines/RR")
				.GetComponent<LineRenderer>();
		}

		goTurbo = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/turbo").gameObject;

		Transform t = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD0/Carroceria");
		if (t)
		{
			renderersCarroceria[0] = t.GetComponent<MeshRenderer>();
		}

		t = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD1/Carroceria");

		if (t)
		{
			renderersCarroceria[1] = t.GetComponent<MeshRenderer>();
		}

		t = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD2/Carroceria");

		if (t)
		{
			renderersCarroceria[2] = t.GetComponent<MeshRenderer>();
		}

		particulasCaerAlSuelo = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "ParticulasPolvo")
			.GetComponent<ParticleSystem>();
		particulasCaerAlSuelo.transform.SetParent(transform.Find("RotadorParaAnimacionesCarroceria"));
		particulasCaerAlSuelo.transform.localPosition = Vector3.zero;

		// Swaps only the shader of the LOD0 body's shared material according to the quality
		// setting; because the material is shared, the change reaches every renderer that uses it.
		if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
		{
			string path = "MaterialesCochesLow/Material_low";
			renderersCarroceria[0].sharedMaterial.shader = Resources.Load<Material>(path).shader;
		}
		else
		{
			string path = "MaterialesCochesLow/Material_Normal";
			renderersCarroceria[0].sharedMaterial.shader = Resources.Load<Material>(path).shader;
		}

		// These are kept as the original materials, to be put back after the respawn blink has
		// swapped them out; ResetearCochePhoton restores them.
		miMaterialeAntes = renderersCarroceria[0].sharedMaterial;
		if (renderersRuedas[0] != null)
		{
			materialRuedasAntes = renderersRuedas[0].sharedMaterial;
		}

		// The handler removes itself once the game reaches a racing state with the engine
		// particles prepared.
		GameManager.OnCambioDeEstado += ComprobarSiTengoModificadorAlSalir;

		SetMatricula(datosPiloto.nick, datosPiloto.nombre);

		modeloHielo = GameManager.instance.iceCube;
		helperManoDerVolanteFantasmaOnline =
			transform.Find("RotadorParaAnimacionesCarroceria/Volante/helper-manoDcha");
		helperManoIzqVolanteFantasmaOnline =
			transform.Find("RotadorParaAnimacionesCarroceria/Volante/helper-manoIzda");

		// The cached view ID keys every PartidaSync dictionary lookup below.
		miIdPhoton = photonView.viewID;


		m_controladorCoche = GetComponent<EVP.VehicleController>();

		// Music starts here only on non-master clients with music volume above zero, and only for
		// the local player's car during a waiting race.
		if (Config.volumenMusica > 0 && !PhotonNetwork.isMasterClient)
		{
			if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera ||
			    GameManager.instance.carreraDeEspera)
			{
				if (soyJugador)
				{
					ManagerSonidos.instance.reproduceMusica(GameManager.instance.audioSourceMusica,
						ManagerSonidos.instance.DimeCancionEnFuncionDelCircuito(), 1, 0);
				}
			}
		}

		// Index of this car type in the player's progress. Accessory IDs are built as numCoche *
		// 100 plus the 1-based slot, so car 3, slot 2 gives 302.
		int numCoche = Progreso.PlayerProgreso.instance.NumeroDeCocheConEsteNombre(miTipoDeCoche.ToString());
		Transform tAccesorios = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/Accesorios");
		if (soyJugador)
		{
			for (int i = 0; i < 5; i++)
			{
				int numeroParaChequearSiEstaMontado = (numCoche * 100) + (i + 1);
				if (Progreso.DataController.instance.AccesorioMontadoPorDefecto(numeroParaChequearSiEstaMontado))
				{
					accesoriosAMontar[i] = true;
				}
				else
				{
					accesoriosAMontar[i] = false;
				}

				// When a mounted accessory is a wheel, the wheel set is switched and the tyre
				// types rebuilt before CrearRuedas runs further down.
				if (GameManager.instance.gestorMejoras.DimeSiEsteAccesorioEsUnaRueda(numeroParaChequearSiEstaMontado) &&
				    accesoriosAMontar[i])
				{
					GameManager.instance.gestorMejoras.CambiarRuedasDeAccesorios(miTipoDeCoche, true);
					GameManager.instance.gestorMejoras.CrearTiposDeRueda();
				}
			}
		}
		else if (esDeIA)
		{
			if (PartidaSync.instance.rangosPilotos.ContainsKey(miIdPhoton))
			{
				datosPiloto.rango = PartidaSync.instance.rangosPilotos[miIdPhoton];
			}

			if (PartidaSync.instance.rangosCoche.ContainsKey(miIdPhoton))
			{
				datosPiloto.rangoCoche = PartidaSync.instance.rangosCoche[miIdPhoton];
			}

			if (PartidaSync.instance.particulasDerrapePilotos.ContainsKey(miIdPhoton))
			{
				particulaDerrape = (ControladorParticulasDerrape.TipoParticula) PartidaSync.instance.particulasDerrapePilotos[miIdPhoton];
			}

			if (PartidaSync.instance.cascosPilotos.ContainsKey(miIdPhoton))
			{
				cascoPiloto = PartidaSync.instance.cascosPilotos[miIdPhoton];
			}

			// Each of the five slots is mounted with a chance of 5 + 2 × rank percent.
			// Random.Range(0, 100) returns 0 to 99, so rank 10 gives 25 hits out of 100, and rank
			// 48 or more mounts every slot.
			for (int i = 0; i < 5; i++)
			{
				int numero = Random.Range(0, 100);
				if (5 + (datosPiloto.rango * 2) > numero)
				{
					accesoriosAMontar[i] = true;
				}
				else
				{
					accesoriosAMontar[i] = false;
				}
			}
		}
		else
		{
			if (PartidaSync.instance.rangosPilotos.ContainsKey(miIdPhoton))
			{
				datosPiloto.rango = PartidaSync.instance.rangosPilotos[miIdPhoton];
			}

			if (PartidaSync.instance.rangosCoche.ContainsKey(miIdPhoton))
			{
				datosPiloto.rangoCoche = PartidaSync.instance.rangosCoche[miIdPhoton];
			}

			if (PartidaSync.instance.particulasDerrapePilotos.ContainsKey(miIdPhoton))
			{
				particulaDerrape = (ControladorParticulasDerrape.TipoParticula) PartidaSync.instance.particulasDerrapePilotos[miIdPhoton];
			}

			if (PartidaSync.instance.cascosPilotos.ContainsKey(miIdPhoton))
			{
				cascoPiloto = PartidaSync.instance.cascosPilotos[miIdPhoton];
				// When a synced helmet exists and the pilot already wears a head model, the old
				// model is destroyed. A new helmet for this car's team is then attached to the
				// head bone with zeroed rotation and unit scale.
				if (piloto && piloto.cabezaRara)
				{
					Destroy(piloto.cabezaRara);
					piloto.cabezaRara =
						GameManager.instance.gestorMejoras.DameMiCasco(
							GameManager.instance.gestorMejoras.DimeMiEquipo(miTipoDeCoche), 1, cascoPiloto);
					piloto.cabezaRara.SetActive(true);
					piloto.cabezaRara.transform.parent = piloto.huesoCabeza;
					piloto.cabezaRara.transform.position = piloto.huesoCabeza.position;
					piloto.cabezaRara.transform.localEulerAngles = Vector3.zero;
					piloto.cabezaRara.transform.localScale = new Vector3(1f, 1f, 1f);
				}
			}

			for (int i = 0; i < 5; i++)
			{
				int numero = Random.Range(0, 100);
				if (5 + (datosPiloto.rango * 2) > numero)
				{
					accesoriosAMontar[i] = true;
				}
				else
				{
					accesoriosAMontar[i] = false;
				}
			}
		}
		
		PonerParticulas();
		GameManager.instance.gestorMejoras.personalizarAccesoriosCoche(gameObject, accesoriosAMontar[0],
			accesoriosAMontar[1], accesoriosAMontar[2],
			accesoriosAMontar[3], accesoriosAMontar[4], false);
		// Cars without the soyDelorean flag rebuild their wheels. The flagged car instead replaces
		// every animator clip whose name contains Idle with deloreanIdle, through an override
		// controller.
		if (!soyDelorean)
		{
			StartCoroutine(CrearRuedas());
		}
		else
		{
			var animator = GetComponent<Animator>();
			var aoc = new AnimatorOverrideController(animator.runtimeAnimatorController);
			var anims = new List<KeyValuePair<AnimationClip, AnimationClip>>();
			foreach (AnimationClip clip in aoc.animationClips)
			{
				if (clip.name.Contains("Idle"))
				{
					anims.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, deloreanIdle));
				}
			}

			aoc.ApplyOverrides(anims);
			animator.runtimeAnimatorController = aoc;
		}


		// For two car types the turbo is an accessory. The first uses slot 2 and the second uses
		// slot 1, read from saved progress for the player or from the random flags (index 1 or 0)
		// for other cars. Without the accessory, the first turbo child is centred, the second is
		// hidden, and moverParticulasEscape asks for the exhaust particles to be moved.
		if (miTipoDeCoche == Coches.Bugatti || miTipoDeCoche == Coches.JaguarCoupe)
		{
			int idAccesorioTurbo;
			if (miTipoDeCoche == Coches.Bugatti)
			{
				idAccesorioTurbo = numCoche * 100 + 2;
			}
			else
			{
				idAccesorioTurbo = numCoche * 100 + 1;
			}

			if (soyJugador)
			{
				if (!Progreso.DataController.instance.AccesorioMontadoPorDefecto(idAccesorioTurbo))
				{
					goTurbo.transform.GetChild(0).localPosition = Vector3.zero;
					goTurbo.transform.GetChild(1).gameObject.SetActive(false);
					moverParticulasEscape = true;
				}
			}
			else
			{
				if (miTipoDeCoche == Coches.Bugatti)
				{
					idAccesorioTurbo = 1;
				}
				else
				{
					idAccesorioTurbo = 0;
				}

				if (!accesoriosAMontar[idAccesorioTurbo])
				{
					goTurbo.transform.GetChild(0).localPosition = Vector3.zero;
					goTurbo.transform.GetChild(1).gameObject.SetActive(false);
					moverParticulasEscape = true;
				}
			}
		}
		else if (miTipoDeCoche == Coches.Delorean || miTipoDeCoche == Coches.McLaren)
		{
			int idAccesorioTurbo;
			if (miTipoDeCoche == Coches.Delorean)
			{
				idAccesorioTurbo = numCoche * 100 + 1;
			}
			else
			{
				idAccesorioTurbo = numCoche * 100 + 1;
			}

			if (soyJugador)
			{
				if (!Progreso.DataController.instance.AccesorioMontadoPorDefecto(idAccesorioTurbo))
				{
					if (miTipoDeCoche == Coches.Delorean)
					{
						goTurbo.transform.GetChild(0).localPosition=new Vector3(-0.641f,0.021f,0.044f);
						goTurbo.transform.GetChild(0).localEulerAngles=new Vector3(199,-49,24.7f);
						
						goTurbo.transform.GetChild(1).localPosition =new Vector3(0.5f,0.005f,-0.05f);
						goTurbo.transform.GetChild(1).localEulerAngles=new Vector3(201,37.5f,3.5f);
					}
					else
					{
						
						goTurbo.transform.GetChild(0).localPosition=new Vector3(-0.1f,0.36f,0.11f);
						goTurbo.transform.GetChild(0).localEulerAngles=new Vector3(-180.2f,89.2f,88.3f);
						
						goTurbo.transform.GetChild(1).localPosition =new Vector3(-0.1f,0.36f,-0.1f);
						goTurbo.transform.GetChild(1).localEulerAngles=new Vector3(-180.2f,89.2f,88.3f);
					}
					moverParticulasEscape = true;
				}
			}
			else
			{
				if (miTipoDeCoche == Coches.Bugatti)
				{
					idAccesorioTurbo = 0;
				}
				else
				{
					idAccesorioTurbo = 0;
				}

				if (!accesoriosAMontar[idAccesorioTurbo])
				{
					if (miTipoDeCoche == Coches.Delorean)
					{
						goTurbo.transform.GetChild(0).localPosition=new Vector3(-0.641f,0.021f,0.044f);
						goTurbo.transform.GetChild(0).localEulerAngles=new Vector3(199,-49,24.7f);
						
						goTurbo.transform.GetChild(1).localPosition =new Vector3(0.5f,0.005f,-0.05f);
						goTurbo.transform.GetChild(1).localEulerAngles=new Vector3(201,37.5f,3.5f);
					}
					else
					{
						
						goTurbo.transform.GetChild(0).localPosition=new Vector3(-0.1f,0.36f,0.11f);
						goTurbo.transform.GetChild(0).localEulerAngles=new Vector3(-180.2f,89.2f,88.3f);
						
						goTurbo.transform.GetChild(1).localPosition =new Vector3(-0.1f,0.36f,-0.1f);
						goTurbo.transform.GetChild(1).localEulerAngles=new Vector3(-180.2f,89.2f,88.3f);
					}
					moverParticulasEscape = true;
				}
			}
		}

		// The exhaust particle references are set only by PrepararVariablesDeTurboParado, so this
		// repositioning happens only if that ran before Start; otherwise the references are null
		// and the block is skipped.
		if (moverParticulasEscape && particulasEscapeIzquierdo && particulasEscapeDerecho)
		{
			if (miTipoDeCoche == Coches.Bugatti)
			{
				particulasEscapeIzquierdo.transform.localPosition = new Vector3(0.05f, 1.6f, 0.234f);
				particulasEscapeDerecho.transform.localPosition = new Vector3(-0.05f, 1.6f, 0.234f);
			}
			else if (miTipoDeCoche == Coches.JaguarCoupe)
			{
				particulasEscapeIzquierdo.transform.localPosition = new Vector3(0.124f, 1.839f, 0.33f);
				particulasEscapeDerecho.transform.localPosition = new Vector3(-0.112f, 1.839f, 0.33f);
			}
			else if (miTipoDeCoche == Coches.Delorean)
			{
				particulasEscapeIzquierdo.transform.localPosition = new Vector3(-0.335f, 1.52f, -0.383f);
				particulasEscapeIzquierdo.transform.localEulerAngles = new Vector3(-46.8f, 62, -68.9f);

				particulasEscapeDerecho.transform.localPosition = new Vector3(0.3f, 1.55f, -0.38f);
				particulasEscapeDerecho.transform.localEulerAngles = new Vector3(-45.9f, -65, 80.2f);
			}
			else if (miTipoDeCoche == Coches.McLaren)
			{
				particulasEscapeIzquierdo.transform.localPosition = new Vector3(-0.11f, 1.6f, -0.057f);
				particulasEscapeDerecho.transform.localPosition = new Vector3(0.11f, 1.63f, -0.062f);
			}
		}

		// EscribirDatosCochePhotonEnRed sends nothing while sonidoMotor is unset, so this
		// assignment is what lets the car start serialising.
		sonidoMotor = transform.Find("Audio/Engine").GetComponent<AudioSource>();
		sonidoMotor.Play();

		// Ghost cars hear their horn in 3D, with custom rolloff out to 100 units and little
		// doppler.
		if (esDeFantasma)
		{
			claxonSource.spatialBlend = 1;
			claxonSource.rolloffMode = AudioRolloffMode.Custom;
			claxonSource.maxDistance = 100;
			claxonSource.dopplerLevel = .1f;
		}

		// These synced values are read again for every role, including the player, so the paint
		// call below sees whatever PartidaSync currently holds for this view ID.
		if (PartidaSync.instance.rangosPilotos.ContainsKey(miIdPhoton))
		{
			datosPiloto.rango = PartidaSync.instance.rangosPilotos[miIdPhoton];
		}

		if (PartidaSync.instance.rangosCoche.ContainsKey(miIdPhoton))
		{
			datosPiloto.rangoCoche = PartidaSync.instance.rangosCoche[miIdPhoton];
		}

		if (PartidaSync.instance.particulasDerrapePilotos.ContainsKey(miIdPhoton))
		{
			particulaDerrape = (ControladorParticulasDerrape.TipoParticula) PartidaSync.instance.particulasDerrapePilotos[miIdPhoton];
		}

		if (PartidaSync.instance.cascosPilotos.ContainsKey(miIdPhoton))
		{
			cascoPiloto = PartidaSync.instance.cascosPilotos[miIdPhoton];
			if (piloto && piloto.cabezaRara)
			{
				Destroy(piloto.cabezaRara);
				piloto.cabezaRara =
					GameManager.instance.gestorMejoras.DameMiCasco(
						GameManager.instance.gestorMejoras.DimeMiEquipo(miTipoDeCoche), 1, cascoPiloto);
				piloto.cabezaRara.SetActive(true);
				piloto.cabezaRara.transform.parent = piloto.huesoCabeza;
				piloto.cabezaRara.transform.position = piloto.huesoCabeza.position;
				piloto.cabezaRara.transform.localEulerAngles = Vector3.zero;
				piloto.cabezaRara.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
		
		
		// Paints using the accessory flags and driver rank; SetRango and SetRangoCoche repeat this
		// call when the values change later.
		m_Pintor.PonerMaterialConNumero(accesoriosAMontar,datosPiloto.rango,true);

		// Only the local player keeps the camera viewpoints.
		if (!soyJugador)
		{
			Transform tCamaraView = transform.Find("CameraViews");
			if (tCamaraView)
			{
				Destroy(tCamaraView.gameObject);
			}
		}

		// A networked human ghost gets a floating name tag 3 units up and 0.7 back. All three
		// PartidaSync dictionaries must hold this view ID, since the indexers throw on a missing
		// key.
		if (tipoDeCocheOnline == TipoDeCocheOnline.fantasmaJugador)
		{
			nombreJugadorOnlineEnLaCabeza =
				AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "nombreEnCabezaJugadorFantasma");
			nombreJugadorOnlineEnLaCabeza.transform.SetParent(transform);
			Vector3 pos = Vector3.zero;
			pos.y += 3f;
			pos.z += -.7f;
			nombreJugadorOnlineEnLaCabeza.transform.localPosition = pos;

			infoJugadorFantasmaEnLaCabeza = nombreJugadorOnlineEnLaCabeza.GetComponent<InfoJugadorFantasmaEnLaCabeza>();

			infoJugadorFantasmaEnLaCabeza.nombre = PartidaSync.instance.nombresPilotos[photonView.viewID];
			infoJugadorFantasmaEnLaCabeza.rango = PartidaSync.instance.rangosPilotos[photonView.viewID];
			infoJugadorFantasmaEnLaCabeza.rangoCoche = PartidaSync.instance.rangosCoche[photonView.viewID];
			infoJugadorFantasmaEnLaCabeza.tipoDeCoche = miTipoDeCoche;
			infoJugadorFantasmaEnLaCabeza.Setdatos();
		}

		trail = transform.Find("TrailTurboDePuntos").gameObject;

		particulasAgua = transform.Find("ParticulasAgua").GetComponent<ParticleSystem>();

		// Loaded once so that SetParticulasAparicion can replay it without loading the prefab
		// again.
		if (!particulasDesaparicion)
		{
			particulasDesaparicion = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas",
				"ParticulasDesaparicionPiloto").GetComponent<ParticleSystem>();
		}
	}

	ParticleSystem particulasCaerAlSuelo;

	public void ParticulasCaidaSuelo()
	{
		particulasCaerAlSuelo.Play();
	}

	PintorDeCoche m_pintor;

	/// <summary>
	/// Looks up PintorDeCoche on first access, so callers such as SetRango work even before Start
	/// has run.
	/// </summary>
	public PintorDeCoche m_Pintor
	{
		get
		{
			if (m_pintor == null)
			{
				m_pintor = GetComponent<PintorDeCoche>();
			}

			return m_pintor;
		}
	}

	/// <summary>
	/// Stores the driver rank and repaints the car with it.
	/// </summary>
	public void SetRango(int rango)
	{
		datosPiloto.rango = rango;
		m_Pintor.PonerMaterialConNumero(accesoriosAMontar, datosPiloto.rango,true);
	}
	
	/// <summary>
	/// Stores the car rank and repaints, passing rangoCoche where SetRango passes rango.
	/// </summary>
	public void SetRangoCoche(int rangoCoche)
	{
		datosPiloto.rangoCoche = rangoCoche;
		m_Pintor.PonerMaterialConNumero(accesoriosAMontar, datosPiloto.rangoCoche,true);
	}

	/// <summary>
	/// Shows or hides the speaking indicator for this car on the name tag, the in-race indicators
	/// and the pause screen, each only if present. Nothing changes when the local player has a chat
	/// restriction.
	/// </summary>
	public void ActivarDesactivarVozOnline(bool on)
	{
		if (Progreso.PlayerProgreso.instance.tieneChatRestriction)
		{
			return;
		}

		if (infoJugadorFantasmaEnLaCabeza)
		{
			infoJugadorFantasmaEnLaCabeza.ActivarDesactivarVoz(on);
		}

		if (GameManager.instance.indicadores)
		{
			GameManager.instance.indicadores.PonerQuitarHablando(photonView.viewID, on);
		}

		if (GameManager.instance.pantallaPausa)
		{
			GameManager.instance.pantallaPausa.PonerQuitarHablando(photonView.viewID, on);
		}
	}


	EVP.VehicleController miVehicleController;

	/// <summary>
	/// Prepares audio for a car this client does not own: a looping FX channel, plus a default
	/// channel made 3D with the same falloff Start uses for non-player cars. It may run before
	/// Start, so it creates canalDefault only if it is missing.
	/// </summary>
	public void StartDeCochePhotonNoOwned()
	{
		canalLoop = gameObject.AddComponent<AudioSource>();
		canalLoop.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("FX")[0];
		canalLoop.loop = true;
		canalLoop.playOnAwake = false;
		if (!canalDefault)
		{
			canalDefault = gameObject.AddComponent<AudioSource>();
		}

		canalDefault.spatialBlend = 1;
		canalDefault.rolloffMode = AudioRolloffMode.Linear;
		canalDefault.minDistance = 10;
		canalDefault.maxDistance = 100;
		canalDefault.spread = 40;
		canalDefault.dopplerLevel = 1;
	}

	/// <summary>
	/// Each frame this handles the local player's horn or jump, smoothing and state effects for
	/// replicas, and the plate text. It then runs the standing-start animation for every car.
	/// </summary>
	private void Update()
	{
		if (soyJugador && AccionesJugador.instance.claxon && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnPause && !GameManager.instance.pantallaPausa.pausado)
		{
			int vueltaActual = PartidaSync.instance.datosCoches[photonView.viewID].vueltaActual;
			bool heSaltado = false;
			// One car type replaces the horn with a jump: an upward impulse of 8000, applied at
			// most once per lap and only while grounded and racing. ultimaVueltaQueHeSaltado
			// records the lap, so a second press in the same lap falls back to the horn.
			if (miTipoDeCoche == Coches.KITT && ultimaVueltaQueHeSaltado < vueltaActual && miVehicleController &&
			    miVehicleController.onGround)
			{
				if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera ||
				    GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
				{
					Rigidbody carroRB = transform.GetComponent<Rigidbody>();
					if (carroRB)
					{
						carroRB.AddForce(transform.up * 8000, ForceMode.Impulse);
					}

					ultimaVueltaQueHeSaltado = vueltaActual;
					heSaltado = true;
				}
			}

			if (!heSaltado)
			{
				claxonSource.Play();
				// Other clients learn of the horn through PartidaSync, using this view ID.
				PartidaSync.instance.EnviarClaxonSonando(photonView.viewID);
			}
		}

		if (!photonView.isMine)
		{
			if (tVolanteQueIndicaConfigKart != null)
			{
				tVolanteQueIndicaConfigKart.localRotation = Quaternion.Lerp(tVolanteQueIndicaConfigKart.localRotation,
					rotacionCorrectaVolante, Time.deltaTime * smoothingDelay);
			}

			// A car taken over on this client skips network state handling, but its steering wheel
			// still follows the received rotation.
			if (cocheTakeOverEnClient)
			{
				return;
			}

			RevisarEstadoCoche();
		}

		// Once PartidaSync has any nicks, the plate is refreshed a single time with this view's
		// nick and name, unless an earlier SetMatricula call in Start already succeeded and set
		// the same flag.
		if (!nombreColocadoEnMatricula && PartidaSync.instance.nicksPilotos.Count > 0)
		{
			SetMatricula(PartidaSync.instance.DameNickPiloto(photonView.viewID),
				PartidaSync.instance.DameNombrePiloto(photonView.viewID));
			nombreColocadoEnMatricula = true;
		}

		ProcesarActivarTurboParado();
	}

	Transform matr;

	/// <summary>
	/// Writes the plate text; a null nick or name leaves it untouched. Under the ugm restriction
	/// the shown text is derived from the name instead: exactly Player becomes TK, any other name
	/// is cut to its first five characters (Racing gives Racin), and an empty result becomes TK.
	/// The plate TextMesh is searched in LOD0, then LOD1, then LOD2, and cached in matr.
	/// </summary>
	public void SetMatricula(string nickName, string nombre)
	{
		if (nickName == null || nombre == null)
		{
			return;
		}

		ColisionesCoche cl = GetComponent<ColisionesCoche>();

		if (Progreso.PlayerProgreso.instance.ugmRestriction)
		{
			if (nombre == "Player")
			{
				nickName = "TK";
			}
			else
			{
				nickName = nombre.Substring(0, nombre.Length > 5 ? 5 : nombre.Length);
			}

			if (nickName == "")
			{
				nickName = "TK";
			}
		}

		if (!matr)
		{
			matr = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD0/Matricula/Texto");
		}

		if (!matr)
		{
			matr = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD1/Matricula/Texto");
		}

		if (!matr)
		{
			matr = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/LOD2/Matricula/Texto");
		}

		matr.GetComponent<TextMesh>().text = nickName;

		nombreColocadoEnMatricula = true;
	}

	private IEnumerator EsperarASacarMensaje()
	{
		yield return WaitsForCorutines.dameEspera(2f);
	}

	bool derrapando;
	float tiempoDerrapado;
	float acumuladorDerrapeParaParticulas;
	bool nombreColocadoEnMatricula;
	float contInicio;
	Vector3 posOld;
	int primeraVezQueEntro;
	bool oldSuperTurbo;

	/// <summary>
	/// Drives the drift particles from a value already divided by 100. A value strictly between -7
	/// and 7 counts as drifting; anything else ends a drift in progress. When the wanted particle
	/// type differs from the current one, the old object is destroyed and a new one built, and
	/// COUNT then falls back to standard for later checks.
	/// </summary>
	void HacerDerrape(float valor)
	{
		if (valor > -7 && valor < 7)
		{
			if (!particulasDerrape || particulasDerrape.miTipoDeParticula != particulaDerrape)
			{
				if (particulasDerrape)
				{
					Destroy(particulasDerrape.gameObject);
				}
				
				particulasDerrape = GameManager.instance.gestorMejoras.PonmeLasParticulasDeDerrape(gameObject, particulaDerrape);
				if (particulaDerrape == ControladorParticulasDerrape.TipoParticula.COUNT)
				{
					particulaDerrape = ControladorParticulasDerrape.TipoParticula.standard;
				}
			}
			
			if (!derrapando)
			{
				particulasDerrape.InicioDerrape(soyJugador);
				derrapando = true;
				tiempoDerrapado = Time.time;
				acumuladorDerrapeParaParticulas = 0;
			}

			// Intensity stays below 1 until tiempoMaximoDerrapando seconds have passed, computed
			// as Time.time divided by the end moment. Starting at 10 s with the 4 s cap, at 12 s
			// it is 12 / 14, about 0.86; from 14 s on it is 1.
			if (tiempoDerrapado + tiempoMaximoDerrapando > Time.time)
			{
				acumuladorDerrapeParaParticulas = Time.time / (tiempoDerrapado + tiempoMaximoDerrapando);
			}
			else
			{
				acumuladorDerrapeParaParticulas = 1;
			}

			particulasDerrape.UpdateParticulas(acumuladorDerrapeParaParticulas, valor);
		}
		else
		{
			if (derrapando)
			{
				// Ends the drift with the side taken from the sign of the value, and with the
				// second flag false for cars that PartidaSync marks as AI.
				particulasDerrape.FinDerrape(valor < 0 ? false : true,
					PartidaSync.instance.datosCoches[photonView.viewID].esDeIA == 1 ? false : true);
				derrapando = false;
				tiempoDerrapado = Time.time;
				acumuladorDerrapeParaParticulas = 0;
			}
		}
	}

	/// <summary>
	/// Reloads the horn clip for the given index when it differs from clipDelClaxonDelCocheOnline,
	/// then plays it.
	/// </summary>
	public void ClaxonOnline(int claxon)
	{
		if (clipDelClaxonDelCocheOnline != claxon)
		{
			claxonSource.clip = ManagerSonidos.instance.GetClip(Progreso.DataController.instance.SaberNombreClaxonMontado(claxon));
		}

		claxonSource.Play();
	}

	/// <summary>
	/// On replicas, each physics step applies the received drift, super-turbo trail and transforms,
	/// then eases the Rigidbody toward the received rotation and velocities. primeraVezQueEntro
	/// counts these steps: under 150 the transforms snap to the received values, under 300 they use
	/// the fast lerp, and after that normal smoothing applies unless super turbo is on.
	/// </summary>
	public void FixedUpdate()
	{
		// Stops the looping appearance smoke once a pilot has been assigned; hanDejadoDeEmitir
		// makes sure this happens only once.
		if (piloto && particulasDesaparicionInfinitas && !hanDejadoDeEmitir)
		{
			particulasDesaparicionInfinitas.Stop();
			hanDejadoDeEmitir = true;
		}

		if (!photonView.isMine)
		{
			bool noTurbo = false;
			// A missing PartidaSync entry throws here and is swallowed. That step then has no
			// drift update, and noTurbo stays false even during the first 300 steps.
			try
			{
				HacerDerrape(PartidaSync.instance.datosCoches[photonView.viewID].derrape / 100f);
				bool superturboOnline = PartidaSync.instance.datosCoches[photonView.viewID].campoAuxiliar == 2;
				noTurbo = superturboOnline || primeraVezQueEntro < 300;
				if (superturboOnline != oldSuperTurbo)
				{
					SetTrailTurbo(superturboOnline);
					oldSuperTurbo = superturboOnline;
				}
			}
			catch
			{
			}

			primeraVezQueEntro++;

			ActualizarTransformSegunRed(transform, posJugadorCorrecta, rotCocheCorrecta, true, noTurbo, false, this,
				primeraVezQueEntro < 150);

			// Wheels are interpolated in local space; the rear wheels pass ruedaTrasera, so their
			// steering angles are zeroed.
			if (!soyDelorean)
			{
				if (contInicio < 2 && GameManager.instance.estadoActualDelJuego !=
				    GameManager.estadosDelJuego.IniciandoCarrera && GameManager.instance.estadoActualDelJuego !=
				    GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera)
				{
					contInicio += Time.deltaTime;
				}

				ActualizarTransformSegunRed(tRuedaVisualFR, posRuedaFRCorrecta, rotRuedaFRCorrecta, false, noTurbo,
					true, this, primeraVezQueEntro < 150);
				ActualizarTransformSegunRed(tRuedaVisualFL, posRuedaFLCorrecta, rotRuedaFLCorrecta, false, noTurbo,
					true, this, primeraVezQueEntro < 150);
				ActualizarTransformSegunRed(tRuedaVisualRR, posRuedaRRCorrecta, rotRuedaRRCorrecta, false, noTurbo,
					true, this, primeraVezQueEntro < 150, true);
				ActualizarTransformSegunRed(tRuedaVisualRL, posRuedaRLCorrecta, rotRuedaRLCorrecta, false, noTurbo,
					true, this, primeraVezQueEntro < 150, true);
			}

			// Rigidbody blending uses the smoothingDelay × step factor; with a 0.02 s step, 20% of
			// the gap closes each step.
			miRigidBody.velocity = Vector3.Lerp(miRigidBody.velocity, velocidadCorrectaRB, Time.deltaTime * smoothingDelay);
			miRigidBody.rotation = Quaternion.Lerp(miRigidBody.rotation, rotacionCorrectaRB, Time.deltaTime * smoothingDelay);
			miRigidBody.angularVelocity = Vector3.Lerp(miRigidBody.angularVelocity, velocidadAngularCorrectaRB, Time.deltaTime * smoothingDelay);

			// Any ice block left over from the frozen state is removed once the synced state is
			// anything else.
			if (estadoCocheActual != ColisionesCoche.EstadoVehiculo.congelado)
			{
				if (bloqueDeHielo)
				{
					Destroy(bloqueDeHielo);
				}
			}
		}

		// Ghost engine audio copies the volume and pitch received from the owner, which travel as
		// hundredths.
		if (tipoDeCocheOnline == TipoDeCocheOnline.fantasmaIA || tipoDeCocheOnline == TipoDeCocheOnline.fantasmaJugador)
		{
			sonidoMotor.volume = volumenSegunRed;
			sonidoMotor.pitch = pitchSegunRed;
		}
	}

	bool hanDejadoDeEmitir;
	float volumenSegunRed;
	float pitchSegunRed;

	/// <summary>
	/// On non-master clients the new car starts inactive and is registered in PartidaSync by view
	/// ID, replacing any earlier entry with the same ID.
	/// </summary>
	public override void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		if (!PhotonNetwork.isMasterClient)
		{
			miConfigKart = GetComponent<ConfiguracionKart>();
			transform.gameObject.SetActive(false);
			if (PartidaSync.instance.cochesInstanciadosPorPhoton.ContainsKey(photonView.viewID))
			{
				PartidaSync.instance.cochesInstanciadosPorPhoton[photonView.viewID] = this;
			}
			else
			{
				PartidaSync.instance.cochesInstanciadosPorPhoton.Add(photonView.viewID, this);
			}
		}
	}

	/// <summary>
	/// The infinite smoke is detached from the car when created, so it does not go away with the
	/// car and is destroyed here instead.
	/// </summary>
	void OnDestroy()
	{
		if (particulasDesaparicionInfinitas)
		{
			Destroy(particulasDesaparicionInfinitas);
		}
	}

	/// <summary>
	/// Fields are written in a strict order that LeerDatosCochePhotonDeRed reads back one by one:
	/// position, rotation, start charge, engine volume and pitch, then four wheel positions and
	/// four wheel rotations unless soyDelorean. Next come the Rigidbody rotation, velocity and
	/// angular velocity, the mode, the controls (not for AI), the vehicle state and turbo flag, and
	/// the steering wheel rotation. Changing one side only shifts every later field on the other.
	/// </summary>
	private void EscribirDatosCochePhotonEnRed(PhotonStream stream, PhotonMessageInfo info)
	{
		if (!sonidoMotor)
		{
			return;
		}

		TipoCochePhotonParaEscritura tipoParaEscritura = TipoCochePhotonParaEscritura.desconocido;

		// The master client serialises its own player, its AI cars and rival cars without
		// ConfiguracionKart; any other client only ever serialises its player car.
		if (PhotonNetwork.isMasterClient)
		{
			if (miConfigKart == null)
			{
				tipoParaEscritura = TipoCochePhotonParaEscritura.CocheParaRivalOnline;
			}
			else if (miConfigKart.soyJugador)
			{
				tipoParaEscritura = TipoCochePhotonParaEscritura.Jugador;
			}
			else
			{
				tipoParaEscritura = TipoCochePhotonParaEscritura.IA;
			}
		}
		else
		{
			tipoParaEscritura = TipoCochePhotonParaEscritura.Jugador;
		}

		stream.SendNext(transform.position);
		stream.SendNext(transform.rotation);

		stream.SendNext(acumulacionParaTurboSalida);

		// Encoded as hundredths in an int: a volume of 0.456 becomes 45 and is read back as 0.45.
		int volumenMotorEnRed = (int) (sonidoMotor.volume * 100);
		int pitchMotorEnRed = (int) (sonidoMotor.pitch * 100);

		stream.SendNext(volumenMotorEnRed);
		stream.SendNext(pitchMotorEnRed);

		if (!soyDelorean)
		{
			// The wheel setup may not have run yet when serialisation starts. CrearRuedas finds
			// the four wheels before its first yield, so the sends below already see them.
			if (tRuedaVisualRL == null)
			{
				StartCoroutine(CrearRuedas());
			}

			stream.SendNext(tRuedaVisualFR.localPosition);
			stream.SendNext(tRuedaVisualFL.localPosition);
			// While the race is starting, the rear pivot positions are sent in place of the rear
			// wheels' own positions. The reader discards all four wheel positions whenever the
			// start charge is above zero.
			if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera ||
			    GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera)
			{
				stream.SendNext(tPivotRuedaVisualRR.localPosition);
				stream.SendNext(tPivotRuedaVisualRL.localPosition);
			}
			else
			{
				stream.SendNext(tRuedaVisualRR.localPosition);
				stream.SendNext(tRuedaVisualRL.localPosition);
			}

			stream.SendNext(tRuedaVisualFR.localRotation);
			stream.SendNext(tRuedaVisualFL.localRotation);
			stream.SendNext(tRuedaVisualRR.localRotation);
			stream.SendNext(tRuedaVisualRL.localRotation);
		}

		if (miRigidBody == null)
		{
			miRigidBody = transform.GetComponent<Rigidbody>();
		}

		stream.SendNext(miRigidBody.rotation);
		stream.SendNext(miRigidBody.velocity);
		stream.SendNext(miRigidBody.angularVelocity);

		// For the mode field, rival cars send 1 and AI cars send 3 (primeraPersona and IA);
		// players send the camera type.
		switch (tipoParaEscritura)
		{
			case TipoCochePhotonParaEscritura.CocheParaRivalOnline:
				stream.SendNext(1);
				break;

			case TipoCochePhotonParaEscritura.IA:
				stream.SendNext(3);
				break;

			case TipoCochePhotonParaEscritura.Jugador:
				stream.SendNext((int) GameManager.instance.tipoCamara);
				break;
		}

		// AI cars write no controls field, matching the reader, which skips it when the mode is
		// IA. Players send the rig's VR control type, or 2 when there is no rig.
		switch (tipoParaEscritura)
		{
			case TipoCochePhotonParaEscritura.CocheParaRivalOnline:
				stream.SendNext(1);
				break;

			case TipoCochePhotonParaEscritura.Jugador:
				int auxi = 2;
				if (GameManager.instance.playerGenerico)
				{
					auxi = (int) GameManager.instance.playerGenerico.tipoControlesVR;
				}

				stream.SendNext(auxi);
				break;
		}

		// The vehicle state and turbo flag come from the car's own ColisionesCoche for AI cars and
		// from the local player's kart for players; for rival cars they are fixed at 0 and false.
		switch (tipoParaEscritura)
		{
			case TipoCochePhotonParaEscritura.CocheParaRivalOnline:
				stream.SendNext(0);
				stream.SendNext(false);
				break;

			case TipoCochePhotonParaEscritura.IA:
				stream.SendNext((int) miConfigKart.miColisionesCoche.EstadoActualVehiculo);
				stream.SendNext(miConfigKart.miColisionesCoche.estoyEnTurbo);
				break;

			case TipoCochePhotonParaEscritura.Jugador:
				int auxi = 0;
				bool turboAux = false;
				if (GameManager.instance.configKartJugador)
				{
					auxi = ((int) GameManager.instance.configKartJugador.miColisionesCoche.EstadoActualVehiculo);
					turboAux = GameManager.instance.configKartJugador.miColisionesCoche.estoyEnTurbo;
				}
				else
				{
					auxi = 0;
				}

				stream.SendNext(auxi);
				stream.SendNext(turboAux);
				break;
		}

		// Only players send a real steering rotation, taken from the god-view visual wheel when
		// hand tracking exists; every other case sends identity.
		switch (tipoParaEscritura)
		{
			case TipoCochePhotonParaEscritura.CocheParaRivalOnline:
				stream.SendNext(Quaternion.identity);
				break;

			case TipoCochePhotonParaEscritura.IA:
				stream.SendNext(Quaternion.identity);
				break;

			case TipoCochePhotonParaEscritura.Jugador:
				if (GameManager.instance.movimientoManos)
				{
					stream.SendNext(GameManager.instance.movimientoManos.tVolanteVisualDios.localRotation);
				}
				else
				{
					stream.SendNext(Quaternion.identity);
				}

				break;
		}
	}


	/// <summary>
	/// Reads in exactly the writer's order and only stores the targets; FixedUpdate, Update and
	/// RevisarEstadoCoche apply them.
	/// </summary>
	private void LeerDatosCochePhotonDeRed(PhotonStream stream, PhotonMessageInfo info)
	{
		posJugadorCorrecta = (Vector3) stream.ReceiveNext();
		rotCocheCorrecta = (Quaternion) stream.ReceiveNext();

		acumulacionParaTurboSalida = (float)stream.ReceiveNext();

		int volumenMotorEnRed = (int) stream.ReceiveNext();
		int pitchMotorEnRed = (int) stream.ReceiveNext();

		volumenSegunRed = (float) volumenMotorEnRed / 100;
		pitchSegunRed = (float) pitchMotorEnRed / 100;

		if (!soyDelorean)
		{
			// While the start charge is above zero, the four wheel positions are read and thrown
			// away, so the previous targets stay in place. They must still be read to keep the
			// stream aligned.
			if (acumulacionParaTurboSalida > 0)
			{
				//Posiciones no hay interpolación
				stream.ReceiveNext();
				stream.ReceiveNext();
				stream.ReceiveNext();
				stream.ReceiveNext();
			}
			else
			{
				posRuedaFRCorrecta = (Vector3) stream.ReceiveNext();
				posRuedaFLCorrecta = (Vector3) stream.ReceiveNext();
				posRuedaRRCorrecta = (Vector3) stream.ReceiveNext();
				posRuedaRLCorrecta = (Vector3) stream.ReceiveNext();
			}


			//Rotaciones
			rotRuedaFRCorrecta = (Quaternion) stream.ReceiveNext();
			rotRuedaFLCorrecta = (Quaternion) stream.ReceiveNext();
			rotRuedaRRCorrecta = (Quaternion) stream.ReceiveNext();
			rotRuedaRLCorrecta = (Quaternion) stream.ReceiveNext();
		}


		rotacionCorrectaRB = (Quaternion) stream.ReceiveNext();
		velocidadCorrectaRB = (Vector3) stream.ReceiveNext();
		velocidadAngularCorrectaRB = (Vector3) stream.ReceiveNext();

		modoDeJuego = (ModoDeJuegoCoche) ((int) stream.ReceiveNext());

		// An IA mode means the writer sent no controls field, so nothing is read for it.
		if (modoDeJuego != ModoDeJuegoCoche.IA)
		{
			tipoControles = (TipoControles) ((int) stream.ReceiveNext());
		}

		estadoCocheSegunRed = (ColisionesCoche.EstadoVehiculo) ((int) stream.ReceiveNext());
		estoyEnTurboSegunRed = (bool) stream.ReceiveNext();

		rotacionCorrectaVolante = (Quaternion) stream.ReceiveNext();
	}

	/// <summary>
	/// PUN calls this on the owner to write, and on every other client to read, for each update of
	/// this view.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			EscribirDatosCochePhotonEnRed(stream, info);
		}
		else
		{
			LeerDatosCochePhotonDeRed(stream, info);
		}
	}

	/// <summary>
	/// Turns the received turbo flag and vehicle state into local effects on replicas, acting only
	/// on changes. Turbo switching on plays one of two turbo sounds (Random.Range(1, 3) gives 1 or
	/// 2) and shows the flame object. If PartidaSync has no data for this car, the method returns
	/// before the state check, and since estadoCocheActual is unchanged the same transition is
	/// tried again next frame.
	/// </summary>
	private void RevisarEstadoCoche()
	{
		if (estoyEnTurboActual != estoyEnTurboSegunRed)
		{
			if (!estoyEnTurboActual)
			{
				ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault,
					"sonidoTurbo0" + Random.Range(1, 3).ToString(), 1, 0, false, soyJugador);
				goTurbo.SetActive(true);
			}
			else
			{
				goTurbo.SetActive(false);
			}

			estoyEnTurboActual = estoyEnTurboSegunRed;
		}

		if (!finCarrera)
		{
			try
			{
				posicion = PartidaSync.instance.datosCoches[photonView.viewID].posicion;
			}
			catch
			{
				return;
			}
		}


		// normal restores the car. amartillado flattens it to 0.1 height, spawns the first
		// power-up particles and hides the wheels and remote hands. congelado adds an ice block.
		// invencible and respawn move the colliders to the invisible layer and start the blink.
		// maxi doubles the scale and mini halves it. Every state except amartillado, maxi and mini
		// first calls ResetearCochePhoton, so effects from the previous state do not stack.
		if (estadoCocheActual != estadoCocheSegunRed)
		{
			estadoCocheActual = estadoCocheSegunRed;
			switch (estadoCocheActual)
			{
				case ColisionesCoche.EstadoVehiculo.normal:
					piloto.ChafarPiloto(false);
					ResetearCochePhoton();
					break;
				case ColisionesCoche.EstadoVehiculo.amartillado:
					string cadenaSonido;
					// A randomSonido of -1 lets this pick one of three hammer sounds (1 to 3); any
					// other value forces that number.
					if (ManagerSonidos.instance.randomSonido == -1)
					{
						cadenaSonido = "sonidoGolpeadoPorMartillo0" + Random.Range(1, 4).ToString();
					}
					else
					{
						cadenaSonido = "sonidoGolpeadoPorMartillo0" + ManagerSonidos.instance.randomSonido;
					}

					ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault, cadenaSonido, 1, 0, false,
						soyJugador);

					Vector3 escala = transform.localScale;
					escala.y = 0.1f;
					transform.localScale = escala;

					Instantiate(GameManager.instance.particulasPowerUps[0], transform.position,
						Quaternion.Euler(Vector3.right * -90));

					ConfiguracionKart.ApagarEncenderRenderersRuedasCoche(lineRenderersKart, renderersRuedas, soyDelorean, soyKart, false);


					piloto.ChafarPiloto(true);

					if (piloto.tManoRemotaDcha)
					{
						piloto.tManoRemotaDcha.gameObject.SetActive(false);
					}

					if (piloto.tManoRemotaIzda)
					{
						piloto.tManoRemotaIzda.gameObject.SetActive(false);
					}

					break;
				case ColisionesCoche.EstadoVehiculo.congelado:

					piloto.ChafarPiloto(false);
					ResetearCochePhoton();
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault,
						"SonidoCongelarseCochePorHielo+HieloDeslizando(2.5 segundos)", 1, 0, false, soyJugador);

					// Only one ice block exists at a time; it is removed again by
					// ResetearCochePhoton, or by FixedUpdate once the state is no longer
					// congelado.
					if (!bloqueDeHielo)
					{
						GameObject bloqueDeHie = Instantiate(modeloHielo, transform.position, Quaternion.identity);
						bloqueDeHielo = bloqueDeHie;
						bloqueDeHie.name = "iceCube";
						bloqueDeHie.transform.SetParent(transform);
						bloqueDeHie.transform.localEulerAngles = new Vector3(0, 0f, 0);

						bloqueDeHie.transform.localScale = new Vector3(4f, 2.145f, 5.42f);

						bloqueDeHie.GetComponent<BoxCollider>().enabled = true;
						transform.position = transform.position + new Vector3(0, 0.1f, 0);
						bloqueDeHie.transform.localPosition = new Vector3(0, 0.55f, 0f);
					}

					break;
				case ColisionesCoche.EstadoVehiculo.invencible:

					piloto.ChafarPiloto(false);
					ResetearCochePhoton();
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault, "sonidoRespawn", 1, 0, false,
						soyJugador);

					for (int i = 0; i < collidersCoche.Count; i++)
					{
						collidersCoche[i].layer = GameManager.instance.numLayerCocheInvisible;
					}


					corutinaParpadeoRespawn = StartCoroutine(
						ColisionesCoche.CambiarMaterialesCocheEnRespawn(renderersCarroceria, renderersRuedas, 0,
							miMaterialeAntes, materialRuedasAntes, true));
					break;


				case ColisionesCoche.EstadoVehiculo.respawn:
					piloto.ChafarPiloto(false);
					ResetearCochePhoton();
					if (Debugs.logs)
					{
						Debug.Log("*** Coche photon RECIBE RESPAWN!");
					}

					ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault, "sonidoRespawn", 1, 0, false,
						soyJugador);
					for (int i = 0; i < collidersCoche.Count; i++)
					{
						collidersCoche[i].layer = GameManager.instance.numLayerCocheInvisible;
					}


					corutinaParpadeoRespawn = StartCoroutine(
						ColisionesCoche.CambiarMaterialesCocheEnRespawn(renderersCarroceria, renderersRuedas, 0,
							miMaterialeAntes, materialRuedasAntes, true));
					break;
				case ColisionesCoche.EstadoVehiculo.maxi:
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault, "Maxi_ON", 1, 0, false, soyJugador);
					transform.localScale = Vector3.one * 2;
					break;
				case ColisionesCoche.EstadoVehiculo.mini:
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault, "Mini_ON", 1, 0, false, soyJugador);
					transform.localScale = Vector3.one * 0.5f;
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Undoes every state effect: unit scale, wheels and hands shown, ice removed, blink stopped,
	/// materials restored, counters reset and flame hidden. The layer order matters. All colliders
	/// go back to the car layer first, then the chassis collider, which Start also added to
	/// collidersCoche, is moved to the online ghost layer, so that last assignment wins.
	/// </summary>
	private void ResetearCochePhoton()
	{
		transform.localScale = Vector3.one;
		ConfiguracionKart.ApagarEncenderRenderersRuedasCoche(lineRenderersKart, renderersRuedas, soyDelorean, soyKart, true);

		for (int i = 0; i < collidersCoche.Count; i++)
		{
			collidersCoche[i].layer = GameManager.instance.numLayerCoche;
		}

		colliderDelChasis.gameObject.layer = GameManager.instance.numLayerColliderFantasmaOnline;

		if (piloto.tManoRemotaDcha)
		{
			piloto.tManoRemotaDcha.gameObject.SetActive(true);
		}

		if (piloto.tManoRemotaIzda)
		{
			piloto.tManoRemotaIzda.gameObject.SetActive(true);
		}

		if (bloqueDeHielo)
		{
			Destroy(bloqueDeHielo.gameObject);
		}

		// Stopping the blink part-way could leave the swapped materials on, so the saved originals
		// are put back explicitly.
		if (corutinaParpadeoRespawn != null)
		{
			StopCoroutine(corutinaParpadeoRespawn);

			for (int i = 0; i < renderersCarroceria.Length; i++)
			{
				if (renderersCarroceria[i] != null)
				{
					renderersCarroceria[i].sharedMaterial = miMaterialeAntes;
				}
			}

			if (renderersRuedas[0] != null)
			{
				for (int i = 0; i < renderersRuedas.Length; i++)
				{
					renderersRuedas[i].sharedMaterial = materialRuedasAntes;
				}
			}
		}

		ColisionesCoche comprobarSiTengoAlgunaCosa = GetComponent<ColisionesCoche>();
		if (comprobarSiTengoAlgunaCosa)
		{
			comprobarSiTengoAlgunaCosa.ResetearEstadisticasVehiculoYContadores();
		}

		goTurbo.SetActive(false);
	}

	/// <summary>
	/// Moves a transform toward network values. With primeraVezQueEntro it snaps at once. Otherwise
	/// the position uses the fast lerp (Δt × 2 × 10) when teleport is set, snaps when more than 20
	/// units away, and uses the slow lerp (Δt × 2) in all other cases. With a 0.02 s step that
	/// closes 40% or 4% of the gap per call. Non-wheel rotations lerp with Δt × 4.
	/// </summary>
	public static void ActualizarTransformSegunRed(Transform tQueActualizar, Vector3 posicionDeRed, Quaternion rotacionDeRed, bool espacioGlobal = true,
		bool teleport = false, bool esRueda = false, CochePhoton coche = null, bool primeraVezQueEntro = false, bool ruedaTrasera = false)
	{
		if (primeraVezQueEntro)
		{
			if (espacioGlobal)
			{
				tQueActualizar.position = posicionDeRed;
				tQueActualizar.rotation = rotacionDeRed;
				return;
			}

			tQueActualizar.localPosition = posicionDeRed;
			tQueActualizar.localRotation = rotacionDeRed;
			return;
		}

		const float kDistanciaTeleport = 20f;
		const float dinamica = 2f; //2.0
		float rotacion = 4f; //4.0
		if (espacioGlobal)
		{
			if (teleport)
			{
				tQueActualizar.position = Vector3.Lerp(tQueActualizar.position, posicionDeRed, Time.deltaTime * dinamica * smoothingDelay);
			}
			else if (Vector3.Distance(tQueActualizar.position, posicionDeRed) > kDistanciaTeleport)
			{
				tQueActualizar.position = posicionDeRed;
			}
			else
			{
				tQueActualizar.position = Vector3.Lerp(tQueActualizar.position, posicionDeRed, Time.deltaTime * dinamica);
			}

			tQueActualizar.rotation = Quaternion.Lerp(tQueActualizar.rotation, rotacionDeRed, Time.deltaTime * rotacion);
			return;
		}


		if (teleport)
		{
			tQueActualizar.localPosition = Vector3.Lerp(tQueActualizar.localPosition, posicionDeRed, Time.deltaTime * dinamica * smoothingDelay);
		}
		else if (Vector3.Distance(tQueActualizar.position, posicionDeRed) > kDistanciaTeleport)
		{
			tQueActualizar.localPosition = posicionDeRed;
		}
		else
		{
			tQueActualizar.localPosition = Vector3.Lerp(tQueActualizar.localPosition, posicionDeRed, Time.deltaTime * dinamica);
		}


		// Wheels take only steering yaw and roll from the network (both zero for rear wheels) and
		// spin their first child locally. The shared xLerpRuedaOnline grows by half the car's
		// local forward speed per call, so at 20 units per second it adds 10 degrees, and each of
		// the four wheel calls in a step adds it again.
		if (esRueda)
		{
			float gradoY = 0;
			float gradoZ = 0;
			if (!ruedaTrasera)
			{
				gradoY = rotacionDeRed.eulerAngles.y;
				gradoZ = rotacionDeRed.eulerAngles.z;
			}

			tQueActualizar.localEulerAngles = new Vector3(0, gradoY, gradoZ);
			rotacion *= smoothingDelay;
			if (!coche)
			{
				return;
			}

			coche.xLerpRuedaOnline += (coche.transform.InverseTransformDirection(coche.miRigidBody.velocity).z / 2);
			tQueActualizar.GetChild(0).localEulerAngles = new Vector3(coche.xLerpRuedaOnline, 0, 0);
		}
		else
		{
			tQueActualizar.localRotation = Quaternion.Lerp(tQueActualizar.localRotation, rotacionDeRed, Time.deltaTime * rotacion);
		}
	}

	/// <summary>
	/// Accumulated spin angle in degrees for the replica wheels, shared by all four wheels of this
	/// car.
	/// </summary>
	[HideInInspector] public float xLerpRuedaOnline;

	/// <summary>
	/// RPC names are method names passed as strings, so each constant must match its [PunRPC]
	/// method's name exactly, or PUN cannot find the target.
	/// </summary>
	const string RPC_BichoRaro = "EventoTriggerRaroBichoVuelta";

	/// <summary>
	/// Sent to all clients including this one, so every client, the sender too, queues the same
	/// bichoRaro event.
	/// </summary>
	public void EnviarEventoActivarTriggerBichoRaro()
	{
		photonView.RPC(RPC_BichoRaro, PhotonTargets.All, photonView.viewID);
	}

	[PunRPC]
	private void EventoTriggerRaroBichoVuelta(int idPhotonCoche)
	{
		if (Debugs.logs)
		{
			Debug.Log("*** Evento RPC trigger bicho raro recibido!");
		}

		EventosEspecialesManager.EventoEspecial ev = new EventosEspecialesManager.EventoEspecial();

		ev.tipo = EventosEspecialesManager.TipoEvento.bichoRaro;

		EventosEspecialesManager.instance.NuevoEvento(ev);
	}

	const string RPC_Misil = "EventoPowerupTipoMisil";

	public void EnviarEventoMisil(int idCocheObjetivo, Powerup.TipoPowerup tipoBazoka, Vector3 posicion,
		Quaternion rotacionLanzamiento)
	{
		StartCoroutine(EnviarEventoMisilCor(idCocheObjetivo, tipoBazoka, posicion, rotacionLanzamiento));
	}

	/// <summary>
	/// The coroutine sends the RPC before its first yield, so the send happens inside the
	/// StartCoroutine call, in the calling frame.
	/// </summary>
	private IEnumerator EnviarEventoMisilCor(int idCocheObjetivo, Powerup.TipoPowerup tipoBazoka, Vector3 posicion,
		Quaternion rotacionLanzamiento)
	{
		photonView.RPC(RPC_Misil, PhotonTargets.All, photonView.viewID, idCocheObjetivo, tipoBazoka,
			posicion, rotacionLanzamiento);
		yield return null;
	}

	/// <summary>
	/// Runs on every client. The event carries the launcher and target IDs, the power-up type and
	/// the launch pose for EventosEspecialesManager to act on; tim records the arrival time.
	/// </summary>
	[PunRPC]
	private void EventoPowerupTipoMisil(int idPhotonCoche, int idPhotonObjetivo, Powerup.TipoPowerup tipoBazoka,
		Vector3 posicionLanzamiento, Quaternion rotacionLanzamiento)
	{
		tim = Time.time;
		EventosEspecialesManager.EventoEspecial ev = new EventosEspecialesManager.EventoEspecial();

		ev.tipo = EventosEspecialesManager.TipoEvento.powerupMisil;
		ev.idPhotonCocheLanzador = idPhotonCoche;
		ev.idPhotonObjetivo = idPhotonObjetivo;
		ev.tipoPowerup = tipoBazoka;
		ev.posicionLanzamiento = posicionLanzamiento;
		ev.rotacionLanzamiento = rotacionLanzamiento;

		EventosEspecialesManager.instance.NuevoEvento(ev);
	}

	const string RPC_Martillo = "EventoPowerupTipoMartillo";

	public enum TipoEventoMartillo
	{
		jugadorAgarraConVR,
		jugadorUsaConBotonAuto,
		IA
	}

	public void EnviarEventoMartillo(int idPhotonPiloto, Powerup.TipoPowerup tipoPowerup,
		MovimientoManos.ManoQueAgarraPowerup manoQueAgarraPwUp, TipoEventoMartillo tipoEventoMartillo)
	{
		StartCoroutine(EnviarEventoMartilloCor(idPhotonPiloto, tipoPowerup, manoQueAgarraPwUp, tipoEventoMartillo));
	}

	private IEnumerator EnviarEventoMartilloCor(int idPhotonPiloto, Powerup.TipoPowerup tipoPowerup,
		MovimientoManos.ManoQueAgarraPowerup manoQueAgarraPwUp, TipoEventoMartillo tipoEventoMartillo)
	{
		photonView.RPC(RPC_Martillo, PhotonTargets.All, idPhotonPiloto, tipoPowerup, manoQueAgarraPwUp,
			tipoEventoMartillo);
		yield return null;
	}

	/// <summary>
	/// The launcher ID is this view's ID on the receiving client, while the pilot ID comes from the
	/// sender; the kart configuration and online car type are the receiver's copies.
	/// </summary>
	[PunRPC]
	private void EventoPowerupTipoMartillo(int idPhotonPiloto, Powerup.TipoPowerup tipoPowerup,
		MovimientoManos.ManoQueAgarraPowerup manoQueAgarraPwUp, TipoEventoMartillo tipoEventoMartillo)
	{
		EventosEspecialesManager.EventoEspecial ev = new EventosEspecialesManager.EventoEspecial();
		ev.tipo = EventosEspecialesManager.TipoEvento.powerupMartillo;
		ev.idPhotonCocheLanzador = photonView.viewID;
		ev.idPhotonPilotoCocheLanzador = idPhotonPiloto;
		ev.tipoPowerup = tipoPowerup;
		ev.manoQueAgarraPowerup = manoQueAgarraPwUp;
		ev.tipoDeCocheOnlineLanzador = tipoDeCocheOnline;
		ev.configKartLanzador = miConfigKart;
		ev.tipoEventoMartillo = tipoEventoMartillo;

		EventosEspecialesManager.instance.NuevoEvento(ev);
	}

	const string RPC_Lanzar = "EventoPowerupTipoLanzar";

	public void EnviarEventoLanzarPowerup(Powerup.TipoPowerup tipoPowerup, Vector3 fuerza, Vector3 posicion,
		Quaternion rotacion)
	{
		StartCoroutine(EnviarEventoLanzarPowerupCor(tipoPowerup, fuerza, posicion, rotacion));
	}

	private IEnumerator EnviarEventoLanzarPowerupCor(Powerup.TipoPowerup tipoPowerup, Vector3 fuerza, Vector3 posicion,
		Quaternion rotacion)
	{
		photonView.RPC(RPC_Lanzar, PhotonTargets.All, photonView.viewID, tipoPowerup, fuerza, posicion,
			rotacion);
		// Flushes the queued RPC at once instead of waiting for the next regular send.
		PhotonNetwork.SendOutgoingCommands();
		yield return null;
	}

	/// <summary>
	/// Also packs this car's chassis collider and current velocity, as seen on the receiving
	/// client, for the thrown power-up; the Rigidbody is fetched here in case Start has not run
	/// yet.
	/// </summary>
	[PunRPC]
	private void EventoPowerupTipoLanzar(int idPhotonCoche, Powerup.TipoPowerup tipoPowerup, Vector3 vectorFuerza,
		Vector3 posicionLanzamiento, Quaternion rotacionLanzamiento)
	{
		EventosEspecialesManager.EventoEspecial ev = new EventosEspecialesManager.EventoEspecial();

		ev.tipo = EventosEspecialesManager.TipoEvento.powerupLanzar;
		ev.idPhotonCocheLanzador = idPhotonCoche;
		ev.tipoPowerup = tipoPowerup;
		ev.vectorFuerza = vectorFuerza;
		ev.posicionLanzamiento = posicionLanzamiento;
		ev.rotacionLanzamiento = rotacionLanzamiento;
		ev.colliderDelChasisCocheLanzador = colliderDelChasis;

		if (!miRigidBody)
		{
			miRigidBody = GetComponent<Rigidbody>();
		}

		ev.velocityRigidBodyCocheLanzador = miRigidBody.velocity;
		ev.tipoDeCocheOnlineLanzador = tipoDeCocheOnline;
		ev.configKartLanzador = transform.GetComponent<ConfiguracionKart>();

		EventosEspecialesManager.instance.NuevoEvento(ev);
	}


	const string RPC_MonoNube = "EventoPowerupMonoNube";

	/// <summary>
	/// One power-up type goes only to the other clients, so the sender does not receive its own
	/// effect; every other type reaches every client, including the sender.
	/// </summary>
	public void EnviarEventoMonoNube(int idCocheLanzador, int idCocheObjetivo, Powerup.TipoPowerup tipoMonoNube,
		Vector3 posicion)
	{
		PhotonTargets target = PhotonTargets.All;
		if (tipoMonoNube == Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
		{
			target = PhotonTargets.Others;
		}

		photonView.RPC(RPC_MonoNube, target, photonView.viewID, idCocheLanzador, idCocheObjetivo, tipoMonoNube,
			posicion);
	}

	[PunRPC]
	private void EventoPowerupMonoNube(int idPhotonCoche, int idCocheLanzador, int idPhotonObjetivo,
		Powerup.TipoPowerup tipoMonoNube, Vector3 posicionLanzamiento)
	{
		EventosEspecialesManager.EventoEspecial ev = new EventosEspecialesManager.EventoEspecial();

		ev.tipo = EventosEspecialesManager.TipoEvento.powerupMonoNube;
		ev.idPhotonCocheLanzador = idCocheLanzador;
		ev.idPhotonObjetivo = idPhotonObjetivo;
		ev.tipoPowerup = tipoMonoNube;
		ev.posicionLanzamiento = posicionLanzamiento;

		EventosEspecialesManager.instance.NuevoEvento(ev);
	}

	const string RPC_SoyLaBomba = "EventoPowerupSoyLaBomba";

	public void EnviarEventoSoyLaBomba(int idPhotonPiloto)
	{
		photonView.RPC(RPC_SoyLaBomba, PhotonTargets.All, idPhotonPiloto);
	}

	[PunRPC]
	private void EventoPowerupSoyLaBomba(int idPhotonObjetivo)
	{
		EventosEspecialesManager.EventoEspecial ev = new EventosEspecialesManager.EventoEspecial();

		ev.tipo = EventosEspecialesManager.TipoEvento.soyLaBomba;
		ev.idPhotonObjetivo = idPhotonObjetivo;
		ev.tipoPowerup = Powerup.TipoPowerup.martilloBazoka;
		ev.tipoDeCocheOnlineLanzador = tipoDeCocheOnline;

		EventosEspecialesManager.instance.NuevoEvento(ev);
	}


	const string RPC_CocheEstaPreparado = "EnviarComunicarQueCocheEstaPreparadoAMaster";

	/// <summary>
	/// Sent through the local player's PhotonView to the master client only.
	/// </summary>
	public void EnviarComunicarQueCocheEstaPreparado()
	{
		GameManager.instance.tJugador.GetComponent<PhotonView>().RPC(RPC_CocheEstaPreparado,
			PhotonTargets.MasterClient);
	}

	/// <summary>
	/// On the master this runs on the component attached to the sending player's view, so the
	/// recorded ID is that car's view ID.
	/// </summary>
	[PunRPC]
	private void EnviarComunicarQueCocheEstaPreparadoAMaster()
	{
		GameManager.instance.numeroDeCochesPreparados.Add(photonView.viewID);
	}


	const string RPC_EmpizaPartida = "EnviarComunicarQueEmpiezaPartidaALosCochesOnline";

	public void EnviarComunicarQueEmpiezaPartida()
	{
		GameManager.instance.tJugador.GetComponent<PhotonView>().RPC(RPC_EmpizaPartida, PhotonTargets.Others);
	}

	/// <summary>
	/// Other clients switch to IniciandoCarrera and start the race as soon as the master says so.
	/// </summary>
	[PunRPC]
	private void EnviarComunicarQueEmpiezaPartidaALosCochesOnline()
	{
		GameManager.instance.estadoActualDelJuego = GameManager.estadosDelJuego.IniciandoCarrera;
		GameManager.instance.ComenzarLaCarrera();
	}

	const string RPC_SeHaCargadoCarreraNormal = "EventoEnviarComunicarQueYaHaCargadoMasterLaCarreraNormal";

	public void EnviarComunicarQueYaHaCargadoMasterLaCarreraNormal()
	{
		GameManager.instance.tJugador.GetComponent<PhotonView>().RPC(RPC_SeHaCargadoCarreraNormal, PhotonTargets.Others);
	}

	/// <summary>
	/// Marks on the receiving client that the master has finished loading the normal race.
	/// </summary>
	[PunRPC]
	private void EventoEnviarComunicarQueYaHaCargadoMasterLaCarreraNormal()
	{
		GameManager.instance.carreraNormalPreparada = true;
	}

	const string RPC_JugadorOnlinePasaPorMeta = "EventoEnviarComunicarQueJugadorOnlinePasaPorMeta";

	/// <summary>
	/// Finds the Photon player that owns the finished car through GameManager.idJugadores and sends
	/// only to them, so only that client ends its race.
	/// </summary>
	public void EventoComunicarQueJugadorOnlinePasaPorMeta(int idCochePhotonTerminado)
	{
		PhotonView pv = GameManager.instance.tJugador.GetComponent<PhotonView>();
		PhotonPlayer pp = PhotonPlayer.Find(GameManager.instance.idJugadores[idCochePhotonTerminado]);
		pv.RPC(RPC_JugadorOnlinePasaPorMeta, pp, idCochePhotonTerminado);
	}

	[PunRPC]
	private void EventoEnviarComunicarQueJugadorOnlinePasaPorMeta(int idCochePhotonTerminado)
	{
		GameManager.instance.FinDeCarrera();
	}

	const string RPC_CochePasaPorMeta = "EventoEnviarComunicarQueCochePasaPorMeta";

	/// <summary>
	/// The other clients add the finisher to their results table, with its disqualification flag
	/// and position.
	/// </summary>
	public void EventoComunicarQueCochePasaPorMeta(int idCochePhotonTerminado, bool descalificado, int posicion)
	{
		GameManager.instance.tJugador.GetComponent<PhotonView>().RPC(RPC_CochePasaPorMeta, PhotonTargets.Others,
			idCochePhotonTerminado, descalificado, posicion);
	}

	[PunRPC]
	private void EventoEnviarComunicarQueCochePasaPorMeta(int idCochePhotonTerminado, bool descalificado, int posicion)
	{
		GameManager.instance.LlenarInfoEnTablaEnCocheOnline(
			PartidaSync.instance.DameCochePhotonView(idCochePhotonTerminado).GetComponent<CochePhoton>(), descalificado,
			posicion);
	}


	const string RPC_AplicarEfectoEnArea = "EventoEnviarComunicarQueLeAfectaEfectoEnArea";

	/// <summary>
	/// Routed through the launcher's view to the other clients. Each receiver applies the area
	/// effect to the target car's ColisionesCoche, if it has one; the power-up type travels as an
	/// int and is cast back.
	/// </summary>
	public void EventoComunicarQueLeAfectaEfectoArea(int idCochePhotonTarget, int idCocheLanzador, int tipoDePowerup)
	{
		PartidaSync.instance.DameCochePhotonView(idCocheLanzador).RPC(RPC_AplicarEfectoEnArea, PhotonTargets.Others,
			idCochePhotonTarget, idCocheLanzador, (int) tipoDePowerup);
	}

	[PunRPC]
	private void EventoEnviarComunicarQueLeAfectaEfectoEnArea(int idCochePhotonTarget, int idCocheLanzador,
		int tipoDePowerup)
	{
		ColisionesCoche cc = PartidaSync.instance.DameCochePhotonView(idCochePhotonTarget).transform
			.GetComponent<ColisionesCoche>();
		if (cc)
		{
			cc.AplicarmeEfectoArea((Powerup.TipoPowerup) tipoDePowerup, idCocheLanzador);
		}
	}

	const string RPC_InstanciarEfectoEnArea = "EventoInstanciarEfectoEnArea";

	/// <summary>
	/// Sent to all clients including the sender, so every client plays the coloured wave on the
	/// launcher.
	/// </summary>
	public void EventoComunicarInstanciarEfectoArea(int idCocheLanzador, int tipoDePowerup)
	{
		PartidaSync.instance.DameCochePhotonView(idCocheLanzador).RPC(RPC_InstanciarEfectoEnArea, PhotonTargets.All,
			idCocheLanzador, (int) tipoDePowerup);
	}

	[PunRPC]
	private void EventoInstanciarEfectoEnArea(int idCocheLanzador, int tipoDePowerup)
	{
		PartidaSync.instance.DameCochePhotonView(idCocheLanzador).transform.GetComponent<CochePhoton>()
			.ReproducirParticulasAreaEfecto((Powerup.TipoPowerup) tipoDePowerup);
	}

	/// <summary>
	/// Switches this car's AI navigation onto another track section, starting at the given waypoint
	/// indices.
	/// </summary>
	[PunRPC]
	private void EventoSwitchTrack(int nuevoPuntoActual, int puntoWaypointSAlCogerlo)
	{
		GetComponent<IRDSCarControllerAI>().NavigateTWaypoints.SwitchTrack(0, false, nuevoPuntoActual, false, puntoWaypointSAlCogerlo);
	}


	const string RPC_CocheHaceDerrape = "EventoEnviarComunicarQueCocheHaceDerrape";

	/// <summary>
	/// Only non-master clients report drift; the master returns without sending. The receiving
	/// master stores the value for this view in PartidaSync.
	/// </summary>
	public void EventoComunicarQueCocheHaceDerrape(int valor)
	{
		if (PhotonNetwork.isMasterClient)
		{
			return;
		}

		photonView.RPC(RPC_CocheHaceDerrape, PhotonTargets.MasterClient, valor);
	}

	[PunRPC]
	private void EventoEnviarComunicarQueCocheHaceDerrape(int valor)
	{
		PartidaSync.instance.DameCochePhotonSegunPhotonView(photonView).derrape = valor;
	}


	const string RPC_EfectoPlatanosEnCabeza = "EventoEfectoPlatanosEnCabeza";

	/// <summary>
	/// Toggles the banana effect over the launcher's pilot on the other clients.
	/// </summary>
	public void EnviarEfectoPlatanosEnCabeza(int idPhotonLanzador, bool activar)
	{
		GetComponent<PhotonView>().RPC(RPC_EfectoPlatanosEnCabeza, PhotonTargets.Others, idPhotonLanzador, activar);
	}

	[PunRPC]
	private void EventoEfectoPlatanosEnCabeza(int idPhotonLanzador, bool activar)
	{
		CochePhoton cocheObjetivo = PartidaSync.instance.DameCochePhotonView(idPhotonLanzador).GetComponent<CochePhoton>();
		if (cocheObjetivo)
		{
			cocheObjetivo.piloto.ApagarEncenderPlatanosCabeza(activar);
		}
	}

	public enum AccionesParaParticulasHumoMotor
	{
		play,
		stop,
		emit
	}

	/// <summary>
	/// Standing-start charge, sent with every serialisation. Above 0.01 the start animation runs;
	/// about 0.7 to 0.9 gives exhaust bursts and a boost at the start; 0.9 or more gives engine
	/// smoke and the slow start in EfectoSalidaNegativa.
	/// </summary>
	public float acumulacionParaTurboSalida;
	bool soyFantasmaParaTurbo;
	Transform carroceria;
	Transform rotadorParaInicio;
	Transform ruedaTraseraDerecha;
	Transform ruedaTraseraIzquierda;
	Transform tPiloto;
	Transform tVolante;
	/// <summary>
	/// An x of -99 marks that the steering wheel's start pose has not been captured yet; the
	/// restore step is skipped until it has.
	/// </summary>
	Vector3 posicionInicialVolante = new Vector3(-99f, 0f, 0f);
	Vector3 rotacionInicialVolante;
	Vector3 posicionInicialPiloto;
	Vector3 rotacionInicialPiloto;
	Vector3 posicionInicialCarroceria;
	float sumadorMovimientoCarroceria;
	bool hacerEfectoExplosionEscape;
	ParticleSystem particulasRuedaDerecha;
	ParticleSystem particulasRuedaIzquierda;
	ParticleSystem particulasEscapeIzquierdo;
	ParticleSystem particulasEscapeDerecho;
	[HideInInspector] public ParticleSystem particulasMotor;
	public EVP.VehicleController m_controladorCoche;
	AudioSource audioDerrape;
	AudioSource audioExplosionEscape;
	[HideInInspector] public bool sufriendoExplosionBomba;
	[HideInInspector] public bool sufriendoRecolocarPorGolpe;
	public float gradosCarroceriaMax = 3f;
	public float velocidadOscilacionCarroceria = 5f;
	public float velocidadRuedasMax = 50f;
	[HideInInspector] public Vector3 forwardAPuntoRecolocarTrasGolpe = Vector3.zero;

	/// <summary>
	/// Caches the transforms, particles and audio the standing-start animation needs. If the wheel
	/// particle child is missing it returns at once, leaving particulasRuedaDerecha null so that
	/// ProcesarActivarTurboParado does nothing for this car. For ghosts the vehicle controller is
	/// not fetched, and soyFantasmaParaTurbo keeps the routine from touching it.
	/// </summary>
	public void PrepararVariablesDeTurboParado(bool soyFantasma)
	{
		carroceria = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria");
		if (!carroceria.Find("Particulas/ParticulasRuedaDerecha"))
		{
			return;
		}

		gradosCarroceriaMax = 3f;
		velocidadOscilacionCarroceria = 5f;
		posicionInicialCarroceria = carroceria.localPosition;

		if (!soyDelorean)
		{
			ruedaTraseraDerecha = transform.Find("Ruedas/SCTire_RR");
			ruedaTraseraIzquierda = transform.Find("Ruedas/SCTire_RL");
		}

		tVolante = transform.Find("RotadorParaAnimacionesCarroceria/Volante");

		particulasRuedaDerecha = carroceria.Find("Particulas/ParticulasRuedaDerecha").GetComponent<ParticleSystem>();
		particulasRuedaIzquierda = carroceria.Find("Particulas/ParticulasRuedaIzquierda").GetComponent<ParticleSystem>();
		particulasEscapeDerecho = carroceria.Find("Particulas/ParticulasEscapeDerecho").GetComponent<ParticleSystem>();
		particulasEscapeIzquierdo = carroceria.Find("Particulas/ParticulasEscapeIzquierdo").GetComponent<ParticleSystem>();
		particulasMotor = carroceria.Find("Particulas/ParticulasMotor").GetComponent<ParticleSystem>();
		ParticleSystem.MainModule mainMotor = particulasMotor.main;
		// Looping is turned off, so a play runs a single cycle.
		mainMotor.loop = false;

		Progreso.PlayerProgreso.instance.NumeroDeCocheConEsteNombre(miTipoDeCoche.ToString());
		goTurbo = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/turbo").gameObject;

		audioDerrape = transform.Find("Audio/Tire Skid").GetComponent<AudioSource>();
		audioExplosionEscape = transform.Find("Audio/ExplosionEscape").GetComponent<AudioSource>();

		if (!soyFantasma)
		{
			m_controladorCoche = GetComponent<EVP.VehicleController>();
		}

		soyFantasmaParaTurbo = soyFantasma;

		if (piloto)
		{
			tPiloto = piloto.transform;
		}
		else if (tipoDeCocheOnline == TipoDeCocheOnline.fantasmaIA || tipoDeCocheOnline == TipoDeCocheOnline.IA)
		{
			tPiloto = transform.Find("RotadorParaAnimacionesCarroceria/pivotPiloto_IA(Clone)");
		}
		else
		{
			tPiloto = transform.Find("RotadorParaAnimacionesCarroceria/pivotPiloto_v3(Clone)");
		}

		// With no pilot transform yet, colocarPilotoInicial captures the start pose later, once
		// piloto is assigned.
		if (tPiloto == null)
		{
			StartCoroutine(colocarPilotoInicial());
			return;
		}

		posicionInicialPiloto = tPiloto.localPosition;
		rotacionInicialPiloto = tPiloto.localEulerAngles;
	}

	/// <summary>
	/// Keeps waiting one frame at a time while piloto is unset, then captures the pilot's start
	/// pose.
	/// </summary>
	private IEnumerator colocarPilotoInicial()
	{
		while (!piloto)
		{
			yield return null;
		}

		tPiloto = piloto.transform;
		posicionInicialPiloto = tPiloto.localPosition;
		rotacionInicialPiloto = tPiloto.localEulerAngles;
	}

	/// <summary>
	/// Animates the standing start from acumulacionParaTurboSalida. At 0.01 or less it ends any
	/// running effect, restoring parents and poses, and leaves only a small idle bob. Above that it
	/// starts the effect once, then each frame drives exhaust bursts, engine smoke, body shake,
	/// rear wheel spin and tyre smoke in proportion to the charge. On replicas the charge arrives
	/// over the network, so the same visuals follow the owner.
	/// </summary>
	private void ProcesarActivarTurboParado()
	{
		if (!particulasRuedaDerecha)
		{
			return;
		}

		if (acumulacionParaTurboSalida <= 0.01f)
		{
			if (!soyFantasmaParaTurbo && m_controladorCoche.estoyHaciendoEfectoTurbo)
			{
				m_controladorCoche.estoyHaciendoEfectoTurbo = false;
				// Rear wheels are reparented only on the owner; on replicas, FixedUpdate positions
				// them from received data.
				if (!soyDelorean && photonView.isMine)
				{
					ruedaTraseraDerecha.SetParent(carroceria.parent);
					ruedaTraseraIzquierda.SetParent(carroceria.parent);
				}

				tPiloto.SetParent(carroceria.parent);
				tPiloto.localPosition = posicionInicialPiloto;
				tPiloto.localEulerAngles = rotacionInicialPiloto;

				if (Config.juegoSinVR)
				{
					if (tVolante == null)
					{
						tVolante = transform.Find("Volante");
					}

					if (posicionInicialVolante.x != -99f)
					{
						tVolante.SetParent(carroceria.parent);
						tVolante.localPosition = posicionInicialVolante;
						tVolante.localEulerAngles = rotacionInicialVolante;
					}
				}

				particulasRuedaDerecha.Stop();
				particulasRuedaIzquierda.Stop();
				audioDerrape.Stop();
			}

			// Idle bob: sin(t × 50) / 400 keeps the body within 0.0025 units of its rest height,
			// with pitch held at -90 degrees.
			carroceria.localPosition = posicionInicialCarroceria + Vector3.up * (Mathf.Sin(Time.time * 50f) / 400f);
			carroceria.localEulerAngles = Vector3.right * -90f;
			return;
		}

		// On entering the effect, the rear wheels, the pilot and, in non-VR god view, the steering
		// wheel become children of the body so they shake with it. The steering wheel's pose is
		// saved first so it can be restored later.
		if (!soyFantasmaParaTurbo && !m_controladorCoche.estoyHaciendoEfectoTurbo)
		{
			m_controladorCoche.estoyHaciendoEfectoTurbo = true;
			if (!soyDelorean && photonView.isMine)
			{
				ruedaTraseraDerecha.SetParent(carroceria);
				ruedaTraseraIzquierda.SetParent(carroceria);
			}

			tPiloto.SetParent(carroceria);

			if ((ModoDeJuegoCoche) GameManager.instance.tipoCamara == ModoDeJuegoCoche.dios && Config.juegoSinVR)
			{
				if (tVolante == null)
				{
					tVolante = transform.Find("Volante");
				}

				posicionInicialVolante = tVolante.localPosition;
				rotacionInicialVolante = tVolante.localEulerAngles;
				tVolante.SetParent(carroceria);
			}

			if (photonView.isMine)
			{
				particulasRuedaDerecha.Play();
				particulasRuedaIzquierda.Play();
			}

			audioDerrape.Play();
		}

		// Inside 0.7 to 0.9, both exhaust bursts start once and set off a short forward body kick;
		// outside that window they are stopped.
		if (acumulacionParaTurboSalida > 0.7f && acumulacionParaTurboSalida < 0.9f)
		{
			if (particulasEscapeIzquierdo.isStopped)
			{
				hacerEfectoExplosionEscape = true;
				particulasEscapeIzquierdo.Play();
				particulasEscapeDerecho.Play();
			}
		}
		else if (particulasEscapeIzquierdo.isPlaying)
		{
			particulasEscapeIzquierdo.Stop();
			particulasEscapeDerecho.Stop();
		}

		if (acumulacionParaTurboSalida >= 0.9f)
		{
			if (particulasMotor.isStopped)
			{
				GestionarParticulasHumoMotor(AccionesParaParticulasHumoMotor.play);
			}
		}
		else if (particulasMotor.isPlaying)
		{
			GestionarParticulasHumoMotor(AccionesParaParticulasHumoMotor.stop);
		}

		// Yaw sways with amplitude gradosCarroceriaMax × charge (3 × 0.5 = 1.5 degrees at half
		// charge), and pitch tilts back 3 degrees per unit of charge, reaching -93 degrees at full
		// charge.
		float oscilacion = Mathf.Sin(Time.time * velocidadOscilacionCarroceria) * (gradosCarroceriaMax * acumulacionParaTurboSalida);
		carroceria.localEulerAngles = Vector3.up * oscilacion + Vector3.right * (-90f - acumulacionParaTurboSalida * 3f);
		carroceria.localPosition = posicionInicialCarroceria + Vector3.up * (Mathf.Sin(Time.time * 50f) / 400f) +
		                           Vector3.forward * sumadorMovimientoCarroceria * 0.01f;

		// The kick ramps sumadorMovimientoCarroceria up at 18.5 per second to 1, taking about 0.05
		// s, then back down to 0 at the same rate. Multiplied by 0.01, this is a forward shift of
		// at most 0.01 units.
		if (hacerEfectoExplosionEscape)
		{
			if (sumadorMovimientoCarroceria < 1f)
			{
				sumadorMovimientoCarroceria += Time.deltaTime * 18.5f;
			}
			else
			{
				sumadorMovimientoCarroceria = 1f;
				hacerEfectoExplosionEscape = false;
			}
		}
		else if (sumadorMovimientoCarroceria > 0.0001f)
		{
			sumadorMovimientoCarroceria -= Time.deltaTime * 18.5f;
			if (sumadorMovimientoCarroceria < 0f)
			{
				sumadorMovimientoCarroceria = 0f;
			}
		}

		if (!soyDelorean)
		{
			// Rear wheels spin velocidadRuedasMax × charge degrees per frame, which is 25 degrees
			// at half charge.
			Vector3 giroRueda = Vector3.right * velocidadRuedasMax * acumulacionParaTurboSalida;
			ruedaTraseraDerecha.Rotate(giroRueda);
			ruedaTraseraIzquierda.Rotate(giroRueda);
		}

		// Tyre smoke lifetime and speed and skid volume all scale with the charge: at 0.8 the
		// smoke lives 0.4 s, moves at 3.2, and the skid plays at 0.4 volume.
		ParticleSystem.MainModule mainDerecha = particulasRuedaDerecha.main;
		mainDerecha.startLifetime = acumulacionParaTurboSalida * 0.5f;
		mainDerecha.startSpeed = acumulacionParaTurboSalida * 4f;

		ParticleSystem.MainModule mainIzquierda = particulasRuedaIzquierda.main;
		mainIzquierda.startLifetime = acumulacionParaTurboSalida * 0.5f;
		mainIzquierda.startSpeed = acumulacionParaTurboSalida * 4f;

		audioDerrape.volume = acumulacionParaTurboSalida * 0.5f;
	}

	/// <summary>
	/// Resolves the standing start when the race begins. Until particles are prepared and the state
	/// is EnCarrera or EnCarreraDeEspera, it returns and stays subscribed. A charge of 0.7 to 0.9
	/// gives a non-ghost car a turbo and drops the charge to 0.69, just below the exhaust window;
	/// above 0.9 it starts the slow start and clears the charge. In every case that gets this far,
	/// it then unsubscribes.
	/// </summary>
	private void ComprobarSiTengoModificadorAlSalir(GameManager.estadosDelJuego estadoNuevo)
	{
		if (particulasMotor == null)
		{
			return;
		}

		if (estadoNuevo != GameManager.estadosDelJuego.EnCarrera &&
		    estadoNuevo != GameManager.estadosDelJuego.EnCarreraDeEspera)
		{
			return;
		}

		ColisionesCoche colisiones = GetComponent<ColisionesCoche>();
		if (acumulacionParaTurboSalida >= 0.7f && acumulacionParaTurboSalida <= 0.9f)
		{
			if (!soyFantasmaParaTurbo && colisiones)
			{
				acumulacionParaTurboSalida = 0.69f;
				colisiones.AplicarTurbo(Powerup.TipoPowerup.brirero, false, true, false, -1f);
			}
		}
		else if (acumulacionParaTurboSalida > 0.9f)
		{
			StartCoroutine(EfectoSalidaNegativa());
			acumulacionParaTurboSalida = 0f;
			GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Acelerar, acumulacionParaTurboSalida, -1f);
		}

		GameManager.OnCambioDeEstado -= ComprobarSiTengoModificadorAlSalir;
	}

	/// <summary>
	/// Penalty for an over-revved start: a puff of 60 smoke particles first. For non-ghosts, top
	/// speed, power and total speed are then cut to a tenth for about two seconds (progress rises
	/// by 0.5 per second) while one particle is emitted each frame. The saved values are restored
	/// afterwards.
	/// </summary>
	private IEnumerator EfectoSalidaNegativa()
	{
		GestionarParticulasHumoMotor(AccionesParaParticulasHumoMotor.emit, 60);

		ColisionesCoche colisiones = null;
		float velocidadMaximaAntes = 0f;
		float potenciaAntes = 0f;
		float velocidadTotalAntes = 0f;

		if (!soyFantasmaParaTurbo)
		{
			colisiones = GetComponent<ColisionesCoche>();
			if (colisiones)
			{
				velocidadMaximaAntes = colisiones.velocidadMaximaBase;
				potenciaAntes = colisiones.potenciaBase;
				velocidadTotalAntes = colisiones.configKart.m_VehicelCtl.velocidadTotal;

				colisiones.velocidadMaximaBase = velocidadMaximaAntes / 10f;
				colisiones.potenciaBase = potenciaAntes / 10f;
				colisiones.configKart.m_VehicelCtl.velocidadTotal = velocidadMaximaAntes / 10f;
			}
		}

		float progreso = 0f;
		while (progreso < 1f)
		{
			progreso = Mathf.Clamp01(progreso + Time.deltaTime * 0.5f);
			GestionarParticulasHumoMotor(AccionesParaParticulasHumoMotor.emit, 1);
			yield return null;
		}

		if (!soyFantasmaParaTurbo)
		{
			if (!colisiones)
			{
				colisiones = GetComponent<ColisionesCoche>();
			}

			if (colisiones)
			{
				colisiones.velocidadMaximaBase = velocidadMaximaAntes;
				colisiones.potenciaBase = potenciaAntes;
				colisiones.configKart.m_VehicelCtl.velocidadTotal = velocidadTotalAntes;
			}
		}

		GestionarParticulasHumoMotor(AccionesParaParticulasHumoMotor.stop);
	}

	/// <summary>
	/// Finds the engine particles on demand if PrepararVariablesDeTurboParado has not run, and
	/// returns if the body is missing. play and stop act on the system, while emit spawns aux
	/// particles at once. The last action and count are stored in antiguaAccion and antiguaAux.
	/// </summary>
	public void GestionarParticulasHumoMotor(AccionesParaParticulasHumoMotor accion, int aux = -1,
		bool esPorAvisoOnline = false)
	{
		
		if (particulasMotor == null)
		{
			if (!carroceria)
			{
				carroceria = transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria");
			}

			if (!carroceria)
			{
				return;
			}

			particulasMotor = carroceria.Find("Particulas/ParticulasMotor").GetComponent<ParticleSystem>();
			ParticleSystem.MainModule par = particulasMotor.main;
			par.loop = false;
		}

		switch (accion)
		{
			case AccionesParaParticulasHumoMotor.play:
				particulasMotor.Play();
				break;
			case AccionesParaParticulasHumoMotor.stop:
				particulasMotor.Stop();
				break;
			case AccionesParaParticulasHumoMotor.emit:
				particulasMotor.Emit(aux);
				break;
		}
		
		antiguaAccion = accion;
		antiguaAux = aux;
	}

	AccionesParaParticulasHumoMotor antiguaAccion = AccionesParaParticulasHumoMotor.stop;
	int antiguaAux = -1;


	/// <summary>
	/// Gives the splash a fixed world rotation, independent of the car's heading, before playing
	/// it.
	/// </summary>
	public void AplicarParticulasAguaOnline()
	{
		particulasAgua.transform.eulerAngles = Vector3.right * -90;
		particulasAgua.Play();
	}

	const string RPC_ParticulasAgua = "EventoParticulasAgua";


	const string RPC_HumoEnMotor = "EventoHumoEnMotor";

	/// <summary>
	/// Other clients look up the car by view ID and run the same smoke action with the
	/// esPorAvisoOnline flag set.
	/// </summary>
	public void EnviarHumoEnMotor(int idPhoton, int accion, int aux)
	{
		GetComponent<PhotonView>().RPC(RPC_HumoEnMotor, PhotonTargets.Others, idPhoton, accion, aux);
	}

	[PunRPC]
	private void EventoHumoEnMotor(int idPhoton, int accion, int aux)
	{
		CochePhoton cocheObjetivo = PartidaSync.instance.DameCochePhotonView(idPhoton).GetComponent<CochePhoton>();
		if (cocheObjetivo)
		{
			cocheObjetivo.GestionarParticulasHumoMotor((AccionesParaParticulasHumoMotor) accion, aux, true);
		}
	}

	public void EnviarParticulasAgua(int idPhoton)
	{
		GetComponent<PhotonView>().RPC(RPC_ParticulasAgua, PhotonTargets.Others, idPhoton);
	}

	[PunRPC]
	private void EventoParticulasAgua(int idPhoton)
	{
		CochePhoton cocheObjetivo = PartidaSync.instance.DameCochePhotonView(idPhoton).GetComponent<CochePhoton>();
		if (cocheObjetivo)
		{
			cocheObjetivo.AplicarParticulasAguaOnline();
		}
	}

	const string RPC_HumoDesaparicion = "EventoHumoDesaparicion";

	/// <summary>
	/// Asks the other clients to play the disappearance smoke on this car; SetParticulasAparicion
	/// calls it only for effects started locally.
	/// </summary>
	public void EnviarHumoDesaparicion(int idPhoton, bool infinitas=false)
	{
		GetComponent<PhotonView>().RPC(RPC_HumoDesaparicion, PhotonTargets.Others, idPhoton, infinitas);
	}

	/// <summary>
	/// Calls back with seLlamaPorInternet set to true, so the receiver does not broadcast again; an
	/// unknown view ID is ignored.
	/// </summary>
	[PunRPC]
	private void EventoHumoDesaparicion(int idPhoton, bool infinitas)
	{
		PhotonView cocheObjetivo = PartidaSync.instance.DameCochePhotonView(idPhoton);
		if (!cocheObjetivo)
		{
			return;
		}

		CochePhoton cocheP = cocheObjetivo.GetComponent<CochePhoton>();
		if (cocheP)
		{
			cocheP.SetParticulasAparicion(true, infinitas);
		}
	}

	/// <summary>
	/// Attaches the area-effect wave used by ReproducirParticulasAreaEfecto, then builds the drift
	/// particles when none exist or their type differs. Every role goes through the same check; the
	/// player and AI branches simply return right after building.
	/// </summary>
	private void PonerParticulas()
	{
		GameObject go = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "PariculasEfectoEnArea");
		go.transform.SetParent(transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localEulerAngles = Vector3.zero;
		particulasOndaMini = go.transform.GetChild(0).GetComponent<ParticleSystem>();

		if (soyJugador)
		{
			if (!particulasDerrape || particulasDerrape.miTipoDeParticula != particulaDerrape)
			{
				particulasDerrape = GameManager.instance.gestorMejoras.PonmeLasParticulasDeDerrape(gameObject,
					particulaDerrape);
				return;
			}
		}

		if (esDeIA)
		{
			if (particulasDerrape == null || particulasDerrape.miTipoDeParticula != particulaDerrape)
			{
				particulasDerrape = GameManager.instance.gestorMejoras.PonmeLasParticulasDeDerrape(gameObject,
					particulaDerrape);
				return;
			}
		}

		if (!particulasDerrape || particulasDerrape.miTipoDeParticula != particulaDerrape)
		{
			particulasDerrape =
				GameManager.instance.gestorMejoras.PonmeLasParticulasDeDerrape(gameObject, particulaDerrape);
		}
	}


	ParticleSystem particulasOndaMini;

	/// <summary>
	/// Tints the wave by power-up type, using a gradient fixed at that colour that fades from
	/// opaque to transparent. Types not listed keep a white end colour, and their start colour
	/// stays as it was before the call.
	/// </summary>
	public void ReproducirParticulasAreaEfecto(Powerup.TipoPowerup tipo)
	{
		ParticleSystem.ColorOverLifetimeModule color = particulasOndaMini.colorOverLifetime;
		color.enabled = true;
		ParticleSystem.MainModule main = particulasOndaMini.main;

		Gradient grad = new Gradient();
		Color miFinalColor = Color.white;
		switch (tipo)
		{
			case Powerup.TipoPowerup.escudoBrireroPocionmini:
				main.startColor = new Color(1, 1, 1);
				miFinalColor = new Color(0.5f, 0, 0.5f);
				break;
			case Powerup.TipoPowerup.escudoHieloPocionmini:
				main.startColor = new Color(1, 1, 1);
				miFinalColor = Color.cyan;
				break;
			case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
				main.startColor = new Color(1, 1, 1);
				miFinalColor = new Color(0.29f, 1f, 0.34f);
				break;
			case Powerup.TipoPowerup.escudoPlatanoPocionmini:
				main.startColor = new Color(1, 1, 1);
				miFinalColor = new Color(0.45f, 0.18f, 0);
				break;
			case Powerup.TipoPowerup.escudoMartilloPocionmini:
				main.startColor = new Color(1, 0.015f, 0);
				miFinalColor = new Color(1f, 0.75f, 0.75f);
				break;
		}

		grad.SetKeys(
			new GradientColorKey[]
			{
				new GradientColorKey(miFinalColor, 0f),
				new GradientColorKey(miFinalColor, 1.0f)
			},
			new GradientAlphaKey[] {new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1)}
		);
		color.color = grad;
		particulasOndaMini.Play();


		ManagerSonidos.instance.reproduceSonidoEnAudioSource(canalDefault, "ondaMini", 1, 0, false,
			soyJugador);
	}


	const string RPC_MasterFuerzaRespawn = "EventoMasterFuerzaRespawn";

	/// <summary>
	/// Sent to one player only; that client respawns its own kart.
	/// </summary>
	public void EnviarMasterFuerzaRespawn(PhotonPlayer pPlayer)
	{
		GetComponent<PhotonView>().RPC(RPC_MasterFuerzaRespawn, pPlayer);
	}

	[PunRPC]
	private void EventoMasterFuerzaRespawn()
	{
		if (GameManager.instance.configKartJugador)
		{
			GameManager.instance.configKartJugador.miColisionesCoche.RespawnPlayer(0, -1, false, false);
		}
	}


	const string RPC_InformarDeChoqueOnline = "EventoInformarDeChoqueOnline";

	/// <summary>
	/// Sent to the owner of the struck car, carrying the struck car's view ID, this car's velocity
	/// and this car's view ID.
	/// </summary>
	public void EnviarInformarDeChoqueOnline(PhotonPlayer pPlayer, int idCochePhotonReceptor,
		Vector3 velocidadCocheEmisor)
	{
		GetComponent<PhotonView>().RPC(RPC_InformarDeChoqueOnline, pPlayer,
			idCochePhotonReceptor, velocidadCocheEmisor, photonView.viewID);
	}

	[PunRPC]
	private void EventoInformarDeChoqueOnline(int idCochePhotonReceptor, Vector3 velocidadCocheEmisor,
		int idCocheEmisor)
	{
		PhotonView pvEmisor = PhotonView.Find(idCocheEmisor);
		PhotonView pv = PhotonView.Find(idCochePhotonReceptor);
		CochePhoton miCochePhotonRecibido = null;
		if (pv)
		{
			miCochePhotonRecibido = pv.GetComponent<CochePhoton>();
		}

		// An emitter missing from PartidaSync is treated as AI.
		bool noEsDeIA = false;
		if (PartidaSync.instance.datosCoches.ContainsKey(idCocheEmisor))
		{
			noEsDeIA = PartidaSync.instance.datosCoches[idCocheEmisor].esDeIA == 0;
		}

		// Only proceeds when both views resolve and the struck car has a ConfiguracionKart. If
		// that car hit an online car within the last 0.5 s, the velocity saved from that hit is
		// used as the base instead of the current Rigidbody velocity, so quick repeated contacts
		// share one starting speed.
		if (pvEmisor && miCochePhotonRecibido && miCochePhotonRecibido.miConfigKart)
		{
			Vector3 miVelocidadBase = miRigidBody.velocity;

			if (miCochePhotonRecibido.miConfigKart.miColisionesCoche.tiempoDeChoqueConUltimoCocheOnline + .5f >
			    Time.time)
			{
				miVelocidadBase = miCochePhotonRecibido.miConfigKart.miColisionesCoche
					.ultimaVelocidadAlChocarConCocheOnline;
			}

			miCochePhotonRecibido.miConfigKart.miColisionesCoche.ColisionConOtro(velocidadCocheEmisor, miVelocidadBase,
				miCochePhotonRecibido.miConfigKart.miColisionesCoche, transform.position, pvEmisor.transform.position,
				noEsDeIA, true);
		}
	}


	/// <summary>
	/// Plays the disappearance smoke. With aparicionInicial, a looping smoke is parented only long
	/// enough to place it 0.36 below the car, then detached so it stays put in the world;
	/// FixedUpdate stops it once a pilot exists and OnDestroy destroys it. Otherwise the one-shot
	/// smoke is detached and played 1 unit above the car. Local calls are repeated on the other
	/// clients through EnviarHumoDesaparicion.
	/// </summary>
	public void SetParticulasAparicion(bool seLlamaPorInternet = false, bool aparicionInicial = false)
	{
		if (!particulasDesaparicion)
		{
			particulasDesaparicion = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas",
				"ParticulasDesaparicionPiloto").GetComponent<ParticleSystem>();
		}

		if (aparicionInicial)
		{
			particulasDesaparicionInfinitas =
				AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "ParticulasHumoInfinitas")
					.GetComponent<ParticleSystem>();
			particulasDesaparicionInfinitas.transform.SetParent(transform);
			particulasDesaparicionInfinitas.transform.localPosition = new Vector3(0, -.36f, 0);
			particulasDesaparicionInfinitas.transform.SetParent(null);
			particulasDesaparicionInfinitas.Play();
		}
		else
		{
			particulasDesaparicion.transform.SetParent(null);
			particulasDesaparicion.transform.position = transform.position + Vector3.up;
			particulasDesaparicion.Play();
		}

		if (!seLlamaPorInternet)
		{
			EnviarHumoDesaparicion(photonView.viewID, aparicionInicial);
		}
	}


	ParticleSystem particulasDesaparicion;
	ParticleSystem particulasDesaparicionInfinitas;
	float tim;

	[HideInInspector] public GameObject nombreJugadorOnlineEnLaCabeza;
	InfoJugadorFantasmaEnLaCabeza infoJugadorFantasmaEnLaCabeza;
}

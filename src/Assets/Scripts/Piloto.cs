/*
 * Drives a kart driver avatar in online races. On the owning client it feeds animator parameters
 * from the vehicle and player input, and points Final IK limb solvers for head and hands at
 * targets chosen by control scheme and camera. It also starts and performs button-driven power-up
 * throws. On remote copies, OnPhotonSerializeView stores the owner's values in the "SegunRed"
 * fields; Update and ActualizarLimbsFantasma then turn them into position, scale, visibility, held
 * power-up and lerped IK targets every frame. Start waits for tCocheAsociado, links the
 * CochePhoton back to this driver, and branches into remote or owner setup; both branches end in
 * PonerMaterialEquipo, which applies team material and helmet and merges driver meshes into the
 * car's LODGroup. EsPilotoDeIA decides which fields are serialized, so writer and reader must
 * agree on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVP;
using Photon;
using RootMotion.FinalIK;
using UnityEngine;

/// <summary>
/// Unity adds a PhotonView if missing; the class reads photonView.isMine and viewID throughout, and
/// OnPhotonSerializeView only runs when this view observes the component.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class Piloto : PunBehaviour, IPunObservable
{
	/// <summary>
	/// Sent by the owner as an int and applied by remote Update: normal and invisible keep scale
	/// 1.158, maxi doubles it to 2.316, mini halves it to 0.579, and invisible also hides the body
	/// and dark hands.
	/// </summary>
	public enum EstadoPiloto
	{
		normal = 0,
		invisible = 1,
		mini = 2,
		maxi = 3
	}

	public static Vector3 kPosicionLocalPilotoHijoVolante = new Vector3(0.02182f, -1.748029f, -0.22683f);

	public static Quaternion kRotacionLocalPilotoHijoVolante = Quaternion.Euler(0.19f, 90f, -20f);

	public static Vector3 kEscalaPilotoHijoVolante = Vector3.one * 1.297385f;

	[HideInInspector]
	public int ultimoTipoDeCabeza = 1;

	public Transform tTargetAuxiliarLimbIKCabeza;

	public Transform tTargetAuxiliarLimbIKManoDcha;

	public Transform tTargetAuxiliarLimbIKManoIzda;

	public Transform huesoCabeza;

	public Transform huesoCuello;

	public Transform huesoColumna;

	public Transform helperManoKinectIzq;

	public Transform helperManoKinectDer;

	/// <summary>
	/// Helmet instance built by gestorMejoras and parented to huesoCabeza. PonerMaterialEquipo
	/// destroys and replaces it; remote Update creates one if it is missing when the state changes.
	/// </summary>
	[HideInInspector]
	public GameObject cabezaRara;

	public Animator miAnimator;

	/// <summary>
	/// Assigned in Start only when the game runs with VR, from GameManager's pilotoRecreativa.
	/// </summary>
	[HideInInspector]
	public Animator miAnimatorRecreativa;

	public VehicleController m_vehicle;

	public LimbIK limbCabeza;

	public LimbIK limbManoDcha;

	public LimbIK limbManoIzda;

	[HideInInspector]
	public AudioSource audioLoopMartillo;

	/// <summary>
	/// Target for gasActual; Update lerps gasActual toward it, while the animator "gas" value for
	/// humans comes straight from AccionesJugador.
	/// </summary>
	private float gasDeseado;

	/// <summary>
	/// Steering target as steerAngle divided by maxSteerAngle, e.g. 15 of 30 degrees gives 0.5;
	/// volanteActual lerps toward it.
	/// </summary>
	private float volanteDeseado;

	[HideInInspector]
	public bool tieneLaManoLevantada;

	private float gasActual;

	/// <summary>
	/// Smoothed steering sent to the animator "volante" parameter; Update forces it to 0 for human
	/// drivers once the race reaches FinDeCarrera.
	/// </summary>
	public float volanteActual;

	[HideInInspector]
	public GameObject grupoLodPiloto;

	/// <summary>
	/// Neck and spine local pose captured in the owner branch of Start, so DesactivarLimbsIK can
	/// put the bones back after IK has bent them.
	/// </summary>
	private Vector3 vPosicionInicialCuello;

	private Quaternion qRotacionInicialCuello;

	private Vector3 vPosicionInicialColumna;

	private Quaternion qRotacionInicialColumna;

	/// <summary>
	/// Lerped offsets from the driver's position that remote copies actually apply to the auxiliary
	/// IK targets; they chase the matching "Correcta" network values.
	/// </summary>
	private Vector3 posicionTargetLimbIKCabezaActual = Vector3.zero;

	private Vector3 posicionTargetLimbIKManoDchaActual = Vector3.zero;

	private Vector3 posicionTargetLimbIKManoIzdaActual = Vector3.zero;

	/// <summary>
	/// Three-field pattern: "ParaOwner" is what the owner writes to the stream, "SegunRed" is what
	/// a remote copy read, and the plain field is what the remote copy has applied; Update compares
	/// the last two to detect a change.
	/// </summary>
	[HideInInspector]
	public Powerup.TipoPowerup powerupActualManoParaOwner = Powerup.TipoPowerup.ninguno;

	private Powerup.TipoPowerup powerupActualManoSegunRed = Powerup.TipoPowerup.ninguno;

	public Powerup.TipoPowerup powerupActualMano = Powerup.TipoPowerup.ninguno;

	/// <summary>
	/// Power-up applied before the latest change; remote Update compares it with powerupActualMano
	/// to decide when the hammer object must change its look.
	/// </summary>
	private Powerup.TipoPowerup powerupTickAnterior = Powerup.TipoPowerup.ninguno;

	/// <summary>
	/// Hand and head objects that other clients see. In Start, the human owner reparents them to
	/// the driver's parent; remote rivals hide them and ghost players destroy them.
	/// </summary>
	public Transform tManoRemotaDcha;

	public Transform tManoRemotaIzda;

	public Transform tCabezaRemota;

	public Transform tHelperIKManoRemotaDcha;

	public Transform tHelperIKManoRemotaIzda;

	public Transform tHelperIKCabezaRemota;

	public ManoRayman raymanManoRemotaDcha;

	public ManoRayman raymanManoRemotaIzda;

	[HideInInspector]
	public ConfiguracionKart miConfigKart;

	public AnimacionesPiloto animacionesPiloto;

	public Transform tHuesoManoDcha;

	public Transform tHuesoManoIzda;

	/// <summary>
	/// Latest network IK targets: positions are offsets from the driver's position, rotations are
	/// world rotations sent by the owner.
	/// </summary>
	private Vector3 posicionTargetLimbIKCabezaCorrecta;

	private Vector3 posicionTargetLimbIKManoDchaCorrecta;

	private Vector3 posicionTargetLimbIKManoIzdaCorrecta;

	private Quaternion rotacionTargetLimbIKCabezaCorrecta;

	private Quaternion rotacionTargetLimbIKManoDchaCorrecta;

	private Quaternion rotacionTargetLimbIKManoIzdaCorrecta;

	/// <summary>
	/// Received driver position. While racing it is an offset from the car; after finalCarrera it
	/// is a world position. The reader's finalCarrera must switch together with the writer's for
	/// the two to match.
	/// </summary>
	private Vector3 posicionPilotoCorrecta;

	private Quaternion rotacionPilotoCorrecta;

	/// <summary>
	/// Written by the owner on every serialize and set by ActivarLimbsIK according to control
	/// scheme; remote copies read them into the "deboActivar...SegunRed" fields.
	/// </summary>
	[HideInInspector]
	public bool flagActivarLimbsCabezaParaOwner;

	[HideInInspector]
	public bool flagActivarLimbsDerParaOwner;

	[HideInInspector]
	public bool flagActivarLimbsIzqParaOwner;

	/// <summary>
	/// Car view id as the owner knows it, -1 until known. Remote Update copies the received id here
	/// once it has found the car.
	/// </summary>
	public int idPhotonViewCocheAsociadoQueSabeOwner = -1;

	/// <summary>
	/// Car view id read from the stream; remote Update uses it to look the car up in PartidaSync
	/// while tCocheAsociado is still null.
	/// </summary>
	public int idPhotonVIewCocheAsociadoSegunRed = -1;

	[HideInInspector]
	public bool deboActivarLimbsCabezaSegunRed;

	[HideInInspector]
	public bool deboActivarLimbsDerSegunRed;

	[HideInInspector]
	public bool deboActivarLimbsIzqSegunRed;

	private bool startFinalizado = true;

	/// <summary>
	/// World scale of a remote driver; maxi and mini states multiply it by 2 and 0.5.
	/// </summary>
	private const float kEscalaPilotoEnMundo = 1.158f;

	[HideInInspector]
	public EstadoPiloto ultimoEstadoPilotoSegunRed;

	[HideInInspector]
	public EstadoPiloto estadoPilotoParaOwner;

	[HideInInspector]
	public EstadoPiloto estadoPilotoSegunRed;

	public GameObject manoNegraParaRivalOnlineDcha;

	public GameObject manoNegraParaRivalOnlineIzda;

	public GameObject pedalDerecho;

	public GameObject pedalIzquierdo;

	/// <summary>
	/// Which hand holds the power-up, following the same ParaOwner, SegunRed and current pattern as
	/// the power-up type fields.
	/// </summary>
	[HideInInspector]
	public MovimientoManos.ManoQueAgarraPowerup manoQueAgarraPowerupParaOwner;

	private MovimientoManos.ManoQueAgarraPowerup manoQueAgarraPowerupSegunRed;

	public MovimientoManos.ManoQueAgarraPowerup manoQueAgarraPowerupActual;

	/// <summary>
	/// Remote hand objects that light up the held power-up model; the human owner destroys its own
	/// pair in Start.
	/// </summary>
	public ManoOnline manoQueRepresentaPowerupAgarradoDcha;

	public ManoOnline manoQueRepresentaPowerupAgarradoIzda;

	public Renderer rendererDeManoQueAgarraPowerUpDerecha;

	public Renderer rendererDeManoQueAgarraPowerUpIzquierda;

	/// <summary>
	/// Backing fields for the lazy properties below; the setters write them directly and skip the
	/// target creation.
	/// </summary>
	private GameObject rendererDeManoQueAgarraVolanteDerecha;

	private GameObject rendererDeManoQueAgarraVolanteIzquierda;

	/// <summary>
	/// Lazy getter for the right wheel-hand object. When the car and its wheel transform exist, it
	/// finds "Manos" under the wheel's first child and caches child 0. It also creates an
	/// "offset-IK" child copying GameManager's right offset and stores it as
	/// targetIKParaManoVolanteDcha for ActivarLimbsIK. It returns null until the car is known, so
	/// Start polls it.
	/// </summary>
	public GameObject RendererDeManoQueAgarraVolanteDerecha
	{
		get
		{
			if (rendererDeManoQueAgarraVolanteDerecha == null)
			{
				if (cochePhotonAsociado != null && cochePhotonAsociado.tVolanteQueIndicaConfigKart != null)
				{
					Transform tManos = cochePhotonAsociado.tVolanteQueIndicaConfigKart.GetChild(0).Find("Manos");
					// Without a "Manos" child nothing is cached, so the next access searches
					// again.
					if (!tManos)
					{
						return null;
					}
					rendererDeManoQueAgarraVolanteDerecha = tManos.GetChild(0).gameObject;
					targetIKParaManoVolanteDcha = new GameObject().transform;
					targetIKParaManoVolanteDcha.name = "offset-IK";
					targetIKParaManoVolanteDcha.transform.SetParent(rendererDeManoQueAgarraVolanteDerecha.transform);
					targetIKParaManoVolanteDcha.transform.localPosition = GameManager.instance.tOffsetManoVolanteIKDcha.localPosition;
					targetIKParaManoVolanteDcha.transform.localRotation = GameManager.instance.tOffsetManoVolanteIKDcha.localRotation;
					targetIKParaManoVolanteDcha.transform.localScale = GameManager.instance.tOffsetManoVolanteIKDcha.localScale;
				}
				else
				{
					return null;
				}
			}
			return rendererDeManoQueAgarraVolanteDerecha;
		}
		set
		{
			rendererDeManoQueAgarraVolanteDerecha = value;
		}
	}

	/// <summary>
	/// Left counterpart using child 1 of "Manos" and GameManager's left offset; it also needs
	/// GameManager.instance to exist, and fills targetIKParaManoVolanteIzda.
	/// </summary>
	public GameObject RendererDeManoQueAgarraVolanteIzquierda
	{
		get
		{
			if (rendererDeManoQueAgarraVolanteIzquierda == null)
			{
				if (cochePhotonAsociado != null && cochePhotonAsociado.tVolanteQueIndicaConfigKart != null && (bool)GameManager.instance)
				{
					Transform tModeloVolante = cochePhotonAsociado.tVolanteQueIndicaConfigKart.GetChild(0);
					rendererDeManoQueAgarraVolanteIzquierda = tModeloVolante.Find("Manos").GetChild(1).gameObject;
					targetIKParaManoVolanteIzda = new GameObject().transform;
					targetIKParaManoVolanteIzda.name = "offset-IK";
					targetIKParaManoVolanteIzda.transform.SetParent(rendererDeManoQueAgarraVolanteIzquierda.transform);
					targetIKParaManoVolanteIzda.transform.localPosition = GameManager.instance.tOffsetManoVolanteIKIzda.localPosition;
					targetIKParaManoVolanteIzda.transform.localRotation = GameManager.instance.tOffsetManoVolanteIKIzda.localRotation;
					targetIKParaManoVolanteIzda.transform.localScale = GameManager.instance.tOffsetManoVolanteIKIzda.localScale;
				}
				else
				{
					return null;
				}
			}
			return rendererDeManoQueAgarraVolanteIzquierda;
		}
		set
		{
			rendererDeManoQueAgarraVolanteIzquierda = value;
		}
	}

	/// <summary>
	/// Target whose local euler angles Update rebuilds from the headset each frame when the local
	/// VR player is not in first person.
	/// </summary>
	public Transform targetIKRotacionCabezaParaMarioneta;

	/// <summary>
	/// Created by the lazy wheel-hand getters; ActivarLimbsIK uses it as a hand IK target when the
	/// hand should stay on the wheel.
	/// </summary>
	public Transform targetIKParaManoVolanteIzda;

	public Transform targetIKParaManoVolanteDcha;

	public GameObject platanosCabeza;

	public Transform tCocheAsociado;

	/// <summary>
	/// Hammer object on a remote copy; Update re-skins it while the power-up stays hammer-type and
	/// destroys it after ten incoherent ticks.
	/// </summary>
	public GameObject martilloPorEventoOnline;

	public RuntimeAnimatorController animatorConstrolerSoloCabeza;

	[HideInInspector]
	public bool recienCogidoDelSuelo;

	/// <summary>
	/// Compared against solver weights in ActualizarLimbsFantasma to decide whether to re-enable a
	/// limb.
	/// </summary>
	private float pesoIKPositionCabezaSegunRed;

	private float pesoIKPositionManoDchaSegunRed;

	private float pesoIKPositionManoIzdaSegunRed;

	public AnimationClip manoLevantadaNoVR;

	public AnimationClip cogerLamboNoVR;

	private int gasHast;

	private int velocidadHash;

	private int volanteHash;

	private int layerCoches;

	private int layerCabezaPiloto;

	/// <summary>
	/// Counts remote frames in which a hammer object exists but the network power-up is not
	/// hammer-type; at kTicksLimiteMartilloConEstadoIncoherente (10) the object is destroyed.
	/// </summary>
	private int ticksConMartilloInstanciadoSinEstadoCoherente;

	private const int kTicksLimiteMartilloConEstadoIncoherente = 10;

	/// <summary>
	/// True when OcultarMostrarDeLaCamaraAlPiloto last put the driver on the "sala" layer; the M
	/// key passes it back so each press toggles.
	/// </summary>
	public bool pilotoMostradoLIV;

	public bool puedoCambiarLayerPiloto;

	public bool cambiadoPorPrimeraVez;

	/// <summary>
	/// Cached 0.1 s wait reused by every loop of CorutinaQueRevisaVisibilidadManosPiloto.
	/// </summary>
	private WaitForSeconds frecuenciaCorutina = WaitsForCorutines.dameEspera(0.1f);

	/// <summary>
	/// Last voice state pushed to the car; with primeraActivado it limits
	/// ActivarDesactivarVozOnline calls to the first frame and to changes.
	/// </summary>
	private bool activado = true;

	private PhotonVoiceSpeaker photonVoiceSpeaker;

	private PhotonVoiceRecorder photonVoiceRecorder;

	private Animation animPlatano;

	private bool platanoCabezaActivado;

	public CochePhoton cochePhotonAsociado;

	private bool heHechoForceFeedbackDerrape;

	private float contIni;

	private bool primeraActivado;

	private int oldCabezaRara;

	private bool dPrin;

	private bool iPrin;

	private bool dRem;

	private bool iRem;

	private bool dVol;

	private bool iVol;

	/// <summary>
	/// Handle of the last ApagarYEncenderIKDebidoABug run; the coroutine sets it back to null when
	/// it ends.
	/// </summary>
	public Coroutine apagar;

	[HideInInspector]
	public bool finalCarrera;

	/// <summary>
	/// Must be true for UpdateJugadorLanzarConBoton to swing a hammer or start a throw; cleared
	/// when a throw starts.
	/// </summary>
	public bool manoPreparadaParaLanzar;

	public bool haciendoAnimacionCoger;

	/// <summary>
	/// Power-up captured when a button throw starts; MomentoDeLanzar reads it to pick prefab, spawn
	/// point and collider type.
	/// </summary>
	public Powerup.TipoPowerup pwALanzar = Powerup.TipoPowerup.ninguno;

	/// <summary>
	/// Kart-local throw direction: button x goes to z and button y goes to x, y stays 0.
	/// </summary>
	private Vector3 direccionLanzamientoConBotones;

	private const float fuerzaLanzamiento = 100f;

	public AnimacionesPiloto.DireccionLanzamientoPwUp direccionLanzamiento;

	/// <summary>
	/// Coroutine setup. It hides the power-up hands, takes voice components only in online races,
	/// finds the "MeshCuerpo" LOD group, and waits until tCocheAsociado is assigned before linking
	/// the CochePhoton. Remote copies and owners then take separate paths; both call
	/// PonerMaterialEquipo and set startFinalizado.
	/// </summary>
	private IEnumerator Start()
	{
		if (rendererDeManoQueAgarraPowerUpDerecha != null)
		{
			rendererDeManoQueAgarraPowerUpDerecha.enabled = false;
		}
		if (rendererDeManoQueAgarraPowerUpIzquierda != null)
		{
			rendererDeManoQueAgarraPowerUpIzquierda.enabled = false;
		}
		if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
		{
			photonVoiceSpeaker = GetComponent<PhotonVoiceSpeaker>();
			photonVoiceRecorder = GetComponent<PhotonVoiceRecorder>();
		}
		// PonerMaterialEquipo and DestruirCosasDespuesDeUnFrame index this object's children 0 to
		// 2 as LOD levels, so it needs at least three children.
		grupoLodPiloto = transform.Find("MeshCuerpo").gameObject;
		if (photonView.isMine)
		{
			// The owner's driver moves up one level in the hierarchy, to its grandparent, before
			// the car is linked.
			transform.SetParent(transform.parent.parent);
		}
		// Polls every 0.1 s; on remote copies Update can fill tCocheAsociado from the network car
		// id while this loop waits.
		while (!tCocheAsociado)
		{
			yield return WaitsForCorutines.dameEspera(0.1f);
		}
		cochePhotonAsociado = tCocheAsociado.GetComponent<CochePhoton>();
		cochePhotonAsociado.piloto = this;
		yield return null;
		// Remote copy branch: sets up visuals and IK for another client's driver, then ends the
		// coroutine early.
		if (!photonView.isMine)
		{
			// Human rival: show the dark hand meshes, hide pedals and remote hand objects, and
			// attach the left dark hand to the first child of its auxiliary IK target with zero
			// local offset and rotation.
			if (!EsPilotoDeIA())
			{
				manoNegraParaRivalOnlineDcha.SetActive(value: true);
				manoNegraParaRivalOnlineIzda.SetActive(value: true);
				pedalDerecho.GetComponent<MeshRenderer>().enabled = false;
				pedalIzquierdo.GetComponent<MeshRenderer>().enabled = false;
				tManoRemotaDcha.gameObject.SetActive(value: false);
				tManoRemotaIzda.gameObject.SetActive(value: false);
				manoNegraParaRivalOnlineIzda.transform.SetParent(tTargetAuxiliarLimbIKManoIzda.GetChild(0));
				manoNegraParaRivalOnlineIzda.transform.localPosition = Vector3.zero;
				manoNegraParaRivalOnlineIzda.transform.localEulerAngles = Vector3.zero;
			}
			transform.localScale = Vector3.one * kEscalaPilotoEnMundo;
			// Keeps waiting only while all three references are missing; as soon as any one
			// exists, setup continues.
			while (!cochePhotonAsociado.helperManoDerVolanteFantasmaOnline && !limbCabeza && GameManager.instance.manoRaymanDcha == null)
			{
				yield return WaitsForCorutines.dameEspera(0.1f);
			}
			// A remote car without a VehicleController that is not driven by AI is treated as a
			// player ghost.
			if (!cochePhotonAsociado.GetComponent<VehicleController>() && !EsPilotoDeIA())
			{
				cochePhotonAsociado.tipoDeCocheOnline = CochePhoton.TipoDeCocheOnline.fantasmaJugador;
			}
			// Remote copy on the local player's own car: hands follow GameManager's Rayman hand
			// helpers and IK is activated.
			if (cochePhotonAsociado.soyJugador)
			{
				limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
				limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
				ActivarLimbsIK();
			}
			else if (cochePhotonAsociado.tipoDeCocheOnline == CochePhoton.TipoDeCocheOnline.fantasmaJugador)
			{
				limbCabeza.solver.target = tTargetAuxiliarLimbIKCabeza;
				limbManoDcha.enabled = false;
				limbManoIzda.enabled = false;
				if ((bool)tManoRemotaDcha)
				{
					UnityEngine.Object.Destroy(tManoRemotaDcha.gameObject);
				}
				if ((bool)tManoRemotaIzda)
				{
					UnityEngine.Object.Destroy(tManoRemotaIzda.gameObject);
				}
			}
			// Rivals that are not the local player show the power-up hands;
			// CorutinaQueRevisaVisibilidadManosPiloto keeps adjusting them afterwards.
			if (!cochePhotonAsociado.soyJugador)
			{
				rendererDeManoQueAgarraPowerUpDerecha.enabled = true;
				rendererDeManoQueAgarraPowerUpIzquierda.enabled = true;
			}
			WaitForSeconds espera2 = WaitsForCorutines.dameEspera(0.2f);
			// Polls the lazy right-hand getter every 0.2 s until the wheel model is found; reading
			// the left getter afterwards builds its offset target as well.
			while (RendererDeManoQueAgarraVolanteDerecha == null)
			{
				yield return espera2;
			}
			RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
			RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
			if (rendererDeManoQueAgarraPowerUpDerecha != null)
			{
				rendererDeManoQueAgarraPowerUpDerecha.material = GameManager.instance.gestorMejoras.DameMaterialDeMiEquipo(GameManager.instance.gestorMejoras.DimeMiEquipo(cochePhotonAsociado.miTipoDeCoche));
				rendererDeManoQueAgarraPowerUpIzquierda.material = GameManager.instance.gestorMejoras.DameMaterialDeMiEquipo(GameManager.instance.gestorMejoras.DimeMiEquipo(cochePhotonAsociado.miTipoDeCoche));
			}
			// The ghost flag stops PonerMaterialEquipo from hiding the AI's left wheel hand.
			PonerMaterialEquipo(esFantasma: true);
			startFinalizado = true;
			yield break;
		}
		// Owner branch: the remote hand objects are added to the car's collider list.
		cochePhotonAsociado.collidersCoche.Add(tManoRemotaDcha.gameObject);
		cochePhotonAsociado.collidersCoche.Add(tManoRemotaIzda.gameObject);
		// The hash fields are still 0 here; they are computed later in Start, and Update computes
		// them too if both are still zero.
		miAnimator.SetFloat(gasHast, 0f);
		miAnimator.SetFloat(velocidadHash, 0f);
		miAnimator.SetFloat(volanteHash, 0f);
		m_vehicle = transform.root.GetComponent<VehicleController>();
		vPosicionInicialCuello = huesoCuello.localPosition;
		qRotacionInicialCuello = huesoCuello.localRotation;
		vPosicionInicialColumna = huesoColumna.localPosition;
		qRotacionInicialColumna = huesoColumna.localRotation;
		// Human owner: the remote hands and head move under the driver's parent so the driver's
		// own pose does not carry them. The ManoOnline pair is destroyed, because this client uses
		// its own hands.
		if (photonView.isMine && !EsPilotoDeIA())
		{
			tManoRemotaDcha.SetParent(transform.parent);
			tManoRemotaIzda.SetParent(transform.parent);
			tCabezaRemota.SetParent(transform.parent);
			raymanManoRemotaDcha = tManoRemotaDcha.GetComponent<ManoRayman>();
			raymanManoRemotaIzda = tManoRemotaIzda.GetComponent<ManoRayman>();
			UnityEngine.Object.Destroy(manoQueRepresentaPowerupAgarradoDcha.transform.gameObject);
			UnityEngine.Object.Destroy(manoQueRepresentaPowerupAgarradoIzda.transform.gameObject);
		}
		if (!EsPilotoDeIA())
		{
			if (!Config.juegoSinVR)
			{
				miAnimatorRecreativa = GameManager.instance.pilotoRecreativa.miAnimator;
			}
			// Head-only control swaps in the head-only animator controller and closes the right
			// Rayman hand; every scheme except two hands also closes the left one.
			if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
			{
				miAnimator.runtimeAnimatorController = animatorConstrolerSoloCabeza;
				GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", value: true);
			}
			if (Config.tipoControl != PlayerGenerico.TipoControlesVR.dosManos)
			{
				GameManager.instance.manoRaymanIzda.miAnimator.SetBool("Agarrar", value: true);
			}
			// Without VR, waits for the player's config kart driver, then overrides its
			// controller: each clip whose name contains "Coger Lambo" or "Mano Levantada" is
			// replaced by the non-VR clip.
			if (Config.juegoSinVR)
			{
				while (!GameManager.instance.configKartJugador || !GameManager.instance.configKartJugador.piloto)
				{
					yield return null;
				}
				Animator animatorPiloto = GameManager.instance.configKartJugador.piloto.GetComponent<Animator>();
				AnimatorOverrideController animatorOverrideController = new AnimatorOverrideController(animatorPiloto.runtimeAnimatorController);
				List<KeyValuePair<AnimationClip, AnimationClip>> sustituciones = new List<KeyValuePair<AnimationClip, AnimationClip>>();
				AnimationClip[] animationClips = animatorOverrideController.animationClips;
				foreach (AnimationClip animationClip in animationClips)
				{
					if (animationClip.name.Contains("Coger Lambo"))
					{
						sustituciones.Add(new KeyValuePair<AnimationClip, AnimationClip>(animationClip, cogerLamboNoVR));
					}
					if (animationClip.name.Contains("Mano Levantada"))
					{
						sustituciones.Add(new KeyValuePair<AnimationClip, AnimationClip>(animationClip, manoLevantadaNoVR));
					}
				}
				animatorOverrideController.ApplyOverrides(sustituciones);
				animatorPiloto.runtimeAnimatorController = animatorOverrideController;
			}
		}
		// Team material, helmet and LOD merge are applied before startFinalizado; hashes, layers
		// and the LIV start state are set one frame later.
		PonerMaterialEquipo();
		startFinalizado = true;
		yield return null;
		gasHast = Animator.StringToHash("gas");
		velocidadHash = Animator.StringToHash("velocidad");
		volanteHash = Animator.StringToHash("volante");
		layerCoches = LayerMask.NameToLayer("coche");
		layerCabezaPiloto = LayerMask.NameToLayer("cabezaPiloto");
		// With tengoLIVActivado and any camera but recreativa, the driver starts on the "sala"
		// layer, marked as shown for LIV.
		if (Progreso.PlayerProgreso.instance.tengoLIVActivado && GameManager.instance.tipoCamara != GameManager.TipoCamara.recreativa)
		{
			OcultarMostrarDeLaCamaraAlPiloto(accion: false, inicio: true);
		}
	}

	/// <summary>
	/// Acts only when the requested state differs from the current one, so repeated calls do
	/// nothing. It caches the Animation of the banana object's first child, lets only the owner
	/// broadcast the effect through the car, and plays or stops the animation.
	/// </summary>
	public void ApagarEncenderPlatanosCabeza(bool encender)
	{
		if (encender != platanoCabezaActivado)
		{
			platanosCabeza.SetActive(encender);
			if (!animPlatano)
			{
				animPlatano = platanosCabeza.transform.GetChild(0).GetComponent<Animation>();
			}
			if (photonView.isMine)
			{
				cochePhotonAsociado.EnviarEfectoPlatanosEnCabeza(cochePhotonAsociado.photonView.viewID, encender);
			}
			if (encender)
			{
				animPlatano.Play();
			}
			else
			{
				animPlatano.Stop();
			}
			platanoCabezaActivado = encender;
		}
	}

	/// <summary>
	/// Applies the team material of the car's type to the driver's three body LODs, to both halves
	/// of both wheel hands and to the visible hands. It then registers and rebuilds the helmet,
	/// edits the car's LODGroup and schedules DestruirCosasDespuesDeUnFrame. cochePhotonAsociado
	/// must be set before the call.
	/// </summary>
	public void PonerMaterialEquipo(bool esFantasma = false)
	{
		Material material = GameManager.instance.gestorMejoras.DameMaterialDeMiEquipo(GameManager.instance.gestorMejoras.DimeMiEquipo(cochePhotonAsociado.miTipoDeCoche));
		for (int i = 0; i < 3; i++)
		{
			grupoLodPiloto.transform.GetChild(i).GetComponent<Renderer>().sharedMaterial = material;
		}
		// Two passes over "VolanteHyperLowPoly/Manos": child j of each hand group gets the
		// material. An AI driver that is not a ghost also has its left hand group (child 1)
		// deactivated.
		for (int j = 0; j < 2; j++)
		{
			if (!cochePhotonAsociado)
			{
				Debug.LogError("NOO HAY COCHE PHOTON ASOCIADO");
			}
			cochePhotonAsociado.tVolanteQueIndicaConfigKart.Find("VolanteHyperLowPoly/Manos").GetChild(0).GetChild(j)
				.GetComponent<MeshRenderer>()
				.sharedMaterial = material;
			cochePhotonAsociado.tVolanteQueIndicaConfigKart.Find("VolanteHyperLowPoly/Manos").GetChild(1).GetChild(j)
				.GetComponent<MeshRenderer>()
				.sharedMaterial = material;
			if (EsPilotoDeIA() && !esFantasma)
			{
				cochePhotonAsociado.tVolanteQueIndicaConfigKart.Find("VolanteHyperLowPoly/Manos").GetChild(1).gameObject.SetActive(value: false);
			}
		}
		// Local player: both remote hand skins, GameManager's visible hand models and, with VR,
		// the three body meshes of the tVolanteDios driver get the material.
		if (cochePhotonAsociado.soyJugador)
		{
			tManoRemotaDcha.transform.Find("ManoRayman/Skin").GetComponent<SkinnedMeshRenderer>().sharedMaterial = material;
			tManoRemotaIzda.transform.Find("ManoRayman/Skin").GetComponent<SkinnedMeshRenderer>().sharedMaterial = material;
			GameManager.instance.tModeloManoDchaVisible.Find("Skin").GetComponent<SkinnedMeshRenderer>().sharedMaterial = material;
			GameManager.instance.tModeloManoIzdaVisible.Find("Skin").GetComponent<SkinnedMeshRenderer>().sharedMaterial = material;
			for (int k = 0; k < 3; k++)
			{
				if (!Config.juegoSinVR)
				{
					GameManager.instance.tVolanteDios.Find("Piloto/piloto/MeshCuerpo").GetChild(k).GetComponent<SkinnedMeshRenderer>()
						.sharedMaterial = material;
				}
			}
		}
		else
		{
			// Other cars: the first child of each remote hand, plus both power-up hands if
			// present, get the material.
			tManoRemotaDcha.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial = material;
			tManoRemotaIzda.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial = material;
			if (rendererDeManoQueAgarraPowerUpDerecha != null)
			{
				rendererDeManoQueAgarraPowerUpDerecha.material = material;
				rendererDeManoQueAgarraPowerUpIzquierda.material = material;
			}
		}
		// Helmet number is fixed at 1; only the master client records it in cascosCoches under
		// this driver's view id, overwriting an existing entry.
		int numCasco = 1;
		int id = base.GetComponent<PhotonView>().viewID;
		if (PhotonNetwork.isMasterClient)
		{
			if (GameManager.instance.cascosCoches.ContainsKey(id))
			{
				GameManager.instance.cascosCoches[id] = numCasco;
			}
			else
			{
				GameManager.instance.cascosCoches.Add(id, numCasco);
			}
		}
		if (cabezaRara != null)
		{
			UnityEngine.Object.Destroy(cabezaRara);
		}
		// The old helmet was destroyed just before; the new one sits on the head bone with zero
		// local rotation and unit scale.
		cabezaRara = GameManager.instance.gestorMejoras.DameMiCasco(GameManager.instance.gestorMejoras.DimeMiEquipo(cochePhotonAsociado.miTipoDeCoche), numCasco, cochePhotonAsociado.cascoPiloto);
		cabezaRara.SetActive(value: true);
		cabezaRara.transform.parent = huesoCabeza;
		cabezaRara.transform.position = huesoCabeza.position;
		cabezaRara.transform.localEulerAngles = Vector3.zero;
		cabezaRara.transform.localScale = new Vector3(1f, 1f, 1f);
		LODGroup lodCoche = cochePhotonAsociado.GetComponent<LODGroup>();
		LOD[] lODs = lodCoche.GetLODs();
		// Walks the car's first three LOD levels, so the car's LODGroup must have at least three.
		for (int l = 0; l < 3; l++)
		{
			Renderer[] renderers = lODs[l].renderers;
			// Local player's car: level 0 is left alone, and on levels 1 and 2 renderers named
			// LOD1 or parented to LOD1 or LOD2 are destroyed.
			if (cochePhotonAsociado.soyJugador)
			{
				if (l == 0)
				{
					continue;
				}
				for (int m = 0; m < renderers.Length; m++)
				{
					// Skips null renderers and renderers that match none of the three names; for
					// example, a renderer under a "LOD2" parent on level 2 is destroyed.
					if (!(renderers[m] != null) || !(renderers[m].transform.name == "LOD1" || renderers[m].transform.parent.name == "LOD1" || renderers[m].transform.parent.name == "LOD2"))
					{
						continue;
					}
					UnityEngine.Object.Destroy(renderers[m].gameObject);
				}
			}
			else
			{
				// Other cars: the driver's LOD child l is appended to car level l, so the driver
				// switches detail with the car; a level with 4 renderers becomes 5.
				Renderer[] renderersConPiloto = new Renderer[renderers.Length + 1];
				for (int n = 0; n < renderers.Length; n++)
				{
					renderersConPiloto[n] = renderers[n];
				}
				renderersConPiloto[renderers.Length] = grupoLodPiloto.transform.GetChild(l).GetComponent<Renderer>();
				lODs[l].renderers = renderersConPiloto;
			}
		}
		// Bounds are recalculated after SetLODs so the appended driver renderers count toward the
		// group's size.
		lodCoche.SetLODs(lODs);
		lodCoche.RecalculateBounds();
		StartCoroutine(DestruirCosasDespuesDeUnFrame(lodCoche));
	}

	/// <summary>
	/// Runs one frame after PonerMaterialEquipo. For the local player it removes the LODGroup and
	/// the driver's LOD1 and LOD2 meshes, then fills miConfigKart with the wheel renderers (except
	/// on a Delorean) and the single LOD0 body renderer. Other cars lose their "Retrovisores"
	/// object.
	/// </summary>
	private IEnumerator DestruirCosasDespuesDeUnFrame(LODGroup lodCoche)
	{
		yield return null;
		if (cochePhotonAsociado.soyJugador)
		{
			UnityEngine.Object.Destroy(lodCoche);
			UnityEngine.Object.Destroy(grupoLodPiloto.transform.GetChild(1).gameObject);
			UnityEngine.Object.Destroy(grupoLodPiloto.transform.GetChild(2).gameObject);
			if (!cochePhotonAsociado.soyDelorean)
			{
				Transform tRuedas = null;
				if ((bool)base.transform.parent)
				{
					tRuedas = base.transform.root.Find("Ruedas");
				}
				if ((bool)tRuedas)
				{
					MeshRenderer[] renderersRuedas = tRuedas.GetComponentsInChildren<MeshRenderer>();
					miConfigKart.renderersRuedas = new MeshRenderer[renderersRuedas.Length];
					miConfigKart.renderersRuedas = renderersRuedas;
				}
			}
			if ((bool)miConfigKart)
			{
				miConfigKart.renderersCarroceria = new MeshRenderer[1];
				Transform tCarroceria = null;
				if ((bool)base.transform.parent)
				{
					tCarroceria = base.transform.parent.Find("LODsCarroceria/LOD0/Carroceria");
				}
				if ((bool)tCarroceria)
				{
					miConfigKart.renderersCarroceria[0] = tCarroceria.GetComponent<MeshRenderer>();
				}
			}
		}
		else
		{
			Transform tRetrovisores = cochePhotonAsociado.transform.Find("RotadorParaAnimacionesCarroceria/Retrovisores");
			if ((bool)tRetrovisores)
			{
				UnityEngine.Object.Destroy(tRetrovisores.gameObject);
			}
		}
	}

	/// <summary>
	/// Started from OnEnable; every 0.1 s it sets which hand models are visible, skipping a tick
	/// while the right power-up hand or right wheel hand is missing. An owner AI follows its
	/// animator state, an owner human follows control scheme and camera, and a remote copy follows
	/// the car's online type.
	/// </summary>
	private IEnumerator CorutinaQueRevisaVisibilidadManosPiloto()
	{
		while (true)
		{
			yield return frecuenciaCorutina;
			if (!(rendererDeManoQueAgarraPowerUpDerecha == null) && !(RendererDeManoQueAgarraVolanteDerecha == null))
			{
				if (photonView.isMine)
				{
					// AI owner: the wheel hand shows while animator layer 0 is in state "volante",
					// otherwise the power-up hand shows.
					if (EsPilotoDeIA())
					{
						AnimatorStateInfo currentAnimatorStateInfo = miAnimator.GetCurrentAnimatorStateInfo(0);
						if (currentAnimatorStateInfo.IsName("volante"))
						{
							rendererDeManoQueAgarraPowerUpDerecha.enabled = false;
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: true);
						}
						else
						{
							rendererDeManoQueAgarraPowerUpDerecha.enabled = true;
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
						}
						continue;
					}
					switch (GameManager.instance.playerGenerico.tipoControlesVR)
					{
					case PlayerGenerico.TipoControlesVR.dosManos:
						// Two-hand control: both models are hidden unless the hand is raised; the
						// pair of calls is repeated as is.
						if (!tieneLaManoLevantada)
						{
							rendererDeManoQueAgarraPowerUpDerecha.enabled = false;
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
							rendererDeManoQueAgarraPowerUpDerecha.enabled = false;
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
						}
						break;
					// Head-only control: in first person the wheel hands hide unless a hand is
					// raised; recreativa and 3D cameras show both.
					case PlayerGenerico.TipoControlesVR.soloCabeza:
						switch (GameManager.instance.tipoCamara)
						{
						case GameManager.TipoCamara.primeraPersona:
							if (!tieneLaManoLevantada)
							{
								RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
								RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
							}
							break;
						case GameManager.TipoCamara.recreativa:
						case GameManager.TipoCamara.camara3d:
							if (!tieneLaManoLevantada)
							{
								RendererDeManoQueAgarraVolanteDerecha.SetActive(value: true);
								RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: true);
							}
							break;
						}
						break;
					// One-hand control in recreativa or 3D: only the wheel hand on the side
					// opposite the player's hand shows, right for left-handed mode and left
					// otherwise.
					case PlayerGenerico.TipoControlesVR.unaMano:
						switch (GameManager.instance.tipoCamara)
						{
						case GameManager.TipoCamara.primeraPersona:
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
							RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
							break;
						case GameManager.TipoCamara.recreativa:
						case GameManager.TipoCamara.camara3d:
							if (Config.modoZurdo)
							{
								RendererDeManoQueAgarraVolanteDerecha.SetActive(value: true);
								RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
							}
							else
							{
								RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
								RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: true);
							}
							break;
						}
						break;
					}
				}
				else
				{
					// Remote copies: player ghosts show power-up hands and hide wheel hands; AI
					// ghosts only force the power-up hands on.
					if (cochePhotonAsociado == null || !(RendererDeManoQueAgarraVolanteDerecha != null))
					{
						continue;
					}
					switch (cochePhotonAsociado.tipoDeCocheOnline)
					{
					case CochePhoton.TipoDeCocheOnline.fantasmaJugador:
						rendererDeManoQueAgarraPowerUpDerecha.enabled = true;
						rendererDeManoQueAgarraPowerUpIzquierda.enabled = true;
						RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
						RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
						break;
					case CochePhoton.TipoDeCocheOnline.fantasmaIA:
						rendererDeManoQueAgarraPowerUpDerecha.enabled = true;
						rendererDeManoQueAgarraPowerUpIzquierda.enabled = true;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each frame it updates the puppet head for the local VR player, then runs one of two paths.
	/// Remote copies follow the network state; the owner updates voice, animator parameters and
	/// button throws.
	/// </summary>
	private void Update()
	{
		float velocidadAnimacion = 0f;
		// Axes are remapped from headset to target: (x, y, z) becomes (-y, z, -x), so a headset
		// yaw of 30 gives a target x of -30.
		if ((bool)cochePhotonAsociado && cochePhotonAsociado.soyJugador && !Config.juegoSinVR && GameManager.instance.tipoCamara != GameManager.TipoCamara.primeraPersona)
		{
			Vector3 localEulerAngles = GameManager.instance.tCabeza.localEulerAngles;
			targetIKRotacionCabezaParaMarioneta.localEulerAngles = new Vector3(0f - localEulerAngles.y, localEulerAngles.z, 0f - localEulerAngles.x);
		}
		if (!photonView.isMine)
		{
			if (tCocheAsociado == null)
			{
				// Remote copy without a car: once the network id is known and PartidaSync has the
				// car, it links both ways and marks the car as an online client copy, with its AI
				// flag.
				if (idPhotonVIewCocheAsociadoSegunRed != -1 && PartidaSync.instance.datosCoches.ContainsKey(idPhotonVIewCocheAsociadoSegunRed))
				{
					PhotonView photonViewCoche = PartidaSync.instance.DameCochePhotonView(idPhotonVIewCocheAsociadoSegunRed);
					if (photonViewCoche != null)
					{
						tCocheAsociado = photonViewCoche.transform;
						cochePhotonAsociado = photonViewCoche.transform.GetComponent<CochePhoton>();
						idPhotonViewCocheAsociadoQueSabeOwner = idPhotonVIewCocheAsociadoSegunRed;
						cochePhotonAsociado.piloto = this;
						if ((bool)cochePhotonAsociado.GetComponent<ConfiguracionKart>())
						{
							cochePhotonAsociado.GetComponent<ConfiguracionKart>().DefinirEstadoDelCocheParaPartidaOnline(ConfiguracionKart.EstadoKartEnPartidaOnline.cocheClient, PartidaSync.instance.datosCoches[idPhotonVIewCocheAsociadoSegunRed].esDeIA);
						}
					}
				}
			}
			else
			{
				// During the first second of the race the driver uses the car's rotation times a
				// fixed quaternion instead of the network rotation. contIni only advances outside
				// the waiting and starting states, so that second starts counting when the race is
				// actually running.
				if (contIni < 1f)
				{
					if ((bool)GameManager.instance && (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera))
					{
						base.transform.position = tCocheAsociado.position + posicionPilotoCorrecta;
						base.transform.rotation = tCocheAsociado.rotation * new Quaternion(0f, 0.7f, 0f, 0.7f);
					}
					else
					{
						contIni += Time.deltaTime;
						base.transform.position = tCocheAsociado.position + posicionPilotoCorrecta;
						base.transform.rotation = tCocheAsociado.rotation * new Quaternion(0f, 0.7f, 0f, 0.7f);
					}
				}
				else if (!finalCarrera)
				{
					base.transform.position = tCocheAsociado.position + posicionPilotoCorrecta;
					base.transform.rotation = tCocheAsociado.rotation * rotacionPilotoCorrecta;
				}
				else
				{
					base.transform.position = posicionPilotoCorrecta;
					base.transform.rotation = rotacionPilotoCorrecta;
				}
				// Voice counts as active when the last packet arrived under one second ago;
				// LastRecvTime is compared with DateTime.Now ticks of 100 ns. The car is only told
				// on the first frame or on a change.
				if ((bool)cochePhotonAsociado && (bool)photonVoiceSpeaker)
				{
					TimeSpan tiempoSinRecibirVoz = new TimeSpan(DateTime.Now.Ticks - photonVoiceSpeaker.LastRecvTime);
					bool recibiendoVoz = tiempoSinRecibirVoz.TotalSeconds < 1.0;
					if (recibiendoVoz != activado || !primeraActivado)
					{
						cochePhotonAsociado.ActivarDesactivarVozOnline(recibiendoVoz);
					}
					primeraActivado = true;
					activado = recibiendoVoz;
				}
			}
			// Everything below needs the car, so remote copies skip it until the car has been
			// linked.
			if (!cochePhotonAsociado)
			{
				return;
			}
			ActualizarLimbsFantasma(deboActivarLimbsCabezaSegunRed, deboActivarLimbsDerSegunRed, deboActivarLimbsIzqSegunRed);
			// The network state is applied once per change; a missing helmet is created first, but
			// only when startFinalizado is set.
			if (estadoPilotoSegunRed != ultimoEstadoPilotoSegunRed)
			{
				ultimoEstadoPilotoSegunRed = estadoPilotoSegunRed;
				if (!cabezaRara && startFinalizado)
				{
					cabezaRara = GameManager.instance.gestorMejoras.DameMiCasco(GameManager.instance.gestorMejoras.DimeMiEquipo(cochePhotonAsociado.miTipoDeCoche), 1, cochePhotonAsociado.cascoPiloto);
					cabezaRara.transform.parent = huesoCabeza;
					cabezaRara.transform.position = huesoCabeza.position;
					cabezaRara.transform.localEulerAngles = Vector3.zero;
					cabezaRara.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				switch (estadoPilotoSegunRed)
				{
				case EstadoPiloto.normal:
					base.transform.localScale = Vector3.one * kEscalaPilotoEnMundo;
					grupoLodPiloto.SetActive(value: true);
					if ((bool)cabezaRara)
					{
						cabezaRara.SetActive(value: true);
					}
					if (!EsPilotoDeIA())
					{
						manoNegraParaRivalOnlineDcha.SetActive(value: true);
						manoNegraParaRivalOnlineIzda.SetActive(value: true);
					}
					break;
				case EstadoPiloto.invisible:
					base.transform.localScale = Vector3.one * kEscalaPilotoEnMundo;
					grupoLodPiloto.SetActive(value: false);
					if (!EsPilotoDeIA())
					{
						manoNegraParaRivalOnlineDcha.SetActive(value: false);
						manoNegraParaRivalOnlineIzda.SetActive(value: false);
					}
					break;
				case EstadoPiloto.maxi:
					base.transform.localScale = Vector3.one * kEscalaPilotoEnMundo * 2f;
					grupoLodPiloto.SetActive(value: true);
					if ((bool)cabezaRara)
					{
						cabezaRara.SetActive(value: true);
					}
					if (!EsPilotoDeIA())
					{
						manoNegraParaRivalOnlineDcha.SetActive(value: true);
						manoNegraParaRivalOnlineIzda.SetActive(value: true);
					}
					break;
				case EstadoPiloto.mini:
					base.transform.localScale = Vector3.one * kEscalaPilotoEnMundo * 0.5f;
					grupoLodPiloto.SetActive(value: true);
					if ((bool)cabezaRara)
					{
						cabezaRara.SetActive(value: true);
					}
					if (!EsPilotoDeIA())
					{
						manoNegraParaRivalOnlineDcha.SetActive(value: true);
						manoNegraParaRivalOnlineIzda.SetActive(value: true);
					}
					break;
				}
			}
			// On a power-up change the previous value is kept and the new one lit on the hand
			// named by the network, or on the last known hand when the network says none.
			// Afterwards the current hand always takes the network value, even none.
			if (powerupActualManoSegunRed != powerupActualMano)
			{
				powerupTickAnterior = powerupActualMano;
				powerupActualMano = powerupActualManoSegunRed;
				if (manoQueAgarraPowerupSegunRed != MovimientoManos.ManoQueAgarraPowerup.ninguna)
				{
					manoQueAgarraPowerupActual = manoQueAgarraPowerupSegunRed;
				}
				if (manoQueAgarraPowerupActual == MovimientoManos.ManoQueAgarraPowerup.derecha)
				{
					if ((bool)manoQueRepresentaPowerupAgarradoDcha)
					{
						manoQueRepresentaPowerupAgarradoDcha.EncenderObjetoPowerupQueToque(powerupActualMano);
					}
				}
				else if ((bool)manoQueRepresentaPowerupAgarradoIzda)
				{
					manoQueRepresentaPowerupAgarradoIzda.EncenderObjetoPowerupQueToque(powerupActualMano);
				}
				manoQueAgarraPowerupActual = manoQueAgarraPowerupSegunRed;
			}
			// If the hammer object exists but the power-up is not hammer-type, the counter grows
			// each frame and the object is destroyed at 10. If it is hammer-type and changed since
			// the last tick, it is re-skinned. The counter resets only while no hammer object
			// exists.
			if (martilloPorEventoOnline != null)
			{
				if (!Powerup.PowerupDelTipoMartillo(powerupActualMano))
				{
					ticksConMartilloInstanciadoSinEstadoCoherente++;
					if (ticksConMartilloInstanciadoSinEstadoCoherente >= kTicksLimiteMartilloConEstadoIncoherente)
					{
						UnityEngine.Object.Destroy(martilloPorEventoOnline);
						martilloPorEventoOnline = null;
					}
				}
				else if (powerupActualMano != powerupTickAnterior)
				{
					martilloPorEventoOnline.GetComponent<MutacionMartillo>().CambiarAspecto(powerupActualMano);
					powerupTickAnterior = powerupActualMano;
				}
			}
			else
			{
				ticksConMartilloInstanciadoSinEstadoCoherente = 0;
			}
		}
		else
		{
			// Owner voice state comes from the recorder's IsTransmitting, or false without a
			// recorder, and is pushed to the car only on the first frame or on a change.
			if ((bool)cochePhotonAsociado && (bool)photonVoiceRecorder)
			{
				bool isTransmitting = photonVoiceRecorder.IsTransmitting;
				if (isTransmitting != activado || !primeraActivado)
				{
					cochePhotonAsociado.ActivarDesactivarVozOnline(isTransmitting);
				}
				primeraActivado = true;
				activado = isTransmitting;
			}
			else if ((bool)cochePhotonAsociado && !photonVoiceRecorder)
			{
				bool transmitiendoVoz = false;
				if (transmitiendoVoz != activado || !primeraActivado)
				{
					cochePhotonAsociado.ActivarDesactivarVozOnline(transmitiendoVoz);
				}
				primeraActivado = true;
				activado = transmitiendoVoz;
			}
			if ((bool)m_vehicle)
			{
				// While the race is starting, gas comes from the player's actions; any brake above
				// 0.1 flips its sign, e.g. gas 0.8 gives 0.4, or -0.4 when braking. The local
				// player marks that the drift force feedback must be reset later.
				if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera)
				{
					volanteDeseado = m_vehicle.steerAngle / m_vehicle.maxSteerAngle;
					gasDeseado = ((!(AccionesJugador.instance.freno > 0.1f)) ? (0.5f * AccionesJugador.instance.gas) : (-0.5f * AccionesJugador.instance.gas));
					if (miConfigKart.soyJugador)
					{
						heHechoForceFeedbackDerrape = true;
					}
				}
				else
				{
					// First frame after the starting state: the drift force feedback is reset
					// once, then the vehicle's own throttle and brake inputs are used with the
					// same 0.5 scale and sign rule.
					if (heHechoForceFeedbackDerrape)
					{
						GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Derrape, 0f, -1f);
						heHechoForceFeedbackDerrape = false;
					}
					volanteDeseado = m_vehicle.steerAngle / m_vehicle.maxSteerAngle;
					gasDeseado = ((!(m_vehicle.brakeInput > 0.1f)) ? (0.5f * m_vehicle.throttleInput) : (-0.5f * m_vehicle.throttleInput));
				}
			}
			// Frame-rate based smoothing: at 60 fps gas moves about 32% and steering about 17% of
			// the remaining gap each frame.
			gasActual = Mathf.Lerp(gasActual, gasDeseado, Time.deltaTime * 19f);
			volanteActual = Mathf.Lerp(volanteActual, volanteDeseado, Time.deltaTime * 10f);
			if (gasHast == 0 && velocidadHash == 0)
			{
				gasHast = Animator.StringToHash("gas");
				velocidadHash = Animator.StringToHash("velocidad");
				volanteHash = Animator.StringToHash("volante");
			}
			if (!EsPilotoDeIA() && !GameManager.instance.enPodio)
			{
				// Human drivers send gas minus brake straight from the player's actions, not the
				// smoothed gasActual; nothing is set on the podium.
				miAnimator.SetFloat(gasHast, AccionesJugador.instance.gas - AccionesJugador.instance.freno);
			}
			if ((bool)miConfigKart)
			{
				if (miConfigKart.soyJugador && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
				{
					velocidadAnimacion = 1f;
				}
				else
				{
					// Speed is the negative local x velocity divided by 10, e.g. 20 m/s along
					// local -x gives 2. A local player in first person always gets 1.
					velocidadAnimacion = (0f - base.transform.InverseTransformDirection(miConfigKart.miRigidBody.velocity).x) / 10f;
				}
				if (!GameManager.instance.enPodio)
				{
					miAnimator.SetFloat(velocidadHash, velocidadAnimacion);
				}
			}
			if (!EsPilotoDeIA() && GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.FinDeCarrera)
			{
				volanteActual = 0f;
			}
			if (!GameManager.instance.enPodio)
			{
				miAnimator.SetFloat(volanteHash, volanteActual);
			}
			UpdateJugadorLanzarConBoton();
			// The M key toggles LIV visibility, passing the current shown flag so a shown driver
			// is hidden and the other way round.
			if (Input.GetKeyDown(KeyCode.M) && Progreso.PlayerProgreso.instance.tengoLIVActivado && puedoCambiarLayerPiloto)
			{
				OcultarMostrarDeLaCamaraAlPiloto(pilotoMostradoLIV);
			}
		}
	}

	/// <summary>
	/// Squash effect on this copy: true hides body, helmet and (for humans) dark hands, false shows
	/// them. Scale returns to the base value either way, which also undoes mini and maxi.
	/// </summary>
	public void ChafarPiloto(bool estado)
	{
		if (estado)
		{
			base.transform.localScale = Vector3.one * kEscalaPilotoEnMundo;
			grupoLodPiloto.SetActive(value: false);
			if ((bool)cabezaRara)
			{
				cabezaRara.SetActive(value: false);
			}
			if (!EsPilotoDeIA())
			{
				manoNegraParaRivalOnlineDcha.SetActive(value: false);
				manoNegraParaRivalOnlineIzda.SetActive(value: false);
			}
		}
		else
		{
			base.transform.localScale = Vector3.one * kEscalaPilotoEnMundo;
			grupoLodPiloto.SetActive(value: true);
			if ((bool)cabezaRara)
			{
				cabezaRara.SetActive(value: true);
			}
			if (!EsPilotoDeIA())
			{
				manoNegraParaRivalOnlineDcha.SetActive(value: true);
				manoNegraParaRivalOnlineIzda.SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// Called every remote frame. It switches each limb on or off from the network flags, forcing
	/// full weights with an off and on cycle of the solver. It then lerps the auxiliary head and
	/// hand targets toward the received offsets and copies the hand targets onto the car's ghost
	/// wheel helpers.
	/// </summary>
	private void ActualizarLimbsFantasma(bool limbCab, bool limbDer, bool limbIzq)
	{
		// Fixed step per call, not scaled by frame time: the lerp fraction is 0.16. Hammer
		// power-ups double it for each hand block in turn, so the right hand gets 0.32 and the
		// left hand 0.64.
		float pasoInterpolacion = 0.016f;
		if (limbCab && (bool)limbCabeza)
		{
			if (!limbCabeza.enabled || limbCabeza.solver.IKPositionWeight != pesoIKPositionCabezaSegunRed)
			{
				limbCabeza.enabled = false;
				limbCabeza.solver.IKPositionWeight = 1f;
				limbCabeza.solver.IKRotationWeight = 1f;
				if (!limbCabeza.enabled)
				{
					limbCabeza.enabled = true;
				}
			}
		}
		else if ((bool)limbCabeza && limbCabeza.enabled)
		{
			limbCabeza.enabled = false;
		}
		if (limbDer && (bool)limbManoDcha)
		{
			if (!limbManoDcha.enabled || limbManoDcha.solver.IKPositionWeight != pesoIKPositionManoDchaSegunRed)
			{
				// The right limb is retargeted to the car's ghost wheel helper, which the block
				// further down moves to the lerped right target.
				limbManoDcha.enabled = false;
				limbManoDcha.solver.target = cochePhotonAsociado.helperManoDerVolanteFantasmaOnline;
				limbManoDcha.solver.IKPositionWeight = 1f;
				limbManoDcha.solver.IKRotationWeight = 1f;
				if (limbManoDcha.solver.IKPositionWeight < 1f)
				{
					rendererDeManoQueAgarraPowerUpDerecha.enabled = true;
					limbManoDcha.enabled = false;
				}
				else
				{
					limbManoDcha.enabled = true;
				}
			}
		}
		else if ((bool)limbManoDcha && limbManoDcha.enabled)
		{
			limbManoDcha.enabled = false;
		}
		// The power-up hands end up enabled after every call, whatever the limb flags were.
		if ((bool)rendererDeManoQueAgarraPowerUpDerecha)
		{
			rendererDeManoQueAgarraPowerUpDerecha.enabled = true;
		}
		if (limbIzq && (bool)limbManoIzda)
		{
			if (!limbManoIzda.enabled || limbManoIzda.solver.IKPositionWeight != pesoIKPositionManoIzdaSegunRed)
			{
				limbManoIzda.enabled = false;
				limbManoIzda.solver.target = cochePhotonAsociado.helperManoIzqVolanteFantasmaOnline;
				limbManoIzda.solver.IKPositionWeight = 1f;
				limbManoIzda.solver.IKRotationWeight = 1f;
				if (limbManoIzda.solver.IKPositionWeight < 1f)
				{
					rendererDeManoQueAgarraPowerUpIzquierda.enabled = true;
					limbManoIzda.enabled = false;
				}
				else
				{
					limbManoIzda.enabled = true;
				}
			}
		}
		else if ((bool)limbManoIzda && limbManoIzda.enabled)
		{
			limbManoIzda.enabled = false;
		}
		if ((bool)rendererDeManoQueAgarraPowerUpIzquierda)
		{
			rendererDeManoQueAgarraPowerUpIzquierda.enabled = true;
		}
		if ((bool)tTargetAuxiliarLimbIKCabeza)
		{
			// Offsets are relative to the driver's current position, so the head target follows
			// the driver while it eases toward the received pose.
			posicionTargetLimbIKCabezaActual = Vector3.Lerp(posicionTargetLimbIKCabezaActual, posicionTargetLimbIKCabezaCorrecta, pasoInterpolacion * 10f);
			tTargetAuxiliarLimbIKCabeza.position = base.transform.position + posicionTargetLimbIKCabezaActual;
			tTargetAuxiliarLimbIKCabeza.rotation = Quaternion.Lerp(tTargetAuxiliarLimbIKCabeza.rotation, rotacionTargetLimbIKCabezaCorrecta, pasoInterpolacion * 10f);
		}
		if ((bool)cochePhotonAsociado.helperManoDerVolanteFantasmaOnline && (bool)tTargetAuxiliarLimbIKManoDcha)
		{
			if (Powerup.PowerupDelTipoMartillo(powerupActualManoSegunRed))
			{
				pasoInterpolacion *= 2f;
			}
			posicionTargetLimbIKManoDchaActual = Vector3.Lerp(posicionTargetLimbIKManoDchaActual, posicionTargetLimbIKManoDchaCorrecta, pasoInterpolacion * 10f);
			tTargetAuxiliarLimbIKManoDcha.position = base.transform.position + posicionTargetLimbIKManoDchaActual;
			tTargetAuxiliarLimbIKManoDcha.rotation = Quaternion.Lerp(tTargetAuxiliarLimbIKManoDcha.rotation, rotacionTargetLimbIKManoDchaCorrecta, pasoInterpolacion * 10f);
			// Moving the ghost helper moves the right limb's solver target, because the limb was
			// pointed at that helper above.
			cochePhotonAsociado.helperManoDerVolanteFantasmaOnline.position = tTargetAuxiliarLimbIKManoDcha.position;
			cochePhotonAsociado.helperManoDerVolanteFantasmaOnline.rotation = tTargetAuxiliarLimbIKManoDcha.rotation;
		}
		if ((bool)cochePhotonAsociado.helperManoIzqVolanteFantasmaOnline && (bool)tTargetAuxiliarLimbIKManoIzda)
		{
			if (Powerup.PowerupDelTipoMartillo(powerupActualManoSegunRed))
			{
				pasoInterpolacion *= 2f;
			}
			posicionTargetLimbIKManoIzdaActual = Vector3.Lerp(posicionTargetLimbIKManoIzdaActual, posicionTargetLimbIKManoIzdaCorrecta, pasoInterpolacion * 10f);
			tTargetAuxiliarLimbIKManoIzda.position = base.transform.position + posicionTargetLimbIKManoIzdaActual;
			tTargetAuxiliarLimbIKManoIzda.rotation = Quaternion.Lerp(tTargetAuxiliarLimbIKManoIzda.rotation, rotacionTargetLimbIKManoIzdaCorrecta, pasoInterpolacion * 10f);
			cochePhotonAsociado.helperManoIzqVolanteFantasmaOnline.position = tTargetAuxiliarLimbIKManoIzda.position;
			cochePhotonAsociado.helperManoIzqVolanteFantasmaOnline.rotation = tTargetAuxiliarLimbIKManoIzda.rotation;
		}
	}

	private void OnEnable()
	{
		// Each enable starts a new visibility loop.
		StartCoroutine(CorutinaQueRevisaVisibilidadManosPiloto());
	}

	/// <summary>
	/// Puts neck and spine back to their captured pose and moves the helmet and its direct children
	/// to layer "coche". It clears and disables the head limb, handles the hand limbs, hides the
	/// remote head, and then shows at most one remote hand.
	/// </summary>
	public void DesactivarLimbsIK(bool desactivarManoDerecha = true, bool desactivarManoIzquierda = true)
	{
		huesoColumna.localPosition = vPosicionInicialColumna;
		huesoColumna.localRotation = qRotacionInicialColumna;
		huesoCuello.localPosition = vPosicionInicialCuello;
		huesoCuello.localRotation = qRotacionInicialCuello;
		if (cabezaRara != null)
		{
			cabezaRara.layer = LayerMask.NameToLayer("coche");
			foreach (Transform hijo in cabezaRara.transform)
			{
				hijo.gameObject.layer = LayerMask.NameToLayer("coche");
			}
		}
		limbCabeza.solver.target = null;
		if (limbCabeza.enabled)
		{
			limbCabeza.enabled = false;
		}
		if (desactivarManoIzquierda && limbManoIzda.enabled)
		{
			limbManoIzda.enabled = true;
		}
		if (desactivarManoDerecha && limbManoDcha.enabled)
		{
			limbManoDcha.enabled = false;
		}
		tCabezaRemota.gameObject.SetActive(value: false);
		// While a power-up is held or the car is cogiendoArriba, only the remote hand matching the
		// player's side stays visible, left in left-handed mode; otherwise both hide.
		if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno || GameManager.instance.configKartJugador.miColisionesCoche.cogiendoArriba)
		{
			if (Config.modoZurdo)
			{
				raymanManoRemotaIzda.miRenderer.enabled = true;
				raymanManoRemotaDcha.miRenderer.enabled = false;
			}
			else
			{
				raymanManoRemotaIzda.miRenderer.enabled = false;
				raymanManoRemotaDcha.miRenderer.enabled = true;
			}
		}
		else
		{
			raymanManoRemotaDcha.miRenderer.enabled = false;
			raymanManoRemotaIzda.miRenderer.enabled = false;
		}
	}

	/// <summary>
	/// AI drivers are recognised by having no head limb; this also selects the serialization layout
	/// in OnPhotonSerializeView.
	/// </summary>
	public bool EsPilotoDeIA()
	{
		return limbCabeza == null;
	}

	/// <summary>
	/// Points the head and hand limbs for the local driver. With activarlosParaMarioneta it also
	/// applies the control-scheme rules for remote hands, wheel hands and IK targets, and records
	/// in two flags which hand targets changed. Layers and the head target are set in every case,
	/// and ApagarYEncenderIKDebidoABug then cycles only the changed hands.
	/// </summary>
	public void ActivarLimbsIK(bool activarlosParaMarioneta = false)
	{
		bool apagarYEncenderManoDcha = false;
		bool apagarYEncenderManoIzda = false;
		if (activarlosParaMarioneta)
		{
			tCabezaRemota.gameObject.SetActive(value: true);
			switch (GameManager.instance.playerGenerico.tipoControlesVR)
			{
			// One-hand control: all three network flags on. In first person the active hand's
			// remote model hides; with button steering or a 3D camera it shows and the other
			// remote hand hides.
			case PlayerGenerico.TipoControlesVR.unaMano:
				flagActivarLimbsCabezaParaOwner = true;
				flagActivarLimbsDerParaOwner = true;
				flagActivarLimbsIzqParaOwner = true;
				if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
				{
					if (Config.modoZurdo)
					{
						tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
					}
					else
					{
						tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = false;
					}
				}
				else if (!Config.giroDetectadoPorRotacionDelMando || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
				{
					if (Config.modoZurdo)
					{
						tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = true;
					}
					else
					{
						tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = true;
					}
				}
				if (Config.modoZurdo)
				{
					if (!Config.giroDetectadoPorRotacionDelMando || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
					{
						tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = false;
					}
				}
				else if (!Config.giroDetectadoPorRotacionDelMando || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
				{
					tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
				}
				// Wheel hands: with button steering or a 3D camera the free hand's wheel model
				// shows and the active hand's hides. With controller-rotation steering in
				// recreativa only the active side's wheel hand hides.
				if (!Config.giroDetectadoPorRotacionDelMando || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
				{
					if (Config.modoZurdo)
					{
						if (RendererDeManoQueAgarraVolanteIzquierda != null)
						{
							RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
						}
						if (RendererDeManoQueAgarraVolanteDerecha != null)
						{
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: true);
						}
					}
					else
					{
						if (RendererDeManoQueAgarraVolanteIzquierda != null)
						{
							RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: true);
						}
						if (RendererDeManoQueAgarraVolanteDerecha != null)
						{
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
						}
					}
				}
				if (Config.giroDetectadoPorRotacionDelMando && GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa)
				{
					if (Config.modoZurdo)
					{
						if (RendererDeManoQueAgarraVolanteDerecha != null)
						{
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
						}
					}
					else if (RendererDeManoQueAgarraVolanteIzquierda != null)
					{
						RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
					}
				}
				limbCabeza.enabled = true;
				// First person: both hands follow GameManager's Rayman helpers. Left-handed: right
				// hand to the wheel offset target, left to the remote helper. Otherwise the
				// reverse, but the target only changes when controller-rotation steering is off,
				// while the change flag is still set.
				if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
				{
					if (limbManoDcha.solver.target != GameManager.instance.manoRaymanDcha.tHelperIK)
					{
						limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
						apagarYEncenderManoDcha = true;
					}
					if (limbManoIzda.solver.target != GameManager.instance.manoRaymanIzda.tHelperIK)
					{
						limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
						apagarYEncenderManoIzda = true;
					}
				}
				else if (Config.modoZurdo)
				{
					if (limbManoDcha.solver.target != targetIKParaManoVolanteDcha)
					{
						limbManoDcha.solver.target = targetIKParaManoVolanteDcha;
						apagarYEncenderManoDcha = true;
					}
					if (limbManoIzda.solver.target != tHelperIKManoRemotaIzda)
					{
						limbManoIzda.solver.target = tHelperIKManoRemotaIzda;
						apagarYEncenderManoIzda = true;
					}
				}
				else
				{
					if (limbManoDcha.solver.target != tHelperIKManoRemotaDcha)
					{
						if (!Config.giroDetectadoPorRotacionDelMando)
						{
							limbManoDcha.solver.target = tHelperIKManoRemotaDcha;
						}
						apagarYEncenderManoDcha = true;
					}
					if (limbManoIzda.solver.target != targetIKParaManoVolanteIzda)
					{
						if (!Config.giroDetectadoPorRotacionDelMando)
						{
							limbManoIzda.solver.target = targetIKParaManoVolanteIzda;
						}
						apagarYEncenderManoIzda = true;
					}
				}
				break;
			// Two-hand control: all flags on, both remote hands visible and the head limb enabled;
			// hand targets are left as they are.
			case PlayerGenerico.TipoControlesVR.dosManos:
				flagActivarLimbsCabezaParaOwner = true;
				flagActivarLimbsDerParaOwner = true;
				flagActivarLimbsIzqParaOwner = true;
				tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = true;
				tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = true;
				if (!limbCabeza.enabled)
				{
					limbCabeza.enabled = true;
				}
				break;
			// Head-only control: the head flag is only sent when playing with VR; both hand flags
			// are always on.
			case PlayerGenerico.TipoControlesVR.soloCabeza:
			{
				if (Config.juegoSinVR)
				{
					flagActivarLimbsCabezaParaOwner = false;
				}
				else
				{
					flagActivarLimbsCabezaParaOwner = true;
				}
				flagActivarLimbsDerParaOwner = true;
				flagActivarLimbsIzqParaOwner = true;
				// Holding a power-up or cogiendoArriba: the right hand follows the right Rayman
				// helper. The left hand follows the left Rayman helper in first person, or else
				// the left wheel target with the left wheel hand visible.
				if (GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno || GameManager.instance.configKartJugador.miColisionesCoche.cogiendoArriba)
				{
					if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && miConfigKart.soyJugador)
					{
						tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
						tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = true;
						if (RendererDeManoQueAgarraVolanteIzquierda != null)
						{
							RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
						}
						if (RendererDeManoQueAgarraVolanteDerecha != null)
						{
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
						}
						if (limbManoIzda.solver.target != GameManager.instance.manoRaymanIzda.tHelperIK)
						{
							limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
							apagarYEncenderManoIzda = true;
						}
					}
					else
					{
						tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = true;
						tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
						if (RendererDeManoQueAgarraVolanteIzquierda != null)
						{
							RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: true);
						}
						if (RendererDeManoQueAgarraVolanteDerecha != null)
						{
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
						}
						if (limbManoIzda.solver.target != targetIKParaManoVolanteIzda)
						{
							limbManoIzda.solver.target = targetIKParaManoVolanteIzda;
							apagarYEncenderManoIzda = true;
						}
					}
					if (limbManoDcha.solver.target != GameManager.instance.manoRaymanDcha.tHelperIK)
					{
						limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
						apagarYEncenderManoDcha = true;
					}
					// Head-only player in recreativa: right-hand IK is released, and the right
					// Rayman hand is parented at zero offset to the recreativa body helper, or to
					// the non-VR hand helper without VR.
					if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miConfigKart.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
					{
						DesactivarLimbsIK(desactivarManoDerecha: true, desactivarManoIzquierda: false);
						Transform padre = GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.helperManoCuerpo;
						if (Config.juegoSinVR)
						{
							padre = GameManager.instance.movimientoManos.tHelperManoDcha;
						}
						GameManager.instance.manoRaymanDcha.transform.SetParent(padre);
						GameManager.instance.manoRaymanDcha.transform.localPosition = new Vector3(0f, 0f, 0f);
						GameManager.instance.manoRaymanDcha.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
					}
					else if (miConfigKart.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
					{
						GameManager.instance.manoRaymanDcha.transform.SetParent(GameManager.instance.movimientoManos.tHelperManoDcha);
						GameManager.instance.manoRaymanDcha.transform.localPosition = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localPosition;
						GameManager.instance.manoRaymanDcha.transform.localRotation = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localRotation;
						GameManager.instance.manoRaymanDcha.transform.localScale = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localScale;
					}
				}
				else
				{
					if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && miConfigKart.soyJugador)
					{
						tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
						tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = false;
						if (RendererDeManoQueAgarraVolanteIzquierda != null)
						{
							RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: false);
						}
						if (RendererDeManoQueAgarraVolanteDerecha != null)
						{
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: false);
						}
						if (limbManoIzda.solver.target != GameManager.instance.manoRaymanIzda.tHelperIK)
						{
							limbManoIzda.solver.target = GameManager.instance.manoRaymanIzda.tHelperIK;
							apagarYEncenderManoIzda = true;
						}
						GameManager.instance.manoRaymanDcha.miRenderer.enabled = true;
					}
					else
					{
						if (GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d && miConfigKart.soyJugador)
						{
							GameManager.instance.manoRaymanDcha.miRenderer.enabled = false;
							GameManager.instance.manoRaymanIzda.miRenderer.enabled = false;
						}
						tManoRemotaDcha.GetComponent<ManoRayman>().miRenderer.enabled = false;
						tManoRemotaIzda.GetComponent<ManoRayman>().miRenderer.enabled = false;
						if (RendererDeManoQueAgarraVolanteIzquierda != null)
						{
							RendererDeManoQueAgarraVolanteIzquierda.SetActive(value: true);
						}
						if (RendererDeManoQueAgarraVolanteDerecha != null)
						{
							RendererDeManoQueAgarraVolanteDerecha.SetActive(value: true);
						}
						if (limbManoIzda.solver.target != targetIKParaManoVolanteIzda)
						{
							limbManoIzda.solver.target = targetIKParaManoVolanteIzda;
							apagarYEncenderManoIzda = true;
						}
					}
					if (limbManoDcha.solver.IKPositionWeight != 1f)
					{
						limbManoDcha.solver.IKPositionWeight = 1f;
						apagarYEncenderManoDcha = true;
					}
					if (limbManoIzda.solver.IKPositionWeight != 1f)
					{
						limbManoIzda.solver.IKPositionWeight = 1f;
						apagarYEncenderManoIzda = true;
					}
					// Head-only player in recreativa: the recreativa wheel limb gets full weight,
					// both hands are cycled, and the right Rayman hand is placed on the wheel
					// offset and closed; other cameras get the same placement without the cycle.
					if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && miConfigKart.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
					{
						GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.limbManoDcha.solver.IKPositionWeight = 1f;
						StartCoroutine(ApagarYEncenderIKDebidoABug(manoDer: true, manoIzq: true));
						GameManager.instance.manoRaymanDcha.transform.SetParent(GameManager.instance.movimientoManos.tHelperManoDcha);
						GameManager.instance.manoRaymanDcha.transform.localPosition = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localPosition;
						GameManager.instance.manoRaymanDcha.transform.localRotation = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localRotation;
						GameManager.instance.manoRaymanDcha.transform.localScale = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localScale;
						GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", value: true);
					}
					else if (miConfigKart.soyJugador && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
					{
						GameManager.instance.manoRaymanDcha.transform.SetParent(GameManager.instance.movimientoManos.tHelperManoDcha);
						GameManager.instance.manoRaymanDcha.transform.localPosition = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localPosition;
						GameManager.instance.manoRaymanDcha.transform.localRotation = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localRotation;
						GameManager.instance.manoRaymanDcha.transform.localScale = GameManager.instance.movimientoManos.tOffsetManoHijaVolanteDcha.localScale;
						GameManager.instance.manoRaymanDcha.miAnimator.SetBool("Agarrar", value: true);
					}
					if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
					{
						if (limbManoDcha.solver.target != GameManager.instance.manoRaymanDcha.tHelperIK)
						{
							limbManoDcha.solver.target = GameManager.instance.manoRaymanDcha.tHelperIK;
							apagarYEncenderManoDcha = true;
						}
					}
					else if (limbManoDcha.solver.target != targetIKParaManoVolanteDcha)
					{
						limbManoDcha.solver.target = targetIKParaManoVolanteDcha;
						apagarYEncenderManoDcha = true;
					}
				}
				break;
			}
			}
		}
		// With LIV shown, the whole driver goes to layer "sala"; otherwise only the helmet goes to
		// "cabezaPiloto".
		if (Progreso.PlayerProgreso.instance.tengoLIVActivado && puedoCambiarLayerPiloto && pilotoMostradoLIV)
		{
			Utils.SetLayerRecursively(base.gameObject, LayerMask.NameToLayer("sala"));
		}
		else if (cabezaRara != null)
		{
			layerCabezaPiloto = LayerMask.NameToLayer("cabezaPiloto");
			Utils.SetLayerRecursively(cabezaRara.gameObject, layerCabezaPiloto);
			if (Config.juegoSinVR)
			{
				limbCabeza.enabled = false;
			}
			else
			{
				limbCabeza.enabled = true;
			}
		}
		if (Config.juegoSinVR)
		{
			limbCabeza.enabled = false;
		}
		else
		{
			// With VR, the head limb is always on. In first person it follows GameManager's head
			// helper at full weight, unless head-only control holds a hammer. In every other case
			// it aims at the remote head helper with position weight 0 and rotation weight 1, so
			// it only turns.
			if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && ((Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza && !Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano)) || Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza))
			{
				limbCabeza.solver.IKPositionWeight = 1f;
				limbCabeza.solver.IKRotationWeight = 1f;
				limbCabeza.enabled = true;
				limbCabeza.solver.target = GameManager.instance.tHelperIKCabeza;
			}
			else
			{
				limbCabeza.solver.IKPositionWeight = 0f;
				limbCabeza.solver.IKRotationWeight = 1f;
				limbCabeza.enabled = true;
				limbCabeza.solver.target = tHelperIKCabezaRemota;
			}
		}
		// Hands whose target changed are cycled off for one frame so the solver starts from the
		// new target.
		apagar = StartCoroutine(ApagarYEncenderIKDebidoABug(apagarYEncenderManoDcha, apagarYEncenderManoIzda));
	}

	/// <summary>
	/// -1 means leave that hand unchanged: CambiarPesosIK(0.5f) sets the right hand's position and
	/// rotation weights to 0.5, leaves the left one alone and cycles only the right limb.
	/// </summary>
	public void CambiarPesosIK(float valorDer = -1f, float valorIzq = -1f)
	{
		bool manoDer = false;
		bool manoIzq = false;
		if (valorDer != -1f)
		{
			limbManoDcha.solver.IKPositionWeight = valorDer;
			limbManoDcha.solver.IKRotationWeight = valorDer;
			manoDer = true;
		}
		if (valorIzq != -1f)
		{
			limbManoIzda.solver.IKPositionWeight = valorIzq;
			limbManoIzda.solver.IKRotationWeight = valorIzq;
			manoIzq = true;
		}
		apagar = StartCoroutine(ApagarYEncenderIKDebidoABug(manoDer, manoIzq));
	}

	/// <summary>
	/// Switches both hand limbs off and on at once, then keeps the requested ones disabled for one
	/// frame and re-enables both. Both end up enabled whatever the arguments were.
	/// </summary>
	public IEnumerator ApagarYEncenderIKDebidoABug(bool manoDer = true, bool manoIzq = true)
	{
		limbManoDcha.enabled = false;
		limbManoIzda.enabled = false;
		limbManoIzda.enabled = true;
		limbManoDcha.enabled = true;
		if (manoDer)
		{
			limbManoDcha.enabled = false;
		}
		if (manoIzq)
		{
			limbManoIzda.enabled = false;
		}
		yield return null;
		limbManoIzda.enabled = true;
		limbManoDcha.enabled = true;
		apagar = null;
	}

	/// <summary>
	/// LIV shown puts the whole driver on "sala". Recreativa and 3D cameras put the helmet on the
	/// car layer, and first person puts it on the head layer; layerCoches and layerCabezaPiloto are
	/// only valid after Start's second frame.
	/// </summary>
	public void RestaurarLayerCabeza()
	{
		if (Progreso.PlayerProgreso.instance.tengoLIVActivado && puedoCambiarLayerPiloto && pilotoMostradoLIV)
		{
			Utils.SetLayerRecursively(base.gameObject, LayerMask.NameToLayer("sala"));
		}
		else if (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa || GameManager.instance.tipoCamara == GameManager.TipoCamara.camara3d)
		{
			if (cabezaRara != null)
			{
				Utils.SetLayerRecursively(cabezaRara.gameObject, layerCoches);
			}
		}
		else if (cabezaRara != null)
		{
			Utils.SetLayerRecursively(cabezaRara.gameObject, layerCabezaPiloto);
		}
	}

	/// <summary>
	/// Stream order is fixed and the reader must match it: car id, position, rotation and state,
	/// then for humans three flags, three position offsets and three rotations, then power-up and
	/// hand as ints. Each side checks EsPilotoDeIA on its own copy, so both must agree on whether
	/// limbCabeza exists.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(idPhotonViewCocheAsociadoQueSabeOwner);
			if (!finalCarrera)
			{
				// While racing, position is sent as an offset from the car and rotation as local
				// rotation; after the race both are world values.
				stream.SendNext(base.transform.position - cochePhotonAsociado.transform.position);
				stream.SendNext(base.transform.localRotation);
			}
			else
			{
				stream.SendNext(base.transform.position);
				stream.SendNext(base.transform.rotation);
			}
			stream.SendNext((int)estadoPilotoParaOwner);
			if (!EsPilotoDeIA())
			{
				stream.SendNext(flagActivarLimbsCabezaParaOwner);
				stream.SendNext(flagActivarLimbsDerParaOwner);
				stream.SendNext(flagActivarLimbsIzqParaOwner);
				// The head sends the bone's offset from the driver, not the target's, so the
				// remote head copies the pose the solver reached.
				if (limbCabeza.solver.target != null)
				{
					Vector3 position = huesoCabeza.position;
					stream.SendNext(position - base.transform.position);
				}
				else
				{
					stream.SendNext(Vector3.zero);
				}
				if (limbManoDcha.solver.target != null)
				{
					Vector3 posicionManoDcha = limbManoDcha.solver.target.position;
					// If the hand limb is off or below full weight the hand is not at its target,
					// so the real hand is sent instead: GameManager's Rayman hand in first person
					// without head-only control, otherwise the remote Rayman hand or, failing
					// that, the driver's position (a zero offset).
					if (!limbManoDcha.enabled || limbManoDcha.solver.GetIKPositionWeight() < 1f)
					{
						if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
						{
							posicionManoDcha = GameManager.instance.manoRaymanDcha.transform.position;
						}
						else
						{
							posicionManoDcha = ((!raymanManoRemotaDcha) ? base.transform.position : raymanManoRemotaDcha.transform.position);
						}
					}
					stream.SendNext(posicionManoDcha - base.transform.position);
				}
				else
				{
					stream.SendNext(Vector3.zero);
				}
				if (limbManoIzda.solver.target != null)
				{
					Vector3 posicionManoIzda = limbManoIzda.solver.target.position;
					if (!limbManoIzda.enabled || limbManoIzda.solver.GetIKPositionWeight() < 1f)
					{
						if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
						{
							posicionManoIzda = GameManager.instance.manoRaymanIzda.transform.position;
						}
						else
						{
							posicionManoIzda = ((!raymanManoRemotaIzda) ? base.transform.position : raymanManoRemotaIzda.transform.position);
						}
					}
					stream.SendNext(posicionManoIzda - base.transform.position);
				}
				else
				{
					stream.SendNext(Vector3.zero);
				}
				if (limbCabeza.solver.target != null)
				{
					stream.SendNext(limbCabeza.solver.target.rotation);
				}
				else
				{
					stream.SendNext(Quaternion.identity);
				}
				bool noEsPrimeraPersona = GameManager.instance.tipoCamara != GameManager.TipoCamara.primeraPersona;
				if (limbManoDcha.solver.target != null)
				{
					Quaternion rotacionManoDcha = limbManoDcha.solver.target.rotation;
					// Same substitution for rotation: a partial or disabled limb sends the real
					// hand's rotation, or the driver's rotation as a fallback.
					if (!limbManoDcha.enabled || limbManoDcha.solver.GetIKPositionWeight() < 1f)
					{
						if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
						{
							rotacionManoDcha = GameManager.instance.manoRaymanDcha.transform.rotation;
						}
						else
						{
							rotacionManoDcha = ((!raymanManoRemotaDcha) ? base.transform.rotation : raymanManoRemotaDcha.transform.rotation);
						}
					}
					else if (noEsPrimeraPersona)
					{
						rotacionManoDcha = limbManoDcha.solver.target.rotation;
					}
					stream.SendNext(rotacionManoDcha);
				}
				else
				{
					stream.SendNext(Quaternion.identity);
				}
				if (limbManoIzda.solver.target != null)
				{
					Quaternion rotacionManoIzda = limbManoIzda.solver.target.rotation;
					if (!limbManoIzda.enabled || limbManoIzda.solver.GetIKPositionWeight() < 1f)
					{
						if (GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)
						{
							rotacionManoIzda = GameManager.instance.manoRaymanIzda.transform.rotation;
						}
						else
						{
							rotacionManoIzda = ((!raymanManoRemotaIzda) ? base.transform.rotation : raymanManoRemotaIzda.transform.rotation);
						}
					}
					else if (noEsPrimeraPersona)
					{
						rotacionManoIzda = limbManoIzda.solver.target.rotation;
					}
					stream.SendNext(rotacionManoIzda);
				}
				else
				{
					stream.SendNext(Quaternion.identity);
				}
			}
			stream.SendNext((int)powerupActualManoParaOwner);
			stream.SendNext((int)manoQueAgarraPowerupParaOwner);
			return;
		}
		// Reading mirrors the write order; values are unboxed into the "SegunRed" and "Correcta"
		// fields that Update and ActualizarLimbsFantasma use.
		object idCocheAsociado = stream.ReceiveNext();
		idPhotonVIewCocheAsociadoSegunRed = (int)idCocheAsociado;
		posicionPilotoCorrecta = (Vector3)stream.ReceiveNext();
		rotacionPilotoCorrecta = (Quaternion)stream.ReceiveNext();
		estadoPilotoSegunRed = (EstadoPiloto)stream.ReceiveNext();
		if (!EsPilotoDeIA())
		{
			deboActivarLimbsCabezaSegunRed = (bool)stream.ReceiveNext();
			deboActivarLimbsDerSegunRed = (bool)stream.ReceiveNext();
			deboActivarLimbsIzqSegunRed = (bool)stream.ReceiveNext();
			posicionTargetLimbIKCabezaCorrecta = (Vector3)stream.ReceiveNext();
			posicionTargetLimbIKManoDchaCorrecta = (Vector3)stream.ReceiveNext();
			posicionTargetLimbIKManoIzdaCorrecta = (Vector3)stream.ReceiveNext();
			rotacionTargetLimbIKCabezaCorrecta = (Quaternion)stream.ReceiveNext();
			rotacionTargetLimbIKManoDchaCorrecta = (Quaternion)stream.ReceiveNext();
			rotacionTargetLimbIKManoIzdaCorrecta = (Quaternion)stream.ReceiveNext();
		}
		powerupActualManoSegunRed = (Powerup.TipoPowerup)(int)stream.ReceiveNext();
		manoQueAgarraPowerupSegunRed = (MovimientoManos.ManoQueAgarraPowerup)(int)stream.ReceiveNext();
		// After each read both hand flags are forced true, so remote hands always run IK while the
		// head keeps the sent flag.
		deboActivarLimbsDerSegunRed = true;
		deboActivarLimbsIzqSegunRed = true;
	}

	/// <summary>
	/// haciendoAnimacionCoger blocks UpdateJugadorLanzarConBoton from starting a throw while the
	/// grab animation runs.
	/// </summary>
	private void PrepararManoParaLanzar()
	{
		haciendoAnimacionCoger = true;
		animacionesPiloto.IniciarAnimacionCoger();
	}

	/// <summary>
	/// Starts a button throw. It records the mission flag for power-ups picked from the ground,
	/// captures the held power-up and its kart-local direction, plays a throw sound, and picks the
	/// animation for the type; hammer types and some banana combinations start nothing here.
	/// </summary>
	private void IniciarLanzarPowerConBoton(AnimacionesPiloto.DireccionLanzamientoPwUp tipoDireccionLanzamiento)
	{
		if (GameManager.instance.movimientoManos.llevoPowerupRecogidoDelSuelo)
		{
			GameManager.instance.misionHaLanzadoUnPowerupRecogidoDelSuelo = true;
			GameManager.instance.movimientoManos.llevoPowerupRecogidoDelSuelo = false;
		}
		pwALanzar = GameManager.instance.movimientoManos.PowerupActualEnMano;
		// Button direction (x, y) becomes kart-local (y, 0, x), so (0, 1) turns into (1, 0, 0).
		direccionLanzamientoConBotones.x = AccionesJugador.instance.botonesLanzamiento.direccionLanzamiento.y;
		direccionLanzamientoConBotones.z = AccionesJugador.instance.botonesLanzamiento.direccionLanzamiento.x;
		if (Powerup.PowerupDelTipoGallina(pwALanzar))
		{
			ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonAsociado.canalDefault, "sonidoLanzarGallina", 1f, 0f, puedeSobreEscribir: false, cochePhotonAsociado.soyJugador);
		}
		else if (!Powerup.PowerupDelTipoBrirero(pwALanzar) && !Powerup.PowerupDelTipoPocionMaxi(pwALanzar) && !Powerup.PowerupDelTipoEscudo(pwALanzar))
		{
			// Generic throw clips end in a number: randomSonido when it is not -1, otherwise a
			// random integer from 1 to 3, since Range excludes its upper bound.
			string clipId = ((ManagerSonidos.instance.randomSonido != -1) ? ("sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido) : ("sonidoLanzarGenerico0" + UnityEngine.Random.Range(1, 4)));
			ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhotonAsociado.canalDefault, clipId, 1f, 0f, puedeSobreEscribir: false, cochePhotonAsociado.soyJugador);
		}
		switch (pwALanzar)
		{
		case Powerup.TipoPowerup.gallina:
		case Powerup.TipoPowerup.gallinaBrirero:
		case Powerup.TipoPowerup.gallinaPlatano:
		case Powerup.TipoPowerup.gallinaPocionmini:
		case Powerup.TipoPowerup.gallinaPocionmaxi:
		case Powerup.TipoPowerup.gallinaMartillo:
		case Powerup.TipoPowerup.gallinaBazoka:
		case Powerup.TipoPowerup.gallinaHielo:
		case Powerup.TipoPowerup.gallinaEscudo:
		case Powerup.TipoPowerup.platano:
		case Powerup.TipoPowerup.platanoBrirero:
		case Powerup.TipoPowerup.platanoPocionmaxi:
		case Powerup.TipoPowerup.pocionmini:
		case Powerup.TipoPowerup.hielo:
		case Powerup.TipoPowerup.hieloBrirero:
		case Powerup.TipoPowerup.hieloPocionmaxi:
		case Powerup.TipoPowerup.hieloEscudo:
		case Powerup.TipoPowerup.tocho:
			animacionesPiloto.IniciarAnimacionLanzar(tipoDireccionLanzamiento);
			break;
		case Powerup.TipoPowerup.brirero:
		case Powerup.TipoPowerup.pocionmaxi:
		case Powerup.TipoPowerup.escudo:
		case Powerup.TipoPowerup.brireropocionmaxi:
		case Powerup.TipoPowerup.brireroEscudo:
		case Powerup.TipoPowerup.escudoPocionmaxi:
		case Powerup.TipoPowerup.escudoPocionmini:
		case Powerup.TipoPowerup.escudoPlatanoPocionmini:
		case Powerup.TipoPowerup.escudoHieloPocionmini:
		case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
		case Powerup.TipoPowerup.escudoMartilloPocionmini:
		case Powerup.TipoPowerup.escudoBrireroPocionmini:
			animacionesPiloto.IniciarAnimacionBeber();
			break;
		case Powerup.TipoPowerup.bazoka:
		case Powerup.TipoPowerup.bazokaPocionmini:
		case Powerup.TipoPowerup.bazokaPocionmaxi:
		case Powerup.TipoPowerup.bazokaPlatano:
		case Powerup.TipoPowerup.bazokaBrirero:
		case Powerup.TipoPowerup.bazokaHielo:
		case Powerup.TipoPowerup.bazokaEscudo:
			animacionesPiloto.IniciarAnimacionDisparar(tipoDireccionLanzamiento);
			break;
		case Powerup.TipoPowerup.martillo:
		case Powerup.TipoPowerup.martilloBrirero:
		case Powerup.TipoPowerup.martilloPocionmaxi:
		case Powerup.TipoPowerup.martilloHielo:
		case Powerup.TipoPowerup.martilloEscudo:
		case Powerup.TipoPowerup.martilloBazoka:
		case Powerup.TipoPowerup.platanoEscudo:
		case Powerup.TipoPowerup.platanoMartillo:
		case Powerup.TipoPowerup.platanoHielo:
			break;
		}
	}

	/// <summary>
	/// Performs the throw. It notifies both right Rayman hands and counts the power-up, then picks
	/// prefab and spawn point by type, with chicken as the default. It tilts the direction by the
	/// track slope and spawns the power-up at speed 40 and scale 3, tagged with launcher and type.
	/// Three banana combinations return after the counters, spawning nothing.
	/// </summary>
	public void MomentoDeLanzar()
	{
		raymanManoRemotaDcha.JugadorLanzaPowerup();
		GameManager.instance.manoRaymanDcha.JugadorLanzaPowerup();
		GameManager.instance.misionContadorPowerupsUsados++;
		GameObject prefabPowerup = null;
		Transform tPowerup = null;
		if (miConfigKart.EsDeIA() == 0)
		{
			GameManager.instance.movimientoManos.soltandoPowerup = true;
		}
		switch (pwALanzar)
		{
		case Powerup.TipoPowerup.gallina:
		case Powerup.TipoPowerup.gallinaBrirero:
		case Powerup.TipoPowerup.gallinaPlatano:
		case Powerup.TipoPowerup.gallinaPocionmini:
		case Powerup.TipoPowerup.gallinaPocionmaxi:
		case Powerup.TipoPowerup.gallinaMartillo:
		case Powerup.TipoPowerup.gallinaBazoka:
		case Powerup.TipoPowerup.gallinaHielo:
		case Powerup.TipoPowerup.gallinaEscudo:
			prefabPowerup = GameManager.instance.movimientoManos.prefabGallina;
			tPowerup = raymanManoRemotaDcha.tGallina;
			break;
		case Powerup.TipoPowerup.platano:
		case Powerup.TipoPowerup.platanoBrirero:
		case Powerup.TipoPowerup.platanoPocionmaxi:
			prefabPowerup = GameManager.instance.movimientoManos.prefabPlatano;
			tPowerup = raymanManoRemotaDcha.tPlatano;
			break;
		case Powerup.TipoPowerup.pocionmaxi:
			prefabPowerup = GameManager.instance.movimientoManos.prefabPocionMaxi;
			tPowerup = raymanManoRemotaDcha.tPocimaMaxi;
			break;
		case Powerup.TipoPowerup.pocionmini:
			prefabPowerup = GameManager.instance.movimientoManos.prefabPocionMini;
			tPowerup = raymanManoRemotaDcha.tPocimaMini;
			break;
		case Powerup.TipoPowerup.brirero:
		case Powerup.TipoPowerup.brireropocionmaxi:
		case Powerup.TipoPowerup.brireroEscudo:
			prefabPowerup = GameManager.instance.movimientoManos.prefabLata;
			tPowerup = raymanManoRemotaDcha.tLata;
			break;
		case Powerup.TipoPowerup.escudo:
		case Powerup.TipoPowerup.escudoPocionmaxi:
		case Powerup.TipoPowerup.escudoPocionmini:
		case Powerup.TipoPowerup.escudoBrireroPocionmini:
			prefabPowerup = GameManager.instance.movimientoManos.prefabEscudo;
			tPowerup = raymanManoRemotaDcha.tEscudo;
			break;
		case Powerup.TipoPowerup.tocho:
			prefabPowerup = GameManager.instance.movimientoManos.prefabTocho;
			tPowerup = raymanManoRemotaDcha.tTocho;
			break;
		case Powerup.TipoPowerup.hielo:
		case Powerup.TipoPowerup.hieloBrirero:
		case Powerup.TipoPowerup.hieloPocionmaxi:
		case Powerup.TipoPowerup.hieloEscudo:
			prefabPowerup = GameManager.instance.movimientoManos.prefabHielo;
			tPowerup = raymanManoRemotaDcha.tHielo;
			break;
		case Powerup.TipoPowerup.platanoEscudo:
		case Powerup.TipoPowerup.platanoMartillo:
		case Powerup.TipoPowerup.platanoHielo:
			return;
		default:
			prefabPowerup = GameManager.instance.movimientoManos.prefabGallina;
			tPowerup = raymanManoRemotaDcha.tGallina;
			break;
		}
		if (direccionLanzamientoConBotones.normalized == Vector3.zero)
		{
			Debug.Break();
		}
		int waypointActual;
		// The current waypoint comes from the car's AI navigation on the master client and from
		// PartidaSync on other clients.
		if (PhotonNetwork.isMasterClient)
		{
			waypointActual = cochePhotonAsociado.miConfigKart.miColisionesCoche.m_carControllerAI.NavigateTWaypoints.currentWaypointS;
		}
		else
		{
			waypointActual = PartidaSync.instance.datosCoches[cochePhotonAsociado.photonView.viewID].waypointActual;
		}
		// The reference waypoint is 5 ahead, or 10 on tracks with more than 550 waypoints,
		// wrapping past the end: waypoint 598 of 600 plus 10 gives 8.
		int waypointReferencia = ((GameManager.instance.waypointsTotales.Length <= 550) ? (waypointActual + 5) : (waypointActual + 10));
		if (waypointReferencia >= GameManager.instance.waypointsTotales.Length)
		{
			waypointReferencia -= GameManager.instance.waypointsTotales.Length;
		}
		Vector3 position = GameManager.instance.waypointsTotales[waypointActual].position;
		Vector3 direccionCircuito = GameManager.instance.waypointsTotales[waypointReferencia].position - position;
		Vector3 direccionCircuitoPlana = direccionCircuito;
		direccionCircuitoPlana = Vector3.ProjectOnPlane(direccionCircuitoPlana, Vector3.up);
		Vector3 direccionLanzamientoPlana = Vector3.ProjectOnPlane(miConfigKart.transform.TransformDirection(direccionLanzamientoConBotones.normalized), Vector3.up).normalized;
		// Angle between the flattened track direction and the flattened throw. From 60 to 120
		// degrees (sideways) the slope is ignored; from 120 up (backwards) the reference waypoint
		// is taken behind instead, wrapping below zero.
		float angulo = Vector3.Angle(direccionCircuitoPlana.normalized, direccionLanzamientoPlana);
		if (angulo > 60f && angulo < 120f)
		{
			direccionCircuito = Vector3.zero;
		}
		else if (angulo >= 120f)
		{
			waypointReferencia = ((GameManager.instance.waypointsTotales.Length <= 550) ? (waypointActual - 5) : (waypointActual - 10));
			if (waypointReferencia < 0)
			{
				waypointReferencia = GameManager.instance.waypointsTotales.Length + waypointReferencia;
			}
			direccionCircuito = GameManager.instance.waypointsTotales[waypointReferencia].position - position;
		}
		direccionCircuitoPlana = direccionCircuito;
		direccionCircuitoPlana.y = 0f;
		// Tilt from slope: angle to the horizontal, made negative when the track goes down, then
		// negated, halved and raised by 3. A 10 degree climb gives -2, a 10 degree descent gives
		// 8, a sideways throw gives 3.
		angulo = Vector3.Angle(direccionCircuito, direccionCircuitoPlana);
		if (direccionCircuito.y < 0f)
		{
			angulo *= -1f;
		}
		angulo *= -1f;
		angulo *= 0.5f;
		angulo += 3f;
		Vector3 direccionLanzamientoMundo = miConfigKart.transform.TransformDirection(direccionLanzamientoConBotones);
		// The tilt rotates the world throw direction about the kart's right axis before spawning.
		direccionLanzamientoMundo = Quaternion.AngleAxis(angulo, miConfigKart.transform.right) * direccionLanzamientoMundo.normalized;
		GameObject powerupLanzado = GameManager.instance.movimientoManos.InstanciarPowerup(prefabPowerup, tPowerup.position, direccionLanzamientoMundo, 40f);
		powerupLanzado.transform.localScale = Vector3.one * 3f;
		ColliderAtaquePowerup colliderAtaque = powerupLanzado.GetComponentInChildren<ColliderAtaquePowerup>();
		colliderAtaque.tipo = pwALanzar;
		colliderAtaque.idPhotonLanzador = cochePhotonAsociado.photonView.viewID;
		colliderAtaque.tLanzador = cochePhotonAsociado.transform;
		// Banana, mini potion, shield and ice (except hieloPocionmaxi) can be picked up again, so
		// their pickup component is marked as thrown and given the type.
		if (Powerup.PowerupDelTipoPlatano(pwALanzar) || Powerup.PowerupDelTipoPocionMini(pwALanzar) || Powerup.PowerupDelTipoEscudo(pwALanzar) || (Powerup.PowerupDelTipoHielo(pwALanzar) && pwALanzar != Powerup.TipoPowerup.hieloPocionmaxi))
		{
			AgarrarPowerupSuelo agarrarSuelo = powerupLanzado.GetComponentInChildren<AgarrarPowerupSuelo>();
			if ((bool)agarrarSuelo)
			{
				agarrarSuelo.SetHaSidoLanzado();
				agarrarSuelo.tipoPowerup = pwALanzar;
			}
		}
	}

	/// <summary>
	/// Local player only, not while paused. A hammer in a ready hand swings toward the last
	/// released direction and follows the stick. Any other held power-up, in the button-throw mode,
	/// starts a throw on a released direction unless the grab animation is running.
	/// </summary>
	private void UpdateJugadorLanzarConBoton()
	{
		if (!miConfigKart || !miConfigKart.soyJugador || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause)
		{
			return;
		}
		if (Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano) && manoPreparadaParaLanzar)
		{
			direccionLanzamiento = AccionesJugador.instance.botonesLanzamiento.UltimoBotonSoltado;
			if (direccionLanzamiento != AnimacionesPiloto.DireccionLanzamientoPwUp.ninguna)
			{
				animacionesPiloto.IniciarAnimacionGolpear(direccionLanzamiento);
			}
			if ((bool)GameManager.instance && cochePhotonAsociado.soyJugador && Powerup.PowerupDelTipoMartillo(GameManager.instance.movimientoManos.PowerupActualEnMano))
			{
				Vector2 direccionStick = AccionesJugador.instance.botonesLanzamiento.direccionStick;
				animacionesPiloto.OnOffAnimacionMartilloDireccion(new Vector2(direccionStick.y, direccionStick.x));
				// The fixed-hammer animation stays on while the stick is off center.
				if (AccionesJugador.instance.botonesLanzamiento.direccionStick != Vector2.zero)
				{
					animacionesPiloto.OnOffAnimacionMartilloFijo(On: true);
				}
				else
				{
					animacionesPiloto.OnOffAnimacionMartilloFijo(On: false);
				}
			}
		}
		else if (manoPreparadaParaLanzar && GameManager.instance.movimientoManos.PowerupActualEnMano != Powerup.TipoPowerup.ninguno && GameManager.instance.movimientoManos.pilotoLanzadoConBotones)
		{
			direccionLanzamiento = AccionesJugador.instance.botonesLanzamiento.UltimoBotonSoltado;
			if (!haciendoAnimacionCoger && direccionLanzamiento != AnimacionesPiloto.DireccionLanzamientoPwUp.ninguna)
			{
				// The first released direction after a pickup from the ground only clears
				// recienCogidoDelSuelo; the next one throws.
				if (recienCogidoDelSuelo)
				{
					recienCogidoDelSuelo = false;
				}
				else
				{
					manoPreparadaParaLanzar = false;
					IniciarLanzarPowerConBoton(direccionLanzamiento);
				}
			}
		}
	}

	/// <summary>
	/// Only acts on the local player's kart. false moves the whole driver to layer "sala" and sets
	/// pilotoMostradoLIV to true, marking a user change unless called from Start; true moves it to
	/// the car layer and clears the flag.
	/// </summary>
	public void OcultarMostrarDeLaCamaraAlPiloto(bool accion, bool inicio = false)
	{
		if ((bool)miConfigKart && miConfigKart.soyJugador)
		{
			if (!accion)
			{
				Utils.SetLayerRecursively(base.gameObject, LayerMask.NameToLayer("sala"));
				pilotoMostradoLIV = !accion;
				if (!inicio)
				{
					cambiadoPorPrimeraVez = true;
				}
			}
			else
			{
				Utils.SetLayerRecursively(base.gameObject, layerCoches);
				pilotoMostradoLIV = !accion;
			}
		}
	}
}

/*
 * Puts a set of powerup props into a pilot's hand and shows the one matching the current powerup.
 * Awake loads a prop prefab from an asset bundle, moves its nine named children directly under
 * this hand, poses them with one of three offset sets and hides them.
 * EncenderObjetoPowerupQueToque then hides all props and turns on the prop for the given type,
 * passing that type to the prop's Mutacion. Start, one frame later, hands the props to the kart
 * config of AI pilots on the master client. On other clients it links the banana's cloud manager
 * to the pilot's Photon car and removes the Bazoka component from the bazooka's Mirilla.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManoOnline : MonoBehaviour 
{
	[HideInInspector]
	public Transform tLata;
	[HideInInspector]
	public Transform tEscudo;
	[HideInInspector]
	public Transform tPocimaMini;
	[HideInInspector]
	public Transform tPocimaMaxi;
	[HideInInspector]
	public Transform tGallina;
	[HideInInspector]
	public Transform tPlatano;
	[HideInInspector]
	public Transform tBazoka;
	[HideInInspector]
	public Transform tTocho;
	[HideInInspector]
	public Transform tHielo;
	/// <summary>
	/// Retry coroutine started when the props are not yet assigned; while it holds a value,
	/// ApagarObjetitosPowerupsMano starts no further retry.
	/// </summary>
	Coroutine volverAApagar;
	public Piloto piloto;
	public bool derecha;
	/// <summary>
	/// Shared 0.1 second wait used by both polling coroutines.
	/// </summary>
	WaitForSeconds espera = WaitsForCorutines.dameEspera (0.1f);
	/// <summary>
	/// Hides all nine props, checking only tLata as the sign that they exist, since
	/// InicializarObjetosPowerupsParaOnline assigns them together. If tLata is null, the hide is
	/// retried after the shared wait, but only when no retry is pending and the GameObject is
	/// active in the hierarchy, because Unity cannot start a coroutine on an inactive object.
	/// </summary>
	void ApagarObjetitosPowerupsMano()
	{
		if(tLata!=null)
		{
			tLata.gameObject.SetActive (false);
			tEscudo.gameObject.SetActive (false);
			tPocimaMini.gameObject.SetActive (false);
			tPocimaMaxi.gameObject.SetActive (false);
			tGallina.gameObject.SetActive (false);
			tPlatano.gameObject.SetActive (false);
			tBazoka.gameObject.SetActive (false);
			tTocho.gameObject.SetActive (false);
			tHielo.gameObject.SetActive (false);
		}
		else if (volverAApagar==null && this.gameObject.activeInHierarchy)
			volverAApagar = StartCoroutine (VolverAApagar());
	}
	/// <summary>
	/// Waits the shared interval, then runs the hide pass again.
	/// </summary>
	IEnumerator VolverAApagar()
	{
		yield return espera;
		ApagarObjetitosPowerupsMano();
	}
	/// <summary>
	/// Hides every prop first, so at most one is visible afterward, then shows the prop for the
	/// given type and calls CambiarAspecto on its Mutacion with the full type. Combined types go to
	/// the prop named first: gallinaBazoka shows tGallina, while bazokaPlatano shows tBazoka.
	/// </summary>
	public void EncenderObjetoPowerupQueToque(Powerup.TipoPowerup powerupActualMano)
	{
		ApagarObjetitosPowerupsMano ();
		// With no props created there is nothing to show; the hide call above has already queued a
		// retry where it could.
		if (tLata == null)
			return;

		switch (powerupActualMano)
		{
		    case Powerup.TipoPowerup.brirero:
		    case Powerup.TipoPowerup.brireropocionmaxi:
		    case Powerup.TipoPowerup.brireroEscudo:
			{
				tLata.gameObject.SetActive(true);
				tLata.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    case Powerup.TipoPowerup.escudo:
		    case Powerup.TipoPowerup.escudoPocionmaxi:
		    case Powerup.TipoPowerup.escudoPocionmini:
		    case Powerup.TipoPowerup.escudoPlatanoPocionmini:
		    case Powerup.TipoPowerup.escudoHieloPocionmini:
		    case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
		    case Powerup.TipoPowerup.escudoMartilloPocionmini:
		    case Powerup.TipoPowerup.escudoBrireroPocionmini:
			{
				tEscudo.gameObject.SetActive(true);
				tEscudo.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    case Powerup.TipoPowerup.pocionmini:
			{
				tPocimaMini.gameObject.SetActive(true);
				tPocimaMini.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    case Powerup.TipoPowerup.pocionmaxi:
			{
				tPocimaMaxi.gameObject.SetActive(true);
				tPocimaMaxi.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    case Powerup.TipoPowerup.gallina:
		    case Powerup.TipoPowerup.gallinaBrirero:
		    case Powerup.TipoPowerup.gallinaPlatano:
		    case Powerup.TipoPowerup.gallinaPocionmini:
		    case Powerup.TipoPowerup.gallinaPocionmaxi:
		    case Powerup.TipoPowerup.gallinaMartillo:
		    case Powerup.TipoPowerup.gallinaBazoka:
		    case Powerup.TipoPowerup.gallinaHielo:
		    case Powerup.TipoPowerup.gallinaEscudo:
			{
				tGallina.gameObject.SetActive(true);
				tGallina.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    case Powerup.TipoPowerup.platano:
		    case Powerup.TipoPowerup.platanoBrirero:
		    case Powerup.TipoPowerup.platanoPocionmaxi:
		    case Powerup.TipoPowerup.platanoEscudo:
		    case Powerup.TipoPowerup.platanoMartillo:
		    case Powerup.TipoPowerup.platanoHielo:
			{
				tPlatano.gameObject.SetActive(true);
				tPlatano.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    case Powerup.TipoPowerup.bazoka:
		    case Powerup.TipoPowerup.bazokaPocionmini:
		    case Powerup.TipoPowerup.bazokaPocionmaxi:
		    case Powerup.TipoPowerup.bazokaPlatano:
		    case Powerup.TipoPowerup.bazokaBrirero:
		    case Powerup.TipoPowerup.bazokaHielo:
		    case Powerup.TipoPowerup.bazokaEscudo:
			{
				tBazoka.gameObject.SetActive(true);
				tBazoka.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    case Powerup.TipoPowerup.tocho:
			{
				tTocho.gameObject.SetActive(true);
				tTocho.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    case Powerup.TipoPowerup.hielo:
		    case Powerup.TipoPowerup.hieloBrirero:
		    case Powerup.TipoPowerup.hieloPocionmaxi:
		    case Powerup.TipoPowerup.hieloEscudo:
			{
				tHielo.gameObject.SetActive(true);
				tHielo.GetComponent<Mutacion>().CambiarAspecto(powerupActualMano);
				break;
			}
		    // Martillo types, ninguno, random and any type not listed leave every prop hidden.
		    case Powerup.TipoPowerup.martillo:
		    case Powerup.TipoPowerup.ninguno:
		    case Powerup.TipoPowerup.random:
		    case Powerup.TipoPowerup.martilloBrirero:
		    case Powerup.TipoPowerup.martilloPocionmaxi:
		    case Powerup.TipoPowerup.martilloHielo:
		    case Powerup.TipoPowerup.martilloEscudo:
		    case Powerup.TipoPowerup.martilloBazoka:
		    default:
			{
				break;
			}
		}
	}
	bool objetosPowerupsParaOnlineInicializados;
	/// <summary>
	/// Takes the powerups prefab from the dinamicas bundle and looks up nine children by exact
	/// name; Transform.Find returns null for a missing name, and the SetParent calls below would
	/// then throw. Each prop is reparented directly onto this hand, so the local offsets set in
	/// Awake are relative to the hand, and the emptied container stays as a child. Ends with the
	/// props hidden and the banana link coroutine running.
	/// </summary>
	public void InicializarObjetosPowerupsParaOnline()
	{

		objetosPowerupsParaOnlineInicializados = true;
		GameObject luparas = AssetsBundlesManager.instance.ObtenerPrefab ("dinamicas", "powerups");
		luparas.transform.parent = this.transform;
		// This is the world origin, not a local offset; the props are moved off this container
		// below, and Awake sets their pose.
		luparas.transform.position = Vector3.zero;
		luparas.name = "powerups-para-mano-rival-online";

		tLata = luparas.transform.Find ("Lata");
		tEscudo = luparas.transform.Find ("Escudo");
		tPocimaMini = luparas.transform.Find ("Pocima-mini");
		tPocimaMaxi = luparas.transform.Find ("Pocima-maxi");
		tGallina = luparas.transform.Find ("gallina");
		tPlatano = luparas.transform.Find ("platano");
		tBazoka = luparas.transform.Find ("Bazoka");
		tTocho = luparas.transform.Find ("Tocho");
		tHielo = luparas.transform.Find ("Hielo");

		// SetParent keeps each prop's world pose; Awake overwrites the local pose afterward.
		tLata.SetParent(this.transform);
		tEscudo.SetParent(this.transform);
		tPocimaMini.SetParent(this.transform);
		tPocimaMaxi.SetParent(this.transform);
		tGallina.SetParent(this.transform);
		tPlatano.SetParent(this.transform);
		tBazoka.SetParent(this.transform);
		tTocho.SetParent(this.transform);
		tHielo.SetParent(this.transform);

		ApagarObjetitosPowerupsMano();

		StartCoroutine (AsignarCochePhotonAGestorNube ());
	}

	/// <summary>
	/// Polls every 0.1 seconds until piloto has its Photon car, then gives that car to the
	/// gestorNube of the MutacionPlatano on tPlatano itself. Needs piloto to be assigned.
	/// </summary>
	IEnumerator AsignarCochePhotonAGestorNube()
	{
		while (!piloto.cochePhotonAsociado) {
			yield return espera;
		}
		tPlatano.GetComponent<MutacionPlatano> ().gestorNube.cochePhoton = piloto.cochePhotonAsociado;
	}

	/// <summary>
	/// Builds the props right away so they exist before Start, then chooses their pose. AI pilots
	/// and pilots with miConfigKart take the right-hand AI offsets, other pilots with derecha set
	/// take the right-hand online-player offsets, and the rest get the literal values below. Each
	/// template Transform in GameManager supplies local position, rotation and scale.
	/// </summary>
	void Awake () 
	{
		InicializarObjetosPowerupsParaOnline ();

		// This test wins over derecha: an AI pilot or one with a kart config uses these offsets
		// even when derecha is false.
		if(piloto.EsPilotoDeIA()||piloto.miConfigKart)
		{
			tLata.localPosition = GameManager.instance.tOffsetManoDchaIALata.localPosition;
			tLata.localRotation = GameManager.instance.tOffsetManoDchaIALata.localRotation;
			tLata.localScale = GameManager.instance.tOffsetManoDchaIALata.localScale;

			tEscudo.localPosition = GameManager.instance.tOffsetManoDchaIAEscudo.localPosition;
			tEscudo.localRotation = GameManager.instance.tOffsetManoDchaIAEscudo.localRotation;
			tEscudo.localScale = GameManager.instance.tOffsetManoDchaIAEscudo.localScale;

			tPocimaMini.localPosition = GameManager.instance.tOffsetManoDchaIAPotiMin.localPosition;
			tPocimaMini.localRotation = GameManager.instance.tOffsetManoDchaIAPotiMin.localRotation;
			tPocimaMini.localScale = GameManager.instance.tOffsetManoDchaIAPotiMin.localScale;

			tPocimaMaxi.localPosition = GameManager.instance.tOffsetManoDchaIAPotiMax.localPosition;
			tPocimaMaxi.localRotation = GameManager.instance.tOffsetManoDchaIAPotiMax.localRotation;
			tPocimaMaxi.localScale = GameManager.instance.tOffsetManoDchaIAPotiMax.localScale;

			tGallina.localPosition = GameManager.instance.tOffsetManoDchaIAGallina.localPosition ;
			tGallina.localRotation = GameManager.instance.tOffsetManoDchaIAGallina.localRotation;
			tGallina.localScale = GameManager.instance.tOffsetManoDchaIAGallina.localScale ;

			tPlatano.localPosition = GameManager.instance.tOffsetManoDchaIAPlatano.localPosition;
			tPlatano.localRotation = GameManager.instance.tOffsetManoDchaIAPlatano.localRotation;
			tPlatano.localScale = GameManager.instance.tOffsetManoDchaIAPlatano.localScale;

			tBazoka.localPosition = GameManager.instance.tOffsetManoDchaIAZooka.localPosition;
			tBazoka.localRotation = GameManager.instance.tOffsetManoDchaIAZooka.localRotation;
			tBazoka.localScale = GameManager.instance.tOffsetManoDchaIAZooka.localScale;

			tTocho.localPosition = GameManager.instance.tOffsetManoDchaIATocho.localPosition;
			tTocho.localRotation = GameManager.instance.tOffsetManoDchaIATocho.localRotation;
			tTocho.localScale = GameManager.instance.tOffsetManoDchaIATocho.localScale;

			tHielo.localPosition = GameManager.instance.tOffsetManoDchaIAHielo.localPosition;
			tHielo.localRotation = GameManager.instance.tOffsetManoDchaIAHielo.localRotation;
			tHielo.localScale = GameManager.instance.tOffsetManoDchaIAHielo.localScale;
		}
		else if(derecha)
		{
			tLata.localPosition = GameManager.instance.tOffsetManoDchaJugOnlineLata.localPosition;
			tLata.localRotation = GameManager.instance.tOffsetManoDchaJugOnlineLata.localRotation;
			tLata.localScale = GameManager.instance.tOffsetManoDchaJugOnlineLata.localScale;

			tEscudo.localPosition = GameManager.instance.tOffsetManoDchaJugOnlineEscudo.localPosition;
			tEscudo.localRotation = GameManager.instance.tOffsetManoDchaJugOnlineEscudo.localRotation;
			tEscudo.localScale = GameManager.instance.tOffsetManoDchaJugOnlineEscudo.localScale;

			tPocimaMini.localPosition = GameManager.instance.tOffsetManoDchaJugOnlinePotiMin.localPosition;
			tPocimaMini.localRotation = GameManager.instance.tOffsetManoDchaJugOnlinePotiMin.localRotation;
			tPocimaMini.localScale = GameManager.instance.tOffsetManoDchaJugOnlinePotiMin.localScale;

			tPocimaMaxi.localPosition = GameManager.instance.tOffsetManoDchaJugOnlinePotiMax.localPosition;
			tPocimaMaxi.localRotation = GameManager.instance.tOffsetManoDchaJugOnlinePotiMax.localRotation;
			tPocimaMaxi.localScale = GameManager.instance.tOffsetManoDchaJugOnlinePotiMax.localScale;

			tGallina.localPosition = GameManager.instance.tOffsetManoDchaJugOnlineGallina.localPosition;
			tGallina.localRotation = GameManager.instance.tOffsetManoDchaJugOnlineGallina.localRotation;
			tGallina.localScale = GameManager.instance.tOffsetManoDchaJugOnlineGallina.localScale;

			tPlatano.localPosition = GameManager.instance.tOffsetManoDchaJugOnlinePlatano.localPosition;
			tPlatano.localRotation = GameManager.instance.tOffsetManoDchaJugOnlinePlatano.localRotation;
			tPlatano.localScale = GameManager.instance.tOffsetManoDchaJugOnlinePlatano.localScale;

			tBazoka.localPosition = GameManager.instance.tOffsetManoDchaJugOnlineZooka.localPosition;
			tBazoka.localRotation = GameManager.instance.tOffsetManoDchaJugOnlineZooka.localRotation;
			tBazoka.localScale = GameManager.instance.tOffsetManoDchaJugOnlineZooka.localScale;

			tTocho.localPosition = GameManager.instance.tOffsetManoDchaJugOnlineTocho.localPosition;
			tTocho.localRotation = GameManager.instance.tOffsetManoDchaJugOnlineTocho.localRotation;
			tTocho.localScale = GameManager.instance.tOffsetManoDchaJugOnlineTocho.localScale;

			tHielo.localPosition = GameManager.instance.tOffsetManoDchaJugOnlineHielo.localPosition; ;
			tHielo.localRotation = GameManager.instance.tOffsetManoDchaJugOnlineHielo.localRotation;
			tHielo.localScale = GameManager.instance.tOffsetManoDchaJugOnlineHielo.localScale;
		}
		else
		{
			// Literal pose given as Euler angles; most props use a uniform 0.9 scale, while
			// gallina, tocho and hielo have their own factors, hielo being 0.182.
			tLata.localPosition = new Vector3(0.032f,-0.231f,-0.067f);
			tLata.localEulerAngles = new Vector3(22.335f,181.272f,88.61101f);
			tLata.localScale = Vector3.one * 0.9f;

			tEscudo.localPosition = new Vector3(0.058f,-0.169f,-0.051f);
			tEscudo.localEulerAngles =new Vector3(-54.554f,130.69f,142.829f);
			tEscudo.localScale = Vector3.one * 0.9f;

			tPocimaMini.localPosition = new Vector3(0.025f,-0.258f,-0.082f);
			tPocimaMini.localEulerAngles = new Vector3(-163.84f,11.741f,-144.759f);
			tPocimaMini.localScale = Vector3.one * 0.9f;

			tPocimaMaxi.localPosition = new Vector3(0.008f,-0.189f,-0.05f);
			tPocimaMaxi.localEulerAngles = new Vector3(75.041f,-31.869f,-120.038f);
			tPocimaMaxi.localScale = Vector3.one * 0.9f;

			tGallina.localPosition = new Vector3(-0.35f,-0.005f,-0.033f);
			tGallina.localEulerAngles = new Vector3(117.699f,82.04299f,-40.806f);
			tGallina.localScale = Vector3.one * 0.9215943f;

			tPlatano.localPosition = new Vector3(-0.0406f,-0.1597f,-0.0698f);
			tPlatano.localEulerAngles = new Vector3(-111.644f,-36.82501f,-69.84f);
			tPlatano.localScale = Vector3.one * 0.9f;

			tBazoka.localPosition = new Vector3(0.318f,-0.219f,-0.065f);
			tBazoka.localEulerAngles = new Vector3(-265.443f,-9.263977f,-103.773f);
			tBazoka.localScale = Vector3.one * 0.9f;

			tTocho.localPosition = new Vector3(0.0873f,-0.2057f,-0.0705f);
			tTocho.localEulerAngles = new Vector3(59.916f,-165.491f,-160.65f);
			tTocho.localScale = Vector3.one * 0.9917998f;

			tHielo.localPosition = new Vector3(0.061f,-0.178f,-0.109f);
			tHielo.localEulerAngles = new Vector3(59.203f,167.298f,-6.916f);
			tHielo.localScale = Vector3.one * 0.182f;
		}
	}
	/// <summary>
	/// Waits one frame so that values other objects set during their own Awake or Start, such as
	/// piloto.miConfigKart and piloto.cochePhotonAsociado, can be in place before they are read.
	/// </summary>
	IEnumerator Start()
	{
		yield return null;
		// On the master client, an AI pilot with a kart config adopts these props as its hand
		// props, so the kart's code works on them. The bazooka sight gets the kart's collision
		// component, the banana cloud gets the Photon car, and the mini potion's AudioSource is
		// removed. A master-client pilot that is not AI reaches neither branch.
		if(PhotonNetwork.isMasterClient && piloto!=null  && piloto.miConfigKart && piloto.EsPilotoDeIA())
		{
			piloto.miConfigKart.tLataMano = tLata;
			piloto.miConfigKart.tEscudoMano = tEscudo;
			piloto.miConfigKart.tPocimaMiniMano = tPocimaMini;
			piloto.miConfigKart.tPocimaMaxiMano = tPocimaMaxi;
			piloto.miConfigKart.tGallinaMano = tGallina;
			piloto.miConfigKart.tPlatanoMano = tPlatano;
			piloto.miConfigKart.tTochoMano = tTocho;
			piloto.miConfigKart.tHieloMano = tHielo;
			piloto.miConfigKart.tBazokaMano  = tBazoka;
			piloto.miConfigKart.tBazokaMano.Find("Mirilla").GetComponent<Bazoka>().colisionesCoche = piloto.miConfigKart.miColisionesCoche;
			piloto.miConfigKart.tPlatanoMano.GetComponentInChildren<MutacionPlatano>().gestorNube.cochePhoton = piloto.cochePhotonAsociado;
			Destroy (this.tPocimaMini.GetComponentInChildren<AudioSource> ());
		}

		// Each non-master client links the banana cloud as well and removes the Bazoka component
		// from Mirilla, so on these clients the sight object carries no Bazoka behavior.
		if(!PhotonNetwork.isMasterClient)
		{
			tPlatano.GetComponentInChildren<MutacionPlatano>().gestorNube.cochePhoton = piloto.cochePhotonAsociado;
			Destroy (tBazoka.Find("Mirilla").GetComponent<Bazoka>());
		}

	}
}

/*
 * Runs a cloud that throws up to three objects at cars ahead in the race. On enable it waits for
 * cochePhoton, poses the cloud (on an AI's right hand, or under a player's car unless controls are
 * head-only), chooses the banana, hammer or hypnosis group from tipo, and normalises tipo to its
 * platano variant. After 2 s it picks targets, then once a second hides one child and sends a
 * network event aimed at the matching car, and finally clears the owner's held powerup. Update
 * spins the group and, for a player, follows the hand. OnDisable shows the children again,
 * restores the AI hand pose and clears the level-2 flag.
 */
using UnityEngine;
using System.Collections;

public class gestorNubePowerup : MonoBehaviour {
	public Transform platanos;
	public Transform martillos;
	public Transform hipnosis;
	Transform objetoSeleccionado;
	GameObject[] hijosDeSeleccion;
	int currentHijo;

	public float velocidadRot = 90;
	public CochePhoton cochePhoton;
	public Powerup.TipoPowerup tipo;
	/// <summary>
	/// Up to three targets; index i pairs with child i of the selected group.
	/// </summary>
	Transform[] coches;

	/// <summary>
	/// Fixed local pose for an AI-held cloud; the player values are used after reparenting to the
	/// car.
	/// </summary>
	Vector3 posCorrectaEnIA = new Vector3(0.078f, -0.065f, 0.101f);
	Vector3 rotCorrectaEnIA = new Vector3(61.403f, 141.828f, 153.499f);

	Vector3 posCorregidaEnJugador = new Vector3(0, 0.2f, 0);
	Vector3 rotCorrectaEnJugador = new Vector3(-179, 10.3f, 175.65f);

	Vector3 oldRotation;
	Vector3 oldPos;

	Transform padre;
	bool soyDeRecreativa;
	Vector3 tempMano;

	WaitForSeconds espera = WaitsForCorutines.dameEspera(0.1f);

	void OnEnable(){
		StartCoroutine(Activar());
	}

	WaitForSeconds esperaLanzamientoCont = new WaitForSeconds(1);
	WaitForSeconds esperaLanzamiento = new WaitForSeconds(2);
	IEnumerator Activar(){
		// Captured before the reparenting below, so Update and OnDisable still know the original
		// hand parent.
		padre = transform.parent;

		if(!cochePhoton){
			Debug.Log("ídhzjilvh");
		}
		if(!padre){
			Debug.Log("ídhzjilvh");
		}
		if(!padre.parent){
			Debug.Log("ídhzjilvh");
		}

		int cont = 0;
		// Polls every 0.1 s; after 15 tries it logs an error on each further tick but keeps
		// waiting.
		while (!cochePhoton) {cont++; if(cont > 15){Debug.LogError("CUIDADO");}
			yield return espera;
		}

		// True for every AI car, and for a player in recreativa camera when held under
		// pivotManoRayman_v2; such a player instance neither counts the mission nor sends throws.
		soyDeRecreativa = !cochePhoton.soyJugador || (GameManager.instance.tipoCamara == GameManager.TipoCamara.recreativa && padre.parent.name == "pivotManoRayman_v2");

		// The AI hand pose is saved here and restored in OnDisable before being overridden.
		if(cochePhoton.soyJugador == false){
			oldRotation = cochePhoton.piloto.manoQueRepresentaPowerupAgarradoDcha.transform.localEulerAngles;
			oldPos = cochePhoton.piloto.manoQueRepresentaPowerupAgarradoDcha.transform.localPosition;

			cochePhoton.piloto.manoQueRepresentaPowerupAgarradoDcha.transform.localEulerAngles = new Vector3(-21.44f, -117.66f, 181.85f);
			transform.localPosition = posCorrectaEnIA;
			transform.localEulerAngles = rotCorrectaEnIA;
		}else{
			// Outside head-only control the cloud moves under the car at the hand's position;
			// Update then keeps it following the hand.
			if(Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza){
				transform.SetParent (cochePhoton.transform);
				transform.position = padre.position;
				transform.localEulerAngles = rotCorrectaEnJugador;
			}
		}

		currentHijo = 0;

		// Escudo and the default give bananas, hielo gives hypnosis, martillo gives hammers; e.g.
		// tipo martillo becomes platanoMartillo.
		switch (tipo){
		    case Powerup.TipoPowerup.escudo:
		    	goto case Powerup.TipoPowerup.platanoEscudo;
		    case Powerup.TipoPowerup.platanoEscudo:
				objetoSeleccionado = platanos;
				tipo = Powerup.TipoPowerup.platanoEscudo;
		        break;

		    case Powerup.TipoPowerup.hielo:
		    	goto case Powerup.TipoPowerup.platanoHielo;
		    case Powerup.TipoPowerup.platanoHielo:
				 objetoSeleccionado = hipnosis;
				tipo = Powerup.TipoPowerup.platanoHielo;
		        break;

		    case Powerup.TipoPowerup.martillo:
		    	goto case Powerup.TipoPowerup.platanoMartillo;
		    case Powerup.TipoPowerup.platanoMartillo:
				objetoSeleccionado = martillos;
				 tipo = Powerup.TipoPowerup.platanoMartillo;
		        break;
		    default:
				objetoSeleccionado = platanos;
				tipo = Powerup.TipoPowerup.platanoEscudo;
				break;
		}

		// All three groups are hidden first so only the chosen one is shown.
		platanos.gameObject.SetActive(false);
		martillos.gameObject.SetActive(false);
		hipnosis.gameObject.SetActive(false);
		objetoSeleccionado.gameObject.SetActive(true);

		GetHijos();

		StartCoroutine(LanzarObjetos());
	}

	void OnDisable(){
		// Skipped when no car was ever assigned.
		if(cochePhoton){
			if(hijosDeSeleccion != null){
				for (int i = 0; i < hijosDeSeleccion.Length; i++) {
					hijosDeSeleccion[i].SetActive(true);
				}
			}

			//SOLO HACEMOS ESTO PARA LOS COCHES DE LA IA
			if(cochePhoton.soyJugador == false){
				cochePhoton.piloto.manoQueRepresentaPowerupAgarradoDcha.transform.localEulerAngles = oldRotation;
				cochePhoton.piloto.manoQueRepresentaPowerupAgarradoDcha.transform.localPosition = oldPos;
			}else{
				if(Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza){
					cochePhoton.GetComponent<ColisionesCoche>().RecolocarNubePowerupALApagarse(this.transform, this.padre);
				}
			}

			// Clears the level-2 flag and stamps the throw time on the car.
			cochePhoton.tienePowerUpNivel2 = false;
			cochePhoton.tiempoUltimoLanzamiento = Time.time;
		}

		StopAllCoroutines();
	}

	/// <summary>
	/// Caches the chosen group's direct children in order, which sets the throw order.
	/// </summary>
	void GetHijos(){
		hijosDeSeleccion = new GameObject[objetoSeleccionado.childCount];

		for (int i = 0; i < objetoSeleccionado.childCount; i++) {
			hijosDeSeleccion[i] = objetoSeleccionado.GetChild(i).gameObject;
		}
	}

	//Rotamos el objeto
	void Update () {
		// Spins about local Y; at the default 90 the group makes a quarter turn per second.
		objetoSeleccionado.localEulerAngles = new Vector3(objetoSeleccionado.localEulerAngles.x, objetoSeleccionado.localEulerAngles.y + Time.deltaTime * velocidadRot, objetoSeleccionado.localEulerAngles.z);

		if((cochePhoton.soyJugador == true) && (Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza)){
			// Sits 0.2 units above the hand's pivot in world space because the cloud is no longer
			// its child.
			tempMano = padre.parent.position + posCorregidaEnJugador;
			this.transform.position = tempMano;
		}
	}

	IEnumerator LanzarObjetos(){

		// About 5 s in all: a 2 s wait, then three throws 1 s apart.
		yield return esperaLanzamiento;

		BuscarCoches();

		if(cochePhoton.soyJugador == true && !soyDeRecreativa){
			GameManager.instance.misionContadorPowerupsUsados++;
		}

		// Each child is hidden even when no event is sent for it.
		while(currentHijo < 3){
			if(cochePhoton.soyJugador == false || (cochePhoton.soyJugador == true && !soyDeRecreativa)){
				InstanciarObjeto(currentHijo);
			}

			hijosDeSeleccion[currentHijo].SetActive(false);
			currentHijo++;

			yield return esperaLanzamientoCont;
		}

		StartCoroutine(resetearJugador());
	}

	/// <summary>
	/// Walks race positions from 1 up, skipping this car and finished cars, and stops at three;
	/// e.g. if this car is 1st it targets 2nd, 3rd and 4th. Unfilled slots stay null.
	/// </summary>
	void BuscarCoches(){
		coches = new Transform[3];
		int q = 0;
		for (int i = 0; i < PartidaSync.instance.datosCoches.Count; i++) {
			Transform coche = GameManager.instance.EncontrarCocheEnPosicion(i + 1, false);
			if(coche != cochePhoton.transform){
				if(coche.GetComponent<CochePhoton>().finCarrera == false){
					coches[q] = coche;
					q++;
					if(q >= 3){
						break;
					}
				}
			}
		}
	}

	void InstanciarObjeto(int numObjeto){

		// No event for an empty slot or a ghost car.
		if(coches[numObjeto] && cochePhoton.tipoDeCocheOnline != CochePhoton.TipoDeCocheOnline.fantasmaIA && cochePhoton.tipoDeCocheOnline != CochePhoton.TipoDeCocheOnline.fantasmaJugador){
			cochePhoton.EnviarEventoMonoNube(cochePhoton.photonView.viewID, coches[numObjeto].GetComponent<CochePhoton>().photonView.viewID, tipo, hijosDeSeleccion[numObjeto].transform.position);
		}
	}

	/// <summary>
	/// Places a spawned object at the child's position, detaches it, and gives its
	/// MonoLanzadorPlatanos the target, type and launcher; the target car is linked back to it.
	/// </summary>
	void PrepararObjetoInstanciable(GameObject objeto, int numObjeto){
		objeto.transform.position = hijosDeSeleccion[numObjeto].transform.position;
		objeto.transform.SetParent(null);

		MonoLanzadorPlatanos p = objeto.GetComponent<MonoLanzadorPlatanos>();

		p.target = coches[numObjeto];
		p.tipo = tipo;
		p.idLanzador = cochePhoton.photonView.viewID;
		p.colisionesCocheLanzador = cochePhoton.GetComponent<ColisionesCoche>();

		if(p.target){
			p.target.GetComponent<CochePhoton>().mono = p;
		}
		ManagerSonidos.instance.reproduceSonidoEnAudioSource(cochePhoton.canalDefault, "MonoNubeSaleDeMano",1,0,false,false);
	}

	/// <summary>
	/// Waits one frame after the last throw, then clears the held powerup: through ColisionesCoche
	/// for an AI, or for a player after telling both local and remote hands that the powerup was
	/// thrown.
	/// </summary>
	IEnumerator resetearJugador(){
		yield return null;

		if(cochePhoton.soyJugador == false){
			ColisionesCoche colisionesCoche = cochePhoton.GetComponent<ColisionesCoche>();
			if(colisionesCoche){
				colisionesCoche.ResetearPowerupEnMano();
			}
		}else{
			// Head-only control also ends the pilot's throwing animation.
			if (Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza){
				GameManager.instance.movimientoManos.manoRaymanDcha.JugadorLanzaPowerup();
				GameManager.instance.movimientoManos.manoRaymanIzda.JugadorLanzaPowerup();

				GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.JugadorLanzaPowerup();
				GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.JugadorLanzaPowerup();

				GameManager.instance.configKartJugador.miColisionesCoche.ResetearPowerupEnMano();
                cochePhoton.piloto.animacionesPiloto.FinLanzar();
			}else{
				GameManager.instance.movimientoManos.manoRaymanDcha.JugadorLanzaPowerup();
				GameManager.instance.movimientoManos.manoRaymanIzda.JugadorLanzaPowerup();

				GameManager.instance.configKartJugador.piloto.raymanManoRemotaDcha.JugadorLanzaPowerup();
				GameManager.instance.configKartJugador.piloto.raymanManoRemotaIzda.JugadorLanzaPowerup();

				GameManager.instance.configKartJugador.miColisionesCoche.ResetearPowerupEnMano();
			}
		}
	}
}

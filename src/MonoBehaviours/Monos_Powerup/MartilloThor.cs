/*
 * Drives a hammer that discharges electricity around the launcher's car. Enabling it removes the
 * launcher's hammer shield and schedules Activar for 2 s later unless it is called sooner. Activar
 * shows the explosion, links its Bomba back here, plays the electricity sound and starts
 * IrAplicando, which every 0.2 s bombs each other car within range once. QuitarMartillo stops the
 * sound and, 0.5 s later, clears the launcher's held powerup. OnDisable hides the explosion,
 * clears the hit list and stops every coroutine, so the next enable starts fresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MartilloThor : MonoBehaviour {

	Coroutine corrutinaAutoActivar;

	ManoRayman manoQueUsa;
	public GameObject explosion;
	public SphereCollider sphereCollider;
	public ColliderAtaquePowerup miColliderAtaque;
	public bool esDeIA;

	AudioSource audioThor;

	Coroutine aplicando;

	WaitForSeconds espera = WaitsForCorutines.dameEspera(0.2f);

	void OnEnable(){
		ColliderAtaquePowerup collider = transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup>();
		ColisionesCoche colisionesCoche = null;

		if(collider){
			colisionesCoche = collider.colisionesCocheDelLanzador;
		}

		if(colisionesCoche){
			colisionesCoche.AplicarEscudo(false, Powerup.TipoPowerup.martilloBrirero);
		}

		// Restarting here keeps a re-enable from leaving two pending timers.
		if(corrutinaAutoActivar != null){
			StopCoroutine(corrutinaAutoActivar);
		}

		corrutinaAutoActivar = StartCoroutine(AutoActivar());
	}

	IEnumerator AutoActivar(){
		yield return WaitsForCorutines.dameEspera(2f);
		Activar();
	}

	public void Activar(){
		// A manual activation cancels the timer so Activar does not run a second time on its own.
		if(corrutinaAutoActivar != null){
			StopCoroutine(corrutinaAutoActivar);
		}

		if(miColliderAtaque.colisionesCocheDelLanzador.configKart.soyJugador){
			GameManager.instance.misionContadorPowerupsUsados++;
		}

		Bomba b = explosion.GetComponent<Bomba>();
		b.esMartilloThor = true;
		b.martilloThor = this;
		explosion.SetActive(true);

		audioThor = ManagerSonidos.instance.reproduceSonidoEnAudioSource(miColliderAtaque.colisionesCocheDelLanzador.m_cochePhoton.canalDefault, "SonidoElectricidadThor", 1, 0, false, miColliderAtaque.colisionesCocheDelLanzador.m_cochePhoton.soyJugador);

		// The launcher's Photon view ID, used to skip the launcher's own car.
		int miId = transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup>().idPhotonLanzador;
		// Only one sweep runs per activation, even if Activar is called again.
		if (aplicando == null) {
			aplicando = StartCoroutine (IrAplicando(miId));
		}
	}

	/// <summary>
	/// View IDs already bombed; each car is hit at most once until OnDisable clears the list.
	/// </summary>
	List<int> idsYaAtacadas = new List<int>();
	IEnumerator IrAplicando(int miId){
		while(true){
			foreach(PhotonView j in PartidaSync.instance.cochesEnPista){
				if (miId != j.viewID) {
					if(idsYaAtacadas.Contains(j.viewID) == false){
						GameObject c = j.gameObject;
						// Cars further than 25 units are checked again on the next 0.2 s tick, so
						// a car that later drives into range is still hit.
						if (Vector3.Distance (transform.position, c.transform.position) < 25) {
							ColisionesCoche cc = c.GetComponent<ColisionesCoche> ();
							if (cc) {
								cc.AplicarBomba (false);
							}

							// Recorded even when the car has no ColisionesCoche, so it is not
							// checked again.
							idsYaAtacadas.Add(j.viewID);
						}
					}
				}
			}

			yield return espera;
		}
	}

	WaitForSeconds espera1 = WaitsForCorutines.dameEspera(0.5f);

	Coroutine corrutinaQuitar;

	public void QuitarMartillo(){
		audioThor.Stop();

		if (corrutinaQuitar == null) {
			StartCoroutine (EsperarQuitarMartillo ());
		}
	}

	IEnumerator EsperarQuitarMartillo(){
		yield return espera1;
		audioThor.Stop();
		corrutinaQuitar = null;

		// Both links are checked because the launcher's car may be gone by the time the delay
		// ends.
		if (transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup> () != null &&
		    transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup> ().colisionesCocheDelLanzador != null) {
			transform.Find("collider-trigger").GetComponent<ColliderAtaquePowerup> ().colisionesCocheDelLanzador.ResetearPowerupEnMano();
		}
	}

	void OnDisable(){

		if (explosion) {
			explosion.SetActive (false);
		}

		if (aplicando != null) {
			StopCoroutine (aplicando);
			aplicando = null;
		}
		idsYaAtacadas.Clear();

		StopAllCoroutines();
	}
}

/*
 * Plays the crowd particles only while the player is within 120 units, checking once a second
 * after a one-second start delay; without a GameManager the main camera stands in for the player.
 */
using UnityEngine;
using System.Collections;

public class ParticulasPublico : MonoBehaviour {

	private ParticleSystem m_ParticleSystem;
	WaitForSeconds espera = WaitsForCorutines.dameEspera(1f);
	bool bEsInicioDePartida = true;
	bool banderasAfuera;

	Transform jugador;
	GameManager gameManager;

	IEnumerator revisarDistanciaConJugador(){
		while(true){
			if(jugador){
				float distAlJugador = Vector3.Distance(transform.position, jugador.position);
				if(bEsInicioDePartida){
					bEsInicioDePartida = false;
					// The first check only starts playing; at exactly 120 units nothing plays
					// here, but later checks play it, since they stop only above 120.
					if(distAlJugador < 120) m_ParticleSystem.Play();
				} else {
					if(distAlJugador > 120){
						if(m_ParticleSystem.isEmitting) m_ParticleSystem.Stop();
					}
					else if(!m_ParticleSystem.isEmitting)
						m_ParticleSystem.Play();

				}
			}
			yield return espera;
		}
	}

	IEnumerator Start () {
		m_ParticleSystem = GetComponent<ParticleSystem>();
		yield return WaitsForCorutines.dameEspera(1f);
		if(GameManager.instance) {
			jugador = GameManager.instance.tJugador;
			gameManager = GameManager.instance;
		}
		else jugador = Camera.main.transform;

		StartCoroutine(revisarDistanciaConJugador());
	}
}

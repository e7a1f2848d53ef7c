/*
 * Blinks the wrong-way warning by toggling its CanvasGroup between fully visible and hidden every
 * 0.4 seconds while enabled, playing the alert sound on enable and pausing it on disable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ParpadeoWrongWay : MonoBehaviour {
	CanvasGroup fade;
	WaitForSeconds esperaParpadeo = WaitsForCorutines.dameEspera(0.4f);
	bool encendido;

	IEnumerator Parpadeo () {
		while(true){
			yield return esperaParpadeo;
			if(encendido){
				encendido = false;
				fade.alpha = 0;
			}
			else{
				encendido = true;
				fade.alpha = 1;
			}
		}
	}

	void OnEnable(){
		if(fade == null) fade = GetComponent<CanvasGroup>();
		fade.alpha = 1;
		encendido = true;
		StartCoroutine(Parpadeo());
		// The sound plays unless this is an online race still in its waiting state.
		if(Config.modoDeJuego != Config.ModosDeJuego.carreraOnline ||
		  Config.modoDeJuego == Config.ModosDeJuego.carreraOnline && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarreraDeEspera )
		ManagerSonidos.instance.reproduceSonidoEnAudioSource(GetComponent<AudioSource>(),"SonidoAlertaContraDireccion", 1f, 0, false, true);
	}

	void OnDisable(){
		StopAllCoroutines();
		GetComponent<AudioSource>().Pause();
	}
}

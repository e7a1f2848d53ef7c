/*
 * Keeps a ramp's open or closed state in step over Photon: the owner streams its value, and
 * non-master clients apply the received value to the ramp once a second.
 */
using Photon;
using System.Collections;
using UnityEngine;

public class RampaPhoton : PunBehaviour{
	public TriggerRampa scriptRampa;
	[HideInInspector]public bool encendidoSegunOwner;
	bool encendidoSegunRed;
    
	WaitForSeconds esperarUnSec = WaitsForCorutines.dameEspera(1f);

	void Start(){
		if(!PhotonNetwork.isMasterClient){
			StartCoroutine(CorotinaCambioSiNoSoyMaster());
		}
	}

	IEnumerator CorotinaCambioSiNoSoyMaster(){
		while(true){
			yield return esperarUnSec;
			// Stops the loop if this client becomes master.
			if(PhotonNetwork.isMasterClient) yield break;
			if(encendidoSegunRed) scriptRampa.AbrirRampa();
			else scriptRampa.CerrarRampa();
		}
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
		if(stream.isWriting){
			stream.SendNext(encendidoSegunOwner);
		} else {
			encendidoSegunRed = (bool) stream.ReceiveNext();
		}
	}
}

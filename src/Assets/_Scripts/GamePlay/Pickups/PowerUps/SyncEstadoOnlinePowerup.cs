/*
 * Tells the other clients which car and hand took this power-up. The local call sends an RPC with
 * the hand as an int and the car's Photon id, and each receiver looks the car up, picks that
 * pilot's right or left hand bone and passes it to the power-up through IrAMano.
 */
using Photon;
using UnityEngine;

public class SyncEstadoOnlinePowerup : PunBehaviour
{
	public Powerup pwUp;

	private const string RPC_EventoJugadorCogePwUp = "EventoAlguienCogeEstePowerup";

	public void AvisarDeRespawnPorRPC(MovimientoManos.ManoQueAgarraPowerup tipoMano, int idPhoton){
		photonView.RPC( RPC_EventoJugadorCogePwUp, PhotonTargets.Others, (int)tipoMano, idPhoton );
	}

	[PunRPC]
	void EventoAlguienCogeEstePowerup(int tipoMano, int idPhoton){
		GameObject cocheQueLoCoge = PartidaSync.instance.DameCochePhotonView( idPhoton ).gameObject;
		Transform manoArrebata;

		if( (MovimientoManos.ManoQueAgarraPowerup)tipoMano == MovimientoManos.ManoQueAgarraPowerup.derecha){
			CochePhoton cp = cocheQueLoCoge.GetComponent<CochePhoton>();
            // Skips the pickup when the car has no CochePhoton or no pilot.
            if(!cp || !cp.piloto) return;
			manoArrebata = cp.piloto.tHuesoManoDcha;

			//pasar parametros al pickup
			pwUp.IrAMano(cocheQueLoCoge.GetComponent<CochePhoton>(), (MovimientoManos.ManoQueAgarraPowerup)tipoMano, manoArrebata);
        }
        else{
			ConfiguracionKart ck = cocheQueLoCoge.GetComponent<ConfiguracionKart>();
			manoArrebata = ck.piloto.tHuesoManoIzda;

            //pasar parametros al pickup
            pwUp.IrAMano(cocheQueLoCoge.GetComponent<CochePhoton>(), (MovimientoManos.ManoQueAgarraPowerup)tipoMano, manoArrebata);
        }
	}
}

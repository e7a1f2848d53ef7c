/*
 * Base for held powerups that can be merged with another powerup. Subclasses override MutarCon to
 * decide the merge and CambiarAspecto to change the look. CambiarPowerupBase replaces the held
 * powerup without spending it, either for the local player through GameManager's hand controller
 * or for an AI kart through its ConfiguracionKart.
 */
using UnityEngine;


public class Mutacion : MonoBehaviour {
	public Powerup.TipoPowerup tipo;
	public bool soyDeFantasma;
	public bool enCajaPowerup;
	public bool esJugador;

	/// <summary>
	/// When false, the object only shows a powerup and is not thrown.
	/// </summary>
	public bool objetoLanzable = true; //si no puedes lanzarlo, para nada

	public virtual void MutarCon(ref Powerup.TipoPowerup powerupConElQueMuto, MovimientoManos movimientoManos, ConfiguracionKart configuracionKart = null) {}
	public virtual void CambiarAspecto(Powerup.TipoPowerup powerupConElQueMuto){}

    	//Para el trigger de platino y oro. Cambia el powerup sin gastarlo y si no tienes le das el que le llega
	protected void CambiarPowerupBase(Powerup.TipoPowerup nuevoTipo, MovimientoManos movimientoManos, ConfiguracionKart configKart){

		MovimientoManos.ManoQueAgarraPowerup temp;
		bool guarda;

		// The passed MovimientoManos only selects the player branch; the work goes through
		// GameManager's own instances.
		if(movimientoManos){
			// The grabbing hand and the level-2 flag are saved before the reset and restored after
			// it, so the swap leaves them as they were.
			temp = GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup;
			guarda = GameManager.instance.miCochePhoton.tienePowerUpNivel2;

			GameManager.instance.configKartJugador.miColisionesCoche.ResetearPowerupEnMano();
			GameManager.instance.movimientoManos.SetPowerupActual(nuevoTipo);
			GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup = temp;
			GameManager.instance.movimientoManos.JugadorAgarraPowerup(nuevoTipo, GameManager.instance.movimientoManos.ultimoPowerupFueAgarradoConBoton, nuevoTipo);


			GameManager.instance.miCochePhoton.tienePowerUpNivel2 = guarda;
		}else{
			guarda = configKart.miColisionesCoche.m_cochePhoton.tienePowerUpNivel2;

			configKart.miColisionesCoche.ResetearPowerupEnMano();
			configKart.miColisionesCoche.powerupIAActualMano = nuevoTipo;
			configKart.miColisionesCoche.CogerIAPowerupEnMano(nuevoTipo);

			configKart.miColisionesCoche.m_cochePhoton.tienePowerUpNivel2 = guarda;
			// A bazooka-type result puts the AI pilot into the launcher pose instead of the
			// holding-up pose.
			if(Powerup.PowerupDelTipoBazoka(configKart.miColisionesCoche.powerupIAActualMano)){
				configKart.piloto.animacionesPiloto.OnOffAnimacionPoseLanzamisiles(true);
				configKart.piloto.animacionesPiloto.OnOffAnimacionCogerarriba(false);
			}	
		}
	}
}

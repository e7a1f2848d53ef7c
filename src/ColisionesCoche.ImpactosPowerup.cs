/*
 * Applies the effects of powerups that hit this car, and turns hits on other cars into an aim
 * buff. SufrirImpactoPowerup is the entry point. It ignores every powerup while the car is in a
 * protected state, then routes each type to a handler such as AplicarMartillo, AplicarGallina,
 * AplicarHielo, AplicarPlatano or AplicarSoyLaBomba. These handlers change physics, state and
 * visuals and start coroutines that end the effect later. Area effects go outward from this car.
 * AplicarEfectos scans nearby cars eight times: it sends a network event for cars whose
 * tipoDeCocheOnline is fantasmaJugador or fantasmaIA, and applies the effect directly to the
 * others. AplicarmeEfectoArea applies the same per-type effects to this car itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EVP;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;

public partial class ColisionesCoche : MonoBehaviour {
	/// <summary>
	/// Protected states make this car ignore every type, helpful ones too, so a frozen car cannot
	/// take pocionmaxi or escudo. posicionPowerup is read only by the tocho branch and
	/// cocheLanzador only by martilloBazoka. esPorEventoEspecialDeCircuito is passed on only to the
	/// hammer and chicken paths, and sonido only gates the sounds.
	/// </summary>
	public void SufrirImpactoPowerup(Powerup.TipoPowerup tipo, Transform posicionPowerup = null, bool sonido = true, Transform cocheLanzador=null, bool esPorEventoEspecialDeCircuito=false)
	{
		if (estadoActualVehiculo == EstadoVehiculo.amartillado || estadoActualVehiculo == EstadoVehiculo.invencible ||
			estadoActualVehiculo == EstadoVehiculo.maxiInvencible || estadoActualVehiculo == EstadoVehiculo.maxiInvencible || estadoActualVehiculo == EstadoVehiculo.maxiInvencible ||
			estadoActualVehiculo == EstadoVehiculo.maxiInvencible || estadoActualVehiculo==EstadoVehiculo.respawn || estadoActualVehiculo == EstadoVehiculo.congelado)		
			return; //no me afecta a mi
				
		// Combined types are grouped by the effect they deliver. martilloHielo and bazokaHielo
		// freeze instead of flattening, and martilloBazoka plants a timed bomb. A type with no
		// case here does nothing.
		switch(tipo)
		{
			case Powerup.TipoPowerup.martilloBrirero:
			case Powerup.TipoPowerup.martilloPocionmaxi:
			case Powerup.TipoPowerup.martilloEscudo:
			case Powerup.TipoPowerup.martillo:
				if(sonido)
				{
					string sonidoSeleccionado;
					// A randomSonido of -1 means pick a clip at random; Random.Range with int
					// bounds excludes the maximum, so the suffix is 1, 2 or 3. Any other value
					// forces that numbered clip.
					if(ManagerSonidos.instance.randomSonido==-1)
					{
						sonidoSeleccionado= $"sonidoGolpeadoPorMartillo0{UnityEngine.Random.Range(1,4)}";
					}
					else
					{
						sonidoSeleccionado=$"sonidoGolpeadoPorMartillo0{ManagerSonidos.instance.randomSonido}";
					}
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonidoSeleccionado, 1f, 0f, false, m_cochePhoton.soyJugador);
				}
				// aplicarRadio is true, so MartilloAplasta is requested; AplicarMartillo still
				// refuses if the car is already flattened, invincible or respawning.
				AplicarMartillo(true, esPorEventoEspecialDeCircuito);
			break;
			case Powerup.TipoPowerup.martilloBazoka:
				if (sonido)
				{
					string sonidoSeleccionado;
					if(ManagerSonidos.instance.randomSonido==-1)
					{
						sonidoSeleccionado= $"sonidoGolpeadoPorMartillo0{UnityEngine.Random.Range(1,4)}";
					}
					else
					{
						sonidoSeleccionado=$"sonidoGolpeadoPorMartillo0{ManagerSonidos.instance.randomSonido}";
					}
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonidoSeleccionado, 1f, 0f, false, m_cochePhoton.soyJugador);
				}
				// This variant does not flatten. The attacker's transform is handed on and ends up
				// as cocheQuePusoLaBomba on the explosion.
				AplicarSoyLaBomba(cocheLanzador);
			break;				
			case Powerup.TipoPowerup.gallinaBrirero:
			case Powerup.TipoPowerup.gallinaPlatano:
			case Powerup.TipoPowerup.gallinaPocionmini:
			case Powerup.TipoPowerup.gallinaPocionmaxi:
			case Powerup.TipoPowerup.gallinaMartillo:
			case Powerup.TipoPowerup.gallinaBazoka:
			case Powerup.TipoPowerup.gallinaHielo:
			case Powerup.TipoPowerup.gallinaEscudo:
			case Powerup.TipoPowerup.gallina:
				// No sound is played here. AplicarGallina requests its own radio event, and the
				// crush coroutine plays its own sound.
				AplicarGallina(esPorEventoEspecialDeCircuito);
			break;		
			case Powerup.TipoPowerup.hieloEscudo:
			case Powerup.TipoPowerup.hieloPocionmaxi:
			case Powerup.TipoPowerup.hieloBrirero:
			case Powerup.TipoPowerup.martilloHielo:
			case Powerup.TipoPowerup.bazokaHielo:
			case Powerup.TipoPowerup.hielo:
				if(sonido)
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoPisarPlatano", 1f, 0f, false, m_cochePhoton.soyJugador);
				// tipo is passed through so that hieloBrirero gets a push of 2 and a wait of 4
				// instead of 0 and 2.5 inside AplicarHielo; radio is on for direct hits.
				AplicarHielo(tipo, true);
			break;
			case Powerup.TipoPowerup.platanoBrirero:
				if(sonido)
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoPisarPlatano", 1f, 0f, false, m_cochePhoton.soyJugador);
				AplicarPlatano(tipo);
				// This combination spins the car out like a plain banana and also calls
				// AplicarBomba(false).
				AplicarBomba(false);
			break;
			case Powerup.TipoPowerup.platanoPocionmaxi:
			case Powerup.TipoPowerup.platano:
				if(sonido)
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoPisarPlatano", 1f, 0f, false, m_cochePhoton.soyJugador);
				AplicarPlatano(tipo);
			break;
			case Powerup.TipoPowerup.pocionmaxi:
				AplicarEfectoPocion(true);
			break;
			case Powerup.TipoPowerup.pocionmini:
				AplicarEfectoPocion(false);
			break;
			case Powerup.TipoPowerup.brirero:
			case Powerup.TipoPowerup.brireropocionmaxi:
				AplicarTurbo(tipo);
			break;
			case Powerup.TipoPowerup.escudoPocionmini:
				// Starts the area pulse. In AplicarEfectos, escudoPocionmini shrinks nearby
				// non-mini cars and leaves this car alone.
				AplicarEfectoALosDelArededor(tipo);
			break;
			case Powerup.TipoPowerup.tocho:
					if(sonido)
					ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoPisarPlatano", 1f, 0f, false, m_cochePhoton.soyJugador);
				// posicionPowerup defaults to null, but AplicarTocho reads its position, so a
				// tocho hit must come with it.
				AplicarTocho(posicionPowerup); //coger la posición del powerup como referencia de explosión
			break;
			case Powerup.TipoPowerup.brireroEscudo:
				// The previous coroutine is stopped first, so a second hit restarts the timer
				// instead of running two at once; 40 is the argument for CorrutinaDeTurboDePuntos.
				if(corrutinaTurboDePuntos!=null) StopCoroutine(corrutinaTurboDePuntos);
				//Aplicar turbo de velocidad + puntos
				corrutinaTurboDePuntos=StartCoroutine(CorrutinaDeTurboDePuntos(40));
			break;
			case Powerup.TipoPowerup.escudo:
			case Powerup.TipoPowerup.escudoPocionmaxi:
				AplicarEscudo(true, tipo);
			break;
		}
	}

	//Premio por acertar a otro con un powerup (o perderlo si me dan): sube o baja el buff de rebufo, el rayo con el nombre y el locutor
	public void ActualizarBuffPorPunteria(Vector3 posicion, bool bomba, RadioManager.EventoRadio eventoRadio, bool soyJugador, string nickPiloto)
	{
		// With bomba true the buff rises by one and is capped, so 13 becomes 14 and 14 stays 14.
		// Otherwise it drops by one but never below zero.
		if(bomba)
		{
			buffPorAcertarPWUp=Mathf.Min(buffPorAcertarPWUp+1, 14);
			if(eventoRadio!=RadioManager.EventoRadio.Ninguno)
				AplicarRadio(eventoRadio);
			// The lightning effect showing nickPiloto is spawned only when soyJugador is true, and
			// it faces GameManager's tJugador.
			if(soyJugador)
			{
				EfectoRayoBuff rayo=Instantiate(GameManager.instance.prefabRayoBuff, posicion, Quaternion.identity).GetComponent<EfectoRayoBuff>();
				rayo.textMesh.text=nickPiloto;
				rayo.objetivoAMirarPorElNombre=GameManager.instance.tJugador;
			}
		}
		else if(buffPorAcertarPWUp>0)
		{
			buffPorAcertarPWUp--;
		}
		// The indicator is updated only for non-AI cars, and only when indicadores is set.
		if(!bEsUnCocheDeLaIA && indicadores!=null)
			indicadores.ActualizarBuffAciertoPoweUps(bomba);
	}

	/// <summary>
	/// Returns at once; the AplicarEfectos coroutine does the work over later frames.
	/// </summary>
	public void AplicarEfectoALosDelArededor(Powerup.TipoPowerup tipo)
	{

		// escudoPocionMaxiPocionMini is announced by AplicarEfectos through EnviarEventoMonoNube,
		// so the generic area event is skipped for it.
		if(tipo!=Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
			m_cochePhoton.EventoComunicarInstanciarEfectoArea(m_cochePhoton.photonView.viewID, (int)tipo);
		StartCoroutine(AplicarEfectos(tipo));
	}
	/// <summary>
	/// Marks a target for the length of espera13, so later scans that check noAplicarEfecto skip
	/// it.
	/// </summary>
	IEnumerator NoAplicarEfectoOtraVez(CochePhoton coche)
	{
		coche.noAplicarEfecto=true;
		yield return espera13;
		coche.noAplicarEfecto=false;
	}
	/// <summary>
	/// escudoPocionMaxiPocionMini summons a single mono above this car. Every other type scans all
	/// cars eight times, waits espera1 between scans and affects cars within 30 units.
	/// contAfectados decides at the end whether the radio line plays.
	/// </summary>
	IEnumerator AplicarEfectos(Powerup.TipoPowerup tipo)
	{
		int cont=0;
		int contAfectados=0;
		if(tipo==Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
		{
			// Only one mono per car is kept, so any existing one is destroyed before the new one
			// is stored in m_cochePhoton.mono.
			if(m_cochePhoton.mono)
			{
				Destroy(m_cochePhoton.mono.gameObject);
			}
			GameObject MonoPlatanoEscudo = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "MonoPlatilloEscudo");
			MonoPlatanoEscudo.transform.position=transform.position + Vector3.up*20;
			MonoPlatanoEscudo.transform.rotation=Quaternion.identity;
			MonoLanzadorPlatanos aux=MonoPlatanoEscudo.GetComponent<MonoLanzadorPlatanos>();
			
			aux.target=transform;
			aux.tipo=tipo;
			aux.idLanzador=m_PhotonView.viewID;

			m_cochePhoton.mono=aux;
			aux.colisionesCocheLanzador=this;
			aux.cocheLanzador=transform;
			// Both view IDs are this car's own: it is launcher and target of the mono event, with
			// Vector3.zero as the position.
			m_cochePhoton.EnviarEventoMonoNube(m_cochePhoton.photonView.viewID, m_cochePhoton.photonView.viewID, Powerup.TipoPowerup.escudoPocionMaxiPocionMini, Vector3.zero);
		}
		else
		{
			while(cont<8)
			{
				// Every tick rescans datosCoches, so a car that enters the 30-unit radius during
				// the pulse can still be hit. Cars already marked with noAplicarEfecto are
				// skipped.
				foreach(int key in PartidaSync.instance.datosCoches.Keys)
				{
					PhotonView pv=PartidaSync.instance.DameCochePhotonView(key);
					// Entries with no live PhotonView are skipped.
					if(!pv) continue;
					GameObject obj=pv.gameObject;
					if(obj!=gameObject && Vector3.Distance(transform.position,obj.transform.position)<30)
					{
						// Only a caster whose tipoDeCocheOnline is IA or jugador spreads the
						// effect. With any other type the loop still runs but touches no car.
						if(m_cochePhoton.tipoDeCocheOnline==CochePhoton.TipoDeCocheOnline.IA || m_cochePhoton.tipoDeCocheOnline==CochePhoton.TipoDeCocheOnline.jugador)
						{
							CochePhoton c=obj.GetComponent<CochePhoton>();
							if(c.noAplicarEfecto==false)
							{
								//aqui gestiono yo si lo tengo que activar o no en el cliente si es online y o en offline siempre
								
								if(c.tipoDeCocheOnline==CochePhoton.TipoDeCocheOnline.fantasmaJugador || c.tipoDeCocheOnline==CochePhoton.TipoDeCocheOnline.fantasmaIA)
								{
									// These targets are not changed locally. The event carries the
									// target's view ID, the caster's view ID and the type, and it
									// is sent even to protected targets. Those targets are marked
									// and counted only when they are unprotected and not finished.
									m_cochePhoton.EventoComunicarQueLeAfectaEfectoArea(c.photonView.viewID, m_cochePhoton.photonView.viewID, (int)tipo);
									if(c.estadoCocheActual!=EstadoVehiculo.amartillado && c.estadoCocheActual!=EstadoVehiculo.respawn && c.estadoCocheActual!=EstadoVehiculo.invencible && c.estadoCocheActual!=EstadoVehiculo.congelado && c.estadoCocheActual!=EstadoVehiculo.maxiInvencible && !c.finCarrera)
									{
										StartCoroutine(NoAplicarEfectoOtraVez(c));
										contAfectados++;
									}						
								}
								else //aquí gestiono cuando soy fantasma y no me da un efecto local, que se lo de al jugador
								{
									// For other targets the effect is applied here through their
									// ColisionesCoche, after the same protected-state and
									// finCarrera checks used for area hits.
									ColisionesCoche c2=obj.GetComponent<ColisionesCoche>();
									if(c2.estadoActualVehiculo!=EstadoVehiculo.amartillado && c2.estadoActualVehiculo!=EstadoVehiculo.respawn && c2.estadoActualVehiculo!=EstadoVehiculo.invencible  && c2.estadoActualVehiculo!=EstadoVehiculo.congelado && c2.estadoActualVehiculo!=EstadoVehiculo.maxiInvencible && !c2.finCarrera)
									{
										contAfectados++;
										c2.AplicarRadio(RadioManager.EventoRadio.BebidaArea);
										//Quiero que primero coja el efecto final en el coche del jugador y en el fantasma le pongo el efecto inicial
										RadioManager.EventoRadio eventoChapadaArea = RadioManager.EventoRadio.MonoNubeAtaca;
										// The radio event for the caster's buff depends on the
										// type: Ninguno for escudoPocionMaxiPocionMini,
										// CubitoCongela for escudoHieloPocionmini, and
										// MonoNubeAtaca otherwise.
										if(tipo==Powerup.TipoPowerup.escudoPocionMaxiPocionMini)
										{
											eventoChapadaArea = RadioManager.EventoRadio.Ninguno;
										}
										else if(tipo==Powerup.TipoPowerup.escudoHieloPocionmini)
										{
											eventoChapadaArea = RadioManager.EventoRadio.CubitoCongela;
										}
										// Each affected car counts as a hit for the caster, so a
										// pulse that catches three cars raises buffPorAcertarPWUp
										// by three, up to 14.
										ActualizarBuffPorPunteria(c.gameObject.transform.position, true, eventoChapadaArea, m_cochePhoton.soyJugador, PartidaSync.instance.DameNickPiloto(m_cochePhoton.photonView.viewID));
										StartCoroutine(NoAplicarEfectoOtraVez(c));
										switch(tipo)
										{
											case Powerup.TipoPowerup.escudoPocionmini:
												// A car that is already mini is not shrunk again.
												// The mission counter rises only when this caster is
												// the player.
												if(c2.estadoActualVehiculo!=EstadoVehiculo.mini)
												{
													c2.AplicarEfectoPocion(false);
													if(configKart.soyJugador)
														GameManager.instance.misionContadorJugadoresEnpequeñecidos++;
												}
											break;									
											case Powerup.TipoPowerup.escudoHieloPocionmini:
												if(c2.estadoActualVehiculo!=EstadoVehiculo.congelado)
												{
													c2.AplicarHielo(Powerup.TipoPowerup.hielo, false);
													if(configKart.soyJugador)
														GameManager.instance.misionContadorCongelados++;
												}
											break;	
											case Powerup.TipoPowerup.escudoPlatanoPocionmini:
												// A mono is spawned only if the target has none.
												// PhotonNetwork.Instantiate creates it over the
												// network, and it is placed 30 units above the
												// target. The target becomes
												// colisionesCocheLanzador, while cocheLanzador stays
												// this car.
												if(!c2.m_cochePhoton.mono)
												{
													GameObject MonoPlatanoEscudo = PhotonNetwork.Instantiate("MonoPlatanoEscudo", Vector3.zero, Quaternion.identity, 0);
													MonoPlatanoEscudo.transform.position=c2.transform.position + Vector3.up*30;
													MonoLanzadorPlatanos aux=MonoPlatanoEscudo.GetComponent<MonoLanzadorPlatanos>();
													aux.target=c2.transform;
													aux.tipo=tipo;
													aux.idLanzador=m_PhotonView.viewID;
													c2.m_cochePhoton.mono=aux;
													aux.colisionesCocheLanzador=c2;
													aux.cocheLanzador=transform;
												}
											break;							
											case Powerup.TipoPowerup.escudoBrireroPocionmini:
												if(!c2.m_cochePhoton.mono)
												{
													GameObject MonoPlatanoEscudo = PhotonNetwork.Instantiate("MonoPlatilloEscudoConPhoton", Vector3.zero, Quaternion.identity, 0);
													MonoPlatanoEscudo.transform.position=c2.transform.position + Vector3.up*30;
													MonoPlatanoEscudo.transform.rotation=Quaternion.identity;
													MonoLanzadorPlatanos aux=MonoPlatanoEscudo.GetComponent<MonoLanzadorPlatanos>();
													aux.target=c2.transform;
													aux.tipo=tipo;
													aux.idLanzador=m_PhotonView.viewID;
													c2.m_cochePhoton.mono=aux;
													aux.colisionesCocheLanzador=c2;
													aux.cocheLanzador=transform;
												}
											break;			
											case Powerup.TipoPowerup.escudoMartilloPocionmini:
												if(!c2.m_cochePhoton.mono)
												{
													GameObject MonoMartilloEscudo = PhotonNetwork.Instantiate("MonoMartilloEscudo", Vector3.zero, Quaternion.identity, 0);
													MonoMartilloEscudo.transform.position=c2.transform.position + Vector3.up*30;
													MonoLanzadorPlatanos aux=MonoMartilloEscudo.GetComponent<MonoLanzadorPlatanos>();
													aux.target=c2.transform;
													aux.tipo=tipo;
													aux.idLanzador=m_PhotonView.viewID;
													aux.cocheLanzador=transform;
													c2.m_cochePhoton.mono=aux;
													aux.colisionesCocheLanzador=c2;
												}
											break;
										}
									}
								}							
							}
						}
					}
				}
				// cont advances once per full scan, so the loop makes eight scans in total.
				cont++;
				yield return espera1;
			}		
		}
		// The radio line plays once for the whole pulse, and only for a non-AI caster that
		// affected at least one car.
		if(!bEsUnCocheDeLaIA && contAfectados>0)
		{
			GameManager.instance.radioManager.radioPrioritaria(RadioManager.EventoRadio.BebidaArea);
		}
	}
	/// <summary>
	/// Applies an area effect to this car, with the same protection checks as the local branch of
	/// AplicarEfectos. For the mono types nothing is instantiated here. Instead
	/// EnviarEventoMonoNube is sent with idLanzador and a point 30 units above this car, and it is
	/// skipped if the car already has a mono.
	/// </summary>
	public void AplicarmeEfectoArea(Powerup.TipoPowerup tipo, int idLanzador)
	{
		if(estadoActualVehiculo==EstadoVehiculo.amartillado || estadoActualVehiculo==EstadoVehiculo.respawn || estadoActualVehiculo==EstadoVehiculo.invencible || estadoActualVehiculo==EstadoVehiculo.congelado || estadoActualVehiculo==EstadoVehiculo.maxiInvencible || finCarrera)
		{
			return; //no me afecta a mi
		}
		// BebidaArea is requested for every unprotected hit, even for a type with no case below.
		AplicarRadio(RadioManager.EventoRadio.BebidaArea);
		switch(tipo)
		{
			case Powerup.TipoPowerup.escudoPocionmini:
				if(estadoActualVehiculo!=EstadoVehiculo.mini)
				{
					AplicarEfectoPocion(false);
				}
			break;									
			case Powerup.TipoPowerup.escudoHieloPocionmini:
				if(estadoActualVehiculo!=EstadoVehiculo.congelado)
				{
					AplicarHielo(Powerup.TipoPowerup.hielo, false);
				}
			break;	
			case Powerup.TipoPowerup.escudoPlatanoPocionmini:
				if(!m_cochePhoton.mono)
				{
					m_cochePhoton.EnviarEventoMonoNube(idLanzador, m_cochePhoton.photonView.viewID, Powerup.TipoPowerup.escudoPlatanoPocionmini, this.transform.position + Vector3.up*30);
				}
			break;							
			case Powerup.TipoPowerup.escudoBrireroPocionmini:
				if(!m_cochePhoton.mono)
				{
					m_cochePhoton.EnviarEventoMonoNube(idLanzador, m_cochePhoton.photonView.viewID, Powerup.TipoPowerup.escudoBrireroPocionmini, this.transform.position + Vector3.up*30);
				}
			break;			
			case Powerup.TipoPowerup.escudoMartilloPocionmini:
				if(!m_cochePhoton.mono)
				{
					m_cochePhoton.EnviarEventoMonoNube(idLanzador, m_cochePhoton.photonView.viewID, Powerup.TipoPowerup.escudoMartilloPocionmini, this.transform.position + Vector3.up*30);
				}
			break;
		}
	}	
	/// <summary>
	/// Flattens the car for espera10 and then respawns it. AplicarGallina has no guard of its own
	/// and relies on the check below. An early exit clears corutinaAfectadoPorMartillo so that a
	/// later hit can start again.
	/// </summary>
	IEnumerator EfectoChafadoPorMartillo(bool esPorEventoEspecialDeCircuito=false)
	{
		if(EstadoActualVehiculo==EstadoVehiculo.amartillado || EstadoActualVehiculo==EstadoVehiculo.invencible || EstadoActualVehiculo==EstadoVehiculo.respawn || respawnCor!=null)
		{
			corutinaAfectadoPorMartillo=null;
			yield break;
		}

		//desgajarme camara del coche
		Transform antimareo=null;
		// In first-person view the play area is unparented from the car while it is squashed. Its
		// old parent is kept in antimareo and restored after the wait.
		if(configKart && configKart.soyJugador && GameManager.instance.tipoCamara==GameManager.TipoCamara.primeraPersona)
		{
			antimareo=GameManager.instance.tZonaDeJuego.parent;
			GameManager.instance.tZonaDeJuego.SetParent(null);
		}

		ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoMeChafaGallina", 1f, 0f, false, m_cochePhoton.soyJugador);
		configKart.piloto.animacionesPiloto.ResetearAnimacionesPowerups(false);
		if(!bEsUnCocheDeLaIA)
			configKart.piloto.animacionesPiloto.RestablecerPilotoAlLanzaConBoton(true);
		// Every chassis collider moves to numLayerCocheInvisible, and nothing in this coroutine
		// moves it back.
		for(int i=0; i<m_cochePhoton.collidersCoche.Count; i++)
		{
			m_cochePhoton.collidersCoche[i].layer=GameManager.instance.numLayerCocheInvisible;
		}
		ActivarParticulasTurbo(false);
		m_VehicelCtl.wheelUpdateRate=VehicleController.UpdateRate.Disabled;
		
		ResetearPowerupEnMano();
		// A mini car is not lifted. Other cars have the kart raised 0.2 and the root 0.5 before
		// the Y scale is squashed.
		if(estadoActualVehiculo!=EstadoVehiculo.mini)
		{
			configKart.transform.position+=Vector3.up*0.2f;
			Vector3 posicion=transform.position;
			posicion.y+=0.5f;
			transform.position=posicion;
		}
		m_VehicelCtl.chafado=true;
		EstadoActualVehiculo=EstadoVehiculo.amartillado;

		// The sticker is the first entry of particulasPowerUps, placed at the car and laid flat by
		// a 90-degree X rotation.
		string nombrePrefabUsar = GameManager.instance.particulasPowerUps[0].name;

		GameObject laPegatina = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", nombrePrefabUsar);
		laPegatina.transform.position=gameObject.transform.position;
		laPegatina.transform.rotation=Quaternion.Euler(Vector3.right * 90f);

		// Only Y changes, so a kart at scale (1,1,1) becomes (1,0.1,1).
		Vector3 magnitud=configKart.transform.localScale;
		magnitud.y=0.1f;
		configKart.transform.localScale=magnitud;

		ConfiguracionKart.ApagarEncenderRenderersRuedasCoche(configKart.lineRenderersKart, configKart.renderersRuedas, !configKart.deboGestionarVisibilidadRuedas, configKart.soyKart, false);
		configKart.piloto.grupoLodPiloto.SetActive(false);

		if(!bEsUnCocheDeLaIA && GameManager.instance.tipoCamara==GameManager.TipoCamara.primeraPersona)
		{
			GameManager.instance.manoRaymanDcha.miRenderer.enabled=false;
			GameManager.instance.manoRaymanIzda.miRenderer.enabled=false;
			if(Config.juegoSinVR)
				GameManager.instance.tCabeza.localPosition+=Vector3.up*1f; //Al ser aplastado miro hacia el cielo
		}
		// Zero tire friction, zeroed velocities and frozen X/Z position and Y rotation pin the car
		// in place; Y position and X/Z rotation stay free.
		m_VehicelCtl.tireFriction=0;
		miRigidBody.angularVelocity=Vector3.zero;
		miRigidBody.velocity=Vector3.zero;
		miRigidBody.constraints=RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationY;

		if(configKart.soyJugador)
			GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Chafado);
		yield return espera10;
		if(!bEsUnCocheDeLaIA && GameManager.instance.tipoCamara==GameManager.TipoCamara.primeraPersona)
		{
			GameManager.instance.tZonaDeJuego.SetParent(antimareo);
			GameManager.instance.tZonaDeJuego.localScale=Vector3.one*1.5f;
		}
		// The state becomes respawn before RespawnPlayer is called, so powerups and hammers keep
		// being ignored during the respawn.
		EstadoActualVehiculo=EstadoVehiculo.respawn;
		corutinaAfectadoPorMartillo=null;
		configKart.piloto.estadoPilotoParaOwner=Piloto.EstadoPiloto.invisible;
		m_VehicelCtl.chafado=false;
		m_VehicelCtl.wheelUpdateRate=VehicleController.UpdateRate.OnUpdate;
		RespawnPlayer(0,-1,true,esPorEventoEspecialDeCircuito);
	}
	
	/// <summary>
	/// Attaches a bomb 3.3 up and 1.5 forward of the car and starts the countdown.
	/// corutinaSoyLaBomba and soyLaBomba both block a second bomb while one is ticking, and the
	/// state checks block a bomb on a flattened, invincible or respawning car.
	/// </summary>
	public void AplicarSoyLaBomba(Transform cocheAtacante)
	{
		if(EstadoActualVehiculo==EstadoVehiculo.amartillado || corutinaSoyLaBomba!=null || EstadoActualVehiculo==EstadoVehiculo.invencible || EstadoActualVehiculo==EstadoVehiculo.respawn || soyLaBomba || respawnCor!=null)
		{
			return;
		}
		corutinaSoyLaBomba=StartCoroutine(SoyLaBomba(cocheAtacante));
		
		GOSoyLaBomba=AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "BombaSoyLaBomba");
		GOSoyLaBomba.transform.SetParent(transform);
		Vector3 posicion = Vector3.zero;
		posicion.y+=3.3f;
		posicion.z+=1.5f;
		GOSoyLaBomba.transform.localPosition=posicion;
		GOSoyLaBomba.transform.localEulerAngles = new Vector3(0, 0, 0);
		// This local bomb is marked not online; the bomb is announced separately through
		// EnviarEventoSoyLaBomba with this car's view ID.
		GOSoyLaBomba.GetComponent<SoyLaBomba>().online=false;

		m_cochePhoton.EnviarEventoSoyLaBomba(m_cochePhoton.photonView.viewID);
	}
	/// <summary>
	/// soyLaBomba stays raised for espera14. Then a networked ExplosionSoyLaBomba is spawned and
	/// parented to the car, AplicarBomba(false) runs, and the attached model is destroyed. The
	/// flags are cleared last, so a new bomb cannot start until this explosion exists.
	/// </summary>
	private IEnumerator SoyLaBomba(Transform cocheLanzador)
	{	
		Renderer miRendererChasis = configKart.renderersCarroceria[0];
		Color buenColor=miRendererChasis.sharedMaterial.color;
		soyLaBomba=true;
		yield return espera14; //tiempo de parpadeo
		
		GameObject explosiongo = PhotonNetwork.Instantiate("ExplosionSoyLaBomba", transform.position, Quaternion.identity, 0);
		explosiongo.transform.position=transform.position;
		explosiongo.transform.SetParent(transform);
		explosiongo.GetComponent<SoyLaBomba>().cocheQuePusoLaBomba=cocheLanzador;
		AplicarBomba(false);
		if(GOSoyLaBomba)
			Destroy(GOSoyLaBomba);
		soyLaBomba=false;
		corutinaSoyLaBomba=null;
	}

	/// <summary>
	/// Shakes cars within 15 units, optionally requests the radio, clears the held powerup and
	/// starts the flatten coroutine. Besides the state checks, a running respawnCor also blocks it.
	/// </summary>
	public void AplicarMartillo(bool aplicarRadio=false, bool esPorEventoEspecialDeCircuito=false)
	{
		if(EstadoActualVehiculo==EstadoVehiculo.amartillado || EstadoActualVehiculo==EstadoVehiculo.invencible || EstadoActualVehiculo==EstadoVehiculo.respawn || respawnCor!=null)
		{
			return;
		}
		GameManager.EfectoTemblorEnLosCochesQueTengoCerca(this.transform.position, 15f, (int)PlayerGenerico.TipoVibracion.chafado);
		if(aplicarRadio)
			AplicarRadio(RadioManager.EventoRadio.MartilloAplasta);
		
		ResetearPowerupEnMano();
		corutinaAfectadoPorMartillo=StartCoroutine(EfectoChafadoPorMartillo(esPorEventoEspecialDeCircuito));
	}
	/// <summary>
	/// Unlike AplicarMartillo there is no guard or shake here. The radio event is requested before
	/// the coroutine checks the state, and corutinaAfectadoPorMartillo is overwritten with the new
	/// coroutine.
	/// </summary>
	public void AplicarGallina(bool soyDeEfectoEspecialDeCircuito=false)
	{
		AplicarRadio(RadioManager.EventoRadio.GallinaAplasta);
		corutinaAfectadoPorMartillo=StartCoroutine(EfectoChafadoPorMartillo(soyDeEfectoEspecialDeCircuito));
	}

	/// <summary>
	/// Only AI cars get the spin torque of 2; a player's car vibrates instead.
	/// RestaurarEfectoPlatano is restarted with 2.5, so a second banana extends the effect rather
	/// than overlapping it.
	/// </summary>
	public void AplicarPlatano(Powerup.TipoPowerup tipo)
	{
		float forcePlatano=2f;
		float waitPlatano=2.5f;

		if(!bEsUnCocheDeLaIA)
		{
			GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.platanoHielo);
		}
		else
		{
			miRigidBody.AddTorque(transform.up * forcePlatano, ForceMode.VelocityChange);
		}
		m_VehicelCtl.tireFriction=0f;

		if(corutinaRestaurarPlatano!=null) StopCoroutine(corutinaRestaurarPlatano);
		// Bananas on the pilot's head are shown unless the car is under attack by a mono.
		if(!m_cochePhoton.soyAtacadoPorMonoNube)
			configKart.piloto.ApagarEncenderPlatanosCabeza(true);
		PararTurbo();
		if(configKart.soyJugador)
			GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.EfectoPowerup);
		corutinaRestaurarPlatano=StartCoroutine(RestaurarEfectoPlatano(waitPlatano));
	}

	public void AplicarHielo(Powerup.TipoPowerup tipo, bool radio=false)
	{
		float forcePlatano=0.0f;
		float waitPlatano=2.5f;
		// The ice block is created once and reused. A later freeze keeps the cube and only
		// restarts the restore timer.
		if(m_cochePhoton.bloqueDeHielo==null)
		{
			GameObject bloqueDeHieloPrefab = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "iceCube");
			m_cochePhoton.bloqueDeHielo=bloqueDeHieloPrefab;
			bloqueDeHieloPrefab.name = "iceCube";
			bloqueDeHieloPrefab.transform.SetParent(transform);
			bloqueDeHieloPrefab.transform.localEulerAngles = new Vector3(0, 0, 0);
			bloqueDeHieloPrefab.transform.localScale = new Vector3(4.0f, 2.145f, 5.42f);
			bloqueDeHieloPrefab.GetComponent<BoxCollider>().enabled = true;
			transform.position = transform.position + new Vector3(0.0f, 0.1f, 0.0f);
			bloqueDeHieloPrefab.transform.localPosition = new Vector3(0.0f, 0.55f, 0.0f);
		}
		//if para corregir el hielo en el caso de la UFO
		if((int)m_cochePhoton.miTipoDeCoche>=20) {
			//escalado de caja de hielo
			m_cochePhoton.bloqueDeHielo.transform.localScale = new Vector3(4.0f, 1.7f, 6.0f);
			m_cochePhoton.bloqueDeHielo.transform.localPosition = new Vector3(0.0f, 0.35f, -0.3f); //Si se estira 1 hacia delante le hace bajarse medio y viceversa
		}
		if(!bEsUnCocheDeLaIA)
		{
			GameManager.instance.playerGenerico.Vibra(PlayerGenerico.TipoVibracion.platanoHielo);
		}
		// The state changes before the physics, and congelado also makes SufrirImpactoPowerup
		// ignore further powerups.
		estadoActualVehiculo=EstadoVehiculo.congelado;
		if(tipo==Powerup.TipoPowerup.hieloBrirero)
		{
			forcePlatano=2f;
			waitPlatano=4f;
		}
		// The impulse follows the current motion. At velocity (10,0,0), hieloBrirero pushes
		// (2,0,0); other types use a force of 0. A stopped car gives a zero direction, so it gets
		// no push.
		Vector3 direccionMotion=miRigidBody.velocity.normalized;
		if(!bEsUnCocheDeLaIA)
		{
			if(GameManager.instance.tipoCamara==GameManager.TipoCamara.primeraPersona)
			{
				miRigidBody.constraints=RigidbodyConstraints.FreezeRotationY;
			}
		}
		// Multiplies the current mass by 1.5 on each call.
		miRigidBody.mass*=1.5f;
		miRigidBody.AddForce(direccionMotion*forcePlatano, ForceMode.Impulse);
		m_VehicelCtl.congelado=true;
		m_VehicelCtl.wheelUpdateRate=VehicleController.UpdateRate.Disabled;
		if(configKart.soyJugador)
			GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.EfectoPowerup);
		m_VehicelCtl.tireFriction=0f;

		if(corutinaRestaurarHielo!=null) StopCoroutine(corutinaRestaurarHielo);
		if(radio)
			AplicarRadio(RadioManager.EventoRadio.CubitoCongela);
		corutinaRestaurarHielo=StartCoroutine(RestaurarEfectoHielo(waitPlatano));
	}

	/// <summary>
	/// Force 200000 with radius 10 around the powerup acts on the rigidbody at the root of the
	/// chassis collider; AddExplosionForce applies nothing beyond that radius.
	/// </summary>
	public void AplicarTocho(Transform posicionPowerup)
	{		
		configKart.colliderDelChasis.transform.root.GetComponent<Rigidbody>().AddExplosionForce(200000, posicionPowerup.position, 10f);
	}
}

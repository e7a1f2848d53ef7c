/*
 * Drives how an AI kart uses the powerup it holds: TickDeIA runs a small state machine over
 * estadoGestionPowerup, AtacarConPowerupIa decides when and how to use the item, and
 * DetectarBlancoLanzarPowerupIA aims throws with sphere casts. A randomised wait (tiempoAtacar
 * counting up to tiempoRandom) spaces out actions, and a retry counter (intentos) forces a blind
 * forward throw after repeated misses. Drinkable items only start an animation here; their effects
 * are applied later in FinAnimacionIABeberPwUp. While the car is flagged mono,
 * LanzarParaLibrarmeDeMonoNube throws the held item forward once, without aiming.
 */
using UnityEngine;

public partial class ColisionesCoche : MonoBehaviour
{

    /// <summary>
    /// Applies the effect of the item the AI was drinking and empties its hand. AtacarConPowerupIa
    /// starts the drink animation for pocionmaxi and the escudo family; the effect is resolved here
    /// from powerupIAActualMano.
    /// </summary>
    public void FinAnimacionIABeberPwUp()
    {
        // Clearing the level-2 flag matters because TickDeIA calls AtacarConPowerupIa every tick
        // while tienePowerUpNivel2 is true.
        m_cochePhoton.tienePowerUpNivel2 = false;
        m_cochePhoton.tiempoUltimoLanzamiento = Time.time;
        // Every handled case resets the hand to ninguno and the state to sinPowerup. Any other
        // type falls to default and leaves both untouched, so TickDeIA's five-second watchdog is
        // what clears it.
        switch(powerupIAActualMano)
        {
            case Powerup.TipoPowerup.pocionmaxi:
                AplicarEfectoPocion(true);
                powerupIAActualMano = Powerup.TipoPowerup.ninguno;
                estadoGestionPowerup = GestionPowerup.sinPowerup;

                break;

            // Shield-plus-small-potion combos affect nearby cars, not this car.
            case Powerup.TipoPowerup.escudoPocionmini:
            case Powerup.TipoPowerup.escudoBrireroPocionmini:
                AplicarEfectoALosDelArededor(powerupIAActualMano);
                powerupIAActualMano = Powerup.TipoPowerup.ninguno;
                estadoGestionPowerup = GestionPowerup.sinPowerup;
                break;
                case Powerup.TipoPowerup.escudoPlatanoPocionmini:
                case Powerup.TipoPowerup.escudoHieloPocionmini:
                case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
                case Powerup.TipoPowerup.escudoMartilloPocionmini:
                AplicarEfectoALosDelArededor(powerupIAActualMano);
                powerupIAActualMano = Powerup.TipoPowerup.ninguno;
                estadoGestionPowerup = GestionPowerup.sinPowerup;
                break;
            case Powerup.TipoPowerup.brirero:
            case Powerup.TipoPowerup.brireropocionmaxi:
                AplicarTurbo(powerupIAActualMano);
                powerupIAActualMano = Powerup.TipoPowerup.ninguno;
                estadoGestionPowerup = GestionPowerup.sinPowerup;
                break;
            // brireroEscudo gives a points turbo instead of AplicarTurbo. A running coroutine is
            // stopped first so two turbos never stack.
            case Powerup.TipoPowerup.brireroEscudo:
                if (corrutinaTurboDePuntos != null)
                {
                    StopCoroutine(corrutinaTurboDePuntos);
                }
                // The argument 40 is passed unchanged to CorrutinaDeTurboDePuntos.
                corrutinaTurboDePuntos = StartCoroutine(CorrutinaDeTurboDePuntos(40));
                powerupIAActualMano = Powerup.TipoPowerup.ninguno;
                estadoGestionPowerup = GestionPowerup.sinPowerup;
                break;
            // Plain or maxi-potion shields go on this car through AplicarEscudo.
            case Powerup.TipoPowerup.escudo:
            case Powerup.TipoPowerup.escudoPocionmaxi:
                AplicarEscudo(true, powerupIAActualMano);
                powerupIAActualMano = Powerup.TipoPowerup.ninguno;
                estadoGestionPowerup = GestionPowerup.sinPowerup;
                break;
            default:
                break;
        }
      
    }

		/// <summary>
		/// Escape throw used while m_cochePhoton.mono is set. Each branch throws forward at once,
		/// with no target search, and sets haLanzado so AtacarConPowerupIa calls this only once.
		/// Item types with no branch here leave haLanzado false, so the call repeats every tick.
		/// </summary>
		void LanzarParaLibrarmeDeMonoNube() {
			// After throwing, the state becomes atacando and a new random wait between 0.1 and
			// maxRandomIa is drawn. The same reset follows every throw in this file.
			if (Powerup.PowerupDelTipoGallina(powerupIAActualMano))
			{
				haLanzado = true;
				intentos = 0;
				configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);
				ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoLanzarGallina");
				tiempoAtacar = 0;
				estadoGestionPowerup = GestionPowerup.atacando;
				tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
			}
			else if (powerupIAActualMano == Powerup.TipoPowerup.platano || powerupIAActualMano == Powerup.TipoPowerup.platanoPocionmaxi || powerupIAActualMano == Powerup.TipoPowerup.platanoBrirero)
			{
				// Banana variants use a generic throw sound. When ManagerSonidos.randomSonido is
				// -1, Random.Range(1, 4) picks 1, 2 or 3, since the int upper bound is exclusive,
				// giving for example "sonidoLanzarGenerico02". Otherwise the shared index is used.
				haLanzado = true;
				intentos = 0;
				tiempoAtacar = 0;
				tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
				estadoGestionPowerup = GestionPowerup.atacando;
				configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);
				string sonido;
				if (ManagerSonidos.instance.randomSonido == -1)
				{
					sonido = "sonidoLanzarGenerico0" + Random.Range(1, 4);
				}
				else
				{
					sonido = "sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido;
				}
				ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonido);
			}
			else if (Powerup.PowerupDelTipoBazoka(powerupIAActualMano) && powerupIAActualMano != Powerup.TipoPowerup.bazokaBrirero)
			{
				// The bazoka is fired through the pilot animation, not thrown, so the state
				// returns to powerupEnMano, not atacando. bazokaBrirero is excluded from this
				// escape branch.
				haLanzado = true;
				// The Bazoka component is looked up under the hand transform and linked to the
				// animator and this car's ColisionesCoche before firing.
				Bazoka b = configKart.tBazokaMano.GetComponentInChildren<Bazoka>();
				configKart.piloto.animacionesPiloto.bazokaIA = b;
				b.animPiloto = configKart.piloto.animacionesPiloto;
				// Emptying the first target slot means the escape shot has no locked target.
				b.cocheTarget[0] = null;
				b.colisionesCoche = configKart.miColisionesCoche;
				tiempoAtacar = 0;
				tiempoRandom = UnityEngine.Random.Range(0.1f, 1f);
				estadoGestionPowerup = GestionPowerup.powerupEnMano;

				configKart.piloto.animacionesPiloto.DispararBazokaIA();
			}
			else if (powerupIAActualMano == Powerup.TipoPowerup.tocho) {
				haLanzado = true;
				intentos = 0;
				tiempoAtacar = 0;
				tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
				estadoGestionPowerup = GestionPowerup.atacando;
				configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);

				string sonido;
				if (ManagerSonidos.instance.randomSonido == -1)
				{
					sonido = "sonidoLanzarGenerico0" + Random.Range(1, 4);
				}
				else
				{
					sonido = "sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido;
				}
				ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonido);
			} else if (Powerup.PowerupDelTipoHielo(powerupIAActualMano)) {
				haLanzado = true;
				intentos = 0;
				tiempoAtacar = 0;
				tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
				estadoGestionPowerup = GestionPowerup.atacando;
				configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);

				string sonido;
				if (ManagerSonidos.instance.randomSonido == -1)
				{
					sonido = "sonidoLanzarGenerico0" + Random.Range(1, 4);
				}
				else
				{
					sonido = "sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido;
				}
				ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonido);
			}
		}

    /// <summary>
    /// Called by TickDeIA every frame while the AI holds something usable. tiempoAtacar builds up
    /// until it passes the random wait tiempoRandom, and then one attempt is made for the held
    /// type.
    /// </summary>
    public void AtacarConPowerupIa()
    {
        tiempoAtacar+= Time.deltaTime;

        // The mono escape has priority over normal timing, but only until haLanzado is set.
        if (m_cochePhoton.mono && !haLanzado)
        {
					LanzarParaLibrarmeDeMonoNube();
        }
        else if(tiempoAtacar > tiempoRandom || powerupIAActualMano == Powerup.TipoPowerup.bazokaBrirero)
				{
					// intentos counts attempts since the last throw. Targeted throws fire anyway
					// once it passes 15, so on the 16th attempt, to avoid holding an item forever.
					intentos += 1;
					switch (powerupIAActualMano)
					{
						// Turbo types and the placeholder types do nothing here. The attempt count
						// still rises.
						case Powerup.TipoPowerup.brirero:
						case Powerup.TipoPowerup.ninguno:
						case Powerup.TipoPowerup.random:
						case Powerup.TipoPowerup.brireropocionmaxi:
						case Powerup.TipoPowerup.brireroEscudo:
							break;
						// Hammer types only draw a new wait and stay in powerupEnMano. No hammer
						// action is started in this method.
						case Powerup.TipoPowerup.martillo:
						case Powerup.TipoPowerup.martilloPocionmaxi:
						case Powerup.TipoPowerup.martilloHielo:
						case Powerup.TipoPowerup.martilloEscudo:
						case Powerup.TipoPowerup.martilloBazoka:
							tiempoAtacar = 0;
							tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
							estadoGestionPowerup = GestionPowerup.powerupEnMano;
							break;
						case Powerup.TipoPowerup.martilloBrirero:
							tiempoAtacar = 0;
							tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
							estadoGestionPowerup = GestionPowerup.powerupEnMano;
							break;
						// Chicken throws have a one-time scripted branch, used outside online
						// races when the player has a winning streak, leads the race, and is not
						// yet on the final lap. The AI then aims at a track point ahead of the
						// player instead of searching for a target.
						case Powerup.TipoPowerup.gallina:
						case Powerup.TipoPowerup.gallinaBrirero:
						case Powerup.TipoPowerup.gallinaPlatano:
						case Powerup.TipoPowerup.gallinaPocionmini:
						case Powerup.TipoPowerup.gallinaPocionmaxi:
						case Powerup.TipoPowerup.gallinaMartillo:
						case Powerup.TipoPowerup.gallinaBazoka:
						case Powerup.TipoPowerup.gallinaHielo:
						case Powerup.TipoPowerup.gallinaEscudo:

							// The GameManager flag laIAYaMeHaHechoElFakeDeLanzamiento limits this
							// branch to one use while it stays true. It is shared by every AI car.
							if (Config.modoDeJuego != Config.ModosDeJuego.carreraOnline && Progreso.PlayerProgreso.instance.rachaDeVictoriasAcumulado > -1 && Progreso.PlayerProgreso.instance.rachaDeVictorias > 0 && GameManager.instance.configKartJugador.miColisionesCoche.m_carControllerAI.NavigateTWaypoints.Lap < Config.numeroVueltas[Config.numeroActualDeCarrera - 1] && GameManager.instance.miCochePhoton.posicion == 1 && !GameManager.instance.laIAYaMeHaHechoElFakeDeLanzamiento)
							{
								// The aim point starts from the player's current waypoint index on
								// their waypoint navigator.
								int wpActual = GameManager.instance.configKartJugador.miColisionesCoche.m_carControllerAI.NavigateTWaypoints.currentWaypointS;
								// The player's distance from this car is turned into a waypoint
								// offset of one waypoint per 5 units, truncated. For example, 52
								// units gives 10.
								int distancia = (int)(((GameManager.instance.configKartJugador.transform.position - transform.position).magnitude) / 5);
								wpActual += distancia;
								// Wraps the index with modulo (Count - 1). For example, waypoint
								// 95 plus 10 with 100 waypoints gives 105 % 99 = 6.
								wpActual %= (IRDS.Game.IRDSWPManager.waypoints.Count - 1);
								objetivo = IRDS.Game.IRDSWPManager.waypoints[wpActual].transform.position;
								GameManager.instance.laIAYaMeHaHechoElFakeDeLanzamiento = true;
							}
							else {
								// Vector3.zero from the detector means nothing suitable was found.
								objetivo = DetectarBlancoLanzarPowerupIA();
							}
							// With a target, the throw uses the direction the detector recorded in
							// direccionLanzamientoIAActual. A forced throw after 15 misses goes
							// forward.
							if (objetivo != Vector3.zero || intentos > 15)
							{
								intentos = 0;
								if (objetivo != Vector3.zero)
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(direccionLanzamientoIAActual);
								}
								else
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);
								}
								ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "sonidoLanzarGallina");
								tiempoAtacar = 0;
								estadoGestionPowerup = GestionPowerup.atacando;
								tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
							}
							break;
						// Plain, brirero and maxi-potion bananas use the same aim-or-force rule as
						// the chicken, with the generic throw sound.
						case Powerup.TipoPowerup.platano:
						case Powerup.TipoPowerup.platanoBrirero:
						case Powerup.TipoPowerup.platanoPocionmaxi:
							objetivo = DetectarBlancoLanzarPowerupIA();
							if (objetivo != Vector3.zero || intentos > 15)
							{
								intentos = 0;
								tiempoAtacar = 0;
								tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
								estadoGestionPowerup = GestionPowerup.atacando;
								if (objetivo != Vector3.zero)
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(direccionLanzamientoIAActual);
								}
								else
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);
								}
								string sonido;
								if (ManagerSonidos.instance.randomSonido == -1)
								{
									sonido = "sonidoLanzarGenerico0" + Random.Range(1, 4);
								}
								else
								{
									sonido = "sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido;
								}
								ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonido);
							}
							break;
						// These banana combos switch straight to atacando with no aim, animation
						// or sound.
						case Powerup.TipoPowerup.platanoEscudo:
						case Powerup.TipoPowerup.platanoMartillo:
						case Powerup.TipoPowerup.platanoHielo:
							intentos = 0;
							tiempoAtacar = 0;
							tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
							estadoGestionPowerup = GestionPowerup.atacando;
							break;
						// The maxi potion is drunk at once when the wait expires;
						// FinAnimacionIABeberPwUp applies its effect.
						case Powerup.TipoPowerup.pocionmaxi:
							tiempoAtacar = 0;
							tiempoRandom =UnityEngine.Random.Range(0.1f, maxRandomIa);
							estadoGestionPowerup = GestionPowerup.atacando;
							configKart.piloto.animacionesPiloto.IniciarAnimacionBeber();
							break;
						// The mini potion is thrown like a banana, aimed or forced after 15
						// misses.
						case Powerup.TipoPowerup.pocionmini:
							objetivo = DetectarBlancoLanzarPowerupIA();
							if (objetivo != Vector3.zero || intentos > 15)
							{
								intentos = 0;
								tiempoAtacar = 0;
								estadoGestionPowerup = GestionPowerup.atacando;
								tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
								if (objetivo != Vector3.zero)
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(direccionLanzamientoIAActual);
								}
								else
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);
								}
								string sonido;
								if (ManagerSonidos.instance.randomSonido == -1)
								{
									sonido = "sonidoLanzarGenerico0" + Random.Range(1, 4);
								}
								else
								{
									sonido = "sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido;
								}
								ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonido);
							}
							break;
						// All shield types are drunk. The combos with a mini potion then affect
						// nearby cars in FinAnimacionIABeberPwUp.
						case Powerup.TipoPowerup.escudo:
						case Powerup.TipoPowerup.escudoPocionmaxi:
						case Powerup.TipoPowerup.escudoPocionmini:
						case Powerup.TipoPowerup.escudoPlatanoPocionmini:
						case Powerup.TipoPowerup.escudoHieloPocionmini:
						case Powerup.TipoPowerup.escudoPocionMaxiPocionMini:
						case Powerup.TipoPowerup.escudoMartilloPocionmini:
						case Powerup.TipoPowerup.escudoBrireroPocionmini:
							tiempoAtacar = 0;
							tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
							estadoGestionPowerup = GestionPowerup.atacando;
							configKart.piloto.animacionesPiloto.IniciarAnimacionBeber();
							break;
						// bazokaBrirero reaches this case every tick, because the timing check
						// above always lets it through; MirarSiDisparo decides whether to fire.
						case Powerup.TipoPowerup.bazoka:
						case Powerup.TipoPowerup.bazokaPocionmini:
						case Powerup.TipoPowerup.bazokaPocionmaxi:
						case Powerup.TipoPowerup.bazokaPlatano:
						case Powerup.TipoPowerup.bazokaBrirero:
						case Powerup.TipoPowerup.bazokaHielo:
						case Powerup.TipoPowerup.bazokaEscudo:

							MirarSiDisparo();

							break;
						// Tocho uses the standard aimed throw with forced fallback.
						case Powerup.TipoPowerup.tocho:
							objetivo = DetectarBlancoLanzarPowerupIA();
							if (objetivo != Vector3.zero || intentos > 15)
							{
								intentos = 0;
								tiempoAtacar = 0;
								tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
								estadoGestionPowerup = GestionPowerup.atacando;
								if (objetivo != Vector3.zero)
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(direccionLanzamientoIAActual);
								}
								else
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);
								}
								string sonido;
								if (ManagerSonidos.instance.randomSonido == -1)
								{
									sonido = "sonidoLanzarGenerico0" + Random.Range(1, 4);
								}
								else
								{
									sonido = "sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido;
								}
								ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonido);
							}
							break;
						// Ice types other than the hammer and banana combos use the standard aimed
						// throw.
						case Powerup.TipoPowerup.hielo:
						case Powerup.TipoPowerup.hieloBrirero:
						case Powerup.TipoPowerup.hieloPocionmaxi:
						case Powerup.TipoPowerup.hieloEscudo:
							objetivo = DetectarBlancoLanzarPowerupIA();
							if (objetivo != Vector3.zero || intentos > 15)
							{
								intentos = 0;
								tiempoAtacar = 0;
								tiempoRandom = UnityEngine.Random.Range(0.1f, maxRandomIa);
								estadoGestionPowerup = GestionPowerup.atacando;
								if (objetivo != Vector3.zero)
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(direccionLanzamientoIAActual);
								}
								else
								{
									configKart.piloto.animacionesPiloto.IniciarAnimacionLanzar(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);
								}
								string sonido;
								if (ManagerSonidos.instance.randomSonido == -1)
								{
									sonido = "sonidoLanzarGenerico0" + Random.Range(1, 4);
								}
								else
								{
									sonido = "sonidoLanzarGenerico0" + ManagerSonidos.instance.randomSonido;
								}
								ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, sonido);
							}
							break;
					}
				}

    }

    /// <summary>
    /// Per-tick AI step: stuck-car respawn, overtaking penalty, then powerup state handling.
    /// </summary>
    void TickDeIA()
    {
        // The respawn check can be turned off by a debug flag and is skipped once the race has
        // ended.
        if (!Debugs.kDebugDeshabilitarRespawnIAPorQuieto && !finCarrera)
        {
            ForzarRespawnIASiLlevaMuchoRatoQuieta();
        }
        RevisarCastigoIAAdelantamiento();
        //Comprovamos si esta atascada la ia.
 

        if (estadoGestionPowerup == GestionPowerup.cogiendoPowerup || estadoGestionPowerup == GestionPowerup.atacando)
        {
            // While picking up or attacking, the AI waits for the animation. tiempo is a watchdog:
            // after 5 seconds in these states the hand is reset and the state returns to
            // sinPowerup. Before that the method returns early, so no new attack starts.
            tiempo += Time.deltaTime;
            if (tiempo > 5)
            {
                ResetearPowerupEnMano();
                estadoGestionPowerup = GestionPowerup.sinPowerup;
            }
            else
                return;
        }
        else
            tiempo = 0;

        // Attacks if a level-2 item is pending, fusing is not possible, or an item is in hand in
        // powerupEnMano before the race ends. The first two conditions bypass the finCarrera
        // check.
        if (m_cochePhoton.tienePowerUpNivel2 || !puedoFusionar || (powerupIAActualMano != Powerup.TipoPowerup.ninguno && estadoGestionPowerup == GestionPowerup.powerupEnMano && !finCarrera))
        {
            AtacarConPowerupIa();
        }
        else if (estadoGestionPowerup == GestionPowerup.sinPowerup && powerupIAActualMano != Powerup.TipoPowerup.ninguno)
        {
            // A newly held item moves from sinPowerup to powerupEnMano, so it is used from the
            // next tick.
            estadoGestionPowerup = GestionPowerup.powerupEnMano;
        }
    }

    /// <summary>
    /// Decides at random whether the AI may target the human player, given the player's race
    /// position. It always allows positions 1 to 3, allows position 4 80% of the time, 5 60%, 6 40%
    /// and 7 20%, never allows 8, and always allows any other value.
    /// </summary>
    bool AtacarAJugadorSegunSuPosicion(int pos)
    {
        // r is 0 to 99, so r < 80 is true for 80 of the 100 values.
        int r = Random.Range(0, 100);
        // Stamping the time lets callers limit re-rolls to at least one second apart.
        tiempoDesdeUltimaComprovacionDeJugador = Time.time;
        switch (pos)
        {
            case 1:
            case 2:
            case 3:
                return true;
                
            case 4:
                if(r<80)
                    return true;
                return false;
            case 5:
                if (r < 60)
                    return true;
                return false;
            
            case 6:
                if (r < 40)
                    return true;
                return false;
            
                case 7:
                if (r < 20)
                    return true;
                return false;
            
            case 8:
                return false;
              

            default:
                return true;
        }
    }

    /// <summary>
    /// Looks for a car to throw at by sphere casting (radius 1, range 40, layerCoches) from
    /// tHelperRebufo in four directions. The first hit wins and sets direccionLanzamientoIAActual;
    /// the result is the hit point, or Vector3.zero if nothing is hit.
    /// </summary>
    Vector3 DetectarBlancoLanzarPowerupIA()
    {
        Vector3 p = Vector3.zero;

        RaycastHit hit;
        Vector3 direccion = tHelperRebufo.forward;

        // Checked in order forward, right, back, left, so a car ahead always wins over cars beside
        // or behind.
        if (Physics.SphereCast(tHelperRebufo.position, 1, direccion, out hit, 40, layerCoches))
        {
            direccionLanzamientoIAActual = AnimacionesPiloto.DireccionLanzamientoPwUp.adelante;
            // Hits on the human player are filtered by puedeAtacarAlJugador. While false, it is
            // re-rolled through AtacarAJugadorSegunSuPosicion at most once per second. Nothing in
            // this file sets it back to false.
            if (GameManager.instance.tJugador.root == hit.transform.root)
            {
                if (!puedeAtacarAlJugador && tiempoDesdeUltimaComprovacionDeJugador+ 1 < Time.time)
                {
                // The player's position comes from PartidaSync data indexed by the player's
                // photonView.viewID.
                puedeAtacarAlJugador = AtacarAJugadorSegunSuPosicion(PartidaSync.instance.datosCoches[GameManager.instance.tJugador.root.gameObject.GetComponent<CochePhoton>().photonView.viewID].posicion);
                }

                // A refused player hit returns zero at once; the remaining directions are not
                // tried, so a car further round is not chosen instead.
                if (!puedeAtacarAlJugador)
                {
                    return p;
                }
            }

            return hit.point;
        }

        // Rotating 90 degrees about Y turns Unity's forward (0,0,1) into right (1,0,0). Two more
        // turns give back (0,0,-1) and left (-1,0,0), which match the direction labels below.
        direccion = Quaternion.Euler(0, 90, 0) * direccion;

        if (Physics.SphereCast(tHelperRebufo.position, 1, direccion, out hit, 40, layerCoches))
        {
            direccionLanzamientoIAActual = AnimacionesPiloto.DireccionLanzamientoPwUp.dcha;
            if (GameManager.instance.tJugador.root == hit.transform.root)
            {
                if (!puedeAtacarAlJugador && tiempoDesdeUltimaComprovacionDeJugador + 1 < Time.time)
                {
                    puedeAtacarAlJugador = AtacarAJugadorSegunSuPosicion(PartidaSync.instance.datosCoches[GameManager.instance.tJugador.root.gameObject.GetComponent<CochePhoton>().photonView.viewID].posicion);
                }

                if (!puedeAtacarAlJugador)
                {
                    return p;
                }
            }

            return hit.point;
        }

        direccion = Quaternion.Euler(0, 90, 0) * direccion;


        if (Physics.SphereCast(tHelperRebufo.position, 1, direccion, out hit, 40, layerCoches))
        {
            direccionLanzamientoIAActual = AnimacionesPiloto.DireccionLanzamientoPwUp.atras;
            if (GameManager.instance.tJugador.root == hit.transform.root)
            {
                if (!puedeAtacarAlJugador && tiempoDesdeUltimaComprovacionDeJugador + 1 < Time.time)
                {
                    puedeAtacarAlJugador = AtacarAJugadorSegunSuPosicion(PartidaSync.instance.datosCoches[GameManager.instance.tJugador.root.gameObject.GetComponent<CochePhoton>().photonView.viewID].posicion);
                }

                if (!puedeAtacarAlJugador)
                {
                    return p;
                }
            }

            return hit.point;
        }

        direccion = Quaternion.Euler(0, 90, 0) * direccion;

        if (Physics.SphereCast(tHelperRebufo.position, 1, direccion, out hit, 40, layerCoches))
        {
            direccionLanzamientoIAActual = AnimacionesPiloto.DireccionLanzamientoPwUp.izda;
            if (GameManager.instance.tJugador.root == hit.transform.root)
            {
                if (!puedeAtacarAlJugador && tiempoDesdeUltimaComprovacionDeJugador + 1 < Time.time)
                {
                    puedeAtacarAlJugador = AtacarAJugadorSegunSuPosicion(PartidaSync.instance.datosCoches[GameManager.instance.tJugador.root.gameObject.GetComponent<CochePhoton>().photonView.viewID].posicion);
                }

                if (!puedeAtacarAlJugador)
                {
                    return p;
                }
            }

            return hit.point;
        }

        // Zero tells callers no target was found; they count the miss in intentos.
        return p;
    }
}

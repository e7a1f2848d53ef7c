/*
 * Applies power-up effects to a car and drives the AI's power-up use and its respawn entry points.
 * GestionarEstadisticasVehiculoPorPowerUps sets modificadorTurbo and modificadorPocion for each
 * case. FinTurboGradual then fades those values to zero, and corrutinaFinTurbo marks a fade in
 * progress. CorutinaPocion grows or shrinks the car and its wheel colliders, holds, restores them,
 * and then calls the matching fin case. The AI helpers choose hammer and bazooka targets from
 * GameManager's car array and PartidaSync positions. The respawn methods share respawnCor, so a
 * new respawn coroutine replaces any earlier one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;
using UnityEngine;
using System.Linq;
using static Piloto;
using static PartidaSync;
using IRDS.AI;
using static GameManager;
using static AnimacionesPiloto;
using ExitGames.Client.Photon;
using Progreso;
using System;

public partial class ColisionesCoche : MonoBehaviour
{
	/// <summary>
	/// Events that GestionarEstadisticasVehiculoPorPowerUps reacts to; each one moves the speed
	/// modifiers to a new state.
	/// </summary>
	public enum CasosParaGestionarEstadisticasCoches
	{
		inicioMaxi,
		finMaxi,
		inicioMini,
		finMini,
		inicioTurbo,
		inicioTurboSalida,
		finTurbo,
		forzarEstadoInicial
	};

	/// <summary>
	/// Set just before FinTurboGradual starts. The coroutine reads it every frame to decide whether
	/// to also fade modificadorPocion, and the cancel path of finTurbo reads it to decide whether
	/// to zero that modifier.
	/// </summary>
	private bool finTurboGradualIncluyePocion;

	/// <summary>
	/// Only inicioTurbo uses tipo. Unlisted values hit the default branch and change nothing.
	/// </summary>
	void GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches casoActual, Powerup.TipoPowerup tipo = Powerup.TipoPowerup.ninguno)
    {
        switch (casoActual)
		{
			
			default:
				break;

			case CasosParaGestionarEstadisticasCoches.finMaxi:
			case CasosParaGestionarEstadisticasCoches.finMini:
				// A first fin call starts a one-second fade that also covers the potion modifier.
				// If a fade is already running, a second call cancels it and zeroes both modifiers
				// at once instead of stacking coroutines.
				if (corrutinaFinTurbo == null)
				{
                    finTurboGradualIncluyePocion = true;
                    corrutinaFinTurbo = StartCoroutine(FinTurboGradual());
				}
				else
                {
                    StopCoroutine(corrutinaFinTurbo);
                    corrutinaFinTurbo = null;
                    modificadorPocion = 0;
                    modificadorTurbo = 0;
                }				
				break;

			case CasosParaGestionarEstadisticasCoches.inicioMaxi:
					
				// Positive for maxi and strongly negative for mini: -0.95 leaves almost no potion
				// contribution to stats.
				modificadorPocion = 0.5f;
				break;

			case CasosParaGestionarEstadisticasCoches.inicioMini:

				modificadorPocion = -0.95f;
				break;

			case CasosParaGestionarEstadisticasCoches.inicioTurbo:

				// The exit-turbo and maxi flags are cleared first, so only the branch below can
				// turn turboMaxi back on.
				turboPorSalida = false;

				turboMaxi = false;

                // Mini and maxi potion-related types get 5 times the difficulty factor, and every
                // other type gets 4. For a factor of 1.2 that gives 6 versus 4.8. Only the maxi
                // branch sets turboMaxi.
                if (Powerup.PowerupDelTipoPocionMini(tipo) || Powerup.TipoPowerup.escudoPocionmini == tipo)
                {
                    modificadorTurbo = 5f * configKart.modificadorStatsTurboSegunDificultad;
                }
                else if(Powerup.PowerupDelTipoPocionMaxi(tipo)  || Powerup.TipoPowerup.brireropocionmaxi == tipo)
                {
                    modificadorTurbo = 5f * configKart.modificadorStatsTurboSegunDificultad;
                    turboMaxi = true;
                }
                else
                {
                    modificadorTurbo = 4 * configKart.modificadorStatsTurboSegunDificultad;
                }

				break;

			case CasosParaGestionarEstadisticasCoches.finTurbo:

				turboMaxi = false;

                if (corrutinaFinTurbo == null)
                {
                    // The fade covers the potion modifier only when no potion coroutine is
                    // running. This keeps an active maxi or mini effect alive while the turbo
                    // fades out.
                    finTurboGradualIncluyePocion = corutinaPocion == null;
                    corrutinaFinTurbo = StartCoroutine(FinTurboGradual());
                }
                else
                {
                    StopCoroutine(corrutinaFinTurbo);
                    corrutinaFinTurbo = null;
                    modificadorTurbo = 0;
                    // On cancel, the potion modifier is zeroed only if the cancelled fade was
                    // going to fade it as well.
                    if (finTurboGradualIncluyePocion)
                        modificadorPocion = 0;
                }

                break;

			case CasosParaGestionarEstadisticasCoches.forzarEstadoInicial:

				modificadorPocion = 0;
                modificadorTurbo = 0;
				// forzarEstadoInicial is the only case that also clears the start-assist modifier.
				modificadorAyudaInicial = 0;

				break;

			case CasosParaGestionarEstadisticasCoches.inicioTurboSalida:

				// Start boost is 0.64 times a multiplier. The human player gets 20 (12.8). AI cars
				// at positions 1 to 4 get 2 (1.28). Other AI cars keep 1 (0.64).
				float multiplicadorPorSiEresCoche = 1f;

				if (!bEsUnCocheDeLaIA)
                    multiplicadorPorSiEresCoche = 20f;
                else
                {
                    if (PartidaSync.instance.datosCoches[m_PhotonView.viewID].posicion < 5)
                        multiplicadorPorSiEresCoche = 2f;
                }

                modificadorTurbo = 0.64f * multiplicadorPorSiEresCoche;

				break;
		}

	}

    /// <summary>
    /// t grows by deltaTime each frame, so the fade takes about one second whatever the frame rate.
    /// At 30 fps, after 15 frames t is about 0.5 and modificadorTurbo is half its starting value.
    /// </summary>
    private IEnumerator FinTurboGradual()
    {
		// Guardar los valores actuales
        float modificadorTurboActual = modificadorTurbo;
		float modificadorPocionActual = modificadorPocion;

        float t = 0f;
        while (t < 1f)
		{
			t += Time.deltaTime;

            // Clamping makes the last step land exactly on zero instead of overshooting.
            if (t > 1)
                t = 1;

			modificadorTurbo = Mathf.Lerp(modificadorTurboActual, 0f, t);
            if (finTurboGradualIncluyePocion)
                modificadorPocion = Mathf.Lerp(modificadorPocionActual, 0f, t);
			yield return null;
		}
		// Clearing the handle lets the next fin call start a new fade rather than take the cancel
		// path.
		corrutinaFinTurbo = null;
	}

	/// <summary>
	/// Runs in three phases: a 0.1 s scale-up or scale-down with wheel radii lerped toward the maxi
	/// or mini radius, a hold of espera11, and a 0.1 s return to normal scale and default radius.
	/// </summary>
	private IEnumerator CorutinaPocion(bool maxi)
	{
		Vector3 escalaDestino = Vector3.one;

		if (maxi)
		{
			escalaDestino = Vector3.one * 2;
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "Maxi_ON", 1, 0, false, m_cochePhoton.soyJugador);
        }
		else
		{
            escalaDestino = Vector3.one * 0.5f;
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "Mini_ON", 1, 0, false, m_cochePhoton.soyJugador);

        }

		float tiempoInicio = Time.time;
		float t = 0;

		while (t < 1)
		{
			// Time is measured from tiempoInicio over 0.1 s. t can pass 1 on the last frame, but
			// Vector3.Lerp and Mathf.Lerp clamp t, so scale and radius stop at their targets.
			t = (Time.time - tiempoInicio) / 0.1f;
			transform.localScale = Vector3.Lerp(Vector3.one, escalaDestino, t);

			foreach (WheelCollider rueda in configKart.collidersRuedas)
			{
				if (maxi)
				{
					rueda.radius = Mathf.Lerp(kRadioColliderRuedasDefault, kRadioColliderRuedasMaxi, t);
				}
				else
				{
					rueda.radius = Mathf.Lerp(kRadioColliderRuedasDefault, kRadioColliderRuedasMini, t);
				}
			}
			yield return null;
		}

		if (soyFormula1)
		{
			configKart.collidersRuedas[0].radius = 0.50f;
			configKart.collidersRuedas[1].radius = 0.50f;
			configKart.collidersRuedas[2].radius = 0.50f;
			configKart.collidersRuedas[3].radius = 0.50f;
		}
		else
		{
			if (m_cochePhoton.miTipoDeCoche == Coches.Kart)
			{
				configKart.collidersRuedas[0].radius = kRadioColliderRuedasMaxi;
				configKart.collidersRuedas[1].radius = kRadioColliderRuedasMaxi;
				configKart.collidersRuedas[2].radius = kRadioColliderRuedasMaxi;
				configKart.collidersRuedas[3].radius = kRadioColliderRuedasMaxi;
			}
		}

		// Sets the final radius for the enlarged or shrunk state. Mini also divides suspension
		// distance, wheel mass and damping by 3; the old* arrays restore them later.
		foreach (WheelCollider rueda in configKart.collidersRuedas)
		{
			if (maxi)
				rueda.radius = kRadioColliderRuedasMaxi;
			else
			{
				rueda.radius = kRadioColliderRuedasMini;

				rueda.suspensionDistance /= 3;
				rueda.mass /= 3;
				rueda.wheelDampingRate /= 3;
				JointSpring jSpring = rueda.suspensionSpring;
				jSpring.spring = rueda.suspensionSpring.spring;
				rueda.suspensionSpring = jSpring;
				// Marks the car as still small until the restore loop below clears it.
				sigueSiendoPequeño = true;
			}			
		}

		// Snaps to the exact target scale before the hold.
		transform.localScale = escalaDestino;
		// espera11 sets how long the effect lasts. Body mass is set back to pesoBase after it.
		yield return espera11;
		miRigidBody.mass = pesoBase;

        // Restarts the clock for the 0.1 s return phase.
        tiempoInicio = Time.time;
        t = 0;

        if (maxi)
        {
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "Maxi_OFF", 1, 0, false, m_cochePhoton.soyJugador);
        }
        else
        {
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(m_cochePhoton.canalDefault, "Mini_OFF", 1, 0, false, m_cochePhoton.soyJugador);

        }

        // If the play zone was raised when this car was squashed, it is lowered by the same offset
        // so the raise is undone only once.
        if (estoyElevadoAlSerChafado)
		{
			GameManager.instance.tZonaDeJuego.localPosition -= vElevacionJugadorChafao;
			estoyElevadoAlSerChafado = false;
		}

        while (t < 1)
		{
			t = (Time.time - tiempoInicio) / 0.1f;
			transform.localScale = Vector3.Lerp(escalaDestino, Vector3.one, t);

			foreach (WheelCollider rueda in configKart.collidersRuedas)
			{
				if (maxi)
				{
					rueda.radius = Mathf.Lerp(kRadioColliderRuedasMaxi, kRadioColliderRuedasDefault, t);
				}
				else
				{
					rueda.radius = Mathf.Lerp(kRadioColliderRuedasMini, kRadioColliderRuedasDefault, t);
				}
			}

			// In first person, the hand model follows the car's current x scale so the hands grow
			// or shrink with it.
			if (!bEsUnCocheDeLaIA && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
				GameManager.instance.movimientoManos.transform.localScale = Vector3.one * 1 * transform.localScale.x;

			yield return null;
		}

        if (soyFormula1)
        {
            configKart.collidersRuedas[0].radius = 0.50f;
            configKart.collidersRuedas[1].radius = 0.50f;
            configKart.collidersRuedas[2].radius = 0.50f;
            configKart.collidersRuedas[3].radius = 0.50f;
        }
        else
        {
            if (m_cochePhoton.miTipoDeCoche == Coches.Kart)
            {
                configKart.collidersRuedas[0].radius = kRadioColliderRuedasMaxi;
                configKart.collidersRuedas[1].radius = kRadioColliderRuedasMaxi;
                configKart.collidersRuedas[2].radius = kRadioColliderRuedasMaxi;
                configKart.collidersRuedas[3].radius = kRadioColliderRuedasMaxi;
            }
        }

        // j indexes the saved old* arrays and advances only on the mini restore. Every wheel
        // passes the same !maxi test, so j stays equal to i.
        int j = 0;
		for (int i = 0; i < configKart.collidersRuedas.Length; i++)
		{
			configKart.collidersRuedas[i].radius = kRadioColliderRuedasDefault;

			if (!maxi)
			{
				configKart.collidersRuedas[i].suspensionDistance = oldSuspensionDistance[j];
				configKart.collidersRuedas[i].mass = this.oldMassWheels[j];
				configKart.collidersRuedas[i].wheelDampingRate = this.oldWheelDampingRate[j];
				JointSpring jSpring = configKart.collidersRuedas[i].suspensionSpring;
				jSpring.spring = oldSpring[j];
				configKart.collidersRuedas[i].suspensionSpring = jSpring;
				sigueSiendoPequeño = false;
				j++;
			}
		}

		if (soyFormula1)
		{
			configKart.collidersRuedas[0].radius = 0.50f;
			configKart.collidersRuedas[1].radius = 0.50f;
			configKart.collidersRuedas[2].radius = 0.50f;
			configKart.collidersRuedas[3].radius = 0.50f;
		}
		else
		{
			if (m_cochePhoton.miTipoDeCoche == Coches.Kart)
			{
				configKart.collidersRuedas[0].radius = kRadioColliderRuedasMaxi;
				configKart.collidersRuedas[1].radius = kRadioColliderRuedasMaxi;
				configKart.collidersRuedas[2].radius = kRadioColliderRuedasMaxi;
				configKart.collidersRuedas[3].radius = kRadioColliderRuedasMaxi;
			}
		}


		// Hands the speed modifiers to the gradual fade, or cancels one already running.
		if (maxi)
		{
			GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.finMaxi);
		}
		else
		{
			GestionarEstadisticasVehiculoPorPowerUps(CasosParaGestionarEstadisticasCoches.finMini);
		}

        // A hammered pilot keeps its state; any other state goes back to normal.
        if (EstadoActualVehiculo != EstadoVehiculo.amartillado)
        {
            configKart.piloto.estadoPilotoParaOwner = EstadoPiloto.normal;
        }

        transform.localScale = Vector3.one;

        if (configKart.tPuntoCamaraiRDS)
        {
            configKart.tPuntoCamaraiRDS.localPosition = GameManager.instance.tOffsetPuntoiRDSNormal.localPosition;
        }


        // Clearing this lets a later finTurbo include the potion modifier in its fade.
        corutinaPocion = null;

        // A pending respawn or a hammer hit during the potion needs a full stats reset, because
        // the restore above only covers the potion changes.
        if (respawnCor != null || EstadoActualVehiculo == EstadoVehiculo.amartillado)
        {   
            ResetearEstadisticasVehiculoYContadores(false);
        }


        // Only the potion states revert to normal, so states such as respawn or hammered set
        // meanwhile are kept.
        if (estadoActualVehiculo == EstadoVehiculo.mini || estadoActualVehiculo == EstadoVehiculo.maxi)
        {
            estadoActualVehiculo = EstadoVehiculo.normal;
        }
    }

    /// <summary>
    /// Takes the nearest other car by straight-line distance as blancoActualMartilloIA. The signed
    /// angle from forward around the up axis picks the swing direction: -45..45 forward, 45..135
    /// right, beyond 135 or at most -135 back, and the rest left. A target at 90° gives dcha.
    /// </summary>
    public void AtacarConMartilloEnDireccionCorrecta()
	{
		float distAuxCercana = float.MaxValue;
		foreach (GameObject coche in GameManager.instance.ArrayCochesCircuitoParaNonMasterClients)
		{
			if (coche != null && coche.transform != transform)
			{
				float dist = Vector3.Distance(coche.transform.position, transform.position);

				if (dist < distAuxCercana)
				{
					distAuxCercana = dist;
					blancoActualMartilloIA = coche.transform;
				}
			}
		}

		Vector3 heading = blancoActualMartilloIA.position - transform.position; // vector from this object towards the target location
		float ang = Vector3.SignedAngle(transform.forward, heading, Vector3.up);


        if (powerupIAActualMano == Powerup.TipoPowerup.martilloBrirero)
        {
            if (Debugs.logs)
                Debug.Log("fdf");
        }

		if (ang <= 45 && ang >= -45)
			configKart.piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.adelante);
		else if (ang > 45 && ang <= 135)
			configKart.piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.dcha);
		else if (ang > 135 || ang <= -135)
			configKart.piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.atras);
		else
			configKart.piloto.animacionesPiloto.IniciarAnimacionGolpear(AnimacionesPiloto.DireccionLanzamientoPwUp.izda);
	}

	/// <summary>
	/// Same nearest-car choice and angle bands as AtacarConMartilloEnDireccionCorrecta. It returns
	/// the direction instead of starting the swing, and it also updates blancoActualMartilloIA.
	/// </summary>
	public AnimacionesPiloto.DireccionLanzamientoPwUp RecalcularDireccionMartillo()
    {
        float distAuxCercana = float.MaxValue;
        foreach (GameObject coche in GameManager.instance.ArrayCochesCircuitoParaNonMasterClients)
        {
            if ((coche) && coche.transform != transform)
            {
                float dist = Vector3.Distance(coche.transform.position, transform.position);

                if (dist < distAuxCercana)
                {
                    distAuxCercana = dist;
                    blancoActualMartilloIA = coche.transform;
                }
            }
        }

        Vector3 heading = blancoActualMartilloIA.position - transform.position; // vector from this object towards the target location
        float ang = Vector3.SignedAngle(transform.forward, heading, Vector3.up);

		if (ang <= 45 && ang >= -45)
			return AnimacionesPiloto.DireccionLanzamientoPwUp.adelante;
		else if (ang > 45 && ang <= 135)
			return AnimacionesPiloto.DireccionLanzamientoPwUp.dcha;
		else if (ang > 135 || ang <= -135)
            return AnimacionesPiloto.DireccionLanzamientoPwUp.atras;
		else
			return AnimacionesPiloto.DireccionLanzamientoPwUp.izda;
	}

	/// <summary>
	/// Each time a car becomes the new nearest and is within 10 units, the AI switches to picking
	/// up the hammer. This restarts the pickup animation and rolls a fresh 0.3–1 s delay, so it can
	/// happen more than once per call.
	/// </summary>
	private void MirarSiSacoMartillo()
	{
		float distAuxCercana = float.MaxValue;

		foreach (GameObject coche in GameManager.instance.ArrayCochesCircuitoParaNonMasterClients)
		{
			if (coche != null && coche.transform != transform)
			{
				float dist = Vector3.Distance(coche.transform.position, transform.position);

				if (dist < distAuxCercana)
				{
					distAuxCercana = dist;

					if (dist < 10)
					{
						estadoMartilloIA = EstadoMartilloIA.cogiendo;

						configKart.piloto.animacionesPiloto.IniciarAnimacionCoger();

						tiempoRandomCoger = UnityEngine.Random.Range(0.3f, 1f);
					}
				}
			}
		}
	}

	private void MirarSiDisparo()
	{
		// Positions in datosCoches are 1-based; the car ahead has miPosicion - 1.
		int miPosicion = pS.datosCoches[m_PhotonView.viewID].posicion;

		// Three slots kept sorted nearest-first for the mini bazooka. Every distance starts at
		// 150, so only cars closer than 150 can enter.
		GameObject[] target3closest = new GameObject[3];
		float[] target3minDist = new float[] { 150f, //mas cercano
												150f, //el de en medio
												150f //el mas lejano
												};

		Bazoka bazokaScriptIA = configKart.tBazokaMano.GetComponentInChildren<Bazoka>();
        
        // Set by the scripted fake launch below: in offline modes, with a positive win streak, the
        // player first and not on the last lap, the AI turns this bazooka into bazokaBrirero once
        // per race and ignores the 150 range.
        bool debeLanzarBazookaBrirero = false;

        // introducir un "Fake" lanzamiento cuando estoy yo en primera posicion y salgo a competir en modo historia
        if ((Config.modoDeJuego != Config.ModosDeJuego.carreraOnline) && Progreso.PlayerProgreso.instance.rachaDeVictoriasAcumulado > -1 && PlayerProgreso.instance.rachaDeVictorias > 0 && GameManager.instance.configKartJugador.miColisionesCoche.m_carControllerAI.NavigateTWaypoints.Lap < Config.numeroVueltas[Config.numeroActualDeCarrera - 1] &&
            GameManager.instance.miCochePhoton.posicion == 1 && GameManager.instance.laIAYaMeHaHechoElFakeDeLanzamiento == false)
        {
            bazokaScriptIA.tipo = Powerup.TipoPowerup.bazokaBrirero;
            GameManager.instance.laIAYaMeHaHechoElFakeDeLanzamiento = true;
            debeLanzarBazookaBrirero = true;
        }

        //FIN introducir un "Fake" lanzamiento cuando estoy yo en primera posicion y salgo a competir en modo historia

        foreach (var cocheEnLaEscena in GameManager.instance.ArrayCochesCircuitoParaNonMasterClients)
        {
			if (!cocheEnLaEscena)
				continue;

			// Converted to 0-based so it can be checked against the number of entries in
			// datosCoches.
			int miPosicionCocheEnLaEscena = PartidaSync.instance.datosCoches[cocheEnLaEscena.GetComponent<CochePhoton>().photonView.viewID].posicion - 1;

			if ((cocheEnLaEscena && cocheEnLaEscena.transform != transform) && !cocheEnLaEscena.GetComponent<CochePhoton>().finCarrera)
            {
                if (miPosicionCocheEnLaEscena <= PartidaSync.instance.datosCoches.Count - 1)
                {
                    float dist = Vector3.Distance(cocheEnLaEscena.transform.position, transform.position);

                    bool puedeLanzar = false;

                    if (debeLanzarBazookaBrirero || (dist < 150f))
                        puedeLanzar = true;

                    if (puedeLanzar)
                    {
                        //es un bazoka corto
                        if (bazokaScriptIA.tipo == Powerup.TipoPowerup.bazokaPocionmini)
                        {
                            // Insertion into the sorted three slots, shifting farther entries
                            // down. With 40 and 90 stored and a new 60: it beats slot 2 (150) and
                            // slot 1 (90) but not slot 0 (40), so 90 moves to slot 2 and 60 takes
                            // slot 1.
                            if (target3minDist[2] > dist)
                            {
                                if (target3minDist[1] > dist)
                                {
                                    if (target3minDist[0] > dist)
                                    {
                                        target3closest[2] = target3closest[1];
                                        target3minDist[2] = target3minDist[1];

                                        target3closest[1] = target3closest[0];
                                        target3minDist[1] = target3minDist[0];

                                        target3closest[0] = cocheEnLaEscena.gameObject;
                                        target3minDist[0] = dist;

                                    }
                                    else
                                    {
                                        target3closest[2] = target3closest[1];
                                        target3minDist[2] = target3minDist[1];

                                        target3closest[1] = cocheEnLaEscena.gameObject;
                                        target3minDist[1] = dist;
                                    }
                                }
                                else
                                {
                                    target3closest[2] = cocheEnLaEscena.gameObject;
                                    target3minDist[2] = dist;
                                }
                            }
                        }
                        else if (bazokaScriptIA.tipo == Powerup.TipoPowerup.bazokaBrirero)
                        {
                            int miPosicionPhoton = pS.datosCoches[cocheEnLaEscena.transform.GetComponent<PhotonView>().viewID].posicion;

                            // Targets the first car that has not finished, cochesEnMeta + 1, or
                            // the next one if that is this car. With 2 cars finished and this car
                            // 3rd, the target is position 4.
                            int posicionFinal = GameManager.instance.cochesEnMeta + 1;

                            if (miPosicion == posicionFinal)
                                posicionFinal = GameManager.instance.cochesEnMeta + 2;

                            if (miPosicionPhoton == posicionFinal)
                            {
								configKart.piloto.animacionesPiloto.bazokaIA = bazokaScriptIA;
                                bazokaScriptIA.animPiloto = configKart.piloto.animacionesPiloto;

                                // lanzar
                                bazokaScriptIA.cocheTarget[0] = cocheEnLaEscena.gameObject;
                                bazokaScriptIA.colisionesCoche = configKart.miColisionesCoche;

								// The timers and powerupEnMano state are reset before firing, and
								// the return ends the scan at the first match.
								tiempoAtacar = 0;
								tiempoRandom = UnityEngine.Random.Range(0.5f, 1f);
								estadoGestionPowerup = GestionPowerup.powerupEnMano;

                                configKart.piloto.animacionesPiloto.DispararBazokaIA();
                                return; //salgo, ya lancé el bazoka
                            }
                        }
                        //es un bazoka de largo alcance
                        else
                        {
                            // el que está justo delante
                            if (pS.datosCoches[cocheEnLaEscena.transform.GetComponent<PhotonView>().viewID].posicion == miPosicion - 1)
                            {
								// The long-range bazooka fires only at the car exactly one
								// position ahead.
								configKart.piloto.animacionesPiloto.bazokaIA = bazokaScriptIA;
								bazokaScriptIA.animPiloto = configKart.piloto.animacionesPiloto;

                                // lanzar
                                bazokaScriptIA.cocheTarget[0] = cocheEnLaEscena.gameObject;
                                bazokaScriptIA.colisionesCoche = configKart.miColisionesCoche;

                                // resetear timer
                                tiempoAtacar = 0;

                                tiempoRandom = UnityEngine.Random.Range(0.1f, 1f);
                                estadoGestionPowerup = GestionPowerup.powerupEnMano;

                                configKart.piloto.animacionesPiloto.DispararBazokaIA();
                                return; //salgo, ya lancé el bazoka
                            }
                        }
                    }
                }
            }
		}


		// The mini bazooka fires after the scan with up to three targets. Slots stay null when
		// fewer cars qualified.
		if (bazokaScriptIA.tipo == Powerup.TipoPowerup.bazokaPocionmini)
		{
			configKart.piloto.animacionesPiloto.bazokaIA = bazokaScriptIA;
			bazokaScriptIA.animPiloto = configKart.piloto.animacionesPiloto;

			// lanzar
			bazokaScriptIA.cocheTarget = target3closest;
			bazokaScriptIA.colisionesCoche = configKart.miColisionesCoche;

			// resetear timer
			tiempoAtacar = 0;

			tiempoRandom = UnityEngine.Random.Range(0.5f, 1f);
			estadoGestionPowerup = GestionPowerup.powerupEnMano;

			configKart.piloto.animacionesPiloto.DispararBazokaIA();
		}
	}

    /// <summary>
    /// After esperaMatilloIA, destroys the hammer's attack collider if present and resets the pilot
    /// animations. It then clears the AI hammer and power-up state and records the launch time on
    /// CochePhoton.
    /// </summary>
    public IEnumerator TimerMartilloIA()
	{
		yield return esperaMatilloIA;

		if (martillicoIA != null)
		{
			ColliderAtaquePowerup col = martillicoIA.GetComponentInChildren<ColliderAtaquePowerup>();
			if(col!= null)
				col.DestruirNow(true);
		}

		configKart.piloto.animacionesPiloto.ResetearAnimacionesPowerups();
		configKart.piloto.animacionesPiloto.OnOffAnimacionReset(true);

        estadoMartilloIA = EstadoMartilloIA.sinMartillo;
        powerupIAActualMano = Powerup.TipoPowerup.ninguno;
        estadoGestionPowerup = GestionPowerup.sinPowerup;
        
        m_cochePhoton.tienePowerUpNivel2 = false;
        m_cochePhoton.tiempoUltimoLanzamiento = Time.time;

        martillicoIA = null;
        corutinaMartilloIA = null;
	}

    /// <summary>
    /// Aims from tHelperRebufo toward the target with a unit-length direction and sends the launch
    /// event. It then empties the AI's hand so it can pick up again.
    /// </summary>
    private void LanzarGallinaIAAObjetivo(Vector3 objetivo)
    {
        //dir sin ninguna elevacion
        Vector3 direccionLanzamiento = (objetivo - tHelperRebufo.position).normalized;

        m_cochePhoton.EnviarEventoLanzarPowerup(powerupIAActualMano, direccionLanzamiento,
                                                  tHelperRebufo.position, Quaternion.identity);

        // no voy a coger mas powerups
        powerupIAActualMano = Powerup.TipoPowerup.ninguno;
        configKart.ApagarObjetitosPowerups();
        estadoGestionPowerup = GestionPowerup.sinPowerup;
    }

    /// <summary>
    /// The direction is scaled by 3 and then by 12, so the sent vector has length 36. The throw
    /// starts at the pilot's right-hand bone.
    /// </summary>
    private void LanzarPwUpIAAObjetivo(Vector3 objetivo, Powerup.TipoPowerup tipo)
    {
        //dir sin ninguna elevacion
        Vector3 direccionLanzamiento = (objetivo - tHelperRebufo.position).normalized * 3;

        //hay estados que a punta de pistola hay que lanzar si o si
        m_cochePhoton.EnviarEventoLanzarPowerup(tipo, direccionLanzamiento * 12f,
                                                  configKart.piloto.tHuesoManoDcha.position, Quaternion.identity);

        // no voy a coger mas powerups
        powerupIAActualMano = Powerup.TipoPowerup.ninguno;
        configKart.ApagarObjetitosPowerups();
        estadoGestionPowerup = GestionPowerup.sinPowerup;
	}

	public void HacerRespawnEnNSegundosSiEsNecesario(float segundos)
	{
		// Skips the call if the car is hammered, respawning, or already has a respawn coroutine.
		// Invencible is the exception: an invincible car with a pending respawnCor still respawns.
		if ((EstadoActualVehiculo == EstadoVehiculo.amartillado || EstadoActualVehiculo == EstadoVehiculo.respawn ||
			respawnCor != null) && EstadoActualVehiculo != EstadoVehiculo.invencible)
		{
			return;
		}

		EstadoActualVehiculo = EstadoVehiculo.respawn;

		// Only reachable in the invencible case. The old respawn and the wheel-in-water coroutine
		// are stopped so they cannot run alongside the new respawn.
		if (respawnCor != null)
		{
			StopCoroutine(respawnCor);
			respawnCor = null;
		}

		if (corRudeaEnAgua != null)
		{
			StopCoroutine(corRudeaEnAgua);
			corRudeaEnAgua = null;
		}

        if (cocheVisible != null)
        {
            StopCoroutine(cocheVisible);
        }

        // respawnCor is always null at this point, so a new respawn always starts.
        if (respawnCor == null)
			respawnCor = StartCoroutine(RespawnEnNSegundos(segundos, false));

	}

    /// <summary>
    /// forzar skips the busy check. puntoForzado and esPorEvento are passed on to
    /// RespawnEnNSegundos. The coroutine is only started while the object is active, since
    /// StartCoroutine fails on an inactive GameObject.
    /// </summary>
    public void RespawnPlayer(float segundos, int puntoForzado = -1, bool forzar = false, bool esPorEvento = false)
    {
        if (!forzar)
        {
            if ((EstadoActualVehiculo == EstadoVehiculo.amartillado || EstadoActualVehiculo == EstadoVehiculo.respawn || respawnCor != null) && EstadoActualVehiculo != EstadoVehiculo.invencible)
            {
                return;
            }
        }

        EstadoActualVehiculo = EstadoVehiculo.respawn;

        if (respawnCor != null)
        {
            StopCoroutine(respawnCor);
            respawnCor = null;
        }

        if (cocheVisible != null)
        {
            StopCoroutine(cocheVisible);
        }

        if(this && this.gameObject && this.gameObject.activeInHierarchy)
            respawnCor = StartCoroutine(RespawnEnNSegundos(segundos, esPorEvento, puntoForzado));
    }

    /// <summary>
    /// Clears the power-up in hand first, then resets stats and counters. estoyHaciendoRespawn is
    /// passed through to that reset.
    /// </summary>
    public void ResetearCocheYPowerups(bool estoyHaciendoRespawn = false)
    {
        ResetearPowerupEnMano();
		ResetearEstadisticasVehiculoYContadores(estoyHaciendoRespawn);
    }
}

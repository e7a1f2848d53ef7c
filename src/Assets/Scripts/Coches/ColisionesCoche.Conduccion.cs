/*
 * Runs a car's custom handling and race upkeep on top of its VehicleController and Rigidbody.
 * FixedUpdate runs the drift, steering-assist and speed-cap physics in UpdateDerrape. Update and
 * LateUpdate watch for cars that are stuck, crashed or heading the wrong way and start respawns.
 * Start is a coroutine that caches components, waits for the circuit to be ready and records the
 * baseline power, top speed and wheel settings the other methods scale from. ColisionConOtro
 * writes an impulse and a dañosPorChoque value onto the hit car; that value decays each step,
 * suspends the handling code while above 0.3 and below that scales its forces by one minus itself.
 */
using System.Collections;
using System.Collections.Generic;
using EVP;
using IRDS.AI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.XR;

public partial class ColisionesCoche : MonoBehaviour
{
	/// <summary>
	/// Called from FixedUpdate, so Time.deltaTime here is the fixed physics step. It decays crash
	/// damage and bails out while the car is too damaged, hammered, frozen or recovering from a
	/// banana. Then it either drives an active drift (forces, particles, sync, ending it) or, for
	/// the player, handles braking, reverse spins and starting a drift. Last it applies the
	/// steering assist and, outside a drift, the throttle push and speed cap.
	/// </summary>
	private void UpdateDerrape()
	{
		this.UpdateDerrapeContador++;
		// In both branches the counter goes back to zero whenever drifting is off, the car is not
		// the local player, or the handbrake is held.
		if (!this.derrapeActivado || !this.configKart.soyJugador || AccionesJugador.instance.frenoDeMano)
		{
			if (this.UpdateDerrapeContador > 2)
			{
				this.UpdateDerrapeContador = 0;
			}
			else
			{
				this.UpdateDerrapeContador = 0;
			}
		}
		if (this.dañosPorChoque > 0f)
		{
			// Damage drains at 0.5 per second and may dip slightly below zero. A hit that sets
			// 1.25 takes (1.25 - 0.3) / 0.5 = 1.9 s to fall back under the 0.3 cutoff below.
			this.dañosPorChoque -= Time.deltaTime * 0.5f;
		}
		if (this.miRigidBody)
		{
			this.vel = this.miRigidBody.velocity.magnitude;
		}
		// Above 0.3 none of the drift, assist or speed-cap code runs, so a freshly hit car is left
		// to the plain physics for a while.
		if (this.dañosPorChoque > 0.3f)
		{
			return;
		}
		if (this.m_VehicelCtl != null)
		{
			// These states end any running drift and reset its timer before leaving, so a drift
			// never carries through them.
			if (this.estadoActualVehiculo == ColisionesCoche.EstadoVehiculo.amartillado || this.estadoActualVehiculo == ColisionesCoche.EstadoVehiculo.congelado || this.corutinaRestaurarPlatano != null)
			{
				if (this.derrapeActivado)
				{
					this.tiempoDerrapado = 0f;
					this.DesactivarDerrape(false, false);
				}
				return;
			}
		}
		// The flag keeps this event from being sent again on later steps once tiempoDerrapado
		// passes 0.8 s.
		if (!this.heMandadoActivarTurbo && this.tiempoDerrapado > 0.8f)
		{
			this.m_cochePhoton.EventoComunicarQueCocheHaceDerrape(this.m_cochePhoton.derrape);
			this.heMandadoActivarTurbo = true;
		}
		if (!this.m_VehicelCtl)
		{
			this.m_VehicelCtl = base.transform.GetComponent<VehicleController>();
		}
		if (!this.m_VehicelCtl)
		{
			return;
		}
		// Wheels are taken in pairs, indices 0–1 and 2–3; the car counts as airborne if either
		// pair has no wheel on the ground.
		bool ruedasDelanterasEnElAire = !this.m_VehicelCtl.wheelsGrounded[0] && !this.m_VehicelCtl.wheelsGrounded[1];
		bool ruedasTraserasEnElAire = !this.m_VehicelCtl.wheelsGrounded[2] && !this.m_VehicelCtl.wheelsGrounded[3];
		// On grass or dirt the drive force is set and the method returns early, skipping the
		// assist and the speed cap below.
		if (this.m_VehicelCtl.pisandoCespedoTierra)
		{
			this.m_VehicelCtl.maxDriveForce = 40000f;
			return;
		}
		if ((ruedasTraserasEnElAire || ruedasDelanterasEnElAire) && !this.estoyEnTurbo && !this.derrapeActivado)
		{
			return;
		}
		if (this.derrapeActivado)
		{
			// The particle level grows linearly with drift time and saturates at 2 s, e.g. 1 s of
			// drifting gives 0.5.
			if (this.tiempoDerrapado < 2f)
			{
				this.acumuladorDerrapeParaParticulas = this.tiempoDerrapado / 2f;
			}
			else
			{
				this.acumuladorDerrapeParaParticulas = 1f;
			}
			// Signed yaw between where the car points and where it moves; its sign tells which way
			// the car is sliding, and beyond ±90 it is moving backwards.
			float anguloDerrape = Vector3.SignedAngle(base.transform.forward, this.miRigidBody.velocity, Vector3.up);
			if (this.configKart.soyJugador)
			{
				// Counted once per drift: haLlegadoAlMaximo is cleared only when no drift is
				// active, and 0.5 here means more than 1 s of drift time.
				if (!this.haLlegadoAlMaximo && this.acumuladorDerrapeParaParticulas > 0.5f)
				{
					GameManager.instance.misionContadorDerrapesConFuegoAlMaximo++;
					this.haLlegadoAlMaximo = true;
				}
				GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Derrape, this.acumuladorDerrapeParaParticulas, -1f);
			}
			float giroAnimacionDerrape = 0f;
			// Sliding backwards shows neutral particles and syncs a derrape value of 0.
			if (Mathf.Abs(anguloDerrape) > 90f)
			{
				if (this.particulasDerrape != null)
				{
					this.particulasDerrape.UpdateParticulas(this.acumuladorDerrapeParaParticulas, 0f);
				}
				PartidaSync.instance.SetDerrape(this.m_PhotonView.viewID, 0);
				this.m_cochePhoton.derrape = 0;
			}
			else
			{
				if (this.particulasDerrape != null)
				{
					this.particulasDerrape.UpdateParticulas(this.acumuladorDerrapeParaParticulas, 0f);
				}
				PartidaSync.instance.SetDerrape(this.m_PhotonView.viewID, 0);
				this.m_cochePhoton.derrape = 0;
				// Past ±60° the animation, particle side and synced value saturate at fixed
				// numbers instead of following the angle.
				if (anguloDerrape > 60f)
				{
					giroAnimacionDerrape = 1f;
					if (this.particulasDerrape != null)
					{
						this.particulasDerrape.UpdateParticulas(this.acumuladorDerrapeParaParticulas, -3f);
					}
					PartidaSync.instance.SetDerrape(this.m_PhotonView.viewID, -300);
					this.m_cochePhoton.derrape = -300;
				}
				else if (anguloDerrape < -60f)
				{
					giroAnimacionDerrape = -1f;
					if (this.particulasDerrape != null)
					{
						this.particulasDerrape.UpdateParticulas(this.acumuladorDerrapeParaParticulas, 3f);
					}
					PartidaSync.instance.SetDerrape(this.m_PhotonView.viewID, 300);
					this.m_cochePhoton.derrape = 300;
				}
				else
				{
					// Proportional band: at 30° the animation target is 0.5, the particle side 30
					// / 1200 = 0.025 and the synced value (int)(0.025 * 100) = 2.
					giroAnimacionDerrape = anguloDerrape * 1f / 60f;
					if (this.particulasDerrape != null)
					{
						this.particulasDerrape.UpdateParticulas(this.acumuladorDerrapeParaParticulas, anguloDerrape * 1f / 60f / 20f);
					}
					int derrapeOnline = (int)(anguloDerrape * 1f / 60f / 20f * 100f);
					PartidaSync.instance.SetDerrape(this.m_PhotonView.viewID, derrapeOnline);
					this.m_cochePhoton.derrape = derrapeOnline;
				}
			}
			// The animator value eases toward the target at a rate of 5 per second, so the lean
			// does not snap when the angle jumps.
			this.gradoDeGiroAnimacionDerrapeActual = Mathf.Lerp(this.gradoDeGiroAnimacionDerrapeActual, giroAnimacionDerrape, Time.deltaTime * 5f);
			this.m_Animator.SetFloat(gradoDerrape, this.gradoDeGiroAnimacionDerrapeActual);
			anguloDerrape = Mathf.Abs(anguloDerrape);
			// The angle is made absolute so the extra thrust grows with slip in either direction;
			// at 20° it adds 8 times the base push.
			float empujeDerrape = anguloDerrape * this.DameFuerzaDeEmpuje() * 0.4f;
			// Drift time, which feeds particles, the event above and the mission counter, only
			// accrues while the slip exceeds 15°.
			if (anguloDerrape > 15f)
			{
				this.tiempoDerrapado += Time.deltaTime;
			}
			if (!this.bEsUnCocheDeLaIA)
			{
				float multiplicadorGiro = 1f;
				// Player yaw torque applies only for slips between 10° and 90° with real steering.
				// The multiplier is 2 below 7 m/s and gains 2 more with the brake past half, for
				// at most 4.
				if (anguloDerrape < 90f && anguloDerrape > 10f && Mathf.Abs(this.m_VehicelCtl.steerInput) > 0.05f)
				{
					if (this.vel < 7f)
					{
						multiplicadorGiro = 2f;
					}
					if (this.m_VehicelCtl.brakeInput > 0.5f)
					{
						multiplicadorGiro += 2f;
					}
					Vector3 force = this.m_VehicelCtl.steerInput * Vector3.up * this.DameFuerzaDeTorque() * multiplicadorGiro * Time.deltaTime * 40f * (1f - this.dañosPorChoque);
					this.miRigidBody.AddTorque(force);
				}
				// Forward thrust is divided by the same multiplier, so a slow, braking drift turns
				// four times harder but gets a quarter of the push.
				Vector3 force2 = AccionesJugador.instance.gas * Vector3.ProjectOnPlane(base.transform.forward, Vector3.up) * (this.DameFuerzaDeEmpuje() + empujeDerrape) * Time.deltaTime * 50f / multiplicadorGiro * (1f - this.dañosPorChoque);
				this.miRigidBody.AddForce(force2);
			}
			else
			{
				this.anguloGiroIA = this.m_VehicelCtl.steerInput;
				Vector3 force3 = Vector3.ProjectOnPlane(base.transform.forward, Vector3.up) * (this.DameFuerzaDeEmpuje() + empujeDerrape) * Time.deltaTime * 40f * (1f - this.dañosPorChoque);
				this.miRigidBody.AddForce(force3);
				if (anguloDerrape < 90f)
				{
					if (Mathf.Abs(this.m_VehicelCtl.steerInput) > 0.05f)
					{
						force3 = this.anguloGiroIA * 995f * Vector3.up * this.DameFuerzaDeTorque() * Time.deltaTime * 8f * (1f - this.dañosPorChoque);
						this.miRigidBody.AddTorque(force3);
					}
					// A negative product of this and last step's steering means the direction
					// flipped; after more than one flip the AI's drift is cancelled.
					if (this.m_VehicelCtl.steerInput * this.direccionVolanteAnteriorParaDetectarSiLaIAHaceElTonto < -0.1f)
					{
						this.cantidadDeVecesQueSeHaCambiadoDeDireccionBruscamente++;
					}
					if (this.cantidadDeVecesQueSeHaCambiadoDeDireccionBruscamente > 1)
					{
						this.DesactivarDerrape(false, false);
					}
					this.direccionVolanteAnteriorParaDetectarSiLaIAHaceElTonto = this.m_VehicelCtl.steerInput;
				}
			}
			// Once damage is nearly gone, any speed above velocidadAlEmpezar is bled off each
			// step, by 2% for AI and 5% for the player.
			if (this.dañosPorChoque < 0.05f)
			{
				if (this.bEsUnCocheDeLaIA)
				{
					if (this.miRigidBody.velocity.magnitude > this.velocidadAlEmpezar)
					{
						this.miRigidBody.velocity *= 0.98f;
					}
				}
				else if (this.miRigidBody.velocity.magnitude > this.velocidadAlEmpezar)
				{
					this.miRigidBody.velocity *= 0.95f;
				}
			}
			if (this.velocidadAlEmpezar + 0.2f < this.velocidadMaximaBase)
			{
				this.velocidadAlEmpezar += 0.1f;
			}
			// The drift speed reference ends up as the smaller of 30 and the base top speed, e.g.
			// a base of 40 gives 30.
			this.velocidadAlEmpezar = Mathf.Min(30f, this.velocidadMaximaBase);
			// Releasing the handbrake ends the drift one way; holding it while nearly stopped
			// (under 2 m/s) or almost straight (under 15°) ends it the other way.
			if (!this.bEsUnCocheDeLaIA)
			{
				if (!AccionesJugador.instance.frenoDeMano)
				{
					this.DesactivarDerrape(true, false);
				}
				else if (this.miRigidBody.velocity.magnitude < 2f || anguloDerrape < 15f)
				{
					this.DesactivarDerrape(false, true);
				}
			}
		}
		else if (!this.bEsUnCocheDeLaIA)
		{
			this.haLlegadoAlMaximo = false;
			if ((GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera) && this.estadoActualVehiculo == ColisionesCoche.EstadoVehiculo.normal)
			{
				// True when velocity points more than 90° away from the nose, i.e. the car is
				// rolling backwards.
				bool marchaAtras = Vector3.Angle(this.miRigidBody.velocity, this.miRigidBody.transform.forward) > 90f;
				// A firm brake slows a forward-moving car by 0.09 m/s per step, or, once it rolls
				// backwards under 1 m/s, kicks it back 1 m/s to start reversing.
				if (!AccionesJugador.instance.frenoDeMano && AccionesJugador.instance.freno > 0.7f && (!marchaAtras || this.miRigidBody.velocity.magnitude < 1f))
				{
					if (marchaAtras)
					{
						this.miRigidBody.AddForce(this.miRigidBody.transform.forward * -1f, ForceMode.VelocityChange);
					}
					else if (!this.m_VehicelCtl.pisandoCespedoTierra)
					{
						this.miRigidBody.AddForce(this.miRigidBody.transform.forward * -0.09f, ForceMode.VelocityChange);
					}
				}
				// While reversing with hard steer and brake and a moderate spin (0.5–5 rad/s), yaw
				// velocity gets a 0.1 nudge, positive for left input and negative for right.
				if (marchaAtras && !AccionesJugador.instance.frenoDeMano && Mathf.Abs(AccionesJugador.instance.giroHorizontal) > 0.7f && this.miRigidBody.velocity.magnitude > 1f && AccionesJugador.instance.freno > 0.7f && this.miRigidBody.angularVelocity.magnitude > 0.5f && this.miRigidBody.angularVelocity.magnitude < 5f)
				{
					if (AccionesJugador.instance.giroHorizontal < 0f)
					{
						this.miRigidBody.AddTorque(new Vector3(0f, 0.1f, 0f), ForceMode.VelocityChange);
					}
					else
					{
						this.miRigidBody.AddTorque(new Vector3(0f, -0.1f, 0f), ForceMode.VelocityChange);
					}
				}
			}
			// A drift starts only on the ground with the handbrake, some steering, forward motion
			// above 1 m/s, off grass and with damage under 0.5.
			if (this.m_VehicelCtl.onGround && AccionesJugador.instance.frenoDeMano && Mathf.Abs(AccionesJugador.instance.giroHorizontal) > 0.1f && Vector3.Angle(this.miRigidBody.velocity, this.miRigidBody.transform.forward) < 90f && this.miRigidBody.velocity.magnitude > 1f && !this.m_VehicelCtl.pisandoCespedoTierra && this.dañosPorChoque < 0.5f)
			{
				this.ActivarDerrape();
			}
		}
		// AI reads the controller's throttle; the player reads the input directly, so the same
		// logic below serves both.
		float gasActual = this.bEsUnCocheDeLaIA ? this.m_VehicelCtl.throttleInput : AccionesJugador.instance.gas;
		// Also entered below 5 m/s on reverse gas, but there the ramp weight is negative and the
		// blend is skipped.
		if (this.vel > 5f || AccionesJugador.instance.gas < -0.1f)
		{
			if (Vector3.Angle(this.miRigidBody.velocity, this.miRigidBody.transform.forward) < 90f)
			{
				Vector3 velocidadAngular = this.miRigidBody.angularVelocity;
				float giro = this.m_VehicelCtl.steerInput;
				// Small steering inputs are damped on a sliding scale, from ×0.7 under 0.1 to
				// ×0.95 under 0.35; larger ones pass unchanged.
				if (Mathf.Abs(giro) < 0.1f)
				{
					giro *= 0.7f;
				}
				else if (Mathf.Abs(giro) < 0.15f)
				{
					giro *= 0.75f;
				}
				else if (Mathf.Abs(giro) < 0.2f)
				{
					giro *= 0.8f;
				}
				else if (Mathf.Abs(giro) < 0.25f)
				{
					giro *= 0.85f;
				}
				else if (Mathf.Abs(giro) < 0.3f)
				{
					giro *= 0.9f;
				}
				else if (Mathf.Abs(giro) < 0.35f)
				{
					giro *= 0.95f;
				}
				Vector3 giroBuscado = Vector3.up * giro * 2.5f;
				float pesoAyudaGiro;
				float pesoAyudaGiroMaximo;
				// Assist weight ramps from 0 at 5 m/s to 0.4 at 35 m/s; at 20 m/s it is (15 / 30)
				// * 0.4 = 0.2.
				if (this.vel > 35f)
				{
					pesoAyudaGiroMaximo = (pesoAyudaGiro = 0.4f);
				}
				else
				{
					pesoAyudaGiro = (this.vel - 5f) / 30f * 0.4f;
					pesoAyudaGiroMaximo = 0.4f;
				}
				if (pesoAyudaGiro > pesoAyudaGiroMaximo)
				{
					pesoAyudaGiro = pesoAyudaGiroMaximo;
				}
				float multiplicadorPlatano = 1f;
				if (this.corutinaRestaurarPlatano != null)
				{
					multiplicadorPlatano = 2f;
				}
				if (pesoAyudaGiro > 0.01f)
				{
					if (gasActual < -0.1f)
					{
						// On reverse gas the target uses the raw steering at 4.5 instead of the
						// damped value at 2.5.
						giroBuscado = Vector3.up * this.m_VehicelCtl.steerInput * 4.5f;
					}
					// The whole angular velocity is replaced by a blend. With weight 0.2, current
					// yaw 1, target 2.5 and no damage, the result is 0.8 + 0.5 = 1.3. A banana
					// doubles the target's share.
					Vector3 angularVelocity = (velocidadAngular * (1f - pesoAyudaGiro) + giroBuscado * pesoAyudaGiro * multiplicadorPlatano) * (1f - this.dañosPorChoque);
					this.miRigidBody.angularVelocity = angularVelocity;
				}
			}
		}
		if (!this.derrapeActivado && this.miRigidBody.velocity.magnitude > 5f)
		{
			if (gasActual < -0.1f)
			{
				// Gas and the negated forward axis both carry a minus sign, so reverse gas of -1
				// at 10 m/s adds 1.7 m/s along the flat forward axis.
				this.miRigidBody.velocity += 0.17f * this.miRigidBody.velocity.magnitude * gasActual * new Vector3(-base.transform.forward.x, 0f, -base.transform.forward.z);
			}
			else if (this.m_VehicelCtl.onGround || this.estoyEnTurbo)
			{
				// Forward push scales with current speed: full gas at 20 m/s with no damage adds
				// 0.8 m/s per step.
				Vector3 impulso = 0.04f * this.miRigidBody.velocity.magnitude * gasActual * new Vector3(base.transform.forward.x, 0f, base.transform.forward.z) * (1f - this.dañosPorChoque);
				this.miRigidBody.velocity += impulso;
			}
			float reduccionPorGiro = 0.18f;
			if (this.bEsUnCocheDeLaIA)
			{
				reduccionPorGiro = 0f;
			}
			// Spinning lowers the player's cap: base 30 at 0.5 rad/s loses 30 * 0.5 * 0.18 = 2.7,
			// giving 27.3. AI cars lose nothing.
			float perdidaVelocidadPorGiro = this.miRigidBody.angularVelocity.magnitude * this.velocidadMaximaBase * reduccionPorGiro;
			float velocidadMaxima = this.velocidadMaximaBase - perdidaVelocidadPorGiro;
			if (this.estadoActualVehiculo == ColisionesCoche.EstadoVehiculo.maxi || this.estadoActualVehiculo == ColisionesCoche.EstadoVehiculo.maxiInvencible)
			{
				velocidadMaxima = this.velocidadMaximaBase * 1.05f - perdidaVelocidadPorGiro * 0.5f;
			}
			if (this.estadoActualVehiculo == ColisionesCoche.EstadoVehiculo.mini)
			{
				velocidadMaxima = this.velocidadMaximaBase * 0.5f - perdidaVelocidadPorGiro * 0.3f;
			}
			// Turbo is checked last, so it overrides the maxi and mini caps; exit turbo keeps
			// whichever cap was chosen above.
			if (this.estoyEnTurbo && !this.turboPorSalida)
			{
				if (this.turboMaxi)
				{
					velocidadMaxima = this.velocidadMaximaBase * 1.5f - perdidaVelocidadPorGiro * 0.5f;
				}
				else
				{
					velocidadMaxima = this.velocidadMaximaBase * 1.35f - perdidaVelocidadPorGiro * 0.5f;
				}
			}
			if (this.miRigidBody.velocity.magnitude > velocidadMaxima)
			{
				// Scaling by cap / speed trims the magnitude while keeping the direction of
				// travel.
				this.miRigidBody.velocity = this.miRigidBody.velocity * (velocidadMaxima / this.miRigidBody.velocity.magnitude);
			}
		}
	}

	private void UpdateAyudaColisiones()
	{
	}

	private void FixedUpdate()
	{
		this.UpdateDerrape();
	}

	private void Update()
	{
		if (this.bEsUnCocheDeLaIA)
		{
			this.HacerEfectoAlSalir();
			// AI with the SinFrenos modifier has brake and throttle forced every frame during a
			// normal race state.
			if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera && this.EstadoActualVehiculo == ColisionesCoche.EstadoVehiculo.normal && this.modificadorIA == dragIA.ModificadorIA.SinFrenos)
			{
				this.m_VehicelCtl.brakeInput = 0f;
				this.m_VehicelCtl.throttleInput = 1f;
			}
		}
		this.CalcularPotenciaYMaxVelocidadDelCoche();
		this.ComprobarHacerfadeAudioTurbo();
		this.RevisarPiloto();
		if (this.configKart.soyJugador)
		{
			this.RevisarAgarrarDelSuelo();
		}
		// Stuck and wrong-way respawns for the player stay off for the first 2 s of racing.
		if ((GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera) && this.tiempoParaQueNoInicieRespawnBestiaAlIniciarLaCarrera < 2f)
		{
			this.tiempoParaQueNoInicieRespawnBestiaAlIniciarLaCarrera += Time.deltaTime;
		}
		if (Config.hacerRespawnsALaMinimaQueFalle != Config.TipoRespawn.No && !this.bEsUnCocheDeLaIA && (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera) && this.tiempoParaQueNoInicieRespawnBestiaAlIniciarLaCarrera > 2f)
		{
			bool hacerRespawn = false;
			PartidaSync.DatosOnlineKart datosOnlineKart = PartidaSync.instance.datosCoches[this.m_PhotonView.viewID];
			int waypointActual;
			// The waypoint comes from the local navigator when present, otherwise from the synced
			// race data for this view.
			if (this.iRDSNavigateTWaypoints)
			{
				waypointActual = this.iRDSNavigateTWaypoints.currentWaypointS;
			}
			else
			{
				waypointActual = datosOnlineKart.waypointActual;
			}
			if (waypointActual == this.oldwaypoint && !this.m_cochePhoton.estoyEnTurboDePuntos)
			{
				this.tiempoEnElMismoWaypoint += Time.deltaTime;
			}
			else
			{
				this.tiempoEnElMismoWaypoint = 0f;
			}
			// Thresholds per respawn level: Low keeps the defaults (10 waypoints, 1.5 s / 1 s, 2
			// s). High uses 6, 1 s / 0.5 s, 3 s. Max uses 3, 0 s, 4 s. The longer time applies to
			// clients that are not master.
			bool noSoyMaster = !PhotonNetwork.isMasterClient;
			float tiempoMaximoEnMismoWaypoint = noSoyMaster ? 1.5f : 1f;
			float margenTrasUltimoChoque = 2f;
			int maxWaypointsEnDireccionContraria = 10;
			if (Config.hacerRespawnsALaMinimaQueFalle == Config.TipoRespawn.Low)
			{
				maxWaypointsEnDireccionContraria = 10;
				tiempoMaximoEnMismoWaypoint = (noSoyMaster ? 1.5f : 1f);
				margenTrasUltimoChoque = 2f;
			}
			if (Config.hacerRespawnsALaMinimaQueFalle == Config.TipoRespawn.High)
			{
				maxWaypointsEnDireccionContraria = 6;
				tiempoMaximoEnMismoWaypoint = (noSoyMaster ? 1f : 0.5f);
				margenTrasUltimoChoque = 3f;
			}
			if (Config.hacerRespawnsALaMinimaQueFalle == Config.TipoRespawn.Max)
			{
				maxWaypointsEnDireccionContraria = 3;
				tiempoMaximoEnMismoWaypoint = 0f;
				margenTrasUltimoChoque = 4f;
			}
			// Within 1 s of finishing a respawn the last crash time is cleared, so the
			// stuck-after-crash rule cannot fire again at once.
			if (this.tiempoalterminarRespawn + 1f > Time.time)
			{
				this.tiempoDelUltimoChoque = 0f;
			}
			// Both must hold: stuck on one waypoint too long and a crash within the margin. On
			// High as master, 0.6 s at one waypoint 2 s after a crash triggers it.
			if (this.tiempoEnElMismoWaypoint > tiempoMaximoEnMismoWaypoint && this.tiempoDelUltimoChoque + margenTrasUltimoChoque > Time.time && !this.m_cochePhoton.estoyEnTurboDePuntos)
			{
				hacerRespawn = true;
				this.tiempoEnElMismoWaypoint = 0f;
				this.tiempoDelUltimoChoque = 0f;
			}
			if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera && !this.m_cochePhoton.estoyEnTurboDePuntos)
			{
				// Each drop in waypoint index counts toward the wrong-way limit and each forward
				// change removes one; outside a live race the count is cleared.
				if (waypointActual < this.oldwaypoint)
				{
					this.waypointsEnDireccionContraria++;
					if (this.waypointsEnDireccionContraria > maxWaypointsEnDireccionContraria)
					{
						hacerRespawn = true;
						this.waypointsEnDireccionContraria = 0;
					}
				}
				else if (waypointActual != this.oldwaypoint && this.waypointsEnDireccionContraria > 0)
				{
					this.waypointsEnDireccionContraria--;
				}
			}
			else
			{
				this.waypointsEnDireccionContraria = 0;
			}
			this.oldwaypoint = waypointActual;
			// A new respawn coroutine starts only if respawnCor holds none.
			if (hacerRespawn && this.respawnCor == null && !this.m_cochePhoton.estoyEnTurboDePuntos)
			{
				this.respawnCor = base.StartCoroutine(this.RespawnEnNSegundos(0f, false, -1));
			}
		}
	}

	/// <summary>
	/// Mirrors which power-up is held and by which hand onto the pilot: the player's from the hand
	/// tracker, an AI's from its own field and always the right hand.
	/// </summary>
	private void RevisarPiloto()
	{
		if (this.configKart.piloto == null)
		{
			return;
		}
		if (this.configKart.soyJugador)
		{
			this.configKart.piloto.powerupActualManoParaOwner = GameManager.instance.movimientoManos.PowerupActualEnMano;
			this.configKart.piloto.manoQueAgarraPowerupParaOwner = GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup;
			return;
		}
		this.configKart.piloto.powerupActualManoParaOwner = this.powerupIAActualMano;
		this.configKart.piloto.manoQueAgarraPowerupParaOwner = MovimientoManos.ManoQueAgarraPowerup.derecha;
	}

	private void LateUpdate()
	{
		// Respawn for a car that stays still: skipped after the finish, outside race states and
		// while exploding, being knocked, hammered or already respawning.
		if (!this.finCarrera && (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera) && !Debugs.kDebugDeshabilitarRespawnIAPorQuieto && !this.m_cochePhoton.sufriendoExplosionBomba && !this.m_cochePhoton.sufriendoRecolocarPorGolpe && this.estadoActualVehiculo != ColisionesCoche.EstadoVehiculo.amartillado && this.estadoActualVehiculo != ColisionesCoche.EstadoVehiculo.respawn && !this.m_VehicelCtl.estoyHaciendoRespawn)
		{
			float velocidadMinimaParado = 0.1f;
			// Only the local forward component counts, so sliding sideways still reads as parked.
			if (Mathf.Abs(base.transform.InverseTransformDirection(this.miRigidBody.velocity).z) < velocidadMinimaParado && !this.m_cochePhoton.estoyEnTurboDePuntos && ((!Debugs.kDebugDeshabilitarRespawnIAPorQuieto && this.bEsUnCocheDeLaIA) || (!Debugs.kDebugDeshabilitarRespawnJugadorPorQuieto && !this.bEsUnCocheDeLaIA)))
			{
				// The player's timer runs only with throttle above 0.1; an AI's always runs. After
				// 1 s a respawn is requested and the timer restarts.
				if (this.m_VehicelCtl.throttleInput > 0.1f || this.bEsUnCocheDeLaIA)
				{
					this.tiempoParadoConGas += Time.deltaTime;
				}
				else
				{
					this.tiempoParadoConGas = 0f;
				}
				if (this.tiempoParadoConGas > 1f)
				{
					this.tiempoParadoConGas = 0f;
					this.HacerRespawnEnNSegundosSiEsNecesario(0f);
				}
			}
			else
			{
				this.tiempoParadoConGas = 0f;
			}
		}
		// A negative turbo pins the throttle at full after input and AI have run this frame.
		if (this.turboNegativo)
		{
			this.m_VehicelCtl.throttleInput = 1f;
		}
		// Copies the state to CochePhoton each frame so it can be shared.
		this.m_cochePhoton.estadoCocheActual = this.estadoActualVehiculo;
	}

	/// <summary>
	/// Coroutine start: caches layers, components and flags, waits for the circuit, then records
	/// baselines. startListo is set only after every wait has finished.
	/// </summary>
	private IEnumerator Start()
	{
		// NameToLayer returns layer indices, while the GetMask calls further down return bit
		// masks.
		this.layerPowerUps = LayerMask.NameToLayer("powerups");
		this.suelolayer = LayerMask.NameToLayer("suelo");
		this.cocheLayer = LayerMask.NameToLayer("coche");
		this.cocheFantasmaLayer = LayerMask.NameToLayer("ColliderFantasmaOnline");
		this.cocheInvencibleLayer = LayerMask.NameToLayer("cocheInvisible");
		this.obstacleLayer = LayerMask.NameToLayer("obstacle");
		this.powerUpLayer = LayerMask.NameToLayer("powerups");
		this.rampast = "Rampa";
		this.miniturboSt = "MiniTurbo";
		this.pianost = "piano";
		this.tiempoCoolDownAlCoger = Time.time;
		this.m_cochePhoton = base.GetComponent<CochePhoton>();
		// Car types whose enum value exceeds 19 take the wider wheel radius.
		this.soyFormula1 = ((int)this.m_cochePhoton.miTipoDeCoche > 19);
		if (this.soyFormula1)
		{
			this.kRadioColliderRuedasMini = 0.6f;
			this.kRadioColliderRuedasDefault = 0.6f;
		}
		else if (this.m_cochePhoton.miTipoDeCoche == Coches.Kart)
		{
			this.kRadioColliderRuedasMini = kRadioColliderRuedasMaxi;
			this.kRadioColliderRuedasDefault = kRadioColliderRuedasMaxi;
		}
		if (!this.iRDSNavigateTWaypoints)
		{
			this.iRDSNavigateTWaypoints = base.transform.transform.GetComponent<IRDSNavigateTWaypoints>();
		}
		this.espera10 = WaitsForCorutines.dameEspera(Config.kSegundosMartillado);
		if (this.m_Animator == null)
		{
			this.m_Animator = base.GetComponent<Animator>();
		}
		this.configKart = base.GetComponent<ConfiguracionKart>();
		// On a non-master client the first car to run this claims the player slot if it is empty,
		// and the car in that slot marks itself as the player.
		if (!PhotonNetwork.isMasterClient)
		{
			if (!GameManager.instance.tJugador)
			{
				GameManager.instance.tJugador = base.transform;
			}
			if (GameManager.instance.tJugador.gameObject == base.gameObject)
			{
				this.configKart.soyJugador = true;
			}
		}
		this.bEsUnCocheDeLaIA = !this.configKart.soyJugador;
		if (this.bEsUnCocheDeLaIA)
		{
			// Only AI cars listen for game state changes.
			GameManager.OnCambioDeEstado += new GameManager.CambioDeEstado(this.CalcularCuandoAcerlerarParaSalirConTurbo);
		}
		if (this.m_PhotonView == null)
		{
			this.m_PhotonView = base.GetComponent<PhotonView>();
		}
		this.m_VehicelCtl = base.GetComponent<VehicleController>();
		this.goTurbo = base.transform.Find("RotadorParaAnimacionesCarroceria/LODsCarroceria/turbo").gameObject;
		this.EstadoActualVehiculo = ColisionesCoche.EstadoVehiculo.normal;
		this.cRuedas = base.GetComponentsInChildren<WheelCollider>();
		for (int i = 0; i < this.cRuedas.Length; i++)
		{
			this.m_cochePhoton.collidersCoche.Add(this.cRuedas[i].gameObject);
		}
		this.miRigidBody = base.GetComponent<Rigidbody>();
		this.layerCoches = LayerMask.GetMask(new string[]
		{
			"coche"
		});
		this.layerCochesFantasma = LayerMask.GetMask(new string[]
		{
			"ColliderFantasmaOnline"
		});
		this.layerDefault = LayerMask.GetMask(new string[]
		{
			"Default"
		});
		// Combined bit mask matching both the normal car layer and the ghost collider layer.
		this.layerCocheGlobal = (this.layerCoches | this.layerCochesFantasma);
		this.m_carControllerAI = base.GetComponent<IRDSCarControllerAI>();
		this.tHelperRebufo = base.transform.Find("helper-rebufo");
		if (this.tHelperRebufo == null)
		{
			this.tHelperRebufo = base.transform.Find("RotadorParaAnimacionesCarroceria/helper-rebufo");
			if (this.tHelperRebufo == null)
			{
				Debug.LogError("Falta el helper-rebufo al coche");
			}
		}
		// Polls every 0.1 s until the circuit is ready, then waits one more interval before
		// reading materials and indicators.
		while (!GameManager.instance.inicializacionCircuitoOK)
		{
			yield return WaitsForCorutines.dameEspera(0.1f);
		}
		yield return WaitsForCorutines.dameEspera(0.1f);
		this.miMaterialeAntes = this.configKart.renderersCarroceria[0].sharedMaterial;
		this.indicadores = GameManager.instance.indicadores;
		if (!this.m_VehicelCtl && Debugs.logs)
		{
			Debug.Log("");
		}
		// Baselines read from the controller and rigidbody; UpdateDerrape scales its speed caps
		// from velocidadMaximaBase, so they must be taken before that handling relies on them.
		this.potenciaBase = this.m_VehicelCtl.maxDriveForce;
		this.velocidadMaximaBase = this.m_VehicelCtl.maxSpeedForward;
		this.friccionInicial = this.m_VehicelCtl.tireFriction;
		this.pesoBase = this.miRigidBody.mass;
		this.pS = GameObject.Find("partida-sync").GetComponent<PartidaSync>();
		this.masaInicial = this.miRigidBody.mass;
		base.StartCoroutine(this.comprobarColisiones());
		if (this.m_Animator == null)
		{
			this.m_Animator = base.GetComponent<Animator>();
		}
		// Polls every frame-style wait until CochePhoton exposes its drift particles.
		while (this.particulasDerrape == null)
		{
			this.particulasDerrape = base.GetComponent<CochePhoton>().particulasDerrape;
			yield return this.wait;
		}
		if (!this.bEsUnCocheDeLaIA)
		{
			base.StartCoroutine(this.ComprobadorRadio());
		}
		// Sets every wheel to the mini radius, then saves its suspension, mass, damping and spring
		// by index; the old arrays must hold at least as many slots as collidersRuedas.
		int indiceRueda = 0;
		foreach (WheelCollider wheelCollider in this.configKart.collidersRuedas)
		{
			wheelCollider.radius = this.kRadioColliderRuedasMini;
			this.oldSuspensionDistance[indiceRueda] = wheelCollider.suspensionDistance;
			this.oldMassWheels[indiceRueda] = wheelCollider.mass;
			this.oldWheelDampingRate[indiceRueda] = wheelCollider.wheelDampingRate;
			JointSpring suspensionSpring = wheelCollider.suspensionSpring;
			this.oldSpring[indiceRueda] = suspensionSpring.spring;
			indiceRueda++;
		}
		// These cars then override the first four wheels to 0.5.
		if (this.soyFormula1)
		{
			this.configKart.collidersRuedas[0].radius = 0.5f;
			this.configKart.collidersRuedas[1].radius = 0.5f;
			this.configKart.collidersRuedas[2].radius = 0.5f;
			this.configKart.collidersRuedas[3].radius = 0.5f;
		}
		this.startListo = true;
		yield break;
	}

	/// <summary>
	/// Called for a crash between this car as emitter and another as receiver, pushing the receiver
	/// along the emitter's velocity.
	/// </summary>
	public void ColisionConOtro(Vector3 velocidadCocheEmisor, Vector3 velocidadCocheReceptor, ColisionesCoche colisionesCocheDelObjetivo, Vector3 posReceptor, Vector3 posEmisor, bool soyJugador, bool juegoOnline = false)
	{
		float anguloEntreVelocidades = Vector3.Angle(velocidadCocheReceptor, velocidadCocheEmisor);
		if (anguloEntreVelocidades > 180f)
		{
			anguloEntreVelocidades = 360f - anguloEntreVelocidades;
		}
		float anguloHaciaReceptor = Vector3.Angle(velocidadCocheEmisor, posReceptor - posEmisor);
		if (anguloHaciaReceptor > 180f)
		{
			anguloHaciaReceptor = 360f - anguloHaciaReceptor;
		}
		// Applies only if the emitter moves toward the receiver faster than 5 m/s and the receiver
		// is not already damaged (under 0.1).
		if (anguloHaciaReceptor < 90f && colisionesCocheDelObjetivo.dañosPorChoque < 0.1f && velocidadCocheEmisor.magnitude > 5f)
		{
			// Online hit by the local player: impulse 40 * v * (10 + angle * 0.1). Head-on at 20
			// m/s that is 20 * 40 * 28 = 22400 along the velocity, and damage 1.25 suspends the
			// target's handling for 1.9 s.
			if (soyJugador && juegoOnline && !this.configKart.soyJugador)
			{
				colisionesCocheDelObjetivo.miRigidBody.AddForce(velocidadCocheEmisor * 40f * (10f + anguloEntreVelocidades * 0.1f), ForceMode.Impulse);
				colisionesCocheDelObjetivo.dañosPorChoque = 1.25f;
				return;
			}
			// Only AI targets take this half-strength push. Damage 0.75 from the player suspends
			// handling for 0.9 s; 0.15 from others only weakens its forces by 15% for 0.3 s.
			if (colisionesCocheDelObjetivo.bEsUnCocheDeLaIA)
			{
				colisionesCocheDelObjetivo.miRigidBody.AddForce(velocidadCocheEmisor * 20f * (10f + anguloEntreVelocidades * 0.1f), ForceMode.Impulse);
				if (soyJugador)
				{
					colisionesCocheDelObjetivo.dañosPorChoque = 0.75f;
					return;
				}
				colisionesCocheDelObjetivo.dañosPorChoque = 0.15f;
			}
		}
	}
}

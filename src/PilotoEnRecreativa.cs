/*
 * Drives a kart pilot avatar's hands, IK targets and animator in two modes picked by enTutorial.
 * In the tutorial, Start waits for the player, binds the primary hand's IK to its controller
 * sensor and records where the hands sit on the wheel. Update then parents a hand to tVolante, or
 * back to its controller, as its sensor enters or leaves 0.2 units of that spot. Otherwise Update
 * feeds smoothed gas into miAnimator, and FuerzoActualizarAnimator copies pose bools from the
 * kart's pilot configuration. OcultarMostrarDeLaCamaraAlPiloto moves the avatar between two render
 * layers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;
using Progreso;

public class PilotoEnRecreativa : MonoBehaviour {
	public Animator miAnimator;
	public bool enTutorial;

	/// <summary>
	/// Gas target and its smoothed value; Update eases gasActual toward gasDeseado each frame and
	/// sends it to the animator.
	/// </summary>
	float gasDeseado;
	float gasActual;

	public Transform pilotoMesh;

	public Transform manoDerecha;
	public Transform manoIzquierda;
	public Transform helperManoDerecha;
	public Transform helperManoIzquierda;
	public Transform padreManoDerecha;
	public Transform padreManoIzquierda;
	public Animator animManoDerecha;
	public Animator animManoIzquierda;
	public Transform targetLimb;
	public Transform sensorMano;
	public Transform targetLimbManoContraria;
	public Transform sensorManoContraria;
	public LimbIK limbDerecha;
	public LimbIK limbIzquierda;
	public LimbIK limbCabeza;
	public Transform player;

	public PonerDetalleAlVolante ponerDetalleAlVolante;
	public Transform tVolante;
	/// <summary>
	/// Local pose and world position each hand has on the wheel, captured in Start before the hand
	/// is reparented; the world position is the reference for the 0.2 unit grab distance in Update,
	/// and the local pose is restored on each grab.
	/// </summary>
	Vector3 posicionInicalManoDerecha;
	Vector3 rotacionInicialManoDerecha;
	Vector3 posicionCompararDistanciaManoDerecha;
	Vector3 posicionInicalManoIzquierda;
	Vector3 rotacionInicialManoIzquierda;
	Vector3 posicionCompararDistanciaManoIzquierda;
	/// <summary>
	/// Set by Start only in the tutorial path, after its waits; Update's grab logic does nothing
	/// until it exists.
	/// </summary>
	[HideInInspector]
	public PlayerGenerico m_playerGenerico;

	/// <summary>
	/// Set by OcultarMostrarDeLaCamaraAlPiloto: true after a move to the "coche" layer, false after
	/// a move to "sala"; the M key toggle passes it back as the next action.
	/// </summary>
	public bool pilotoMostradoLIV;
	/// <summary>
	/// Set on the first move to "coche" that does not come from Start; never cleared here.
	/// </summary>
	public bool cambiadoPorPrimeraVez;

	/// <summary>
	/// Writes per-controller local offsets onto the player's two corrected sensor transforms, with
	/// separate values for the tutorial and for races. The player is the GameManager's one outside
	/// the tutorial and the player field's component otherwise, so the tutorial works without a
	/// GameManager; sensor types not listed leave the transforms unchanged.
	/// </summary>
	void SetOffsetSegunMando()
	{
		PlayerGenerico player = null;
		if (GameManager.instance && !enTutorial) {
			player = GameManager.instance.playerGenerico;
		} else {
			player = this.player.GetComponent<PlayerGenerico> ();
		}
			
		switch (InputManager.instance.dispositivo.tipoDeSensor)
		{
		case InputManager.TipoSensores.wmr:

			if (enTutorial) {
				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.0047f, 0.031f, -0.0739f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (-30.163f, 108.896f, 59.667f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.0047f, 0.031f, -0.0739f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (-30.163f, 108.896f, 59.667f);
			} else {
				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.0617f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (11.661f, -9.038f, -35.905f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.0617f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (11.661f, -9.038f, -35.905f);
			}

			break;

		case InputManager.TipoSensores.index:
			if (enTutorial) {

				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.053f, 0.05f, -0.109f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (-65.646f, 16.531f, 136.222f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.0047f, 0.031f, -0.0739f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (-30.163f, 108.896f, 59.667f);
			} else {
				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.06881775f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (20.979f, 5.412f, -32.195f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.0617f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (11.661f, -9.038f, -35.905f);
			}

			break;

		case InputManager.TipoSensores.vive:
			if (enTutorial) {

				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.045f, 0.065f, -0.104f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (-59.565f, 74.4f, 109.2f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.0099f, -0.017f, -0.0617f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (-27.547f, 118.232f, 55.035f);
			} else {
				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.06881775f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (22.879f, 0.711f, -33.924f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.0617f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (11.661f, -9.038f, -35.905f);
			}

			break;

		case InputManager.TipoSensores.oculus:
			if (enTutorial) {

				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.026f, 0.003f, -0.111f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (-97.828f, 92.336f, 46.834f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.012f, 0.025f, -0.077f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (-69.212f, 78.94f, 82.168f);
			} else {
				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.06881775f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (19.94f, 8f, -73.4f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.06881775f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (22.59f, 15.323f, 10.802f);
			}

			break;

		case InputManager.TipoSensores.cosmos:
			if (enTutorial) {

				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.026f, 0.003f, -0.111f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (-56.915f, 14.009f, 155.666f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.012f, 0.025f, -0.077f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (-15.305f, 71.854f, 99.78201f);
			} else {
				player.tSensorIzquierdoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.06881775f);
				player.tSensorIzquierdoCorregido.localEulerAngles = new Vector3 (27.601f, 5.995f, 0.909f);

				player.tSensorDerechoCorregido.localPosition = new Vector3 (-0.0222f, -0.026f, -0.06881775f);
				player.tSensorDerechoCorregido.localEulerAngles = new Vector3 (16.221f, 3.476f, 9.888f);
			}
                
			break;
		}
	}




	/// <summary>
	/// Coroutine: code after each yield runs on later frames, so Update can run before the hashes
	/// and offsets below are set.
	/// </summary>
	IEnumerator Start() {
		
		// Hand binding applies only in the tutorial when the hands are tracked, not with head-only
		// control.
		if (enTutorial && Config.tipoControl != PlayerGenerico.TipoControlesVR.soloCabeza) {

			WaitForSeconds espera = WaitsForCorutines.dameEspera (0.1f);

			// Polls every 0.1 seconds until the player field is assigned, then waits a further 0.8
			// seconds before reading its PlayerGenerico.
			while (!player) {
				yield return espera;
			}

			yield return WaitsForCorutines.dameEspera (0.8f);

			m_playerGenerico = player.GetComponent<PlayerGenerico> ();

			// In left-handed mode the left controller drives the primary hand; targetLimb is the
			// sensor's parent and the sensor is the corrected child that the IK follows.
			if (Config.modoZurdo) {
				targetLimb = m_playerGenerico.tSensorIzquierdoCorregido.parent;
				sensorMano = m_playerGenerico.tSensorIzquierdoCorregido;

				targetLimbManoContraria = m_playerGenerico.tSensorDerechoCorregido.parent;
				sensorManoContraria = m_playerGenerico.tSensorDerechoCorregido;

			} else {
				targetLimb = m_playerGenerico.tSensorDerechoCorregido.parent;
				sensorMano = m_playerGenerico.tSensorDerechoCorregido;

				targetLimbManoContraria = m_playerGenerico.tSensorIzquierdoCorregido.parent;
				sensorManoContraria = m_playerGenerico.tSensorIzquierdoCorregido;
			}


			if (Config.modoZurdo) {
				limbIzquierda.solver.target = sensorMano;

				// The wheel pose is saved before reparenting because SetParent keeps the world
				// pose, so local values read afterward would be relative to the new parent; the
				// hand then sits at zero offset under its parent with its animator on, following
				// the controller.
				if (manoIzquierda) {
					posicionInicalManoIzquierda = manoIzquierda.localPosition;
					rotacionInicialManoIzquierda = manoIzquierda.localEulerAngles;

					posicionCompararDistanciaManoIzquierda = manoIzquierda.position;

					manoIzquierda.SetParent (padreManoIzquierda);
					manoIzquierda.localPosition = Vector3.zero;
					manoIzquierda.localEulerAngles = Vector3.zero;
					animManoIzquierda.enabled = true;
				}
				// When steering comes from controller rotation, the other hand starts on the
				// wheel: its pose is saved for Update's distance check and the grab flag is
				// raised, telling the player a hand holds the wheel.
				if (Config.giroDetectadoPorRotacionDelMando && manoDerecha) {
					posicionInicalManoDerecha = manoDerecha.localPosition;
					rotacionInicialManoDerecha = manoDerecha.localEulerAngles;
					posicionCompararDistanciaManoDerecha = manoDerecha.position;
					manoAgarrada = true;
					m_playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = true;
				}
			} else {
				limbDerecha.solver.target = sensorMano;
				if (manoDerecha) {
					posicionInicalManoDerecha = manoDerecha.localPosition;
					rotacionInicialManoDerecha = manoDerecha.localEulerAngles;
					posicionCompararDistanciaManoDerecha = manoDerecha.position;

					manoDerecha.SetParent (padreManoDerecha);
					manoDerecha.localPosition = Vector3.zero;
					manoDerecha.localEulerAngles = Vector3.zero;
					animManoDerecha.enabled = true;
				}
				if (Config.giroDetectadoPorRotacionDelMando && manoIzquierda) {
					posicionInicalManoIzquierda = manoIzquierda.localPosition;
					rotacionInicialManoIzquierda = manoIzquierda.localEulerAngles;
					posicionCompararDistanciaManoIzquierda = manoIzquierda.position;
					manoAgarrada = true;
					m_playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = true;
				}
			}
		}


		// With head-only control the right hand is held in its grab pose through its own Animator.
		if (manoDerecha && Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza) {
			manoDerecha.GetComponent<Animator> ().SetBool ("Agarrar", true);
		}

		// On Oculus, sets a fixed rotation on the first child of each hand helper, with one value
		// when no menu manager exists and another when it does.
		if (Config.plataforma == GameManager.PlataformaJuego.Oculus) {
			if (helperManoIzquierda && helperManoIzquierda.GetChild (0)) {
				if (!ManagerMenu.instance) {
					helperManoIzquierda.GetChild (0).localEulerAngles = new Vector3 (-188, 175, -51);
				} else {
					//Calibrado en el lobby de sala
					helperManoIzquierda.GetChild (0).localEulerAngles = new Vector3 (-194.068f, 166.051f, 1.498f);
				}
			}
			if (helperManoDerecha && helperManoDerecha.GetChild (0)) {
				if (!ManagerMenu.instance) {
					helperManoDerecha.GetChild (0).localEulerAngles = new Vector3 (-188, 175, -51);
				} else {
					//Calibrado en el lobby de sala
					helperManoDerecha.GetChild (0).localEulerAngles = new Vector3 (-200.051f, 165.039f, -27.51f);
				}
			}
		}

		// Controller offsets are set only on SteamVR in VR mode.
		if (Config.plataforma == GameManager.PlataformaJuego.SteamVR && !Config.juegoSinVR) {
			SetOffsetSegunMando ();
		}

		// Parameter hashes used by Update's gas branch; gas and volante both start at zero.
		gasHast = Animator.StringToHash ("gas");
		velocidadHash = Animator.StringToHash ("velocidad");
		volanteHash = Animator.StringToHash ("volante");

		miAnimator.SetFloat (gasHast, 0);
		miAnimator.SetFloat (volanteHash, 0);

		// In VR without a GameManager the head IK follows a helper under the camera; the hand limb
		// objects are then disabled and re-enabled one frame apart, so their components run
		// OnDisable and OnEnable.
		if (!Config.juegoSinVR && GameManager.instance == null) {
			limbCabeza.solver.target = player.Find ("Camera (eye)/helper-ik-cabeza");

			yield return null;
			limbDerecha.gameObject.SetActive(false);
			limbIzquierda.gameObject.SetActive(false);

			yield return null;
			limbDerecha.gameObject.SetActive(true);
			limbIzquierda.gameObject.SetActive(true);

		}
		// With LIV active the avatar starts on the "coche" layer; passing inicio keeps this from
		// counting as the first change.
		if (Progreso.PlayerProgreso.instance.tengoLIVActivado) {
			OcultarMostrarDeLaCamaraAlPiloto (false, true);
		}
        
        
    }
    int gasHast;
	int velocidadHash;
	int volanteHash;
	/// <summary>
	/// When true, Update skips the gas branch outside the tutorial.
	/// </summary>
	public bool deMenu;

	/// <summary>
	/// One grab state shared by Start and by both the tracker and the controller-rotation branches
	/// of Update.
	/// </summary>
	bool manoAgarrada;

	void Update(){

		// Grab logic needs m_playerGenerico, which Start sets only after its waits.
		if (enTutorial && m_playerGenerico) {


			// Tracker mode: the primary hand grabs the wheel while its corrected sensor is within
			// 0.2 units of the hand's saved world position. For example, a distance of 0.15 grabs
			// once, later frames at that distance do nothing because manoAgarrada is set, and a
			// distance of 0.25 releases the hand back to its controller.
			if (Config.hayTracker) {

				if (Config.modoZurdo) {
					if (Vector3.Distance (m_playerGenerico.tSensorIzquierdoCorregido.position, posicionCompararDistanciaManoIzquierda) < 0.2f) {
						if (!manoAgarrada) {
							manoAgarrada = true;
							// Grabbing puts the hand under the wheel at its saved local pose,
							// points its IK at the hand itself and turns off its animator, so the
							// wheel carries it.
							manoIzquierda.SetParent (tVolante);
							manoIzquierda.localPosition = posicionInicalManoIzquierda;
							manoIzquierda.localEulerAngles = rotacionInicialManoIzquierda;

							limbIzquierda.solver.target = manoIzquierda;
							animManoIzquierda.enabled = false;
						}
					} else {
						if (manoAgarrada) {
							manoAgarrada = false;
							// Release undoes the grab: the hand goes back under its parent at zero
							// offset, its animator turns on and its IK follows the corrected
							// sensor again.
							manoIzquierda.SetParent (padreManoIzquierda);
							manoIzquierda.localPosition = Vector3.zero;
							manoIzquierda.localEulerAngles = Vector3.zero;
							animManoIzquierda.enabled = true;
							limbIzquierda.solver.target = m_playerGenerico.tSensorIzquierdoCorregido;
						}
					}
				} else {
					if (Vector3.Distance (m_playerGenerico.tSensorDerechoCorregido.position, posicionCompararDistanciaManoDerecha) < 0.2f) {
						if (!manoAgarrada) {
							manoAgarrada = true;
							manoDerecha.SetParent (tVolante);
							manoDerecha.localPosition = posicionInicalManoDerecha;
							manoDerecha.localEulerAngles = rotacionInicialManoDerecha;

							limbDerecha.solver.target = manoDerecha;
							animManoDerecha.enabled = false;
						}
					} else {
						if (manoAgarrada) {
							manoAgarrada = false;
							manoDerecha.SetParent (padreManoDerecha);
							manoDerecha.localPosition = Vector3.zero;
							manoDerecha.localEulerAngles = Vector3.zero;
							animManoDerecha.enabled = true;
							limbDerecha.solver.target = m_playerGenerico.tSensorDerechoCorregido;
						}
					}
				}
			}

			// Controller-rotation mode uses the other hand under the same 0.2 unit rule, and also
			// tells the player whether that hand holds the wheel.
			if (Config.giroDetectadoPorRotacionDelMando) {

				if (Config.modoZurdo) {
					if (Vector3.Distance (m_playerGenerico.tSensorDerechoCorregido.position, posicionCompararDistanciaManoDerecha) < 0.2f) {
						if (!manoAgarrada) {
							manoAgarrada = true;
							manoDerecha.SetParent (tVolante);
							manoDerecha.localPosition = posicionInicalManoDerecha;
							manoDerecha.localEulerAngles = rotacionInicialManoDerecha;

							limbDerecha.solver.target = manoDerecha;
							animManoDerecha.enabled = false;

							// On each grab, the B_MANO child is reset to zero position and a
							// rotation of (0, 0, -90), that is -90 degrees about Z.
							Transform manoQueMarieneLosVectores = manoDerecha.Find ("B_MANO");
							manoQueMarieneLosVectores.localPosition = Vector3.zero;
							manoQueMarieneLosVectores.localEulerAngles = Vector3.forward * -90;
							m_playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = true;
						}
					} else {
						if (manoAgarrada) {
							manoAgarrada = false;
							manoDerecha.SetParent (padreManoDerecha);
							manoDerecha.localPosition = Vector3.zero;
							manoDerecha.localEulerAngles = Vector3.zero;
							animManoDerecha.enabled = true;
							limbDerecha.solver.target = m_playerGenerico.tSensorDerechoCorregido;
							m_playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = false;
						}
					}
				} else {
					if (Vector3.Distance (m_playerGenerico.tSensorIzquierdoCorregido.position, posicionCompararDistanciaManoIzquierda) < 0.2f) {
						if (!manoAgarrada) {
							manoAgarrada = true;
							manoIzquierda.SetParent (tVolante);
							manoIzquierda.localPosition = posicionInicalManoIzquierda;
							manoIzquierda.localEulerAngles = rotacionInicialManoIzquierda;

							limbIzquierda.solver.target = manoIzquierda;
							animManoIzquierda.enabled = false;

							Transform manoQueMarieneLosVectores = manoIzquierda.Find ("B_MANO");
							manoQueMarieneLosVectores.localPosition = Vector3.zero;
							manoQueMarieneLosVectores.localEulerAngles = Vector3.forward * -90;
							m_playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = true;
						}
					} else {
						if (manoAgarrada) {
							manoAgarrada = false;
							manoIzquierda.SetParent (padreManoIzquierda);
							manoIzquierda.localPosition = Vector3.zero;
							manoIzquierda.localEulerAngles = Vector3.zero;
							animManoIzquierda.enabled = true;
							limbIzquierda.solver.target = m_playerGenerico.tSensorIzquierdoCorregido;
							m_playerGenerico.manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR = false;
						}
					}
				}

            }
		}

		// Tutorial helpers copy their controller's rotation every frame; the other hand's helper
		// follows only while that hand is off the wheel.
		if (enTutorial && sensorMano) {
			if (Config.modoZurdo) {
				helperManoIzquierda.rotation = sensorMano.rotation;
				if (Config.giroDetectadoPorRotacionDelMando && !manoAgarrada && sensorManoContraria) {
					helperManoDerecha.rotation = sensorManoContraria.rotation;
				}
			} else {
				// With keyboard menu input, the right hand's Trigger parameter mirrors the right
				// trigger value.
				if(Config.inputMenu == Config.InputEnMenu.Teclas){animManoDerecha.SetFloat ("Trigger", AccionesJugador.instance.triggerDcho);}
				helperManoDerecha.rotation = sensorMano.rotation;
				if (Config.giroDetectadoPorRotacionDelMando && !manoAgarrada && sensorManoContraria) {
					helperManoIzquierda.rotation = sensorManoContraria.rotation;
				}
			}
		} else if (!deMenu) {
			// The target is half of gas minus brake: gas 1 with brake 0 gives 0.5, and brake alone
			// gives -0.5. Lerp with t = deltaTime * 19 closes about 32% of the gap per frame at 60
			// fps, so 0 toward 0.5 reaches about 0.16 after one frame. Since Lerp clamps t to 1,
			// frames longer than about 0.053 seconds jump straight to the target.
			gasDeseado = 0.5f * (AccionesJugador.instance.gas - AccionesJugador.instance.freno);
			gasActual = Mathf.Lerp (gasActual, gasDeseado, Time.deltaTime * 19);
			miAnimator.SetFloat (gasHast, gasActual);

			miAnimator.SetFloat (volanteHash, 0);
		}

		// M toggles the layer: passing pilotoMostradoLIV as the action flips it, so each press
		// moves the avatar to the other layer.
		if (Input.GetKeyDown (KeyCode.M) && PlayerProgreso.instance.tengoLIVActivado) {
			OcultarMostrarDeLaCamaraAlPiloto (pilotoMostradoLIV);
		}

	}

	/// <summary>
	/// Waits the shared 0.1 second espera and then copies the animator state; it has to be run with
	/// StartCoroutine.
	/// </summary>
	public IEnumerator ActualizarAnimator(){
		yield return espera;
		FuerzoActualizarAnimator ();
	}

	/// <summary>
	/// Mirrors the pose bools of GameManager's player pilot configuration onto this animator, so
	/// GameManager.instance must exist. With sinMartillo or while paused, every hammer motion bool
	/// is cleared and PoseMartillo reflects only whether the powerup in hand is a hammer type;
	/// otherwise all hammer bools are copied as they are.
	/// </summary>
	public void FuerzoActualizarAnimator(bool sinMartillo = false)
	{
		miAnimator.SetBool ("Beber", GameManager.instance.configKartJugador.piloto.animacionesPiloto.beberBool);
		miAnimator.SetBool ("Coger", GameManager.instance.configKartJugador.piloto.animacionesPiloto.cogerBool);
		miAnimator.SetBool ("CogerArriba", GameManager.instance.configKartJugador.piloto.animacionesPiloto.CogerArribaBool);
		miAnimator.SetBool ("LanzarAdelante", GameManager.instance.configKartJugador.piloto.animacionesPiloto.LanzarAdelanteBool);
		miAnimator.SetBool ("LanzarDcha", GameManager.instance.configKartJugador.piloto.animacionesPiloto.LanzarDchaBool);
		miAnimator.SetBool ("LanzarIzda", GameManager.instance.configKartJugador.piloto.animacionesPiloto.LanzarIzdaBool);
		miAnimator.SetBool ("LanzarAtras", GameManager.instance.configKartJugador.piloto.animacionesPiloto.LanzarAtrasBool);

		if (sinMartillo || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause) {
			miAnimator.SetBool ("MartilloAdelante", false);
			miAnimator.SetBool ("MartilloFijo", false);
			miAnimator.SetBool ("MartilloDcha", false);
			miAnimator.SetBool ("MartilloIzda", false);
			miAnimator.SetBool ("MartilloArriba", false);
			miAnimator.SetBool ("MartilloAtras", false);
			if (Powerup.PowerupDelTipoMartillo (GameManager.instance.movimientoManos.PowerupActualEnMano)) {
                miAnimator.SetBool("PoseMartillo", true);
			} else {
				miAnimator.SetBool ("PoseMartillo", false);
			}
		} else {
			miAnimator.SetBool ("MartilloAdelante", GameManager.instance.configKartJugador.piloto.animacionesPiloto.MartilloAdelanteBool);
			miAnimator.SetBool ("MartilloFijo", GameManager.instance.configKartJugador.piloto.animacionesPiloto.MartilloFijoBool);
			miAnimator.SetBool ("MartilloDcha", GameManager.instance.configKartJugador.piloto.animacionesPiloto.MartilloDchaBool);
			miAnimator.SetBool ("MartilloIzda", GameManager.instance.configKartJugador.piloto.animacionesPiloto.MartilloIzdaBool);
			miAnimator.SetBool ("MartilloArriba", GameManager.instance.configKartJugador.piloto.animacionesPiloto.MartilloArribaBool);
			miAnimator.SetBool ("MartilloAtras", GameManager.instance.configKartJugador.piloto.animacionesPiloto.MartilloAtrasBool);
			miAnimator.SetBool ("PoseMartillo", GameManager.instance.configKartJugador.piloto.animacionesPiloto.PoseMartilloBool);
		}
			
		miAnimator.SetBool ("PoseLanzamisiles", GameManager.instance.configKartJugador.piloto.animacionesPiloto.PoseLanzamisilesBool);
		// The BrazoLenvantado float is read from the configured pilot's live Animator rather than
		// from its bools.
		miAnimator.SetFloat ("BrazoLenvantado", GameManager.instance.configKartJugador.piloto.miAnimator.GetFloat("BrazoLenvantado"));
	}

	/// <summary>
	/// One wait object, reused by ActualizarAnimator on every call.
	/// </summary>
	WaitForSeconds espera = WaitsForCorutines.dameEspera (0.1f);

	//Saca o mete al piloto de la camara (Piloto oculto)
	public void OcultarMostrarDeLaCamaraAlPiloto(bool accion, bool inicio = false){
		if (accion) {

			Utils.SetLayerRecursively (gameObject, LayerMask.NameToLayer ("sala"));
			pilotoMostradoLIV = !accion;
		} else {
			Utils.SetLayerRecursively (gameObject, LayerMask.NameToLayer ("coche"));
			pilotoMostradoLIV = !accion;
			if (!inicio) {
				cambiadoPorPrimeraVez = true;
			}
		}
	}
}

/*
 * Turns SteamVR controller and tracker input, Rewired devices, wheel and rudder input into the
 * per-frame action fields of the AccionesJugador singleton for a kart driver, and drives
 * controller vibration. Start either blacks out the head camera for play without VR or starts the
 * EsperarMandos coroutine. That coroutine polls the rig's child objects until it can wrap them in
 * MandoVive readers and set the loaded flags. Update then picks one handler by control type,
 * headset sensor type and input configuration. It also fades a vignette with the kart's spin and
 * can steer from controller roll. Smoothing state such as giroDeseado and ultimoValorFreno carries
 * over between frames, and the vibration methods share one coroutine handle.
 */
using System.Collections;
using UnityEngine;
using Valve.VR;
using Rewired;
public class PlayerSteamVR : PlayerGenerico
{
	/// <summary>
	/// Headset family. It stays desconocido in the no-VR path, becomes vive by default in VR, and
	/// is overridden to wmr or oculus from the tracking system name; cosmos is never assigned in
	/// Start. UpdateControlesConDosManos reads it to choose which button opens the menu.
	/// </summary>
	private enum GafasVR { vive, cosmos, oculus, wmr, desconocido};
	private GafasVR misGafasVR = GafasVR.desconocido;

	public float velocidadRespuestaGiroConFlechas = 10f;
	/// <summary>
	/// Multiplier on Time.deltaTime when brake values are lerped toward their target. With 10 at 60
	/// fps the factor is about 0.17, so a held brake reaches about 0.17, then 0.31, then 0.43 over
	/// three frames.
	/// </summary>
	public float velocidadRespuestaGasFrenoConFlechas = 10f;

	/// <summary>
	/// Device indices copied from the SteamVR_TrackedObject children; -1 means no device is
	/// assigned yet, and EsperarMandos skips a slot in that case.
	/// </summary>
	int indexDerecha;
	int indexIzquierda;
	int indexTracker;

	/// <summary>
	/// Set by EsperarMandos once the matching MandoVive wrapper exists. The per-frame handlers test
	/// these flags before touching the wrappers, because Update starts running before the polling
	/// finishes.
	/// </summary>
	bool mandoTrackerCargado = false;
	bool mandoDerechoCargado = false;
	bool mandoIzquierdoCargado = false;

	/// <summary>
	/// Button and velocity readers for each device. In left-handed mode EsperarMandos stores them
	/// swapped, so mandoDerecho holds the physical left controller.
	/// </summary>
	MandoVive mandoDerecho;
	MandoVive mandoIzquierdo;
	MandoVive tracker;

	/// <summary>
	/// Becomes true when a device flagged as a tracker is bound. It also ends the EsperarMandos
	/// loop, and if it is already true when that coroutine starts, no polling happens at all.
	/// </summary>
	public bool hayTracker = false;

	/// <summary>
	/// Static offsets shared by every instance and applied to the tracker's "offset" child. The
	/// Menu pair is used when there is no GameManager or in the tutorial; the Juego pair is used in
	/// a race.
	/// </summary>
	public static Vector3 posicionOffsetMenuTracker;
	public static Vector3 rotacionOffsetMenuTracker;

	public static Vector3 posicionOffsetJuegoTracker;
	public static Vector3 rotacionOffsetJuegoTracker;

	/// <summary>
	/// Last smoothed brake value, used as the starting point of the next frame's lerp so the brake
	/// ramps up and down instead of jumping between 0 and 1.
	/// </summary>
	float ultimoValorFreno;

	/// <summary>
	/// Full-screen vignette. It is destroyed when playing without VR and detached from this rig in
	/// VR; Update shows it and sets its opacity.
	/// </summary>
	public GameObject vignette;
	public MeshRenderer meshVignette;

	private ControladorRudder controladorRudder;

	/// <summary>
	/// Cached 0.01 s wait reused on every polling pass of EsperarMandos, so no new WaitForSeconds
	/// is allocated each time.
	/// </summary>
	private WaitForSeconds esperaEsperarMandos = WaitsForCorutines.dameEspera(0.01f);
	private WaitForSeconds esperaCamara = WaitsForCorutines.dameEspera(0.2f);

	/// <summary>
	/// Index of the Rewired player. Start fetches that player, and several input methods fetch it
	/// again each call.
	/// </summary>
	[SerializeField]
	int playerId = 0; 
	private Rewired.Player player; // The Rewired Player
	
	/// <summary>
	/// True when an object named ControladorSofa exists in the scene. In that case EsperarMandos
	/// leaves the tracker offset transform where it is and does not apply the static offsets.
	/// </summary>
	bool estoyEnSofa = false;

	/// <summary>
	/// Exact names of the child objects that Start and EsperarMandos look up with transform.Find.
	/// If a child is renamed, Start's GetComponent calls fail.
	/// </summary>
	const string kNombreMandoDerecho = "Controller (right)";
	const string kNombreMandoIzdo = "Controller (left)";
	const string kNombreMandoTracker = "Controller (Tracker)";

	/// <summary>
	/// Tracked-object components cached in Start. The tracker handler, the index repair and the
	/// haptic pulses all read and write these.
	/// </summary>
	SteamVR_TrackedObject trackedObjDerecha;
	SteamVR_TrackedObject trackedObjIzquierda;
	SteamVR_TrackedObject trackedObjTracker;

	/// <summary>
	/// Runs as a coroutine. Without VR it removes the vignette and forces head-only controls. In
	/// the tutorial it stops there, before the camera blackout, the rudder lookup and the Rewired
	/// player fetch at the end. In VR it caches the tracked objects, detects the headset and starts
	/// controller polling.
	/// </summary>
	IEnumerator Start()
	{		
		if (Config.juegoSinVR)
		{
			if(vignette)
				Destroy(vignette);

			tipoControlesVR = TipoControlesVR.soloCabeza;

			if (GameManager.instance && GameManager.instance.esTutorial)
				yield break;

			// Blacks out the head camera: it renders no layers and clears to black. Then the
			// "Camera (head)" child is deactivated.
			tCabeza.GetComponent<FlareLayer>().enabled = false;
			Camera miCam = tCabeza.GetComponent<Camera>();
			miCam.cullingMask = LayerMask.GetMask("Nothing");
			miCam.clearFlags = CameraClearFlags.Color;
			miCam.backgroundColor = Color.black;

			transform.Find("Camera (head)").gameObject.SetActive(false);

			// Delays everything after the if/else, the rudder lookup and the Rewired fetch, by two
			// seconds on the no-VR path.
			yield return WaitsForCorutines.dameEspera(2);


		}
		else
		{
			estoyEnSofa = GameObject.Find("ControladorSofa") ? true : false;
			// These Find calls need the three named children to exist; a missing one throws here.
			trackedObjDerecha = transform.Find(kNombreMandoDerecho).GetComponent<SteamVR_TrackedObject>();
			trackedObjIzquierda = transform.Find(kNombreMandoIzdo).GetComponent<SteamVR_TrackedObject>();
			trackedObjTracker = transform.Find(kNombreMandoTracker).GetComponent<SteamVR_TrackedObject>();

			// SetParent(null) keeps the vignette's world pose, but it no longer moves with this
			// rig.
			vignette.transform.SetParent(null);

			tipoControlesVR = Config.tipoControl;

			// The default is vive; a tracking system name of "holographic" maps to wmr and
			// "oculus" maps to oculus. Any other name stays vive.
			misGafasVR = GafasVR.vive;

			if (SteamVR.instance.hmd_TrackingSystemName == "holographic")
			{
				misGafasVR = GafasVR.wmr;
			}

			if (SteamVR.instance.hmd_TrackingSystemName == "oculus")
			{
				misGafasVR = GafasVR.oculus;
			}


			// The polling runs alongside Update. Until the flags are set, the handlers skip the
			// controller blocks.
			StartCoroutine(EsperarMandos());
		}

		if (Config.configInput == Config.ConfigsInput.Rudder)
		{
			// The rudder controller is looked up only for the Rudder input configuration.
			// UpdateRudder returns early while it is null.
			controladorRudder = transform.Find("RudderController").GetComponent<ControladorRudder>();
		}

		player = Rewired.ReInput.players.GetPlayer(playerId);
	}

	/// <summary>
	/// Device handle for the headset, built from SteamVR's fixed HMD index.
	/// </summary>
	private SteamVR_Controller.Device headset
	{
		get { return SteamVR_Controller.Input((int)SteamVR_TrackedObject.EIndex.Hmd); }
	}

	// Update is called once per frame
	void Update()
	{
		// Every handler writes into this singleton, so the frame does nothing until it exists.
		if (!AccionesJugador.instance)
		{
			return;
		}

		// Picks exactly one input handler. Two-hand and head-only modes each have one handler. In
		// one-hand mode the sensor type chooses a headset-specific handler, but when a tracker
		// wrapper exists and the input configuration is VolanteSensor or SensorTeclado, the
		// tracker handler is used instead. The default branch covers Oculus and any unlisted
		// sensor type.
		switch (tipoControlesVR)
		{
			case TipoControlesVR.dosManos:
				UpdateControlesConDosManos();
				break;
			case TipoControlesVR.unaMano:
			switch (InputManager.instance.dispositivo.tipoDeSensor)
			{
				
				case InputManager.TipoSensores.wmr:
					if (tracker != null)
					{
							if (Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado)
							{
								UpdateControlesConUnaManoTracker();
							}
							else
							{
								UpdateControlesConUnaManoWMR();
							}
					}
					else
					{
						UpdateControlesConUnaManoWMR();						
					}

					break;

				case InputManager.TipoSensores.index:
							if (tracker != null)
							{
								if (Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado )
								{
									UpdateControlesConUnaManoTracker();
								}
								else
								{
									UpdateControlesConUnaManoIndex(); 
								}
							}
							else
							{
								UpdateControlesConUnaManoIndex(); 
							}

							break;

						case InputManager.TipoSensores.vive:
							if (tracker != null)
							{
								if (Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado )
								{
									UpdateControlesConUnaManoTracker();
								}
								else
								{
									UpdateControlesConUnaManoVive(); 
								}
							}
							else
							{
								UpdateControlesConUnaManoVive(); 
							}
							break;
						case InputManager.TipoSensores.cosmos:
							if (tracker != null)
							{
								if (Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado )
								{
									UpdateControlesConUnaManoTracker();
								}
								else
								{
									UpdateControlesConUnaManoCosmos(); 
								}
							}
							else
							{
								UpdateControlesConUnaManoCosmos(); 
							}
							break;
						default:
							if (tracker != null)
							{

								if (Config.configInput == Config.ConfigsInput.VolanteSensor || Config.configInput == Config.ConfigsInput.SensorTeclado)
								{
									UpdateControlesConUnaManoTracker();
								}
								else
								{
									UpdateControlesConUnaManoOculus(); 
								}
							}
							else
							{
								UpdateControlesConUnaManoOculus();
							}
							break;
					}
				break; 
			case TipoControlesVR.soloCabeza:
				UpdateControlesSoloCabeza();
				break;
		}

		// Runs after the mode handler, so a nonzero launch stick or D-pad can turn lanzarPowerup
		// back on after a handler cleared it. It is skipped when playing with a wheel.
		if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Volante)
		{
			UpdateBotonesLanzar();
		}

		// The vignette only shows in first person with the effect enabled and a player kart
		// present. Opacity is (w - 0.5) / 2 clamped to 0..1, where w is the kart's angular speed:
		// w = 1.5 gives 0.5, and w of 2.5 or more gives 1. The change goes into the shared
		// material, so every renderer using it changes too.
		if (vignette && Config.efectoVignette && GameManager.instance && GameManager.instance.configKartJugador && GameManager.instance.tipoCamara == GameManager.TipoCamara.primeraPersona)
		{
			if (GameManager.instance.configKartJugador.miRigidBody.angularVelocity.magnitude > 0.5f)
			{
				if (!vignette.activeInHierarchy)
				{
					vignette.SetActive(true);
				}

				Color colorMeshVignette = meshVignette.sharedMaterial.color;
				colorMeshVignette.a = Mathf.Clamp(((GameManager.instance.configKartJugador.miRigidBody.angularVelocity.magnitude - 0.5f) / 2), 0f, 1f);
				meshVignette.sharedMaterial.color = colorMeshVignette;
			}
			else
			{
				if (vignette.activeInHierarchy)
				{
					vignette.SetActive(false);
				}
			}
		}
		else
		{
			// When any condition fails, the vignette is hidden so it does not stay on screen after
			// leaving first person.
			if (vignette && vignette.activeInHierarchy)
				vignette.SetActive(false);
		}

		// Steering from controller roll. The code reads the local z angle of the parent of the
		// corrected sensor: the right one minus 30 in left-handed mode, otherwise the left one
		// plus 30. The angle is wrapped into -180..180, clamped to ±70 and scaled to ±1 with the
		// sign flipped. For example, z = 20 gives 50, and -50 / 70 is about -0.71. giroHorizontal
		// then eases toward that value at a rate of deltaTime * 6.
		if (Config.giroDetectadoPorRotacionDelMando && manoAgarradaAlVolanteParaGirarConLaRotacionDelMandoVR)
		{
			float estabaEnGiroMando = Config.modoZurdo ? tSensorDerechoCorregido.parent.localEulerAngles.z - 30 : tSensorIzquierdoCorregido.parent.localEulerAngles.z + 30;

			// localEulerAngles lies in 0..360, so after the ±30 shift the value can pass 180. For
			// example, 350 + 30 = 380 wraps to 20.
			if (estabaEnGiroMando > 180)
			{
				estabaEnGiroMando -= 360;
			}
			else if (estabaEnGiroMando < -180)
			{
				estabaEnGiroMando += 360;
			}

			giroMando = -Mathf.Clamp(estabaEnGiroMando, -70, 70) / 70;

			AccionesJugador.instance.giroHorizontal = Mathf.Lerp(AccionesJugador.instance.giroHorizontal, giroMando, Time.deltaTime * 6f);

		}
	}

	/// <summary>
	/// Polls every 0.01 s until the right, left and tracker flags are all set or a tracker has been
	/// found. On each pass it checks the three named children. A child is accepted only when its
	/// index is not -1 and equals the index of the matching slot on SteamVR_ControllerManager:
	/// right, left or objects[2]. A slot whose device reports isTracker becomes the tracker;
	/// otherwise it becomes a hand controller.
	/// </summary>
	IEnumerator EsperarMandos()
	{
		while ((!mandoDerechoCargado || !mandoIzquierdoCargado || !mandoTrackerCargado) && !hayTracker)
		{
			yield return esperaEsperarMandos;

			if (transform.Find(kNombreMandoDerecho) != null)
			{
				SteamVR_TrackedObject trackedObj = transform.Find(kNombreMandoDerecho).GetComponent<SteamVR_TrackedObject>();
				indexDerecha = (int)(transform.Find(kNombreMandoDerecho).GetComponent<SteamVR_TrackedObject>().index);

				// The child's index must agree with the one the controller manager currently
				// assigns to its right slot. Otherwise the pass is skipped and the check runs
				// again 0.01 s later.
				if (indexDerecha != -1 && indexDerecha == (int)this.GetComponent<SteamVR_ControllerManager>().right.GetComponent<SteamVR_TrackedObject>().index)
				{
					// A tracker in a hand slot becomes the tracker wrapper. Its "offset" child
					// becomes the corrected sensor for the right hand, or for the left hand in
					// left-handed mode, and it receives the static offsets unless playing from the
					// sofa.
					if (trackedObj.isTracker)
					{
						tracker = new MandoVive(false, indexDerecha);
						mandoTrackerCargado = true;
						hayTracker = true;

						if (!Config.modoZurdo)
						{
							tSensorDerechoCorregido = transform.Find("Controller (right)/offset");

							if (!estoyEnSofa)
							{

								// In a race outside the tutorial, the game offsets are applied and
								// the corrected sensor is published to GameManager. Otherwise the
								// menu offsets are applied and nothing is published.
								if (GameManager.instance && !GameManager.instance.esTutorial)
								{
									tSensorDerechoCorregido.localPosition = posicionOffsetJuegoTracker;
									tSensorDerechoCorregido.localEulerAngles = rotacionOffsetJuegoTracker;
									GameManager.instance.tSensorCorregidoManoDcha = tSensorDerechoCorregido;
								}
								else
								{
									tSensorDerechoCorregido.localPosition = posicionOffsetMenuTracker;
									tSensorDerechoCorregido.localEulerAngles = rotacionOffsetMenuTracker;
								}
							}
						}
						else
						{
							tSensorIzquierdoCorregido = transform.Find("Controller (right)/offset");
							if (!estoyEnSofa)
							{
								if (GameManager.instance && !GameManager.instance.esTutorial)
								{
									tSensorIzquierdoCorregido.localPosition = posicionOffsetJuegoTracker;
									tSensorIzquierdoCorregido.localEulerAngles = rotacionOffsetJuegoTracker;
									// In left-handed mode this same GameManager field receives the
									// left corrected sensor.
									GameManager.instance.tSensorCorregidoManoDcha = tSensorIzquierdoCorregido;
								}
								else
								{
									tSensorIzquierdoCorregido.localPosition = posicionOffsetMenuTracker;
									tSensorIzquierdoCorregido.localEulerAngles = rotacionOffsetMenuTracker;
								}
							}

						}

					}
					else
					{
						// A regular controller becomes mandoDerecho, or mandoIzquierdo in
						// left-handed mode, which gives the hand swap that the handlers rely on.
						if (!Config.modoZurdo)
						{
							mandoDerecho = new MandoVive(false, indexDerecha);
							mandoDerechoCargado = true;
						}
						else
						{
							mandoIzquierdo = new MandoVive(false, indexDerecha);
							mandoIzquierdoCargado = true;
						}
					}
				}

			}
			if (transform.Find(kNombreMandoIzdo) != null)
			{
				// Same check as the right slot, against the manager's left slot. A plain
				// controller here fills mandoIzquierdo, or mandoDerecho when left-handed.
				indexIzquierda = (int)(transform.Find(kNombreMandoIzdo).GetComponent<SteamVR_TrackedObject>().index);
				SteamVR_TrackedObject trackedObj = transform.Find(kNombreMandoIzdo).GetComponent<SteamVR_TrackedObject>();

				if (indexIzquierda != -1 && indexIzquierda == (int)this.GetComponent<SteamVR_ControllerManager>().left.GetComponent<SteamVR_TrackedObject>().index)
				{
					if (trackedObj.isTracker)
					{
						tracker = new MandoVive(false, indexIzquierda);
						mandoTrackerCargado = true;
						hayTracker = true;

						if (!Config.modoZurdo)
						{
							tSensorDerechoCorregido = transform.Find("Controller (left)/offset");
							if (!estoyEnSofa)
							{
								if (GameManager.instance && !GameManager.instance.esTutorial)
								{
									tSensorDerechoCorregido.localPosition = posicionOffsetJuegoTracker;
									tSensorDerechoCorregido.localEulerAngles = rotacionOffsetJuegoTracker;
									GameManager.instance.tSensorCorregidoManoDcha = tSensorDerechoCorregido;
								}
								else
								{
									tSensorDerechoCorregido.localPosition = posicionOffsetMenuTracker;
									tSensorDerechoCorregido.localEulerAngles = rotacionOffsetMenuTracker;
								}
							}
						}
						else
						{
							tSensorIzquierdoCorregido = transform.Find("Controller (left)/offset");
							if (!estoyEnSofa)
							{

								if (GameManager.instance && !GameManager.instance.esTutorial)
								{
									tSensorIzquierdoCorregido.localPosition = posicionOffsetJuegoTracker;
									tSensorIzquierdoCorregido.localEulerAngles = rotacionOffsetJuegoTracker;
									GameManager.instance.tSensorCorregidoManoDcha = tSensorIzquierdoCorregido;
								}
								else
								{
									tSensorIzquierdoCorregido.localPosition = posicionOffsetMenuTracker;
									tSensorIzquierdoCorregido.localEulerAngles = rotacionOffsetMenuTracker;
								}
							}
						}
					}
					else
					{
						if (!Config.modoZurdo)
						{
							mandoIzquierdo = new MandoVive(false, indexIzquierda);
							mandoIzquierdoCargado = true;
						}
						else
						{
							mandoDerecho = new MandoVive(false, indexIzquierda);
							mandoDerechoCargado = true;
						}
					}
				}
			}
			// The dedicated tracker child is considered only when the configuration says a tracker
			// is present, and it must match objects[2] on the controller manager.
			if (transform.Find(kNombreMandoTracker) != null && Config.hayTracker)
			{
				indexTracker = (int)(transform.Find(kNombreMandoTracker).GetComponent<SteamVR_TrackedObject>().index);
				SteamVR_TrackedObject trackedObj = transform.Find(kNombreMandoTracker).GetComponent<SteamVR_TrackedObject>();

				if (indexTracker != -1 && indexTracker == (int)this.GetComponent<SteamVR_ControllerManager>().objects[2].GetComponent<SteamVR_TrackedObject>().index)
				{
					if (trackedObj.isTracker)
					{
						tracker = new MandoVive(false, indexTracker);
						mandoTrackerCargado = true;
						hayTracker = true;

						if (!Config.modoZurdo)
						{
							tSensorDerechoCorregido = transform.Find("Controller (Tracker)/offset");

							if (!estoyEnSofa)
							{
								if (GameManager.instance && !GameManager.instance.esTutorial)
								{
									tSensorDerechoCorregido.localPosition = posicionOffsetJuegoTracker;
									tSensorDerechoCorregido.localEulerAngles = rotacionOffsetJuegoTracker;
									GameManager.instance.tSensorCorregidoManoDcha = tSensorDerechoCorregido;
								}
								else
								{
									tSensorDerechoCorregido.localPosition = posicionOffsetMenuTracker;
									tSensorDerechoCorregido.localEulerAngles = rotacionOffsetMenuTracker;
								}
							}
						}
						else
						{
							tSensorIzquierdoCorregido = transform.Find("Controller (Tracker)/offset");
							if (!estoyEnSofa)
							{
								if (GameManager.instance && !GameManager.instance.esTutorial)
								{
									tSensorIzquierdoCorregido.localPosition = posicionOffsetJuegoTracker;
									tSensorIzquierdoCorregido.localEulerAngles = rotacionOffsetJuegoTracker;
									GameManager.instance.tSensorCorregidoManoDcha = tSensorIzquierdoCorregido;
								}
								else
								{
									tSensorIzquierdoCorregido.localPosition = posicionOffsetMenuTracker;
									tSensorIzquierdoCorregido.localEulerAngles = rotacionOffsetMenuTracker;
								}
							}
						}
					}
					else
					{
						// A non-tracker device in the tracker slot still becomes the tracker
						// wrapper, built with true, and marks the slot loaded. It does not set
						// hayTracker, so polling continues until both hands load.
						tracker = new MandoVive(true, indexTracker);
						mandoTrackerCargado = true;
					}
				}
			}
		}
	}

	//MOVIMIENTOS DE CONTROL

	private void UpdateControlesConDosManos()
	{

		// Two-hand driving. Whichever hand MovimientoManos says is steering supplies gas through
		// its trigger. The other hand's trigger brakes, but only while no power-up is held. The
		// resets at the end override both: with no hand on the wheel, gas and brake are zero, and
		// with no power-up held, launching is off.
		if (mandoDerechoCargado)
		{
			mandoDerecho.LeerBotones();
			AccionesJugador.instance.triggerDcho = mandoDerecho.trigger;
			AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;

			if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.manoDerechaManda)
			{
				Debug.Log("ManoDerecha" + mandoDerecho.trigger);
				AccionesJugador.instance.gas = mandoDerecho.trigger;
			}

			if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.manoIzquierdaManda
					&& GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
			{
				AccionesJugador.instance.freno = mandoDerecho.trigger;
			}

			// Either hand's touchpad release or the V key changes the view. The left block below
			// only fills this flag when it is still false, so a right-hand press is kept.
			AccionesJugador.instance.cambiarVistaUp = mandoDerecho.touchPressUp || Input.GetKeyUp(KeyCode.V);

			if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.derecha)
			{
				AccionesJugador.instance.lanzarPowerup = mandoDerecho.triggerUp;
				AccionesJugador.instance.dispararPowerup = mandoDerecho.triggerDown;
			}
			AccionesJugador.instance.clickEnUIUp = mandoDerecho.triggerUp;
			AccionesJugador.instance.PressEnUIUp = mandoDerecho.triggerPress;

			// On Vive the right application button opens the menu; otherwise the left menu button
			// does. The left block below assigns menu again from its application button, so that
			// value is the one that stands whenever the left controller is loaded.
			if (misGafasVR == GafasVR.vive)
			{
				AccionesJugador.instance.menu = mandoDerecho.botonAplicationPressUp;
			}
			else if (mandoIzquierdoCargado)
			{
				AccionesJugador.instance.menu = mandoIzquierdo.botonMenu;
			}

			AccionesJugador.instance.agarrarPwUpConManoDcha = mandoDerecho.triggerPress;
		}



		if (mandoIzquierdoCargado)
		{
			mandoIzquierdo.LeerBotones();
			AccionesJugador.instance.triggerIzdo = mandoIzquierdo.trigger;
			AccionesJugador.instance.menu = mandoIzquierdo.botonAplicationPress;
			AccionesJugador.instance.velocidadActualManoIzquierda = mandoIzquierdo.velocidadMando;

			if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.manoIzquierdaManda)
			{
				Debug.Log("ManoIzquierda" + mandoIzquierdo.trigger);
				AccionesJugador.instance.gas = mandoIzquierdo.trigger;
			}
			if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.manoDerechaManda
						&& GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
			{
				AccionesJugador.instance.freno = mandoIzquierdo.trigger;
			}
			if (AccionesJugador.instance.cambiarVistaUp == false)
			{
				AccionesJugador.instance.cambiarVistaUp = mandoIzquierdo.touchPressUp || Input.GetKeyUp(KeyCode.V);
			}

			if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.izda)
			{
				AccionesJugador.instance.lanzarPowerup = mandoIzquierdo.triggerUp;
				AccionesJugador.instance.dispararPowerup = mandoIzquierdo.triggerDown;
			}

			if (misGafasVR == GafasVR.vive)
			{
				AccionesJugador.instance.recolocarCamaraUp = mandoIzquierdo.botonAplicationPressUp;
			}
			else
			{
				AccionesJugador.instance.recolocarCamaraUp = mandoIzquierdo.botonAXOculusPressUp;
			}

			// The horn comes from the right controller's BY button, read here inside the left-hand
			// block.
			if (mandoDerechoCargado)
				AccionesJugador.instance.claxon = mandoDerecho.botonBYOculusPressDown;
			AccionesJugador.instance.agarrarPwUpConManoIzda = mandoIzquierdo.triggerPress;
		}

		// These resets run last, so they override anything the triggers wrote above.
		if (GameManager.instance.movimientoManos.estadoConduccionVolanteActual == MovimientoManos.EstadoConduccionVolante.ninguno)
		{
			AccionesJugador.instance.freno = 0;
			AccionesJugador.instance.gas = 0;
		}

		if (GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
		{
			AccionesJugador.instance.lanzarPowerup = false;
			AccionesJugador.instance.dispararPowerup = false;
		}
	}

	/// <summary>
	/// Reads driving and UI actions from Rewired; the player is fetched again on every call.
	/// Steering is smoothed: giroDeseado moves toward the axis by deltaTime * 5 each frame, about
	/// 0.08 of the gap at 60 fps. UI movement is the raw axis times 3. Holding both camera buttons
	/// sets cheat, and lanzarPowerup mirrors the launch button.
	/// </summary>
	private void GasYDireccionConCursores()
	{
		player = Rewired.ReInput.players.GetPlayer(playerId);

		bool controlConMando = Config.configInput == Config.ConfigsInput.Mando;

		AccionesJugador.instance.inputHorizontal = player.GetAxis("Giro Volante");

		giroDeseado = Mathf.Lerp(giroDeseado, AccionesJugador.instance.inputHorizontal, Time.deltaTime * 5);
		AccionesJugador.instance.giroHorizontal = giroDeseado;

		AccionesJugador.instance.gas = player.GetAxis("Acelerar");
		AccionesJugador.instance.movimientoEnUI.x = player.GetAxisRaw("MovimientoEnUI_X") * 3;
		AccionesJugador.instance.movimientoEnUI.y = player.GetAxisRaw("MovimientoEnUI_Y") * 3;
		if (player.GetButtonDown("Cambiar Camara"))
			AccionesJugador.instance.cambiarVistaUp = true;
		else
			AccionesJugador.instance.cambiarVistaUp = false;
		anteriorV = player.GetAxis("MovimientoEnUI_Y");

		// Without VR, holding the recenter button shows the rear view; in VR, releasing it
		// recenters the camera.
		if (Config.juegoSinVR)
			AccionesJugador.instance.vistaTraseraNoVr = player.GetButton("Recolocar Camara");
		else
			AccionesJugador.instance.recolocarCamaraUp = (player.GetButtonUp("Recolocar Camara"));

		AccionesJugador.instance.claxon = (player.GetButtonUp("Claxon"));
		AccionesJugador.instance.respawn = (player.GetButtonUp("Respawn"));
		AccionesJugador.instance.menu = (player.GetButtonUp("Pause"));
		AccionesJugador.instance.aceptar = (player.GetButtonUp("Aceptar"));
		AccionesJugador.instance.atras = (player.GetButtonUp("Atras"));
		AccionesJugador.instance.cheat = player.GetButton("Cambiar Camara") && player.GetButton("Recolocar Camara");
		AccionesJugador.instance.dispararPowerup = (player.GetButton("Lanzar PowerUp"));
		AccionesJugador.instance.lanzarPowerup = AccionesJugador.instance.dispararPowerup;
		// On a gamepad, the handbrake also engages when both brake and gas are above 0.5. For
		// example, 0.7 and 0.9 give a drift with no separate button press.
		if (controlConMando)
		{
			AccionesJugador.instance.freno = (player.GetAxis("Frenar"));
			AccionesJugador.instance.frenoDeMano = ((AccionesJugador.instance.freno > 0.5f && AccionesJugador.instance.gas > 0.5f) || player.GetButton("Derrape"));

		}
		else
		{
			AccionesJugador.instance.frenoDeMano = player.GetButton("Derrape");
			AccionesJugador.instance.freno = (player.GetAxis("Frenar"));

		}
	}

	/// <summary>
	/// Steering straight from the wheel axis, with no smoothing. The Rewired player is fetched only
	/// if it is still null. Callers run this before ConVolante, which later overwrites
	/// inputHorizontal but not giroHorizontal.
	/// </summary>
	private void conVolanteDireccion()
	{
		if (player == null)
		{
			player = Rewired.ReInput.players.GetPlayer(playerId);
		}


		AccionesJugador.instance.inputHorizontal = player.GetAxis("Giro Volante");

		AccionesJugador.instance.giroHorizontal = AccionesJugador.instance.inputHorizontal;

	}

	/// <summary>
	/// Wheel pedals and buttons. After this runs, inputHorizontal and inputVertical hold the raw UI
	/// axes for menu navigation, while giroHorizontal keeps the wheel steering set just before by
	/// conVolanteDireccion.
	/// </summary>
	private void ConVolante()
	{
		player = Rewired.ReInput.players.GetPlayer(playerId);
		float gas = 0;
		gas = player.GetAxis("Acelerar");
		float freno = player.GetAxis("Frenar");
		AccionesJugador.instance.inputHorizontal = player.GetAxisRaw("MovimientoEnUI_X");
		AccionesJugador.instance.inputVertical = player.GetAxisRaw("MovimientoEnUI_Y");
		AccionesJugador.instance.movimientoEnUI = new Vector2(AccionesJugador.instance.inputHorizontal, AccionesJugador.instance.inputVertical);
		float gasSinFrenoDeMano = gas;
		float frenoSinFrenoDeMano = freno;

		AccionesJugador.instance.gas = gasSinFrenoDeMano;
		AccionesJugador.instance.freno = frenoSinFrenoDeMano;

		AccionesJugador.instance.claxon = (player.GetButtonUp("Claxon"));
		AccionesJugador.instance.respawn = (player.GetButtonUp("Respawn"));
		AccionesJugador.instance.atras = (player.GetButtonUp("Atras"));
		AccionesJugador.instance.aceptar = (player.GetButtonUp("Aceptar"));				

		// In the ArcadeVR monetization mode, pressing the gas pedal to 0.5 or more also counts as
		// accept. For example, gas 0.6 confirms and 0.4 does not.
		if (Config.monetizacion == Config.Monetizacion.ArcadeVR && !AccionesJugador.instance.aceptar)
		{
			AccionesJugador.instance.aceptar = AccionesJugador.instance.gas < 0.5 ? false : true;
		}

		AccionesJugador.instance.cambiarVistaUp = player.GetButtonDown("Cambiar Camara");

		if (Config.juegoSinVR)
			AccionesJugador.instance.vistaTraseraNoVr = player.GetButton("Recolocar Camara");
		else
			AccionesJugador.instance.recolocarCamaraUp = (player.GetButtonUp("Recolocar Camara"));


		AccionesJugador.instance.menu = (player.GetButtonUp("Pause"));
		// Pressing both pedals above 0.5 means handbrake, and the brake is then zeroed. For
		// example, gas 0.8 with brake 0.7 gives handbrake with brake 0.
		AccionesJugador.instance.frenoDeMano = (AccionesJugador.instance.gas > 0.5f && AccionesJugador.instance.freno > 0.5f);

		if (AccionesJugador.instance.frenoDeMano)
		{
			AccionesJugador.instance.freno = 0f;
		}
		AccionesJugador.instance.cheat = player.GetButton("Cambiar Camara") && player.GetButton("Recolocar Camara");
		Lanzar();
	}

	/// <summary>
	/// For each axis, uses whichever of the launch stick and the D-pad has the larger magnitude.
	/// The X readings go into y and the Y readings into x, the same swap Lanzar uses. For example,
	/// stick X 0.2 against D-pad X -1 gives y = -1. Any nonzero direction sets lanzarPowerup, and
	/// this method never clears it.
	/// </summary>
	void UpdateBotonesLanzar()
	{
		auxLectorAxis.y = Mathf.Abs(player.GetAxisRaw("DireccionLanzamiento_X")) > Mathf.Abs(player.GetAxis("Dpat_X")) ? player.GetAxisRaw("DireccionLanzamiento_X") : player.GetAxis("Dpat_X");
		auxLectorAxis.x = Mathf.Abs(player.GetAxisRaw("DireccionLanzamiento_Y")) > Mathf.Abs(player.GetAxis("Dpat_Y")) ? player.GetAxisRaw("DireccionLanzamiento_Y") : player.GetAxis("Dpat_Y");
		AccionesJugador.instance.botonesLanzamiento.direccionStick = auxLectorAxis;
		
		if(auxLectorAxis != Vector2.zero)
			AccionesJugador.instance.lanzarPowerup = true;

	}
	
    /// <summary>
    /// Head-only controls. In VR, the V key changes the view and releasing X recenters. Then either
    /// the wheel path or the Rewired path supplies driving input.
    /// </summary>
    private void UpdateControlesSoloCabeza()
    {

		if (!Config.juegoSinVR)
        {
			AccionesJugador.instance.cambiarVistaUp = Input.GetKeyUp(KeyCode.V);

			if (Config.juegoSinVR)
				AccionesJugador.instance.vistaTraseraNoVr = Input.GetKey(KeyCode.X);
			else
				AccionesJugador.instance.recolocarCamaraUp = Input.GetKeyUp(KeyCode.X); 
		}

		if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Volante)
		{
			conVolanteDireccion();
			ConVolante();
			return;
		}

		GasYDireccionConCursores();		
	}
	
	/// <summary>
	/// Oculus one-hand mode. The one-frame flags are cleared first, so a press from the last frame
	/// does not repeat. The wheel, rudder or Rewired step then writes first. The "if not already
	/// set" lines below add controller presses on top of it instead of replacing it.
	/// </summary>
	private void UpdateControlesConUnaManoOculus()
	{

		AccionesJugador.instance.claxon = false;
		AccionesJugador.instance.respawn = false;
		AccionesJugador.instance.atras = false;
		AccionesJugador.instance.aceptar = false;
		AccionesJugador.instance.cambiarVistaUp = false;
		AccionesJugador.instance.recolocarCamaraUp = false;
		AccionesJugador.instance.frenoDeMano = false;
		AccionesJugador.instance.dispararPowerup = false;
		AccionesJugador.instance.lanzarPowerup = false;
		AccionesJugador.instance.menu = false;

		if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor)
		{
			conVolanteDireccion();
			ConVolante();
		}
		else if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
		{
			UpdateRudder();
		}
		else
		{
			if (!Config.giroDetectadoPorRotacionDelMando)
				GasYDireccionConCursores();				

		}

		// The right controller is read only in the sensor-based, wheel-with-sensor,
		// keyboard-with-sensor and rudder input modes.
		if (mandoDerechoCargado)
		{
			if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.SensorTeclado
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
			{
				mandoDerecho.LeerBotones();

				AccionesJugador.instance.triggerDcho = mandoDerecho.trigger;

				if (!Config.modoZurdo)
				{
					AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;
				}
				else
				{
					AccionesJugador.instance.velocidadActualManoIzquierda = mandoDerecho.velocidadMando;
				}
				// Keeps a launch already requested by the wheel or Rewired step; otherwise the
				// trigger release launches.
				if (!AccionesJugador.instance.lanzarPowerup)
				{
					AccionesJugador.instance.lanzarPowerup = mandoDerecho.triggerUp;
				}

				if (!AccionesJugador.instance.dispararPowerup)
				{
					AccionesJugador.instance.dispararPowerup = mandoDerecho.triggerDown;
				}

				AccionesJugador.instance.PressEnUIUp = mandoDerecho.triggerPress;
				AccionesJugador.instance.clickEnUIUp = mandoDerecho.triggerUp;

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.agarrarPwUpConManoIzda = mandoDerecho.triggerPress;
				}
				else
				{
					AccionesJugador.instance.agarrarPwUpConManoDcha = mandoDerecho.triggerPress;
				}
				if (!AccionesJugador.instance.claxon)
				{
					AccionesJugador.instance.claxon = mandoDerecho.botonAXOculusPressDown;
				}

				if (!AccionesJugador.instance.respawn)
				{
					AccionesJugador.instance.respawn = mandoDerecho.botonBYOculusPressDown;
				}

				AccionesJugador.instance.aceptar = mandoDerecho.triggerUp;
				// Back in menus mirrors respawn, so the BY press serves both.
				AccionesJugador.instance.atras = AccionesJugador.instance.respawn;
				
				Lanzar();
			}
		}

		// Skipped for keyboard and wheel modes, where gas and steering already came from those
		// devices.
		if (mandoIzquierdoCargado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.SensorTeclado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.VolanteSensor)
		{
			mandoIzquierdo.LeerBotones();
			AccionesJugador.instance.triggerIzdo = mandoIzquierdo.trigger;

			if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder)
			{
				// The thumbstick steers only when the earlier step left steering near zero (below
				// 0.05). The stick is doubled and smoothed, so 0.5 aims for 1.0, which is reached
				// over several frames. Left-handed mode reads the right-side axis names.
				if (Mathf.Abs(AccionesJugador.instance.inputHorizontal) < 0.05f)
				{
					if (Config.modoZurdo)
					{
						AccionesJugador.instance.inputHorizontal = Input.GetAxis(InputManager.instance.dispositivo.inputHorDerStr);
					}
					else
					{
						AccionesJugador.instance.inputHorizontal = Input.GetAxis(InputManager.instance.dispositivo.inputHorIzqStr); 
					}

					giroDeseado = Mathf.Lerp(giroDeseado, AccionesJugador.instance.inputHorizontal * 2, Time.deltaTime * 5);
					AccionesJugador.instance.inputHorizontal = giroDeseado;

					if (!Config.giroDetectadoPorRotacionDelMando)
						AccionesJugador.instance.giroHorizontal = giroDeseado;
				}
			}

			// The vertical stick is filled the same way, only when nothing above set it.
			if (Mathf.Abs(AccionesJugador.instance.inputVertical) < 0.05f)
			{
				if (Config.modoZurdo)
				{
					AccionesJugador.instance.inputVertical = Input.GetAxis(InputManager.instance.dispositivo.inputVerDerStr);
				}
				else
				{
					AccionesJugador.instance.inputVertical = Input.GetAxis(InputManager.instance.dispositivo.inputVerIzqStr);
				}
			}

			if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder)
			{
				// The trigger gives gas and the grip gives an all-or-nothing brake target that is
				// eased from last frame's value. && binds tighter than ||, so the handbrake is on
				// for gas above 0.5 with the grip held, or for either Ctrl key.
				AccionesJugador.instance.gas = mandoIzquierdo.trigger;

				float frenoAux = mandoIzquierdo.gripPress ? 1 : 0;

				AccionesJugador.instance.freno = Mathf.Lerp(ultimoValorFreno, frenoAux, Time.deltaTime * velocidadRespuestaGasFrenoConFlechas);
				AccionesJugador.instance.frenoDeMano = (AccionesJugador.instance.gas > 0.5f && frenoAux > 0.5f
							|| Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));

				ultimoValorFreno = AccionesJugador.instance.freno;
			}
			else
			{
				// In rudder mode the rudder supplies gas and steering, so the left trigger only
				// works the handbrake, past 0.5.
				AccionesJugador.instance.frenoDeMano = mandoIzquierdo.trigger > 0.5 ? true : false;
			}
			//recolocar camara
			AccionesJugador.instance.recolocarCamaraUp = mandoIzquierdo.botonBYOculusPressUp;
			//cambiar camara
			AccionesJugador.instance.cambiarVistaUp = mandoIzquierdo.botonAXOculusPressUp;
			if (mandoDerechoCargado)
				AccionesJugador.instance.menu = mandoDerecho.botonMenu;
		}

		// With no power-up in hand, launching is cancelled even if Lanzar set it.
		if (GameManager.instance && GameManager.instance.movimientoManos &&  GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
		{
			AccionesJugador.instance.lanzarPowerup = false;
		}


		// Unity's legacy Respawn button also respawns, after all controller logic, so it cannot be
		// cleared by it.
		if (Input.GetButtonDown("Respawn"))
		{
			AccionesJugador.instance.respawn = true;
		}
	}

	/// <summary>
	/// Vive wand one-hand mode. Only the keyboard mode takes Rewired input here, not the sensor
	/// mode. The right grip sounds the horn and the application button respawns, except in rudder
	/// mode. The touchpad press recenters in sensor modes, but sounds the horn in keyboard and
	/// wheel modes.
	/// </summary>
	private void UpdateControlesConUnaManoVive()
	{
		AccionesJugador.instance.claxon = false;
		AccionesJugador.instance.respawn = false;
		AccionesJugador.instance.atras = false;
		AccionesJugador.instance.aceptar = false;
		AccionesJugador.instance.cambiarVistaUp = false;
		AccionesJugador.instance.recolocarCamaraUp = false;
		AccionesJugador.instance.frenoDeMano = false;
		AccionesJugador.instance.dispararPowerup = false;
		AccionesJugador.instance.lanzarPowerup = false;
		AccionesJugador.instance.menu = false;

		if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor)
		{
			conVolanteDireccion();
			ConVolante();
		}
		else if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
		{
			UpdateRudder();
		}
		else if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.SensorTeclado)
		{
			GasYDireccionConCursores();
		}


		if (mandoDerechoCargado)
		{
			if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.SensorTeclado
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
			{


				mandoDerecho.LeerBotones();

				AccionesJugador.instance.triggerDcho = mandoDerecho.trigger;

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.velocidadActualManoIzquierda = mandoDerecho.velocidadMando;
				}
				else
				{
					AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;
				}

				if (!AccionesJugador.instance.lanzarPowerup)
				{
					AccionesJugador.instance.lanzarPowerup = mandoDerecho.triggerUp;
				}

				if (!AccionesJugador.instance.dispararPowerup)
				{
					AccionesJugador.instance.dispararPowerup = mandoDerecho.triggerDown;
				}

				AccionesJugador.instance.PressEnUIUp = mandoDerecho.triggerPress;
				AccionesJugador.instance.clickEnUIUp = mandoDerecho.triggerUp;

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.agarrarPwUpConManoIzda = mandoDerecho.triggerPress;
				}
				else
				{
					AccionesJugador.instance.agarrarPwUpConManoDcha = mandoDerecho.triggerPress;
				}
				AccionesJugador.instance.aceptar = mandoDerecho.triggerUp;
				if (!AccionesJugador.instance.claxon)
				{
					AccionesJugador.instance.claxon = mandoDerecho.gripPressDown;
				}
				if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder)
				{
					if (!AccionesJugador.instance.respawn)
					{
						AccionesJugador.instance.respawn = mandoDerecho.botonAplicationPressDown;
					}
				}
				if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.SensorTeclado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.VolanteSensor)
				{
					AccionesJugador.instance.recolocarCamaraUp = mandoDerecho.touchPressDown;
				}
				else
				{
					// Keeps a horn already set by the grip; otherwise the touchpad press sounds
					// it.
					AccionesJugador.instance.claxon = AccionesJugador.instance.claxon ? AccionesJugador.instance.claxon :  mandoDerecho.touchPressDown;
				}

				AccionesJugador.instance.atras = AccionesJugador.instance.respawn;
			}

		}

		if (mandoIzquierdoCargado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.SensorTeclado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.VolanteSensor)
		{
			mandoIzquierdo.LeerBotones();

			if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder)
			{
				// Left touchpad driving. Touching the upper half gives full gas, the lower half
				// gives a brake target of 1, and x steers after smoothing. For example, a touch at
				// (0.3, -0.5) gives gas 0, brake easing toward 1 and steering easing toward 0.3.
				AccionesJugador.instance.gas = mandoIzquierdo.posicionTouchTocado.y > 0 ? 1 : 0;
				AccionesJugador.instance.inputHorizontal = mandoIzquierdo.posicionTouchTocado.x;

				giroDeseado = Mathf.Lerp(giroDeseado, AccionesJugador.instance.inputHorizontal, Time.deltaTime * 5);
				AccionesJugador.instance.inputHorizontal = giroDeseado;

				if (!Config.giroDetectadoPorRotacionDelMando)
					AccionesJugador.instance.giroHorizontal = giroDeseado;

				float frenoAux = mandoIzquierdo.posicionTouchTocado.y < 0 ? 1 : 0;

				AccionesJugador.instance.freno = Mathf.Lerp(ultimoValorFreno, frenoAux, Time.deltaTime * velocidadRespuestaGasFrenoConFlechas);
				ultimoValorFreno = AccionesJugador.instance.freno;
			}
			else
			{
				// In rudder mode the left touchpad press respawns instead.
				AccionesJugador.instance.respawn = mandoIzquierdo.touchPressDown;
			}
			// The left trigger works the handbrake, the grip changes the view and the application
			// button opens the menu.
			AccionesJugador.instance.frenoDeMano = mandoIzquierdo.triggerPress;
			AccionesJugador.instance.cambiarVistaUp = mandoIzquierdo.gripPressDown;
			AccionesJugador.instance.menu = mandoIzquierdo.botonAplicationPressDown;
		}
		if (GameManager.instance && GameManager.instance.movimientoManos && GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
		{
			AccionesJugador.instance.lanzarPowerup = false;
		}
	}

	/// <summary>
	/// Windows Mixed Reality one-hand mode, shaped like the Oculus handler. The right grip sounds
	/// the horn, the right touchpad press respawns and the application button opens the menu. On
	/// the left, the application button recenters and the touchpad press changes the view.
	/// </summary>
	private void UpdateControlesConUnaManoWMR()
	{
		AccionesJugador.instance.claxon = false;
		AccionesJugador.instance.respawn = false;
		AccionesJugador.instance.atras = false;
		AccionesJugador.instance.aceptar = false;
		AccionesJugador.instance.cambiarVistaUp = false;
		AccionesJugador.instance.recolocarCamaraUp = false;
		AccionesJugador.instance.frenoDeMano = false;
		AccionesJugador.instance.dispararPowerup = false;
		AccionesJugador.instance.lanzarPowerup = false;
		AccionesJugador.instance.menu = false;

		if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor)
		{
			conVolanteDireccion();
			ConVolante();

		}
		else if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
		{
			UpdateRudder();
		}
		else
		{
			if (!Config.giroDetectadoPorRotacionDelMando)
				GasYDireccionConCursores();
		}


		if (mandoDerechoCargado)
		{
			if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.SensorTeclado
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
			{


				mandoDerecho.LeerBotones();

				AccionesJugador.instance.triggerDcho = mandoDerecho.trigger;

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.velocidadActualManoIzquierda = mandoDerecho.velocidadMando;
				}
				else
				{
					AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;
				}

				if (!AccionesJugador.instance.lanzarPowerup)
				{
					AccionesJugador.instance.lanzarPowerup = mandoDerecho.triggerUp;
				}

				if (!AccionesJugador.instance.dispararPowerup)
				{
					AccionesJugador.instance.dispararPowerup = mandoDerecho.triggerDown;
				}

				AccionesJugador.instance.PressEnUIUp = mandoDerecho.triggerPress;
				AccionesJugador.instance.clickEnUIUp = mandoDerecho.triggerUp;

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.agarrarPwUpConManoIzda = mandoDerecho.triggerPress;
				}
				else
				{
					AccionesJugador.instance.agarrarPwUpConManoDcha = mandoDerecho.triggerPress;
				}
				if (!AccionesJugador.instance.claxon)
				{
					AccionesJugador.instance.claxon = mandoDerecho.gripPressDown;
				}
				if (!AccionesJugador.instance.respawn)
				{
					AccionesJugador.instance.respawn = mandoDerecho.touchPressDown;
				}

				
				AccionesJugador.instance.aceptar = mandoDerecho.triggerUp;
				AccionesJugador.instance.atras = AccionesJugador.instance.respawn;
				AccionesJugador.instance.menu = mandoDerecho.botonAplicationPressDown;

				Lanzar();

			}

		}

		if (mandoIzquierdoCargado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.SensorTeclado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.VolanteSensor)
		{
			mandoIzquierdo.LeerBotones();
			if (Mathf.Abs(AccionesJugador.instance.inputHorizontal) < 0.05f)
			{
				if (Config.modoZurdo)
				{
					AccionesJugador.instance.inputHorizontal = Input.GetAxis(InputManager.instance.dispositivo.inputHorDerStr);
				}
				else
				{
					AccionesJugador.instance.inputHorizontal = Input.GetAxis(InputManager.instance.dispositivo.inputHorIzqStr);
				}


				// The stick is doubled and smoothed as in the Oculus handler, so a 0.25 push
				// targets 0.5.
				giroDeseado = Mathf.Lerp(giroDeseado, AccionesJugador.instance.inputHorizontal * 2, Time.deltaTime * 5);
				AccionesJugador.instance.inputHorizontal = giroDeseado;
				if (!Config.giroDetectadoPorRotacionDelMando)
					AccionesJugador.instance.giroHorizontal = AccionesJugador.instance.inputHorizontal;
			}
			if (Mathf.Abs(AccionesJugador.instance.inputVertical) < 0.05f)
			{
				if (Config.modoZurdo)
				{
					AccionesJugador.instance.inputVertical = Input.GetAxis(InputManager.instance.dispositivo.inputVerDerStr);
				}
				else
				{
					AccionesJugador.instance.inputVertical = Input.GetAxis(InputManager.instance.dispositivo.inputVerIzqStr);
				}
			}

			if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder)
			{
				AccionesJugador.instance.gas = mandoIzquierdo.trigger;

				float frenoAux = mandoIzquierdo.gripPress ? 1 : 0;

				AccionesJugador.instance.freno = Mathf.Lerp(ultimoValorFreno, frenoAux, Time.deltaTime * velocidadRespuestaGasFrenoConFlechas);
				AccionesJugador.instance.frenoDeMano = (AccionesJugador.instance.gas > 0.5f && frenoAux > 0.5f
							|| Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));

				ultimoValorFreno = AccionesJugador.instance.freno;
			}
			else
			{
				AccionesJugador.instance.frenoDeMano = mandoIzquierdo.trigger > 0.5f;
			}
			//recolocar camara
			AccionesJugador.instance.recolocarCamaraUp = mandoIzquierdo.botonAplicationPressDown;
			//cambiar camara
			AccionesJugador.instance.cambiarVistaUp = mandoIzquierdo.touchPressDown;
		}
		if (GameManager.instance && GameManager.instance.movimientoManos && GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
		{
			AccionesJugador.instance.lanzarPowerup = false;
		}


		if (Input.GetButtonDown("Respawn"))
		{
			AccionesJugador.instance.respawn = true;
		}
	}

	/// <summary>
	/// Valve Index one-hand mode. In sensor mode the right trigger is an all-or-nothing brake and
	/// the AX button fires. In the other modes the right grip counts as the trigger and the trigger
	/// fires. Launching copies firing, and a touchpad press near its center changes the view.
	/// </summary>
	private void UpdateControlesConUnaManoIndex()
	{
		AccionesJugador.instance.claxon = false;
		AccionesJugador.instance.respawn = false;
		AccionesJugador.instance.atras = false;
		AccionesJugador.instance.aceptar = false;
		AccionesJugador.instance.cambiarVistaUp = false;
		AccionesJugador.instance.recolocarCamaraUp = false;
		AccionesJugador.instance.frenoDeMano = false;
		AccionesJugador.instance.dispararPowerup = false;
		AccionesJugador.instance.lanzarPowerup = false;
		AccionesJugador.instance.menu = false;

		if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor)
		{
			conVolanteDireccion();
			ConVolante();
		}
		else if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
		{
			UpdateRudder();
		}
		else
		{
			if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Sensores)
				GasYDireccionConCursores();
		}

		if (mandoDerechoCargado)
		{
			if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.SensorTeclado
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
			{
				mandoDerecho.LeerBotones();
				if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores)
				{
					AccionesJugador.instance.triggerDcho = mandoDerecho.trigger;
				}
				else
				{
					// Outside sensor mode, triggerDcho reports the grip as 1 or 0 rather than the
					// analog trigger.
					AccionesJugador.instance.triggerDcho = mandoDerecho.gripPress ? 1 : 0;
				}

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.velocidadActualManoIzquierda = mandoDerecho.velocidadMando;
				}
				else
				{
					AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;
				}

				if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores)
				{
					if (!AccionesJugador.instance.dispararPowerup)
					{
						AccionesJugador.instance.dispararPowerup = mandoDerecho.botonAXIndexPressDown;
					}
				}
				else
				{
					if (!AccionesJugador.instance.dispararPowerup)
					{
						AccionesJugador.instance.dispararPowerup = mandoDerecho.triggerDown;
					}
				}
				


				if (!AccionesJugador.instance.lanzarPowerup)
				{
					AccionesJugador.instance.lanzarPowerup = AccionesJugador.instance.dispararPowerup;
				}

				AccionesJugador.instance.PressEnUIUp = mandoDerecho.triggerPress;
				AccionesJugador.instance.clickEnUIUp = mandoDerecho.triggerUp;

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.agarrarPwUpConManoIzda = mandoDerecho.triggerPress;
				}
				else
				{
					AccionesJugador.instance.agarrarPwUpConManoDcha = mandoDerecho.triggerPress;
				}

				//CLAXON
				if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Sensores)
				{
					if (!AccionesJugador.instance.claxon)
					{
						AccionesJugador.instance.claxon = mandoDerecho.botonAXOculusPressDown;
					}
				}
				//RESPAWN
				if (!AccionesJugador.instance.respawn)
				{
					AccionesJugador.instance.respawn = mandoDerecho.botonBYOculusPressDown;
				}

				AccionesJugador.instance.aceptar = mandoDerecho.triggerUp;
				AccionesJugador.instance.atras = AccionesJugador.instance.respawn;

				if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores)
				{
					// Sensor mode brakes with the right trigger. The left block below eases this
					// value through ultimoValorFreno.
					AccionesJugador.instance.freno = mandoDerecho.triggerPress ? 1 : 0;
				}

				if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores ||
					InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
				{
					// Only touches within 0.4 of the touchpad center count as a view change, so
					// off-center touches used for other input do not trigger it.
					if (mandoDerecho.posicionTouchTocado.magnitude < 0.4f)
					{
						AccionesJugador.instance.cambiarVistaUp = mandoDerecho.touchPressDown;
					}
				}
				
				Lanzar();
			}
		}

		if (mandoIzquierdoCargado)
		{
			mandoIzquierdo.LeerBotones();
			if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.SensorTeclado &&
				InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.VolanteSensor )
			{
				// Shapes steering from the left trackpad. Positive x is boosted by vertical
				// deflection: x + |y| * x * 0.5. Negative x is shifted by -0.5. Zero gives 0. For
				// example, (0.6, 0.4) gives 0.72 and x = -0.2 gives -0.7. inputHorizontal then
				// eases toward the result at deltaTime * 5.
				if (mandoIzquierdo.posicionTouchTocado.x > 0)
				{
					giroDeseado = mandoIzquierdo.posicionTouchTocado.x + (Mathf.Abs(mandoIzquierdo.posicionTouchTocado.y) * mandoIzquierdo.posicionTouchTocado.x * .5f);
				}
				else
				{
					if (mandoIzquierdo.posicionTouchTocado.x < 0)
						giroDeseado = mandoIzquierdo.posicionTouchTocado.x - 0.5f;
					else
						giroDeseado = 0;
				}

				AccionesJugador.instance.inputHorizontal = Mathf.Lerp(AccionesJugador.instance.inputHorizontal, giroDeseado, Time.deltaTime * 5);
				if (!Config.giroDetectadoPorRotacionDelMando)
					AccionesJugador.instance.giroHorizontal = AccionesJugador.instance.inputHorizontal;

				if (Mathf.Abs(AccionesJugador.instance.inputVertical) < 0.05f)
				{
					if (Config.modoZurdo)
					{
						AccionesJugador.instance.inputVertical = Input.GetAxis(InputManager.instance.dispositivo.inputVerDerStr);
					}
					else
					{
						AccionesJugador.instance.inputVertical = Input.GetAxis(InputManager.instance.dispositivo.inputVerIzqStr);
					}
				}

				if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores)
				{
					AccionesJugador.instance.gas = mandoIzquierdo.trigger;
					float frenoAux = AccionesJugador.instance.freno;
					AccionesJugador.instance.freno = Mathf.Lerp(ultimoValorFreno, frenoAux, Time.deltaTime * velocidadRespuestaGasFrenoConFlechas);


					// Handbrake when gas and the eased brake both exceed 0.5, or either Ctrl key
					// is held.
					AccionesJugador.instance.frenoDeMano = (AccionesJugador.instance.gas > 0.5f && frenoAux > 0.5f
																|| Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));

					ultimoValorFreno = AccionesJugador.instance.freno;
				}
				if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
				{

					AccionesJugador.instance.frenoDeMano = mandoIzquierdo.triggerPress;
				}

				// The left BY release opens the menu and the left Index AX press sounds the horn.
				AccionesJugador.instance.menu = mandoIzquierdo.botonBYOculusPressUp;
				AccionesJugador.instance.claxon = mandoIzquierdo.botonAXIndexPressDown;
			}

		}
		if (GameManager.instance && GameManager.instance.movimientoManos && GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
		{
			AccionesJugador.instance.lanzarPowerup = false;
		}
	}

    /// <summary>
    /// Reused buffer for UpdateBotonesLanzar, kept as a field so no new vector is built each frame.
    /// </summary>
    Vector2 auxLectorAxis = new Vector2(0,0);

	/// <summary>
	/// Single tracker mode. It reads the tracker and checks whether its index now belongs to a
	/// tracked object that is not flagged as a tracker. In that case the device slots have been
	/// swapped, and IntercambiarIndexParaArreglarTracker reassigns them. Driving then comes from
	/// Rewired for keyboard configuration or from the wheel, and the tracker's velocity feeds the
	/// hand speed.
	/// </summary>
	private void UpdateControlesConUnaManoTracker()
	{
		AccionesJugador.instance.claxon = false;
		AccionesJugador.instance.respawn = false;
		AccionesJugador.instance.atras = false;
		AccionesJugador.instance.aceptar = false;
		AccionesJugador.instance.cambiarVistaUp = false;
		AccionesJugador.instance.recolocarCamaraUp = false;
		AccionesJugador.instance.frenoDeMano = false;
		AccionesJugador.instance.dispararPowerup = false;
		AccionesJugador.instance.lanzarPowerup = false;
		AccionesJugador.instance.menu = false;

		tracker.LeerBotones();

		if (
			((int)trackedObjDerecha.index == tracker.index && !trackedObjDerecha.isTracker)
			|| ((int)trackedObjIzquierda.index == tracker.index && !trackedObjIzquierda.isTracker)
			|| ((int)trackedObjTracker.index == tracker.index && !trackedObjTracker.isTracker)
			)
		{
			IntercambiarIndexParaArreglarTracker();	
		}

		// This branch tests the stored configuration, while the wheel branch tests the device
		// currently in use.
		if(Config.configInput == Config.ConfigsInput.SensorTeclado)
		{
			GasYDireccionConCursores();
		}
		else if(InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor)
		{
			conVolanteDireccion();
			ConVolante();
		}

		// The tracker's speed goes to the right hand, or to the left in left-handed mode.
		if (mandoTrackerCargado)
		{
			if (!Config.modoZurdo)
			{
				AccionesJugador.instance.velocidadActualManoDerecha = tracker.velocidadMando;
			}
			else
			{
				AccionesJugador.instance.velocidadActualManoIzquierda = tracker.velocidadMando;
			}
			

		}
		if (GameManager.instance && GameManager.instance.movimientoManos && GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
		{
			AccionesJugador.instance.lanzarPowerup = false;
		}
	}


	/// <summary>
	/// Vive Cosmos one-hand mode. The horn follows the right AX button while it is held, not just
	/// the frame it is pressed. The application press respawns, except in rudder mode. Back is set
	/// only when respawn fired, so it stays false otherwise.
	/// </summary>
	private void UpdateControlesConUnaManoCosmos()
	{

		AccionesJugador.instance.claxon = false;
		AccionesJugador.instance.respawn = false;
		AccionesJugador.instance.atras = false;
		AccionesJugador.instance.aceptar = false;
		AccionesJugador.instance.cambiarVistaUp = false;
		AccionesJugador.instance.recolocarCamaraUp = false;
		AccionesJugador.instance.frenoDeMano = false;
		AccionesJugador.instance.dispararPowerup = false;
		AccionesJugador.instance.lanzarPowerup = false;
		AccionesJugador.instance.menu = false;

		if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor)
		{
			conVolanteDireccion();
			ConVolante();
		}
		else if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
		{
			UpdateRudder();
		}
		else if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.SensorTeclado)
		{
			GasYDireccionConCursores();
		}


		if (mandoDerechoCargado)
		{
			if (InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Sensores
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.VolanteSensor
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.SensorTeclado
				|| InputManager.instance.dispositivo.jugandoConInput == Config.ConfigsInput.Rudder)
			{
				mandoDerecho.LeerBotones();

				AccionesJugador.instance.triggerDcho = mandoDerecho.trigger;

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.velocidadActualManoIzquierda = mandoDerecho.velocidadMando;
				}
				else
				{
					AccionesJugador.instance.velocidadActualManoDerecha = mandoDerecho.velocidadMando;
				}

				if (!AccionesJugador.instance.lanzarPowerup)
				{
					AccionesJugador.instance.lanzarPowerup = mandoDerecho.triggerUp;
				}

				if (!AccionesJugador.instance.dispararPowerup)
				{
					AccionesJugador.instance.dispararPowerup = mandoDerecho.triggerDown;
				}

				AccionesJugador.instance.PressEnUIUp = mandoDerecho.triggerPress;
				AccionesJugador.instance.clickEnUIUp = mandoDerecho.triggerUp;

				if (Config.modoZurdo)
				{
					AccionesJugador.instance.agarrarPwUpConManoIzda = mandoDerecho.triggerPress;
				}
				else
				{
					AccionesJugador.instance.agarrarPwUpConManoDcha = mandoDerecho.triggerPress;
				}

				AccionesJugador.instance.aceptar = mandoDerecho.triggerUp;

				AccionesJugador.instance.claxon = mandoDerecho.botonAXOculusPress;
				if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder)
				{
					AccionesJugador.instance.respawn = mandoDerecho.botonAplicationPressDown;
				}

				if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.SensorTeclado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.VolanteSensor)
				{
					AccionesJugador.instance.recolocarCamaraUp = mandoDerecho.touchPressDown;
				}
				else
				{
					// Keeps a horn that is already on; otherwise it uses the AX hold again.
					AccionesJugador.instance.claxon = AccionesJugador.instance.claxon ? AccionesJugador.instance.claxon : mandoDerecho.botonAXOculusPress;
				}

				if (AccionesJugador.instance.respawn)
				{
					AccionesJugador.instance.atras = AccionesJugador.instance.respawn;
				}

			}

		}

		if (mandoIzquierdoCargado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.SensorTeclado && InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.VolanteSensor)
		{
			mandoIzquierdo.LeerBotones();

			if (InputManager.instance.dispositivo.jugandoConInput != Config.ConfigsInput.Rudder)
			{
				// The left trigger gives gas, touchpad x steers after smoothing, and the grip
				// gives the eased brake target.
				AccionesJugador.instance.gas = mandoIzquierdo.trigger;

				AccionesJugador.instance.inputHorizontal = mandoIzquierdo.posicionTouchTocado.x;

				giroDeseado = Mathf.Lerp(giroDeseado, AccionesJugador.instance.inputHorizontal, Time.deltaTime * 5);
				AccionesJugador.instance.inputHorizontal = giroDeseado;

				if (!Config.giroDetectadoPorRotacionDelMando)
					AccionesJugador.instance.giroHorizontal = giroDeseado;

				float frenoAux = mandoIzquierdo.gripPress ? 1 : 0;

				AccionesJugador.instance.freno = Mathf.Lerp(ultimoValorFreno, frenoAux, Time.deltaTime * velocidadRespuestaGasFrenoConFlechas);
				ultimoValorFreno = AccionesJugador.instance.freno;

			}
			// The grip also works the handbrake, so a full brake and a handbrake come from the
			// same hold.
			AccionesJugador.instance.frenoDeMano = mandoIzquierdo.gripPress;

			//cambiar camara
			AccionesJugador.instance.cambiarVistaUp = mandoIzquierdo.botonAXOculusPress;

			//recolocar camara
			AccionesJugador.instance.recolocarCamaraUp = mandoIzquierdo.botonAplicationPressUp;

			AccionesJugador.instance.menu = mandoIzquierdo.botonMenu;

		}
		if (GameManager.instance && GameManager.instance.movimientoManos && GameManager.instance.movimientoManos.manoQueEstaAgarrandoPowerup == MovimientoManos.ManoQueAgarraPowerup.ninguna)
		{
			AccionesJugador.instance.lanzarPowerup = false;
		}
	}

	/// <summary>
	/// Reads the launch stick and fires one direction button when one axis passes 0.8 in the
	/// stick's direction and is strictly larger than the other. For example, (x 0.3, y 0.9) throws
	/// forward, while (-0.85, 0.85) fires no direction because neither axis dominates. Down, Up and
	/// Hold are all set in the same frame. The stored direction swaps the axes, and more than 0.4
	/// on either axis requests a launch.
	/// </summary>
	void Lanzar()
	{
		float lanzarX = 0;
		lanzarX = player.GetAxisRaw("DireccionLanzamiento_X");
		float lanzarY = 0;
		lanzarY = player.GetAxisRaw("DireccionLanzamiento_Y");

		float lanzarXPositivo = Mathf.Abs(lanzarX);
		float lanzarYPositivo = Mathf.Abs(lanzarY);

		if (lanzarY > 0.8f && lanzarYPositivo > lanzarXPositivo)
		{
			AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonDown = true;
			AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonUp = true;
			AccionesJugador.instance.botonesLanzamiento.lanzarDelante.botonHold = true;
		}
		else if (lanzarY < -0.8f && lanzarYPositivo > lanzarXPositivo)
		{
			AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonDown = true;
			AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonUp = true;
			AccionesJugador.instance.botonesLanzamiento.lanzarAtras.botonHold = true;
		}
		else if (lanzarX < -0.8f && lanzarXPositivo > lanzarYPositivo)
		{
			AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonDown = true;
			AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonUp = true;
			AccionesJugador.instance.botonesLanzamiento.lanzarIzquierda.botonHold = true;
		}
		else if (lanzarX > 0.8f && lanzarXPositivo > lanzarYPositivo)
		{
			AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonDown = true;
			AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonUp = true;
			AccionesJugador.instance.botonesLanzamiento.lanzarDerecha.botonHold = true;
		}
		AccionesJugador.instance.botonesLanzamiento.direccionStick.x = lanzarY;
		AccionesJugador.instance.botonesLanzamiento.direccionStick.y = lanzarX;

		if (Mathf.Abs(AccionesJugador.instance.botonesLanzamiento.direccionStick.x) > 0.4f || Mathf.Abs(AccionesJugador.instance.botonesLanzamiento.direccionStick.y) > 0.4f)
		{
			AccionesJugador.instance.lanzarPowerup = true;
		}
	}

	/// <summary>
	/// Maps the rudder's z movement to steering, and its y movement to gas when positive or brake
	/// when negative. For example, y = 0.7 gives gas 0.7 and brake 0, and y = -0.4 gives gas 0 and
	/// brake 0.4. Without a rudder controller nothing is written.
	/// </summary>
	void UpdateRudder()
	{
		if (controladorRudder == null)
		{
			return;
		}

		float giroX = controladorRudder.movimientoRudder.z;
		float gas = controladorRudder.movimientoRudder.y;

		AccionesJugador.instance.giroHorizontal = giroX;
		AccionesJugador.instance.gas = Mathf.Clamp01(gas);
		AccionesJugador.instance.freno = Mathf.Abs(Mathf.Clamp(gas, -1, 0));
	}

	/// <summary>
	/// Moves the tracker role back onto the device flagged as a tracker. The first of right or left
	/// with isTracker is the correct one, otherwise the tracker slot is. The wrong one is the first
	/// object holding the tracker's index without the flag, otherwise the tracker slot. The tracker
	/// wrapper and the tracker slot take the correct index, then the wrong object is cleared to
	/// None. Because the clearing comes last, the tracker slot ends as None when it is the wrong
	/// one.
	/// </summary>
	void IntercambiarIndexParaArreglarTracker()
	{		

		SteamVR_TrackedObject correcto = null;
		if (trackedObjDerecha.isTracker)
		{
			correcto = trackedObjDerecha;
		}else if (trackedObjIzquierda.isTracker)
		{
			correcto = trackedObjIzquierda;
		}
		else
		{
			correcto = trackedObjTracker;
		}

		SteamVR_TrackedObject erroneo = null;

		if ((int)trackedObjDerecha.index == tracker.index && !trackedObjDerecha.isTracker)
		{
			erroneo = trackedObjDerecha;
		}
		else if ((int)trackedObjIzquierda.index == tracker.index && !trackedObjIzquierda.isTracker)
		{
			erroneo = trackedObjIzquierda;
		}
		else
		{
			erroneo = trackedObjTracker;
		}


		tracker.index = (int)correcto.index;

		trackedObjTracker.index = correcto.index;
		trackedObjTracker.isTracker = true;

		erroneo.index = SteamVR_TrackedObject.EIndex.None;
		erroneo.isTracker = false;
	}


    /// <summary>
    /// giroDeseado is the smoothed steering target that several handlers share across frames.
    /// </summary>
    float anteriorV;
    float giroDeseado;

	/// <summary>
	/// Normalized steering from controller roll computed in Update: -1..1, with 0 at the neutral
	/// angle.
	/// </summary>
	public float giroMando;

	/// <summary>
	/// Amplitude envelopes over normalized time 0..1 that Vibracion samples. Each effect picks the
	/// Out, Constant or In curve.
	/// </summary>
	public AnimationCurve Out;
	public AnimationCurve Constant;
	public AnimationCurve In;

	#region VIBRACIONES
	/// <summary>
	/// Does nothing unless vibration is allowed. Otherwise it records the type and starts its
	/// effect with a fixed duration in seconds and motor index. Cesped uses 1e7 seconds, so it runs
	/// until another effect or PararVibracion replaces it. Arranque lasts 10 seconds.
	/// </summary>
	public override void Vibra(TipoVibracion tipoVibracion)
	{
		if (!vibracionPermitida) return;

		tipoVibracionActual = tipoVibracion; 

		switch (tipoVibracion)
		{
			case TipoVibracion.ninguno:
				PararVibracion();
				break;

			case TipoVibracion.chafado:
				Chafado(0.2f, 0);
				break;

			case TipoVibracion.platanoHielo:
				PlatanoHielo(0.7f, 1);
				break;

			case TipoVibracion.explosion:
				Explosion(1.8f, 0);
				break;

			case TipoVibracion.choqueFuerte:
				ChoqueFuerte(0.1f, 0);
				break;

			case TipoVibracion.cogerPw:
				PowerUp(0.1f, 1);
				break;

			case TipoVibracion.beber:
				Beber(0.4f, 1);
				break;

			case TipoVibracion.dispararLanzar:
				DispararLanzar(0.2f, 0);
				break;

			case TipoVibracion.derrape:
				Derrape(3.9f, 1);
				break;

			case TipoVibracion.turboDerrape:
				TurboDerrape(0.2f, 0);
				break;
			case TipoVibracion.rampaSalto:
				RampaSalto(0.2f, 0);
				break;
			case TipoVibracion.turboAzul:
				TurboAzul(0.3f, 1);
				break;
			case TipoVibracion.caerAlAgua:
				CaerAlAgua(0.5f, 0);
				break;
			case TipoVibracion.respawn:
				Respawn(0.2f, 1);
				break;
			case TipoVibracion.meDanConAlgo:
				MeDanConAlgo(0.1f, 0);
				break;

			case TipoVibracion.pegarConElMartillo:
				PegarConElMartillo(0.1f, 0);
				break;

			case TipoVibracion.arranque:
				Arranque(10f, 1);
				break;

			case TipoVibracion.cesped:
				Cesped(1e7f, 0);
				break;

		}
	}

	/// <summary>
	/// Each effect method first stops the running vibration coroutine, so only one effect drives
	/// the motors at a time. It then starts Vibracion with its curve and keeps the handle in
	/// vibracion.
	/// </summary>
	public void Chafado(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Out, duration, motor, "chafado"));
	}

	public void PlatanoHielo(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Out, duration, motor, "platanohielo"));
	}

	public void Explosion(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Out, duration, motor, "explosion"));
	}
	public void ChoqueFuerte(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "cochefuerte"));
	}

	public void PowerUp(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		// The true argument sends the SteamVR pulse to the right hand in sensor modes; effects
		// without it pulse the left hand.
		vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "powerup", true));
	}

	public void Beber(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(In, duration, motor, "beber", true));
	}

	public void DispararLanzar(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);


			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Out, duration, motor, "dispararlanzar", true));
	}

	public void Derrape(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		// A pulse strength of 1 instead of the default 1000 keeps this long effect's per-frame
		// SteamVR pulses very short.
		vibracion = StartCoroutine(Vibracion(Out, duration, motor, "derrape", false, 1));
	}

	public void TurboDerrape(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Out, duration, motor, "turboderrape"));
	}

	public void RampaSalto(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Out, duration, motor, "rampasalto"));
	}
	public void TurboAzul(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Out, duration, motor, "turboazul"));
	}
	public void CaerAlAgua(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(In, duration, motor, "caeralagua"));
	}

	public void Respawn(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "respawn"));
	}

	public void MeDanConAlgo(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "medanconalgo"));
	}

	public void PegarConElMartillo(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "pegarconelmartillo", true));
	}

	public void Arranque(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(In, duration, motor, "arranque", false, 1));
	}

	public void Cesped(float duration, int motor)
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = StartCoroutine(Vibracion(Constant, duration, motor, "cesped", false, 1));
	}

	/// <summary>
	/// Stops any running effect, drops the handle and zeroes both Rewired motors, 0 and 1.
	/// </summary>
	public void PararVibracion()
	{
		if (vibracionIniciada)
		{
			if (vibracion != null)
				StopCoroutine(vibracion);

			vibracionIniciada = false;
		}
		vibracion = null;

		player.SetVibration(1, 0, 0);
		player.SetVibration(0, 0, 0);
	}

	Coroutine vibracion;
	
	/// <summary>
	/// Each frame it adds deltaTime, samples the curve at elapsed / duracion and multiplies by
	/// fuerzaVibracion. For example, 0.05 s into a 0.2 s effect samples the curve at 0.25. That
	/// amplitude drives the Rewired motor. The loop ends when the time runs out or pararVibracion
	/// is raised, and it then resets that flag.
	/// </summary>
	IEnumerator Vibracion(AnimationCurve animation, float duracion, int motor, string nombre, bool lado = false, ushort potencia = 1000)
	{
		vibracionIniciada = true;
		float elapsed = 0.0f;
		while (elapsed < duracion && !pararVibracion)
		{
			elapsed += Time.deltaTime;
			float amplitude = animation.Evaluate(elapsed / duracion) * fuerzaVibracion;

			player.SetVibration(motor, amplitude, duracion);

			// In sensor-based modes it also sends a SteamVR haptic pulse of potencia microseconds
			// each frame to one hand, skipping a hand whose tracked object has no index.
			if (Config.configInput == Config.ConfigsInput.Sensores || Config.configInput == Config.ConfigsInput.SensorTeclado || Config.configInput == Config.ConfigsInput.VolanteSensor)
			{
				// lado is a local that survives between frames, so in left-handed mode it is
				// flipped on every pass and the pulse alternates between hands frame by frame.
				if (Config.modoZurdo)
					lado = !lado;

				if (lado) //MANO DERECHA
				{
					if (trackedObjDerecha.index != SteamVR_TrackedObject.EIndex.None)
						SteamVR_Controller.Input((int)trackedObjDerecha.index).TriggerHapticPulse(potencia, EVRButtonId.k_EButton_Axis0);
				}
				else
				{
					if (trackedObjIzquierda.index != SteamVR_TrackedObject.EIndex.None)
						SteamVR_Controller.Input((int)trackedObjIzquierda.index).TriggerHapticPulse(potencia, EVRButtonId.k_EButton_Axis0);
				}
			}

			yield return null;
		}
		pararVibracion = false;
	}

	#endregion
}

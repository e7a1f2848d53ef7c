/*
 * Drives a car's per-frame visuals: it rotates the steering wheel model, fades the brake lights,
 * places each wheel model for its suspension type, lays skidmarks and surface particles through
 * the scene's IRDSSkidmarks, and fires exhaust backfire and nitro particles and lights. Awake
 * finds the skidmarks object and works out the legacy-particle flags. Start spawns the exhaust
 * effects, sizes the per-wheel state arrays from the controller's wheel count, and collects the
 * brake light renderers and flares, so it must run before Update reads any of them. Update then
 * calls steering, brakes, one of the two tire routines, and backfire, in that order.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads IRDSCarControllInput, IRDSDrivetrain and IRDSSoundController from the same GameObject in
/// Start, and IRDSSimplePhysics in Awake. The first three are used without null checks, so they
/// must be present.
/// </summary>
public class IRDSCarVisuals : MonoBehaviour {
	public GameObject steeringIRDSWheel;
	/// <summary>
	/// Degrees at full lock. The smoothed steering value, kept in -1..1, is multiplied by this and
	/// negated, then written to the steering wheel's local z angle.
	/// </summary>
	public float steeringIRDSWheelMaxAngle;
	/// <summary>
	/// Index j here matches index j in brakeLightRenderers and brakeLightsIndex, which
	/// getBrakeLights builds. Null entries are allowed and keep their slot.
	/// </summary>
	public Transform[] brakeLightsTransform;
	/// <summary>
	/// Given in unscaled units and multiplied by lossyScale.x wherever it is used. It sets the
	/// skidmark width and also the half-width of the random sideways scatter of particle positions.
	/// </summary>
	public float frontTiresSkidmarksWidth = 0.275F;
	public float rearTiresSkidmarksWidth = 0.275F;
	/// <summary>
	/// Signed sideways offset of each wheel's skidmark, built in Start with one entry per wheel.
	/// </summary>
	float[]skidMarkOffset = new float[4];
	public float frontTiresSkidmarkOffset;
	public float rearTiresSkidmarkOffset;
	public float skidSmokeThreshold = 0.15F;
	/// <summary>
	/// Subtracted from the skid effect value to give the intensity passed to AddSkidMark.
	/// </summary>
	public float skidMarkThreshold = 0.1F;
	/// <summary>
	/// Scales wheelVelo times the elapsed time, which moves each new mark forward along the wheel's
	/// motion.
	/// </summary>
	public float skidmarkOffsetMultiplier = 1;
	/// <summary>
	/// A skid starts on track surfaces once |slipVelo|*0.07 exceeds this value. With the default
	/// 0.5, |slipVelo| must go above about 7.14.
	/// </summary>
	public float skidEffectsThreshold = 0.5F;
	public bool useBackFireLight = true;
	public float particleMultiplier = 1;
	public float lightMultiplier = 1;
	public float lightRange = 3.6F;
    public Color backFireLightColor = new Color32(255, 177, 0, 255);
	/// <summary>
	/// Added or removed once per frame, with no deltaTime scaling, and clamped to 0..5. At 0.2 it
	/// takes 25 braking frames to reach 5.
	/// </summary>
	public float brakeIntensityRate = 0.2F;
	public Color brakeOffColor = Color.black;
	public Color brakeOnColor = Color.white;
	public bool useBackFireForNitro = true;
	public bool useNitroLight = true;
	public float nitroParticleMultiplier = 1;
	public float nitroLightMultiplier = 1;
	public float nitroLightRange = 3.6F;
    public Color nitroLightColor = new Color32(255, 177, 0, 255);
	public bool activateNitroEffect = true;
	public bool activateBackFireEffect = true;
	/// <summary>
	/// Shader property written on the brake light material. Start restores the default if it is
	/// left empty.
	/// </summary>
	public string propertyName = "_Intensity";
	/// <summary>
	/// Slot 0 is track, 1 is grass, 2 is sand, matching the three material checks in Awake.
	/// </summary>
	public bool[]useLegacyParticle = new bool[3];

	/// <summary>
	/// Float writes brakeIntensity straight to the property. Color writes a lerp between
	/// brakeOffColor and brakeOnColor.
	/// </summary>
	public enum ShaderParameterType {
		Float,
		Color}
	;

	/// <summary>
	/// Element 0 holds one backfire system per exhaust. Element 1 holds the nitro systems and
	/// exists only when useBackFireForNitro is false.
	/// </summary>
	List<ParticleSystem[]> particleSystem1;
	LensFlare[] brakeLightsFlare;

	LensFlare[] LightsFlare;

	IRDSCarControllInput carController;
	IRDSDrivetrain drivetrain;
	/// <summary>
	/// Handle returned by AddSkidMark and passed back on the next call to chain segments. -1 makes
	/// the next mark start a new chain.
	/// </summary>
	int[] lastSkid;
	/// <summary>
	/// Time of the last skidmark for each wheel. It controls both the spacing between marks and the
	/// forward offset.
	/// </summary>
	float[] lastEmitTime;
	float[] lastEmitTimeSmoke;
	float[] lastEmitTimeOthers;
	IRDSSkidmarks skid;
	/// <summary>
	/// Material slot on each brake light renderer that carries the emissive shader, aligned with
	/// brakeLightsTransform.
	/// </summary>
	int[]  brakeLightsIndex;
	IRDSSoundController soundController;
	/// <summary>
	/// Shared by the backfire and nitro bursts, so a burst of either one resets the random delay
	/// for both.
	/// </summary>
	float lastBackFireTime;
	private float brakeIntensity;
	/// <summary>
	/// Steering value last shown on the steering wheel, in -1..1.
	/// </summary>
	float lastSteering;
	Camera mainCamera;


	public Light[] backFireLights;
	public ParticleSystem backfireSystem;
	public ShaderParameterType shaderParameterType = ShaderParameterType.Float;
	public ParticleSystem nitroParticleSystem;
	public Light[] nitroLights;

	/// <summary>
	/// Indexed [physics material][emitter][wheel], matching skid.physicsMaterials and each
	/// material's newParticlesEmitters. addParticle returns the next value to store.
	/// </summary>
	public List<List<Vector3[]>> lastPosition;
	/// <summary>
	/// One system per wheel, created in Start only when the track material's first emitter is a
	/// non-legacy system with a tire prefab.
	/// </summary>
	public ParticleSystem[] tireSmoke;
	public bool useTireSmoke;



	public IRDSWheel[] wheels;

	/// <summary>
	/// When true, brake light renderers are switched on and off. When false, a shader property on
	/// their emissive material is driven instead.
	/// </summary>
	public bool onOffBrakeLightsRenderers;
	public Renderer[] brakeLightRenderers;



	//simplePhysics
	public bool useSimplePhysics;

	IRDSSimplePhysics simplePhysics;

	public IRDSSkidmarks GetSkidmarks(){
		return skid;
	}

	public float GetVisualSteeringMaxAngle(){
		return steeringIRDSWheelMaxAngle;
	}

	/// <summary>
	/// Changes only how far the steering wheel model turns, not the wheel physics.
	/// </summary>
	public void SetVisualSteeringMaxAngle(float newVal){
		steeringIRDSWheelMaxAngle = newVal;
	}

	void Awake(){
		// Takes the first IRDSSkidmarks found in the scene. When none exists, every skidmark and
		// particle branch below is skipped.
		skid = FindObjectOfType(typeof(IRDSSkidmarks)) as IRDSSkidmarks;
		// The three indices written below need at least three slots; this guard only replaces a
		// null or empty array.
		if (useLegacyParticle == null || useLegacyParticle.Length ==0) {
			useLegacyParticle = new bool[3];
		}
		if (skid != null) {


			// Only the first emitter of each material decides the flag. Legacy is chosen unless
			// that emitter is non-legacy and has a shuriken system.
			if (skid.trackPhysicMaterial.newParticlesEmitters.Count != 0&& !skid.trackPhysicMaterial.newParticlesEmitters [0].useLegacy && skid.trackPhysicMaterial.newParticlesEmitters [0].shuriken != null) {
				useLegacyParticle [0] =false;
			} else {
			useLegacyParticle [0] = true;
			}
			if (skid.grassPhysicMaterial.newParticlesEmitters.Count != 0 &&!skid.grassPhysicMaterial.newParticlesEmitters [0].useLegacy && skid.grassPhysicMaterial.newParticlesEmitters [0].shuriken != null) {
				useLegacyParticle [1] = false;
			} else {
			useLegacyParticle [1] = true;
			}
			if (skid.sandPhysicMaterial.newParticlesEmitters.Count != 0 && !skid.sandPhysicMaterial.newParticlesEmitters [0].useLegacy && skid.sandPhysicMaterial.newParticlesEmitters [0].shuriken != null) {
				useLegacyParticle [2] = false;
			} else {
			useLegacyParticle [2] = true;
			}
		}
		// Used only when useSimplePhysics selects tireModelVisualsSimplePhysics.
		simplePhysics = GetComponent<IRDSSimplePhysics>();
	}

	void Start (){
		if (propertyName == "") {
			propertyName = "_Intensity";
		}


		// The number of exhaust markers sets the length of every backfire and nitro particle and
		// light array built below.
		IRDSBackFireFinder[] exhausts = (IRDSBackFireFinder[])GetComponentsInChildren<IRDSBackFireFinder>();
		particleSystem1 = new List<ParticleSystem[]>();
		particleSystem1.Add (new ParticleSystem[exhausts.Length]);
		if (!useBackFireForNitro) {
			particleSystem1.Add(new ParticleSystem[exhausts.Length]);
		}
		// Sized per exhaust even when lights are disabled. In that case the entries stay null and
		// the use flags keep them unread.
		backFireLights = new Light[exhausts.Length];
		nitroLights = new Light[exhausts.Length];
		int i = 0;
		if (particleSystem1.Count != 0) {
			foreach (IRDSBackFireFinder exhaustpos in exhausts) {
				GameObject part;
				if (backfireSystem == null) {
					// Falls back to a Resources prefab when no backfire system is assigned.
					part = Instantiate (Resources.Load ("Efectos/BackFireParticles"), exhaustpos.transform.position, exhaustpos.transform.rotation) as GameObject;
				} else {
					part = Instantiate(backfireSystem.transform.gameObject, exhaustpos.transform.position, exhaustpos.transform.rotation) as GameObject;
				}
				if(useBackFireLight){    
					// Each light sits 0.2 local units along z from its particle system and starts
					// disabled at zero intensity. BackFireVisual turns it on.
					GameObject fireLight = new GameObject();
					fireLight.AddComponent<Light>();
					fireLight.transform.parent = part.transform;
					fireLight.transform.localPosition = new Vector3(0, 0, 0.2F);
					fireLight.transform.localEulerAngles = Vector3.zero;
					backFireLights[i] = fireLight.GetComponent<Light>();
					backFireLights[i].type = LightType.Point;
					backFireLights[i].range = lightRange;
					backFireLights[i].color = backFireLightColor;
					backFireLights[i].intensity = 0;
					backFireLights[i].enabled = false;
				}
				particleSystem1[0][i] = part.GetComponent<ParticleSystem>();
				// Reparented to the car so the effects follow it. Any light goes along because it
				// is a child of the particle object.
				particleSystem1[0][i].transform.parent = transform;
				i += 1;
			}
			// Builds a second, separate set of exhaust effects for nitro only when nitro does not
			// share the backfire set.
			if (!useBackFireForNitro) {
				i = 0;
				foreach (IRDSBackFireFinder exhaustpos in exhausts) {
					GameObject part;
					if (nitroParticleSystem == null) {
						part = Instantiate (Resources.Load ("Efectos/BackFireParticles"), exhaustpos.transform.position, exhaustpos.transform.rotation) as GameObject;
					} else {
						part = Instantiate(nitroParticleSystem.transform.gameObject, exhaustpos.transform.position, exhaustpos.transform.rotation) as GameObject;
					}
					if(useNitroLight){    
						GameObject fireLight = new GameObject();
						fireLight.AddComponent<Light>();
						fireLight.transform.parent = part.transform;
						fireLight.transform.localPosition = new Vector3(0, 0, 0.2F);
						fireLight.transform.localEulerAngles = Vector3.zero;
						nitroLights[i] = fireLight.GetComponent<Light>();
						nitroLights[i].type = LightType.Point;
						nitroLights[i].range = nitroLightRange;
						nitroLights[i].color = nitroLightColor;
						nitroLights[i].intensity = 0;
						nitroLights[i].enabled = false;
					}
					particleSystem1[1][i] = part.GetComponent<ParticleSystem>();
					particleSystem1[1][i].transform.parent = transform;
					i += 1;
				}
			}
		}

		
		carController = GetComponent(typeof(IRDSCarControllInput)) as IRDSCarControllInput;
		// Every per-wheel array is sized from carController.wheels.Length, and wheel index i is
		// used across all of them.
		skidMarkOffset = new float[carController.wheels.Length];
		soundController = GetComponent(typeof(IRDSSoundController)) as IRDSSoundController;
		drivetrain = GetComponent(typeof(IRDSDrivetrain)) as IRDSDrivetrain;
		lastSkid = new int[carController.wheels.Length];
		lastEmitTime = new float[carController.wheels.Length];
		lastEmitTimeOthers = new float[carController.wheels.Length];
		lastEmitTimeSmoke = new float[carController.wheels.Length];
		lastPosition = new List<List<Vector3[]>>();
		// Builds one Vector3 slot per wheel for each emitter of each physics material, so it
		// matches the [materialIndex][j][i] lookups in tireModelVisuals.
		if (skid != null) {
			for (int q = 0; q < skid.physicsMaterials.Count; q++) {
				lastPosition.Add (new List<Vector3[]> ());
				for (int w = 0; w < skid.physicsMaterials[q].newParticlesEmitters.Count; w++) {
					lastPosition [q].Add (new Vector3[carController.wheels.Length]);
				}
			}
		}
		for (int e = 0; e < carController.wheels.Length; e++) {
			// -1 means no skidmark chain is open, so the first mark of each wheel starts fresh.
			lastSkid [e] = -1;
			lastEmitTime [e] = 0;
			lastEmitTimeOthers [e] = 0;
			lastEmitTimeSmoke [e] = 0;
		}
		// Also fills brakeLightRenderers and brakeLightsFlare as side effects.
		brakeLightsIndex = getBrakeLights ();
		i = 0;
		if (skid != null && skid.trackPhysicMaterial != null && skid.trackPhysicMaterial.newParticlesEmitters != null&& skid.trackPhysicMaterial.newParticlesEmitters.Count > 0) {
			if (skid.trackPhysicMaterial.newParticlesEmitters [0].shurikenTire != null && !skid.trackPhysicMaterial.newParticlesEmitters [0].useLegacy) {
				tireSmoke = new ParticleSystem[carController.wheels.Length];
			}
			// useTireSmoke turns on the per-wheel smoke positioning in tireModelVisuals, which
			// indexes tireSmoke by wheel.
			if (tireSmoke.Length != 0) {
				useTireSmoke = true;
			} else {
				useTireSmoke = false;
			}
			foreach (IRDSWheel w in carController.GetIRDSWheels()) {
				// Right wheels get a positive offset and left wheels a negative one, front wheels
				// use the front value and rear wheels the rear value, all scaled by lossyScale.x.
				// For example, a front offset of 0.05 at scale 2 gives -0.1 for the front-left
				// wheel.
				skidMarkOffset [i] = !w.isLeft && w.isFront ? frontTiresSkidmarkOffset * transform.lossyScale.x :
				w.isLeft && w.isFront ? frontTiresSkidmarkOffset * -1 * transform.lossyScale.x :
				w.isLeft && !w.isFront ? rearTiresSkidmarkOffset * -1 * transform.lossyScale.x : rearTiresSkidmarkOffset * transform.lossyScale.x;
				if (skid.trackPhysicMaterial.newParticlesEmitters [0].shurikenTire != null && !skid.trackPhysicMaterial.newParticlesEmitters [0].useLegacy) {
					tireSmoke [i] = Instantiate (skid.trackPhysicMaterial.newParticlesEmitters [0].shurikenTire) as ParticleSystem;
					// Parented to the model's parent, so the smoke follows suspension travel but
					// not the tire's spin.
					tireSmoke [i].transform.parent = w.model.transform.parent;
					float tireWidth = w.isFront ? frontTiresSkidmarksWidth * transform.lossyScale.x : rearTiresSkidmarksWidth * transform.lossyScale.x;
					// Left and right are mirrored: the system is turned ±90° about y and shifted
					// half a tire width the opposite way. It is then scaled to radius × radius ×
					// width.
					if (w.isLeft) {
						tireSmoke [i].transform.localEulerAngles = new Vector3 (
							0, -90, 0);
						tireSmoke [i].transform.localPosition = new Vector3 (
							tireWidth / 2F, 0, 0);
					} else {
						tireSmoke [i].transform.localEulerAngles = new Vector3 (
							0, 90, 0);
						tireSmoke [i].transform.localPosition = new Vector3 (
							-(tireWidth / 2F), 0, 0);
					}
					tireSmoke [i].transform.localScale = new Vector3 (
						w.radius, w.radius, tireWidth);
				}
				// i counts wheels in the order GetIRDSWheels returns them, which is how it lines
				// up with skidMarkOffset and tireSmoke.
				i++;
			}
		}



		wheels = carController.GetIRDSWheels ();
	}

	void Update () {
		// A paused game (timeScale 0) freezes all visuals, including the brake light fade and
		// backfire timers.
		if (Time.timeScale != 0) {
			steeringIRDSWheelRotation ();
			brakeLight (carController.GetBrakeInput ());
			if (useSimplePhysics) {
				tireModelVisualsSimplePhysics ();
			} else {
				tireModelVisuals ();
			}
			BackFireVisual ();
		}
	}
		
	void steeringIRDSWheelRotation(){
		if (steeringIRDSWheel != null) {
			// Player cars smooth the input. Each frame lastSteering moves toward inputSteer by
			// 99.9% of the gap, capped at 0.03, so going from 0 to full lock takes about 34
			// frames.
			if (!carController.carPilot) {
				if (carController.inputSteer > lastSteering) {
					lastSteering += Mathf.Clamp (Mathf.Abs (lastSteering - carController.inputSteer) * 0.999F, 0F, 0.03F);
				} else if (carController.inputSteer < lastSteering) {
					lastSteering -= Mathf.Clamp (Mathf.Abs(lastSteering - carController.inputSteer) * 0.999F, 0F, 0.03F);
				} else if (carController.inputSteer == 0) {
					lastSteering = 0;
				}
				lastSteering = Mathf.Clamp (lastSteering, -1, 1);
				steeringIRDSWheel.transform.localEulerAngles = new Vector3 (steeringIRDSWheel.transform.localEulerAngles.x, steeringIRDSWheel.transform.localEulerAngles.y, -(lastSteering * steeringIRDSWheelMaxAngle));
			} else {
				// AI-driven cars follow the first wheel's steering through a Lerp with t =
				// fixedDeltaTime*40. At a 0.02 step t is 0.8, and Lerp clamps t at 1.
				steeringIRDSWheel.transform.localEulerAngles = new Vector3 (steeringIRDSWheel.transform.localEulerAngles.x, steeringIRDSWheel.transform.localEulerAngles.y, Mathf.Lerp(-lastSteering * steeringIRDSWheelMaxAngle, -carController.GetIRDSWheels()[0].steering * steeringIRDSWheelMaxAngle, Time.fixedDeltaTime*40));
				lastSteering = carController.GetIRDSWheels()[0].steering;
			}
		}
	}

	public void brakeLight(float brakeInput ){

		int i = 0;
		// Positive input raises the intensity, exactly zero lowers it, and negative input leaves
		// it unchanged.
		if (brakeInput > 0) {
			brakeIntensity += brakeIntensityRate;

		} else if (brakeInput == 0) {
			brakeIntensity -= brakeIntensityRate;

		}

		brakeIntensity = Mathf.Clamp (brakeIntensity, 0, 5);

		// Any intensity above zero counts as lit. Only an intensity of exactly 0 after the clamp
		// switches the lights off.
		if (brakeIntensity > 0) {
			if (brakeLightsTransform.Length != 0) {
				for (int j = 0; j < brakeLightsTransform.Length; j++) {
					if (onOffBrakeLightsRenderers) {
						if(brakeLightRenderers[j]){
						brakeLightRenderers [j].enabled = true;
						}
					} else {
						// i advances together with j, so brakeLightsIndex is read at the same
						// index as the renderer.
						if (brakeLightRenderers [j] && brakeLightRenderers [j].materials.Length != 0 && brakeLightRenderers [j].materials [brakeLightsIndex [i]]) {
							if (shaderParameterType == IRDSCarVisuals.ShaderParameterType.Float) {
								brakeLightRenderers [j].materials [brakeLightsIndex [i]].SetFloat (propertyName, brakeIntensity);
							} else {
								// Color.Lerp clamps its t, so the color reaches brakeOnColor at
								// intensity 1. Float mode passes the full 0..5 range.
								brakeLightRenderers [j].materials [brakeLightsIndex [i]].SetColor (propertyName, Color.Lerp (brakeOffColor, brakeOnColor, brakeIntensity));
							}

						}
					}
					i++;
				}
				// Flares are enabled only when they are off, so a lit flare is not set again each
				// frame.
				if (brakeLightsFlare.Length != 0) {
					for (int j = 0; j < brakeLightsFlare.Length; j++) {
						if (!brakeLightsFlare [j].enabled) {
							brakeLightsFlare [j].enabled = true;
						}
					}
				}
			}
		} else if (brakeIntensity == 0) {
			i = 0;
				if (brakeLightsTransform.Length != 0) {
				for (int j = 0; j < brakeLightsTransform.Length; j++) {
					if (onOffBrakeLightsRenderers) {
						if(brakeLightRenderers[j]){
						brakeLightRenderers [j].enabled = false;
						}
					} else {
						// The off pass writes intensity 0, which gives the float 0 or
						// brakeOffColor.
						if (brakeLightRenderers [j] && brakeLightRenderers [j].materials.Length != 0 && brakeLightRenderers [j].materials [brakeLightsIndex [i]]) {
							if (shaderParameterType == IRDSCarVisuals.ShaderParameterType.Float) {
								brakeLightRenderers [j].materials [brakeLightsIndex [i]].SetFloat (propertyName, brakeIntensity);
							} else {
								brakeLightRenderers [j].materials [brakeLightsIndex [i]].SetColor (propertyName, Color.Lerp (brakeOffColor, brakeOnColor, brakeIntensity));
							}
						}
					}
					i++;
				}
				if (brakeLightsFlare.Length != 0) {
					for (int j = 0; j < brakeLightsFlare.Length; j++) {
						if (brakeLightsFlare [j].enabled) {
							brakeLightsFlare [j].enabled = false;
						}
					}
				}
			}
		}
	}
	void tireModelVisuals(){
		// The sound flags are cleared every frame, then raised by any wheel touching grass or
		// gravel in the loop below.
		carController.grassSound = false;
		carController.gravelSound = false;
		for(int i = 0; i< wheels.Length; i++){
			bool smoke = false;

			// Skidmarks and particles are handled only when a skidmarks object exists and the
			// wheel's compression is nonzero.
			if (skid && wheels [i].compression != 0) {
				float time = 0;
				// With an open chain, time is the gap since the last mark. Otherwise it is one
				// frame, which keeps the first offset small.
				if (lastSkid [i] != -1) {
					time = Time.time - lastEmitTime [i];
				} else
					time = Time.deltaTime;
				// For example, a wheelVelo of 20 over 0.05 s with multiplier 1 moves the mark 1
				// unit ahead.
				Vector3 skidmarkOffset = wheels [i].wheelVelo * time * skidmarkOffsetMultiplier;

				Collider col;
				Vector3 point = Vector3.zero;
				Vector3 normal = Vector3.zero;
				// The hit comes from GetHit for the old suspension and from GetRayHit otherwise.
				if (wheels [i].oldSuspension) {
					col = wheels [i].GetHit ().collider;
					point = wheels [i].GetHit ().point;
					normal = wheels [i].GetHit ().normal;
				} else {
					col = wheels [i].GetRayHit ().collider;
					point = wheels [i].GetRayHit ().point;
					normal = wheels [i].GetRayHit ().normal;
				}

				if (col) {
					float tireWidth = wheels[i].isFront ? frontTiresSkidmarksWidth*transform.lossyScale.x : rearTiresSkidmarksWidth * transform.lossyScale.x;
				// A track surface is a collider with no physics material when the default says to
				// use track particles, or any material with dynamicFriction ≥ 1.
				if ((col.sharedMaterial == null && skid.defaulNoPhysicMaterial.useTrackParticles)||(col.sharedMaterial != null && col.sharedMaterial.dynamicFriction >= 1)) {
						// The first such material becomes the track material. The return then ends
						// this call for the frame, before the remaining wheels and all model
						// placement.
						if (skid.trackPhysicMaterial.physicsMaterials == null && col.sharedMaterial != null && col.sharedMaterial.dynamicFriction >= 1) {
							skid.trackPhysicMaterial.physicsMaterials = col.sharedMaterial;
							return;
						}
						// Slip ratio relative to maxSlip. Above 0.8 it sets the smoke flag.
						float skidVolume = Mathf.Abs (wheels [i].slipRatio
											/ wheels [i].maxSlip);
						float skidEffects = Mathf.Abs (wheels [i].slipVelo) * 0.07F-skidEffectsThreshold;
						if (skidEffects > 0) {
							// A mark is laid only once more than one fixed step has passed since
							// the last one, which limits how many segments are made.
							if (time > Time.fixedDeltaTime) {
								// Measures how well velocity lines up with the wheel's forward
								// direction, clamped to 0.35..1. A pure sideways slide gives 0,
								// which becomes 0.35, so the mark is drawn at 35% of the tire
								// width.
								float dotSkid = Mathf.Clamp(Mathf.Abs(Vector3.Dot (wheels [i].wheelVelo.normalized, wheels [i].GetIRDSWheelTransform().forward)),0.35F,1);
								lastSkid [i] = skid.AddSkidMark (point + skidmarkOffset + wheels[i].transform.right*skidMarkOffset[i], normal, skidEffects-skidMarkThreshold, lastSkid [i],tireWidth*dotSkid);
								lastEmitTime [i] = Time.time;
							}
							if (skidVolume > 0.8F) {
								smoke = true;
								Vector3 tiresmokepos = wheels [i].model.transform.position
									- wheels [i].model.transform.up
										* wheels [i].radius
										+ wheels [i].model.transform.right
											* UnityEngine.Random.Range (
												-tireWidth / 2F, tireWidth / 2F);
							}
							Vector3 skidmarksmokepos = point + wheels [i].model.transform.right
								* UnityEngine.Random.Range (
									-tireWidth / 2F, tireWidth / 2F);
								lastEmitTimeSmoke [i] = Time.time;
							} else {
								// Below the effect threshold the chain is closed, so the next skid
								// starts a separate mark.
								lastSkid [i] = -1;
							}
						} else {
							// Off-track surfaces never chain skidmarks.
							lastSkid[i] = -1;
							float mrotWhithclamp = Mathf.Abs(wheels [i].angularVelocity);
							if (mrotWhithclamp > 0.1F) {
								// Under 10 rad/s the spin alone scales by 0.01, so 5 gives 0.05.
								// From 10 up it takes the larger of spin*0.01 and |slipVelo|*0.07,
								// clamped to 0..1, so 30 rad/s with a slipVelo of 5 gives 0.35.
								float forwardSlipness = mrotWhithclamp < 10 ? 
									mrotWhithclamp * 0.01F : 
										Mathf.Clamp01 (Mathf.Max (mrotWhithclamp * 0.01F, Mathf.Abs (wheels [i].slipVelo) * 0.07F));
								Vector3 skidmarksPos = point + wheels[i].transform.right * skidMarkOffset[i]
									+ wheels [i].model.transform.right
									* UnityEngine.Random.Range (
										-tireWidth / 2F, tireWidth / 2F);
								
							// Negative material indices are codes for sound and material
							// discovery, as the case comments show. Zero and above indexes
							// skid.physicsMaterials directly.
							switch (wheels[i].materialIndex) {
							case -2: //grass
								carController.grassSound = true;
								break;
							case -3: //gravel
								carController.gravelSound = true;
								break;
							case -4: //gravel & Grass
								carController.grassSound = true;
								carController.gravelSound = true;
								break;
							case -5: //default
								if (col.sharedMaterial == null ) {
									if (skid.defaulNoPhysicMaterial.useGrassParticles) {
										carController.grassSound = true;
									}
									if (skid.defaulNoPhysicMaterial.useSandParticles) {
										carController.gravelSound = true;
									}
								} else {
									// The default surface learns the grass, sand and mixed
									// materials from the collider material's name, ignoring case,
									// and only fills slots that are still empty.
									if (skid.grassSandPhysicMaterial.physicsMaterials == null && col.sharedMaterial.name.ToLower().Contains ("grass")
									&& col.sharedMaterial.name.ToLower ().Contains ("sand")) {
										skid.grassSandPhysicMaterial.physicsMaterials = col.sharedMaterial;
									} else {
										if (skid.grassPhysicMaterial.physicsMaterials == null && col.sharedMaterial.name.ToLower ().Contains ("grass")
											&& !col.sharedMaterial.name.ToLower ().Contains ("sand")) {
											skid.grassPhysicMaterial.physicsMaterials = col.sharedMaterial;
										}
										if (skid.sandPhysicMaterial.physicsMaterials == null && col.sharedMaterial.name.ToLower ().Contains ("sand")
											&& !col.sharedMaterial.name.ToLower ().Contains ("grass")) {
											skid.sandPhysicMaterial.physicsMaterials = col.sharedMaterial;
										}
									}
								}
								break;
							case -1:
								break;
							default:
									// Each emitter returns the position to store for the next
									// call. The last argument is false for legacy emitters and
									// true for shuriken ones, and an emitter with neither is
									// skipped.
									for (int j = 0; j < skid.physicsMaterials[wheels[i].materialIndex].newParticlesEmitters.Count; j++) {
										if (skid.physicsMaterials[wheels[i].materialIndex].newParticlesEmitters[j].useLegacy) {
											lastPosition[wheels[i].materialIndex][j][i] = skid.addParticle(skidmarksPos, normal, forwardSlipness, wheels[i].wheelVelo, wheels[i], lastPosition[wheels[i].materialIndex][j][i], lastEmitTimeOthers[i], wheels[i].materialIndex, j,false);
										}
										else if(skid.physicsMaterials[wheels[i].materialIndex].newParticlesEmitters[j].shuriken != null){
												lastPosition[wheels[i].materialIndex][j][i] = skid.addParticle(skidmarksPos, normal, forwardSlipness, wheels[i].wheelVelo, wheels[i], lastPosition[wheels[i].materialIndex][j][i], lastEmitTimeOthers[i], wheels[i].materialIndex, j,true);
										}
									}
									break;
							
							}
							lastEmitTimeOthers [i] = Time.time;
							lastSkid [i] = -1;
						} else {
							// -1 marks a wheel that was barely spinning, below 0.1 rad/s.
							lastEmitTimeOthers [i] = -1;
							lastSkid [i] = -1;
						}
					}
					}
				} else {
					// With no collider under the wheel, the chain is closed.
					lastSkid [i] = -1;
				}
				// Despite its name, this ends up holding the model's local position from the
				// suspension switch, and the caliper copies it below.
				Vector3 camberAngle = Vector3.zero;
				bool left = wheels[i].isLeft;
				// Camber is mirrored so the right side gets the negated angle.
				float anglcmp = left ? wheels [i].CamberAngle: -wheels [i].CamberAngle;
				if (wheels[i].model != null) {
					if (useTireSmoke) {
						tireSmoke [i].transform.localPosition = new Vector3 (
							tireSmoke [i].transform.localPosition.x,
							wheels [i].model.transform.localPosition.y,
							tireSmoke [i].transform.localPosition.z);
						// Adds 4° to the smoke's z angle each frame in the direction of wheel
						// spin, mirrored for left wheels.
						tireSmoke [i].transform.localEulerAngles = new Vector3 (
							0, tireSmoke [i].transform.localEulerAngles.y, tireSmoke [i].transform.localEulerAngles.z + (4 * (left ? -1 : 1) * Mathf.Sign (wheels [i].angularVelocity)));


						// Smoke stops when this wheel is not slipping hard or the car is faster
						// than 12.
						if (!smoke || carController.GetCarSpeed () > 12) {
							if (tireSmoke [i].isPlaying) {
								tireSmoke [i].Stop ();
				}
			}
		}
					// Wheel spin, converted from radians to degrees, goes on x and steering on y.
					wheels [i].model.transform.localEulerAngles = new Vector3 (Mathf.Rad2Deg * wheels [i].rotation, wheels [i].maxSteeringAngle * wheels [i].steering, 0);

					switch (wheels [i].suspensionType) {
			case IRDSWheel.SuspensionType.Old:
				// Old suspension eases the model's y toward (compression-1)*travel at a rate of
				// deltaTime*35. For example, compression 0.5 with travel 0.2 gives a target of
				// -0.1.
				wheels [i].model.transform.localPosition = camberAngle = Vector3.up * Mathf.Lerp (wheels [i].model.transform.localPosition.y, (wheels [i].compression - 1) * wheels [i].suspensionTravel, Time.deltaTime * 35F);
							wheels [i].GetCamberTransform().localEulerAngles = new Vector3 (wheels [i].tireAngles.x, wheels [i].tireAngles.y, wheels [i].tireAngles.z + anglcmp);
							break;
			case IRDSWheel.SuspensionType.Basic:
							Vector3 wheelPosition = wheels [i].basicSuspension.GetWheelPosition (wheels [i].compression, wheels [i].suspensionTravel);

							wheels [i].model.transform.localPosition = camberAngle = new Vector3 (0, wheelPosition.y - wheels [i].wheelLocalPosition.y - wheels [i].suspensionTravel, 0);
							wheels [i].GetIRDSWheelTransform().localEulerAngles = new Vector3 (wheels [i].tireAngles.x, wheels [i].tireAngles.y, wheels [i].tireAngles.z + anglcmp);
							break;
			case IRDSWheel.SuspensionType.MacPherson:
							// The euler angles are set before the mount rotation is multiplied in.
							// This resets the rotation each frame, which keeps the *= below from
							// building up.
							wheels [i].GetIRDSWheelTransform().localEulerAngles = new Vector3 (0, 0, anglcmp);
							Vector3 pos = wheels [i].macPhersonSuspension.GetWheelPosition (wheels [i].compression, wheels [i].suspensionTravel, wheels [i].wheelLocalPosition, wheels[i].isLeft);
							wheels [i].model.transform.localPosition = camberAngle = new Vector3 (pos.x - wheels [i].wheelLocalPosition.x, pos.y, pos.z - wheels [i].wheelLocalPosition.z);
							wheels [i].GetIRDSWheelTransform().localRotation *= wheels [i].macPhersonSuspension.mountrot;
							break;
			case IRDSWheel.SuspensionType.Double_Whishbone:
							wheels[i].GetIRDSWheelTransform()	.localEulerAngles = new Vector3 (0, 0, anglcmp);
							Vector3 pos1 = wheels [i].wishBoneSuspension.GetWheelPosition (wheels [i].compression, wheels [i].wheelLocalPosition, wheels [i].suspensionTravel,wheels[i].isLeft);
							wheels [i].model.transform.localPosition = camberAngle = new Vector3 (pos1.x - wheels [i].wheelLocalPosition.x, pos1.y, pos1.z - wheels [i].wheelLocalPosition.z);
							wheels [i].GetIRDSWheelTransform().localRotation *= wheels [i].wishBoneSuspension.mountrot;
							break;

					}

				}

				// The caliper copies the model's position and steering angle, plus camber, but not
				// its spin.
				if (wheels [i].modelCalliper != null) {
					wheels[i].modelCalliper.transform.localPosition = camberAngle;

					float steerAngle = wheels [i].maxSteeringAngle * wheels [i].steering;

					wheels[i].modelCalliper.transform.localEulerAngles = new Vector3 (wheels[i].modelCalliper.transform.localEulerAngles.x,steerAngle,anglcmp);

				}
				 
		}
	}

	void tireModelVisualsSimplePhysics(){
	
		carController.grassSound = false;
		carController.gravelSound = false;
		for(int i = 0; i< wheels.Length; i++){
			// Simple physics gives one steering value for all wheels.
			float steerAngle = wheels [i].maxSteeringAngle * simplePhysics.steering;

			if (skid && simplePhysics.onGround) {
				// There is no -1 check here, so the gap is always measured from the last mark, or
				// from time 0 at startup.
				float time = Time.time - lastEmitTime [i];
				Vector3 skidmarkOffset = wheels [i].wheelVelo * time * skidmarkOffsetMultiplier;

				PhysicMaterial col;
				Vector3 point = Vector3.zero;
				Vector3 normal = Vector3.zero;
				col = simplePhysics.contactMaterial;
				Transform tt = wheels [i].GetIRDSWheelTransform ();
				// The contact point is placed one radius below the wheel transform. The normal is
				// the car's up vector, not a surface normal.
				point = tt.position - tt.up * wheels [i].radius;
				normal = transform.up;

				if (col != null) {
					float tireWidth = wheels[i].isFront ? frontTiresSkidmarksWidth*transform.lossyScale.x : rearTiresSkidmarksWidth * transform.lossyScale.x;
					// Here the track branch is taken whenever the default uses track particles,
					// whatever the contact material is.
					if (skid.defaulNoPhysicMaterial.useTrackParticles || col.dynamicFriction >= 1) {
					if (skid.trackPhysicMaterial.physicsMaterials == null && col.dynamicFriction >= 1) {
							skid.trackPhysicMaterial.physicsMaterials = col;
							return;
						}
								// The mean of longitudinal and lateral slip, clamped to 0..20. For
								// example, 0.6 and 1.0 give 0.8, which minus 0.5 gives 0.3, and
								// minus 0.1 gives a mark intensity of 0.2.
								float skidEffects = Mathf.Clamp((simplePhysics.longSlip+simplePhysics.lateralSlip)/2,0,20);
					float skidmarkEffects = skidEffects - skidEffectsThreshold;
						if (skidmarkEffects > 0) {
							if (time > Time.fixedDeltaTime) {
							Vector3 rightPos = tt.forward;
							float dotSkid = Mathf.Clamp(Mathf.Abs(Vector3.Dot (wheels [i].wheelVelo.normalized, rightPos)),0.35F,1);
							lastSkid[i] = skid.AddSkidMark(point + skidmarkOffset + wheels[i].transform.right*skidMarkOffset[i], normal, skidmarkEffects-skidMarkThreshold, lastSkid[i],tireWidth*dotSkid);
							lastEmitTime [i] = Time.time;
							}
							if (skidEffects > 0) {
								Vector3 tiresmokepos = wheels [i].model.transform.position
							- wheels [i].model.transform.up
								* wheels [i].radius
								+ wheels [i].model.transform.right
									* UnityEngine.Random.Range (
										-tireWidth / 2F, tireWidth / 2F);
							}
							Vector3 skidmarksmokepos = point + wheels [i].model.transform.right
								* UnityEngine.Random.Range (
									-tireWidth / 2F, tireWidth / 2F);
							lastEmitTimeSmoke [i] = Time.time;
						} else {
							lastSkid[i] = -1;
						}
				} else {
					float mrotWhithclamp = Mathf.Abs(wheels [i].angularVelocity);
					if (mrotWhithclamp > 0.1F) {

						float forwardSlipness = Mathf.Clamp((simplePhysics.longSlip+simplePhysics.lateralSlip)/2,0,20);
						forwardSlipness	= Mathf.Abs (forwardSlipness - 0.7F);
						Vector3 skidmarksPos = point + wheels[i].transform.right * skidMarkOffset[i]
							+ wheels [i].model.transform.right
								* UnityEngine.Random.Range (-tireWidth / 2F, tireWidth / 2F);

						// Sets the sound flags by matching the contact material against the grass,
						// sand and mixed materials the skidmarks object has learned.
						if (simplePhysics.contactMaterial == skid.grassPhysicMaterial.physicsMaterials) { //grass
								carController.grassSound = true;
							} else if (simplePhysics.contactMaterial == skid.sandPhysicMaterial.physicsMaterials) { //gravel
								carController.gravelSound = true;
							}else if (simplePhysics.contactMaterial == skid.grassSandPhysicMaterial.physicsMaterials) { //gravel & Grass
								carController.grassSound = true;
								carController.gravelSound = true;
							} else if(simplePhysics.contactMaterial == null){  //default
								if (col == null) {
									if (skid.defaulNoPhysicMaterial.useGrassParticles) {
										carController.grassSound = true;
									}
									if (skid.defaulNoPhysicMaterial.useSandParticles) {
										carController.gravelSound = true;
									}
								} else {
									if (skid.grassSandPhysicMaterial.physicsMaterials == null && col.name.ToLower().Contains ("grass")
										&& col.name.ToLower ().Contains ("sand")) {
										skid.grassSandPhysicMaterial.physicsMaterials = col;
									} else {
										if (skid.grassPhysicMaterial.physicsMaterials == null && col.name.ToLower ().Contains ("grass")
											&& !col.name.ToLower ().Contains ("sand")) {
											skid.grassPhysicMaterial.physicsMaterials = col;
										}
										if (skid.sandPhysicMaterial.physicsMaterials == null && col.name.ToLower ().Contains ("sand")
											&& !col.name.ToLower ().Contains ("grass")) {
											skid.sandPhysicMaterial.physicsMaterials = col;
										}
									}
								}
							}
						// Same bookkeeping as in tireModelVisuals: spinning wheels record the
						// time, and near-stopped wheels store -1.
						lastEmitTimeOthers [i] = Time.time;
						lastSkid [i] = -1;
					} else {
						lastEmitTimeOthers [i] = -1;
						lastSkid [i] = -1;
					}
				}
				}
			} else {
				lastSkid [i] = -1;
			}
			steerAngle =wheels [i].maxSteeringAngle * simplePhysics.steering;
			if (wheels[i].model != null) {
				// Every wheel model gets the same spin from simplePhysics.rotation.
				wheels[i].model.transform.localEulerAngles = new Vector3(Mathf.Rad2Deg*simplePhysics.rotation,steerAngle, 0);

				if (wheels[i].modelCalliper != null) {
					// The caliper eases down by suspensionTravel while airborne and back to 0 on
					// the ground, at a rate of deltaTime*20.
					wheels[i].modelCalliper.transform.localPosition = Vector3.up * Mathf.Lerp(wheels[i].modelCalliper.transform.localPosition.y,simplePhysics.onGround?0: -1 * wheels[i].suspensionTravel,Time.deltaTime*20); 
				}
			}
				
			if (wheels [i].modelCalliper != null) {
				wheels[i].modelCalliper.transform.localEulerAngles = new Vector3 (0, steerAngle, 0);
				}
			 
		}
	}




	/// <summary>
	/// Returns, for each brake light, the index of its material that uses the "Car/LightsEmmissive"
	/// shader. It also fills brakeLightRenderers, aligned by index, and the flat brakeLightsFlare
	/// array.
	/// </summary>
	int[] getBrakeLights (){
		int[] results;
		int objectCount = 0;
		int meshCount = 0;
		int flareCount = 0;


		results = new int[brakeLightsTransform.Length];
		brakeLightRenderers =new Renderer[brakeLightsTransform.Length];
		// With no brake lights, empty arrays are returned. brakeLight checks that length before it
		// reads the flares.
		if (brakeLightsTransform.Length == 0){
			return results;
		}

		LensFlare[] sourcefirstMesh;
		LensFlare[,] flares;
		//Find total amount of back light flares.
		int maxFlares = 0;
		// The largest flare count on any one light sets the second dimension. For example, lights
		// with 2 and 3 flares give a [n,3] grid whose unused slots stay null.
		foreach (Transform light in brakeLightsTransform) {
			if (light != null) {
				maxFlares = Mathf.Max (maxFlares, light.GetComponentsInChildren<LensFlare> ().Length);
			}
		}
		if (maxFlares != 0) {
			flares = new LensFlare[brakeLightsTransform.Length, maxFlares];
		}else {
			flares = new LensFlare[0,0];
		}
		//Get all flares to an array
		foreach (Transform light in brakeLightsTransform) {
			if (light != null) {
				brakeLightRenderers[meshCount] = light.GetComponent<Renderer>();
				sourcefirstMesh = light.GetComponentsInChildren<LensFlare> ();
				flareCount = sourcefirstMesh.Length;
				for (int i = 0; i < sourcefirstMesh.Length; i++) {
					flares [meshCount, objectCount] = sourcefirstMesh [i];
					objectCount += 1;
				}
			}
			// The column counter resets for each light. The row counter advances even for null
			// entries, so rows stay aligned with brakeLightsTransform.
			objectCount=0;
			meshCount+=1;
		}

			
		//Put flares in the global array
		int totalFlares = 0;
		// Counts the non-null flares and then copies them row by row into a packed array.
		foreach (LensFlare f in flares) {
			if (f != null) {
				totalFlares += 1;
			}
		}
		brakeLightsFlare = new LensFlare[totalFlares];
		int currentFlare = 0;
		for(int i=0; i<flares.GetLength(0); i++){
			for(int j=0; j<flares.GetLength(1); j++){
				if (flares[i, j] != null) {
					brakeLightsFlare[currentFlare] = flares[i, j];
					currentFlare +=1;
				}
			}
		}
		objectCount=0;
		meshCount = 0;
		if (brakeLightsTransform.Length != 0) {
			for (int i = 0; i < brakeLightsTransform.Length; i++) {
				if (brakeLightsTransform [i] != null && brakeLightsTransform [i].GetComponent<Renderer> ()) {
					// If several materials use the shader, the last one wins. A light with none
					// keeps index 0.
					for (int j = 0; j < brakeLightsTransform [i].GetComponent<Renderer> ().materials.Length; j++) {
						if (brakeLightsTransform [i].GetComponent<Renderer> ().materials [j] && brakeLightsTransform [i].GetComponent<Renderer> ().materials [j].shader.name == "Car/LightsEmmissive") {
							results [objectCount] = j;
						}
					}
				} 
				// Advances for every entry, including null ones, so results stays aligned with
				// brakeLightsTransform.
				objectCount += 1;
			}
		}
		return results;
	}

	void BackFireVisual(){
		if (particleSystem1.Count != 0) {
			// Works only when the controller reports a drivetrain. The flag is on carController,
			// but the values are read from the drivetrain field.
			if (carController.Drivetrain) {
				// A backfire fires above maxRPM/1.2 with throttle under 0.25; with 7200 max rpm
				// the limit is 6000. It also fires while nitro is burning when nitro shares the
				// backfire set.
				if ((activateBackFireEffect && drivetrain.rpm > drivetrain.maxRPM / 1.2F && drivetrain.throttle < 0.25F)
				   || (activateNitroEffect && drivetrain.nitroFuel > 0 && drivetrain.useNitro && useBackFireForNitro)) {
				float power = 0;
				if (particleSystem1 [0].Length != 0) {
					float totalPower = drivetrain.GetMaxPower ();
					// A current power of zero is replaced by 0.2% of max power. For example,
					// current power at half of max gives 0.5*0.2*745.6999 ≈ 74.57.
					power = ((drivetrain.currentPower == 0 ? totalPower * 0.002F : drivetrain.currentPower) / totalPower * 0.2F) * 745.6999F;
				}


					float lightPower = power * lightMultiplier;
					// A burst fires once more than a random 0.001–1 s has passed since the last
					// one, so bursts come at irregular intervals.
					if (Time.time - UnityEngine.Random.Range(0.001F,1F) > lastBackFireTime) {
						for (int i = 0; i < particleSystem1 [0].Length; i++) {
							particleSystem1 [0] [i].startSize = power * particleMultiplier;
							particleSystem1 [0] [i].enableEmission = true;
							particleSystem1 [0] [i].Play ();
						}
						if (useBackFireLight) {
							for (int i = 0; i < backFireLights.Length; i++) {
								backFireLights [i].enabled = true;
								backFireLights [i].intensity = lightPower*2;
							}
						}
						soundController.BackFire ();
						lastBackFireTime = Time.time;
					} else {
						if(useBackFireLight){
							for (int i = 0; i < backFireLights.Length; i++) {
								if (backFireLights [i].intensity == 0) {
									backFireLights [i].intensity = lightPower*2;
								} else {
									backFireLights [i].intensity = 0;
								}
							}
						}
					}

				} else {
					// Outside the firing condition, emission is turned off and the lights are
					// zeroed and disabled.
					for (int i = 0; i < particleSystem1 [0].Length; i++) {
						particleSystem1 [0] [i].enableEmission = false;
					}
					if (useBackFireLight) {
						for (int i = 0; i < backFireLights.Length; i++) {
							backFireLights [i].intensity = 0;
							backFireLights [i].enabled = false;
						}
					}
				}
				// The separate nitro set uses the same power formula with the nitro multipliers,
				// and shares lastBackFireTime with the backfire set.
				if ((activateNitroEffect && drivetrain.nitroFuel > 0 && drivetrain.useNitro) && !useBackFireForNitro) {
					float totalPower = drivetrain.GetMaxPower ();
					float power = ((drivetrain.currentPower == 0 ? totalPower * 0.002F : drivetrain.currentPower) / totalPower * 0.2F) * 745.6999F;
					float lightPower = power * nitroLightMultiplier;
					if (Time.time -  UnityEngine.Random.Range(0.001F,1F) > lastBackFireTime) {
						for (int i = 0; i < particleSystem1 [1].Length; i++) {
							particleSystem1 [1] [i].startSize = power * nitroParticleMultiplier;
							particleSystem1 [1] [i].enableEmission = true;
							particleSystem1 [1] [i].Play ();
						}
						if (useNitroLight) {
							for (int i = 0; i < nitroLights.Length; i++) {
								nitroLights [i].enabled = true;
								nitroLights [i].intensity = lightPower * 2;
							}
						}
						lastBackFireTime = Time.time;
					} else {
						if (useNitroLight) {
							for (int i = 0; i < nitroLights.Length; i++) {
								if (nitroLights [i].intensity == 0) {
									nitroLights [i].intensity = lightPower * 2;
								} else {
									nitroLights [i].intensity = 0;
								}
							}
						}
					}

				} else if(!useBackFireForNitro){
					for (int i = 0; i < particleSystem1 [1].Length; i++) {
						particleSystem1 [1] [i].enableEmission = false;
					}
					if (useNitroLight) {
						for (int i = 0; i < nitroLights.Length; i++) {
							nitroLights [i].intensity = 0;
							nitroLights [i].enabled = false;
						}
					}
				}
			}
		}
	}
}

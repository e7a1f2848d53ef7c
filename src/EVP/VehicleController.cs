/*
 * Drives a wheeled rigidbody with its own tire model instead of WheelCollider friction. OnEnable
 * measures the wheel layout, places the center of mass and builds one WheelData per wheel. Each
 * physics step then reads every WheelCollider's ground hit, turns throttle, brake, handbrake and
 * steering inputs into longitudinal and lateral tire forces, and applies them at the contact
 * points. Update places the visual wheels and calipers, and may also steer the colliders,
 * depending on wheelUpdateRate and wheelPositionMode. Around this core the class reads race state
 * from GameManager: it zeroes or overrides inputs outside a race, after TerminarCarrera and during
 * respawn, times flights, tilts the body while airborne and sends force-feedback cases. Collision
 * callbacks collect impact and sliding contacts, which HandleImpacts averages and reports through
 * onImpact while the static current points at this vehicle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace EVP
{
  [RequireComponent(typeof(Rigidbody))]
  public class VehicleController : MonoBehaviour
  {
    /// <summary>
    /// Set by HandleImpacts just before it invokes the onImpact listeners and cleared to null right
    /// after, so it is only non-null while those listeners run.
    /// </summary>
    public static VehicleController current = null;

    /// <summary>
    /// Chooses how ComputeBrakeValues sets the brake slip limit. Slip uses the configured maximum
    /// slip with a ratio of 1. Ratio uses the wheel's current forward speed as the slip limit and
    /// the configured ratio as the fraction of that speed the wheel may lose.
    /// </summary>
    public enum BrakeMode
    {
      Slip,
      Ratio
    }

    /// <summary>
    /// Parametric places the center of mass from the measured wheel layout and the sliders below.
    /// Transform copies the local position of centerOfMassTransform, and leaves the rigidbody's
    /// center as it is when that transform is null.
    /// </summary>
    public enum CenterOfMassMode
    {
      Transform,
      Parametric
    }

    /// <summary>
    /// OnUpdate steers and places the visual wheels in Update. OnFixedUpdate moves both into the
    /// physics step, but only together with PositionMode.Fast; with Accurate, Update still does the
    /// work. Disabled still steers the colliders in Update but never moves the visual wheels.
    /// </summary>
    public enum UpdateRate
    {
      OnUpdate,
      OnFixedUpdate,
      Disabled
    }

    /// <summary>
    /// Accurate raycasts down from each wheel to find where its visual wheel sits. Fast derives
    /// that position from the suspension compression already read from the WheelCollider, with no
    /// extra raycast.
    /// </summary>
    public enum PositionMode
    {
      Accurate,
      Fast
    }

    /// <summary>
    /// Each entry needs a WheelCollider. OnEnable disables the component if this array is empty or
    /// if any entry has no collider.
    /// </summary>
    public Wheel[] wheels = new Wheel[0];

    [Header("Center of Mass")]
    public CenterOfMassMode centerOfMassMode = CenterOfMassMode.Parametric;

    /// <summary>
    /// Added, in local units, to the mean wheel-center height when the center of mass is placed
    /// parametrically.
    /// </summary>
    [Range(-1.0f, 1.0f)]
    public float centerOfMassHeightOffset;

    /// <summary>
    /// Fraction of the way from the rear axle line to the front axle line; 0.5 puts the center of
    /// mass midway along the wheelbase in Parametric mode.
    /// </summary>
    [Range(0.1f, 0.9f)]
    public float centerOfMassPosition = 0.5f;
    [FormerlySerializedAs("centerOfMass")]
    public Transform centerOfMassTransform;
    public bool pisandoCespedoTierra;
    public bool pisandoRoca;

    [Header("Vehicle Setup")]
    [FormerlySerializedAs("maxSpeed")]
    public float maxSpeedForward = 27.78f; // m/s
    public float maxSpeedReverse = 12.0f; // m/s

    [Range(0.0f, 3.0f)]
    public float tireFriction = 1.0f;

    [Range(0.0f, 1.0f)]
    public float rollingResistance = 0.05f;

    [Range(0.0f, 1.0f)]
    public float antiRoll = 0.2f;

    [Range(0.0f, 4.0f)]
    public float aeroDrag;

    [Range(0.0f, 89.0f)]
    public float maxSteerAngle = 35.0f; // Degrees

    [Range(0.0f, 2.0f)]
    public float aeroDownforce = 1.0f; // N*s²/m² = (m/s²) * (kg/m²)

    [Header("Vehicle Balance")]
    [Range(0.0f, 1.0f)]
    public float driveBalance = 0.5f;

    [Range(0.0f, 1.0f)]
    public float brakeBalance = 0.5f;

    [Range(0.3f, 0.7f)]
    public float tireFrictionBalance = 0.5f;

    [Range(0.0f, 1.0f)]
    public float aeroBalance = 0.5f;

    [Range(0.0f, 1.0f)]
    public float handlingBias = 0.5f; // 0=oversteering, 0.5=neutral, 1=understeering

    [Header("Motor")]
    public float maxDriveForce = 2000.0f;

    [Range(0.0001f, 0.9999f)]
    public float forceCurveShape = 0.5f;

    /// <summary>
    /// Longitudinal slip in m/s that a driven wheel may reach. It caps the minimum slip in the
    /// friction split and sets the wheel spin when the excess force is at its maximum.
    /// </summary>
    public float maxDriveSlip = 4.0f; // m/s
    /// <summary>
    /// Excess force, beyond what the tire transmits, that produces full wheel slip. For example,
    /// with 1000 and 500 N of excess, the wheel spins at half of maxDriveSlip.
    /// </summary>
    public float driveForceToMaxSlip = 1000.0f; // N/(m/s)

    /// <summary>
    /// brakeMode is used when the brake pedal input dominates; handbrakeMode when the handbrake
    /// input is at least as large.
    /// </summary>
    public BrakeMode brakeMode = BrakeMode.Slip;
    public BrakeMode handbrakeMode = BrakeMode.Slip;
    [Header("Brakes")]
    public float maxBrakeForce = 3000.0f;
    public float brakeForceToMaxSlip = 1000.0f; // N/(m/s)
    public float maxBrakeSlip = 2.0f; // m/s
    [Range(0.0f, 1.0f)]
    public float maxBrakeRatio = 0.5f;
    public float maxHandbrakeSlip = 10.0f; // m/s
    [Range(0.0f, 1.0f)]
    public float maxHandbrakeRatio = 1.0f;

    [Header("Driving Aids")]
    [FormerlySerializedAs("tcEnabled")]
    public bool tractionControl;
    [FormerlySerializedAs("absEnabled")]
    public bool brakeAssist;
    [FormerlySerializedAs("espEnabled")]
    public bool steeringLimit;

    [Range(0.0f, 1.0f), FormerlySerializedAs("tcRatio")]
    public float tractionControlRatio = 1.0f;
    [Range(0.0f, 1.0f), FormerlySerializedAs("absRatio")]
    public float brakeAssistRatio = 1.0f;
    [Range(0.0f, 1.0f), FormerlySerializedAs("espRatio")]
    public float steeringLimitRatio = 0.5f;

    /// <summary>
    /// Adds a steer angle proportional to the drift angle m_speedAngle. It fades in between 2 and 3
    /// degrees of drift and between 0.1 and 3 m/s of forward speed.
    /// </summary>
    public bool steeringAssist = true;
    [Range(0.0f, 1.0f)]
    public float steeringAssistRatio = 0.5f;

    [Range(-1.0f, 1.0f)]
    public float steerInput;

    [Range(-1.0f, 1.0f)]
    public float throttleInput;

    [Range(0.0f, 1.0f)]
    public float brakeInput;

    [Range(0.0f, 1.0f)]
    public float handbrakeInput;

    /// <summary>
    /// Set to true in a physics step when any wheel touched ground. It is only updated while a
    /// GameManager exists and its state is not Menu.
    /// </summary>
    public bool onGround;

    [HideInInspector] public bool congelado = false;
    [HideInInspector] public bool carreraFinalizada = false;

    public bool chafado = false;
    public bool menu = false; 

    [HideInInspector] public VehicleAudio vehicleAudio;
    /// <summary>
    /// Counts consecutive airborne physics steps, up to 5. Flight timing and body tilt only start
    /// once it reaches 5, so brief hops don't count as flights.
    /// </summary>
    int ticksSeguridadVolando;
    /// <summary>
    /// While set, inputs are zeroed and horizontal velocity is cleared. The first grounded wheel
    /// clears the flag and removes all rigidbody constraints.
    /// </summary>
    [HideInInspector] public bool estoyHaciendoRespawn;

    [Header("Visual Wheels")]
    [FormerlySerializedAs("wheelUpdateRate")]
    public UpdateRate wheelUpdateRate = UpdateRate.OnUpdate;
    public PositionMode wheelPositionMode = PositionMode.Accurate;

    [Header("Wheel Contact")]
    [Range(0.0f, 0.5f)]
    public float sleepVelocity = 0.2f;
    /// <summary>
    /// Grip and drag used for wheels whose ground collider has no matching GroundMaterial.
    /// </summary>
    public float defaultGroundGrip = 1.0f;
    public float defaultGroundDrag;
    [Header("Optimization & Debug")]
    public bool disallowRuntimeChanges;
    /// <summary>
    /// When true, the raw steer angle goes to the collider without FixSteerAngle's projection onto
    /// the vehicle frame.
    /// </summary>
    public bool disableSteerAngleCorrection;

    [FormerlySerializedAs("showContactGizmos")]
    public bool showCollisionGizmos;
    /// <summary>
    /// Not serialized and false by default. Collision processing, impact events and drag tracking
    /// stay off until other code turns this on.
    /// </summary>
    [NonSerialized] public bool processContacts;
    /// <summary>
    /// Not serialized and false by default. When true, each grounded step fills combinedTireSlip
    /// and downforceRatio on every wheel.
    /// </summary>
    [NonSerialized] public bool computeExtendedTireData;
    /// <summary>
    /// Contact-normal speed in m/s. Contacts approaching faster than this count as impacts;
    /// contacts within plus or minus this value count as sliding drag.
    /// </summary>
    [NonSerialized] public float impactThreeshold = 0.6f;
    /// <summary>
    /// Minimum time between onImpact events. Each wait is randomized by plus or minus
    /// impactIntervalRandom times this value.
    /// </summary>
    [NonSerialized] public float impactInterval = 0.2f;
    [NonSerialized] public float impactIntervalRandom = 0.4f;
    /// <summary>
    /// On collision enter, a relative speed above this forces every contact of that collision into
    /// the impact sum.
    /// </summary>
    [NonSerialized] public float impactMinSpeed = 2.0f; // m/s
    [NonSerialized] public string debugText = "";
    ConfiguracionKart miConfigKart;
    Transform carroceria;

    [HideInInspector] public float velocidadTotal;
    [HideInInspector] public float motorTotal;
    [HideInInspector] public float frenosTotal;
    [HideInInspector] public float pesoTotal;
    [HideInInspector] public float neumaticosTotal;

    ColisionesCoche miColisionesCoche;

    [HideInInspector] public bool esDeIA = true;

    /// <summary>
    /// Runtime state for each wheel, in the same order as wheels.
    /// </summary>
    WheelData[] m_wheelData = new WheelData[0];

    Transform m_transform;
    Rigidbody m_rigidbody;
    GroundMaterialManager m_groundMaterialManager;
    /// <summary>
    /// Rigidbody the vehicle is standing on. Its velocity is subtracted from the vehicle's, so
    /// speed and drift angle are measured relative to it.
    /// </summary>
    Rigidbody m_referenceBody;
    /// <summary>
    /// Filled by UpdateLocalFrame: the last body hit that differs from the current reference, and
    /// how many wheels hit such a body in the step.
    /// </summary>
    Rigidbody m_referenceCandidate;
    int m_referenceCandidateCount;
    /// <summary>
    /// m_speed is the signed forward speed relative to the reference body. m_speedAngle is the
    /// signed drift angle in degrees, positive when the velocity leans toward the vehicle's right.
    /// </summary>
    float m_speed;
    float m_speedAngle;
    float m_steerAngle;
    /// <summary>
    /// True when any wheel is flagged handbrake. UpdateWheelSleep uses it to let wheels sleep while
    /// the handbrake is held.
    /// </summary>
    bool m_usesHandbrake;
    /// <summary>
    /// Context object passed on every CommonTools.BiasedLerp call in ComputeDriveForce.
    /// </summary>
    CommonTools.BiasLerpContext m_forceBiasCtx = new CommonTools.BiasLerpContext();

    /// <summary>
    /// Measured once in OnEnable. Later changes to wheel positions do not update it, so the
    /// parametric center of mass and aero point keep the original layout.
    /// </summary>
    VehicleFrame m_vehicleFrame;

    /// <summary>
    /// Clamps tuning values to valid ranges when they are edited in the inspector. The two
    /// force-to-max-slip values stay at least 1 because ComputeTireForces divides by them.
    /// </summary>
    void OnValidate()
    {
      maxDriveSlip = Mathf.Max(maxDriveSlip, 0.0f);
      maxBrakeSlip = Mathf.Max(maxBrakeSlip, 0.0f);
      maxHandbrakeSlip = Mathf.Max(maxHandbrakeSlip, 0.0f);
      maxDriveForce = Mathf.Max(maxDriveForce, 0.0f);
      maxBrakeForce = Mathf.Max(maxBrakeForce, 0.0f);
      driveForceToMaxSlip = Mathf.Max(driveForceToMaxSlip, 1.0f);
      brakeForceToMaxSlip = Mathf.Max(brakeForceToMaxSlip, 1.0f);
      maxSpeedForward = Mathf.Max(maxSpeedForward, 0.0f);
      maxSpeedReverse = Mathf.Max(maxSpeedReverse, 0.0f);
      aeroDrag = Mathf.Max(aeroDrag, 0.0f);
    }

    /// <summary>
    /// The setup order matters. The vehicle frame must exist before ConfigureCenterOfMass uses it,
    /// and the center of mass and spring targets must be set before GetWheelForceDistance reads
    /// them for each wheel.
    /// </summary>
    void OnEnable()
    {
      m_transform = GetComponent<Transform>();
      m_rigidbody = GetComponent<Rigidbody>();
      m_groundMaterialManager = FindObjectOfType<GroundMaterialManager>();

      // Collects the vehicle's own colliders and sizes their layer buffer before any raycast
      // wrapper needs them.
      FindColliders();

      // Caps the body's spin rate and the speed at which physics may push it out of overlaps.
      m_rigidbody.maxAngularVelocity = 14;
      m_rigidbody.maxDepenetrationVelocity = 8.0f;


      if (wheels.Length == 0)
      {
        Debug.LogWarning("The wheels property is empty. You must configure wheels and WheelColliders first. Component is disabled.");
        enabled = false;
        return;
      }

      m_vehicleFrame = ComputeVehicleFrame();
      ConfigureCenterOfMass();

      m_usesHandbrake = false;
      m_wheelData = new WheelData[wheels.Length];
      for (int i = 0; i < m_wheelData.Length; i++)
      {
        // Configure wheel data
        var wheel = wheels[i];
        var wd = new WheelData();

        if (wheel.wheelCollider == null)
        {
          Debug.LogError("A WheelCollider is missing in the list of wheels for this vehicle: " + gameObject.name);
          enabled = false;
          return;
        }

        if (wheel.caliperTransform != null && wheel.wheelTransform != null && wheel.caliperTransform.IsChildOf(wheel.wheelTransform))
        {
          Debug.LogWarning(this + ": caliper (" + wheel.caliperTransform.name + ") should not be child of wheel (" + wheel.wheelTransform.name + ").\nVisual issues will surely appear. Either make wheel child of caliper, or put both at the same level (siblings).");
        }

        // When the wheel is a child of the caliper, UpdateTransform only spins the wheel locally
        // and leaves position and steering to the caliper.
        wd.isWheelChildOfCaliper = wheel.caliperTransform != null && wheel.wheelTransform != null && wheel.wheelTransform.IsChildOf(wheel.caliperTransform);
        wd.collider = wheel.wheelCollider;
        wd.transform = wheel.wheelCollider.transform;

        if (wheel.handbrake == true)
        {
          m_usesHandbrake = true;
        }

        // Compute center of mass and tire pressure distribution
        UpdateWheelCollider(wd.collider);
        // Needs the center of mass and spring targetPosition set just above.
        wd.forceDistance = GetWheelForceDistance(wd.collider);
        var compPos = m_transform.InverseTransformPoint(wd.transform.TransformPoint(wd.collider.center)).z;

        // 1 for wheels at or ahead of the mean wheel position, 0 for wheels behind it. The balance
        // functions use it to pick the front or rear share, and UpdateSteering uses it to reverse
        // steering on rear steered wheels.
        wd.positionRatio = compPos >= m_vehicleFrame.middlePoint ? 1.0f : 0.0f;
        wd.wheel = wheel;

        // Save to array
        m_wheelData[i] = wd;
      }

      // Reset wheel settings
      foreach (var wheel in wheels)
      {
        // Zeroes the built-in friction so only this script's tire forces act. A speed threshold of
        // 1000 with one substep on both sides means the collider runs a single substep at any
        // realistic speed.
        SetupWheelCollider(wheel.wheelCollider);
        UpdateWheelCollider(wheel.wheelCollider);
        wheel.wheelCollider.ConfigureVehicleSubsteps(1000.0f, 1, 1);
      }

      // A freshly created material never equals a collider's material, so the first contact always
      // triggers a ground material lookup.
      m_lastImpactedMaterial = new PhysicMaterial();
    }

    /// <summary>
    /// Runs every frame. It steers the colliders and places the visual wheels unless fixedUpdate
    /// does that, and decays the drag state. In menu it also runs the whole physics step, because
    /// FixedUpdate skips it there.
    /// </summary>
    void Update()
    {
	    if (menu) {
	    	fixedUpdate ();
	    }

      // The game-pause check only applies when no ManagerMenu instance exists.
      if (!ManagerMenu.instance && GameManager.instance)
      {
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause)
        {
          return;
        }
      }

      // While paused, Update proceeds once per SingleStep, and only after fixedUpdate has consumed
      // m_singleFixedStep, so the visuals follow the stepped physics.
      if (paused)
      {
        if (m_singleFixedStep || !m_singleUpdateStep)
        {
          return;
        }
        else
        {
          m_singleUpdateStep = false;
        }
      }

      if (wheelUpdateRate == UpdateRate.Disabled)
      {
        ComputeSteerAngle();

        foreach (var wheel in m_wheelData)
        {
          UpdateSteering(wheel);
        }
      }
      else
      {
        // Skipped only for OnFixedUpdate with Fast, the combination in which fixedUpdate steers
        // and places the wheels itself.
        if (wheelUpdateRate != UpdateRate.OnFixedUpdate || wheelPositionMode != PositionMode.Fast)
        {
          // With interpolation on and Accurate mode, the vehicle's own colliders move to the
          // Ignore Raycast layer during the wheel raycasts so those rays don't hit the body. The
          // layers are restored afterwards.
          var disableQueries = m_rigidbody.interpolation != RigidbodyInterpolation.None && wheelPositionMode == PositionMode.Accurate;

          if (disableQueries)
          {
            DisableCollidersRaycast();
          }

          if (!menu && !estoyHaciendoRespawn)
          {
            ComputeSteerAngle();
          }

          foreach (var wheel in m_wheelData)
          {
            if (!menu)
            {
              UpdateSteering(wheel);
            }

            // While paused, visual wheels advance one fixed step per single step rather than by
            // frame time.
            UpdateTransform(wheel, paused ? Time.fixedDeltaTime : Time.deltaTime);
          }

          if (disableQueries)
          {
            EnableCollidersRaycast();
          }
        }
      }

      // Zero velocity here makes UpdateDragState fade the drag velocity every frame unless a
      // sliding contact refreshes it.
      if (processContacts && !menu)
      {
        UpdateDragState(Vector3.zero, Vector3.zero, m_localDragHardness);
      }
    }

    /// <summary>
    /// Includes inactive children. It keeps non-trigger colliders other than WheelColliders, which
    /// are the ones that could block the vehicle's own raycasts, and gives each a slot in
    /// m_colLayers for its saved layer.
    /// </summary>
    void FindColliders()
    {
      var cols = GetComponentsInChildren<Collider>(true);
      var validCols = new List<Collider>();

      foreach (var col in cols)
      {
        if (!col.isTrigger && !(col is WheelCollider))
        {
          validCols.Add(col);
        }
      }

      m_colliders = validCols.ToArray();
      m_colLayers = new int[m_colliders.Length];
    }

    void FixedUpdate()
    {
      if (!menu)
      {
        fixedUpdate();
      }
    }
    /// <summary>
    /// tiempoDeVuelo counts airborne time only for the player during EnCarrera.
    /// tiempoDeVueloEnAmbasCarreras counts it for every vehicle and is used to detect landing.
    /// </summary>
    float tiempoDeVuelo;
    float tiempoDeVueloEnAmbasCarreras;

    /// <summary>
    /// Number of wheels on soft ground this step, split by whether the material is named "Piedra".
    /// They are reset each step and incremented in UpdateGroundMaterialCached.
    /// </summary>
    int numRuedasQuePisanCesped;
    int numRuedasQuePisanRoca;
    /// <summary>
    /// The physics step, in this order: pause checks, center of mass, input clamping,
    /// reference-relative speed, race-state input overrides, the per-wheel pipeline, force
    /// feedback, aerodynamics and flight tracking, and impact events. Inside the wheel loop,
    /// UpdateSuspension and UpdateLocalFrame must run before ComputeTireForces, since they fill the
    /// hit, downforce, velocity and counter-force it reads.
    /// </summary>
    void fixedUpdate()
    {
      if (GameManager.instance)
      {
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnPause)
        {
          return;
        }
      }

      if (paused)
      {
        if (!m_singleFixedStep)
        {
          return;
        }
        else
        {
          m_singleFixedStep = false;
        }
      }

      if (disallowRuntimeChanges == false)
      {
        ConfigureCenterOfMass();
      }

      throttleInput = Mathf.Clamp(throttleInput, -1.0f, 1.0f);
      brakeInput = Mathf.Clamp01(brakeInput);
      handbrakeInput = Mathf.Clamp01(handbrakeInput);

      if (!menu && !estoyHaciendoRespawn)
      {
        // Reference body velocity (avoid updating when on slopes)
        if (m_referenceCandidateCount > (m_wheelData.Length / 2))
        {
          m_referenceBody = m_referenceCandidate;
        }

        var frameVelocity = m_rigidbody.velocity;
        if (m_referenceBody != null)
        {
          frameVelocity -= m_referenceBody.velocity;
        }

        // Speed and steering angle

        m_speed = Vector3.Dot(frameVelocity, m_transform.forward);
        // Example: world velocity (1,0,1) with forward +z and right +x gives an angle of 45
        // degrees times a sign of +1, so +45.
        m_speedAngle = Vector3.Angle(frameVelocity, m_transform.forward) * Mathf.Sign(Vector3.Dot(frameVelocity, m_transform.right));
      }
      else
      {
        m_speed = 0;
        m_speedAngle = 0;
      }

      // Vehicle weight per wheel. For example, 1000 kg on 4 wheels gives 2452.5 N. The value 1 is
      // never used, because ComputeExtendedTireData only runs when the flag is on.
      var referenceDownforce = computeExtendedTireData == false ? 1.0f :
                                    m_rigidbody.mass * Physics.gravity.magnitude / m_wheelData.Length;

      // Update physics for each wheel

      var numGroundedWheels = 0;
      var updateVisualSteering = wheelUpdateRate == UpdateRate.OnFixedUpdate && wheelPositionMode == PositionMode.Fast;

      // After the finish, the vehicle coasts with the handbrake on and a fixed random steering
      // value.
      if (carreraFinalizada)
      {
        throttleInput = 0;
        handbrakeInput = 1.0f;
        steerInput = randomSteering;
      }
      if (GameManager.instance)
      {
        // In any state other than the three race states, every brake input is maxed and the kart's
        // rigidbody velocity is cleared each step, so the vehicle stays in place.
        if (GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarrera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.EnCarreraDeEspera && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.FinDeCarrera)
        {
          throttleInput = 0;
          handbrakeInput = 1.0f;
          brakeInput = 1.0f;
          //antes de empezar la carrera no deberia estar viajando
          if (miConfigKart)
          {
            miConfigKart.miRigidBody.velocity = Vector3.zero;
          }
        }
      }
	  
	  // During respawn, all inputs are zeroed and only vertical velocity is kept, so the vehicle
	  // drops straight down until a wheel lands.
	  if(estoyHaciendoRespawn) {
	  	throttleInput = 0;
        handbrakeInput = 0;
        brakeInput = 0;
        steerInput = 0;
        miConfigKart.miRigidBody.velocity = new Vector3(0, miConfigKart.miRigidBody.velocity.y, 0);
	  }

      // Cleared here so that UpdateLocalFrame counts this step's wheels; the switch above already
      // used the previous count.
      m_referenceCandidateCount = 0;

      if (updateVisualSteering && menu == false)
      {
        ComputeSteerAngle();
      }
      int indexRuedas = 0;
      numRuedasQuePisanCesped = 0;
      numRuedasQuePisanRoca = 0;
      bool estoyPisandoPiano = false;
      // UpdateSuspension sets this when any wheel compresses beyond 0.7.
      muchaSuspension = false;
      foreach (var wd in m_wheelData)
      {

        // Update wheel configuration
        if (!disallowRuntimeChanges)
        {
          UpdateWheelCollider(wd.collider);
        }

        if (updateVisualSteering && !menu)
        {
          UpdateSteering(wd);
        }

        UpdateSuspension(wd);
        UpdateLocalFrame(wd);

        if (!menu)
        {
          UpdateGroundMaterial(wd);
        }
        wheelsGrounded[indexRuedas] = wd.grounded; // Para ver en el inspector que ruedas tocan el suelo
        indexRuedas++;

        // Uses the groundMaterial resolved by UpdateGroundMaterial. In menu that lookup is
        // skipped, so the wheel keeps its last material.
        ComputeTireForces(wd);
        ApplyTireForces(wd);

        if (!menu)
        {
          UpdateWheelSleep(wd);
        }

        if (updateVisualSteering && !menu)
        {
          UpdateTransform(wd, Time.deltaTime);
        }

        if (wd.grounded)
        {
          numGroundedWheels++;
          // The first grounded wheel ends the respawn and releases the rigidbody constraints set
          // elsewhere.
          if (estoyHaciendoRespawn)
          {
            m_rigidbody.constraints = RigidbodyConstraints.None;
          }
          estoyHaciendoRespawn = false;
        }

        if (computeExtendedTireData && !menu)
        {
          ComputeExtendedTireData(wd, referenceDownforce);
        }

        // Detects whether any player wheel touches a collider tagged with tagPiano.
        if (!estoyPisandoPiano && miConfigKart.soyJugador)
        {
          if (wd.hit.collider && wd.hit.collider.CompareTag(tagPiano))
            estoyPisandoPiano = true;
        }
      }

      // A hard suspension hit while on a tagged kerb sends a light bump through force feedback,
      // but only in the two race-running states.
      if (muchaSuspension && estoyPisandoPiano && miConfigKart.soyJugador)
      {
        if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarreraDeEspera)
        {
          GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.GolpeLeve);
        }
      }

      // Soft-ground feedback is switched on while any wheel is on a soft surface and the race
      // isn't finished, and switched off otherwise.
      if (numRuedasQuePisanCesped + numRuedasQuePisanRoca > 0 && miConfigKart.soyJugador && !(miConfigKart.miColisionesCoche.m_cochePhoton.finCarrera))
      {
        GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Cesped, 1);
      }
      else if (miConfigKart.soyJugador)
      {
        GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Cesped, 0);
      }
      // Air control

      if (GameManager.instance != null && GameManager.instance.estadoActualDelJuego != GameManager.estadosDelJuego.Menu)
      {
        // Drag opposes the velocity with magnitude aeroDrag * speed². Downforce pushes along the
        // vehicle's down axis.
        var sqrSpeed = m_rigidbody.velocity.sqrMagnitude;
        var moveDir = m_rigidbody.velocity.normalized;
        var moveDirFwd = Vector3.Dot(m_transform.forward, moveDir);

        // air drag
        var airDrag = -aeroDrag * sqrSpeed * moveDir;
        // Example: 20 m/s straight ahead with aeroDownforce 1 gives 1 * 400 * 1 = 400 N downward.
        // Moving backwards flips the sign of moveDirFwd, so the force then points up.
        var downforce = -aeroDownforce * sqrSpeed * moveDirFwd * m_transform.up;
        // Applied at the center-of-mass height, at the point along the wheelbase chosen by
        // aeroBalance between the rear and front axle lines.
        var downforceAppPos = m_transform.TransformPoint(new Vector3(0, m_rigidbody.centerOfMass.y,
                                                                        Mathf.Lerp(m_vehicleFrame.rearPosition,
                                                                                   m_vehicleFrame.frontPosition, aeroBalance)));
        m_rigidbody.AddForceAtPosition(airDrag, downforceAppPos);
        if (numGroundedWheels > 0)
        {
          onGround = true;
          m_rigidbody.AddForceAtPosition(downforce, downforceAppPos);
        }
        else
        {
          onGround = false;
        }

        // The first 5 airborne steps only count up the tick counter.
        if (!onGround && ticksSeguridadVolando < 5)
        {
          ticksSeguridadVolando++;
        }
        else if (!onGround && miColisionesCoche.EstadoActualVehiculo != ColisionesCoche.EstadoVehiculo.respawn && miColisionesCoche.EstadoActualVehiculo != ColisionesCoche.EstadoVehiculo.congelado) 
		{
          // Counted flight, outside respawn and frozen states. Inside FixedUpdate Time.deltaTime
          // equals the fixed step, so the timers grow by one physics step each call.
          if (miConfigKart.soyJugador)
          {
            if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EnCarrera)
            {
              tiempoDeVuelo += Time.deltaTime;
            }
            if (!miConfigKart.miColisionesCoche.estoyEnTurbo)
            {
              GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.AireSinTurbo);
            }
            else
            {
              GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.AireTurbo);              
            }
          }
          tiempoDeVueloEnAmbasCarreras += Time.deltaTime;

          // Esto se hace para que no nos salga una animacion anticipada al caer de la pista
          if (recolocarCarroceria != null)
          {
            StopCoroutine(recolocarCarroceria);
          }
          RotarCarroceriaEnVuelo();
        }
        else if (tiempoDeVueloEnAmbasCarreras > 0)
        {
          // First grounded step after a counted flight. This branch stores the player's longest
          // flight for the mission, stops the air feedback, sends a landing bump, resets the
          // timers and starts easing the body tilt back to level.
          if (miConfigKart.soyJugador)
          {
            if (tiempoDeVuelo > GameManager.instance.misionTiempoMaximoDeVuelo)
            {
              GameManager.instance.misionTiempoMaximoDeVuelo = tiempoDeVuelo;
            }
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.AireSinTurbo, 0);
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.AireTurbo, 0);
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.GolpeLeve);
            tiempoDeVuelo = 0;
            ticksSeguridadVolando = 0;
          }
          tiempoDeVueloEnAmbasCarreras = 0;

          // Esto se hace para que no nos salga una animacion anticipada al caer de la pista
          if (recolocarCarroceria != null)
          {
            StopCoroutine(recolocarCarroceria);
          }
          recolocarCarroceria = StartCoroutine(RecolocarCarroceria());
        }
        else
        {
          if (miConfigKart.soyJugador)
          {
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.AireSinTurbo, 0);
            GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.AireTurbo, 0);
          }
          // Grounded with no pending flight: keeps the air feedback off and the tick counter at
          // zero.
          ticksSeguridadVolando = 0;
        }

        if (processContacts)
        {
          // Runs after the wheel forces, and reports accumulated impacts at most once per
          // randomized interval.
          HandleImpacts();
        }
      }
    }

    void Start()
    {
	  // Chosen once per vehicle. After the race ends it serves both as the steering input and
	  // directly as the steer angle in degrees.
	  randomSteering = UnityEngine.Random.Range(-1, 1);
      miColisionesCoche = transform.GetComponent<ColisionesCoche>();
      miConfigKart = GetComponent<ConfiguracionKart>();
      // The body transform is the great-grandparent of the first body renderer.
      // RotarCarroceriaEnVuelo and RecolocarCarroceria tilt it.
      carroceria = GetComponent<ConfiguracionKart>().renderersCarroceria[0].transform.parent.parent.parent;
      vehicleAudio = transform.GetComponent<VehicleAudio>();
      if (GameManager.instance)
      {
        if (GameManager.instance.clipsTurbo != null)
        {
          if (GameManager.instance.clipsTurbo.Length > 0)
          {
            // Uses the first turbo clip from GameManager when any exist; the settings below apply
            // either way.
            vehicleAudio.engineExtras.turboAudioSource.clip = GameManager.instance.clipsTurbo[0];
          }
        }
      }  
      vehicleAudio.engineExtras.turboAudioSource.volume = 1;
      vehicleAudio.engineExtras.turboAudioSource.pitch = 1;
      vehicleAudio.engineExtras.turboAudioSource.loop = true;
      vehicleAudio.engineExtras.turboAudioSource.playOnAwake = false;
      if (miConfigKart.soyJugador)
      {
        // A spatialBlend of 0 makes the player's turbo sound 2D, not positioned in the world.
        vehicleAudio.engineExtras.turboAudioSource.spatialBlend = 0;
      }
    }

    /// <summary>
    /// Changing the value clears any pending single step, so a step armed before pausing or
    /// unpausing never runs late.
    /// </summary>
    public bool paused
    {
      get
      {
        return m_paused;
      }

      set
      {
        if (m_paused != value)
        {
          m_singleFixedStep = false;
          m_singleUpdateStep = false;
          m_paused = value;
        }
      }
    }

    /// <summary>
    /// Arms one fixedUpdate followed by one Update while paused. Calls are ignored while a previous
    /// step is still pending.
    /// </summary>
    public void SingleStep()
    {
      if (paused && !m_singleFixedStep && !m_singleUpdateStep)
      {
        m_singleFixedStep = true;
        m_singleUpdateStep = true;
      }
    }

    #region Motor
    bool m_paused;
    bool m_singleFixedStep;
    bool m_singleUpdateStep;

    bool muchaSuspension;

    /// <summary>
    /// Derives m_steerAngle from steerInput, the optional grip limit and the optional drift assist.
    /// A frozen vehicle gets zero input first. After the finish, randomSteering replaces the
    /// result.
    /// </summary>
    void ComputeSteerAngle()
    {
      if (miConfigKart)
      {
        if (miConfigKart.miColisionesCoche)
        {
          if (miConfigKart.miColisionesCoche.m_cochePhoton.estadoCocheActual == ColisionesCoche.EstadoVehiculo.congelado)
          {
            steerInput = 0;
          }
        }
      }
      // Base steering
      var steerAngle = maxSteerAngle * steerInput;

      // Steering limitation (ESP)
      var speedRatio = Mathf.InverseLerp(0.1f, 3, m_speed);
      if (steeringLimit)
      {
        // Example: m_speed 20, ratio 0.5 and speedRatio 1 give maxGrip 10, and asin(3/10) gives
        // about 17.5 degrees. The angle is then limited to the larger of that and the current
        // drift angle, capped at maxSteerAngle. At low speed 3/maxGrip reaches 1, so the grip
        // angle is 90 degrees and does not limit.
        var maxGrip = m_speed * steeringLimitRatio * speedRatio;
        var gripAngle = Mathf.Asin(Mathf.Clamp01(3 / maxGrip)) * Mathf.Rad2Deg;
        var limitedAngle = Mathf.Min(maxSteerAngle, Mathf.Max(gripAngle, Mathf.Abs(m_speedAngle)));
        steerAngle = Mathf.Clamp(steerAngle, -limitedAngle, limitedAngle);
      }

      // Steering assit (oversteering)
      float steerAssist = 0;
      if (steeringAssist)
      {
        // Example: a drift of 10 degrees, ratio 0.5 and full speedRatio add 5 degrees toward the
        // drift. Below 2 degrees of drift the assist is zero.
        steerAssist = m_speedAngle * steeringAssistRatio * speedRatio * Mathf.InverseLerp(2, 3, Mathf.Abs(m_speedAngle));
      }

      // Set steeringangle
      if (!carreraFinalizada)
      {
        // The final clamp covers the limit and assist combined.
        m_steerAngle = Mathf.Clamp(steerAngle + steerAssist, -maxSteerAngle, maxSteerAngle);
      }
      else
      {
        m_steerAngle = randomSteering;
      }
    }

    /// <summary>
    /// Copies the shared steer angle to steered wheels, reversed for rear wheels, and 0 to the
    /// rest. It then writes the result to the WheelCollider, passed through FixSteerAngle unless
    /// disabled. After the finish every wheel gets randomSteering instead.
    /// </summary>
    void UpdateSteering(WheelData wd)
    {
      if (wd.wheel.steer)
      {
        if (!carreraFinalizada)
        {
          wd.steerAngle = m_steerAngle;
          if (wd.positionRatio < 0.5f)
          {
            // Las ruedas de atrás tienen la dirección opuesta a las de delante. Porque quiero que tenga mayor rotación.
            wd.steerAngle = -wd.steerAngle;
          }
        }
        else
        {
          wd.steerAngle = randomSteering;
        }
      }
      else
      {
        if (!carreraFinalizada)
        {
          wd.steerAngle = 0;
        }
        else
        {
          wd.steerAngle = randomSteering;
        }
      }

      if (!carreraFinalizada)
      {
        wd.collider.steerAngle = disableSteerAngleCorrection == true ? wd.steerAngle : FixSteerAngle(wd, wd.steerAngle);
      }
      else
      {
        wd.collider.steerAngle = (float)randomSteering;
      }
    }

    /// <summary>
    /// Rotates the wheel's forward axis about its up axis by the requested angle, removes the
    /// component along the vehicle's up axis, and returns the signed angle from the vehicle's
    /// forward axis to that direction, positive toward the vehicle's right.
    /// </summary>
    float FixSteerAngle(WheelData wd, float inputSteerAngle)
    {
      var steerDir = Quaternion.AngleAxis(inputSteerAngle, wd.transform.up) * wd.transform.forward;
      var rectifiedProj = steerDir - Vector3.Project(steerDir, m_transform.up);
      var correctedAngle = Vector3.Angle(m_transform.forward, rectifiedProj) *
                            Mathf.Sign(Vector3.Dot(m_transform.right, rectifiedProj));
      return correctedAngle;
    }

    /// <summary>
    /// Reads the collider's ground hit into wd and derives the suspension compression and
    /// downforce. It sets muchaSuspension when a wheel compresses past 0.7.
    /// </summary>
    void UpdateSuspension(WheelData wd)
    {
      wd.grounded = wd.collider.GetGroundHit(out wd.hit);
      wd.origin = wd.transform.TransformPoint(wd.collider.center);

      // Offset the raycast point to avoid ground penetration, it's only used for visuals though.
      wd.hit.point += m_rigidbody.velocity * Time.deltaTime;

      if (wd.grounded)
      {
        // Example: radius 0.3, suspension distance 0.2 and a contact 0.4 below the wheel origin
        // give 1 - (0.4 - 0.3) / 0.2 = 0.5. Full extension gives 0 and a contact 0.3 below gives
        // 1.
        wd.suspensionCompression = 1.0f - (-wd.transform.InverseTransformPoint(wd.hit.point).y - wd.collider.radius) / wd.collider.suspensionDistance;

        // Clamp the force to zero so negative values don't pull the vehicle down.
        if (wd.hit.force < 0.0f)
        {
          wd.hit.force = 0.0f;
        }
        wd.downforce = wd.hit.force;

        // The flag is cleared at the start of each fixedUpdate, so it reflects only the current
        // step.
        if (wd.suspensionCompression > 0.7f)
        {
          muchaSuspension = true;
        }
      }
      else
      {
        wd.suspensionCompression = 0.0f;
        wd.downforce = 0.0f;
      }
    }

    /// <summary>
    /// Computes the wheel's velocity in the ground plane relative to the body underneath it, split
    /// into forward (y) and sideways (x). It also computes localRigForce, the in-plane force that
    /// would hold the wheel still, which ComputeTireForces later clamps to the tire's grip.
    /// </summary>
    void UpdateLocalFrame(WheelData wd)
    {
      if (!wd.grounded)
      {
        // When airborne, a fake contact at full extension with the wheel's up axis as normal still
        // gives a velocity. A null collider keeps this wheel out of the reference-body count.
        wd.hit.point = wd.origin - wd.transform.up * (wd.collider.suspensionDistance + wd.collider.radius);
        wd.hit.normal = wd.transform.up;
        wd.hit.collider = null;
      }

      var pointVelocity = m_rigidbody.GetPointVelocity(wd.hit.point);
      if (wd.hit.collider != null)
      {
        var hitRigidbody = wd.hit.collider.attachedRigidbody;
        if (hitRigidbody != null)
        {
          pointVelocity -= hitRigidbody.GetPointVelocity(wd.hit.point);
        }

        // Counts wheels standing on something other than the current reference, including static
        // ground (null) while riding a body, so the reference can switch back.
        if (hitRigidbody != m_referenceBody)
        {
          m_referenceCandidate = hitRigidbody;
          m_referenceCandidateCount++;
        }
      }

      // Local tire velocity
      wd.velocity = pointVelocity - Vector3.Project(pointVelocity, wd.hit.normal);
      wd.localVelocity.y = Vector3.Dot(wd.hit.forwardDir, wd.velocity);
      wd.localVelocity.x = Vector3.Dot(wd.hit.sidewaysDir, wd.velocity);

      if (!wd.grounded)
      {
        wd.localRigForce = Vector2.zero;
        return;
      }

      // Physics override
      // Compute velocity in the normal direction but compute the force as if it was aligned with the world up vector,
      // this will make the vehicle stop rolling around X and Z axis when stopped on a slope.

      var factor = Mathf.InverseLerp(1.0f, 0.25f, wd.velocity.sqrMagnitude);
      if (factor > 0.0f)
      {
        Vector3 forceVec;

        var cosTheta = Vector3.Dot(Vector3.up, wd.hit.normal); // cos (hit.normal, world up)
        if (cosTheta > 1e-6f)
        {
          // Tangential part of a vertical support force whose normal component equals hit.force,
          // that is, the along-slope force the tire must supply to hold position. On a 30 degree
          // slope it is about 0.58 times hit.force.
          var upVec = Vector3.up * wd.hit.force / cosTheta;
          forceVec = upVec - Vector3.Project(upVec, wd.hit.normal);
        }
        else
        {
          forceVec = Vector3.up * 100000.0f; // More like infinity but that would cause weird physics.
        }

        wd.localRigForce.y = Vector3.Dot(wd.hit.forwardDir, forceVec);
        wd.localRigForce.x = Vector3.Dot(wd.hit.sidewaysDir, forceVec);
        wd.localRigForce *= factor;
      }
      else
      {
        wd.localRigForce = Vector2.zero;
      }

      // Negative friction to keep the wheel stationary.

      var countershift = Mathf.Clamp(wd.hit.force / -Physics.gravity.y, 0.0f, wd.collider.sprungMass) * 0.5f;
      var frictionForce = -countershift * wd.localVelocity / Time.deltaTime;

      wd.localRigForce += frictionForce;
    }

    /// <summary>
    /// Resolves the grounded wheel's GroundMaterial. For the player it sets pisandoRoca or
    /// pisandoCespedoTierra from soft surfaces, and a soft surface not named "Piedra" clears the
    /// two GameManager stay-on-track flags. Because it runs per wheel, the later wheels in the step
    /// overwrite these flags.
    /// </summary>
    void UpdateGroundMaterial(WheelData wd)
    {
      if (wd.grounded)
      {
        UpdateGroundMaterialCached(wd.hit.collider.sharedMaterial, ref wd.lastPhysicMaterial, ref wd.groundMaterial);
      }
      
      if(miColisionesCoche == null)
      {
        return;
      }
      
      if(miColisionesCoche)
      {
        if(miColisionesCoche.configKart)
        {
          if(miColisionesCoche.configKart.soyJugador)
          {
            if (wd.groundMaterial != null && wd.groundMaterial.surfaceType == GroundMaterial.SurfaceType.Soft)
             {
               
               if(wd.groundMaterial.physicMaterial.name == "Piedra") 
               {
                  pisandoRoca = true;
                  pisandoCespedoTierra = false;
               }
               else
               {
                 GameManager.instance.misionSinSalirseDeLaPistaDuranteLaCarrera = false;
                 GameManager.instance.sinSalirmeDeCarretera = false;
                 pisandoRoca = false;
                 pisandoCespedoTierra = true;
               }

             }
             else
             {
               pisandoCespedoTierra = false;
             }
          }
        }
      }
    }
	/// <summary>
	/// Rolls the body around its local z axis from steering while airborne: 8 degrees per second
	/// toward the steered side, back toward zero twice as fast when steering is within plus or
	/// minus 0.2, limited to plus or minus 20 degrees. The animator is disabled so it doesn't
	/// overwrite the rotation.
	/// </summary>
	void RotarCarroceriaEnVuelo()
    {
      if (!carroceria)
      {
        carroceria = miConfigKart.renderersCarroceria[0].transform.parent.parent.parent;
      }

      if (miConfigKart.miColisionesCoche.m_Animator)
      {
        miConfigKart.miColisionesCoche.m_Animator.enabled = false;
      }

      float speedRotacionDeCarrozeria = 8f;

      // Example: full left steer held for 1 s adds 8 degrees. Centered steering then takes 0.5 s
      // to bring it back to 0.
      if (steerInput < -0.2)
      {
        angulo += Time.deltaTime * speedRotacionDeCarrozeria;
      }
      else if (steerInput < 0.2 && angulo > 0)
      {
        angulo -= Time.deltaTime * speedRotacionDeCarrozeria * 2;
        if (angulo < 0)
        {
          angulo = 0;
        }
      }
      if (steerInput > 0.2)
      {
        angulo -= Time.deltaTime * speedRotacionDeCarrozeria;
      }
      else if (steerInput > -0.2 && angulo < 0)
      {
        angulo += Time.deltaTime * speedRotacionDeCarrozeria * 2;
        if (angulo > 0)
        {
          angulo = 0;
        }
      }

      if (angulo > 20)
      {
        angulo = 20;
      }
      else if (angulo < -20)
      {
        angulo = -20;
      }


      // Only z is replaced; the body keeps its current x and y local angles.
      carroceria.localEulerAngles = new Vector3(carroceria.localEulerAngles.x, carroceria.localEulerAngles.y, angulo);
    }

    Coroutine recolocarCarroceria;
    float angulo;
    /// <summary>
    /// Runs once per frame after landing and returns the body roll to zero at 40 degrees per
    /// second; 20 degrees takes 0.5 s. It then zeroes the whole local rotation, re-enables the
    /// animator and clears its own handle.
    /// </summary>
    IEnumerator RecolocarCarroceria()
    {
      float speedRotacionDeCarrozeria = 40f;

      while (angulo != 0)
      {
        if (angulo < 0)
        {
          angulo += Time.deltaTime * speedRotacionDeCarrozeria;
          if (angulo > 0)
          {
            angulo = 0;
          }
        }
        if (angulo > 0)
        {
          angulo -= Time.deltaTime * speedRotacionDeCarrozeria;
          if (angulo < 0)
          {
            angulo = 0;
          }
        }
        carroceria.localEulerAngles = new Vector3(carroceria.localEulerAngles.x, carroceria.localEulerAngles.y, angulo);
        yield return null;
      }
      carroceria.localEulerAngles = new Vector3(0, 0, 0);
      angulo = 0;

      if (miConfigKart.miColisionesCoche.m_Animator)
      {
        miConfigKart.miColisionesCoche.m_Animator.enabled = true;
      }
      recolocarCarroceria = null;
    }

    /// <summary>
    /// While set, UpdateTransform stops placing the visual wheels of wheels flagged handbrake.
    /// </summary>
    public bool estoyHaciendoEfectoTurbo = false;
    /// <summary>
    /// While set, every material lookup yields no GroundMaterial, so default grip and drag apply,
    /// and the next lookup after it clears is forced.
    /// </summary>
    public bool recolocandoDeGolpe = false;
    bool recalcularLaProximaVez = false;
    /// <summary>
    /// Looks up the GroundMaterial only when the collider's physic material differs from the cached
    /// one, or when a lookup is forced. For the player it also counts soft-surface hits into the
    /// grass and rock counters; this holds for collision contacts routed through ProcessContacts
    /// too. Nothing changes when no GroundMaterialManager was found in OnEnable.
    /// </summary>
    void UpdateGroundMaterialCached(PhysicMaterial colliderMaterial, ref PhysicMaterial cachedMaterial, ref GroundMaterial groundMaterial)
    {
      if (m_groundMaterialManager != null)
      {
        if (colliderMaterial != cachedMaterial || recalcularLaProximaVez == true)
        {
          cachedMaterial = colliderMaterial;
          groundMaterial = m_groundMaterialManager.GetGroundMaterial(colliderMaterial);
        }

        // Counts are split on the exact physic material name "Piedra".
        if (miConfigKart.soyJugador == true)
        {
          if (groundMaterial != null && groundMaterial.surfaceType == GroundMaterial.SurfaceType.Soft)
          {
            if (groundMaterial.physicMaterial.name == "Piedra")
            {
              numRuedasQuePisanRoca++;
            }
            else
            {
              numRuedasQuePisanCesped++;
            }
          }
        }

        // recalcularLaProximaVez is one field shared by all wheels and contacts, so a forced
        // lookup triggered by one wheel is consumed by whichever call comes next.
        if (recolocandoDeGolpe == true)
        {
          groundMaterial = null;
          recalcularLaProximaVez = true;
        }
        else
        {
          recalcularLaProximaVez = false;
        }
      }
    }


    /// <summary>
    /// Editor context-menu action that fits each WheelCollider to its wheel mesh.
    /// </summary>
    [ContextMenu("Adjust WheelColliders to their meshes")]
    void AdjustWheelColliders()
    {
      foreach (var wheel in wheels)
      {
        if (wheel.wheelCollider != null)
        {
          AdjustColliderToWheelMesh(wheel.wheelCollider, wheel.wheelTransform);
        }
      }
    }

    static void AdjustColliderToWheelMesh(WheelCollider wheelCollider, Transform wheelTransform)
    {
      if (wheelTransform == null)
      {
        Debug.LogError(wheelCollider.gameObject.name + ": A Wheel transform is required");
        return;
      }

      // Places the collider origin above the wheel mesh by half the suspension travel, so at mid
      // travel the collider's wheel center coincides with the mesh center.
      wheelCollider.transform.position = wheelTransform.position + wheelTransform.up * wheelCollider.suspensionDistance * 0.5f;
      wheelCollider.transform.rotation = wheelTransform.rotation;

      var meshFilters = wheelTransform.GetComponentsInChildren<MeshFilter>();
      if (meshFilters == null || meshFilters.Length == 0)
      {
        Debug.LogWarning(wheelTransform.gameObject.name + ": Couldn't calculate radius. There are no meshes in the Wheel transform or its children");
        return;
      }

      var bounds = GetScaledBounds(meshFilters[0]);
      for (int i = 1, l = meshFilters.Length; i < l; i++)
      {
        var meshBounds = GetScaledBounds(meshFilters[i]);
        bounds.Encapsulate(meshBounds.min);
        bounds.Encapsulate(meshBounds.max);
      }

      // A round wheel has equal extents on its vertical and forward axes. A difference of more
      // than 1 cm suggests the mesh isn't a wheel or is rotated.
      if (Mathf.Abs(bounds.extents.y - bounds.extents.z) > 0.01f)
      {
        Debug.LogWarning(wheelTransform.gameObject.name + ": The Wheel mesh might not be a correct wheel. The calculated radius is different along forward and vertical axis.");
      }

      // The radius is the vertical half-height of the combined bounds.
      wheelCollider.radius = bounds.extents.y;
    }

    /// <summary>
    /// Scales the mesh's local bounds by the lossy scale. Rotation is not applied, and the bounds
    /// are not moved to world space.
    /// </summary>
    static Bounds GetScaledBounds(MeshFilter meshFilter)
    {
      var bounds = meshFilter.sharedMesh.bounds;
      var lossyScale = meshFilter.transform.lossyScale;

      bounds.max = Vector3.Scale(bounds.max, lossyScale);
      bounds.min = Vector3.Scale(bounds.min, lossyScale);

      return bounds;
    }

    /// <summary>
    /// Editor action that converts the current center-of-mass transform into the parametric sliders
    /// and switches the mode.
    /// </summary>
    [ContextMenu("Convert Center of Mass from Transform to Parametric")]
    void FromTransformToParametricCoM()
    {
      if (centerOfMassTransform != null)
      {
        var frame = ComputeVehicleFrame();
        var comPos = transform.InverseTransformPoint(centerOfMassTransform.position);

        // Example: with the rear axle line at -1.2, the front at 1.3 and the center of mass at z
        // 0.05, the position is 0.5.
        centerOfMassPosition = Mathf.InverseLerp(frame.rearPosition, frame.frontPosition, comPos.z);
        centerOfMassHeightOffset = comPos.y - frame.baseHeight;
        centerOfMassMode = CenterOfMassMode.Parametric;
      }
    }
    #endregion
    #region Physics

    #region State

    /// <summary>
    /// Tag checked on wheel hit colliders to detect kerbs for force feedback.
    /// </summary>
    const string tagPiano = "piano";
    public Vector3 localImpactPosition => m_sumImpactPosition;
    public Vector3 localImpactVelocity => m_sumImpactVelocity;
    /// <summary>
    /// Each contact adds +1 for a Hard surface, -1 for another surface type and 0 for an unknown
    /// material, so impacts on unknown materials count as hard.
    /// </summary>
    public bool isHardImpact => m_sumImpactHardness >= 0;

    public Vector3 localDragPosition => m_localDragPosition;
    public Vector3 localDragVelocity => m_localDragVelocity;
    public bool isHardDrag => m_localDragHardness >= 0;

    public WheelData[] wheelData => m_wheelData;
    public float speed => m_speed;
    public float speedAngle => m_speedAngle;
    public float steerAngle => m_steerAngle;

    /// <summary>
    /// When set, visual wheels spin the opposite way. Physics is not affected.
    /// </summary>
    public bool invertVisualWheelSpinDirection { get; set; }

    public Transform cachedTransform => m_transform;
    public Rigidbody cachedRigidbody => m_rigidbody;

    private Collider[] m_colliders = new Collider[0];
    private int[] m_colLayers = new int[0];
    /// <summary>
    /// Cleared by NoMoverCoche(true). While false, UpdateWheelSleep zeroes the throttle and
    /// steering inputs and the wheel velocity.
    /// </summary>
    private bool mePuedoMover = true;

    #endregion

    #region Physics


    /// <summary>
    /// All values are in the vehicle's local space. frontPosition and rearPosition are the mean z
    /// of the wheels in each group, widths are mean half tracks, baseHeight is the mean
    /// wheel-center height, and middlePoint is the mean wheel z that splits front from rear.
    /// </summary>
    private struct VehicleFrame
    {
      public float frontPosition;
      public float rearPosition;
      public float baseHeight;
      public float frontWidth;
      public float rearWidth;
      public float middlePoint;
    }



    /// <summary>
    /// After the finish, used as the steering input and as a steer angle in degrees.
    /// </summary>
    [HideInInspector] public int randomSteering = 1;
    /// <summary>
    /// One entry per wheel index, written each physics step.
    /// </summary>
    [HideInInspector] public bool[] wheelsGrounded = new bool[4];

    /// <summary>
    /// Turns the inputs into this wheel's demanded drive or brake force. It then splits the tire's
    /// friction circle between longitudinal and lateral force by the slip direction, clamps the
    /// demanded and holding forces to that split, adds ground drag, and sets the wheel's spin from
    /// the force the tire could not transmit.
    /// </summary>
    void ComputeTireForces(WheelData wd)
    {
      // Throttle and the maximum slip allowed for the drive force
      var wheelThrottle = wd.wheel.drive ? throttleInput : 0.0f;
      var wheelMaxDriveSlip = maxDriveSlip;

      // Mathf.Sign returns 1 for 0. Example: throttle 1 while rolling backwards at 3 m/s raises
      // the allowed slip from 4 to 4 + 3 = 7 m/s, so the wheel can spin forward against the
      // motion.
      if (Mathf.Sign(wheelThrottle) != Mathf.Sign(wd.localVelocity.y))
      {
        wheelMaxDriveSlip -= wd.localVelocity.y * Mathf.Sign(wheelThrottle);
      }

      // Brake input and brake parameters
      var wheelBrake = 0.0f;
      var wheelBrakeRatio = 0.0f;
      var wheelBrakeSlip = 0.0f;

      // With both flags set, the larger of the two inputs decides which mode and limits apply; a
      // tie goes to the handbrake.
      if (wd.wheel.brake && wd.wheel.handbrake)
      {
        wheelBrake = Mathf.Max(brakeInput, handbrakeInput);

        if (handbrakeInput >= brakeInput)
        {
          ComputeBrakeValues(wd, handbrakeMode, maxHandbrakeSlip, maxHandbrakeRatio, out wheelBrakeSlip, out wheelBrakeRatio);
        }
        else
        {
          ComputeBrakeValues(wd, brakeMode, maxBrakeSlip, maxBrakeRatio, out wheelBrakeSlip, out wheelBrakeRatio);
        }
      }
      else if (wd.wheel.brake)
      {
        wheelBrake = brakeInput;
        ComputeBrakeValues(wd, brakeMode, maxBrakeSlip, maxBrakeRatio, out wheelBrakeSlip, out wheelBrakeRatio);
      }
      else if (wd.wheel.handbrake)
      {
        wheelBrake = handbrakeInput;
        ComputeBrakeValues(wd, handbrakeMode, maxHandbrakeSlip, maxHandbrakeRatio, out wheelBrakeSlip, out wheelBrakeRatio);
      }

      // Combined input, rolling resistance included
      var absThrottle = Mathf.Abs(wheelThrottle);
      // Examples with rollingResistance 0.05: full throttle gives -0.05 + 1.05 = 1, drive. No
      // input gives -0.05, a light brake of 0.05. Full brake with no throttle gives -0.05 - 0.95 =
      // -1, full braking. A negative value switches the wheel into braking.
      var combinedInput = -rollingResistance + absThrottle * (1.0f + rollingResistance) - wheelBrake * (1.0f - rollingResistance);

      if (combinedInput >= 0)
      {
        wd.finalInput = combinedInput * Mathf.Sign(wheelThrottle);
        wd.isBraking = false;
      }
      else
      {
        wd.finalInput = -combinedInput;
        wd.isBraking = true;
      }

      // Demanded force
      float demandedForce;

      if (wd.isBraking)
      {
        // Braking force is the input times the axle's balanced brake force, with no speed scaling.
        demandedForce = wd.finalInput * GetRampBalancedValue(maxBrakeForce, brakeBalance, wd.positionRatio);
      }
      else
      {
        var balancedDriveForce = GetRampBalancedValue(maxDriveForce, driveBalance, wd.positionRatio);
        // The drive force is scaled by the speed curve and reversed above the speed limit in
        // ComputeDriveForce.
        demandedForce = ComputeDriveForce(wd.finalInput * balancedDriveForce, balancedDriveForce, wd.grounded);
      }

      // Driving aids
      if (wd.grounded)
      {
        if (tractionControl)
        {
          wheelMaxDriveSlip = Mathf.Lerp(wheelMaxDriveSlip, 0.1f, tractionControlRatio);
        }

        if (brakeAssist && brakeInput > handbrakeInput)
        {
          wheelBrakeSlip = Mathf.Lerp(wheelBrakeSlip, 0.1f, brakeAssistRatio);
          wheelBrakeRatio = Mathf.Lerp(wheelBrakeRatio, wheelBrakeRatio * 0.1f, brakeAssistRatio);
        }
      }

      // Tire forces
      if (wd.grounded)
      {
        // Longitudinal slip is ground speed minus wheel surface speed, using the angular velocity
        // from the previous step. Lateral slip is the sideways velocity.
        wd.tireSlip.x = wd.localVelocity.x;
        wd.tireSlip.y = wd.localVelocity.y - wd.angularVelocity * wd.collider.radius;

        float groundGrip;
        float groundDrag;

        if (wd.groundMaterial != null)
        {
          groundGrip = wd.groundMaterial.grip;
          groundDrag = wd.groundMaterial.drag;
        }
        else
        {
          groundGrip = defaultGroundGrip;
          groundDrag = defaultGroundDrag;
        }

        // Radius of the friction circle, for example 1 * 2500 N * 1 = 2500 N for a neutral axle on
        // default ground.
        var forceMagnitude = GetBalancedValue(tireFriction, tireFrictionBalance, wd.positionRatio) * wd.downforce * groundGrip;

        // Minimum longitudinal slip
        float minSlip;

        if (wd.isBraking)
        {
          // Braking allows at least the configured slip, or a ratio of forward speed, whichever is
          // larger.
          var maxSlip = Mathf.Max(Mathf.Abs(wd.localVelocity.y * wheelBrakeRatio), wheelBrakeSlip);
          minSlip = Mathf.Clamp(Mathf.Abs(demandedForce * wd.tireSlip.x) / forceMagnitude, 0.0f, maxSlip);
        }
        else
        {
          // Demanded force times lateral slip over the circle radius reserves part of the circle
          // for longitudinal force. Driving keeps at least 0.1 m/s of slip whenever force is
          // demanded.
          minSlip = Mathf.Min(Mathf.Abs(demandedForce * wd.tireSlip.x) / forceMagnitude, wheelMaxDriveSlip);
          if (demandedForce != 0.0f && minSlip < 0.1f)
          {
            minSlip = 0.1f;
          }
        }

        // Raising the longitudinal slip to the minimum shifts the slip direction, and with it the
        // circle's share, toward forward force.
        if (Mathf.Abs(wd.tireSlip.y) < minSlip)
        {
          wd.tireSlip.y = minSlip * Mathf.Sign(wd.tireSlip.y);
        }

        // Example: radius 3000 N and slip (3, 4) normalize to (0.6, 0.8), giving a limit of 1800 N
        // sideways and 2400 N forward. Signs are dropped because these values are used as
        // symmetric clamps.
        wd.rawTireForce = -forceMagnitude * wd.tireSlip.normalized;
        wd.rawTireForce.x = Mathf.Abs(wd.rawTireForce.x);
        wd.rawTireForce.y = Mathf.Abs(wd.rawTireForce.y);

        // Lateral force is the holding force from UpdateLocalFrame, limited by the lateral grip
        // share.
        wd.tireForce.x = Mathf.Clamp(wd.localRigForce.x, -wd.rawTireForce.x, wd.rawTireForce.x);

        if (wd.isBraking)
        {
          // A brake can only resist motion, so the longitudinal force is the holding force limited
          // by both the grip share and the demanded brake force.
          var maxFriction = Mathf.Min(wd.rawTireForce.y, demandedForce);
          wd.tireForce.y = Mathf.Clamp(wd.localRigForce.y, -maxFriction, maxFriction);
        }
        else
        {
          // When driving, the demanded force is passed on up to the longitudinal grip share.
          wd.tireForce.y = Mathf.Clamp(demandedForce, -wd.rawTireForce.y, wd.rawTireForce.y);
        }

        // Ground drag
        wd.dragForce = -(forceMagnitude * wd.localVelocity.magnitude * groundDrag * 0.001f) * wd.localVelocity;
      }
      else
      {
        wd.tireSlip = Vector2.zero;
        wd.tireForce = Vector2.zero;
        wd.dragForce = Vector2.zero;
      }

      // Wheel angular velocity
      var forceToMaxSlip = wd.isBraking ? brakeForceToMaxSlip : driveForceToMaxSlip;
      // The fraction of force the tire could not transmit. Example: demanding 2000 N and
      // transmitting 1500 N with driveForceToMaxSlip 1000 gives 0.5. When airborne the tire force
      // is zero, so the whole demand counts.
      var slipRatio = Mathf.Clamp01((Mathf.Abs(demandedForce) - Mathf.Abs(wd.tireForce.y)) / forceToMaxSlip);
      float wheelSlip;

      if (wd.isBraking)
      {
        wheelSlip = Mathf.Clamp(-slipRatio * wd.localVelocity.y * wheelBrakeRatio, -wheelBrakeSlip, wheelBrakeSlip);
      }
      else
      {
        wheelSlip = slipRatio * wheelMaxDriveSlip * Mathf.Sign(demandedForce);
      }

      // Example: 10 m/s forward plus 2 m/s of spin on a 0.3 m radius gives 40 rad/s. A braking
      // wheel with negative slip turns slower than the ground.
      wd.angularVelocity = (wd.localVelocity.y + wheelSlip) / wd.collider.radius;
    }

    /// <summary>
    /// Applies the longitudinal force at the contact point and the lateral force at the raised
    /// anti-roll point. Equal and opposite forces go to a non-kinematic body under the wheel.
    /// </summary>
    void ApplyTireForces(WheelData wd)
    {
      if (wd.grounded)
      {
        if (!disallowRuntimeChanges)
        {
          wd.forceDistance = GetWheelForceDistance(wd.collider);
        }

        var forwardForce = wd.hit.forwardDir * (wd.tireForce.y + wd.dragForce.y);
        var sidewaysForce = wd.hit.sidewaysDir * (wd.tireForce.x + wd.dragForce.x);
        // Forward force stays at ground level; only the sideways force is lifted by antiRoll and
        // shifted by handlingBias.
        var sidewaysForcePoint = GetSidewaysForceAppPoint(wd, wd.hit.point);

        m_rigidbody.AddForceAtPosition(forwardForce, wd.hit.point);
        m_rigidbody.AddForceAtPosition(sidewaysForce, sidewaysForcePoint);

        // Reaction forces on the ground body
        var otherRigidbody = wd.hit.collider.attachedRigidbody;
        if (otherRigidbody != null && !otherRigidbody.isKinematic)
        {
          otherRigidbody.AddForceAtPosition(-forwardForce, wd.hit.point);
          otherRigidbody.AddForceAtPosition(-sidewaysForce, sidewaysForcePoint);
        }
      }
    }

    /// <summary>
    /// Public so other code can find the same application point. Example: antiRoll 0.2 and
    /// forceDistance 0.6 lift the point 0.12 along the wheel's up axis.
    /// </summary>
    public Vector3 GetSidewaysForceAppPoint(WheelData wd, Vector3 contactPoint)
    {
      var forcePoint = contactPoint + wd.transform.up * antiRoll * wd.forceDistance;

      if (wd.wheel.steer && wd.steerAngle != 0 && Mathf.Sign(wd.steerAngle) != Mathf.Sign(wd.tireSlip.x))
      {
        // Example: a 2.5 wheelbase with handlingBias 1 moves the point 1.25 forward; 0 moves it
        // 1.25 back; 0.5 doesn't move it.
        forcePoint += wd.transform.forward * (m_vehicleFrame.frontPosition - m_vehicleFrame.rearPosition) * (handlingBias - 0.5f);
      }

      return forcePoint;
    }

    /// <summary>
    /// Drift angle of a tire in radians, measured against the absolute forward speed so that it
    /// keeps its sign when reversing. It is 0 below 0.01 m/s to avoid noise near standstill.
    /// </summary>
    static float ComputeSlipAngle(Vector2 localVelocity)
    {
      if (localVelocity.magnitude > 0.01f)
      {
        return Mathf.Atan2(localVelocity.x, Mathf.Abs(localVelocity.y));
      }

      return 0.0f;
    }

    /// <summary>
    /// Combines the longitudinal slip, scaled by the sideways share of the velocity, with
    /// tireSlip.y into one magnitude. Near standstill it returns the plain slip magnitude.
    /// </summary>
    static float ComputeCombinedSlip(Vector2 localVelocity, Vector2 tireSlip)
    {
      var localSpeed = localVelocity.magnitude;
      if (localSpeed > 0.01f)
      {
        var forwardTireSlip = tireSlip.x * localVelocity.x / localSpeed;
        var sidewaysTireSlip = tireSlip.y;
        return Mathf.Sqrt(forwardTireSlip * forwardTireSlip + sidewaysTireSlip * sidewaysTireSlip);
      }

      return tireSlip.magnitude;
    }

    /// <summary>
    /// Called only when computeExtendedTireData is on. downforceRatio is 1 when the wheel carries
    /// exactly its share of the vehicle's weight.
    /// </summary>
    void ComputeExtendedTireData(WheelData wd, float referenceDownforce)
    {
      wd.combinedTireSlip = ComputeCombinedSlip(wd.localVelocity, wd.tireSlip);
      wd.downforceRatio = wd.hit.force / referenceDownforce;
    }

    /// <summary>
    /// Below the speed limit for the current direction, it scales the force down only when pushing
    /// along the motion, so braking against motion keeps full force. At or above the limit it
    /// returns a force back toward the limit, plus any demand against the motion.
    /// </summary>
    float ComputeDriveForce(float demandedForce, float maxForce, bool grounded)
    {
      var dynSpeed = Mathf.Abs(m_speed);
      var limitSpeed = (m_speed >= 0 ? maxSpeedForward : maxSpeedReverse);

      if (dynSpeed < limitSpeed)
      {
        if (m_speed >= 0 && demandedForce > 0 || m_speed <= 0 && demandedForce < 0)
        {
          // The remaining fraction of the speed range goes through CommonTools.BiasedLerp, shaped
          // by forceCurveShape, and the result scales the maximum force.
          maxForce *= CommonTools.BiasedLerp(1.0f - dynSpeed / limitSpeed, forceCurveShape, m_forceBiasCtx);
        }

        return Mathf.Clamp(demandedForce, -maxForce, maxForce);
      }

      // Example: a forward limit of 27.78 and a speed of 30.56 give 1 - 1.1 = -0.1, so 10% of the
      // maximum force pushes back. The Max keeps this at no more than the full force.
      var oppositeForce = maxForce * Mathf.Max(1.0f - dynSpeed / limitSpeed, -1.0f) * Mathf.Sign(m_speed);

      // Throttle against the motion is added to the push-back and clamped. Throttle along the
      // motion is ignored above the limit.
      if ((m_speed < 0 && demandedForce > 0) || (m_speed > 0 && demandedForce < 0))
      {
        // Oposer force to the motor
        oppositeForce = Mathf.Clamp(oppositeForce + demandedForce, -maxForce, maxForce);
      }

      return oppositeForce;
    }

    /// <summary>
    /// In Slip mode the wheel may slip up to the fixed maximum at any speed. In Ratio mode the
    /// limit follows the wheel's forward speed, and brakeRatio is the fraction of that speed the
    /// wheel may lose.
    /// </summary>
    void ComputeBrakeValues(WheelData wd, BrakeMode mode, float maxSlip, float maxRatio, out float brakeSlip, out float brakeRatio)
    {
      if (mode == BrakeMode.Slip)
      {
        brakeSlip = maxSlip;
        brakeRatio = 1.0f;
      }
      else
      {
        brakeSlip = Mathf.Abs(wd.localVelocity.y);
        brakeRatio = maxRatio;
      }
    }

    /// <summary>
    /// Spins and places the visual wheel and caliper, and records in rayHit where the visual wheel
    /// touches. Visuals are hidden when the collider is disabled or inactive. Without any visual
    /// transforms, it only copies the physics hit into rayHit.
    /// </summary>
    void UpdateTransform(WheelData wd, float deltaTime)
    {
      if (wd.wheel.wheelTransform != null || wd.wheel.caliperTransform != null)
      {
        if (wd.collider.enabled && wd.collider.gameObject.activeInHierarchy)
        {
          var visualAngularVelocity = wd.angularVelocity * deltaTime;
          if (invertVisualWheelSpinDirection)
          {
            visualAngularVelocity = -visualAngularVelocity;

          }
          // Keeps the visual angle within one turn (tau radians), so it doesn't grow without
          // bound.
          wd.angularPosition = (wd.angularPosition + visualAngularVelocity) % CommonTools.tau;
          float rayDist;

          if (wheelPositionMode == PositionMode.Fast)
          {
            // Distance from the collider origin down to the visual wheel center: the extended part
            // of the suspension travel plus 5% of the radius. Example: travel 0.2, compression 0.5
            // and radius 0.3 give 0.1 + 0.015 = 0.115.
            rayDist = wd.collider.suspensionDistance * (1 - wd.suspensionCompression) + wd.collider.radius * 0.05f;

            wd.rayHit.point = wd.hit.point;
            wd.rayHit.normal = wd.hit.normal;
          }
          else if (Physics.Raycast(wd.origin, -wd.transform.up, out wd.rayHit, wd.collider.suspensionDistance + wd.collider.radius, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
          {
            // When the physics layers of the ray hit and the wheel don't collide, the wheel
            // physics ignored that surface, so the suspension-based position is used instead of
            // the ray.
            if (Physics.GetIgnoreLayerCollision(wd.collider.gameObject.layer, wd.rayHit.collider.gameObject.layer))
            {
              rayDist = wd.collider.suspensionDistance * (1 - wd.suspensionCompression) + wd.collider.radius * 0.05f;
              wd.rayHit.point = wd.hit.point;
              wd.rayHit.normal = wd.hit.normal;
            }
            else
            {
              // Sits the wheel 5% of a radius into the surface, matching the offset in the other
              // branches.
              rayDist = wd.rayHit.distance - wd.collider.radius * 0.95f;
            }
          }
          else
          {
            // No ground within reach: the wheel hangs at full extension.
            rayDist = wd.collider.suspensionDistance + wd.collider.radius * 0.05f;
          }
          // Moves down from the collider origin along its up axis.
          var localPos = wd.transform.position - wd.transform.up * rayDist;

          if (wd.wheel.caliperTransform != null)
          {
            wd.wheel.caliperTransform.gameObject.SetActive(true);
            wd.wheel.caliperTransform.position = localPos;
            wd.wheel.caliperTransform.rotation = wd.transform.rotation * Quaternion.Euler(0, wd.steerAngle, 0);
          }

          // The turbo effect leaves the visuals of handbrake wheels to other code.
          if (wd.wheel.wheelTransform != null && !(estoyHaciendoEfectoTurbo == true && wd.wheel.handbrake == true))
          {
            wd.wheel.wheelTransform.gameObject.SetActive(true);
            if (wd.isWheelChildOfCaliper)
            {
              wd.wheel.wheelTransform.localRotation = Quaternion.Euler(wd.angularPosition * Mathf.Rad2Deg, 0, 0);
            }
            else
            {
              wd.wheel.wheelTransform.position = localPos;
              wd.wheel.wheelTransform.rotation = wd.transform.rotation * Quaternion.Euler(wd.angularPosition * Mathf.Rad2Deg, wd.steerAngle, 0);
            }
          }
        }
        else
        {
          if (wd.wheel.wheelTransform)
          {
            wd.wheel.wheelTransform.gameObject.SetActive(false);
          }

          if (wd.wheel.caliperTransform)
          {
            wd.wheel.caliperTransform.gameObject.SetActive(false);
          }
          return;
        }
      }
      else
      {
        wd.rayHit.point = wd.hit.point;
        wd.rayHit.normal = wd.hit.normal;
      }
    }

    /// <summary>
    /// Keeps only the yaw, lifts the body 1.6 m and stops all motion. MoveRotation and MovePosition
    /// take effect in the next physics step.
    /// </summary>
    public void ResetVehicle()
    {
      var rot = transform.localEulerAngles;
      m_rigidbody.MoveRotation(Quaternion.Euler(0, rot.y, 0));
      m_rigidbody.MovePosition(m_rigidbody.position + Vector3.up * 1.6f);
      m_rigidbody.velocity = Vector3.zero;
      m_rigidbody.angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// Must be paired with EnableCollidersRaycast, which restores the layers saved here. Null
    /// entries are skipped in both.
    /// </summary>
    void DisableCollidersRaycast()
    {
      for (int i = 0, l = m_colliders.Length; i < l; i++)
      {
        if (m_colliders[i] == null)
          continue;

        var col = m_colliders[i].gameObject;

        m_colLayers[i] = col.layer;
        col.layer = 2; // IgnoreRaycast layer
      }
    }

    void EnableCollidersRaycast()
    {
      for (int i = 0, l = m_colliders.Length; i < l; i++)
      {
        if (m_colliders[i] == null)
          continue;

        m_colliders[i].gameObject.layer = m_colLayers[i];
      }
    }

    /// <summary>
    /// Casts between two points, ignoring this vehicle's colliders and triggers. Returns the hit
    /// point, or to when nothing is hit.
    /// </summary>
    public Vector3 RaycastOthers(Vector3 from, Vector3 to, int layerMask = Physics.DefaultRaycastLayers)
    {
      var ray = to - from;
      DisableCollidersRaycast();
      var ret = Physics.Raycast(from, ray, out RaycastHit hitObstacle, ray.magnitude, layerMask, QueryTriggerInteraction.Ignore);
      EnableCollidersRaycast();

      return ret == false ? to : hitObstacle.point;
    }

    /// <summary>
    /// Sphere cast that ignores this vehicle's colliders. Returns the hit distance, or maxDistance
    /// when nothing is hit.
    /// </summary>
    public float SphereRaycastOthers(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask = Physics.DefaultRaycastLayers)
    {
      DisableCollidersRaycast();
      var hit = Physics.SphereCast(origin, radius, direction, out RaycastHit hitInfo, maxDistance, layerMask, QueryTriggerInteraction.Ignore);
      EnableCollidersRaycast();

      return hit ? hitInfo.distance : maxDistance;
    }

    #endregion

    #region Vehicle configuration

    /// <summary>
    /// Vertical distance from the contact patch up to the center of mass, with the wheel at its
    /// spring target. Example: center of mass y 0.5, collider y 0.3, radius 0.3, target 0.5 and
    /// travel 0.2 give 0.5 - 0.3 + 0.3 + 0.1 = 0.6.
    /// </summary>
    float GetWheelForceDistance(WheelCollider col)
    {
      return m_rigidbody.centerOfMass.y -
             m_transform.InverseTransformPoint(col.transform.position).y +
             col.radius +
             (1.0f - col.suspensionSpring.targetPosition) * col.suspensionDistance;
    }

    /// <summary>
    /// Sets the spring's target position to the static sag under the wheel's sprung weight, and
    /// stiffens a spring too soft to carry that weight within its travel. Disabled colliders are
    /// left alone.
    /// </summary>
    void UpdateWheelCollider(WheelCollider col)
    {
      if (col.enabled == false)
        return;

      var spring = col.suspensionSpring;
      // Despite its name, this is the weight in newtons, for example 250 kg * 9.81 = 2452.5 N.
      var bodyMass = -col.sprungMass * Physics.gravity.y;

      // Static sag. Example: 2452.5 N on a 35000 N/m spring gives 0.07 m, which over 0.2 m of
      // travel is a target of 0.35.
      var force = bodyMass / spring.spring;
      spring.targetPosition = Mathf.Clamp01(force / col.suspensionDistance);

      // Stiffness at which the weight uses exactly the full travel, here 12262.5 N/m. The target
      // above was computed with the old stiffness, so a raised spring only affects the target on
      // the next call.
      var minForce = bodyMass / col.suspensionDistance;
      if (spring.spring < minForce)
      {
        spring.spring = minForce;
      }

      col.suspensionSpring = spring;
    }

    public static float RpmToW = 0.10471976f; // PI / 30
    public static float WToRpm = 9.549296f; // 30 / PI

    /// <summary>
    /// Only stiffness is set on the stored friction curve, and both collider directions get it, so
    /// the built-in tire friction produces no force.
    /// </summary>
    void SetupWheelCollider(WheelCollider col)
    {
      m_colliderFriction.stiffness = 0.0f;
      col.sidewaysFriction = m_colliderFriction;
      col.forwardFriction = m_colliderFriction;

      // No bloqueo las ruedas que no giran porque me da la sensación de que la rueda maciza en sí ya frena el movimiento
      col.motorTorque = 1e-5f;
    }

    /// <summary>
    /// Passing true blocks motion through UpdateWheelSleep; false allows it again.
    /// </summary>
    public void NoMoverCoche(bool noMover)
    {
      if (noMover == false)
      {
        mePuedoMover = true;
      }
      else
      {
        mePuedoMover = false;
      }
    }

    /// <summary>
    /// Lets a wheel sleep, by setting motorTorque to 0, when the vehicle is effectively stopped,
    /// and keeps it awake with a tiny torque otherwise. Outside GameManager or in Menu it changes
    /// nothing.
    /// </summary>
    void UpdateWheelSleep(WheelData wd)
    {
      if (GameManager.instance == null || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.Menu)
      {
        return;
      }

      // Zeroes throttle and steering but doesn't return, so the sleep test below still runs.
      if (mePuedoMover == false)
      {
        wd.collider.motorTorque = 0;
        wd.localVelocity = Vector3.zero;
        throttleInput = 0;
        steerInput = 0;
      }

      // In these race and vehicle states the wheel is put to sleep and the throttle is cleared
      // every step.
      if (GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.IniciandoCarrera || GameManager.instance.estadoActualDelJuego == GameManager.estadosDelJuego.EsperandoJugadoresEnCarrera || congelado == true || m_rigidbody.isKinematic == true || chafado == true || carreraFinalizada == true)
      {
        wd.collider.motorTorque = 0;
        wd.localVelocity = Vector3.zero;
        throttleInput = 0;
        return;
      }

      // Sleep wheel if it's below a certain tangential speed and state controls allow it
      if (wd.localVelocity.magnitude < sleepVelocity && Time.time - m_lastStrongImpactTime > 0.2f)
      {
        // Only below sleepVelocity and at least 0.2 s after a strong impact. The wheel sleeps when
        // it is braking and its grip can hold the counter-force in both directions, or when a
        // handbrake wheel exists and the handbrake is held above 0.1.
        if ((wd.isBraking && wd.rawTireForce.y >= Mathf.Abs(wd.localRigForce.y) && wd.rawTireForce.x >= Mathf.Abs(wd.localRigForce.x)) ||
             (m_usesHandbrake && handbrakeInput > 0.1f))
        {
          wd.collider.motorTorque = 0.0f;
          return;
        }
      }

      // The tiny torque keeps the wheel awake without noticeably driving it.
      wd.collider.motorTorque = 1e-5f;

    }

    /// <summary>
    /// Splits the wheels at their mean local z into front and rear groups and averages position,
    /// half track and height per group. Example: wheels at z 1.3, 1.3, -1.2, -1.2 give a mean of
    /// 0.05, front 1.3 and rear -1.2.
    /// </summary>
    VehicleFrame ComputeVehicleFrame()
    {
      // Calculate the average wheel position in the local space of the vehicle
      var meanPosition = 0.0f;
      var numCounted = 0;

      foreach (var wheel in wheels)
      {
        if (wheel.wheelCollider != null)
        {
          meanPosition += transform.InverseTransformPoint(wheel.wheelCollider.transform.TransformPoint(wheel.wheelCollider.center)).z;
          numCounted++;
        }
      }

      // With no valid colliders every value stays 0.
      if (numCounted > 0)
      {
        meanPosition /= numCounted;
      }

      // Calculate the size of the axis
      var frontPosition = 0.0f;
      var frontWidth = 0.0f;
      var frontCount = 0;
      var rearPosition = 0.0f;
      var rearWidth = 0.0f;
      var rearCount = 0;
      var baseHeight = 0.0f;
      var baseHeightCount = 0;

      foreach (var wheel in wheels)
      {
        if (wheel.wheelCollider != null)
        {
          var localCenter = transform.InverseTransformPoint(wheel.wheelCollider.transform.TransformPoint(wheel.wheelCollider.center));

          var pos = localCenter.z;
          var halfWidth = Mathf.Abs(localCenter.x);

          // A wheel exactly at the mean counts as front, matching positionRatio in OnEnable.
          if (pos >= meanPosition)
          {
            frontPosition += pos;
            frontWidth += halfWidth;
            frontCount++;
          }
          else
          {
            rearPosition += pos;
            rearWidth += halfWidth;
            rearCount++;
          }

          baseHeight += localCenter.y;
          baseHeightCount++;
        }
      }

      if (frontCount > 0)
      {
        frontPosition /= frontCount;
        frontWidth /= frontCount;
      }

      if (rearCount > 0)
      {
        rearPosition /= rearCount;
        rearWidth /= rearCount;
      }
      else
      {
        // When all wheels share one z, none falls behind the mean, so the rear takes the front
        // values and the wheelbase becomes zero.
        rearPosition = frontPosition;
        rearWidth = frontWidth;
      }

      if (baseHeightCount > 0)
      {
        baseHeight /= baseHeightCount;
      }

      return new VehicleFrame { frontPosition = frontPosition, rearPosition = rearPosition, baseHeight = baseHeight, frontWidth = frontWidth, rearWidth = rearWidth, middlePoint = meanPosition };
    }
    /// <summary>
    /// Recomputed every physics step unless disallowRuntimeChanges is set. It only assigns when the
    /// value changed, so an unchanged center of mass is not rewritten.
    /// </summary>
    void ConfigureCenterOfMass()
    {
      if (centerOfMassMode == CenterOfMassMode.Parametric)
      {
        var localCOM = new Vector3(0, m_vehicleFrame.baseHeight + centerOfMassHeightOffset,
                                    Mathf.Lerp(m_vehicleFrame.rearPosition, m_vehicleFrame.frontPosition, centerOfMassPosition));

        if (m_rigidbody.centerOfMass != localCOM)
        {
          m_rigidbody.centerOfMass = localCOM;
        }
      }
      else if (centerOfMassTransform != null)
      {
        var localCOM = m_transform.InverseTransformPoint(centerOfMassTransform.position);
        if (m_rigidbody.centerOfMass != localCOM)
        {
          m_rigidbody.centerOfMass = localCOM;
        }
      }
    }

    #endregion

    #region Control
    /// <summary>
    /// Ends the race for this vehicle: resets the pilot animation, stops the respawn feedback, sets
    /// carreraFinalizada (which makes fixedUpdate coast with handbrake and random steer), disables
    /// the IRDS AI controller, flags ColisionesCoche and its network object as finished, and counts
    /// the car in cochesEnMeta.
    /// </summary>
    public void TerminarCarrera()
    {

      miConfigKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(true);
      miConfigKart.piloto.animacionesPiloto.OnAnimacionCogerSuelo(false);
      miConfigKart.piloto.animacionesPiloto.CogerSueloBool = false;

      if (miConfigKart.soyJugador)
      {
        GameManager.instance.ForceFeedback(GameManager.ForceFeedbackCase.Respawn, 0);
      }
      carreraFinalizada = true;

      var iRDSCarControllerAI = GetComponent<IRDS.AI.IRDSCarControllerAI>();
      if (iRDSCarControllerAI)
      {
        iRDSCarControllerAI.enabled = false;
      }

      if (miColisionesCoche == false)
      {
        miColisionesCoche = GetComponent<ColisionesCoche>();
      }

      miColisionesCoche.finCarrera = true;
      miColisionesCoche.m_cochePhoton.finCarrera = true;

      GameManager.instance.cochesEnMeta++;

      // Coroutines can only start on an active object, so an inactive vehicle skips the follow-up.
      if (gameObject && gameObject.activeInHierarchy)
      {
        StartCoroutine(TermninarCarreraFrameSiguiente());
      }
    }

    /// <summary>
    /// Clears the held powerup and drift, runs the mission checks for an online player, then, for
    /// AI or head-only control only, waits 0.1 s and picks a finishing animation by race position.
    /// </summary>
    IEnumerator TermninarCarreraFrameSiguiente()
    {
      miColisionesCoche.ResetearPowerupEnMano();
      miColisionesCoche.DesactivarDerrape(false);

      if (GameManager.instance.heJugadoConAlguien == true && miColisionesCoche.configKart.soyJugador == true && Config.modoDeJuego != Config.ModosDeJuego.carreraOffline)
      {
        if (Config.monetizacion != Config.Monetizacion.ArcadeVR)
        {
          Progreso.PlayerProgreso.instance.ComprobarMisionesCarreraAlFinalizar();
        }
      }

      if (esDeIA == true || Config.tipoControl == PlayerGenerico.TipoControlesVR.soloCabeza)
      {
        yield return new WaitForSeconds(0.1f);

        if (!miConfigKart)
        {
          miConfigKart = transform.transform.GetComponent<ConfiguracionKart>();
        }

        miConfigKart.piloto.animacionesPiloto.ResetearAnimacionesPowerups(true);
        int animFin = 1;
        // Example: 3rd of 8 gives 0.375, which picks animation 4 to 11. Integer Random.Range
        // excludes its upper bound, so the three bands are 1-3, 4-11 and 12-14.
        int puestoPlayer = PartidaSync.instance.datosCoches[miConfigKart.miColisionesCoche.m_cochePhoton.photonView.viewID].posicion;
        float porcentajeFin = (float)puestoPlayer / (float)PartidaSync.instance.datosCoches.Count;
        if (puestoPlayer == 1 || porcentajeFin < 0.25f)
        {
          animFin = UnityEngine.Random.Range(1, 4);
        }
        else if (porcentajeFin <= 0.75f)
        {
          animFin = UnityEngine.Random.Range(4, 12);
        }
        else
        {
          animFin = UnityEngine.Random.Range(12, 15);
        }
        miConfigKart.piloto.miAnimator.SetInteger("Final", animFin);
        // A non-AI car moves its wheel-hand IK targets onto the pilot's hand bones with fixed
        // poses and hides the remote hand renderers. An AI car adjusts the remote right hand and
        // switches the visible left hand.
        if (miConfigKart.miColisionesCoche.bEsUnCocheDeLaIA == false)
        {
          miConfigKart.piloto.limbManoDcha.gameObject.SetActive(false);
          miConfigKart.piloto.limbManoIzda.gameObject.SetActive(false);

          var mTargetIKParaManoVolanteDchaAux = miConfigKart.piloto.targetIKParaManoVolanteDcha.parent;
          var mTargetIKParaManoVolanteIzdaAux = miConfigKart.piloto.targetIKParaManoVolanteIzda.parent;

          mTargetIKParaManoVolanteDchaAux.gameObject.SetActive(true);
          mTargetIKParaManoVolanteIzdaAux.gameObject.SetActive(true);

          mTargetIKParaManoVolanteIzdaAux.SetParent(miConfigKart.piloto.tHuesoManoIzda);
          mTargetIKParaManoVolanteDchaAux.SetParent(miConfigKart.piloto.tHuesoManoDcha);

          mTargetIKParaManoVolanteIzdaAux.localPosition = new Vector3(0, 0, 0);
          mTargetIKParaManoVolanteIzdaAux.localEulerAngles = new Vector3(-0.42f, 92.161f, 177.3f);

          mTargetIKParaManoVolanteDchaAux.localPosition = new Vector3(0, 0, 0);
          mTargetIKParaManoVolanteDchaAux.localEulerAngles = new Vector3(-76.23f, 31.38f, -96.45f);

          miConfigKart.piloto.raymanManoRemotaDcha.miRenderer.enabled = false;
          miConfigKart.piloto.raymanManoRemotaIzda.miRenderer.enabled = false;
        }
        else
        {
          miConfigKart.piloto.tManoRemotaDcha.localEulerAngles = new Vector3(86.55f, 101.65f, -192.96f);
          miConfigKart.piloto.tManoRemotaIzda.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
          miConfigKart.piloto.RendererDeManoQueAgarraVolanteIzquierda.SetActive(false);
        }
      }
    }
    #endregion

    #region Wheels and drag

    /// <summary>
    /// Only its stiffness is set, to 0, in SetupWheelCollider. Every collider receives a copy of
    /// this struct.
    /// </summary>
    WheelFrictionCurve m_colliderFriction;

    #endregion

    #region Impact and drag

    public delegate void OnImpact();

    /// <summary>
    /// Invoked from HandleImpacts. Listeners read the averaged local impact through current and the
    /// localImpact properties.
    /// </summary>
    public OnImpact onImpact;

    /// <summary>
    /// Running sums of per-collision impact averages in local space, and how many collisions
    /// contributed. HandleImpacts divides by the count, then resets them.
    /// </summary>
    int m_sumImpactCount;
    Vector3 m_sumImpactPosition = Vector3.zero;
    Vector3 m_sumImpactVelocity = Vector3.zero;
    int m_sumImpactHardness;
    float m_lastImpactTime;

    Vector3 m_localDragPosition = Vector3.zero;
    Vector3 m_localDragVelocity = Vector3.zero;
    int m_localDragHardness;

    /// <summary>
    /// Time of the last collision above 4 m/s relative speed. UpdateWheelSleep won't sleep wheels
    /// for 0.2 s after it.
    /// </summary>
    float m_lastStrongImpactTime;

    PhysicMaterial m_lastImpactedMaterial;
    GroundMaterial m_impactedGroundMaterial;

    private void OnCollisionEnter(Collision collision)
    {
      // Skipping strong collisions may make the vehicle enter sleep mode and feel stuck
      if (collision.relativeVelocity.magnitude > 4.0f)
      {
        m_lastStrongImpactTime = Time.time;
      }

      if (processContacts)
      {
        ProcessContacts(collision, true);
      }
    }

    void OnCollisionStay(Collision collision)
    {
      if (processContacts)
      {
        ProcessContacts(collision, false);
      }
    }

    /// <summary>
    /// Sorts each contact by its normal speed. Approaching faster than impactThreeshold, or any
    /// contact on enter when relative speed exceeds impactMinSpeed, is an impact; within the
    /// threshold it is a slide; separating faster is ignored. It averages each group and adds
    /// impacts to the running sums, while slides update the drag state.
    /// </summary>
    void ProcessContacts(Collision col, bool forceImpact)
    {
      var count = 0;
      var impactPos = Vector3.zero;
      var impactVel = Vector3.zero;
      var impactHardness = 0;

      var dragCount = 0;
      var dragPos = Vector3.zero;
      var dragVel = Vector3.zero;
      var dragHardness = 0;
      var impactMagSqr = impactMinSpeed * impactMinSpeed;

      foreach (var contact in col.contacts)
      {
        var otherColl = contact.otherCollider;
        int hardness = 0;

        // Grab ground material (if available)
        UpdateGroundMaterialCached(otherColl.sharedMaterial, ref m_lastImpactedMaterial, ref m_impactedGroundMaterial);

        if (m_impactedGroundMaterial != null)
        {
          // A contact with no known ground material keeps hardness 0.
          hardness = m_impactedGroundMaterial.surfaceType == GroundMaterial.SurfaceType.Hard ? +1 : -1;
        }

        // Estimate velocity of contact point

        var velocity = m_rigidbody.GetPointVelocity(contact.point);
        if (otherColl.attachedRigidbody != null)
        {
          velocity -= otherColl.attachedRigidbody.GetPointVelocity(contact.point);
        }

        // Check for impact
        var speed = Vector3.Dot(velocity, contact.normal);

        if (speed < -impactThreeshold || (forceImpact && col.relativeVelocity.sqrMagnitude > impactMagSqr))
        {
          count++;
          impactPos += contact.point;
          impactVel += col.relativeVelocity;
          impactHardness += hardness;
        }
        // Check for sensing sliding contact 
        else if (speed < impactThreeshold)
        {
          // Drag uses the contact point's own relative velocity. Impacts use the collision's
          // overall relative velocity.
          dragCount++;
          dragPos += contact.point;
          dragVel += velocity;
          dragHardness += hardness;
        }
      }

      // Save to sum of impact
      if (count > 0)
      {
        // Averaging per collision keeps a collision with many contacts from outweighing one with
        // few.
        var inv = 1.0f / count;
        impactPos *= inv;
        impactVel *= inv;

        m_sumImpactCount++;
        // Stored in local space, so listeners get the position and direction relative to the
        // vehicle.
        m_sumImpactPosition += m_transform.InverseTransformPoint(impactPos);
        m_sumImpactVelocity += m_transform.InverseTransformDirection(impactVel);
        m_sumImpactHardness += impactHardness;
      }

      if (dragCount > 0)
      {
        var inv = 1.0f / dragCount;
        dragPos *= inv;
        dragVel *= inv;
        UpdateDragState(m_transform.InverseTransformPoint(dragPos), m_transform.InverseTransformDirection(dragVel), dragHardness);
      }
    }

    /// <summary>
    /// Reports at most one impact per interval: it averages the collected collisions, invokes
    /// onImpact with current set to this vehicle, then clears the sums.
    /// </summary>
    void HandleImpacts()
    {
      // Check if we have impacts and invoke listeners
      if ((Time.time - m_lastImpactTime) >= impactInterval && m_sumImpactCount > 0)
      {
        var inv = 1.0f / m_sumImpactCount;
        m_sumImpactPosition *= inv;
        m_sumImpactVelocity *= inv;

        if (onImpact != null)
        {
          current = this;
          onImpact();
          current = null;
        }

        m_sumImpactCount = 0;
        m_sumImpactPosition = Vector3.zero;
        m_sumImpactVelocity = Vector3.zero;
        m_sumImpactHardness = 0;
        // The next report is allowed once impactInterval has passed since this shifted time.
        // Example: interval 0.2 and random 0.4 shift it by up to 0.08, so gaps range from 0.12 to
        // 0.28 s.
        m_lastImpactTime = Time.time + impactInterval * UnityEngine.Random.Range(-impactIntervalRandom, impactIntervalRandom);
      }
    }
    #endregion

    /// <summary>
    /// Scales by bias for positionRatio 1 and by 1 - bias for 0, doubled so that the two axles
    /// average to the value. Example: value 1 with bias 0.6 gives 1.2 front and 0.8 rear.
    /// </summary>
    public static float GetBalancedValue(float value, float bias, float positionRatio)
    {
      var mA = bias;
      var mB = 1.0f - bias;
      return value * (positionRatio * mA + (1.0f - positionRatio) * mB) * 2.0f;
    }

    /// <summary>
    /// Keeps the favoured axle at the full value and ramps the other down. Example: bias 0.7 gives
    /// 1.0 front and 0.6 rear; bias 0.5 gives both the full value.
    /// </summary>
    public static float GetRampBalancedValue(float value, float bias, float positionRatio)
    {
      var mA = Mathf.Clamp01(2.0f * bias);
      var mB = Mathf.Clamp01(2.0f * (1.0f - bias));
      return value * (positionRatio * mA + (1.0f - positionRatio) * mB);
    }

    /// <summary>
    /// Moves the smoothed drag state toward a sliding contact when one has noticeable velocity.
    /// Otherwise it only fades the velocity toward zero and keeps the last position and hardness.
    /// </summary>
    void UpdateDragState(Vector3 dragPosition, Vector3 dragVelocity, int dragHardness)
    {
      if (dragVelocity.sqrMagnitude > 0.001f)
      {
        // Follow drag state rapidly
        m_localDragPosition = Vector3.Lerp(m_localDragPosition, dragPosition, 10.0f * Time.deltaTime);
        // Frame-rate dependent smoothing: at 0.02 s per call, the position moves 20% and the
        // velocity 40% of the way toward the new contact.
        m_localDragVelocity = Vector3.Lerp(m_localDragVelocity, dragVelocity, 20.0f * Time.deltaTime);
        m_localDragHardness = dragHardness;
      }
      else
      {
        // Follow drag state slowly
        m_localDragVelocity = Vector3.Lerp(m_localDragVelocity, Vector3.zero, 10.0f * Time.deltaTime);
      }
    }
    #endregion
  }
}

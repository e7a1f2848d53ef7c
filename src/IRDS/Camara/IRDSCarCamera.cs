/*
 * A Unity chase camera that follows one car from a list of candidate cars found in the scene,
 * keeping itself behind and above a target transform with damped heading and height every
 * LateUpdate. Start gathers the candidates, builds a grid of camera view points indexed by car and
 * view, and chooses a main car. It then either starts the race or runs an intro in which a dummy
 * rigidbody is steered along the race waypoints. LateStart binds the real car one frame later. The
 * changeTarget and changeView methods move the row and column indices into the grid and copy that
 * view point's height, distance and damping into the fields LateUpdateCall reads, while Initialize
 * resets state and reruns Start whenever the race restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IRDS.AI;
using IRDS.Game;
using Progreso;
using UnityEngine;
using UnityEngine.UI;

namespace IRDS.Camara
{
    public class IRDSCarCamera : MonoBehaviour
    {
        /// <summary>
        /// Signature of the callback that the target-switching methods invoke after they have set a
        /// new target.
        /// </summary>
        public delegate void OnTargetChanged();

        /// <summary>
        /// Vertical offset above the target's y that the camera aims for; every target or view
        /// switch overwrites it with the selected view point's height.
        /// </summary>
        public float height = 1f;

        /// <summary>
        /// Rate used to lerp the camera's y toward the target height, multiplied by Time.deltaTime
        /// and currentDampingSpeedMultiplier; at 3 and 60 fps the camera covers 3 * (1/60) * 1 = 5%
        /// of the remaining gap each frame.
        /// </summary>
        public float heightDamping = 3f;

        /// <summary>
        /// Rate for both the heading lerp and the smoothing of the target's velocity, scaled the
        /// same way as heightDamping.
        /// </summary>
        public float rotationDamping = 3f;

        /// <summary>
        /// Distance behind the target along the camera's yaw. When it is zero and distanceSides is
        /// also zero, LateUpdateCall skips all placement.
        /// </summary>
        public float distance = 4f;

        public LayerMask ignoreLayers = -1;

        /// <summary>
        /// Children of the "RoadCamera_Pos" object, without that object itself; stays null when the
        /// scene has no such object.
        /// </summary>
        private List<Transform> roadpointsList;

        /// <summary>
        /// Transform followed this frame: a view point under a car, a car itself, or the intro
        /// dummy.
        /// </summary>
        public Transform target;

        /// <summary>
        /// The main car picked at startup, kept apart from target because target holds the intro
        /// dummy while initialView is set.
        /// </summary>
        private Transform target1;

        /// <summary>
        /// Smoothed horizontal velocity from the previous frame, used as the starting point of the
        /// next frame's Lerp.
        /// </summary>
        private Vector3 prevVelocity = Vector3.zero;

        private Vector3 currentVelocity = Vector3.zero;

        public bool audioAtenuationOn = true;

        public float timeToFadeAudio = 0.1f;

        /// <summary>
        /// Volume step added per frame when AudioTempAtenuation fades sound back in; at 0.01 the
        /// fade from 0 to 1 takes about 100 frames.
        /// </summary>
        public float audioAugmentRatio = 0.01f;

        public Transform roadPoints;

        /// <summary>
        /// When true, target switches follow the car transform instead of a view point, and
        /// changeView leaves the target unchanged.
        /// </summary>
        public bool roadCamera;

        /// <summary>
        /// Row index shared by potentialTarget and the first dimension of cameraViewsTransform.
        /// Both must stay aligned, so initializeViews rebuilds the rows in list order whenever the
        /// list changes.
        /// </summary>
        private int targetIndex;

        private int currentRoadpoint;

        /// <summary>
        /// Index into IRDSWPManager.waypoints that the intro dummy is currently heading for.
        /// </summary>
        private int currentWaypoint;

        private int previousRoadpoint;

        /// <summary>
        /// Cars the camera can follow. A car qualifies when it has a Drivetrain, or an AI
        /// controller flagged for external physics, and it is never added twice.
        /// </summary>
        private List<IRDSCarControllInput> potentialTarget = new List<IRDSCarControllInput>();

        /// <summary>
        /// Dummy object with a gravity-free Rigidbody that the intro steers through the waypoints;
        /// it is created once and reused when Initialize reruns Start.
        /// </summary>
        private GameObject cameraToFollow;

        private Vector3 prevVelocityTarget;

        private Vector3 velocity;

        private bool justOnce;

        /// <summary>
        /// Position of the intro dummy in the current waypoint's local space; its magnitude decides
        /// when the dummy steers toward the next waypoint.
        /// </summary>
        private Vector3 RelativeWaypointPosition = new Vector3(0f, 0f, 0f);

        public Text initalCounter;

        /// <summary>
        /// Level settings found in the scene; they supply initialViewSpeed and the first player's
        /// preferred view.
        /// </summary>
        private IRDSLevelLoadVariables loadedSettings;

        public int zoomFactorMin = 5;

        public int zoomFactorMax = 25;

        public int zoomingDistance = 100;

        /// <summary>
        /// Static, so every instance shares it. While true the intro runs; a key press or missing
        /// waypoints clear it.
        /// </summary>
        public static bool initialView = true;

        /// <summary>
        /// Scale applied to the intro dummy's velocity; replaced by the level settings value when
        /// those settings exist.
        /// </summary>
        public float initialViewSpeed = 50f;

        /// <summary>
        /// A non-zero value skips the standard behind-and-above placement but keeps the rest of the
        /// follow logic running, even when distance is zero.
        /// </summary>
        public Vector3 distanceSides = Vector3.zero;

        private int viewIndex;

        /// <summary>
        /// Grid of view points indexed by [car row, view column]. A car with fewer views than the
        /// widest car leaves null cells at the end of its row.
        /// </summary>
        private IRDSCameraPosition[,] cameraViewsTransform;

        /// <summary>
        /// Only colliders with this tag pull the camera toward the target in CollisionDetection.
        /// </summary>
        private static string colisionadorConCamaraIRDSStr = "ColisionadorConCamaraIRDS";

        public float dampingSpeedMultiplierMin = 0.1f;

        public float dampingSpeedMultiplierMax = 1f;

        public float dampingMinSpeed = 5f;

        public float dampingMaxSpeed = 20f;

        /// <summary>
        /// For each candidate index, the depth point finder's transform under that car, or null
        /// when the car has none.
        /// </summary>
        private Transform[] depthObject;

        /// <summary>
        /// When true, every LookAt step in LateUpdateCall is skipped.
        /// </summary>
        public bool desactivarRotacion;

        /// <summary>
        /// Extra rotation: y is added to the heading used for placement, and x and z are added to
        /// the local euler angles after LookAt.
        /// </summary>
        public Vector3 externalRotation = Vector3.zero;

        public float delayStartTime;

        private float lastDelayTime;

        /// <summary>
        /// When true after the intro, LateUpdateCall returns at once and leaves the camera where it
        /// is. During the intro it also stops a key press from auto-starting the race.
        /// </summary>
        public bool freeCamera;

        public bool forceFreeCamera;

        public bool isColliding;

        /// <summary>
        /// Seconds a tagged obstacle has blocked the line from target to camera; it resets whenever
        /// nothing tagged is hit.
        /// </summary>
        private float count;

        /// <summary>
        /// Latch set once the target has been moved onto the selected grid cell after the intro, so
        /// that snap happens only once until Initialize clears it.
        /// </summary>
        private bool wasOnRoadMode;

        /// <summary>
        /// When set, the next follow frame snaps the height instead of lerping it; Start sets it.
        /// </summary>
        private bool forzarPosicion = true;

        /// <summary>
        /// Heading counterpart of forzarPosicion: the first follow frame takes the desired yaw
        /// directly.
        /// </summary>
        private bool forzarRotacion = true;

        public bool overrideRotation;

        /// <summary>
        /// Switches to a look-at that keeps the pitch left by the earlier steps and adds the
        /// external roll.
        /// </summary>
        public bool overrideLookAt;

        /// <summary>
        /// When true, LateUpdateCall does not move the camera's position, only its rotation.
        /// </summary>
        public bool overridePosition;

        public bool overrideFieldOfView;

        public bool overrideCollisionCorrection;

        public float sidesDamping;

        public bool activateDampingSpeed;

        /// <summary>
        /// Multiplies every damping rate in LateUpdateCall; LateStart sets it to 1 one frame after
        /// Start.
        /// </summary>
        public float currentDampingSpeedMultiplier;

        /// <summary>
        /// Heading carried between frames when the view takes its rotation from waypoints.
        /// </summary>
        private float lastRotation;

        /// <summary>
        /// A value of -1 marks these vertical-mobile values as not yet set, so the first frame
        /// seeds them instead of lerping from -1.
        /// </summary>
        private float antiguaX = -1f;

        private float antiguaY = -1f;

        private float anteriorFactorVelocidad = -1f;

        /// <summary>
        /// During the intro, makes the dummy look at each waypoint using that waypoint's up vector.
        /// </summary>
        public bool useTargetUpVector;

        public bool runCameraInFixedUpdate;

        /// <summary>
        /// Lets the camera keep following while Time.timeScale is 0.
        /// </summary>
        public bool ignoreTimeScale;

        /// <summary>
        /// Rigidbody on the target's root. LateUpdateCall does nothing while it is null and reads
        /// its velocity for smoothing and field of view.
        /// </summary>
        private Rigidbody targetRigidbody;

        [HideInInspector]
        public Camera myCamera;

        /// <summary>
        /// Invoked after changeTarget, changeTarget(int) and ChangeToPlayerCar set a new target.
        /// </summary>
        public OnTargetChanged onTargetChanged;

        private VolumetricFogAndMist.VolumetricFogPosT volFogPos;

        private VolumetricFogAndMist.VolumetricFog volFog;

        /// <summary>
        /// Records whether the fog component was enabled at Start.
        /// </summary>
        private bool scriptsActivos;

        private bool diferenteY;

        /// <summary>
        /// Pitch saved before the overrideLookAt LookAt so it can be put back afterwards.
        /// </summary>
        private float rotY;

        /// <summary>
        /// Yaw offset added to the heading that the camera lerps toward.
        /// </summary>
        public float anguloExternoY;

        /// <summary>
        /// Roll applied to the placement rotation and written into the camera's local z angle.
        /// </summary>
        public float anguloExternoZ;

        /// <summary>
        /// Sets the static intro flag, so the change applies to every instance and to the next
        /// Start.
        /// </summary>
        public static void SetInitialView(bool flag)
        {
            initialView = flag;
        }

        public static bool GetInitialView()
        {
            return initialView;
        }

        public Transform GetTarget()
        {
            return target;
        }

        /// <summary>
        /// Only flips the mode; the new mode takes effect on the next target switch.
        /// </summary>
        public void ActivateRoadCamera()
        {
            AudioAtenuation();
            roadCamera = true;
        }

        public void DeactivateRoadCamera()
        {
            AudioAtenuation();
            roadCamera = false;
        }

        /// <summary>
        /// Adds the car only if it qualifies and is not already listed, then rebuilds the view grid
        /// in every case so its rows match the list again.
        /// </summary>
        public void AddOpponent(IRDSCarControllInput newOpp)
        {
            IRDSCarControllerAI controladorIA = newOpp.GetComponent<IRDSCarControllerAI>();
            if (newOpp.Drivetrain || (controladorIA != null && controladorIA.isExternalCarPhysics))
            {
                if (!potentialTarget.Contains(newOpp))
                {
                    potentialTarget.Add(newOpp);
                }
            }
            initializeViews();
        }

        /// <summary>
        /// Returns whether the car was in the list. After the grid is rebuilt, a null target moves
        /// on to the next car; otherwise targetIndex is found again, because removal can shift the
        /// rows.
        /// </summary>
        public bool RemoveOpponent(IRDSCarControllInput Opp)
        {
            bool result = potentialTarget.Remove(Opp);
            initializeViews();
            if (target == null)
            {
                changeTarget();
                return result;
            }
            targetIndex = FindTargetIndex();
            return result;
        }

        public float GetHeight()
        {
            return height;
        }

        public void SetHeight(float val)
        {
            height = val;
        }

        public float GetHeightDamping()
        {
            return heightDamping;
        }

        public void SetHeightDamping(float val)
        {
            heightDamping = val;
        }

        public float GetRotationDamping()
        {
            return rotationDamping;
        }

        public void SetRotationDamping(float val)
        {
            rotationDamping = val;
        }

        public float GetDistance()
        {
            return distance;
        }

        public void SetDistance(float val)
        {
            distance = val;
        }

        /// <summary>
        /// Places the camera at once with no damping: distance behind the target along its yaw plus
        /// externalRotation.y, at the target's y plus height, looking at it. For a target at the
        /// origin facing +z, with distance 4 and height 1, the camera lands at (0, 1, -4) before
        /// the x and z offsets are applied.
        /// </summary>
        public void SetTargetPosition()
        {
            float anguloDeseado = target.eulerAngles.y;
            float anguloActual = base.transform.eulerAngles.y;
            anguloActual = anguloDeseado;
            Quaternion rotacionActual = Quaternion.Euler(0f, externalRotation.y + anguloActual, 0f);
            float alturaDeseada = target.position.y + height;
            float alturaActual = base.transform.position.y;
            alturaActual = alturaDeseada;
            base.transform.position = target.position;
            base.transform.position -= rotacionActual * (Vector3.forward * distance);
            Vector3 position = base.transform.position;
            position.y = alturaActual;
            base.transform.position = position;
            base.transform.LookAt(target);
            base.transform.localEulerAngles += new Vector3(externalRotation.x, 0f, externalRotation.z);
        }

        /// <summary>
        /// Clears the per-race indices, latches and candidate list, then reruns Start; OnEnable
        /// hooks this to the race restart event. The intro dummy object is kept.
        /// </summary>
        public void Initialize()
        {
            currentRoadpoint = 0;
            currentWaypoint = 0;
            potentialTarget.Clear();
            roadCamera = false;
            wasOnRoadMode = false;
            justOnce = false;
            targetIndex = 0;
            previousRoadpoint = 0;
            Start();
        }

        /// <summary>
        /// Paired with OnDisable so a disabled camera does not react to restarts.
        /// </summary>
        private void OnEnable()
        {
            IRDSStatistics.onRaceRestarted += Initialize;
        }

        private void OnDisable()
        {
            IRDSStatistics.onRaceRestarted -= Initialize;
        }

        /// <summary>
        /// Builds the candidate list and the view grid, picks the main car and the starting row,
        /// then begins either the intro or the race, and schedules LateStart.
        /// </summary>
        private void Start()
        {
            myCamera = GetComponent<Camera>();
            if ((bool)FindObjectOfType(typeof(IRDSLevelLoadVariables)))
            {
                loadedSettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
            }
            // Starts from the inspector target; the scan below runs only when that is empty.
            target1 = target;
            if ((bool)loadedSettings)
            {
                initialViewSpeed = loadedSettings.initialViewSpeed;
            }
            int indiceCandidato = 0;
            IRDSCarControllInput[] controlesCoches = FindObjectsOfType(typeof(IRDSCarControllInput)) as IRDSCarControllInput[];
            foreach (IRDSCarControllInput controlCoche in controlesCoches)
            {
                IRDSCarControllerAI controladorIA = controlCoche.GetComponent<IRDSCarControllerAI>();
                // The same rule AddOpponent uses, applied to every car input in the scene.
                if ((controlCoche.Drivetrain || (controladorIA != null && controladorIA.isExternalCarPhysics)) && !potentialTarget.Contains(controlCoche))
                {
                    potentialTarget.Add(controlCoche);
                }
            }
            indiceCandidato = 0;
            if (!target1)
            {
                // Prefers a car whose input has carPilot or whose AI is the player. The loop does
                // not break, so the last match in list order wins; the first candidate is the
                // fallback.
                foreach (IRDSCarControllInput candidato in potentialTarget)
                {
                    IRDSCarControllerAI controladorIA = candidato.GetComponent<IRDSCarControllerAI>();
                    if (candidato.GetComponent<IRDSCarControllInput>().carPilot || (controladorIA != null && controladorIA.IsPlayer))
                    {
                        target1 = candidato.transform;
                        targetIndex = indiceCandidato;
                    }
                    indiceCandidato++;
                }
                if (!target1 && potentialTarget.Count > 0)
                {
                    target1 = potentialTarget[0].transform;
                }
            }
            if (potentialTarget.Count > 0)
            {
                int indiceProfundidad = 0;
                // Indexed like potentialTarget; cars without a depth point finder leave a null
                // entry.
                depthObject = new Transform[potentialTarget.Count];
                foreach (IRDSCarControllInput candidato in potentialTarget)
                {
                    if ((bool)candidato.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>())
                    {
                        depthObject[indiceProfundidad] = candidato.GetComponentInChildren<IRDSObjectDepthPointFinder>().transform;
                    }
                    indiceProfundidad++;
                }
            }
            initializeViews();
            // On a client that is not the network master, picks the first grid row whose first
            // view point's root is the local player's transform.
            if (!PhotonNetwork.isMasterClient)
            {
                for (int j = 0; j < cameraViewsTransform.GetLength(0); j++)
                {
                    if (!(cameraViewsTransform[j, 0] == null) && cameraViewsTransform[j, 0].transform.root == GameManager.instance.tJugador)
                    {
                        targetIndex = j;
                        break;
                    }
                }
            }
            getRoadPoints();
            // The intro replaces the target with the dummy placed at the first waypoint and seeds
            // its velocity toward the current waypoint. Because the dummy has no parent,
            // target.root is the dummy and the Rigidbody found is its own.
            if (initialView)
            {
                if (cameraToFollow == null)
                {
                    cameraToFollow = new GameObject();
                    cameraToFollow.AddComponent<Rigidbody>();
                }
                cameraToFollow.GetComponent<Rigidbody>().useGravity = false;
                cameraToFollow.name = "DummyCamTarget";
                if (IRDSWPManager.waypoints != null)
                {
                    cameraToFollow.transform.position = IRDSWPManager.waypoints[0].position;
                    target = cameraToFollow.transform;
                    prevVelocityTarget = Vector3.zero;
                    velocity = Vector3.Slerp(prevVelocityTarget, target.InverseTransformPoint(IRDSWPManager.waypoints[currentWaypoint].position), Time.deltaTime) * 50f;
                    targetRigidbody = target.root.GetComponent<Rigidbody>();
                }
            }
            if (initalCounter != null)
            {
                initalCounter.enabled = false;
            }
            // Without the intro, the race starts now unless the level is set to start manually;
            // with the intro, initialRaceView starts it on a key press.
            if (!initialView)
            {
                lastDelayTime = Time.time;
                if (IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance != null && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.startRaceManually)
                {
                    IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.StartTheRace();
                }
            }
            else
            {
                StartCoroutine(initialRaceView());
            }
            // Makes the first follow frame snap instead of lerp, so the camera does not sweep in
            // from wherever it was.
            forzarPosicion = true;
            forzarRotacion = true;
            if ((bool)target)
            {
                base.transform.position = target.position;
            }
            volFog = GetComponent<VolumetricFogAndMist.VolumetricFog>();
            volFogPos = GetComponent<VolumetricFogAndMist.VolumetricFogPosT>();
            if ((bool)volFog)
            {
                scriptsActivos = volFog.enabled;
            }
            // Defers binding the real target by one frame.
            StartCoroutine(LateStart());
        }

        /// <summary>
        /// One frame after Start, binds the main car: in online mode the chosen car or the local
        /// player's transform (giving up if neither exists), otherwise the chosen car or the first
        /// candidate. If the intro is still running, target stays on the dummy and LateUpdateCall
        /// moves it to the grid later. Sets the statistics' current car and applies the preferred
        /// view; with no candidates the target becomes null and LateUpdateCall does nothing.
        /// </summary>
        private IEnumerator LateStart()
        {
            yield return null;
            currentDampingSpeedMultiplier = 1f;
            if (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline)
            {
                if (!target1)
                {
                    if (!GameManager.instance.tJugador)
                    {
                        yield break;
                    }
                    target1 = GameManager.instance.tJugador;
                }
                if (!initialView)
                {
                    target = target1;
                    targetRigidbody = target.root.GetComponent<Rigidbody>();
                }
                IRDSStatistics.CurrentCar = target1.GetComponent<IRDSCarControllerAI>();
                justOnce = true;
                if ((bool)loadedSettings)
                {
                    changeView(loadedSettings.firstPlayerSettings.preferredCameraView);
                }
            }
            else if (potentialTarget.Count > 0)
            {
                if (!target1)
                {
                    target1 = potentialTarget[0].transform;
                }
                if (!initialView)
                {
                    target = target1;
                    targetRigidbody = target.root.GetComponent<Rigidbody>();
                }
                IRDSStatistics.CurrentCar = target1.GetComponent<IRDSCarControllerAI>();
                justOnce = true;
                if ((bool)loadedSettings)
                {
                    changeView(loadedSettings.firstPlayerSettings.preferredCameraView);
                }
            }
            else
            {
                target = null;
            }
        }

        /// <summary>
        /// The camera is placed first, then the camera manager, if present, is asked to render with
        /// that placement.
        /// </summary>
        private void LateUpdate()
        {
            LateUpdateCall();
            if ((bool)GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa && (bool)GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.camaraManager)
            {
                GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.camaraManager.RenderCamIRDS();
            }
        }

        /// <summary>
        /// Two modes: on vertical mobile a fixed-axis overhead follow; otherwise a damped chase of
        /// target using the current grid cell's settings, followed by collision pull-in.
        /// </summary>
        private void LateUpdateCall()
        {
            if (Progreso.PlayerProgreso.instance.verticalMobile)
            {
                // Defaults for the point ahead of the target and the world-space offsets; they are
                // used unscaled when there is no player kart config.
                float distanciaDelante = 10f;
                float desplazamientoAdelante = 35f;
                float desplazamientoArriba = 20f;
                if ((bool)GameManager.instance.configKartJugador)
                {
                    Debug.Log(GameManager.instance.configKartJugador.miRigidBody.velocity.magnitude);
                    // Maps speed clamped to 0–45 onto 0–1; for example 22.5 gives 0.5.
                    float factorVelocidad = Mathf.Clamp(GameManager.instance.configKartJugador.miRigidBody.velocity.magnitude, 0f, 45f) / 45f;
                    if (anteriorFactorVelocidad == -1f)
                    {
                        anteriorFactorVelocidad = factorVelocidad;
                    }
                    // Low-pass filters the factor by lerping from last frame's value by deltaTime.
                    factorVelocidad = Mathf.Lerp(anteriorFactorVelocidad, factorVelocidad, Time.deltaTime);
                    anteriorFactorVelocidad = factorVelocidad;
                    // With a factor of 0.5: look-ahead 10 * 0.5 * 2.2 = 11, forward offset 10 + 25
                    // * 0.5 = 22.5, up offset 10 + 10 * 0.5 = 15.
                    distanciaDelante *= factorVelocidad * 2.2f;
                    float desplazamientoAdelanteObjetivo = 10f + (desplazamientoAdelante - 10f) * factorVelocidad;
                    float desplazamientoArribaObjetivo = 10f + (desplazamientoArriba - 10f) * factorVelocidad;
                    if (antiguaX == -1f)
                    {
                        antiguaX = desplazamientoAdelante;
                    }
                    if (antiguaY == -1f)
                    {
                        antiguaY = desplazamientoArriba;
                    }
                    desplazamientoAdelante = Mathf.Lerp(antiguaX, desplazamientoAdelanteObjetivo, Time.deltaTime * 0.1f);
                    desplazamientoArriba = Mathf.Lerp(antiguaY, desplazamientoArribaObjetivo, Time.deltaTime * 0.1f);
                    // The next frame lerps from these targets, not from the lerped values just
                    // computed.
                    antiguaX = desplazamientoAdelanteObjetivo;
                    antiguaY = desplazamientoArribaObjetivo;
                }
                // Offsets are along world +z and world up rather than the target's axes, so the
                // view keeps a fixed orientation; roll is then zeroed.
                Vector3 puntoMirada = target.position + target.forward * distanciaDelante;
                base.transform.position = puntoMirada;
                base.transform.position += Vector3.forward * desplazamientoAdelante;
                base.transform.position += Vector3.up * desplazamientoArriba;
                base.transform.LookAt(puntoMirada);
                Vector3 eulerAngles = base.transform.eulerAngles;
                eulerAngles.z = 0f;
                base.transform.eulerAngles = eulerAngles;
            }
            else
            {
                // In online mode, keeps waiting each frame until the local player exists, then
                // binds it as the main target.
                if (!target1 && (Config.modoDeJuego == Config.ModosDeJuego.carreraOnline))
                {
                    if (!target1)
                    {
                        if (!GameManager.instance.tJugador)
                        {
                            return;
                        }
                        target1 = GameManager.instance.tJugador;
                    }
                    target = target1;
                    targetRigidbody = target.root.GetComponent<Rigidbody>();
                    IRDSStatistics.CurrentCar = target.GetComponent<IRDSCarControllerAI>();
                    justOnce = true;
                    if ((bool)loadedSettings)
                    {
                        changeView(loadedSettings.firstPlayerSettings.preferredCameraView);
                    }
                }
                if (freeCamera && !initialView)
                {
                    return;
                }
                if (target != null)
                {
                    if (targetRigidbody == null)
                    {
                        return;
                    }
                    // Smooths the target's velocity, dropping the vertical part.
                    currentVelocity = Vector3.Lerp(prevVelocity, targetRigidbody.velocity, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
                    currentVelocity.y = 0f;
                    prevVelocity = currentVelocity;
                    // While paused, stops after the smoothing unless ignoreTimeScale is set.
                    if (!(Time.timeScale != 0f) && !ignoreTimeScale)
                    {
                        return;
                    }
                    // Once the intro is over, moves the target from the dummy or car onto the
                    // selected view point, a single time per race.
                    if (!wasOnRoadMode && !initialView && cameraViewsTransform.Length > 0)
                    {
                        if (!target)
                        {
                            if (!GameManager.instance.tJugador)
                            {
                                // With no target and no local player, reports the disconnect and
                                // skips this frame.
                                GameManager.instance.DisconnectedOnline("#TryingToConnect");
                                return;
                            }
                            target = GameManager.instance.tJugador;
                        }
                        if (target != cameraViewsTransform[targetIndex, viewIndex].transform)
                        {
                            target = cameraViewsTransform[targetIndex, viewIndex].transform;
                            targetRigidbody = target.root.GetComponent<Rigidbody>();
                        }
                        wasOnRoadMode = true;
                    }
                    bool hayDistanciaLateral = distanceSides.sqrMagnitude != 0f;
                    if (!(distance == 0f) || hayDistanciaLateral)
                    {
                        if (!overrideFieldOfView && !initialView && cameraViewsTransform.Length > 0)
                        {
                            // Speed times the view's multiplier over 70, clamped to 0–1; at 35 m/s
                            // with a multiplier of 1 that is 0.5, halfway between min and max FOV.
                            // The FOV closes 5% of the gap per frame, and only while the player's
                            // kart is not in turbo.
                            float t = Mathf.Clamp01(targetRigidbody.velocity.magnitude * cameraViewsTransform[targetIndex, viewIndex].fieldOfViewChangeSpeedMultiplier / 70f);
                            if ((Config.juegoSinVR && (bool)GameManager.instance && (bool)GameManager.instance.configKartJugador) && ((bool)GameManager.instance.configKartJugador.miColisionesCoche && !GameManager.instance.configKartJugador.miColisionesCoche.estoyEnTurbo))
                            {
                                myCamera.fieldOfView += (Mathf.Lerp(cameraViewsTransform[targetIndex, viewIndex].minFieldOfView, cameraViewsTransform[targetIndex, viewIndex].maxFieldOfView, t) - myCamera.fieldOfView) * 0.05f;
                            }
                        }
                        float anguloDeseado = target.eulerAngles.y;
                        // Some views take their heading from the waypoint the current car is on,
                        // or the pit waypoint when it is in the pits, smoothed from the previous
                        // frame's heading.
                        if (cameraViewsTransform.Length > 0 && IRDSStatistics.GetCurrentCar() != null && cameraViewsTransform[targetIndex, viewIndex].getRotationFromWaypoints)
                        {
                            anguloDeseado = ((!IRDSStatistics.GetCurrentCar().NavigateTWaypoints.onPits) ? Mathf.LerpAngle(lastRotation, IRDSStatistics.GetCurrentCar().NavigateTWaypoints.waypoints[IRDSStatistics.GetCurrentCar().CurrentWaypointS].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier) : Mathf.LerpAngle(lastRotation, IRDSWPManager.waypointsPits[IRDSStatistics.GetCurrentCar().CurrentWaypointS].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier));
                            lastRotation = anguloDeseado;
                        }
                        float anguloActual = base.transform.eulerAngles.y;
                        // Snaps on the first frame, then lerps toward the heading plus the extra
                        // yaw.
                        anguloActual = ((!forzarRotacion) ? Mathf.LerpAngle(anguloActual, anguloDeseado + anguloExternoY, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier) : anguloDeseado);
                        forzarRotacion = false;
                        Quaternion rotacionActual = Quaternion.Euler(0f, externalRotation.y + anguloActual, anguloExternoZ);
                        // Standard placement: distance behind along the damped yaw, at the damped
                        // height.
                        if (!overridePosition && !hayDistanciaLateral)
                        {
                            float alturaDeseada = target.position.y + height;
                            float alturaActual = base.transform.position.y;
                            if (forzarPosicion)
                            {
                                alturaActual = alturaDeseada;
                                forzarPosicion = false;
                            }
                            else
                            {
                                alturaActual = Mathf.Lerp(alturaActual, alturaDeseada, heightDamping * Time.deltaTime * currentDampingSpeedMultiplier);
                            }
                            // Without the player's kart collision component, or during a bomb
                            // explosion, the frame ends here, before look-at and collision
                            // correction.
                            if (!GameManager.instance.configKartJugador || !GameManager.instance.configKartJugador.miColisionesCoche || GameManager.instance.miCochePhoton.sufriendoExplosionBomba)
                            {
                                return;
                            }
                            base.transform.position = target.position;
                            base.transform.position -= rotacionActual * (Vector3.forward * distance);
                            Vector3 position = base.transform.position;
                            position.y = alturaActual;
                            base.transform.position = position;
                        }
                        if (!overrideLookAt && !desactivarRotacion)
                        {
                            if (useTargetUpVector)
                            {
                                base.transform.LookAt(target, Vector3.up);
                            }
                            else
                            {
                                base.transform.LookAt(target);
                            }
                        }
                        // Forces the roll to the external z angle, then adds the externalRotation
                        // offsets.
                        Vector3 localEulerAngles = base.transform.localEulerAngles;
                        localEulerAngles.z = anguloExternoZ;
                        base.transform.localEulerAngles = localEulerAngles;
                        base.transform.localEulerAngles += new Vector3(externalRotation.x, 0f, externalRotation.z);
                        CollisionDetection(rotacionActual);
                        // Looks at the target but restores the pitch held before, and adds the
                        // external roll to the z angle.
                        if (overrideLookAt && !desactivarRotacion && !GameManager.instance.miCochePhoton.sufriendoExplosionBomba)
                        {
                            rotY = base.transform.eulerAngles.x;
                            base.transform.LookAt(target.position);
                            base.transform.eulerAngles = new Vector3(rotY, base.transform.eulerAngles.y, base.transform.eulerAngles.z + anguloExternoZ);
                        }
                    }
                }
            }
        }

        private void SmoothLookAt(Vector3 newDirection)
        {
            // Eases toward the direction at 0.05 * deltaTime per call, a very slow turn.
            base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(newDirection), Time.deltaTime * 0.05f);
        }

        /// <summary>
        /// Casts a line from the target raised by height to the camera on the camera collision
        /// layer, ignoring the target's own hierarchy. Only hits with the camera-collider tag act:
        /// after more than 0.01 s of blocking, the camera moves to 0.28 in front of the hit along
        /// the same yaw. For a hit 3 units from the origin, the camera ends 2.72 behind and height
        /// above the target.
        /// </summary>
        private void CollisionDetection(Quaternion currentRotation)
        {
            if (!overrideCollisionCorrection)
            {
                // Subtracting (0, -height, 0) raises the origin by height.
                Vector3 origin = target.transform.position - new Vector3(0f, 0f - height, 0f);
                if (Physics.Linecast(origin, base.transform.position, out var hitInfo, GameManager.instance.layerCamaraIRDS) && hitInfo.transform != null && !(hitInfo.transform.root == target.root))
                {
                    if (!hitInfo.transform.CompareTag(colisionadorConCamaraIRDSStr))
                    {
                        count = 0f;
                        return;
                    }
                    count += Time.deltaTime;
                    if (count > 0.01f)
                    {
                        float distanciaFinal = Vector3.Distance(origin, hitInfo.point) - 0.28f;
                        base.transform.position = target.position - (currentRotation * Vector3.forward * distanciaFinal + new Vector3(0f, 0f - height, 0f));
                    }
                }
                else
                {
                    count = 0f;
                }
            }
        }

        /// <summary>
        /// Moves to the next row cyclically (with 3 cars, index 2 wraps to 0). If that car has no
        /// view in the current column, changeView searches for one. The view's settings are then
        /// copied in, and the target becomes the view point, or the car itself when roadCamera is
        /// on.
        /// </summary>
        public void changeTarget()
        {
            AudioAtenuation();
            if (potentialTarget.Count > 0)
            {
                if (targetIndex < potentialTarget.Count - 1)
                {
                    targetIndex++;
                }
                else
                {
                    targetIndex = 0;
                }
                if (!cameraViewsTransform[targetIndex, viewIndex])
                {
                    changeView();
                }
                height = cameraViewsTransform[targetIndex, viewIndex].height;
                heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
                distance = cameraViewsTransform[targetIndex, viewIndex].distance;
                rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
                heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
                IRDSStatistics.CurrentCar = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();
                target = ((!roadCamera) ? cameraViewsTransform[targetIndex, viewIndex].transform : IRDSStatistics.CurrentCar.transform);
                targetRigidbody = target.root.GetComponent<Rigidbody>();
                if (onTargetChanged != null)
                {
                    onTargetChanged();
                }
            }
        }

        public void AudioAtenuation()
        {
        }

        /// <summary>
        /// Mutes the listener, waits the given time, then raises the volume by audioAugmentRatio
        /// each frame until it reaches 1.
        /// </summary>
        private IEnumerator AudioTempAtenuation(float time)
        {
            AudioListener.volume = 0f;
            yield return new WaitForSeconds(time);
            while (AudioListener.volume < 1f)
            {
                AudioListener.volume += audioAugmentRatio;
                yield return null;
            }
        }

        /// <summary>
        /// Walks at most one full lap starting after the current row and stops at the first car
        /// with a pilot or a player AI. If none matches, the Count steps bring targetIndex back to
        /// where it began.
        /// </summary>
        public void ChangeToPlayerCar()
        {
            AudioAtenuation();
            if (potentialTarget.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < potentialTarget.Count; i++)
            {
                targetIndex = IncreaseIndex(targetIndex, potentialTarget.Count);
                IRDSCarControllerAI controladorIA = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();
                if (potentialTarget[targetIndex].GetCarPilot() || (controladorIA != null && controladorIA.IsPlayer))
                {
                    if (!cameraViewsTransform[targetIndex, viewIndex])
                    {
                        changeView();
                    }
                    height = cameraViewsTransform[targetIndex, viewIndex].height;
                    heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
                    distance = cameraViewsTransform[targetIndex, viewIndex].distance;
                    rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
                    heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
                    IRDSStatistics.CurrentCar = controladorIA;
                    target = ((!roadCamera) ? cameraViewsTransform[targetIndex, viewIndex].transform : IRDSStatistics.CurrentCar.transform);
                    targetRigidbody = target.root.GetComponent<Rigidbody>();
                    if (onTargetChanged != null)
                    {
                        onTargetChanged();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The same one-lap search as ChangeToPlayerCar, matching the instance ID of the car's
        /// input component.
        /// </summary>
        public void changeTarget(int instanceID)
        {
            AudioAtenuation();
            if (potentialTarget.Count <= 0)
            {
                return;
            }
            for (int i = 0; i < potentialTarget.Count; i++)
            {
                targetIndex = IncreaseIndex(targetIndex, potentialTarget.Count);
                if (potentialTarget[targetIndex].GetInstanceID() == instanceID)
                {
                    if (!cameraViewsTransform[targetIndex, viewIndex])
                    {
                        changeView();
                    }
                    height = cameraViewsTransform[targetIndex, viewIndex].height;
                    heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
                    distance = cameraViewsTransform[targetIndex, viewIndex].distance;
                    rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
                    heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
                    IRDSStatistics.CurrentCar = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();
                    target = ((!roadCamera) ? cameraViewsTransform[targetIndex, viewIndex].transform : IRDSStatistics.CurrentCar.transform);
                    targetRigidbody = target.root.GetComponent<Rigidbody>();
                    if (onTargetChanged != null)
                    {
                        onTargetChanged();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The current car's race position is used directly as an index into the driver array,
        /// wrapping to 0 past the end. Without candidates or statistics it falls back to cycling
        /// rows.
        /// </summary>
        public void changeTargetbyPosition()
        {
            AudioAtenuation();
            if (potentialTarget.Count > 0 && IRDSMonobehaviorSingleton<IRDSStatistics>.Instance != null)
            {
                int currentCarPosition = IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.GetCurrentCarPosition();
                if (currentCarPosition > IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.GetAllDrivers().Length - 1)
                {
                    currentCarPosition = 0;
                }
                changeTarget(IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.GetAllDrivers()[currentCarPosition].GetCarInputs().GetInstanceID());
            }
            else
            {
                changeTarget();
            }
        }

        /// <summary>
        /// Picks the driver at index position - 2, wrapping to the last driver when negative;
        /// position 1 gives -1, so the last driver is chosen.
        /// </summary>
        public void changeTargetbyPositionBackwards()
        {
            AudioAtenuation();
            if (potentialTarget.Count > 0)
            {
                IRDSStatistics estadisticas = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
                int currentCarPosition = estadisticas.GetCurrentCarPosition();
                int posicionObjetivo = currentCarPosition - 2;
                if (posicionObjetivo < 0)
                {
                    posicionObjetivo = estadisticas.GetAllDrivers().Length - 1;
                }
                changeTarget(estadisticas.GetAllDrivers()[posicionObjetivo].GetCarInputs().GetInstanceID());
            }
        }

        private void getRoadPoints()
        {
            if ((bool)GameObject.Find("RoadCamera_Pos"))
            {
                // GetComponentsInChildren includes the parent itself at index 0, which is why the
                // loop starts at 1.
                Transform[] puntosCarretera = GameObject.Find("RoadCamera_Pos").GetComponentsInChildren<Transform>();
                roadpointsList = new List<Transform>();
                for (int i = 1; i < puntosCarretera.Length; i++)
                {
                    roadpointsList.Add(puntosCarretera[i].transform);
                }
            }
        }

        /// <summary>
        /// Finds the road point closest to the target, measured in the target's local space, and
        /// moves the camera there only when the closest point differs from the previous call's.
        /// </summary>
        private void NavigateToRoadpoints()
        {
            if (roadpointsList == null)
            {
                return;
            }
            float distancia = 0f;
            float distanciaMinima = float.MaxValue;
            for (int i = 0; i < roadpointsList.Count; i++)
            {
                distancia = target.InverseTransformPoint(roadpointsList[i].transform.position).magnitude;
                if (distancia < distanciaMinima)
                {
                    distanciaMinima = distancia;
                    currentRoadpoint = i;
                }
            }
            if (previousRoadpoint != currentRoadpoint)
            {
                AudioAtenuation();
                base.transform.position = roadpointsList[currentRoadpoint].position;
            }
            previousRoadpoint = currentRoadpoint;
        }

        /// <summary>
        /// Runs once per fixed step while the intro is active; any key ends it and, unless
        /// freeCamera is set or the start is manual, starts the race.
        /// </summary>
        private IEnumerator initialRaceView()
        {
            while (initialView)
            {
                if (Input.anyKey)
                {
                    initialView = false;
                    lastDelayTime = Time.time;
                    if (!freeCamera && IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance != null && !IRDSMonobehaviorSingleton<IRDSLevelLoadVariables>.Instance.startRaceManually)
                    {
                        IRDSMonobehaviorSingleton<IRDSStatistics>.Instance.StartTheRace();
                    }
                }
                if (IRDSWPManager.waypoints != null)
                {
                    RelativeWaypointPosition = IRDSWPManager.waypoints[currentWaypoint].InverseTransformPoint(target.position);
                    // Steers only within 15 units of the current waypoint; farther away the dummy
                    // keeps its last velocity.
                    if (RelativeWaypointPosition.magnitude <= 15f)
                    {
                        // The Slerp weight is 100 / distance * deltaTime: 10 units at a 0.02 s
                        // step gives 0.2. Vector3.Slerp clamps the weight, so at 2 units or less
                        // the full local direction is used.
                        velocity = Vector3.Slerp(prevVelocityTarget, target.InverseTransformPoint(IRDSWPManager.waypoints[currentWaypoint].position), 100f / RelativeWaypointPosition.magnitude * Time.deltaTime) * initialViewSpeed;
                        // Adds an upward component of initialViewSpeed / 5 before converting the
                        // local velocity to world space.
                        targetRigidbody.velocity = target.TransformDirection(new Vector3(velocity.x, velocity.y + initialViewSpeed / 5f, velocity.z));
                        if (useTargetUpVector)
                        {
                            target.LookAt(IRDSWPManager.waypoints[currentWaypoint].position, IRDSWPManager.waypoints[currentWaypoint].up);
                        }
                        else
                        {
                            target.LookAt(IRDSWPManager.waypoints[currentWaypoint].position);
                        }
                        // Wraps to the first waypoint after the last, so the intro loops around
                        // the track until it is ended.
                        currentWaypoint = IncreaseIndex(currentWaypoint, IRDSWPManager.waypoints.Count);
                    }
                }
                else
                {
                    // Without waypoints the intro cannot run and ends at once.
                    initialView = false;
                }
                yield return new WaitForFixedUpdate();
            }
        }

        /// <summary>
        /// Advances the view column cyclically, skipping null cells for at most one full lap. If
        /// the cell is still null, the target is returned unchanged. Otherwise the view's settings
        /// and field of view are applied and the new target is returned.
        /// </summary>
        public Transform changeView()
        {
            AudioAtenuation();
            if (potentialTarget.Count <= 0)
            {
                return target;
            }
            if (roadCamera)
            {
                return target;
            }
            viewIndex = IncreaseIndex(viewIndex, cameraViewsTransform.GetLength(1));
            int tries = 0;
            while (!cameraViewsTransform[targetIndex, viewIndex] && tries < cameraViewsTransform.GetLength(1))
            {
                viewIndex = IncreaseIndex(viewIndex, cameraViewsTransform.GetLength(1));
                tries++;
            }
            if (!cameraViewsTransform[targetIndex, viewIndex])
            {
                return target;
            }
            // Views named ExteriorViewFar or ExteriorViewNear follow the car transform itself;
            // every other view follows its own view point.
            target = ((!(cameraViewsTransform[targetIndex, viewIndex].name == "ExteriorViewFar") && !(cameraViewsTransform[targetIndex, viewIndex].name == "ExteriorViewNear")) ? cameraViewsTransform[targetIndex, viewIndex].transform : potentialTarget[targetIndex].transform);
            targetRigidbody = target.root.GetComponent<Rigidbody>();
            height = cameraViewsTransform[targetIndex, viewIndex].height;
            heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
            distance = cameraViewsTransform[targetIndex, viewIndex].distance;
            rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
            heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
            distanceSides = cameraViewsTransform[targetIndex, viewIndex].distanceSides;
            sidesDamping = cameraViewsTransform[targetIndex, viewIndex].sidesDamping;
            myCamera.fieldOfView = cameraViewsTransform[targetIndex, viewIndex].fieldOfView;
            return target;
        }

        /// <summary>
        /// Wraps to 0 at maxIndex, so (2, 3) gives 0 and a maxIndex of 0 always gives 0.
        /// </summary>
        private int IncreaseIndex(int currentIndex, int maxIndex)
        {
            currentIndex++;
            if (currentIndex >= maxIndex)
            {
                currentIndex = 0;
            }
            return currentIndex;
        }

        public Transform changeView(string preferred)
        {
            return null;
        }

        /// <summary>
        /// The first pass finds the largest view count over all candidates; the second fills each
        /// row in list order, in GetComponentsInChildren order. For car A with 3 views and car B
        /// with 1, the grid is 2×3 with B's last two cells null. An empty list gives a grid of
        /// Length 0, which LateUpdateCall checks.
        /// </summary>
        private void initializeViews()
        {
            int indiceCandidato = 0;
            int indiceVista = 0;
            int maximoVistas = 0;
            foreach (IRDSCarControllInput candidato in this.potentialTarget)
            {
                indiceVista = 0;
                IRDSCameraPosition[] vistasCandidato = candidato.transform.GetComponentsInChildren<IRDSCameraPosition>();
                for (int i = 0; i < vistasCandidato.Length; i++)
                {
                    indiceVista++;
                    if (indiceVista > maximoVistas)
                    {
                        maximoVistas = indiceVista;
                    }
                }
                indiceCandidato++;
            }
            cameraViewsTransform = new IRDSCameraPosition[this.potentialTarget.Count, maximoVistas];
            indiceCandidato = 0;
            indiceVista = 0;
            foreach (IRDSCarControllInput candidato in this.potentialTarget)
            {
                indiceVista = 0;
                IRDSCameraPosition[] vistasCandidato = candidato.transform.GetComponentsInChildren<IRDSCameraPosition>();
                foreach (IRDSCameraPosition vista in vistasCandidato)
                {
                    cameraViewsTransform[indiceCandidato, indiceVista] = vista;
                    indiceVista++;
                }
                indiceCandidato++;
            }
        }

        /// <summary>
        /// Compares the target's root object with each candidate, so a view point under a car maps
        /// back to that car's row; returns 0 when nothing matches.
        /// </summary>
        private int FindTargetIndex()
        {
            for (int i = 0; i < potentialTarget.Count; i++)
            {
                if (potentialTarget[i].gameObject == target.root.gameObject)
                {
                    return i;
                }
            }
            return 0;
        }
    }
}

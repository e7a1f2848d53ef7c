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
        public delegate void OnTargetChanged();

        public float height = 1f;

        public float heightDamping = 3f;

        public float rotationDamping = 3f;

        public float distance = 4f;

        public LayerMask ignoreLayers = -1;

        private List<Transform> roadpointsList;

        public Transform target;

        private Transform target1;

        private Vector3 prevVelocity = Vector3.zero;

        private Vector3 currentVelocity = Vector3.zero;

        public bool audioAtenuationOn = true;

        public float timeToFadeAudio = 0.1f;

        public float audioAugmentRatio = 0.01f;

        public Transform roadPoints;

        public bool roadCamera;

        private int targetIndex;

        private int currentRoadpoint;

        private int currentWaypoint;

        private int previousRoadpoint;

        private List<IRDSCarControllInput> potentialTarget = new List<IRDSCarControllInput>();

        private GameObject cameraToFollow;

        private Vector3 prevVelocityTarget;

        private Vector3 velocity;

        private bool justOnce;

        private Vector3 RelativeWaypointPosition = new Vector3(0f, 0f, 0f);

        public Text initalCounter;

        private IRDSLevelLoadVariables loadedSettings;

        public int zoomFactorMin = 5;

        public int zoomFactorMax = 25;

        public int zoomingDistance = 100;

        public static bool initialView = true;

        public float initialViewSpeed = 50f;

        public Vector3 distanceSides = Vector3.zero;

        private int viewIndex;

        private IRDSCameraPosition[,] cameraViewsTransform;

        private static string colisionadorConCamaraIRDSStr = "ColisionadorConCamaraIRDS";

        public float dampingSpeedMultiplierMin = 0.1f;

        public float dampingSpeedMultiplierMax = 1f;

        public float dampingMinSpeed = 5f;

        public float dampingMaxSpeed = 20f;

        private Transform[] depthObject;

        public bool desactivarRotacion;

        public Vector3 externalRotation = Vector3.zero;

        public float delayStartTime;

        private float lastDelayTime;

        public bool freeCamera;

        public bool forceFreeCamera;

        public bool isColliding;

        private float count;

        private bool wasOnRoadMode;

        private bool forzarPosicion = true;

        private bool forzarRotacion = true;

        public bool overrideRotation;

        public bool overrideLookAt;

        public bool overridePosition;

        public bool overrideFieldOfView;

        public bool overrideCollisionCorrection;

        public float sidesDamping;

        public bool activateDampingSpeed;

        public float currentDampingSpeedMultiplier;

        private float lastRotation;

        private float antiguaX = -1f;

        private float antiguaY = -1f;

        private float anteriorFactorVelocidad = -1f;

        public bool useTargetUpVector;

        public bool runCameraInFixedUpdate;

        public bool ignoreTimeScale;

        private Rigidbody targetRigidbody;

        [HideInInspector]
        public Camera myCamera;

        public OnTargetChanged onTargetChanged;

        private VolumetricFogAndMist.VolumetricFogPosT volFogPos;

        private VolumetricFogAndMist.VolumetricFog volFog;

        private bool scriptsActivos;

        private bool diferenteY;

        private float rotY;

        public float anguloExternoY;

        public float anguloExternoZ;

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

        public void AddOpponent(IRDSCarControllInput newOpp)
        {
            IRDSCarControllerAI component = newOpp.GetComponent<IRDSCarControllerAI>();
            if (newOpp.Drivetrain || (component != null && component.isExternalCarPhysics))
            {
                if (!potentialTarget.Contains(newOpp))
                {
                    potentialTarget.Add(newOpp);
                }
            }
            initializeViews();
        }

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

        public void SetTargetPosition()
        {
            float y = target.eulerAngles.y;
            float y2 = base.transform.eulerAngles.y;
            y2 = y;
            Quaternion quaternion = Quaternion.Euler(0f, externalRotation.y + y2, 0f);
            float y3 = target.position.y + height;
            float y4 = base.transform.position.y;
            y4 = y3;
            base.transform.position = target.position;
            base.transform.position -= quaternion * (Vector3.forward * distance);
            Vector3 position = base.transform.position;
            position.y = y4;
            base.transform.position = position;
            base.transform.LookAt(target);
            base.transform.localEulerAngles += new Vector3(externalRotation.x, 0f, externalRotation.z);
        }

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

        private void OnEnable()
        {
            IRDSStatistics.onRaceRestarted += Initialize;
        }

        private void OnDisable()
        {
            IRDSStatistics.onRaceRestarted -= Initialize;
        }

        private void Start()
        {
            myCamera = GetComponent<Camera>();
            if ((bool)FindObjectOfType(typeof(IRDSLevelLoadVariables)))
            {
                loadedSettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
            }
            target1 = target;
            if ((bool)loadedSettings)
            {
                initialViewSpeed = loadedSettings.initialViewSpeed;
            }
            int num = 0;
            IRDSCarControllInput[] array = FindObjectsOfType(typeof(IRDSCarControllInput)) as IRDSCarControllInput[];
            foreach (IRDSCarControllInput iRDSCarControllInput in array)
            {
                IRDSCarControllerAI component = iRDSCarControllInput.GetComponent<IRDSCarControllerAI>();
                if ((iRDSCarControllInput.Drivetrain || (component != null && component.isExternalCarPhysics)) && !potentialTarget.Contains(iRDSCarControllInput))
                {
                    potentialTarget.Add(iRDSCarControllInput);
                }
            }
            num = 0;
            if (!target1)
            {
                foreach (IRDSCarControllInput item in potentialTarget)
                {
                    IRDSCarControllerAI component2 = item.GetComponent<IRDSCarControllerAI>();
                    if (item.GetComponent<IRDSCarControllInput>().carPilot || (component2 != null && component2.IsPlayer))
                    {
                        target1 = item.transform;
                        targetIndex = num;
                    }
                    num++;
                }
                if (!target1 && potentialTarget.Count > 0)
                {
                    target1 = potentialTarget[0].transform;
                }
            }
            if (potentialTarget.Count > 0)
            {
                int num2 = 0;
                depthObject = new Transform[potentialTarget.Count];
                foreach (IRDSCarControllInput item2 in potentialTarget)
                {
                    if ((bool)item2.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>())
                    {
                        depthObject[num2] = item2.GetComponentInChildren<IRDSObjectDepthPointFinder>().transform;
                    }
                    num2++;
                }
            }
            initializeViews();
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
            StartCoroutine(LateStart());
        }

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

        private void LateUpdate()
        {
            LateUpdateCall();
            if ((bool)GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa && (bool)GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.camaraManager)
            {
                GameManager.instance.scriptVolanteDiosParaReferenciasRecreativa.camaraManager.RenderCamIRDS();
            }
        }

        private void LateUpdateCall()
        {
            if (Progreso.PlayerProgreso.instance.verticalMobile)
            {
                float num = 10f;
                float num2 = 35f;
                float num3 = 20f;
                if ((bool)GameManager.instance.configKartJugador)
                {
                    Debug.Log(GameManager.instance.configKartJugador.miRigidBody.velocity.magnitude);
                    float num4 = Mathf.Clamp(GameManager.instance.configKartJugador.miRigidBody.velocity.magnitude, 0f, 45f) / 45f;
                    if (anteriorFactorVelocidad == -1f)
                    {
                        anteriorFactorVelocidad = num4;
                    }
                    num4 = Mathf.Lerp(anteriorFactorVelocidad, num4, Time.deltaTime);
                    anteriorFactorVelocidad = num4;
                    num *= num4 * 2.2f;
                    float num5 = 10f + (num2 - 10f) * num4;
                    float num6 = 10f + (num3 - 10f) * num4;
                    if (antiguaX == -1f)
                    {
                        antiguaX = num2;
                    }
                    if (antiguaY == -1f)
                    {
                        antiguaY = num3;
                    }
                    num2 = Mathf.Lerp(antiguaX, num5, Time.deltaTime * 0.1f);
                    num3 = Mathf.Lerp(antiguaY, num6, Time.deltaTime * 0.1f);
                    antiguaX = num5;
                    antiguaY = num6;
                }
                Vector3 vector = target.position + target.forward * num;
                base.transform.position = vector;
                base.transform.position += Vector3.forward * num2;
                base.transform.position += Vector3.up * num3;
                base.transform.LookAt(vector);
                Vector3 eulerAngles = base.transform.eulerAngles;
                eulerAngles.z = 0f;
                base.transform.eulerAngles = eulerAngles;
            }
            else
            {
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
                    currentVelocity = Vector3.Lerp(prevVelocity, targetRigidbody.velocity, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
                    currentVelocity.y = 0f;
                    prevVelocity = currentVelocity;
                    if (!(Time.timeScale != 0f) && !ignoreTimeScale)
                    {
                        return;
                    }
                    if (!wasOnRoadMode && !initialView && cameraViewsTransform.Length > 0)
                    {
                        if (!target)
                        {
                            if (!GameManager.instance.tJugador)
                            {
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
                    bool flag = distanceSides.sqrMagnitude != 0f;
                    if (!(distance == 0f) || flag)
                    {
                        if (!overrideFieldOfView && !initialView && cameraViewsTransform.Length > 0)
                        {
                            float t = Mathf.Clamp01(targetRigidbody.velocity.magnitude * cameraViewsTransform[targetIndex, viewIndex].fieldOfViewChangeSpeedMultiplier / 70f);
                            if ((Config.juegoSinVR && (bool)GameManager.instance && (bool)GameManager.instance.configKartJugador) && ((bool)GameManager.instance.configKartJugador.miColisionesCoche && !GameManager.instance.configKartJugador.miColisionesCoche.estoyEnTurbo))
                            {
                                myCamera.fieldOfView += (Mathf.Lerp(cameraViewsTransform[targetIndex, viewIndex].minFieldOfView, cameraViewsTransform[targetIndex, viewIndex].maxFieldOfView, t) - myCamera.fieldOfView) * 0.05f;
                            }
                        }
                        float num6 = target.eulerAngles.y;
                        if (cameraViewsTransform.Length > 0 && IRDSStatistics.GetCurrentCar() != null && cameraViewsTransform[targetIndex, viewIndex].getRotationFromWaypoints)
                        {
                            num6 = ((!IRDSStatistics.GetCurrentCar().NavigateTWaypoints.onPits) ? Mathf.LerpAngle(lastRotation, IRDSStatistics.GetCurrentCar().NavigateTWaypoints.waypoints[IRDSStatistics.GetCurrentCar().CurrentWaypointS].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier) : Mathf.LerpAngle(lastRotation, IRDSWPManager.waypointsPits[IRDSStatistics.GetCurrentCar().CurrentWaypointS].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier));
                            lastRotation = num6;
                        }
                        float num7 = base.transform.eulerAngles.y;
                        num7 = ((!forzarRotacion) ? Mathf.LerpAngle(num7, num6 + anguloExternoY, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier) : num6);
                        forzarRotacion = false;
                        Quaternion quaternion = Quaternion.Euler(0f, externalRotation.y + num7, anguloExternoZ);
                        if (!overridePosition && !flag)
                        {
                            float num8 = target.position.y + height;
                            float num9 = base.transform.position.y;
                            if (forzarPosicion)
                            {
                                num9 = num8;
                                forzarPosicion = false;
                            }
                            else
                            {
                                num9 = Mathf.Lerp(num9, num8, heightDamping * Time.deltaTime * currentDampingSpeedMultiplier);
                            }
                            if (!GameManager.instance.configKartJugador || !GameManager.instance.configKartJugador.miColisionesCoche || GameManager.instance.miCochePhoton.sufriendoExplosionBomba)
                            {
                                return;
                            }
                            base.transform.position = target.position;
                            base.transform.position -= quaternion * (Vector3.forward * distance);
                            Vector3 position = base.transform.position;
                            position.y = num9;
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
                        Vector3 localEulerAngles = base.transform.localEulerAngles;
                        localEulerAngles.z = anguloExternoZ;
                        base.transform.localEulerAngles = localEulerAngles;
                        base.transform.localEulerAngles += new Vector3(externalRotation.x, 0f, externalRotation.z);
                        CollisionDetection(quaternion);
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
            base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(newDirection), Time.deltaTime * 0.05f);
        }

        private void CollisionDetection(Quaternion currentRotation)
        {
            if (!overrideCollisionCorrection)
            {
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
                        float num = Vector3.Distance(origin, hitInfo.point) - 0.28f;
                        base.transform.position = target.position - (currentRotation * Vector3.forward * num + new Vector3(0f, 0f - height, 0f));
                    }
                }
                else
                {
                    count = 0f;
                }
            }
        }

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
                IRDSCarControllerAI component = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();
                if (potentialTarget[targetIndex].GetCarPilot() || (component != null && component.IsPlayer))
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
                    IRDSStatistics.CurrentCar = component;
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

        public void changeTargetbyPositionBackwards()
        {
            AudioAtenuation();
            if (potentialTarget.Count > 0)
            {
                IRDSStatistics obj = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
                int currentCarPosition = obj.GetCurrentCarPosition();
                int num = currentCarPosition - 2;
                if (num < 0)
                {
                    num = obj.GetAllDrivers().Length - 1;
                }
                changeTarget(obj.GetAllDrivers()[num].GetCarInputs().GetInstanceID());
            }
        }

        private void getRoadPoints()
        {
            if ((bool)GameObject.Find("RoadCamera_Pos"))
            {
                Transform[] componentsInChildren = GameObject.Find("RoadCamera_Pos").GetComponentsInChildren<Transform>();
                roadpointsList = new List<Transform>();
                for (int i = 1; i < componentsInChildren.Length; i++)
                {
                    roadpointsList.Add(componentsInChildren[i].transform);
                }
            }
        }

        private void NavigateToRoadpoints()
        {
            if (roadpointsList == null)
            {
                return;
            }
            float num = 0f;
            float num2 = float.MaxValue;
            for (int i = 0; i < roadpointsList.Count; i++)
            {
                num = target.InverseTransformPoint(roadpointsList[i].transform.position).magnitude;
                if (num < num2)
                {
                    num2 = num;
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
                    if (RelativeWaypointPosition.magnitude <= 15f)
                    {
                        velocity = Vector3.Slerp(prevVelocityTarget, target.InverseTransformPoint(IRDSWPManager.waypoints[currentWaypoint].position), 100f / RelativeWaypointPosition.magnitude * Time.deltaTime) * initialViewSpeed;
                        targetRigidbody.velocity = target.TransformDirection(new Vector3(velocity.x, velocity.y + initialViewSpeed / 5f, velocity.z));
                        if (useTargetUpVector)
                        {
                            target.LookAt(IRDSWPManager.waypoints[currentWaypoint].position, IRDSWPManager.waypoints[currentWaypoint].up);
                        }
                        else
                        {
                            target.LookAt(IRDSWPManager.waypoints[currentWaypoint].position);
                        }
                        currentWaypoint = IncreaseIndex(currentWaypoint, IRDSWPManager.waypoints.Count);
                    }
                }
                else
                {
                    initialView = false;
                }
                yield return new WaitForFixedUpdate();
            }
        }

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

        private void initializeViews()
        {
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            foreach (IRDSCarControllInput potentialTarget in this.potentialTarget)
            {
                num2 = 0;
                IRDSCameraPosition[] componentsInChildren = potentialTarget.transform.GetComponentsInChildren<IRDSCameraPosition>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    num2++;
                    if (num2 > num3)
                    {
                        num3 = num2;
                    }
                }
                num++;
            }
            cameraViewsTransform = new IRDSCameraPosition[this.potentialTarget.Count, num3];
            num = 0;
            num2 = 0;
            foreach (IRDSCarControllInput potentialTarget2 in this.potentialTarget)
            {
                num2 = 0;
                IRDSCameraPosition[] componentsInChildren2 = potentialTarget2.transform.GetComponentsInChildren<IRDSCameraPosition>();
                foreach (IRDSCameraPosition iRDSCameraPosition in componentsInChildren2)
                {
                    cameraViewsTransform[num, num2] = iRDSCameraPosition;
                    num2++;
                }
                num++;
            }
        }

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

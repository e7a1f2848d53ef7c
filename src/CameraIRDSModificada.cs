/*
 * A racing-scene camera that follows one car from a list of candidate cars, using the
 * IRDSCameraPosition components found under each car as selectable views stored in a grid indexed
 * by car and view. Start builds the candidate list and that grid and picks the player car. When
 * the static initialView flag is set, it also runs a coroutine that flies a gravity-free dummy
 * rigidbody along the waypoints until any key is pressed. Each frame LateUpdateCall, driven from
 * LateUpdate or FixedUpdate, places the camera in one of several ways: a damped chase behind the
 * target, a side offset, a copy of a fixed view, or, in road-camera mode, a jump to the nearest
 * roadside point with distance-based zoom. The target and view switching methods share
 * targetIndex, viewIndex and the settings they copy from the chosen view, and each one mutes the
 * audio listener and fades it back in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using IRDS.Game;
using IRDS.AI;

public class CameraIRDSModificada : MonoBehaviour
{
	/// <summary>
	/// Invoked after a successful switch in changeTarget(), changeTarget(int) and
	/// ChangeToPlayerCar.
	/// </summary>
	public delegate void OnTargetChanged();

	public float height = 1f;
	public float heightDamping = 3;
	public float rotationDamping = 3;
	public float distance = 4;

	public LayerMask ignoreLayers = ~0;
	public bool audioAtenuationOn = true;
	public float timeToFadeAudio = 0.1f; //After changing focus time to fade in the audio listener
	public float audioAugmentRatio = 0.01f; //volume increase ratio
	Vector3 prevVelocity = Vector3.zero;
	Vector3 currentVelocity = Vector3.zero;
	/// <summary>
	/// Cars the camera can follow. Their order defines targetIndex and the first dimension of
	/// cameraViewsTransform, so initializeViews is rerun whenever this list changes.
	/// </summary>
	List<IRDSCarControllInput> potentialTarget = new List<IRDSCarControllInput>();
	private Vector3 RelativeWaypointPosition = new Vector3(0, 0, 0);
	/// <summary>
	/// Filled by getRoadPoints. It stays null when no RoadCamera_Pos object exists, which turns
	/// NavigateToRoadpoints into a no-op.
	/// </summary>
	private List<Transform> roadpointsList;

	/// <summary>
	/// Used in road mode: FOV = Lerp(min, max, 1 - Clamp01(dist / zoomingDistance)). With 5, 25 and
	/// 100, a camera 50 units from the target gets FOV 15, and 100 or more units gives 5.
	/// </summary>
	public int zoomFactorMin = 5;
	public int zoomFactorMax = 25;
	public int zoomingDistance = 100;
	public float initialViewSpeed = 50;
	public Vector3 distanceSides = Vector3.zero;
	/// <summary>
	/// Range and speed bounds for currentDampingSpeedMultiplier, which FixedUpdate computes from
	/// the current car's squared speed.
	/// </summary>
	public float dampingSpeedMultiplierMin = 0.1f;
	public float dampingSpeedMultiplierMax = 1f;
	public float dampingMinSpeed = 5;
	public float dampingMaxSpeed = 20;

	/// <summary>
	/// What the camera currently follows: the dummy object during the fly-through, a car, or a view
	/// transform under a car.
	/// </summary>
	public Transform target;
	/// <summary>
	/// Holds the chosen car until the first FixedUpdate after the fly-through copies it into
	/// target.
	/// </summary>
	private Transform target1;

	public Vector3 externalRotation = Vector3.zero;


	/// <summary>
	/// Set once FixedUpdate has handed the real target over after the fly-through. Initialize
	/// clears it.
	/// </summary>
	private bool justOnce;
	public Text initalCounter;
	IRDSLevelLoadVariables loadedSettings;

	int targetIndex;
	int viewIndex;
	int currentRoadpoint;
	int currentWaypoint;
	int previousRoadpoint;
	/// <summary>
	/// Grid [car, view]. Rows for cars with fewer views than the longest row keep null cells, which
	/// changeView skips.
	/// </summary>
	IRDSCameraPosition[,] cameraViewsTransform;
	Transform[] depthObject;
	/// <summary>
	/// Dummy object with a Rigidbody that the fly-through moves. It is created once and reused on
	/// later Start calls.
	/// </summary>
	GameObject cameraToFollow;
	Vector3 prevVelocityTarget;
	Vector3 velocity;

	/// <summary>
	/// freeCamera is cleared once delayStartTime seconds have passed since lastDelayTime, unless
	/// forceFreeCamera is set.
	/// </summary>
	public float delayStartTime;
	float lastDelayTime;

    public bool freeCamera;
    public bool forceFreeCamera;
    public bool isColliding;
    /// <summary>
    /// Time the line of sight from target to camera has stayed blocked; CollisionDetection only
    /// pulls the camera in after 0.01 s.
    /// </summary>
    float count;
	public bool overrideRotation;
	public bool overrideLookAt;
	public bool overridePosition;
	public bool overrideFieldOfView;
	public bool overrideCollisionCorrection;
	public float sidesDamping;
	public bool activateDampingSpeed;
	public float currentDampingSpeedMultiplier;
	/// <summary>
	/// Previous waypoint-derived yaw, used as the starting point of the next LerpAngle.
	/// </summary>
	float lastRotation;
	public bool useTargetUpVector;
	public bool runCameraInFixedUpdate;
	public bool ignoreTimeScale;

	Rigidbody targetRigidbody;
    Camera myCamera;
	/// <summary>
	/// Static, so it is shared by every instance and survives Initialize. It decides whether Start
	/// runs the fly-through.
	/// </summary>
	static public bool initialView = true;

	public OnTargetChanged onTargetChanged;

	/// <summary>
	/// Set by normal mode once it has pointed target at the current view transform, and cleared by
	/// road mode after pointing target back at the car. This stops either mode from re-assigning
	/// target on every frame.
	/// </summary>
	bool wasOnRoadMode = false;
	public Transform roadPoints;
	public bool roadCamera = false;

	/// <summary>
	/// Start reads this flag, so a change only takes effect on the next Start or Initialize.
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
	/// The mode swap itself happens on the next LateUpdateCall, which moves target between the car
	/// and the view transform.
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
	/// Accepts a car with a Drivetrain, or one whose AI uses external physics. Unlike the filter in
	/// Start, a Drivetrain car without an IRDSCarControllerAI is accepted here. Duplicates are
	/// ignored, but the grid is rebuilt either way.
	/// </summary>
	public void AddOpponent(IRDSCarControllInput newOpp)
	{
		IRDSCarControllerAI newOppAI = newOpp.GetComponent<IRDSCarControllerAI>();
		if ( newOpp.Drivetrain != null || (newOppAI != null && newOppAI.isExternalCarPhysics) )
		{
			if( !potentialTarget.Contains(newOpp) )
			{
				potentialTarget.Add(newOpp);
			}
		}
		initializeViews();
	}

	/// <summary>
	/// Removes the car and rebuilds the grid. It then either picks the next car when the target has
	/// been destroyed, or recomputes targetIndex because later entries shift down by one.
	/// </summary>
	public bool RemoveOpponent(IRDSCarControllInput Opp)
	{
		bool eliminado = potentialTarget.Remove(Opp);
		initializeViews();

		if (target == null)
		{
			changeTarget();
			return eliminado;
		}
		else
		{
			// Example: following the car at index 3 and removing index 1 makes FindTargetIndex
			// return 2.
			targetIndex = FindTargetIndex();
			return eliminado;
		}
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
	/// Called on race restart. It clears the per-race indices and the candidate list so that Start
	/// can rebuild them.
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
    /// Subscribing only while enabled means a disabled camera is not reset on restart.
    /// </summary>
    private void OnEnable()
    {
		IRDSStatistics.onRaceRestarted += Initialize;
	}

	private void OnDisable()
    {
		IRDSStatistics.onRaceRestarted -= Initialize;
	}


	// Use this for initialization
	void Start()
	{
		myCamera = GetComponent<Camera>();

		if (FindObjectOfType(typeof(IRDSLevelLoadVariables)))
		{
			loadedSettings = FindObjectOfType(typeof(IRDSLevelLoadVariables)) as IRDSLevelLoadVariables;
		}
		// A target set in the inspector skips the player search below.
		target1 = target;

		//One more check
		if (loadedSettings)
		{
			initialViewSpeed = loadedSettings.initialViewSpeed;
		}

		// A car qualifies with both a Drivetrain and an AI component, or with an AI using external
		// physics.
		foreach (IRDSCarControllInput IRDSCarControllerInput in FindObjectsOfType(typeof(IRDSCarControllInput)) as IRDSCarControllInput[])
		{
			IRDSCarControllerAI IRDSCarControllerAI = IRDSCarControllerInput.GetComponent<IRDSCarControllerAI>();
			if ( (IRDSCarControllerInput.Drivetrain != null && IRDSCarControllerAI != null && !potentialTarget.Contains(IRDSCarControllerInput)) 
                    || (IRDSCarControllerAI != null && IRDSCarControllerAI.isExternalCarPhysics) )
			{
				potentialTarget.Add(IRDSCarControllerInput);
			}
		}

		int i = 0;
		if (!target1)
		{
			// The loop has no break, so the last pilot or player car in the list wins, and
			// targetIndex records its position.
			foreach (IRDSCarControllInput t in potentialTarget)
			{
				IRDSCarControllerAI IRDSCarControllerAI = t.GetComponent<IRDSCarControllerAI>();
				if (t.GetComponent<IRDSCarControllInput>().carPilot || (IRDSCarControllerAI != null && IRDSCarControllerAI.IsPlayer))
				{
					target1 = t.transform;
					targetIndex = i;
				}
				i++;
			}
			// With no player car, the first candidate is used.
			if (!target1 && potentialTarget.Count > 0)
			{
				target1 = potentialTarget[0].transform;
			}
		}

		if (potentialTarget.Count > 0)
		{
			int iii = 0;
			// Parallel to potentialTarget. Entries stay null for cars without an
			// IRDSObjectDepthPointFinder child.
			depthObject = new Transform[potentialTarget.Count];
			foreach (IRDSCarControllInput t in potentialTarget)
			{
				if (t.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>())
				{
					depthObject[iii] = t.GetComponentInChildren<IRDSObjectDepthPointFinder>().transform;
				}
				iii++;
			}
		}

		// The grid has to exist before the network block below reads its first column.
		initializeViews();

		#region //PUN
		//sacando cámara del jugador para poder iniciar el recorrido inicial de camara sin chocar.
		if (PhotonNetwork.isMasterClient == false)
		{
			Debug.Log("+-+-+-+-+- " + cameraViewsTransform);
			// On non-master clients, targetIndex becomes the row whose first view belongs to
			// GameManager.instance.tJugador. Setting i2 to the length ends the loop.
			for (int i2 = 0; i2 < cameraViewsTransform.GetLength(0); i2++)
			{
				if (cameraViewsTransform[i2, 0] != null)
				{
					if (cameraViewsTransform[i2, 0].transform.root == GameManager.instance.tJugador)
					{
						targetIndex = i2;
						i2 = cameraViewsTransform.GetLength(0); // break
					}
				}
			}
		}
		#endregion

		getRoadPoints();

		// Gravity is turned off so that only the velocity set by initialRaceView moves the dummy.
		// It starts at waypoint 0 and becomes the target.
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
				velocity = Vector3.Slerp(prevVelocityTarget, target.InverseTransformPoint(IRDSWPManager.waypoints[currentWaypoint].position), Time.deltaTime) * 50;
				targetRigidbody = target.root.GetComponent<Rigidbody>();
			}
		}

        if (initalCounter != null)
        {
            initalCounter.enabled = false;
        }

        // Without a fly-through, the freeCamera delay starts now, and the race starts unless it is
        // set to start manually.
        if (!initialView)
        {
			lastDelayTime = Time.time;

			if (IRDSLevelLoadVariables.Instance != null && !IRDSLevelLoadVariables.Instance.startRaceManually)
            {
				IRDSStatistics.Instance.StartTheRace();
            }
        }
		else
        {
			StartCoroutine(initialRaceView());
        }
	}

	void FixedUpdate()
	{

		// Mathf.Lerp clamps t, so the multiplier reaches its minimum at a squared speed of 5 or
		// less. Example: 4 m/s gives 16, then (16-5)/20 = 0.55, then 0.1 + 0.9*0.55 = 0.595.
		if (IRDSStatistics.CurrentCar != null && activateDampingSpeed)
		{
			currentDampingSpeedMultiplier = Mathf.Lerp(dampingSpeedMultiplierMin, dampingSpeedMultiplierMax,
								(IRDSStatistics.CurrentCar.GetCarInputs().body.velocity.sqrMagnitude - dampingMinSpeed) / dampingMaxSpeed);
		}
		else
			currentDampingSpeedMultiplier = 1;


		// One-time handover after the fly-through: the car held in target1 replaces the dummy and
		// becomes the current car.
		if (!initialView)
		{
			if (!justOnce)
			{
				if (!freeCamera)
				{
					if (potentialTarget.Count > 0)
					{

						if (!target1)
						{
							target1 = potentialTarget[0].transform;
						}

						target = target1;
						targetRigidbody = target.root.GetComponent<Rigidbody>();
						IRDSStatistics.CurrentCar = target.GetComponent<IRDSCarControllerAI>();
						justOnce = true;

						if (loadedSettings)
						{
							changeView(loadedSettings.firstPlayerSettings.preferredCameraView);
						}
					}
					else
					{
						// With no candidates the target stays null and LateUpdateCall does
						// nothing.
						target = null;
					}
				}
				
			}
		}
		

		if(freeCamera == true && Time.time - lastDelayTime > delayStartTime && forceFreeCamera == false)
        {
			freeCamera = false;
        }
		
		// Only one loop drives the camera, chosen by runCameraInFixedUpdate.
		if (runCameraInFixedUpdate)
			LateUpdateCall();
	}

	void LateUpdate()
	{
		if (runCameraInFixedUpdate == false)
			LateUpdateCall();
	}

	void LateUpdateCall()
	{

		// The camera runs while it is not free, and always during the fly-through.
		if (!freeCamera || initialView)
		{

			if (target != null)
			{
				// A target whose root has no Rigidbody stops the update for this frame.
				if (targetRigidbody == null)
					return;

				currentVelocity = Vector3.Lerp(prevVelocity, targetRigidbody.velocity, rotationDamping * Time.deltaTime* currentDampingSpeedMultiplier);
				currentVelocity.y = 0;
				prevVelocity = currentVelocity;				

				// While the game is paused the camera holds still, unless ignoreTimeScale is set.
				if ((Time.timeScale > 0 || ignoreTimeScale))
				{
					if (roadCamera) //roadpoints
					{
						// If normal mode left a view transform as the target, road mode switches
						// back to the current car.
						if(wasOnRoadMode)
                        {
							if(target == cameraViewsTransform[targetIndex, viewIndex].transform)
                            {
								target = IRDSStatistics.CurrentCar.transform;
								targetRigidbody = target.root.GetComponent<Rigidbody>();
							}				
							wasOnRoadMode = false;
						}
						float maxZoomValue = 1;
						var relativePos = target.transform.InverseTransformPoint(myCamera.transform.position);
						float newZoomFactor = maxZoomValue - Mathf.Clamp01(relativePos.magnitude / zoomingDistance);
						myCamera.fieldOfView = Mathf.Lerp(zoomFactorMin, zoomFactorMax, newZoomFactor);

						NavigateToRoadpoints();
						
						if (useTargetUpVector)
						{
							transform.LookAt(target, target.up);
						}
						else
						{
							transform.LookAt(target);
						}
					}
					else //normal camera
					{
                        // On the first normal-mode frame the target becomes the current view
                        // transform. After that, wasOnRoadMode keeps any car target that
                        // changeView set for exterior views.
                        if (!wasOnRoadMode && !initialView && cameraViewsTransform.Length > 0)
                        {
                            if (target != cameraViewsTransform[targetIndex, viewIndex].transform)
                            {
                                target = cameraViewsTransform[targetIndex, viewIndex].transform;
                                targetRigidbody = target.root.GetComponent<Rigidbody>();
                            }
                            wasOnRoadMode = true;
                        }

                        // A non-zero distanceSides selects side mode, which replaces the chase
                        // position and the rotation damping.
                        bool sideMode = distanceSides.sqrMagnitude != 0;

                        // Zero distance with no side offset selects the fixed-view branch at the
                        // bottom.
                        if (distance != 0 || sideMode)
                        {
                            if ((!overrideFieldOfView && !initialView && cameraViewsTransform.Length > 0))
                            {
                                
                                // FOV eases 5% of the gap per frame toward a speed-based goal.
                                // Example: 35 m/s with multiplier 1 gives 35/70 = 0.5, so the goal
                                // is halfway between the view's min and max.
                                Vector3 relativePos = targetRigidbody.velocity;

                                float newZoomFactor = Mathf.Clamp01(relativePos.magnitude * 
                                        cameraViewsTransform[targetIndex, viewIndex].fieldOfViewChangeSpeedMultiplier / 70.0f);
                                
                                myCamera.fieldOfView += (Mathf.Lerp(cameraViewsTransform[targetIndex, viewIndex].minFieldOfView, 
                                        cameraViewsTransform[targetIndex, viewIndex].maxFieldOfView, newZoomFactor) - myCamera.fieldOfView) * 0.05f;
                            }


                            float wantedRotationAngle = target.eulerAngles.y;
                            bool difRotDetected = false;
                            // For views flagged getRotationFromWaypoints, the yaw follows the
                            // current car's current waypoint, taken from the pit list while it is
                            // in the pits.
                            if (IRDSStatistics.GetCurrentCar() != null && cameraViewsTransform[targetIndex, viewIndex].getRotationFromWaypoints)
                            {
                                difRotDetected = true;
                                if (IRDSStatistics.GetCurrentCar().NavigateTWaypoints.onPits)
                                {
                                    wantedRotationAngle = Mathf.LerpAngle(lastRotation, IRDSWPManager.waypointsPits[IRDSStatistics.GetCurrentCar().
                                            CurrentWaypointS].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
                                }
                                else
                                {
                                    wantedRotationAngle = Mathf.LerpAngle(lastRotation, IRDSStatistics.GetCurrentCar().NavigateTWaypoints.waypoints[IRDSStatistics.GetCurrentCar().
                                            CurrentWaypointS].eulerAngles.y, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
                                }
                                lastRotation = wantedRotationAngle;
                            }

                            float currentRotationAngle = transform.eulerAngles.y;
                            if (!overrideRotation && !sideMode)
                            {
                                currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime * currentDampingSpeedMultiplier);
                            }

                            // Convert the angle into a rotation
                            Quaternion currentRotation = Quaternion.Euler(0, externalRotation.y + currentRotationAngle, 0);

                            // Chase placement: the camera starts at the target and steps back
                            // distance along the damped yaw, while height is damped on its own.
                            // Example: yaw 0 and distance 4 put it at target - (0,0,4).
                            if (!overridePosition && !sideMode)
                            {
                                // Set the height of the camera
                                float wantedHeight = target.position.y + height;
                                float currentHeight = transform.position.y;
                                currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime * currentDampingSpeedMultiplier);

                                // Set the position of the camera on the x-z plane to:
                                // distance meters behind the target
                                transform.position = target.position;
                                transform.position -= currentRotation * (Vector3.forward * distance);

                                // Set the height of the camera

                                Vector3 tempPos = transform.position;
                                tempPos.y = currentHeight;
                                transform.position = tempPos;
                            }

                            // Side mode interpolates the camera's position in the target's local
                            // space toward distanceSides, then replaces y with a separately damped
                            // height.
                            if (sideMode)
                            {
                                     // Set the height of the camera
                                float wantedHeight = target.position.y + distanceSides.y;
                                float currentHeight = transform.position.y;
                                currentHeight = Mathf.Lerp(currentHeight, wantedHeight, sidesDamping * Time.deltaTime * currentDampingSpeedMultiplier);


                                Vector3 tmp = target.eulerAngles;
                                // The target is briefly given the waypoint's rotation so that the
                                // offset is measured in the track's frame; it is restored below.
                                if (difRotDetected)
                                {
                                    if (IRDSStatistics.GetCurrentCar().NavigateTWaypoints.onPits)
                                    {
                                        target.eulerAngles = IRDSWPManager.waypointsPits[IRDSStatistics.GetCurrentCar().CurrentWaypointS].eulerAngles;

                                    }
                                    else
                                    {
                                        target.eulerAngles = IRDSStatistics.GetCurrentCar().NavigateTWaypoints.waypoints[IRDSStatistics.GetCurrentCar().CurrentWaypointS].eulerAngles;
                                    }

                                }

                                Vector3 relativePos = target.InverseTransformPoint(transform.position);

                                Vector3 wantedPosition = distanceSides;
                                Vector3 currentPosition = relativePos;
                                currentPosition = Vector3.Lerp(currentPosition, wantedPosition, sidesDamping * Time.deltaTime* currentDampingSpeedMultiplier);
                                transform.position = target.TransformPoint(currentPosition);

                                Vector3 tempPos = transform.position;
                                tempPos.y = currentHeight;
                                transform.position = tempPos;

                                if (difRotDetected)
                                {
                                    target.eulerAngles = tmp;
                                }
                            }

                            if (!overrideLookAt)
                            {
                                if (useTargetUpVector)
                                {
                                    transform.LookAt(target, target.up);
                                }
                                else
                                {
                                    transform.LookAt(target);
                                }
                            }

                            // The x and z parts of externalRotation are applied after LookAt as
                            // tilt and roll; y was already added to currentRotation.
                            transform.localEulerAngles += new Vector3(externalRotation.x, 0, externalRotation.z);

                            CollisionDetection(currentRotation);
                        }
                        else
                        {
                            // Fixed views copy the view transform's pose and field of view
                            // directly.
                            if (!overrideFieldOfView)
                            {
                                myCamera.fieldOfView = cameraViewsTransform[targetIndex, viewIndex].fieldOfView;
                            }

                            if (!overridePosition)
                            {
                                transform.position = cameraViewsTransform[targetIndex, viewIndex].transform.position;
                            }

                            if (!overrideRotation)
                            {
                                transform.rotation = cameraViewsTransform[targetIndex, viewIndex].transform.rotation;
                            }
                        }
                    }

				}

			}
		}

		// A target destroyed after the handover moves the camera on to the next car.
		if (justOnce && target == null)
		{
			changeTarget();
		}

	}

	void CollisionDetection(Quaternion currentRotation)
	{
		if (!overrideCollisionCorrection)
		{
			RaycastHit hit;
			// Subtracting (0,-height,0) gives the point height units above the target.
			Vector3 vec = (target.transform.position) - new Vector3(0, -height, 0);
			// Hits on the target's own hierarchy are ignored, so only other objects pull the
			// camera in.
			if (Physics.Linecast(vec, transform.position, out hit) && hit.transform != null && hit.transform.root != target.root)
			{
				count += Time.deltaTime;
				if (count > 0.01f)
				{
					// The camera is placed 0.28 units short of the hit along the current yaw.
					// Example: a hit 3 units away leaves 2.72.
					float finalDistance = Vector3.Distance(vec, hit.point) - 0.28f;
					transform.position = target.position - ((currentRotation * Vector3.forward * finalDistance) + new Vector3(0, -height, 0));
				}
			}
			else
			{
				count = 0;
			}
		}
	}

	/// <summary>
	/// Cycles to the next candidate, wrapping to 0. Example: with 3 cars, index 2 goes to 0. If
	/// that car lacks the current view, changeView searches its other views.
	/// </summary>
	public void changeTarget()
	{

		AudioAtenuation();

		if (potentialTarget.Count > 0)
		{

			if (targetIndex < potentialTarget.Count - 1)
			{
				targetIndex++;
				if (!cameraViewsTransform[targetIndex, viewIndex])
				{
					changeView();
				}
			}
			else
			{
				targetIndex = 0;
				if (!cameraViewsTransform[targetIndex, viewIndex])
				{
					changeView();
				}
			}
			height = cameraViewsTransform[targetIndex, viewIndex].height;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distance = cameraViewsTransform[targetIndex, viewIndex].distance;
			rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			IRDSStatistics.CurrentCar = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();

			if(!roadCamera)
            {
				target = cameraViewsTransform[targetIndex, viewIndex].transform;
			}
            else
            {
				target = IRDSStatistics.CurrentCar.transform;
			}

			targetRigidbody = target.root.GetComponent<Rigidbody>();

			if (onTargetChanged != null)
			{
				onTargetChanged();
			}

		}


	}

	/// <summary>
	/// Each call starts its own coroutine, so rapid switches overlap fades.
	/// </summary>
	public void AudioAtenuation()
    {
		if (audioAtenuationOn)
        {
			StartCoroutine(AudioTempAtenuation(timeToFadeAudio));
		}
    }

	/// <summary>
	/// Mutes the listener, waits, then raises the volume by audioAugmentRatio per frame. With 0.01,
	/// it climbs back to 1 in about 100 frames.
	/// </summary>
	IEnumerator AudioTempAtenuation(float time)
    {
		AudioListener.volume = 0;
		yield return WaitsForCorutines.dameEspera(time);
		while( AudioListener.volume < 1f )
        {
			AudioListener.volume += audioAugmentRatio;
			yield return null;
        }
    }

	/// <summary>
	/// Searches from the entry after the current one, wrapping, for at most Count steps. If no
	/// player car exists, targetIndex ends where it started. If the current car is the only player
	/// car, it is reached last and selected again.
	/// </summary>
	public void ChangeToPlayerCar()
	{

		AudioAtenuation();

		if (potentialTarget.Count > 0)
		{

			for(int i = 0; i < potentialTarget.Count; i++)
			{
				targetIndex = IncreaseIndex(targetIndex, potentialTarget.Count);

				IRDSCarControllerAI agent = potentialTarget[targetIndex].GetComponent<IRDSCarControllerAI>();

				if ((potentialTarget[targetIndex].GetCarPilot()) || (agent != null && agent.IsPlayer))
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
					IRDSStatistics.CurrentCar = agent;
					if (!roadCamera)
					{
						target = cameraViewsTransform[targetIndex, viewIndex].transform;
					}
					else
					{
						target = IRDSStatistics.CurrentCar.transform;
					}

					targetRigidbody = target.root.GetComponent<Rigidbody>();

					if (onTargetChanged != null)
					{
						onTargetChanged();
					}
					break;

				}
			}				

			
		}

		
	}

	/// <summary>
	/// Same wrapped search, but it matches the instance ID of the IRDSCarControllInput component.
	/// With no match, targetIndex returns to its start and nothing else changes except the audio
	/// fade.
	/// </summary>
	public void changeTarget(int instanceID)
	{

		AudioAtenuation();

		if (potentialTarget.Count > 0)
		{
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
					if (!roadCamera)
					{
						target = cameraViewsTransform[targetIndex, viewIndex].transform;
					}
					else
					{
						target = IRDSStatistics.CurrentCar.transform;
					}

					targetRigidbody = target.root.GetComponent<Rigidbody>();

					if (onTargetChanged != null)
					{
						onTargetChanged();
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// The reported position is used directly as an index into GetAllDrivers, wrapped to 0 past the
	/// last driver. It falls back to changeTarget() when there are no candidates or no statistics
	/// instance.
	/// </summary>
	public void changeTargetbyPosition()
	{
		AudioAtenuation();
		if (potentialTarget.Count > 0 && IRDSStatistics.Instance != null)
		{
			int position = IRDSStatistics.Instance.GetCurrentCarPosition();

			if (position > IRDSStatistics.Instance.GetAllDrivers().Length - 1)
			{
				position = 0;
			}

			changeTarget(IRDSStatistics.Instance.GetAllDrivers()[position].GetCarInputs().GetInstanceID());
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
			IRDSStatistics estadisticas = FindObjectOfType(typeof(IRDSStatistics)) as IRDSStatistics;
			// Position minus 2, wrapped to the last driver when negative. Example: a reported 1
			// gives -1, so the last driver is chosen.
			int position = estadisticas.GetCurrentCarPosition() - 2;

			if (position < 0)
			{
				position = estadisticas.GetAllDrivers().Length - 1;
			}

			changeTarget(estadisticas.GetAllDrivers()[position].GetCarInputs().GetInstanceID());
		}
	}

	/// <summary>
	/// GetComponentsInChildren includes the parent itself at index 0, hence the loop starts at 1.
	/// Deeper descendants are included too, in hierarchy order.
	/// </summary>
	private void getRoadPoints()
	{
		if (GameObject.Find("RoadCamera_Pos"))
		{
			Transform[] temp = GameObject.Find("RoadCamera_Pos").GetComponentsInChildren<Transform>();
			roadpointsList = new List<Transform>();

			for (int i = 1; i < temp.Length; i++)
			{
				roadpointsList.Add(temp[i].transform);
			}
		}
	}

	/// <summary>
	/// Picks the roadpoint nearest to the target, measured in the target's local space. The strict
	/// comparison keeps the lower index on ties. The camera only jumps, with an audio fade, when
	/// the nearest point changes; otherwise it stays put.
	/// </summary>
	private void NavigateToRoadpoints()
	{
		if (roadpointsList == null)
			return;

		float differenceInMagnitude = 0;
		float currentDistanceInMagnitude = float.MaxValue;

		for (int i = 0; i < roadpointsList.Count; i++)
		{
			differenceInMagnitude = target.InverseTransformPoint(roadpointsList[i].position).magnitude;
			if (differenceInMagnitude < currentDistanceInMagnitude)
			{
				currentDistanceInMagnitude = differenceInMagnitude;
				currentRoadpoint = i;
			}
		}
		if (previousRoadpoint != currentRoadpoint)
		{
			AudioAtenuation();

			this.transform.position = roadpointsList[currentRoadpoint].position;
		}
		previousRoadpoint = currentRoadpoint;
	}

	/// <summary>
	/// Runs once per fixed step until any key is pressed or there are no waypoints.
	/// </summary>
	IEnumerator initialRaceView()
	{
		while (initialView )
		{
            if ( Input.anyKey )
            {
				initialView = false;
				lastDelayTime = Time.time;	
				// The race starts here only if the camera is not free and the race is not set to
				// start manually.
				if(!freeCamera && IRDSLevelLoadVariables.Instance != null && !IRDSLevelLoadVariables.Instance.startRaceManually)
				{
					IRDSStatistics.Instance.StartTheRace();
				}
			}

			if (IRDSWPManager.waypoints != null)
			{
				RelativeWaypointPosition = IRDSWPManager.waypoints[currentWaypoint].InverseTransformPoint(target.position);


				// The dummy is steered only within 15 units of the current waypoint; otherwise its
				// velocity is left unchanged. Slerp t is 100/dist*dt, so 10 units at dt 0.02 gives
				// 0.2.
				if (RelativeWaypointPosition.magnitude <= 15.0f)
				{
					velocity = Vector3.Slerp(prevVelocityTarget, target.InverseTransformPoint(IRDSWPManager.waypoints[currentWaypoint].position), (100f / RelativeWaypointPosition.magnitude) * Time.deltaTime) * initialViewSpeed;

					// The local-space velocity gains an upward part of initialViewSpeed/5 before
					// being converted to world space.
					targetRigidbody.velocity = target.TransformDirection(new Vector3(velocity.x, velocity.y + (initialViewSpeed / 5), velocity.z));

					if (useTargetUpVector)
					{
						target.LookAt(IRDSWPManager.waypoints[currentWaypoint].position, IRDSWPManager.waypoints[currentWaypoint].up);
					}
					else
					{
						target.LookAt(IRDSWPManager.waypoints[currentWaypoint].position);
					}
					// The waypoint index wraps, so the fly-through loops around the track until it
					// is ended.
					currentWaypoint = IncreaseIndex(currentWaypoint, IRDSWPManager.waypoints.Count);



				}
			}
			else
			{
				// Without waypoints the fly-through ends at once.
				initialView = false;
			}
			yield return new WaitForFixedUpdate();

		}

	}


	/// <summary>
	/// Steps to the next non-null view of the current car. Example: with 3 columns and 2 views for
	/// this car, index 1 moves to 2 (null) and then to 0. In road mode it returns the target
	/// without changing views.
	/// </summary>
	public Transform changeView()
	{
		AudioAtenuation();

		if (potentialTarget.Count > 0)
		{
            if (roadCamera)
            {
				return target;
            }

			viewIndex = IncreaseIndex(viewIndex, cameraViewsTransform.GetLength(1));

			int viewTries = 0;
			while (!cameraViewsTransform[targetIndex, viewIndex])
            {
				// After a full cycle with no view found, the current target is kept.
				if (++viewTries >= cameraViewsTransform.GetLength(1))
				{
					return target;
				}
				viewIndex = IncreaseIndex(viewIndex, cameraViewsTransform.GetLength(1));
			}

			// The two exterior views make the car itself the target; other views follow their own
			// transform.
			if (cameraViewsTransform[targetIndex, viewIndex].name == "ExteriorViewFar" || cameraViewsTransform[targetIndex, viewIndex].name == "ExteriorViewNear")
			{
				target = potentialTarget[targetIndex].transform;
			}
			else
			{
				target = cameraViewsTransform[targetIndex, viewIndex].transform;
			}
			targetRigidbody = target.root.GetComponent<Rigidbody>();

			height = cameraViewsTransform[targetIndex, viewIndex].height;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distance = cameraViewsTransform[targetIndex, viewIndex].distance;
			rotationDamping = cameraViewsTransform[targetIndex, viewIndex].rotationDamping;
			heightDamping = cameraViewsTransform[targetIndex, viewIndex].heightDamping;
			distanceSides = cameraViewsTransform[targetIndex, viewIndex].distanceSides;
			sidesDamping = cameraViewsTransform[targetIndex, viewIndex].sidesDamping;
			myCamera.fieldOfView = cameraViewsTransform[targetIndex, viewIndex].fieldOfView;
		}

		return target;
	}


	/// <summary>
	/// Wraps to 0 at maxIndex, so (2, 3) returns 0 and a maxIndex of 0 always returns 0.
	/// </summary>
	int IncreaseIndex(int currentIndex, int maxIndex)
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
	/// The first pass finds the longest view list, and the second fills the rows in
	/// GetComponentsInChildren order. Example: cars with 3 and 1 views give a 2x3 grid with two
	/// null cells in row 1. No cars gives a 0x0 grid, which normal mode checks through Length.
	/// </summary>
	void initializeViews()
	{
		int i = 0;
		int j = 0;
		int maxlen = 0;

		#region carViews initialization
		foreach (IRDSCarControllInput go in potentialTarget)
		{
			j = 0;
			IRDSCameraPosition[] temp = go.transform.GetComponentsInChildren<IRDSCameraPosition>();
			for (int i2 = 0; i2 < temp.Length; i2++)
			{
				j++;
				if (j > maxlen)
				{
					maxlen = j;
				}
			}
			i++;
		}

		cameraViewsTransform = new IRDSCameraPosition[potentialTarget.Count, maxlen];


		i = 0;

		j = 0;
		foreach (IRDSCarControllInput go in potentialTarget)
		{
			j = 0;
			foreach (IRDSCameraPosition t in go.transform.GetComponentsInChildren<IRDSCameraPosition>())
			{
				cameraViewsTransform[i, j] = t;
				j++;
			}

			i++;
		}
		#endregion
	}

	/// <summary>
	/// Matches the target's root object against each candidate. It returns 0 when none match, for
	/// example while the dummy is the target.
	/// </summary>
	int FindTargetIndex()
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

/*
 * Chase camera that, in LateUpdate, trails a target that has a Rigidbody. It smooths its yaw
 * toward the target's heading, blends its height separately, places itself distance units behind
 * the target, looks at it, and then pulls in when geometry blocks the view. Field of view widens
 * with speed unless it is overridden or the shared static initialView flag is set. Each override
 * flag skips one stage, and a distance of 0 or a paused time scale freezes the camera.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using UnityEngine;

public class CamaraiRDSLite : MonoBehaviour
{
	public delegate void OnTargetChanged();

	public float height = 1f;

	public float heightDamping = 3f;

	public float rotationDamping = 3f;

	public float distance = 4f;

	public LayerMask ignoreLayers = -1;

	public bool audioAtenuationOn = true;

	public float timeToFadeAudio = 0.1f;

	public float audioAugmentRatio = 0.01f;

	private Vector3 prevVelocity = Vector3.zero;

	private Vector3 currentVelocity = Vector3.zero;

	private List<IRDSCarControllInput> potentialTarget = new List<IRDSCarControllInput>();

	private Vector3 RelativeWaypointPosition = new Vector3(0f, 0f, 0f);

	public int zoomFactorMin = 5;

	public int zoomFactorMax = 25;

	public int zoomingDistance = 100;

	private List<Transform> roadpointsList;

	public Transform target;

	public Transform roadPoints;

	public bool roadCamera;

	private int currentWaypoint;

	/// <summary>
	/// Static, so the flag is shared by every instance; while it is true, the speed-based field of
	/// view is not applied.
	/// </summary>
	public static bool initialView = true;

	public float initialViewSpeed = 50f;

	private GameObject cameraToFollow;

	private Vector3 prevVelocityTarget;

	private Vector3 velocity;

	private bool justOnce;

	private Transform[] depthObject;

	public float delayStartTime;

	public bool freeCamera;

	public bool forceFreeCamera;

	public bool isColliding;

	private float count;

	public Vector3 distanceSides = Vector3.zero;

	public bool overrideRotation;

	public bool overrideLookAt;

	public bool overridePosition;

	public bool overrideFieldOfView;

	public bool overrideCollisionCorrection;

	public float sidesDamping;

	public float dampingSpeedMultiplierMin = 0.1f;

	public float dampingSpeedMultiplierMax = 1f;

	public float dampingMinSpeed = 5f;

	public float dampingMaxSpeed = 20f;

	public bool activateDampingSpeed;

	/// <summary>
	/// Scales every smoothing step in LateUpdate; at 0, the yaw, height and velocity blends make no
	/// progress.
	/// </summary>
	public float currentDampingSpeedMultiplier;

	/// <summary>
	/// The y component is added to the yaw used for placement; x and z are added to the camera's
	/// own angles after LookAt.
	/// </summary>
	public Vector3 externalRotation = Vector3.zero;

	private float lastRotation;

	public bool useTargetUpVector;

	public bool runCameraInFixedUpdate;

	public bool ignoreTimeScale;

	public Rigidbody targetRigidbody;

	private Camera myCamera;

	/// <summary>
	/// Lower end of the field-of-view range, which kMaxFOV caps; speeds from 0 to 70 units per
	/// second map across it.
	/// </summary>
	private const float kMinFOV = 55f;

	private const float kMaxFOV = 72f;

	public CamaraiRDSLite.OnTargetChanged onTargetChanged;

	public static void SetInitialView(bool flag)
	{
		CamaraiRDSLite.initialView = flag;
	}

	public static bool GetInitialView()
	{
		return CamaraiRDSLite.initialView;
	}

	public Transform GetTarget()
	{
		return this.target;
	}

	public float GetHeight()
	{
		return this.height;
	}

	public void SetHeight(float val)
	{
		this.height = val;
	}

	public float GetHeightDamping()
	{
		return this.heightDamping;
	}

	public void SetHeightDamping(float val)
	{
		this.heightDamping = val;
	}

	public float GetRotationDamping()
	{
		return this.rotationDamping;
	}

	public void SetRotationDamping(float val)
	{
		this.rotationDamping = val;
	}

	public float GetDistance()
	{
		return this.distance;
	}

	public void SetDistance(float val)
	{
		this.distance = val;
	}

	private void Start()
	{
		this.myCamera = base.GetComponent<Camera>();
	}

	private void Update()
	{
	}

	private void LateUpdate()
	{
		if (this.target != null && this.targetRigidbody != null)
		{
			this.currentVelocity = Vector3.Lerp(this.prevVelocity, this.targetRigidbody.velocity, this.rotationDamping * Time.deltaTime * this.currentDampingSpeedMultiplier);
			this.currentVelocity.y = 0f;
			this.prevVelocity = this.currentVelocity;
			// With time paused, the camera holds still unless ignoreTimeScale is set.
			if (Time.timeScale != 0f || this.ignoreTimeScale)
			{
				if (this.distance != 0f)
				{
					if (!this.overrideFieldOfView && !CamaraiRDSLite.initialView)
					{
						// Example: at 35 units/s, t is 0.5 and the goal is 63.5; from 55, each
						// frame moves 5% of the gap, so the view reaches about 55.43 after one
						// frame.
						float t = Mathf.Clamp01(this.targetRigidbody.velocity.magnitude * 1f / 70f);
						this.myCamera.fieldOfView += (Mathf.Lerp(CamaraiRDSLite.kMinFOV, CamaraiRDSLite.kMaxFOV, t) - this.myCamera.fieldOfView) * 0.05f;
					}
					float anguloDeseado = this.target.eulerAngles.y;
					float anguloActual = base.transform.eulerAngles.y;
					// LerpAngle takes the short way round, so a change of heading from 350 to 10
					// degrees turns through 20 degrees rather than 340.
					anguloActual = Mathf.LerpAngle(anguloActual, anguloDeseado, this.rotationDamping * Time.deltaTime * this.currentDampingSpeedMultiplier);
					Quaternion rotacionActual = Quaternion.Euler(0f, this.externalRotation.y + anguloActual, 0f);
					if (!this.overridePosition)
					{
						float alturaDeseada = this.target.position.y + this.height;
						float alturaActual = base.transform.position.y;
						alturaActual = Mathf.Lerp(alturaActual, alturaDeseada, this.heightDamping * Time.deltaTime * this.currentDampingSpeedMultiplier);
						// Horizontal placement comes from the smoothed yaw; the height blended
						// above then replaces y, so height lags by its own damping.
						base.transform.position = this.target.position;
						base.transform.position -= rotacionActual * (Vector3.forward * this.distance);
						Vector3 position = base.transform.position;
						position.y = alturaActual;
						base.transform.position = position;
					}
					if (!this.overrideLookAt)
					{
						if (this.useTargetUpVector)
						{
							base.transform.LookAt(this.target, this.target.up);
						}
						else
						{
							base.transform.LookAt(this.target);
						}
					}
					// Applied after LookAt so the x and z external rotation tilts the camera
					// instead of being overwritten by it.
					base.transform.localEulerAngles += new Vector3(this.externalRotation.x, 0f, this.externalRotation.z);
					this.CollisionDetection(rotacionActual);
				}
			}
		}
	}

	private void CollisionDetection(Quaternion currentRotation)
	{
		if (!this.overrideCollisionCorrection)
		{
			RaycastHit raycastHit;
			// Subtracting a downward vector puts the ray origin height units above the target.
			Vector3 origen = this.target.transform.position - new Vector3(0f, -this.height, 0f);
			// Hits on any part of the target's own hierarchy are ignored, so the car's own
			// colliders never pull the camera in.
			if (Physics.Linecast(origen, base.transform.position, out raycastHit) && raycastHit.transform != null && raycastHit.transform.root != this.target.root)
			{
				this.count += Time.deltaTime;
				// The obstruction must last past 0.01 s of accumulated time before the camera
				// moves; any clear frame resets the count.
				if (this.count > 0.01f)
				{
					// Example: a hit 3.28 units from the origin places the camera 3.0 units back
					// along the current yaw, at the origin's height.
					float distanciaFinal = Vector3.Distance(origen, raycastHit.point) - 0.28f;
					base.transform.position = this.target.position - (currentRotation * Vector3.forward * distanciaFinal + new Vector3(0f, -this.height, 0f));
				}
			}
			else
			{
				this.count = 0f;
			}
		}
	}
}

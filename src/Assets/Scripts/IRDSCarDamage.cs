/*
 * Deforms a car's meshes, mesh colliders and child transforms when it is hit, plays scrape and
 * crash sounds and places sparks, and slowly restores the car while repair is set. Start records
 * the original vertex arrays and local positions and angles, which every later dent is capped
 * against and every repair step moves toward, so Start must run before any collision or repair.
 * OnCollisionEnter averages the contacts into one impact point and force and, when the squared
 * force passes minForce squared, pushes nearby vertices and parts. OnCollisionStay handles
 * scraping, and Update runs repair frame by frame until no part remains away from its original.
 */
using UnityEngine;

public class IRDSCarDamage : MonoBehaviour
{

    /// <summary>
    /// While true, Update moves every deformed part a step toward its original each unpaused frame;
    /// Update sets it back to false once all parts report they are restored.
    /// </summary>
    public bool repair;
    public float minForce; //The minimum force needed for the car to show some visual damage effects.
    public float maxMoveDelta = 1.0f; //How much a defromed point can be translated.
    public float maxNoiseDeform = 0.05f; //How much randomness is applied to each deformation.
    public float YforceDamp = 0.1f; //How much on the Y axis is damped.
    public float demolutionRange = 0.5f; //How large the area of deformation is.
    public float maxRotationDelta = 0.1f; //How much a deformation-induced rotation of a part may occur.
    public float repairDelta = 0.05f;	//How much is restore to the car when repairing.
    public float maxParticleSizeFactor = 5000.0f;
    public float maxParticleEnergyFactor = 5000.0f;
    public float maxMaxEnergy = 0.75f;
    public float maxMaxSize = 0.1f;
    /// <summary>
    /// Minimum seconds between spark placements in OnCollisionStay, measured against
    /// lastSparksTime.
    /// </summary>
    public float sparksTime = 0.1f;
    public float sparksShurikenSpeedFactor = 5000f;
    public int minSparkShurikenParticles = 10;
    public int maxSparkShurikenParticles = 100;

    public Transform optionalMeshList; //Optional list of meshes to manipulated. If this is empty, the script gets all meshes attached to the object.
    public MeshCollider[] optionalColliderList; //Optional list of mesh colliders to manipulate. If this is empty, the car gets all mesh collider attached to the object.
    public Transform[] optionalTransformList; //Optional list of transform to mainpulate. This can be used for individual parts of the car or other objects like breaking lights.

    private MeshFilter[] meshfilters;
    private MeshCollider[] meshColliders;
    private Transform[] transforms;
    /// <summary>
    /// Parallel to meshfilters and meshColliders: entry i holds the vertices of mesh i as captured
    /// in Start, indexed by vertex number, so a mesh must keep its vertex count.
    /// </summary>
    private Vertices[] originalMeshFilters;
    private Vertices[] originalColliders;

    /// <summary>
    /// Indexed like transforms; entries for null transforms stay at zero.
    /// </summary>
    private Vector3[] originalTransformsPosition;
    private Vector3[] originalTransformsRotation;
    private Transform myTransform;

    /// <summary>
    /// Size of the box, centred on each part's parent origin, that OnTransformForce keeps local
    /// positions inside; a zero dimension pins that axis to 0.
    /// </summary>
    public float carWidth;
    public float carDepth;
    public float carHeight;
    private IRDSSoundController sound;
    private bool once;
    private float actionTime;
    private float nextActionT;
    public ParticleSystem sparksEmitter;
    public float lastSparksTime;
    public bool disableDamage;
    /// <summary>
    /// Sum of the squared impact forces of every hit that passed the damage threshold; reset to 0
    /// when a repair finishes.
    /// </summary>
    public float totalDamage;
    public ParticleSystem sparksShuriken;
    /// <summary>
    /// Collisions where either collider's layer is in this mask are ignored by both collision
    /// handlers.
    /// </summary>
    public LayerMask ignoreLayer;

    public bool GetRepair()
    {
        return repair;
    }
    public void SetRepair(bool Value)
    {
        repair = Value;
    }

    public float GetMaxMoveDelta()
    {
        return maxMoveDelta;
    }
    public void SetMaxMoveDelta(float Value)
    {
        maxMoveDelta = Value;
    }

    public float GetMaxNoiseDeform()
    {
        return maxNoiseDeform;
    }
    public void SetMaxNoiseDeform(float Value)
    {
        maxNoiseDeform = Value;
    }

    public float GetYForceDamp()
    {
        return YforceDamp;
    }
    public void SetYForceDamp(float Value)
    {
        YforceDamp = Value;
    }
    public float GetDemolutionRange()
    {
        return demolutionRange;
    }
    public void SetDemolutionRange(float Value)
    {
        demolutionRange = Value;
    }

    public float GetMaxRotationDelta()
    {
        return maxRotationDelta;
    }
    public void SetMaxRotationDelta(float Value)
    {
        maxRotationDelta = Value;
    }

    public float GetMinForce()
    {
        return minForce;
    }
    public void SetMinForce(float Value)
    {
        minForce = Value;
    }

    public float GetRepairDelta()
    {
        return repairDelta;
    }

    public void SetRepairDelta(float Value)
    {
        repairDelta = Value;
    }

    public Transform GetOptionalMeshList()
    {
        return optionalMeshList;
    }

    public void SetOptionalMeshList(Transform Value)
    {
        optionalMeshList = Value;
    }

    public MeshCollider[] GetOptionalColliderList()
    {
        return optionalColliderList;
    }

    public void SetOptionalColliderList(MeshCollider[] Value)
    {
        optionalColliderList = Value;
    }

    public Transform[] GetOptionalTransformList()
    {
        return optionalTransformList;
    }

    public void SetOptionalTransformList(Transform[] Value)
    {
        optionalTransformList = Value;
    }

    void Start()
    {
        // Find the skids.
        IRDSSkidmarks aSkidmarks = FindObjectOfType(typeof(IRDSSkidmarks)) as IRDSSkidmarks;
        if (aSkidmarks != null)
        {
            // Find the jitter particles that are the sparks.
            foreach (ParticleSystem aPs in aSkidmarks.GetComponentsInChildren<ParticleSystem>()) 
            {
                // If several child systems have "Sparks" in their name, the last one found is
                // kept.
                if (aPs.name.ToString().Contains("Sparks"))
                {
                    sparksEmitter = aPs;
                }
            }
        }

        myTransform = transform;
        // Taken from the root object, so it may be null; every use below checks it.
        sound = myTransform.root.GetComponent<IRDSSoundController>() as IRDSSoundController;

        if (optionalMeshList != null)
        {
            // GetComponentsInChildren also returns a MeshFilter on optionalMeshList itself.
            meshfilters = optionalMeshList.GetComponentsInChildren<MeshFilter>();
        }
        else
        {
            meshfilters = GetComponentsInChildren<MeshFilter>();
        }

        originalMeshFilters = new Vertices[meshfilters.Length];
        for (int i = 0; i < meshfilters.Length; i++)
        {
            originalMeshFilters[i] = new Vertices();
            // Reading .mesh gives this filter its own mesh instance, so denting one car leaves
            // other objects that use the same asset unchanged.
            originalMeshFilters[i].position = meshfilters[i].mesh.vertices;
        }

        // The optional collider list is used only when its first slot is filled; otherwise every
        // child mesh collider is taken.
        if (optionalColliderList != null && optionalColliderList.Length > 0 && optionalColliderList[0] != null)
        {
            meshColliders = optionalColliderList;
        }
        else
        {
            meshColliders = GetComponentsInChildren<MeshCollider>();
        }

        if (meshColliders != null)
        {
            originalColliders = new Vertices[meshColliders.Length];
            for (int i = 0; i < meshColliders.Length; i++)
            {
                originalColliders[i] = new Vertices();
                // Each collider gets its own copy of its shared mesh, so later edits touch only
                // this car.
                meshColliders[i].sharedMesh = Instantiate(meshColliders[i].sharedMesh);
                originalColliders[i].position = meshColliders[i].sharedMesh.vertices;
            }
        }

        if (optionalTransformList != null && optionalTransformList.Length > 0 && optionalTransformList[0] != null)
        {
            transforms = optionalTransformList;
        }
        else
        {
            // The fallback includes this object's own transform and every descendant, so any child
            // part can be moved by a hit.
            transforms = GetComponentsInChildren<Transform>();
        }

        originalTransformsPosition = new Vector3[transforms.Length];
        originalTransformsRotation = new Vector3[transforms.Length];
        for (int i = 0; i < transforms.Length; i++)
        {
            // Null slots from the optional list keep zero originals and are skipped by the force
            // pass.
            if (transforms[i])
            {
                originalTransformsPosition[i] = transforms[i].localPosition;
                originalTransformsRotation[i] = transforms[i].localEulerAngles;
            }
        }
    }


    void Update()
    {
        //Repair the car if repairing is true and it is not already repaired
        actionTime += Time.deltaTime;

        // With the game paused (timeScale 0) neither the scrape sound fades nor repair advances.
        if (Time.timeScale != 0)
        {
            if (sound != null)
            {
                // Lowered by 0.1 every frame while OnCollisionStay raises it by 0.11 per scraping
                // contact, so it only stays up while scraping continues.
                sound.scratchVolume -= 0.1f;
            }

            if (repair)
            {
                bool repairedMeshes = false;
                bool repairedRenderer = false;
                bool repairedTransform = false;
                // Each repair call returns true while some vertex or part is still farther than
                // repairDelta from its original.
                for (int j = 0; j < meshfilters.Length; j++)
                {
                    if (onMeshRepair(meshfilters[j].mesh, meshfilters[j].transform, originalMeshFilters[j].position) == true)
                    {
                        repairedMeshes = true;
                    }
                }
                for (int j = 0; j < meshColliders.Length; j++)
                {
                    // A new Mesh is built and assigned so the collider picks up the changed
                    // vertices; the previous instance is then destroyed, so repair frames do not
                    // leave one unused mesh behind each.
                    Mesh oldSharedMesh = meshColliders[j].sharedMesh;
                    Mesh CSharedMesh = new Mesh();
                    CSharedMesh.vertices = meshColliders[j].sharedMesh.vertices;
                    CSharedMesh.triangles = meshColliders[j].sharedMesh.triangles;
                    if (onMeshRepair(CSharedMesh, meshColliders[j].transform, originalColliders[j].position) == true)
                    {
                        repairedRenderer = true;
                    }
                    meshColliders[j].sharedMesh = CSharedMesh;
                    Destroy(oldSharedMesh);
                }
                for (int j = 0; j < transforms.Length; j++)
                {
                    if (onTransformRepair(transforms[j], originalTransformsPosition[j], originalTransformsRotation[j]) == true)
                    {
                        repairedTransform = true;
                    }
                }
                // Repair stops and the damage total resets only when every mesh, collider and
                // transform reports it is done.
                if (!repairedMeshes && !repairedRenderer && !repairedTransform)
                {
                    repair = false;
                    totalDamage = 0;
                }
            }
        }
    }


    private void OnCollisionStay(Collision collision)
    {
        if (Time.timeScale != 0 && collision.contacts.Length > 0)
        {
            // 1 << layer makes a one-bit mask, e.g. layer 8 gives 256; ANDing it with the mask is
            // nonzero only if that layer is in ignoreLayer. Only the first contact's colliders are
            // checked.
            if ((1 << collision.contacts[0].otherCollider.gameObject.layer & ignoreLayer.value) > 0
                || (1 << collision.contacts[0].thisCollider.gameObject.layer & ignoreLayer.value) > 0)
                return;

            float dot = 1.0f;
            Vector3 vel = Vector3.zero;

            for (int i = 0; i < collision.contacts.Length; i++)
            {
                Collider otherCollider = collision.contacts[i].otherCollider;
                Collider thisCollider = collision.contacts[i].thisCollider;

                // Wheel contacts, and contacts on a capsule collider of this car, do not count as
                // body scraping.
                if (otherCollider.GetType() == typeof(WheelCollider) || thisCollider.GetType() == typeof(WheelCollider) || thisCollider.GetType() == typeof(CapsuleCollider))
                    continue;

                // vel is this body's point velocity minus the other body's at the contact; it is
                // not reset per contact, so each contact works with the running sum.
                if (thisCollider.attachedRigidbody != null)
                {
                    vel += thisCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
                }
                if (collision.contacts[i].otherCollider != null && collision.contacts[i].otherCollider.attachedRigidbody != null)
                {
                    vel -= collision.contacts[i].otherCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
                }

                // dot is near 1 when vel runs along the surface and near 0 when it meets the
                // surface head-on; sliding over the ground gives about 1, so dot > 0.5 selects
                // glancing, scraping motion.
                dot = 1.0f - Mathf.Abs(Vector3.Dot(vel.normalized, collision.contacts[i].normal));
                // Squared speed, so the threshold of 3 below is about 1.73 units per second.
                float crashSpeed = vel.sqrMagnitude;

                // Don't scrape the ground at slow speeds.
                if (Mathf.Abs(dot) > 0.5f && crashSpeed > 3.0f)
                {
                    if (sound != null)
                        sound.scratchVolume += 0.11f;

                    // Show sparks between the body of the car and the ground.
                    if (Time.time - lastSparksTime > sparksTime)
                    {
                        if (sparksEmitter != null || sparksShuriken != null)
                        {
                            // Sparks point opposite the relative motion: the forward axis is
                            // turned onto -vel.
                            Quaternion rot = Quaternion.FromToRotation(Vector3.forward, -vel.normalized);
                            Vector3 pos = collision.contacts[i].point;

                            // The older emitter is used only when no Shuriken system is assigned,
                            // and it is only moved here, not started; when both exist the Shuriken
                            // system is used and played.
                            if (sparksEmitter != null && sparksShuriken == null) // jitter particle effect
                            {
                                sparksEmitter.transform.position = pos;
                                sparksEmitter.transform.rotation = rot;
                                lastSparksTime = Time.time;
                            }
                            else if (sparksShuriken != null)// unity 5 particle effect
                            {
                                sparksShuriken.transform.position = pos;
                                sparksShuriken.transform.rotation = rot;
                                sparksShuriken.enableEmission = true;
                                sparksShuriken.Play(true);
                                lastSparksTime = Time.time;
                            }
                        }
                    }
                }
            }
        }
    }


    public void OnCollisionEnter(Collision collision)
    {
        //Check if the collision is valid.
        if (Time.timeScale != 0 && collision.contacts.Length != 0)
        {
            //Ignore the collision if it's in the ignore layer.

            if ((1 << collision.contacts[0].otherCollider.gameObject.layer & ignoreLayer.value) > 0
                || (1 << collision.contacts[0].thisCollider.gameObject.layer & ignoreLayer.value) > 0)
                return;


            Vector3 finalForce = Vector3.zero;
            Vector3 calcPoint = Vector3.zero;
            Vector3 vel = Vector3.zero;
            int numberOfContacts = 0;
            float engSqr;
            for (int i = 0; i < collision.contacts.Length; i++) //Iterate each contact point.
            {
                Collider otherCollider = collision.contacts[i].otherCollider;
                Collider thisCollider = collision.contacts[i].thisCollider;
                // Collision-wide relative velocity, the same for every contact in this loop.
                Vector3 otherRelativeSpeed = collision.relativeVelocity;

                if (otherCollider.GetType() == typeof(WheelCollider) || thisCollider.GetType() == typeof(WheelCollider))
                    continue;

                if (thisCollider.attachedRigidbody)
                {
                    vel += thisCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);
                }
                if (collision.contacts[i].otherCollider != null && collision.contacts[i].otherCollider.attachedRigidbody != null)
                {
                    vel -= collision.contacts[i].otherCollider.attachedRigidbody.GetPointVelocity(collision.contacts[i].point);

                }

                float dot = Vector3.Dot(vel.normalized, collision.contacts[i].normal);
                // imp is 1 when the contact normal is perpendicular to the car's up axis (a side
                // hit) and falls toward 0 as the normal lines up with up, floored at YforceDamp;
                // e.g. a flat ground hit gives 0, raised to 0.1.
                float imp = Mathf.Clamp(1 - Mathf.Abs(Vector3.Dot(myTransform != null ? myTransform.up : transform.up, collision.contacts[i].normal)), YforceDamp, 1);

                // Every counted contact adds 20% of the relative velocity, scaled by imp.
                finalForce += otherRelativeSpeed * imp * 0.2f;
                calcPoint += collision.contacts[i].point;
                numberOfContacts += 1;

                //If the hitting object is nearly perpendicular to the car we should dent more than if the car hit the other object with its side.
                if (dot < 0.1f)
                {
                    // Such contacts add 1% of vel and are counted twice, so they weigh more in the
                    // averaged force and pull the averaged point toward themselves.
                    finalForce += vel * imp * 0.01f;
                    calcPoint += collision.contacts[i].point;
                    numberOfContacts += 1;
                }
            }

            // Divides by counted contacts, doubled ones included; e.g. two contacts with one
            // doubled divide by 3.
            finalForce /= numberOfContacts;
            calcPoint /= numberOfContacts;

            // Compared with minForce squared, so no square root is needed; e.g. minForce 2 needs
            // engSqr above 4.
            engSqr = finalForce.sqrMagnitude;

            //Apply the damage if the impact is above a treshold.
            if (!disableDamage && engSqr > minForce * minForce)
            {
                totalDamage += engSqr;
                if (meshfilters != null)
                {//apply deformation on a mesh with per vertex detail
                    for (int j = 0; j < meshfilters.Length; j++)
                    {
                        if (meshfilters[j] != null)
                        {
                            // Every mesh gets the same world point and force and turns them into
                            // its own local space.
                            OnMeshForce(meshfilters[j].mesh, meshfilters[j].transform, calcPoint, finalForce, originalMeshFilters[j].position);
                        }
                    }
                }
                if (meshColliders != null)
                {
                    for (int j = 0; j < meshColliders.Length; j++)
                    {
                        if (meshColliders[j] != null)
                        {
                            // must add a new mesh to the mesh collider to recalculate properly.
                            Mesh CSharedMesh = new Mesh();
                            CSharedMesh.vertices = meshColliders[j].sharedMesh.vertices;
                            CSharedMesh.triangles = meshColliders[j].sharedMesh.triangles;
                            // Offsets are capped against the vertices recorded in Start, so
                            // repeated hits cannot push a vertex past maxMoveDelta from its
                            // original shape.
                            OnMeshForce(CSharedMesh, meshColliders[j].transform, calcPoint, finalForce, originalColliders[j].position);
                            meshColliders[j].sharedMesh = CSharedMesh;
                        }
                    }
                }
                if (transforms != null)
                {
                    for (int j = 0; j < transforms.Length; j++)
                    {
                        if (transforms[j] != null)
                        {
                            // Parts receive the raw contact list rather than the averaged point,
                            // so each contact near a part pushes it.
                            OnTransformForce(transforms[j], collision.contacts, finalForce, originalTransformsPosition[j], originalTransformsRotation[j]);
                        }
                    }
                }
            }

            // The crash sound has its own threshold of engSqr above 1, apart from minForce and
            // disableDamage.
            if (engSqr > 1.0f)
            {
                CrashSound(collision);
            }
        }
    }


    private void CrashSound(Collision collInfo)
    {
        if (enabled && collInfo.contacts.Length > 0)
        {
            // Maps relative speed to 0..1, reaching 1 at 12.5 units/s, then scales by how head-on
            // the hit is with a 0.3 floor; e.g. 10 units/s head-on gives 0.8, but straight along
            // the surface gives 0.24.
            float speed = Mathf.Clamp01(collInfo.relativeVelocity.magnitude * 0.08f);
            speed *= Mathf.Clamp01(0.3f + Mathf.Abs(Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal)));

            // Remaps into 0.5..1, so the two examples above become 0.9 and 0.62; even a light
            // crash plays at half strength.
            speed = (speed * 0.5f) + 0.5f;

            if (sound != null && sound.enabled)
            {
                sound.Crash(speed);
            }
        }
    }


    public void OnMeshForce(Mesh Meshes, Transform thisTransform, Vector3 originPos, Vector3 force, Vector3[] orgMesh)
    {
        Vector3[] verts = Meshes.vertices;
        // The point is converted with translation, the force as a direction only, into the mesh's
        // local space.
        Matrix4x4 worldToLocal = thisTransform.worldToLocalMatrix;
        Vector3 localPos = worldToLocal.MultiplyPoint3x4(originPos);
        Vector3 localForce = worldToLocal.MultiplyVector(force);
        // One noise offset per call is shared by every moved vertex, so the dent shifts as a whole
        // rather than jittering vertex by vertex.
        Vector3 noise = Random.onUnitSphere * maxNoiseDeform;

        for (int i = 0; i < verts.Length; i++)
        {
            float sqrDist = (localPos - verts[i]).sqrMagnitude;
            // Vertices within demolutionRange move by the force scaled linearly from full at the
            // impact point to zero at the edge; e.g. range 0.5 and distance 0.25 give half the
            // force.
            if (sqrDist < demolutionRange * demolutionRange)
            {
                verts[i] += localForce * (demolutionRange - Mathf.Sqrt(sqrDist)) / demolutionRange + noise;
                Vector3 diff = verts[i] - orgMesh[i];
                // Displacement from the original is capped at maxMoveDelta, with the noise added
                // after the cap, so a vertex can end slightly past it; a maxMoveDelta of 0 or less
                // turns the cap off.
                if (maxMoveDelta > 0 && diff.sqrMagnitude > maxMoveDelta * maxMoveDelta)
                {
                    verts[i] = orgMesh[i] + (diff.normalized * maxMoveDelta) + noise;
                }
            }
        }
        Meshes.vertices = verts;
        Meshes.RecalculateBounds();
    }


    public void OnTransformForce(Transform thisTransform, ContactPoint[] originPos, Vector3 force, Vector3 orgTransformPosition, Vector3 orgTransformAngle)
    {
        // The world force is expressed in the part's own axes before it moves the part.
        Vector3 rotForce = thisTransform.InverseTransformDirection(force);
        for (int n = 0; n < originPos.Length; n++)
        {
            // Contacts whose own collider's type name is WheelCollider do not move parts.
            if (!((originPos[n].thisCollider.GetType()).ToString() == "WheelCollider"))
            {
                Vector3 localPos = thisTransform.InverseTransformPoint(originPos[n].point);

                // Only contacts within demolutionRange of the part's pivot move it, with the same
                // linear falloff as meshes, and each such contact adds its own push.
                if (localPos.magnitude < demolutionRange)
                {
                    thisTransform.localPosition += rotForce * (demolutionRange - localPos.magnitude) / demolutionRange;
                    float posX = Mathf.Clamp(thisTransform.localPosition.x, -carWidth / 2, carWidth / 2);
                    float posY = Mathf.Clamp(thisTransform.localPosition.y, -carHeight / 2, carHeight / 2);
                    float posZ = Mathf.Clamp(thisTransform.localPosition.z, -carDepth / 2, carDepth / 2);
                    thisTransform.localPosition = new Vector3(posX, posY, posZ);

                    Vector3 diff = thisTransform.localPosition - orgTransformPosition;
                    // Then pulled back to at most maxMoveDelta from the starting position; a
                    // maxMoveDelta of 0 keeps the part where it started.
                    if (diff.magnitude > maxMoveDelta)
                    {
                        thisTransform.localPosition = orgTransformPosition + (diff.normalized * maxMoveDelta);
                    }

                    Vector3 localEulerAngles = thisTransform.localEulerAngles;
                    // The same local force vector, read as degrees, is added to the Euler angles,
                    // and the change from the original angles is then capped at maxRotationDelta.
                    localEulerAngles += rotForce * (demolutionRange - localPos.magnitude) / demolutionRange;
                    thisTransform.localEulerAngles = localEulerAngles;

                    Vector3 diffAngle = localEulerAngles - orgTransformAngle;
                    if (diffAngle.magnitude > maxRotationDelta)
                    {
                        thisTransform.localEulerAngles = orgTransformAngle + (diffAngle.normalized * maxRotationDelta);
                    }
                }
            }
        }
    }


    public bool onMeshRepair(Mesh Meshes, Transform thisTransform, Vector3[] orgMesh)
    {
        // Becomes true if any vertex is still farther than repairDelta from its original.
        bool faltaReparar = false;
        Vector3[] verts = Meshes.vertices;
        for (int i = 0; i < verts.Length; i++)
        {
            // Slerp with t = repairDelta moves each vertex that fraction of the way toward its
            // original, blending direction and length; repairDelta 0.05 covers 5% per frame.
            verts[i] = Vector3.Slerp(verts[i], orgMesh[i], repairDelta);
            if ((verts[i] - orgMesh[i]).magnitude > repairDelta)
            {
                faltaReparar = true;
            }
            else
            {
                // Within repairDelta the vertex snaps exactly to its original, ending what would
                // otherwise be an endless approach.
                verts[i] = orgMesh[i];
            }
        }
        Meshes.vertices = verts;
        Meshes.RecalculateBounds();
        return faltaReparar;
    }


    public bool onTransformRepair(Transform thisTransform, Vector3 orgTransformPosition, Vector3 orgTransformAngle)
    {
        bool faltaReparar = false;

        Vector3 angles = thisTransform.localEulerAngles;
        // Angles above 180 are shifted into -180..180 so the blend takes the short way; e.g. 350
        // becomes -10, and halfway to 0 is -5 rather than 175.
        if (angles.x > 180) angles.x += -360;
        if (angles.y > 180) angles.y += -360;
        if (angles.z > 180) angles.z += -360;
        Vector3 orgAngles = orgTransformAngle;
        if (orgAngles.x > 180) orgAngles.x += -360;
        if (orgAngles.y > 180) orgAngles.y += -360;
        if (orgAngles.z > 180) orgAngles.z += -360;

        thisTransform.localPosition = Vector3.Slerp(thisTransform.localPosition, orgTransformPosition, repairDelta);
        thisTransform.localEulerAngles = Vector3.Slerp(angles, orgAngles, repairDelta);
        Vector3 diff = thisTransform.localPosition - orgTransformPosition;
        Vector3 curAngles = thisTransform.localEulerAngles;
        // DeltaAngle gives the shortest signed difference per axis, so 359 against 1 counts as 2
        // degrees.
        Vector3 diffAngle = new Vector3(Mathf.DeltaAngle(orgTransformAngle.x, curAngles.x), Mathf.DeltaAngle(orgTransformAngle.y, curAngles.y), Mathf.DeltaAngle(orgTransformAngle.z, curAngles.z));
        // repairDelta serves both as a distance for position and as a degree threshold for angles.
        if (diff.magnitude > repairDelta || diffAngle.magnitude > repairDelta)
        {
            faltaReparar = true;
        }
        else
        {
            // Close enough on both counts, so the part snaps to its exact original position and
            // angles.
            thisTransform.localPosition = orgTransformPosition;
            thisTransform.localEulerAngles = orgTransformAngle;
        }

        return faltaReparar;
    }

    /// <summary>
    /// One captured vertex array; originalMeshFilters and originalColliders hold one per mesh.
    /// </summary>
    class Vertices
    {
        public Vector3[] position;
    }
}

// Stand-in for iRDS's IRDSWheel: one wheel of an iRDS-physics car: its set-up (radius, suspension, steering, tyre coefficients) and the contact state found each step by a ray below it (ground hit, compression, wheel and slip velocities, spin, surface).
using UnityEngine;

public class IRDSWheel : MonoBehaviour
{
    public enum SuspensionType { Old, Basic, MacPherson, Double_Whishbone }

    public class BasicSuspension
    {
        public Vector3 GetWheelPosition(float compression, float travel) => new Vector3(0f, compression * travel, 0f);
    }

    public class MacPhersonSuspension
    {
        public float strutAngle = 10f;
        public Quaternion mountrot = Quaternion.identity;

        public Vector3 GetWheelPosition(float compression, float travel, Vector3 wheelLocalPosition, bool isLeft)
        {
            float side = isLeft ? 1f : -1f, drop = (compression - 1f) * travel, a = strutAngle * Mathf.Deg2Rad;
            mountrot = Quaternion.Euler(0f, 0f, side * strutAngle * (1f - compression));
            return new Vector3(wheelLocalPosition.x + side * Mathf.Sin(a) * drop, Mathf.Cos(a) * drop, wheelLocalPosition.z);
        }
    }

    public class WishBoneSuspension
    {
        public float armLength = 0.5f;
        public Quaternion mountrot = Quaternion.identity;

        public Vector3 GetWheelPosition(float compression, Vector3 wheelLocalPosition, float travel, bool isLeft)
        {
            float side = isLeft ? 1f : -1f, drop = (compression - 1f) * travel;
            float dy = Mathf.Clamp(drop, -armLength, armLength), inward = armLength - Mathf.Sqrt(armLength * armLength - dy * dy);
            mountrot = Quaternion.Euler(0f, 0f, side * Mathf.Asin(dy / armLength) * Mathf.Rad2Deg);
            return new Vector3(wheelLocalPosition.x + side * inward, dy, wheelLocalPosition.z);
        }
    }

    public GameObject model, modelCalliper;
    public float radius = 0.34f, suspensionTravel = 0.2f, maxSteeringAngle;
    public float inertia = 1.2f, brakeFrictionTorque = 1500f, massFraction = 0.25f, maxSlip = 0.2f;
    public float CamberAngle;
    public Vector3 tireAngles;
    public SuspensionType suspensionType = SuspensionType.Old;
    public bool oldSuspension = true;
    public BasicSuspension basicSuspension = new BasicSuspension();
    public MacPhersonSuspension macPhersonSuspension = new MacPhersonSuspension();
    public WishBoneSuspension wishBoneSuspension = new WishBoneSuspension();
    public string wheelPosition = "";
    public bool isFront, isLeft;
    public Vector3 wheelLocalPosition;
    public bool wear = true;
    public float tyreTemp, tyreHot;

    // Tyre coefficients (Pacejka '89 longitudinal b and lateral a) and the grip they give.
    public float[] a = { 1.5f, -40f, 1600f, 2600f, 8.7f, 0.014f, -0.24f, 1f, -0.03f, -0.0013f, -0.15f, -8.5f, -0.29f, 17.8f, -2.4f };
    public float[] b = { 1.5f, -80f, 1950f, 23.3f, 390f, 0.05f, 0f, 0.055f, -0.024f, 0.014f, 0.26f };
    public float originalB2, friction, friction1;

    public bool onGround;
    public float compression, steering, angularVelocity, rotation, slipRatio, slipVelo, UnitSlip, UnitAngle;
    public Vector3 wheelVelo;
    public int materialIndex = -1;

    Rigidbody body;
    IRDSCarControllInput inputs;
    RaycastHit rayHit;
    Transform camber;

    void Awake()
    {
        body = GetComponentInParent<Rigidbody>();
        inputs = GetComponentInParent<IRDSCarControllInput>();
        Transform car = body != null ? body.transform : transform.root;
        wheelLocalPosition = car.InverseTransformPoint(transform.position);
        isLeft = wheelLocalPosition.x < 0f;
        isFront = wheelLocalPosition.z > 0f;
        if (wheelPosition == "") wheelPosition = (isFront ? "F" : "R") + (isLeft ? "L" : "R");
        camber = model != null ? model.transform : transform;
        originalB2 = b[2];
        float load = massFraction * (body != null ? body.mass : 1000f) * -Physics.gravity.y * 0.001f;
        friction = (a[1] * load + a[2]) / 1000f;
        friction1 = (b[1] * load + b[2]) / 1000f;
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        onGround = IRDSGround.Cast(transform, transform.position, -transform.up, suspensionTravel + radius, out rayHit);
        compression = onGround ? Mathf.Clamp01(1f - (rayHit.distance - radius) / Mathf.Max(suspensionTravel, 1e-4f)) : 0f;
        wheelVelo = body != null ? body.GetPointVelocity(transform.position) : Vector3.zero;
        steering = isFront && inputs != null ? inputs.inputSteer : 0f;
        Vector3 local = transform.InverseTransformDirection(wheelVelo);
        if (onGround) angularVelocity = local.z / radius;
        rotation = Mathf.Repeat(rotation + angularVelocity * dt, 2f * Mathf.PI);
        slipVelo = onGround ? local.x : 0f;
        slipRatio = 0f;
        UnitSlip = slipRatio / maxSlip;
        UnitAngle = onGround && local.sqrMagnitude > 0.01f ? Mathf.Atan2(Mathf.Abs(local.x), Mathf.Abs(local.z)) / (10f * Mathf.Deg2Rad) : 0f;
        materialIndex = onGround ? SurfaceIndex(rayHit.collider.sharedMaterial) : -1;
    }

    // Index in IRDSSkidmarks.physicsMaterials, or -2 grass, -3 gravel, -4 grass and gravel, -5 no known surface.
    static int SurfaceIndex(PhysicMaterial material)
    {
        var skid = IRDSSkidmarks.current;
        if (skid == null || material == null) return -5;
        for (int i = 0; i < skid.physicsMaterials.Count; i++)
            if (skid.physicsMaterials[i].physicsMaterials == material) return i;
        if (skid.grassPhysicMaterial.physicsMaterials == material) return -2;
        if (skid.sandPhysicMaterial.physicsMaterials == material) return -3;
        if (skid.grassSandPhysicMaterial.physicsMaterials == material) return -4;
        return -5;
    }

    public RaycastHit GetRayHit() => rayHit;
    public WheelHit GetHit() => new WheelHit { collider = rayHit.collider, point = rayHit.point, normal = rayHit.normal, forwardDir = transform.forward, sidewaysDir = transform.right };
    public Transform GetIRDSWheelTransform() => model != null ? model.transform : transform;
    public Transform GetCamberTransform() => camber;
    public float GetNormalForce() => onGround && body != null ? massFraction * body.mass * -Physics.gravity.y * compression : 0f;
}

// Stand-in for iRDS's IRDSCarControllInput: a car's inputs (steer, throttle, brake, handbrake, gear, nitro, aids) that the AI and the player controls set and the physics reads, and the car's speed, ground contact and size.
using UnityEngine;
using IRDS;

public class IRDSCarControllInput : MonoBehaviour
{
    public bool carPilot;
    public bool controllerInputDigital;
    public bool startEngine;
    public float inputSteer, inputTorque, brake, handbrake;
    public bool auto1, auto2, auto3, overrideBrake;
    public bool absEnable;
    public float ABSSlip = 0.5f;
    public bool activateNitro, activatePoliceSiren;
    public float steerHelp = 1f;
    public float topSpeed = 50f;
    public bool grassSound, gravelSound;
    public GameObject trailer;
    public IRDSWheel[] wheels = new IRDSWheel[0];

    // Gears of a car driven by another physics package: 0 reverse, 1 neutral, 2.. forward, with the top speed of each.
    public int targetGearExtarnelPhysics = 1;
    public float[] gearSpeedsExternalCarPhysics = new float[0];
    public int gearRatiosLengthExternalPhysics;

    public Rigidbody body;
    public IRDSDrivetrain Drivetrain;
    public IRDSSoundController soundController;
    public IRDSPlayerControls PlayerControls;
    public bool allTiresOffGround;

    // The car's IRDSCarDamage (a game class, reached late-bound).
    public dynamic CarDamage => GetComponent("IRDSCarDamage");

    float carSpeed;
    Vector3 centerOfMass;

    public float CarSpeed { get => carSpeed; set => carSpeed = value; }
    public Vector3 bodyVelocity => body != null ? transform.InverseTransformDirection(body.velocity) : Vector3.zero;
    public Bounds carSize => IRDSGround.LocalBounds(transform);

    void Awake()
    {
        body = GetComponent<Rigidbody>();
        Drivetrain = GetComponent<IRDSDrivetrain>();
        soundController = GetComponent<IRDSSoundController>();
        PlayerControls = GetComponent<IRDSPlayerControls>();
        if (wheels == null || wheels.Length == 0) wheels = GetComponentsInChildren<IRDSWheel>();
        if (body != null) centerOfMass = body.centerOfMass;
    }

    void FixedUpdate()
    {
        if (body != null) carSpeed = body.velocity.magnitude;
        allTiresOffGround = !GetOnGround();
    }

    public float GetCarSpeed() => carSpeed;
    public void SetCarSpeed(float speed) => carSpeed = speed;
    public bool GetCarPilot() => carPilot;
    public float GetBrakeInput() => brake;
    public IRDSWheel[] GetIRDSWheels() => wheels;
    public void setThrottleInput(float value) => inputTorque = value;

    public float GetTopSpeed()
    {
        float top = 0f;
        if (Drivetrain != null && Drivetrain.gearSpeed != null)
            foreach (float s in Drivetrain.gearSpeed) top = Mathf.Max(top, s);
        else
            foreach (float s in gearSpeedsExternalCarPhysics) top = Mathf.Max(top, s);
        return top > 0f ? top : topSpeed;
    }

    public bool GetOnGround()
    {
        if (wheels != null && wheels.Length > 0)
        {
            foreach (var w in wheels) if (w != null && w.onGround) return true;
            return false;
        }
        var colliders = GetComponentsInChildren<WheelCollider>();
        if (colliders.Length > 0)
        {
            foreach (var wc in colliders) if (wc.GetGroundHit(out _)) return true;
            return false;
        }
        Bounds b = carSize;
        return IRDSGround.Cast(transform, transform.TransformPoint(b.center), -transform.up, b.extents.y + 0.5f, out _);
    }

    public void SetCenterOfMass()
    {
        if (body != null) body.centerOfMass = centerOfMass;
    }

    public void SetPlayerSettings(IRDSPlayerSettings settings)
    {
        controllerInputDigital = settings.controlDigital;
        startEngine = settings.startEngineOnStart;
        if (Drivetrain != null)
        {
            Drivetrain.automatic = settings.automaticGearShifting;
            Drivetrain.automaticClucth = settings.automaticClutch;
        }
    }

    public void shiftUp()
    {
        if (Drivetrain != null) Drivetrain.changeGearToTarget(Drivetrain.gear + 1, Drivetrain.ShiftSpeed);
        else if (targetGearExtarnelPhysics < Mathf.Max(gearRatiosLengthExternalPhysics, 3) - 1) targetGearExtarnelPhysics++;
    }

    public void shiftDown()
    {
        if (Drivetrain != null) Drivetrain.changeGearToTarget(Drivetrain.gear - 1, Drivetrain.ShiftSpeed);
        else if (targetGearExtarnelPhysics > 0) targetGearExtarnelPhysics--;
    }
}

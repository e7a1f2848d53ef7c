// Stand-in for iRDS's adapter to Edy's Vehicle Physics: sets the car's AI up for external physics and each step hands the inputs of its IRDSCarControllInput (steer, throttle by gear, brake, handbrake) to the car's EVP VehicleController.
using UnityEngine;

public class IRDSCarControllInputEdys : MonoBehaviour
{
    public IRDSCarControllInput carInputs;
    public MonoBehaviour carAI;
    public Transform[] frontWheels;
    public int forwardGears = 5;

    // The game's IRDS.AI.IRDSCarControllerAI and EVP.VehicleController, reached late-bound.
    dynamic vehicle;

    void Awake()
    {
        if (carInputs == null) carInputs = GetComponent<IRDSCarControllInput>();
        if (carAI == null) carAI = GetComponent("IRDSCarControllerAI") as MonoBehaviour;
        vehicle = GetComponent("VehicleController");
        SetUpCar();
    }

    void Start()
    {
        if (carAI != null && frontWheels != null) ((dynamic)carAI).IRDSWheelsCenter(frontWheels);
    }

    // The AI drives this car through external physics: gear speeds, grip and steering lock come from the vehicle.
    void SetUpCar()
    {
        float maxForward = vehicle != null ? (float)vehicle.maxSpeedForward : carInputs != null ? carInputs.topSpeed : 30f;
        float maxReverse = vehicle != null ? (float)vehicle.maxSpeedReverse : maxForward / 3f;
        if (carInputs != null)
        {
            var speeds = new float[forwardGears + 2];
            speeds[0] = maxReverse;
            for (int g = 1; g <= forwardGears; g++) speeds[g + 1] = maxForward * g / forwardGears;
            carInputs.gearSpeedsExternalCarPhysics = speeds;
            carInputs.gearRatiosLengthExternalPhysics = speeds.Length;
            carInputs.topSpeed = maxForward;
        }
        if (carAI == null) return;
        dynamic ai = carAI;
        ai.isExternalCarPhysics = true;
        float grip = vehicle != null ? (float)vehicle.tireFriction : 1f;
        ai.SetFrictionExtaernalPhysics(new float[] { grip, grip });
        if (vehicle != null) ai.SetMaxSteerLockExternalPhysics((float)vehicle.maxSteerAngle);
    }

    void FixedUpdate()
    {
        if (carInputs == null || vehicle == null || !((Behaviour)vehicle).enabled) return;
        int gear = carInputs.targetGearExtarnelPhysics;
        float throttle = Mathf.Clamp01(carInputs.inputTorque);
        vehicle.steerInput = Mathf.Clamp(carInputs.inputSteer, -1f, 1f);
        vehicle.throttleInput = gear == 0 ? -throttle : gear == 1 ? 0f : throttle;
        vehicle.brakeInput = Mathf.Clamp01(carInputs.brake);
        vehicle.handbrakeInput = Mathf.Clamp01(carInputs.handbrake);
    }
}

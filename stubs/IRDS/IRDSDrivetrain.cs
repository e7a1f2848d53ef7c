// Stand-in for iRDS's IRDSDrivetrain: the engine and gearbox state of an iRDS-physics car (gear, wanted gear, shifting, rpm, power, fuel tank, nitro) driven by its IRDSCarControllInput.
using UnityEngine;

public class IRDSDrivetrain : MonoBehaviour
{
    public float[] gearRatios = { -3.2f, 0f, 3.4f, 2.3f, 1.7f, 1.3f, 1.05f, 0.9f };
    public float[] gearSpeed = { 12f, 0f, 14f, 22f, 30f, 39f, 48f, 56f };
    public int gear = 1, gearWanted = 1;
    public bool automatic = true, automaticClucth = true;
    public float ShiftSpeed = 0.3f, lastTimeShifted;
    public float maxThrottleToShiftDown = 0.5f;
    public float minRPM = 800f, maxRPM = 7000f, rpm;
    public float maxPower = 150f, currentPower;
    public float throttle;
    public bool engineStarted;
    public bool fuelConsume = true;
    public float fuelConsumptionMultiplier = 1f, fuelPerSecondAtFullThrottle = 0.01f, fuel = 50f;
    public GameObject fuelTank;
    public Rigidbody fuelTankBody;
    public float nitroFuel = 5f;
    public bool useNitro;

    IRDSCarControllInput inputs;
    Rigidbody body;
    int targetGear = -1;
    float shiftAt;

    public float GetMaxPower() => maxPower;

    void Awake()
    {
        inputs = GetComponent<IRDSCarControllInput>();
        body = GetComponent<Rigidbody>();
        if (fuelTank == null)
        {
            fuelTank = new GameObject("FuelTank");
            fuelTank.transform.SetParent(transform, false);
        }
        fuelTankBody = fuelTank.GetComponent<Rigidbody>();
        if (fuelTankBody == null)
        {
            fuelTankBody = fuelTank.AddComponent<Rigidbody>();
            fuelTankBody.isKinematic = true;
            fuelTankBody.useGravity = false;
            fuelTankBody.mass = fuel;
        }
    }

    public void SetGear(int newGear)
    {
        gear = gearWanted = Mathf.Clamp(newGear, 0, gearRatios.Length - 1);
        targetGear = -1;
        lastTimeShifted = Time.time;
    }

    public void changeGearToTarget(int target, float shiftTime)
    {
        gearWanted = Mathf.Clamp(target, 0, gearRatios.Length - 1);
        targetGear = gearWanted;
        shiftAt = Time.time + shiftTime;
    }

    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        if (inputs != null && inputs.startEngine) engineStarted = true;
        throttle = engineStarted && inputs != null ? Mathf.Clamp01(inputs.inputTorque) : 0f;
        if (gearWanted != gear && targetGear != gearWanted) changeGearToTarget(gearWanted, ShiftSpeed);
        if (targetGear >= 0 && Time.time >= shiftAt) SetGear(targetGear);

        float speed = body != null ? body.velocity.magnitude : 0f;
        float top = gear >= 0 && gear < gearSpeed.Length ? gearSpeed[gear] : 0f;
        rpm = !engineStarted ? 0f : top > 0f && gear != 1 ? Mathf.Clamp(minRPM + (maxRPM - minRPM) * speed / top, minRPM, maxRPM) : Mathf.Lerp(minRPM, maxRPM, throttle);
        currentPower = maxPower * throttle * (rpm / maxRPM);

        useNitro = inputs != null && inputs.activateNitro && nitroFuel > 0f;
        if (useNitro) nitroFuel = Mathf.Max(0f, nitroFuel - dt);
        if (fuelConsume && fuelTankBody != null && fuelTankBody.mass > 0f)
            fuelTankBody.mass = Mathf.Max(1e-7f, fuelTankBody.mass - fuelPerSecondAtFullThrottle * fuelConsumptionMultiplier * Mathf.Max(throttle, 0.05f) * dt);

        if (automatic && gear >= 2 && Time.time - lastTimeShifted > ShiftSpeed && targetGear < 0)
        {
            if (gear < gearSpeed.Length - 1 && speed > top * 0.95f) changeGearToTarget(gear + 1, ShiftSpeed);
            else if (gear > 2 && speed < gearSpeed[gear - 1] * 0.6f && throttle < maxThrottleToShiftDown) changeGearToTarget(gear - 1, ShiftSpeed);
        }
    }
}

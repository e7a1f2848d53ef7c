// Stand-in for iRDS's IRDSPlayerControls: reads the player's keys, buttons and axes (Input) into Car and, while the car is player-driven, into its IRDSCarControllInput.
using UnityEngine;

namespace IRDS
{
    public class IRDSPlayerControls : MonoBehaviour
    {
        public enum ControlType { Digital, Analogue }

        public class PlayerCarInputs
        {
            public float Steer, Throttle, ThrottleInput, Brake, Handbrake;
        }

        public PlayerCarInputs Car = new PlayerCarInputs();
        public ControlType controlType = ControlType.Digital;
        public int mobileControlSelected;
        public string steeringAxis = "Horizontal", throttleAxis = "Vertical", brakeAxis = "", clutchAxis = "";
        public bool overrideBrakeAxis, overrideThrottleAxis, combinedAxisPedals = true;
        public string steeringButtonLeft = "", steeringButtonRight = "", throttleButton = "", brakeButton = "", shiftUpButton = "", shiftDownButton = "";
        public string handbrakeButton = "", startEngineButton = "", nitroButton = "", activateSirenButton = "";
        public string[] gearShifterButtons = new string[0];
        public bool useGearShifter;
        public KeyCode throttleKey = KeyCode.UpArrow, altThrottleKey = KeyCode.W, brakesKey = KeyCode.DownArrow, leftKey = KeyCode.LeftArrow, rightKey = KeyCode.RightArrow;
        public KeyCode handbrakeKey = KeyCode.Space, shiftUpKey = KeyCode.E, shiftDownKey = KeyCode.Q, clutchKey = KeyCode.C, startEngineKey = KeyCode.I;
        public KeyCode nitroKey = KeyCode.N, activateSirenKey = KeyCode.H;
        public bool brakeRawInput, steerRawInput, throttleRawInput, clutchRawInput;
        public float steerCorrectionFactor = 1f, steerTime = 0.2f, steerReleaseTime = 0.1f, veloSteerTime = 0.1f, veloSteerReleaseTime = 0.1f;
        public float throttleTime = 0.1f, throttleReleaseTime = 0.1f, throttleTimeTraction = 0.3f, throttleReleaseTimeTraction = 0.1f;
        public float clutchTime = 0.1f, clutchReleaseTime = 0.1f, handbrakeTime = 0.1f, handbrakeReleaseTime = 0.1f;

        IRDSCarControllInput carInputs;

        void Awake()
        {
            carInputs = GetComponent<IRDSCarControllInput>();
        }

        void Update()
        {
            float steer, throttle, brake;
            if (controlType == ControlType.Analogue)
            {
                steer = Axis(steeringAxis) * steerCorrectionFactor;
                if (combinedAxisPedals)
                {
                    float pedals = Axis(throttleAxis);
                    throttle = Mathf.Clamp01(pedals);
                    brake = Mathf.Clamp01(-pedals);
                }
                else
                {
                    throttle = Pedal(throttleAxis, overrideThrottleAxis);
                    brake = Pedal(brakeAxis, overrideBrakeAxis);
                }
            }
            else
            {
                steer = (Held(rightKey, steeringButtonRight) ? 1f : 0f) - (Held(leftKey, steeringButtonLeft) ? 1f : 0f);
                throttle = Held(throttleKey, throttleButton) || Input.GetKey(altThrottleKey) ? 1f : 0f;
                brake = Held(brakesKey, brakeButton) ? 1f : 0f;
            }
            float handbrake = Held(handbrakeKey, handbrakeButton) ? 1f : 0f;
            bool digital = controlType == ControlType.Digital;
            Car.ThrottleInput = throttle;
            Car.Steer = digital || !steerRawInput ? Approach(Car.Steer, Mathf.Clamp(steer, -1f, 1f), steerTime, steerReleaseTime) : Mathf.Clamp(steer, -1f, 1f);
            Car.Throttle = digital || !throttleRawInput ? Approach(Car.Throttle, throttle, throttleTime, throttleReleaseTime) : throttle;
            Car.Brake = digital || !brakeRawInput ? Approach(Car.Brake, brake, throttleTime, throttleReleaseTime) : brake;
            Car.Handbrake = Approach(Car.Handbrake, handbrake, handbrakeTime, handbrakeReleaseTime);

            if (carInputs == null || !carInputs.carPilot) return;
            if (!carInputs.auto2) carInputs.inputSteer = Car.Steer;
            if (!carInputs.auto3) carInputs.inputTorque = Car.Throttle;
            if (!carInputs.auto1) carInputs.brake = Car.Brake;
            carInputs.handbrake = Car.Handbrake;
            carInputs.activateNitro = Held(nitroKey, nitroButton);
            if (Pressed(shiftUpKey, shiftUpButton)) carInputs.shiftUp();
            if (Pressed(shiftDownKey, shiftDownButton)) carInputs.shiftDown();
            if (Pressed(startEngineKey, startEngineButton)) carInputs.startEngine = true;
            if (Pressed(activateSirenKey, activateSirenButton)) carInputs.activatePoliceSiren = !carInputs.activatePoliceSiren;
        }

        static float Axis(string name) => string.IsNullOrEmpty(name) ? 0f : Input.GetAxis(name);
        static float Pedal(string name, bool fullRange) => Mathf.Clamp01(fullRange ? (Axis(name) + 1f) / 2f : Axis(name));
        static bool Held(KeyCode key, string button) => Input.GetKey(key) || (!string.IsNullOrEmpty(button) && Input.GetButton(button));
        static bool Pressed(KeyCode key, string button) => Input.GetKeyDown(key) || (!string.IsNullOrEmpty(button) && Input.GetButtonDown(button));

        static float Approach(float current, float target, float pressTime, float releaseTime)
        {
            float time = Mathf.Abs(target) > Mathf.Abs(current) ? pressTime : releaseTime;
            return time <= 0f ? target : Mathf.MoveTowards(current, target, Time.deltaTime / time);
        }
    }
}

// Stand-in for iRDS's IRDSControlAsigment: a player's control assignment (axes, buttons, keys, response times) that IRDSPlaceCars copies onto the car's IRDSPlayerControls.
using UnityEngine;

namespace IRDS.Game
{
    [System.Serializable]
    public class IRDSControlAsigment
    {
        public bool useCarInputControls = true;
        public IRDSPlayerControls.ControlType controlType = IRDSPlayerControls.ControlType.Digital;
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
    }
}

// Stand-in for SteamVR 1.x's SteamVR_Controller: every tracked-device slot is disconnected (no presses, zero axes and motion); haptic pulses are accepted and recorded.
using Valve.VR;
using UnityEngine;

public class SteamVR_Controller
{
    const int MaxTrackedDeviceCount = 64;
    static Device[] devices;

    public class Device
    {
        public Device(uint i) { index = i; }

        public uint index { get; }
        public bool valid => false;
        public bool connected => false;
        public Vector3 velocity => Vector3.zero;

        // The last haptic pulse asked of this device (no motor answers).
        internal ushort lastHapticDuration;
        internal EVRButtonId lastHapticButton;
        internal int hapticPulses;

        public bool GetPress(EVRButtonId buttonId) => false;
        public bool GetPressDown(EVRButtonId buttonId) => false;
        public bool GetPressUp(EVRButtonId buttonId) => false;
        public Vector2 GetAxis(EVRButtonId buttonId = EVRButtonId.k_EButton_SteamVR_Touchpad) => Vector2.zero;

        public void TriggerHapticPulse(ushort durationMicroSec = 500, EVRButtonId buttonId = EVRButtonId.k_EButton_SteamVR_Touchpad)
        {
            lastHapticDuration = durationMicroSec;
            lastHapticButton = buttonId;
            hapticPulses++;
        }
    }

    public static Device Input(int deviceIndex)
    {
        if (devices == null)
        {
            devices = new Device[MaxTrackedDeviceCount];
            for (uint i = 0; i < devices.Length; i++) devices[i] = new Device(i);
        }
        return devices[deviceIndex];
    }
}

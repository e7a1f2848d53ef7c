// Stand-in for Unity's UnityEngine.XR settings and tracking: no headset is connected, so XR stays off and tracking reads as the origin.
namespace UnityEngine.XR
{
    public enum XRNode { LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5, GameController = 6, TrackingReference = 7, HardwareTracker = 8 }

    public static class XRSettings
    {
        static bool s_Enabled;
        // XR can only be switched on with a device loaded, and no device ever loads here.
        public static bool enabled { get => s_Enabled; set => s_Enabled = value && loadedDeviceName.Length > 0; }
        public static bool isDeviceActive => s_Enabled;
        public static string loadedDeviceName => "";
        public static string[] supportedDevices => new string[0];
        public static float eyeTextureResolutionScale { get; set; } = 1f;
        public static float renderViewportScale { get; set; } = 1f;
        public static int eyeTextureWidth => 0;
        public static int eyeTextureHeight => 0;
        public static void LoadDeviceByName(string deviceName) { }
        public static void LoadDeviceByName(string[] prioritizedDeviceNameList) { }
    }

    public static class XRDevice
    {
        public static bool isPresent => false;
        public static string model => "";
        public static float refreshRate => 0f;
    }

    public static class InputTracking
    {
        public static bool disablePositionalTracking { get; set; }
        public static Vector3 GetLocalPosition(XRNode node) => Vector3.zero;
        public static Quaternion GetLocalRotation(XRNode node) => Quaternion.identity;
        public static void Recenter() { }
    }
}

// Stand-in for SteamVR 1.x's SteamVR class: no headset is present, so as in the plugin `instance` is null (OpenVR does not start).
using UnityEngine;

public class SteamVR
{
    static bool reported;

    public static SteamVR instance
    {
        get
        {
            if (!reported)
            {
                reported = true;
                Debug.Log("[SteamVR] Initialization failed: no headset found (VRInitError_Init_HmdNotFound)");
            }
            return null;
        }
    }

    public string hmd_TrackingSystemName { get; private set; } = "";

    SteamVR() { }
}

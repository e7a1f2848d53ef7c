// Stand-in for SteamVR's OpenVR button ids (Valve.VR.EVRButtonId), with the values of openvr_api.
namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_ApplicationMenu = 1,
        k_EButton_Grip = 2,
        k_EButton_A = 7,
        k_EButton_Axis0 = 32,
        k_EButton_Axis1 = 33,
        k_EButton_SteamVR_Touchpad = 32,
    }
}

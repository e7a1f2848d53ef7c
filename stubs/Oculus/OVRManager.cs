// Stand-in for Oculus Utilities' OVRManager and OVRDisplay: no headset is present, so the mount, focus and recenter events keep their subscribers but are never raised.
using System;
using UnityEngine;

#pragma warning disable CS0067
public class OVRManager : MonoBehaviour
{
    public static OVRDisplay display { get; private set; } = new OVRDisplay();

    public static event Action HMDMounted;
    public static event Action VrFocusLost;
}

public class OVRDisplay
{
    public event Action RecenteredPose;
}

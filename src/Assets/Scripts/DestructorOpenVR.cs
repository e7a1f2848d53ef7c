/*
 * In Awake, when the static flag actuar is set, disables every SteamVR tracked-object,
 * controller-manager, play-area and tracked-controller component on this object and its active
 * children; otherwise it leaves them untouched.
 */
using UnityEngine;

public class DestructorOpenVR : MonoBehaviour
{
    /// <summary>
    /// Static, so one value applies to every instance, and it only affects objects whose Awake runs
    /// after it is set.
    /// </summary>
    public static bool actuar;

    private void Awake()
    {
        if (actuar)
        {
            // One MonoBehaviour array is reused for all four lookups; each foreach casts its
            // elements to the loop's type.
            MonoBehaviour[] v = gameObject.GetComponentsInChildren<SteamVR_TrackedObject>();
            foreach (SteamVR_TrackedObject r in v)
            {
                r.enabled = false;
            }

            v = gameObject.GetComponentsInChildren<SteamVR_ControllerManager>();
            foreach (SteamVR_ControllerManager r in v)
            {
                r.enabled = false;
            }


            v = gameObject.GetComponentsInChildren<SteamVR_PlayArea>();
            foreach (SteamVR_PlayArea r in v)
            {
                r.enabled = false;
            }

            v = gameObject.GetComponentsInChildren<SteamVR_TrackedController>();
            foreach (SteamVR_TrackedController r in v)
            {
                r.enabled = false;
            }
        }
    }
}

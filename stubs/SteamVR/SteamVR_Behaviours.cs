// Stand-in for SteamVR 1.x's scene components (SteamVR_TrackedObject, SteamVR_ControllerManager, SteamVR_PlayArea, SteamVR_TrackedController); no device ever connects.
using UnityEngine;

public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex { None = -1, Hmd = 0 }

    public EIndex index;
    public bool isTracker;
}

public class SteamVR_ControllerManager : MonoBehaviour
{
    public GameObject left, right;
    public GameObject[] objects;

    // As in the plugin: the controller list becomes right, left, then the extra objects.
    void Awake()
    {
        var extra = objects ?? new GameObject[0];
        var all = new GameObject[2 + extra.Length];
        all[0] = right;
        all[1] = left;
        extra.CopyTo(all, 2);
        objects = all;
    }

    // Objects of controllers that are not connected stay hidden; none connects.
    void OnEnable()
    {
        foreach (var obj in objects)
            if (obj != null) obj.SetActive(false);
    }
}

public class SteamVR_PlayArea : MonoBehaviour
{
}

public class SteamVR_TrackedController : MonoBehaviour
{
}

/*
 * Keeps one object alive across scenes that prepares the SDK singleton on Awake, sets the app name
 * on Start, and stops game time while the overlay shows.
 */
using UnityEngine;


public class Qualavan : MonoBehaviour {
    void Awake() {
        StoveVRSDK.instance.GetReady();
        DontDestroyOnLoad(this);
    }
    void Start() {
        StoveVRSDK.instance.SetAppName("Touring Karts", "TouringKarts");
        StoveVRSDK.instance.SetOverlayCallBack
        (
            ProcessOverlayBeforeShow,
            ProcessOverlayAfterHide
        );
    }

    public void ProcessOverlayBeforeShow() {
        Time.timeScale = 0;
    }

    public void ProcessOverlayAfterHide() {
        // Restores normal speed after the overlay hides, undoing the timeScale 0 set before it
        // showed.
        Time.timeScale = 1;
    }
}

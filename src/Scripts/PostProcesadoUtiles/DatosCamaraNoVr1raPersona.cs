/*
 * Stores a field-of-view value, 60 by default, for a non-VR first-person camera.
 */
using UnityEngine;

public class DatosCamaraNoVr1raPersona : MonoBehaviour {
    public float fieldOfView = 60;
}

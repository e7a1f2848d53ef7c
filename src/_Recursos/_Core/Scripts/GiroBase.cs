/*
 * Spins the object around its local Z axis at 50 degrees per second of frame time.
 */
using UnityEngine;

public class GiroPlataforma : MonoBehaviour
{
    void Update()
    {
        transform.localEulerAngles += Vector3.forward * Time.deltaTime * 50;
    }
}

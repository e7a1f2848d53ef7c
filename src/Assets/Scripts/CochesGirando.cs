/*
 * Spins this object around its Y axis at 50 degrees per second, scaled by frame time.
 */
using UnityEngine;

public class CochesGirando : MonoBehaviour {

    int rotationSpeed = 50;
    
	void Start () {
        
    }
	
	void Update () {
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + rotationSpeed * Time.deltaTime, transform.eulerAngles.z);
    }
}

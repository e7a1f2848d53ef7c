/*
 * Spins this object around its Y axis at 50 degrees per second and swaps the spin direction
 * whenever a counter growing by 10 per second passes 35, which is about every 3.5 seconds.
 */
using UnityEngine;

public class CascosGirandoMenuTaller : MonoBehaviour {

    int rotationSpeed = 50;
    int direction = 1;
    float cambioDireccion = 35;
    float velocidadCambio = 10;
    float numeroDireccion;
    
	void Start () {
        
    }
	
	void Update () {
        numeroDireccion += Time.deltaTime * velocidadCambio;
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + rotationSpeed * Time.deltaTime * direction, transform.eulerAngles.z);
        // The counter restarts at zero on each swap.
        if(numeroDireccion > cambioDireccion) {
            if (direction == 1) {
                numeroDireccion = 0;
                direction = -1;
            } else if (direction == -1) {
                numeroDireccion = 0;
                direction = 1;
            }
        } 
    }
    
}

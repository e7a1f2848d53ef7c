/*
 * While a car's root object with ColisionesCoche is inside this trigger, its
 * hacerRespawnMasAdelante is set to puntosASaltar. Leaving the trigger resets it to 0.
 */
using UnityEngine;

public class CuboHelperRespawnScript : MonoBehaviour {
    public int puntosASaltar=20;
	// Use this for initialization
	void Start () {
		
	}

    private void OnTriggerEnter(Collider other) {
        ColisionesCoche col= other.transform.root.GetComponent<ColisionesCoche>();
        if (col) {
            col.hacerRespawnMasAdelante = puntosASaltar;
        }
    }
    private void OnTriggerExit(Collider other) {
        ColisionesCoche col = other.transform.root.GetComponent<ColisionesCoche>();
        if (col) {
            col.hacerRespawnMasAdelante = 0;
        }
    }
}

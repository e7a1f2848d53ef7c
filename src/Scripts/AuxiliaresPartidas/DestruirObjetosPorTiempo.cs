/*
 * Destroys its own GameObject once `tiempo` seconds have passed after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestruirObjetosPorTiempo : MonoBehaviour {
	public float tiempo;
	// Use this for initialization
	void Start () {
        StartCoroutine(Destruir());
	}
	
	IEnumerator Destruir() {
        yield return WaitsForCorutines.dameEspera(tiempo);
        Destroy(this.gameObject);
    }
}

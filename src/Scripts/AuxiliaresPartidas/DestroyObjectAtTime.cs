/*
 * Shrinks its GameObject away and then destroys it, starting from Start. A coroutine waits
 * destruirEnSegundos, scales the object from its current size down to zero, then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyObjectAtTime : MonoBehaviour {
    public float destruirEnSegundos;
    WaitForSeconds tm = WaitsForCorutines.dameEspera(1);
	// Use this for initialization
	void Start () {
        tm = WaitsForCorutines.dameEspera(destruirEnSegundos);        
        StartCoroutine(Destruir());
	}
    Vector3 escalaInicial;
	IEnumerator Destruir() {
        yield return tm;
        float t = 0;
        escalaInicial = transform.localScale;

        while (t < 1) {
            // Adding five times deltaTime makes the shrink last about 0.2 seconds. The clamp makes
            // the last frame reach a scale of exactly zero.
            t += Time.deltaTime * 5;
            if (t > 1) t = 1;

            transform.localScale = escalaInicial * (1 - t);
            yield return null;
        }

        Destroy(this.gameObject);
    }

}

/*
 * Swaps ramps once per race. After the countdown, and once the current lap reaches
 * activarEnVueltaNum, it plays every hide animation. It waits 2 seconds, activates the replacement
 * ramps and then removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RampasSecundarias : MonoBehaviour
{
    [SerializeField] float activarEnVueltaNum = 2f;
    [SerializeField] Animation[] rampasPorOcultar;
    [SerializeField] GameObject[] rampasPorMostrar;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(MostrarRampas());
    }

    IEnumerator MostrarRampas()
    {
        do
        {
            yield return null;
        }
        while (!TelevisionManager.instance.cuentaAtrasFinalizada);
        do
        {
            yield return null;
        }
        while (GameManager.instance.numeroDeVueltaActual < activarEnVueltaNum);
        foreach (Animation anim in rampasPorOcultar)
        {
            anim.Play();
        }
        yield return WaitsForCorutines.dameEspera(2f);
        foreach(GameObject gO in rampasPorMostrar)
        {
            gO.SetActive(true);
        }
        yield return null;
        // Removes only this component, one frame later; the GameObject stays.
        Destroy(this);
    }
}

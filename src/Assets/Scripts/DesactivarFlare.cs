/*
 * Every 0.02 s, sets the lens flare brightness from the distance to the player's head, falling
 * linearly from baseBrillo by penalizadorDistancia per unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class DesactivarFlare : MonoBehaviour
{

    public LensFlare flare;
    public Light luz;

    public bool log;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(ActivarDesactivar());
    }


    IEnumerator ActivarDesactivar()
    {
        while (true)
        {
            yield return esperaMirarFlare;
            float d = Vector3.Distance(transform.position, GameManager.instance.tCabeza.position);
            // Example with the defaults: at 150 units, 0.4 - 150 * 0.002 = 0.1; the result is not
            // clamped, so past 200 units it goes negative.
            float brillo = baseBrillo - d * penalizadorDistancia;
            if (log)
            {
                Debug.Log("brillo:" + brillo + "distancia:" + d);
            }
            flare.brightness = brillo;
        }

    }

    /// <summary>
    /// A single WaitForSeconds is created per component and reused on each pass of the loop.
    /// </summary>
    WaitForSeconds esperaMirarFlare = WaitsForCorutines.dameEspera(0.02f);
    public float baseBrillo = 0.4f;
    public float penalizadorDistancia = 0.002f;

}

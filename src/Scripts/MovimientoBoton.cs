/*
 * Pulses the object's uniform scale between 0.7 and 1 through curva, starting from Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovimientoBoton : MonoBehaviour
{
    public AnimationCurve curva;

    float numeroInicial = .7f;
    int numeroFinal = 1; int numeroMultiplicador = 2;

    public float numeroACambiar = 0;
    public float t = 0;

    IEnumerator corotinaMovimientoBoton()
    {
        // t stays within 0..1, so the loop never exits: it rises at 2/s, holds 0.3 s at 1, then
        // swings at 3/s between 0 and 1.
        while (t < 2)
        {            
            t += Time.deltaTime * numeroMultiplicador;
            if(t > 1)
            {
                t = 1;
                numeroMultiplicador = -3;
                yield return new WaitForSeconds(.3f);
            }
            if(t < 0)
            {
                t = 0;
                numeroMultiplicador = 3;
            }
            // With a linear curve, t = 0.5 gives 0.85.
            numeroACambiar = Mathf.Lerp(numeroInicial, numeroFinal, curva.Evaluate(t));
            transform.localScale = Vector3.one * numeroACambiar;
            yield return null;            
        }
    }

    private void Start()
    {
        StartCoroutine(corotinaMovimientoBoton());
    }
}

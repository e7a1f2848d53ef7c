using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grows the object to scale 5, stops it on contact and damps its velocity while touching.
/// </summary>
public class FrenarseComoPlatano : MonoBehaviour
{
    Rigidbody miRb;//este script de momento lo meto al platano y a todo lo que produzca platanos(ia en murcielago y retroceso en pocion maxi)
    void Start()
    {
        miRb = GetComponent<Rigidbody>();
        MutacionPlatano mp = GetComponent<MutacionPlatano>();
        // Growth runs only with a MutacionPlatano that isn't pocion maxi.
        if (mp && mp.tipo != Powerup.TipoPowerup.platanoPocionmaxi)
        {
            StartCoroutine(LerpStart());
        }
    }

    IEnumerator LerpStart()
    {//solo lo hago si no es pocion maxi,ya escala en el codigo de pols y es un efecto colateral no intencionado si tmb lo hago aqui
        float t = 0;
        Vector3 escalaInicial = transform.localScale;
        // t rises 5 × deltaTime per frame, about 0.2 s in total. X is capped at 5 and it ends at
        // exactly 5 whatever the starting scale.
        while (t < 1)
        {
            transform.localScale = Vector3.Lerp(escalaInicial, escalaInicial * 5, t);
            if (transform.localScale.x > 5)
            {
                transform.localScale = Vector3.one * 5;
            }
            t += Time.deltaTime * 5;
            yield return null;
        }
        transform.localScale = Vector3.one * 5;
    }

    private void OnCollisionEnter(Collision collision)
    {
        miRb.velocity = Vector3.zero;
    }

    private void OnCollisionStay(Collision collision)
    {

        // Loses 10% of velocity per physics step of contact.
        miRb.velocity *= 0.9f;

    }
}

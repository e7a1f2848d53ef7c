/*
 * Lets a punch crush any car it touches, stopping its motion and applying a hammer impact. This is
 * skipped for 2 seconds after AvisarParaEsconderse, which also tells the linked tentacle to hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PunchColisiones : MonoBehaviour
{
    public Tentaculo tentaculo;
    private float tiempoDesdeQueMeGolpeanConMartillo; //Para que no de dos veces martillazo innecesario
    WaitForSeconds espera = WaitsForCorutines.dameEspera(0.5f);


    public void AvisarParaEsconderse()
    {
        if (tentaculo)
        {
            tentaculo.HacerloEsconder();
        }
        // Both collision handlers read this timestamp: a call at Time.time 10 makes them ignore
        // cars until 12.
        tiempoDesdeQueMeGolpeanConMartillo = Time.time;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (tiempoDesdeQueMeGolpeanConMartillo + 2f > Time.time)
        {
            return;
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            // The hit transform must carry a Rigidbody; its linear and angular velocity are zeroed
            // before the impact.
            Rigidbody r = collision.transform.GetComponent<Rigidbody>();  
            r.velocity = Vector3.zero;
            r.angularVelocity = Vector3.zero;
            if (collision.transform.GetComponent<ColisionesCoche>())
            {
                //El martillo spinner aplasta a los coches
                collision.transform.GetComponent<ColisionesCoche>().SufrirImpactoPowerup(Powerup.TipoPowerup.martillo, null, true);
            }
        }
    }

    IEnumerator Freeze(Rigidbody rig)
    {
        rig.constraints = RigidbodyConstraints.FreezePositionY;

        yield return espera;
        rig.constraints = RigidbodyConstraints.FreezePositionY;
    }

    void OnCollisionStay(Collision collision)
    {
        if (tiempoDesdeQueMeGolpeanConMartillo + 2f > Time.time)
        {
            return;
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            // While contact lasts outside the window, the car's velocity is zeroed every physics
            // step, holding it in place.
            collision.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
    }
}

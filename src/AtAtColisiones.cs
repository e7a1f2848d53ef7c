/*
 * Stops any object on the coche layer that touches this collider by zeroing its Rigidbody velocity
 * on contact and on every step it stays in contact. On first contact it also hits the car with a
 * martillo impact when miRodilla is set and its local z angle is below 89 degrees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AtAtColisiones : MonoBehaviour
{
    WaitForSeconds espera = WaitsForCorutines.dameEspera(0.5f);

    public Transform miRodilla;

    // Update is called once per frame
    void Update()
    {

    }
    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            Rigidbody rb = collision.transform.GetComponent<Rigidbody>();
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            // localEulerAngles are in the range 0 to 360, so e.g. 45 counts as a hit while 90 or
            // 350 do not.
            if (miRodilla && miRodilla.localEulerAngles.z < 89)
            {
                if (collision.transform.GetComponent<ColisionesCoche>())
                {
                    collision.transform.GetComponent<ColisionesCoche>().SufrirImpactoPowerup(Powerup.TipoPowerup.martillo, null, true);
                }
                return;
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
        if (collision.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            Rigidbody rb = collision.transform.GetComponent<Rigidbody>();
            rb.velocity = Vector3.zero;
        }
    }
}

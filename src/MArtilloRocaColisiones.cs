/*
 * On hitting an object on the "coche" layer, stops its Rigidbody's linear and angular motion and
 * calls ColisionesCoche.AplicarMartillo(false, false) when that component exists.
 */
using UnityEngine;

public class MArtilloRocaColisiones : MonoBehaviour
{
    public Transform miRodilla;
    

    void Update()
    {
        
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            Rigidbody rbJugadorToquetea = collision.transform.GetComponent<Rigidbody>();
            rbJugadorToquetea.velocity = Vector3.zero;
            rbJugadorToquetea.angularVelocity = Vector3.zero;
            ColisionesCoche cc = collision.transform.GetComponent<ColisionesCoche>();
            if(cc)
                cc.AplicarMartillo(false, false);
        }
    }
    
}

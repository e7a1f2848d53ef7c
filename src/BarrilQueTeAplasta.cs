/*
 * A barrel's trigger, whose speed is read from the parent's Rigidbody, acts in one of two states.
 * While it is still moving, a car entering it takes a hammer power-up impact and the ground plays
 * an impact sound. Once the parent's speed has dropped below 1, a car entering is only slowed
 * down. Start waits one frame before Update begins checking the speed.
 */
using System.Collections;
using UnityEngine;

public class BarrilQueTeAplasta : MonoBehaviour
{
    private Rigidbody m_rigid;
    public bool activo;
    public bool heFrenado;

    /// <summary>
    /// Start runs as a coroutine, so activo turns true one frame after m_rigid is fetched; until
    /// then Update skips the speed check.
    /// </summary>
    private IEnumerator Start()
    {
        m_rigid = this.transform.parent.GetComponent<Rigidbody>();
        yield return null;
        activo = true;
    }

    void Update()
    {
        if (!activo)
            return;

        // heFrenado is only ever set to true here, so once the barrel has slowed it stays in the
        // harmless state for good.
        if (!heFrenado)
        {
            if (m_rigid.velocity.magnitude < 1f)
                heFrenado = true;
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if(!heFrenado)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("coche"))
            {//COCHE
                ColisionesCoche cc = collision.transform.root.GetComponent<ColisionesCoche>();
                if (cc != null)
                {
                    cc.SufrirImpactoPowerup(Powerup.TipoPowerup.martillo, null, true);
                    // After the hit, this barrel's collider stops colliding with that car's
                    // "colider/Box02" collider.
                    Physics.IgnoreCollision(this.GetComponent<Collider>(), cc.transform.Find("colider/Box02").GetComponent<Collider>(), true);
                }
            }
            else if (collision.gameObject.layer == LayerMask.NameToLayer("suelo"))
            {//SUELO 
                string nombre_sonido;
                // A randomSonido of -1 picks a clip at random; Random.Range(1, 4) with int bounds
                // yields 1, 2 or 3.
                if (ManagerSonidos.instance.randomSonido == -1)
                    nombre_sonido = "ImpactoBarrilSuelo" + UnityEngine.Random.Range(1, 4);
                else
                    nombre_sonido = "ImpactoBarrilSuelo" + ManagerSonidos.instance.randomSonido;
                ManagerSonidos.instance.reproduceSonido3DEnNuevoAudioSource(nombre_sonido, this.transform.position, 1f, 0.0F, false, false);
            }
        }
        else if (collision.gameObject.layer == LayerMask.NameToLayer("coche"))
        {//COCHE
            ColisionesCoche cc = collision.transform.root.GetComponent<ColisionesCoche>();
            if (cc != null)
            {
                // Keeps 30% of the car's velocity, e.g. 20 becomes 6.
                cc.configKart.miRigidBody.velocity *= 0.3f;


                if (cc.m_cochePhoton.canalDefault)
                {
                    ManagerSonidos.instance.reproduceSonidoEnAudioSource(cc.m_cochePhoton.canalDefault, "SonidoGolpearCochePorDetras", 1f, 0f, false, cc.m_cochePhoton.soyJugador);
                }
            }
        }
    }
}

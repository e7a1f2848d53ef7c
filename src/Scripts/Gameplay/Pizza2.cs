/*
 * Cycles a pizza through hiding and throwing once the television countdown ends. While hidden, its
 * turbo trigger and turbo pickup are enabled. It then emerges and waits up to tiempoIdle. If
 * colision was set from outside meanwhile, it hides at once; otherwise it throws an olive. Cargar
 * and Lanzar load the next olive from a round-robin pool and throw it, and two public methods
 * toggle the hand collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PizzaLenteja : MonoBehaviour
{
    [SerializeField] private float tiempoEscondida = 15f;
    [SerializeField] private float tiempoIdle = 9f;
    [SerializeField] private float tiempoAntesDeEsconderse = 2f;
    [SerializeField] private float tiempoSinTurbo = 2f;
    [SerializeField] private float fuerzaLanzamiento = 20f;
    [SerializeField] AudioSource audioSource;

    [SerializeField] GameObject mano;
    [SerializeField] GameObject efectoLanzar;
    [SerializeField] GameObject turboTrigger;
    [SerializeField] GameObject turboDePuntos;

    Animator anim;
    [SerializeField] Transform respawn;


    GameObject oliva;
    [SerializeField] GameObject[] pullOliva;
    int indexPullOliva = 0;
    public bool colision;

    void Start()
    {
        anim = GetComponent<Animator>();
        StartCoroutine(LanzarOlivas());
    }

    IEnumerator LanzarOlivas()
    {
        do
        {
            yield return null;
        }
        while (!TelevisionManager.instance.cuentaAtrasFinalizada);
        float t = 0;
        do
        {
            // colision is cleared only here, so a hit at any point in this cycle cuts the idle
            // wait below to a single frame.
            colision = false;
            turboTrigger.GetComponent<SphereCollider>().enabled = true;
            turboDePuntos.SetActive(true);
            anim.SetBool("Escondida", true);

            yield return WaitsForCorutines.dameEspera(tiempoEscondida);
            anim.SetBool("Escondida", false);
            turboTrigger.GetComponent<SphereCollider>().enabled = false;
            turboDePuntos.SetActive(false);

            ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "boomerongoSale", 1f, 0f, false, false);
            
            // The wait counts down by frame time and stops early when colision becomes true; the
            // body always runs once, so it never lasts less than one frame.
            float tIdle = tiempoIdle;
            do
            {
                tIdle -= Time.deltaTime;
                yield return null;
            }
            while (tIdle > 0 && !colision);

            if (colision)
            {
                anim.SetBool("Escondida", true);
            }
            else
            {
                anim.SetTrigger("Lanzar");
            }

            // Both branches then wait tiempoAntesDeEsconderse, set Escondida and pause 1.3 s
            // before the next hidden phase.
            yield return WaitsForCorutines.dameEspera(tiempoAntesDeEsconderse);

            anim.SetBool("Escondida", true);
           
            yield return WaitsForCorutines.dameEspera(1.3f);
        }
        while (t < 1);
    }

    public void Lanzar()
    {
        oliva.transform.SetParent(null);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "sonidoLanzarGenerico03", 1f, 0f, false, false);
        oliva.GetComponent<Rigidbody>().isKinematic = false;
        oliva.GetComponent<Rigidbody>().AddForce(oliva.transform.forward * fuerzaLanzamiento, ForceMode.Impulse);
        oliva.GetComponent<CapsuleCollider>().enabled = true;
    }

    public void Cargar()
    {
        oliva = pullOliva[indexPullOliva];
        // An active olive is one being reused from the pool; it is reset through
        // VolverAlPadreEnUnTiempo and stopped.
        if (oliva.activeInHierarchy)
        {
            oliva.transform.GetComponentInChildren<VolverAlPadreEnUnTiempo>().Activar();
            oliva.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
        else
        {
            oliva.SetActive(true);
        }

        oliva.transform.SetParent(respawn.transform);
        oliva.transform.localPosition = Vector3.zero;
        oliva.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        oliva.transform.localEulerAngles = Vector3.zero;
        // While held, the olive has no collider and is kinematic, so it stays on the respawn
        // point; Lanzar reverses both.
        oliva.GetComponent<CapsuleCollider>().enabled = false;
        oliva.GetComponent<Rigidbody>().isKinematic = true;

        indexPullOliva++;

        // Round-robin reuse: with three olives, the fourth load takes the first again.
        if (indexPullOliva > pullOliva.Length - 1)
        {
            indexPullOliva = 0;
        }
    }

    public void ActivarColliderMano()
    {
        mano.GetComponent<CapsuleCollider>().enabled = true;
    }

    public void DesactivarColliderMano()
    {
        mano.GetComponent<CapsuleCollider>().enabled = false;
    }
}

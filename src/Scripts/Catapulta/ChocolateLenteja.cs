/*
 * Runs a lentil that hides and pops out to throw pooled chocolate pieces, looping forever after
 * the TelevisionManager countdown. While hidden, its turbo trigger and turboDePuntos are on. When
 * it comes out they go off and it waits up to tiempoIdle, then throws through the Lanzar animator
 * trigger, unless ChocolateMano reports a hit first, in which case it hides at once. Cargar and
 * Lanzar move the current pooled piece between the hand and free physics, and the hand collider
 * toggles decide when a hit can be reported.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChocolateLenteja : MonoBehaviour
{
    [SerializeField]
    private float tiempoEscondida = 15f;
    [SerializeField]
    private float tiempoIdle = 9f;
    [SerializeField]
    private float tiempoAntesDeEsconderse = 2f;
    [SerializeField]
    private float tiempoSinTurbo = 2f;
    [SerializeField]
    private float fuerzaLanzamiento = 20f;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private GameObject trozoChocolatePrefab;
    [SerializeField]
    private GameObject mano;
    [SerializeField]
    private GameObject efectoLanzar;
    [SerializeField]
    private GameObject turboTrigger;
    [SerializeField]
    private GameObject turboDePuntos;
    [SerializeField]
    private Transform respawn;
    /// <summary>
    /// Set by ChocolateMano when the hand collides; cleared at the start of each cycle.
    /// </summary>
    public bool colision;
    private GameObject trozoChocolate;
    Animator anim;

    [SerializeField]
    private GameObject[] pullChocolate;

    private int indexPullChocolate = 0;
    void Start()
    {
        anim = GetComponent<Animator>();
        StartCoroutine(LanzarTrozosChocolate());
        indexPullChocolate = 0;
    }

    IEnumerator LanzarTrozosChocolate()
    {
        do { yield return null; } while (!TelevisionManager.instance.cuentaAtrasFinalizada);
        float t = 0;
        do
        {
            colision = false;
            turboTrigger.GetComponent<SphereCollider>().enabled = true;
            turboDePuntos.SetActive(true);
            anim.SetBool("Escondida",true);
            yield return WaitsForCorutines.dameEspera(tiempoEscondida);
            anim.SetBool("Escondida",false);
            turboTrigger.GetComponent<SphereCollider>().enabled = false;
            turboDePuntos.SetActive(false);
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource,"boomerongoSale",1,0,false,false);
            // Counts down frame by frame so a hit can cut the wait short; with the defaults 15, 9
            // and 2, a cycle with no hit lasts about 15 + 9 + 2 + 1.3 = 27.3 s.
            float tIdle = tiempoIdle;
            do
            {
                tIdle -= Time.deltaTime;
                yield return null;
            } while (tIdle > 0 && !colision);

            if (colision)
            {
                anim.SetBool("Escondida", true);
            }
            else
            {
                anim.SetTrigger("Lanzar");
            }
            // Both branches then wait tiempoAntesDeEsconderse, set the hidden state and pause 1.3
            // s before the next cycle.
            yield return WaitsForCorutines.dameEspera(tiempoAntesDeEsconderse);
            anim.SetBool("Escondida", true);
            yield return WaitsForCorutines.dameEspera(1.3f);

        } while (t < 1);

    }

    public void Lanzar()
    {
        trozoChocolate.transform.SetParent(null);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "sonidoLanzarGenerico03", 1, 0, false,false);
        // Undoes what Cargar did: physics goes back on before the forward impulse and the box
        // collider after it.
        trozoChocolate.GetComponent<Rigidbody>().isKinematic = false;
        trozoChocolate.GetComponent<Rigidbody>().AddForce(trozoChocolate.transform.forward * fuerzaLanzamiento, ForceMode.Impulse);
        trozoChocolate.GetComponent<BoxCollider>().enabled = true;
    }

    public void Cargar()
    {
        trozoChocolate = pullChocolate[indexPullChocolate];
        // A piece that is still active gets reused in flight: its child VolverAlPadreEnUnTiempo is
        // activated and its velocity zeroed.
        if (trozoChocolate.activeInHierarchy)
        {
            trozoChocolate.transform.GetComponentInChildren<VolverAlPadreEnUnTiempo>().Activar();
            trozoChocolate.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
        else
        {
            trozoChocolate.SetActive(true);
        }
        trozoChocolate.transform.SetParent(respawn.transform);
        trozoChocolate.transform.localPosition = Vector3.zero;
        trozoChocolate.transform.localScale = new Vector3(1, 1, 1);
        trozoChocolate.transform.localEulerAngles = new Vector3(0, 0, 0);
        // Held pieces have no box collider and are kinematic, so they ride the respawn point
        // without colliding.
        trozoChocolate.GetComponent<BoxCollider>().enabled = false;
        trozoChocolate.GetComponent<Rigidbody>().isKinematic = true;


        indexPullChocolate++;

        if (indexPullChocolate > pullChocolate.Length - 1)
        {
            indexPullChocolate = 0;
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

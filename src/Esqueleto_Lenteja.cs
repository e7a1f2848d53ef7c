/*
 * Runs a hide-and-attack cycle for an animated figure once TelevisionManager reports the countdown
 * finished. While hidden it enables a turbo trigger collider and the turboDePuntos object. When
 * out it disables them and either throws, or hides early if the public colision flag is set during
 * its idle time. HacerloEsconder restarts the cycle so the figure hides at once. Cargar and Lanzar
 * share the hueso field: Cargar holds the next pooled bone kinematic at respawn, and Lanzar
 * releases it along its forward axis.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EsqueletoLenteja : MonoBehaviour
{
    public bool colision;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private GameObject huesoPrefab;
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
    private GameObject hueso;
    private Animator anim;
    /// <summary>
    /// Only HacerloEsconder reads this, to ignore calls made while already hidden.
    /// </summary>
    private EstadoEsqueleto estado = EstadoEsqueleto.Ninguno;

    [SerializeField]
    private GameObject[] pullHueso;

    private int indexPullHueso;
    private Coroutine cor;

    private enum EstadoEsqueleto
    {
        Escondido,
        Fuera,
        Atacando,
        Ninguno

    }

	void Start()
	{
        anim = GetComponent<Animator>();

        cor = StartCoroutine(LanzarTrozosChocolate());
        indexPullHueso = 0;
	}

    public void HacerloEsconder()
    {
        if(estado == EstadoEsqueleto.Escondido)
        {
            return;
        }

        // Stopping before restarting leaves a single cycle running; once the countdown is over the
        // new one passes the wait at once and begins at the hiding step.
        if(cor != null)
        {
            StopCoroutine(cor);
        }

        cor = StartCoroutine(LanzarTrozosChocolate());

    }

    IEnumerator LanzarTrozosChocolate()
    {
        while (!TelevisionManager.instance.cuentaAtrasFinalizada)
        {
            yield return null;
        }

        // t is never advanced, so the cycle repeats until the coroutine is stopped.
        for (float t = 0f; t < 1; t += 0)
		{
            // aqui se esconde
            colision = false;
            turboTrigger.GetComponent<SphereCollider>().enabled = true;
            turboDePuntos.SetActive(true);
            anim.SetBool("Escondida", true);
            estado = EstadoEsqueleto.Escondido;
            
            yield return WaitsForCorutines.dameEspera(tiempoEscondida);

            anim.SetBool("Escondida", false);
            estado = EstadoEsqueleto.Fuera;
            turboTrigger.GetComponent<SphereCollider>().enabled = false;
            turboDePuntos.SetActive(false);
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "boomerongoSale", 1, 0, false, false);
            
            float tIdle = tiempoIdle;
            // Counts tiempoIdle down by frame time and leaves early once colision turns true; it
            // always runs at least one frame, and with 9 seconds and no hit it ends after about 9
            // seconds.
            do
            {
                tIdle -= Time.deltaTime;
                yield return null;
            } while (tIdle > 0 && !colision);

            // A hit hides at once without throwing; otherwise the Lanzar trigger plays. Either way
            // the figure waits tiempoAntesDeEsconderse before the hide that always follows.
            if (colision)
            {
                anim.SetBool("Escondida", true);
                estado = EstadoEsqueleto.Escondido;
            }
            else
            {
                anim.SetTrigger("Lanzar");
                estado = EstadoEsqueleto.Atacando;
            }
            yield return WaitsForCorutines.dameEspera(tiempoAntesDeEsconderse);

            anim.SetBool("Escondida", true);
            estado = EstadoEsqueleto.Escondido;
            // This wait comes before the next cycle, which sets the hidden state again at its
            // start.
            yield return WaitsForCorutines.dameEspera(1.3f);
        }
    }

    public void Lanzar()
    {
        hueso.transform.SetParent(null);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "sonidoLanzarGenerico03", 1, 0, false, false);
        hueso.GetComponent<Rigidbody>().isKinematic = false;
        hueso.GetComponent<Rigidbody>().AddForce(hueso.transform.forward*fuerzaLanzamiento, ForceMode.VelocityChange);
        hueso.GetComponent<CapsuleCollider>().enabled = true;
    }

    public void Cargar()
    {
        hueso = pullHueso[indexPullHueso];

        // A pooled bone still active from an earlier throw is reset through
        // VolverAlPadreEnUnTiempo.Activar and has its velocity cleared before reuse.
        if(hueso.activeInHierarchy){
            hueso.transform.GetComponentInChildren<VolverAlPadreEnUnTiempo>().Activar();
            hueso.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }else{
            hueso.SetActive(true);
        }

        hueso.transform.SetParent(respawn.transform);
        hueso.transform.localPosition = Vector3.zero;
        hueso.transform.localScale = new Vector3(.8f,.8f,.8f);
        hueso.transform.localEulerAngles = new Vector3(90f,90f,0f);
        // With its collider off and kinematic on, the held bone stays fixed at respawn without
        // colliding; Lanzar reverses both.
        hueso.GetComponent<CapsuleCollider>().enabled = false;
        hueso.GetComponent<Rigidbody>().isKinematic = true;

        indexPullHueso++;

        // Wraps the pool index so bones are reused in round-robin order.
        if(indexPullHueso> pullHueso.Length-1)
        {
            indexPullHueso = 0;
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

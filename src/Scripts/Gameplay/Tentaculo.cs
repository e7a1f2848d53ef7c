/*
 * Loops a tentacle after the countdown. It stays hidden for tiempoAparicion, comes out with a
 * sound for tiempoIdle, then gets an Atacar trigger and tiempoDesaparicion before hiding again;
 * estado mirrors each phase. HacerloEsconder restarts that loop from the hidden phase. Impactar
 * spawns a crush effect, plays a random step sound and shakes nearby cars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tentaculo : MonoBehaviour
{
    [SerializeField] private GameObject efectoAplastar;
    [SerializeField] private Transform posicionEfecto;
    [SerializeField] private float tiempoAparicion = 15f;
    [SerializeField] private float tiempoIdle = 6f;
    [SerializeField] private float tiempoDesaparicion = 2f;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private int fuerzaTemblor = 5;
    [SerializeField] private float radioAreaAfectada = 100f;

    Animator anim;
    /// <summary>
    /// Starts as Ninguno, so a hide request before the first cycle still restarts the loop.
    /// </summary>
    private EstadoTentaculo estado = EstadoTentaculo.Ninguno;
    private enum EstadoTentaculo
    {
        Escondido,
        Fuera,
        Atacando,
        Ninguno
    }
    Coroutine cor;
    void Start()
    {
        anim = GetComponent<Animator>();
        cor = StartCoroutine(AnimarTentaculo());
    }

    public void HacerloEsconder()
    {
        // Already hidden: the running timer is kept, not restarted.
        if (estado == EstadoTentaculo.Escondido)
        {
            return;
        }
        if (cor != null)
        {
            StopCoroutine(cor);
        }
        // After the countdown, the new run sets Escondido before its first wait, so the tentacle
        // hides at once and a full tiempoAparicion follows.
        cor = StartCoroutine(AnimarTentaculo());
    }

    IEnumerator AnimarTentaculo()
    {
        while (!TelevisionManager.instance.cuentaAtrasFinalizada)
        {
            yield return WaitsForCorutines.dameEspera(0.1f);
        }
        float t = 0;
        do
        {
            anim.SetBool("Escondido", true);
            estado = EstadoTentaculo.Escondido;

            yield return WaitsForCorutines.dameEspera(tiempoAparicion);
            anim.SetBool("Escondido", false);
            estado = EstadoTentaculo.Fuera;
            
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "boomerongoSale", 1f, 0f, false, false);
            yield return WaitsForCorutines.dameEspera(tiempoIdle);

            anim.SetTrigger("Atacar");
            estado = EstadoTentaculo.Atacando;

            yield return WaitsForCorutines.dameEspera(tiempoDesaparicion);
        }
        while (t < 1);
    }

    public void Impactar()
    {
        Instantiate(efectoAplastar).transform.position = posicionEfecto.transform.position;
        // The int Range excludes 4, so the suffix is 1 to 3.
        string nombreSonido = "PerroStarWarsPisada0" + UnityEngine.Random.Range(1, 4);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, nombreSonido, 1f, 0f, false, false);
        GameManager.EfectoTemblorEnLosCochesQueTengoCerca(posicionEfecto.position, radioAreaAfectada, fuerzaTemblor);
    }

}

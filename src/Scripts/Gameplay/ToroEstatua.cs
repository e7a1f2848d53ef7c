/*
 * Turns a bull statue through angulosRotacion in order after the countdown. Each turn comes after
 * duracionIdle and is followed by an Atacar trigger and a 2.5 s pause, looping forever.
 * EfectoImpacto and EfectoAireNariz spawn the crush and nostril effects with sounds. The crush
 * also shakes cars within radioZonaAfectada.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToroEstatua : MonoBehaviour
{
    [SerializeField] GameObject efectoAplastar;
    [SerializeField] GameObject efectoAireNariz;
    [SerializeField] Transform posicionEfectoAplastar;
    [SerializeField] Transform posicionEfectoAireNarizIzq;
    [SerializeField] Transform posicionEfectoAireNarizDcha;
    [SerializeField] float[] angulosRotacion;
    [SerializeField] float velocidadRotacion = 1f;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private float radioZonaAfectada = 80f;
    [SerializeField] private int fuerzaTemblor = 2;
    [SerializeField] private float duracionIdle = 15f;

    Animator anim;
    int numeroRotacion;
    float rotacion;

    void Start()
    {
        anim = GetComponent<Animator>();
        StartCoroutine(RotarToro());
    }

    IEnumerator RotarToro()
    {
        do
        {
            yield return null;
        }
        while (!TelevisionManager.instance.cuentaAtrasFinalizada);
        float t = 0;
        do
        {
            yield return WaitsForCorutines.dameEspera(duracionIdle);
            // Needs at least one angle. Each frame turns velocidadRotacion degrees and counts down
            // by 1, so -45 at speed 2 turns 90 degrees the negative way over 45 frames.
            rotacion = angulosRotacion[numeroRotacion];

            if (rotacion > 0)
            {
                do
                {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + velocidadRotacion, transform.eulerAngles.z);

                    rotacion--;

                    yield return null;
                }
                while (rotacion > 0);
            }

            if (rotacion < 0)
            {
                do
                {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y - velocidadRotacion, transform.eulerAngles.z);

                    rotacion++;

                    yield return null;
                }
                while (rotacion < 0);
            }
            anim.SetTrigger("Atacar");
            yield return WaitsForCorutines.dameEspera(2.5f);

            // Next angle, wrapping from the last entry back to the first.
            numeroRotacion++;

            if (numeroRotacion > angulosRotacion.Length - 1)
            {
                numeroRotacion = 0;
            }
        }
        while (t < 1);
    }

    public void EfectoImpacto()
    {
        GameObject t = Instantiate(efectoAplastar, posicionEfectoAplastar.position, Quaternion.identity);
        // The effect is spawned with no rotation, then set to -90 on x whatever the statue's
        // facing.
        t.transform.eulerAngles = new Vector3(-90, 0, 0);

        // The suffix is 1 to 3 because the int Range upper bound is excluded.
        string nombreSonido = "PerroStarWarsPisada0" + UnityEngine.Random.Range(1, 4);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, nombreSonido, 1f, 0f, true, true);
        GameManager.EfectoTemblorEnLosCochesQueTengoCerca(posicionEfectoAplastar.position, radioZonaAfectada, fuerzaTemblor);
        
    }

    public void EfectoAireNariz()
    {
        GameObject t = Instantiate(efectoAireNariz, posicionEfectoAireNarizIzq.position, Quaternion.identity);
        // Each puff takes the world rotation of its own nostril point.
        t.transform.eulerAngles =new Vector3(posicionEfectoAireNarizIzq.eulerAngles.x, posicionEfectoAireNarizIzq.eulerAngles.y, posicionEfectoAireNarizIzq.eulerAngles.z);
        GameObject t2 = Instantiate(efectoAireNariz, posicionEfectoAireNarizDcha.position, Quaternion.identity);
        t2.transform.eulerAngles = new Vector3(posicionEfectoAireNarizDcha.eulerAngles.x, posicionEfectoAireNarizDcha.eulerAngles.y, posicionEfectoAireNarizDcha.eulerAngles.z);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "sonidoDesparecerPowerup", 1f, 0f, false, false);
    }

}

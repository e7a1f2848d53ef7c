/*
 * Turns a matrioska and makes it jump on a repeating schedule once the race countdown ends.
 * RotarMatrioska waits duracionIdle, then turns the object by the next entry of angulosRotacion, a
 * little each frame. It then fires the Saltar trigger, pauses 2.5 seconds and moves to the next
 * angle, wrapping back to the first. EfectoAplastar spawns the crush effect at posicionEfecto,
 * plays a random step sound and shakes cars within zonaDeGolpeo. SonidoPrepararSalto plays the
 * pre-jump sound.
 */
using UnityEngine;
using System.Collections;

public class MatrioskaGigante : MonoBehaviour
{

    [SerializeField]
    private GameObject efectoAplastar;

    [SerializeField]
    private Transform posicionEfecto;

    [SerializeField]
	private float[] angulosRotacion;

    [SerializeField]
    private float velocidadRotacion = 1f;

    [SerializeField]
    private int fuerzaTemblor = 3;

    [SerializeField]
	private float duracionIdle = 15f;

    [SerializeField]
    private AudioSource audioSource;

    private Animator anim;
    private int numeroRotacion = 0;

    private float rotacion = 0f;

    public float zonaDeGolpeo;

    void Start() {
        anim = GetComponent<Animator>();
        StartCoroutine(RotarMatrioska());
    }

    IEnumerator RotarMatrioska() {
        do {
            yield return null;
        } while (TelevisionManager.instance.cuentaAtrasFinalizada == false);

        float t = 0f;

        // t stays 0, so this cycle repeats for as long as the object lives.
        do {
            yield return WaitsForCorutines.dameEspera(duracionIdle);
            // angulosRotacion needs at least one entry, or this indexing throws.
            rotacion = angulosRotacion[numeroRotacion];
            if (rotacion > 0f) {
                // Each frame turns velocidadRotacion degrees and takes 1 from rotacion, so the
                // entry counts frames. An entry of 90 with speed 1 gives a 90-degree turn over 90
                // frames; with speed 2 it gives a 180-degree turn.
                do {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + velocidadRotacion, transform.eulerAngles.z);
                    rotacion -= 1f;
                    yield return null;
                }while (rotacion > 0f);
			}
			// A negative entry turns the other way for the same number of frames.
			if (rotacion < 0f)
			{
                do {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y - velocidadRotacion, transform.eulerAngles.z);
                    rotacion += 1f;
                    yield return null;
				} while(rotacion < 0f);
			}
            anim.SetTrigger("Saltar");
            yield return WaitsForCorutines.dameEspera(2.5f);
			numeroRotacion += 1;
			if (numeroRotacion > angulosRotacion.Length - 1)
			{
				numeroRotacion = 0;
			}
        } while (t < 1f);

    }

    private void EfectoAplastar() {
        GameObject efecto = Instantiate(efectoAplastar, posicionEfecto.position, Quaternion.identity);
        // The effect is tilted -90 degrees on X after it spawns at posicionEfecto.
        efecto.transform.eulerAngles = new Vector3(-90, 0, 0);

        string sonidoAlAzar = "PerroStarWarsPisada0" + Random.Range(1, 4);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, sonidoAlAzar);

        GameManager.EfectoTemblorEnLosCochesQueTengoCerca(posicionEfecto.position, zonaDeGolpeo, fuerzaTemblor);
    }

    public void SonidoPrepararSalto() {
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "monoPreSalto");
    }
}

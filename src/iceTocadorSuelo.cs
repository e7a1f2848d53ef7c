/*
 * Tracks whether a trigger sphere is touching a collider on the "suelo" layer. At start it gives
 * the parent's AudioSource a random friction clip.
 */
using UnityEngine;

public class iceTocadorSuelo : MonoBehaviour
{
    /// <summary>
    /// Control para el agac, saber cuando toca suelo o no
    /// </summary>
    public bool tocandoSuelo;

    public SphereCollider sCollider;
    public AudioClip[] audiosFriccion;

    void Start()
    {
        // The integer Random.Range excludes its upper bound and starts at 1, so clip 0 is never
        // chosen. For example, four clips give an index from 1 to 3.
        transform.parent.GetComponent<AudioSource>().clip = audiosFriccion[Random.Range(1, audiosFriccion.Length)];
    }
    /// <summary>
    /// Sets the flag again on every physics step with an overlap. Leaving any floor collider clears
    /// it until the next Stay from a remaining one.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("suelo"))
        {
            tocandoSuelo = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("suelo"))
        {
            tocandoSuelo = false;
        }
    }
}

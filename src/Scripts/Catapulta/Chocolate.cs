/*
 * Turns a chocolate thrower through angulosRotacion and throws pooled chocolate pieces. After the
 * TelevisionManager countdown it loops forever: turn by the next entry, wait tiempoIdle, fire the
 * Lanzar animator trigger, then wait 2 s. CargarTrozoChocolate takes the next object from
 * pullChocolate and holds it at posicionLanzamiento, and LanzarTrozoChocolate releases that same
 * object, so each throw needs a load first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Chocolate : MonoBehaviour
{
    [SerializeField]
    private GameObject porcionChocolatePrefab;
    [SerializeField]
    private Transform posicionLanzamiento;
    [SerializeField]
    private float tiempoIdle = 10f;
    [SerializeField]
    private float fuerzaLanzamiento = 40f;
    [SerializeField]
    private float velocidadRotacion = 1;
    [SerializeField]
    private float[] angulosRotacion;

    [SerializeField]
    private AudioSource audioSource;

    Animator anim;
    private int numeroRotacion;
    private float rotacion;
    private GameObject trozoChocolate;

    [SerializeField]
    private GameObject[] pullChocolate;

    /// <summary>
    /// Round-robin index into pullChocolate: with three pieces, successive loads use 0, 1, 2, 0 and
    /// so on.
    /// </summary>
    private int indexPullChocolate = 0;
    void Start()
    {
        anim = GetComponent<Animator>(); 
        StartCoroutine(RotarChocolate());
        indexPullChocolate = 0;
    }

    IEnumerator RotarChocolate()
    {
        do { yield return null; } while (!TelevisionManager.instance.cuentaAtrasFinalizada);
        float t = 0;
        do
        {
            // Each entry counts frames that turn velocidadRotacion degrees each, with the sign
            // giving the direction; an empty array throws here.
            rotacion = angulosRotacion[numeroRotacion];

            if (rotacion > 0)
            {
                do
                {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + velocidadRotacion, transform.eulerAngles.z);
                    rotacion -= 1;
                    yield return null;
                }
                while (rotacion > 0);
            }

            if (rotacion < 0)
            {
                do
                {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y - velocidadRotacion, transform.eulerAngles.z);
                    rotacion += 1;
                    yield return null;
                }
                while (rotacion < 0);
            }
            yield return new WaitForSeconds(tiempoIdle);
            anim.SetTrigger("Lanzar");
            yield return new WaitForSeconds(2f);
            numeroRotacion++;
            if (numeroRotacion > angulosRotacion.Length - 1)
            {
                numeroRotacion = 0;
            }
            yield return null;
        } while (t < 1);
    }

    

    public void LanzarTrozoChocolate()
    {
        trozoChocolate.transform.SetParent(null);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "sonidoLanzarGenerico02", 1, 0, false,false);
        // Pushes along the piece's right axis, which the load aligned with the launch point.
        trozoChocolate.GetComponent<Rigidbody>().AddForce(trozoChocolate.transform.right * fuerzaLanzamiento, ForceMode.Impulse);
    }

    public void CargarTrozoChocolate()
    {
        trozoChocolate = pullChocolate[indexPullChocolate];
        // A piece that is still active gets reused while in flight: its child
        // VolverAlPadreEnUnTiempo is activated and its velocity zeroed before it is moved back. An
        // inactive piece is just switched on.
        if (trozoChocolate.activeInHierarchy)
        {
        
            trozoChocolate.transform.GetComponentInChildren<VolverAlPadreEnUnTiempo>().Activar();
            trozoChocolate.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
        else
        {
            trozoChocolate.SetActive(true);
        }

        trozoChocolate.transform.SetParent(posicionLanzamiento.transform);
        trozoChocolate.transform.localPosition = Vector3.zero;
        trozoChocolate.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        // World rotation is copied so that, when thrown, transform.right matches the launch point.
        trozoChocolate.transform.eulerAngles = posicionLanzamiento.transform.eulerAngles;

        indexPullChocolate++;

        if (indexPullChocolate > pullChocolate.Length - 1)
        {
            indexPullChocolate = 0;
        }
    }
}

/*
 * Turns the object through a repeating list of yaw angles, pausing after each turn and then firing
 * the "Lanzar" animator trigger. Bones come from the pullHueso pool in round-robin order: Cargar
 * attaches the next one to posicionLanzamiento, and Lanzar releases it with a velocity change.
 * Lanzar acts on whichever bone the last Cargar picked, so Cargar has to run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Esqueleto : MonoBehaviour
{
    [SerializeField]
    private GameObject huesoPrefab;
    [SerializeField]
    private Transform posicionLanzamiento;
    [SerializeField]
    private float tiempoIdle = 10f;
    [SerializeField]
    private float fuerzaLanzamiento = 40f;
    [SerializeField]
    private float[] angulosRotacion;
    [SerializeField]
    private float velocidadRotacion = 1f;
    [SerializeField]
    private AudioSource audioSource;
    private Animator anim;
    private int numeroRotacion = 0;
    private float rotacion;

    private GameObject hueso;
    [SerializeField]
    private GameObject[] pullHueso;

    private int indexPullHueso;

	void Start()
	{
        anim = GetComponent<Animator>();
        StartCoroutine(RotarChocolate());

        indexPullHueso = 0;
	}

    IEnumerator RotarChocolate()
    {
         // t is never advanced, so the loop runs for the life of the component; angulosRotacion
         // needs at least one entry.
         for (float t = 0f; t < 1; t += 0)
		{
            rotacion = angulosRotacion[numeroRotacion];
            // Each frame turns by velocidadRotacion degrees and moves rotacion one unit toward
            // zero, so 30 at speed 2 gives 30 frames and 60 degrees. A fraction overshoots: 2.5
            // ends at -0.5 after three steps, and the negative branch below then turns back one
            // step.
            if(rotacion > 0f)
            {
                // en positivo(hacia la izda)
                 do{   
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + velocidadRotacion, transform.eulerAngles.z);
                    rotacion --;
                    yield return null;
            } while (rotacion > 0f);
            }

            if(rotacion < 0f)
            {
                 // en negativo(hacia la derecha)
                do{   
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y - velocidadRotacion, transform.eulerAngles.z);
                    rotacion ++;
                    yield return null;
            } while (rotacion < 0f);
            }

            // aqui se queda sin rotar 
            yield return new WaitForSeconds(tiempoIdle);
            anim.SetTrigger("Lanzar");

            // Esperar a la animacion de lanzamiento 
            yield return new WaitForSeconds(2f);

            numeroRotacion++;
            // Wraps back to the first angle after the last one.
            if(numeroRotacion > angulosRotacion.Length-1)
            {
                numeroRotacion = 0;
            }
         yield return null;
		}
    }

    public void Lanzar()
    {
        hueso.transform.SetParent(null);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "sonidoLanzarGenerico02", 1, 0, false, false);
        hueso.GetComponent<Rigidbody>().AddForce(hueso.transform.right*fuerzaLanzamiento, ForceMode.VelocityChange);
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

        hueso.transform.SetParent(posicionLanzamiento.transform);
        hueso.transform.localPosition = Vector3.zero;
        hueso.transform.localScale = new Vector3(.3f,.3f,.3f);
        // The bone copies the launch point's world rotation, so Lanzar's push along the bone's
        // right axis follows posicionLanzamiento's right axis.
        hueso.transform.eulerAngles = posicionLanzamiento.transform.eulerAngles;

        indexPullHueso++;
        if(indexPullHueso > pullHueso.Length-1)
        {
            indexPullHueso = 0;
        }
    }
}

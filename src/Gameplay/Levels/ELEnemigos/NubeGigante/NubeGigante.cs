/*
 * Slides a cloud in local space from its start toward puntoFinal and snaps it back once within 5
 * units, only after the television countdown has finished. Cars entering its trigger take a hammer
 * impact and a random thunder clip plays. The rayo transform flashes larger and displaced for 0.1
 * s before its saved scale and position are restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NubeGigante : MonoBehaviour
{
    public float velocidad = 10;
    public Vector3 puntoInicio;
    public Vector3 puntoFinal;
    public Vector3 direccion;
    public Transform rayo;
    public Vector3 escalaRayo;
    public Vector3 posicionRayo;

    private Transform cuerpo;
    private bool ida = false;

    private const string truenoSonido = "TruenoSonido";

    // Start is called before the first frame update
    void Start()
    {
        // The start point always comes from the scene position, overriding any inspector value.
        // Rayo's scale and position are saved here so AnimacionRayo can restore them.
        puntoInicio = transform.localPosition;
        cuerpo = transform.GetChild(0);
        cuerpo.gameObject.SetActive(true);
        escalaRayo = rayo.localScale;
        posicionRayo = rayo.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (!TelevisionManager.instance.cuentaAtrasFinalizada)
        {
            return;
        }
        // Movimiento de avance y reinicio del recorrido
        direccion = puntoFinal - puntoInicio;
        
        if(Vector3.Distance(transform.localPosition, puntoFinal) < 5)
        {
            //Vuelta a inicios
            transform.localPosition = puntoInicio;
        }

        // direccion is not normalized, so speed grows with path length: a 100-unit path with
        // velocidad 0.1 moves 10 units per second and snaps back after about 9.5 seconds.
        transform.localPosition += direccion * Time.deltaTime * velocidad;
        //Para comprobar que funciona o no la nube, la activo asi para returnearse.
        if (Input.GetKeyDown(KeyCode.H))
        {
            transform.localPosition = puntoInicio;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("coche"))
        {
            // The car root sits two levels above the collider that carries the coche layer.
            Transform coche = other.transform.parent.parent;
            Debug.Log("aplastar al coche");
            if (coche.GetComponent<ColisionesCoche>())
            {
                //El martillo spinner aplasta a los coches
                coche.GetComponent<ColisionesCoche>().SufrirImpactoPowerup(Powerup.TipoPowerup.martillo, null, true);
            }
            ReproduceTruenoRandom();
            // Only one flash runs at a time, but hits during a flash still crush the car and play
            // thunder.
            if (animRayo == null)
            {
                animRayo = StartCoroutine(AnimacionRayo());
            }
        }
    }

    Coroutine animRayo = null;
    IEnumerator AnimacionRayo()
    {
        rayo.localScale = new Vector3(3f, 3f, 3f);
        rayo.localPosition = new Vector3(-50f, -100, 0);
        yield return WaitsForCorutines.dameEspera(0.1f);
        rayo.localScale = escalaRayo;
        rayo.localPosition = posicionRayo;
        animRayo = null;
    }

    void ReproduceTruenoRandom()
    {
        int a = 4;
        // The int overload of Random.Range excludes the upper bound, so the clip suffix is 1 to 4
        // unless ManagerSonidos forces one through randomSonido.
        a = Random.Range(1, 5);
        if (ManagerSonidos.instance.randomSonido != -1)
        {
            a = ManagerSonidos.instance.randomSonido;
        }
        ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource(truenoSonido + a, 1f, 0f, true);
    }
}

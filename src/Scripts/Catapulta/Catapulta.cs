/*
 * Runs a catapult that holds one projectile on its arm and throws it on a timer. A projectile is
 * loaded at Start; then, after the TelevisionManager countdown, the Lanzar animator trigger fires
 * every tiempoRespawnProyectiles seconds, forever. The public Lanzar releases the held projectile
 * and Cargar loads a fresh one, so Cargar must have run before each Lanzar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Catapulta : MonoBehaviour
{
    [SerializeField]
    private float tiempoRespawnProyectiles = 6f;
    [SerializeField]
    private GameObject proyectilPrefab;
    [SerializeField]
    private float fuerzaLanzamiento = 40f;
    [SerializeField]
    private Transform posicionRespawnProyectil;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private Vector3 escalaProyectil = new Vector3(1, 1, 1);
    [SerializeField]
    private float fuerzaImpulsoVertical = 1f;

    [SerializeField]
    private int hijoNum = 0;

    
    private Animator anim;
    private GameObject proyectilCargado;
    void Start()
    {
        anim = GetComponent<Animator>();
        StartCoroutine(AnimarCatapulta());
        
    }

    IEnumerator AnimarCatapulta()
    {
        Cargar();
        do { yield return null; } while (!TelevisionManager.instance.cuentaAtrasFinalizada);
        float t = 0;
        do
        {
            yield return WaitsForCorutines.dameEspera(tiempoRespawnProyectiles);
            anim.SetTrigger("Lanzar");
        } while (t < 1);
    }
    public void Cargar()
    {
        proyectilCargado = Instantiate(proyectilPrefab, posicionRespawnProyectil.position, Quaternion.identity);
        // Kinematic and gravity-free, so it rides the arm until Lanzar hands it over to physics.
        proyectilCargado.GetComponent<Rigidbody>().useGravity = false;
        proyectilCargado.GetComponent<Rigidbody>().isKinematic = true;
        // hijoNum cycles through 0, 1, 2 and 3, so consecutive loads pass different values to
        // SeleccionarHijo.
        proyectilCargado.GetComponent<SeleccionarHijo>().Init(hijoNum);
        hijoNum++;
        if (hijoNum > 3)
        {
            hijoNum = 0;
        }
        proyectilCargado.transform.SetParent(posicionRespawnProyectil, true);
        // Sits a third of its depth forward of the spawn point, e.g. 0.333 for a depth of 1.
        proyectilCargado.transform.localPosition = new Vector3(0, 0, escalaProyectil.z / 3); 
        proyectilCargado.transform.localScale = escalaProyectil;
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "SonidoGolpeRecolocar", 1, 0, false,true);
    }

    public void Lanzar()
    {
        proyectilCargado.transform.SetParent(null, true);
        Vector3 direccionLanzamiento = posicionRespawnProyectil.forward;
        direccionLanzamiento.Normalize();
        // Keeps forward's x and z but uses fuerzaImpulsoVertical as y without renormalizing:
        // forward (0,0,1), vertical 1 and force 40 give an impulse of (0,40,40).
        direccionLanzamiento = new Vector3(direccionLanzamiento.x, fuerzaImpulsoVertical, direccionLanzamiento.z);
        proyectilCargado.GetComponent<Rigidbody>().useGravity = true;
        proyectilCargado.GetComponent<Rigidbody>().isKinematic = false;
        proyectilCargado.GetComponent<Rigidbody>().AddForce(direccionLanzamiento * fuerzaLanzamiento, ForceMode.Impulse);
        // Adds a fixed spin about the local z axis.
        proyectilCargado.GetComponent<Rigidbody>().AddRelativeTorque(0, 0, 20000f);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "sonidoLanzarGenerico01", 1, 0, false,true);
    }

}

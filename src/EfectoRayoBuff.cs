/*
 * For the first 2 s after Start it plays a 2D sound once, spins around its up axis at
 * velocidadGiro degrees per second and rises velocidadMovimiento units per second, while its
 * PlayerName child faces objetivoAMirarPorElNombre. After that, once, it hides the mesh and text
 * and destroys itself 1 s later.
 */
using UnityEngine;

public class EfectoRayoBuff : MonoBehaviour
{
    public float velocidadGiro = 5;
    public float velocidadMovimiento = 5;

    private bool sonidoReproducido;

    private float tiempoDeInicio;
    private MeshRenderer m_mesh;
    private GameObject texto;

    public TextMesh textMesh;
    public Transform objetivoAMirarPorElNombre;

    private bool heFinalizado;
    // Use this for initialization
    void Start()
    {
        tiempoDeInicio = Time.time;
        m_mesh = GetComponent<MeshRenderer>();
        texto = transform.Find("PlayerName").gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time - tiempoDeInicio < 2)
        {
            if (!sonidoReproducido)
            {
                ManagerSonidos.instance.reproduceSonido2DEnNuevoAudioSource("SonidoRayoDeGolpeadoPorPowerUp", 1, 0,true);
                sonidoReproducido = true;
            }

            transform.Rotate(Vector3.up, Time.deltaTime * velocidadGiro);
            transform.position += Vector3.up * Time.deltaTime * velocidadMovimiento;

            texto.transform.LookAt(objetivoAMirarPorElNombre);
            // Keeps only the yaw of the LookAt result, turned 180 degrees, so the text stays
            // upright.
            texto.transform.eulerAngles = Vector3.up * (texto.transform.eulerAngles.y + 180);
        }
        else
        {
            // heFinalizado makes the hide-and-destroy step run only once.
            if (!heFinalizado)
            {
                sonidoReproducido = false;
                heFinalizado = true;
                m_mesh.enabled = false;
                texto.SetActive(false);
                Destroy(gameObject, 1);
            }
        }
    }
}

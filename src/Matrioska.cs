/*
 * Drives a walking doll that reacts to cars. A car on the "coche" layer knocks it away once,
 * handing it over to physics, and enables its DestruirObjeto, whose timer then starts running. The
 * two effect methods spawn particles and play a sound at posicionEfecto, and the water one also
 * enables DestruirObjeto.
 */
using UnityEngine;

public class Matrioska : MonoBehaviour
{
    [SerializeField]
    private float fuerzaImpulso=8f;
    [SerializeField]
    private GameObject efectoSalto;
    [SerializeField]
    private GameObject efectoCaidaAgua;
    [SerializeField]
    private GameObject efectoDestruir;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private Transform posicionEfecto;
    [SerializeField]
    private DestruirObjeto destuirObjeto;

    private bool destruyendoMatrioska = false;
	void Start()
	{
        GetComponent<Animator>().SetTrigger("Caminar");
	}

    public void EfectoParticulasSalto()
    {
        GameObject efecto = Instantiate(efectoSalto, posicionEfecto.position, Quaternion.identity);
        // Detached so the effect stays where it spawned, and the -90 on X is set after
        // unparenting, so it is a world rotation.
        efecto.transform.SetParent(null, true);
        efecto.transform.eulerAngles = new Vector3(-90,0,0);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "MatrioskaGrupoImpactoSuelo", 1f, 0f, false, false);
    }

    public void EfectoParticulasCaidaAgua()
    {
        GameObject efecto = Instantiate(efectoCaidaAgua, posicionEfecto.position, Quaternion.identity);
        efecto.transform.SetParent(null, true);
        efecto.transform.eulerAngles = new Vector3(-90, 0, 0);
        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "SonidoCocheHaCaidoAlAgua1", 1f, 0f, false, false);

        destuirObjeto.enabled = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision == null)
        {
            return;
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("coche") && !destruyendoMatrioska)
        {
            // Takes the car root's forward direction and replaces its height with 0.02 without
            // renormalizing: (0,0,1) becomes (0,0.02,1), a velocity change of (0,0.16,8) at the
            // default force.
            Vector3 direccionPitch = collision.gameObject.transform.root.forward;
            direccionPitch.Normalize();
            direccionPitch = new Vector3(direccionPitch.x, 0.02f, direccionPitch.z);

            transform.SetParent(null, true);
            // The animator is turned off so the Rigidbody force and torque move the doll instead
            // of the walk animation.
            GetComponent<Animator>().enabled = false;
            GetComponent<Rigidbody>().AddForce(direccionPitch*fuerzaImpulso, ForceMode.VelocityChange);
            GetComponent<Rigidbody>().AddRelativeTorque(2000000, 0, 0);
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "Hood Soft Impact5", 1f, 0f, false, false);
            // The flag makes every later car hit do nothing.
            destruyendoMatrioska = true;
            destuirObjeto.enabled = true;
        }
    }
}

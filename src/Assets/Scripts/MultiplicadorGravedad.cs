/*
 * Speeds an object's fall every physics step until its first collision. On that contact it spawns
 * a crush effect at its base, plays a random step sound, shakes nearby cars and enables its
 * DestruirObjeto component. The impacto flag then ends the extra acceleration and makes the impact
 * handling run only once.
 */
using UnityEngine;

public class MultiplicadorGravedad : MonoBehaviour
{

	[SerializeField]
	private float factor = -0.2f;

    [SerializeField]
    private GameObject efectoAplastar;

    [SerializeField]
    private int fuerzaTemblor = 3;

    [SerializeField]
	private float racioZonaAfectada = 80f;

    private bool impacto;

    private Rigidbody rb;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (impacto == false)
        {
			// With factor at -0.2, a rising body loses 0.1 per step (3.0 becomes 2.9) and a
			// falling one loses 0.2 (-1.0 becomes -1.2), so the descent is pulled harder than the
			// ascent.
			if (rb.velocity.y >= 0)
				rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y + factor/2f, rb.velocity.z);
			else
				rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y + factor, rb.velocity.z);
		}
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (impacto == false && collision != null)
        {
            GameObject efecto = Instantiate(efectoAplastar);
            // The effect sits half the object's local Y scale below its position.
            efecto.transform.position = new Vector3(transform.position.x, transform.position.y - transform.localScale.y/2f, transform.position.z);
            
            // Random.Range with int arguments excludes the upper bound, so the suffix is 1, 2 or
            // 3.
            string sonidoAlAzar = "PerroStarWarsPisada0" + Random.Range(1, 4);
            ManagerSonidos.instance.reproduceSonidoEnAudioSource(GetComponent<AudioSource>(), sonidoAlAzar, 1, 0, false, false);
            GameManager.EfectoTemblorEnLosCochesQueTengoCerca(transform.position, racioZonaAfectada, fuerzaTemblor);

            GetComponent<DestruirObjeto>().enabled = true;
            
            impacto = true;
        }
    }

}

/*
 * Makes a hidden figure appear after tiempoAparicion and breaks it apart when Colision is called
 * with a push direction. The first four boomerangs entries are hidden, and every later entry is
 * detached, enlarged and flung along that direction. After that the next lentil object is shown
 * and this one destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LentejaAgujero : MonoBehaviour
{
    [SerializeField]
    private GameObject bumerongo;
    [SerializeField]
    private GameObject[] boomerangs;
    [SerializeField]
    private float tiempoAparicion = 6f;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private GameObject nextLenteja;
    [SerializeField]
    private GameObject efectoAplastar;
    private void Awake()
    {
        // The collider is on from Awake, before the figure appears; Colision turns it off so a hit
        // registers once.
        bumerongo.GetComponent<CapsuleCollider>().enabled = true;
    }
	void Start()
	{
        StartCoroutine(AnimarLenteja());
	}

    IEnumerator AnimarLenteja()
    {
        yield return WaitsForCorutines.dameEspera(tiempoAparicion);

        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "boomerongoSale", 1, 0, false, false);
        bumerongo.GetComponent<Animator>().enabled = true;
        bumerongo.GetComponent<Animator>().SetBool("Aparecer", true);
    }

    public void Colision(Vector3 direccionImpulso)
    {  

        bumerongo.GetComponent<Animator>().enabled = false;
        bumerongo.GetComponent<CapsuleCollider>().enabled = false;
        string sonidoRandom = "PerroStarWarsPisada0" + UnityEngine.Random.Range(1, 4);

        GameObject efecto = Instantiate(efectoAplastar);
        efecto.transform.position = transform.position;

        ManagerSonidos.instance.reproduceSonidoEnAudioSource(audioSource, "Hood Soft Impact5", 1, 0, false, false);
        StartCoroutine(DestruirBoomerangs(direccionImpulso));
    }

    IEnumerator DestruirBoomerangs(Vector3 direccionImpulso)
    {
        // Assumes at least four entries: the first four are hidden, and the rest are treated as
        // loose pieces.
        for (int i = 0; i < 4; i++)
        {
            boomerangs[i].SetActive(false);
        }

        yield return WaitsForCorutines.dameEspera(0.1f);

        for (int i = 4; i < boomerangs.Length; i++)
        {
            // Detaching lets the pieces outlive the Destroy of this object at the end.
            boomerangs[i].transform.SetParent(null);
            boomerangs[i].gameObject.SetActive(true);
            boomerangs[i].transform.localScale *= 1.5f;
            boomerangs[i].GetComponent<Rigidbody>().AddForce(direccionImpulso*40f,ForceMode.VelocityChange);
            boomerangs[i].GetComponent<Rigidbody>().AddRelativeTorque(2000000, 0, 0);
        }
        
        // With tiempoAparicion 6, the next lentil appears about 6.1 seconds after the hit and this
        // object is removed about 13.1 seconds after it.
        yield return WaitsForCorutines.dameEspera(tiempoAparicion);

        if(nextLenteja != null) 
            nextLenteja.transform.gameObject.SetActive(true);

        yield return WaitsForCorutines.dameEspera(tiempoAparicion + 1f);

        Destroy(gameObject);
    }


}

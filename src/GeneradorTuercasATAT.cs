/*
 * Spawns a nut from the asset bundle after each dameEspera(.3f) wait while active and pushes it
 * with an impulse of (0,-1,-12). Each Generar call spawns once and starts a following Generar only
 * while activo is true. Because of that, clearing activo in Desactivar ends the chain at the next
 * spawn even apart from StopCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GeneradorTuercasATAT : MonoBehaviour
{
    private bool activo;
    public GameObject tuerca;
    WaitForSeconds espera = WaitsForCorutines.dameEspera(.3f);
    private Coroutine corutina;

	void Start()
	{

	}

    void Update()
    {

    }
    
    public void Activar()
    {
        activo = true;
        StartCoroutine(Generar());
    }
  

    IEnumerator Generar()
    {
        yield return espera;

        GameObject tuercaGenerada = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "tuerca");
        tuercaGenerada.transform.position = transform.position;
        tuercaGenerada.transform.rotation = Quaternion.identity;
        tuercaGenerada.transform.localPosition = new Vector3(transform.position.x,transform.position.y,transform.position.z);

        tuercaGenerada.GetComponent<Rigidbody>().AddForce(new Vector3(0,-1,-12), ForceMode.Impulse);

        if (activo)
        {
            corutina = StartCoroutine(Generar());
        }


    }

    public void Desactivar()
    {
        activo = false;
        StopCoroutine(corutina);
    }
}

/*
 * On start, finds the scene object named Plataforma, grabs the VehicleController on this object
 * and runs a coroutine that waits one cached 0.1-second delay and then ends.
 */
using UnityEngine;
using System.Collections;
using EVP;

public class BaileDelCoche : MonoBehaviour {

    VehicleController m_vehicle;
    public Transform tPlataforma;

    WaitForSeconds esperaPasito = WaitsForCorutines.dameEspera(0.1f);

    void Start () {
            tPlataforma = GameObject.Find("Plataforma").transform;
        
        m_vehicle = GetComponent<VehicleController>();
        StartCoroutine(PasitoAlantePasitoAtras());
    }

    public void IrAdelante() {
    }

    IEnumerator PasitoAlantePasitoAtras() {
        yield return esperaPasito;
    }
	
	void Update () {
	}
}

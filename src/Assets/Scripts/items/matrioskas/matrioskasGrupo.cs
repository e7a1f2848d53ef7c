/*
 * Once the countdown ends and tiempoEsperaRespawn has passed, activates the matrioskas one at a
 * time in array order, tiempoEntreRespawns apart.
 */
using System.Collections;
using UnityEngine;


public class MatrioskasGrupo : MonoBehaviour
{

    [SerializeField]
    private GameObject[] matrioskas;

    [SerializeField]
    private float tiempoEsperaRespawn = 35f;

    [SerializeField]
    private float tiempoEntreRespawns = 1.5f;

    void Start()
    {
        StartCoroutine(InstanciarMatrioskas());
    }

    IEnumerator InstanciarMatrioskas() {
        do
        {
            yield return null;
        } while (TelevisionManager.instance.cuentaAtrasFinalizada == false);

        yield return WaitsForCorutines.dameEspera(tiempoEsperaRespawn);
        
        int numeroMatrioska = -1;

        do
        {
            // The pre-increment starts at index 0. With three entries it activates 0, 1 and 2,
            // then exits after the wait that follows the last one. An empty array throws here.
            matrioskas[++numeroMatrioska].gameObject.SetActive(true);
            yield return WaitsForCorutines.dameEspera(tiempoEntreRespawns);
        } while(numeroMatrioska < matrioskas.Length - 1);
    }

}

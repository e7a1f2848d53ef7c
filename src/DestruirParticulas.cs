/*
 * Stops the particle system destruirEnSegundos - 1 seconds after Start and destroys the object 3 s
 * later. For example, destruirEnSegundos = 5 stops emission at 4 s and destroys the object at 7 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestruirParticulas : MonoBehaviour
{
    public float destruirEnSegundos;

    ParticleSystem m_ParticleSystem;

    /// <summary>
    /// Replaced in Start once destruirEnSegundos is known.
    /// </summary>
    private WaitForSeconds esperaParaDejaDeEmitir = WaitsForCorutines.dameEspera(1);
    private WaitForSeconds esperaParaDestruir = WaitsForCorutines.dameEspera(1);
    // Use this for initialization
    void Start()
    {
        m_ParticleSystem = GetComponent<ParticleSystem>();
        esperaParaDejaDeEmitir = WaitsForCorutines.dameEspera(destruirEnSegundos - 1);
        esperaParaDestruir = WaitsForCorutines.dameEspera(3);

        StartCoroutine(Destruir());
    }

    private IEnumerator Destruir()
    {
        yield return esperaParaDejaDeEmitir;
        m_ParticleSystem.Stop();
        yield return esperaParaDestruir;
        GameObject.Destroy(gameObject);
    }
}

using UnityEngine;

// Rampa de turbo de puntos: mientras esta abierta, el coche que entra en su trigger sale lanzado por la pista
// (ColisionesCoche.CorrutinaDeTurboDePuntos) desde el waypoint mas cercano a la rampa, que se calcula una vez.
// El master la abre y la cierra por tiempos y RampaPhoton lleva ese estado a los demas jugadores.
public class TriggerRampa : MonoBehaviour
{
    [HideInInspector]
    public int waypointPrimero = -1;

    public RampaPhoton rampaPhoton;
    public Animator animator;
    // Objetos que solo se ven con la rampa abierta
    public GameObject[] objetosRampaAbierta;

    public float tiempoAbierta = 10f;
    public float tiempoCerrada = 10f;

    [HideInInspector]
    public bool abierta;
    float tiempoEnEstado;

    void Start()
    {
        if (!rampaPhoton) rampaPhoton = GetComponentInParent<RampaPhoton>();
        CambiarEstado(false);
    }

    void Update()
    {
        // En los clientes manda RampaPhoton
        if (!PhotonNetwork.isMasterClient) return;

        if (Debugs.kNoActivarRampas || (TelevisionManager.instance && !TelevisionManager.instance.cuentaAtrasFinalizada))
        {
            if (abierta) CerrarRampa();
            return;
        }
        if (Debugs.kActivarRampasSiempre)
        {
            if (!abierta) AbrirRampa();
            return;
        }

        tiempoEnEstado += Time.deltaTime;
        if (abierta && tiempoEnEstado > tiempoAbierta)
        {
            CerrarRampa();
        }
        else if (!abierta && tiempoEnEstado > tiempoCerrada)
        {
            AbrirRampa();
        }
    }

    public void AbrirRampa()
    {
        CambiarEstado(true);
    }

    public void CerrarRampa()
    {
        CambiarEstado(false);
    }

    void CambiarEstado(bool abrir)
    {
        if (abierta != abrir) tiempoEnEstado = 0;
        abierta = abrir;

        if (animator) animator.SetBool("Abierta", abrir);
        if (objetosRampaAbierta != null)
        {
            foreach (GameObject objeto in objetosRampaAbierta)
            {
                if (objeto) objeto.SetActive(abrir);
            }
        }
        if (rampaPhoton && PhotonNetwork.isMasterClient) rampaPhoton.encendidoSegunOwner = abrir;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!abierta) return;

        ColisionesCoche col = other.GetComponentInParent<ColisionesCoche>();
        if (!col || !col.m_cochePhoton || col.m_cochePhoton.estoyEnTurboDePuntos) return;

        // Cada coche lo mueve quien lo controla: el jugador el suyo y el master las IAs
        if (!col.m_cochePhoton.photonView.isMine) return;

        if (col.corrutinaTurboDePuntos != null) col.StopCoroutine(col.corrutinaTurboDePuntos);
        col.corrutinaTurboDePuntos = col.StartCoroutine(col.CorrutinaDeTurboDePuntos(-1, this));
    }
}

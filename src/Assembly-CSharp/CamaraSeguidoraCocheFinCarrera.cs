using UnityEngine;

// Camara del final de carrera: cuando el GameManager da la señal (empezar) se acerca al coche del jugador y lo sigue
// mirandolo; en el podio se queda donde la han puesto, mirando a su objetivo.
public class CamaraSeguidoraCocheFinCarrera : MonoBehaviour
{
    public Transform target;
    public bool empezar;
    public bool acercarse = true;
    public bool enPodio;

    public float distancia = 5f;
    public float altura = 2f;
    public float velocidad = 2f;

    void LateUpdate()
    {
        if (!target) return;

        if (!enPodio && empezar && acercarse)
        {
            Vector3 destino = target.position - target.forward * distancia + Vector3.up * altura;
            transform.position = Vector3.Lerp(transform.position, destino, Time.deltaTime * velocidad);
        }

        if (enPodio || empezar)
        {
            Quaternion mirar = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, mirar, Time.deltaTime * velocidad * 2f);
        }
    }
}

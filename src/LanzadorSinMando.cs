/*
 * Throws a prefab when this object is swung. Update measures how far the object moved each frame
 * and records the fast frames in a short history. Once the motion slows after more than 0.05 s of
 * fast movement, Lanzar spawns the prefab here with an impulse along the oldest recorded
 * displacement.
 */
using System.Collections.Generic;
using UnityEngine;


public class LanzadorSinMando : MonoBehaviour
{
    const float velocidadLanzamiento = 0.03f;
    float tiempoAVelocidadLanzamiento;

    const int anteriores= 5;
    public float velocidadMagnitud;

    public List<Vector3> posAnteriores = new List<Vector3>(anteriores);

    public float multFuerza = 2000f;

    public GameObject platanoPrefab;

    Vector3 velocidadManoDerecha;
    Vector3 posAnteriorMano;

    void Start()
    {
        posAnteriorMano = transform.position;
    }

    void GuardarEnHeap(Vector3 num)
    {
        // Caps the history at six entries: when six are stored, the oldest is dropped before the
        // new one is added.
        if(posAnteriores.Count > anteriores)
        {
            posAnteriores.RemoveAt(0);
            posAnteriores.TrimExcess();
        }
        posAnteriores.Add(num);
    }

    void Update()
    {
        // This is displacement per frame, not per second, so the 0.03 threshold depends on frame
        // rate.
        velocidadManoDerecha = transform.position - posAnteriorMano;
        posAnteriorMano = transform.position;

        velocidadMagnitud = velocidadManoDerecha.magnitude;
        
        if(velocidadMagnitud > velocidadLanzamiento)
        {
            tiempoAVelocidadLanzamiento += Time.deltaTime;
            GuardarEnHeap(velocidadManoDerecha);
            return;
        }
        // Fast time only accumulates while entries are being stored, so the history is never empty
        // when Lanzar reads index 0.
        if (tiempoAVelocidadLanzamiento > 0.05f)
        {
            Lanzar(posAnteriores[0]);
        }       
        tiempoAVelocidadLanzamiento = 0f;
        posAnteriores.Clear();
    }

    void Lanzar(Vector3 direccion)
    {
        GameObject p = AssetsBundlesManager.instance.ObtenerPrefab("dinamicas", "platano");
        p.transform.position = transform.position;
        p.transform.rotation = Quaternion.identity;
        // The impulse scales with the displacement: 0.05 units times 2000 gives a magnitude of
        // 100.
        p.GetComponent<Rigidbody>().AddForce(direccion * multFuerza, ForceMode.Impulse);      
    }
}

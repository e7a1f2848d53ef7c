/*
 * Spins the object about its local eje at velocidad degrees per second, or, with conTiempoParado
 * set, velocidad degrees per frame regardless of time scale.
 */
using UnityEngine;

public class RotarObjeto : MonoBehaviour
{

    public Vector3 eje = Vector3.forward;
    public float velocidad = 40.0f;

    public bool conTiempoParado;

    // Update is called once per frame
    void Update()
    {
        if(!conTiempoParado)
            transform.Rotate(eje * velocidad * Time.deltaTime, Space.Self);
        else
            transform.Rotate(eje * velocidad, Space.Self);
    }
}

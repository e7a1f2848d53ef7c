/*
 * Holds an inspector-chosen renderer kind and a material, which the empty Awake never uses.
 */
using UnityEngine;

public class CambiarMaterialParaPS4 : MonoBehaviour
{
    public enum tipoParaCambiar
    {
        trail,
        renderer,
        meshRenderer,
        trailRenderer
    }

    public tipoParaCambiar tipo;

    public Material materialPS4;

    void Awake()
    {
    }

}

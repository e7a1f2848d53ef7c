using UnityEngine;

// Piloto sentado en el sofa de la escena de eleccion de control: cada uno representa un dispositivo y se ve con sus
// materiales cuando ese dispositivo esta conectado, o con el material apagado cuando no.
public class ScriptSofa : MonoBehaviour
{
    public Material materialDesactivado;

    Renderer[] renderers;
    Material[][] materialesOriginales;

    [HideInInspector]
    public bool disponible = true;

    void Awake()
    {
        GuardarMateriales();
    }

    void GuardarMateriales()
    {
        if (renderers != null) return;

        renderers = GetComponentsInChildren<Renderer>(true);
        materialesOriginales = new Material[renderers.Length][];
        for (int i = 0; i < renderers.Length; i++)
        {
            materialesOriginales[i] = renderers[i].sharedMaterials;
        }
    }

    public void CambiarMaterial(bool dispositivoDisponible)
    {
        GuardarMateriales();
        disponible = dispositivoDisponible;

        for (int i = 0; i < renderers.Length; i++)
        {
            if (!renderers[i]) continue;

            if (disponible || !materialDesactivado)
            {
                renderers[i].sharedMaterials = materialesOriginales[i];
            }
            else
            {
                Material[] apagados = new Material[materialesOriginales[i].Length];
                for (int j = 0; j < apagados.Length; j++) apagados[j] = materialDesactivado;
                renderers[i].sharedMaterials = apagados;
            }
        }
    }
}

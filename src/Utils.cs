using UnityEngine;

// Utilidades generales sobre los objetos de la escena.
public static class Utils
{
    /// <summary>
    /// Pone la capa al objeto y a todos sus hijos, a cualquier profundidad.
    /// </summary>
    public static void SetLayerRecursively(GameObject objeto, int capa)
    {
        if (objeto == null) return;

        objeto.layer = capa;
        foreach (Transform hijo in objeto.transform)
        {
            SetLayerRecursively(hijo.gameObject, capa);
        }
    }
}

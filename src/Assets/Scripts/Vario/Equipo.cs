/*
 * Serializable team entry that holds normal and low-quality pilot materials and a helmet prefab
 * whose children are per-quality helmet variants.
 */
using UnityEngine;

[System.Serializable]
public class Equipo
{
    public Equipos tipoEquipo;
    public Material materialPiloto;
    public Material materialPilotoLOW;
    public GameObject PrefabCasco;

    /// <summary>
    /// calidad is 1-based, so calidad 1 picks child 0. It sets the low or normal material on that
    /// child's renderers by the current quality, changing the prefab's own renderers, then returns
    /// the child.
    /// </summary>
    public GameObject DarCasco(int calidad)
    {
        MeshRenderer[] casco = PrefabCasco.transform.GetChild(calidad - 1).transform.GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < casco.Length; i++)
        {
            if (ManagerCalidad.Instance.calidadActual == ManagerCalidad.Calidades.baja)
            {
                casco[i].sharedMaterial = materialPilotoLOW;
            }
            else
            {
                casco[i].sharedMaterial = materialPiloto;
            }
        }
        return PrefabCasco.transform.GetChild(calidad - 1).gameObject;
    }
}

/*
 * Shows only the child of detalles whose index equals the team's enum value, after hiding every
 * child.
 */
using UnityEngine;

public class PonerDetalleAlVolante : MonoBehaviour
{
    public Transform detalles;
    public void PonerDetalle(Equipos equipo)
    {
        foreach(Transform h in detalles)
        {
            h.gameObject.SetActive(false);
        }

        detalles.GetChild((int)equipo).gameObject.SetActive(true);
    }

}

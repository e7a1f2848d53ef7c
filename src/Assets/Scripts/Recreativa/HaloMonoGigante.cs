/*
 * Trigger zone owned by cocheMio. Any other kart whose root is on the "coche" layer and carries
 * ColisionesCoche gets anti-gravity on entering and loses it on leaving, and karts still inside
 * lose it when this component is disabled. On each kart's first entry, the owner's aim buff is
 * updated with that kart's position and pilot nick.
 */
using System.Collections.Generic;
using UnityEngine;

public class HaloMonoGigante : MonoBehaviour
{

    /// <summary>
    /// Karts currently inside the zone, kept so that OnDisable can switch their anti-gravity off.
    /// </summary>
    List<ColisionesCoche> cochesAfectados = new List<ColisionesCoche>();

    /// <summary>
    /// Karts that have ever entered. Nothing removes from this list, so the aim buff fires at most
    /// once per kart for this component's lifetime.
    /// </summary>
    List<ColisionesCoche> cochesRayito = new List<ColisionesCoche>();


    public CochePhoton cocheMio;

    int layerCoche;
    // Start is called before the first frame update
    void Start()
    {
        layerCoche = LayerMask.NameToLayer("coche");
    }

    private void OnTriggerEnter(Collider other)
    {
        // With no owner assigned, entries are ignored entirely.
        if (!cocheMio)
        {
            return;
        }
        if (other.transform.root.gameObject.layer == layerCoche)
        {


            if (other.transform.root != cocheMio.transform)
            {

                ColisionesCoche c = other.transform.root.GetComponent<ColisionesCoche>();
                if (!c)
                {
                    return;
                }
                if (!cochesAfectados.Contains(c))
                {
                    cochesAfectados.Add(c);
                }
                if (!cochesRayito.Contains(c))
                {
                    cochesRayito.Add(c);
                    if (cocheMio.miConfigKart)
                    {
                        cocheMio.miConfigKart.miColisionesCoche.ActualizarBuffPorPunteria(c.transform.position, true, RadioManager.EventoRadio.Ninguno, cocheMio.miConfigKart.soyJugador, PartidaSync.instance.DameNickPiloto(c.m_cochePhoton.photonView.viewID));
                    }
                }
                c.AplicarAntiGravedad(true, true);
            }
        }
    }
    
    /// <summary>
    /// Unlike entry, exit checks neither cocheMio nor whether the kart is the owner's.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.transform.root.gameObject.layer == layerCoche)
        {
            ColisionesCoche c = other.transform.root.GetComponent<ColisionesCoche>();
            if (!c)
            {
                return;
            }
            if (cochesAfectados.Contains(c))
            {
                cochesAfectados.Remove(c);
            }
            c.AplicarAntiGravedad(false, false);
        }
    }

    private void OnDisable()
    {
        foreach (ColisionesCoche c in cochesAfectados)
        {
            c.AplicarAntiGravedad(false, false);
        }
    }
}

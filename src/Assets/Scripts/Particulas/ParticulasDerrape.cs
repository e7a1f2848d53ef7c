/*
 * Serializable pair that links a ControladorParticulasDerrape particle type to its prefab.
 */
using UnityEngine;

[System.Serializable]
public class ParticulasDerrape
{
    public ControladorParticulasDerrape.TipoParticula tipoParticulaDerrape;
    public GameObject particulaPrefab;
}

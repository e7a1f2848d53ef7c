/*
 * Data asset, made from the Unity asset menu, holding one circuit's scene number and name, display
 * name, image and three difficulty values.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "Nueva ficha de circuito", menuName = "Ficha de Circuito")]
public class FichaCircuito : ScriptableObject
{
    public int numeroDeEscenaEnProyecto;
    public string nombreDeMiEscena;
    public string nombreCircuito;
    public Sprite imagenCircuito;
    public int dificultadEnNormal;
    public int dificultadEnDificil;
    public int dificultadEnProfesional;
}

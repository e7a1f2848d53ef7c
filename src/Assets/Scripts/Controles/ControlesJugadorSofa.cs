using UnityEngine;

/// <summary>
/// State read by other scripts. In the control indices, -1 means no recognised target.
/// </summary>
public class ControlesJugadorSofa : MonoBehaviour
{
	public bool triggerSensorDer,triggerSensorIzq,cambioCamara;
    public int tipoDeControlDer = -1;
	public int tipoDeControlIzq = -1;
	public bool rotacionSeleccionada;
    public int tipoDeRotacion;
    // Puntos desde los que se emite el laser
    public Transform puntoLaserDerecho, puntoLaserIzquierdo;
    public GameObject goPlayer;
    public bool volver;
}

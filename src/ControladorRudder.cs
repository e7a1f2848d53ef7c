/*
 * Copies the 3dRudder axis values into movimientoRudder, dropping the input Y axis. At Start it
 * destroys its own GameObject when no device is connected on its port.
 */
using ns3dRudder;
using UnityEngine;

public class ControladorRudder : ILocomotion
{
    public Vector3 movimientoRudder;
    public override void UpdateAxes(Controller3dRudder controller3dRudder, Vector4 axesWithFactor)
    {
        movimientoRudder.x = axesWithFactor.x;
        movimientoRudder.y = axesWithFactor.z;
        movimientoRudder.z = axesWithFactor.w;
    }
    private void Start()
    {
        if (!(Sdk3dRudder.IsDeviceConnected(GetComponent<Controller3dRudder>().PortNumber)))
        {
            GameObject.Destroy(gameObject);
        }
    }
}

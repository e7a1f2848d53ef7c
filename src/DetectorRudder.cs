/*
 * Reports whether a 3dRudder device is connected. isRudderConnected asks the SDK about the port of
 * the Controller3dRudder on this object, or returns the last stored value if there is none, and
 * UpdateAxes ignores all input.
 */
using UnityEngine;

public class DetectorRudder : ns3dRudder.ILocomotion
{
    public bool rudderConnected;

    Controller3dRudder rudderController;

    public override void UpdateAxes(Controller3dRudder controller3dRudder, Vector4 axesWithFactor)
    {
    }

    // Use this for initialization
    void Start()
    {
        rudderController = GetComponent<Controller3dRudder>();
    }

    public bool isRudderConnected()
    {
        if (rudderController)
        {
            rudderConnected = ns3dRudder.Sdk3dRudder.IsDeviceConnected(rudderController.PortNumber);
        }

        return rudderConnected;
    }
}

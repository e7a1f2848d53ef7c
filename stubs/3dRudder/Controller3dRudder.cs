// Stand-in for the 3dRudder SDK's Controller3dRudder: the rudder on PortNumber is never connected, so each frame it hands zero axes to the ILocomotion components beside it.
using ns3dRudder;
using UnityEngine;

public class Controller3dRudder : MonoBehaviour
{
    public uint PortNumber;

    void Update()
    {
        foreach (var locomotion in GetComponents<ILocomotion>())
            if (locomotion.enabled) locomotion.UpdateAxes(this, Vector4.zero);
    }
}

// Stand-in for the 3dRudder SDK's ILocomotion: the base of components that receive the rudder's axes from Controller3dRudder.
using UnityEngine;

namespace ns3dRudder
{
    public abstract class ILocomotion : MonoBehaviour
    {
        public abstract void UpdateAxes(Controller3dRudder controller3dRudder, Vector4 axesWithFactor);
    }
}

// Stand-in for the 3dRudder SDK's Sdk3dRudder: no 3dRudder is ever connected on any port.
namespace ns3dRudder
{
    public static class Sdk3dRudder
    {
        public static bool IsDeviceConnected(uint portNumber) => false;
    }
}

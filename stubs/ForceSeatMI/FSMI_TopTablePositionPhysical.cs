// Stand-in for MotionSystems' FSMI_TopTablePositionPhysical: the seat top-table pose sent by ForceSeatMI.SendTopTablePosPhy (angles in radians).
using System.Runtime.InteropServices;

namespace MotionSystems
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FSMI_TopTablePositionPhysical
    {
        public byte structSize;
        public uint mask;
        public byte state;
        public float roll;
        public float pitch;
    }
}

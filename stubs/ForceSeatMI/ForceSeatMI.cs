// Stand-in for MotionSystems' ForceSeatMI: the motion-seat interface; its native library is never loaded (no seat), and the commands it is given are recorded.
namespace MotionSystems
{
    public class ForceSeatMI
    {
        public float maxPitchDegrees = 18f;
        public float maxRollDegrees = 18f;

        // Recorded commands (stand-in only).
        public string AppId { get; private set; }
        public bool MotionControlActive { get; private set; }
        public FSMI_TopTablePositionPhysical LastTopTablePosition { get; private set; }
        public int TopTablePositionsSent { get; private set; }

        public bool IsLoaded() => false;

        public bool SetAppID(string appId) { AppId = appId; return IsLoaded(); }
        public bool BeginMotionControl() { MotionControlActive = true; return IsLoaded(); }

        public bool SendTopTablePosPhy(ref FSMI_TopTablePositionPhysical position)
        {
            LastTopTablePosition = position;
            TopTablePositionsSent++;
            return IsLoaded();
        }
    }
}

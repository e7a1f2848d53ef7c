// Stand-in for iRDS's IRDSPlayerSettings: one human player's race settings (car, name, number, grid slot, colours, driving aids, gearbox, controls).
using UnityEngine;
using IRDS.Game;

namespace IRDS
{
    [System.Serializable]
    public class IRDSPlayerSettings
    {
        public string selectedCar = "";
        public string playerName = "Player";
        public string carNumber = "1";
        public int gridPosNumber;
        public bool imACop;
        public Color[] selectedCarColor = new Color[0];
        public bool autoBrake, autoSteering, autoThrottle, pitsAutoPilot;
        public bool automaticGearShifting = true, automaticClutch = true;
        public bool controlDigital = true, startEngineOnStart = true;
        public string preferredCameraView = "";
        public IRDSControlAsigment controlAsigments = new IRDSControlAsigment();
    }
}

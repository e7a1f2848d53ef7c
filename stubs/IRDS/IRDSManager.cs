// Stand-in for iRDS's IRDSManager: the race manager (registry of the race's cars, race mode, main track and sub-tracks).
using System.Collections.Generic;
using UnityEngine;
using IRDS.Game;

namespace IRDS
{
    public class IRDSManager : IRDSMonobehaviorSingleton<IRDSManager>
    {
        public enum RaceModes { Race, Sprint, TimeTrial, LastManStanding, SpeedTrap, CheckPoints, CaptureTheFlag }

        public RaceModes raceModes = RaceModes.Race;
        public bool lastManStandingIsByTime;
        public float lastManStandingCounterTime = 30f;
        public float checkPointStartTime = 50f;
        public IRDSWPManager waypointsManager;
        public List<IRDSWPManager> mainManager = new List<IRDSWPManager>();

        // List<IRDS.AI.IRDSCarControllerAI>: the cars of the race (the car class is the game's, so the list is reached late-bound).
        public dynamic OpponentsVar = IRDSGameTypes.NewList("IRDS.AI.IRDSCarControllerAI", typeof(MonoBehaviour));

        protected override void Awake()
        {
            base.Awake();
            FindTracks();
        }

        public void Initialize()
        {
            OpponentsVar.Clear();
            waypointsManager = null;
            mainManager.Clear();
            FindTracks();
        }

        void FindTracks()
        {
            if (waypointsManager == null)
            {
                waypointsManager = IRDSMonobehaviorSingleton<IRDSWPManager>.Instance;
                if (waypointsManager != null && waypointsManager.subTrack) waypointsManager = null;
            }
            if (mainManager.Count == 0)
                foreach (var wp in FindObjectsOfType<IRDSWPManager>())
                    if (wp.subTrack) mainManager.Add(wp);
        }
    }
}

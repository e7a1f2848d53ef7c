// Stand-in for iRDS's IRDSUtility helpers: the index of the waypoint nearest to a transform.
using System.Collections.Generic;
using UnityEngine;

namespace IRDSUtility
{
    public static class IRDSUtility
    {
        public class LogroALograr { }

        public static int getNearestWayppoint(List<Transform> waypoints, Transform target)
        {
            int best = 0;
            float bestDistance = float.MaxValue;
            if (waypoints == null || target == null) return best;
            Vector3 p = target.position;
            for (int i = 0; i < waypoints.Count; i++)
            {
                if (waypoints[i] == null) continue;
                float d = (waypoints[i].position - p).sqrMagnitude;
                if (d < bestDistance) { bestDistance = d; best = i; }
            }
            return best;
        }
    }
}

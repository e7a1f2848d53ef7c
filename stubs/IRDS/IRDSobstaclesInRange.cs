// Stand-in for iRDS's IRDSobstaclesInRange: the AI's per-step record of one obstacle near the car (where it is, how wide and deep, which side, collision and free space).
using UnityEngine;

namespace IRDS.AI
{
    public struct IRDSobstaclesInRange
    {
        public IRDSObstacle vars;
        public Vector3 obstacleDistance;
        public float distanceWeight, sideWeight, width, depth;
        public bool coll, inFront, inLeft, inRight, freeSpaceOnLeft, freeSpaceOnRight;
        public int obstacleToLeftIndex, obstacleToRightIndex, waypointIndex;
        public float leftMostObstacleDinstance, rightMostObstacleDinstance;
    }
}

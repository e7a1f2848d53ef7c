// Stand-in for iRDS's check point marker: the waypoint (myCheckPointWaypoint, -1 = the nearest one) that a car must pass in check-point races.
using UnityEngine;

namespace IRDS.Game
{
    public class IRDSCheckPoint : MonoBehaviour
    {
        public int myCheckPointWaypoint = -1;
    }
}

// Stand-in for HedgehogTeam's EasyTouch: the touch-gesture manager component (src names the type only).
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class EasyTouch : MonoBehaviour
    {
    }
}

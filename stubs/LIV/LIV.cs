// Stand-in for the LIV SDK's LIV component: mixed-reality capture with no LIV app present; holds the spectator layer mask.
using UnityEngine;

namespace LIV.SDK.Unity
{
    public class LIV : MonoBehaviour
    {
        public LayerMask SpectatorLayerMask = ~0;
    }
}

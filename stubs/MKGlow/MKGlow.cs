// Stand-in for MK Glow's legacy-pipeline MKGlow: the camera bloom component holding its bloom intensity.
using UnityEngine;

namespace MK.Glow.Legacy
{
    public class MKGlow : MonoBehaviour
    {
        public float bloomIntensity = 1f;
    }
}

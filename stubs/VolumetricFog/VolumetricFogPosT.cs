// Stand-in for Volumetric Fog & Mist's VolumetricFogPosT: the companion component that draws the fog after transparent objects.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public class VolumetricFogPosT : MonoBehaviour
    {
    }
}

// Stand-in for Volumetric Fog & Mist's VolumetricFog: the camera fog component holding its profile, preset, sun and SPSR mode.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public enum FOG_PRESET { Clear, Custom }

    public enum SPSR_BEHAVIOUR { AutoDetect, ForcedOn, ForcedOff }

    public class VolumetricFog : MonoBehaviour
    {
        public VolumetricFogProfile profile;
        public FOG_PRESET preset = FOG_PRESET.Clear;
        public GameObject sun;
        public SPSR_BEHAVIOUR _spsrBehaviour = SPSR_BEHAVIOUR.AutoDetect;
    }
}

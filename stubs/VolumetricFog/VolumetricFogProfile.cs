// Stand-in for Volumetric Fog & Mist's VolumetricFogProfile: a fog settings asset assigned to VolumetricFog.profile.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public class VolumetricFogProfile : ScriptableObject
    {
    }
}

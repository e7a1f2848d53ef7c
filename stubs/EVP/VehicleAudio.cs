// Stand-in for EVP's VehicleAudio: the vehicle's sound setup; holds the engine-extras audio sources (the turbo) that the game sets up and plays.
using System;
using UnityEngine;

namespace EVP
{
    public class VehicleAudio : MonoBehaviour
    {
        [Serializable]
        public class EngineExtras
        {
            public AudioSource turboAudioSource;
        }

        public EngineExtras engineExtras = new EngineExtras();
    }
}

// Stand-in for EVP's Wheel: one wheel of a vehicle as set up on the VehicleController (collider, visual transforms, role).
using System;
using UnityEngine;

namespace EVP
{
    [Serializable]
    public class Wheel
    {
        public WheelCollider wheelCollider;
        public Transform wheelTransform;
        public Transform caliperTransform;
        public bool steer;
        public bool drive;
        public bool brake;
        public bool handbrake;
    }
}

// Stand-in for EVP's GroundMaterial: how a surface (identified by its PhysicMaterial) grips and drags the tyres, and whether it is hard or soft.
using System;
using UnityEngine;

namespace EVP
{
    [Serializable]
    public class GroundMaterial
    {
        public enum SurfaceType { Hard, Soft }

        public PhysicMaterial physicMaterial;
        public float grip = 1.0f;
        public float drag;
        public SurfaceType surfaceType = SurfaceType.Hard;
    }
}

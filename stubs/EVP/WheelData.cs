// Stand-in for EVP's WheelData: the per-wheel state the VehicleController fills and reads each physics step.
using UnityEngine;

namespace EVP
{
    public class WheelData
    {
        public Wheel wheel;
        public WheelCollider collider;
        public Transform transform;

        public float forceDistance;
        public float steerAngle;
        public float positionRatio;
        public bool isWheelChildOfCaliper;

        public bool grounded;
        public WheelHit hit;
        public GroundMaterial groundMaterial;
        public PhysicMaterial lastPhysicMaterial;
        public float suspensionCompression;
        public float downforce;
        public float downforceRatio;

        public Vector3 origin;
        public Vector3 velocity;
        public Vector2 localVelocity;
        public Vector2 localRigForce;

        public bool isBraking;
        public float finalInput;
        public Vector2 tireSlip;
        public Vector2 tireForce;
        public Vector2 rawTireForce;
        public Vector2 dragForce;
        public float combinedTireSlip;

        public float angularVelocity;
        public float angularPosition;

        public RaycastHit rayHit;
    }
}

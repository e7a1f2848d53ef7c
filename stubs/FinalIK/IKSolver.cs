// Stand-in for FinalIK's solvers (IKSolver, IKSolverTrigonometric, IKSolverLimb): goal position/rotation taken from the target, and the weights.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolver
    {
        public Vector3 IKPosition;
        public float IKPositionWeight = 1f;

        public float GetIKPositionWeight() => IKPositionWeight;
        public void SetIKPositionWeight(float weight) => IKPositionWeight = Mathf.Clamp(weight, 0f, 1f);
        public virtual void Update() { }
    }

    [Serializable]
    public class IKSolverTrigonometric : IKSolver
    {
        public Transform target;
        public float IKRotationWeight = 1f;
        public Quaternion IKRotation = Quaternion.identity;
        public Vector3 bendNormal = Vector3.right;

        public override void Update()
        {
            if (target == null) return;
            IKPosition = target.position;
            IKRotation = target.rotation;
        }
    }

    [Serializable]
    public class IKSolverLimb : IKSolverTrigonometric
    {
    }
}

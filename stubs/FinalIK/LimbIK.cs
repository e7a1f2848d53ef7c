// Stand-in for FinalIK's LimbIK: the three-bone limb IK component; each LateUpdate its solver takes the target's pose as the IK goal.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class LimbIK : MonoBehaviour
    {
        public IKSolverLimb solver = new IKSolverLimb();

        void LateUpdate() => solver.Update();
    }
}

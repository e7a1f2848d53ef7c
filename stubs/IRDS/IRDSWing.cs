// Stand-in for iRDS's IRDSWing: a wing of the car that pushes it down in proportion to the square of the speed.
using UnityEngine;

namespace IRDS.AI
{
    public class IRDSWing : MonoBehaviour
    {
        public float liftCoefficient = -1f;
        public float area = 0.5f;
        public float airDensity = 1.225f;

        Rigidbody body;

        public float GetDownforceCoefficient() => 0.5f * airDensity * area * Mathf.Abs(liftCoefficient);

        void Awake()
        {
            body = GetComponentInParent<Rigidbody>();
        }

        void FixedUpdate()
        {
            if (body == null) return;
            float v = Vector3.Dot(body.velocity, transform.forward);
            body.AddForceAtPosition(transform.up * (0.5f * airDensity * area * liftCoefficient * v * v), transform.position);
        }
    }
}

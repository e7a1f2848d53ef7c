// Stand-in for iRDS's IRDSAerodynamicResistance: the car's drag coefficients along its axes (x side, y up, z forward), applied to its body as a force against the velocity squared.
using UnityEngine;

namespace IRDS.AI
{
    public class IRDSAerodynamicResistance : MonoBehaviour
    {
        public Vector3 coefficients = new Vector3(1.5f, 1.5f, 0.3f);

        Rigidbody body;

        void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            if (body == null) return;
            Vector3 v = transform.InverseTransformDirection(body.velocity);
            Vector3 drag = -new Vector3(coefficients.x * v.x * Mathf.Abs(v.x), coefficients.y * v.y * Mathf.Abs(v.y), coefficients.z * v.z * Mathf.Abs(v.z));
            body.AddForce(transform.TransformDirection(drag));
        }
    }
}

// Stand-in for Unity's WheelCollider (+ WheelHit, JointSpring, WheelFrictionCurve): a ray-cast wheel with a spring-damper suspension and plain tyre grip.
using System;

namespace UnityEngine
{
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct WheelFrictionCurve
    {
        public float extremumValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 forwardDir { get; set; }
        public Vector3 sidewaysDir { get; set; }
        public float force { get; set; }
    }

    public class WheelCollider : Collider
    {
        WheelHit m_Hit;
        bool m_Grounded;

        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public JointSpring suspensionSpring { get; set; } = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
        public float forceAppPointDistance { get; set; }
        public float mass { get; set; } = 20f;
        public float wheelDampingRate { get; set; } = 0.25f;
        public float motorTorque { get; set; }
        public float steerAngle { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { extremumValue = 1f, stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { extremumValue = 1f, stiffness = 1f };

        // The body's mass shared among its enabled wheels.
        public float sprungMass
        {
            get
            {
                var rb = attachedRigidbody;
                if (rb == null) return 0f;
                int n = 0;
                foreach (var w in rb.GetComponentsInChildren<WheelCollider>())
                    if (w.enabled && w.attachedRigidbody == rb) n++;
                return rb.mass / Math.Max(n, 1);
            }
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = m_Hit;
            return m_Grounded && enabled;
        }

        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }

        internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = new Vector3(2f * radius, 2f * radius, 2f * radius); }

        // One fixed step: cast down the suspension, push the body up with the spring-damper force and apply drive and grip at the contact.
        internal void Simulate(float dt, Collider[] colliders)
        {
            var rb = attachedRigidbody;
            var t = transform;
            var up = t.up;
            var origin = t.TransformPoint(center);
            float reach = suspensionDistance + radius;
            if (!StandIn.PhysicsWorld.WheelCast(this, rb, origin, -up, reach, colliders, out var ray))
            {
                m_Grounded = false;
                m_Hit = default;
                return;
            }
            float travel = Math.Min(Math.Max(ray.distance - radius, 0f), suspensionDistance);
            float compression = suspensionDistance - travel;
            var pointVelocity = rb != null ? rb.GetPointVelocity(ray.point) : Vector3.zero;
            var otherBody = ray.collider.attachedRigidbody;
            if (otherBody != null) pointVelocity -= otherBody.GetPointVelocity(ray.point);
            float compressionSpeed = -Vector3.Dot(pointVelocity, ray.normal); // the suspension closes as fast as the body nears the ground
            var spring = suspensionSpring;
            float share = sprungMass;
            float force = Math.Max(0f, share * Physics.gravity.magnitude + spring.spring * (compression - spring.targetPosition * suspensionDistance) + spring.damper * compressionSpeed);

            var normal = ray.normal;
            var steered = Quaternion.AngleAxis(steerAngle, up) * t.forward;
            var forward = (steered - normal * Vector3.Dot(steered, normal)).normalized;
            var sideways = Vector3.Cross(normal, forward);
            var appPoint = ray.point + up * forceAppPointDistance;
            float vSideways = Vector3.Dot(pointVelocity, sideways);

            float maxForward = force * forwardFriction.extremumValue * forwardFriction.stiffness;
            float maxSideways = force * sidewaysFriction.extremumValue * sidewaysFriction.stiffness;
            float drive = Math.Clamp(radius > 0f ? motorTorque / radius : 0f, -maxForward, maxForward);
            float grip = Math.Clamp(-vSideways * share / dt, -maxSideways, maxSideways);

            m_Grounded = true;
            m_Hit = new WheelHit
            {
                collider = ray.collider, point = ray.point, normal = normal, forwardDir = forward, sidewaysDir = sideways,
                force = force
            };
            if (rb == null) return;
            rb.AddForceAtPosition(up * force + forward * drive + sideways * grip, appPoint);
            if (otherBody != null) otherBody.AddForceAtPosition(-(up * force + forward * drive + sideways * grip), ray.point);
        }
    }
}

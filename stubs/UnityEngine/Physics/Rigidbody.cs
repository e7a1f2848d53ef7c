// Stand-in for Unity's Rigidbody: integrates velocity, forces, torques, gravity and drag in the fixed step, honouring constraints.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        Vector3 m_Force, m_Acceleration, m_VelocityChange, m_Torque, m_AngularAcceleration, m_AngularVelocityChange;
        float m_Mass = 1f;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 1e-7f); }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; } = Vector3.zero;
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Force += force; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_VelocityChange += force / m_Mass; break;
                default: m_VelocityChange += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

        // Torque modes mirror the force modes; Force/Impulse are divided by the inertia about each body axis.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Torque += torque; break;
                case ForceMode.Acceleration: m_AngularAcceleration += torque; break;
                case ForceMode.Impulse: m_AngularVelocityChange += ApplyInverseInertia(torque); break;
                default: m_AngularVelocityChange += torque; break;
            }
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var center = worldCenterOfMass;
            var origin = explosionPosition - Vector3.up * upwardsModifier;
            var offset = center - origin;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            var dir = distance > 1e-6f ? offset / distance : Vector3.up;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        // Diagonal inertia of a solid box the size of the body's colliders (unit box when it has none), about the body axes.
        Vector3 ApplyInverseInertia(Vector3 worldTorque)
        {
            var size = Vector3.zero;
            bool any = false;
            var inv = Quaternion.Inverse(transform.rotation);
            foreach (var c in GetComponentsInChildren<Collider>())
            {
                if (c is WheelCollider || c.attachedRigidbody != this) continue;
                var b = c.bounds;
                var s = inv * b.size;
                size = Vector3.Max(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
                any = true;
            }
            if (!any) size = Vector3.one;
            float k = m_Mass / 12f;
            var inertia = new Vector3(k * (size.y * size.y + size.z * size.z), k * (size.x * size.x + size.z * size.z), k * (size.x * size.x + size.y * size.y));
            var local = inv * worldTorque;
            local = new Vector3(local.x / Math.Max(inertia.x, 1e-6f), local.y / Math.Max(inertia.y, 1e-6f), local.z / Math.Max(inertia.z, 1e-6f));
            return transform.rotation * local;
        }

        internal void IntegrateVelocity(float dt, Vector3 gravity)
        {
            if (isKinematic) { ClearAccumulators(); return; }
            var v = velocity + (m_Force / m_Mass + m_Acceleration) * dt + m_VelocityChange;
            if (useGravity) v += gravity * dt;
            v *= 1f / (1f + drag * dt);
            var w = angularVelocity + m_AngularAcceleration * dt + m_AngularVelocityChange;
            if (m_Torque.sqrMagnitude > 0f) w += ApplyInverseInertia(m_Torque) * dt;
            w *= 1f / (1f + angularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            ClearAccumulators();
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            velocity = v;
            angularVelocity = w;
        }

        internal void IntegratePosition(float dt)
        {
            if (isKinematic) return;
            var t = transform;
            var v = velocity;
            if (v.sqrMagnitude > 0f) t.position += v * dt;
            var w = angularVelocity;
            float speed = w.magnitude;
            if (speed > 1e-9f)
            {
                // Rotate about the centre of mass so a spinning body keeps its centre in place.
                var com = worldCenterOfMass;
                var q = Quaternion.AngleAxis(speed * dt * (180f / (float)Math.PI), w / speed);
                t.rotation = q * t.rotation;
                t.position += com - worldCenterOfMass;
            }
        }

        void ClearAccumulators()
        {
            m_Force = m_Acceleration = m_VelocityChange = m_Torque = m_AngularAcceleration = m_AngularVelocityChange = Vector3.zero;
        }
    }
}

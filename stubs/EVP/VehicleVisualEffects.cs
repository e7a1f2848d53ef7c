// Stand-in for EVP's VehicleVisualEffects: turns the steering-wheel transform about its local Z by the vehicle's steer input times degreesOfRotation.
using UnityEngine;

namespace EVP
{
    public class VehicleVisualEffects : MonoBehaviour
    {
        public Transform steeringWheel;
        public float degreesOfRotation;

        VehicleLink m_vehicle;
        Transform m_wheel;
        Quaternion m_wheelRotation;

        void OnEnable()
        {
            m_vehicle = VehicleLink.Find(this);
        }

        void Update()
        {
            if (m_vehicle == null || !m_vehicle.alive) m_vehicle = VehicleLink.Find(this);

            // A newly assigned wheel keeps its current pose as the centred one.
            if (!ReferenceEquals(steeringWheel, m_wheel))
            {
                m_wheel = steeringWheel;
                if (m_wheel != null) m_wheelRotation = m_wheel.localRotation;
            }

            if (m_wheel == null || m_vehicle == null) return;
            var angle = -m_vehicle.steerInput * degreesOfRotation;
            m_wheel.localRotation = m_wheelRotation * Quaternion.AngleAxis(angle, Vector3.forward);
        }
    }
}

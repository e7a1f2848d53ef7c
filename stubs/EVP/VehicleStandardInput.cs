// Stand-in for EVP's VehicleStandardInput: each frame feeds the Input axes Horizontal/Vertical and the Jump button into the vehicle's steer, throttle/brake and handbrake.
using UnityEngine;

namespace EVP
{
    public class VehicleStandardInput : MonoBehaviour
    {
        VehicleLink m_vehicle;

        void OnEnable()
        {
            m_vehicle = VehicleLink.Find(this);
        }

        void Update()
        {
            if (m_vehicle == null || !m_vehicle.alive)
            {
                m_vehicle = VehicleLink.Find(this);
                if (m_vehicle == null) return;
            }

            var steer = Mathf.Clamp(Input.GetAxis("Horizontal"), -1.0f, 1.0f);
            var forward = Mathf.Clamp(Input.GetAxis("Vertical"), -1.0f, 1.0f);
            var handbrake = Input.GetButton("Jump") || Input.GetKey(KeyCode.Space) ? 1.0f : 0.0f;

            // Backwards input brakes while moving forward and reverses once (nearly) stopped.
            float throttle, brake;
            if (forward >= 0.0f || m_vehicle.speed <= 0.1f)
            {
                throttle = forward;
                brake = 0.0f;
            }
            else
            {
                throttle = 0.0f;
                brake = -forward;
            }

            m_vehicle.steerInput = steer;
            m_vehicle.throttleInput = throttle;
            m_vehicle.brakeInput = brake;
            m_vehicle.handbrakeInput = handbrake;
        }
    }
}

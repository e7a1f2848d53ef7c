// Stand-in for EVP's RigidbodyPause: while pause is set the rigidbody is held kinematic with its velocities stored; clearing pause restores them.
using UnityEngine;

namespace EVP
{
    public class RigidbodyPause : MonoBehaviour
    {
        public bool pause;

        Rigidbody m_rigidbody;
        bool m_paused;
        bool m_wasKinematic;
        Vector3 m_velocity;
        Vector3 m_angularVelocity;

        void OnEnable()
        {
            m_rigidbody = GetComponent<Rigidbody>();
        }

        void FixedUpdate() => Apply();
        void Update() => Apply();

        void OnDisable()
        {
            if (m_paused) Resume();
        }

        void Apply()
        {
            if (m_rigidbody == null) m_rigidbody = GetComponent<Rigidbody>();
            if (m_rigidbody == null || pause == m_paused) return;
            if (pause) Pause();
            else Resume();
        }

        void Pause()
        {
            m_velocity = m_rigidbody.velocity;
            m_angularVelocity = m_rigidbody.angularVelocity;
            m_wasKinematic = m_rigidbody.isKinematic;
            m_rigidbody.isKinematic = true;
            m_paused = true;
        }

        void Resume()
        {
            m_paused = false;
            if (m_rigidbody == null) return;
            m_rigidbody.isKinematic = m_wasKinematic;
            if (!m_wasKinematic)
            {
                m_rigidbody.velocity = m_velocity;
                m_rigidbody.angularVelocity = m_angularVelocity;
            }
        }
    }
}

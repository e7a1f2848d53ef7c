// Stand-in helper for EVP's components: reaches the game's own EVP.VehicleController (compiled outside this assembly) on the same object by its fields.
using System;
using System.Reflection;
using UnityEngine;

namespace EVP
{
    internal sealed class VehicleLink
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public;
        readonly Component m_vehicle;
        readonly FieldInfo m_steer, m_throttle, m_brake, m_handbrake;
        readonly PropertyInfo m_speed;

        VehicleLink(Component vehicle)
        {
            m_vehicle = vehicle;
            var t = vehicle.GetType();
            m_steer = t.GetField("steerInput", Flags);
            m_throttle = t.GetField("throttleInput", Flags);
            m_brake = t.GetField("brakeInput", Flags);
            m_handbrake = t.GetField("handbrakeInput", Flags);
            m_speed = t.GetProperty("speed", Flags);
        }

        public static VehicleLink Find(Component owner)
        {
            var vehicle = owner.GetComponent("EVP.VehicleController");
            return vehicle != null ? new VehicleLink(vehicle) : null;
        }

        public bool alive => m_vehicle != null;
        public float steerInput { get => Get(m_steer); set => Set(m_steer, value); }
        public float throttleInput { get => Get(m_throttle); set => Set(m_throttle, value); }
        public float brakeInput { get => Get(m_brake); set => Set(m_brake, value); }
        public float handbrakeInput { get => Get(m_handbrake); set => Set(m_handbrake, value); }
        public float speed => m_speed != null ? Convert.ToSingle(m_speed.GetValue(m_vehicle)) : 0.0f;

        float Get(FieldInfo f) => f != null ? Convert.ToSingle(f.GetValue(m_vehicle)) : 0.0f;
        void Set(FieldInfo f, float value) { if (f != null) f.SetValue(m_vehicle, value); }
    }
}

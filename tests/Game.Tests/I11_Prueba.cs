using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Tests
{
    // I11 tests: Config's statics and the platform singletons put back after each test.
    public abstract class I11_Prueba : PruebaMotor, IDisposable
    {
        readonly Dictionary<FieldInfo, object> configAntes = new Dictionary<FieldInfo, object>();

        protected I11_Prueba()
        {
            foreach (var f in typeof(Config).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                if (!f.IsLiteral && !f.IsInitOnly) configAntes[f] = f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null);
            LogrosRecords.instance = null;
        }

        public new void Dispose()
        {
            base.Dispose();
            foreach (var kv in configAntes) kv.Key.SetValue(null, kv.Value);
            LogrosRecords.instance = null;
            UnityEngine.Time.timeScale = 1f;
            StandIn.GameServer.Stop();
            StandIn.GameServer.Reset();
        }

        // What a device raises on its own (a headset put on or taken off): the event's subscribers are called.
        protected static void Lanzar(object origen, Type tipo, string evento)
        {
            var f = tipo.GetField(evento, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            ((Delegate)f.GetValue(f.IsStatic ? null : origen))?.DynamicInvoke();
        }
    }
}

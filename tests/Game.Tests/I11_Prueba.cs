using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Tests
{
    // I11 tests: the platform singletons and the game server put back after each test.
    public abstract class I11_Prueba : PruebaMotor, IDisposable
    {
        protected I11_Prueba()
        {
            LogrosRecords.instance = null;
        }

        public new void Dispose()
        {
            base.Dispose();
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

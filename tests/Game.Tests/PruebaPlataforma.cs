using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Tests
{
    // The platform singletons and the game server put back after each test.
    public abstract class PruebaPlataforma : PruebaMotor, IDisposable
    {
        protected PruebaPlataforma()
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

        // A player rig as its prefab holds it: the player component, then the head camera under it, then awake.
        internal static T Jugador<T>(string nombre) where T : PlayerGenerico
        {
            var go = new UnityEngine.GameObject(nombre);
            go.SetActive(false);
            var p = go.AddComponent<T>();
            var cabeza = new UnityEngine.GameObject("Camera (head)");
            cabeza.transform.SetParent(go.transform);
            cabeza.AddComponent<UnityEngine.Camera>();
            cabeza.AddComponent<UnityEngine.FlareLayer>();
            p.tCabeza = cabeza.transform;
            go.SetActive(true);
            return p;
        }

        // What a device raises on its own (a headset put on or taken off): the event's subscribers are called.
        protected static void Lanzar(object origen, Type tipo, string evento)
        {
            var f = tipo.GetField(evento, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
            ((Delegate)f.GetValue(f.IsStatic ? null : origen))?.DynamicInvoke();
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts from an empty scene at time 0, with its own saved-data folder and the language read from it; the game's static settings
    // (Config, Debugs, their arrays' contents too) come back as they were after it.
    public abstract class PruebaMotor : IDisposable
    {
        protected readonly string carpetaDatos = Path.Combine(Path.GetTempPath(), "kart-tests-" + Guid.NewGuid().ToString("N"));
        readonly List<(FieldInfo campo, object valor)> estaticos = new List<(FieldInfo, object)>();

        protected PruebaMotor()
        {
            Engine.Reset();
            Engine.SetPersistentDataPath(carpetaDatos);
            EscenaMenu.IdiomaNuevo();
            foreach (var t in new[] { typeof(Config), typeof(Debugs) })
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly) estaticos.Add((f, Copia(f.GetValue(null))));
        }

        public void Dispose()
        {
            Engine.Reset();
            foreach (var (campo, valor) in estaticos) campo.SetValue(null, Copia(valor));
            if (Directory.Exists(carpetaDatos)) Directory.Delete(carpetaDatos, true);
        }

        static object Copia(object v)
        {
            if (!(v is Array a)) return v;
            var c = (Array)a.Clone();
            for (int i = 0; i < c.Length; i++) if (c.GetValue(i) is Array h) c.SetValue(h.Clone(), i);
            return c;
        }

        // What a scene file would set on a component: a field by name, whatever its access.
        protected static void Poner(object destino, string campo, object valor)
        {
            var t = destino.GetType();
            FieldInfo f = null;
            for (; f == null && t != null; t = t.BaseType)
                f = t.GetField(campo, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            f.SetValue(destino, valor);
        }

        protected static T Leer<T>(object origen, string campo)
        {
            var t = origen.GetType();
            FieldInfo f = null;
            for (; f == null && t != null; t = t.BaseType)
                f = t.GetField(campo, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            return (T)f.GetValue(origen);
        }

        protected static T Crear<T>(string nombre = null) where T : Component
            => new GameObject(nombre ?? typeof(T).Name).AddComponent<T>();
    }
}

using System;
using System.IO;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts from an empty scene at time 0, with its own saved-data folder.
    public abstract class PruebaMotor : IDisposable
    {
        protected readonly string carpetaDatos = Path.Combine(Path.GetTempPath(), "kart-tests-" + Guid.NewGuid().ToString("N"));

        protected PruebaMotor()
        {
            Engine.Reset();
            Engine.SetPersistentDataPath(carpetaDatos);
        }

        public void Dispose()
        {
            Engine.Reset();
            if (Directory.Exists(carpetaDatos)) Directory.Delete(carpetaDatos, true);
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

using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    // Base of the I5 tests: puts back the static settings (Config, Debugs, their arrays' contents too) that the start-up code changes.
    public abstract class I5_Prueba : PruebaMotor, IDisposable
    {
        readonly List<(FieldInfo campo, object valor)> estaticos = new List<(FieldInfo, object)>();

        protected I5_Prueba()
        {
            foreach (var t in new[] { typeof(Config), typeof(Debugs) })
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly) estaticos.Add((f, f.GetValue(null) is Array a ? a.Clone() : f.GetValue(null)));
            LogrosRecords.instance = null; // a platform manager of an earlier test is gone with its scene
        }

        void IDisposable.Dispose()
        {
            foreach (var (campo, valor) in estaticos) campo.SetValue(null, valor is Array a ? a.Clone() : valor);
            Dispose();
        }

        // What the run prints to the console while the action runs.
        protected static string Salida(Action accion)
        {
            var antes = Console.Out;
            var texto = new System.IO.StringWriter();
            Console.SetOut(texto);
            try { accion(); }
            finally { Console.SetOut(antes); }
            return texto.ToString();
        }

        // A scene object: its fields set as the scene gives them, then awake.
        protected static T Escena<T>(Action<T> antes = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            antes?.Invoke(c);
            Engine.FillPlaceholders(c);
            go.SetActive(true);
            return c;
        }
    }
}

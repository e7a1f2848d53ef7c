using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    // Base of the start tests: no platform manager left from an earlier test; what the run prints; scene objects.
    public abstract class PruebaArranque : PruebaMotor
    {
        protected PruebaArranque()
        {
            LogrosRecords.instance = null; // a platform manager of an earlier test is gone with its scene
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

// Stand-in for Rewired's controllers: Controller, Keyboard, Mouse and Joystick read the engine stand-in's keys, mouse buttons and named joystick axes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }

    public abstract class Controller
    {
        internal Controller(int id, string name, ControllerType type) { this.id = id; this.name = name; this.type = type; }

        public int id { get; }
        public string name { get; }
        public ControllerType type { get; }

        internal abstract IEnumerable<int> Elements { get; }
        internal abstract bool IsAxis(int element);
        internal abstract string ElementName(int element);
        internal abstract float ElementValue(int element, bool previous);

        // The first element that became active since the previous frame (a press, or an axis pushed past half way).
        internal bool PollNew(out int element, out float value)
        {
            foreach (int e in Elements)
            {
                float now = ElementValue(e, false), before = ElementValue(e, true);
                if (Math.Abs(now) >= 0.5f && Math.Abs(before) < 0.5f) { element = e; value = now; return true; }
            }
            element = -1; value = 0f;
            return false;
        }

        // A key's state now, or in the previous frame, from the engine's key edges.
        internal static float KeyValue(KeyCode key, bool previous)
        {
            bool held = previous ? (Input.GetKey(key) && !Input.GetKeyDown(key)) || Input.GetKeyUp(key) : Input.GetKey(key);
            return held ? 1f : 0f;
        }
    }

    public sealed class Keyboard : Controller
    {
        static readonly SortedSet<int> keys = BuildKeys();
        internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { }

        static SortedSet<int> BuildKeys()
        {
            var set = new SortedSet<int>();
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (k > KeyCode.None && k < KeyCode.Mouse0) set.Add((int)k);
            return set;
        }

        internal override IEnumerable<int> Elements => keys;
        internal override bool IsAxis(int element) => false;
        internal override string ElementName(int element) => keys.Contains(element) ? DefaultMap.KeyName((KeyCode)element) : string.Empty;
        internal override float ElementValue(int element, bool previous) => keys.Contains(element) ? KeyValue((KeyCode)element, previous) : 0f;
    }

    public sealed class Mouse : Controller
    {
        static readonly int[] buttons = { 0, 1, 2, 3, 4, 5, 6 };
        static readonly string[] names = { "Left Mouse Button", "Right Mouse Button", "Mouse Button 3", "Mouse Button 4", "Mouse Button 5", "Mouse Button 6", "Mouse Button 7" };
        internal Mouse() : base(0, "Mouse", ControllerType.Mouse) { }

        internal override IEnumerable<int> Elements => buttons;
        internal override bool IsAxis(int element) => false;
        internal override string ElementName(int element) => element >= 0 && element < names.Length ? names[element] : string.Empty;
        internal override float ElementValue(int element, bool previous) => element >= 0 && element < buttons.Length ? KeyValue(KeyCode.Mouse0 + element, previous) : 0f;
    }

    // Joystick id = its slot in Input.GetJoystickNames(); it reads the axes "<axis>_J<id+1>" and the keys Joystick<id+1>Button<b>
    // (the first joystick also answers to the any-joystick JoystickButton<b>). Vibration commands are held per motor.
    public sealed class Joystick : Controller
    {
        static readonly int[] elements = BuildElements();
        readonly float[] motorLevels = new float[2];
        readonly double[] motorUntil = new double[2];

        internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick) { }

        static int[] BuildElements()
        {
            var r = new int[DefaultMap.JoystickElements.Length];
            for (int i = 0; i < r.Length; i++) r[i] = i;
            return r;
        }

        internal override IEnumerable<int> Elements => elements;
        internal override bool IsAxis(int element) => element >= 0 && element < elements.Length && DefaultMap.JoystickElements[element].axis != null;
        internal override string ElementName(int element) => element >= 0 && element < elements.Length ? DefaultMap.JoystickElements[element].name : string.Empty;
        internal string AxisName(int element) => DefaultMap.JoystickElements[element].axis + "_J" + (id + 1);

        internal override float ElementValue(int element, bool previous)
        {
            if (element < 0 || element >= elements.Length) return 0f;
            var e = DefaultMap.JoystickElements[element];
            if (e.axis != null) return Mathf.Clamp(ReInput.AxisValue(AxisName(element), previous), -1f, 1f);
            float v = id < 8 ? KeyValue((KeyCode)((int)KeyCode.Joystick1Button0 + 20 * id + e.button), previous) : 0f;
            if (v == 0f && id == 0) v = KeyValue((KeyCode)((int)KeyCode.JoystickButton0 + e.button), previous);
            return v;
        }

        public float GetVibration(int motorIndex)
        {
            if (motorIndex < 0 || motorIndex >= motorLevels.Length) return 0f;
            return Time.realtimeSinceStartupAsDouble < motorUntil[motorIndex] ? motorLevels[motorIndex] : 0f;
        }

        // duration 0 = until changed.
        internal void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= motorLevels.Length) return;
            motorLevels[motorIndex] = Mathf.Clamp01(motorLevel);
            motorUntil[motorIndex] = duration > 0f ? Time.realtimeSinceStartupAsDouble + duration : double.PositiveInfinity;
        }
    }

    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name; this.controllerId = controllerId; this.controllerType = controllerType;
        }
        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
    }

    // Only named by the game (its remap screen keeps one per calibration entry); joysticks of the stand-in need no calibration.
    public sealed class CalibrationMap
    {
        internal CalibrationMap() { }
    }
}

// Stand-in for Unity's legacy Input, Touch and TouchPhase: reads a device state set by StandIn.Engine's controls; with nothing set nothing is pressed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), oneFrame = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Dictionary<string, KeyCode> keyNames;
        static string[] joystickNames = new string[0];
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; }

        public static bool GetKey(KeyCode key) => Has(held, key);
        public static bool GetKeyDown(KeyCode key) => Has(down, key);
        public static bool GetKeyUp(KeyCode key) => Has(up, key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));

        public static bool GetButton(string buttonName) => buttonsHeld.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => buttonsUp.Contains(buttonName);

        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out float v)) return v;
            if (axisName == "Horizontal") return KeyAxis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return KeyAxis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
            return 0f;
        }
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static bool anyKey => held.Count > 0 || buttonsHeld.Count > 0;
        public static bool anyKeyDown => down.Count > 0 || buttonsDown.Count > 0;

        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();

        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Length) throw new ArgumentException("Index out of bounds.");
            return touchList[index];
        }

        static float KeyAxis(KeyCode pos1, KeyCode pos2, KeyCode neg1, KeyCode neg2)
            => (GetKey(pos1) || GetKey(pos2) ? 1f : 0f) - (GetKey(neg1) || GetKey(neg2) ? 1f : 0f);

        // JoystickButtonN answers for the same button on any joystick.
        static bool Has(HashSet<KeyCode> set, KeyCode key)
        {
            if (set.Contains(key)) return true;
            int v = (int)key;
            if (v >= (int)KeyCode.JoystickButton0 && v <= (int)KeyCode.JoystickButton19)
                for (int j = 1; j <= 8; j++) if (set.Contains((KeyCode)(v + 20 * j))) return true;
            return false;
        }

        static KeyCode KeyFromName(string name)
        {
            if (keyNames == null)
            {
                var map = new Dictionary<string, KeyCode>();
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) { string n = KeyName(k); if (n != null) map.TryAdd(n, k); }
                keyNames = map;
            }
            if (name != null && keyNames.TryGetValue(name.ToLowerInvariant(), out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        static string KeyName(KeyCode k)
        {
            int v = (int)k;
            if (v >= 33 && v <= 126) return ((char)v).ToString();
            if (v >= 256 && v <= 265) return "[" + (v - 256) + "]";
            if (v >= 282 && v <= 296) return "f" + (v - 281);
            if (v >= 323 && v <= 329) return "mouse " + (v - 323);
            if (v >= 330 && v <= 349) return "joystick button " + (v - 330);
            if (v >= 350 && v <= 509) return "joystick " + ((v - 330) / 20) + " button " + ((v - 330) % 20);
            switch (k)
            {
                case KeyCode.Backspace: return "backspace";
                case KeyCode.Tab: return "tab";
                case KeyCode.Clear: return "clear";
                case KeyCode.Return: return "return";
                case KeyCode.Pause: return "pause";
                case KeyCode.Escape: return "escape";
                case KeyCode.Space: return "space";
                case KeyCode.Delete: return "delete";
                case KeyCode.KeypadPeriod: return "[.]";
                case KeyCode.KeypadDivide: return "[/]";
                case KeyCode.KeypadMultiply: return "[*]";
                case KeyCode.KeypadMinus: return "[-]";
                case KeyCode.KeypadPlus: return "[+]";
                case KeyCode.KeypadEnter: return "enter";
                case KeyCode.KeypadEquals: return "equals";
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.RightArrow: return "right";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.Insert: return "insert";
                case KeyCode.Home: return "home";
                case KeyCode.End: return "end";
                case KeyCode.PageUp: return "page up";
                case KeyCode.PageDown: return "page down";
                case KeyCode.Numlock: return "numlock";
                case KeyCode.CapsLock: return "caps lock";
                case KeyCode.ScrollLock: return "scroll lock";
                case KeyCode.RightShift: return "right shift";
                case KeyCode.LeftShift: return "left shift";
                case KeyCode.RightControl: return "right ctrl";
                case KeyCode.LeftControl: return "left ctrl";
                case KeyCode.RightAlt: return "right alt";
                case KeyCode.LeftAlt: return "left alt";
                case KeyCode.RightCommand: return "right cmd";
                case KeyCode.LeftCommand: return "left cmd";
                case KeyCode.LeftWindows: return "left super";
                case KeyCode.RightWindows: return "right super";
                case KeyCode.AltGr: return "alt gr";
                case KeyCode.Help: return "help";
                case KeyCode.Print: return "print";
                case KeyCode.SysReq: return "sys req";
                case KeyCode.Break: return "break";
                case KeyCode.Menu: return "menu";
                default: return null;
            }
        }

        // Device state, driven by StandIn.Engine.
        internal static void Press(KeyCode key) { Hold(key); oneFrame.Add(key); }
        internal static void Hold(KeyCode key) { oneFrame.Remove(key); if (held.Add(key)) { down.Add(key); up.Remove(key); } }
        internal static void Release(KeyCode key) { oneFrame.Remove(key); if (held.Remove(key)) { up.Add(key); down.Remove(key); } }
        internal static void SetButton(string name, bool pressed)
        {
            if (pressed) { if (buttonsHeld.Add(name)) { buttonsDown.Add(name); buttonsUp.Remove(name); } }
            else if (buttonsHeld.Remove(name)) { buttonsUp.Add(name); buttonsDown.Remove(name); }
        }
        internal static void SetAxis(string name, float value) => axes[name] = value;
        internal static void SetJoystickNames(string[] names) => joystickNames = names == null ? new string[0] : (string[])names.Clone();
        internal static void SetTouches(Touch[] list) => touchList = list == null ? new Touch[0] : (Touch[])list.Clone();

        internal static void EndFrame()
        {
            down.Clear(); up.Clear(); buttonsDown.Clear(); buttonsUp.Clear();
            foreach (KeyCode k in oneFrame) if (held.Remove(k)) up.Add(k);
            oneFrame.Clear();
        }

        internal static void ResetState()
        {
            held.Clear(); down.Clear(); up.Clear(); oneFrame.Clear();
            buttonsHeld.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); axes.Clear();
            joystickNames = new string[0]; touchList = new Touch[0];
            mousePosition = default; acceleration = default;
        }
    }
}

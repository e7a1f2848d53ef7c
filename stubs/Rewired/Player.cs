// Stand-in for Rewired's Player: actions read through the enabled maps of the controllers the player holds, plus its controller and map helpers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        static readonly HashSet<string> unknownActions = new HashSet<string>();

        internal Player(int id, string name)
        {
            this.id = id; this.name = name;
            controllers = new ControllerHelper();
        }

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        public float GetAxis(string actionName) => Value(ActionId(actionName), false);
        public float GetAxisRaw(string actionName) => Value(ActionId(actionName), false);
        public bool GetButton(string actionName) => Held(ActionId(actionName), false);
        public bool GetButtonDown(string actionName) { int a = ActionId(actionName); return Held(a, false) && !Held(a, true); }
        public bool GetButtonUp(string actionName) { int a = ActionId(actionName); return !Held(a, false) && Held(a, true); }

        public bool GetAnyButton()
        {
            foreach (var a in DefaultMap.Actions) if (Held(a.id, false)) return true;
            return false;
        }

        public bool GetAnyButtonDown()
        {
            foreach (var a in DefaultMap.Actions) if (Held(a.id, false) && !Held(a.id, true)) return true;
            return false;
        }

        // Sent to every joystick the player holds.
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            foreach (var c in controllers.list) if (c is Joystick j) j.SetVibration(motorIndex, motorLevel, duration);
        }

        int ActionId(string actionName)
        {
            int a = DefaultMap.ActionId(actionName);
            if (a < 0 && unknownActions.Add(actionName ?? "")) Debug.LogWarning("Rewired: no Action named \"" + actionName + "\" exists.");
            return a;
        }

        bool Held(int actionId, bool previous) => actionId >= 0 && Value(actionId, previous) >= 0.5f;

        // Keys and buttons add +1/-1 by side (opposite sides cancel); otherwise the axis pushed furthest wins.
        float Value(int actionId, bool previous)
        {
            if (actionId < 0) return 0f;
            bool positive = false, negative = false;
            float axis = 0f;
            foreach (var map in controllers.maps.list)
            {
                if (!map.enabled) continue;
                foreach (var e in map.elements)
                {
                    if (e.actionId != actionId) continue;
                    float v = e.Value(previous);
                    if (e.elementType == ControllerElementType.Button) { positive |= v > 0f; negative |= v < 0f; }
                    else if (Math.Abs(v) > Math.Abs(axis)) axis = v;
                }
            }
            float digital = (positive ? 1f : 0f) - (negative ? 1f : 0f);
            return digital != 0f ? digital : Mathf.Clamp(axis, -1f, 1f);
        }

        public sealed class ControllerHelper
        {
            internal readonly List<Controller> list = new List<Controller>();

            internal ControllerHelper() { maps = new MapHelper(); }

            public MapHelper maps { get; }
            public bool hasKeyboard => list.Exists(c => c.type == ControllerType.Keyboard);
            public bool hasMouse => list.Exists(c => c.type == ControllerType.Mouse);
            public int joystickCount => list.FindAll(c => c.type == ControllerType.Joystick).Count;
            public IList<Joystick> Joysticks => list.FindAll(c => c is Joystick).ConvertAll(c => (Joystick)c).AsReadOnly();

            public bool ContainsController(Controller controller) => controller != null && list.Contains(controller);
            public bool ContainsController(ControllerType controllerType, int controllerId) => list.Exists(c => c.type == controllerType && c.id == controllerId);

            public void ClearControllersOfType(ControllerType controllerType)
            {
                foreach (var c in list.ToArray()) if (c.type == controllerType) Remove(c);
            }

            public Controller GetLastActiveController() => ReInput.LastActive(list);

            internal void Add(Controller c)
            {
                if (list.Contains(c)) return;
                list.Add(c);
                maps.CreateDefaultMaps(c);
            }

            internal void Remove(Controller c)
            {
                if (list.Remove(c)) maps.list.RemoveAll(m => m.controller == c);
            }

            public sealed class MapHelper
            {
                internal readonly List<ControllerMap> list = new List<ControllerMap>();
                readonly bool[] categoryEnabled = new bool[DefaultMap.MapCategories.Length];
                static readonly HashSet<string> unknownCategories = new HashSet<string>();

                internal MapHelper()
                {
                    for (int i = 0; i < categoryEnabled.Length; i++) categoryEnabled[i] = DefaultMap.EnabledAtStart(i);
                }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    int cat = DefaultMap.MapCategoryId(categoryName);
                    if (cat < 0)
                    {
                        if (unknownCategories.Add(categoryName ?? "")) Debug.LogWarning("Rewired: no Map Category named \"" + categoryName + "\" exists.");
                        return;
                    }
                    categoryEnabled[cat] = state;
                    foreach (var m in list) if (m.categoryId == cat) m.enabled = state;
                }

                public void SetAllMapsEnabled(bool state)
                {
                    for (int i = 0; i < categoryEnabled.Length; i++) categoryEnabled[i] = state;
                    foreach (var m in list) m.enabled = state;
                }

                // Brings back the table's maps for every controller of the type the player holds; maps keep their enabled state.
                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    foreach (var m in list) if (m.controllerType == controllerType) m.LoadDefaults();
                }

                public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId) =>
                    list.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId);

                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    int a = DefaultMap.ActionId(actionName);
                    foreach (var m in list)
                    {
                        if (skipDisabledMaps && !m.enabled) continue;
                        var e = m.elements.Find(x => x.actionId == a);
                        if (e != null) return e;
                    }
                    return null;
                }

                internal void CreateDefaultMaps(Controller c)
                {
                    foreach (int cat in DefaultMap.CategoriesFor(c.type))
                    {
                        var m = new ControllerMap(ReInput.NextMapId(), cat, c, categoryEnabled[cat]);
                        m.LoadDefaults();
                        list.Add(m);
                    }
                }
            }
        }
    }
}

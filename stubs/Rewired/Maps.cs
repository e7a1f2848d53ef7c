// Stand-in for Rewired's actions and maps: InputAction, InputCategory, InputMapCategory, ControllerMap, ActionElementMap and their enums.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum InputActionType { Axis = 0, Button = 1 }
    public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }
    public enum Pole { Positive = 0, Negative = 1 }
    public enum ControllerElementType { Axis = 0, Button = 1 }

    public sealed class InputAction
    {
        internal InputAction(int id, string name, InputActionType type, string positive, string negative, int categoryId)
        {
            this.id = id; this.name = name; this.type = type; descriptiveName = name;
            positiveDescriptiveName = positive; negativeDescriptiveName = negative; this.categoryId = categoryId;
        }
        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public InputActionType type { get; }
        public string positiveDescriptiveName { get; }
        public string negativeDescriptiveName { get; }
        public int categoryId { get; }
        public bool userAssignable => true;
    }

    public sealed class InputCategory
    {
        internal InputCategory(int id, string name) { this.id = id; this.name = name; }
        public int id { get; }
        public string name { get; }
        public string descriptiveName => name;
        public bool userAssignable => true;
    }

    public sealed class InputMapCategory
    {
        internal InputMapCategory(int id, string name) { this.id = id; this.name = name; }
        public int id { get; }
        public string name { get; }
        public string descriptiveName => name;
        public bool userAssignable => true;
    }

    public sealed class ControllerMap
    {
        internal readonly List<ActionElementMap> elements = new List<ActionElementMap>();

        internal ControllerMap(int id, int categoryId, Controller controller, bool enabled)
        {
            this.id = id; this.categoryId = categoryId; this.controller = controller; this.enabled = enabled;
        }

        public int id { get; }
        public int categoryId { get; }
        public Controller controller { get; }
        public ControllerType controllerType => controller.type;
        public int controllerId => controller.id;
        public bool enabled { get; set; }
        public IEnumerable<ActionElementMap> AllMaps => elements.ToArray();

        internal void Add(ActionElementMap m)
        {
            m.controllerMap = this;
            m.id = ReInput.NextElementMapId();
            elements.Add(m);
        }

        internal void Remove(ActionElementMap m)
        {
            if (elements.Remove(m)) m.controllerMap = null;
        }

        internal void Load(IEnumerable<ActionElementMap> list)
        {
            foreach (var m in elements) m.controllerMap = null;
            elements.Clear();
            foreach (var m in list) Add(m);
        }

        internal void LoadDefaults() => Load(DefaultMap.ElementsFor(categoryId, controller.type));
    }

    public sealed class ActionElementMap
    {
        public ActionElementMap() { }

        public int id { get; internal set; } = -1;
        public int actionId { get; set; } = -1;
        public ControllerElementType elementType { get; internal set; } = ControllerElementType.Button;
        public int elementIdentifierId { get; internal set; } = -1;
        public AxisRange axisRange { get; internal set; } = AxisRange.Positive;
        public Pole axisContribution { get; internal set; }
        public bool invert { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }

        public string elementIdentifierName => controllerMap != null ? controllerMap.controller.ElementName(elementIdentifierId) : string.Empty;
        public KeyCode keyCode => controllerMap != null && controllerMap.controller is Keyboard ? (KeyCode)elementIdentifierId : KeyCode.None;

        // A key or button, or half an axis, names the side of the action it drives.
        public string actionDescriptiveName
        {
            get
            {
                var a = DefaultMap.Action(actionId);
                if (a == null) return string.Empty;
                if (elementType == ControllerElementType.Button || axisRange != AxisRange.Full)
                {
                    string side = axisContribution == Pole.Negative ? a.negativeDescriptiveName : a.positiveDescriptiveName;
                    if (!string.IsNullOrEmpty(side)) return side;
                }
                return a.descriptiveName;
            }
        }

        internal void CopyBinding(ActionElementMap from)
        {
            actionId = from.actionId; elementType = from.elementType; elementIdentifierId = from.elementIdentifierId;
            axisRange = from.axisRange; axisContribution = from.axisContribution; invert = from.invert;
        }

        // What this element gives its action now (or in the previous frame): -1..1.
        internal float Value(bool previous)
        {
            float v = controllerMap.controller.ElementValue(elementIdentifierId, previous);
            float sign = axisContribution == Pole.Negative ? -1f : 1f;
            if (elementType == ControllerElementType.Button) return v >= 0.5f ? sign : 0f;
            if (axisRange == AxisRange.Full) return invert ? -v : v;
            float part = axisRange == AxisRange.Positive ? Math.Max(v, 0f) : Math.Max(-v, 0f);
            return (invert ? -part : part) * sign;
        }

        internal bool Overlaps(ActionElementMap other) =>
            other.elementType == elementType && other.elementIdentifierId == elementIdentifierId &&
            (elementType == ControllerElementType.Button || axisRange == AxisRange.Full || other.axisRange == AxisRange.Full || axisRange == other.axisRange);
    }
}

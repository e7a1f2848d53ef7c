// Stand-in for the data of the game's Rewired Input Manager: its actions, map categories and the plain default keyboard/joystick maps, in one table.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Rewired
{
    internal static class DefaultMap
    {
        // Map categories, id = position (the remap screen takes MandosGenericos, Teclado and Teclado1Mano as the
        // 2nd, 3rd and 4th user-assignable category). Maps of the categories in DisabledAtStart start disabled.
        static readonly string[] MapCategoryNames = { "Default", "MandosGenericos", "Teclado", "Teclado1Mano", "UI" };
        static readonly string[] DisabledAtStart = { "Teclado1Mano" };

        // Actions, id = position, all in the action category "Default": name, type, negative/positive descriptive names.
        // The remap screen reads 19 actions and binds its rows to ids 0, 2, 4, 5, 6, 7, 8, 16, 17 and 18.
        static readonly (string name, InputActionType type, string negative, string positive)[] ActionTable =
        {
            ("Giro Volante", InputActionType.Axis, "Giro Volante Izquierda", "Giro Volante Derecha"),     // 0
            ("MovimientoEnUI_X", InputActionType.Axis, null, null),
            ("Acelerar", InputActionType.Axis, null, null),
            ("MovimientoEnUI_Y", InputActionType.Axis, null, null),
            ("Frenar", InputActionType.Axis, null, null),
            ("Derrape", InputActionType.Button, null, null),                                              // 5
            ("Lanzar PowerUp", InputActionType.Button, null, null),
            ("Claxon", InputActionType.Button, null, null),
            ("Respawn", InputActionType.Button, null, null),
            ("Pause", InputActionType.Button, null, null),
            ("Aceptar", InputActionType.Button, null, null),                                              // 10
            ("Atras", InputActionType.Button, null, null),
            ("Cambiar Camara", InputActionType.Button, null, null),
            ("Dpat_X", InputActionType.Axis, null, null),
            ("Dpat_Y", InputActionType.Axis, null, null),
            ("Agarrar PowerUp", InputActionType.Button, null, null),                                      // 15
            ("Recolocar Camara", InputActionType.Button, null, null),
            ("DireccionLanzamiento_Y", InputActionType.Axis, "Direccion Lanzamiento Y -", "Direccion Lanzamiento Y +"),
            ("DireccionLanzamiento_X", InputActionType.Axis, "Direccion Lanzamiento X -", "Direccion Lanzamiento X +"),
        };

        // Joystick elements, id = position: name, and the engine's named axis (read as name + "_J" + Unity joystick
        // number) or the button number (read as KeyCode JoystickNButtonB).
        internal static readonly (string name, string axis, int button)[] JoystickElements = BuildJoystickElements();

        // The default maps: category, device, action, elements ("-" before an element: it drives the negative side).
        static readonly (string category, ControllerType device, string action, string elements)[] Bindings =
        {
            ("Teclado", ControllerType.Keyboard, "Giro Volante", "-LeftArrow, RightArrow"),
            ("Teclado", ControllerType.Keyboard, "Acelerar", "UpArrow"),
            ("Teclado", ControllerType.Keyboard, "Frenar", "DownArrow"),
            ("Teclado", ControllerType.Keyboard, "Derrape", "Space"),
            ("Teclado", ControllerType.Keyboard, "Lanzar PowerUp", "E"),
            ("Teclado", ControllerType.Keyboard, "Claxon", "H"),
            ("Teclado", ControllerType.Keyboard, "Respawn", "R"),
            ("Teclado", ControllerType.Keyboard, "Pause", "P"),
            ("Teclado", ControllerType.Keyboard, "Cambiar Camara", "C"),
            ("Teclado", ControllerType.Keyboard, "Recolocar Camara", "V"),
            ("Teclado", ControllerType.Keyboard, "DireccionLanzamiento_X", "-A, D"),
            ("Teclado", ControllerType.Keyboard, "DireccionLanzamiento_Y", "-S, W"),

            ("Teclado1Mano", ControllerType.Keyboard, "Giro Volante", "-A, D"),
            ("Teclado1Mano", ControllerType.Keyboard, "Acelerar", "W"),
            ("Teclado1Mano", ControllerType.Keyboard, "Frenar", "S"),
            ("Teclado1Mano", ControllerType.Keyboard, "Derrape", "Space"),
            ("Teclado1Mano", ControllerType.Keyboard, "Lanzar PowerUp", "E"),
            ("Teclado1Mano", ControllerType.Keyboard, "Claxon", "H"),
            ("Teclado1Mano", ControllerType.Keyboard, "Respawn", "R"),
            ("Teclado1Mano", ControllerType.Keyboard, "Pause", "P"),
            ("Teclado1Mano", ControllerType.Keyboard, "Cambiar Camara", "C"),
            ("Teclado1Mano", ControllerType.Keyboard, "Recolocar Camara", "V"),
            ("Teclado1Mano", ControllerType.Keyboard, "DireccionLanzamiento_X", "-LeftArrow, RightArrow"),
            ("Teclado1Mano", ControllerType.Keyboard, "DireccionLanzamiento_Y", "-DownArrow, UpArrow"),

            ("UI", ControllerType.Keyboard, "MovimientoEnUI_X", "-LeftArrow, RightArrow, -A, D"),
            ("UI", ControllerType.Keyboard, "MovimientoEnUI_Y", "-DownArrow, UpArrow, -S, W"),
            ("UI", ControllerType.Keyboard, "Aceptar", "Return, KeypadEnter"),
            ("UI", ControllerType.Keyboard, "Atras", "Escape, Backspace"),

            ("MandosGenericos", ControllerType.Joystick, "Giro Volante", "Left Stick X"),
            ("MandosGenericos", ControllerType.Joystick, "Acelerar", "Right Trigger"),
            ("MandosGenericos", ControllerType.Joystick, "Frenar", "Left Trigger"),
            ("MandosGenericos", ControllerType.Joystick, "Derrape", "Right Shoulder"),
            ("MandosGenericos", ControllerType.Joystick, "Lanzar PowerUp", "X"),
            ("MandosGenericos", ControllerType.Joystick, "Claxon", "Left Stick Button"),
            ("MandosGenericos", ControllerType.Joystick, "Respawn", "Back"),
            ("MandosGenericos", ControllerType.Joystick, "Pause", "Start"),
            ("MandosGenericos", ControllerType.Joystick, "Cambiar Camara", "Y"),
            ("MandosGenericos", ControllerType.Joystick, "Recolocar Camara", "Left Shoulder"),
            ("MandosGenericos", ControllerType.Joystick, "DireccionLanzamiento_X", "Right Stick X"),
            ("MandosGenericos", ControllerType.Joystick, "DireccionLanzamiento_Y", "Right Stick Y"),
            ("MandosGenericos", ControllerType.Joystick, "Dpat_X", "D-Pad X"),
            ("MandosGenericos", ControllerType.Joystick, "Dpat_Y", "D-Pad Y"),

            ("UI", ControllerType.Joystick, "MovimientoEnUI_X", "Left Stick X, D-Pad X"),
            ("UI", ControllerType.Joystick, "MovimientoEnUI_Y", "Left Stick Y, D-Pad Y"),
            ("UI", ControllerType.Joystick, "Aceptar", "A"),
            ("UI", ControllerType.Joystick, "Atras", "B"),
        };

        static (string, string, int)[] BuildJoystickElements()
        {
            var list = new List<(string, string, int)>
            {
                ("Left Stick X", "Mando_StickIzquierdoHorizontal", -1), ("Left Stick Y", "Mando_StickIzquierdoVertical", -1),
                ("Right Stick X", "Mando_StickDerechoHorizontal", -1), ("Right Stick Y", "Mando_StickDerechoVertical", -1),
                ("Left Trigger", "Mando_TriggerIzquierdo", -1), ("Right Trigger", "Mando_TriggerDerecho", -1),
                ("D-Pad X", "Mando_DpadHorizontal", -1), ("D-Pad Y", "Mando_DpadVertical", -1),
            };
            string[] buttons = { "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button", "Right Stick Button" };
            for (int b = 0; b < 20; b++) list.Add((b < buttons.Length ? buttons[b] : "Button " + b, null, b));
            return list.ToArray();
        }

        // ---- the table as Rewired objects ----
        internal static readonly InputMapCategory[] MapCategories = BuildMapCategories();
        internal static readonly InputCategory[] ActionCategories = { new InputCategory(0, "Default") };
        internal static readonly InputAction[] Actions = BuildActions();

        static InputMapCategory[] BuildMapCategories()
        {
            var r = new InputMapCategory[MapCategoryNames.Length];
            for (int i = 0; i < r.Length; i++) r[i] = new InputMapCategory(i, MapCategoryNames[i]);
            return r;
        }

        static InputAction[] BuildActions()
        {
            var r = new InputAction[ActionTable.Length];
            for (int i = 0; i < r.Length; i++)
            {
                var a = ActionTable[i];
                r[i] = new InputAction(i, a.name, a.type, a.positive ?? "", a.negative ?? "", 0);
            }
            return r;
        }

        internal static InputAction Action(int id) => id >= 0 && id < Actions.Length ? Actions[id] : null;
        internal static int ActionId(string name) => Array.FindIndex(Actions, a => a.name == name);
        internal static int MapCategoryId(string name) => Array.FindIndex(MapCategories, c => c.name == name);
        internal static bool EnabledAtStart(int categoryId) => Array.IndexOf(DisabledAtStart, MapCategories[categoryId].name) < 0;

        // Categories that hold a default map for the given device.
        internal static IEnumerable<int> CategoriesFor(ControllerType device)
        {
            foreach (var c in MapCategories)
                if (Array.Exists(Bindings, b => b.device == device && b.category == c.name)) yield return c.id;
        }

        // The default element maps of one category for one device.
        internal static List<ActionElementMap> ElementsFor(int categoryId, ControllerType device)
        {
            var result = new List<ActionElementMap>();
            string category = MapCategories[categoryId].name;
            foreach (var b in Bindings)
            {
                if (b.category != category || b.device != device) continue;
                int action = ActionId(b.action);
                foreach (string raw in b.elements.Split(','))
                {
                    string token = raw.Trim();
                    var pole = token.StartsWith("-") ? Pole.Negative : Pole.Positive;
                    token = token.TrimStart('-');
                    var m = new ActionElementMap { actionId = action, axisContribution = pole, axisRange = AxisRange.Positive, elementType = ControllerElementType.Button };
                    if (device == ControllerType.Keyboard) m.elementIdentifierId = (int)Enum.Parse<KeyCode>(token);
                    else
                    {
                        m.elementIdentifierId = Array.FindIndex(JoystickElements, e => e.name == token);
                        if (JoystickElements[m.elementIdentifierId].axis != null) { m.elementType = ControllerElementType.Axis; m.axisRange = AxisRange.Full; }
                    }
                    result.Add(m);
                }
            }
            return result;
        }

        // "LeftArrow" -> "Left Arrow", "Alpha1" -> "1".
        internal static string KeyName(KeyCode key)
        {
            string n = key.ToString();
            if (n.StartsWith("Alpha") && n.Length == 6) return n.Substring(5);
            var sb = new StringBuilder();
            for (int i = 0; i < n.Length; i++)
            {
                if (i > 0 && char.IsUpper(n[i])) sb.Append(' ');
                sb.Append(n[i]);
            }
            return sb.ToString();
        }
    }
}

// Stand-in for Rewired's ReInput: one player holding the keyboard, the mouse and every joystick of Input.GetJoystickNames(), updated each frame by the "Rewired Input Manager" object.
using System;
using System.Collections.Generic;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        // The state lives as long as its "Rewired Input Manager" object: StandIn.Engine.Reset (or the game destroying
        // that object) drops it, and the next use starts again from the default table and the saved user data.
        sealed class State
        {
            public Driver driver;
            public readonly List<Player> players = new List<Player>();
            public readonly List<Joystick> joysticks = new List<Joystick>();
            public readonly List<InputMapper> mappers = new List<InputMapper>();
            public readonly Dictionary<Controller, int> lastActive = new Dictionary<Controller, int>();
            public Keyboard keyboard;
            public Mouse mouse;
            public Dictionary<string, float> axesNow = new Dictionary<string, float>(), axesPrev = new Dictionary<string, float>();
            public int snapFrame = -1, nextMapId, nextElementMapId, activitySerial;
        }

        sealed class Driver : MonoBehaviour
        {
            internal override void StandInUpdate() => Tick(this);
            internal override void StandInDestroy() => Drop(this);
        }

        static State state;
        static State S => state ?? Init();

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();
        public static UserDataStore_PlayerPrefs userDataStore { get; } = new UserDataStore_PlayerPrefs();
        public static bool unityJoystickIdentificationRequired => false;

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        static State Init()
        {
            var s = state = new State();
            var go = new GameObject("Rewired Input Manager");
            s.driver = go.AddComponent<Driver>();
            UnityEngine.Object.DontDestroyOnLoad(go);
            s.keyboard = new Keyboard();
            s.mouse = new Mouse();
            var player = new Player(0, "Player0");
            s.players.Add(player);
            player.controllers.Add(s.keyboard);
            player.controllers.Add(s.mouse);
            SyncJoysticks(s, false);
            userDataStore.Load();
            return s;
        }

        static void Drop(Driver driver)
        {
            if (state == null || state.driver != driver) return;
            foreach (var m in state.mappers.ToArray()) m.Abort();
            state = null;
            ControllerConnectedEvent = null;
            ControllerPreDisconnectEvent = null;
            ControllerDisconnectedEvent = null;
        }

        static void Tick(Driver driver)
        {
            var s = state;
            if (s == null || s.driver != driver) return;
            SyncJoysticks(s, true);
            s.axesPrev = s.axesNow;
            s.axesNow = new Dictionary<string, float>();
            foreach (var j in s.joysticks)
                foreach (int e in j.Elements)
                    if (j.IsAxis(e)) s.axesNow[j.AxisName(e)] = Input.GetAxis(j.AxisName(e));
            s.snapFrame = Time.frameCount;
            RefreshActivity(s);
            foreach (var m in s.mappers.ToArray()) m.Tick();
        }

        // A named axis now, or as the previous frame's snapshot saw it.
        internal static float AxisValue(string axisName, bool previous)
        {
            if (!previous) return Input.GetAxis(axisName);
            var s = S;
            var snap = s.snapFrame == Time.frameCount ? s.axesPrev : s.axesNow;
            return snap.TryGetValue(axisName, out float v) ? v : 0f;
        }

        // Joysticks follow Input.GetJoystickNames(): a non-empty name in slot i is joystick id i, given to player 0.
        static void SyncJoysticks(State s, bool raiseEvents)
        {
            string[] names = Input.GetJoystickNames();
            foreach (var j in s.joysticks.ToArray())
            {
                if (j.id < names.Length && names[j.id] == j.name) continue;
                var args = new ControllerStatusChangedEventArgs(j.name, j.id, ControllerType.Joystick);
                if (raiseEvents) Raise(ControllerPreDisconnectEvent, args);
                foreach (var p in s.players) p.controllers.Remove(j);
                s.joysticks.Remove(j);
                s.lastActive.Remove(j);
                if (raiseEvents) Raise(ControllerDisconnectedEvent, args);
            }
            for (int i = 0; i < names.Length; i++)
            {
                if (string.IsNullOrEmpty(names[i]) || s.joysticks.Exists(j => j.id == i)) continue;
                var joystick = new Joystick(i, names[i]);
                s.joysticks.Add(joystick);
                s.joysticks.Sort((a, b) => a.id.CompareTo(b.id));
                s.players[0].controllers.Add(joystick);
                if (raiseEvents)
                {
                    userDataStore.LoadControllerData(0, ControllerType.Joystick, i);
                    Raise(ControllerConnectedEvent, new ControllerStatusChangedEventArgs(joystick.name, i, ControllerType.Joystick));
                }
            }
        }

        static void Raise(Action<ControllerStatusChangedEventArgs> handlers, ControllerStatusChangedEventArgs args)
        {
            if (handlers == null) return;
            foreach (Action<ControllerStatusChangedEventArgs> h in handlers.GetInvocationList())
            {
                try { h(args); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static IEnumerable<Controller> AllControllers(State s)
        {
            yield return s.keyboard;
            yield return s.mouse;
            foreach (var j in s.joysticks) yield return j;
        }

        static void RefreshActivity(State s)
        {
            foreach (var c in AllControllers(s))
                if (c.PollNew(out _, out _)) s.lastActive[c] = ++s.activitySerial;
        }

        // The controller of the list that was pressed most recently, or null if none was.
        internal static Controller LastActive(IEnumerable<Controller> list)
        {
            var s = S;
            RefreshActivity(s);
            Controller best = null;
            int bestSerial = 0;
            foreach (var c in list)
                if (s.lastActive.TryGetValue(c, out int serial) && serial > bestSerial) { best = c; bestSerial = serial; }
            return best;
        }

        internal static int NextMapId() => S.nextMapId++;
        internal static int NextElementMapId() => S.nextElementMapId++;
        internal static void AddMapper(InputMapper m) { var s = S; if (!s.mappers.Contains(m)) s.mappers.Add(m); }
        internal static void RemoveMapper(InputMapper m) => state?.mappers.Remove(m);
        internal static IList<Player> AllPlayers => S.players;

        public sealed class PlayerHelper
        {
            internal PlayerHelper() { }

            public Player GetPlayer(int playerId)
            {
                var p = S.players.Find(x => x.id == playerId);
                if (p == null) Debug.LogError("Rewired: no Player with id " + playerId + " exists.");
                return p;
            }

            public IList<Player> AllPlayers => S.players.AsReadOnly();
            public int allPlayerCount => S.players.Count;
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }

            public Joystick[] GetJoysticks() => S.joysticks.ToArray();
            public IList<Joystick> Joysticks => new List<Joystick>(S.joysticks).AsReadOnly();
            public int joystickCount => S.joysticks.Count;
            public Keyboard Keyboard => S.keyboard;
            public Mouse Mouse => S.mouse;
            public bool IsControllerAssigned(ControllerType controllerType, int controllerId) =>
                S.players.Exists(p => p.controllers.ContainsController(controllerType, controllerId));
        }

        public sealed class MappingHelper
        {
            internal MappingHelper() { }

            public IEnumerable<InputMapCategory> UserAssignableMapCategories => Array.FindAll(DefaultMap.MapCategories, c => c.userAssignable);
            public InputMapCategory GetMapCategory(int categoryId) => Array.Find(DefaultMap.MapCategories, c => c.id == categoryId);
            public InputCategory GetActionCategory(string name) => Array.Find(DefaultMap.ActionCategories, c => c.name == name);
            public IEnumerable<InputAction> ActionsInCategory(int categoryId) => Array.FindAll(DefaultMap.Actions, a => a.categoryId == categoryId);
        }
    }
}

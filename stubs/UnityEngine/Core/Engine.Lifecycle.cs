// Stand-in engine control, part 2: calling the game's messages (Awake, OnEnable, Start, Update, ...), SendMessage, destruction and finding objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static partial class Engine
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> receiverCache = new Dictionary<(Type, string), MethodInfo[]>();

        // The parameterless method `name` of any access level, declared below the engine's base types.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(UnityEngine.Object); t = t.BaseType)
                foreach (var m in t.GetMethods(Declared))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == 0) { found = m; break; }
            messageCache[(type, name)] = found;
            return found;
        }

        static MethodInfo[] FindReceivers(Type type, string name)
        {
            if (receiverCache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Declared))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            return receiverCache[(type, name)] = list.ToArray();
        }

        // Calls a game method; an IEnumerator result is started as a coroutine; exceptions are logged as Unity does.
        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try
            {
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e && !mb.destroyed) return StartCoroutine(mb, e, m.Name);
                return r;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void CallPlain(object target, string name)
        {
            var m = FindMessage(target.GetType(), name);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static void Message(MonoBehaviour mb, string name) => Call(mb, FindMessage(mb.GetType(), name), null);

        // Brings a behaviour's lifecycle in line with its object's state: Awake once active, OnEnable/OnDisable as it goes live or not.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go == null || mb.go.destroyed || !mb.go.InScene) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.go.activeInHierarchy;
            }
            bool shouldLive = active && mb.awoken && mb.enabled;
            if (shouldLive && !mb.live) { mb.live = true; Message(mb, "OnEnable"); }
            else if (!shouldLive && mb.live) { mb.live = false; Message(mb, "OnDisable"); }
            if (!mb.go.activeInHierarchy) StopCoroutines(mb, c => true);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        // Live behaviours of scene objects that declare `message`, in creation order.
        static List<MonoBehaviour> LiveBehaviours(string message, bool requireStarted, bool includeDisabled = false)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in Objects)
            {
                if (go.destroyed || !go.activeInHierarchy || !go.InScene) continue;
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb && !mb.destroyed && (mb.live || includeDisabled && mb.awoken) && (!requireStarted || mb.started)
                        && FindMessage(mb.GetType(), message) != null) list.Add(mb);
            }
            return list;
        }

        static void RunMessage(string message)
        {
            foreach (var mb in LiveBehaviours(message, true))
                if (mb.live && !mb.destroyed) Message(mb, message);
        }

        static void RunStarts()
        {
            var pending = new List<MonoBehaviour>();
            foreach (var go in Objects)
            {
                if (go.destroyed || !go.activeInHierarchy || !go.InScene) continue;
                foreach (var c in go.components) if (c is MonoBehaviour mb && mb.live && !mb.started) pending.Add(mb);
            }
            foreach (var mb in pending)
            {
                if (mb.started || !mb.live || mb.destroyed) continue;
                mb.started = true;
                Message(mb, "Start");
            }
        }

        static void RunStandInUpdates()
        {
            var list = new List<Component>();
            foreach (var go in Objects)
            {
                if (go.destroyed || !go.activeInHierarchy || !go.InScene) continue;
                foreach (var c in go.components) if (!c.destroyed && !(c is Behaviour b && !b.enabled)) list.Add(c);
            }
            foreach (var c in list)
            {
                if (c.destroyed || c is Behaviour b && !b.enabled || !c.go.activeInHierarchy) continue;
                try { c.StandInUpdate(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- SendMessage ----
        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            if (!SendMessageTo(go, name, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static bool SendMessageTo(GameObject go, string name, object value)
        {
            if (go == null || go.destroyed || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo withArg = null, withoutArg = null;
                foreach (var m in FindReceivers(mb.GetType(), name))
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 0) withoutArg ??= m;
                    else if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) withArg ??= m;
                }
                var chosen = value != null ? withArg ?? withoutArg : withoutArg ?? withArg;
                object[] args = chosen != null && chosen.GetParameters().Length == 1 ? new[] { value } : null;
                if (chosen == null) continue;
                any = true;
                Call(mb, chosen, args);
            }
            return any;
        }

        // ---- destruction ----
        static readonly List<(UnityEngine.Object obj, double due)> pendingDestroys = new List<(UnityEngine.Object, double)>();

        internal static void ScheduleDestroy(UnityEngine.Object obj, float t)
        {
            pendingDestroys.Add((obj, Time.timeAsDouble + Math.Max(0f, t)));
        }

        static void RunPendingDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = pendingDestroys.FindAll(p => p.due <= Time.timeD + TimeEpsilon);
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => p.due <= Time.timeD + TimeEpsilon);
                foreach (var p in due) if (!p.obj.destroyed) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj == null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so: CallPlain(so, "OnDisable"); CallPlain(so, "OnDestroy"); so.destroyed = true; break;
                default: obj.destroyed = true; break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.live) { mb.live = false; Message(mb, "OnDisable"); }
                if (mb.awoken) Message(mb, "OnDestroy");
                StopCoroutines(mb, co => true);
                CancelInvokes(mb, null);
            }
            if (c.destroyed) return;
            try { c.StandInDestroy(); } catch (Exception e) { Debug.LogException(e); }
            c.destroyed = true;
            c.go.components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            var tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.live && !mb.destroyed) { mb.live = false; Message(mb, "OnDisable"); }
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Message(mb, "OnDestroy");
            foreach (var g in tree)
            {
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvokes(mb, null); }
                    try { c.StandInDestroy(); } catch (Exception e) { Debug.LogException(e); }
                    c.destroyed = true;
                }
                g.destroyed = true;
            }
            go.transform.DetachRaw();
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            if (go.destroyed) return;
            tree.Add(go);
            foreach (var c in go.transform.children) CollectTree(c.gameObject, tree);
        }

        // ---- finding ----
        internal static List<UnityEngine.Object> FindLive(Type type, bool includeInactive, bool first)
        {
            var result = new List<UnityEngine.Object>();
            foreach (var go in Objects)
            {
                if (go.destroyed || !go.InScene || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) { result.Add(go); if (first) return result; continue; }
                foreach (var c in go.components)
                {
                    if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                    result.Add(c);
                    if (first) return result;
                }
            }
            return result;
        }
    }
}

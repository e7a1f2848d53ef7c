// Stand-in engine control, part 3: coroutines (every yield instruction) and Invoke/InvokeRepeating timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static partial class Engine
    {
        internal enum WaitKind { Frame, Seconds, FixedUpdate, EndOfFrame, Custom, Routine, Async }

        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (mb.destroyed || mb.go == null || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo found = null;
            for (var t = mb.GetType(); found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(Declared))
                    if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == (value == null ? 0 : 1)) { found = m; break; }
            if (found == null && value == null)
                for (var t = mb.GetType(); found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(Declared))
                        if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 1) { found = m; break; }
            if (found == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            IEnumerator routine;
            try { routine = (IEnumerator)found.Invoke(mb, found.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            return StartCoroutine(mb, routine, methodName);
        }

        static void Advance(Coroutine co)
        {
            if (co.done) return;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.done) return;
            if (!more)
            {
                co.done = true;
                // Whoever waits on this coroutine goes on at once, as in Unity.
                foreach (var w in coroutines.ToArray())
                    if (!w.done && w.wait == WaitKind.Routine && w.waitOn == co && w.yieldFrame < Time.frameCount && !w.owner.destroyed) Advance(w);
                return;
            }
            SetWait(co, co.routine.Current);
        }

        static void SetWait(Coroutine co, object y)
        {
            co.yieldFrame = Time.frameCount;
            co.yieldFixedStep = FixedStepCount;
            co.waitOn = y;
            co.nested = null;
            switch (y)
            {
                case null: co.wait = WaitKind.Frame; break;
                case WaitForSeconds w: co.wait = WaitKind.Seconds; co.due = Time.timeAsDouble + w.seconds; break;
                case WaitForFixedUpdate _: co.wait = WaitKind.FixedUpdate; break;
                case WaitForEndOfFrame _: co.wait = WaitKind.EndOfFrame; break;
                case CustomYieldInstruction c: co.wait = WaitKind.Custom; Probe(c); break;
                case Coroutine c: co.wait = WaitKind.Routine; break;
                case AsyncOperation _: co.wait = WaitKind.Async; break;
                case IEnumerator e:
                    co.nested = StartCoroutine(co.owner, e, null);
                    co.waitOn = co.nested;
                    co.wait = co.nested == null ? WaitKind.Frame : WaitKind.Routine;
                    break;
                default: co.wait = WaitKind.Frame; break;
            }
        }

        static bool Probe(CustomYieldInstruction c)
        {
            try { return c.keepWaiting; }
            catch (Exception e) { Debug.LogException(e); return false; }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitKind.Frame: return true;
                case WaitKind.Seconds: return Time.timeD + TimeEpsilon >= co.due;
                case WaitKind.Custom: return !Probe((CustomYieldInstruction)co.waitOn);
                case WaitKind.Routine: var t = (Coroutine)co.waitOn; return t.done || t.owner.destroyed;
                case WaitKind.Async: return ((AsyncOperation)co.waitOn).isDone;
                default: return false;
            }
        }

        // Resumes the coroutines whose wait of the given phase is over (Frame covers every wait checked after Update).
        static void ResumeCoroutines(WaitKind phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                switch (phase)
                {
                    case WaitKind.FixedUpdate:
                        if (co.wait == WaitKind.FixedUpdate && co.yieldFixedStep < FixedStepCount) Advance(co);
                        break;
                    case WaitKind.EndOfFrame:
                        if (co.wait == WaitKind.EndOfFrame) Advance(co);
                        break;
                    default:
                        if (co.wait != WaitKind.FixedUpdate && co.wait != WaitKind.EndOfFrame && co.yieldFrame < Time.frameCount && Ready(co)) Advance(co);
                        break;
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null || co.done) return;
            co.done = true;
            StopCoroutine(co.nested);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == mb && !co.done && match(co)) StopCoroutine(co);
        }

        // ---- Invoke ----
        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public double due; public float rate; public bool cancelled; }
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeatRate)
        {
            if (mb.destroyed) return;
            invokes.Add(new InvokeEntry { owner = mb, method = method, due = Time.timeAsDouble + Math.Max(0f, time), rate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            foreach (var e in invokes) if (e.owner == mb && (method == null || e.method == method)) e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            foreach (var e in invokes) if (!e.cancelled && e.owner == mb && (method == null || e.method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (Time.timeD + TimeEpsilon < e.due) continue;
                if (e.rate > 0f) e.due += e.rate; else e.cancelled = true;
                var m = FindMessage(e.owner.GetType(), e.method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                Call(e.owner, m, null);
            }
            invokes.RemoveAll(e => e.cancelled);
        }
    }
}

// Stand-in for Steamworks.NET's SteamAPI, Callback<T> and CallResult<T>: a local signed-in session whose results are delivered on the next SteamAPI.RunCallbacks().
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        static bool initialized;
        static uint appId;

        public static bool Init()
        {
            if (initialized) return true;
            appId = uint.TryParse(File.Exists("steam_appid.txt") ? File.ReadAllText("steam_appid.txt").Trim() : "", out var id) ? id : 0;
            initialized = true;
            return true;
        }

        public static void Shutdown()
        {
            initialized = false;
            SteamDispatch.Clear();
        }

        public static void RunCallbacks()
        {
            if (initialized) SteamDispatch.Run();
        }

        internal static ulong GameID => appId;

        static SteamAPI() { StandIn.Engine.ResetDone += ResetState; }

        // Forgets the session, the registered callbacks and the stored achievements and leaderboards, as a new process would (for StandIn.Engine.Reset).
        internal static void ResetState()
        {
            Shutdown();
            SteamDispatch.ForgetRegistrations();
            SteamUserStats.ResetState();
            SteamFriends.LocalName = "Player";
        }

        internal static void Check()
        {
            if (!initialized) throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }

    // Results waiting for the next RunCallbacks, in the order the calls were made.
    internal static class SteamDispatch
    {
        static ulong lastCall;
        static readonly List<Action> pending = new List<Action>();
        static readonly List<Action> registrationLists = new List<Action>();

        internal static void OnForget(Action clear) => registrationLists.Add(clear);

        internal static void ForgetRegistrations()
        {
            foreach (var clear in registrationLists) clear();
        }

        internal static SteamAPICall_t Queue<T>(T result)
        {
            var handle = new SteamAPICall_t(++lastCall);
            pending.Add(() => CallResult<T>.Deliver(handle, result));
            return handle;
        }

        internal static void Post<T>(T data) => pending.Add(() => Callback<T>.Deliver(data));

        internal static void Run()
        {
            var due = pending.ToArray();
            pending.Clear();
            foreach (var deliver in due)
            {
                try { deliver(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Clear() => pending.Clear();
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly DispatchDelegate m_Func;

        static Callback() { SteamDispatch.OnForget(registered.Clear); }

        public Callback(DispatchDelegate func)
        {
            m_Func = func ?? throw new ArgumentNullException(nameof(func));
            registered.Add(this);
        }

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);

        internal static void Deliver(T data)
        {
            foreach (var c in registered.ToArray())
            {
                try { c.m_Func(data); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        static readonly List<CallResult<T>> waiting = new List<CallResult<T>>();
        APIDispatchDelegate m_Func;
        SteamAPICall_t m_hAPICall = SteamAPICall_t.Invalid;

        static CallResult() { SteamDispatch.OnForget(waiting.Clear); }

        public CallResult(APIDispatchDelegate func = null) { m_Func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T>(func);

        // Waits for the result of one call; a new Set replaces the call waited for.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) m_Func = func;
            if (m_Func == null) throw new Exception("CallResult function was null, you must either set it in the CallResult Constructor or in Set()");
            m_hAPICall = hAPICall;
            if (!waiting.Contains(this)) waiting.Add(this);
        }

        internal static void Deliver(SteamAPICall_t handle, T result)
        {
            foreach (var cr in waiting.ToArray())
            {
                if (cr.m_hAPICall != handle) continue;
                cr.m_hAPICall = SteamAPICall_t.Invalid;
                waiting.Remove(cr);
                cr.m_Func(result, false);
            }
        }
    }
}

// Stand-in engine controls of the Data folder (StandIn.Engine): the input device state, PlayerPrefs reload, and finishing data operations at the end of a frame.
using System;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static partial class Engine
    {
        static readonly List<AsyncOperation> dataOpsToFinish = new List<AsyncOperation>();
        static readonly ConcurrentQueue<(int generation, Action apply)> dataCompletions = new ConcurrentQueue<(int, Action)>();
        static volatile int dataGeneration;

        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void HoldKey(KeyCode key) => Input.Hold(key);
        public static void ReleaseKey(KeyCode key) => Input.Release(key);
        public static void SetAxis(string axisName, float value) => Input.SetAxis(axisName, value);
        public static void SetButton(string buttonName, bool pressed) => Input.SetButton(buttonName, pressed);
        public static void SetJoystickNames(params string[] names) => Input.SetJoystickNames(names);
        public static void SetMousePosition(Vector3 position) => Input.mousePosition = position;
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed) Input.Hold(KeyCode.Mouse0 + button); else Input.Release(KeyCode.Mouse0 + button);
        }
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);
        public static void SetAcceleration(Vector3 acceleration) => Input.acceleration = acceleration;
        public static void ReloadPlayerPrefs() => PlayerPrefs.Drop();
        // Art under a Resources folder of the project (not shipped here): Resources.Load(path) answers this asset.
        public static void AddResource(string path, UnityEngine.Object asset) => Resources.Add(path, asset);

        // An operation that becomes done at the end of the current (or next) frame.
        internal static void FinishAtEndOfFrame(AsyncOperation op) => dataOpsToFinish.Add(op);

        // Work finished on a background thread, applied on the main thread at the end of a frame.
        internal static int DataGeneration => dataGeneration;
        internal static void PostCompletion(int generation, Action apply) => dataCompletions.Enqueue((generation, apply));

        // A web request sent during a frame is answered by the end of that frame, so runs repeat exactly.
        static readonly object requestsLock = new object();
        static int requestsInFlight;
        internal static void RequestStarted() { lock (requestsLock) requestsInFlight++; }
        internal static void RequestEnded() { lock (requestsLock) { requestsInFlight--; Monitor.PulseAll(requestsLock); } }

        static partial void OnEndOfFrame()
        {
            lock (requestsLock)
            {
                var limit = DateTime.UtcNow.AddSeconds(60);
                while (requestsInFlight > 0 && DateTime.UtcNow < limit) Monitor.Wait(requestsLock, 100);
            }
            Input.EndFrame();
            var ops = dataOpsToFinish.ToArray();
            dataOpsToFinish.Clear();
            foreach (var op in ops) op.Complete();
            while (dataCompletions.TryDequeue(out var c))
                if (c.generation == dataGeneration) c.apply();
        }

        static partial void OnReset()
        {
            Input.ResetState();
            PlayerPrefs.Drop();
            Resources.ResetState();
            AssetBundle.ResetState();
            Social.ResetState();
            dataOpsToFinish.Clear();
            dataGeneration++;
            while (dataCompletions.TryDequeue(out _)) { }
        }
    }
}

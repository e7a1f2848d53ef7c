// Stand-in engine control (StandIn.Engine): the frame loop, the clocks, scene-load timing, reset and quit.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static partial class Engine
    {
        internal const double TimeEpsilon = 1e-6;

        public static float FrameStep { get; set; } = 0.02f;
        public static bool QuitRequested { get; private set; }
        public static string LoadedSceneName => SceneManager.ActiveName;
        internal static string PersistentDataPathSetting { get; private set; }
        internal static bool InFrame { get; private set; }
        internal static int FixedStepCount { get; private set; }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        sealed class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; public int frame; }
        static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();

        static partial void OnFixedStep(float dt);
        static partial void OnEndOfFrame();
        static partial void OnReset();

        public static void SetPersistentDataPath(string path) => PersistentDataPathSetting = path;

        // Decimal round-trip turns 0.02f into exactly 0.02 so runs add up as written.
        static double Exact(float f) => (double)(decimal)f;

        public static void Step()
        {
            if (InFrame) throw new InvalidOperationException("Engine.Step called from inside a frame.");
            InFrame = true;
            try
            {
                // 1) clocks
                double step = Exact(FrameStep), scaled = step * Exact(Time.timeScale);
                Time.frames++;
                Time.unscaledFrameDelta = (float)step;
                Time.unscaledTimeD += step;
                Time.frameDelta = (float)scaled;
                Time.timeD += scaled;
                // 2) Start
                RunStarts();
                // 3) fixed steps
                double fdt = Exact(Time.fixedDeltaTime);
                while (Time.fixedTimeD + fdt <= Time.timeD + TimeEpsilon)
                {
                    Time.fixedTimeD += fdt;
                    FixedStepCount++;
                    Time.inFixedStep = true;
                    try
                    {
                        RunMessage("FixedUpdate");
                        OnFixedStep(Time.fixedDeltaTime);
                        ResumeCoroutines(WaitKind.FixedUpdate);
                    }
                    finally { Time.inFixedStep = false; }
                }
                RunStarts();
                // 4) stand-in components, 5) Update
                RunStandInUpdates();
                RunMessage("Update");
                // 6) coroutines, 7) Invoke timers
                ResumeCoroutines(WaitKind.Frame);
                RunInvokes();
                // 8) LateUpdate, OnGUI (its layout event), 9) end-of-frame coroutines
                RunMessage("LateUpdate");
                RunMessage("OnGUI");
                ResumeCoroutines(WaitKind.EndOfFrame);
                // 10) destruction, scene loads
                RunPendingDestroys();
                RunPendingLoads();
                Objects.RemoveAll(g => g.destroyed);
                // 11) hooks of the other folders
                OnEndOfFrame();
            }
            finally { InFrame = false; }
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }
        public static void RunSeconds(float s)
        {
            int n = (int)Math.Ceiling(Exact(s) / Exact(FrameStep) - TimeEpsilon);
            RunFrames(n);
        }

        public static void Reset()
        {
            if (InFrame) throw new InvalidOperationException("Engine.Reset called from inside a frame.");
            foreach (var go in Objects.ToArray())
                if (!go.destroyed && !go.assetRoot && go.transform.parent == null) DestroyNow(go);
            Objects.RemoveAll(g => g.destroyed || !g.InScene);   // assets stay usable by whoever holds them, but the frame loop no longer walks them
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            pendingLoads.Clear();
            SceneManager.ResetScenes();
            Time.ResetClocks();
            UnityEngine.Random.ResetState();
            FrameStep = 0.02f;
            FixedStepCount = 0;
            QuitRequested = false;
            OnReset();
            ResetDone?.Invoke();
        }

        // Outside products' stand-ins (stubs/<product>) clear their state here when the engine resets.
        internal static event Action ResetDone;

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Console.WriteLine("[StandIn] Application.Quit");
            foreach (var mb in LiveBehaviours("OnApplicationQuit", false, true)) Call(mb, FindMessage(mb.GetType(), "OnApplicationQuit"), null);
        }

        internal static void RequestSceneLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (op == null && !InFrame) { SceneManager.PerformLoad(name, mode); return; }
            pendingLoads.Add(new PendingLoad { name = name, mode = mode, op = op, frame = Time.frameCount });
        }

        static void RunPendingLoads()
        {
            foreach (var p in pendingLoads.ToArray())
            {
                if (p.op != null)
                {
                    if (Time.frameCount <= p.frame) continue;
                    if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; continue; }
                }
                pendingLoads.Remove(p);
                SceneManager.PerformLoad(p.name, p.mode);
                p.op?.Complete();
            }
        }
    }
}

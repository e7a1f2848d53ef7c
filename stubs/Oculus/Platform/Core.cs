// Stand-in for the Oculus Platform SDK's Core, Request, Request<T> and CallbackRunner: answers wait in a queue and reach their OnComplete callbacks on Request.RunCallbacks(), which a persistent runner calls every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Oculus.Platform
{
    public static class Core
    {
        static bool initialized;

        public static bool IsInitialized() => initialized;

        public static Request AsyncInitialize(string appId = null)
        {
            initialized = true;
            return new Request(new Message(Message.MessageType.Platform_InitializeWindowsAsynchronous, null));
        }

        static Core() { StandIn.Engine.ResetDone += ResetState; }

        // Forgets the session, the waiting answers and the stored achievements and leaderboards, as a new process would (for StandIn.Engine.Reset).
        internal static void ResetState()
        {
            initialized = false;
            Request.ForgetPending();
            Achievements.ResetState();
            Leaderboards.ResetState();
        }

        // Calls made before initialisation get no request, as in the SDK.
        internal static bool Check()
        {
            if (!initialized) Debug.LogError("Oculus.Platform.Core is not initialized.");
            return initialized;
        }
    }

    public class Request
    {
        static ulong lastRequestID;
        static readonly List<Request> pending = new List<Request>();
        static CallbackRunner runner;

        internal readonly Message answer;
        Message.Callback callback;

        internal Request(Message answer)
        {
            RequestID = answer.RequestID = ++lastRequestID;
            this.answer = answer;
            pending.Add(this);
            if (runner == null) runner = new GameObject("Oculus.Platform.CallbackRunner").AddComponent<CallbackRunner>();
        }

        public ulong RequestID { get; set; }

        public Request OnComplete(Message.Callback callback)
        {
            this.callback = callback;
            return this;
        }

        internal virtual void Deliver() => callback?.Invoke(answer);

        internal static void ForgetPending() => pending.Clear();

        // Delivers the waiting answers in order (at most `limit` of them; 0 means all).
        public static void RunCallbacks(uint limit = 0)
        {
            int n = limit == 0 ? pending.Count : (int)Math.Min(limit, (uint)pending.Count);
            var due = pending.GetRange(0, n);
            pending.RemoveRange(0, n);
            foreach (var r in due)
            {
                try { r.Deliver(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public sealed class Request<T> : Request
    {
        Message<T>.Callback callback;

        internal Request(Message<T> answer) : base(answer) { }

        public Request<T> OnComplete(Message<T>.Callback callback)
        {
            this.callback = callback;
            return this;
        }

        internal override void Deliver()
        {
            if (callback != null) callback((Message<T>)answer);
            else base.Deliver();
        }
    }

    public class CallbackRunner : MonoBehaviour
    {
        public bool IsPersistantBetweenSceneLoads = true;

        void Awake()
        {
            if (IsPersistantBetweenSceneLoads) DontDestroyOnLoad(gameObject);
        }

        void Update() => Request.RunCallbacks();
    }
}

// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvents whose Invoke really calls every listener in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialised data: a clone made by Instantiate starts without them, as in Unity.
        [NonSerialized] private List<Delegate> calls;
        [NonSerialized] private Delegate[] snapshot;

        private protected void AddCall(Delegate d)
        {
            if (d == null) return;
            (calls ??= new List<Delegate>()).Add(d);
            snapshot = null;
        }

        private protected void RemoveCall(Delegate d)
        {
            if (calls != null && calls.RemoveAll(c => c.Equals(d)) > 0) snapshot = null;
        }

        public void RemoveAllListeners() { calls?.Clear(); snapshot = null; }

        // The list as it stood when Invoke began: listeners added or removed during an Invoke take effect next time.
        private protected Delegate[] Calls()
        {
            if (calls == null) return Array.Empty<Delegate>();
            return snapshot ??= calls.ToArray();
        }

        // A listener whose target is a destroyed UnityEngine.Object is skipped, as Unity does.
        private protected static bool Alive(Delegate d) => !(d.Target is UnityEngine.Object o) || o != null;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (var d in Calls()) if (Alive(d)) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (var d in Calls()) if (Alive(d)) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (var d in Calls()) if (Alive(d)) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var d in Calls()) if (Alive(d)) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }
}

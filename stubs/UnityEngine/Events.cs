// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent lists of runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> calls = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) calls.Add(call); }
        internal void Remove(Delegate call) { calls.RemoveAll(d => d.Equals(call)); }
        // Listeners added or removed while invoking take effect from the next Invoke.
        internal Delegate[] Calls() => calls.ToArray();

        public void RemoveAllListeners() { calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction a in Calls()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
    }
}

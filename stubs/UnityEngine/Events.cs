// Stand-in for the Unity engine (UnityEngine.Events): UnityAction delegates and UnityEvent lists of runtime and persistent (scene) listeners; UnityEventTools (UnityEditor.Events) adds the latter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> calls = new List<Delegate>();
        // A scene's (inspector) listeners: called first, kept by RemoveAllListeners, as in Unity.
        [NonSerialized] internal readonly List<Delegate> persistent = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) calls.Add(call); }
        // Listeners added or removed while invoking take effect from the next Invoke.
        internal Delegate[] Calls() => persistent.Concat(calls).ToArray();

        public void RemoveAllListeners() { calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (UnityAction a in Calls()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
    }
}

namespace UnityEditor.Events
{
    /// The editor's way to add a scene's (persistent) listener; scenes built in code use it.
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEngine.Events.UnityEvent e, UnityEngine.Events.UnityAction call) => e.persistent.Add(call);
        public static void AddPersistentListener<T0>(UnityEngine.Events.UnityEvent<T0> e, UnityEngine.Events.UnityAction<T0> call) => e.persistent.Add(call);
    }
}

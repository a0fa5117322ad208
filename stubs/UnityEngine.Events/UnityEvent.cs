// Headless stand-in for Unity's UnityEvent family (UnityEngine.Events): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>Removes every listener added at run time.</summary>
        public abstract void RemoveAllListeners();

        public override string ToString() { return base.ToString() + " " + GetType().FullName; }
    }

    /// <summary>Listeners are called in the order they were added; Invoke works on a copy, so a listener may change the list.</summary>
    [Serializable]
    public abstract class UnityEventListeners<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        // Runtime listeners are not carried over by Instantiate, as in Unity.
        [NonSerialized]
        private readonly List<TDelegate> _listeners = new List<TDelegate>();

        protected void Add(TDelegate call)
        {
            if (call != null) _listeners.Add(call);
        }

        public override void RemoveAllListeners() { _listeners.Clear(); }

        protected TDelegate[] Snapshot() { return _listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventListeners<UnityAction>
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void Invoke()
        {
            foreach (var l in Snapshot()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventListeners<UnityAction<T0>>
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var l in Snapshot()) l(arg0);
        }
    }
}

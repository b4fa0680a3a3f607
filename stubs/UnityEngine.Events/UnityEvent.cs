// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent with
// runtime listeners (not carried by Instantiate, as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 parArg0);

    /// <summary>
    /// This stub keeps only runtime listeners. Unity's UnityEventBase also holds persistent
    /// listeners set in the inspector, which Invoke calls too and RemoveAllListeners leaves in
    /// place.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> vListeners;

        private List<Delegate> Listeners { get { return vListeners ?? (vListeners = new List<Delegate>()); } }

        protected void AddDelegate(Delegate parCall) { Listeners.Add(parCall); }

        protected void RemoveDelegate(Delegate parCall) { Listeners.RemoveAll(locCall => locCall.Equals(parCall)); }

        public void RemoveAllListeners() { Listeners.Clear(); }

        // A copy, so listeners may add or remove listeners while the event runs.
        protected Delegate[] Snapshot() { return Listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction parCall) { AddDelegate(parCall); }
        public void RemoveListener(UnityAction parCall) { RemoveDelegate(parCall); }

        public void Invoke()
        {
            foreach (Delegate locCall in Snapshot())
            {
                ((UnityAction)locCall)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> parCall) { AddDelegate(parCall); }
        public void RemoveListener(UnityAction<T0> parCall) { RemoveDelegate(parCall); }

        public void Invoke(T0 parArg0)
        {
            foreach (Delegate locCall in Snapshot())
            {
                ((UnityAction<T0>)locCall)(parArg0);
            }
        }
    }
}

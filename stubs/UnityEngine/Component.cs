// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (lifecycle state, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// After Destroy, transform, tag, name and the lookups still reach the old GameObject, where
    /// Unity would throw a MissingReferenceException.
    /// </summary>
    public class Component : Object
    {
        internal GameObject vGameObject;
        internal bool vAwoken;
        internal bool vEnabledState;
        internal bool vStarted;

        public GameObject gameObject { get { return vGameObject; } }
        public Transform transform { get { return vGameObject.vTransform; } }
        public override string name
        {
            get { return vGameObject != null ? vGameObject.name : base.name; }
            set { if (vGameObject != null) vGameObject.name = value; else base.name = value; }
        }
        public string tag { get { return vGameObject.tag; } set { vGameObject.tag = value; } }

        internal override bool IsAlive { get { return !vDestroyed && vGameObject != null && !vGameObject.vDestroyed; } }
        internal virtual bool IsEnabledFlag { get { return true; } }

        public T GetComponent<T>() { return vGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return vGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return vGameObject.GetComponentInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>() { return vGameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool parIncludeInactive) { return vGameObject.GetComponentsInChildren<T>(parIncludeInactive); }
    }

    public class Behaviour : Component
    {
        private bool vEnabled = true;

        public bool enabled
        {
            get { return vEnabled; }
            set
            {
                if (vEnabled != value)
                {
                    vEnabled = value;
                    Engine.Refresh(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return vEnabledState; } }
        internal override bool IsEnabledFlag { get { return vEnabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> vCoroutines = new List<Coroutine>();

        // Runs the routine at once up to its first yield, then once a frame after Update.
        public Coroutine StartCoroutine(IEnumerator parRoutine)
        {
            if (parRoutine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!IsAlive || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine locCoroutine = new Coroutine(this, parRoutine);
            vCoroutines.Add(locCoroutine);
            locCoroutine.Step(true);
            return locCoroutine;
        }

        public void StopCoroutine(Coroutine parCoroutine)
        {
            if (parCoroutine != null && parCoroutine.vOwner == this)
            {
                parCoroutine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine locCoroutine in vCoroutines.ToArray())
            {
                locCoroutine.Stop();
            }
        }
    }
}

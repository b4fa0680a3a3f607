// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object (name, fake null
// after Destroy, Destroy at the end of the frame, Instantiate cloning a whole object tree).
using System;

namespace UnityEngine
{
    public class Object
    {
        private static int vNextId;
        private string vName = "";
        private readonly int vId = ++vNextId;
        internal bool vDestroyed;

        public virtual string name { get { return vName; } set { vName = value; } }

        // Unity's fake null: a destroyed object compares equal to null.
        internal virtual bool IsAlive { get { return !vDestroyed; } }

        public static bool operator ==(Object parA, Object parB)
        {
            bool locANull = (object)parA == null || !parA.IsAlive;
            bool locBNull = (object)parB == null || !parB.IsAlive;
            if (locANull || locBNull)
            {
                return locANull && locBNull;
            }
            return ReferenceEquals(parA, parB);
        }
        public static bool operator !=(Object parA, Object parB) { return !(parA == parB); }
        public static implicit operator bool(Object parObject) { return (object)parObject != null && parObject.IsAlive; }

        public override bool Equals(object parOther)
        {
            return parOther == null ? !IsAlive : parOther is Object && this == (Object)parOther;
        }
        public override int GetHashCode() { return vId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Destroy takes effect at the end of the current frame.
        public static void Destroy(Object parObject) { Engine.ScheduleDestroy(parObject); }

        public static T Instantiate<T>(T parOriginal) where T : Object
        {
            return (T)Engine.Clone(parOriginal, null);
        }
        public static T Instantiate<T>(T parOriginal, Transform parParent) where T : Object
        {
            return (T)Engine.Clone(parOriginal, parParent);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] locAll = FindObjectsOfType<T>();
            return locAll.Length > 0 ? locAll[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll<T>(); }

        // A non-scene object (material, mesh, scriptable object) cloned by Instantiate.
        internal virtual Object CloneAsset()
        {
            Object locClone = (Object)Activator.CreateInstance(GetType(), true);
            Serializer.CopyFields(this, locClone, null);
            return locClone;
        }
    }
}

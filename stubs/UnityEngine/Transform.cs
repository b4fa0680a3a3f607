// Stand-in for the Unity engine: Transform and RectTransform (local pose, world pose through the
// parent chain, children, Rotate/Translate in self space).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 vLocalPosition = Vector3.zero;
        internal Quaternion vLocalRotation = Quaternion.identity;
        internal Vector3 vLocalScale = Vector3.one;
        internal Transform vParent;
        internal readonly List<Transform> vChildren = new List<Transform>();

        public Vector3 localPosition { get { return vLocalPosition; } set { vLocalPosition = value; } }
        public Quaternion localRotation { get { return vLocalRotation; } set { vLocalRotation = Quaternion.Normalize(value); } }
        public Vector3 localScale { get { return vLocalScale; } set { vLocalScale = value; } }

        public Vector3 position
        {
            get { return vParent == null ? vLocalPosition : vParent.TransformPoint(vLocalPosition); }
            set { vLocalPosition = vParent == null ? value : vParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return vParent == null ? vLocalRotation : vParent.rotation * vLocalRotation; }
            set { localRotation = vParent == null ? value : Quaternion.Inverse(vParent.rotation) * value; }
        }

        public Vector3 localEulerAngles { get { return vLocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        // Product of the scales up the chain (exact when the scales are uniform).
        public Vector3 lossyScale { get { return vParent == null ? vLocalScale : Vector3.Scale(vParent.lossyScale, vLocalScale); } }

        /// <summary>
        /// This property is read-only here. Unity's Transform.parent also has a setter, which acts
        /// like SetParent(value, true).
        /// </summary>
        public Transform parent { get { return vParent; } }
        public int childCount { get { return vChildren.Count; } }

        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here. Unity throws a
        /// UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int parIndex) { return vChildren[parIndex]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(vChildren).GetEnumerator(); }

        public bool IsChildOf(Transform parParent)
        {
            for (Transform locT = this; locT != null; locT = locT.vParent)
            {
                if (locT == parParent)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetParent(Transform parParent) { SetParent(parParent, true); }

        public void SetParent(Transform parParent, bool parWorldPositionStays)
        {
            if (parParent != null && parParent.IsChildOf(this))
            {
                Debug.LogError("Cannot make '" + name + "' a child of itself or of its own child.");
                return;
            }
            bool locWasActive = gameObject.activeInHierarchy;
            Vector3 locPosition = position;
            Quaternion locRotation = rotation;
            Vector3 locScale = lossyScale;
            if (vParent != null)
            {
                vParent.vChildren.Remove(this);
            }
            vParent = parParent;
            if (parParent != null)
            {
                parParent.vChildren.Add(this);
            }
            if (parWorldPositionStays)
            {
                position = locPosition;
                rotation = locRotation;
                Vector3 locParentScale = parParent == null ? Vector3.one : parParent.lossyScale;
                vLocalScale = new Vector3(Divide(locScale.x, locParentScale.x), Divide(locScale.y, locParentScale.y), Divide(locScale.z, locParentScale.z));
            }
            if (locWasActive != gameObject.activeInHierarchy)
            {
                Engine.RefreshTree(gameObject);
            }
        }

        private static float Divide(float parA, float parB) { return parB == 0f ? 0f : parA / parB; }

        public Vector3 TransformPoint(Vector3 parPoint)
        {
            Vector3 locLocal = vLocalPosition + vLocalRotation * Vector3.Scale(vLocalScale, parPoint);
            return vParent == null ? locLocal : vParent.TransformPoint(locLocal);
        }

        public Vector3 InverseTransformPoint(Vector3 parPoint)
        {
            Vector3 locInParent = vParent == null ? parPoint : vParent.InverseTransformPoint(parPoint);
            Vector3 locUnrotated = Quaternion.Inverse(vLocalRotation) * (locInParent - vLocalPosition);
            return new Vector3(Divide(locUnrotated.x, vLocalScale.x), Divide(locUnrotated.y, vLocalScale.y), Divide(locUnrotated.z, vLocalScale.z));
        }

        // Both in self space: the turn and the move are along the object's own axes.
        public void Rotate(float parX, float parY, float parZ) { localRotation = vLocalRotation * Quaternion.Euler(parX, parY, parZ); }
        public void Translate(float parX, float parY, float parZ) { position = position + rotation * new Vector3(parX, parY, parZ); }

        // AddComponent<RectTransform>() on a plain object swaps its Transform for a RectTransform.
        internal RectTransform ReplaceWithRect()
        {
            RectTransform locRect = new RectTransform();
            locRect.vLocalPosition = vLocalPosition;
            locRect.vLocalRotation = vLocalRotation;
            locRect.vLocalScale = vLocalScale;
            locRect.vParent = vParent;
            if (vParent != null)
            {
                vParent.vChildren[vParent.vChildren.IndexOf(this)] = locRect;
            }
            foreach (Transform locChild in vChildren)
            {
                locChild.vParent = locRect;
                locRect.vChildren.Add(locChild);
            }
            vChildren.Clear();
            gameObject.vComponents.Remove(this);
            gameObject.AttachComponent(locRect);
            vDestroyed = true;
            return locRect;
        }
    }

    /// <summary>
    /// This class is empty here. None of Unity's RectTransform members, such as anchors, pivot,
    /// sizeDelta or rect, exist, so it behaves as a plain Transform.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}

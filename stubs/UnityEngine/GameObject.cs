// Stand-in for the Unity engine: GameObject (components, activation, tag).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps components in a list with the Transform first, and lookups walk that list in order,
    /// skipping components marked destroyed; activeInHierarchy and the prefab check walk up the
    /// parent chain on each call.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> vComponents = new List<Component>();
        internal Transform vTransform;
        internal bool vActiveSelf = true;
        // A prefab built by the host: no lifecycle runs on it or its children, Find skips them.
        internal bool vIsAsset;

        /// <summary>
        /// Any string is accepted here, while Unity rejects setting a tag not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string parName) : this(parName, false) { }

        internal GameObject(string parName, bool parIsAsset)
        {
            name = parName;
            vIsAsset = parIsAsset;
            AttachComponent(new Transform());
            Engine.Register(this);
        }

        public Transform transform { get { return vTransform; } }
        public bool activeSelf { get { return vActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform locT = vTransform; locT != null; locT = locT.vParent)
                {
                    if (!locT.vGameObject.vActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal bool IsAssetTree
        {
            get
            {
                for (Transform locT = vTransform; locT != null; locT = locT.vParent)
                {
                    if (locT.vGameObject.vIsAsset)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (vActiveSelf == value)
            {
                return;
            }
            vActiveSelf = value;
            Engine.RefreshTree(this);
        }

        public bool CompareTag(string parTag) { return tag == parTag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type parType)
        {
            if (parType == typeof(Transform))
            {
                return vTransform;
            }
            if (parType == typeof(RectTransform))
            {
                return vTransform as RectTransform ?? vTransform.ReplaceWithRect();
            }
            // Only the first required type is added here; Unity's RequireComponent can name up to
            // three types and adds each one that is missing.
            foreach (RequireComponent locRequire in parType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(locRequire.m_Type0) == null)
                {
                    AddComponent(locRequire.m_Type0);
                }
            }
            Component locComponent = (Component)Activator.CreateInstance(parType, true);
            Serializer.InitDefaults(locComponent);
            AttachComponent(locComponent);
            Engine.Refresh(locComponent);
            return locComponent;
        }

        internal void AttachComponent(Component parComponent)
        {
            parComponent.vGameObject = this;
            if (parComponent is Transform)
            {
                vTransform = (Transform)parComponent;
                vComponents.Insert(0, parComponent);
            }
            else
            {
                vComponents.Add(parComponent);
            }
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type parType)
        {
            foreach (Component locComponent in vComponents)
            {
                if (parType.IsInstanceOfType(locComponent) && !locComponent.vDestroyed)
                {
                    return locComponent;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> locResult = new List<T>();
            foreach (Component locComponent in vComponents)
            {
                if (locComponent is T && !locComponent.vDestroyed)
                {
                    locResult.Add((T)(object)locComponent);
                }
            }
            return locResult.ToArray();
        }

        public T GetComponentInChildren<T>(bool parIncludeInactive)
        {
            T[] locAll = GetComponentsInChildren<T>(parIncludeInactive);
            return locAll.Length > 0 ? locAll[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool parIncludeInactive)
        {
            List<T> locResult = new List<T>();
            foreach (GameObject locGo in Engine.Subtree(this))
            {
                if (parIncludeInactive || locGo.activeInHierarchy)
                {
                    locResult.AddRange(locGo.GetComponents<T>());
                }
            }
            return locResult.ToArray();
        }
    }
}

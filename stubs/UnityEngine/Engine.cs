// Stand-in for the Unity engine: the scene and frame loop behind EngineHost (not part of Unity's API).
// Objects run in creation order; lifecycle messages are found by reflection on any Component.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Register collects scene objects. Refresh and RefreshTree send Awake, OnEnable and OnDisable
    /// as activity and enabled flags change. RunFrame drives Start, Update, coroutine steps, tweens
    /// and LateUpdate, then performs the destroys queued by ScheduleDestroy. Clone builds
    /// Instantiate's copies and holds messages back until the tree is complete. Unlike Unity's
    /// player loop, there is no FixedUpdate, physics or rendering step.
    /// </summary>
    internal static class Engine
    {
        private sealed class Messages
        {
            /// <summary>
            /// Only these seven messages are ever looked up, so Unity callbacks such as
            /// FixedUpdate, OnGUI, OnApplicationQuit or collision and trigger events are never
            /// called on any component.
            /// </summary>
            public readonly MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;

            public Messages(Type parType)
            {
                Awake = FindMessage(parType, "Awake");
                OnEnable = FindMessage(parType, "OnEnable");
                Start = FindMessage(parType, "Start");
                Update = FindMessage(parType, "Update");
                LateUpdate = FindMessage(parType, "LateUpdate");
                OnDisable = FindMessage(parType, "OnDisable");
                OnDestroy = FindMessage(parType, "OnDestroy");
            }
        }

        private static readonly Dictionary<Type, Messages> vMessages = new Dictionary<Type, Messages>();
        private static List<GameObject> vObjects = new List<GameObject>();
        private static List<Object> vToDestroy = new List<Object>();
        // While a clone is being assembled, no lifecycle message runs.
        private static int vSuspended;

        internal static void Register(GameObject parObject)
        {
            if (!parObject.vIsAsset)
            {
                vObjects.Add(parObject);
            }
        }

        internal static T[] FindAll<T>() where T : Object
        {
            List<T> locResult = new List<T>();
            foreach (GameObject locGo in vObjects)
            {
                if (!locGo.IsAlive || !locGo.activeInHierarchy || locGo.IsAssetTree)
                {
                    continue;
                }
                if (locGo is T)
                {
                    locResult.Add((T)(Object)locGo);
                }
                locResult.AddRange(locGo.GetComponents<T>());
            }
            return locResult.ToArray();
        }

        internal static List<GameObject> Subtree(GameObject parRoot)
        {
            List<GameObject> locResult = new List<GameObject>();
            AddSubtree(parRoot.vTransform, locResult);
            return locResult;
        }

        private static void AddSubtree(Transform parTransform, List<GameObject> parResult)
        {
            parResult.Add(parTransform.vGameObject);
            foreach (Transform locChild in parTransform.vChildren)
            {
                AddSubtree(locChild, parResult);
            }
        }

        private static Messages GetMessages(Type parType)
        {
            Messages locMessages;
            if (!vMessages.TryGetValue(parType, out locMessages))
            {
                locMessages = new Messages(parType);
                vMessages[parType] = locMessages;
            }
            return locMessages;
        }

        private static MethodInfo FindMessage(Type parType, string parName)
        {
            for (Type locType = parType; locType != null && locType != typeof(Object); locType = locType.BaseType)
            {
                MethodInfo locMethod = locType.GetMethod(parName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (locMethod != null)
                {
                    return locMethod;
                }
            }
            return null;
        }

        internal static void Send(object parTarget, MethodInfo parMethod)
        {
            if (parMethod == null)
            {
                return;
            }
            try
            {
                object locResult = parMethod.Invoke(parTarget, null);
                if (locResult is System.Collections.IEnumerator && parTarget is MonoBehaviour)
                {
                    ((MonoBehaviour)parTarget).StartCoroutine((System.Collections.IEnumerator)locResult);
                }
            }
            catch (TargetInvocationException locException)
            {
                LogException(locException.InnerException ?? locException);
            }
        }

        internal static void SendMessage(object parTarget, string parName)
        {
            Messages locMessages = GetMessages(parTarget.GetType());
            Send(parTarget, (MethodInfo)typeof(Messages).GetField(parName).GetValue(locMessages));
        }

        internal static void LogException(Exception parException)
        {
            EngineHost.Exceptions.Add(parException);
            Debug.LogException(parException);
        }

        // Brings a component's Awake / OnEnable / OnDisable state in line with its object's activity.
        internal static void Refresh(Component parComponent)
        {
            GameObject locGo = parComponent.vGameObject;
            if (vSuspended > 0 || !parComponent.IsAlive || locGo.IsAssetTree)
            {
                return;
            }
            Messages locMessages = GetMessages(parComponent.GetType());
            bool locActive = locGo.activeInHierarchy;
            if (locActive && !parComponent.vAwoken)
            {
                parComponent.vAwoken = true;
                Send(parComponent, locMessages.Awake);
                if (!parComponent.IsAlive)
                {
                    return;
                }
                locActive = locGo.activeInHierarchy;
            }
            bool locWanted = locActive && parComponent.IsEnabledFlag;
            if (locWanted && !parComponent.vEnabledState)
            {
                parComponent.vEnabledState = true;
                Send(parComponent, locMessages.OnEnable);
            }
            else if (!locWanted && parComponent.vEnabledState)
            {
                parComponent.vEnabledState = false;
                Send(parComponent, locMessages.OnDisable);
            }
            if (!locGo.activeInHierarchy && parComponent is MonoBehaviour)
            {
                ((MonoBehaviour)parComponent).StopAllCoroutines();
            }
        }

        internal static void RefreshTree(GameObject parRoot)
        {
            foreach (GameObject locGo in Subtree(parRoot))
            {
                foreach (Component locComponent in locGo.vComponents.ToArray())
                {
                    Refresh(locComponent);
                }
            }
        }

        // One frame: Start as due, Update, coroutines, tweens, LateUpdate, then the end-of-frame destroys.
        internal static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();
            ForEachRunning(parComponent =>
            {
                if (!parComponent.vStarted)
                {
                    parComponent.vStarted = true;
                    Send(parComponent, GetMessages(parComponent.GetType()).Start);
                }
            });
            ForEachRunning(parComponent =>
            {
                if (parComponent.vStarted)
                {
                    Send(parComponent, GetMessages(parComponent.GetType()).Update);
                }
            });
            foreach (GameObject locGo in vObjects.ToArray())
            {
                foreach (Component locComponent in locGo.vComponents.ToArray())
                {
                    MonoBehaviour locBehaviour = locComponent as MonoBehaviour;
                    if (locBehaviour != null && locBehaviour.vCoroutines.Count > 0)
                    {
                        foreach (Coroutine locCoroutine in locBehaviour.vCoroutines.ToArray())
                        {
                            locCoroutine.Step(false);
                        }
                    }
                }
            }
            EngineHost.RaiseTweenUpdate(Time.deltaTime);
            ForEachRunning(parComponent =>
            {
                if (parComponent.vStarted)
                {
                    Send(parComponent, GetMessages(parComponent.GetType()).LateUpdate);
                }
            });
            while (vToDestroy.Count > 0)
            {
                List<Object> locBatch = vToDestroy;
                vToDestroy = new List<Object>();
                foreach (Object locObject in locBatch)
                {
                    DestroyNow(locObject);
                }
            }
            Input.EndFrame();
        }

        private static void ForEachRunning(Action<Component> parAction)
        {
            foreach (GameObject locGo in vObjects.ToArray())
            {
                if (!locGo.IsAlive || !locGo.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component locComponent in locGo.vComponents.ToArray())
                {
                    if (locComponent.vEnabledState && locComponent.IsAlive)
                    {
                        parAction(locComponent);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object parObject)
        {
            if ((object)parObject != null && !vToDestroy.Contains(parObject))
            {
                vToDestroy.Add(parObject);
            }
        }

        internal static void DestroyNow(Object parObject)
        {
            if ((object)parObject == null || parObject.vDestroyed)
            {
                return;
            }
            if (parObject is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            GameObject locRoot = parObject as GameObject;
            if (locRoot == null)
            {
                Component locComponent = parObject as Component;
                if (locComponent != null)
                {
                    DestroyComponent(locComponent);
                    locComponent.vGameObject.vComponents.Remove(locComponent);
                }
                parObject.vDestroyed = true;
                return;
            }
            List<GameObject> locTree = Subtree(locRoot);
            foreach (GameObject locGo in locTree)
            {
                foreach (Component locComponent in locGo.vComponents.ToArray())
                {
                    DestroyComponent(locComponent);
                }
            }
            foreach (GameObject locGo in locTree)
            {
                locGo.vDestroyed = true;
            }
            Transform locParent = locRoot.vTransform.vParent;
            if (locParent != null)
            {
                locParent.vChildren.Remove(locRoot.vTransform);
            }
            vObjects.RemoveAll(parGo => parGo.vDestroyed);
        }

        private static void DestroyComponent(Component parComponent)
        {
            if (parComponent.vDestroyed)
            {
                return;
            }
            Messages locMessages = GetMessages(parComponent.GetType());
            if (parComponent is MonoBehaviour)
            {
                ((MonoBehaviour)parComponent).StopAllCoroutines();
            }
            if (parComponent.vEnabledState)
            {
                parComponent.vEnabledState = false;
                Send(parComponent, locMessages.OnDisable);
            }
            if (parComponent.vAwoken)
            {
                Send(parComponent, locMessages.OnDestroy);
            }
            parComponent.vDestroyed = true;
        }

        // Instantiate: a GameObject tree (or a component's tree) is cloned with every component and
        // its serialized fields, references into the tree remapped; other objects clone themselves.
        internal static Object Clone(Object parOriginal, Transform parParent)
        {
            if (!parOriginal)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject locSourceRoot = parOriginal is GameObject ? (GameObject)parOriginal : parOriginal is Component ? ((Component)parOriginal).vGameObject : null;
            if (locSourceRoot == null)
            {
                Object locAsset = parOriginal.CloneAsset();
                locAsset.name = parOriginal.name + "(Clone)";
                if (locAsset is ScriptableObject)
                {
                    SendMessage(locAsset, "Awake");
                    SendMessage(locAsset, "OnEnable");
                }
                return locAsset;
            }
            Dictionary<Object, Object> locMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject locCloneRoot;
            vSuspended++;
            try
            {
                locCloneRoot = CloneTree(locSourceRoot, null, locMap);
                foreach (KeyValuePair<Object, Object> locPair in locMap)
                {
                    if (locPair.Key is Component)
                    {
                        Serializer.CopyFields(locPair.Key, locPair.Value, locMap);
                    }
                }
                locCloneRoot.name = locSourceRoot.name + "(Clone)";
                Transform locSource = locSourceRoot.vTransform;
                Transform locClone = locCloneRoot.vTransform;
                if (parParent == null)
                {
                    locClone.position = locSource.position;
                    locClone.rotation = locSource.rotation;
                    locClone.vLocalScale = locSource.lossyScale;
                    locClone.SetParent(null, true);
                }
                else
                {
                    locClone.SetParent(parParent, false);
                }
            }
            finally
            {
                vSuspended--;
            }
            RefreshTree(locCloneRoot);
            return locMap[parOriginal];
        }

        private static GameObject CloneTree(GameObject parSource, Transform parParent, Dictionary<Object, Object> parMap)
        {
            GameObject locClone = new GameObject(parSource.name, false);
            locClone.vActiveSelf = parSource.vActiveSelf;
            locClone.tag = parSource.tag;
            parMap[parSource] = locClone;
            Transform locSourceTransform = parSource.vTransform;
            Transform locTransform = locSourceTransform is RectTransform ? locClone.vTransform.ReplaceWithRect() : locClone.vTransform;
            locTransform.vLocalPosition = locSourceTransform.vLocalPosition;
            locTransform.vLocalRotation = locSourceTransform.vLocalRotation;
            locTransform.vLocalScale = locSourceTransform.vLocalScale;
            parMap[locSourceTransform] = locTransform;
            if (parParent != null)
            {
                locTransform.vParent = parParent;
                parParent.vChildren.Add(locTransform);
            }
            foreach (Component locComponent in parSource.vComponents)
            {
                if (locComponent is Transform || locComponent.vDestroyed)
                {
                    continue;
                }
                Component locCopy = (Component)Activator.CreateInstance(locComponent.GetType(), true);
                locClone.AttachComponent(locCopy);
                Behaviour locBehaviour = locComponent as Behaviour;
                if (locBehaviour != null)
                {
                    ((Behaviour)locCopy).enabled = locBehaviour.enabled;
                }
                parMap[locComponent] = locCopy;
            }
            foreach (Transform locChild in locSourceTransform.vChildren)
            {
                CloneTree(locChild.vGameObject, locTransform, parMap);
            }
            return locClone;
        }

        internal static void Reset()
        {
            vObjects = new List<GameObject>();
            vToDestroy = new List<Object>();
            vSuspended = 0;
        }
    }
}

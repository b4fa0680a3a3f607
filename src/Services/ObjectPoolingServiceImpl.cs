/*
 * Reuses instances of MonoBehaviour prefabs, keyed by the prefab's GameObject. Free instances wait
 * inactive under this object's transform in freeLayouts. GetPooledInstance takes one, or
 * instantiates a new one when the list is empty, and records the instance-to-prefab link in
 * usedLayouts so ReturnPooledObject can put it back in the right list. With pooling disabled,
 * instances are simply instantiated on request and destroyed on return.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tordalor.Services
{
    public class ObjectPoolingServiceImpl : MonoBehaviour, ObjectPoolingService
    {
        [SerializeField] private bool doesEnableObjectPooling = true;

        private readonly Dictionary<GameObject, List<MonoBehaviour>> freeLayouts = new Dictionary<GameObject, List<MonoBehaviour>>();
        /// <summary>
        /// Holds only instances handed out by GetPooledInstance; ReturnPooledObject reads this with
        /// the indexer, which throws KeyNotFoundException for any other instance.
        /// </summary>
        private readonly Dictionary<GameObject, GameObject> usedLayouts = new Dictionary<GameObject, GameObject>();

        public void PreinstantiateObjects<TYPE_OBJECT>(TYPE_OBJECT parPrefab, int parInstancesCount) where TYPE_OBJECT : MonoBehaviour
        {
            // Without a prefab, nothing is created ahead of time.
            if(parPrefab == null)
            {
                return;
            }

            // freeLayouts.Add throws if this prefab already has a list, so preinstantiation must
            // come before any GetPooledInstance or ProvideInstance call for the same prefab, and
            // only once.
            if (doesEnableObjectPooling)
            {
                List<MonoBehaviour> preinstantiatedObjects = new List<MonoBehaviour>();

                TYPE_OBJECT preinstantiatedObject;
                for (int i = 0; i < parInstancesCount; i++)
                {
                    preinstantiatedObject = Instantiate(parPrefab);
                    ResetObjectInstance(preinstantiatedObject);
                    preinstantiatedObjects.Add(preinstantiatedObject);
                }

                freeLayouts.Add(parPrefab.gameObject, preinstantiatedObjects);
            }
        }

        /// <summary>
        /// Adds an instance created elsewhere to the prefab's free list, creating the list if
        /// needed; it is not recorded in usedLayouts.
        /// </summary>
        public void ProvideInstance<TYPE_OBJECT>(TYPE_OBJECT parPrefab, TYPE_OBJECT parInstance) where TYPE_OBJECT : MonoBehaviour
        {
            List<MonoBehaviour> objectsInstancesInPool;

            if (freeLayouts.ContainsKey(parPrefab.gameObject))
            {
                objectsInstancesInPool = freeLayouts[parPrefab.gameObject];
            }
            else
            {
                objectsInstancesInPool = new List<MonoBehaviour>();
                freeLayouts.Add(parPrefab.gameObject, objectsInstancesInPool);
            }

            ResetObjectInstance(parInstance);

            objectsInstancesInPool.Add(parInstance);
        }
        /// <summary>
        /// Destroys only the free instances. Instances currently handed out stay alive and can
        /// still be returned, since the prefab keeps its now empty list.
        /// </summary>
        public void ClearInstances<TYPE_OBJECT>(TYPE_OBJECT parPrefab) where TYPE_OBJECT : MonoBehaviour
        {
            if (freeLayouts.ContainsKey(parPrefab.gameObject))
            {
                foreach(MonoBehaviour layoutInstance in freeLayouts[parPrefab.gameObject])
                {
                    Destroy(layoutInstance.gameObject);
                }
                freeLayouts[parPrefab.gameObject].Clear();
            }
        }

        /// <summary>
        /// A preinstantiated object is no longer visible and under the pool
        /// </summary>
        private void ResetObjectInstance<TYPE_OBJECT>(TYPE_OBJECT parObject) where TYPE_OBJECT : MonoBehaviour
        {
            // With worldPositionStays false, the local values are relative to the pool object, and
            // are then reset.
            parObject.transform.SetParent(transform, false);
            parObject.transform.localPosition = Vector3.zero;
            parObject.transform.localScale = Vector3.one;
            parObject.transform.localRotation = Quaternion.identity;
            parObject.gameObject.SetActive(false);
        }

        public TYPE_OBJECT GetPooledInstance<TYPE_OBJECT>(TYPE_OBJECT parPrefab, Transform parParent = null, bool parActivate = true) where TYPE_OBJECT : MonoBehaviour
        {
            TYPE_OBJECT pooledInstance = default(TYPE_OBJECT);

            if (doesEnableObjectPooling)
            {
                List<MonoBehaviour> objectsInstancesInPool = null;
                if (!freeLayouts.ContainsKey(parPrefab.gameObject))
                {
                    //Preinstantiated objects do not exist for this prefab, instantiate new one, will be added to the pool upon returning
                    objectsInstancesInPool = new List<MonoBehaviour>();
                    freeLayouts.Add(parPrefab.gameObject, objectsInstancesInPool);
                }

                //Return the layout associated with the prefab
                objectsInstancesInPool = freeLayouts[parPrefab.gameObject];

                // Takes the first free instance, and RemoveAt(0) shifts the rest of the list down.
                if (objectsInstancesInPool.Count != 0)
                {
                    pooledInstance = objectsInstancesInPool[0] as TYPE_OBJECT;
                    objectsInstancesInPool.RemoveAt(0);
                }
                else
                {
                    Debug.LogWarningFormat("Haven't found any free instance for {0}. Instantiate a new one", parPrefab.name);
                    pooledInstance = Instantiate(parPrefab);
                }

                // Dictionary.Add throws if this instance is already recorded as in use.
                usedLayouts.Add(pooledInstance.gameObject, parPrefab.gameObject);
            }
            else
            {
                pooledInstance = Instantiate(parPrefab);
            }

            // Without a parent, a pooled instance stays under the pool object and a freshly
            // instantiated one stays at the scene root; the local transform is reset either way.
            if (parParent != null)
            {
                pooledInstance.transform.SetParent(parParent, false);
            }

            pooledInstance.transform.localPosition = Vector3.zero;
            pooledInstance.transform.localScale = Vector3.one;
            pooledInstance.transform.localRotation = Quaternion.identity;
            pooledInstance.gameObject.SetActive(parActivate);

            return pooledInstance;
        }

        /// <summary>
        /// Unity's overloaded == also treats a destroyed object as null, so a destroyed instance is
        /// ignored here.
        /// </summary>
        public void ReturnPooledObject<TYPE_OBJECT>(TYPE_OBJECT parInstance) where TYPE_OBJECT : MonoBehaviour
        {
            //The object is already back in the pool
            if (parInstance == null)
            {
                return;
            }

            if (doesEnableObjectPooling)
            {
                GameObject prefab = usedLayouts[parInstance.gameObject];
                List<MonoBehaviour> freeLayoutsInstances = freeLayouts[prefab];

                // Deactivated and moved back under the pool, but position, scale and rotation are
                // left as they are; GetPooledInstance resets them on the next use.
                parInstance.gameObject.SetActive(false);
                parInstance.transform.SetParent(transform, false);
                freeLayoutsInstances.Add(parInstance);
                usedLayouts.Remove(parInstance.gameObject);
            }
            else
            {
                Destroy(parInstance.gameObject);
            }
        }
    }
}

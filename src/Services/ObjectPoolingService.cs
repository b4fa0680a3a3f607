/*
 * Pools MonoBehaviour instances by prefab: instances are preinstantiated or provided for a prefab,
 * taken with GetPooledInstance and given back with ReturnPooledObject.
 */
using UnityEngine;

namespace Tordalor.Services
{
    public interface ObjectPoolingService : Service
    {
        void PreinstantiateObjects<TYPE_OBJECT>(TYPE_OBJECT parPrefab, int parInstancesCount) where TYPE_OBJECT : MonoBehaviour;
        void ProvideInstance<TYPE_OBJECT>(TYPE_OBJECT parPrefab, TYPE_OBJECT parInstance) where TYPE_OBJECT : MonoBehaviour;
        void ClearInstances<TYPE_OBJECT>(TYPE_OBJECT parPrefab) where TYPE_OBJECT : MonoBehaviour;
        /// <summary>
        /// Without arguments the instance gets no parent and is activated.
        /// </summary>
        TYPE_OBJECT GetPooledInstance<TYPE_OBJECT>(TYPE_OBJECT parPrefab, Transform parParent = null, bool parActivate = true) where TYPE_OBJECT : MonoBehaviour;
        void ReturnPooledObject<TYPE_OBJECT>(TYPE_OBJECT parInstance) where TYPE_OBJECT : MonoBehaviour;
    }
}

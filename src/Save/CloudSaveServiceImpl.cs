/*
 * Implements SaveService and Service by forwarding every call unchanged to a proxy SaveService
 * that the constructor builds. The proxy is a LocalSaveServiceImpl, so keys and values end up in
 * Unity PlayerPrefs, and no cloud storage is reached from this class.
 */
using Tordalor.Services;
using UnityEngine;

namespace Tordalor.Save
{
    public class CloudSaveServiceImpl : SaveService, Service
    {
        /// <summary>
        /// Set once in the constructor and never replaced; every member reads from it.
        /// </summary>
        private SaveService proxySaveService;

        /// <summary>
        /// The proxy exists before any member can be called, so none of the members checks it for
        /// null.
        /// </summary>
        public CloudSaveServiceImpl() 
        {
            if (Application.isEditor)
            {
                proxySaveService = new LocalSaveServiceImpl();
            }
            else
            {
                proxySaveService = new LocalSaveServiceImpl();
            }
        }

        public bool HasKey(string parKey)
        {
            return proxySaveService.HasKey(parKey);
        }

        public string GetString(string parKey)
        {
            return proxySaveService.GetString(parKey);
        }

        /// <summary>
        /// LocalSaveServiceImpl does not override the overloads that take a default value, so they
        /// run the versions it inherits from BaseSaveServiceImpl.
        /// </summary>
        public string GetString(string parKey, string parDefaultValue)
        {
            return proxySaveService.GetString(parKey, parDefaultValue);
        }

        public int GetInt(string parKey)
        {
            return proxySaveService.GetInt(parKey);
        }

        public int GetInt(string parKey, int parDefaultValue)
        {
            return proxySaveService.GetInt(parKey, parDefaultValue);
        }

        public float GetFloat(string parKey)
        {
            return proxySaveService.GetFloat(parKey);
        }

        public float GetFloat(string parKey, float parDefaultValue)
        {
            return proxySaveService.GetFloat(parKey, parDefaultValue);
        }

        public void SetValue(string parKey, string parValue)
        {
            proxySaveService.SetValue(parKey, parValue);
        }

        public void SetValue(string parKey, int parValue)
        {
            proxySaveService.SetValue(parKey, parValue);
        }

        public void SetValue(string parKey, float parValue)
        {
            proxySaveService.SetValue(parKey, parValue);
        }

        /// <summary>
        /// The compare-and-store logic lives in the proxy's inherited members, and the bool result
        /// is passed back unchanged.
        /// </summary>
        public bool SetValueIfGreater(string parKey, int parValue)
        {
            return proxySaveService.SetValueIfGreater(parKey, parValue);
        }

        public bool SetValueIfGreater(string parKey, float parValue)
        {
            return proxySaveService.SetValueIfGreater(parKey, parValue);
        }

        public bool SetValueIfDifferent(string parKey, int parValue)
        {
            return proxySaveService.SetValueIfDifferent(parKey, parValue);
        }

        public bool SetValueIfDifferent(string parKey, float parValue)
        {
            return proxySaveService.SetValueIfDifferent(parKey, parValue);
        }

        public bool SetValueIfDifferent(string parKey, string parValue)
        {
            return proxySaveService.SetValueIfDifferent(parKey, parValue);
        }

        /// <summary>
        /// This is also served by a member the proxy inherits rather than one LocalSaveServiceImpl
        /// defines.
        /// </summary>
        public void IncrementIntValue(string parKey)
        {
            proxySaveService.IncrementIntValue(parKey);
        }

        public void DeleteKey(string parKey)
        {
            proxySaveService.DeleteKey(parKey);
        }

        /// <summary>
        /// Values set through SetValue reach disk only when this flush reaches PlayerPrefs.Save, or
        /// when Unity writes PlayerPrefs on quit.
        /// </summary>
        public void Save()
        {
            proxySaveService.Save();
        }
    }
}

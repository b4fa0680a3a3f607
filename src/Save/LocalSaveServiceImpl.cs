/*
 * Stores save values in Unity PlayerPrefs by overriding the plain getters, setters, DeleteKey and
 * Save of BaseSaveServiceImpl with direct PlayerPrefs calls.
 */
using UnityEngine;

namespace Tordalor.Save
{
    public class LocalSaveServiceImpl : BaseSaveServiceImpl
    {
        public override bool HasKey(string parKey)
        {
            return PlayerPrefs.HasKey(parKey);
        }

        /// <summary>
        /// For a missing key PlayerPrefs returns an empty string here, and GetInt and GetFloat
        /// return 0.
        /// </summary>
        public override string GetString(string parKey)
        {
            return PlayerPrefs.GetString(parKey);
        }

        public override int GetInt(string parKey)
        {
            return PlayerPrefs.GetInt(parKey);
        }

        public override float GetFloat(string parKey)
        {
            return PlayerPrefs.GetFloat(parKey);
        }

        /// <summary>
        /// PlayerPrefs keeps a set value in memory until Save below writes it to disk.
        /// </summary>
        public override void SetValue(string parKey, string parValue)
        {
            PlayerPrefs.SetString(parKey, parValue);
        }

        public override void SetValue(string parKey, int parValue)
        {
            PlayerPrefs.SetInt(parKey, parValue);
        }

        public override void SetValue(string parKey, float parValue)
        {
            PlayerPrefs.SetFloat(parKey, parValue);
        }

        public override void DeleteKey(string parKey)
        {
            PlayerPrefs.DeleteKey(parKey);
        }

        public override void Save()
        {
            PlayerPrefs.Save();
        }
    }
}

/*
 * Values are strings, ints or floats, and each type's getter has an overload taking a default
 * value.
 */
namespace Tordalor.Services
{
    /// <summary>
    /// Key-value store of the saves. The conditional setters return whether they wrote.
    /// </summary>
    public interface SaveService : Service
    {
        bool HasKey(string parKey);
        string GetString(string parKey);
        string GetString(string parKey, string parDefaultValue);
        int GetInt(string parKey);
        int GetInt(string parKey, int parDefaultValue);
        float GetFloat(string parKey);
        float GetFloat(string parKey, float parDefaultValue);
        void SetValue(string parKey, string parValue);
        void SetValue(string parKey, int parValue);
        void SetValue(string parKey, float parValue);
        /// <summary>
        /// SetValueIfGreater exists only for ints and floats, while SetValueIfDifferent also takes
        /// strings.
        /// </summary>
        bool SetValueIfGreater(string parKey, int parValue);
        bool SetValueIfGreater(string parKey, float parValue);
        bool SetValueIfDifferent(string parKey, int parValue);
        bool SetValueIfDifferent(string parKey, float parValue);
        bool SetValueIfDifferent(string parKey, string parValue);
        /// <summary>
        /// IncrementIntValue returns nothing; GetInt reads the new value back.
        /// </summary>
        void IncrementIntValue(string parKey);
        void DeleteKey(string parKey);
        /// <summary>
        /// Save takes no key, so it works on the whole store rather than on one value.
        /// </summary>
        void Save();
    }
}

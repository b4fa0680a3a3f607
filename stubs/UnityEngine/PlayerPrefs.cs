// Stand-in for the Unity engine: PlayerPrefs, kept in memory; Save() writes them to a readable JSON file
// set by the host, and they are read back from it when the host sets it.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Holds all values in one in-memory dictionary keyed by name, so setting a key with another
    /// type replaces it and a Get of the wrong type returns the default; SetFile replaces the
    /// dictionary with the file's contents and Save rewrites the whole file.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> vValues = new Dictionary<string, object>();
        private static string vFile;

        public static void SetInt(string parKey, int parValue) { vValues[parKey] = parValue; }
        public static void SetFloat(string parKey, float parValue) { vValues[parKey] = parValue; }
        public static void SetString(string parKey, string parValue) { vValues[parKey] = parValue ?? ""; }

        public static int GetInt(string parKey) { return GetInt(parKey, 0); }
        public static int GetInt(string parKey, int parDefault) { return Get(parKey, parDefault); }
        public static float GetFloat(string parKey) { return GetFloat(parKey, 0f); }
        public static float GetFloat(string parKey, float parDefault) { return Get(parKey, parDefault); }
        public static string GetString(string parKey) { return GetString(parKey, ""); }
        public static string GetString(string parKey, string parDefault) { return Get(parKey, parDefault); }

        private static T Get<T>(string parKey, T parDefault)
        {
            object locValue;
            return vValues.TryGetValue(parKey, out locValue) && locValue is T ? (T)locValue : parDefault;
        }

        public static bool HasKey(string parKey) { return vValues.ContainsKey(parKey); }
        public static void DeleteKey(string parKey) { vValues.Remove(parKey); }

        // File format: {"key": {"int": 3}} / {"float": 0.5} / {"string": "..."}.
        public static void Save()
        {
            // With no file set, Save writes nothing, so values live only in memory until Reset or
            // SetFile clears them, unlike Unity, which keeps them on disk.
            if (vFile == null)
            {
                return;
            }
            using (FileStream locStream = File.Create(vFile))
            using (Utf8JsonWriter locWriter = new Utf8JsonWriter(locStream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                locWriter.WriteStartObject();
                foreach (KeyValuePair<string, object> locPair in vValues)
                {
                    locWriter.WriteStartObject(locPair.Key);
                    if (locPair.Value is int)
                    {
                        locWriter.WriteNumber("int", (int)locPair.Value);
                    }
                    else if (locPair.Value is float)
                    {
                        locWriter.WriteNumber("float", (float)locPair.Value);
                    }
                    else
                    {
                        locWriter.WriteString("string", (string)locPair.Value);
                    }
                    locWriter.WriteEndObject();
                }
                locWriter.WriteEndObject();
            }
        }

        internal static void SetFile(string parPath)
        {
            vFile = parPath;
            vValues.Clear();
            if (parPath == null || !File.Exists(parPath))
            {
                return;
            }
            using (JsonDocument locDocument = JsonDocument.Parse(File.ReadAllText(parPath)))
            {
                foreach (JsonProperty locEntry in locDocument.RootElement.EnumerateObject())
                {
                    foreach (JsonProperty locValue in locEntry.Value.EnumerateObject())
                    {
                        if (locValue.Name == "int")
                        {
                            vValues[locEntry.Name] = locValue.Value.GetInt32();
                        }
                        else if (locValue.Name == "float")
                        {
                            vValues[locEntry.Name] = locValue.Value.GetSingle();
                        }
                        else
                        {
                            vValues[locEntry.Name] = locValue.Value.GetString();
                        }
                    }
                }
            }
        }

        internal static void Reset()
        {
            vFile = null;
            vValues.Clear();
        }
    }
}

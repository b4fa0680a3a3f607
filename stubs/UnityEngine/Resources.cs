// Stand-in for the Unity engine: Resources (TextAssets from .txt files, ScriptableObjects from .json files
// in a folder the host sets, objects the host registered by name), ScriptableObject and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> vCache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> vRegistered = new Dictionary<string, Object>();
        internal static string vFolder = DefaultFolder;

        private static string DefaultFolder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string parPath) where T : Object { return Load(parPath, typeof(T)) as T; }

        public static Object Load(string parPath, Type parType)
        {
            Object locRegistered = FromRegistered(parPath, parType);
            if (locRegistered != null)
            {
                return locRegistered;
            }
            string locKey = parType.FullName + "|" + parPath;
            Object locCached;
            if (vCache.TryGetValue(locKey, out locCached))
            {
                return locCached;
            }
            string locFile = Path.Combine(vFolder, parPath.Replace('/', Path.DirectorySeparatorChar));
            Object locAsset = null;
            if (typeof(ScriptableObject).IsAssignableFrom(parType) && !parType.IsAbstract && File.Exists(locFile + ".json"))
            {
                ScriptableObject locScriptable = (ScriptableObject)Activator.CreateInstance(parType, true);
                locScriptable.name = Path.GetFileName(locFile);
                vCache[locKey] = locScriptable;
                Serializer.InitDefaults(locScriptable);
                using (JsonDocument locDocument = JsonDocument.Parse(File.ReadAllText(locFile + ".json"),
                    new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    Serializer.FillFromJson(locScriptable, locDocument.RootElement);
                }
                Engine.SendMessage(locScriptable, "Awake");
                Engine.SendMessage(locScriptable, "OnEnable");
                return locScriptable;
            }
            if (parType.IsAssignableFrom(typeof(TextAsset)) && File.Exists(locFile + ".txt"))
            {
                locAsset = new TextAsset(File.ReadAllBytes(locFile + ".txt"));
                locAsset.name = Path.GetFileName(locFile);
            }
            if (locAsset != null)
            {
                vCache[locKey] = locAsset;
            }
            return locAsset;
        }

        // Every asset of the type directly in the folder, by file name order, plus registered ones named "folder/x".
        public static T[] LoadAll<T>(string parPath) where T : Object
        {
            List<T> locResult = new List<T>();
            string locFolder = Path.Combine(vFolder, parPath.Replace('/', Path.DirectorySeparatorChar));
            if (Directory.Exists(locFolder))
            {
                List<string> locNames = new List<string>();
                foreach (string locFile in Directory.GetFiles(locFolder))
                {
                    string locName = Path.GetFileNameWithoutExtension(locFile);
                    if (!locNames.Contains(locName))
                    {
                        locNames.Add(locName);
                    }
                }
                locNames.Sort(StringComparer.Ordinal);
                foreach (string locName in locNames)
                {
                    T locAsset = Load<T>(parPath.TrimEnd('/') + "/" + locName);
                    if (locAsset != null)
                    {
                        locResult.Add(locAsset);
                    }
                }
            }
            foreach (KeyValuePair<string, Object> locPair in vRegistered)
            {
                string locPrefix = parPath.TrimEnd('/') + "/";
                if (locPair.Key.StartsWith(locPrefix, StringComparison.Ordinal) && locPair.Key.IndexOf('/', locPrefix.Length) < 0)
                {
                    T locAsset = FromRegistered(locPair.Key, typeof(T)) as T;
                    if (locAsset != null && !locResult.Contains(locAsset))
                    {
                        locResult.Add(locAsset);
                    }
                }
            }
            return locResult.ToArray();
        }

        private static Object FromRegistered(string parName, Type parType)
        {
            Object locObject;
            if (!vRegistered.TryGetValue(parName, out locObject) || locObject == null)
            {
                return null;
            }
            if (parType.IsInstanceOfType(locObject))
            {
                return locObject;
            }
            if (locObject is GameObject && typeof(Component).IsAssignableFrom(parType))
            {
                return ((GameObject)locObject).GetComponent(parType);
            }
            if (locObject is Component && parType == typeof(GameObject))
            {
                return ((Component)locObject).gameObject;
            }
            return null;
        }

        // A string in a JSON field of an Object type: a registered name, else a resource path.
        internal static Object ResolveReference(string parName, Type parType)
        {
            if (string.IsNullOrEmpty(parName))
            {
                return null;
            }
            Object locObject = Load(parName, parType);
            if (locObject == null)
            {
                Debug.LogWarning("Resources: no " + parType.Name + " named '" + parName + "'");
            }
            return locObject;
        }

        internal static void Reset()
        {
            vCache.Clear();
            vRegistered.Clear();
            vFolder = DefaultFolder;
        }
    }

    /// <summary>
    /// This class is empty in the stub, so ScriptableObject.CreateInstance, which Unity provides,
    /// is not available. Load creates instances by reflection instead, allowing a non-public
    /// constructor.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    /// <summary>
    /// This stub exposes only text and has no bytes property, unlike Unity's TextAsset.
    /// </summary>
    public class TextAsset : Object
    {
        [SerializeField] private byte[] vBytes;

        internal TextAsset(byte[] parBytes) { vBytes = parBytes; }

        public string text
        {
            get
            {
                bool locBom = vBytes.Length >= 3 && vBytes[0] == 0xEF && vBytes[1] == 0xBB && vBytes[2] == 0xBF;
                return locBom ? Encoding.UTF8.GetString(vBytes, 3, vBytes.Length - 3) : Encoding.UTF8.GetString(vBytes);
            }
        }

        public override string ToString() { return text; }
    }
}

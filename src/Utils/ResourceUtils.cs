using UnityEngine;

namespace Tordalor.Utils
{
    public static class ResourceUtils
    {
        /// <summary>
        /// Text of the resource text file at parPath (no extension), or null when there is none.
        /// </summary>
        public static string GetDataFromFile(string parPath)
        {
            TextAsset vTextAsset = Resources.Load<TextAsset>(parPath);
            return vTextAsset != null ? vTextAsset.text : null;
        }
    }
}

using System.Collections.Generic;

namespace Tordalor.Utils
{
    public static class CollectionUtils
    {
        /// <summary>
        /// Returns the type's default (null for objects) when the list is null or empty.
        /// </summary>
        public static TYPE GetRandomItem<TYPE>(IList<TYPE> parList)
        {
            if (parList == null || parList.Count == 0)
            {
                return default(TYPE);
            }
            return parList[UnityEngine.Random.Range(0, parList.Count)];
        }
    }

    public static class ListExtensions
    {
        /// <summary>
        /// Shuffles in place (Fisher-Yates), with the engine's random generator.
        /// </summary>
        public static void ShuffleList<TYPE>(this IList<TYPE> parList)
        {
            for (int i = parList.Count - 1; i > 0; i--)
            {
                int vOther = UnityEngine.Random.Range(0, i + 1);
                TYPE vItem = parList[i];
                parList[i] = parList[vOther];
                parList[vOther] = vItem;
            }
        }

        /// <summary>
        /// A new list holding the same items.
        /// </summary>
        public static List<TYPE> Clone<TYPE>(this List<TYPE> parList)
        {
            return new List<TYPE>(parList);
        }
    }
}

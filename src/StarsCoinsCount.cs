/*
 * Holds a designer-edited table that pairs star counts with coin percentages. When the asset is
 * enabled, the table is sorted by star count and each entry is checked. Duplicate star counts,
 * percentages outside 0 to 100, and percentages that drop as the star count rises are all logged
 * as errors. GetStarsCoinsPercentages returns the percentages in sorted order, so index i holds
 * the entry with the i-th smallest star count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tordalor
{
    [CreateAssetMenu(menuName = "Build/StarsCoinsCount")]
    public class StarsCoinsCount : ScriptableObject
    {
        [System.Serializable]
        private class StarToCoinsPercentage
        {
            public int starsCount;
            public int coinsPercentage;
        }

        [SerializeField]
        private List<StarToCoinsPercentage> starsToCoinsPercentage;

        private void OnEnable()
        {
            // Sorting first makes the decreasing check below compare neighbouring star counts; the
            // sorted list replaces the field's in-memory value.
            starsToCoinsPercentage = starsToCoinsPercentage.OrderBy(o => o.starsCount).ToList();
            // Starting at -1 lets the first entry pass the decreasing check even at 0 percent.
            var previousPercentage = -1;
            var currentStarsCounts = new List<int>();
            foreach (var starToCoinsPercentage in starsToCoinsPercentage)
            {
                // Problems are only logged; the faulty entry stays in the list and is still
                // returned.
                if (currentStarsCounts.Contains(starToCoinsPercentage.starsCount))
                {
                    Debug.LogError("Stars count " + starToCoinsPercentage.starsCount + " appears multiple times in stars coins counts!");
                }

                if (starToCoinsPercentage.coinsPercentage < 0
                    || starToCoinsPercentage.coinsPercentage > 100)
                {
                    Debug.LogError("Invalid coins percentage per star: " + starToCoinsPercentage.coinsPercentage + "!");
                }

                if (starToCoinsPercentage.coinsPercentage < previousPercentage)
                {
                    Debug.LogError("The stars coins percentage for " + starToCoinsPercentage.starsCount +
                                   " stars is lower the previous one!");
                }

                currentStarsCounts.Add(starToCoinsPercentage.starsCount);
                previousPercentage = starToCoinsPercentage.coinsPercentage;
            }
        }

        public int[] GetStarsCoinsPercentages()
        {
            var length = starsToCoinsPercentage.Count;
            var locArray = new int[length];
            for (var i = 0; i < length; i++)
            {
                locArray[i] = starsToCoinsPercentage[i].coinsPercentage;
            }

            return locArray;
        }

    }
}

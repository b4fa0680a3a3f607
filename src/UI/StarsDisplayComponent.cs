using System.Collections.Generic;
using UnityEngine;

namespace Tordalor.UI
{
    /// <summary>
    /// A row of stars, the first ones filled: the Star children it starts with, plus copies of
    /// starPrefab when more are needed.
    /// </summary>
    public class StarsDisplayComponent : MonoBehaviour
    {
        [SerializeField]
        private Star starPrefab;

        public void SetStars(int parTotalStarsCount, int parGainedStarsCount)
        {
            List<Star> vStars = new List<Star>(GetComponentsInChildren<Star>(true));
            while (vStars.Count < parTotalStarsCount)
            {
                vStars.Add(Instantiate(starPrefab, transform));
            }

            for (int i = 0; i < vStars.Count; i++)
            {
                vStars[i].gameObject.SetActive(i < parTotalStarsCount);
                vStars[i].SetIsFilled(i < parGainedStarsCount);
            }
        }
    }
}

/*
 * Serves gem amounts straight from three inspector fields, with no computation.
 */
using Tordalor.Services;
using UnityEngine;

namespace Tordalor.Tordalor.Services
{
    /// <summary>
    /// Prices and rewards in gems.
    /// </summary>
    public class EconomyServiceImpl : MonoBehaviour, EconomyService
    {
        /// <summary>
        /// Each default applies unless the scene object sets another in the inspector.
        /// </summary>
        [SerializeField] private int challengeLevelVictoryGemQuantity = 5;
        [SerializeField] private int gemsCountToRefillLives = 10;
        /// <summary>
        /// The finite and infinite refill prices are separate fields even though both default to
        /// 10.
        /// </summary>
        [SerializeField] private int gemsCountToRefillInfiniteLives = 10;

        public int GetChallengeLevelVictoryGemQuantity()
        {
            return challengeLevelVictoryGemQuantity;
        }

        public int GetGemsCountToRefillLives(bool parIsInfinite)
        {
            // With the defaults, true gives gemsCountToRefillInfiniteLives (10) and false gives
            // gemsCountToRefillLives (10).
            return parIsInfinite ? gemsCountToRefillInfiniteLives : gemsCountToRefillLives;
        }
    }
}

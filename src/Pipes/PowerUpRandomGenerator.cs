/*
 * Decides whether a power-up spawns, starting at a 10% chance that rises 2.5 points after each
 * miss, for example to 17.5% after three misses, and resets to 10% after a hit.
 */
using UnityEngine;

namespace Tordalor.Pipes
{
    public class PowerUpRandomGenerator
    {
        private static readonly float BASE_POWER_UP_CHANCE = 0.1f;
        private static readonly float POWER_UP_CHANCE_STEP = 0.025f;

        private float nextPowerUpChance = BASE_POWER_UP_CHANCE;

        public bool ShouldGeneratePowerUp()
        {
            bool possible = Random.Range(0.0f, 1.0f) < nextPowerUpChance;
            if (possible)
            {
                nextPowerUpChance = BASE_POWER_UP_CHANCE;
            }
            else
            {
                nextPowerUpChance += POWER_UP_CHANCE_STEP;
            }

            return possible;
        }
    }
}

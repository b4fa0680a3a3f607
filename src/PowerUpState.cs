/*
 * Holds the progress of one running power-up: the pipe it started on, how many pipes it lasts, how
 * many pipes it has advanced, an optional value it changed and the coroutine driving its effect.
 * The extension methods sort power-up types into instantaneous ones, which the service never
 * stores as active, and pipe-shifted ones, which start one pipe later.
 */
using UnityEngine;


namespace Tordalor
{
    public class PowerUpState
    {
        private int startPipeIndex;
        private int affectedPipesCount;

        private int pipesProgression;

        // Optional: the velocity the low speed and invincibility power-ups took off or added, or
        // the coins gained
        private float changedValue;

        private Coroutine coroutine;

        public PowerUpState(int parStartPipeIndex, int parAffectedPipesCount)
        {
            startPipeIndex = parStartPipeIndex;
            affectedPipesCount = parAffectedPipesCount;
        }

        /// <summary>
        /// Active on pipes from the start through start + count - 1: started at 20 for 10 pipes,
        /// pipe 29 is still active and pipe 30 is not.
        /// </summary>
        public bool IsStillActive(int parCurrentPipeIndex)
        {
            return parCurrentPipeIndex < startPipeIndex + affectedPipesCount;
        }

        /// <summary>
        /// Write-only, so callers can move the start of a restarted power-up, but only
        /// IsStillActive reads it.
        /// </summary>
        public int StartPipeIndex
        {
            set { startPipeIndex = value; }
        }

        public int AffectedPipesCount
        {
            get { return affectedPipesCount; }
            set { affectedPipesCount = value; }
        }
            
        public int PipesProgression
        {
            get { return pipesProgression; }
            set { pipesProgression = value; }
        }

        public float ChangedValue
        {
            get { return changedValue; }
            set { changedValue = value; }
        }

        public Coroutine Coroutine
        {
            get { return coroutine; }
            set { coroutine = value; }
        }
    }


    internal static class PowerUpTypeExtensions
    {
        /// <summary>
        /// Only GAIN_COINS is instantaneous; every other type, NONE included, returns false.
        /// </summary>
        public static bool IsInstantaneous(this PowerUpType parPowerUpType)
        {
            switch (parPowerUpType)
            {
                case PowerUpType.GAIN_COINS:
                    return true;
                default:
                    return false;
            }
        }

        // Indicates that the power-up should start on the next pipe, not the current one
        public static bool IsPipeShifted(this PowerUpType parPowerUpType)
        {
            switch (parPowerUpType)
            {
                case PowerUpType.INVINCIBILITY:
                case PowerUpType.SHIELD:
                case PowerUpType.OBSTACLES_FREEZE:
                    return true;
                default:
                    return false;
            }
        }
    }
}

/*
 * Float comparison within a tolerance, and wrapping of angles into the range from 0 to 360.
 */
using System;

namespace Tordalor.Utils
{
    public static class MathUtils
    {
        private const float DEFAULT_TOLERANCE = 0.00001f;

        public static bool Equals(float parA, float parB)
        {
            return Equals(parA, parB, DEFAULT_TOLERANCE);
        }

        public static bool Equals(float parA, float parB, float parTolerance)
        {
            // The bound is inclusive: a difference exactly equal to the tolerance counts as equal.
            return Math.Abs(parA - parB) <= parTolerance;
        }

        /// <summary>
        /// Example: -90 gives 270 and 725 gives 5.
        /// </summary>
        public static float GetAngleBetween0And360(float parAngle)
        {
            // C# remainder keeps the dividend's sign, so -90 % 360 is -90 and needs 360 added.
            float vAngle = parAngle % 360f;
            return vAngle < 0f ? vAngle + 360f : vAngle;
        }
    }
}

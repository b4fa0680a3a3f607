// Stand-in for the Unity engine: Mathf (float maths helpers).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float helpers computed in double through System.Math and cast back to float, with angles in
    /// degrees.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float parF) { return (float)Math.Sin(parF); }
        public static float Cos(float parF) { return (float)Math.Cos(parF); }
        public static float Atan2(float parY, float parX) { return (float)Math.Atan2(parY, parX); }
        public static float Abs(float parF) { return Math.Abs(parF); }
        public static float Min(float parA, float parB) { return parA < parB ? parA : parB; }
        public static float Max(float parA, float parB) { return parA > parB ? parA : parB; }
        public static int Max(int parA, int parB) { return parA > parB ? parA : parB; }
        public static float Floor(float parF) { return (float)Math.Floor(parF); }

        public static float Clamp(float parValue, float parMin, float parMax)
        {
            return parValue < parMin ? parMin : parValue > parMax ? parMax : parValue;
        }
        public static float Clamp01(float parValue) { return Clamp(parValue, 0f, 1f); }

        public static float Repeat(float parT, float parLength)
        {
            return Clamp(parT - Floor(parT / parLength) * parLength, 0f, parLength);
        }

        public static float DeltaAngle(float parCurrent, float parTarget)
        {
            float locDelta = Repeat(parTarget - parCurrent, 360f);
            return locDelta > 180f ? locDelta - 360f : locDelta;
        }

        // Interpolates along the shorter way around the circle.
        public static float LerpAngle(float parA, float parB, float parT)
        {
            return parA + DeltaAngle(parA, parB) * Clamp01(parT);
        }
    }
}

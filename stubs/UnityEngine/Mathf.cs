// Stand-in for the Unity engine: Mathf (float maths helpers).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Epsilon = float.Epsilon;
        public const float Infinity = float.PositiveInfinity;

        public static float Sin(float parF) { return (float)Math.Sin(parF); }
        public static float Cos(float parF) { return (float)Math.Cos(parF); }
        public static float Tan(float parF) { return (float)Math.Tan(parF); }
        public static float Asin(float parF) { return (float)Math.Asin(parF); }
        public static float Acos(float parF) { return (float)Math.Acos(parF); }
        public static float Atan(float parF) { return (float)Math.Atan(parF); }
        public static float Atan2(float parY, float parX) { return (float)Math.Atan2(parY, parX); }
        public static float Sqrt(float parF) { return (float)Math.Sqrt(parF); }
        public static float Abs(float parF) { return Math.Abs(parF); }
        public static int Abs(int parI) { return Math.Abs(parI); }
        public static float Pow(float parF, float parP) { return (float)Math.Pow(parF, parP); }
        public static float Exp(float parF) { return (float)Math.Exp(parF); }
        public static float Log(float parF) { return (float)Math.Log(parF); }
        public static float Sign(float parF) { return parF >= 0f ? 1f : -1f; }
        public static float Min(float parA, float parB) { return parA < parB ? parA : parB; }
        public static int Min(int parA, int parB) { return parA < parB ? parA : parB; }
        public static float Max(float parA, float parB) { return parA > parB ? parA : parB; }
        public static int Max(int parA, int parB) { return parA > parB ? parA : parB; }
        public static float Floor(float parF) { return (float)Math.Floor(parF); }
        public static float Ceil(float parF) { return (float)Math.Ceiling(parF); }
        public static float Round(float parF) { return (float)Math.Round(parF, MidpointRounding.ToEven); }
        public static int FloorToInt(float parF) { return (int)Math.Floor(parF); }
        public static int CeilToInt(float parF) { return (int)Math.Ceiling(parF); }
        public static int RoundToInt(float parF) { return (int)Math.Round(parF, MidpointRounding.ToEven); }

        public static float Clamp(float parValue, float parMin, float parMax)
        {
            return parValue < parMin ? parMin : parValue > parMax ? parMax : parValue;
        }
        public static int Clamp(int parValue, int parMin, int parMax)
        {
            return parValue < parMin ? parMin : parValue > parMax ? parMax : parValue;
        }
        public static float Clamp01(float parValue) { return Clamp(parValue, 0f, 1f); }

        public static float Lerp(float parA, float parB, float parT) { return parA + (parB - parA) * Clamp01(parT); }
        public static float LerpUnclamped(float parA, float parB, float parT) { return parA + (parB - parA) * parT; }
        public static float InverseLerp(float parA, float parB, float parValue)
        {
            return parA != parB ? Clamp01((parValue - parA) / (parB - parA)) : 0f;
        }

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

        public static float MoveTowards(float parCurrent, float parTarget, float parMaxDelta)
        {
            return Math.Abs(parTarget - parCurrent) <= parMaxDelta ? parTarget : parCurrent + Sign(parTarget - parCurrent) * parMaxDelta;
        }

        public static bool Approximately(float parA, float parB)
        {
            return Math.Abs(parB - parA) < Math.Max(1e-6f * Math.Max(Math.Abs(parA), Math.Abs(parB)), Epsilon * 8f);
        }
    }
}

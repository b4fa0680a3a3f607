// Stand-in for the Unity engine: Color (RGBA floats 0..1).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, == accepts each channel within 1e-5 on its own rather than the RGBA distance,
    /// so colors 0.9e-5 apart on all four channels (distance 1.8e-5) are equal here only.
    /// </summary>
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float parR, float parG, float parB, float parA) { r = parR; g = parG; b = parB; a = parA; }

        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

        public static bool operator ==(Color parA, Color parB)
        {
            return Math.Abs(parA.r - parB.r) < 1e-5f && Math.Abs(parA.g - parB.g) < 1e-5f && Math.Abs(parA.b - parB.b) < 1e-5f && Math.Abs(parA.a - parB.a) < 1e-5f;
        }
        public static bool operator !=(Color parA, Color parB) { return !(parA == parB); }

        public bool Equals(Color parOther) { return r.Equals(parOther.r) && g.Equals(parOther.g) && b.Equals(parOther.b) && a.Equals(parOther.a); }
        public override bool Equals(object parOther) { return parOther is Color && Equals((Color)parOther); }
        public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}

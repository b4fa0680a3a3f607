// Stand-in for the Unity engine: Vector2 and Vector3 (float vectors, Unity's left-handed axes).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float parX, float parY) { x = parX; y = parY; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public float sqrMagnitude { get { return x * x + y * y; } }

        public void Set(float parX, float parY) { x = parX; y = parY; }

        public static float Dot(Vector2 parA, Vector2 parB) { return parA.x * parB.x + parA.y * parB.y; }

        // Unsigned angle in degrees between the two directions.
        public static float Angle(Vector2 parFrom, Vector2 parTo)
        {
            float locDenominator = (float)Math.Sqrt(parFrom.sqrMagnitude * parTo.sqrMagnitude);
            if (locDenominator < 1e-15f)
            {
                return 0f;
            }
            float locDot = Mathf.Clamp(Dot(parFrom, parTo) / locDenominator, -1f, 1f);
            return (float)Math.Acos(locDot) * Mathf.Rad2Deg;
        }

        // Angle in degrees, positive when turning counter-clockwise from parFrom to parTo.
        public static float SignedAngle(Vector2 parFrom, Vector2 parTo)
        {
            float locSign = Math.Sign(parFrom.x * parTo.y - parFrom.y * parTo.x);
            return Angle(parFrom, parTo) * (locSign == 0f ? 1f : locSign);
        }

        public static Vector2 operator +(Vector2 parA, Vector2 parB) { return new Vector2(parA.x + parB.x, parA.y + parB.y); }
        public static Vector2 operator -(Vector2 parA, Vector2 parB) { return new Vector2(parA.x - parB.x, parA.y - parB.y); }
        public static Vector2 operator *(float parD, Vector2 parA) { return new Vector2(parA.x * parD, parA.y * parD); }
        // Unity compares vectors approximately (squared distance below 1e-10).
        public static bool operator ==(Vector2 parA, Vector2 parB) { return (parA - parB).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 parA, Vector2 parB) { return !(parA == parB); }
        public static implicit operator Vector3(Vector2 parV) { return new Vector3(parV.x, parV.y, 0f); }
        public static implicit operator Vector2(Vector3 parV) { return new Vector2(parV.x, parV.y); }

        public bool Equals(Vector2 parOther) { return x.Equals(parOther.x) && y.Equals(parOther.y); }
        public override bool Equals(object parOther) { return parOther is Vector2 && Equals((Vector2)parOther); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
        }
    }

    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float parX, float parY, float parZ) { x = parX; y = parY; z = parZ; }
        public Vector3(float parX, float parY) { x = parX; y = parY; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public Vector3 normalized
        {
            get { float locM = magnitude; return locM > 1e-5f ? this / locM : zero; }
        }


        public static float Dot(Vector3 parA, Vector3 parB) { return parA.x * parB.x + parA.y * parB.y + parA.z * parB.z; }
        public static Vector3 Cross(Vector3 parA, Vector3 parB)
        {
            return new Vector3(parA.y * parB.z - parA.z * parB.y, parA.z * parB.x - parA.x * parB.z, parA.x * parB.y - parA.y * parB.x);
        }
        public static Vector3 Scale(Vector3 parA, Vector3 parB) { return new Vector3(parA.x * parB.x, parA.y * parB.y, parA.z * parB.z); }
        public static Vector3 Lerp(Vector3 parA, Vector3 parB, float parT) { return LerpUnclamped(parA, parB, Mathf.Clamp01(parT)); }
        public static Vector3 LerpUnclamped(Vector3 parA, Vector3 parB, float parT)
        {
            return new Vector3(parA.x + (parB.x - parA.x) * parT, parA.y + (parB.y - parA.y) * parT, parA.z + (parB.z - parA.z) * parT);
        }

        public static Vector3 operator +(Vector3 parA, Vector3 parB) { return new Vector3(parA.x + parB.x, parA.y + parB.y, parA.z + parB.z); }
        public static Vector3 operator -(Vector3 parA, Vector3 parB) { return new Vector3(parA.x - parB.x, parA.y - parB.y, parA.z - parB.z); }
        public static Vector3 operator *(Vector3 parA, float parD) { return new Vector3(parA.x * parD, parA.y * parD, parA.z * parD); }
        public static Vector3 operator /(Vector3 parA, float parD) { return new Vector3(parA.x / parD, parA.y / parD, parA.z / parD); }

        public bool Equals(Vector3 parOther) { return x.Equals(parOther.x) && y.Equals(parOther.y) && z.Equals(parOther.z); }
        public override bool Equals(object parOther) { return parOther is Vector3 && Equals((Vector3)parOther); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }
}

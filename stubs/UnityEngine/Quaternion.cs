// Stand-in for the Unity engine: Quaternion (rotations; Euler angles turn about Z, then X, then Y).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float parX, float parY, float parZ, float parW) { x = parX; y = parY; z = parZ; w = parW; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion AngleAxis(float parAngle, Vector3 parAxis)
        {
            Vector3 locAxis = parAxis.normalized;
            double locHalf = parAngle * Mathf.Deg2Rad * 0.5;
            float locSin = (float)Math.Sin(locHalf);
            return new Quaternion(locAxis.x * locSin, locAxis.y * locSin, locAxis.z * locSin, (float)Math.Cos(locHalf));
        }

        // Turns about Z first, then X, then Y (all in degrees).
        public static Quaternion Euler(float parX, float parY, float parZ)
        {
            return AngleAxis(parY, Vector3.up) * AngleAxis(parX, Vector3.right) * AngleAxis(parZ, Vector3.forward);
        }
        public static Quaternion Euler(Vector3 parEuler) { return Euler(parEuler.x, parEuler.y, parEuler.z); }

        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalize(this);
                double locM12 = 2.0 * (q.y * q.z - q.w * q.x);
                double locX, locY, locZ;
                if (Math.Abs(locM12) < 0.999999)
                {
                    locX = Math.Asin(-locM12);
                    locY = Math.Atan2(2.0 * (q.x * q.z + q.w * q.y), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
                    locZ = Math.Atan2(2.0 * (q.x * q.y + q.w * q.z), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
                }
                else
                {
                    locX = locM12 < 0 ? Math.PI / 2 : -Math.PI / 2;
                    locY = Math.Atan2(-2.0 * (q.x * q.z - q.w * q.y), 1.0 - 2.0 * (q.y * q.y + q.z * q.z));
                    locZ = 0.0;
                }
                return new Vector3(To360(locX), To360(locY), To360(locZ));
            }
        }

        private static float To360(double parRadians)
        {
            float locDegrees = (float)(parRadians * 180.0 / Math.PI) % 360f;
            if (locDegrees < 0f)
            {
                locDegrees += 360f;
            }
            return locDegrees >= 360f ? 0f : locDegrees;
        }

        public static Quaternion Inverse(Quaternion parQ)
        {
            float locN = parQ.x * parQ.x + parQ.y * parQ.y + parQ.z * parQ.z + parQ.w * parQ.w;
            return locN < 1e-12f ? identity : new Quaternion(-parQ.x / locN, -parQ.y / locN, -parQ.z / locN, parQ.w / locN);
        }

        public static Quaternion Normalize(Quaternion parQ)
        {
            float locN = (float)Math.Sqrt(Dot(parQ, parQ));
            return locN < 1e-6f ? identity : new Quaternion(parQ.x / locN, parQ.y / locN, parQ.z / locN, parQ.w / locN);
        }

        public static float Dot(Quaternion parA, Quaternion parB) { return parA.x * parB.x + parA.y * parB.y + parA.z * parB.z + parA.w * parB.w; }

        // Normalized linear interpolation along the shorter way, t clamped to 0..1.
        public static Quaternion Lerp(Quaternion parA, Quaternion parB, float parT)
        {
            parT = Mathf.Clamp01(parT);
            float locSign = Dot(parA, parB) < 0f ? -1f : 1f;
            return Normalize(new Quaternion(parA.x + (parB.x * locSign - parA.x) * parT, parA.y + (parB.y * locSign - parA.y) * parT,
                parA.z + (parB.z * locSign - parA.z) * parT, parA.w + (parB.w * locSign - parA.w) * parT));
        }

        public static Quaternion operator *(Quaternion parA, Quaternion parB)
        {
            return new Quaternion(
                parA.w * parB.x + parA.x * parB.w + parA.y * parB.z - parA.z * parB.y,
                parA.w * parB.y + parA.y * parB.w + parA.z * parB.x - parA.x * parB.z,
                parA.w * parB.z + parA.z * parB.w + parA.x * parB.y - parA.y * parB.x,
                parA.w * parB.w - parA.x * parB.x - parA.y * parB.y - parA.z * parB.z);
        }

        public static Vector3 operator *(Quaternion parQ, Vector3 parV)
        {
            // v' = v + 2w(q x v) + 2 q x (q x v)
            Vector3 locQ = new Vector3(parQ.x, parQ.y, parQ.z);
            Vector3 locT = Vector3.Cross(locQ, parV) * 2f;
            return parV + locT * parQ.w + Vector3.Cross(locQ, locT);
        }

        /// <summary>
        /// Only this exact field-by-field Equals is defined. There is no == or != operator here, so
        /// comparing two of these with == does not compile. In Unity, == treats two rotations as
        /// equal when their dot product is within a small tolerance of 1.
        /// </summary>
        public bool Equals(Quaternion parOther) { return x.Equals(parOther.x) && y.Equals(parOther.y) && z.Equals(parOther.z) && w.Equals(parOther.w); }
        public override bool Equals(object parOther) { return parOther is Quaternion && Equals((Quaternion)parOther); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }
    }
}

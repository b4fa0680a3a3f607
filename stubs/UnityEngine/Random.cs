// Stand-in for the Unity engine: Random (int range excludes its top, float range includes it; the host seeds it).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random vRandom = new System.Random();

        public static void InitState(int parSeed) { vRandom = new System.Random(parSeed); }

        // 0..1, both ends included.
        public static float value { get { return vRandom.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        public static float Range(float parMin, float parMax) { return parMin + (parMax - parMin) * value; }

        public static int Range(int parMin, int parMax)
        {
            if (parMin == parMax)
            {
                return parMin;
            }
            return parMin < parMax ? vRandom.Next(parMin, parMax) : parMax + 1 + vRandom.Next(parMin - parMax);
        }
    }
}

// Stand-in for UnityEngine's Random: a seeded generator, so runs repeat exactly.
namespace UnityEngine
{
    public static class Random
    {
        private const int DefaultSeed = 0;

        private static System.Random generator = new System.Random(DefaultSeed);

        /// <summary>A whole number from min up to but not including max (min when max is not above it).</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return generator.Next(min, max);
        }

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                // Uniform over the sphere: a random height and a random angle around the axis.
                float height = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float radius = Mathf.Sqrt(1f - height * height);
                return new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), height);
            }
        }

        internal static void Reset()
        {
            generator = new System.Random(DefaultSeed);
        }
    }
}

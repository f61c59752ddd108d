// Stands in for the Unity engine's Random: a plain stand-in, not the engine, over a System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static int seed
        {
            set { rng = new System.Random(value); }
        }

        public static float value
        {
            // NextDouble stays below 1, so 1 comes out only through float rounding, whereas Unity
            // includes both 0 and 1.
            get { return (float)rng.NextDouble(); }
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            // Because NextDouble stays below 1, max is reached only when float rounding carries
            // the result up, unlike Unity, where max is included.
            return min + (float)rng.NextDouble() * (max - min);
        }

        // min included, max left out.
        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z) * Mathf.Pow(value, 1f / 3f);
            }
        }

    }
}

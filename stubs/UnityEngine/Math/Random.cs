// Stand-in for the Unity engine (UnityEngine.Random): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _rng = new System.Random();

        public static void InitState(int seed)
        {
            _rng = new System.Random(seed);
        }

        // 0..1, both ends included.
        public static float value => (float)(_rng.Next(0, 16777217) / 16777216.0);

        // Floats: both ends included.
        public static float Range(float min, float max) => min + (max - min) * value;

        // Ints: max excluded (unless min equals max); with min above max the range runs (max, min].
        public static int Range(int min, int max)
        {
            if (min < max)
                return _rng.Next(min, max);
            if (min > max)
                return min - _rng.Next(0, min - max);
            return min;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
            }
        }

    }
}

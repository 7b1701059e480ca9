/*
 * Stand-in for UnityEngine.Mathf and UnityEngine.Random: float maths as Unity defines it and
 * random numbers (Range with an int maximum is exclusive, with a float maximum inclusive).
 */
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static bool Approximately(float a, float b)
        {
            return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);
        }
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();

        public static float value
        {
            // NextDouble stays below 1, so value never returns 1 in this stub; Unity's
            // Random.value can return 1.
            get { return (float)s_random.NextDouble(); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // For the same reason, this never returns maxInclusive itself, unlike Unity.
            return minInclusive + (maxInclusive - minInclusive) * (float)s_random.NextDouble();
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : s_random.Next(minInclusive, maxExclusive);
        }
    }
}

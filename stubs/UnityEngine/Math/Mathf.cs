// Stand-in for the Unity engine's Mathf: plain value type.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Holds only part of Unity's Mathf: members such as Sqrt, Pow, Round, Approximately and
    /// Epsilon are absent here.
    /// </summary>
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float radians) => (float)Math.Sin(radians);
        public static float Cos(float radians) => (float)Math.Cos(radians);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

        public static float Abs(float value) => Math.Abs(value);
        public static int Abs(int value) => Math.Abs(value);

        // 1 for zero and positive values, -1 for negative ones.
        public static float Sign(float value) => value >= 0f ? 1f : -1f;

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;

        public static int Min(params int[] values)
        {
            if (values.Length == 0)
                return 0;
            int least = values[0];
            for (int index = 1; index < values.Length; index++)
                least = Min(least, values[index]);
            return least;
        }

        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float Floor(float value) => (float)Math.Floor(value);
        public static int FloorToInt(float value) => (int)Math.Floor(value);
        public static int CeilToInt(float value) => (int)Math.Ceiling(value);
        // Halves round to the even neighbour.
        public static int RoundToInt(float value) => (int)Math.Round(value);

        // Loops t over 0..length.
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);

        // Runs t up from 0 to length and back down again, over and over.
        public static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2f);
            return length - Abs(t - length);
        }
    }
}

// Stand-in for the Unity engine's Color32: plain value type.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color32 Lerp(Color32 from, Color32 to, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color32(LerpByte(from.r, to.r, t), LerpByte(from.g, to.g, t), LerpByte(from.b, to.b, t), LerpByte(from.a, to.a, t));
        }

        private static byte LerpByte(byte from, byte to, float t) => (byte)(from + (to - from) * t);

        private static byte ToByte(float channel) => (byte)Math.Round(Mathf.Clamp01(channel) * 255f);

        /// <summary>
        /// Only Color converts to Color32 here; Unity also converts Color32 back to Color
        /// implicitly.
        /// </summary>
        public static implicit operator Color32(Color color) => new Color32(ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));

        public bool Equals(Color32 other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object other) => other is Color32 color && Equals(color);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
    }
}

// Stand-in for the Unity engine's Quaternion: plain value type.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Holds only part of Unity's Quaternion: members such as Slerp, LookRotation, RotateTowards,
    /// Angle and the == operator, which Unity bases on a dot product near 1, are absent here.
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 unitAxis = axis.normalized;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float sine = (float)Math.Sin(half);
            return new Quaternion(unitAxis.x * sine, unitAxis.y * sine, unitAxis.z * sine, (float)Math.Cos(half));
        }

        // Rotates z degrees about z, then x degrees about x, then y degrees about y.
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Inverse(Quaternion rotation)
        {
            float lengthSquared = Dot(rotation, rotation);
            return new Quaternion(-rotation.x / lengthSquared, -rotation.y / lengthSquared, -rotation.z / lengthSquared, rotation.w / lengthSquared);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        // The angles (degrees, 0..360) that Euler turns back into this rotation.
        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix entries; the rotation is Ry * Rx * Rz.
                float m00 = 1f - 2f * (y * y + z * z);
                float m02 = 2f * (x * z + y * w);
                float m10 = 2f * (x * y + z * w);
                float m11 = 1f - 2f * (x * x + z * z);
                float m12 = 2f * (y * z - x * w);
                float m20 = 2f * (x * z - y * w);
                float m22 = 1f - 2f * (x * x + y * y);

                float cosineX = (float)Math.Sqrt(m10 * m10 + m11 * m11);
                float angleX = (float)Math.Atan2(-m12, cosineX);
                float angleY, angleZ;
                if (cosineX > 1e-4f)
                {
                    angleY = (float)Math.Atan2(m02, m22);
                    angleZ = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock: only y + z or y - z is fixed; put it all in y.
                    angleY = (float)Math.Atan2(-m20, m00);
                    angleZ = 0f;
                }
                return new Vector3(NormalizeAngle(angleX * Mathf.Rad2Deg), NormalizeAngle(angleY * Mathf.Rad2Deg), NormalizeAngle(angleZ * Mathf.Rad2Deg));
            }
            set
            {
                this = Euler(value);
            }
        }

        private static float NormalizeAngle(float degrees)
        {
            degrees %= 360f;
            if (degrees < 0f)
                degrees += 360f;
            return degrees >= 360f ? 0f : degrees;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 axis = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 twice = 2f * Vector3.Cross(axis, point);
            return point + rotation.w * twice + Vector3.Cross(axis, twice);
        }

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion quaternion && Equals(quaternion);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }
}

// Stand-in for the game engine (not the engine itself): vectors and rotations, handing the
// rotation math on to System.Numerics.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public static Vector2 one => new Vector2(1, 1);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    /// <summary>
    /// No == operator here, so compare fields; Unity's Vector3 == counts vectors within 1e-5 of
    /// each other as equal.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 right => new Vector3(1, 0, 0);

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        /// <summary>
        /// The angle in degrees from one vector to the other, negative when turning against the axis.
        /// </summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            float lengths = from.magnitude * to.magnitude;
            float angle = lengths < 1e-15f ? 0 : MathF.Acos(Math.Clamp(Dot(from, to) / lengths, -1, 1)) * 180 / MathF.PI;
            return Dot(axis, Cross(from, to)) < 0 ? -angle : angle;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);

        internal Numerics.Vector3 ToNumerics() => new Numerics.Vector3(x, y, z);
    }

    public struct Quaternion
    {
        private Numerics.Quaternion _value;

        private Quaternion(Numerics.Quaternion value)
        {
            _value = value;
        }

        public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

        /// <summary>
        /// Turns z degrees about z, then x about x, then y about y.
        /// </summary>
        public static Quaternion Euler(Vector3 euler)
        {
            return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(euler.y * MathF.PI / 180, euler.x * MathF.PI / 180, euler.z * MathF.PI / 180));
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            // A zero axis gives NaN here after Normalize; Unity returns the identity.
            return new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis.ToNumerics()), angle * MathF.PI / 180));
        }

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(Numerics.Quaternion.Inverse(rotation._value));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a._value * b._value);

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Numerics.Vector3 turned = Numerics.Vector3.Transform(point.ToNumerics(), rotation._value);
            return new Vector3(turned.X, turned.Y, turned.Z);
        }
    }
}

// A plain stand-in for Unity's engine: vector and rotation math, Mathf and Random, with only the
// members that the scripts and the stand-in's Transform call.
using System;

namespace UnityEngine {
    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

        public Vector3 normalized {
            get {
                float magnitude = (float)Math.Sqrt(Dot(this, this));
                return magnitude > 1e-5f ? this * (1f / magnitude) : zero;
            }
        }

        public void Normalize() {
            this = normalized;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d) {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        /// <summary>Equal when less than 1e-5 apart, as in Unity.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) {
            Vector3 d = a - b;
            return Dot(d, d) < 1e-10f;
        }

        public static bool operator !=(Vector3 a, Vector3 b) {
            return !(a == b);
        }

        public override bool Equals(object other) {
            return other is Vector3 && this == (Vector3)other;
        }

        /// <summary>
        /// Every vector hashes to 0 in this stub, unlike Unity, which hashes from x, y and z;
        /// nearly equal vectors still agree, as == allows a small gap.
        /// </summary>
        public override int GetHashCode() {
            return 0;
        }

        public override string ToString() {
            return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        /// <summary>Degrees from one vector to the other, signed by the turn around axis.</summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis) {
            Vector3 cross = Cross(from, to);
            float angle = (float)(Math.Atan2(Math.Sqrt(Dot(cross, cross)), Dot(from, to)) * 180 / Math.PI);
            return Dot(cross, axis) < 0f ? -angle : angle;
        }

        internal static float Dot(Vector3 a, Vector3 b) {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        internal static Vector3 Cross(Vector3 a, Vector3 b) {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    public struct Quaternion {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion operator *(Quaternion a, Quaternion b) {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        internal static Quaternion Inverse(Quaternion q) {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        internal static Quaternion AngleAxis(float degrees, Vector3 axis) {
            Vector3 a = axis.normalized;
            double half = degrees * Math.PI / 360;
            float sin = (float)Math.Sin(half);
            return new Quaternion(a.x * sin, a.y * sin, a.z * sin, (float)Math.Cos(half));
        }

        /// <summary>Turns around z, then x, then y, as Unity does.</summary>
        internal static Quaternion Euler(Vector3 degrees) {
            return AngleAxis(degrees.y, Vector3.up) * AngleAxis(degrees.x, Vector3.right) * AngleAxis(degrees.z, new Vector3(0f, 0f, 1f));
        }
    }

    public static class Mathf {
        public static float Sin(float f) {
            return (float)Math.Sin(f);
        }

        public static float Min(float a, float b) {
            return Math.Min(a, b);
        }

        public static float Abs(float f) {
            return Math.Abs(f);
        }
    }

    public static class Random {
        static System.Random random = new System.Random();

        /// <summary>The max is excluded.</summary>
        public static int Range(int min, int max) {
            return random.Next(min, max);
        }

        public static float RandomRange(float min, float max) {
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}

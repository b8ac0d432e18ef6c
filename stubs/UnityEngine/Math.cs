// Stand-in of the Unity engine, not the engine itself: vectors, rotations, Mathf and Random, with
// only what the scripts in src/, the example and the tests call. System.Numerics does the rotations.
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => Mathf.Sqrt(Dot(this, this));
        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        /// <summary>
        /// Any index other than 0 or 1 gives z, unlike Unity, which throws for an index outside 0
        /// to 2.
        /// </summary>
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => Mathf.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : new Vector3();
        public void Normalize() => this = normalized;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;
        public static Vector3 operator /(Vector3 a, float f) => a * (1 / f);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        N.Quaternion n => new N.Quaternion(x, y, z, w);
        static Quaternion Of(N.Quaternion q) { q = N.Quaternion.Normalize(q); return new Quaternion(q.X, q.Y, q.Z, q.W); }

        // A turn of the given radians about an axis.
        internal static Quaternion Axis(Vector3 axis, float radians) => Of(N.Quaternion.CreateFromAxisAngle(new N.Vector3(axis.x, axis.y, axis.z) / axis.magnitude, radians));

        // Degrees, applied about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) =>
            Axis(Vector3.up, y * Mathf.Deg2Rad) * Axis(Vector3.right, x * Mathf.Deg2Rad) * Axis(Vector3.forward, z * Mathf.Deg2Rad);

        public static Quaternion Inverse(Quaternion q) => Of(N.Quaternion.Inverse(q.n));
        /// <summary>
        /// Each product is normalized here, unlike Unity's multiplication, which returns the raw
        /// product.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => Of(a.n * b.n);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q.n);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }

    public static class Mathf
    {
        public const float PI = System.MathF.PI, Deg2Rad = PI / 180;
        public static float Sqrt(float f) => System.MathF.Sqrt(f);
        public static float Sin(float f) => System.MathF.Sin(f);
        public static float Cos(float f) => System.MathF.Cos(f);
        public static float Asin(float f) => System.MathF.Asin(f);
        public static float Atan2(float y, float x) => System.MathF.Atan2(y, x);
        public static float Abs(float f) => System.MathF.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        /// <summary>
        /// Until InitState is called the sequence starts from seed 0 on every run, unlike Unity,
        /// which seeds its generator from an arbitrary value at startup.
        /// </summary>
        static System.Random r = new System.Random(0);
        public static void InitState(int seed) => r = new System.Random(seed);
        // Both ends can come out.
        public static float Range(float min, float max) => min + (max - min) * r.Next(0x1000001) / 0x1000000;
        // The top is left out.
        public static int Range(int min, int max) => r.Next(min, max);
    }
}

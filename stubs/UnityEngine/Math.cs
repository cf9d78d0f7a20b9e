// Stand-in for Unity's maths types: vectors, quaternions, Mathf and Random, written from the scripts' calls.
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float p_X, float p_Y) { x = p_X; y = p_Y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float p_X, float p_Y, float p_Z) { x = p_X; y = p_Y; z = p_Z; }

        public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static Vector3 MoveTowards(Vector3 p_Current, Vector3 p_Target, float p_MaxDistance)
        {
            Vector3 l_Gap = p_Target - p_Current;
            float l_Length = l_Gap.magnitude;
            return l_Length <= p_MaxDistance || l_Length == 0 ? p_Target : p_Current + l_Gap / l_Length * p_MaxDistance;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float p_X, float p_Y, float p_Z, float p_W) { x = p_X; y = p_Y; z = p_Z; w = p_W; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float p_Angle, Vector3 p_Axis)
        {
            Vector3 l_Axis = p_Axis / p_Axis.magnitude;
            float l_Half = p_Angle * Mathf.Deg2Rad / 2;
            float l_Sin = (float)System.Math.Sin(l_Half);
            return new Quaternion(l_Axis.x * l_Sin, l_Axis.y * l_Sin, l_Axis.z * l_Sin, (float)System.Math.Cos(l_Half));
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float l_Norm = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return new Quaternion(-q.x / l_Norm, -q.y / l_Norm, -q.z / l_Norm, q.w / l_Norm);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion l_Turned = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(l_Turned.x, l_Turned.y, l_Turned.z);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;
        public const float Deg2Rad = 0.01745329f;
        public static float Atan2(float y, float x) => (float)System.Math.Atan2(y, x);
        public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
        public static float Round(float f) => (float)System.Math.Round(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * System.Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with 0, so every run repeats the same sequence until InitState
        /// is called; Unity seeds its generator differently each run.
        /// </summary>
        private static System.Random s_Random = new System.Random(0);
        public static void InitState(int p_Seed) => s_Random = new System.Random(p_Seed);
        public static int Range(int p_Min, int p_Max) => p_Max <= p_Min ? p_Min : s_Random.Next(p_Min, p_Max);
        /// <summary>
        /// Unity's float Range can return p_Max; this one never does, since NextDouble stays below
        /// 1.
        /// </summary>
        public static float Range(float p_Min, float p_Max) => p_Min + (float)s_Random.NextDouble() * (p_Max - p_Min);
    }
}

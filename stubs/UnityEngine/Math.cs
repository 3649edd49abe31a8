// Stand-in for the Unity engine: vectors, rotations, rectangles, Mathf and Random, with only the
// members that the game's scripts and the start use.
using System;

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

        public static float Distance(Vector2 a, Vector2 b)
        {
            return ((Vector3)a - (Vector3)b).magnitude;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude
        {
            get { return Mathf.Sqrt(Dot(this, this)); }
        }

        public Vector3 normalized
        {
            // Divides by the magnitude, so a zero vector gives NaN components, unlike Unity, which
            // returns a zero vector when the magnitude is very small.
            get { return this * (1 / magnitude); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return a * d;
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>
        /// Moves current towards target as a critically damped spring that takes about smoothTime
        /// to arrive, over this frame's scaled time.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            // Unlike Unity's SmoothDamp, there is no maximum speed, no minimum smoothTime (0 gives
            // infinities), and no check against overshooting the target.
            float omega = 2 / smoothTime;
            float x = omega * Time.deltaTime;
            float decay = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
            Vector3 change = current - target;
            Vector3 temp = (currentVelocity + omega * change) * Time.deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * decay;
            return target + (change + temp) * decay;
        }

        public override string ToString()
        {
            return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    /// <summary>
    /// A rotation kept as its Euler angles in degrees, applied about z, then x, then y.
    /// </summary>
    public struct Quaternion
    {
        /// <summary>
        /// Zero Euler angles here are the identity, so a default Quaternion rotates nothing, unlike
        /// Unity, where a default Quaternion is all zeros and is not the identity.
        /// </summary>
        public static readonly Quaternion identity = new Quaternion();
        public Vector3 eulerAngles;

        public static Vector3 operator *(Quaternion rotation, Vector3 v)
        {
            Vector3 angles = rotation.eulerAngles * (MathF.PI / 180);
            v = new Vector3(v.x * MathF.Cos(angles.z) - v.y * MathF.Sin(angles.z), v.x * MathF.Sin(angles.z) + v.y * MathF.Cos(angles.z), v.z);
            v = new Vector3(v.x, v.y * MathF.Cos(angles.x) - v.z * MathF.Sin(angles.x), v.y * MathF.Sin(angles.x) + v.z * MathF.Cos(angles.x));
            return new Vector3(v.x * MathF.Cos(angles.y) + v.z * MathF.Sin(angles.y), v.y, v.z * MathF.Cos(angles.y) - v.x * MathF.Sin(angles.y));
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = PI / 180;

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static float Sqrt(float f)
        {
            return MathF.Sqrt(f);
        }

        public static float Sin(float f)
        {
            return MathF.Sin(f);
        }

        public static float Cos(float f)
        {
            return MathF.Cos(f);
        }

        public static float Tan(float f)
        {
            return MathF.Tan(f);
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>
        /// An int from min up to but not including max.
        /// </summary>
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        /// <summary>
        /// A float from min to max, both included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)(generator.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
        }
    }
}

namespace UnityScript.Lang
{
    /// <summary>
    /// Stand-in for UnityScript's built-in functions.
    /// </summary>
    public static class UnityBuiltins
    {
        /// <summary>
        /// Reads a number as float.ToString writes it in the current culture.
        /// </summary>
        public static float parseFloat(string value)
        {
            return float.Parse(value);
        }
    }
}

// Stand-in for the engine: vectors, rotation, colour, math and random numbers.
namespace UnityEngine
{
	/// <summary>
	/// Unity's Vector2 also defines == and !=; this stub does not, so equality goes through the
	/// struct's exact field-by-field Equals.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		/// <summary>
		/// This constructor is private here, unlike Unity's public one, and the stub has no
		/// Quaternion.identity.
		/// </summary>
		Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		// Angles in degrees, applied about z, then x, then y.
		public static Quaternion Euler(Vector3 euler)
		{
			float hx = euler.x * Mathf.Deg2Rad * 0.5f, hy = euler.y * Mathf.Deg2Rad * 0.5f, hz = euler.z * Mathf.Deg2Rad * 0.5f;
			Quaternion qx = new Quaternion(Mathf.Sin(hx), 0f, 0f, Mathf.Cos(hx));
			Quaternion qy = new Quaternion(0f, Mathf.Sin(hy), 0f, Mathf.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, Mathf.Sin(hz), Mathf.Cos(hz));
			return Multiply(Multiply(qy, qx), qz);
		}

		static Quaternion Multiply(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		// v' = v + w*t + q×t, with t = 2 q×v.
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		/// <summary>
		/// Unity also has a three-argument constructor that sets alpha to 1; this stub needs alpha
		/// given.
		/// </summary>
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)System.Math.PI / 180f;

		public static float Abs(float f) { return System.Math.Abs(f); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Sqrt(float f) { return (float)System.Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)System.Math.Pow(f, p); }
		public static float Sin(float f) { return (float)System.Math.Sin(f); }
		public static float Cos(float f) { return (float)System.Math.Cos(f); }
		public static float Floor(float f) { return (float)System.Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
		public static float Repeat(float t, float length) { return System.Math.Clamp(t - Floor(t / length) * length, 0f, length); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * (random.Next(0, (1 << 24) + 1) / (float)(1 << 24)); }

		// max excluded.
		public static int Range(int min, int max) { return random.Next(min, max); }
	}
}

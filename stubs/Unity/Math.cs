// Stands in for Unity's math types (UnityEngine): left-handed, Euler angles in degrees applied
// Z, then X, then Y, as Unity has them.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public Vector3 normalized { get { return Normalize(this); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 Normalize(Vector3 v)
		{
			float m = v.magnitude;
			return m > 1e-5f ? v / m : zero;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp(t, 0, 1);
			return a + (b - a) * t;
		}

		// The angle in degrees between two directions.
		public static float Angle(Vector3 from, Vector3 to)
		{
			double d = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
			if (d < 1e-15) {
				return 0;
			}
			double cos = Math.Clamp(Dot(from, to) / d, -1.0, 1.0);
			return (float)(Math.Acos(cos) * 180.0 / Math.PI);
		}

		public static Vector3 ProjectOnPlane(Vector3 v, Vector3 planeNormal)
		{
			float n = Dot(planeNormal, planeNormal);
			if (n < float.Epsilon) {
				return v;
			}
			return v - planeNormal * (Dot(v, planeNormal) / n);
		}

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		// Rotates v by the rotation matrix of q.
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
			return new Vector3(
				(1 - 2 * (yy + zz)) * v.x + 2 * (xy - wz) * v.y + 2 * (xz + wy) * v.z,
				2 * (xy + wz) * v.x + (1 - 2 * (xx + zz)) * v.y + 2 * (yz - wx) * v.z,
				2 * (xz - wy) * v.x + 2 * (yz + wx) * v.y + (1 - 2 * (xx + yy)) * v.z);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion Euler(Vector3 e)
		{
			double h = Math.PI / 360.0;
			var qx = new Quaternion((float)Math.Sin(e.x * h), 0, 0, (float)Math.Cos(e.x * h));
			var qy = new Quaternion(0, (float)Math.Sin(e.y * h), 0, (float)Math.Cos(e.y * h));
			var qz = new Quaternion(0, 0, (float)Math.Sin(e.z * h), (float)Math.Cos(e.z * h));
			return qy * qx * qz;
		}

		// The rotation R = Ry * Rx * Rz read back from the matrix: m12 = -sin x, m02 / m22 give y,
		// m10 / m11 give z.
		public Vector3 eulerAngles
		{
			get {
				float m12 = 2 * (y * z - w * x);
				double ax = Math.Asin(Math.Clamp(-m12, -1.0, 1.0));
				double ay, az;
				if (Math.Abs(m12) < 0.999999) {
					ay = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					az = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				} else {
					ay = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
					az = 0;
				}
				return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
			}
			set { this = Euler(value); }
		}

		private static float Degrees(double rad)
		{
			double d = rad * 180.0 / Math.PI % 360.0;
			return (float)(d < 0 ? d + 360.0 : d + 0.0);
		}

		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			from = from.normalized;
			to = to.normalized;
			float dot = Vector3.Dot(from, to);
			if (dot < -0.999999f) {
				Vector3 axis = Vector3.Cross(new Vector3(1, 0, 0), from);
				if (axis.sqrMagnitude < 1e-6f) {
					axis = Vector3.Cross(Vector3.up, from);
				}
				axis = axis.normalized;
				return new Quaternion(axis.x, axis.y, axis.z, 0);
			}
			Vector3 c = Vector3.Cross(from, to);
			var q = new Quaternion(c.x, c.y, c.z, 1 + dot);
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		// Degrees times this give radians.
		public const float Deg2Rad = PI / 180f;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		// Halves round to the even neighbour, as System.Math.Round does.
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		// The maximum is excluded.
		public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color green { get { return new Color(0, 1, 0, 1); } }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}
}

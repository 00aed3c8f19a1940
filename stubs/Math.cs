// Stand-in for part of the Unity engine (UnityEngine, 4.x API), which no registry serves in a form
// that runs: the math types that the game's scripts call, with real arithmetic.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		internal float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }
		public float magnitude { get { return Mathf.Sqrt(Dot(this, this)); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator *(float f, Vector3 a) { return a * f; }
		public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.x / f, a.y / f, a.z / f); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Vector4 {
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Vector4 operator *(float f, Vector4 a) { return new Vector4(a.x * f, a.y * f, a.z * f, a.w * f); }
		public static implicit operator Vector3(Vector4 a) { return new Vector3(a.x, a.y, a.z); }
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// Turns about z first, then x, then y, as the engine's Euler angles do.
		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		internal static Quaternion AngleAxis(float degrees, Vector3 axis) {
			axis = axis.normalized;
			float half = degrees * Mathf.Deg2Rad / 2;
			float s = Mathf.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(half));
		}

		internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public Vector3 eulerAngles {
			get {
				Vector3 f = this * Vector3.forward;
				Vector3 r = this * Vector3.right;
				Vector3 u = this * Vector3.up;
				return new Vector3(Degrees(Mathf.Asin(Mathf.Clamp(-f.y, -1, 1))), Degrees(Mathf.Atan2(f.x, f.z)), Degrees(Mathf.Atan2(r.y, u.y)));
			}
		}

		static float Degrees(float radians) { return (radians * Mathf.Rad2Deg + 360) % 360; }

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			                      a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			                      a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			                      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2.0f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
	}

	public static class Mathf {
		public const float PI = (float) Math.PI;
		internal const float Deg2Rad = PI / 180;
		internal const float Rad2Deg = 180 / PI;

		internal static float Sqrt(float f) { return (float) Math.Sqrt(f); }
		public static float Sin(float f) { return (float) Math.Sin(f); }
		public static float Cos(float f) { return (float) Math.Cos(f); }
		internal static float Tan(float f) { return (float) Math.Tan(f); }
		internal static float Asin(float f) { return (float) Math.Asin(f); }
		internal static float Atan2(float y, float x) { return (float) Math.Atan2(y, x); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Pow(float f, float p) { return (float) Math.Pow(f, p); }
		public static float Floor(float f) { return (float) Math.Floor(f); }
		public static int FloorToInt(float f) { return (int) Math.Floor(f); }
		public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
		public static bool Approximately(float a, float b) { return Math.Abs(a - b) < 1e-5f * Math.Max(1, Math.Max(Math.Abs(a), Math.Abs(b))); }
	}

	public static class Random {
		static System.Random generator = new System.Random();

		public static int seed { set { generator = new System.Random(value); } }
		public static float value { get { return (float) generator.NextDouble(); } }
	}

	public struct Bounds {
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}

		public Vector3 extents { get { return size / 2; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		internal static Bounds Around(Vector3 min, Vector3 max) { return new Bounds((min + max) / 2, max - min); }
		internal Bounds Encapsulate(Bounds b) { return Around(Vector3.Min(min, b.min), Vector3.Max(max, b.max)); }

		internal bool Intersects(Bounds b) {
			return min.x <= b.max.x && b.min.x <= max.x && min.y <= b.max.y && b.min.y <= max.y && min.z <= b.max.z && b.min.z <= max.z;
		}

		// Slab test: the distance along the ray to the box, and the normal of the face it enters by.
		internal bool IntersectRay(Ray ray, out float distance, out Vector3 normal) {
			float enter = float.MinValue, exit = float.MaxValue;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1e-8f) {
					if (o < min[i] || o > max[i]) { distance = 0; return false; }
					continue;
				}
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				if (Math.Min(t1, t2) > enter) {
					enter = Math.Min(t1, t2);
					normal = -Math.Sign(d) * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
				}
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			distance = enter;
			return enter >= 0 && enter <= exit;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }

		public override string ToString() { return string.Format("[{0:F0}, {1:F0}, {2:F0}, {3:F0}]", x, y, width, height); }
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct Color {
		public float r, g, b;

		public Color(float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
		}

		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color blue { get { return new Color(0, 0, 1); } }

		public override string ToString() { return string.Format("RGB({0}, {1}, {2})", r, g, b); }
	}
}

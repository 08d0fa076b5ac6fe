// Stand-in for the engine's value types and math helpers: only the members the game's scripts call.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public float magnitude { get { return (float) Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }

		public static Vector3 Normalize(Vector3 value)
		{
			float length = value.magnitude;
			return length > 1e-5f ? value * (1 / length) : zero;
		}

		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public override string ToString() { return string.Format("({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
	}

	/// <summary>
	/// This stub has no components, unlike the engine's x, y, z, w, so identity and any rotation
	/// carry no value.
	/// </summary>
	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 min { get { return center - size * 0.5f; } }
		public Vector3 max { get { return center + size * 0.5f; } }

		/// <summary>Overlap on the screen's plane: touching edges do not count.</summary>
		internal bool Overlaps(Bounds other)
		{
			return min.x < other.max.x && other.min.x < max.x && min.y < other.max.y && other.min.y < max.y;
		}
	}

	/// <summary>
	/// An empty struct here; the engine's Plane has a normal, a distance and methods.
	/// </summary>
	public struct Plane { }

	public static class Mathf
	{
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sqrt(float f) { return (float) Math.Sqrt(f); }
		public static float Floor(float f) { return (float) Math.Floor(f); }
		public static float Round(float f) { return (float) Math.Round(f); }
		public static int RoundToInt(float f) { return (int) Math.Round(f); }
		public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
		public static float Clamp01(float value) { return Clamp(value, 0, 1); }
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		/// <summary>The upper bound is left out.</summary>
		public static int Range(int min, int max) { return generator.Next(min, max); }
	}
}

// Stand-in for the game engine's value types and static services (UnityEngine): vectors,
// rotations, colours, maths, simulated time, the screen, the log, the application and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;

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

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public static float Distance(Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static bool operator ==(Vector3 a, Vector3 b) { return Distance(a, b) < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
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

		// Rotation about z, then x, then y, as the engine composes Euler angles.
		public static Quaternion Euler(float x, float y, float z) {
			Quaternion qx = Axis(x, 1, 0, 0);
			Quaternion qy = Axis(y, 0, 1, 0);
			Quaternion qz = Axis(z, 0, 0, 1);
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 angles) {
			return Euler(angles.x, angles.y, angles.z);
		}

		static Quaternion Axis(float degrees, float ax, float ay, float az) {
			double half = degrees * Math.PI / 360.0;
			float s = (float)Math.Sin(half);
			return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
		}

		public Vector3 eulerAngles {
			get {
				double sx = 2 * (w * x - y * z);
				sx = Math.Max(-1, Math.Min(1, sx));
				double ex = Math.Asin(sx);
				double ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
				double ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		static float Degrees(double radians) {
			float d = (float)(radians * 180.0 / Math.PI);
			return d < 0 ? d + 360 : d;
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			float sign = dot < 0 ? -1 : 1;
			Quaternion r = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
			float len = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			return new Quaternion(r.x / len, r.y / len, r.z / len, r.w / len);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

		/// <summary>
		/// t is not clamped here, while Unity's Color.Lerp clamps it to 0..1; t = 2 gives twice the
		/// step.
		/// </summary>
		public static Color Lerp(Color x, Color y, float t) {
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Clamp01(float f) { return f < 0 ? 0 : (f > 1 ? 1 : f); }
	}

	public static class Random {
		/// <summary>
		/// Seeded with 0, so each run draws the same numbers, while Unity seeds its generator from
		/// an arbitrary value at startup.
		/// </summary>
		static System.Random generator = new System.Random(0);

		public static void InitState(int seed) {
			generator = new System.Random(seed);
		}

		public static float Range(float min, float max) {
			// NextDouble stays below 1, so max is never returned, while Unity's float Range can
			// return max.
			return min + (float)generator.NextDouble() * (max - min);
		}

		// max is exclusive; with min above max the range runs the other way.
		public static int Range(int min, int max) {
			if(min == max) {
				return min;
			}
			return min < max ? generator.Next(min, max) : generator.Next(max + 1, min + 1);
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Gives simulated time here, while Unity's realtimeSinceStartup counts real seconds.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class Screen {
		/// <summary>
		/// Assignable fields here; Unity's Screen.width and Screen.height are read-only properties.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Debug {
		public static List<string> lines = new List<string>();
		public static int errorCount;

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("warning: ", message); }

		public static void LogError(object message) {
			errorCount++;
			Write("error: ", message);
		}

		static void Write(string level, object message) {
			lock(lines) {
				lines.Add(level + message);
			}
		}
	}

	public static class Application {
		public static string persistentDataPath = System.IO.Path.GetTempPath();
		public static string loadedLevelName;

		public static void LoadLevel(string name) {
			// Only records the name and logs it; no scene is loaded, unlike Unity's LoadLevel.
			loadedLevelName = name;
			Debug.Log("[Application] LoadLevel " + name);
		}
	}

	public static class PlayerPrefs {
		internal static Dictionary<string, int> values = new Dictionary<string, int>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key) {
			int v;
			return values.TryGetValue(key, out v) ? v : 0;
		}

		public static void SetInt(string key, int value) { values[key] = value; }
	}
}

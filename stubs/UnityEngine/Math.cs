// Stand-in for the Unity engine: vectors, rotations, bounds, colours and random numbers.
namespace UnityEngine {

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public static Vector3 down {
			get { return new Vector3(0f, -1f, 0f); }
		}

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	// Keeps the Euler angles, each in [0, 360), as the engine reports them.
	public struct Quaternion {
		private Vector3 angles;

		public Vector3 eulerAngles {
			get { return angles; }
			set { angles = new Vector3(Normalize(value.x), Normalize(value.y), Normalize(value.z)); }
		}

		private static float Normalize(float angle) {
			return (angle % 360f + 360f) % 360f;
		}
	}

	public struct Bounds {
		public Vector3 center;
		public Vector3 extents;
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;
	}

	public struct Color32 {
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color(Color32 c) {
			return new Color { r = c.r / 255f, g = c.g / 255f, b = c.b / 255f, a = c.a / 255f };
		}
	}

	public static class Mathf {
		public static float Abs(float f) {
			return System.Math.Abs(f);
		}
	}

	public static class Random {
		private static System.Random generator = new System.Random();

		// max is excluded, as in the engine's int version.
		public static int Range(int min, int max) {
			return generator.Next(min, max);
		}
	}
}

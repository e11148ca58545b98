// Stand-in for the Unity engine: renderers, materials, the orthographic camera and the screen.
namespace UnityEngine {

	public class Material : Object {
		public Color color;
	}

	public class Renderer : Component {
		/// <summary>
		/// A plain field, so clones share the prefab's Material; Unity's material property copies
		/// it per renderer.
		/// </summary>
		public Material material = new Material();

		// A unit mesh scaled by the transform's localScale, centred on its position.
		public Bounds bounds {
			get {
				Vector3 s = transform.localScale;
				return new Bounds { center = transform.position, extents = new Vector3(Mathf.Abs(s.x) * 0.5f, Mathf.Abs(s.y) * 0.5f, Mathf.Abs(s.z) * 0.5f) };
			}
		}

		public bool isVisible {
			get {
				Camera camera = Camera.main;
				if (!camera || !gameObject.activeSelf) {
					return false;
				}
				Bounds b = bounds;
				Vector3 c = camera.transform.position;
				float halfHeight = camera.orthographicSize;
				float halfWidth = halfHeight * Screen.width / Screen.height;
				return Mathf.Abs(b.center.x - c.x) <= b.extents.x + halfWidth && Mathf.Abs(b.center.y - c.y) <= b.extents.y + halfHeight;
			}
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5f;

		public static Camera main {
			// Returns the first active Camera rather than the one tagged MainCamera, as Unity
			// does.
			get { return FindObjectOfType<Camera>(); }
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 c = transform.position;
			float pixelsPerUnit = Screen.height / (2f * orthographicSize);
			return new Vector3(Screen.width * 0.5f + (position.x - c.x) * pixelsPerUnit, Screen.height * 0.5f + (position.y - c.y) * pixelsPerUnit, position.z - c.z);
		}
	}

	// One fixed device.
	public static class Screen {
		public static int width {
			get { return 1920; }
		}

		public static int height {
			get { return 1080; }
		}
	}
}

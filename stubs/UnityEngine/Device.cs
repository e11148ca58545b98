// Stand-in for the Unity engine: the device's touch screen, physics bodies, sound and storage.
namespace UnityEngine {

	public enum TouchPhase { Began }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input {
		// The touches on the screen this frame: the example and the tests put them here and take them away.
		public static Touch[] touches = new Touch[0];

		public static int touchCount {
			get { return touches.Length; }
		}

		public static Touch GetTouch(int index) {
			return touches[index];
		}
	}

	public class Rigidbody : Component {
		public float mass = 1f;
	}

	public class AudioSource : Behaviour {
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
		}
	}

	public static class Application {
		// The example and the tests may point it elsewhere.
		public static string persistentDataPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "CylinderRunner");
	}

	public class HideInInspector : System.Attribute {
	}
}

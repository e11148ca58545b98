// Stand-in for the Unity engine: the base of everything in its one world.
namespace UnityEngine {

	public class Object {
		public string name;
		internal bool destroyed;

		internal virtual bool IsAlive() {
			return !destroyed;
		}

		public static GameObject Instantiate(GameObject original) {
			return original.Copy();
		}

		public static void Destroy(Object obj) {
			if (obj == null) {
				return;
			}
			// Takes effect at once; Unity destroys objects at the end of the frame.
			obj.destroyed = true;
			GameObject go = obj as GameObject;
			if (go != null) {
				GameObject.world.Remove(go);
			}
		}

		public static T FindObjectOfType<T>() where T : Component {
			foreach (GameObject go in GameObject.world) {
				T component = go.activeSelf ? go.GetComponent<T>() : null;
				if (component) {
					return component;
				}
			}
			return null;
		}

		public static implicit operator bool(Object obj) {
			return obj != null && obj.IsAlive();
		}
	}
}

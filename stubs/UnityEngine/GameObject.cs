// Stand-in for the Unity engine: a GameObject with its transform and components.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class GameObject : Object {
		internal static List<GameObject> world = new List<GameObject>();

		private List<Component> components = new List<Component>();
		private bool active = true;

		public Transform transform { get; private set; }

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.Attach(this);
			world.Add(this);
		}

		/// <summary>
		/// The copy gets no cloned children, and Awake is not run on its components, unlike Unity's
		/// Instantiate.
		/// </summary>
		internal GameObject Copy() {
			GameObject copy = new GameObject(name + "(Clone)");
			copy.active = active;
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component component in components) {
				copy.Add(component.Copy());
			}
			return copy;
		}

		private void Add(Component component) {
			component.Attach(this);
			components.Add(component);
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			Add(component);
			Call(component, "Awake", null);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component component in components) {
				if (component is T) {
					return (T)component;
				}
			}
			return null;
		}

		public void SetActive(bool value) {
			active = value;
		}

		public void SendMessage(string methodName) {
			SendMessage(methodName, null);
		}

		public void SendMessage(string methodName, object value) {
			foreach (Component component in components.ToArray()) {
				Call(component, methodName, value);
			}
		}

		private static void Call(Component component, string methodName, object value) {
			// A component without the method is skipped silently; by default Unity logs an error
			// when nothing receives a message.
			MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
			}
		}
	}
}

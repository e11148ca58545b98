// Stand-in for the Unity engine: components, behaviours and the transform.
using System.Collections.Generic;

namespace UnityEngine {

	public class Component : Object {
		public GameObject gameObject { get; private set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		internal void Attach(GameObject owner) {
			gameObject = owner;
		}

		internal Component Copy() {
			return (Component)MemberwiseClone();
		}

		internal override bool IsAlive() {
			return !destroyed && gameObject.IsAlive();
		}
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		private List<Transform> children = new List<Transform>();

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>
		/// Only adds this transform to the new parent's list and leaves any old parent unchanged;
		/// Unity's SetParent moves the child.
		/// </summary>
		public void SetParent(Transform parent) {
			parent.children.Add(this);
		}

		public void Rotate(Vector3 axis, float angle) {
			Vector3 e = rotation.eulerAngles;
			rotation.eulerAngles = new Vector3(e.x + axis.x * angle, e.y + axis.y * angle, e.z + axis.z * angle);
		}
	}
}

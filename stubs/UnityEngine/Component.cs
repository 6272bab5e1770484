// Stand-in for the Unity engine's Component: a part attached to a GameObject.
namespace UnityEngine {

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject {
			get { return owner; }
		}

		public Transform transform {
			get { return owner.transform; }
		}

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T>() where T : Component {
			return owner.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component {
			return owner.GetComponentInChildren<T>();
		}

		/// The object became active in the hierarchy (or this was added to an active one).
		internal virtual void Activate() {
		}

		/// The object stops being active in the hierarchy.
		internal virtual void Deactivate() {
		}

		/// Its object is destroyed.
		internal virtual void Destroyed() {
			destroyed = true;
		}
	}
}

// Stand-in for the Unity engine's Component: a part attached to a GameObject.
using System;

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

		public Component GetComponent(Type type) {
			return owner.GetComponent(type);
		}

		public T GetComponentInChildren<T>() where T : Component {
			return owner.GetComponentInChildren<T>();
		}

		public void SendMessage(string methodName) {
			owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value) {
			owner.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			owner.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			owner.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName) {
			owner.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter) {
			owner.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			owner.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
			owner.BroadcastMessage(methodName, parameter, options);
		}

		/// The object became active in the hierarchy (or this was added to an active one).
		internal virtual void Activate() {
		}

		/// The object stops being active in the hierarchy.
		internal virtual void Deactivate() {
		}

		/// The component or its object is destroyed.
		internal virtual void Destroyed() {
			destroyed = true;
		}
	}
}

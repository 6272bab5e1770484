// Stand-in for the Unity engine's GameObject: components, activation, tags and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Holds an object's components with its Transform first, and sends Awake, OnEnable and
	/// OnDisable down the hierarchy when activeInHierarchy changes; Instantiate builds its copies
	/// through CopyHierarchy. Unlike Unity, the tag is internal and starts as null rather than
	/// "Untagged". FindGameObjectsWithTag only compares strings, so a tag that was never defined
	/// gives an empty array, where Unity throws.
	/// </summary>
	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool isTemplate;
		bool active = true;
		Transform ownTransform;
		string ownTag;

		public GameObject(string name) {
			this.name = name;
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			Engine.objects.Add(this);
		}

		public Transform transform {
			get { return ownTransform; }
		}

		internal string tag {
			get { return ownTag; }
			set { ownTag = value; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get {
				if (destroyed || !active) {
					return false;
				}
				Transform parent = ownTransform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public void SetActive(bool value) {
			if (destroyed || active == value) {
				return;
			}
			bool was = activeInHierarchy;
			active = value;
			ActiveChanged(was);
		}

		/// Sends Awake/OnEnable or OnDisable down the hierarchy when activeInHierarchy changed from was.
		internal void ActiveChanged(bool was) {
			bool now = activeInHierarchy;
			if (!was && now) {
				Activate();
			} else if (was && !now) {
				Deactivate();
			}
		}

		// Pre-order: this object's components in the order added, then its children.
		void Activate() {
			foreach (Component c in components.ToArray()) {
				if (!activeInHierarchy) {
					return;
				}
				if (!c.destroyed) {
					c.Activate();
				}
			}
			foreach (Transform child in ownTransform.children.ToArray()) {
				if (!activeInHierarchy) {
					return;
				}
				if (child.gameObject.activeInHierarchy) {
					child.gameObject.Activate();
				}
			}
		}

		void Deactivate() {
			foreach (Component c in components.ToArray()) {
				c.Deactivate();
			}
			foreach (Transform child in ownTransform.children.ToArray()) {
				if (child.gameObject.activeSelf) {
					child.gameObject.Deactivate();
				}
			}
		}

		internal void DestroyGameObject() {
			if (destroyed) {
				return;
			}
			if (activeInHierarchy) {
				Deactivate();
			}
			foreach (Transform child in ownTransform.children.ToArray()) {
				child.gameObject.DestroyGameObject();
			}
			foreach (Component c in components.ToArray()) {
				c.Destroyed();
			}
			ownTransform.SetParentKeepLocal(null);
			destroyed = true;
			Engine.objects.Remove(this);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type) {
			Component component = AddUnfilled(type);
			List<GameObject> newChildren = new List<GameObject>();
			Serialization.Fill(component, newChildren);
			if (activeInHierarchy) {
				component.Activate();
			}
			foreach (GameObject child in newChildren) {
				child.SetActive(true);
			}
			return component;
		}

		internal Component AddUnfilled(Type type) {
			Component component = (Component)Activator.CreateInstance(type, true);
			component.owner = this;
			components.Add(component);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null) {
				Engine.behaviours.Add(behaviour);
			}
			return component;
		}

		/// Copies this hierarchy (inactive, unparented), recording every original object and component against its copy.
		internal GameObject CopyHierarchy(Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(name);
			copy.active = false;
			copy.ownTag = ownTag;
			map[this] = copy;
			map[ownTransform] = copy.ownTransform;
			copy.ownTransform.localPosition = ownTransform.localPosition;
			copy.ownTransform.localRotationValue = ownTransform.localRotationValue;
			copy.ownTransform.localScale = ownTransform.localScale;
			foreach (Component c in components) {
				if (c is Transform) {
					continue;
				}
				map[c] = copy.AddUnfilled(c.GetType());
			}
			foreach (Transform child in ownTransform.children) {
				GameObject childCopy = child.gameObject.CopyHierarchy(map);
				childCopy.active = child.gameObject.active;
				childCopy.ownTransform.SetParentKeepLocal(copy.ownTransform);
			}
			return copy;
		}

		public T GetComponent<T>() where T : Component {
			return (T)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}

		/// As in the engine of this era, only objects active in the hierarchy are searched, depth first from this one.
		public T GetComponentInChildren<T>() where T : Component {
			return (T)GetComponentInChildren(typeof(T));
		}

		internal Component GetComponentInChildren(Type type) {
			if (!activeInHierarchy) {
				return null;
			}
			Component found = GetComponent(type);
			if (found != null) {
				return found;
			}
			foreach (Transform child in ownTransform.children) {
				found = child.gameObject.GetComponentInChildren(type);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		public void BroadcastMessage(string methodName) {
			BroadcastMessage(methodName, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			if (!Broadcast(methodName) && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("No script on " + name + " or below it has " + methodName + ".");
			}
		}

		// The message goes to every script of this object and its children that is active in the hierarchy.
		bool Broadcast(string methodName) {
			if (!activeInHierarchy) {
				return false;
			}
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed) {
					received |= Messages.Send(c, methodName);
				}
			}
			foreach (Transform child in ownTransform.children.ToArray()) {
				received |= child.gameObject.Broadcast(methodName);
			}
			return received;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.objects) {
				if (go.ownTag == tag && go.activeInHierarchy) {
					found.Add(go);
				}
			}
			return found.ToArray();
		}

	}
}

// Stand-in for the Unity engine's Object: the base of every engine object, with Instantiate, Destroy and the find calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		static int nextId = 1;
		int instanceId = nextId++;
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID() {
			return instanceId;
		}

		public override string ToString() {
			return name + " (" + GetType().Name + ")";
		}

		public override bool Equals(object other) {
			if (other != null && !(other is Object)) {
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode() {
			return instanceId;
		}

		static bool IsNull(Object o) {
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}

		public static Object Instantiate(Object original) {
			if (IsNull(original)) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (go == null && component != null) {
				go = component.gameObject;
			}
			if (go == null) {
				return original;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = go.CopyHierarchy(map);
			copy.name = go.name + "(Clone)";
			Remap(map);
			if (go.activeSelf || go.isTemplate) {
				copy.SetActive(true);
			}
			if (component != null) {
				return map.ContainsKey(component) ? map[component] : copy.transform;
			}
			return copy;
		}

		// Copies the serialized fields of every copied component, pointing references into the original hierarchy at the copy.
		static void Remap(Dictionary<Object, Object> map) {
			foreach (KeyValuePair<Object, Object> pair in map) {
				Component from = pair.Key as Component;
				if (from == null || from is Transform) {
					continue;
				}
				foreach (FieldInfo field in Serialization.SerializedFields(from.GetType())) {
					field.SetValue(pair.Value, CopyValue(field.GetValue(from), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map) {
			Object o = value as Object;
			if (o != null) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null) {
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) {
					copy.Add(CopyValue(item, map));
				}
				return copy;
			}
			return value;
		}

		public static void Destroy(Object obj) {
			if (IsNull(obj)) {
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null) {
				go.DestroyGameObject();
				return;
			}
			Component component = obj as Component;
			if (component != null) {
				if (component is Transform) {
					Debug.LogError("Can't destroy Transform component of '" + component.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				component.gameObject.RemoveComponent(component);
				return;
			}
			obj.destroyed = true;
		}

		public static Object FindObjectOfType(Type type) {
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects) {
				if (!go.activeInHierarchy) {
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject))) {
					found.Add(go);
				}
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c)) {
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

	}
}

// Stand-in for the Unity engine's Object: the base of every engine object, with Instantiate, Destroy and the find calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Makes destroyed objects compare equal to null, as Unity does, and copies hierarchies with
	/// their serialized fields. Unlike Unity, Instantiate accepts only a GameObject and keeps its
	/// name without "(Clone)". Destroy takes only a GameObject and destroys it at once, not after
	/// the frame's updates.
	/// </summary>
	public class Object {
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public override bool Equals(object other) {
			if (other != null && !(other is Object)) {
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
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

		/// The game instantiates only game objects (prefabs and templates).
		public static Object Instantiate(Object original) {
			if (IsNull(original)) {
				throw new ArgumentException("Instantiate needs an object to copy.");
			}
			GameObject go = (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = go.CopyHierarchy(map);
			Remap(map);
			if (go.activeSelf || go.isTemplate) {
				copy.SetActive(true);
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

		/// The game destroys only game objects.
		public static void Destroy(GameObject obj) {
			if ((object)obj != null) {
				obj.DestroyGameObject();
			}
		}

		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects) {
				if (!go.activeInHierarchy) {
					continue;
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

// Stand-in for the Unity engine's serializer: which fields it keeps, and the editor's filling of scene references.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	internal static class Serialization {
		static Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

		/// Public or [SerializeField] instance fields of the type and its bases below the engine's own classes.
		public static List<FieldInfo> SerializedFields(Type type) {
			List<FieldInfo> fields;
			if (cache.TryGetValue(type, out fields)) {
				return fields;
			}
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(field.FieldType)) {
						continue;
					}
					if (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) {
						fields.Add(field);
					}
				}
			}
			cache[type] = fields;
			return fields;
		}

		/// Fills each unset GameObject or component field as the editor would have: the nearest such component on the
		/// object or an ancestor, else the child named after the field, ignoring case (given that component if it lacks it),
		/// else a deeper object of that name carrying that component, else a new child of that name carrying one. New
		/// children are returned inactive, to be activated after the component's own Awake.
		public static void Fill(Component component, List<GameObject> newChildren) {
			foreach (FieldInfo field in SerializedFields(component.GetType())) {
				Type type = field.FieldType;
				if (field.GetValue(component) != null) {
					continue;
				}
				bool isGameObject = type == typeof(GameObject);
				if (!isGameObject && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Component) || type == typeof(MonoBehaviour))) {
					continue;
				}
				Component found = null;
				for (Transform t = component.transform; t != null && found == null && !isGameObject; t = t.parent) {
					found = t.gameObject.GetComponent(type);
				}
				if (found == null) {
					Transform named = null;
					foreach (Transform c in component.transform) {
						if (named == null && string.Equals(c.name, field.Name, StringComparison.OrdinalIgnoreCase)) {
							named = c;
						}
					}
					if (named == null && !isGameObject) {
						named = Descendant(component.transform, field.Name, type);
					}
					GameObject child = named == null ? null : named.gameObject;
					if (child == null) {
						child = NewChild(component, field.Name);
						newChildren.Add(child);
					}
					if (isGameObject) {
						field.SetValue(component, child);
						continue;
					}
					found = child.GetComponent(type) ?? child.AddComponent(type);
				}
				field.SetValue(component, found);
			}
		}

		/// A deeper object of that name already carrying the component (a prefab's "a/b/Type" line), depth-first.
		static Transform Descendant(Transform parent, string name, Type type) {
			foreach (Transform c in parent) {
				if (c.name == name && c.gameObject.GetComponent(type) != null) {
					return c;
				}
				Transform found = Descendant(c, name, type);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		static GameObject NewChild(Component component, string name) {
			GameObject child = new GameObject(name);
			child.SetActive(false);
			child.transform.SetParentKeepLocal(component.transform);
			return child;
		}
	}
}

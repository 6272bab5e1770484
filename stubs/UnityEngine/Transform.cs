// Stand-in for the Unity engine's Transform: position, rotation and scale in a parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPositionValue = Vector3.zero;
		internal Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		internal Transform() {
		}

		/// Setting the parent keeps the world position, rotation and scale, as the engine does.
		public Transform parent {
			get { return parentTransform; }
			set {
				if (value == parentTransform) {
					return;
				}
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				bool was = gameObject.activeInHierarchy;
				SetParentKeepLocal(value);
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
				localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				gameObject.ActiveChanged(was);
			}
		}

		internal void SetParentKeepLocal(Transform value) {
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if (value != null) {
				value.children.Add(this);
			}
		}

		static float Divide(float a, float b) {
			return b == 0f ? 0f : a / b;
		}

		public Vector3 localPosition {
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Vector3 localScale {
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
			set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotationValue : Quaternion.Multiply(parentTransform.rotation, localRotationValue); }
			set { localRotationValue = parentTransform == null ? value : Quaternion.Multiply(Quaternion.Inverse(parentTransform.rotation), value); }
		}

		internal Vector3 lossyScale {
			get {
				Vector3 scale = localScaleValue;
				if (parentTransform != null) {
					Vector3 p = parentTransform.lossyScale;
					scale = new Vector3(scale.x * p.x, scale.y * p.y, scale.z * p.z);
				}
				return scale;
			}
		}

		internal Vector3 TransformPoint(Vector3 point) {
			Vector3 scaled = new Vector3(point.x * localScaleValue.x, point.y * localScaleValue.y, point.z * localScaleValue.z);
			Vector3 inParent = Quaternion.Rotate(localRotationValue, scaled) + localPositionValue;
			return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
		}

		internal Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			Vector3 unrotated = Quaternion.Rotate(Quaternion.Inverse(localRotationValue), new Vector3(inParent.x - localPositionValue.x, inParent.y - localPositionValue.y, inParent.z - localPositionValue.z));
			return new Vector3(Divide(unrotated.x, localScaleValue.x), Divide(unrotated.y, localScaleValue.y), Divide(unrotated.z, localScaleValue.z));
		}

		/// Moves in the object's own axes (Space.Self, the engine's default).
		public void Translate(Vector3 translation) {
			position = position + Quaternion.Rotate(rotation, translation);
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		/// A child by name.
		internal Transform Find(string name) {
			// Only direct children are checked, against the whole name; Unity's Transform.Find
			// also accepts a path such as "a/b" and follows it down through the hierarchy, which
			// this stub does not.
			foreach (Transform child in children) {
				if (child.name == name) {
					return child;
				}
			}
			return null;
		}

		public Transform FindChild(string name) {
			return Find(name);
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}
	}
}

// Stand-in for EZ GUI's UIListItemContainer: a scroll-list item holding the controls that take input through the list.
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour {
	[SerializeField]
	internal List<GameObject> children = new List<GameObject>();

	public void AddChild(GameObject go) {
		if (!children.Contains(go)) {
			children.Add(go);
		}
	}

	public void RemoveChild(GameObject go) {
		children.Remove(go);
	}
}

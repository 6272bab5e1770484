// Stand-in for EZ GUI's UIScrollList: a row of list items, its children, that a drag on their controls scrolls sideways.
using UnityEngine;

public class UIScrollList : MonoBehaviour {
	/// Scrolls the list holding the item whose controls include go (see UIListItemContainer.AddChild) by dx.
	internal static void Scroll(GameObject go, float dx) {
		for (Transform t = go.transform.parent; t != null; t = t.parent) {
			UIListItemContainer item = t.GetComponent<UIListItemContainer>();
			UIScrollList list = t.parent == null ? null : t.parent.GetComponent<UIScrollList>();
			if (item != null && list != null && item.children.Contains(go)) {
				list.ScrollBy(dx);
				return;
			}
		}
	}

	/// The first item sits at x 0 unscrolled; the items move together, from there to the last item sitting there.
	void ScrollBy(float dx) {
		float first = float.MaxValue;
		float last = float.MinValue;
		foreach (Transform item in transform) {
			first = Mathf.Min(first, item.localPosition.x);
			last = Mathf.Max(last, item.localPosition.x);
		}
		float by = Mathf.Min(Mathf.Max(first + dx, first - last), 0f) - first;
		foreach (Transform item in transform) {
			item.localPosition = item.localPosition + new Vector3(by, 0f, 0f);
		}
	}
}

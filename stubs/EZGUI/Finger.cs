// Host side, not the kit's API: the player's finger on the screen, handed on to the controls as the kit's input
// manager does. A control is on screen while it is active, not hidden, inside the active camera's view and not covered
// by a control nearer the camera.
using System.Collections.Generic;
using UnityEngine;

public static class Finger {
	/// Two presses this far apart make a double tap.
	const float doubleTapGap = 0.1f;

	/// The controls on screen that answer a finger, each under the shortest path of names ("parent/child") that picks
	/// it out.
	public static List<KeyValuePair<string, AutoSpriteControlBase>> OnScreen() {
		List<AutoSpriteControlBase> controls = Visible();
		List<KeyValuePair<string, AutoSpriteControlBase>> named = new List<KeyValuePair<string, AutoSpriteControlBase>>();
		foreach (AutoSpriteControlBase control in controls) {
			if (control.TakesInput()) {
				named.Add(new KeyValuePair<string, AutoSpriteControlBase>(PathOf(control, controls), control));
			}
		}
		return named;
	}

	/// The one control on screen with that name, or with that path of names: each name an ancestor's, in order, the
	/// last the control's own. Null when none or several match.
	public static AutoSpriteControlBase Find(string path) {
		List<AutoSpriteControlBase> matches = Matching(path.Split('/'), Visible());
		return matches.Count == 1 ? matches[0] : null;
	}

	/// A press and a release on the control.
	public static bool Tap(string path) {
		AutoSpriteControlBase control = Find(path);
		if (control == null) {
			return false;
		}
		control.Tap();
		return true;
	}

	/// Two taps, a moment apart: the second lands on whatever bears the first one's whole path of names by then.
	public static bool DoubleTap(string path) {
		AutoSpriteControlBase control = Find(path);
		if (control == null) {
			return false;
		}
		string wholePath = control.name;
		for (Transform t = control.transform.parent; t != null; t = t.parent) {
			wholePath = t.name + "/" + wholePath;
		}
		control.Tap();
		Engine.Run(doubleTapGap);
		Tap(wholePath);
		return true;
	}

	/// A press held that many seconds, then the release.
	public static bool Hold(string path, float seconds) {
		AutoSpriteControlBase control = Find(path);
		if (control == null) {
			return false;
		}
		control.Send(POINTER_INFO.INPUT_EVENT.PRESS, Vector3.zero);
		float activeTime = Time.time;
		while (Time.time - activeTime < seconds) {
			Engine.Frame();
			control.Send(POINTER_INFO.INPUT_EVENT.NO_CHANGE, Vector3.zero);
		}
		control.Send(POINTER_INFO.INPUT_EVENT.TAP, Vector3.zero);
		return true;
	}

	/// A slider dragged to that value (0 to 1), or any other control dragged that many units sideways (a list in a
	/// scroll list scrolls with it).
	public static bool Drag(string path, float amount) {
		AutoSpriteControlBase control = Find(path);
		if (control == null) {
			return false;
		}
		control.Send(POINTER_INFO.INPUT_EVENT.PRESS, Vector3.zero);
		UISlider slider = control as UISlider;
		if (slider != null) {
			slider.Value = amount;
			control.Send(POINTER_INFO.INPUT_EVENT.DRAG, Vector3.zero);
		} else {
			control.Send(POINTER_INFO.INPUT_EVENT.DRAG, new Vector3(amount, 0f, 0f));
		}
		Engine.Frame();
		control.Send(POINTER_INFO.INPUT_EVENT.RELEASE, Vector3.zero);
		return true;
	}

	/// Text typed into a field, in place of what it held.
	public static bool Type(string path, string text) {
		UITextField field = Find(path) as UITextField;
		if (field == null) {
			return false;
		}
		field.Text = text;
		return true;
	}

	static List<AutoSpriteControlBase> Visible() {
		List<AutoSpriteControlBase> visible = new List<AutoSpriteControlBase>();
		Camera camera = null;
		foreach (Object found in Object.FindObjectsOfType(typeof(Camera))) {
			camera = camera ?? (Camera)found;
		}
		if (camera == null) {
			return visible;
		}
		float halfHeight = camera.orthographicSize;
		float halfWidth = halfHeight * Screen.width / Screen.height;
		Vector3 centre = camera.transform.position;
		foreach (Object found in Object.FindObjectsOfType(typeof(AutoSpriteControlBase))) {
			AutoSpriteControlBase control = (AutoSpriteControlBase)found;
			Vector3 at = control.transform.position + control.offset;
			if (!control.IsHidden() &&
				Mathf.Abs(at.x - centre.x) <= halfWidth + control.width / 2f &&
				Mathf.Abs(at.y - centre.y) <= halfHeight + control.height / 2f) {
				visible.Add(control);
			}
		}
		return visible.FindAll(control => !Covered(control, visible));
	}

	/// The kit hands a touch to the nearest control under the finger: a control whose spot lies under another that
	/// answers a finger, nearer the camera (a smaller z), is out of reach.
	static bool Covered(AutoSpriteControlBase control, List<AutoSpriteControlBase> visible) {
		Vector3 at = control.transform.position + control.offset;
		foreach (AutoSpriteControlBase other in visible) {
			Vector3 otherAt = other.transform.position + other.offset;
			if (otherAt.z < at.z && other.TakesInput() &&
				Mathf.Abs(at.x - otherAt.x) <= other.width / 2f && Mathf.Abs(at.y - otherAt.y) <= other.height / 2f) {
				return true;
			}
		}
		return false;
	}

	/// The control's name, with as few of its ancestors' names before it as make it the only match.
	static string PathOf(AutoSpriteControlBase control, List<AutoSpriteControlBase> controls) {
		List<string> names = new List<string> { control.name };
		if (Matching(names.ToArray(), controls).Count == 1) {
			return control.name;
		}
		for (Transform t = control.transform.parent; t != null; t = t.parent) {
			string[] path = new string[] { t.name, control.name };
			if (Matching(path, controls).Count == 1) {
				return string.Join("/", path);
			}
			names.Insert(0, t.name);
		}
		return string.Join("/", names.ToArray());
	}

	static List<AutoSpriteControlBase> Matching(string[] path, List<AutoSpriteControlBase> controls) {
		List<AutoSpriteControlBase> matches = new List<AutoSpriteControlBase>();
		foreach (AutoSpriteControlBase control in controls) {
			if (control.name != path[path.Length - 1]) {
				continue;
			}
			int next = path.Length - 2;
			for (Transform t = control.transform.parent; t != null && next >= 0; t = t.parent) {
				if (t.name == path[next]) {
					next--;
				}
			}
			if (next < 0) {
				matches.Add(control);
			}
		}
		return matches;
	}
}

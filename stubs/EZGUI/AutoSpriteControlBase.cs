// Stand-in for EZ GUI's AutoSpriteControlBase: the base of the kit's controls (input delegates, methodToInvoke).
using UnityEngine;

/// A control passes pointer events (the kit's input manager sends them; the stand-in's Tap() and Send() do it for a
/// test or the start) to its input delegates and, on a TAP, calls methodToInvoke on scriptWithMethodToInvoke.
public class AutoSpriteControlBase : AutoSpriteBase {
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	/// Played on each invoke. Optional in the kit, so it is left unset here until the game sets it.
	[System.NonSerialized]
	public AudioSource soundOnClick;

	[SerializeField]
	protected bool m_controlIsEnabled = true;
	protected SpriteText spriteText;
	protected EZInputDelegate inputDelegate;

	public bool controlIsEnabled {
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	/// The control's label: a child SpriteText, made on first use as the kit does.
	public virtual string Text {
		get {
			FindSpriteText();
			return spriteText == null ? string.Empty : spriteText.Text;
		}
		set {
			FindSpriteText();
			if (spriteText == null) {
				if (string.IsNullOrEmpty(value)) {
					return;
				}
				GameObject go = new GameObject("label");
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				spriteText = go.AddComponent<SpriteText>();
			}
			spriteText.Text = value;
		}
	}

	void FindSpriteText() {
		if (spriteText == null) {
			Transform child = transform.FindChild("label");
			if (child != null) {
				spriteText = child.GetComponent<SpriteText>();
			}
		}
	}

	public void SetInputDelegate(EZInputDelegate del) {
		inputDelegate = del;
	}

	public void AddInputDelegate(EZInputDelegate del) {
		inputDelegate += del;
	}

	/// The control acting on its event: plays soundOnClick and calls methodToInvoke.
	protected virtual void Invoked() {
		if (soundOnClick != null) {
			soundOnClick.PlayOneShot(soundOnClick.clip);
		}
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke)) {
			// Called as the engine sends a message: a missing method or an exception it throws is logged.
			if (!Messages.Send(scriptWithMethodToInvoke, methodToInvoke)) {
				Debug.LogError(name + " calls " + methodToInvoke + ", which " + scriptWithMethodToInvoke.GetType().Name + " does not have.");
			}
		}
	}

	/// Stand-in only (see Finger): whether a finger on the control does anything.
	internal bool TakesInput() {
		return m_controlIsEnabled && (inputDelegate != null || !string.IsNullOrEmpty(methodToInvoke) || this is UISlider ||
			this is UITextField || this is UIStateToggleBtn);
	}

	/// Stand-in only (see Finger): a finger pressed and lifted on the control at once: PRESS, then TAP.
	internal void Tap() {
		Send(POINTER_INFO.INPUT_EVENT.PRESS, Vector3.zero);
		Send(POINTER_INFO.INPUT_EVENT.TAP, Vector3.zero);
	}

	/// Stand-in only (see Finger): one pointer event on the control, the finger moved that far from where it was
	/// pressed. A disabled or hidden control ignores it; a drag on a control of a scroll list's item scrolls the list.
	internal void Send(POINTER_INFO.INPUT_EVENT evt, Vector3 moved) {
		if (!gameObject.activeInHierarchy || !m_controlIsEnabled || IsHidden()) {
			return;
		}
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.origPos = transform.position;
		ptr.devicePos = transform.position + moved;
		ptr.activeTime = Time.time;
		try {
			if (inputDelegate != null) {
				inputDelegate(ref ptr);
			}
			if (m_controlIsEnabled && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
				Invoked();
			}
			if (evt == POINTER_INFO.INPUT_EVENT.DRAG) {
				UIScrollList.Scroll(gameObject, moved.x);
			}
		} catch (System.Exception e) {
			Debug.LogException(e);
		}
	}
}

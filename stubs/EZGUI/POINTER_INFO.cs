// Stand-in for EZ GUI's POINTER_INFO: the pointer event a control hands to its input delegates.
using UnityEngine;

public struct POINTER_INFO {
	public enum INPUT_EVENT {
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		DRAG,
		RELEASE_OFF
	}

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public Vector3 origPos;
	/// The Time.time at which the pointer went active (pressed).
	public float activeTime;
}

// Stand-in for the Unity engine's KeyCode: the keys the game reads (Escape is the phone's back key).
namespace UnityEngine {

	public enum KeyCode {
		Escape = 27
	}
}

// Stand-in for the Unity engine's AudioClip: a sound (no samples here).
namespace UnityEngine {

	public class AudioClip : Object {
	}
}

// Stand-in for the Unity engine's AudioClip: a sound (no samples here).
namespace UnityEngine {

	public class AudioClip : Object {
		public float length {
			get { return 0f; }
		}
	}
}

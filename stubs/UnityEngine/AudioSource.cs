// Stand-in for the Unity engine's AudioSource: plays a clip (silently here).
namespace UnityEngine {

	public class AudioSource : Component {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public void Play() {
		}

		public void Stop() {
		}

		public void PlayOneShot(AudioClip clip) {
		}
	}
}

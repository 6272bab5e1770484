// Stand-in for the Unity engine's AudioSource: plays a clip (silently here).
namespace UnityEngine {

	public class AudioSource : Component {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool playing;

		public bool isPlaying {
			get { return playing; }
		}

		public void Play() {
			playing = clip != null;
		}

		public void Stop() {
			playing = false;
		}

		public void PlayOneShot(AudioClip clip) {
			playing = clip != null;
		}
	}
}

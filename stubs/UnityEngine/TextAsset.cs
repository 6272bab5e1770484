// Stand-in for the Unity engine's TextAsset: a text file loaded from Resources.
namespace UnityEngine {

	public class TextAsset : Object {
		internal string content;

		public string text {
			get { return content; }
		}
	}
}

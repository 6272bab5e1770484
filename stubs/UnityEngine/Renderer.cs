// Stand-in for the Unity engine's Renderer: whether the object is drawn.
namespace UnityEngine {

	public class Renderer : Component {
		public bool enabled = true;
	}
}
